/*
 * Runs the native Sobel edge filter through VsFilterBase with a fixed edge combination mode. Any
 * parameter passed by the caller is ignored.
 */
using System;
using MiraTo.Win32;
using MiraTo.Imaging.Filter;
using MiraTo.D2Figure;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter {
	public class SobelFilter : VsFilterBase {
		#region DLLImports
		[DllImport("VSImaging.dll")]
		static unsafe extern void JaldanixFilterSobel( IntPtr pSrcImage, IntPtr pDstImage,VsRect* pRoi,ref JaldanixFilterEdgeParameter parameter , bool parallelProc);
		#endregion
		#region Contructor Destructor
		public SobelFilter() {
		}
		#endregion
	
		#region For VsFilterBase's method
		protected override unsafe void DoFilter(IntPtr pSrc, IntPtr pDest, VsRect* pRect, IVsFilterParameters parameter, bool parallelProc) {
			// The edge parameter is built fresh on each call with FilterEdgeProc set to Add, so
			// callers cannot choose Max or Vector here.
			JaldanixFilterEdgeParameter filterParameter = new JaldanixFilterEdgeParameter();
			filterParameter.FilterEdgeProc  = JaldanixFilterEdgeProc.Add;

			JaldanixFilterSobel(pSrc, pDest, pRect, ref filterParameter, parallelProc);

		}
		#endregion
	}
}
