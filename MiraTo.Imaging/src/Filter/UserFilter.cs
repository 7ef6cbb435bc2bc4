/*
 * Applies a user-defined kernel from FilterUserParameters through native code. It runs inside
 * VsFilterBase.Do, which validates the parameter, checks matching size and pixel format, resolves
 * the ROI and copies the result back within it.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter {
	/// <summary>
	/// JaldanixFilterUserの処理を実行するクラスです。
	/// </summary>
	public class UserFilter : VsFilterBase {
		#region DLLImport
		[DllImport("VSImaging.dll")]
		private static extern unsafe void JaldanixFilterUser(IntPtr pSrcImage, IntPtr pDstImage, VsRect* pRoi, ref FilterUserParameters.JaldanixFilterUserParameter pParameter, bool parallelProc);
		#endregion
		/// <summary>
		/// UserFilterクラスの新しいインスタンスを初期化します。
		/// </summary>
		public UserFilter() {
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
			// A null parameter passes VsFilterBase validation untouched. It is caught here, along
			// with wrong types, and raised as ArgumentException.
			if(parameter == null || !(parameter is FilterUserParameters)) {
				throw new ArgumentException();
			}
			FilterUserParameters userParameter = (FilterUserParameters)parameter;
			// Passing by ref sends the struct to native code with its 81-element matrix marshaled
			// inline.
			JaldanixFilterUser(pSrc, pDest, pRect, ref userParameter.parameter, parallelProc);
		}
		#endregion
	}
}
