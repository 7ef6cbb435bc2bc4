/*
 * Supplies the native minimum operation for BinaryOperationFilterBase, which does all checks and
 * the ROI write-back around this call.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter {
	using MiraTo.Imaging.Persister;

	/// <summary>
	/// 二値演算フィルタ算出処理を実行するためのクラスです。
	/// </summary>
	public class BinaryOperationMinFilter : BinaryOperationFilterBase {
		#region DLLImport
		[DllImport("VSImaging.dll")]
		private static extern unsafe void JaldanixFilterBinaryOperationMin(IntPtr pSrcImage, IntPtr pDstImage, VsRect* pRoi, FilterBinaryOperationParameter.JaldanixFilterBinaryOperationParameter* pParameter, bool bMaskImage, bool parallelProc);
		#endregion
		/// <summary>
		/// BinaryOperationMinFilterクラスの新しいインスタンスを初期化します。
		/// </summary>
		public BinaryOperationMinFilter() {
		}

		#region BinaryOperationFilterBase メンバ
		internal override unsafe void DoFilter(IntPtr pSrc, IntPtr pDest, VsRect* pRect, FilterBinaryOperationParameter parameter, bool bMaskImage, bool parallelProc) {
			// The native function takes a raw pointer to the parameter struct, so the field is
			// pinned with fixed for the length of the call. The garbage collector cannot move the
			// object while the pointer is in use.
			fixed(FilterBinaryOperationParameter.JaldanixFilterBinaryOperationParameter* pParam = &parameter.parameter) {
				JaldanixFilterBinaryOperationMin(pSrc, pDest, pRect, pParam, bMaskImage, parallelProc);
			}
		}
		#endregion
	}
}
