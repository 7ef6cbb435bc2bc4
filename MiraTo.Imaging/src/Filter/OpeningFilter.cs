/*
 * Runs a morphological opening in native code for the MorphFilterBase2 pipeline, passing the
 * region, the parameter struct and a pass counter straight through.
 */
using System;
using System.Runtime.InteropServices;

using MiraTo.Imaging.Filter;

namespace MiraTo.Imaging.Filter {
	/// <summary>
	/// p[Xt^
	/// </summary>
	public class OpeningFilter : MorphFilterBase2 {
		/// <summary>
		/// @O։RAPoC^
		/// </summary>
		[DllImport("VSImaging.dll")]
		unsafe static extern void JaldanixFilterOpening(IntPtr pSrcImage, IntPtr pDstImage,
				VsRect* pRoi, MorphFilterParameter2.JaldanixFilterMorphParameter2* pParameter,
				ref int rTime, bool parallelProc);

		/// <summary>
		/// RXgN^
		/// </summary>
		public OpeningFilter() { }


		/// <summary>
		/// VORW̖{́B
		/// VORWXgcNďQƁB
		/// </summary>
		protected override unsafe void DoFilterMorph(IntPtr pSrc, IntPtr pDest,
						VsRect* pRect, MorphFilterParameter2 parameter, ref int numberOfTimes, bool parallelProc) {
			//{͌ĂяopĂ
			fixed (MorphFilterParameter2.JaldanixFilterMorphParameter2* pParameter = &parameter.parameter) {
				// fixed pins the parameter object so the struct pointer stays valid during the
				// native call; numberOfTimes goes by ref so the native code can write back to the
				// caller's counter.
				JaldanixFilterOpening(pSrc, pDest, pRect, pParameter, ref numberOfTimes, parallelProc);
			}

		}
	}
}
