using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace MiraTo.D2Figure.Drawing
{
    /// <summary>
    /// Indicates drawing information using the pen.
    /// </summary>
    public class D2DrawPen : ID2DrawFigure
    {
        #region Common properties
        private bool enable = true;//drawing permit
        private bool pixelCenter = true;
        private Color penColor = Color.Blue;//line color
        private int penWidth = 1;//line width
        private DashStyle penStyle;//line style
        #endregion

        #region Common preparation method
        /// <summary>
        /// Returns the shift amount that moves half a unit so that the line passes through the pixel center when magnified.
        /// </summary>
        /// <param name="m">Expansion ratio, displacement (normally the currently transformed expansion ratio)</param>
        /// <param name="xOffset">X shift amount</param>
        /// <param name="yOffset">Y shift amount</param>
        protected void GetOffset(Matrix m, out double xOffset, out double yOffset)
        {
            //Default 0
            xOffset = 0;
            // Both offsets start at 0 so that, when pixel centring is off or the scale is below 2,
            // the figure is drawn without any shift.
            yOffset = 0;
            if (pixelCenter) 
            {
                // Elements[0] and Elements[3] are the X and Y scale factors; rotation or shear in
                // the matrix is not taken into account here.
                if (m.Elements[0] >= 2)
                {//When the magnification is 2 times or more,
                    // A half-unit shift puts the line in the middle of a magnified source pixel;
                    // for example, at scale 4 a point at 10 maps to 4*10.5 = 42 rather than 40.
                    xOffset = 0.5;//shift half a unit to the right
                }
                if (m.Elements[3] >= 2)
                {//When the magnification is 2 times or more,
                    yOffset = 0.5;//move half a unit downward
                }
            }
        }
        /// <summary>
        /// Return a pen.
        /// </summary>
        /// <returns>Pen object</returns>
        protected Pen CreatePen() 
        {
            Pen pen = new Pen(penColor);
            // The pen width is used as given, without dividing by the zoom; the drawing classes
            // reset the transform to identity, so this width is measured in device pixels.
            pen.Width = penWidth;
            pen.DashStyle = penStyle;
            return pen;
        }

        /// <summary>
        /// Return the drawing position.
        /// </summary>
        /// <param name="pos">Specify the drawing position.</param>
        /// <param name="matrix">Get the drawing position and conversion matrix.</param>
        /// <param name="offset">Obtain the shift amount.</param>
        /// <returns>Drawing position.</returns>
        protected int GetDrawingX(double pos, Matrix matrix, double offset)
        {
            // This applies only the scale and translation of the matrix by hand and rounds the
            // result, so the figure is drawn on integer device pixels under an identity transform.
            return (int)NumUtil.HalfAdjust(matrix.Elements[0] * (pos + offset) + matrix.OffsetX);
        }

        /// <summary>
        /// Return the drawing position.
        /// </summary>
        /// <param name="pos">Specify the drawing position.</param>
        /// <param name="matrix">Get the drawing position and conversion matrix.</param>
        /// <param name="offset">Obtain the shift amount.</param>
        /// <returns>Drawing position.</returns>
        protected int GetDrawingY(double pos, Matrix matrix, double offset)
        {
            return (int)NumUtil.HalfAdjust(matrix.Elements[3] * (pos + offset) + matrix.OffsetY);
        }

        #endregion

        #region Implementation of ID2DrawFigure

        public bool Enabled
        {
            get { return enable; }
            set { enable = value; }
        }

        public virtual void Draw(Graphics g, D2DrawArgs args)
        {
            // Derived classes are expected to override this method; the base class throws if it is
            // called.
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion

        #region Property
        /// <summary>
        /// Whether it is a pixel center is set.
        /// </summary>
        public bool IsPixelCenter
        {
            get { return pixelCenter; }
            set { pixelCenter = value; }
        }
        /// <summary>
        /// Set the pen color.
        /// </summary>
        public Color PenColor
        {
            get { return penColor; }
            set { penColor = value; }
        }
        /// <summary>
        /// Set the pen pixel width.
        /// </summary>
        public int PenWidth
        {
            get { return penWidth; }
            set { penWidth = value; }
        }
        /// <summary>
        /// Set the pen style.
        /// </summary>
        public DashStyle PenStyle
        {
            get { return penStyle; }
            set { penStyle = value; }
        }
        /// <summary>
        /// Set the attributes for drawing using   the specified   pen.
        /// </summary>
        public void SetPen(D2DrawPen pen) 
        {
            this.IsPixelCenter = pen.IsPixelCenter;
            this.PenColor = pen.PenColor;
            this.PenWidth = pen.PenWidth;
            this.PenStyle = pen.PenStyle;
        }
        #endregion
    }
}
