/*
 * Applies a native low-pass filter to a profile. Do requires src and dest to have equal lengths
 * and the parameter to be a non-null SplineProfileFilterParameter. It then passes both profiles'
 * internal structs and the spline parameter struct by reference, so the native call writes its
 * result into dest.
 */
using System.Runtime.InteropServices;

using MiraTo.D2Figure;

namespace MiraTo.Imaging.Profile
{
	/// <summary>
	/// LP フィルタ (プロファイル用)
	/// </summary>
	public class LowPassProfileFilter : IProfileFilter
	{
		[ DllImport( "VSImaging.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, ExactSpelling=true) ]
		private static extern void JaldanixFilterProfileLowPass( ref Profile.JaldanixProfile src, ref Profile.JaldanixProfile dest, ref SplineProfileFilterParameter.JaldanixFilterProfileSplineParameter pParameter  );


		/// <summary>
		/// LowPassProfileFilter クラスのインスタンスを初期化する。
		/// </summary>
		public LowPassProfileFilter() {}

		/// <summary>
		/// LP フィルタの実行
		/// </summary>
		/// <param name="src">入力パラメータ</param>
		/// <param name="dest">出力パラメータ</param>
		/// <param name="parameter">LP フィルタ条件オブジェクト</param>
		public void Do( Profile src, Profile dest, IProfileFilterParameter parameter )
		{
			// The length check runs first, so a length mismatch is reported even when the
			// parameter is null.
			if( src.Length != dest.Length ) {
				throw new JaldanixException( JaldanixException.Errors.NotEqualArrayLength );
			}
			if( parameter == null ) {
				throw new JaldanixException( JaldanixException.Errors.NullParameter );
			}
			if( parameter is SplineProfileFilterParameter == false ) {
                throw new JaldanixException( JaldanixException.Errors.NotEqualArrayLength );
			}
			SplineProfileFilterParameter param = ( (SplineProfileFilterParameter)parameter );
			// Passing dest.profile by reference lets native code fill the destination profile in
			// place.
			JaldanixFilterProfileLowPass( ref src.profile, ref dest.profile, ref param.parameter );
		}
	}
}
