using System.Drawing;
using System.Drawing.Drawing2D;
using MiraTo.D2Figure.Drawing;

namespace eTiling.D2DrawFigure
{
    /// <summary>
    /// Two-colour rectangle drawn over an image view. The rectangle of Figure is in image pixels
    /// and is scaled by the view magnification when drawn.
    /// </summary>
    class D2DrawRectangle : ID2DrawFigure
    {
        private bool enable = true;
        public bool Enable
        {
            get { return this.enable; }
            set { this.enable = value; }
        }

        private D2Draw2ColorRectangle figure = new D2Draw2ColorRectangle();
        public D2Draw2ColorRectangle Figure
        {
            get { return this.figure; }
        }

        public void Draw(Graphics g, double magnification, Rectangle imageViewBounds)
        {
            GraphicsState state = g.Save();
            g.TranslateTransform(imageViewBounds.Left, imageViewBounds.Top);
            g.ScaleTransform((float)magnification, (float)magnification);
            this.figure.Draw(g, new D2DrawArgs((float)magnification, 0, 0, imageViewBounds.Size));
            g.Restore(state);
        }
    }
}
