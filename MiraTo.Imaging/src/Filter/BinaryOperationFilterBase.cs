/*
 * Shared driver for two-operand filters whose native call a subclass supplies through DoFilter. Do
 * checks the parameter, notes whether src is a MaskImage, gets the native pointers and falls back
 * to a whole-image rectangle ROI. It checks that the ROI's outer rectangle fits inside the operand
 * image, or inside src when the operand is a constant. It then calls DoFilter and copies the
 * result back within the ROI with FilterUtil.ReflectInRoi.
 */
using System;
using MiraTo.Imaging.Persister;

namespace MiraTo.Imaging.Filter{
	/// <summary>
	/// 二項演算フィルタリングを実行するためのクラスです。
	/// </summary>
	public abstract class BinaryOperationFilterBase: IVsFilter {

		/// <summary>
		/// Subclasses forward these arguments to their native call. When called from Do, pRect
		/// always points at the ROI's outer rectangle and is never null.
		/// </summary>
		internal abstract unsafe void DoFilter(IntPtr pSrc, IntPtr pDest, VsRect* pRect, FilterBinaryOperationParameter parameter, bool bMaskImage, bool parallelProc);
		
		public BinaryOperationFilterBase() {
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
			if(parameter == null) {
				throw new ArgumentNullException();
			}
			if(!(parameter is FilterBinaryOperationParameter)) {
				throw new ArgumentException();
			}
			if(!parameter.Validate(src)) {
				throw new JaldanixException(JaldanixException.Errors.ArgumentError);
			}
			
			FilterBinaryOperationParameter filterBinaryOperationParameter = (FilterBinaryOperationParameter)parameter;
		
			bool bMaskImage = false;
			if(src is MaskImage) {												//srcのデータがマスクイメージの場合
				bMaskImage = true;
			}
			
			IntPtr pSrcData = IntPtr.Zero;
			IntPtr pDestData= IntPtr.Zero;
			Filter.FilterUtil.GetImageDatas(src, dest, ref pSrcData, ref pDestData);	
			RectangleRoi rect = new RectangleRoi();
			if(roi==null) {														//ロイが指定されていない場合
				rect.Rectangle.SetPosition(0,0,src.Width-1,src.Height-1);
				roi = rect;
			}
			
						
			VsRect *pRect = null;
			VsRect _rect = roi.GetOuterRectangle(src.Width, src.Height).VsRect;		//roiのOuter矩形
			pRect = &_rect;
			
			int iWidth=0,iHeight=0;
			// The operand image pointer is read back into an ImageData struct only to learn its
			// width and height.
			if(filterBinaryOperationParameter.parameter.ImageData != IntPtr.Zero) {	//算術演算対象画像が指定されている場合、その画像のサイズを取得
				ImageData data = ImageDataUtil.PtrToStruct(filterBinaryOperationParameter.parameter.ImageData);
				iWidth = data.Width;
				iHeight= data.Height;
			} else {																//算術演算対象画像が指定されていない場合、定数値を利用することになるのでWidth、Heightはサイズ制限には影響しない
				iWidth  = src.Width;
				iHeight = src.Height;
			}

			// Right and bottom are exclusive edges. For X=10 and Width=100, iRight is 110, so an
			// operand image 100 pixels wide fails the check and throws.
			int iRight = _rect.X + _rect.Width;
			int iBottom = _rect.Y + _rect.Height;
			if(iWidth<iRight || iHeight<iBottom) {
				throw new JaldanixException(JaldanixException.Errors.ArgumentError);
			}
		
			DoFilter(pSrcData, pDestData, pRect, filterBinaryOperationParameter, bMaskImage, parallelProc);
			Filter.FilterUtil.ReflectInRoi(pSrcData, pDestData, roi);
		}
		#endregion
	}
}
