/*
 * Builds a VK3 file from tiled images. Up to four layers (colour, colour-light, light and height)
 * are tiled through helpers of MultiImageExportBase. The height layer is optionally
 * level-corrected and converted to 32-bit with the Z calibration of a template Vk3, then every
 * layer is optionally clipped and passed to Vk3.Save. Initialize derives the exported layers from
 * additionalProviders. Those flags drive DoImpl, the layer count in GetSubImagesPerImage and the
 * size and memory check in TryAllocImage. The template Vk3 comes from a Vk3ImageProvider among
 * additionalProviders and supplies header data, pixel length and Z calibration.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using eTiling.Core.ImageProvider;
using eTiling.Imaging;
using Logging;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling.Core.FileExport
{
    /// <summary>
    /// VK3 file export with blending coresspondence
    /// </summary>
    internal class Vk3FileExport : MultiImageExportBase
    {
        /// <summary>
        /// Texture buffer from the caller that serves as the colour-light layer when that layer is
        /// not tiled; this class only reads it and never frees it.
        /// </summary>
        private readonly IntPtr textureImage;
        /// <summary>
        /// Threshold passed to the masked height tiling, used when intensity correction is on and a
        /// light layer was tiled.
        /// </summary>
        private readonly int lightThreshold;
        /// <summary>
        /// Null skips level correction; otherwise these points go to LevelCorrection with the
        /// defect table from height tiling.
        /// </summary>
        private Point[] levelCorrectionPoints;
        /// <summary>
        /// XY calibration value and unit handed unchanged to Vk3.Save.
        /// </summary>
        private double xyCalib;
        private string xyCalibUnit;
        /// <summary>
        /// Layer flags; in this class only Initialize assigns them.
        /// </summary>
        private bool exportColorImage;
        private bool exportColorLightImage;
        private bool exportLightImage;
        private bool exportHeightImage;
        /// <summary>
        /// True when the colour-light layer is taken from textureImage instead of being tiled.
        /// </summary>
        private bool colorLightImageCombined;

        public Vk3FileExport(IntPtr _textureImage, ThumbDibImage[] _images, Dictionary<string, IImageProvider> _additionalProviders, double _xyCalib, string _xyCalibUnit, Size _exportSize, Color _backColor, double _resizeScale, int _bCorrectIntensity, int _lightThreshold, int _tableHi, bool _doBlending, Point[] _levelCorrectionPoints)
            : base(_images, _additionalProviders, _exportSize, _backColor, _resizeScale, _bCorrectIntensity, _tableHi, _doBlending)
        {
            textureImage = _textureImage;
            lightThreshold = _lightThreshold;
            levelCorrectionPoints = _levelCorrectionPoints;
            xyCalib = _xyCalib;
            xyCalibUnit = _xyCalibUnit;

            Initialize();
        }

        /// <summary>
        /// Sets only providers, export size and resize scale. Layer flags still come from the
        /// providers, while textureImage stays zero, levelCorrectionPoints null and the XY
        /// calibration 0 with a null unit.
        /// </summary>
        public Vk3FileExport(Dictionary<string, IImageProvider> _additionalProviders, Size _exportSize, double _resizeScale)
            : base(new ThumbDibImage[] { }, _additionalProviders, _exportSize, Color.Empty, _resizeScale, 0, 0, false)
        {
            Initialize();
        }

        /// <summary>
        /// Called by both constructors after the base constructor has received additionalProviders.
        /// </summary>
        private void Initialize()
        {
            exportColorImage = ImageProviderUtil.IsColorImageProvides(additionalProviders);
            exportColorLightImage = ImageProviderUtil.IsColorLightImageProvides(additionalProviders);
            colorLightImageCombined = ImageProviderUtil.IsVk3ColorTexture(additionalProviders);
            exportLightImage = ImageProviderUtil.IsLightImageProvides(additionalProviders);
            exportHeightImage = ImageProviderUtil.IsHeightImageProvides(additionalProviders);
        }

        #region IDisposable メンバ

        public override void Dispose()
        {
        }

        #endregion

        /// <summary>
        /// Runs the whole export into _fileName. A missing template, a failed tiling or allocation,
        /// or a cancellation returns without calling Vk3.Save, and the outer finally frees every
        /// full-size buffer made here.
        /// </summary>
        protected override void DoImpl(IBackgroundWorker bgw, string _fileName, Rectangle _clippingRect, ITilingComplementation tilingComplementation, int blendDistanceImageCreatorMaxProcess)
        {
            Vk3 baseVk3 = null;

            // images[0] is read unconditionally, so at least one image is required. The provider
            // registered under the first image's source path is preferred as template; otherwise
            // the first Vk3ImageProvider met while enumerating the dictionary is used.
            if (additionalProviders.ContainsKey(images[0].SourceFilePath))
            {
                var provider = additionalProviders[images[0].SourceFilePath];

                if (provider is Vk3ImageProvider)
                {
                    baseVk3 = (provider as Vk3ImageProvider).SourceVk3;
                }
            }

            if (baseVk3 == null)
            {
                foreach (var provider in additionalProviders.Values)
                {
                    if (provider is Vk3ImageProvider)
                    {
                        baseVk3 = (provider as Vk3ImageProvider).SourceVk3;
                        break;
                    }
                }
            }

            if (baseVk3 == null)
            {
                return;
            }

            IntPtr pColor = IntPtr.Zero;
            IntPtr pColorLight = IntPtr.Zero;
            IntPtr pLight = IntPtr.Zero;
            IntPtr pHeight = IntPtr.Zero;
            IntPtr pHeight2 = IntPtr.Zero;

            try
            {
                // Layers are built in a fixed order; light comes before height because the masked
                // height tiling reads pLight.
                if (exportColorImage)
                {
                    TimeMeasurer.Start("VKExport ColorImage");
                    pColor = TileColorImage(bgw, tilingComplementation, blendDistanceImageCreatorMaxProcess);
                    TimeMeasurer.Stop("VKExport ColorImage");

                    if (pColor == IntPtr.Zero)
                    {
                        return;
                    }
                }

                // Tiled only when not combined with the texture; in the combined case the else
                // branch builds it from textureImage.
                if (exportColorLightImage && !colorLightImageCombined)
                {
                    TimeMeasurer.Start("VKExport ColorLightImage");
                    pColorLight = TileColorLightImage(bgw, tilingComplementation, blendDistanceImageCreatorMaxProcess);
                    TimeMeasurer.Stop("VKExport ColorLightImage");

                    if (pColorLight == IntPtr.Zero)
                    {
                        return;
                    }
                }
                else if (exportColorLightImage)
                {
                    // The texture (the VK loader keeps it as Gray16) is written as the colour layer
                    // it stands for, 3 bytes a pixel, as TryAllocImage counts it.
                    pColorLight = TilingUtility.ConvertPixelFormat(Utility.MarshalPtrToImageData(textureImage), JaldanixPixelFormat.Bgr24);
                }

                if (exportLightImage)
                {
                    TimeMeasurer.Start("VKExport LightImage");
                    pLight = TileLightImage(bgw, tilingComplementation, blendDistanceImageCreatorMaxProcess);
                    TimeMeasurer.Stop("VKExport LightImage");

                    if (pLight == IntPtr.Zero)
                    {
                        return;
                    }
                }

                if (exportHeightImage)
                {
                    // Without correction points, the masked variant runs when intensity correction
                    // is on and a light layer was tiled; otherwise the plain variant runs.
                    if (levelCorrectionPoints == null)
                    {
                        if (bCorrectIntensity != 0 && pLight != IntPtr.Zero)
                        {
                            TimeMeasurer.Start("VKExport HeightImage with mask");
                            pHeight = TileHeightImage32WithMask(bgw, pLight, lightThreshold, tilingComplementation, blendDistanceImageCreatorMaxProcess);
                            TimeMeasurer.Stop("VKExport HeightImage with mask");
                        }
                        else
                        {
                            TimeMeasurer.Start("VKExport HeightImage");
                            pHeight = TileHeightImage32(bgw, tilingComplementation, blendDistanceImageCreatorMaxProcess);
                            TimeMeasurer.Stop("VKExport HeightImage");
                        }
                    }
                    else
                    {
                        // Defect table returned by the height tiling; it feeds LevelCorrection and
                        // is freed right after, whether or not correction succeeds.
                        IntPtr ptrDefecTable = IntPtr.Zero;
                        try
                        {
                            if (bCorrectIntensity != 0 && pLight != IntPtr.Zero)
                            {
                                TimeMeasurer.Start("VKExport HeightImage with mask");
                                pHeight = TileHeightImage32WithMask(
                                    bgw, pLight, lightThreshold, tilingComplementation, blendDistanceImageCreatorMaxProcess, out ptrDefecTable);
                                TimeMeasurer.Stop("VKExport HeightImage with mask");
                            }
                            else
                            {
                                TimeMeasurer.Start("VKExport HeightImage");
                                pHeight = TileHeightImage32(bgw, tilingComplementation, blendDistanceImageCreatorMaxProcess, out ptrDefecTable);
                                TimeMeasurer.Stop("VKExport HeightImage");
                            }

                            // Correction is applied to pHeight before it is converted into the
                            // 32-bit buffer below.
                            if (pHeight != IntPtr.Zero)
                            {
                                TraceLog.WriteLine("[LevelCorrection] Begin ----");
                                try
                                {
                                    LevelCorrection correct = new LevelCorrection();
                                    // Template pixel length divided by resizeScale and by
                                    // 1,000,000: an XLengthPerPixel of 500000 with resizeScale 0.5
                                    // gives 1000000 / 1000000 = 1.0.
                                    double xPixelLength = baseVk3.ConditionBlock.XLengthPerPixel / resizeScale / 1000000.0;
                                    correct.Initialize(pHeight, ptrDefecTable, xPixelLength, resizeScale, levelCorrectionPoints);
                                    correct.Correct();
                                }
                                finally
                                {
                                    TraceLog.WriteLine("[LevelCorrection] End ----");
                                }
                            }
                        }
                        finally
                        {
                            if (ptrDefecTable != IntPtr.Zero)
                            {
                                JaldanixCommon.JaldanixFreeImageData(ptrDefecTable);
                            }
                        }
                    }

                    // A failed height tiling returns here; with correction points, a zero pHeight
                    // has also skipped LevelCorrection.
                    if (pHeight == IntPtr.Zero)
                    {
                        return;
                    }

                    // pHeight2 is the full export-size buffer that is saved as the height layer.
                    pHeight2 = JaldanixCommon.JaldanixAllocImageData(exportSize.Width, exportSize.Height, JaldanixPixelFormat.PF_32BIT);
                    if (pHeight2 == IntPtr.Zero)
                    {
                        return;
                    }

                    // Converts the heights into pHeight2 using the template's Z calibration;
                    // pHeight is kept until the outer finally frees it.
                    JaldanixProcessing.JaldanixConvertImageDataFloatTo32bit(pHeight, pHeight2, baseVk3.ZCalibration);
                }

                // A cancellation noticed after tiling leaves the file unwritten.
                if (bgw.Canceled)
                {
                    return;
                }

                // Without clipping, the tiled buffers are saved directly; the colour-light layer
                // falls back to textureImage only when pColorLight is zero.
                if (_clippingRect.IsEmpty)
                {
                    IntPtr pColorLightForSave = IntPtr.Zero;
                    if (ImageProviderUtil.IsColorLightImageProvides(additionalProviders))
                    {
                        if (pColorLight != IntPtr.Zero)
                        {
                            pColorLightForSave = pColorLight;
                        }
                        else
                        {
                            pColorLightForSave = textureImage;
                        }
                    }

                    SaveImage(_fileName, baseVk3, pColor, pColorLightForSave, pLight, pHeight2);
                }
                else
                {
                    // With clipping, ClipImage copies each present layer into a new buffer that is
                    // freed right after saving; the full-size buffers are still freed by the outer
                    // finally.
                    IntPtr pColor2 = IntPtr.Zero;
                    IntPtr pColorLight2 = IntPtr.Zero;
                    IntPtr pLight2 = IntPtr.Zero;
                    IntPtr pHeight3 = IntPtr.Zero;
                    try
                    {
                        if (pColor != IntPtr.Zero)
                        {
                            pColor2 = ClipImage(pColor, _clippingRect);
                        }

                        if (ImageProviderUtil.IsColorLightImageProvides(additionalProviders))
                        {
                            if (pColorLight != IntPtr.Zero)
                            {
                                pColorLight2 = ClipImage(pColorLight, _clippingRect);
                            }
                            else
                            {
                                pColorLight2 = ClipImage(textureImage, _clippingRect);
                            }
                        }

                        if (pLight != IntPtr.Zero)
                        {
                            pLight2 = ClipImage(pLight, _clippingRect);
                        }

                        if (pHeight2 != IntPtr.Zero)
                        {
                            pHeight3 = ClipImage(pHeight2, _clippingRect);
                        }

                        SaveImage(_fileName, baseVk3, pColor2, pColorLight2, pLight2, pHeight3);
                    }
                    finally
                    {
                        if (pColor2 != IntPtr.Zero)
                        {
                            JaldanixCommon.JaldanixFreeImageData(pColor2);
                        }
                        if (pColorLight2 != IntPtr.Zero)
                        {
                            JaldanixCommon.JaldanixFreeImageData(pColorLight2);
                        }
                        if (pLight2 != IntPtr.Zero)
                        {
                            JaldanixCommon.JaldanixFreeImageData(pLight2);
                        }
                        if (pHeight3 != IntPtr.Zero)
                        {
                            JaldanixCommon.JaldanixFreeImageData(pHeight3);
                        }
                    }
                }
            }
            finally
            {
                if (pHeight2 != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeImageData(pHeight2);
                }
                if (pHeight != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeImageData(pHeight);
                }
                if (pLight != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeImageData(pLight);
                }
                if (pColorLight != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeImageData(pColorLight);
                }
                if (pColor != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeImageData(pColor);
                }
            }
        }

        /// <summary>
        /// Turns each non-zero buffer into an ImageData and leaves absent layers null. Vk3.Save
        /// receives the height layer before the light layer, unlike this method's parameter order.
        /// </summary>
        private void SaveImage(string _fileName, Vk3 _baseVk3, IntPtr _pColor, IntPtr _pColorLight, IntPtr _pLight, IntPtr _pHeight)
        {
            ImageData? image80 = null;
            if (_pColor != IntPtr.Zero)
            {
                image80 = Utility.MarshalPtrToImageData(_pColor);
            }

            ImageData? image81 = null;
            if (_pColorLight != IntPtr.Zero)
            {
                image81 = Utility.MarshalPtrToImageData(_pColorLight);
            }

            ImageData? image20 = null;
            if (_pLight != IntPtr.Zero)
            {
                image20 = Utility.MarshalPtrToImageData(_pLight);
            }

            ImageData? image8 = null;
            if (_pHeight != IntPtr.Zero)
            {
                image8 = Utility.MarshalPtrToImageData(_pHeight);
            }

            Vk3.Save(_fileName, image80, image81, image8, image20, _baseVk3, xyCalib, xyCalibUnit);
        }

        /// <summary>
        /// Counts the layers tiled from the images; colour-light counts only when it is not
        /// combined with the texture, so the result is between 0 and 4.
        /// </summary>
        protected override int GetSubImagesPerImage()
        {
            int count = 0;

            if (exportColorImage)
            {
                count++;
            }
            if (exportColorLightImage && !colorLightImageCombined)
            {
                count++;
            }
            if (exportLightImage)
            {
                count++;
            }
            if (exportHeightImage)
            {
                count++;
            }

            return count;
        }

        /// <summary>
        /// Checks whether the export can go ahead. The estimated file size must fit 32-bit offsets,
        /// and every full-size buffer the export needs must be allocatable together. The trial
        /// buffers are freed before returning, on success as well as on failure.
        /// </summary>
        protected override bool TryAllocImage()
        {
            // With no Vk3ImageProvider the VK4 blocks are counted too; otherwise the first
            // provider found decides.
            bool isVK4 = true;
            foreach (var provider in additionalProviders.Values)
            {
                if (provider is Vk3ImageProvider)
                {
                    isVK4 = ((Vk3ImageProvider)provider).IsVK4;
                    break;
                }
            }

            // Fixed blocks come first, then per layer the pixel bytes, an image header and
            // extraSizePerImage, which itself holds one more Vk3ImageHeader size.
            long imageSize = 0;

            imageSize += Marshal.SizeOf(typeof(Vk3Header));
            imageSize += Marshal.SizeOf(typeof(Vk3OffsetTable));
            imageSize += Marshal.SizeOf(typeof(Vk3ConditionBlock));
            imageSize += Marshal.SizeOf(typeof(Vk3ConditionBlock2));
            imageSize += Marshal.SizeOf(typeof(Vk3CombineBlock));
            if (isVK4)
            {
                imageSize += Marshal.SizeOf(typeof(Vk4OffsetTable));
                imageSize += Marshal.SizeOf(typeof(Vk4ConditionBlock));
            }


            // Computed in long so large sizes do not overflow int; 10000×10000 is 100,000,000
            // pixels.
            long pixelCountPerImage = (long)exportSize.Width * exportSize.Height;
            long extraSizePerImage = 86436 + Marshal.SizeOf(typeof(Vk3ImageHeader));
            if (exportColorImage)
            {
                imageSize += pixelCountPerImage * 3 + Marshal.SizeOf(typeof(Vk3ImageHeader));
                imageSize += extraSizePerImage;
            }
            // Counted even when combined with the texture, since that layer is still saved.
            if (exportColorLightImage)
            {
                imageSize += pixelCountPerImage * 3 + Marshal.SizeOf(typeof(Vk3ImageHeader));
                imageSize += extraSizePerImage;
            }
            if (exportLightImage)
            {
                // 2 bytes per light pixel and 4 per height pixel, each with a palette image
                // header.
                imageSize += pixelCountPerImage * 2 + Marshal.SizeOf(typeof(Vk3PaletteImageHeader));
                imageSize += extraSizePerImage;
            }
            if (exportHeightImage)
            {
                imageSize += pixelCountPerImage * 4 + Marshal.SizeOf(typeof(Vk3PaletteImageHeader));
                imageSize += extraSizePerImage;
            }

            // With all four layers, 10000×10000 needs about 1,200,000,000 pixel bytes plus
            // overhead and passes. 20000×20000 needs 4,800,000,000, above uint.MaxValue
            // (4,294,967,295), so false is returned.
            if (imageSize > uint.MaxValue)
            {
                TraceLog.WriteLine("VK3 サイズオーバー (オフセットオーバーフロー) {0}", imageSize);
                return false;
            }
            else
            {
                TraceLog.WriteLine("Vk3 data last offset {0}", imageSize);
            }

            // Every allocated buffer is collected so the finally block frees them all, whether an
            // allocation fails midway or all succeed.
            List<IntPtr> allocedImages = new List<IntPtr>();
            try
            {
                if (exportColorImage)
                {
                    // Trial buffers mirror the export's needs: 24-bit for colour layers, 16-bit
                    // for light, two 32-bit for height and one 8-bit mask.
                    IntPtr allocedImage = JaldanixCommon.JaldanixAllocImageData(exportSize.Width, exportSize.Height, JaldanixPixelFormat.PF_24GR_N_BIT_BGR);
                    if (allocedImage == IntPtr.Zero)
                    {
                        TraceLog.WriteLine("メモリ確保NG VK Color");
                        return false;
                    }

                    allocedImages.Add(allocedImage);
                }
                if (exportColorLightImage && !colorLightImageCombined)
                {
                    IntPtr allocedImage = JaldanixCommon.JaldanixAllocImageData(exportSize.Width, exportSize.Height, JaldanixPixelFormat.PF_24GR_N_BIT_BGR);
                    if (allocedImage == IntPtr.Zero)
                    {
                        TraceLog.WriteLine("メモリ確保NG VK ColorLight");
                        return false;
                    }

                    allocedImages.Add(allocedImage);
                }
                if (exportLightImage)
                {
                    IntPtr allocedImage = JaldanixCommon.JaldanixAllocImageData(exportSize.Width, exportSize.Height, JaldanixPixelFormat.PF_16BIT);
                    if (allocedImage == IntPtr.Zero)
                    {
                        TraceLog.WriteLine("メモリ確保NG VK Light");
                        return false;
                    }

                    allocedImages.Add(allocedImage);
                }
                // Two 32-bit buffers, matching the pair of height buffers DoImpl holds at once
                // (pHeight and pHeight2).
                if (exportHeightImage)
                {
                    IntPtr allocedImage = JaldanixCommon.JaldanixAllocImageData(exportSize.Width, exportSize.Height, JaldanixPixelFormat.PF_32BIT);
                    if (allocedImage == IntPtr.Zero)
                    {
                        TraceLog.WriteLine("メモリ確保NG VK Height");
                        return false;
                    }

                    allocedImages.Add(allocedImage);

                    IntPtr allocedImage2 = JaldanixCommon.JaldanixAllocImageData(exportSize.Width, exportSize.Height, JaldanixPixelFormat.PF_32BIT);
                    if (allocedImage2 == IntPtr.Zero)
                    {
                        return false;
                    }
                    allocedImages.Add(allocedImage2);
                }
                {
                    // A mask buffer is tried whichever layers are on.
                    IntPtr allocedImage = JaldanixCommon.JaldanixAllocImageData(exportSize.Width, exportSize.Height, JaldanixPixelFormat.PF_8BIT);
                    if (allocedImage == IntPtr.Zero)
                    {
                        TraceLog.WriteLine("メモリ確保NG VK Mask");
                        return false;
                    }

                    allocedImages.Add(allocedImage);
                }
            }
            finally
            {
                foreach (IntPtr allocedImage in allocedImages)
                {
                    JaldanixCommon.JaldanixFreeImageData(allocedImage);
                }
            }

            // Reached only when the size check passed and every trial allocation succeeded.
            return true;
        }
    }
}
