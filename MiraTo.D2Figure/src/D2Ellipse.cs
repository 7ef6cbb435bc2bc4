using System;
using System.Drawing;

namespace MiraTo.D2Figure
{
    public class D2Ellipse : ID2Figure, ICloneable
    {
        #region Data

        /// <summary>
        /// VsEllipse is held as a value, so the copy constructor gives an independent ellipse and
        /// the VsEllipse property returns a snapshot.
        /// </summary>
        private VsEllipse ellipse;//position

        #endregion

        #region Constructor DTOR

        public D2Ellipse()
        {

        }

        /// <summary>
        /// Copy the specified ellipse object.
        /// </summary>
        /// <param name="e">Ellipse object</param>
        public D2Ellipse(D2Ellipse e)
        {
            ellipse = e.ellipse;
        }

        /// <summary>
        ///Generate ellipse of circumscribed rectangle made of two points.
        /// </summary>
        /// <param name="pt1">Point 1</param>
        /// <param name="pt2">Point 2</param>
        public D2Ellipse(D2Point pt1, D2Point pt2)
        {
            SetPosition(pt1, pt2);
        }

        /// <summary>
        /// Generate ellipse from start point, width and height.
        /// </summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="w">Width</param>
        /// <param name="h">Height</param>
        public D2Ellipse(int x, int y, int w, int h)
        {
            // Width and height may be negative; SetPosition then normalises the corners, so
            // (10,10,-4,2) becomes X 6, Width 4.
            SetPosition(x, y, x + w, y + h);
        }

        #endregion

        #region Property

        /// <summary>
        /// X coordinate
        /// </summary>
        public int X
        {
            get { return ellipse.X; }
        }
        /// <summary>
        /// Y coordinate
        /// </summary>
        public int Y
        {
            get { return ellipse.Y; }
        }
        /// <summary>
        /// width
        /// </summary>
        public int Width
        {
            get { return ellipse.Width; }
        }
        /// <summary>
        /// height
        /// </summary>
        public int Height
        {
            get { return ellipse.Height; }
        }
        /// <summary>
        /// Left
        /// </summary>
        public int Left
        {
            get { return X; }
        }
        /// <summary>
        /// Top
        /// </summary>
        public int Top
        {
            get { return Y; }
        }
        /// <summary>
        /// Right
        /// </summary>
        public int Right
        {
            get { return X + Width; }
        }
        /// <summary>
        /// Bottom
        /// </summary>
        public int Bottom
        {
            get { return Y + Height; }
        }
        /// <summary>
        /// Left top
        /// </summary>
        public D2Point LeftTop
        {
            get { return new D2Point(Left, Top); }
        }
        /// <summary>
        /// Right top
        /// </summary>
        public D2Point RightTop
        {
            get { return new D2Point(Right, Top); }
        }
        /// <summary>
        /// Lower left
        /// </summary>
        public D2Point LeftBottom
        {
            get { return new D2Point(Left, Bottom); }
        }
        /// <summary>
        /// Lower right
        /// </summary>
        public D2Point RightBottom
        {
            get { return new D2Point(Right, Bottom); }
        }
        /// <summary>
        /// center
        /// </summary>
        public D2PointD Center
        {
            get { return new D2PointD((Left + Right) / 2.0, (Top + Bottom) / 2.0); }
        }
        /// <summary>
        /// Get the target region in the Rectangle notation.
        /// </summary>
        public Rectangle Rectangle
        {
            get { return new Rectangle(X, Y, Width, Height); }
        }
        /// <summary>
        /// Left segment
        /// </summary>
        public D2Segment LeftSegment
        {
            get { return new D2Segment(LeftTop, LeftBottom); }
        }
        /// <summary>
        /// Top segment
        /// </summary>
        public D2Segment TopSegment
        {
            get { return new D2Segment(LeftTop, RightTop); }
        }
        /// <summary>
        /// Right segment
        /// </summary>
        public D2Segment RightSegment
        {
            get { return new D2Segment(RightTop, RightBottom); }
        }
        /// <summary>
        /// Lower segment
        /// </summary>
        public D2Segment BottomSegment
        {
            get { return new D2Segment(LeftBottom, RightBottom); }
        }
        /// <summary>
        /// VsEllipse   structure   object   .
        /// </summary>
        public VsEllipse VsEllipse { get { return ellipse; } }


        #endregion

        #region event
        /// <summary>
        /// The add and remove accessors are synchronized, but FireChanged reads the field without
        /// the lock.
        /// </summary>
        private EventHandler Changed_EventHandler;
        /// <summary>
        /// Occurs when the position of the ellipse changes.
        /// </summary>
        public event EventHandler Changed
        {
            // MethodImplOptions.Synchronized locks on this instance while a handler is added or
            // removed.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { Changed_EventHandler += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { Changed_EventHandler -= value; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Judge equivalence.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is D2Ellipse)
            {
                D2Ellipse e = (D2Ellipse)obj;
                // Equality compares position and size only; subscribers to Changed are not
                // considered.
                return (ellipse.X == e.ellipse.X &&
                    ellipse.Y == e.ellipse.Y &&
                    ellipse.Width == e.ellipse.Width &&
                    ellipse.Height == e.ellipse.Height);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // The hash comes from position and size, matching the value-based Equals.
            unchecked
            {
                return ((ellipse.X * 31 + ellipse.Y) * 31 + ellipse.Width) * 31 + ellipse.Height;
            }
        }

        public object Clone()
        {
            return new D2Ellipse(this);
        }

        /// <summary>
        /// Specify the positions of the upper left and lower right.
        /// </summary>
        /// <param name="x1">The x-coordinate of the upper left position.</param>
        /// <param name="y1">The y-coordinate of the upper left position.</param>
        /// <param name="x2">Lower right x coordinate.</param>
        /// <param name="y2">Lower right y coordinates.</param>
        public void SetPosition(int x1, int y1, int x2, int y2)
        {
            // Corners may be given in any order; min and max normalise them, so Width and Height
            // are never negative.
            int x = Math.Min(x1, x2);
            int y = Math.Min(y1, y2);
            int r = Math.Max(x1, x2);
            int b = Math.Max(y1, y2);
            int w = r - x;
            int h = b - y;
            // Changed fires only on a real change, so setting the same position again does not
            // notify subscribers.
            if (ellipse.X != x || ellipse.Y != y || ellipse.Width != w || ellipse.Height != h)
            {//Anything changed
                ellipse.X = x;
                ellipse.Y = y;
                ellipse.Width = w;
                ellipse.Height = h;
                //Cause the event.
                FireChanged();
            }
        }
        /// <summary>
        /// Specify the positions of the upper left and lower right.
        /// </summary>
        /// <param name="pt1">Upper left position.</param>
        /// <param name="pt2">Lower right position.</param>
        public void SetPosition(D2Point pt1, D2Point pt2)
        {
            SetPosition(pt1.X, pt1.Y, pt2.X, pt2.Y);
        }

        /// <summary>
        /// Moved by the amount of movement.
        /// </summary>
        /// <param name="x">X-axis movement amount</param>
        /// <param name="y">Y-axis movement amount</param>
        public void Move(int x, int y)
        {
            ellipse.X += x;
            ellipse.Y += y;
            // Move fires Changed unconditionally, even when both offsets are 0, unlike
            // SetPosition.
            FireChanged();
        }

        /// <summary>
        /// contain method
        /// </summary>
        /// <param name="point">target point</param>
        /// <returns>Whether to contain</returns>
        public bool Contains(D2Point point)
        {
            //Convert circumscribed rectangle to Rectangle value and find it.
            return this.Rectangle.Contains(point.Point);
        }

        /// <summary>
        /// Returns the distance from the center when the ellipse is converted to a circle.
        /// </summary>
        /// <param name="point">point</param>
        /// <returns>distance</returns>
        public double GetCenterToEdgeDistance(D2Point point)
        {
            VsPointD pt = new VsPointD();
            pt.X = point.X;
            pt.Y = point.Y;
            VsEllipseD e = new VsEllipseD();
            e.X = this.ellipse.X;
            e.Y = this.ellipse.Y;
            e.Width = this.ellipse.Width;
            e.Height = this.ellipse.Height;
            return VsMathDLL.VsmCalcEllipsePointDistance(ref e, ref pt);
        }

        #endregion

        #region Helper method
        //Raise the event if it is connected.
        private void FireChanged()
        {
            // There is a window between the null check and the call in which a concurrent remove
            // can clear the field, since the read is not synchronized.
            if (Changed_EventHandler != null) Changed_EventHandler(this, EventArgs.Empty);
        }
        #endregion

    }
}
