using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using MiraTo;
using MiraTo.Imaging;
using MiraTo.Imaging.Persister;
using eTiling.Imaging;
using static MiraTo.Imaging.ResizeFilter;

namespace eTiling
{
    /// <summary>
    /// Image helpers of the tiling: loading image files, converting between native image data
    /// (ImageData, freed with JaldanixFreeImageData) and packed DIBs (freed with JaldanixFreeDIB),
    /// clipping, resizing and flipping.
    /// </summary>
    internal static class TilingUtility
    {
        #region Files
        public static bool FileExists(string fileName)
        {
            return File.Exists(fileName);
        }

        public static void DeleteFile(string fileName)
        {
            File.Delete(fileName);
        }

        /// <summary>File size in bytes.</summary>
        public static ulong GetSize(string fileName)
        {
            return (ulong)new FileInfo(fileName).Length;
        }

        /// <summary>The colour bitmap of an OLS file is named in it and lies beside it.</summary>
        public static string GetOlsColorFilePath(string olsFileName, string colorFileName)
        {
            return Path.Combine(Path.GetDirectoryName(olsFileName), colorFileName);
        }

        /// <summary>Pixel size of the (texture) image of a file.</summary>
        public static Size GetImageSize(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLower())
            {
                case ".tdr":
                    int width, height;
                    Jaldanix3DDataFileInOut.Get3DDataSize(fileName, out width, out height, new StringBuilder(255));
                    return new Size(width, height);
                case ".ols":
                case ".lext":
                case ".tdv":
                case ".vk1":
                case ".vk3":
                case ".vk4":
                    IntPtr texture = ImageFileLoader.LoadTextureImage(fileName);
                    try
                    {
                        ImageData data = texture.MarshalPtrToImageData();
                        return new Size(data.Width, data.Height);
                    }
                    finally
                    {
                        JaldanixCommon.JaldanixFreeImageData(texture);
                    }
                case ".frn":
                    using (JaldanixImageData image = LoadImageData(fileName))
                    {
                        return new Size(image.Width, image.Height);
                    }
                default:
                    using (FileStream stream = File.OpenRead(fileName))
                    using (Image image = Image.FromStream(stream, false, false))
                    {
                        return image.Size;
                    }
            }
        }

        /// <summary>The image of a file read by its extension, as image data.</summary>
        private static JaldanixImageData LoadImageData(string fileName)
        {
            return (JaldanixImageData)new JaldanixImagePersister().LoadbyExt(fileName);
        }

        /// <summary>The image of a file as a DIB, or IntPtr.Zero when it cannot be read.</summary>
        public static IntPtr LoadBitmapHandle(string fileName)
        {
            try
            {
                using (JaldanixImageData image = LoadImageData(fileName))
                {
                    return ImageDataToDib(image.ImageDataPointer);
                }
            }
            catch (Exception ex)
            {
                Logging.TraceLog.WriteExceptionInfo(ex);
                return IntPtr.Zero;
            }
        }

        public static Bitmap LoadBitmap(string fileName)
        {
            return LoadBitmap(fileName, new VsRange(0, 65535));
        }

        /// <summary>16-bit images are mapped to 8 bits over displayRange.</summary>
        public static Bitmap LoadBitmap(string fileName, VsRange displayRange)
        {
            using (ETImageData image = new ETImageData(LoadImageData(fileName).Release()))
            {
                image.DisplayRange = displayRange;
                image.UpdateImage();
                return ImageDataToBitmap(image.DisplayImage);
            }
        }

        /// <summary>As LoadBitmap; exif receives the file's Exif data (null when it has none).</summary>
        public static Bitmap LoadBitmap(string fileName, VsRange displayRange, ref ExifDependentData exif)
        {
            exif = new JaldanixImagePersister().LoadExif(fileName);
            return LoadBitmap(fileName, displayRange);
        }

        public static Bitmap LoadBitmapThumbnail(string fileName, Size size)
        {
            using (Bitmap bitmap = LoadBitmap(fileName))
            {
                return new Bitmap(bitmap, size);
            }
        }
        #endregion

        #region Image data and DIBs
        /// <summary>A Bitmap copy of the image; formats other than 8 and 24 bits go through 24-bit colour.</summary>
        public static Bitmap ImageDataToBitmap(IntPtr pImageData)
        {
            ImageData data = pImageData.MarshalPtrToImageData();
            if (data.BytesPerPixel == 1 || data.BytesPerPixel == 3)
            {
                using (JaldanixImageData image = new JaldanixImageData(pImageData, false))
                {
                    return image.GetBitmap();
                }
            }
            using (JaldanixImageData image = new JaldanixImageData(data.Width, data.Height, JaldanixPixelFormat.Bgr24))
            {
                JaldanixCommon.JaldanixCopyImageData(pImageData, image.ImageDataPointer);
                return image.GetBitmap();
            }
        }

        /// <summary>A new DIB (bottom-up rows) holding a copy of the image's pixels and palette.</summary>
        public static unsafe IntPtr ImageDataToDib(IntPtr pImageData)
        {
            ImageData data = pImageData.MarshalPtrToImageData();
            IntPtr dib = JaldanixCommon.JaldanixAllocDIB(data.Width, data.Height, (int)data.PixelFormat);
            DibProperty property = new DibProperty(dib);
            byte* bits = (byte*)JaldanixCommon.JaldanixFindDIBBits(dib);
            int length = Math.Min(data.Stride, property.Stride);
            for (int y = 0; y < data.Height; y++)
            {
                int sy = (data.Origin == JaldanixOrigin.BottomLeft) ? data.Height - 1 - y : y;
                Buffer.MemoryCopy((byte*)data.Scan0 + sy * data.Stride, bits + (data.Height - 1 - y) * property.Stride, length, length);
            }
            if (data.Palette != IntPtr.Zero)
            {
                ETColorPalette.CreateFromVisColorPalette(data.Palette).CopyToDib(dib);
            }
            return dib;
        }

        /// <summary>A header-only image data over the DIB's pixels, freed with JaldanixFreeImageDataHeader.</summary>
        public static IntPtr JaldanixDibToImageData(IntPtr dib)
        {
            return JaldanixCommon.JaldanixDibToImageData(dib);
        }

        /// <summary>A new image of the rectangle, in the same format and row order.</summary>
        public static IntPtr ClipImageData(IntPtr pImageData, Rectangle rect)
        {
            ImageData data = pImageData.MarshalPtrToImageData();
            IntPtr clipped = JaldanixCommon.JaldanixAllocImageDataEx(rect.Width, rect.Height, data.PixelFormat, (Origin)data.Origin,
                MemMode.PointerMultiple4Mode);
            JaldanixCommon.JaldanixCopyImageDataRect(pImageData, clipped,
                new JaldanixRect { X = rect.X, Y = rect.Y, Width = (uint)rect.Width, Height = (uint)rect.Height });
            return clipped;
        }

        /// <summary>A new image converted to pixelFormat (16-bit values scaled to 8 bits, grey and colour by luminance).</summary>
        public static IntPtr ConvertPixelFormat(ImageData data, JaldanixPixelFormat pixelFormat)
        {
            IntPtr converted = JaldanixCommon.JaldanixAllocImageDataEx(data.Width, data.Height, pixelFormat, (Origin)data.Origin,
                MemMode.PointerMultiple4Mode);
            IntPtr source = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ImageData)));
            try
            {
                Marshal.StructureToPtr(data, source, false);
                JaldanixCommon.JaldanixCopyImageData(source, converted);
            }
            finally
            {
                Marshal.FreeHGlobal(source);
            }
            return converted;
        }

        /// <summary>
        /// Flips the rows in memory and the image's origin with them, so the picture stays the same
        /// while the row order changes (top-down to bottom-up and back).
        /// </summary>
        public static void RotateFlip(IntPtr pImageData)
        {
            JaldanixCommon.JaldanixFlipVertical(pImageData);
            IntPtr origin = pImageData + (int)Marshal.OffsetOf(typeof(ImageData), "Origin");
            Marshal.WriteInt32(origin, 1 - Marshal.ReadInt32(origin));
        }

        /// <summary>Swaps the red and blue samples of a 24- or 32-bit colour image.</summary>
        public static unsafe void FlipRgb(IntPtr pImageData)
        {
            ImageData data = pImageData.MarshalPtrToImageData();
            for (int y = 0; y < data.Height; y++)
            {
                byte* p = (byte*)data.Scan0 + y * data.Stride;
                for (int x = 0; x < data.Width; x++, p += data.BytesPerPixel)
                {
                    byte b = p[0];
                    p[0] = p[2];
                    p[2] = b;
                }
            }
        }
        #endregion

        #region Resizing
        public static Size CalculateResizeImageSize(int width, int height, double scale)
        {
            return new Size(Math.Max(1, (int)(width * scale)), Math.Max(1, (int)(height * scale)));
        }

        public static IntPtr ResizeImageData(IntPtr pImageData, double scale)
        {
            ImageData data = pImageData.MarshalPtrToImageData();
            return ResizeImageData(pImageData, CalculateResizeImageSize(data.Width, data.Height, scale));
        }

        /// <summary>A new image of the size, in the same format and row order.</summary>
        public static IntPtr ResizeImageData(IntPtr pImageData, Size size)
        {
            ImageData data = pImageData.MarshalPtrToImageData();
            IntPtr resized = JaldanixCommon.JaldanixAllocImageDataEx(size.Width, size.Height, data.PixelFormat, (Origin)data.Origin,
                MemMode.PointerMultiple4Mode);
            ResizeImageData(pImageData, resized);
            return resized;
        }

        /// <summary>
        /// Resamples the source into the destination of the same format: Lanczos for 8- and 16-bit
        /// samples, the nearest pixel for indexed and other formats.
        /// </summary>
        public static void ResizeImageData(IntPtr pSrcImageData, IntPtr pDstImageData)
        {
            ResizeImageData(pSrcImageData, pDstImageData, false);
        }

        private static unsafe void ResizeImageData(IntPtr pSrcImageData, IntPtr pDstImageData, bool nearest)
        {
            ImageData s = pSrcImageData.MarshalPtrToImageData();
            ImageData d = pDstImageData.MarshalPtrToImageData();
            if (s.Palette != IntPtr.Zero && d.Palette != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixCopyImageDataPalette(pSrcImageData, pDstImageData);
            }
            switch (nearest ? JaldanixPixelFormat.Unknown : s.PixelFormat)
            {
                case JaldanixPixelFormat.Gray8:
                case JaldanixPixelFormat.Bgr24:
                case JaldanixPixelFormat.BGRColor32:
                    JaldanixResizeDib(s.Scan0, s.Width, s.Height, (uint)s.Stride, d.Scan0, d.Width, d.Height, (uint)d.Stride,
                        (uint)s.BytesPerPixel, ResizeFilterMethod.Lanzcos);
                    break;
                case JaldanixPixelFormat.Gray16:
                case JaldanixPixelFormat.Bgr48:
                    JaldanixResizeImage16(s.Scan0, s.Width, s.Height, (uint)s.Stride / 2, d.Scan0, d.Width, d.Height, (uint)d.Stride / 2,
                        (uint)s.BytesPerPixel / 2);
                    break;
                default:
                    for (int y = 0; y < d.Height; y++)
                    {
                        byte* src = (byte*)s.Scan0 + (y * s.Height / d.Height) * s.Stride;
                        byte* dst = (byte*)d.Scan0 + y * d.Stride;
                        for (int x = 0; x < d.Width; x++)
                        {
                            Buffer.MemoryCopy(src + (x * s.Width / d.Width) * s.BytesPerPixel, dst + x * d.BytesPerPixel, d.BytesPerPixel,
                                s.BytesPerPixel);
                        }
                    }
                    break;
            }
            if (s.Origin != d.Origin)
            {
                JaldanixCommon.JaldanixFlipVertical(pDstImageData);
            }
        }

        /// <summary>A new DIB of the image (image data, not a DIB) resized to size.</summary>
        public static IntPtr ResizeDib(IntPtr pImageData, Size size)
        {
            return ResizeDib(pImageData, size, false);
        }

        private static IntPtr ResizeDib(IntPtr pImageData, Size size, bool nearest)
        {
            ImageData data = pImageData.MarshalPtrToImageData();
            IntPtr resized = JaldanixCommon.JaldanixAllocImageDataEx(size.Width, size.Height, data.PixelFormat, (Origin)data.Origin,
                MemMode.PointerMultiple4Mode);
            ResizeImageData(pImageData, resized, nearest);
            try
            {
                return ImageDataToDib(resized);
            }
            finally
            {
                JaldanixCommon.JaldanixFreeImageData(resized);
            }
        }

        /// <summary>A new DIB of the DIB resized by scale, or IntPtr.Zero when the size stays the same.</summary>
        public static IntPtr ResizeDib(IntPtr dib, double scale)
        {
            return ResizeDib(dib, scale, false);
        }

        private static IntPtr ResizeDib(IntPtr dib, double scale, bool nearest)
        {
            IntPtr image = JaldanixCommon.JaldanixDibToImageData(dib);
            try
            {
                ImageData data = image.MarshalPtrToImageData();
                Size size = CalculateResizeImageSize(data.Width, data.Height, scale);
                return size == new Size(data.Width, data.Height) ? IntPtr.Zero : ResizeDib(image, size, nearest);
            }
            finally
            {
                JaldanixCommon.JaldanixFreeImageDataHeader(image);
            }
        }

        /// <summary>As ResizeDib, for DIBs of 32-bit grey (height) samples, which are taken from the nearest pixel.</summary>
        public static IntPtr Resize32bppGrayScaleDib(IntPtr dib, double scale)
        {
            return ResizeDib(dib, scale, true);
        }
        #endregion

        /// <summary>Whether two calibration values are the same.</summary>
        public static bool Equals(double a, double b)
        {
            return Math.Abs(a - b) <= 1e-9 * Math.Max(Math.Abs(a), Math.Abs(b));
        }
    }
}
