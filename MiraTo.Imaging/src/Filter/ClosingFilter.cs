/*
	クロージングフィルタクラス
*/
using System.Runtime.InteropServices;
using MiraTo.D2Figure;
using MiraTo.Win32;

namespace MiraTo.Imaging.Filter
{
	/// <summary>
	/// クロージングフィルタ処理を行うクラスです。
	/// </summary>
	public class ClosingFilter : MorphFilterBase2
	{
		//---//////////////////    DLL   /////////////////----
		[DllImport("VSImaging.dll")]
		static unsafe extern private void JaldanixFilterClosing(
			System.IntPtr pSrcImage,		// 移動前イメージ
			System.IntPtr pDstImage,		// 移動後イメージ
			VsRect * pRoi,					// 領域
			MorphFilterParameter2.JaldanixFilterMorphParameter2 *pParameter,// パラメータ
			ref int rTime,				// クロージング回数
			bool parallelProc			// マルチCPU
			);
		//---//////////////////////////////////////////////

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public ClosingFilter()
		{
		}

		/// <summary>
		/// モルフォロジーフィルタ処理本体
		/// </summary>
		/// <param name="pSrc">変換前イメージデータアドレス</param>
		/// <param name="pDest">変換後イメージデータアドレス</param>
		/// <param name="pRect">ROI</param>
		/// <param name="parameter">パラメータ</param>
		/// <param name="numberOfTimes">試行回数</param>
		/// <param name="parallelProc">マルチCPUを使用するかどうか</param>
		/// <returns></returns>
		protected override unsafe void DoFilterMorph(System.IntPtr pSrc, System.IntPtr pDest, VsRect* pRect,
			MorphFilterParameter2 parameter, ref int numberOfTimes, bool parallelProc)
		{
			// The parameter struct is pinned only for the duration of the native call.
			fixed (MorphFilterParameter2.JaldanixFilterMorphParameter2 * pParam = &parameter.parameter)
			{
				// numberOfTimes is passed by ref, so the native routine may update the caller's
				// count.
				JaldanixFilterClosing(pSrc, pDest,pRect,pParam,ref numberOfTimes, parallelProc);
			}
		}
	}

}
