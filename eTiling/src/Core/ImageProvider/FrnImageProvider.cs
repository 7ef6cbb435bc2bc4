/*
 * Reads the G calibration of an FRN file once, when constructed, and exposes its offset A as
 * RealLowPos and its slope B as ZCalibration. Each GetHeightImage call reopens the file, loads the
 * height data, converts it to 16-bit gray levels and returns them as a DIB. The caller must
 * release that DIB with FreeHeightImage. Clone builds a new provider from the file name, so it
 * reads the calibration again.
 */
using System;
using eTiling.Core.FileImport;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling.Core.ImageProvider
{
    /// <summary>
    /// Supplies the height image of an FRN file whose G calibration is linear (height = A + B * value).
    /// </summary>
    class FrnImageProvider : IHeightImageProvider
    {
        private readonly string fileName;
        private readonly JaldanixCommon.JaldanixFrnCalibration calibration;

        public FrnImageProvider(string _fileName)
        {
            this.fileName = _fileName;
            // The import is disposed as soon as the calibration is read. Only the calibration is
            // kept, and the file is opened again per height image.
            using (FrnFileImport import = new FrnFileImport(_fileName))
            {
                import.LoadInfo();
                this.calibration = import.GCalibration;
            }
        }

        public double ZCalibration
        {
            // With A = 2 and B = 0.5, a level of 100 maps to a height of 2 + 0.5 * 100 = 52.
            get { return this.calibration.Coefficient.B; }
        }

        public double RealLowPos
        {
            get { return this.calibration.Coefficient.A; }
        }

        public bool CanProvideHeightImage
        {
            get { return true; }
        }

        /// <summary>
        /// The height data as a DIB of 16-bit levels, as HeightImageChecker reads them; free it with
        /// FreeHeightImage.
        /// </summary>
        public IntPtr GetHeightImage()
        {
            using (FrnFileImport import = new FrnFileImport(this.fileName))
            {
                import.LoadHeightData(true);
                ImageData height = Utility.MarshalPtrToImageData(import.HeightImage);
                IntPtr levels = TilingUtility.ConvertPixelFormat(height, JaldanixPixelFormat.Gray16);
                try
                {
                    return TilingUtility.ImageDataToDib(levels);
                }
                finally
                {
                    // The intermediate Gray16 image is freed whether or not building the DIB
                    // throws. Only the DIB reaches the caller.
                    JaldanixCommon.JaldanixFreeImageData(levels);
                }
            }
        }

        public void FreeHeightImage(IntPtr _hDib)
        {
            JaldanixCommon.JaldanixFreeDIB(_hDib);
        }

        public object Clone()
        {
            return new FrnImageProvider(this.fileName);
        }
    }
}
