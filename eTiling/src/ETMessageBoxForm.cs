/*
 * Shows a message dialog that sizes itself around its text, an optional icon and a row of buttons.
 * Every public constructor chains down to the five-argument one, which first runs the private
 * constructor to set up controls, font and scaling, then measures the message, stores the icon and
 * text rectangles, sizes the client area and lays out the chosen buttons from right to left.
 * OnPaint draws the icon and message into those stored rectangles, OnShown focuses the chosen
 * default button, and Ctrl+C copies the caption, message and button labels to the clipboard.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Imaging;
using eTiling.CustomControls;

namespace eTiling
{
    public partial class ETMessageBoxForm : Form
    {
        /// <summary>
        /// Chosen at the end of the full constructor and given focus in OnShown.
        /// </summary>
        private Button defaultButton;
        private string message;
        private Image icon;
        /// <summary>
        /// Rectangle.Empty when there is no icon, so its height and bottom count as zero in the
        /// layout arithmetic.
        /// </summary>
        private Rectangle rectIcon;
        /// <summary>
        /// Measured once in the constructor and reused unchanged by OnPaint, so Font must not
        /// change between the two.
        /// </summary>
        private Rectangle rectMessage;

        private ETMessageBoxForm()
        {
            InitializeComponent();

            ApplicationUIControlFont.SetApplicationFont(this);

            var font = SystemFonts.MessageBoxFont;
            // Keeps the size already set on the form but takes the family and style from the
            // system message-box font; this runs before the full constructor measures the text,
            // which uses Font.
            this.Font = new Font(font.FontFamily, this.Font.Size, font.Style);

            ApplicationScale.AutoFormScale(this);
        }

        public ETMessageBoxForm(string text)
            : this(text, null)
        {
        }

        public ETMessageBoxForm(string text, string caption)
            : this(text, caption, MessageBoxButtons.OK)
        {
        }

        public ETMessageBoxForm(string text, string caption, MessageBoxButtons buttons)
            : this(text, caption, buttons, MessageBoxDefaultButton.Button1)
        {
        }

        public ETMessageBoxForm(string text, string caption, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
            : this(text, caption, buttons, defaultButton, MessageBoxIcon.None)
        {
        }

        public ETMessageBoxForm(string text, string caption, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton,
            MessageBoxIcon icon)
            : this()
        {
            // Target width in scaled pixels; the text wrap width is derived from it, though the
            // final form width follows the measured text.
            int width = ApplicationScale.ScaleControlSize(416);

            caption = String.IsNullOrEmpty(caption) ? " " : caption;
            this.Text = caption;

            this.message = text;
            Button[] buttons_ = null;
            // Picks which buttons appear, in left-to-right order, and which ones answer Enter
            // (AcceptButton) and Escape (CancelButton); with OK alone, both keys press OK.
            switch (buttons)
            {
                case MessageBoxButtons.OK:
                    this.AcceptButton = this.btnOK;
                    this.CancelButton = this.btnOK;
                    buttons_ = new[] { this.btnOK };
                    break;
                case MessageBoxButtons.OKCancel:
                    this.AcceptButton = this.btnOK;
                    this.CancelButton = this.btnCancel;
                    buttons_ = new[] { this.btnOK, this.btnCancel };
                    break;
                case MessageBoxButtons.YesNo:
                    this.AcceptButton = this.btnYes;
                    this.CancelButton = this.btnNo;
                    buttons_ = new[] { this.btnYes, this.btnNo };
                    break;
                case MessageBoxButtons.YesNoCancel:
                    this.AcceptButton = this.btnYes;
                    this.CancelButton = this.btnCancel;
                    buttons_ = new[] { this.btnYes, this.btnNo, this.btnCancel };
                    break;
            }

            int padding_top = ApplicationScale.ScaleControlSize(24);
            int padding_bottom = ApplicationScale.ScaleControlSize(24);
            int padding_left = ApplicationScale.ScaleControlSize(10);
            int margin_x = ApplicationScale.ScaleControlSize(8);
            int padding_right = ApplicationScale.ScaleControlSize(24);

            switch (icon)
            {
                case MessageBoxIcon.Exclamation:
                    // Images are requested by scale percent; for example, a magnification of 1.25
                    // asks for 125.
                    this.icon = MessageBoxIconImageList.GetExclamationImage((int)(ApplicationScale.Magnification * 100));
                    break;
                case MessageBoxIcon.Asterisk:
                    this.icon = MessageBoxIconImageList.GetInformationImage((int)(ApplicationScale.Magnification * 100));
                    break;
                case MessageBoxIcon.Hand:
                    this.icon = MessageBoxIconImageList.GetErrorImage((int)(ApplicationScale.Magnification * 100));
                    break;
                case MessageBoxIcon.Question:
                    this.icon = MessageBoxIconImageList.GetQuestionImage((int)(ApplicationScale.Magnification * 100));
                    break;
                default:
                    this.icon = null;
                    break;
            }
            if (this.icon != null)
            {
                int left = ApplicationScale.ScaleControlSize(20);
                this.rectIcon = new Rectangle(left,
                    padding_top, this.icon.Width, this.icon.Height);
            }
            else
            {
                this.rectIcon = Rectangle.Empty;
            }

            // Text starts right of the icon with a gap; for example, with scaled values 416, 20, 8
            // and 24 and a 32-wide icon, text_x is 20+32+8 = 60 and text_width is 416-60-24 = 332.
            int text_x = this.icon == null ? padding_left : rectIcon.Right + margin_x;
            int text_width = width - text_x - padding_right;
            Size textSize ;

            // Reading Handle makes the window handle exist so a Graphics can be created; the text
            // wraps at text_width and both dimensions are rounded up to whole pixels.
            using (Graphics gr = Graphics.FromHwnd(Handle))
            {
                var sizeT = gr.MeasureString(this.message, Font, text_width);
                textSize = new Size((int)Math.Ceiling(sizeT.Width),
                    (int)Math.Ceiling(sizeT.Height));
            }

            // Short text is centred on the icon; for example, 16-high text beside a 32-high icon
            // at top 24 gives (32-16)/2+24 = 32. Without an icon the height is 0, so padding_top
            // is always used.
            int text_y = textSize.Height >= rectIcon.Height
                ? padding_top
                : (rectIcon.Height - textSize.Height) / 2 + rectIcon.Top;

            this.rectMessage = new Rectangle(text_x, text_y,
                textSize.Width, textSize.Height);

            // The content area ends a right padding past the measured text, so a short message
            // gives a narrow area; its height covers the taller of icon and text plus the bottom
            // padding.
            Rectangle rect = new Rectangle(0, 0, rectMessage.Right + padding_right,
                Math.Max(rectIcon.Bottom, rectMessage.Bottom) + padding_bottom);

            int padding_button_left = ApplicationScale.ScaleControlSize(14);
            int padding_button_right = ApplicationScale.ScaleControlSize(28);
            int margin_button_x = ApplicationScale.ScaleControlSize(8);
            int padding_button_top = ApplicationScale.ScaleControlSize(40);

            Size buttonSize = Size.Empty;
            buttonSize.Height = padding_button_top;
            // For example, two 75-wide buttons with scaled margin 8 and paddings 14 and 28 need
            // 75+75+8+28+14 = 200.
            buttonSize.Width = buttons_.Sum(m => m.Width) + margin_button_x * (buttons_.Length - 1) + padding_button_right + padding_button_left;

            this.pnlButton.Height = buttonSize.Height;
            // The form is as wide as the wider of content and button row, and as tall as the
            // content plus the button strip.
            Size size = new Size(Math.Max(rect.Width, buttonSize.Width), rect.Height + buttonSize.Height);

            size = ApplicationScale.AdjustNonClientSize(size);

            this.ClientSize = size;

            // Buttons are placed after ClientSize is set because the last one is positioned from
            // the panel's current width, a scaled 14 in from its right edge; each earlier button
            // goes to the left of the next with an 8 gap, centred vertically in the strip.
            Button ctl = buttons_.Last();
            ctl.Left = pnlButton.ClientSize.Width - padding_button_left - ctl.Width;
            ctl.Top = (buttonSize.Height - ctl.Height) / 2;
            ctl.Visible = true;
            Rectangle rcTotal = ctl.Bounds;

            for (int i = buttons_.Length - 2; i >= 0; i--)
            {
                ctl = buttons_[i];
                ctl.Left = buttons_[i + 1].Left - margin_button_x - ctl.Width;
                ctl.Top = (padding_button_top - ctl.Height) / 2;
                ctl.Visible = true;
                rcTotal = Rectangle.Union(rcTotal, ctl.Bounds);
            }

            // Button2 or Button3 falls back to the first button when fewer buttons are shown; for
            // example, Button3 with OKCancel selects OK.
            this.defaultButton = buttons_[0];
            switch (defaultButton)
            {
                case MessageBoxDefaultButton.Button2:
                    if (buttons_.Length >= 2)
                    {
                        this.defaultButton = buttons_[1];
                    }
                    break;
                case MessageBoxDefaultButton.Button3:
                    if (buttons_.Length >= 3)
                    {
                        this.defaultButton = buttons_[2];
                    }
                    break;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (defaultButton != null)
            {
                // Giving the chosen button focus makes Enter press it.
                defaultButton.Focus();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // KeyPreview is set in the designer, so Ctrl+C reaches the form even while a button
            // has focus.
            if (e.KeyCode == Keys.C && e.Control)
            {
                // Labels are sorted by horizontal position to match the on-screen order, with '&'
                // mnemonic markers removed.
                var buttonTexts = this.pnlButton.Controls.Cast<Control>()
                    .Where(c => c.Visible && c is Button).OrderBy(c => c.Left).Select(c => c.Text.Replace("&", ""));

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("---------------------------");
                sb.AppendLine(this.Text);
                sb.AppendLine("---------------------------");
                sb.AppendLine(message);
                sb.AppendLine("---------------------------");
                sb.AppendLine(String.Join("   ", buttonTexts));
                sb.AppendLine("---------------------------");

                Clipboard.SetText(sb.ToString());
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (icon != null)
            {
                e.Graphics.DrawImage(this.icon, this.rectIcon);
            }

            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            // Uses the same Font and rectangle as the measurement, so the wrapping matches the
            // computed layout.
            e.Graphics.DrawString(this.message, Font, SystemBrushes.ControlText, this.rectMessage);
        }
    }
}
