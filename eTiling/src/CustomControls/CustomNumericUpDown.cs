/*
 * Replaces NumericUpDown's spin-button drawing and layout with its own. When the handle is created
 * it finds the inner TextBox and the button child, scales the button and arrow sizes, and
 * subclasses the button child with a NativeWindow that turns WM_PAINT into a Paint event.
 * UpDownButtons_Paint draws two flat buttons into an off-screen bitmap and copies it to the
 * screen, choosing each button's colors from the enabled state and from the pushed and mouseOver
 * values that the mouse handlers set by hit testing in screen coordinates. PositionControls sets
 * the bounds of the edit box and buttons itself, and OnLayout is left empty so the base layout
 * never overrides them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace eTiling.CustomControls
{
    public class CustomNumericUpDown : NumericUpDown
    {
        private enum ButtonID
        {
            None,
            Up,
            Down
        }
        private const int DefaultButtonsWidth = 16;
        private const int DefaultArrowWidth = 5;
        /// <summary>
        /// Unscaled defaults, replaced with values from ApplicationScale when the handle is
        /// created.
        /// </summary>
        private int defaultButtonsWidth = 16;
        private int defaultArrowWidth = 5;
        /// <summary>
        /// Before handle creation this evaluates to ceil(2.5)+1 = 4; OnHandleCreated recomputes it
        /// without the +1.
        /// </summary>
        private int defaultArrowHeight = (int)Math.Ceiling(5d / 2.0) + 1;
        /// <summary>
        /// Children of the base control, found in OnHandleCreated: the TextBox and the other child
        /// that holds the spin buttons.
        /// </summary>
        private Control upDownEdit;
        private Control upDownButtons;
        private UpDownButtonsWindow upDownButtonsWindow;
        /// <summary>
        /// Which button the left mouse button went down on and which button the cursor is over; the
        /// next paint reads them.
        /// </summary>
        private ButtonID pushed = ButtonID.None;
        private ButtonID mouseOver = ButtonID.None;
        /// <summary>
        /// True while PositionControls is setting child bounds, so the TextBox resize it triggers
        /// does not start another layout pass.
        /// </summary>
        private bool controlMagnify;
        /// <summary>
        /// Background, border and arrow colors for each button state; UpDownButtons_Paint checks
        /// disabled first, then pressed, then hot, and falls back to normal.
        /// </summary>
        private static readonly ButtonColors DisabledButtonColors = new ButtonColors(Color.FromArgb(239, 239, 239), Color.FromArgb(217, 217, 217), Color.FromArgb(109, 109, 109));
        private static readonly ButtonColors NormalButtonColors = new ButtonColors(Color.FromArgb(233, 233, 233), Color.FromArgb(172, 172, 172), Color.FromArgb(0, 0, 0));
        private static readonly ButtonColors HotButtonColors = new ButtonColors(Color.FromArgb(227, 240, 252), Color.FromArgb(126, 180, 234), Color.FromArgb(0, 0, 0));
        private static readonly ButtonColors PressedButtonColors = new ButtonColors(Color.FromArgb(206, 229, 252), Color.FromArgb(86, 157, 229), Color.FromArgb(109, 109, 109));
        private class ButtonColors
        {
            public ButtonColors(Color background, Color border, Color arrow)
            {
                this.Background = background;
                this.Border = border;
                this.Arrow = arrow;
            }

            public Color Background { get; }

            public Color Border { get; }

            public Color Arrow { get; }
        }

        /// <summary>
        /// Subclasses the button child so its WM_PAINT can be handled here instead of by the
        /// default button painting.
        /// </summary>
        private class UpDownButtonsWindow : NativeWindow
        {
            private const int WM_PAINT = 0x000F;

            public event PaintEventHandler Paint;
            private Control control;

            /// <summary>
            /// Attaches to the window now if it exists, otherwise when it is created, and detaches
            /// when it is destroyed.
            /// </summary>
            public UpDownButtonsWindow(Control _control)
            {
                this.control = _control;
                if (control.IsHandleCreated)
                {
                    this.AssignHandle(control.Handle);
                    control.HandleDestroyed += Control_HandleDestroyed;
                }
                else
                {
                    control.HandleCreated += Control_HandleCreated;
                }
            }

            private void Control_HandleCreated(object sender, EventArgs e)
            {
                control.HandleCreated -= Control_HandleCreated;
                this.AssignHandle(control.Handle);
                control.HandleDestroyed += Control_HandleDestroyed;
            }

            private void Control_HandleDestroyed(object sender, EventArgs e)
            {
                control.HandleDestroyed -= Control_HandleDestroyed;
                this.ReleaseHandle();
            }

            /// <summary>
            /// Only WM_PAINT is intercepted, and only when Paint has a subscriber; every other
            /// message goes to the default procedure.
            /// </summary>
            protected override void WndProc(ref Message m)
            {
                var Msg = m.Msg;
                switch (Msg)
                {
                    case WM_PAINT:
                        if (Paint != null)
                        {
                            var ps = new Win32API.USER32.PAINTSTRUCT();
                            var beginPaintParam = false;
                            IntPtr hdc = default;
                            // When no DC comes in WParam, or PaintWParamIsDC is false, BeginPaint
                            // provides one and EndPaint must be paired with it below.
                            if (m.WParam == IntPtr.Zero || !Win32API.USER32.PaintWParamIsDC)
                            {
                                hdc = Win32API.USER32.BeginPaint(this.Handle, ref ps);
                                m.WParam = hdc;
                                beginPaintParam = true;
                            }
                            else
                            {
                                hdc = m.WParam;
                            }

                            var clientRectangle = control.ClientRectangle;
                            // Clips drawing to the child's client area; the region is deleted
                            // after painting.
                            var region = Win32API.GDI32.CreateRectRgn(clientRectangle.Left, clientRectangle.Top, clientRectangle.Right, clientRectangle.Bottom);
                            Win32API.GDI32.SelectClipRgn(hdc, region);

                            Graphics g = null;
                            try
                            {
                                g = Graphics.FromHdc(hdc);
                                using (PaintEventArgs e = new PaintEventArgs(g, clientRectangle))
                                {
                                    // The PaintEventArgs doesn't dispose a Graphics it is given;
                                    // the finally block does.
                                    Paint(this, e);
                                }
                            }
                            finally
                            {
                                g?.Dispose();
                            }

                            if (beginPaintParam)
                            {
                                Win32API.USER32.EndPaint(this.Handle, ref ps);
                            }
                            Win32API.GDI32.DeleteObject(region);
                            // Returning without calling base.WndProc keeps the default painting
                            // from drawing over the custom buttons.
                            m.Result = new IntPtr(1);
                            return;
                        }
                        break;
                }

                base.WndProc(ref m);
            }

        }

        private Bitmap buttonImage;

        ~CustomNumericUpDown()
        {
            buttonImage?.Dispose();
            buttonImage = null;
        }

        /// <summary>
        /// Releases the off-screen bitmap before the base control is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            buttonImage?.Dispose();
            buttonImage = null;

            base.Dispose(disposing);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // Any child that is not a TextBox is taken as the button control.
            foreach (Control c in this.Controls)
            {
                if (c is TextBox)
                {
                    this.upDownEdit = (TextBox)c;
                }
                else
                {
                    this.upDownButtons = c;
                }
            }

            // The scaled arrow height is half the width rounded up, for example a width of 5 gives
            // ceil(2.5) = 3 rows.
            this.defaultButtonsWidth = ApplicationScale.ScaleControlSize(16);
            this.defaultArrowWidth = ApplicationScale.ScaleControlSize(5);
            this.defaultArrowHeight = (int)Math.Ceiling((float)this.defaultArrowWidth / 2);

            upDownButtonsWindow = new UpDownButtonsWindow(this.upDownButtons);
            upDownButtonsWindow.Paint += UpDownButtons_Paint;

            this.PositionControls();

            // Off-screen buffer matching the button control; UpDownButtons_Paint recreates it when
            // the control's size changes.
            buttonImage = new Bitmap(upDownButtons.Width, upDownButtons.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            // don't do anything in OnLayout, we want to manage all the layout
        }

        /// <summary>
        /// Skipped while PositionControls runs, because setting the TextBox bounds there raises
        /// this event again.
        /// </summary>
        protected override void OnTextBoxResize(object source, System.EventArgs e)
        {
            if (controlMagnify)
            {
                return;
            }

            base.OnTextBoxResize(source, e);

            if (IsHandleCreated)
            {
                this.PositionControls();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Uses the screen cursor position, since TestHitUpDownButtons compares against the
            // button control's screen rectangle.
            var newhover = this.TestHitUpDownButtons(Control.MousePosition);
            this.mouseOver = newhover;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Only a left press records a pushed button; OnMouseUp clears it for any button.
                this.pushed = this.TestHitUpDownButtons(Control.MousePosition);
            }
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);

            this.pushed = ButtonID.None;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            this.mouseOver = ButtonID.None;
        }

        private void UpDownButtons_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Resizes the buffer to the current button size, for example after PositionControls or
            // a DPI change has altered the layout.
            if (buttonImage != null && buttonImage.Size != upDownButtons.Size)
            {
                buttonImage.Dispose();
                buttonImage = new Bitmap(upDownButtons.Width, upDownButtons.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            }

            var upDownRect = upDownButtons.ClientRectangle;

            var bounds = upDownRect;
            // Leaves a one-pixel frame that the border step at the end repaints.
            bounds.Inflate(-1, -1);
            // Integer halving: a client height of 21 gives inner height 19 and two halves of 9,
            // leaving one row for the background line below.
            var halfHeight = bounds.Height / 2;

            Graphics buttonGrfx = null;
            try
            {
                // With no buffer, drawing goes straight to the paint DC and the final copy is
                // skipped.
                if (buttonImage != null)
                {
                    buttonGrfx = Graphics.FromImage(buttonImage);
                }
                else
                {
                    buttonGrfx = e.Graphics;
                }

                var topRect = new Rectangle(bounds.Left, bounds.Top, bounds.Width, halfHeight);
                var upArrowTriangle = topRect;

                var colors = NormalButtonColors;
                if (!this.Enabled)
                {
                    colors = DisabledButtonColors;
                }
                else if (this.pushed == ButtonID.Up)
                {
                    colors = PressedButtonColors;
                }
                else if (this.mouseOver == ButtonID.Up)
                {
                    colors = HotButtonColors;
                }

                using (var bgBrush = new SolidBrush(colors.Background))
                {
                    buttonGrfx.FillRectangle(bgBrush, new Rectangle(topRect.Left, topRect.Top, topRect.Width, topRect.Height));
                }

                using (var borderPen = new Pen(colors.Border))
                {
                    buttonGrfx.DrawRectangle(borderPen, new Rectangle(topRect.Left, topRect.Top, topRect.Width - 1, topRect.Height - 1));
                }

                using (Pen arrowPen = new Pen(colors.Arrow))
                {
                    // The up arrow is built from its base row upward, narrowing by one pixel on
                    // each side per row; with topRect (1,1,14,10), width 5 and height 3: the base
                    // row is y=6 and x=5..9, then y=5 and x=6..8, then the ends meet at x=7.
                    var yMax = (topRect.Height - this.defaultArrowHeight) / 2 + topRect.Top;
                    yMax += this.defaultArrowHeight - 1;
                    var xMin = (topRect.Width - this.defaultArrowWidth) / 2 + topRect.Left;
                    var xMax = xMin + this.defaultArrowWidth - 1;

                    for (var i = 0; i < this.defaultArrowHeight; ++i)
                    {
                        // Once the row narrows to a single column, a vertical line runs from the
                        // base row to the current row and the loop ends.
                        if (xMin == xMax)
                        {
                            buttonGrfx.DrawLine(arrowPen, xMin, yMax, xMax, yMax - i);
                            break;
                        }

                        buttonGrfx.DrawLine(arrowPen, xMin, yMax - i, xMax, yMax - i);
                        xMin++;
                        xMax--;
                    }
                }

                var bottomRect = new Rectangle(bounds.Left, bounds.Top + halfHeight, bounds.Width, halfHeight);
                var downArrowTriangle = bottomRect;
                colors = NormalButtonColors;
                if (!this.Enabled)
                {
                    colors = DisabledButtonColors;
                }
                else if (this.pushed == ButtonID.Down)
                {
                    colors = PressedButtonColors;
                }
                else if (this.mouseOver == ButtonID.Down)
                {
                    colors = HotButtonColors;
                }

                using (var bgBrush = new SolidBrush(colors.Background))
                {
                    buttonGrfx.FillRectangle(bgBrush, new Rectangle(bottomRect.Left, bottomRect.Top, bottomRect.Width, bottomRect.Height));
                }

                using (var borderPen = new Pen(colors.Border))
                {
                    buttonGrfx.DrawRectangle(borderPen, new Rectangle(bottomRect.Left, bottomRect.Top, bottomRect.Width - 1, bottomRect.Height - 1));
                }

                using (Pen arrowPen = new Pen(colors.Arrow))
                {
                    // The down arrow starts at its widest top row and narrows downward, mirroring
                    // the up arrow.
                    var yMin = (bottomRect.Height - this.defaultArrowHeight) / 2 + bottomRect.Top;
                    var xMin = (bottomRect.Width - this.defaultArrowWidth) / 2 + bottomRect.Left;
                    var xMax = xMin + this.defaultArrowWidth - 1;
                    for (var i = 0; i < this.defaultArrowHeight; ++i)
                    {
                        if (xMin == xMax)
                        {
                            buttonGrfx.DrawLine(arrowPen, xMin, yMin, xMax, yMin + i);
                            break;
                        }

                        buttonGrfx.DrawLine(arrowPen, xMin, yMin + i, xMax, yMin + i);
                        xMin++;
                        xMax--;
                    }
                }

                // The union of both halves, grown by one pixel, is the frame that was inset
                // earlier; it is redrawn in the system control color.
                var redrawBorder = Rectangle.Union(upArrowTriangle, downArrowTriangle);
                redrawBorder.Inflate(1, 1);
                buttonGrfx.DrawRectangle(SystemPens.Control, new Rectangle(redrawBorder.Left, redrawBorder.Top, redrawBorder.Right - 1, redrawBorder.Bottom - 1));
                // True only when the halved height rounded down: a client height of 21 gives a
                // union bottom of 20, so row 20 is filled with the control's BackColor.
                if (redrawBorder.Bottom < upDownRect.Bottom)
                {
                    using (Pen backgroundPen = new Pen(this.BackColor))
                    {
                        buttonGrfx.DrawLine(backgroundPen, upDownRect.Left, upDownRect.Bottom - 1, upDownRect.Right - 1, upDownRect.Bottom - 1);
                    }
                }

                // Copies the buffer to the screen only when the drawing went to the buffer.
                if (buttonGrfx != e.Graphics)
                {
                    e.Graphics.DrawImage(this.buttonImage, upDownRect, upDownRect, GraphicsUnit.Pixel);
                }
            }
            finally
            {
                // Only a Graphics created here from the buffer is disposed; the one in e belongs
                // to the caller.
                if (buttonGrfx != e.Graphics)
                {
                    buttonGrfx?.Dispose();
                }
            }
        }

        /// <summary>
        /// Computes the bounds of the edit box and buttons from the client size, border style,
        /// visual styles and alignment, then assigns them with controlMagnify set.
        /// </summary>
        private void PositionControls()
        {
            this.controlMagnify = true;
            try
            {
                Rectangle editRect = Rectangle.Empty;
                Rectangle upDownRect = Rectangle.Empty;

                Rectangle controlRect = new Rectangle(Point.Empty, this.ClientSize);
                int controlWidth = controlRect.Width;

                bool renderWithVisualStyles = System.Windows.Forms.Application.RenderWithVisualStyles;

                var borderStyle = this.BorderStyle;
                // Fixed borders take 2 pixels on each side: ClientSize 100x24 gives controlRect
                // (2,2,96,20) and, with 16-pixel buttons, an edit box of (2,2,80,20).
                int borderOffset = (borderStyle == BorderStyle.None) ? 0 : 2;
                controlRect.Inflate(-borderOffset, -borderOffset);

                if (this.upDownEdit != null)
                {
                    editRect = controlRect;
                    editRect.Size = new Size(controlRect.Width - defaultButtonsWidth, controlRect.Height);
                }

                if (this.upDownButtons != null)
                {
                    // The buttons extend past the border inset by 1 pixel with visual styles or 2
                    // without, and by none when there is no border.
                    var inset = renderWithVisualStyles ? 1 : 2;
                    if (borderStyle == BorderStyle.None)
                    {
                        inset = 0;
                    }

                    // Continuing the example with visual styles: inset 1 gives buttons at
                    // (83,1,16,22), reaching the right border.
                    upDownRect = new Rectangle(controlRect.Right - defaultButtonsWidth + inset, controlRect.Top - inset, defaultButtonsWidth, controlRect.Height + inset * 2);
                }

                var upDownAlign = this.UpDownAlign; // this is a safe copy since it is a value "copy" type
                // Mono's RtlTranslateLeftRight also swaps sides for an inherited RightToLeft.No.
                upDownAlign = this.RightToLeft == RightToLeft.Yes ? this.RtlTranslateLeftRight(upDownAlign) : upDownAlign;

                if (upDownAlign == LeftRightAlignment.Left)
                {
                    // Left alignment mirrors both rectangles across the client width: the buttons
                    // move to x = 100 - 99 = 1 and the edit box to x = 100 - 82 = 18.
                    upDownRect.X = controlWidth - upDownRect.Right;
                    editRect.X = controlWidth - editRect.Right;
                }

                if (this.upDownEdit != null)
                {
                    this.upDownEdit.Bounds = editRect;
                }

                if (this.upDownButtons != null)
                {
                    this.upDownButtons.Bounds = upDownRect;
                    // Repaints the buttons at their new bounds.
                    this.upDownButtons.Invalidate();
                }
            }
            finally
            {
                this.controlMagnify = false;
            }
        }

        /// <summary>
        /// Hit-tests a screen point against the button control; points outside it return None.
        /// </summary>
        private ButtonID TestHitUpDownButtons(Point mousePos)
        {
            var upDownScreenRect = this.upDownButtons.RectangleToScreen(this.upDownButtons.ClientRectangle);
            if (upDownScreenRect.Contains(mousePos))
            {
                // The lower half, including the middle row, is Down: for a screen rectangle at
                // Y=200 with height 22, Y of 211 or more counts as Down.
                if (mousePos.Y >= upDownScreenRect.Y + upDownScreenRect.Height / 2)
                    return ButtonID.Down;
                else
                    return ButtonID.Up;
            }
            return ButtonID.None;
        }

    }
}
