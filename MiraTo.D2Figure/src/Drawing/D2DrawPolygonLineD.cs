using System.Drawing;
using System.Drawing.Drawing2D;

namespace MiraTo.D2Figure.Drawing
{
    /// <summary>
    /// Represents the drawing information of   the   double-precision   floating point type polygon.
    /// </summary>
    public class D2DrawPolygonLineD : D2DrawPolygonLineBase
    {
        #region Property
        /// <summary>
        /// Specify a polygon to paint.
        /// </summary>
        public D2PolygonLineD Figure
        {
            // The cast throws if MyFigure holds a different ID2Figure type.
            get { return (D2PolygonLineD)MyFigure; }
            set { MyFigure = value; }
        }
        #endregion

        #region Overridden method
        /// <summary>
        /// Get the drawing vertex from   the   polygon   .
        /// </summary>
        /// <param name="m">Get the drawing position and conversion matrix.</param>
        /// <param name="xOffset">Obtain the shift amount.</param>
        /// <param name="yOffset">Obtain the shift amount.</param>
        /// <returns>Vertex array for drawing.</returns>
        protected override Point[] GetDrawVertexes(Matrix m, double xOffset, double yOffset)
        {
            D2PolygonLineD polygon = this.Figure;
            // An empty polygon yields an empty array, which the base Draw treats as nothing to
            // draw.
            if (polygon.VertexCount <= 0) return new Point[]{};
            Point[] vertexes = new Point[polygon.VertexCount];
            for (int i = 0; i < vertexes.Length; ++i)
            {
                D2PointD pos = polygon.GetVertex(i);//Get polygon vertices
                Point pt = new Point();
                // X and Y take separate offsets because the scale on each axis can differ.
                pt.X = GetDrawingX(pos.X, m, xOffset);
                pt.Y = GetDrawingY(pos.Y, m, yOffset);
                vertexes[i] = pt;
            }
            return vertexes;
        }
        #endregion
    }
}
