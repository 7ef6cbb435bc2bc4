/*
 * Applies a native convolution matrix filter through VsFilterBase. The kernel choice and its
 * settings come from a FilterMatrixParameter, whose inner struct is handed to the native call.
 */
using System;
using MiraTo.Win32;
using MiraTo.Imaging.Filter;
using MiraTo.D2Figure;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter {
   public class MatrixFilter : VsFilterBase {

      #region DLLImports
      [DllImport("VSImaging.dll")]
      static unsafe extern void JaldanixFilterMatrixFilter(IntPtr pSrcImage, IntPtr pDstImage, VsRect* pRoi,
                                                 ref FilterMatrixParameter.JaldanixFilterMatrixParameter pParameter,
                                                 bool parallelProc);
      #endregion
      #region For VsFilterBase's method
      protected override unsafe void DoFilter(IntPtr pSrc, IntPtr pDest, VsRect* pRect, IVsFilterParameters parameter, bool parallelProc) {

         // A null parameter or one of another type is rejected with ArgumentException before the
         // native call.
         if (parameter == null ||  !(parameter is FilterMatrixParameter))
            throw new ArgumentException();

         FilterMatrixParameter param=(FilterMatrixParameter) parameter;
         // The struct field of the parameter object is passed by reference, so the native code
         // sees that object's own struct and not a copy.
         JaldanixFilterMatrixFilter(pSrc, pDest, pRect, ref param.parameter, parallelProc);
      }
     #endregion
      #region Contructor Destructor
      public MatrixFilter() {
      }
      #endregion
   }
}
