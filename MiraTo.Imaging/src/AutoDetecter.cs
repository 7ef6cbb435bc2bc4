/*
 * Runs the native automatic region detection on an image and turns the native result into a
 * D2AutoSelectRegion in calibrated coordinates. The native region struct is filled by the
 * detection call, read once by D2AutoSelectRegion.Set, and handed back to the native release call.
 */
using System;
using System.Runtime.InteropServices;
using MiraTo.Win32;
using MiraTo.Imaging.Filter;
using MiraTo.D2Figure;
using MiraTo;

namespace MiraTo.Imaging {
   public class AutoDetecter {
      #region DLLImports
      [DllImport("VSImaging.dll")]
      static extern bool JaldanixDetectRegionAutomatically(IntPtr pSrcImage, ref AutoDetectRegionParameter.JaldanixAutoDetectRegionParameter pParameter, ref JaldanixAutoDetectRegion pRegion, bool parallelProc);
      [DllImport("VSImaging.dll")]
      static extern void JaldanixReleaseAutoDetectRegion(ref JaldanixAutoDetectRegion pRegion);
      #endregion

      #region Method
      /// <summary>
      /// Throws NotSupportedException when the image has no native data, and JaldanixException when
      /// detection fails. The release call runs on both paths, each time after the last read of
      /// autoRegion, so Set must stay before it.
      /// </summary>
      public D2AutoSelectRegion DetectRegion(IJaldanixImage image, AutoDetectRegionParameter parameter, bool parallelProc) {
         IntPtr pSrc = IntPtr.Zero;
         FilterUtil.GetImageData(image, ref pSrc);

         JaldanixAutoDetectRegion autoRegion = new JaldanixAutoDetectRegion();
         if (!JaldanixDetectRegionAutomatically(pSrc, ref parameter.parameter, ref autoRegion, parallelProc)) {
            JaldanixReleaseAutoDetectRegion(ref autoRegion);
            throw new JaldanixException(JaldanixException.Errors.JALDANIX_E_UNEXPECTED);
         }
         D2AutoSelectRegion region = new D2AutoSelectRegion();
         region.Set( ref autoRegion, parameter.XCalibration, parameter.YCalibration, ref parameter.originSetting);
         JaldanixReleaseAutoDetectRegion( ref autoRegion);
         return region;
      }
      #endregion

   }
}
