/*
 * Paints a checked menu item with a filled highlight and a frame around the base rendering, then
 * the submenu arrow.
 */
using System.Drawing;
using System.Windows.Forms;

namespace eTiling.CustomControls
{
    public class CustomToolStripImageMenuItem : CustomToolStripMenuItemBase
    {
        private static readonly Pen CheckStyleFramePen = new Pen(Color.FromArgb(0, 120, 215));
        private static readonly Brush CheckStyleBackgroundBrush = new SolidBrush(Color.FromArgb(181, 215, 243));

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rc = new Rectangle(1, 1, this.Width - 3, this.Height - 3);
            // The fill is drawn before base.OnPaint and the frame after it, so whatever the base
            // paints lies between the highlight and the frame.
            if (Checked)
            {
                e.Graphics.FillRectangle(CheckStyleBackgroundBrush, rc);
            }
            base.OnPaint(e);
            if (Checked)
            {
                e.Graphics.DrawRectangle(CheckStyleFramePen, rc);
            }
            DrawSubmenuArrow(e.Graphics);
        }
    }
}
