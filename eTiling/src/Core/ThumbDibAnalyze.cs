using System;
using System.Drawing;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling.Core
{
    /// <summary>
    /// Facts about a set of tiles needed to compose them: the top-left corner and size of their
    /// union, the largest tile size, and a pixel format and palette that hold every tile (their own
    /// when all tiles share them, else 24-bit colour without a palette).
    /// </summary>
    internal class ThumbDibAnalyze
    {
        public ThumbDibAnalyze(ThumbDibImage[] images)
        {
            Rectangle bounds = Rectangle.Empty;
            foreach (ThumbDibImage image in images)
            {
                bounds = bounds.IsEmpty ? image.Bounds : Rectangle.Union(bounds, image.Bounds);
                this.ImageMaxSize = new Size(Math.Max(this.ImageMaxSize.Width, image.Width),
                    Math.Max(this.ImageMaxSize.Height, image.Height));
            }
            this.TopLeft = bounds.Location;
            this.Size = bounds.Size;
            this.PixelFormat = (images.Length > 0) ? images[0].PixelFormat : JaldanixPixelFormat.Bgr24;
            this.ColorPalette = (images.Length > 0) ? images[0].ColorPalette : null;
            foreach (ThumbDibImage image in images)
            {
                if (image.PixelFormat != this.PixelFormat || (this.ColorPalette != null && !this.ColorPalette.Equals(image.ColorPalette)))
                {
                    this.PixelFormat = JaldanixPixelFormat.Bgr24;
                    this.ColorPalette = null;
                }
            }
        }

        public Point TopLeft { get; private set; }
        public Size Size { get; private set; }
        public Size ImageMaxSize { get; private set; }
        public JaldanixPixelFormat PixelFormat { get; private set; }
        public ETColorPalette ColorPalette { get; private set; }
    }
}
