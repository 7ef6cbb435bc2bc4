/*
 * Exposes the native histogram smoothing routine as a VsFilterBase filter. The base class supplies
 * the native source and destination pointers and the ROI rectangle, and DoFilter passes them
 * straight through.
 */
using System;
using MiraTo.Win32;
using MiraTo.Imaging.Filter;
using MiraTo.D2Figure;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter {
  public  class HistogramSmoothFilter:VsFilterBase {
     #region DLLImports
     [DllImport("VSImaging.dll")]
     static unsafe extern void JaldanixFilterHistogramSmooth(IntPtr pSrcImage, IntPtr pDstImage, VsRect* pRoi, bool parallelProc);
     #endregion
     #region Contructor Destructor
     public HistogramSmoothFilter() {
     }
     #endregion
     #region For VsFilterBase's method
     /// <summary>
     /// The parameter argument is not read here.
     /// </summary>
     protected override unsafe void DoFilter(IntPtr pSrc, IntPtr pDest, VsRect* pRect, IVsFilterParameters parameter, bool parallelProc) {
        JaldanixFilterHistogramSmooth(pSrc, pDest, pRect, parallelProc); 
     }
     #endregion
  }
}
