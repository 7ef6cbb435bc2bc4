// Plane geometry of the maker's VsMath library, written in C# (VsMath.dll is absent, and
// VsPolylineD holds a managed array that cannot be marshalled). Angles are in degrees.
using System;

namespace MiraTo
{
	/// <summary>
	/// Lines use the form A·x + B·y + C = 0, and A and B need not be normalized. Results go into
	/// ref parameters, and those outputs are left unchanged whenever a method returns false or
	/// fewer points.
	/// </summary>
	public static class VsMathDLL
	{
		/// <summary>
		/// This absolute tolerance decides when determinants, squared lengths and areas count as
		/// zero. It does not scale with coordinate size.
		/// </summary>
		const double Eps = 1e-12;

		/// <summary>2 直線の交点。平行なら false。</summary>
		public static bool VsmCalc2LinesIntersection(ref VsLine a, ref VsLine b, ref VsPointD p)
		{
			// Cramer's rule. For x = 0 (A 1, B 0, C 0) and y = 2 (A 0, B 1, C -2), det is 1 and p
			// becomes (0, 2).
			double det = a.A * b.B - b.A * a.B;
			if (Math.Abs(det) < Eps)
			{
				return false;
			}
			p.X = (a.B * b.C - b.B * a.C) / det;
			p.Y = (b.A * a.C - a.A * b.C) / det;
			return true;
		}

		/// <summary>2 点間の距離。</summary>
		public static double VsmCalc2PointsDistance(ref VsPointD a, ref VsPointD b)
		{
			return Distance(a.X, a.Y, b.X, b.Y);
		}

		/// <summary>p2 を頂点とする角度 (0～180 度)。</summary>
		public static double VsmCalc3PointsAngle(ref VsPointD p1, ref VsPointD p2, ref VsPointD p3)
		{
			double ux = p1.X - p2.X, uy = p1.Y - p2.Y, vx = p3.X - p2.X, vy = p3.Y - p2.Y;
			// Atan2 of the absolute cross product and the dot product gives an unsigned angle from
			// 0 to 180 and stays accurate near both ends. If p1 or p3 equals p2, Atan2(0, 0) gives
			// 0.
			return Math.Atan2(Math.Abs(ux * vy - uy * vx), ux * vx + uy * vy) * 180 / Math.PI;
		}

		/// <summary>最小二乗法 (x²+y²+Dx+Ey+F=0) による近似円。点が一直線なら false。</summary>
		public static bool VsmCalcApproxCircle(VsPointD[] pts, int n, ref VsCircle c)
		{
			// Normal equations of the linear fit in (D, E, F).
			double[,] m = new double[3, 4];
			// This builds the normal equations that minimize the sum of (x² + y² + D·x + E·y +
			// F)². pts must hold at least n points, and fewer than three non-collinear points make
			// the matrix singular.
			for (int i = 0; i < n; i++)
			{
				double x = pts[i].X, y = pts[i].Y, z = -(x * x + y * y);
				double[] r = { x, y, 1 };
				for (int j = 0; j < 3; j++)
				{
					for (int k = 0; k < 3; k++)
					{
						m[j, k] += r[j] * r[k];
					}
					m[j, 3] += r[j] * z;
				}
			}
			double[] s = Solve3(m);
			if (s == null)
			{
				return false;
			}
			// The centre is (-D/2, -E/2) and r² = cx² + cy² - F. For (1,0), (0,1), (-1,0), (0,-1),
			// D = E = 0 and F = -1, giving centre (0,0) and radius 1. A negative r² is clamped to
			// radius 0.
			c.Center.X = -s[0] / 2;
			c.Center.Y = -s[1] / 2;
			c.Radius = Math.Sqrt(Math.Max(0, c.Center.X * c.Center.X + c.Center.Y * c.Center.Y - s[2]));
			return true;
		}

		/// <summary>最小二乗法 (点から直線への距離) による近似直線。</summary>
		public static bool VsmCalcApproxLine(VsPointD[] pts, int n, ref VsLine l)
		{
			// If all points coincide, every sum is 0, and the branch below gives a horizontal line
			// through that point.
			if (n < 2)
			{
				return false;
			}
			double mx = 0, my = 0, sxx = 0, syy = 0, sxy = 0;
			for (int i = 0; i < n; i++) { mx += pts[i].X; my += pts[i].Y; }
			mx /= n; my /= n;
			for (int i = 0; i < n; i++)
			{
				double dx = pts[i].X - mx, dy = pts[i].Y - my;
				sxx += dx * dx; syy += dy * dy; sxy += dx * dy;
			}
			// Direction = eigenvector of the larger eigenvalue of the scatter matrix.
			double ux, uy;
			// With no cross term the scatter matrix is diagonal, so the axis with the larger
			// spread is the direction: (1,0) for horizontal, otherwise (0,1) for vertical.
			if (sxy == 0) { ux = sxx >= syy ? 1 : 0; uy = 1 - ux; }
			else
			{
				// lambda is the larger eigenvalue, and (sxy, lambda - sxx) is its eigenvector. For
				// (0,0), (1,1), (2,2): the mean is (1,1), each sum is 2, lambda is 4, and u is
				// (0.707, 0.707).
				double lambda = (sxx + syy) / 2 + Math.Sqrt((sxx - syy) * (sxx - syy) / 4 + sxy * sxy);
				ux = sxy; uy = lambda - sxx;
				double len = Distance(0, 0, ux, uy);
				ux /= len; uy /= len;
			}
			// The normal (-uy, ux) has unit length, so A² + B² = 1, and C puts the mean on the
			// line. The example above gives A -0.707, B 0.707, C 0, which is y = x.
			l.A = -uy;
			l.B = ux;
			l.C = -(l.A * mx + l.B * my);
			return true;
		}

		/// <summary>円と直線の交点。戻り値は交点の数 (0, 1, 2)。</summary>
		public static int VsmCalcCircleLineIntersection(ref VsCircle c, ref VsLine l, ref VsPointD p1, ref VsPointD p2)
		{
			// Dividing by the norm makes d the signed distance from the centre to the line and
			// (fx, fy) the foot of the perpendicular. For centre (0,0), r 5 and line y = 3, d is
			// -3, the foot is (0,3), h is 4, and the points are (-4,3) and (4,3).
			double norm = Distance(0, 0, l.A, l.B);
			if (norm < Eps)
			{
				return 0;
			}
			double nx = l.A / norm, ny = l.B / norm;
			double d = (l.A * c.Center.X + l.B * c.Center.Y + l.C) / norm;
			double fx = c.Center.X - d * nx, fy = c.Center.Y - d * ny;
			double h2 = c.Radius * c.Radius - d * d;
			if (h2 < -Eps)
			{
				return 0;
			}
			// A tangent within Eps sets only p1; p2 is left unchanged.
			if (h2 <= Eps)
			{
				p1.X = fx; p1.Y = fy;
				return 1;
			}
			double h = Math.Sqrt(h2);
			p1.X = fx - h * ny; p1.Y = fy + h * nx;
			p2.X = fx + h * ny; p2.Y = fy - h * nx;
			return 2;
		}

		/// <summary>楕円を幅の円に縮めたときの中心から点までの距離。</summary>
		public static double VsmCalcEllipsePointDistance(ref VsEllipseD e, ref VsPointD p)
		{
			// The centre is the middle of the bounding box. y is scaled by Width/Height so the
			// ellipse becomes a circle of diameter Width, and a point on the ellipse gives
			// Width/2.
			double dx = p.X - (e.X + e.Width / 2), dy = (p.Y - (e.Y + e.Height / 2)) * e.Width / e.Height;
			return Distance(0, 0, dx, dy);
		}

		/// <summary>2 点を通る直線。</summary>
		public static VsLine VsmCalcLine(ref VsPointD p1, ref VsPointD p2)
		{
			VsLine l;
			// A and B are the segment's direction turned by 90 degrees and are not normalized.
			// Equal points give A = B = 0, which the perpendicular methods reject.
			l.A = p2.Y - p1.Y;
			l.B = p1.X - p2.X;
			l.C = -(l.A * p1.X + l.B * p1.Y);
			return l;
		}

		/// <summary>点から直線へ下ろした垂線の足。</summary>
		public static bool VsmCalcLinePointPerpendicularIntersection(ref VsPointD p, ref VsLine l, ref VsPointD foot)
		{
			double n2 = l.A * l.A + l.B * l.B;
			if (n2 < Eps)
			{
				return false;
			}
			// t is the value of the line equation divided by A² + B², so subtracting t·(A, B)
			// moves p along the normal onto the line. For p (1,5) and line y = 2, t is 3 and the
			// foot is (1,2).
			double t = (l.A * p.X + l.B * p.Y + l.C) / n2;
			foot.X = p.X - t * l.A;
			foot.Y = p.Y - t * l.B;
			return true;
		}

		/// <summary>線分を平行移動して点を通るようにした線分。</summary>
		public static bool VsmCalcParallelSegment(ref VsPointD through, ref VsSegmentD s, ref VsSegmentD result)
		{
			// The shift from the foot to through is added to both endpoints, which keeps the
			// segment's direction and length.
			VsPointD foot = new VsPointD();
			if (!VsmCalcPointPerpendicularIntersection(ref through, ref s, ref foot))
			{
				return false;
			}
			double dx = through.X - foot.X, dy = through.Y - foot.Y;
			result.Point1.X = s.Point1.X + dx; result.Point1.Y = s.Point1.Y + dy;
			result.Point2.X = s.Point2.X + dx; result.Point2.Y = s.Point2.Y + dy;
			return true;
		}

		/// <summary>点から線分を延ばした直線へ下ろした垂線の足。</summary>
		public static bool VsmCalcPointPerpendicularIntersection(ref VsPointD p, ref VsSegmentD s, ref VsPointD foot)
		{
			VsLine l = VsmCalcLine(ref s.Point1, ref s.Point2);
			return VsmCalcLinePointPerpendicularIntersection(ref p, ref l, ref foot);
		}

		/// <summary>点と線分の距離。垂線の足が線分の外なら false。</summary>
		public static bool VsmCalcPointToSegmentDistance(ref VsPointD p, ref VsSegmentD s, ref double d)
		{
			double ux = s.Point2.X - s.Point1.X, uy = s.Point2.Y - s.Point1.Y, len2 = ux * ux + uy * uy;
			if (len2 < Eps)
			{
				return false;
			}
			// t is the projection parameter: 0 at Point1 and 1 at Point2. Outside that interval,
			// or for a zero-length segment, d is left unchanged.
			double t = ((p.X - s.Point1.X) * ux + (p.Y - s.Point1.Y) * uy) / len2;
			if (t < 0 || t > 1)
			{
				return false;
			}
			d = Distance(p.X, p.Y, s.Point1.X + t * ux, s.Point1.Y + t * uy);
			return true;
		}

		/// <summary>多角形の面積。</summary>
		public static unsafe double VsmCalcPolygonArea(ref VsPolygonD p)
		{
			return Math.Abs(SignedArea(p.Points, p.Count));
		}

		/// <summary>多角形の重心。面積が 0 なら false。</summary>
		public static unsafe bool VsmCalcPolygonGravity(ref VsPolygonD p, ref VsPointD centroid)
		{
			// The shoelace area is signed by vertex order, and dividing by the signed a gives the
			// right centroid for either orientation. The square (0,0), (2,0), (2,2), (0,2) gives a
			// = 4 and centroid (1,1).
			double a = SignedArea(p.Points, p.Count), cx = 0, cy = 0;
			if (Math.Abs(a) < Eps)
			{
				return false;
			}
			for (int i = 0; i < p.Count; i++)
			{
				// The index wraps, so the last vertex pairs with the first and the polygon closes.
				VsPointD q = p.Points[i], r = p.Points[(i + 1) % p.Count];
				double cross = q.X * r.Y - r.X * q.Y;
				cx += (q.X + r.X) * cross;
				cy += (q.Y + r.Y) * cross;
			}
			centroid.X = cx / (6 * a);
			centroid.Y = cy / (6 * a);
			return true;
		}

		/// <summary>多角形の周囲長 (閉じる辺を含む)。</summary>
		public static unsafe double VsmCalcPolygonPerimeter(ref VsPolygonD p)
		{
			// Count 0 or 1 gives 0.
			double sum = 0;
			for (int i = 0; i < p.Count; i++)
			{
				VsPointD q = p.Points[i], r = p.Points[(i + 1) % p.Count];
				sum += Distance(q.X, q.Y, r.X, r.Y);
			}
			return sum;
		}

		/// <summary>折れ線の長さ。</summary>
		public static double VsmCalcPolylineLength(ref VsPolylineD p)
		{
			double sum = 0;
			// Starting at 1 gives 0 for Count 0 or 1, and unlike the polygon perimeter there is no
			// closing edge.
			for (int i = 1; i < p.Count; i++)
			{
				sum += Distance(p.Points[i - 1].X, p.Points[i - 1].Y, p.Points[i].X, p.Points[i].Y);
			}
			return sum;
		}

		/// <summary>線分の長さ。</summary>
		public static double VsmCalcSegmentLength(ref VsSegmentD s)
		{
			return VsmCalc2PointsDistance(ref s.Point1, ref s.Point2);
		}

		/// <summary>centre を中心に angle 度回転した点 (x 軸から y 軸へ向かう向き)。</summary>
		public static VsPointD VsmRotatePoint(ref VsPointD p, ref VsPointD centre, double angle)
		{
			// A positive angle turns counter-clockwise in y-up axes: (1,0) about the origin by 90
			// gives (0,1), up to rounding.
			double rad = angle * Math.PI / 180, cos = Math.Cos(rad), sin = Math.Sin(rad);
			double dx = p.X - centre.X, dy = p.Y - centre.Y;
			return new VsPointD { X = centre.X + dx * cos - dy * sin, Y = centre.Y + dx * sin + dy * cos };
		}

		static double Distance(double x1, double y1, double x2, double y2)
		{
			double dx = x2 - x1, dy = y2 - y1;
			return Math.Sqrt(dx * dx + dy * dy);
		}

		/// <summary>
		/// Shoelace formula; positive for counter-clockwise vertices in y-up axes, and 0 when n is
		/// 0.
		/// </summary>
		static unsafe double SignedArea(VsPointD* pts, int n)
		{
			double sum = 0;
			for (int i = 0; i < n; i++)
			{
				VsPointD q = pts[i], r = pts[(i + 1) % n];
				sum += q.X * r.Y - r.X * q.Y;
			}
			return sum / 2;
		}

		// Gaussian elimination with partial pivoting on a 3x4 augmented matrix; null when singular.
		static double[] Solve3(double[,] m)
		{
			// Gauss-Jordan elimination: column c is cleared from every other row, so the matrix
			// ends up diagonal and each unknown is its right-hand side divided by its diagonal. m
			// is changed in place.
			for (int c = 0; c < 3; c++)
			{
				int piv = c;
				for (int r = c + 1; r < 3; r++)
				{
					if (Math.Abs(m[r, c]) > Math.Abs(m[piv, c]))
					{
						piv = r;
					}
				}
				// The largest available pivot is still below Eps, so the system counts as
				// singular.
				if (Math.Abs(m[piv, c]) < Eps)
				{
					return null;
				}
				for (int k = 0; k < 4; k++) { double t = m[c, k]; m[c, k] = m[piv, k]; m[piv, k] = t; }
				for (int r = 0; r < 3; r++)
				{
					if (r == c)
					{
						continue;
					}
					double f = m[r, c] / m[c, c];
					for (int k = c; k < 4; k++)
					{
						m[r, k] -= f * m[c, k];
					}
				}
			}
			return new[] { m[0, 3] / m[0, 0], m[1, 3] / m[1, 1], m[2, 3] / m[2, 2] };
		}
	}
}
