using System;
using System.Runtime.InteropServices;
using MiraTo;
using MiraTo.Imaging;

namespace MiraTo.Imaging.Filter {
	/// <summary>
	/// t^s
	/// </summary>
	public class BackgroundRemoveFilter : VsFilterBase {


		/// <summary>
		/// @O։RAPoC^
		/// </summary>
		/// <param name="pSrcImage">Pf[^</param>
		/// <param name="pDstImage">X𐶐PfʒtPfj</param>
		/// <param name="pRoi"> OIuWFNg</param>
		/// <param name="parameter">FBp[^</param>
		/// <param name="parallelProc">񓯊t済</param>
		/// <param name="pError">G[500~ɂG[ԂɎg\</param>
		[DllImport("VSImaging.dll")]
		unsafe static extern void JaldanixFilterBackgroundRemove(IntPtr pSrcImage, IntPtr pDstImage,
				VsRect* pRoi, ref FilterSplineParameter.JaldanixFilterSplineParameter parameter,
				bool parallelProc, ref VsError pError);

		/// <summary>
		/// RXgN^
		/// </summary>
		public BackgroundRemoveFilter() { }

		/// <summary>
		/// VORW̖{
		/// </summary>
		/// <param name="pSrc">Pf[^</param>
		/// <param name="pDest"> X𐶐PfʒtPfj</param>
		/// <param name="pRect">Ó͈ioӁj</param>
		/// <param name="parameter">FBp[^</param>
		/// <param name="parallelProc">񓯊FtO񓯊s</param>
		unsafe protected override void DoFilter(IntPtr pSrc, IntPtr pDest,
						VsRect* pRect, IVsFilterParameters parameter, bool parallelProc) {
			//p[^tgIuWFNg^p[^̌^̐lt^
			if ((parameter == null) || (!(parameter is FilterSplineParameter))) {
				throw new ArgumentException();
			}
			//邱Ƃ͖ł́AΕWKv
			VsError e = new VsError();
			FilterSplineParameter p = (FilterSplineParameter)parameter;
			JaldanixFilterBackgroundRemove(pSrc, pDest, pRect, ref p.parameter, parallelProc, ref e);
			// An error the native call reports leaves the destination unprocessed.
			if (e != VsError.VsErrNone) {
				throw new JaldanixException(JaldanixException.Errors.Unknown, e.ToString());
			}
		}
	}
}
