/*
 * Applies the native maximum filter inside the VsFilterBase pipeline. Around DoFilter, that
 * pipeline validates the parameter, checks that both images match in size and pixel format, and
 * copies the result back within the ROI.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter {
	/// <summary>
	/// JaldanixFilterMaxの処理を実行するクラスです。
	/// </summary>
	public class MaxFilter : VsFilterBase {
		#region DLLImport
		[DllImport("VSImaging.dll")]
		private static extern unsafe void JaldanixFilterMax(IntPtr pSrcImage, IntPtr pDstImage, VsRect* pRoi, ref FilterParameters.JaldanixFilterParameter parameter, bool parallelProc);
		#endregion
		/// <summary>
		/// MaxFilterクラスの新しいインスタンスを初期化します。
		/// </summary>
		public MaxFilter() {
		}

		#region VsFilterBase メンバ
		/// <summary>
		/// フィルタを実行します。
		/// </summary>
		/// <param name="pSrc">処理対象となる画像データのポインタ</param>
		/// <param name="pDest">処理結果を格納する画像データのポインタ</param>
		/// <param name="pRect">処理範囲。null参照が渡された場合は、画像全体を処理対象とします</param>
		/// <param name="parameter">処理パラメータ</param>
		/// <param name="parallelProc">オブジェクトの並列処理を高速化するために領域を分割するかどうか</param>
		protected override unsafe void DoFilter(IntPtr pSrc, IntPtr pDest, VsRect* pRect, IVsFilterParameters parameter, bool parallelProc) {
			// VsFilterBase.Do skips validation for a null parameter, so null reaches this point.
			// It is rejected here, along with other types, as ArgumentException.
			if(parameter == null || !(parameter is FilterParameters)) {
				throw new ArgumentException();
			}
			FilterParameters filterParameter = (FilterParameters)parameter;
			// The field is passed by ref, so native writes go straight into the parameter object.
			JaldanixFilterMax(pSrc, pDest, pRect, ref filterParameter.parameter, parallelProc);
		}
		#endregion
	}
}
