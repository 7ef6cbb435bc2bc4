using System.Drawing;
using System.Drawing.Drawing2D;

namespace MiraTo.D2Figure.Drawing
{
    /// <summary>
    /// Indicates drawing information using the pen and brush.
    /// Inherited from class D2DrawPen.
    /// </summary>
    public class D2DrawPenBrush : D2DrawPen
    {
        #region Common properties
        /// <summary>
        /// Filling is off by default, so only the outline is drawn unless IsFill is set.
        /// </summary>
        private bool isFill = false;//Does it fill?
        private Color brushColor = Color.Red;//brush color
        #endregion

        #region Property
        /// <summary>
        /// Whether to fill is set.
        /// </summary>
        public bool IsFill
        {
            get { return isFill; }
            set { isFill = value; }
        }
        /// <summary>
        /// Set brush color.
        /// </summary>
        public Color BrushColor
        {
            get { return brushColor; }
            set { brushColor = value; }
        }
        #endregion

        #region Common preparation method

        /// <summary>
        /// Return the brush.
        /// </summary>
        /// <returns>Brush object</returns>
        protected Brush CreateSolidBrush()
        {
            // The caller owns the returned brush and must dispose it.
            return new SolidBrush(brushColor);
        }

        #endregion
    }
}
