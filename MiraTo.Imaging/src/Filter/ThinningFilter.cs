/*
 * Runs a thinning operation in native code; MorphFilterBase.DoFilter checks the parameter type and
 * then calls this method.
 */
using System;
using System.Runtime.InteropServices;

using MiraTo.Imaging.Filter;

namespace MiraTo.Imaging.Filter {
	/// <summary>
	/// SM@
	/// </summary>
	public class ThinningFilter : MorphFilterBase {
		/// <summary>
		/// @O։RAPoC^
		/// </summary>
		[DllImport("VSImaging.dll")]
		unsafe static extern void JaldanixFilterThinning(IntPtr pSrcImage, IntPtr pDstImage,
				VsRect* pRoi, MorphFilterParameter.JaldanixFilterMorphParameter* pParameter,
				ref int rTime, bool parallelProc);

		/// <summary>
		/// RXgN^
		/// </summary>
		public ThinningFilter() { }


		/// <summary>
		/// VORW̖{́B
		/// VORWXgcNďQƁB
		/// </summary>
		protected override unsafe void DoFilterMorph(IntPtr pSrc, IntPtr pDest,
						VsRect* pRect, MorphFilterParameter parameter, ref int numberOfTimes, bool parallelProc) {
			//{͌ĂяopĂ
			fixed (MorphFilterParameter.JaldanixFilterMorphParameter* pParameter = &parameter.parameter) {
				// fixed pins the parameter object for the native call. The counter is the base
				// class's numberOfTimes field, so any value the native call writes stays on this
				// filter instance for later calls.
				JaldanixFilterThinning(pSrc, pDest, pRect, pParameter, ref numberOfTimes, parallelProc);
			}

		}

	}
}
