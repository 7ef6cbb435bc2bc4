/*
	メディアンフィルタクラス
*/
using System;
using System.Runtime.InteropServices;
using MiraTo.D2Figure;

namespace MiraTo.Imaging.Filter
{
	/// <summary>
	/// メディアンフィルタを行うクラスです。
	/// </summary>
	public class MedianFilter : VsFilterBase
	{
		//---//////////////////    DLL   /////////////////----
		[DllImport("VSImaging.dll")]
		static unsafe extern private void JaldanixFilterMedian(
			IntPtr pSrcImage,		// 移動前イメージ
			IntPtr pDstImage,		// 移動後イメージ
			VsRect * pRoi,					// 領域
			ref FilterParameters.JaldanixFilterParameter parameter,	// パラメータ
			bool parallelProc			// マルチCPU
			);
		//---//////////////////////////////////////////////
		
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public MedianFilter()
		{
		}
		/// <summary>
		/// フィルタ処理本体
		/// </summary>
		/// <param name="pSrc">変換前イメージデータアドレス</param>
		/// <param name="pDest">変換後イメージデータアドレス</param>
		/// <param name="pRect">ROI</param>
		/// <param name="parameter">パラメータ</param>
		/// <param name="parallelProc">マルチCPUを使用するかどうか</param>
		/// <returns></returns>
		protected override unsafe void DoFilter(IntPtr pSrc, IntPtr pDest, VsRect* pRect, IVsFilterParameters parameter, bool parallelProc)
		{
			// Only FilterParameters carries the struct this native call expects; anything else is
			// rejected before interop.
			if (parameter == null || !(parameter is FilterParameters))
			{
				throw new ArgumentException();
			}

			FilterParameters param = (FilterParameters) parameter;

			JaldanixFilterMedian(pSrc, pDest, pRect, ref param.parameter, parallelProc);
		}
	}
}
