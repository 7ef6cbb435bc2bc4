/*
 * Resizes an image through the native resizing routine. The caller's IVsFilter parameters are
 * checked before any native pointer is fetched. Only the pixel formats of source and destination
 * are compared, so the two images may differ in size.
 */
using System;
using MiraTo.Win32;
using MiraTo.Imaging.Filter;
using MiraTo.D2Figure;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter {
   public class ImageResizingFilter  :IVsFilter{

      #region DLLImports
      [DllImport("VSImaging.dll")]
      static extern bool JaldanixResizing(IntPtr pSrcImage, IntPtr pDstImage, ref ImageResizingParameters.JaldanixResizingParameter parameter ,bool parallelProc);
      #endregion




      #region Methods

      public void Do(IJaldanixImage src, IJaldanixImage dest, IRoi roi, IVsFilterParameters parameter) {
         // Defaults to parallel processing.
         Do(src, dest, roi, parameter, true);
      }
      public void Do(IJaldanixImage src, IJaldanixImage dest, IRoi roi, IVsFilterParameters parameter, bool parallelProc) {

         // The checks run in order: a null parameter, a parameter of the wrong type, Validate
         // against src, then matching pixel formats. Each failure throws before any native call.
         if (parameter == null)
            throw new ArgumentNullException();

         if (!(parameter is ImageResizingParameters))
            throw new ArgumentException();

         if (!parameter.Validate(src))
            throw new JaldanixException(JaldanixException.Errors.JALDANIX_E_INVALIDPARAM);

         if (src.PixelFormat != dest.PixelFormat)
            throw new ArgumentException();

         IntPtr srcData = IntPtr.Zero;
         IntPtr destData = IntPtr.Zero;
         FilterUtil.GetImageDatas(src, dest, ref  srcData, ref  destData);

         VsRect rect =roi==null?new VsRect():roi.GetOuterRectangle(src.Width, src.Height).VsRect;
         
         // The struct inside the parameter object is passed by reference, not copied. A false
         // result from the native call is reported as an invalid parameter.
         if (!JaldanixResizing( srcData, destData, ref ((ImageResizingParameters)parameter).parameter
                        , parallelProc))
            throw new JaldanixException(JaldanixException.Errors.JALDANIX_E_INVALIDPARAM);
      }

      #endregion




   }
}
