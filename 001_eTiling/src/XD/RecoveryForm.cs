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
    class RecoveryForm : Form
    {
        private readonly RecoveryImageControl imageControl;
        private readonly MouseOperationManager mouseOperation;

        public RecoveryForm(FileImageSource fileImage, LiveImageSource liveImage)
        {
            Point shift = new Point(liveImage.Location.X - fileImage.Location.X, liveImage.Location.Y - fileImage.Location.Y);
            imageControl = new RecoveryImageControl(fileImage, liveImage) { Dock = DockStyle.Fill };
            imageControl.SetShift(new ShiftResult(new Size(shift), 1, 0));

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(imageControl);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(Math.Max(fileImage.Size.Width, 320), Math.Max(fileImage.Size.Height, 240) + buttons.Height);

            mouseOperation = new MouseOperationManager(imageControl);
            mouseOperation.SetOperation(new RecoveryingMouseOperation(imageControl));
        }

        public Size ShiftSize
        {
            get { return imageControl.ShiftSize; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mouseOperation.Dispose();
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
            DoubleBuffered = true;
        }

        /// <summary>Screen pixels per image pixel.</summary>
        public int Magnification { get; set; } = 1;

        public Size ShiftSize
        {
            get { return shiftSize; }
        }

        public void SetShift(ShiftResult shift)
        {
            shiftSize = shift.ShiftSize;
            Invalidate();
        }

        public bool IsInLiveImage(Point location)
        {
            return LiveBounds.Contains(location);
        }

        private Rectangle LiveBounds
        {
            get
            {
                return new Rectangle(shiftSize.Width * Magnification, shiftSize.Height * Magnification,
                    liveImage.Size.Width * Magnification, liveImage.Size.Height * Magnification);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            IntPtr hdc = e.Graphics.GetHdc();
            try
            {
                fileImage.Draw(hdc, new Rectangle(0, 0, fileImage.Size.Width * Magnification, fileImage.Size.Height * Magnification));
            }
            finally
            {
                e.Graphics.ReleaseHdc(hdc);
            }

            Rectangle live = LiveBounds;
            using (Bitmap bitmap = new Bitmap(live.Width, live.Height))
            using (ImageAttributes attributes = new ImageAttributes())
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    IntPtr liveHdc = g.GetHdc();
                    try
                    {
                        liveImage.Draw(liveHdc, new Rectangle(Point.Empty, live.Size));
                    }
                    finally
                    {
                        g.ReleaseHdc(liveHdc);
                    }
                }
                attributes.SetColorMatrix(new ColorMatrix { Matrix33 = 0.5f });
                e.Graphics.DrawImage(bitmap, live, 0, 0, live.Width, live.Height, GraphicsUnit.Pixel, attributes);
            }
            e.Graphics.DrawRectangle(Pens.Red, live.X, live.Y, live.Width - 1, live.Height - 1);
        }
    }
}
