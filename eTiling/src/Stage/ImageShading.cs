using System;
using System.Drawing;
using MiraTo.Imaging;

namespace eTiling.Stage
{
    /// <summary>
    /// Shading correction of a captured image. Each call makes the corrected image in a new
    /// buffer (null when the correction failed), which the caller frees.
    /// </summary>
    internal static class ImageShading
    {
        /// <summary>Subtracts the background image, keeping the background's mean level.</summary>
        public static void DoBacugroundShading(IntPtr image, IntPtr background, ref IntPtr result)
        {
            result = Run(image, (dst, roi) => JaldanixProcessing.JaldanixBackGroundSubtraction(image, background, dst, roi));
        }

        /// <summary>Removes the background estimated from objects up to objectSize pixels.</summary>
        public static void DoHipassShading(IntPtr image, int objectSize, int colorType, ref IntPtr result)
        {
            result = Run(image, (dst, roi) => JaldanixProcessing.JaldanixBackRemove(image, dst, objectSize, colorType, roi));
        }

        static IntPtr Run(IntPtr image, Func<IntPtr, Rectangle, int> correct)
        {
            ImageData src = MiraTo.Imaging.Utility.MarshalPtrToImageData(image);
            IntPtr dst = JaldanixCommon.JaldanixAllocImageData(src.Width, src.Height, src.PixelFormat);
            if (correct(dst, new Rectangle(0, 0, src.Width, src.Height)) != 0)
            {
                return dst;
            }
            JaldanixCommon.JaldanixFreeImageData(dst);
            return IntPtr.Zero;
        }
    }
}
