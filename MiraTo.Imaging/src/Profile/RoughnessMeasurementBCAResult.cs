/*
	支持曲線測定結果構造体
*/
using System.Runtime.InteropServices;
using MiraTo.Win32;

namespace MiraTo.Imaging.Profile
{
	/// <summary>
	/// 支持曲線結果を表すクラスです。
	/// </summary>
	public class RoughnessMeasurementBCAResult
	{
		/// <summary>
		/// Layout must match the native result struct exactly; Pack=1 means the int CutLevel is
		/// followed directly by the doubles with no padding.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct JaldanixRoughnessMeasurementBCAResult
		{
			public	int				CutLevel;		// 切断レベル
			public	double			Rmrc;			// 有効切断レベル
			public	double			Rk;				// 中心内山
			public	double			Rpk;			// 中心外山
			public	double			Mr1;			// 負荷長さ率１
			public	double			Rvk;			// 中心外谷
			public	double			Mr2;			// 負荷長さ率２
			public	double			RA1;			// 外山高さ１
			public	double			RA2;			// 外山高さ２
		}
		internal JaldanixRoughnessMeasurementBCAResult result;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public unsafe RoughnessMeasurementBCAResult()
		{
			fixed (JaldanixRoughnessMeasurementBCAResult* pResult=&result)
			{
				// Zeroed so every value reads 0 until BearingAreaCurve.Measure fills it.
				Kernel32.ZeroMemory( pResult,(uint)sizeof(JaldanixRoughnessMeasurementBCAResult));
			}
		}

		/// <summary>
		/// 切断レベルを取得します。
		/// </summary>
		public int CutLevel
		{
			get{return result.CutLevel;}
		}
		/// <summary>
		/// 有効切断レベルを取得します。
		/// </summary>
		public double Rmrc
		{
			get{return result.Rmrc;}
		}
		/// <summary>
		/// 中心内山を取得します。
		/// </summary>
		public double Rk
		{
			get{return result.Rk;}
		}
		/// <summary>
		/// 中心外山を取得します。
		/// </summary>
		public double Rpk
		{
			get{return result.Rpk;}
		}
		/// <summary>
		/// 負荷長さ率１を取得します。
		/// </summary>
		public double Mr1
		{
			get{return result.Mr1;}
		}
		/// <summary>
		/// 中心外谷を取得します。
		/// </summary>
		public double Rvk
		{
			get{return result.Rvk;}
		}
		/// <summary>
		/// 負荷長さ率２を取得します。
		/// </summary>
		public double Mr2
		{
			get{return result.Mr2;}
		}
		/// <summary>
		/// 外山高さ１を取得します。
		/// </summary>
		public double RA1
		{
			get{return result.RA1;}
		}
		/// <summary>
		/// 外山高さ２を取得します。
		/// </summary>
		public double RA2
		{
			get{return result.RA2;}
		}
	}
}
