/*
 * Exports a tiled light image together with a height map as an OLS file, optionally clipped to a
 * rectangle. The main constructor converts the caller's float height map into an owned 16-bit
 * buffer, rescales the XY calibration to micrometres and keeps the Z scale and minimum from that
 * conversion. DoImpl tiles the light image through the base class, pairs it with the height buffer
 * and saves both with those calibrations. TryAllocImage checks the estimated size and
 * trial-allocates memory, and Dispose releases the owned height buffer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using eTiling.Core.ImageProvider;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling.Core.FileExport
{
    /// <summary>
    /// OlsFileExport.
    /// </summary>
    internal class OlsFileExport : MultiImageExportBase
    {
        /// <summary>
        /// Upper bound for the size estimate in TryAllocImage, equal to int.MaxValue bytes.
        /// </summary>
        private const long FileMaxSize = int.MaxValue;
        /// <summary>
        /// Both the XY and the Z calibration are written in this unit, which is why the constructor
        /// rescales the incoming XY value.
        /// </summary>
        private const JaldanixCalibrationUnit Unit = JaldanixCalibrationUnit.JaldanixCalUnitMicrometer;
        private readonly double heightMin;
        private readonly double calib;
        private readonly double zCalib;
        private readonly string textureFileName;
        private readonly IntPtr heightImage = IntPtr.Zero;

        public OlsFileExport(IntPtr _heightImageFloat, double _calib, string _calibUnit, string _textureFileName, ThumbDibImage[] _images, Dictionary<string, IImageProvider> _additionalProviders, Size _exportSize, Color _backColor, double _resizeScale, int _bCorrectIntensity, int _tableHi, bool _doBlending) : base(_images, _additionalProviders, _exportSize, _backColor, _resizeScale, _bCorrectIntensity, _tableHi, _doBlending)
        {
            this.calib = _calib;
            // Rescales the per-pixel XY calibration to micrometres to match Unit; for example 0.5
            // in "mm" becomes 500 and 2000 in "nm" becomes 2. Any unit string not listed leaves
            // the value unchanged.
            switch (_calibUnit)
            {
                case "nm":
                    this.calib *= 0.001;
                    break;
                case "mm":
                    this.calib *= 1e3;
                    break;
                case "cm":
                    this.calib *= 1e4;
                    break;
                case "m":
                    this.calib *= 1e6;
                    break;
                case "km":
                    this.calib *= 1e9;
                    break;
                case "mil":
                    this.calib *= 25.400050800101603;
                    break;
                case "inch":
                    this.calib *= 25400.050800101602;
                    break;
            }

            this.textureFileName = _textureFileName;
            var imageData = Utility.MarshalPtrToImageData(_heightImageFloat);
            // The height buffer has the float map's size, 16-bit mono and bottom-left origin, and
            // belongs to this object until Dispose.
            this.heightImage = JaldanixCommon.JaldanixAllocImageDataEx((int)imageData.Width, (int)imageData.Height, JaldanixPixelFormat.JaldanixPixFmt16bitMono, Origin.OriginBottomLeft, MemMode.PointerNonMultipleBytesMode);
            // Of the conversion's outputs, heightMin and zCalib are kept and passed to
            // SetZCalibration on every save.
            JaldanixProcessing.JaldanixConvertImageDataFloatTo16bit2(_heightImageFloat, this.heightImage, 1, out this.heightMin, out _, out this.zCalib);
        }

        /// <summary>
        /// Leaves heightImage at zero and passes no images, an empty colour, zeros and false for
        /// the remaining base settings; Dispose then has nothing to free.
        /// </summary>
        public OlsFileExport(Dictionary<string, IImageProvider> _additionalProviders, Size _exportSize, double _resizeScale) : base(Array.Empty<ThumbDibImage>(), _additionalProviders, _exportSize, Color.Empty, _resizeScale, 0, 0, false)
        {
        }

        public override void Dispose()
        {
            if (this.heightImage != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeImageData(this.heightImage);
            }
        }

        protected override void DoImpl(IBackgroundWorker bgw, string _fileName, Rectangle _clippingRect, ITilingComplementation tilingComplementation, int blendDistanceImageCreatorMaxProcess)
        {
            // Only the first OlsImageProvider among the additional providers is used; without one,
            // the method returns and writes nothing.
            OlsImageProvider olsLightProvider = null;
            foreach (IImageProvider provider in this.additionalProviders.Values)
            {
                if (provider is OlsImageProvider)
                {
                    olsLightProvider = provider as OlsImageProvider;
                    break;
                }
            }
            if (olsLightProvider == null)
            {
                return;
            }

            var image = IntPtr.Zero;
            try
            {
                image = base.TileLightImage(bgw, tilingComplementation, blendDistanceImageCreatorMaxProcess);
                if (image == IntPtr.Zero)
                {
                    return; // キャンセル
                }

                var description = olsLightProvider.GetImageDescription();
                if (_clippingRect.IsEmpty)
                {
                    // Unclipped path: the whole tiled image and the whole height buffer are saved,
                    // and a save failure is logged and then rethrown to the caller.
                    using (var data = new FileIO.OlsFileData(image, this.heightImage, description))
                    {
                        data.ColorImageFileName = this.textureFileName;
                        data.SetXYCalibration(this.calib, Unit);
                        data.SetZCalibration(this.zCalib, this.heightMin, Unit);
                        data.Zoom = this.resizeScale;
                        try
                        {
                            data.Save(_fileName);
                        }
                        catch (Exception _e)
                        {
                            Logging.TraceLog.WriteExceptionInfo(_e);
                            throw;
                        }
                    }
                }
                else
                {
                    var clippedImage = IntPtr.Zero;
                    var clippedHeight = IntPtr.Zero;
                    try
                    {
                        // Both images are cut with the same rectangle and origin, so the clipped
                        // light and height data cover the same area.
                        clippedImage = ClipImage(image, _clippingRect, Origin.OriginBottomLeft);
                        clippedHeight = ClipImage(this.heightImage, _clippingRect, Origin.OriginBottomLeft);

                        // Cancellation is checked after clipping, so a cancelled export writes no
                        // file, and the finally below still frees both clips.
                        if (bgw.Canceled)
                        {
                            return;
                        }

                        using (var data = new FileIO.OlsFileData(clippedImage, clippedHeight, description))
                        {
                            data.ColorImageFileName = this.textureFileName;
                            data.SetXYCalibration(this.calib, Unit);
                            data.SetZCalibration(this.zCalib, this.heightMin, Unit);
                            data.Zoom = this.resizeScale;
                            data.Save(_fileName);
                        }
                    }
                    finally
                    {
                        JaldanixCommon.JaldanixFreeImageData(clippedImage);
                        JaldanixCommon.JaldanixFreeImageData(clippedHeight);
                    }
                }
            }
            finally
            {
                // Frees the tiled light image on every exit once it exists, including a failed
                // save.
                if (image != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeImageData(image);
                }
            }
        }

        protected override int GetSubImagesPerImage()
        {
            return 1;
        }

        protected override bool TryAllocImage()
        {
            // Trial-allocates buffers only to test memory: every buffer added to this list is
            // freed in the finally, whether the check passes or fails.
            var buffers = new List<IntPtr>();

            // Texture
            long textureSize = this.exportSize.Width * 2;
            // Each row is width times two bytes, rounded up to a multiple of four; for a width of
            // 1001, 2002 bytes become 2004.
            if ((textureSize % 4) > 0)
            {
                textureSize += 4 - (textureSize % 4);
            }
            double areaSize = textureSize * this.exportSize.Height;

            /// Height
            long heightSize = this.exportSize.Width * 2;
            if ((heightSize % 4) > 0)
            {
                heightSize += 4 - (heightSize % 4);
            }
            areaSize += heightSize * this.exportSize.Height;

            /// ヘッダー
            areaSize += 100000;

            // With both planes and the 100000-byte header allowance, a 1001 by 1000 export
            // estimates 2004000 + 2004000 + 100000 = 4108000 bytes, well under the limit; the log
            // reports the estimate in thousands of bytes.
            if (areaSize > FileMaxSize)
            {
                Logging.TraceLog.WriteLine("Ols サイズオーバー {0}KB", areaSize / 1000);
                return false;
            }

            try
            {
                // Texture and height are tried as 16-bit mono and the mask as 8-bit mono at the
                // full export size; the first allocation that fails is logged by name and the
                // method returns false.
                var tex = JaldanixCommon.JaldanixAllocImageData(this.exportSize.Width, this.exportSize.Height, JaldanixPixelFormat.JaldanixPixFmt16bitMono);
                if (tex == IntPtr.Zero)
                {
                    Logging.TraceLog.WriteLine("メモリ確保NG OLS Light");
                    return false;
                }
                buffers.Add(tex);

                var hei = JaldanixCommon.JaldanixAllocImageData(this.exportSize.Width, this.exportSize.Height, JaldanixPixelFormat.JaldanixPixFmt16bitMono);
                if (hei == IntPtr.Zero)
                {
                    Logging.TraceLog.WriteLine("メモリ確保NG OLS Height");
                    return false;
                }
                buffers.Add(hei);

                var mask = JaldanixCommon.JaldanixAllocImageData(this.exportSize.Width, this.exportSize.Height, JaldanixPixelFormat.JaldanixPixFmt8bitMono);
                if (mask == IntPtr.Zero)
                {
                    Logging.TraceLog.WriteLine("メモリ確保NG OLS Mask");
                    return false;
                }
                buffers.Add(mask);
                return true;
            }
            finally
            {
                foreach (var buffer in buffers)
                {
                    JaldanixCommon.JaldanixFreeImageData(buffer);
                }
            }
        }
    }
}
