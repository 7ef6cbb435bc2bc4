/*
 * An image source backed by a file-mapped DIB wrapped in a ThumbDibImage. At construction it also
 * builds a reduced preview DIB when the larger side exceeds reducedSize, and Draw uses that
 * preview for destinations no larger than reducedImageThreshold. Both limits are read once from
 * ProfileXd.ini by the static constructor. Setting Location raises LocationChange, and a changed
 * BorderColor raises Invalidated. Dispose releases the thumbnail image and the preview.
 */
using System;
using System.Drawing;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling.XD
{
    /// <summary>
    /// t@C摜Cx@ύXhCO
    /// </summary>
    public class FileImageSource : IImageSource, IDisposable
    {
        /// <summary>
        /// StretchDIBits̃X^Iy[V
        /// </summary>
        private const uint SrcCopy = 0x00CC0020;

        /// <summary>
        /// LɑΏۉȏꍇɏChOppôɂ
        /// </summary>
        static readonly int reducedImageThreshold;

        /// <summary>
        /// TCY
        /// </summary>
        static readonly int reducedSize;

        /// <summary>
        /// tH_p
        /// </summary>
        private string fileName = string.Empty;

        /// <summary>
        /// Ŝ
        /// </summary>
        private int alpha = 255;

        /// <summary>
        /// 摜TCY
        /// </summary>
        private Size imageSize;

        /// <summary>
        /// 摜DIB
        /// </summary>
        private ThumbDibImage image;

        /// <summary>
        /// k摜
        /// </summary>
        private nint reducedImage = IntPtr.Zero;

        /// <summary>
        /// k摜TCY
        /// </summary>
        private Size reducedImageSize;

        /// <summary>
        /// gF
        /// </summary>
        private Color borderColor = Color.Transparent;

        /// <summary>
        /// ÓIqƈÓILpK@ύXChO HEɂB
        /// </summary>
        static FileImageSource()
        {
            // ݒʉ緎ԂɌsĵiϐ\邩炩Ás
            MiraTo.Profile.Ini ini = new MiraTo.Profile.Ini(ApplicationSetting.CombineAppDataFolder("ProfileXd.ini"));
            // The defaults of 400 and 800 apply when the keys are missing; the values are shared
            // by every instance for the life of the process.
            reducedImageThreshold = ini.GetValue("View", "ReducedImageThreshold", 400);
            reducedSize = ini.GetValue("View", "ReducedSize", 800);
        }

        /// <summary>
        /// RXgN^
        /// </summary>
        /// <param name="name">摜t@CpXi}Xkćj</param>
        /// <param name="size">t@CTCY</param>
        /// <param name="offSet">t@CItZbƃfBArAItZbgϊsϐȂgpsȂȂvNpƂĂԂłȂj</param>
        public FileImageSource(string name, Size size, Point offSet)
        {
            fileName = name;
            this.imageSize = size;
            FileMapDIB fileMapDIB = new FileMapDIB(name);
            image = new ThumbDibImage(fileMapDIB, offSet, 0,
                new ImageFileData(name, size));

            // k摜̍쐬
            nint imageData = IntPtr.Zero;
            try
            {
                // The full image data is borrowed here and released in the finally block, even if
                // resizing throws.
                imageData = image.GetImageData();

                // Example: 3200x2400 with reducedSize 800 gives a rate of 0.25 and an 800x600
                // preview. An image of 800 or less on both sides gives a rate of 1 or more, so no
                // preview is made and Draw always uses the full image.
                double reducedRate = (double)reducedSize / Math.Max(size.Width, size.Height);
                if (reducedRate < 1)
                {
                    reducedImageSize = new Size(
                        (int)(size.Width * reducedRate),
                        (int)(size.Height * reducedRate));
                    reducedImage = TilingUtility.ResizeDib(imageData, reducedImageSize);
                }
            }
            finally
            {
                // If GetImageData itself threw, imageData is still zero when it is passed here.
                image.ReleaseImageData(imageData);
            }
        }

        #region IImageSource 

        /// <summary>
        /// ׍xZbĝꍇ͍xԕύXCxg
        /// </summary>
        public event LocationChangeEnventHandler LocationChange;

        /// <summary>
        /// 摜̕`̖ConghꍇCxg
        /// </summary>
        public event EventHandler Invalidated;

        /// <summary>
        /// ʒu
        /// </summary>
        public Point Location
        {
            get { return image.Offset; }
            set
            {
                // The event fires on every assignment, even when the new point equals the old one.
                Point oldLocation = image.Offset;
                image.Offset = value;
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
        /// ׍xԕύXꍇ͖0-255
        /// </summary>
        public int Alpha
        {
            get { return alpha; }
            set { alpha = value; }
        }

        /// <summary>
        /// ThumbDibImage̎擾
        /// </summary>
        public ThumbDibImage ThumbDibImage
        {
            get { return image; }
        }

        /// <summary>
        /// gFZbŝꍇObɒ`悤
        /// </summary>
        public Color BorderColor
        {
            get { return borderColor; }
            set
            {
                // Invalidated is raised only on a real change, so setting the same color again
                // causes no redraw.
                if (value != borderColor)
                {
                    borderColor = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// BITMAPINFOHEADER̎擾
        /// </summary>
        public nint DibHeader
        {
            get { return image.DibHeader; }
        }



        /// <summary>
        /// O`
        /// </summary>
        /// <param name="hDc">DC</param>
        /// <param name="rcDest">`܂`ʒu</param>
        public void Draw(nint hDc, Rectangle rcDest)
        {
            // The preview is used only for destinations no larger than the threshold and only when
            // one exists. Otherwise the full image is drawn.
            bool isUseReducedImage = Math.Max(rcDest.Width, rcDest.Height) <= reducedImageThreshold
                && reducedImage != IntPtr.Zero;

            nint hDib = IntPtr.Zero;
            nint pWorkImage = IntPtr.Zero;
            nint pDibBits = IntPtr.Zero;
            Size marshalImageSize;

            try
            {
                // Example: a 300x200 destination is within a threshold of 400, so the preview is
                // stretched into it if one exists.
                if (isUseReducedImage)
                {
                    hDib = reducedImage;
                    pDibBits = JaldanixCommon.JaldanixFindDIBBits(reducedImage);
                    marshalImageSize = reducedImageSize;
                }
                else
                {
                    pWorkImage = image.GetImageData();
                    hDib = image.DibHeader;
                    pDibBits = Utility.MarshalPtrToImageData(pWorkImage).Scan0;
                    marshalImageSize = imageSize;
                }

                // The whole chosen image is the source rectangle and is stretched into rcDest with
                // a plain copy.
                Win32API.GDI32.StretchDIBits(hDc, rcDest.X, rcDest.Y, rcDest.Width, rcDest.Height,
                    0, 0, marshalImageSize.Width, marshalImageSize.Height,
                    pDibBits, hDib, 0, SrcCopy);
            }
            finally
            {
                if (!isUseReducedImage)
                {
                    // Only the full image was borrowed, so only it is returned; the preview is
                    // owned by this object until Dispose.
                    image.ReleaseImageData(pWorkImage);
                }
            }
        }

        /// <summary>
        /// ʒud[XꗗɃtH[X̎Ăʒu摜TCY\
        /// </summary>
        public Rectangle GetImageBounds()
        {
            return new Rectangle(image.Offset, imageSize);
        }

        /// <summary>
        /// J
        /// </summary>
        public void Dispose()
        {
            // The thumbnail image and the reduced preview DIB are released here.
            image.Dispose();
            // The handle is zeroed so that Draw and a second Dispose see no preview.
            if (reducedImage != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeDIB(reducedImage);
                reducedImage = IntPtr.Zero;
            }
        }

        /// <summary>
        /// ŐQƂ̃f[^擾B
        /// </summary>
        /// <returns>摜f[^DIB</returns>
        public nint GetImageData()
        {
            // Each call must be paired with ReleaseImageData, as Draw and the constructor do.
            return image.GetImageData();
        }

        /// <summary>
        /// ̃f[^
        /// </summary>
        /// <param name="_imageData">摜f[^</param>
        public void ReleaseImageData(nint _imageData)
        {
            image.ReleaseImageData(_imageData);
        }

        /// <summary>
        /// `̖ConghXiz[YȂłBj
        /// </summary>
        public void Invalidate()
        {
            if (Invalidated != null)
            {
                Invalidated(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
