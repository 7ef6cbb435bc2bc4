/*
 * Rotates an image through native code and can report the size of the rotated result before
 * rotating. Do and CalcImageSize check the parameter the same way and turn an optional ROI into
 * its outer rectangle or null. Both copy the parameter struct into a local before passing it by
 * ref. Do writes into dest using both native pointers, while CalcImageSize reads only the source
 * and returns the width and height that native code writes back.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter {
	/// <summary>
	/// 画像データを回転するフィルタです。
	/// </summary>
	public class ImageRotation : IVsFilter {

		#region DLLImport
		[DllImport("VSImaging.dll")]
		private static extern unsafe void JaldanixImageRotation(IntPtr pSrcImage, IntPtr pDstImage, VsRect* pRoi, ref ImageRotationParameters.JaldanixImageRotationParameter pParameter, bool parallelProc);

		[DllImport("VSImaging.dll")]
		private static extern unsafe void JaldanixCalcRotationImageSize(IntPtr pSrcImage, VsRect* pRoi, ref ImageRotationParameters.JaldanixImageRotationParameter pParameter, out int width, out int height);
		#endregion

		/// <summary>
		/// ImageRotationクラスの新しいインスタンスを初期化します。
		/// </summary>
		public ImageRotation() {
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
		public unsafe void Do(IJaldanixImage src, IJaldanixImage dest, IRoi roi, IVsFilterParameters parameter, bool parallelProc) {
			// Null gives ArgumentNullException and a parameter of another type gives
			// ArithmeticException. Values that fail Validate give a JaldanixException with
			// ArgumentError.
			if(parameter == null) {
				throw new ArgumentNullException();
			}
			if(!(parameter is ImageRotationParameters)) {
				throw new ArithmeticException();
			}
			if(!parameter.Validate(src)) {
				throw new JaldanixException(JaldanixException.Errors.ArgumentError);
			}
			
			IntPtr pSrcData = IntPtr.Zero;
			IntPtr pDestData= IntPtr.Zero;
			Filter.FilterUtil.GetImageDatas(src, dest, ref pSrcData, ref pDestData);
			
			// Stays null when there is no ROI, so native code receives no rectangle.
			VsRect* pRect = null;
			if(roi != null) {
				VsRect rect = roi.GetOuterRectangle(src.Width, src.Height).VsRect;
				pRect = &rect;
			}
			ImageRotationParameters imageRotationParameter = (ImageRotationParameters)parameter;
			// p is a value copy of the struct, so anything native code writes into it is dropped
			// and the parameter object stays unchanged.
			ImageRotationParameters.JaldanixImageRotationParameter p = imageRotationParameter.Parameters;
			JaldanixImageRotation(pSrcData, pDestData, pRect, ref p, parallelProc);
		}

		/// <summary>
		/// パラメータに従って回転後の画像のサイズを算出します。
		/// </summary>
		/// <param name="src">処理対象となる画像データ</param>
		/// <param name="roi">処理範囲</param>
		/// <param name="parameter">処理パラメータ</param>
		/// <returns>処理後の画像データのサイズ</returns>
		public unsafe Size CalcImageSize(IJaldanixImage src, IRoi roi, IVsFilterParameters parameter) {
			// Same checks and exceptions as Do, so a parameter that Do rejects is rejected here
			// too.
			if(parameter == null) {
				throw new ArgumentNullException();
			}
			if(!(parameter is ImageRotationParameters)) {
				throw new ArithmeticException();
			}
			if(!parameter.Validate(src)) {
				throw new JaldanixException(JaldanixException.Errors.ArgumentError);
			}
			
			IntPtr pSrcData = ImageDataUtil.GetJaldanixImageData(src);
			
			VsRect* pRect = null;
			if(roi != null) {
				VsRect rect = roi.GetOuterRectangle(src.Width, src.Height).VsRect;
				pRect = &rect;
			}
			int width = 0;
			int height = 0;
			ImageRotationParameters imageRotationParameter = (ImageRotationParameters)parameter;
			ImageRotationParameters.JaldanixImageRotationParameter p = imageRotationParameter.Parameters;
			// width and height start at zero and stay zero unless native code writes them.
			JaldanixCalcRotationImageSize(pSrcData, pRect, ref p, out width, out height);
			
			return new Size(width, height);
		}

		#endregion
	}
}
