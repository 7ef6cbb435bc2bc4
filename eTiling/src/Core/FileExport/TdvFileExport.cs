/*
 * Writes a texture image and a height map to a TDV file, optionally clipped to a rectangle. The
 * constructor converts the float height map into an owned 16-bit, top-left buffer and keeps its
 * minimum and Z scale for every save, while the texture is only referenced. Unlike the TDR export,
 * Do leaves the height buffer in place, so Do can run more than once and Dispose releases the
 * buffer.
 */
using System;
using System.Drawing;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling.Core.FileExport
{
    /// <summary>
    /// TdvFileExport
    /// </summary>
    internal class TdvFileExport : IFileExport
    {
        private readonly double xyCalib;
        private readonly double zCalib;
        private readonly string xyCalibUnit;
        private readonly string zCalibUnit;
        private readonly double heightMin;
        private readonly IntPtr heightImage = IntPtr.Zero;
        private readonly IntPtr textureImage = IntPtr.Zero;

        public TdvFileExport(IntPtr _heightImageFloat, IntPtr _textureImage, double _xyCalib, string _xyCalibUnit, string _zCalibUnit)
        {
            var imageData = Utility.MarshalPtrToImageData(_heightImageFloat);
            this.heightImage = JaldanixCommon.JaldanixAllocImageDataEx((int)imageData.Width, (int)imageData.Height, JaldanixPixelFormat.JaldanixPixFmt16bitMono, Origin.OriginTopLeft, MemMode.PointerMultiple4Mode);
            // heightMin and zCalib from this conversion are passed to every JaldanixSaveTDV call
            // along with the XY values.
            JaldanixProcessing.JaldanixConvertImageDataFloatTo16bit(_heightImageFloat, this.heightImage, 0, out this.heightMin, out _, out this.zCalib);
            this.textureImage = _textureImage;
            this.xyCalib = _xyCalib;
            this.xyCalibUnit = _xyCalibUnit;
            this.zCalibUnit = _zCalibUnit;
        }

        public void Dispose()
        {
            if (this.heightImage != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeImageData(this.heightImage);
            }
        }

        public void Do(string _fileName, Rectangle _clippingRect)
        {
            if (_clippingRect.IsEmpty)
            {
                // Without clipping, the whole texture and height buffers are saved directly, with
                // no copying.
                JaldanixCommon.JaldanixSaveTDV(this.textureImage, this.heightImage, this.xyCalibUnit, this.zCalibUnit, this.xyCalib, this.zCalib, this.heightMin, _fileName);
                return;
            }

            var imageTex = Utility.MarshalPtrToImageData(this.textureImage);
            var imageData = Utility.MarshalPtrToImageData(this.heightImage);

            // Clip buffers match the rectangle's size, and the texture clip keeps the source pixel
            // format; both are freed in the finally even when saving fails.
            var tex = JaldanixCommon.JaldanixAllocImageData(_clippingRect.Width, _clippingRect.Height, imageTex.PixelFormat);
            var hei = JaldanixCommon.JaldanixAllocImageData(_clippingRect.Width, _clippingRect.Height, JaldanixPixelFormat.JaldanixPixFmt16bitMono);
            try
            {
                JaldanixRect rect;
                rect.X = _clippingRect.X;
                rect.Y = _clippingRect.Y;
                rect.Width = (uint)_clippingRect.Width;
                rect.Height = (uint)_clippingRect.Height;

                // As in the TDR export, a top-left height buffer is flipped for the copy and
                // flipped back afterwards, so the shared buffer ends in its original orientation.
                if ((Origin)imageData.Origin == Origin.OriginTopLeft) TilingUtility.RotateFlip(this.heightImage); /// BottomLeft変更
                JaldanixCommon.JaldanixCopyImageDataRect(this.textureImage, tex, rect);
                JaldanixCommon.JaldanixCopyImageDataRect(this.heightImage, hei, rect);
                if ((Origin)imageData.Origin == Origin.OriginTopLeft) TilingUtility.RotateFlip(this.heightImage); /// 戻す

                JaldanixCommon.JaldanixSaveTDV(tex, hei, this.xyCalibUnit, this.zCalibUnit, this.xyCalib, this.zCalib, this.heightMin, _fileName);
            }
            finally
            {
                if (tex != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeImageData(tex);
                }
                if (hei != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeImageData(hei);
                }
            }
        }
    }
}
