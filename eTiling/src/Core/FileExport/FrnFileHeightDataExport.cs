/*
 * Exports a height map as an FRN raw data file. The constructor converts the caller's float height
 * image into a newly allocated 16-bit gray image and keeps the offset and scale that the
 * conversion reports. Do then builds an FRN Z calibration from those two values, overlays unit,
 * sign and axis name from the calibration text file when it can be read, and saves either the
 * whole 16-bit image or a copied sub-rectangle. Dispose frees the 16-bit image; the caller's float
 * image is not freed here.
 */
using System;
using System.Drawing;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling.Core.FileExport
{
    /// <summary>
    /// 高さデータをFRNファイルへ出力する
    /// </summary>
    internal class FrnFileHeightDataExport : IFileExport
    {
        /// <summary>
        /// XY pixel calibration, written unchanged with every save.
        /// </summary>
        private readonly double xyCalib;
        private readonly string xyCalibUnit;
        /// <summary>
        /// Scale reported by the float-to-16-bit conversion, written as calibration coefficient B.
        /// </summary>
        private readonly double zCalib;
        /// <summary>
        /// Minimum reported by the float-to-16-bit conversion, written as calibration coefficient
        /// A.
        /// </summary>
        private readonly double heightMin;
        /// <summary>
        /// Owned 16-bit copy of the height data; freed and reset to Zero in Dispose so a second
        /// Dispose does nothing.
        /// </summary>
        private IntPtr heightImage = IntPtr.Zero;

        // インスタンス

        /// <summary>
        /// インスタンスを生成する
        /// </summary>
        /// <param name="_heightImageFloat">出力する高さデータ(float画像)</param>
        /// <param name="_xyCalib">XYキャリブレーション値</param>
        /// <param name="_xyCalibUnit">XYキャリブレーション単位</param>
        public FrnFileHeightDataExport(IntPtr _heightImageFloat, double _xyCalib, string _xyCalibUnit)
        {
            ImageData floatImg = Utility.MarshalPtrToImageData(_heightImageFloat);
            // Same width and height as the float source, 16-bit gray with a top-left origin and
            // the PointerMultiple4Mode memory layout.
            this.heightImage = JaldanixCommon.JaldanixAllocImageDataEx(
                (int)floatImg.Width,
                (int)floatImg.Height,
                JaldanixPixelFormat.VisPixelFormatGray16,
                Origin.OriginTopLeft,
                MemMode.PointerMultiple4Mode);
            double zMax;
            JaldanixProcessing.JaldanixConvertImageDataFloatTo16bit(
                _heightImageFloat, 
                this.heightImage, 
                0,
                out this.heightMin, 
                out zMax, 
                out this.zCalib);
            this.xyCalib = _xyCalib;
            this.xyCalibUnit = _xyCalibUnit;
        }

        public void Dispose()
        {
            if (this.heightImage != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeImageData(this.heightImage);
                this.heightImage = IntPtr.Zero;
            }
        }

        // メソッド

        public void Do(string _fileName, Rectangle _clippingRect)
        {
            // The defaults use the conversion coefficients and a zeroed 32-byte axis name, so a
            // valid calibration exists even if the calibration file cannot be read.
            JaldanixCommon.JaldanixFrnCalibration gcalib = new JaldanixCommon.JaldanixFrnCalibration();
            gcalib.YAxisName = new byte[32];
            gcalib.Type = JaldanixEquationTypes.VisEquationTypesBasicArithmetic;
            gcalib.Coefficient.A = this.heightMin;
            gcalib.Coefficient.B = this.zCalib;
            // Any exception while reading the calibration text is swallowed, keeping the defaults
            // above for Unit, IsEnableMinus and YAxisName.
            try
            {
                JaldanixCalibrationText ct = new JaldanixCalibrationText();
                JaldanixCalibrationET c = new JaldanixCalibrationET();
                ct.FileRead(out c);
                gcalib.Unit = c.Unit;
                gcalib.IsEnableMinus = c.IsEnableMinus;
                gcalib.YAxisName = new byte[32];
                // Copies at most 32 bytes: a longer axis name is cut off, and a shorter one leaves
                // the remaining bytes zero.
                Array.Copy(c.YAxisName, gcalib.YAxisName, Math.Min(c.YAxisName.Length, gcalib.YAxisName.Length));
            }
            catch
            {
            }

            // An empty rectangle means the whole stored image is saved without copying.
            if (_clippingRect.IsEmpty)
            {
                JaldanixCommon.JaldanixSaveFrnRawData(_fileName, this.heightImage, this.xyCalib, this.xyCalibUnit, gcalib);
            }
            else
            {
                // This header snapshot is taken once, and its Origin is used for both checks
                // around the copy.
                ImageData heightImage = Utility.MarshalPtrToImageData(this.heightImage);
                // Temporary buffer sized to the clipping rectangle; the finally block frees it
                // even if the copy or the save throws.
                IntPtr pheightImg = JaldanixCommon.JaldanixAllocImageData(_clippingRect.Width, _clippingRect.Height, JaldanixPixelFormat.VisPixelFormatGray16);
                try
                {
                    JaldanixRect clippingRect;
                    clippingRect.X = _clippingRect.X;
                    clippingRect.Y = _clippingRect.Y;
                    clippingRect.Width = (uint)_clippingRect.Width;
                    // Width and Height are cast to uint, while X and Y are passed as signed
                    // values.
                    clippingRect.Height = (uint)_clippingRect.Height;

                    // When Origin reads 0, the stored image goes through TilingUtility.RotateFlip
                    // before the copy and again after it, so the rectangle is taken from the
                    // transformed layout.
                    if (heightImage.Origin == 0) TilingUtility.RotateFlip(this.heightImage);
                    JaldanixCommon.JaldanixCopyImageDataRect(this.heightImage, pheightImg, clippingRect);
                    if (heightImage.Origin == 0) TilingUtility.RotateFlip(this.heightImage);

                    JaldanixCommon.JaldanixSaveFrnRawData(_fileName, pheightImg, this.xyCalib, this.xyCalibUnit, gcalib);
                }
                finally
                {
                    if (pheightImg != IntPtr.Zero) JaldanixCommon.JaldanixFreeImageData(pheightImg);
                }
            }
        }
    }
}
