/*
 * Shows the last snapped image with the live image blended half-transparent over it at an offset,
 * and reports that offset back. The form computes the starting shift from the two images'
 * locations, gives it to the image control, and binds a mouse operation to the same control;
 * ShiftSize reads whatever shift the control holds when asked. The control paints the file image
 * straight through a device context, then draws the live image into an offscreen bitmap and blends
 * it on top, outlined in red. Magnification scales the drawn images and the live image's hit
 * rectangle alike.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace eTiling.XD
{
    /// <summary>
    /// Lets the user put the live image back onto the last snapped image by dragging it.
    /// ShiftSize is then the live image's place relative to the snapped one.
    /// </summary>
    partial class RecoveryForm : Form
    {
        private readonly RecoveryImageControl imageControl;
        private readonly MouseOperationManager mouseOperation;

        public RecoveryForm(FileImageSource fileImage, LiveImageSource liveImage)
        {
            InitializeComponent();

            // Live location minus file location; a live image at (130, 40) over a file image at
            // (100, 50) starts at (30, -10).
            Point shift = new Point(liveImage.Location.X - fileImage.Location.X, liveImage.Location.Y - fileImage.Location.Y);
            this.imageControl = new RecoveryImageControl(fileImage, liveImage);
            this.imageControl.Dock = DockStyle.Fill;
            this.imageControl.TabIndex = 0;
            this.imageControl.SetShift(new ShiftResult(new Size(shift), 1, 0));

            // The image control is made here from the two images; in front of the button panel it
            // fills what the docked panel leaves.
            this.Controls.Add(this.imageControl);
            this.imageControl.BringToFront();
            // At least 320 by 240 for the image area plus the panel's height; a 200 by 300 image
            // gives 320 by 300 plus the panel. Magnification is not applied here.
            this.ClientSize = new Size(Math.Max(fileImage.Size.Width, 320),
                Math.Max(fileImage.Size.Height, 240) + this.panelButtons.Height);

            this.mouseOperation = new MouseOperationManager(this.imageControl);
            // The manager and its operation both work on imageControl, the control whose shift
            // ShiftSize reports.
            this.mouseOperation.SetOperation(new RecoveryingMouseOperation(this.imageControl));
        }

        public Size ShiftSize
        {
            get { return this.imageControl.ShiftSize; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.mouseOperation.Dispose();
            }
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Shows the snapped image and, half transparent over it, the live image at the shift.
    /// </summary>
    class RecoveryImageControl : Control
    {
        private readonly IImageSource fileImage;
        private readonly IImageSource liveImage;
        private Size shiftSize;

        public RecoveryImageControl(IImageSource fileImage, IImageSource liveImage)
        {
            this.fileImage = fileImage;
            this.liveImage = liveImage;
            // SetShift invalidates on every change, so buffering keeps repeated repaints from
            // flickering.
            this.DoubleBuffered = true;
        }

        /// <summary>Screen pixels per image pixel.</summary>
        public int Magnification { get; set; } = 1;

        public Size ShiftSize
        {
            get { return this.shiftSize; }
        }

        public void SetShift(ShiftResult shift)
        {
            this.shiftSize = shift.ShiftSize;
            this.Invalidate();
        }

        public bool IsInLiveImage(Point location)
        {
            return this.LiveBounds.Contains(location);
        }

        private Rectangle LiveBounds
        {
            get
            {
                // Shift and size are both scaled; at Magnification 2, a shift of (30, -10) and a
                // 100 by 80 live image give (60, -20, 200, 160). IsInLiveImage tests this same
                // rectangle, so hits match what is drawn.
                return new Rectangle(this.shiftSize.Width * this.Magnification, this.shiftSize.Height * this.Magnification,
                    this.liveImage.Size.Width * this.Magnification, this.liveImage.Size.Height * this.Magnification);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // While the HDC is held, e.Graphics cannot be used, so the finally releases it before
            // the blended drawing below, even if Draw throws.
            IntPtr hdc = e.Graphics.GetHdc();
            try
            {
                this.fileImage.Draw(hdc, new Rectangle(0, 0,
                    this.fileImage.Size.Width * this.Magnification, this.fileImage.Size.Height * this.Magnification));
            }
            finally
            {
                e.Graphics.ReleaseHdc(hdc);
            }

            Rectangle live = this.LiveBounds;
            // The live image goes into a bitmap first because only a GDI+ image can be drawn with
            // the alpha matrix.
            using (Bitmap bitmap = new Bitmap(live.Width, live.Height))
            using (ImageAttributes attributes = new ImageAttributes())
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    IntPtr liveHdc = g.GetHdc();
                    try
                    {
                        this.liveImage.Draw(liveHdc, new Rectangle(Point.Empty, live.Size));
                    }
                    finally
                    {
                        g.ReleaseHdc(liveHdc);
                    }
                }
                // A new ColorMatrix is the identity; setting Matrix33 halves only the alpha.
                attributes.SetColorMatrix(new ColorMatrix { Matrix33 = 0.5f });
                e.Graphics.DrawImage(bitmap, live, 0, 0, live.Width, live.Height, GraphicsUnit.Pixel, attributes);
            }
            // Width and height less one keep the one-pixel outline inside the live rectangle.
            e.Graphics.DrawRectangle(Pens.Red, live.X, live.Y, live.Width - 1, live.Height - 1);
        }
    }
}
