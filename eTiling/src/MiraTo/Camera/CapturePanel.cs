using System.Drawing;
using MiraTo.Imaging;

namespace MiraTo.Camera
{
    /// <summary>How the capture panel sizes the live image: as set by Zoom, or fitted to the panel.</summary>
    public enum ZoomMode
    {
        None,
        Fit
    }

    /// <summary>
    /// The camera mode's live view: an ImagePanel that also carries the settings of the overlap
    /// with the previous capture (where it lies, how opaque, whether shown).
    /// </summary>
    public class CapturePanel : ImagePanel
    {
        public new ZoomMode AutoZoom
        {
            get { return (ZoomMode)base.AutoZoom; }
            set
            {
                base.AutoZoom = (int)value;
                Invalidate();
            }
        }

        public Point OverlayOffset { get; set; }

        /// <summary>Opacity of the overlap, 0 to 255.</summary>
        public int Transparent { get; set; }

        public bool VisibleOverlap { get; set; }
    }
}
