using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace MiraTo.D2Figure.Drawing
{
    /// <summary>
    /// Represents the drawing information of a two-color segment.
    /// </summary>
    public class D2Draw2ColorSegment : ID2DrawFigure
    {
        #region Main object

        private D2Segment segment = null;//stroke

        #endregion
        #region Common properties
        private bool enabled = true;//drawing permit
        private Color borderColor1 = Color.Black;//border color 1
        private Color borderColor2 = Color.Yellow;//Border color 2
        private int width = 1;//line width

        #endregion

        #region Property
        /// <summary>
        /// Drawing permission is set.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
        /// <summary>
        /// Border color 1 is set.
        /// </summary>
        public Color BorderColor1
        {
            get { return borderColor1; }
            set { borderColor1 = value; }
        }
        /// <summary>
        /// Border color 2 is set.
        /// </summary>
        public Color BorderColor2
        {
            get { return borderColor2; }
            set { borderColor2 = value; }
        }
        /// <summary>
        /// Width is set.
        /// </summary>
        public int Width
        {
            get { return width; }
            set { width = value; }
        }
        /// <summary>
        /// Specify a segment to draw.
        /// </summary>
        public D2Segment Figure
        {
            get { return segment; }
            set { segment = value; }
        }
        #endregion

        #region Method of implementing ID2DrawFigure
        /// <summary>
        /// Draw.
        /// </summary>
        public void Draw(Graphics g, D2DrawArgs args)
        {
            if (segment == null) return;
            // Dividing by the magnification keeps the on-screen line width constant as the zoom
            // changes; for example, width 4 at magnification 2 draws a pen width of 2.
            float r = 1f / args.Magnification;//reciprocal number of zoom ratio
            // The cast truncates, so at magnifications above the width the pen width becomes 0,
            // which GDI+ draws as a one-pixel line.
            int draw_width = (int)(width * r);

            using (Pen pen1 = new Pen(this.borderColor1))
            {//Drawing 1
                pen1.Width = draw_width;
                g.DrawLine(pen1, segment.Start.Point, segment.End.Point);
            }
            // The dashed pass is skipped when both colours match, because it would draw over the
            // solid line in the same colour.
            if (borderColor1.Equals(borderColor2) == false)
            {//when drawing 1 and drawing 2 do not match
                using (Pen pen2 = new Pen(this.borderColor2))
                {//Drawing 2
                    pen2.Width = draw_width;
                    // The 5-on, 5-off dashes in colour 2 are laid over the solid colour-1 line,
                    // which produces the alternating two-colour stripe.
                    pen2.DashStyle = DashStyle.Custom;
                    pen2.DashPattern = new float[] { 5.0F, 5.0F };
                    g.DrawLine(pen2, segment.Start.Point, segment.End.Point);
                }
            }
        }
        #endregion
    }
}
