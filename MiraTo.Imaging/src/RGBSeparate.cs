/*
 * Splits one image into red, green and blue planes with the native separate routine. Do resolves
 * the native pointers of the source and of each destination given, then derives from the source
 * format the pixel format every destination must have. It checks the destinations against that
 * format and only then calls VSImaging.dll.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging
{
    public class RGBSeparate
    {
        [DllImport("VSImaging.dll", EntryPoint = "JaldanixRGBSeparate")]
        private static extern void JaldanixRGBSeparate(IntPtr pSrcImage, IntPtr pRImage, IntPtr pGImage, IntPtr pBImage);

        public RGBSeparate()
        {

        }

        ~RGBSeparate()
        {

        }
        public void Do(IJaldanixImage src, IJaldanixImage rdest, IJaldanixImage gdest, IJaldanixImage bdest)
        {
            IntPtr pSrc = IntPtr.Zero;
            pSrc = ImageDataUtil.GetJaldanixImageData(src);

            IntPtr pRDest = IntPtr.Zero;
            // Each destination is optional; a null one is passed on as a zero pointer and left out
            // of the format check.
            if (rdest != null)
            {
                pRDest = ImageDataUtil.GetJaldanixImageData(rdest);
            }

            IntPtr pGDest = IntPtr.Zero;
            if (gdest != null)
            {
                pGDest = ImageDataUtil.GetJaldanixImageData(gdest);
            }

            IntPtr pBDest = IntPtr.Zero;
            if (bdest != null)
            {
                pBDest = ImageDataUtil.GetJaldanixImageData(bdest);
            }

            // Starts at -1; every case below sets a real format or throws, so the check never sees
            // -1.
            JaldanixPixelFormat format = (JaldanixPixelFormat)(-1);

            // Each source format family maps to one destination format, e.g. Gray16 or Decimal16
            // requires RGray16, and Color08 or Color requires RColor08. Any other source format
            // throws NotSupportedException before native code runs.
            switch (src.PixelFormat)
            {
                case JaldanixPixelFormat.Gray08:
                case JaldanixPixelFormat.Decimal08:
                    format = JaldanixPixelFormat.RDecimal08;
                    break;

                case JaldanixPixelFormat.Gray16:
                case JaldanixPixelFormat.Decimal16:
                    format = JaldanixPixelFormat.RGray16;
                    break;
                case JaldanixPixelFormat.Color08:
                case JaldanixPixelFormat.Color:
                    format = JaldanixPixelFormat.RColor08;
                    break;
                case JaldanixPixelFormat.ColorCulc08:
                case JaldanixPixelFormat.ColorCulc:
                    format = JaldanixPixelFormat.RColorCulc08;
                    break;
                default:
                    throw new System.NotSupportedException();
            }

            // Set by the first destination whose format differs from the required one; once it is
            // true, the later checks are skipped.
            bool ret = false;
            if ((pRDest != System.IntPtr.Zero) && (ImageDataUtil.PtrToStruct(pRDest).PixelFormat != format))
            {
                ret = true;
            }

            if ((ret == false) && (pGDest != System.IntPtr.Zero) && (ImageDataUtil.PtrToStruct(pGDest).PixelFormat != format))
            {
                ret = true;
            }

            if ((ret == false) && (pBDest != System.IntPtr.Zero) && (ImageDataUtil.PtrToStruct(pBDest).PixelFormat != format))
            {
                ret = true;
            }

            // The message lists all four formats, with -1 for a missing destination. For example,
            // a Color source with a Gray16 red destination fails because RColor08 was required.
            if (ret == true)
            {
                String msg = "src format = {0}, r format = {1}, g format = {2}, b format = {3}";
                msg = String.Format(msg,
                   src.PixelFormat,
                   (pRDest == System.IntPtr.Zero) ? (JaldanixPixelFormat)(-1) : ImageDataUtil.PtrToStruct(pRDest).PixelFormat,
                   (pGDest == System.IntPtr.Zero) ? (JaldanixPixelFormat)(-1) : ImageDataUtil.PtrToStruct(pGDest).PixelFormat,
                   (pBDest == System.IntPtr.Zero) ? (JaldanixPixelFormat)(-1) : ImageDataUtil.PtrToStruct(pBDest).PixelFormat);
                throw new JaldanixException(JaldanixException.Errors.IDS_E_E_IMAGE_FROMAT_INVALID, msg);

            }

            JaldanixRGBSeparate(pSrc, pRDest, pGDest, pBDest);
        }
    }
}
