/*
 * Check box that draws its own box from scaled image sets and draws its text beside it. The static
 * constructor picks the checked and unchecked image sets once for the application's magnification.
 * OnPaint chooses one image from the current check, enabled, pressed and hover state, which the
 * mouse overrides track in two flags. Designer rendering and the button appearance fall back to
 * the base drawing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace eTiling.CustomControls
{
    public class CustomCheckBox : CheckBox
    {
        static readonly StringFormat TextStringFormat;
        static readonly CheckBoxImageSet CheckedImages;
        static readonly CheckBoxImageSet UncheckedImages;
        
        private bool mouseHovering;
        private bool mouseDown;

        static CustomCheckBox()
        {
            // テキスト描画用の文字列フォーマットを用意します。
            TextStringFormat = new StringFormat();
            TextStringFormat.Alignment = StringAlignment.Near;
            TextStringFormat.LineAlignment = StringAlignment.Center;

            // 画像を取得します。
            CheckedImages = CheckBoxImageList.GetCheckedImages((int)(ApplicationScale.Magnification * 100));
            UncheckedImages = CheckBoxImageList.GetUncheckedImages((int)(ApplicationScale.Magnification * 100));
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            Graphics g = pevent.Graphics;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

            if (DesignMode)
            {
                base.OnPaint(pevent);
                return;
            }

            if (this.Appearance == Appearance.Button)
            {
                base.OnPaint(pevent);
                return;
            }

            base.OnPaintBackground(pevent);

            // ボタン画像
            var checkBoxImages = Checked ? CheckedImages : UncheckedImages;
            // Without an image set only the background is painted, with no box or text.
            if (checkBoxImages == null)
            {
                return;
            }
            // The priority is disabled, then pressed, then hover, then normal.
            Image image = checkBoxImages.Normal;
            if (!this.Enabled)
            {
                image = checkBoxImages.Disabled;
            }
            else if (this.mouseDown)
            {
                image = checkBoxImages.Pressed;
            }
            else if (this.mouseHovering)
            {
                image = checkBoxImages.Hot;
            }

            // The image sits at the left edge, centered vertically; a 13-pixel image in a
            // 17-pixel-high control starts at y 2.
            Rectangle imageRect = new Rectangle(0, (this.Height - image.Height) / 2, image.Width, image.Height);
            g.DrawImage(image, imageRect);

            // テキスト

            Rectangle textRect = new Rectangle(imageRect.Right, 0, this.Width, this.Height);
            // The text rectangle starts at the image's right edge and is as wide as the whole
            // control, so text running past the right edge is clipped.
            if (this.Enabled)
            {
                using (Brush brush = new SolidBrush(this.ForeColor))
                {
                    g.DrawString(this.Text, this.Font, brush, textRect, TextStringFormat);
                }
                // フォーカスを表現します。
                if (this.Focused)
                {
                    // フォーカス枠は、”テキストのサイズ”に限ります。
                    SizeF textSize = g.MeasureString(this.Text, this.Font, textRect.Width, TextStringFormat);

                    // The measured text box is centered vertically like the text and is then
                    // clipped to the client area by the intersection below.
                    Rectangle focusRect = new Rectangle(
                        textRect.Left + 1,
                        (int)Math.Round((textRect.Height - textSize.Height) / 2.0F) + textRect.Top,
                        (int)textSize.Width,
                        (int)textSize.Height);
                    Rectangle ownerRect = new Rectangle(0, 0, this.Width, this.Height);
                    focusRect.Intersect(ownerRect);
                    ControlPaint.DrawFocusRectangle(g, focusRect);
                }
            }
            else
            {
                // Disabled text is drawn embossed against BackColor and gets no focus frame.
                ControlPaint.DrawStringDisabled(g, this.Text, this.Font, this.BackColor, textRect, TextStringFormat);
            }
        }

        protected override void OnMouseEnter(EventArgs eventargs)
        {
            base.OnMouseEnter(eventargs);

            // These flags only feed the image choice in OnPaint.
            this.mouseHovering = true;
        }
        protected override void OnMouseLeave(EventArgs eventargs)
        {
            base.OnMouseLeave(eventargs);

            this.mouseHovering = false;
        }
        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);

            this.mouseDown = true;
        }
        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);

            this.mouseDown = false;
        }
    }
}
