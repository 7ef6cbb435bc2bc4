/*
	粗さ測定結果構造体
*/
using System.Runtime.InteropServices;
using MiraTo.Win32;

namespace MiraTo.Imaging.Profile
{
	/// <summary>
	/// 粗さ測定結果を表すクラスです。
	/// </summary>
	public class RoughnessMeasurementResult3
	{
		/// <summary>
		/// Layout matches the native result; Pack=1 with three doubles has no padding.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct JaldanixRoughnessMeasurementResult3
		{
			public	double			Rz;				// 10点平均高さ
			public	double			S;				// 局部平均隔たり
			public	double			RMS;			// 二乗平均高さ

		}
		
		/// <summary>
		/// 結果パラメータを取得します。
		/// </summary>
		internal JaldanixRoughnessMeasurementResult3 result;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public unsafe RoughnessMeasurementResult3()
		{
			fixed (JaldanixRoughnessMeasurementResult3* pResult=&result)
			{
				// Zeroed so Rz, S and RMS read 0 before measurement.
				Kernel32.ZeroMemory( pResult,(uint)sizeof(JaldanixRoughnessMeasurementResult3));
			}
		}

		/// <summary>
		/// 10点平均高さを取得します。
		/// </summary>
		public double Rz
		{
			get { return result.Rz; }
		}
		/// <summary>
		/// 局部平均隔たりを取得します。
		/// </summary>
		public double S
		{
			get { return result.S; }
		}
		/// <summary>
		/// 二乗平均高さを取得します。
		/// </summary>
		public double RMS
		{
			get { return result.RMS; }
		}
	}
}
