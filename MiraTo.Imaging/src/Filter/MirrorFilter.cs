/*
 * Mirrors an image through the native mirror routine, wired into VsFilterBase. The direction
 * settings travel in a MirrorFilterParameters object whose inner struct goes to the native call by
 * reference.
 */
using System;
using MiraTo.Win32;
using MiraTo.Imaging.Filter;
using MiraTo.D2Figure;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter {
   public class MirrorFilter : VsFilterBase {

      #region DLLImports
      [DllImport("VSImaging.dll")]
      static unsafe extern void JaldanixFilterMirror(IntPtr pSrcImage, IntPtr pDstImage ,VsRect* pRoi ,
                                 ref MirrorFilterParameters.JaldanixFilterMirrorParameter parameter, bool parallelProc);
      #endregion
      #region Contructor Destructor
      public MirrorFilter() {
      }
      #endregion
      #region For VsFilterBase's method
      protected override unsafe void DoFilter(IntPtr pSrc, IntPtr pDest, VsRect* pRect, IVsFilterParameters parameter, bool parallelProc) {
         // A missing parameter or one of another type throws ArgumentException, so the native call
         // never gets a bad struct.
         if ( parameter == null ||  !(parameter is MirrorFilterParameters))
            throw new ArgumentException();

            MirrorFilterParameters param=(MirrorFilterParameters) parameter;


         JaldanixFilterMirror(pSrc, pDest, pRect, ref param.parameter, parallelProc);


      }
      #endregion

   }
}
