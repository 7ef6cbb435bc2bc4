/*
 * A horizontal range slider that holds a low and high value between Minimum and Maximum and draws
 * itself from button, track and thumb bitmaps. On resize, SetCtrlPos lays out the two step buttons
 * at each end and the track between them. SetSliderPos maps the current range onto that track to
 * place the thumb, its grips and the gaps beside it. A mouse press picks the part under the
 * pointer, shows its pressed image, applies one step and may start a repeat timer. Moving the
 * mouse drags the thumb or a grip, and releasing it restores the images and stops the timer.
 */
namespace MiraTo.Imaging.Forms
{
    using eTiling;
    using eTiling.Properties;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// RangeSlider
    /// </summary>
    public class RangeSlider2 : Control
    {
        /// <summary>
        /// Indices into ctrlRects, and up to IndexThumbRight also into the bitmap arrays. 0 and 1
        /// are the step buttons at the left end and 2 and 3 those at the right end. 4 is the thumb
        /// and 5 and 6 are its grips. 7 and 8 are the track gaps left and right of the thumb, and 9
        /// is a second thumb rectangle.
        /// </summary>
        private const int IndexLeft1 = 0;
        private const int IndexRight1 = 1;
        private const int IndexLeft2 = 2;
        private const int IndexRight2 = 3;
        private const int IndexThumb = 4;
        private const int IndexThumbLeft = 5;
        private const int IndexThumbRight = 6;
        private const int IndexLeft3 = 7;
        private const int IndexRight3 = 8;
        private const int IndexThumb2 = 9;
        private int nMax = 100;
        private int nMin;
        /// <summary>
        /// The selected range; SetSliderPos only lays out the thumb while nMin &lt;= rangeLo &lt;=
        /// rangeHi &lt;= nMax holds.
        /// </summary>
        private int rangeHi = 100;
        private int rangeLo;
        /// <summary>
        /// Images drawn for parts 0 to 6, each pointing at the matching entry of bmpUps or
        /// bmpDowns. Dispose frees those two source arrays.
        /// </summary>
        private Bitmap[] bitmaps = new Bitmap[7];
        private Bitmap[] bmpDowns;
        private Bitmap[] bmpUps;
        /// <summary>
        /// Layout rectangle per index. SetSliderPos resets index 9 to an empty rectangle each time
        /// it lays out the thumb.
        /// </summary>
        private Rectangle[] ctrlRects = new Rectangle[10];
        /// <summary>
        /// Latest pointer position inside the control; the repeat timer checks it to see whether
        /// the pointer still sits on the held part.
        /// </summary>
        private Point currentPos = Point.Empty;
        /// <summary>
        /// Index of the part hit by the last press, or -1 before any press. It selects what mouse
        /// moves and timer ticks do.
        /// </summary>
        private int item = -1;
        /// <summary>
        /// Thumb rectangle and pointer position saved at the press. MoveBox shifts the saved
        /// rectangle by the total travel since then, so per-move deltas do not accumulate.
        /// </summary>
        private Rectangle saveRect = Rectangle.Empty;
        private Rectangle saveRect2 = Rectangle.Empty;
        private Point savePos = Point.Empty;
        private Timer timer = new Timer();
        /// <summary>
        /// Track between the inner step buttons; its width is the span that maps onto nMin..nMax.
        /// </summary>
        private Rectangle thumbRect = Rectangle.Empty;

        public RangeSlider2()
        {
            // Holding a step button or a track gap repeats its step every 70 ms through
            // timer_Tick.
            this.timer.Tick += new EventHandler(this.timer_Tick);
            this.timer.Interval = 70;
            this.bmpUps = new Bitmap[] { Resources.LEFTU, Resources.RIGHTU, Resources.LEFTU2, Resources.RIGHTU2, Resources.THUMBU, Resources.THUMBU1, Resources.THUMBU2 };
            this.bmpDowns = new Bitmap[] { Resources.LEFTD, Resources.RIGHTD, Resources.LEFTD2, Resources.RIGHTD2, Resources.THUMBD, Resources.THUMBD1, Resources.THUMBD2 };
            // When the application is scaled, only the first four images of each set, the step
            // buttons, are replaced by scaled copies, and the originals are disposed.
            if (ApplicationScale.Magnification != 1f)
            {
                for (int i = 0; i < 4; i++)
                {
                    Bitmap img = this.bmpUps[i];
                    Bitmap bmp = (Bitmap)ApplicationScale.ScaleImage(img);
                    this.bmpUps[i] = bmp;
                    img.Dispose();
                }
                for (int j = 0; j < 4; j++)
                {
                    Bitmap img2 = this.bmpDowns[j];
                    Bitmap bmp2 = (Bitmap)ApplicationScale.ScaleImage(img2);
                    this.bmpDowns[j] = bmp2;
                    img2.Dispose();
                }
            }
            // Every part starts in its released image.
            this.SetUpBitmap();
        }

        /// <summary>
        /// Releases the unmanaged resources used by the System.Windows.Forms.Control and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            foreach (Bitmap bmp in this.bmpUps)
            {
                bmp.Dispose();
            }
            foreach (Bitmap bmp2 in this.bmpDowns)
            {
                bmp2.Dispose();
            }
            this.timer.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// OnPaint
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle clientRect = this.ClientRectangle;
            // Parts 0 to 6 are drawn into an off-screen bitmap that is copied to the screen in one
            // call. The gap rectangles 7 and 8 are not drawn here.
            using (Bitmap bmp = new Bitmap(clientRect.Width, clientRect.Height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    for (int i = IndexLeft1; i <= IndexThumbRight; i++)
                    {
                        g.DrawImage(this.bitmaps[i], this.ctrlRects[i]);
                    }
                }
                e.Graphics.DrawImage(bmp, 0, 0);
            }
            using (Pen pen = new Pen(Color.Gray))
            {
                // DrawRectangle covers Width+1 by Height+1 pixels, so one pixel is taken off each
                // to keep the right and bottom border lines inside the client area.
                clientRect.Width--;
                clientRect.Height--;
                e.Graphics.DrawRectangle(pen, clientRect);
            }
        }

        /// <summary>
        /// OnMouseDown
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Any left press inside the control counts as handled, so ChangedSlider is raised even
            // when the range did not move.
            if (e.Button == MouseButtons.Left && base.Enabled && this.SliderLButtonDown(e.Location))
            {
                this.OnChangedSlider();
                base.Invalidate();
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// OnMouseMove
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // SliderMouseMove reports a change only while the thumb or a grip is being dragged.
            if (base.Enabled && this.SliderMouseMove(e.Location))
            {
                this.OnChangedSlider();
                base.Invalidate();
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// OnMouseUp
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && base.Enabled && this.SliderLButtonUp(e.Location))
            {
                this.OnChangedSlider();
                base.Invalidate();
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// OnSizeChanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Layout has to run first, because SetSliderPos reads thumbRect and the end button
            // rectangles that SetCtrlPos sets.
            this.SetCtrlPos();
            this.SetSliderPos();
        }

        /// <summary>
        /// ChangedSlider
        /// </summary>
        public event EventHandler ChangedSlider;

        /// <summary>
        /// LowValue
        /// </summary>
        public int LowValue
        {
            get
            {
                return this.rangeLo;
            }
            set
            {
                // The value is stored unchecked; if it breaks the range order, SetSliderPos keeps
                // the old thumb layout, but ChangedSlider is still raised.
                this.rangeLo = value;
                this.SetSliderPos();
                this.OnChangedSlider();
            }
        }

        /// <summary>
        /// HiValue
        /// </summary>
        public int HiValue
        {
            get
            {
                return this.rangeHi;
            }
            set
            {
                this.rangeHi = value;
                this.SetSliderPos();
                this.OnChangedSlider();
            }
        }

        /// <summary>
        /// Minimum
        /// </summary>
        public int Minimum
        {
            get
            {
                return this.nMin;
            }
            set
            {
                // Changing a bound does not move the thumb until SetSliderPos next runs.
                this.nMin = value;
            }
        }

        /// <summary>
        /// Maximum
        /// </summary>
        public int Maximum
        {
            get
            {
                return this.nMax;
            }
            set
            {
                this.nMax = value;
            }
        }

        private void SetUpBitmap()
        {
            for (int i = IndexLeft1; i <= IndexThumbRight; i++)
            {
                this.bitmaps[i] = this.bmpUps[i];
            }
        }

        private void SetSliderPos()
        {
            // Values out of order or out of bounds leave the previous layout and skip the repaint.
            if (this.rangeLo <= this.rangeHi && this.nMin <= this.rangeLo && this.nMax >= this.rangeHi)
            {
                // rangeLo is scaled relative to nMin across the track width. Example: range 0-100,
                // track 200 px wide, rangeLo 25
                // gives an offset of 50 px.
                int num = (int)((((double)(this.rangeLo - this.nMin)) * this.thumbRect.Width) / ((double)(this.nMax - this.nMin)));
                // The thumb runs from the low offset to the scaled high value. With the example
                // above and rangeHi 75, the high offset is 150 px, so the thumb is 150 - 50 = 100
                // px wide.
                this.ctrlRects[IndexThumb] = new Rectangle(this.thumbRect.Left + num, IndexLeft1, ((int)((((double)(this.rangeHi - this.nMin)) * this.thumbRect.Width) / ((double)(this.nMax - this.nMin)))) - num, this.Height);
                this.ctrlRects[IndexThumb2] = new Rectangle(0, 0, 0, 0);
                // Thumbs wider than 8 px get grips inside them, each as wide as its image.
                // Narrower thumbs get 1 px grips just outside. A zero-width thumb, as when rangeLo
                // equals rangeHi, is widened to 1 px.
                if (this.ctrlRects[IndexThumb].Width > 8)
                {
                    this.ctrlRects[IndexThumbLeft] = new Rectangle(this.ctrlRects[IndexThumb].Left, IndexLeft1, this.bitmaps[IndexThumbLeft].Width, this.Height);
                    this.ctrlRects[IndexThumbRight] = new Rectangle(this.ctrlRects[IndexThumb].Right - this.bitmaps[IndexThumbRight].Width, IndexLeft1, this.bitmaps[IndexThumbRight].Width, this.Height);
                }
                else
                {
                    if (this.ctrlRects[IndexThumb].Width == 0)
                    {
                        this.ctrlRects[IndexThumb].Width = 1;
                    }
                    this.ctrlRects[IndexThumbLeft] = new Rectangle(this.ctrlRects[IndexThumb].Left - 1, IndexLeft1, 1, this.Height);
                    this.ctrlRects[IndexThumbRight] = new Rectangle(this.ctrlRects[IndexThumb].Right, IndexLeft1, 1, this.Height);
                }
                // The gaps fill the track between the inner left button and the left grip, and
                // between the right grip and the inner right button. Pressing a gap moves the
                // whole range by 10.
                this.ctrlRects[IndexLeft3] = new Rectangle(this.ctrlRects[IndexRight1].Right, IndexLeft1, this.ctrlRects[IndexThumbLeft].Left - this.ctrlRects[IndexRight1].Right, this.Height);
                this.ctrlRects[IndexRight3] = new Rectangle(this.ctrlRects[IndexThumbRight].Right, IndexLeft1, this.ctrlRects[IndexLeft2].Left - this.ctrlRects[IndexThumbRight].Right, this.Height);
                base.Invalidate();
            }
        }

        private void SetCtrlPos()
        {
            // Each end button is as wide as its released image and as tall as the control, and the
            // right pair is placed inward from the right edge.
            this.ctrlRects[IndexLeft1] = new Rectangle(IndexLeft1, IndexLeft1, this.bmpUps[IndexLeft1].Width, this.Height);
            this.ctrlRects[IndexRight1] = new Rectangle(this.ctrlRects[IndexLeft1].Right, IndexLeft1, this.bmpUps[IndexRight1].Width, this.Height);
            this.ctrlRects[IndexRight2] = new Rectangle(this.Width - this.bmpUps[IndexRight2].Width, IndexLeft1, this.bmpUps[IndexRight2].Width, this.Height);
            this.ctrlRects[IndexLeft2] = new Rectangle(this.ctrlRects[IndexRight2].Left - this.bmpUps[IndexLeft2].Width, IndexLeft1, this.bmpUps[IndexLeft2].Width, this.Height);
            // Example: a 200 px control with 10 px buttons gives a track from x=20 to x=180, 160
            // px wide.
            this.thumbRect = new Rectangle(this.ctrlRects[IndexRight1].Right, IndexLeft1, this.ctrlRects[IndexLeft2].Left - this.ctrlRects[IndexRight1].Right, this.Height);
        }

        /// <summary>
        /// Drags the thumb while keeping its width and the range length. The saved rectangle is
        /// shifted by the pointer travel and clamped to the track. rangeHi is then read from its
        /// right edge, and rangeLo follows at the saved distance.
        /// </summary>
        private void MoveBox(Point pt)
        {
            int width = this.ctrlRects[IndexThumb].Width;
            // Signed travel since the press, equal to pt.X - savePos.X.
            int num2 = (pt.X > this.savePos.X) ? (pt.X - this.savePos.X) : (-1 * (this.savePos.X - pt.X));
            int num3 = this.rangeHi - this.rangeLo;
            if ((this.saveRect2.Top != 0) && (this.saveRect2.Bottom != 0))
            {
                this.ctrlRects[IndexThumb] = new Rectangle(this.saveRect2.Left + num2, IndexLeft1, width, this.Height);
            }
            else
            {
                this.ctrlRects[IndexThumb] = new Rectangle(this.saveRect.Left + num2, IndexLeft1, width, this.Height);
            }
            // Clamping keeps the whole thumb inside the track at both ends.
            if (this.ctrlRects[IndexThumb].Left < this.thumbRect.Left)
            {
                this.ctrlRects[IndexThumb] = new Rectangle(this.thumbRect.Left, IndexLeft1, width, this.Height);
            }
            if (this.ctrlRects[IndexThumb].Right > this.thumbRect.Right)
            {
                this.ctrlRects[IndexThumb] = new Rectangle(this.thumbRect.Right - width, IndexLeft1, width, this.Height);
            }
            Point rightTop = new Point(this.ctrlRects[IndexThumb].Right, this.ctrlRects[IndexThumb].Top);
            this.rangeHi = this.GetValue(rightTop);
            if ((this.ctrlRects[IndexThumb2].Top != 0) && (this.ctrlRects[IndexThumb2].Bottom != 0))
            {
                this.rangeLo = (this.nMax + 1) - (num3 - this.rangeHi);
            }
            else
            {
                this.rangeLo = this.rangeHi - num3;
                // Truncation in GetValue can put rangeLo below nMin. If so, the range is pinned at
                // nMin and rangeHi is rebuilt from the saved length.
                if (this.rangeLo < this.nMin)
                {
                    this.rangeLo = this.nMin;
                    this.rangeHi = this.rangeLo + num3;
                }
            }
        }

        /// <summary>
        /// The inverse of the SetSliderPos mapping, truncating toward zero. Example: a track
        /// starting at x=20 and 160 px wide, range 0-100, and a point at x=100 give (80*100)/160 =
        /// 50.
        /// </summary>
        private int GetValue(Point pt) =>
            ((int)((((double)(pt.X - this.thumbRect.Left)) * (this.nMax - this.nMin)) / ((double)this.thumbRect.Width))) + this.nMin;

        private void OnChangedSlider()
        {
            if (this.ChangedSlider != null)
            {
                this.ChangedSlider(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A press inside the control saves the pointer and thumb rectangles for dragging and marks
        /// the part under the pointer as pressed. The pressed part shows its down image, and the
        /// thumb also darkens its grips. The method then captures the mouse, applies one step and,
        /// for step buttons and gaps, starts the repeat timer.
        /// </summary>
        private bool SliderLButtonDown(Point pt)
        {
            Rectangle rectangle = new Rectangle(IndexLeft1, IndexLeft1, base.Width, base.Height);
            if (rectangle.Contains(pt))
            {
                this.savePos = pt;
                this.currentPos = pt;
                this.saveRect = this.ctrlRects[IndexThumb];
                this.saveRect2 = this.ctrlRects[IndexThumb2];
                // Parts are tested in index order and a later match overwrites item, so a grip (5
                // or 6) inside the thumb (4) wins.
                for (int i = 0; i <= 8; i++)
                {
                    if (this.ctrlRects[i].Contains(pt))
                    {
                        this.item = i;
                        if ((this.item >= IndexLeft1) && (this.item <= IndexThumbRight))
                        {
                            this.bitmaps[i] = this.bmpDowns[i];
                            if (this.item == IndexThumb)
                            {
                                this.bitmaps[IndexThumbLeft] = this.bmpDowns[IndexThumbLeft];
                                this.bitmaps[IndexThumbRight] = this.bmpDowns[IndexThumbRight];
                            }
                        }
                    }
                }
                base.Capture = true;
                if ((this.item == IndexThumbLeft) || (this.item == IndexThumbRight))
                {
                    base.Cursor = Cursors.SizeWE;
                }
                // The length is saved so that clamping shifts the whole range back inside the
                // bounds instead of shrinking it. Example: with bounds 0-100, a range of 95-100
                // paged right becomes 105-110 and is pinned back to 95-100.
                int num2 = this.rangeHi - this.rangeLo;
                switch (this.item)
                {
                    case IndexLeft1:
                        this.rangeLo--;
                        break;

                    case IndexRight1:
                        // The inner buttons narrow the range but never let low pass high. The
                        // outer buttons widen it by one.
                        if (this.rangeLo < this.rangeHi)
                        {
                            this.rangeLo++;
                        }
                        break;

                    case IndexLeft2:
                        if (this.rangeHi > this.rangeLo)
                        {
                            this.rangeHi--;
                        }
                        break;

                    case IndexRight2:
                        this.rangeHi++;
                        break;

                    case IndexLeft3:
                        this.rangeLo -= 10;
                        this.rangeHi -= 10;
                        break;

                    case IndexRight3:
                        this.rangeLo += 10;
                        this.rangeHi += 10;
                        break;
                }
                if (this.rangeLo < this.nMin)
                {
                    this.rangeLo = this.nMin;
                    this.rangeHi = this.rangeLo + num2;
                }
                if (this.rangeHi > this.nMax)
                {
                    this.rangeHi = this.nMax;
                    this.rangeLo = this.rangeHi - num2;
                }
                base.Invalidate();
                // Only the step buttons (0-3) and the gaps (7-8) repeat; thumb parts move through
                // SliderMouseMove.
                if (((this.item >= IndexLeft1) && (this.item <= IndexRight2)) || ((this.item >= IndexLeft3) && (this.item <= IndexRight3)))
                {
                    this.timer.Start();
                }
                return true;
            }
            return false;
        }

        private bool SliderMouseMove(Point pt)
        {
            Rectangle rectangle = new Rectangle(IndexLeft1, IndexLeft1, base.Width, base.Height);
            if (rectangle.Contains(pt))
            {
                this.currentPos = pt;
                base.Cursor = Cursors.Default;
                // Either grip shows the resize cursor on hover, even with nothing pressed.
                for (int i = 5; i <= 6; i++)
                {
                    if (this.ctrlRects[i].Contains(pt))
                    {
                        base.Cursor = Cursors.SizeWE;
                        break;
                    }
                }
                switch (this.item)
                {
                    case IndexThumb:
                        this.MoveBox(pt);
                        break;

                    // Dragging a grip sets that end from the pointer, clamped to nMin..nMax. If it
                    // passes the other end, SetSliderPos leaves the thumb where it was.
                    case IndexThumbLeft:
                        base.Cursor = Cursors.SizeWE;
                        this.rangeLo = this.GetValue(pt);
                        this.rangeLo = Math.Max(this.rangeLo, this.nMin);
                        this.rangeLo = Math.Min(this.rangeLo, this.nMax);
                        break;

                    case IndexThumbRight:
                        base.Cursor = Cursors.SizeWE;
                        this.rangeHi = this.GetValue(pt);
                        this.rangeHi = Math.Max(this.rangeHi, this.nMin);
                        this.rangeHi = Math.Min(this.rangeHi, this.nMax);
                        break;

                    default:
                        return false;
                }
                this.SetSliderPos();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Restores the released images, lays out the thumb again, releases the mouse capture and
        /// stops repeating.
        /// </summary>
        private bool SliderLButtonUp(Point pt)
        {
            if (this.item < 0)
            {
                return false;
            }
            this.SetUpBitmap();
            this.SetSliderPos();
            base.Capture = false;
            this.timer.Stop();
            this.item = IndexLeft1;
            return true;
        }

        /// <summary>
        /// Runs one repeat step for the held part, but only while the pointer is still over it.
        /// valLo and valHi receive the range before the step, so the caller can tell whether
        /// anything moved.
        /// </summary>
        private bool SliderTimer(ref int valLo, ref int valHi)
        {
            if (!this.ctrlRects[this.item].Contains(this.currentPos))
            {
                return false;
            }
            valLo = this.rangeLo;
            valHi = this.rangeHi;
            int num = this.rangeHi - this.rangeLo;
            // The inner buttons step without a guard here and are undone afterwards if low ends up
            // above high. Example: holding the inner left button on 50-50 gives 51-50, then
            // rangeLo returns to 50.
            switch (this.item)
            {
                case IndexLeft1:
                    this.rangeLo--;
                    break;

                case IndexRight1:
                    this.rangeLo++;
                    break;

                case IndexLeft2:
                    this.rangeHi--;
                    break;

                case IndexRight2:
                    this.rangeHi++;
                    break;

                case IndexLeft3:
                    this.rangeLo -= 10;
                    this.rangeHi -= 10;
                    break;

                case IndexRight3:
                    this.rangeLo += 10;
                    this.rangeHi += 10;
                    break;
            }
            if (this.rangeLo < this.nMin)
            {
                this.rangeLo = this.nMin;
                this.rangeHi = this.rangeLo + num;
            }
            if (this.rangeHi > this.nMax)
            {
                this.rangeHi = this.nMax;
                this.rangeLo = this.rangeHi - num;
            }
            if ((this.rangeLo > this.rangeHi) && ((this.item == IndexRight1) || (this.item == IndexLeft2)))
            {
                if (this.item == IndexRight1)
                {
                    this.rangeLo--;
                }
                else
                {
                    this.rangeHi++;
                }
            }
            this.SetSliderPos();
            return true;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            int valLo = this.rangeLo;
            int valHi = this.rangeHi;
            if (this.SliderTimer(ref valLo, ref valHi))
            {
                // ChangedSlider is raised only when a step moved either end, but the control
                // repaints on every step while the pointer stays on the held part.
                if ((this.rangeLo != valLo) || (this.rangeHi != valHi))
                {
                    this.OnChangedSlider();
                }
                base.Invalidate();
            }
        }
    }
}
