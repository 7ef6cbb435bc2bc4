/*
 * Represents a region of interest shaped as one line segment. The ROI subscribes to its segment's
 * Changed event and re-raises it through FireChagnedRoi, so edits made through Segment notify
 * listeners. The mask is drawn as a default-width line between the end points.
 */
using System;
using System.Drawing;
using MiraTo.D2Figure;

namespace MiraTo.Imaging
{
    public class LineRoi : RoiBase
    {
        D2Segment segment = new D2Segment();

        public LineRoi()
        {
            segment.Changed += new EventHandler(segment_Changed);
        }

        public LineRoi(LineRoi value) : base (value)
        {
            // Copying the segment instead of sharing it keeps edits to the clone from firing the
            // original's event.
            segment = new D2Segment(value.segment);
            segment.Changed += new EventHandler(segment_Changed);
        }

        public D2Segment Segment
        {
            get { return segment; }
        }

        public override object Clone()
        {
            return new LineRoi(this);
        }

        public override D2Rectangle GetOuterRectangle(int w, int h)
        {
            // The w and h arguments are ignored, and the bounds come only from the two end points.
            return new D2Rectangle(segment.Start, segment.End);
        }

        protected override void CreateMaskImage(Graphics g, Color foreColor)
        {
            using(Pen pen = new Pen(foreColor))
            {
                g.DrawLine(pen, segment.Start.Point, segment.End.Point);
            }
        }

        void segment_Changed(object sender, EventArgs e)
        {
            FireChagnedRoi();
        }
    }
}
