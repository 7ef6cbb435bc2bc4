using System;
using System.Drawing;

namespace MiraTo.D2Figure
{
    /// <summary>
    /// Indicates a line segment in two-dimensional space.
    /// </summary>
    public class D2SegmentD : ID2Figure, ICloneable
    {
        private D2PointD start;
        private D2PointD end;

        /// <summary>
        /// I make a zero length line segment.
        /// </summary>
        public D2SegmentD()
        {
            start = new D2PointD();
            end = new D2PointD();
        }

        /// <summary>
        /// Copy the specified 2D line segment object.
        /// </summary>
        /// <param name="value">Second-dimensional plane clip to copy</param>
        public D2SegmentD(D2SegmentD value)
        {
            // start and end are copied, so moving a point of the copy leaves the original
            // unchanged; Clone relies on this constructor.
            start = new D2PointD(value.start);
            end = new D2PointD(value.end);
        }
        public D2SegmentD(D2PointD s, D2PointD e)
        {
            start = s;
            end = e;
        }

        public D2SegmentD(VsSegmentD value)
        {
            start = new D2PointD(value.Point1);
            end = new D2PointD(value.Point2);
        }
        /// <summary>
        /// start point
        /// </summary>
        public D2PointD Start
        {
            get { return start; }
            set { start = value; }
        }
        /// <summary>
        /// End point
        /// </summary>
        public D2PointD End
        {
            get { return end; }
            set { end = value; }
        }
        /// <summary>
        /// Determine if this is a vertical segment.
        /// </summary>
        public bool IsVertical { get { return start.X == end.X; } }
        /// <summary>
        /// Determine if the line is horizontal.
        /// </summary>
        public bool IsHorizontal { get { return start.Y == end.Y; } }
        /// <summary>
        /// center point
        /// </summary>
        public D2PointD Center { get { return new D2PointD((start.X + end.X) / 2.0, (start.Y + end.Y) / 2.0); } }
        /// <summary>
        /// Circumscribed rectangle
        /// </summary>
        public D2RectangleD OuterRectangle { get { return new D2RectangleD(start, end); } }
        /// <summary>
        /// Straight line
        /// </summary>
        public D2LineD Line { get { return new D2LineD(start, end); } }
        /// <summary>
        /// Length
        /// </summary>
        public double Length 
        {
            get 
            {
                VsSegmentD dseg = this.GetVsSegment();
                return (VsMathDLL.VsmCalcSegmentLength(ref dseg));
            }
        }
        /// <summary>
        /// Gradient： dy/dx
        /// </summary>
        public double DeltaYX
        {
            get
            {//Calculate the gradient of the line
                //abnormal conditions
                double deltaX = end.X - start.X;
                double deltaY = end.Y - start.Y;
                // A vertical segment returns NaN instead of infinity, and callers must test for it
                // with double.IsNaN because NaN never compares equal to anything.
                if (deltaX == 0.0) return double.NaN;
                return deltaY / deltaX;
            }
        }
        /// <summary>
        /// Judge equivalence.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is D2SegmentD)
            {
                D2SegmentD value = (D2SegmentD)obj;
                return start.Equals(value.start) && end.Equals(value.end);
            }
            return false;
        }

        /// <summary>
        /// The hash comes from the end points and is consistent with the value-based Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return start.GetHashCode() * 31 + end.GetHashCode();
        }

        public object Clone()
        {
            return new D2SegmentD(this);
        }

        /// <summary>
        /// Specify the start point coordinates.
        /// </summary>
        /// <param name="x">x</param>
        /// <param name="y">y</param>
        public void SetStart(double x, double y)
        {
            start.X = x;
            start.Y = y;
        }
        /// <summary>
        /// Specify the end-point coordinates.
        /// </summary>
        /// <param name="x">x</param>
        /// <param name="y">y</param>
        public void SetEnd(double x, double y)
        {
            end.X = x;
            end.Y = y;
        }
        /// <summary>
        /// Moved by the amount of movement.
        /// </summary>
        /// <param name="x">Movement amount of X axis</param>
        /// <param name="y">Movement amount of Y axis</param>
        public void Move(double x, double y)
        {
            // Moving a shared endpoint object moves it in every segment that holds it.
            start.Move(x,y);
            end.Move(x,y);
        }
        /// <summary>
        /// Move start point only by movement amount.
        /// </summary>
        /// <param name="x">Movement amount of X axis</param>
        /// <param name="y">Movement amount of Y axis</param>
        public void MoveStartPos(double x, double y)
        {
            start.Move(x, y);
        }
        /// <summary>
        /// Move only the terminal point for the amount of movement.
        /// </summary>
        /// <param name="x">Movement amount of X axis</param>
        /// <param name="y">Movement amount of Y axis</param>
        public void MoveEndPos(double x, double y)
        {
            end.Move(x, y);
        }

        /// <summary>
        /// Returns the closest distance between the specified coordinates.
        /// </summary>
        /// <param name="point">Specify coordinates.</param>
        /// <returns>The closest distance.</returns>
        public double GetDistance(D2PointD point)
        {
            VsPointD vspoint = point.VsPoint;
            VsSegmentD seg = this.GetVsSegment();
            double distance = 0;
            // When the perpendicular foot falls outside the segment, the distance to the nearer
            // end point is used instead, as D2Segment does.
            if (VsMathDLL.VsmCalcPointToSegmentDistance(ref vspoint, ref seg, ref distance) == false)
            {
                distance = Math.Min(VsMathDLL.VsmCalc2PointsDistance(ref vspoint, ref seg.Point1),
                    VsMathDLL.VsmCalc2PointsDistance(ref vspoint, ref seg.Point2));
            }
            return distance;
        }
        /// <summary>
        /// Obtain a line that passes a certain point on the line and is parallel to itself.
        /// </summary>
        /// <param name="point">Specify a point.</param>
        /// <returns>Line segment</returns>
        public D2SegmentD GetParallelSegment(D2PointD point)
        {
            VsPointD vspoint = point.VsPoint;
            VsSegmentD seg = this.GetVsSegment();
            VsSegmentD newseg = new VsSegmentD();
            VsMathDLL.VsmCalcParallelSegment(ref vspoint, ref seg, ref newseg);
            return new D2SegmentD(newseg);
        }
        /// <summary>
        /// Find the perpendicular intersection from a point to a line.
        /// </summary>
        /// <param name="point">Specify a point.</param>
        /// <returns>Point</returns>
        public D2PointD GetPerpendicularIntersection(D2PointD point)
        {
            VsPointD vspoint = point.VsPoint;
            VsSegmentD seg = this.GetVsSegment();
            VsPointD vsintersection = new VsPointD();
            VsMathDLL.VsmCalcPointPerpendicularIntersection(ref vspoint, ref seg, ref vsintersection);
            return new D2PointD(vsintersection);
        }


        /// <summary>
        /// Convert D2SegmentD type to VsSegmentD type.
        /// </summary>
        private VsSegmentD GetVsSegment()
        {
            // Both fields are assigned before the struct is returned, which C# requires for a
            // local declared without new.
            VsSegmentD seg;
            seg.Point1 = this.start.VsPoint;
            seg.Point2 = this.end.VsPoint;
            return seg;
        }



    }


}
