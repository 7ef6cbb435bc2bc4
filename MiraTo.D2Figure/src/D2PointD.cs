using System;

namespace MiraTo.D2Figure
{
    /// <summary>
    /// Represents a two-dimensional coordinate.
    /// </summary>
    public class D2PointD : ID2Figure, ICloneable
    {
        private VsPointD point = new VsPointD();

        public D2PointD()
        {

        }

        public D2PointD(D2PointD value)
        {
            // VsPointD is copied by value, so the new point is independent of the source.
            point = value.point;
        }

        public D2PointD(double x, double y)
        {
            point.X = x;
            point.Y = y;
        }

        public D2PointD(int x, int y)
        {
            // The int overload exists so that integer arguments do not resolve ambiguously; each
            // value is widened to double exactly.
            point.X = x;
            point.Y = y;
        }

        public D2PointD(D2Point value)
        {
            point.X = value.X;
            point.Y = value.Y;
        }

        /// <summary>
        /// If you specify VsPointD, you can generate a D2PointD object.
        /// </summary>
        public D2PointD(VsPointD value)
        {
            point = value;
        }

        #region property

        /// <summary>
        /// x coordinate.
        /// </summary>
        public double X
        {
            get { return point.X; }
            set { point.X = value; }
        }
        /// <summary>
        /// y coordinate.
        /// </summary>
        public double Y
        {
            get { return point.Y; }
            set { point.Y = value; }
        }

        /// <summary>
        /// A VsPoint type.
        /// </summary>
        public VsPointD VsPoint
        {
            get { return point; }
            set { point = value; }
        }

        #endregion

        #region implementation of ID2Figure Interface

        /// <summary>
        /// Judge equivalence.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is D2PointD)
            {
                D2PointD pos = (D2PointD)obj;
                // Exact floating-point comparison is used, so points that differ only by rounding
                // are unequal.
                return (point.X == pos.point.X && point.Y == pos.point.Y);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // The hash comes from the coordinates and is consistent with Equals.
            unchecked
            {
                return (point.X.GetHashCode() * 397) ^ point.Y.GetHashCode();
            }
        }

        public object Clone()
        {
            return new D2PointD(this);
        }
        #endregion

        #region Method

        /// <summary>
        /// Moved by the amount of movement.
        /// </summary>
        /// <param name="x">Movement amount of X axis</param>
        /// <param name="y">Movement amount of Y axis</param>
        public void Move(double x, double y)
        {
            point.X += x;
            point.Y += y;
        }

        /// <summary>
        /// Returns the distance from the specified coordinate.
        /// </summary>
        /// <param name="value">coordinate</param>
        /// <returns>distance</returns>
        public double GetDistance(D2PointD value)
        {
            // value.point is passed by ref, so the native call receives the other point's own
            // field rather than a copy.
            return VsMathDLL.VsmCalc2PointsDistance(ref point, ref value.point);
        }
        /// <summary>
        /// Returns the distance from the specified coordinate.
        /// </summary>
        /// <param name="value">coordinate</param>
        /// <returns>distance</returns>
        public double GetDistance(D2Point value)
        {
            return this.GetDistance(new D2PointD(value));
        }

        /// <summary>
        /// Determine the position when rotating around the specified central coordinates.
        /// </summary>
        /// <param name="ptCenter">Rotation center</param>
        /// <param name="angle">Rotation angle</param>
        public void Rotate(D2PointD ptCenter, double angle)
        {
            // The point is replaced by the returned value; ptCenter is passed by ref.
            point = VsMathDLL.VsmRotatePoint(ref point, ref ptCenter.point, angle);
        }

        /// <summary>
        /// Acquire the angle formed by three points. The angle is centered on p2.
        /// </summary>
        /// <param name="p1">Point 1</param>
        /// <param name="p2">Point 2</param>
        /// <param name="p3">Point 3</param>
        /// <returns>Angle（degree of angle）</returns>
        public static double GetAngle(D2PointD p1, D2PointD p2, D2PointD p3)
        {
            return VsMathDLL.VsmCalc3PointsAngle(ref p1.point, ref p2.point, ref p3.point);
        }
        #endregion
    }
}
