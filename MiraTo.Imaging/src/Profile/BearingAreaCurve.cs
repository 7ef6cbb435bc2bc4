/*
	支持曲線クラス
*/
using System.Runtime.InteropServices;
using MiraTo.Win32;

namespace MiraTo.Imaging.Profile
{
	/// <summary>
	/// 支持曲線クラスです。
	/// </summary>
	public class BearingAreaCurve
	{
		
		internal JaldanixBearingAreaCurve bac;
		
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public unsafe BearingAreaCurve()
		{
			fixed (JaldanixBearingAreaCurve* pBac=&bac)
			{
				// Zeroes the whole fixed-size struct, including both inline arrays, so Min, Max
				// and Step read 0 until Measure has run.
				Kernel32.ZeroMemory( pBac,(uint)sizeof(JaldanixBearingAreaCurve));
			}
		}

		/// <summary>
		/// ヒストグラム最小値を取得します
		/// </summary>
		public double Min
		{
			get { return bac.Min; }
		}
		/// <summary>
		/// ヒストグラム最大値を取得します
		/// </summary>
		public double Max
		{
			get { return bac.Max; }
		}
		/// <summary>
		/// Tp1-100値の分割幅を取得します
		/// </summary>
		public double Step
		{
			get { return bac.Step; }
		}
		/// <summary>
		/// Tp値の種類数(101)を取得します
		/// </summary>
		public int TpCount
		{
			get { return JaldanixRoughnessTpCount; }
		}

		/// <summary>
		/// Tp holds 101 entries, one per load ratio step from 0 to 100.
		/// </summary>
		private const int JaldanixRoughnessTpCount=101;
		private const int JaldanixRoughnessTpNum =2000;
		
		//----/////////               DLL                       ////////////----
		[DllImport("VSImaging.dll")]
		static unsafe extern private void JaldanixMeasureBearingAreaCurve(
			JaldanixBearingAreaCurve* pBac,
			int cutLevel,
			RoughnessMeasurementBCAResult.JaldanixRoughnessMeasurementBCAResult* pResult
			);
		//----/////////////////////////////////////////////////////////////----
		
		
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct JaldanixBearingAreaCurve
		{
			public double Min;
			public double Max;
			public double Step;
			/// <summary>
			/// Sized JaldanixRoughnessTpNum+1 so the native side can index 0..2000 inclusive; changing
			/// either constant changes the layout the DLL expects.
			/// </summary>
			public unsafe fixed double Histgram[JaldanixRoughnessTpNum+1];	// 累積度数
			public unsafe fixed double Tp[JaldanixRoughnessTpCount];	// Tp値
		}

		/// <summary>
		/// 支持曲線を使用して粗さ計測を行います。
		/// </summary>
		/// <param name="cutLevel">切断レベル</param>
		/// <param name="result">計測結果</param>
		public unsafe void Measure(int cutLevel,RoughnessMeasurementBCAResult result)
		{
			// Both structs are pinned for the whole call because the native routine writes into
			// the curve and the result through raw pointers.
			fixed (RoughnessMeasurementBCAResult.JaldanixRoughnessMeasurementBCAResult* pResult=&result.result)
			{
				fixed (JaldanixBearingAreaCurve* pBac=&bac)
				{
					JaldanixMeasureBearingAreaCurve(pBac,cutLevel,pResult);
				}
			}
		}
	}
}
