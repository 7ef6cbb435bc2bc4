using System;
using System.Drawing;

namespace MiraTo.D2Figure 
{
	/// <summary>
	/// 2D coordinates are indicated.
	/// </summary>
	public class D2Point:ID2Figure,ICloneable
	{
		/// <summary>
		/// VsPoint is assigned by value in the copy constructors, so a copy does not track later
		/// changes to its source, provided VsPoint is a struct as the field initialiser and member
		/// assignments suggest.
		/// </summary>
		private VsPoint point = new VsPoint();

		public D2Point ()
		{
		}

		public D2Point (D2Point p)
		{
			point = p.point;
		}

		public D2Point (int x,int y)
		{
			point.X = x;
			point.Y = y;
		}

		public D2Point (VsPointD p)
		{
			// Coordinates are rounded with HalfAdjust rather than truncated, so a value such as
			// 2.5 or 2.7 goes to the nearest integer instead of being cut down to 2.
			point.X = (int)NumUtil.HalfAdjust(p.X);
			point.Y = (int)NumUtil.HalfAdjust(p.Y);
		}

		public D2Point (D2PointD p)
		{
			point.X = (int)NumUtil.HalfAdjust(p.X);
			point.Y = (int)NumUtil.HalfAdjust(p.Y);
		}

		public D2Point (Point p)
		{
			point.X = p.X;
			point.Y = p.Y;
		}

		public D2Point (VsPoint p)
		{
			point = p;
		}

		/// <summary>
		/// x coordinate
		/// </summary>
		public int X 
		{
			get { return point.X; }
			set { point.X = value; }
		}
		/// <summary>
		/// y coordinate
		/// </summary>
		public int Y 
		{
			get { return point.Y; }
			set { point.Y = value; }
		}
		/// <summary>
		/// Point
		/// </summary>
		public Point Point
		{
			get { return new Point(X,Y); }
		}

		/// <summary>
		/// VsPoint
		/// </summary>
		public VsPoint VsPoint
		{
			get { return point; }
			set { point = value; }
		}
		/// <summary>
		/// VsPoint-double-precision version
		/// </summary>
		public VsPointD VsPointD
		{
			get { return new VsPointD() { X = point.X, Y = point.Y }; }
		}

		#region implementation of ID2Figure Interface

		/// <summary>
		/// Judge equivalence.
		/// </summary>
		public override bool Equals(object obj) 
		{
			if( obj is D2Point ) {
				D2Point pos = (D2Point)obj;
				return ( point.X == pos.point.X && point.Y == pos.point.Y );
			}
			return false;
		}

		public override int GetHashCode() 
		{
			// The hash comes from the coordinates, matching Equals, so two equal
			// points land in the same hash bucket.
			return point.X * 31 + point.Y;
		}

		public object Clone()
		{
			return new D2Point(this);
		}
		#endregion
		/// <summary>
		/// Move the coordinates of the quantity specified with x and y.
		/// </summary>
		/// <param name="x">Movement amount of X axis</param>
		/// <param name="y">Movement amount of Y axis</param>
		public void Move(int x,int y)
		{
			point.X += x;
			point.Y += y;
		}

		/// <summary>
		/// Returns the distance from the specified coordinates.
		/// </summary>
		/// <param name="value">Coordinates</param>
		/// <returns>Distance</returns>
		public double GetDistance(D2Point value)
		{
			// The distance is computed in double precision, so it is not rounded to an integer.
			D2PointD p1 = new D2PointD(this);
			D2PointD p2 = new D2PointD(value);
			return p1.GetDistance(p2);
		}
	}
}
