using System.Drawing;
using System.Drawing.Drawing2D;

namespace MiraTo.D2Figure.Drawing
{
    /// <summary>
    /// Represents an abstract base class that draws a polygon using drawing classes.
    /// Inherited from class D2DrawPen.
    /// </summary>
    public abstract class D2DrawPolygonLineBase : D2DrawPen
    {
        #region Main object

        private ID2Figure figure = null;//polygon

        #endregion

        #region Protected
        /// <summary>
        /// Specify a polygon to paint.
        /// </summary>
        protected ID2Figure MyFigure
        {
            get { return figure; }
            set { figure = value; }
        }
        /// <summary>
        ///Define the method to get drawing vertices in derived class
        /// </summary>
        /// <param name="m">Get the drawing position and conversion matrix.</param>
        /// <param name="xOffset">Obtain the shift amount.</param>
        /// <param name="yOffset">Obtain the shift amount.</param>
        /// <returns>Vertex array for drawing.</returns>
        protected abstract Point[] GetDrawVertexes(Matrix m, double xOffset, double yOffset);
        #endregion

        #region Overridden method
        /// <summary>
        /// Override the drawing process so that it can be drawn with the same transformation matrix.
        /// </summary>
        public override void Draw(Graphics g, D2DrawArgs args)
        {
            // Derived classes assume that MyFigure is set, so this null check must stay before
            // GetDrawVertexes is called.
            if (MyFigure == null) return;
            //Set a matrix that can be drawn with the same width with Graphics.
            Matrix m = g.Transform;
            //Obtain the shift amount.
            double xOffset = 0;
            double yOffset = 0;
            GetOffset(m, out xOffset, out yOffset);
            //get a vertex for drawing
            Point[] vertexes = GetDrawVertexes(m, xOffset, yOffset);
            // An empty vertex array ends the draw here, before DrawPolygon is given nothing to
            // draw.
            if (vertexes.Length <= 0) return;
            //Change the matrix of the device context and then draw it.
            using (Matrix matrix = new Matrix(1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f))
            {
                // Vertices are already in device pixels, so an identity transform stops GDI+ from
                // scaling both the positions and the pen width a second time.
                g.Transform = matrix;//change the matrix
                using (Pen pen = this.CreatePen())
                {
                    g.DrawPolygon(pen, vertexes);
                }
            }
            // The original transform is restored only on the normal path; if DrawPolygon throws, g
            // keeps the identity matrix.
            g.Transform = m;//back to the original transformation matrix
        }
        #endregion
    }
}
