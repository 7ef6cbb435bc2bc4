/*
 * Declares imaging types shared with native code: byte-packed structs for points, rectangles,
 * palettes and tiled block images, interfaces for file-mapped DIB sources and draggable
 * thumbnails, and P/Invoke entry points into VSImagingET.dll for resizing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using Win32API;

namespace MiraTo.Imaging
{
    public enum Origin
    {
        OriginTopLeft,
        OriginBottomLeft,
    }

    public enum ScaleDirection
    {
        Horizontal,
        Vertical,
    }

    public enum JaldanixGrayScaleComponent
    {
        Avg,
        R,
        G,
        B,
    }

    /// <summary>
    /// Pack = 1 removes padding, so fields sit back to back in declaration order for exchange with
    /// native code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JaldanixPoint
    {
        public int X;
        public int Y;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JaldanixPointF
    {
        public float X;
        public float Y;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JaldanixRect
    {
        public int X;
        public int Y;
        public uint Width;
        public uint Height;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JaldanixColorPalette
    {
        public uint PaletteCount;
        /// <summary>
        /// This is a raw pointer, so code that reads it must be compiled as unsafe, and nothing in
        /// this struct frees the memory it points to.
        /// </summary>
        public unsafe GDI32.RGBQUAD* Palette;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BlockImageData
    {
        public uint Width;
        public uint Height;
        public int BlockWidth;
        public int BlockHeight;
        public int BlockCol;
        public int BlockRow;

        public JaldanixPixelFormat PixelFormat;

        public IntPtr pFileMapImage;
        public IntPtr Palette;
    }

    /// 원본 파일을 로딩 하여 WindowsAPI SetDIBintsToDevice 함수에 적용 할 수 있도록 변환하는 Class
    public interface IFileMapDIB : IDisposable
    {
        string FilePath { get; }
        int ImageWidth { get; }
        int ImageHeight { get; }
        int ImageStride { get; }
        JaldanixPixelFormat ImagePixelFormat { get; }
        ETColorPalette ImageColorPalette { get; }
        IntPtr DibHeader { get; }

        IntPtr GetImageData();
        void ReleaseImageData(IntPtr pImage);
    }

    public enum MemMode
    {
        /// <summary>
        /// The values are written out explicitly, so stored or passed numbers keep their meaning
        /// even if the members are reordered.
        /// </summary>
        PointerMultiple4Mode = 0,

        HandleMultiple4Mode = 1,

        PointerNonMultipleBytesMode = 2,

        HandleNonMultipleBytesMode = 3,
    }

    internal interface ICustomThumbDibImage
    {
        event EventHandler Dragged;

        bool Visible { get; }
        Point Offset { get; set; }

        Size Size { get; }
        int Width { get; }
        int Height { get; }
        Rectangle Bounds { get; }
        bool IsDragging { get; }

        void Draw(IntPtr hDC, IntPtr memDC2, Size clientSize, Rectangle clipRectangle, Rectangle imageRectOnScreenPos);
        void BeginDrag(Point mousePos);
        void EndDrag();
        void Drag(Point mousePos);
    }

    internal static class ResizeFilter
    {
        internal enum ResizeFilterMethod
        {
            /// <summary>
            /// These numbers are passed straight to the native resize as the filter code, so
            /// renumbering them changes the filter used.
            /// </summary>
            Lanzcos = 8,
            Hermite = 11
        }

        /// <summary>
        /// Strides are passed apart from widths, so they can exceed width times bytes per pixel,
        /// e.g. a 32-byte stride for 10 pixels of 3 bytes; the bool return uses default Win32 BOOL
        /// marshaling.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern bool JaldanixResizeDib(
          /* IN */ IntPtr pImgSrc
          , /* IN */ int uSrcWidth
          , /* IN */ int uSrcHeight
          , /* IN */ uint uSrcRowStride
          , /* IN/OUT */ IntPtr pImgDest
          , /* IN */ int uDestWidth
          , /* IN */ int uDestHeight
          , /* IN */ uint uOutRowStride
          , /* IN */ uint uBytesPerPixel
          , /* IN */ ResizeFilterMethod uFilter
          );

        /// <summary>
        /// Unlike JaldanixResizeDib, this takes channels per pixel rather than bytes per pixel, has
        /// no filter argument and returns an int.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern int JaldanixResizeImage16(
            IntPtr pImgSrc
            , int uSrcWidthPix
            , int uSrcHeight
            , uint uSrcRowStride
            , IntPtr pImgDest
            , int uDestWidthPix
            , int uDestHeight
            , uint uDestRowStride
            , uint uChannelsPerPixel
            );
    }
}
