/*
 * Binarizes an image with a threshold range that native code computes. Do checks the parameter
 * type and asks GetThreshold for a range. It wraps that range in ThresholdFilterParameters and
 * runs ThresholdFilter with the caller's ROI and parallel flag. GetThreshold can also be called on
 * its own: it passes the source pointer, an optional outer rectangle and a mask image to
 * JaldanixGetThreshold, and returns the range the native call fills in.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter{
	/// <summary>
	/// JaldanixFilterThresholdの処理を実行するクラスです。
	/// </summary>
	public class AutoThresholdFilter :  IVsFilter {
		
		/// <summary>
		/// AutoThresholdFilterクラスの新しいインスタンスを初期化します。
		/// </summary>
		public AutoThresholdFilter() {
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
		public void Do(IJaldanixImage src, IJaldanixImage dest, IRoi roi, IVsFilterParameters parameter, bool parallelProc) {
			// Null and any type other than AutoThresholdParameters both raise a bare
			// ArgumentException.
			if(parameter == null || !(parameter is AutoThresholdParameters)) {
				throw new ArgumentException();
			}
			AutoThresholdParameters autoThresholdParameter = (AutoThresholdParameters)parameter;
			VsRange range = GetThreshold(src, roi, autoThresholdParameter);
			ThresholdFilterParameters thresholdFilterParameter = new ThresholdFilterParameters();
			thresholdFilterParameter.Threshold = range;
			ThresholdFilter thresholdFilter = new ThresholdFilter();
			// The caller's original roi goes to ThresholdFilter. With no ROI, thresholding
			// therefore runs with no ROI, even though GetThreshold used a whole-image mask.
			thresholdFilter.Do(src, dest, roi, thresholdFilterParameter, parallelProc);
		}
		#endregion

		#region DLLImport
		[DllImport("VSImaging.dll")]
		private static extern unsafe bool JaldanixGetThreshold(IntPtr pSrcImage, VsRect *pRoi, IntPtr pMaskImage, ref AutoThresholdParameters.JaldanixFilterAutoThresholdParameter pParameter, ref VsRange pThreshold);
		#endregion

		/// <summary>
		/// AutoThresholdParametersで指定されたパラメータに基づき、画像に対して自動算出したしきい値を返します。
		/// </summary>
		/// <param name="src">処理対象となる画像データ</param>
		/// <param name="roi">処理範囲</param>
		/// <param name="parameter">自動二値化パラメータ</param>
		/// <returns>自動で算出したしきい値</returns>
		public unsafe VsRange GetThreshold(IJaldanixImage src, IRoi roi, AutoThresholdParameters parameter) {
			
			IntPtr pSrcImage = ImageDataUtil.GetJaldanixImageData(src);
			
			// pRoi stays null when there is no ROI, so the native call then gets no rectangle,
			// only the mask.
			VsRect *pRoi = null;
			VsRect _pRoi = new VsRect();
			if(roi != null) {
				_pRoi = roi.GetOuterRectangle(src.Width, src.Height).VsRect;
				pRoi = &_pRoi;
			}
			// Without an ROI, a rectangle covering the whole image from (0,0) to
			// (Width-1,Height-1) is used so a mask can still be built. Only the local roi is
			// replaced.
			if(roi==null){
				MiraTo.D2Figure.D2Rectangle rect = new MiraTo.D2Figure.D2Rectangle(0 ,0 ,src.Width-1,src.Height-1); 
				RectangleRoi rectangleRoi = new RectangleRoi();
				rectangleRoi.SetRectangle(rect);
				roi = rectangleRoi;
			}
			
			MaskImage _maskImage = roi.GetMask(src.Width, src.Height);
			IntPtr pMaskImage = ImageDataUtil.GetJaldanixImageData(_maskImage);

			VsRange threshold = new VsRange();
			bool result = JaldanixGetThreshold(pSrcImage, pRoi, pMaskImage,  ref parameter.parameter, ref threshold);
			// A false result from the native call is raised as an Unknown JaldanixException.
			if(!result) {
				throw new JaldanixException(JaldanixException.Errors.Unknown);
			}

			return threshold;
		}
	}
}
