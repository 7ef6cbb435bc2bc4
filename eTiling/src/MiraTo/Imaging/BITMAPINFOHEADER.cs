/*
 * Mirrors the DIB header in native field order, so width, height and bit count sit at byte offsets
 * 4, 8 and 14.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging
{
    /// <summary>
    /// The 40-byte header of a DIB.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BITMAPINFOHEADER
    {
        public uint biSize;
        public int biWidth;
        /// <summary>
        /// Negative for top-down rows; DibProperty uses its absolute value.
        /// </summary>
        public int biHeight;
        public ushort biPlanes;
        public ushort biBitCount;
        public uint biCompression;
        public uint biSizeImage;
        public int biXPelsPerMeter;
        public int biYPelsPerMeter;
        public uint biClrUsed;
        public uint biClrImportant;
    }
}
