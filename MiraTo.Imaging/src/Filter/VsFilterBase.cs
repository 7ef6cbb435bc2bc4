using System;

namespace MiraTo.Imaging.Filter {
	/// <summary>
	/// Visual Systemの画像処理フィルタを実行するクラスの標準的な実装です。
	/// </summary>
	public abstract class VsFilterBase : IVsFilter {
		/// <summary>
		/// VsFilterBase クラスの新しいインスタンスを初期化します。
		/// </summary>
		public VsFilterBase() {
		}

		#region IVsFilter メンバ

		/// <summary>
		/// フィルタを実行します。
		/// </summary>
		/// <param name="src">処理対象となる画像データ</param>
		/// <param name="dest">処理結果を格納する画像データ</param>
		/// <param name="roi">処理範囲</param>
		/// <param name="parameter">処理パラメータ</param>
		public void Do(IJaldanixImage src, IJaldanixImage dest, IRoi roi, IVsFilterParameters parameter) {
			Do(src, dest, roi, parameter, true);
		}
	
		/// <summary>
		/// フィルタを実行します。
		/// </summary>
		/// <param name="src">処理対象となる画像データ</param>
		/// <param name="dest">処理結果を格納する画像データ</param>
		/// <param name="roi">処理範囲</param>
		/// <param name="parameter">処理パラメータ</param>
		/// <param name="parallelProc">オブジェクトの並列処理を高速化するために領域を分割するかどうか</param>
		public virtual unsafe void Do(IJaldanixImage src, IJaldanixImage dest, IRoi roi, IVsFilterParameters parameter, bool parallelProc) {
			// A null parameter skips validation, and each subclass decides in DoFilter whether
			// null is allowed.
			if(parameter != null && !parameter.Validate(src)) {
				throw new JaldanixException(JaldanixException.Errors.ArgumentError);
			}

			IntPtr pSrcData = IntPtr.Zero;
			IntPtr pDestData= IntPtr.Zero;
			Filter.FilterUtil.GetImageDatas(src, dest, ref pSrcData, ref pDestData);
			// Source and destination must match in size and then in pixel format before DoFilter
			// runs.
			Filter.FilterUtil.CheckSameSizeImage(pSrcData, pDestData);
			CheckFormat(pSrcData, pDestData);
			
			VsRect* pRect = null;
			if(roi != null) {
				// The rect is a stack local whose address is used only by the DoFilter call within
				// this method.
				VsRect rect = roi.GetOuterRectangle(src.Width, src.Height).VsRect;
				pRect = &rect;
			}
			DoFilter(pSrcData, pDestData, pRect, parameter, parallelProc);
			// The original roi, which may be null, is passed on after filtering.
			Filter.FilterUtil.ReflectInRoi(pSrcData, pDestData, roi);
		}

		/// <summary>
		/// フィルタの実処理を実行します。
		/// </summary>
		/// <param name="pSrc">処理対象となる画像データのポインタ</param>
		/// <param name="pDest">処理結果を格納する画像データのポインタ</param>
		/// <param name="pRect">処理範囲。null参照が渡された場合は、画像全体を処理対象とします</param>
		/// <param name="parameter">処理パラメータ</param>
		/// <param name="parallelProc">オブジェクトの並列処理を高速化するために領域を分割するかどうか</param>
		protected virtual unsafe void DoFilter(IntPtr pSrc, IntPtr pDest, VsRect* pRect, IVsFilterParameters parameter, bool parallelProc) {
			// Subclasses must override this, because the base has no filter to run.
			throw new NotSupportedException();
		}

		/// <summary>
		/// フィルタを実行する前に画像の型をチェックします。必ずDoFilterの前に呼ぶようにしてください。
		/// 不正な場合はArgumentExceptionをスローします。
		/// </summary>
		protected virtual void CheckFormat(IntPtr pSrc, IntPtr pDest) {
			if(!VSImaginDLL.JaldanixIsSamePixelFormat(pSrc, pDest)) {
				throw new ArgumentException();
			}
		}
		#endregion
	}
}
