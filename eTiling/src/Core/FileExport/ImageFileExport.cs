/*
 * Writes one image buffer to a BMP, JPEG, TIFF or FRN file, optionally with a measuring scale
 * processed into it first and optionally cut to a rectangle. The constructors fix the format and
 * every export setting. Do then picks the source or display buffer of the ETImageData by format
 * and calls DrawScale on it when asked. If a non-empty rectangle is given, it copies that region
 * into a temporary buffer. It hands the result to the matching Jaldanix save call or the MiraTo
 * JPEG persister. DrawScale works through a GDI memory device context in tiles of at most
 * 1600×1200 pixels.
 */
using System;
using System.Drawing;
using eTiling.Imaging;
using Win32API;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling.Core.FileExport
{
    /// <summary>
    /// Class to export generic file
    /// </summary>
    internal class ImageFileExport : IFileExport
    {
        /// <summary>
        /// Quality used by the constructors that take no quality argument.
        /// </summary>
        public const int JpegQuality = 90;
        private readonly ETImageData image;
        private readonly ImageExportFormat format;
        /// <summary>
        /// Every constructor chain ends in the first constructor, which always assigns this, so the
        /// initializer value is never the one Do reads.
        /// </summary>
        private int jpegQaulity = 98;
        private readonly bool drawScale;
        /// <summary>
        /// Passed to ScaleAppearancePainter.Draw; the two-argument constructor sets it to null
        /// together with drawScale false.
        /// </summary>
        private ScaleAppearance scaleAppearance;
        /// <summary>
        /// Calibration given to the scale painter and written into FRN files; calibrationUnit is
        /// used only for FRN.
        /// </summary>
        private double calibration;
        private string calibrationUnit;
        /// <summary>
        /// Filled from the calibration text file each time an FRN export runs; the other formats do
        /// not touch it.
        /// </summary>
        private JaldanixCalibrationET gCalibration;
        private double resizeScale;
        /// <summary>
        /// Resolution values written to JPEG Exif and to TIFF. For JPEG, an axis is written only
        /// when its Denominator is above zero, and the unit only when it is not 0xffff.
        /// </summary>
        private VsUFraction xResolution;
        private VsUFraction yResolution;
        private ushort resolutionUnit;

        public ImageFileExport(ETImageData _image, ImageExportFormat _format, int _jpegQaulity, bool _drawScale, ScaleAppearance _scaleAppearance, double _calibration, string _calibrationUnit, double _resizeScale, VsUFraction xRes, VsUFraction yRes, ushort resUnit)
        {
            image = _image;
            format = _format;
            jpegQaulity = _jpegQaulity;
            drawScale = _drawScale;
            scaleAppearance = _scaleAppearance;
            calibration = _calibration;
            calibrationUnit = _calibrationUnit;
            resizeScale = _resizeScale;
            this.xResolution = xRes;
            this.yResolution = yRes;
            this.resolutionUnit = resUnit;
        }

        /// <summary>
        /// Same as the full constructor with JpegQuality (90) as the JPEG quality.
        /// </summary>
        public ImageFileExport(ETImageData _image, ImageExportFormat _format, bool _drawScale, ScaleAppearance _scaleAppearance, double _calibration, string _calibrationUnit, double _resizeScale, VsUFraction xRes, VsUFraction yRes, ushort resUnit)
            : this(_image, _format, JpegQuality, _drawScale, _scaleAppearance, _calibration, _calibrationUnit, _resizeScale, xRes, yRes, resUnit)
        {
        }

        /// <summary>
        /// Plain export: no scale, calibration 1.0 in "pixel", resize scale 1.0, default resolution
        /// fractions and resolution unit 0.
        /// </summary>
        public ImageFileExport(ETImageData _image, ImageExportFormat _format)
            : this(_image, _format, false, null, 1.0, "pixel", 1.0, new VsUFraction(), new VsUFraction(), 0)
        {
        }
        
        #region IDisposable メンバ

        public void Dispose()
        {
        }

        #endregion

        /// <summary>
        /// Exports to _fileName; an empty _clippingRect exports the whole buffer. The chosen source
        /// buffers belong to image and are not freed here; only the clip copy made below is.
        /// </summary>
        public void Do(string _fileName, Rectangle _clippingRect)
        {
            IntPtr srcImage = IntPtr.Zero;
            ETColorPalette srcPalette = null;
            switch (format)
            {
                // TIFF and FRN take the source data buffer. BMP takes it only when it is 32-bit
                // ARGB and uses the display buffer otherwise. JPEG and any other value take the
                // display buffer.
                case ImageExportFormat.Tiff:
                case ImageExportFormat.Frn:
                    srcImage = image.SrcImage;
                    srcPalette = image.SrcImageColorPalette;
                    break;
                case ImageExportFormat.Bmp:
                    if (image.SrcImagePixelFormat == JaldanixPixelFormat.PF_32BIT_ARGB)
                    {
                        srcImage = image.SrcImage;
                        srcPalette = image.SrcImageColorPalette;
                    }
                    else
                    {
                        srcImage = image.DisplayImage;
                        srcPalette = image.DisplayImageColorPalette;
                    }
                    break;
                case ImageExportFormat.Jpeg:
                default:
                    srcImage = image.DisplayImage;
                    srcPalette = image.DisplayImageColorPalette;
                    break;
            }

            // Runs before clipping, so the clip copies the buffer as DrawScale left it.
            if (drawScale)
            {
                DrawScale(srcImage);
            }


            IntPtr pClippedImage = IntPtr.Zero;
            if (!_clippingRect.IsEmpty)
            {
                ImageData src = Utility.MarshalPtrToImageData(srcImage);
                // The clip buffer is sized to the rectangle and takes the source's pixel format.
                pClippedImage = JaldanixCommon.JaldanixAllocImageData(_clippingRect.Width, _clippingRect.Height, src.PixelFormat);
                ImageData clipped = Utility.MarshalPtrToImageData(pClippedImage);

                // A palette is copied only when the new buffer has one and the image supplies one.
                if (clipped.Palette != IntPtr.Zero && srcPalette != null)
                {
                    srcPalette.CopyToJaldanixColorPalette(clipped.Palette);
                }

                // Width and Height are cast to uint for JaldanixRect; X and Y are taken as given.
                JaldanixRect clip = new JaldanixRect();
                clip.X = _clippingRect.X;
                clip.Y = _clippingRect.Y;
                clip.Width = (uint)_clippingRect.Width;
                clip.Height = (uint)_clippingRect.Height;
                JaldanixCommon.JaldanixCopyImageDataRect(srcImage, pClippedImage, clip);
            }

            IntPtr exportImage;
            if (pClippedImage == IntPtr.Zero)
            {
                exportImage = srcImage;
            }
            else
            {
                exportImage = pClippedImage;
            }

            switch (format)
            {
                case ImageExportFormat.Bmp:
                    JaldanixCommon.JaldanixSaveImageDataToBmp(exportImage, _fileName);
                    break;
                case ImageExportFormat.Jpeg:
                    JpegFileSaveDependentData opt = new JpegFileSaveDependentData();
                    opt.Quality = jpegQaulity;

                    // A Denominator of zero or less leaves the Exif X resolution unset; the next
                    // test does the same for Y.
                    if (xResolution.Denominator > 0)
                    {
                        opt.Exif.SetXResolution(this.xResolution);
                    }

                    if (yResolution.Denominator > 0)
                    {
                        opt.Exif.SetYResolution(this.yResolution);
                    }

                    // 0xffff skips the unit. The two-argument constructor passes 0, which does not
                    // match 0xffff, so a unit of 0 is written.
                    if (resolutionUnit != 0xffff)
                    {
                        opt.Exif.SetResolutionUnit(this.resolutionUnit);
                    }

                    // Wraps the export buffer for the MiraTo JPEG persister; this local hides the
                    // image field inside this case.
                    JaldanixImageData image = new JaldanixImageData(exportImage, false);
                    new MiraTo.Imaging.Persister.JpegFilePersister().Save(_fileName, image, opt);
                    break;
                case ImageExportFormat.Tiff:
                    JaldanixCommon.JaldanixSaveImageDataToTiff(exportImage, _fileName, this.xResolution, this.yResolution, this.resolutionUnit);
                    break;
                case ImageExportFormat.Frn:
                    JaldanixCalibrationText cal = new JaldanixCalibrationText();
                    // Loads calibration from the calibration text file into gCalibration; its
                    // fields are then copied into the FRN calibration struct.
                    cal.FileRead(out gCalibration);
                    JaldanixCommon.JaldanixFrnCalibration frnCalibration = new JaldanixCommon.JaldanixFrnCalibration();
                    frnCalibration.Type = gCalibration.Type;
                    frnCalibration.Coefficient = gCalibration.Coefficient;
                    frnCalibration.Unit = gCalibration.Unit;
                    frnCalibration.IsEnableMinus = gCalibration.IsEnableMinus;
                    // The Y-axis name is a fixed 32-byte field. A longer name keeps its first 32
                    // bytes, and a 10-byte name leaves the other 22 bytes zero.
                    frnCalibration.YAxisName = new byte[32];
                    Array.Copy(gCalibration.YAxisName, frnCalibration.YAxisName, Math.Min(gCalibration.YAxisName.Length, frnCalibration.YAxisName.Length));
                    JaldanixCommon.JaldanixSaveFrn(_fileName, exportImage, calibration, calibrationUnit, frnCalibration);
                    break;
            }

            // Frees only the clip buffer allocated above; when no clip was made, exportImage
            // points at a buffer owned by image.
            if (pClippedImage != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeImageData(pClippedImage);
            }
        }

        /// <summary>
        /// Processes the image in tiles of at most 1600×1200 pixels. Each tile is blitted from the
        /// image into a DIB section selected into a memory DC. The scale is painted on that DC with
        /// offsets that place the tile within the whole image, and each tile row is then moved
        /// between image memory and the DIB section with Kernel32.CopyMemory. A failure to create
        /// the DC, a header or the selection returns before any tile is processed.
        /// </summary>
        private void DrawScale(IntPtr pImage)
        {
            ImageData imageData = Utility.MarshalPtrToImageData(pImage);

            IntPtr ptrDIBInfo = IntPtr.Zero;
            IntPtr hdcMem = IntPtr.Zero;
            IntPtr hdcScan = IntPtr.Zero;
            IntPtr hbmMem = IntPtr.Zero;
            IntPtr hbmOld = IntPtr.Zero;
            IntPtr ptrScanInfo = IntPtr.Zero;

            try
            {
                hdcScan = GDI32.CreateCompatibleDC(IntPtr.Zero);
                if (hdcScan == IntPtr.Zero)
                {
                    return;
                }

                // A 4000×3000 image gives sizeX 1600 and sizeY 1200, with tiles at x 0, 1600, 3200
                // and y 0, 1200, 2400; a 1000×800 image is a single tile of its own size.
                int sizeX = Math.Min(1600, (int)imageData.Width);
                int sizeY = Math.Min(1200, (int)imageData.Height);

                int stride = 0;

                {
                    // A scratch image of tile size in the source's pixel format exists only to
                    // build the tile DIB header and read the tile stride. It is freed at once,
                    // while the header stays in ptrScanInfo until the finally block.
                    IntPtr pScanData = JaldanixCommon.JaldanixAllocImageData(
                        sizeX,
                        sizeY,
                        imageData.PixelFormat);
                    try
                    {
                        // Palette formats get the source palette copied into the scratch image
                        // before its header is built.
                        if (imageData.Palette != IntPtr.Zero)
                        {
                            JaldanixCommon.JaldanixCopyImageDataPalette(pImage, pScanData);
                        }

                        ptrScanInfo = JaldanixCommon.JaldanixAllocDibHeaderFromImageDataEx(pScanData);
                        if (ptrScanInfo == IntPtr.Zero)
                        {
                            return;
                        }

                        stride = Utility.MarshalPtrToImageData(pScanData).Stride;
                    }
                    finally
                    {
                        JaldanixCommon.JaldanixFreeImageData(pScanData);
                    }
                }

                // This header describes the whole image and is the one StretchDIBits uses to read
                // imageData.Scan0.
                ptrDIBInfo = JaldanixCommon.JaldanixAllocDibHeaderFromImageDataEx(pImage);
                if (ptrDIBInfo == IntPtr.Zero)
                {
                    return;
                }

                IntPtr pBits = IntPtr.Zero;
                // pBits receives the DIB section's pixel memory, whose rows follow the tile stride
                // read above.
                hbmMem = GDI32.CreateDIBSection(
                    hdcScan, 
                    ptrScanInfo, 
                    0, 
                    ref pBits, 
                    IntPtr.Zero, 
                    0);

                // A zero from SelectObject ends the method; the finally block then releases
                // whatever was created so far.
                hbmOld = GDI32.SelectObject(hdcScan, hbmMem);
                if (hbmOld == IntPtr.Zero)
                {
                    return;
                }

                for (int j = 0; j < imageData.Height; j += sizeY)
                {
                    for (int i = 0; i < imageData.Width; i += sizeX)
                    {
                        // Copies the image region at (i, j), sizeX by sizeY, to the DC origin. On
                        // an edge tile only part of that region lies inside the image, and the row
                        // copy below limits itself to that part.
                        GDI32.StretchDIBits(
                            hdcScan,
                            0,
                            0,
                            sizeX,
                            sizeY,
                            i,
                            j,
                            sizeX,
                            sizeY,
                            imageData.Scan0,
                            ptrDIBInfo,
                            0,
                            (uint)GDI32.RasterOperation.SRCCOPY);

                        // Offsets -i and j + sizeY - Height move the painter's whole-image
                        // coordinates onto this tile: with Height 3000 and sizeY 1200, tile j = 0
                        // gets -1800 and tile j = 2400 gets 600.
                        ScaleAppearancePainter.Draw(hdcScan, scaleAppearance, (int)imageData.Width, (int)imageData.Height, -i, (int)(j + sizeY - imageData.Height), 1.0, 0, 0, calibration);

                        // Rows run from j to the tile end or the image bottom, and image row k
                        // pairs with DIB row k - j. The byte count is limited to the columns left,
                        // e.g. min(1600, 4000 - 3200) = 800 pixels times BytesPerPixel.
                        for (int k = j; k < Math.Min(j + sizeY, imageData.Height); ++k)
                        {
                            IntPtr from = new IntPtr(imageData.Scan0.ToInt64() + k * imageData.Stride + i * imageData.BytesPerPixel);
                            IntPtr to = new IntPtr(pBits.ToInt64() + (k - j) * stride);

                            Kernel32.CopyMemory(
                                from,
                                to,
                                (int)Math.Min(sizeX, imageData.Width - i) * imageData.BytesPerPixel);
                        }
                    }
                }
            }
            finally
            {
                // Deselects the DIB section before the DC and the bitmap are deleted.
                if (hbmOld != IntPtr.Zero)
                {
                    GDI32.SelectObject(hdcScan, hbmOld);
                }

                if (hdcScan != IntPtr.Zero)
                {
                    GDI32.DeleteDC(hdcScan);
                }

                if (ptrDIBInfo != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeDibHeader(ptrDIBInfo);
                }
                if (ptrScanInfo != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeDibHeader(ptrScanInfo);
                }

                if (hbmMem != IntPtr.Zero)
                {
                    GDI32.DeleteObject(hbmMem);
                }
            }
        }
    }
}
