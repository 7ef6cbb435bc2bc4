/*
 * Custom WinForms controls that paint themselves: a progress bar, a radio button, a menu strip
 * with its own delayed tooltips, a menu item with a check-mark image and a submenu arrow, an
 * owner-drawn tooltip, a trackbar base with a vertical subclass, and a font-list combo box. Most
 * sizes, fonts and images are scaled through ApplicationScale, which is read when a type is first
 * used or when a control paints or pops up. CustomToolBar creates one CustomToolTip per hovered
 * item and shows it from a timer tick. CustomVerticalTrackBar asks the native control for the
 * thumb and channel rectangles, draws them itself, and stores the thumb rectangle so the base
 * class's mouse handlers can hit-test it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace eTiling.CustomControls
{
    /// <summary>
    /// Replaces native painting with its own. The bar, the fill and the optional "N%" text are
    /// drawn into a cached bitmap, which is then copied to the window's DC.
    /// </summary>
    public class CustomProgressBar : System.Windows.Forms.ProgressBar
    {
        /// <summary>
        /// Off-screen copy of the whole client area. It is recreated whenever the client size
        /// changes, and this control owns and disposes it.
        /// </summary>
        private Image image;

        /// <summary>
        /// When true, the value is drawn as "N%" centred over the bar.
        /// </summary>
        public bool DisplayValueText { get; set; } = true;

        /// <summary>
        /// Pens and brushes are per instance. They are disposed and set to null in both Dispose and
        /// the finalizer, so a second release finds null and does nothing.
        /// </summary>
        private Brush BackgroundBrush { get; set; } = new SolidBrush(Color.FromArgb(230, 230, 230));
        private Pen FramePen { get; set; } = new Pen(Color.FromArgb(188, 188, 188));
        private Brush ProgressBarBrush { get; set; } = new SolidBrush(Color.FromArgb(6, 176, 37));

        /// <summary>
        /// Value that was last painted into image. Starting at int.MinValue, which a ProgressBar
        /// Value cannot take, forces the first paint to redraw the bitmap.
        /// </summary>
        private int drawingValue = int.MinValue;

        public CustomProgressBar()
            : base()
        {
        }

        ~CustomProgressBar()
        {
            BackgroundBrush?.Dispose();
            BackgroundBrush = null;
            FramePen?.Dispose();
            FramePen = null;
            ProgressBarBrush?.Dispose();
            ProgressBarBrush = null;
            image?.Dispose();
            image = null;
        }

        /// <summary>
        /// Releases the drawing objects whether disposing is true or not, then lets the base class
        /// release the window.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            BackgroundBrush?.Dispose();
            BackgroundBrush = null;
            FramePen?.Dispose();
            FramePen = null;
            ProgressBarBrush?.Dispose();
            ProgressBarBrush = null;
            image?.Dispose();
            image = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// WM_PAINT is handled completely here and returns without calling base, so the native
        /// progress bar never paints. Every other message goes to base.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case Win32API.USER32.WM_PAINT:

                    var ps = new Win32API.USER32.PAINTSTRUCT();
                    bool bBeginPaint = false;
                    IntPtr hdc;
                    // If WParam already carries a DC and PaintWParamIsDC allows it, that DC is
                    // painted directly. Otherwise BeginPaint supplies one, and bBeginPaint records
                    // that EndPaint must follow.
                    if (m.WParam == IntPtr.Zero || !Win32API.USER32.PaintWParamIsDC)
                    {
                        hdc = Win32API.USER32.BeginPaint(this.Handle, ref ps);
                        m.WParam = hdc;
                        bBeginPaint = true;
                    }
                    else
                    {
                        hdc = m.WParam;
                    }

                    var rect = this.ClientRectangle;

                    // Clips the DC to the client rectangle. The region handle is deleted only at
                    // the end, after the image has been copied.
                    var hRgn = Win32API.GDI32.CreateRectRgn(rect.Left, rect.Top, rect.Right, rect.Bottom);
                    _ = Win32API.GDI32.SelectClipRgn(hdc, hRgn);

                    // Create a mirror image
                    if (image != null && image.Size != rect.Size)
                    {
                        image?.Dispose();
                        image = null;
                    }

                    // A new bitmap resets drawingValue, so the block below always fills a freshly
                    // created image.
                    if (image == null)
                    {
                        image = new Bitmap(rect.Width, rect.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                        this.drawingValue = int.MinValue;
                    }

                    // The bitmap is only redrawn when Value differs from the last drawn value or a
                    // new bitmap was made. A change of DisplayValueText or font alone does not
                    // repaint the contents.
                    if (this.drawingValue != this.Value)
                    {
                        using (var g = Graphics.FromImage(image))
                        {
                            Rectangle bounds = new Rectangle(0, 0, rect.Width, rect.Height);
                            // DrawRectangle covers width+1 by height+1 pixels, so the -1 keeps the
                            // frame inside the bitmap. For a 100x20 bar the frame spans x 0..99
                            // and y 0..19.
                            g.DrawRectangle(this.FramePen, bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);

                            // Inner area is one pixel in from each side of the frame, so a 100x20
                            // bar gives a 98x18 area starting at (1,1).
                            Rectangle clientArea = new Rectangle(bounds.Left + 1, bounds.Top + 1, bounds.Width - 2, bounds.Height - 2);

                            // Value bounds
                            Rectangle valueBounds = new Rectangle(clientArea.Left, clientArea.Top, 0, clientArea.Height);
                            var value = this.Value;
                            if (value > 0)
                            {
                                // Value is taken as a percentage of 100, whatever Maximum is. For
                                // example, width 98 and value 45 give 98*45/100 = 44.1, which
                                // truncates to a 44-pixel fill. A value of 0 leaves the fill
                                // empty.
                                var progress = (int)(clientArea.Width * value / 100d);
                                valueBounds.Width = progress;
                                g.FillRectangle(this.ProgressBarBrush, valueBounds);
                            }

                            // Background bounds
                            Rectangle backgroundBounds = new Rectangle(valueBounds.Right, clientArea.Top, clientArea.Width - valueBounds.Width, clientArea.Height);
                            // The background takes whatever the fill leaves. At 100% its width is
                            // 0 and it is skipped.
                            if (backgroundBounds.Width > 0)
                            {
                                g.FillRectangle(this.BackgroundBrush, backgroundBounds);
                            }

                            // Value text
                            if (this.DisplayValueText)
                            {
                                // The text rendering hint is saved here and restored in finally,
                                // so the bitmap's Graphics is left as it was found.
                                var hint = g.TextRenderingHint;
                                try
                                {
                                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                                    string str = $"{value}%";
                                    // Text uses the parent's font, not the bar's own Font
                                    // property.
                                    var font = this.Parent.Font;
                                    // Measuring within clientArea.Width lets long text wrap inside
                                    // the bar. The centring below uses this measured size.
                                    SizeF strSize = g.MeasureString(str, font, clientArea.Width);
                                    // Centres the text in the inner area. A 98x18 area with 30x14
                                    // text gives the origin (35, 3).
                                    var strRect = new RectangleF((clientArea.Width - strSize.Width) / 2f + clientArea.Left, (clientArea.Height - strSize.Height) / 2f + clientArea.Top, strSize.Width, strSize.Height);

                                    // Value text (color: white)
                                    if (strRect.IntersectsWith(valueBounds))
                                    {
                                        // The text is drawn twice: white clipped to the filled
                                        // part and black clipped to the unfilled part. Text that
                                        // straddles the fill edge therefore changes colour exactly
                                        // at that edge.
                                        g.SetClip(valueBounds);
                                        g.DrawString(str, font, Brushes.White, strRect);
                                    }

                                    // Value text (color: black)
                                    if (strRect.IntersectsWith(backgroundBounds))
                                    {
                                        g.SetClip(backgroundBounds);
                                        g.DrawString(str, font, Brushes.Black, strRect);
                                    }
                                }
                                finally
                                {
                                    g.TextRenderingHint = hint;
                                    // Clears the clip left over from the second pass.
                                    g.ResetClip();
                                }
                            }
                        }

                        // Records the painted value so later WM_PAINTs with the same value only
                        // copy the cached bitmap.
                        this.drawingValue = this.Value;
                    }

                    // Copies the cached bitmap to the window DC at the client origin.
                    using (var g = Graphics.FromHdc(hdc))
                    {
                        g.DrawImage(image, rect.Left, rect.Top);
                    }

                    if (bBeginPaint)
                    {
                        Win32API.USER32.EndPaint(this.Handle, ref ps);
                    }

                    _ = Win32API.GDI32.DeleteObject(hRgn);

                    // Marks the message handled. The return skips base.WndProc.
                    m.Result = (IntPtr)1;
                    return;
            }

            base.WndProc(ref m);
        }
    }

    /// <summary>
    /// Radio button whose circle comes from preloaded image sets chosen by Checked and by the mouse
    /// and enabled state. The text is drawn to its right.
    /// </summary>
    public class CustomRadioButton : RadioButton
    {
        /// <summary>
        /// Text using StringFormat.
        /// </summary>
        private static readonly StringFormat TextStringFormat;
        /// <summary>
        /// Checked and unchecked image sets are loaded once per process, at the scale percent that
        /// applies when the type is first used.
        /// </summary>
        private static readonly RadioButtonImageSet CheckedImages;
        private static readonly RadioButtonImageSet UncheckedImages;

        /// <summary>
        /// Both flags are set by the mouse handlers below and read only by OnPaint to choose the
        /// Hot or Pressed image.
        /// </summary>
        private bool mouseHovering;
        private bool mouseDown;

        static CustomRadioButton()
        {
            TextStringFormat = new StringFormat();
            TextStringFormat.Alignment = StringAlignment.Near;
            TextStringFormat.LineAlignment = StringAlignment.Center;

            // Magnification 1.5 gives the percent 150, which selects the image sets.
            var percent = (int)(ApplicationScale.Magnification * 100f);
            CheckedImages = RadioButtonImageList.GetCheckedImages(percent);
            UncheckedImages = RadioButtonImageList.GetUncheckedImages(percent);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
        }

        /// <summary>
        /// Falls back to base painting in the designer and for button appearance. Otherwise it
        /// paints only the background and then draws the glyph and text itself.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            if (DesignMode)
            {
                base.OnPaint(pevent);
                return;
            }

            if (Appearance == Appearance.Button)
            {
                base.OnPaint(pevent);
                return;
            }

            base.OnPaintBackground(pevent);
            Graphics g = pevent.Graphics;

            // RadioButtonイメージ
            var radioButtonImages = Checked ? CheckedImages : UncheckedImages;
            // With no image set for this state, nothing beyond the background is drawn, not even
            // the text.
            if (radioButtonImages == null)
            {
                return;
            }

            // Order of precedence: disabled, then pressed, then hover, then normal.
            var radioButtonImage = radioButtonImages.Normal;
            if (!Enabled)
            {
                radioButtonImage = radioButtonImages.Disabled;
            }
            else if (mouseDown)
            {
                radioButtonImage = radioButtonImages.Pressed;
            }
            else if (mouseHovering)
            {
                radioButtonImage = radioButtonImages.Hot;
            }

            // The glyph sits at the left edge, centred vertically. Height 24 and a 16-pixel image
            // give y = 4.
            var radioButtonImageRect = new Rectangle(0, (Height - radioButtonImage.Height) / 2, radioButtonImage.Width, radioButtonImage.Height);
            g.DrawImage(radioButtonImage, radioButtonImageRect);

            // テキスト
            var textRect = new Rectangle(radioButtonImageRect.Right, 0, Width, Height);
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            // A doubled ampersand is shown as a single "&". The StringFormat used here does not
            // process "&" as a mnemonic marker.
            var text = Text.Replace("&&", "&");
            if (Enabled)
            {
                // A brush is created for each paint from ForeColor and disposed straight after.
                using (Brush brush = new SolidBrush(ForeColor))
                {
                    g.DrawString(text, Font, brush, textRect, TextStringFormat);
                }

                // The focus rectangle is drawn only when the control is enabled and focused.
                if (Focused)
                {
                    // Measures with the same format and width used for drawing, so the focus
                    // rectangle matches the drawn text.
                    SizeF textSize = g.MeasureString(text, Font, textRect.Width, TextStringFormat);

                    // 内部的にはこの情報を使って描画されているので
                    // この情報を使えば正しく表示できる。
                    var textBounds = new Rectangle(
                        textRect.Left + 1, // 謎の1pixel分を補正
                        (int)Math.Round((textRect.Height - textSize.Height) / 2f) + textRect.Top,
                        (int)textSize.Width,
                        (int)textSize.Height);

                    // Clipping
                    var clientBounds = new Rectangle(0, 0, Width, Height);
                    // Trims the focus rectangle to the control so it cannot extend past the edges.
                    textBounds.Intersect(clientBounds);

                    ControlPaint.DrawFocusRectangle(g, textBounds);
                }
            }
            else
            {
                // Disabled text is drawn by ControlPaint in its disabled style against BackColor.
                ControlPaint.DrawStringDisabled(g, text, Font, BackColor, textRect, TextStringFormat);
            }
        }

        protected override void OnMouseEnter(EventArgs eventargs)
        {
            base.OnMouseEnter(eventargs);

            mouseHovering = true;
        }

        protected override void OnMouseLeave(EventArgs eventargs)
        {
            base.OnMouseLeave(eventargs);

            mouseHovering = false;
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);

            mouseDown = true;
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);

            mouseDown = false;
        }
    }

    /// <summary>
    /// Menu strip that shows its own tooltips. OnMouseMove finds the item under the cursor and
    /// starts a 500 ms timer, and the timer's tick shows that item's tooltip just below the cursor.
    /// </summary>
    public class CustomToolBar : MenuStrip
    {
        /// <summary>
        /// Gap below the cursor, in unscaled pixels. DelayTimer_Tick multiplies it by
        /// ApplicationScale.Scale.
        /// </summary>
        private static readonly Point ToolTipOffset = new Point(0, 20);
        /// <summary>
        /// Item whose tooltip is pending or showing, or null when there is none.
        /// </summary>
        private ToolStripItem toolTipItem;
        private System.Windows.Forms.Timer delayTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// One CustomToolTip per item, created the first time the item is hovered and disposed only
        /// in Dispose.
        /// </summary>
        private Dictionary<ToolStripItem, ToolTip> toolTips;

        public CustomToolBar()
        {
            toolTips = new Dictionary<ToolStripItem, ToolTip>();

            delayTimer = new System.Windows.Forms.Timer();
            // Delay between entering an item and showing its tooltip.
            delayTimer.Interval = 500;
            delayTimer.Tick += DelayTimer_Tick;
        }

        /// <summary>
        /// Unhooks and disposes the timer and every tooltip, then sets both fields to null.
        /// OnMouseMove checks toolTips for null and does nothing after that.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (delayTimer != null)
            {
                delayTimer.Tick -= DelayTimer_Tick;
                delayTimer.Dispose();
                delayTimer = null;
            }

            if (toolTips != null)
            {
                foreach (var tt in toolTips)
                {
                    tt.Value.Dispose();
                }
                toolTips.Clear();
                toolTips = null;
            }

            base.Dispose(disposing);
        }

        protected override void OnMouseMove(MouseEventArgs mea)
        {
            base.OnMouseMove(mea);

            if (toolTips != null)
            {
                var location = mea.Location;
                ToolStripItem foundItem = null;
                // Takes the first item whose bounds contain the cursor. Item bounds and
                // mea.Location are both in this control's client coordinates.
                foreach (ToolStripItem mi in Items)
                {
                    if (mi.Bounds.Contains(location))
                    {
                        foundItem = mi;
                        break;
                    }
                }

                // With no item, or an item without tooltip text, any pending or visible tooltip is
                // cancelled and tracking is cleared.
                if (foundItem == null || string.IsNullOrEmpty(foundItem.ToolTipText))
                {
                    // The cursor goes out of this control
                    if (toolTipItem != null)
                    {
                        delayTimer.Stop();
                        toolTips[toolTipItem].Hide(this);
                    }
                    toolTipItem = null;
                    return;
                }

                // The cursor goes in this control
                if ((object)toolTipItem != (object)foundItem)
                {
                    if (toolTipItem != null)
                    {
                        toolTips[toolTipItem].Hide(this);
                        delayTimer.Stop();
                    }

                    toolTipItem = foundItem;
                    // Creates the item's tooltip the first time the item is hovered.
                    if (!toolTips.ContainsKey(toolTipItem))
                    {
                        toolTips.Add(toolTipItem, new CustomToolTip());
                    }
                    delayTimer.Start();
                }
            }
        }

        /// <summary>
        /// Leaving the strip cancels the timer and hides any tooltip.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            if (toolTipItem != null)
            {
                delayTimer.Stop();
                toolTips[toolTipItem].Hide(this);
                toolTipItem = null;
            }
        }

        private void DelayTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each hover show the tooltip once, not every 500 ms.
            delayTimer.Stop();

            if (toolTipItem == null)
            {
                return;
            }

            // Position of tooltip
            var screenPosition = System.Windows.Forms.Cursor.Position;
            // Converts the cursor position to client coordinates and adds the scaled offset. With
            // Scale 1.5 the tooltip appears 30 pixels below the cursor.
            var parentClientPosition = this.PointToClient(screenPosition);
            int x = (int)(ToolTipOffset.X * ApplicationScale.Scale);
            int y = (int)(ToolTipOffset.Y * ApplicationScale.Scale);
            var point = parentClientPosition;
            point.Offset(x, y);

            // ToolTip
            var toolTipText = toolTipItem.ToolTipText;
            // Shows the text relative to this control. The tooltip's Popup handler then sets its
            // font and size.
            toolTips[toolTipItem].Show(toolTipText, this, point);
        }
    }

    /// <summary>
    /// Menu item that shows a shared check-mark image while checked, but only if it has no image of
    /// its own. It also draws a submenu arrow after normal painting.
    /// </summary>
    public class CustomToolStripMenuItem : CustomToolStripMenuItemBase
    {
        private static readonly Image CheckMarkImage;
        /// <summary>
        /// True only while Image holds the check mark set by this class, so unchecking never clears
        /// an image the caller assigned.
        /// </summary>
        private bool isCheckMarkImage;

        static CustomToolStripMenuItem()
        {
            // One shared image for every instance, picked by scale percent (Magnification 1.25
            // gives 125).
            CheckMarkImage = CheckMarkImageList.GetImage((int)(ApplicationScale.Magnification * 100f));
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            // In the designer it returns before base, so CheckedChanged is not raised there.
            if (DesignMode)
            {
                return;
            }

            if (Checked)
            {
                if (Image == null)
                {
                    isCheckMarkImage = true;
                    Image = CheckMarkImage;
                }
            }
            else
            {
                if (isCheckMarkImage)
                {
                    Image = null;
                    isCheckMarkImage = false;
                }
            }

            // The CheckedChanged event is raised after Image has been updated.
            base.OnCheckedChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The arrow is drawn on top of what the base renderer painted.
            DrawSubmenuArrow(e.Graphics);
        }
    }

    /// <summary>
    /// Base for menu items that draw their own submenu arrow.
    /// </summary>
    public class CustomToolStripMenuItemBase : ToolStripMenuItem
    {
        protected void DrawSubmenuArrow(Graphics g)
        {
            // Draws only for items that have drop-down children and are themselves nested under
            // another item. Top-level items get no arrow.
            if (HasDropDownItems && OwnerItem != null)
            {
                int ArrowPositionOffset = 12;
                // Arrow height is kept odd so the triangle has a single middle row. Magnification
                // 1 gives 7, 1.5 gives ceil(10.5) = 11, and 2 gives 14, reduced to 13.
                int ArrowWidth = (int)System.Math.Ceiling(7f * ApplicationScale.Magnification);
                if (ArrowWidth % 2 == 0)
                {
                    ArrowWidth--;
                }

                // The tip sits 12 unscaled pixels from the right edge, centred vertically.
                int DrawArrowX = Size.Width - ArrowPositionOffset;
                int DrawArrowY = Size.Height / 2;

                var x = DrawArrowX;
                var y = DrawArrowY;

                // Each step moves one column left and one row up and draws a taller vertical line,
                // building a right-pointing triangle. For height 7 the steps are i = 0, 2, 4, 6,
                // giving columns of 2 pixels (horizontal), then 3, 5 and 7 pixels tall.
                for (int i = 0; (i < ArrowWidth); i += 2)
                {
                    if (i == 0)
                    {
                        g.DrawLine(Pens.Black, x, y, x - 1, y);
                    }
                    else
                    {
                        g.DrawLine(Pens.Black, x, y, x, y + i);
                    }
                    y--;
                    x--;
                }
            }
        }
    }

    /// <summary>
    /// Owner-drawn tooltip. Popup fixes its font once and enlarges the requested size by the scale
    /// factors, and Draw paints a themed or classic background with centred text.
    /// </summary>
    public class CustomToolTip : ToolTip
    {
        /// <summary>
        /// Font created on the first Popup and disposed with the tooltip. Draw relies on Popup
        /// having already set it.
        /// </summary>
        private Font font;
        /// <summary>
        /// Stops the font being rebuilt on later popups, so a FontScale change after the first
        /// popup has no effect on it.
        /// </summary>
        private bool initialized;

        public CustomToolTip()
            : base()
        {
            this.OwnerDraw = true;
            this.Draw += CustomToolTip_Draw;
            this.Popup += CustomToolTip_Popup;
        }

        public CustomToolTip(IContainer cont)
            : base(cont)
        {
            this.OwnerDraw = true;
            this.Draw += CustomToolTip_Draw;
            this.Popup += CustomToolTip_Popup;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (font != null)
            {
                font.Dispose();
                font = null;
            }
        }

        private void CustomToolTip_Popup(object sender, PopupEventArgs e)
        {
            var fontScale = ApplicationScale.FontScale;
            if (!initialized)
            {
                // Font
                // 10.5 * GetUserDefaultScale() / 100 * Magnification / 100
                var f = SystemFonts.MenuFont;
                // The menu font is scaled by FontScale. A 9-point menu font at FontScale 1.25
                // becomes 11.25 points.
                this.font = new Font(f.FontFamily, (float)(f.Size * fontScale), f.Style);
                initialized = true;
            }

            // Size
            // 元のサイズに対して ApplicationScale / Windowsの文字設定％ * Windowsの文字設定％
            // と計算すればうまくいくと想像される
            var sizeScale = ApplicationScale.PrimaryScale / ApplicationScale.Scale * fontScale;

            var size = e.ToolTipSize;
            size.Width = (int)Math.Round(size.Width * sizeScale);
            size.Height = (int)Math.Round(size.Height * sizeScale);
            e.ToolTipSize = size;
        }

        private void CustomToolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            // The themed renderer is created on each draw when visual styles are on. Otherwise the
            // classic background and border are drawn.
            var renderer = Application.RenderWithVisualStyles ? new VisualStyleRenderer(VisualStyleElement.ToolTip.Standard.Normal) : null;
            if (renderer != null)
            {
                renderer.DrawBackground(e.Graphics, e.Bounds);
            }
            else
            {
                e.DrawBackground();
                e.DrawBorder();
            }
            // Text colour comes from the theme when there is one, and otherwise from the system
            // tooltip text colour.
            var color = renderer != null ? renderer.GetColor(ColorProperty.TextColor) : SystemColors.InfoText;

            // Typographic format, centred both ways, with no "&" prefix handling and no wrapping,
            // so the text stays on one line.
            using (var sf = new StringFormat(StringFormat.GenericTypographic))
            {
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Center;
                sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
                sf.FormatFlags = System.Drawing.StringFormatFlags.NoWrap;

                using (var brush = new SolidBrush(color))
                {
                    e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                    e.Graphics.DrawString(
                        e.ToolTipText,
                        font,
                        brush,
                        e.Bounds,
                        sf);
                }
            }
        }
    }

    /// <summary>
    /// トラックバーの規格を表す定数のクラスです。
    /// </summary>
    public class CustomTrackBar : TrackBar
    {
        /// <summary>
        /// Native trackbar messages, numbered from WM_USER, for the message helpers below and for
        /// subclasses.
        /// </summary>
        private const uint WM_USER = 0x0400;
        protected const uint TBM_GETPOS = WM_USER;
        protected const uint TBM_GETRANGEMIN = WM_USER + 1;
        protected const uint TBM_GETRANGEMAX = WM_USER + 2;
        protected const uint TBM_GETTIC = WM_USER + 3;
        protected const uint TBM_SETTIC = WM_USER + 4;
        protected const uint TBM_SETPOS = WM_USER + 5;
        protected const uint TBM_SETRANGE = WM_USER + 6;
        protected const uint TBM_SETRANGEMIN = WM_USER + 7;
        protected const uint TBM_SETRANGEMAX = WM_USER + 8;
        protected const uint TBM_CLEARTICS = WM_USER + 9;
        protected const uint TBM_SETSEL = WM_USER + 10;
        protected const uint TBM_SETSELSTART = WM_USER + 11;
        protected const uint TBM_SETSELEND = WM_USER + 12;
        protected const uint TBM_GETPTICS = WM_USER + 14;
        protected const uint TBM_GETTICPOS = WM_USER + 15;
        protected const uint TBM_GETNUMTICS = WM_USER + 16;
        protected const uint TBM_GETSELSTART = WM_USER + 17;
        protected const uint TBM_GETSELEND = WM_USER + 18;
        protected const uint TBM_CLEARSEL = WM_USER + 19;
        protected const uint TBM_SETTICFREQ = WM_USER + 20;
        protected const uint TBM_SETPAGESIZE = WM_USER + 21;
        protected const uint TBM_GETPAGESIZE = WM_USER + 22;
        protected const uint TBM_SETLINESIZE = WM_USER + 23;
        protected const uint TBM_GETLINESIZE = WM_USER + 24;
        protected const uint TBM_GETTHUMBRECT = WM_USER + 25;
        protected const uint TBM_GETCHANNELRECT = WM_USER + 26;
        protected const uint TBM_SETTHUMBLENGTH = WM_USER + 27;
        protected const uint TBM_GETTHUMBLENGTH = WM_USER + 28;

        protected const int DefaultTickSize = 4;
        protected const int DefaultSubTickSize = 3;
        protected const int DefaultTickMargin = 1;
        protected const int DefaultTickThickness = 1;
        protected const int DefaultThumbSize = 19;
        protected const int DefaultThumbPos = 2;
        protected const int DefaultTrackBarSize = 4;

        /// <summary>
        /// Thumb brushes shared by all instances, one per state. OnPaint in a subclass picks one.
        /// </summary>
        protected static readonly Brush NormalThumbBrush = new SolidBrush(Color.FromArgb(0, 120, 214));
        protected static readonly Brush HotThumbBrush = new SolidBrush(Color.FromArgb(23, 23, 23));
        protected static readonly Brush PressedThumbBrush = new SolidBrush(Color.FromArgb(204, 204, 204));
        protected static readonly Brush DisabledThumbBrush = new SolidBrush(Color.FromArgb(204, 204, 204));
        protected static readonly Brush TickBrush = new SolidBrush(Color.FromArgb(196, 196, 196));

        /// <summary>
        /// Hover and press state of the thumb, tracked by the mouse handlers and read when
        /// painting.
        /// </summary>
        private bool mouseHoveringOnThumb;
        private bool mouseDownOnThumb;
        /// <summary>
        /// Thumb rectangle as last painted by a subclass. The mouse handlers hit-test against it.
        /// </summary>
        private Rectangle thumbBounds;

        public CustomTrackBar()
        {
            // User paint with double buffering, with all painting done in WM_PAINT, and a full
            // redraw on resize. The subclass's OnPaint draws the whole control.
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }

        protected bool MouseHoveringOnThumb
        {
            get
            {
                return mouseHoveringOnThumb;
            }
            set
            {
                // Only a real change invalidates, and only the stored thumb area is repainted.
                if (mouseHoveringOnThumb != value)
                {
                    mouseHoveringOnThumb = value;
                    this.Invalidate(thumbBounds);
                }
            }
        }

        protected bool MouseDownOnThumb
        {
            get
            {
                return mouseDownOnThumb;
            }
            set
            {
                if (mouseDownOnThumb != value)
                {
                    mouseDownOnThumb = value;
                    this.Invalidate(thumbBounds);
                }
            }
        }

        protected Rectangle ThumbBounds
        {
            get
            {
                return thumbBounds;
            }
            set
            {
                thumbBounds = value;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            MouseHoveringOnThumb = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // While the thumb is pressed the hover state is frozen, so dragging off the thumb
            // keeps the pressed look.
            if (!MouseDownOnThumb)
            {
                MouseHoveringOnThumb = ThumbBounds.Contains(e.Location);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // A press counts only if it starts inside the last painted thumb.
            if (ThumbBounds.Contains(e.Location))
            {
                MouseDownOnThumb = true;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // Any button release ends the pressed state.
            MouseDownOnThumb = false;
        }

        /// <summary>
        /// メッセージで矩形を取得します。
        /// </summary>
        /// <param name="msg">メッセージ ※ TBM_GETTHUMBRECT または TBM_GETCHANNELRECT 定数を渡します。</param>
        protected Rectangle GetWndRect(uint msg)
        {
            // Allocates an unmanaged RECT that the message fills in. It is read back as a
            // Rectangle, with width and height taken from the edges, and freed in finally.
            IntPtr r_lParam = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Win32API.USER32.RECT))); // アンマネージドポインタを取得します。
            try
            {
                _ = Win32API.USER32.SendMessage(this.Handle, msg, IntPtr.Zero, r_lParam);
                var rect = Marshal.PtrToStructure<Win32API.USER32.RECT>(r_lParam); // 格納された矩形情報を受け取ります。
                return new Rectangle(rect.left, rect.top, rect.right - rect.left, rect.bottom - rect.top);
            }
            finally
            {
                if (r_lParam != IntPtr.Zero) // 取得したアンマネージドポインタが存在しているのなら
                {
                    Marshal.FreeHGlobal(r_lParam); // 取得したアンマネージドポインタは削除します。
                }
            }
        }

        /// <summary>
        /// トラックバーのスライダー幅を設定します。
        /// </summary>
        /// <param name="value">設定するスライダー幅を渡します。</param>
        protected void SetThumbLength(int value)
        {
            // Adds the fixed-length style before sending the new thumb length. The style is added
            // to the existing style bits.
            int Style = Win32API.USER32.GetWindowLong(this.Handle, Win32API.USER32.GWL_STYLE);
            Style |= Win32API.USER32.TBS_FIXEDLENGTH;
            Win32API.USER32.SetWindowLong(this.Handle, Win32API.USER32.GWL_STYLE, Style);
            Win32API.USER32.SendMessage(this.Handle, TBM_SETTHUMBLENGTH, (IntPtr)value, IntPtr.Zero);
        }
    }

    /// <summary>
    /// 縦型ボリューム用のトラックバーです。
    /// </summary>
    public class CustomVerticalTrackBar : CustomTrackBar
    {
        /// <summary>
        /// Created once when the type is first used, and null if visual styles were off at that
        /// moment. OnPaint then uses the classic border.
        /// </summary>
        private static readonly VisualStyleRenderer TicksRenderer;
        private static readonly VisualStyleRenderer TrackRenderer;

        static CustomVerticalTrackBar()
        {
            TicksRenderer = Application.RenderWithVisualStyles ? new VisualStyleRenderer(VisualStyleElement.TrackBar.TicksVertical.Normal) : null;
            TrackRenderer = Application.RenderWithVisualStyles ? new VisualStyleRenderer(VisualStyleElement.TrackBar.TrackVertical.Normal) : null;
        }

        /// <summary>
        /// 縦型ボリュームトラックバー コンストラクタ
        /// </summary>
        public CustomVerticalTrackBar()
        {
        }

        /// <summary>
        /// Base handles the message first. A reflected vertical scroll then raises ValueChanged,
        /// except when WParam is exactly TB_ENDTRACK.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            switch (m.Msg)
            {
                case Win32API.USER32.WM_VSCROLL + Win32API.USER32.WM_REFLECT: // スクロール

                    // 上下で値が0になるときに TB_ENDTRACK が送られるので除外。
                    // SET以外で送られた場合は (TB_LINEUP | TB_ENDTRACK)
                    if (m.WParam.ToInt64() != Win32API.USER32.TB_ENDTRACK)
                    {
                        base.OnValueChanged(EventArgs.Empty);
                    }
                    break;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            double fm = ApplicationScale.Magnification;
            // Thumb length is the width minus 7, capped at 19 unscaled pixels. Width 30 at fm 1.5
            // gives (30/1.5) - 7 = 13, and 13*1.5 = 19.5, which rounds to 20.
            int ps = (int)Math.Round(Math.Min((int)(this.Width / fm) - 7, 19) * fm);
            var rect = GetWndRect(TBM_GETTHUMBRECT);
            if (rect.Width != ps)
            {
                int right = rect.Left + ps;
                int margin = (int)(1d * fm);
                // If the thumb plus a 1-pixel gap and a 4-pixel tick would pass the right edge,
                // the thumb is shortened to fit. With rect.Left 8, ps 20, fm 1.5 and width 30,
                // 8+20+1+6 = 35 > 30, so ps becomes 30-7-8 = 15.
                int zureta = right + margin + (int)(4d * fm);
                if (zureta > this.Width)
                {
                    ps = (this.Width - (margin + (int)(4d * fm))) - rect.Left;
                }

                if (ps != rect.Width)
                {
                    SetThumbLength(ps);
                }
            }
        }

        /// <summary>
        /// ペイント時に呼ばれます。
        /// </summary>
        /// <param name="pevent">PaintEventArgs</param>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            // Paints the background, channel, thumb and, for BottomRight, ticks. All geometry
            // comes from the native thumb and channel rectangles.
            base.OnPaintBackground(pevent);
            Graphics g = pevent.Graphics;

            double fm = ApplicationScale.Magnification;

            // スライダー情報
            var thumbRect = GetWndRect(TBM_GETTHUMBRECT);
            int thumbWidth = thumbRect.Width;
            int thumbHeight = thumbRect.Height;

            // トラック領域(目盛り間)
            var clientRect = GetWndRect(TBM_GETCHANNELRECT); // 痕跡がありそうなのは余白がない
            int channelWidth = (int)Math.Round(4d * fm);
            // Builds the channel by swapping the axes of the reported rectangle: X comes from its
            // Top and Height, Y from its Left, and the height from its Width. The width is 4
            // scaled pixels.
            var channelRect = new Rectangle(clientRect.Top + (clientRect.Height - channelWidth), clientRect.Left, channelWidth, clientRect.Width);

            // Win32API.USER32.TBM_GETCHANNELRECTで余白が取れないから
            if (channelRect.Width > thumbWidth / 2)
            {
                int width = thumbWidth / 2;
                int margin = ((thumbWidth - width) / 2) + thumbRect.Left;
                channelRect.X = margin;
                channelRect.Width = width;
            }
            else if (channelRect.Left <= thumbRect.Left)
            {
                int x = ((thumbWidth - channelRect.Width) / 2) + thumbRect.Left;
                channelRect.X = x;
            }

            // ペイント
            if (TrackRenderer != null)
            {
                TrackRenderer.DrawBackground(g, channelRect);
            }
            else
            {
                ControlPaint.DrawBorder3D(g, channelRect, Border3DStyle.Sunken);
            }

            int minValue = Minimum; // 自作したのでWindowsが取ってくる値を検証してない
            // Maps values to y with Minimum at the bottom and Maximum at the top, inset by half
            // the thumb height. With bottom 200, top 10, thumb height 10 and a range of 0..100,
            // value 50 maps to round(0.5 * -179) + 194 = 104.
            int minPos = channelRect.Bottom - 1 - thumbHeight / 2;
            int maxValue = Maximum;
            int maxPos = channelRect.Top + thumbHeight / 2;
            var valueWidth = (double)(maxValue - minValue);
            var posWidth = (double)(maxPos - minPos);
            var getThumbPosition = new Func<int, int>(value =>
            {
                return (int)Math.Round((value - minValue) / valueWidth * posWidth) + minPos; ;
            });

            // スライダー
            int posY = getThumbPosition(this.Value);
            // The thumb is centred on the mapped y and trimmed to the native thumb rectangle.
            var thumbBounds = new Rectangle(thumbRect.Left, posY - thumbHeight / 2, thumbWidth, thumbHeight);
            thumbBounds.Intersect(thumbRect);

            // Same precedence as the radio button: disabled, then pressed, then hover, then
            // normal.
            Brush brush = NormalThumbBrush;
            if (!Enabled)
            {
                brush = DisabledThumbBrush;
            }
            else if (MouseDownOnThumb)
            {
                brush = PressedThumbBrush;
            }
            else if (MouseHoveringOnThumb)
            {
                brush = HotThumbBrush;
            }

            // The thumb is a rectangle with a right-pointing triangle whose depth is half the
            // thumb height. A 20x10 thumb gives a 15-pixel body and a 5-pixel point.
            int havleWidth = thumbBounds.Height / 2;
            int f = thumbBounds.Width - havleWidth;
            var r = new Rectangle(thumbBounds.Left, thumbBounds.Top, f, thumbBounds.Height);
            g.FillRectangle(brush, r);
            var pts = new[] {
                new Point(r.Right, r.Top - 1),
                new Point(r.Right + havleWidth, r.Top + havleWidth),
                new Point(r.Right, r.Bottom)
            };
            g.FillPolygon(brush, pts);

            // Stored for the mouse handlers' hit tests on later mouse events.
            this.ThumbBounds = thumbBounds;

            // 目盛り
            if (this.TickStyle == TickStyle.BottomRight)
            {
                // Number of ticks is ceil(range / TickFrequency) + 1. A range of 100 at frequency
                // 10 gives 11, and a range of 95 also gives 11. The first and last slots are
                // pinned to the ends below.
                int frequency = (maxValue - minValue + this.TickFrequency - 1) / this.TickFrequency + 1;
                int[] ys = new int[frequency];
                ys[0] = minPos;
                int value = minValue;
                for (int idx = 1; idx < frequency - 1; idx++)
                {
                    value += this.TickFrequency;
                    ys[idx] = getThumbPosition(value);
                }
                ys[frequency - 1] = maxPos;

                // Ticks start 1 scaled pixel right of the thumb and are 1 scaled pixel high. The
                // end ticks are 4 scaled pixels long and the inner ones 3.
                int tickX = thumbRect.Right + (int)(1d * fm);
                int tickWidth = (int)(4d * fm);
                int tickWidth0 = (int)(3d * fm);
                int tickHeight = (int)(1d * fm);

                g.FillRectangle(TickBrush, new Rectangle(tickX, ys[0], tickWidth, tickHeight));

                int lastY = ys[0];
                var tickBounds = new Rectangle(tickX, 0, tickWidth0, tickHeight);
                // Inner ticks are drawn at their mapped y. One that lands on the first tick's row
                // is skipped.
                for (int idx = 1; idx < frequency - 1; idx++)
                {
                    int tickY = ys[idx];
                    if (lastY != tickY)
                    {
                        tickBounds.Y = tickY;
                        g.FillRectangle(TickBrush, tickBounds);
                    }
                }

                // The last tick always sits at maxPos, even when the range is not a multiple of
                // TickFrequency.
                g.FillRectangle(TickBrush, new Rectangle(tickX, ys[frequency - 1], tickWidth, tickHeight));
            }
        }
    }

    /// <summary>
    /// このコンボボックスはフォント名とフォントサンプルを表示します。
    /// </summary>
    public class FontFamilyComboBox : CustomComboBox
    {
        /// <summary>
        /// Item text is vertically centred in its row.
        /// </summary>
        private static readonly StringFormat itemStringFormat = new StringFormat() { LineAlignment = StringAlignment.Center };
        /// <summary>
        /// Typographic format used only for measuring, so the fit test is not inflated by the
        /// default padding.
        /// </summary>
        private static readonly StringFormat itemMeasStringFormat = new StringFormat(StringFormat.GenericTypographic);
        /// <summary>
        /// Font size per item index, where 0 means not yet measured. It is filled lazily by
        /// OnDrawItem.
        /// </summary>
        private float[] itemFontSizeList;

        public FontFamilyComboBox()
            : base()
        {
            this.DrawMode = DrawMode.OwnerDrawFixed;

            if (!UIDesignMode.IsDesignMode) // デザイン時にフォント全取得すると遅い
            {
                // Lists every installed family that supports the regular style. The drop-down is
                // 200 pixels wide, scaled.
                var fonts = GetFonts();
                foreach (var fontName in fonts)
                {
                    this.Items.Add(fontName);
                }

                DropDownWidth = ApplicationScale.ScaleControlSize(200);
                itemFontSizeList = new float[fonts.Count];
            }
        }

        /// <summary>
        /// Each item's font size is worked out once and cached in itemFontSizeList, indexed by item
        /// position, so Items must not change after construction. A negative e.Index, which
        /// owner-draw raises when there is no item, draws only the background.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();

            if (e.Index < 0)
            {
                return;
            }

            var fontName = this.Items[e.Index].ToString();

            var g = e.Graphics;

            float fontSize = itemFontSizeList[e.Index];
            // Shrinks from the control's font size in 1-point steps until the name fits the row
            // height, or until below 5 points. For example, a 12-point font in a 16-pixel row that
            // measures 18 tall is tried at 11 and kept if it fits. The cache stores at least 5.
            if (fontSize <= 0)
            {
                fontSize = this.Font.Size;
                while (fontSize >= 5f)
                {
                    using (var font0 = new Font(fontName, fontSize))
                    {
                        if (g.MeasureString(fontName, font0, this.Width, itemMeasStringFormat).Height <= e.Bounds.Height)
                        {
                            break;
                        }
                    }
                    fontSize--;
                }
                itemFontSizeList[e.Index] = Math.Max(fontSize, 5f);
            }

            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            using (var font = new Font(fontName, fontSize))
            {
                using (var brush = new SolidBrush(e.ForeColor))
                {
                    // Symbol fonts (matched by name prefix, or "MDL2 Assets" after the first
                    // character) would show an unreadable name. For these the name is drawn in the
                    // control's font and followed by a sample in the font itself.
                    if (fontName.IndexOf("Wingdings") == 0 || fontName.IndexOf("Webdings") == 0
                        || fontName.IndexOf("Bookshelf Symbol 7") == 0 || fontName.IndexOf("Marlett") == 0
                        || fontName.IndexOf("MS Outlook") == 0 || fontName.IndexOf("MS Reference Specialty") == 0
                        || fontName.IndexOf("MT Extra") == 0 || fontName.LastIndexOf("MDL2 Assets") > 0)
                    {
                        // The measured width of the name plus a space places the sample right
                        // after it.
                        var nameSize = g.MeasureString(fontName + " ", this.Font);
                        var r = (RectangleF)e.Bounds;
                        g.DrawString(fontName + " ", this.Font, brush, r, itemStringFormat);
                        r.Offset(nameSize.Width, 0);
                        g.DrawString("AbCdEfGhIj", font, brush, r, itemStringFormat);
                    }
                    else
                    {
                        // Other fonts show their own name in their own face.
                        g.DrawString(fontName, font, brush, (RectangleF)e.Bounds, itemStringFormat);
                    }
                }
            }
        }

        /// <summary>
        /// 有効なすべてのフォントを取得
        /// </summary>
        /// <returns></returns>
        private List<string> GetFonts()
        {
            var fonts = new List<string>();

            // Only families with a regular style are kept, because OnDrawItem builds each font
            // with the default regular style.
            foreach (System.Drawing.FontFamily family in (System.Collections.IEnumerable)System.Drawing.FontFamily.Families)
            {
                if (family.IsStyleAvailable(System.Drawing.FontStyle.Regular))
                {
                    fonts.Add(family.Name);
                }
            }

            return fonts;
        }

        /// <summary>
        /// Visual Studio 2010で編集したときに Items のContentsが書き込まれないようにする。
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeItems()
        {
            // Follows the designer's ShouldSerialize naming pattern. Returning false stops the
            // designer writing the property.
            return false;
        }

        /// <summary>
        /// Visual Studio 2010で編集したときに DropDownWidth が書き込まれないようにする。
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeDropDownWidth()
        {
            return false;
        }
    }
}
