/*
 * Binarizes an image with the native JaldanixFilterThreshold. Do first resolves the parameter,
 * converting a percent-based parameter against the source image, then checks that the images have
 * the same size and suitable formats. The ROI's outer rectangle goes to the native call. For any
 * ROI other than a non-reversed RectangleRoi, Do then post-processes the result: it reads the ROI
 * mask row by row over that rectangle and zeroes every destination pixel where the mask is 0.
 */
using System;
using System.Runtime.InteropServices;

using MiraTo.D2Figure;

namespace MiraTo.Imaging.Filter
{
	/// <summary>
	/// 2 値化フィルタを提供します。
	/// デフォルトでマルチスレッド処理が行われます。
	/// </summary>
	/// <remarks>
	/// 2 値化の具体的な処理は JaldanixFilterThreshold が提供します。
	/// 2 値化パラメータを取得することにより パーセント指定から 具体的なパラメータへ変換できます。
	/// </remarks>
	public class ThresholdFilter : IVsFilter
	{
		/// <summary>
		/// JaldanixFilterThreshold のインターフェースです。
		/// </summary>
		/// <param name="pSrcImage">入力画像。</param>
		/// <param name="pDstImage">出力画像。</param>
		/// <param name="pRoi">入力の 2 値化を行う領域の座標です値。指定しない場合は NULL を指定してください。</param>
		/// <param name="parameter">2 値化パラメータ。</param>
		/// <param name="parallelProc">マルチスレッドの有無。</param>
		[ DllImport( "VSImaging.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, ExactSpelling=true) ]
		unsafe private static extern void JaldanixFilterThreshold(
			IntPtr pSrcImage,
			IntPtr pDstImage,
			VsRect *pRoi,
			ref ThresholdFilterParameters.JaldanixFilterThresholdParameter parameter,
			bool parallelProc
			);



		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		public ThresholdFilter() { }

		/// <summary>
		/// 2 値化を行います。
		/// </summary>
		/// <param name="src">入力画像。</param>
		/// <param name="dest">出力画像。</param>
		/// <param name="roi">入力の 2 値化を行う矩形領域。指定しない場合は NULL を指定してください。</param>
		/// <param name="parameter">2 値化パラメータ。ThresholdFilterParameters または PercentThresholdFilterParameter 型のインスタンスを指定してください。</param>
		public void Do( IJaldanixImage src, IJaldanixImage dest, IRoi roi, IVsFilterParameters parameter )
		{
			// Defaults parallelProc to true.
			Do( src, dest, roi, parameter, true );
		}
		public unsafe void Do( IJaldanixImage src, IJaldanixImage dest, IRoi roi, IVsFilterParameters parameter, bool parallelProc )
		{
			ThresholdFilterParameters param = null;
			if( parameter is ThresholdFilterParameters ) {
				param = (ThresholdFilterParameters)parameter;
			} else if( parameter is PercentThresholdFilterParameter ) {
				// Converts the percent form into concrete threshold values for this source image.
				param = ((PercentThresholdFilterParameter)parameter).ToThresholdFilterParameters( src );
			}

			IntPtr pSrc = IntPtr.Zero;
			IntPtr pDest = IntPtr.Zero;
			FilterUtil.GetImageDatas( src, dest, ref pSrc, ref pDest );
			FilterUtil.CheckSameSizeImage( pSrc, pDest );
			CheckFormat( pSrc, pDest );

			// A null pointer asks the native filter to process the whole image. roiRect is a
			// local, so taking its address needs no pinning.
			VsRect *pRoi = null;
			VsRect roiRect = new VsRect();
			if( roi != null ) {
				// Only the bounding rectangle is passed to native code; any non-rectangular shape
				// is applied afterwards through the mask.
				roiRect = roi.GetOuterRectangle( src.Width, src.Height ).VsRect;
				pRoi = &roiRect;
			}
			JaldanixFilterThreshold( pSrc, pDest, pRoi, ref param.parameter, parallelProc );

			if( roi == null ) {
				return;
			}
			// A non-reversed rectangle is fully described by the native rectangle, so no masking
			// pass is needed.
			if( ( roi is RectangleRoi ) && ( roi.IsReverse == false ) ) {
				return;
			}
			ImageData srcStruct = ImageDataUtil.PtrToStruct( pSrc );
			ImageData dstStruct = ImageDataUtil.PtrToStruct( pDest );

			// GetMask reuses a cached mask while the size and reverse state are unchanged.
			MaskImage mask = roi.GetMask( srcStruct.Width, srcStruct.Height );
			D2Rectangle rect = roi.GetOuterRectangle( srcStruct.Width, srcStruct.Height );
			int top = rect.Top;
			int bottom = rect.Bottom;
			int left = rect.Left;
			int right = rect.Right;
			// The loops treat Right and Bottom as inclusive. With Left 10 and Right 19, for
			// example, each row covers 10 pixels.
			uint count = (uint)( right - left + 1 );
			int[] maskData = new int[ count ];
			int[] srcData = new int[ count ];
			int[] dstData = new int[ count ];

			for( int i = top; i <= bottom; i++ ) {
				VSImaginDLL.JaldanixGetLinePixel( mask.ImageDataPointer, left, i, JaldanixChannel.Chanel0, maskData, count );
				VSImaginDLL.JaldanixGetLinePixel( pSrc, left, i, JaldanixChannel.Chanel0, srcData, count );
				VSImaginDLL.JaldanixGetLinePixel( pDest, left, i, JaldanixChannel.Chanel0, dstData, count );

				for( int j = 0; j < count; j++ ) {
					// Mask value 0 marks pixels outside the selected area, including the drawn
					// shape itself when the ROI is reversed.
					if( maskData[j] == 0 ) {
						dstData[j] = 0;
					}
				}
				VSImaginDLL.JaldanixSetLinePixel( pDest, left, i, JaldanixChannel.Chanel0, dstData, count );
			}
		}


		/// <summary>
		/// 2 値化が実行可能な入力、出力、フィルタパラメータの型と出力形式をチェックします。
		/// </summary>
		/// <param name="pSrc">入力画像。</param>
		/// <param name="pDest">出力画像。</param>
		private void CheckFormat( IntPtr pSrc, IntPtr pDest )
		{
			ImageData srcStruct = ImageDataUtil.PtrToStruct( pSrc );
			ImageData destStruct = ImageDataUtil.PtrToStruct( pDest );

			if( VSImaginDLL.JaldanixIsFormatGrayscale( srcStruct.PixelFormat ) == false && VSImaginDLL.JaldanixIsFormatIndexed( destStruct.PixelFormat ) == false ) {
				throw new ArgumentException();
			}
			// Only Bit1 or Bit8 output is accepted.
			if( destStruct.PixelFormat != JaldanixPixelFormat.Bit1 && destStruct.PixelFormat != JaldanixPixelFormat.Bit8 ) {
				throw new ArgumentException();
			}
		}
	}
}
