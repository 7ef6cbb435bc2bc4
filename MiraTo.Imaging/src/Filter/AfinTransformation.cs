/*
 * Runs an affine transform of one image into another through the native JaldanixTransformAfin
 * call. The four-argument Do forwards to the five-argument one with parallel processing on. That
 * overload gets the native image pointers for src and dest and turns an optional ROI into its
 * outer rectangle. It then hands that rectangle, or null when there is no ROI, to native code
 * together with the parameter struct.
 */
using System;
using System.Runtime.InteropServices;
using MiraTo.Imaging.Persister;

namespace MiraTo.Imaging.Filter{

	/// <summary>
	/// アフィン変換の処理を実行するクラスです。
	/// </summary>
	public class AfinTransformation : IVsFilter{

		/// <summary>
		/// AfinTransformationクラスの新しいインスタンスを初期化します。
		/// </summary>
		public AfinTransformation() {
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
			
			IntPtr pSrcData = IntPtr.Zero;
			IntPtr pDestData= IntPtr.Zero;
			Filter.FilterUtil.GetImageDatas(src, dest, ref pSrcData, ref pDestData);
			
			VsRect rect = new VsRect();
			// The cast is not checked first. A parameter of another type throws
			// InvalidCastException, and null fails when its parameter field is read below.
			AfinTransformationParameters afinParameter = (AfinTransformationParameters)parameter;
			if(roi != null) {									// ロイが指定されている場合
				rect = roi.GetOuterRectangle(src.Width, src.Height).VsRect;
				VsRect* pRect = &rect;
				// The struct field is passed by ref, so anything native code writes into it lands
				// in the parameter object. No progress handle is passed.
				JaldanixTransformAfin(pSrcData, pDestData, pRect, ref afinParameter.parameter, parallelProc, IntPtr.Zero);
			} else {												// ロイが指定されていない場合
				JaldanixTransformAfin(pSrcData, pDestData, null, ref afinParameter.parameter, parallelProc, IntPtr.Zero);
			}



		}

		/// <summary>
		/// DLLImport
		/// </summary>
		[DllImport("VSImaging.dll")]
		private static extern unsafe void JaldanixTransformAfin(IntPtr pSrcImage, IntPtr pDstImage, VsRect* pRoi, ref AfinTransformationParameters.JaldanixTransformAfinParameter pParameter, bool parallelProc, IntPtr pProgress);

		#endregion
	}
}
