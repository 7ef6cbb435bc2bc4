/*
 * Draws a plus-shaped marker on an image view scaled by magnification. Location is in image pixel
 * coordinates and is mapped to view coordinates from the view bounds, while Size and PenWidth stay
 * in screen pixels and do not scale.
 */
using System.Drawing;

namespace eTiling.D2DrawFigure
{
    class D2DrawPlus : ID2DrawFigure
    {
        private bool enbale = true;
        public bool Enable
        {
            get { return enbale; }
            set { enbale = value; }
        }

        private Color color = Color.White;
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        private Point location = Point.Empty;
        public Point Location
        {
            get { return location; }
            set { location = value; }
        }

        private int size = 11;
        public int Size
        {
            get { return size; }
            set { size = value; }
        }

        private int penWidth = 1;
        public int PenWidth
        {
            get { return penWidth; }
            set { penWidth = value; }
        }

        public void Draw(Graphics g, double magnification, Rectangle imageViewBounds)
        {
            using (Pen pen = new Pen(color, this.penWidth))
            {
                // Turns image coordinates into view coordinates by scaling and then shifting by
                // the view's top-left corner.
                double x = location.X * magnification + imageViewBounds.Left;
                double y = location.Y * magnification + imageViewBounds.Top;

                // Above 1x each image pixel covers several screen pixels, so the cross moves half
                // a pixel's width to sit at the centre of that pixel.
                if (magnification > 1)
                {
                    x += magnification / 2;
                    y += magnification / 2;
                }

                // Example: location (10, 20), magnification 4, bounds at (100, 50) gives x = 142
                // and y = 132; with size 11 the horizontal stroke runs from 136.5 to 147.5.
                float yoko1 = (float)(x - this.size / 2.0);
                float tate1 = (float)(y - this.size / 2.0);

                g.DrawLine(pen, yoko1, (float)y, yoko1 + this.size, (float)y);
                g.DrawLine(pen, (float)x, tate1, (float)x, tate1 + this.size);
            }
        }
    }
}
