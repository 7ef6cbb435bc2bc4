/*
 * Platform-invoke declarations for libtiff, loaded from libtiff3.dll, plus the numeric TIFF tag
 * IDs that are passed to TIFFGetField. In the usual flow, TIFFOpen returns a handle, and tags are
 * read. Each strip is then decoded into a buffer of TIFFStripSize bytes, and the handle goes back
 * through TIFFClose.
 */
using System;
using System.Runtime.InteropServices;

namespace eTiling.Imaging
{
    internal class LibTiff
    {
        /// <summary>
        /// Tag numbers come from the TIFF specification. Width and length use the int overload,
        /// bits-per-sample and samples-per-pixel use ushort, and the description uses string.
        /// </summary>
        public const int TIFFTAG_IMAGEWIDTH = 256;
        public const int TIFFTAG_IMAGELENGTH = 257;
        public const int TIFFTAG_BITSPERSAMPLE = 258;
        public const int TIFFTAG_SAMPLESPERPIXEL = 277;
        public const int TIFFTAG_IMAGEDESCRIPTION = 270;
        public const int TIFFTAG_ROWSPERSTRIP = 278;

        [DllImport("libtiff3.dll", EntryPoint = "TIFFOpen", CharSet = CharSet.Ansi)]
        public static extern IntPtr TIFFOpen(string fileName, string fileMode);

        [DllImport("libtiff3.dll", EntryPoint = "TIFFClose")]
        public static extern void TIFFClose(IntPtr tiff);

        [DllImport("libtiff3.dll", EntryPoint = "TIFFReadDirectory")]
        public static extern int TIFFReadDirectory(IntPtr tiff);

        /// <summary>
        /// libtiff's TIFFGetField is variadic, so each overload must match the tag's native type.
        /// It returns 1 when the tag is present and 0 when it is missing.
        /// </summary>
        [DllImport("libtiff3.dll", EntryPoint = "TIFFGetField")]
        public static extern int TIFFGetField(IntPtr tiff, uint tag, out int val);

        [DllImport("libtiff3.dll", EntryPoint = "TIFFGetField")]
        public static extern int TIFFGetField(IntPtr tiff, uint tag, out ushort val);

        [DllImport("libtiff3.dll", EntryPoint = "TIFFGetField")]
        public static extern int TIFFGetField(IntPtr tiff, uint tag, out string val);

        [DllImport("libtiff3.dll", EntryPoint = "TIFFGetField")]
        public static extern int TIFFGetField(IntPtr tiff, uint tag, out IntPtr val);

        [DllImport("libtiff3.dll", EntryPoint = "TIFFStripSize")]
        public static extern int TIFFStripSize(IntPtr tiff);

        [DllImport("libtiff3.dll", EntryPoint = "TIFFNumberOfStrips")]
        public static extern uint TIFFNumberOfStrips(IntPtr tiff);

        /// <summary>
        /// Returns the number of bytes decoded, or -1 on error. pData must point to at least size
        /// bytes.
        /// </summary>
        [DllImport("libtiff3.dll", EntryPoint = "TIFFReadEncodedStrip")]
        public static extern int TIFFReadEncodedStrip(IntPtr tiff, uint strip, IntPtr pData, int size);

        public LibTiff()
        {
        }
    }
}
