/*
 * Radio button shown as a flat push button that paints itself as a color swatch: a sunken bevel
 * filled with the Color property, a solid frame when checked, and a dotted frame when focused.
 */
using System.Windows.Forms;
using System.Drawing;

namespace eTiling.CustomControls
{
    public class ColorButton : RadioButton
    {
        public Color Color
        {
            get; set;
        } = SystemColors.Control;

        public ColorButton()
        {
            this.Appearance = Appearance.Button;
            this.FlatStyle = FlatStyle.Flat;
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            // Only the background is painted by the base class; all of the button face below
            // replaces the normal radio button drawing.
            base.OnPaintBackground(pevent);

            Graphics g = pevent.Graphics;
            if (this.Focused)
            {
                using (Pen pen = new Pen(Color.Black))
                {
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    g.DrawRectangle(pen, new Rectangle(0, 0, this.Width - 1, this.Height - 1));
                }
            }
            if (base.Checked)
            {
                using (Pen pen = new Pen(Color.Black))
                {
                    g.DrawRectangle(pen, new Rectangle(2, 2, this.Width - 5, this.Height - 5));
                }
            }
            // Dark gray top and left edges, with light gray and white bottom and right edges, give
            // a sunken bevel between inset 3 and the edge minus 4.
            using (Pen pen = new Pen(Color.FromArgb(160, 160, 160)))
            {
                g.DrawLine(pen, 3, 3, this.Width - 5, 3);
                g.DrawLine(pen, 3, 4, 3, this.Height - 5);
            }
            using (Pen pen = new Pen(Color.FromArgb(105, 105, 105)))
            {
                g.DrawLine(pen, 4, 4, this.Width - 6, 4);
                g.DrawLine(pen, 4, 5, 4, this.Height - 6);
            }
            using (Pen pen = new Pen(Color.FromArgb(227, 227, 227)))
            {
                g.DrawLine(pen, this.Width - 5, 4, this.Width - 5, this.Height - 5);
                g.DrawLine(pen, 4, this.Height - 5, this.Width - 6, this.Height - 5);
            }
            using (Pen pen = new Pen(Color.White))
            {
                g.DrawLine(pen, this.Width - 4, 3, this.Width - 4, this.Height - 4);
                g.DrawLine(pen, 3, this.Height - 4, this.Width - 5, this.Height - 4);
            }
            using (Brush brush = new SolidBrush(Color))
            {
                // The fill sits inside the bevel: for a 24 by 24 button it starts at 5 and is 14
                // pixels wide and high.
                g.FillRectangle(brush, new Rectangle(5, 5, this.Width - 10, this.Height - 10));
            }
        }
    }
}
