/*
 * Keeps a capture area as separate lists of rectangles and circles without merging them. GetBounds
 * covers every shape, treating each circle as its bounding square, and IntersectsWith tests a
 * query rectangle against each shape in turn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace eTiling
{
    public class Circle
    {
        public Circle(float cx, float cy, float r)
        {
            this.Center = new PointF(cx, cy);
            this.Radius = r;
        }

        public PointF Center { get; }
        public float Radius { get; }
    }

    /// <summary>
    /// A capture area made of rectangles and circles. A rectangle covers its left and top edges but
    /// not its right and bottom ones, so rectangles that only touch do not meet; a circle includes
    /// its rim.
    /// </summary>
    public class MyRegion
    {
        readonly List<RectangleF> rects = new List<RectangleF>();
        readonly List<Circle> circles = new List<Circle>();

        public MyRegion(RectangleF rect)
        {
            this.Union(rect);
        }
        public MyRegion(Circle circle)
        {
            this.circles.Add(circle);
        }

        public void Union(RectangleF rect)
        {
            // Rectangles with zero or negative width or height are dropped, so they never affect
            // bounds or intersection.
            if (rect.Width > 0 && rect.Height > 0)
            {
                this.rects.Add(rect);
            }
        }

        public RectangleF GetBounds()
        {
            RectangleF bounds = RectangleF.Empty;
            // The first shape is taken as is, because RectangleF.Union with Empty would stretch
            // the bounds to the origin; a lone (5,5,2,2) stays (5,5,2,2). With no shapes, Empty is
            // returned.
            bool first = true;
            foreach (RectangleF r in this.Shapes())
            {
                bounds = first ? r : RectangleF.Union(bounds, r);
                first = false;
            }
            return bounds;
        }

        public bool IntersectsWith(RectangleF rect)
        {
            foreach (RectangleF r in this.rects)
            {
                // Strict comparisons in double make rectangles that only share an edge count as
                // apart.
                if ((double)r.X < (double)rect.X + rect.Width && (double)rect.X < (double)r.X + r.Width &&
                    (double)r.Y < (double)rect.Y + rect.Height && (double)rect.Y < (double)r.Y + r.Height)
                {
                    return true;
                }
            }
            foreach (Circle c in this.circles)
            {
                double right = (double)rect.X + rect.Width, bottom = (double)rect.Y + rect.Height;
                // dx is the gap from the centre to the rectangle's nearest x, or 0 inside its
                // span: for x 0..10 and centre x 13, dx is 3.
                double dx = Math.Max(Math.Max((double)rect.X - c.Center.X, 0), c.Center.X - right);
                double dy = Math.Max(Math.Max((double)rect.Y - c.Center.Y, 0), c.Center.Y - bottom);
                double d2 = dx * dx + dy * dy, r2 = (double)c.Radius * c.Radius;
                // The right and bottom edges do not belong to the rectangle.
                if (c.Center.X >= right || c.Center.Y >= bottom ? d2 < r2 : d2 <= r2)
                {
                    return true;
                }
            }
            return false;
        }

        IEnumerable<RectangleF> Shapes()
        {
            foreach (Circle c in this.circles)
            {
                // Each circle is given as its bounding square.
                yield return new RectangleF(c.Center.X - c.Radius, c.Center.Y - c.Radius, c.Radius * 2, c.Radius * 2);
            }
            foreach (RectangleF r in this.rects)
            {
                yield return r;
            }
        }
    }
}
