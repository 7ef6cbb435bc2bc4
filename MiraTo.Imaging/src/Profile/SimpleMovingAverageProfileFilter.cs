/*
 * Smooths a profile with a simple moving average in native code and records the minimum and
 * maximum of the result on the destination profile. Do checks the lengths and the parameter first.
 * It then passes both data pointers, the length and a pointer to a stack result struct to the
 * native function.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Profile {
	/// <summary>
	/// 単純移動平均フィルタを実行するクラスです。
	/// </summary>
	public class SimpleMovingAverageProfileFilter : MiraTo.Imaging.Profile.IProfileFilter {
		/// <summary>
		/// JaldanixFilterProfileSimpleMovingAverageの動作を内包するメソッドです。
		/// </summary>
		[DllImport("VSImaging.dll")]
		private static extern unsafe void JaldanixFilterProfileSimpleMovingAverage(IntPtr src, IntPtr dest, int length, ref SimpleMovingAverageProfileFilterParameter.JaldanixFilterProfileSimpleMovingAverageParameter  parameter, JaldanixFilterProfileResult * pResult);

		#region IProfileFilter メンバ

		/// <summary>
		/// 単純移動平均によるフィルタリング処理を実行します。
		/// </summary>
		/// <param name="src">フィルタリング対象のプロファイル</param>
		/// <param name="dest">フィルタリング結果が格納されるプロファイル</param>
		/// <param name="parameter">フィルタリング処理に利用するパラメータオブジェクト</param>
		public unsafe void Do(Profile src, Profile dest, IProfileFilterParameter parameter) {
			if(src.Length != dest.Length) {
				throw new JaldanixException(JaldanixException.Errors.ArgumentError);
			}
			// A missing parameter is reported as IllegalState, while a parameter of the wrong type
			// is reported as ArgumentError.
			if(parameter == null) {
				throw new JaldanixException(JaldanixException.Errors.IllegalState);
			}
			if(!(parameter is SimpleMovingAverageProfileFilterParameter)) {
				throw new JaldanixException(JaldanixException.Errors.ArgumentError);
			}
			SimpleMovingAverageProfileFilterParameter param = (SimpleMovingAverageProfileFilterParameter)parameter;
			// The averaging section may not exceed the profile length. With 10 samples, Section 10
			// passes and Section 11 throws.
			if(param.Section > src.Length) {
				throw new JaldanixException(JaldanixException.Errors.ArgumentError);
			}
			JaldanixFilterProfileResult result = new JaldanixFilterProfileResult();
			JaldanixFilterProfileResult* rp = &result;
			JaldanixFilterProfileSimpleMovingAverage((IntPtr)src.profile.Data, (IntPtr)dest.profile.Data, dest.Length, ref param.parameter, rp);
			// Min and max come from the native result struct; dest is not scanned here.
			dest.profile.Min = result.Min;
			dest.profile.Max = result.Max;
		}

		#endregion
	}
}
