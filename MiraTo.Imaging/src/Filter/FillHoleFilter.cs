using System;
using System.Runtime.InteropServices;

using MiraTo.Imaging;

namespace MiraTo.Imaging.Filter {
	/// <summary>
	/// ߂̃tB^i[邒l[}XNj
	/// </summary>
	public class FillHoleFilter : VsFilterBase {
		/// <summary>
		/// t^pCgR[h
		/// </summary>
		/// <param name="pSrcImage">Pf[^</param>
		/// <param name="pDstImage"> X𐶐PfʒtPfj</param>
		/// <param name="pRoi">Ó͈ioӁj</param>
		/// <param name="pParameter">FBp[^</param>
		/// <returns>t^pCgςǂAnhO</returns>
		[DllImport("VSImaging.dll")]
		unsafe static extern bool JaldanixFilterFillHole(IntPtr pSrcImage, IntPtr pDstImage,
			VsRect* pRoi, ref FilterFillHoleParameter.JaldanixFilterFillHoleParameter pParameter);

		/// <summary>
		/// RXgN^
		/// </summary>
		public FillHoleFilter() {}

		/// <summary>
		/// VORWXgcNƂĂяo
		/// </summary>
		/// <param name="pSrc">Pf[^</param>
		/// <param name="pDest"> X𐶐PfʒtPfj</param>
		/// <param name="pRect">Ó͈ioӁj</param>
		/// <param name="parameter">FBp[^</param>
		/// <param name="parallelProc">񓯊FtO񓯊s</param>
		unsafe protected override void DoFilter(IntPtr pSrc, IntPtr pDest,
				VsRect* pRect, IVsFilterParameters parameter, bool parallelProc) {
			//p[^tgIuWFNg^p[^̌^̐lt^
			if (parameter == null) {
				throw new ArgumentNullException();
			}
			if (!(parameter is FilterFillHoleParameter)) {
				throw new ArgumentException();
			}
			FilterFillHoleParameter p = (FilterFillHoleParameter)parameter;
			//t^s
			if (!JaldanixFilterFillHole(pSrc, pDest, pRect, ref p.parameter)) {
				throw new InvalidOperationException();
			}
		}
	}
}
