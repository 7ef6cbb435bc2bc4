/*
 * Builds one large mosaic from many positioned tile images for file export, with variants for
 * color, color-light, light and height data. The constructor stores the tiles, a map of per-file
 * image providers and the export settings, and fixes a common top-left corner. Each Tile method
 * maps every tile's offset into export coordinates and starts a BlendDistanceImageCreator over all
 * tile rectangles. It then blends the tiles one by one into a newly allocated native buffer,
 * passing a shared 8-bit mask to every blend and to the optional complementation step. Do only
 * logs and forwards to the subclass's DoImpl, IsMemoryEnough lets callers check the export size
 * first, and ClipImage cuts a region out of a finished buffer. ProgressTiling keeps one counter
 * across all Tile calls on an instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using MiraTo;
using MiraTo.Imaging;
using eTiling.Core.ImageProvider;

namespace eTiling.Core.FileExport
{
    /// <summary>
    /// Holds the tiles and export settings shared by every export format. Subclasses choose which
    /// Tile methods to run, how many sub-images each tile yields and how output is written. Every
    /// nint returned by the Tile and ClipImage methods is a native buffer that the caller owns and
    /// must free.
    /// </summary>
    internal abstract class MultiImageExportBase : IDisposable
    {
        /// <summary>
        /// Tiles in processing order. The index of each tile also indexes the rectangle list built
        /// in every Tile method, and the blend-distance sequence is consumed in this same order.
        /// </summary>
        protected readonly ThumbDibImage[] images;
        /// <summary>
        /// Providers keyed by each tile's SourceFilePath. A tile path with no key makes the
        /// Dictionary indexer throw KeyNotFoundException. A provider lacking the interface a Tile
        /// method needs makes that tile be skipped. Count is also part of the progress denominator.
        /// </summary>
        protected readonly Dictionary<string, IImageProvider> additionalProviders;
        /// <summary>
        /// Corner computed by ThumbDibAnalyze from all tiles; every tile offset is taken relative
        /// to it before scaling, so tile positions are expressed in export-buffer coordinates.
        /// </summary>
        protected readonly Point topleft;
        /// <summary>
        /// Pixel size of every mosaic buffer and mask allocated here. Tile positions and sizes are
        /// scaled by resizeScale but this size is used as given, so it must already be in scaled
        /// units.
        /// </summary>
        protected readonly Size exportSize;
        protected readonly Color backColor;
        /// <summary>
        /// Factor applied to tile offsets and sizes. At exactly 1 the tile size is taken unchanged.
        /// When a resize helper returns IntPtr.Zero, the unresized source DIB is drawn instead.
        /// </summary>
        protected readonly double resizeScale;
        /// <summary>
        /// Passed unchanged to every native blend call. tableHi reaches only the color and light
        /// blends; the height blends pass a fixed 255 in that slot.
        /// </summary>
        protected readonly int bCorrectIntensity;
        protected readonly int tableHi;
        protected readonly bool doBlending;
        /// <summary>
        /// Tiles blended by this instance across all Tile calls. It is never reset, so progress
        /// keeps growing when a subclass runs several Tile methods in one export.
        /// </summary>
        private int tiledImageCount = 0;

        /// <summary>
        /// Subclass export body, reached through Do. It receives the cancellation and progress
        /// sink, the output path, the clipping rectangle, the optional complementation step and the
        /// creator's process limit.
        /// </summary>
        protected abstract void DoImpl(IBackgroundWorker bgw, string _fileName, Rectangle _clippingRect, ITilingComplementation tilingComplementation, int blendDistanceImageCreatorMaxProcess);
        /// <summary>
        /// Number of Tile passes a subclass makes per provider. ProgressTiling multiplies it by the
        /// provider count to get the 100 percent mark, so it must return a positive value.
        /// </summary>
        protected abstract int GetSubImagesPerImage();
        /// <summary>
        /// Called by IsMemoryEnough only after the pixel count is known to fit in an int; returning
        /// false reports that the export buffers cannot be allocated.
        /// </summary>
        protected abstract bool TryAllocImage();

        /// <summary>
        /// Only stores the arguments and derives topleft; no native memory is allocated until a
        /// Tile method runs. The arrays and dictionary are kept by reference.
        /// </summary>
        public MultiImageExportBase(ThumbDibImage[] _images, Dictionary<string, IImageProvider> _additionalProviders, Size _exportSize, Color _backColor, double _resizeScale, int _bCorrectIntensity, int _tableHi, bool _doBlending)
        {
            this.images = _images;
            this.additionalProviders = _additionalProviders;
            this.exportSize = _exportSize;
            this.backColor = _backColor;
            this.resizeScale = _resizeScale;
            this.bCorrectIntensity = _bCorrectIntensity;
            this.tableHi = _tableHi;
            this.doBlending = _doBlending;

            ThumbDibAnalyze analyze = new ThumbDibAnalyze(this.images);
            this.topleft = analyze.TopLeft;
        }

        /// <summary>
        /// Releases nothing; subclasses that hold native buffers override it.
        /// </summary>
        public virtual void Dispose() { }

        /// <summary>
        /// Returns false without allocating when the pixel count overflows an int; otherwise the
        /// subclass's trial allocation decides.
        /// </summary>
        public bool IsMemoryEnough()
        {
            // Multiplying as double avoids int overflow. For example, 50000 x 50000 gives 2.5e9,
            // above Int32.MaxValue 2147483647, so false is returned at once. The product is a
            // pixel count; bytes per pixel of each format are left to TryAllocImage.
            double allocSizeInByte = (double)this.exportSize.Width * this.exportSize.Height;
            if (allocSizeInByte > System.Int32.MaxValue)
            {
                Logging.TraceLog.WriteLine("\t画像サイズintオーバー {0}", allocSizeInByte);
                return false;
            }
            return TryAllocImage();
        }

        /// <summary>
        /// Writes the process limit to the timing log, then runs the subclass body with the same
        /// arguments.
        /// </summary>
        public void Do(IBackgroundWorker bgw, string _fileName, Rectangle _clippingRect, ITilingComplementation tilingComplementation, int blendDistanceImageCreatorMaxProcess)
        {
            TimeMeasurer.WriteComment("MultiImageExport BlendDistanceImageCreatorMaxProcess = " + blendDistanceImageCreatorMaxProcess.ToString());
            DoImpl(bgw, _fileName, _clippingRect, tilingComplementation, blendDistanceImageCreatorMaxProcess);
        }

        /// <summary>
        /// Returns an RGB mosaic of all tiles that have a color image, or IntPtr.Zero when
        /// cancelled. Tiles whose provider lacks IColorImageProvider are left out of the picture
        /// but keep their slot in the rectangle list.
        /// </summary>
        protected nint TileColorImage(IBackgroundWorker bgw, ITilingComplementation tilingComplementation, int blendDistanceImageCreatorMaxProcess)
        {
            // This per-pixel 8-bit mask is handed to every blend call and to the complementation
            // step. It is freed in the outer finally block whether the method succeeds, is
            // cancelled or throws.
            nint pixelNumsImage = JaldanixCommon.JaldanixAllocImageData(exportSize.Width, exportSize.Height, JaldanixPixelFormat.PixelFormat8bppIndexed);
            try
            {
                // The RGB mosaic handed to the caller. It is filled with backColor first, so areas
                // no blend writes show that color.
                nint result = JaldanixCommon.JaldanixAllocImageData(exportSize.Width, exportSize.Height, JaldanixPixelFormat.Rgb24);
                JaldanixProcessing.JaldanixFillColor(result, backColor.R, backColor.G, backColor.B, new Rectangle(0, 0, exportSize.Width, exportSize.Height));
                List<Rectangle> drawingRectangleList = new List<Rectangle>();
                // Tile offset (1500, 800) with topleft (1000, 500) and scale 0.5 lands at (250,
                // 150). The int cast truncates toward zero, so an offset 1 pixel right of topleft
                // lands at 0.
                for (int index = 0; index < this.images.Length; index++)
                {
                    ThumbDibImage thumbDibImage = images[index];
                    Point image_pos = new Point((int)((thumbDibImage.Offset.X - topleft.X) * resizeScale), (int)((thumbDibImage.Offset.Y - topleft.Y) * resizeScale));
                    int width = thumbDibImage.Width;
                    int height = thumbDibImage.Height;
                    // The comparison is exact: any scale other than 1, even 0.9999, recomputes the
                    // size through CalculateResizeImageSize.
                    if (resizeScale != 1d)
                    {
                        Size size = TilingUtility.CalculateResizeImageSize(width, height, resizeScale);
                        width = size.Width;
                        height = size.Height;
                    }

                    // Rectangles are built for all tiles, including ones skipped later, so
                    // drawingRectangleList[i] stays paired with images[i] and the creator sees
                    // every rectangle.
                    drawingRectangleList.Add(new Rectangle(image_pos.X, image_pos.Y, width, height));
                }
                // The using block disposes the creator on normal exit, on cancellation and on
                // exceptions alike.
                using (var blendDistanceImageCreator = new BlendDistanceImageCreator(drawingRectangleList.ToArray(), 0, blendDistanceImageCreatorMaxProcess))
                {
                    // Started once before the loop so distance images can be fetched in tile
                    // order.
                    blendDistanceImageCreator.Start();

                    for (int imageIndex = 0; imageIndex < this.images.Length; imageIndex++)
                    {
                        // Checked before each tile. result is freed and IntPtr.Zero returned here,
                        // the using block disposes the creator, and the outer finally frees the
                        // mask. The caller must treat IntPtr.Zero as cancelled.
                        if (bgw.Canceled)
                        {
                            blendDistanceImageCreator.Terminate();
                            JaldanixCommon.JaldanixFreeImageData(result);
                            return IntPtr.Zero;
                        }

                        ThumbDibImage thumbDibImage = this.images[imageIndex];

                        // The as cast yields null for a provider of another kind. A path missing
                        // from the dictionary throws KeyNotFoundException instead.
                        IColorImageProvider colorImageProvider = this.additionalProviders[thumbDibImage.SourceFilePath] as IColorImageProvider;
                        if (colorImageProvider == null)
                        {
                            // 彩色なしのタイルがあったときは黒くしてしまうと比較しづらいので、黒画像は使わない
                            blendDistanceImageCreator.Skip();
                            continue;
                        }
                        // The provider hands out this DIB and receives it back through
                        // FreeColorImage in finally. When ResizeDib returns IntPtr.Zero the source
                        // DIB is drawn directly and there is no resized copy to free.
                        nint sourceImage = colorImageProvider.GetColorImage();
                        nint resizedImage = TilingUtility.ResizeDib(sourceImage, resizeScale);
                        nint usedImage = resizedImage == IntPtr.Zero ? sourceImage : resizedImage;
                        // Declared outside try so finally can tell whether a distance image was
                        // obtained before an exception.
                        nint pSImage = IntPtr.Zero;
                        try
                        {
                            nint image = JaldanixCommon.JaldanixDibToImageData(usedImage);
                            Point image_pos = drawingRectangleList[imageIndex].Location; // Vsiの座標に補正済み
                            // Fetched per tile just before its blend and released in finally right
                            // after.
                            pSImage = blendDistanceImageCreator.GetNextBlendDistanceImage();
                            // result and pixelNumsImage are passed to every tile's blend, so their
                            // contents accumulate across iterations and tile order can affect the
                            // output.
                            JaldanixProcessing.JaldanixBlendDistanceImageS(result, pixelNumsImage, image, image_pos, pSImage, bCorrectIntensity, tableHi, doBlending);
                            // Only the header made by JaldanixDibToImageData is released here. The
                            // pixel buffers are released in finally, through the provider or
                            // through JaldanixFreeDIB.
                            JaldanixCommon.JaldanixFreeImageDataHeader(image);
                            // Reported only after a successful blend; skipped tiles add nothing to
                            // the counter.
                            ProgressTiling(bgw);
                        }
                        finally
                        {
                            // Runs whether the blend succeeds or throws. The provider gets back
                            // the exact pointer it handed out, never the resized copy.
                            colorImageProvider.FreeColorImage(sourceImage);
                            if (resizedImage != IntPtr.Zero)
                            {
                                JaldanixCommon.JaldanixFreeDIB(resizedImage);
                            }
                            if (pSImage != IntPtr.Zero)
                            {
                                JaldanixCommon.JaldanixFreeImageData(pSImage);
                            }
                        }
                    }
                }

                // Runs only when every tile was processed. It receives the finished mosaic, the
                // mask and the same rectangle list, and its return value is not used.
                if (tilingComplementation != null)
                {
                    tilingComplementation.ComplementImage(result, pixelNumsImage, drawingRectangleList);
                }

                // Ownership of result passes to the caller; only the mask is freed below.
                return result;
            }
            finally
            {
                JaldanixCommon.JaldanixFreeImageData(pixelNumsImage);
            }
        }
        /// <summary>
        /// Same flow as TileColorImage, but draws each tile's color-light image from
        /// IColorLightImageProvider and returns it through FreeColorLightImage. The result is RGB
        /// and filled with backColor.
        /// </summary>
        protected nint TileColorLightImage(IBackgroundWorker bgw, ITilingComplementation tilingComplementation, int blendDistanceImageCreatorMaxProcess)
        {
            nint pixelNumsImage = JaldanixCommon.JaldanixAllocImageData(exportSize.Width, exportSize.Height, JaldanixPixelFormat.PixelFormat8bppIndexed);
            try
            {
                nint result = JaldanixCommon.JaldanixAllocImageData(exportSize.Width, exportSize.Height, JaldanixPixelFormat.Rgb24);
                JaldanixProcessing.JaldanixFillColor(result, backColor.R, backColor.G, backColor.B, new Rectangle(0, 0, exportSize.Width, exportSize.Height));
                List<Rectangle> drawingRectangleList = new List<Rectangle>();
                for (int index = 0; index < this.images.Length; index++)
                {
                    ThumbDibImage thumbDibImage = images[index];
                    Point image_pos = new Point((int)((thumbDibImage.Offset.X - topleft.X) * resizeScale), (int)((thumbDibImage.Offset.Y - topleft.Y) * resizeScale));
                    int width = thumbDibImage.Width;
                    int height = thumbDibImage.Height;
                    if (resizeScale != 1d)
                    {
                        Size size = TilingUtility.CalculateResizeImageSize(width, height, resizeScale);
                        width = size.Width;
                        height = size.Height;
                    }

                    drawingRectangleList.Add(new Rectangle(image_pos.X, image_pos.Y, width, height));
                }
                using (var blendDistanceImageCreator = new BlendDistanceImageCreator(drawingRectangleList.ToArray(), 0, blendDistanceImageCreatorMaxProcess))
                {
                    blendDistanceImageCreator.Start();

                    for (int imageIndex = 0; imageIndex < this.images.Length; imageIndex++)
                    {
                        if (bgw.Canceled)
                        {
                            blendDistanceImageCreator.Terminate();
                            JaldanixCommon.JaldanixFreeImageData(result);
                            return IntPtr.Zero;
                        }

                        ThumbDibImage thumbDibImage = this.images[imageIndex];

                        IColorLightImageProvider colorLightImageProvider = this.additionalProviders[thumbDibImage.SourceFilePath] as IColorLightImageProvider;
                        // Declared before the skip check, so finally only ever sees it unset or
                        // set by GetNextBlendDistanceImage.
                        nint pSImage = IntPtr.Zero;

                        if (colorLightImageProvider == null)
                        {
                            // 彩色なしのタイルがあったときは黒くしてしまうと比較しづらいので、黒画像は使わない
                            blendDistanceImageCreator.Skip();
                            continue;
                        }

                        // The provider owns this DIB. A zero return from ResizeDib means the
                        // source is drawn and nothing extra is freed.
                        nint sourceImage = colorLightImageProvider.GetColorLightImage();
                        nint resizedImage = TilingUtility.ResizeDib(sourceImage, resizeScale);
                        nint usedImage = resizedImage == IntPtr.Zero ? sourceImage : resizedImage;
                        try
                        {
                            nint image = JaldanixCommon.JaldanixDibToImageData(usedImage);
                            Point image_pos = drawingRectangleList[imageIndex].Location; // Vsiの座標に補正済み
                            pSImage = blendDistanceImageCreator.GetNextBlendDistanceImage();
                            // Same blend call and arguments as the color variant, so tableHi and
                            // doBlending act the same way here.
                            JaldanixProcessing.JaldanixBlendDistanceImageS(result, pixelNumsImage, image, image_pos, pSImage, bCorrectIntensity, tableHi, doBlending);
                            JaldanixCommon.JaldanixFreeImageDataHeader(image);
                            ProgressTiling(bgw);
                        }
                        finally
                        {
                            colorLightImageProvider.FreeColorLightImage(sourceImage);
                            if (resizedImage != IntPtr.Zero)
                            {
                                JaldanixCommon.JaldanixFreeDIB(resizedImage);
                            }
                            if (pSImage != IntPtr.Zero)
                            {
                                JaldanixCommon.JaldanixFreeImageData(pSImage);
                            }
                        }
                    }
                }

                if (tilingComplementation != null)
                {
                    tilingComplementation.ComplementImage(result, pixelNumsImage, drawingRectangleList);
                }

                return result;
            }
            finally
            {
                JaldanixCommon.JaldanixFreeImageData(pixelNumsImage);
            }
        }
        /// <summary>
        /// Same flow, building a Grayscale16 mosaic from ILightImageProvider tiles with the 16-bit
        /// blend; IntPtr.Zero again means cancelled.
        /// </summary>
        protected nint TileLightImage(IBackgroundWorker bgw, ITilingComplementation tilingComplementation, int blendDistanceImageCreatorMaxProcess)
        {
            nint pixelNumsImage = JaldanixCommon.JaldanixAllocImageData(exportSize.Width, exportSize.Height, JaldanixPixelFormat.PixelFormat8bppIndexed);
            try
            {
                // Unlike the color variants, this buffer is not filled with backColor, so pixels
                // no blend writes keep whatever the allocator leaves in them.
                nint result = JaldanixCommon.JaldanixAllocImageData(exportSize.Width, exportSize.Height, JaldanixPixelFormat.Grayscale16);
                List<Rectangle> drawingRectangleList = new List<Rectangle>();
                for (int index = 0; index < this.images.Length; index++)
                {
                    ThumbDibImage thumbDibImage = images[index];
                    Point image_pos = new Point((int)((thumbDibImage.Offset.X - topleft.X) * resizeScale), (int)((thumbDibImage.Offset.Y - topleft.Y) * resizeScale));
                    int width = thumbDibImage.Width;
                    int height = thumbDibImage.Height;
                    if (resizeScale != 1d)
                    {
                        Size size = TilingUtility.CalculateResizeImageSize(width, height, resizeScale);
                        width = size.Width;
                        height = size.Height;
                    }

                    drawingRectangleList.Add(new Rectangle(image_pos.X, image_pos.Y, width, height));
                }
                using (var blendDistanceImageCreator = new BlendDistanceImageCreator(drawingRectangleList.ToArray(), 0, blendDistanceImageCreatorMaxProcess))
                {
                    blendDistanceImageCreator.Start();
                    for (int imageIndex = 0; imageIndex < this.images.Length; imageIndex++)
                    {
                        if (bgw.Canceled)
                        {
                            blendDistanceImageCreator.Terminate();
                            JaldanixCommon.JaldanixFreeImageData(result);
                            return IntPtr.Zero;
                        }

                        ThumbDibImage thumbDibImage = this.images[imageIndex];

                        ILightImageProvider lightImageProvider = this.additionalProviders[thumbDibImage.SourceFilePath] as ILightImageProvider;
                        nint pSImage = IntPtr.Zero;
                        if (lightImageProvider == null)
                        {
                            // 彩色なしのタイルがあったときは黒くしてしまうと比較しづらいので、黒画像は使わない
                            blendDistanceImageCreator.Skip();
                            continue;
                        }
                        nint sourceImage = lightImageProvider.GetLightImage();
                        nint resizedImage = TilingUtility.ResizeDib(sourceImage, resizeScale);
                        nint usedImage = resizedImage == IntPtr.Zero ? sourceImage : resizedImage;
                        try
                        {
                            nint image = JaldanixCommon.JaldanixDibToImageData(usedImage);
                            Point image_pos = drawingRectangleList[imageIndex].Location; // Vsiの座標に補正済み
                            pSImage = blendDistanceImageCreator.GetNextBlendDistanceImage();
                            // Takes the same inputs as the color blend plus four fixed numeric
                            // arguments, and writes into the 16-bit result.
                            JaldanixProcessing.JaldanixBlendDistanceImage16bitS(result, pixelNumsImage, image, image_pos, pSImage, bCorrectIntensity, tableHi, 1d, 0d, 1d, 0d, doBlending);
                            JaldanixCommon.JaldanixFreeImageDataHeader(image);
                            ProgressTiling(bgw);

                        }
                        finally
                        {
                            lightImageProvider.FreeLightImage(sourceImage);
                            if (resizedImage != IntPtr.Zero)
                            {
                                JaldanixCommon.JaldanixFreeDIB(resizedImage);
                            }
                            if (pSImage != IntPtr.Zero)
                            {
                                JaldanixCommon.JaldanixFreeImageData(pSImage);
                            }
                        }
                    }
                }

                if (tilingComplementation != null)
                {
                    tilingComplementation.ComplementImage(result, pixelNumsImage, drawingRectangleList);
                }

                return result;
            }
            finally
            {
                JaldanixCommon.JaldanixFreeImageData(pixelNumsImage);
            }
        }
        /// <summary>
        /// Builds a height mosaic in a Grayscale32 buffer from IHeightImageProvider tiles resized
        /// with ResizeDib. Like the color variants, it frees its own mask.
        /// </summary>
        protected nint TileHeightImage16(IBackgroundWorker bgw, ITilingComplementation tilingComplementation, int blendDistanceImageCreatorMaxProcess)
        {
            nint pixelNumsImage = JaldanixCommon.JaldanixAllocImageData(exportSize.Width, exportSize.Height, JaldanixPixelFormat.PixelFormat8bppIndexed);
            try
            {
                nint result = JaldanixCommon.JaldanixAllocImageData(exportSize.Width, exportSize.Height, JaldanixPixelFormat.Grayscale32);
                // Every pixel starts at 1.1754944e-38f, the smallest positive normal
                // single-precision value. Pixels no blend writes keep it.
                JaldanixProcessing.JaldanixInitFloatImage(result, 1.1754944e-38f);

                List<Rectangle> drawingRectangleList = new List<Rectangle>();
                for (int index = 0; index < this.images.Length; index++)
                {
                    ThumbDibImage thumbDibImage = images[index];
                    Point image_pos = new Point((int)((thumbDibImage.Offset.X - topleft.X) * resizeScale), (int)((thumbDibImage.Offset.Y - topleft.Y) * resizeScale));
                    int width = thumbDibImage.Width;
                    int height = thumbDibImage.Height;
                    if (resizeScale != 1d)
                    {
                        Size size = TilingUtility.CalculateResizeImageSize(width, height, resizeScale);
                        width = size.Width;
                        height = size.Height;
                    }

                    drawingRectangleList.Add(new Rectangle(image_pos.X, image_pos.Y, width, height));
                }
                using (var blendDistanceImageCreator = new BlendDistanceImageCreator(drawingRectangleList.ToArray(), 0, blendDistanceImageCreatorMaxProcess))
                {
                    blendDistanceImageCreator.Start();

                    for (int imageIndex = 0; imageIndex < this.images.Length; imageIndex++)
                    {
                        if (bgw.Canceled)
                        {
                            blendDistanceImageCreator.Terminate();
                            JaldanixCommon.JaldanixFreeImageData(result);
                            return IntPtr.Zero;
                        }

                        ThumbDibImage thumbDibImage = this.images[imageIndex];

                        // Height providers carry the calibration values read below, so the
                        // provider itself is kept, not just an image pointer.
                        IHeightImageProvider heightImageProvider = this.additionalProviders[thumbDibImage.SourceFilePath] as IHeightImageProvider;
                        nint pSImage = IntPtr.Zero;

                        if (heightImageProvider == null)
                        {
                            // 彩色なしのタイルがあったときは黒くしてしまうと比較しづらいので、黒画像は使わない
                            blendDistanceImageCreator.Skip();
                            continue;
                        }

                        nint sourceImage = heightImageProvider.GetHeightImage();
                        nint resizedImage = TilingUtility.ResizeDib(sourceImage, resizeScale);
                        nint usedImage = resizedImage == IntPtr.Zero ? sourceImage : resizedImage;
                        try
                        {
                            nint image = JaldanixCommon.JaldanixDibToImageData(usedImage);
                            Point image_pos = drawingRectangleList[imageIndex].Location; // Vsiの座標に補正済み
                            pSImage = blendDistanceImageCreator.GetNextBlendDistanceImage();
                            // Each tile's own ZCalibration and RealLowPos are passed, so tiles
                            // from different sources use their own values. A fixed 255 takes the
                            // slot that tableHi fills in the color and light variants.
                            JaldanixProcessing.JaldanixBlendDistanceImageFloatS(result, pixelNumsImage, image, image_pos, pSImage,
                                bCorrectIntensity, 255, heightImageProvider.ZCalibration, heightImageProvider.RealLowPos, doBlending);
                            JaldanixCommon.JaldanixFreeImageDataHeader(image);
                            ProgressTiling(bgw);
                        }
                        finally
                        {
                            heightImageProvider.FreeHeightImage(sourceImage);
                            if (resizedImage != IntPtr.Zero)
                            {
                                JaldanixCommon.JaldanixFreeDIB(resizedImage);
                            }
                            if (pSImage != IntPtr.Zero)
                            {
                                JaldanixCommon.JaldanixFreeImageData(pSImage);
                            }
                        }
                    }
                }

                if (tilingComplementation != null)
                {
                    // Height mosaics use ComplementHeightImage rather than ComplementImage, with
                    // the same mask and rectangles.
                    tilingComplementation.ComplementHeightImage(result, pixelNumsImage, drawingRectangleList);
                }

                return result;
            }
            finally
            {
                JaldanixCommon.JaldanixFreeImageData(pixelNumsImage);
            }
        }
        /// <summary>
        /// Runs the out overload and frees the mask it produced, even when that overload throws or
        /// returns IntPtr.Zero on cancellation. maskImage starts at IntPtr.Zero so a failure before
        /// its allocation frees nothing.
        /// </summary>
        protected nint TileHeightImage32(IBackgroundWorker bgw, ITilingComplementation tilingComplementation, int blendDistanceImageCreatorMaxProcess)
        {
            nint maskImage = IntPtr.Zero;
            try
            {
                return TileHeightImage32(bgw, tilingComplementation, blendDistanceImageCreatorMaxProcess, out maskImage);
            }
            finally
            {
                if (maskImage != IntPtr.Zero)
                    JaldanixCommon.JaldanixFreeImageData(maskImage);
            }
        }
        /// <summary>
        /// Same flow as TileHeightImage16 but without try/finally. maskImage goes to the caller,
        /// who must free it on every outcome, including cancellation, where only result is freed
        /// here.
        /// </summary>
        protected nint TileHeightImage32(IBackgroundWorker bgw, ITilingComplementation tilingComplementation, int blendDistanceImageCreatorMaxProcess, out nint maskImage)
        {
            // Assigned first, so the caller's variable already holds the mask if a later step
            // throws.
            maskImage = JaldanixCommon.JaldanixAllocImageData(exportSize.Width, exportSize.Height, JaldanixPixelFormat.PixelFormat8bppIndexed);
            nint result = JaldanixCommon.JaldanixAllocImageData(exportSize.Width, exportSize.Height, JaldanixPixelFormat.Grayscale32);
            // Same starting value as in TileHeightImage16, the smallest positive normal float.
            JaldanixProcessing.JaldanixInitFloatImage(result, 1.1754944e-38f);

            List<Rectangle> drawingRectangleList = new List<Rectangle>();
            for (int index = 0; index < this.images.Length; index++)
            {
                ThumbDibImage thumbDibImage = images[index];
                Point image_pos = new Point((int)((thumbDibImage.Offset.X - topleft.X) * resizeScale), (int)((thumbDibImage.Offset.Y - topleft.Y) * resizeScale));
                int width = thumbDibImage.Width;
                int height = thumbDibImage.Height;
                if (resizeScale != 1d)
                {
                    Size size = TilingUtility.CalculateResizeImageSize(width, height, resizeScale);
                    width = size.Width;
                    height = size.Height;
                }

                drawingRectangleList.Add(new Rectangle(image_pos.X, image_pos.Y, width, height));
            }
            using (var blendDistanceImageCreator = new BlendDistanceImageCreator(drawingRectangleList.ToArray(), 0, blendDistanceImageCreatorMaxProcess))
            {
                blendDistanceImageCreator.Start();


                for (int imageIndex = 0; imageIndex < this.images.Length; imageIndex++)
                {
                    if (bgw.Canceled)
                    {
                        blendDistanceImageCreator.Terminate();
                        JaldanixCommon.JaldanixFreeImageData(result);
                        return IntPtr.Zero;
                    }

                    ThumbDibImage thumbDibImage = this.images[imageIndex];

                    IHeightImageProvider heightImageProvider = this.additionalProviders[thumbDibImage.SourceFilePath] as IHeightImageProvider;
                    if (heightImageProvider == null)
                    {
                        // 彩色なしのタイルがあったときは黒くしてしまうと比較しづらいので、黒画像は使わない
                        blendDistanceImageCreator.Skip();
                        continue;
                    }
                    nint sourceImage = heightImageProvider.GetHeightImage();
                    // Uses Resize32bppGrayScaleDib rather than ResizeDib. As with ResizeDib,
                    // IntPtr.Zero means the source DIB is drawn unchanged.
                    nint resizedImage = TilingUtility.Resize32bppGrayScaleDib(sourceImage, resizeScale);
                    nint usedImage = resizedImage == IntPtr.Zero ? sourceImage : resizedImage;
                    nint pSImage = IntPtr.Zero;
                    try
                    {
                        nint image = JaldanixCommon.JaldanixDibToImageData(usedImage);
                        Point image_pos = drawingRectangleList[imageIndex].Location; // Vsiの座標に補正済み
                        pSImage = blendDistanceImageCreator.GetNextBlendDistanceImage();
                        // The 32-bit float blend writes into the mask that the caller later
                        // receives.
                        JaldanixProcessing.JaldanixBlendDistanceImage32bitFloatS(result, maskImage, image, image_pos, pSImage,
                            bCorrectIntensity, 255, heightImageProvider.ZCalibration, heightImageProvider.RealLowPos, doBlending);
                        JaldanixCommon.JaldanixFreeImageDataHeader(image);
                        ProgressTiling(bgw);
                    }
                    finally
                    {
                        heightImageProvider.FreeHeightImage(sourceImage);
                        if (resizedImage != IntPtr.Zero)
                        {
                            JaldanixCommon.JaldanixFreeDIB(resizedImage);
                        }
                        if (pSImage != IntPtr.Zero)
                        {
                            JaldanixCommon.JaldanixFreeImageData(pSImage);
                        }
                    }
                }
            }

            if (tilingComplementation != null)
            {
                // Uses the same mask that the caller receives, so its contents after
                // complementation are what the caller sees.
                tilingComplementation.ComplementHeightImage(result, maskImage, drawingRectangleList);
            }

            return result;
        }

        /// <summary>
        /// Same wrapper pattern as TileHeightImage32: the mask is always freed here and only the
        /// mosaic is returned. _lightImage stays owned by the caller.
        /// </summary>
        protected nint TileHeightImage32WithMask(IBackgroundWorker bgw, nint _lightImage, int _lightThreshold, ITilingComplementation tilingComplementation, int blendDistanceImageCreatorMaxProcess)
        {
            nint maskImage = IntPtr.Zero;
            try
            {
                return TileHeightImage32WithMask(bgw, _lightImage, _lightThreshold, tilingComplementation, blendDistanceImageCreatorMaxProcess, out maskImage);
            }
            finally
            {
                if (maskImage != IntPtr.Zero)
                    JaldanixCommon.JaldanixFreeImageData(maskImage);
            }
        }
        /// <summary>
        /// Same as the out overload of TileHeightImage32, except each blend also receives
        /// _lightImage and _lightThreshold. _lightImage is not freed here, so its owner must keep
        /// it alive until this method returns.
        /// </summary>
        protected nint TileHeightImage32WithMask(IBackgroundWorker bgw, nint _lightImage, int _lightThreshold, ITilingComplementation tilingComplementation, int blendDistanceImageCreatorMaxProcess, out nint maskImage)
        {
            maskImage = JaldanixCommon.JaldanixAllocImageData(exportSize.Width, exportSize.Height, JaldanixPixelFormat.PixelFormat8bppIndexed);
            nint result = JaldanixCommon.JaldanixAllocImageData(exportSize.Width, exportSize.Height, JaldanixPixelFormat.Grayscale32);
            JaldanixProcessing.JaldanixInitFloatImage(result, 1.1754944e-38f);

            List<Rectangle> drawingRectangleList = new List<Rectangle>();
            for (int index = 0; index < this.images.Length; index++)
            {
                ThumbDibImage thumbDibImage = images[index];
                Point image_pos = new Point((int)((thumbDibImage.Offset.X - topleft.X) * resizeScale), (int)((thumbDibImage.Offset.Y - topleft.Y) * resizeScale));
                int width = thumbDibImage.Width;
                int height = thumbDibImage.Height;
                if (resizeScale != 1d)
                {
                    Size size = TilingUtility.CalculateResizeImageSize(width, height, resizeScale);
                    width = size.Width;
                    height = size.Height;
                }

                drawingRectangleList.Add(new Rectangle(image_pos.X, image_pos.Y, width, height));
            }
            using (var blendDistanceImageCreator = new BlendDistanceImageCreator(drawingRectangleList.ToArray(), 0, blendDistanceImageCreatorMaxProcess))
            {
                blendDistanceImageCreator.Start();


                for (int imageIndex = 0; imageIndex < this.images.Length; imageIndex++)
                {
                    if (bgw.Canceled)
                    {
                        blendDistanceImageCreator.Terminate();
                        JaldanixCommon.JaldanixFreeImageData(result);
                        return IntPtr.Zero;
                    }

                    ThumbDibImage thumbDibImage = this.images[imageIndex];

                    IHeightImageProvider heightImageProvider = this.additionalProviders[thumbDibImage.SourceFilePath] as IHeightImageProvider;
                    if (heightImageProvider == null)
                    {
                        // 彩色なしのタイルがあったときは黒くしてしまうと比較しづらいので、黒画像は使わない
                        blendDistanceImageCreator.Skip();
                        continue;
                    }
                    nint sourceImage = heightImageProvider.GetHeightImage();
                    nint resizedImage = TilingUtility.Resize32bppGrayScaleDib(sourceImage, resizeScale);
                    nint usedImage = resizedImage == IntPtr.Zero ? sourceImage : resizedImage;
                    nint pSImage = IntPtr.Zero;
                    try
                    {
                        nint image = JaldanixCommon.JaldanixDibToImageData(usedImage);
                        Point image_pos = drawingRectangleList[imageIndex].Location; // Vsiの座標に補正済み
                        pSImage = blendDistanceImageCreator.GetNextBlendDistanceImage();
                        // Only this call differs from TileHeightImage32: the light image and
                        // threshold go in beside the tile image, with the same calibration values
                        // and fixed 255.
                        JaldanixProcessing.JaldanixBlendDistanceImage32bitFloatWithMaskS(result, maskImage, image, _lightImage, _lightThreshold, image_pos, pSImage,
                            bCorrectIntensity, 255, heightImageProvider.ZCalibration,heightImageProvider.RealLowPos, doBlending);
                        JaldanixCommon.JaldanixFreeImageDataHeader(image);
                        ProgressTiling(bgw);
                    }
                    finally
                    {
                        heightImageProvider.FreeHeightImage(sourceImage);
                        if (resizedImage != IntPtr.Zero)
                        {
                            JaldanixCommon.JaldanixFreeDIB(resizedImage);
                        }
                        if (pSImage != IntPtr.Zero)
                        {
                            JaldanixCommon.JaldanixFreeImageData(pSImage);
                        }
                    }
                }
            }

            if (tilingComplementation != null)
            {
                tilingComplementation.ComplementHeightImage(result, maskImage, drawingRectangleList);
            }

            return result;
        }

        /// <summary>
        /// Copies _clippingRect from the source into a new buffer of the rectangle's size and the
        /// source's pixel format, with a top-left origin. A rectangle (100, 50, 400, 300) yields a
        /// 400 x 300 buffer. The source is not freed and the caller owns the result.
        /// </summary>
        protected static nint ClipImage(nint _pSrcImage, Rectangle _clippingRect)
        {
            ImageData srcImageData = _pSrcImage.MarshalPtrToImageData();
            // The pixel format is read from the source header, so the clip works for RGB, 16-bit
            // and float mosaics alike.
            nint result = JaldanixCommon.JaldanixAllocImageDataEx(_clippingRect.Width, _clippingRect.Height, srcImageData.PixelFormat, Origin.OriginTopLeft, MemMode.PointerNonMultipleBytesMode);

            JaldanixRect jaldanixRect;
            jaldanixRect.X = _clippingRect.X;
            jaldanixRect.Y = _clippingRect.Y;
            // Width and Height are cast to uint, so callers must pass a rectangle with
            // non-negative size.
            jaldanixRect.Width = (uint)_clippingRect.Width;
            jaldanixRect.Height = (uint)_clippingRect.Height;

            JaldanixCommon.JaldanixCopyImageDataRect(_pSrcImage, result, jaldanixRect);
            return result;
        }
        /// <summary>
        /// Same copy as the overload above, but the caller picks the origin of the new buffer.
        /// </summary>
        protected static nint ClipImage(nint _pSrcImage, Rectangle _clippingRect, Origin destImageOrigin)
        {
            ImageData srcImageData = _pSrcImage.MarshalPtrToImageData();
            nint result = JaldanixCommon.JaldanixAllocImageDataEx(_clippingRect.Width, _clippingRect.Height, srcImageData.PixelFormat, destImageOrigin, MemMode.PointerNonMultipleBytesMode);

            JaldanixRect jaldanixRect;
            jaldanixRect.X = _clippingRect.X;
            jaldanixRect.Y = _clippingRect.Y;
            jaldanixRect.Width = (uint)_clippingRect.Width;
            jaldanixRect.Height = (uint)_clippingRect.Height;

            JaldanixCommon.JaldanixCopyImageDataRect(_pSrcImage, result, jaldanixRect);
            return result;
        }

        /// <summary>
        /// Advances the shared counter and reports the percentage. Each call counts one blended
        /// tile.
        /// </summary>
        protected void ProgressTiling(IBackgroundWorker bgw)
        {
            tiledImageCount++;

            // With 3 sub-images per image and 4 providers the denominator is 12. After 6 calls, 6
            // * 100 / 12 = 50. Multiplying before dividing keeps integer precision: 1 * 100 / 12
            // gives 8 rather than 0.
            int imageCount = GetSubImagesPerImage() * this.additionalProviders.Count;
            int progress = tiledImageCount * 100 / imageCount;
            // Capped at 100 because the counter can pass the denominator, for example when more
            // tiles are blended than providers times sub-images.
            bgw.ReportProgress(Math.Min(progress, 100));
        }
    }
}
