using System;
using System.Drawing;
using System.Drawing.Imaging;
using MiraTo;
using MiraTo.Imaging;
using MiraTo.Imaging.Persister;
using MiraTo.Camera;

namespace eTiling.XD
{
    /// <summary>
    /// Cʂ̃Cxg@ύXhCO
    /// </summary>
    public class LiveImageSource : IImageSource, IDisposable
    {
        /// <summary>
        /// f㐔ߎ僄[Aݒ
        /// </summary>
        private const int DefaultAlpha = 128;

        /// <summary>
        /// StretchDIBits̃X^Iy[V
        /// </summary>
        private const uint SrcCopy = 0x00CC0020;

        /// <summary>
        /// JĂI u^Wԁv
        /// </summary>
        private VcamHelperEx vcam;

        /// <summary>
        /// Cʂ̉摜TCY
        /// </summary>
        private Size imageSize;

        /// <summary>
        /// Cʂ̉摜f[^BITMAPINFOHEADERڑ
        /// </summary>
        private nint hDib;

        /// <summary>
        /// Cʂ̉摜f[^RZbgo}
        /// </summary>
        private nint pDibBits;

        /// <summary>
        /// foCӏŉԕύXꍇɎgp
        /// </summary>
        private Point location = Point.Empty;

        /// <summary>
        /// jԕύt̔
        /// </summary>
        private int alpha = DefaultAlpha;

        /// <summary>
        /// ݒEʒu^݂
        /// </summary>
        private bool isLocationValid = true;

        /// <summary>
        /// P̕@
        /// </summary>
        private bool isVisible = true;

        /// <summary>
        /// RXgN^
        /// </summary>
        /// <remarks>hߏdSjP̕CcD</remarks>
        /// <param name="vcam">ef̃JΏۂƂĂVisVcamHelperExC^X</param>
        public LiveImageSource(VcamHelperEx vcam)
        {
            this.vcam = vcam;
            this.SetLiveImageSetting();
        }

        #region IImageSource 

        /// <summary>
        /// ׍xԕύXꍇ̃Cxg
        /// </summary>
        public event LocationChangeEnventHandler LocationChange;

        /// <summary>
        /// `ꍇ̃Cxg
        /// </summary>
        public event EventHandler Invalidated;

        /// <summary>
        /// ʒu
        /// </summary>
        public Point Location
        {
            get { return location; }
            set
            {
                Point oldLocation = location;
                location = value;
                if (LocationChange != null)
                {
                    LocationChange(this, new LocationChangeEventArgs(oldLocation, value));
                }
            }
        }

        /// <summary>
        /// TCY
        /// </summary>
        public Size Size
        {
            get { return imageSize; }
        }

        /// <summary>
        /// ׍x̔(0-255),CVȂꍇOɂB
        /// </summary>
        public int Alpha
        {
            get { return alpha; }
            set
            {
            }
        }

        /// <summary>
        /// ʒuύXׂǂ̃NIx.揻肪\bhÔߕ׍K
        /// </summary>
        public bool IsLocationValid
        {
            get { return isLocationValid; }
            set { isLocationValid = value; }
        }

        /// <summary>
        /// ō`邩ǂ
        /// </summary>
        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; }
        }

        /// <summary>
        /// BITMAPINFOHEADER̎擾.EgA΍
        /// </summary>
        /// <returns>&BITMAPINFOHEADER</returns>
        public nint DibHeader
        {
            get { return hDib; }
        }


        /// <summary>
        /// ̕`
        /// </summary>
        /// <param name="hDc">DC</param>
        /// <param name="rcDest">`܂`ʒu</param>

        public void Draw(nint hDc, Rectangle rcDest)
        {
            // This is zero when the camera format was not Color, and drawing is then skipped.
            if (pDibBits == IntPtr.Zero) return;

            if (!isVisible) return;//clҔpK
            // ̕@
            Win32API.GDI32.StretchDIBits(hDc, rcDest.X, rcDest.Y, rcDest.Width, rcDest.Height,
                0, 0, imageSize.Width, imageSize.Height, JaldanixCommon.JaldanixFindDIBBits(hDib), hDib, 0, SrcCopy);
        }

        /// <summary>
        /// vsʂ擾xIڍׂɃ.[TCYf[^Ƃ͈ڂႤltlx̛Ҏsϐʍ Ẹɂ͂Ȃ.
        /// </summary>
        public void SnapLiveImage()
        {
            // The frame is captured into the shared buffer, then redrawing is requested.
            vcam.CamCapture(pDibBits);
            this.Invalidate();
        }

        /// <summary>
        /// ʒd[XꗗɃtH[X̎Ăʒu摜TCY\
        /// </summary>
        public Rectangle GetImageBounds()
        {
            return new Rectangle(location, imageSize);
        }

        /// <summary>
        /// J
        /// </summary>
        public void Dispose()
        {
            // The image data header is freed before the DIB that it was derived from.
            JaldanixCommon.JaldanixFreeImageDataHeader(pDibBits);
            JaldanixCommon.JaldanixFreeDIB(hDib);
        }

        /// <summary>
        /// ŐAQƂ̃f[^擾
        /// </summary>
        /// <returns>摜f[^DIB</returns>
        public nint GetImageData()
        {
            // Each call has to be paired with ReleaseImageData, which frees only the header.
            return JaldanixCommon.JaldanixDibToImageData(this.hDib);
        }

        /// <summary>
        /// 摜f[^NA
        /// </summary>
        /// <param name="_imageData">摜f[^</param>
        public void ReleaseImageData(nint _imageData)
        {
            JaldanixCommon.JaldanixFreeImageDataHeader(_imageData);
        }

        /// <summary>
        /// `̖Conghꍇ̃Cxg
        /// </summary>
        public void Invalidate()
        {
            if (Invalidated != null)
            {
                Invalidated(this, EventArgs.Empty);
            }
        }
        #endregion

        //  Cʂ̃Zbg
        private void SetLiveImageSetting()
        {
            int width, height, size;
            JaldanixPixelFormat format;

            vcam.CamGetFrameSize(out width, out height, out size, out format);

            // For a non-color camera no buffer is allocated, which leaves Size empty and the
            // handles at zero.
            if (format != JaldanixPixelFormat.Color)
            {
                return;
            }
            imageSize = new Size(width, height);
            hDib = JaldanixCommon.JaldanixAllocDIB(width, height, (int)format);
            // The bits handle comes from the DIB, so only its header is freed with JaldanixFreeImageDataHeader in Dispose.
            pDibBits = JaldanixCommon.JaldanixDibToImageData(hDib);
        }
    }
}
