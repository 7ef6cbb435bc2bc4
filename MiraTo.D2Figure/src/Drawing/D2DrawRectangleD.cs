using System.Drawing;
using System.Drawing.Drawing2D;

namespace MiraTo.D2Figure.Drawing
{
    /// <summary>
    /// Represents the drawing information of the double-precision floating point type square region.
    /// </summary>
    public class D2DrawRectangleD : D2DrawPenBrush
    {
        #region Main object
        private D2RectangleD rect;//rectangle
        #endregion

        #region Constructor DTOR

        public D2DrawRectangleD() { }

        public D2DrawRectangleD(D2RectangleD r)
        {
            this.Figure = r;
        }
        #endregion

        #region Show

        public override void Draw(Graphics g, D2DrawArgs args)
        {
            // The figure set through the constructor or the Figure property is required; without
            // it nothing is drawn.
            if (rect == null) return;
            //Set a matrix that can be drawn with the same width with Graphics.
            Matrix m = g.Transform;
            //Obtain the shift amount.
            double xOffset = 0;
            double yOffset = 0;
            GetOffset(m, out xOffset, out yOffset);
            //translate position from double to int
            int l = GetDrawingX(rect.Left, m, xOffset);
            int t = GetDrawingY(rect.Top, m, yOffset);
            int r = GetDrawingX(rect.Right, m, xOffset);
            int b = GetDrawingY(rect.Bottom, m, yOffset);
            //Change the matrix of the device context and then draw it.
            using (Matrix matrix = new Matrix(1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f))
            {
                g.Transform = matrix;//change the matrix
                //fill
                if (this.IsFill)
                {
                    using (Brush brush = this.CreateSolidBrush())
                    {
                        // The fill uses r - l and b - t; if the rectangle's Right is less than
                        // Left the size is negative and nothing is filled.
                        Rectangle rectangle = new Rectangle(l, t, r - l, b - t);
                        g.FillRectangle(brush, rectangle);
                    }
                }
                using (Pen pen = this.CreatePen())
                {
                    // Four lines are drawn rather than DrawRectangle, so the outline runs exactly
                    // between the rounded corner pixels.
                    g.DrawLine(pen, l, t, l, b);
                    g.DrawLine(pen, l, b, r, b);
                    g.DrawLine(pen, r, b, r, t);
                    g.DrawLine(pen, r, t, l, t);
                }
            }
            // The original transform is restored only on the normal path; an exception while
            // drawing leaves the identity transform on g.
            g.Transform = m;//back to the original transformation matrix
        }
        #endregion

        /// <summary>
        /// Figure to draw
        /// </summary>
        public D2RectangleD Figure
        {
            get { return rect; }
            set { rect = value; }
        }
    }
}
