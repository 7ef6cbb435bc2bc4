/*
 * Estimates byte sizes for height data and for two image layouts from width, height and pixel
 * format. The D2 estimate uses rows padded to 32 bits, and the D3 estimate adds unpadded rows plus
 * a 16-bit plane.
 */
using System;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling
{
    static class FileSize
    {
        public static long GetHeightDataFileSize(int width, int height)
        {
            // Two bytes per pixel plus a header that grows with pointer size: 30 + 8*3 = 54 bytes
            // in a 64-bit process. The long cast keeps width*height from overflowing int.
            return 30 + IntPtr.Size * 3 + ((long)width * height * 2);
        }

        public static long GetD2ImageSize(JaldanixPixelFormat format, int width, int height)
        {
            long sz = 54;
            if (format == JaldanixPixelFormat.Monochrome4 || format == JaldanixPixelFormat.Monochrome8)
                sz += (1 << 8) * 4;
                
            int stride = GetStride(format, width);
            sz += (long)stride * height;

            return sz;
        }

        public static long GetD3ImageSize(JaldanixPixelFormat format, int width, int height)
        {
            const int Size_ImageData = 40;
            long sz = Size_ImageData + 540;

            int length = 0;
            switch (format) {
                case JaldanixPixelFormat.Monochrome10:
                case JaldanixPixelFormat.Monochrome11:
                    length = width * 2; 
                    break;
                case JaldanixPixelFormat.Color24:
                    length = width * 3; 
                    break;
                default:
                    length = width; 
                    break;
            }
            sz += (long)length * height;

            // A width*height plane of 16-bit values is added on top of the pixel rows.
            sz += ((long)width * height * sizeof(ushort));

            return sz;
        }

        static int GetStride(JaldanixPixelFormat format, int width)
        {
            int bitSpanSize = 24;
            switch (format) {
                case JaldanixPixelFormat.Monochrome4:
                case JaldanixPixelFormat.Monochrome8:
                    bitSpanSize = 8; break;
                case JaldanixPixelFormat.Monochrome10:
                case JaldanixPixelFormat.Monochrome11:
                    bitSpanSize = 16; break;
            }
            // Rows round up to whole 32-bit words. Width 10 at 24 bits is 240 bits, (240+31)/32 =
            // 8 words, which is 32 bytes.
            return ((bitSpanSize * width) + 31) / 32 * 4;
        }
    }
}
