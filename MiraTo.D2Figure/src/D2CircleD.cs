using System;
using MiraTo;

namespace MiraTo.D2Figure
{
	/// <summary>
	/// 円クラス(double -> D2CircleD)
	/// </summary>
	public class D2CircleD : ID2Figure, System.ICloneable
	{
		/// <summary>
		/// Holds the circle as a VsCircle so it can be passed by ref straight into the native math
		/// routines.
		/// </summary>
		private VsCircle circle = new VsCircle();

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public D2CircleD()
		{
			circle.Center.X = 0.0;
			circle.Center.Y = 0.0;
			circle.Radius = 0.0;
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="ptCenter">円中心座標</param>
		/// <param name="radius">半径</param>
		public D2CircleD(D2PointD ptCenter, double radius)
		{
			circle.Center.X = ptCenter.X;
			circle.Center.Y = ptCenter.Y;
			circle.Radius = (radius);
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="c">円</param>
		public D2CircleD(VsCircle c)
		{
			// Keeps the passed VsCircle as given; no separate copy is made here.
			circle = c;
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="value">円</param>
		public D2CircleD(D2CircleD value)
		{
			// Shares the source's VsCircle value; Clone depends on this constructor.
			this.circle = value.circle;
		}

		/// <summary>
		/// 円中心座標への参照
		/// </summary>
		public D2PointD Center
		{
			get
			{
				// Returns a new point, so changing the result does not move this circle; assign
				// Center to move it.
				return new D2PointD(circle.Center.X, circle.Center.Y);
			}
			set
			{
                circle.Center = value.VsPoint;
			}
		}
		/// <summary>
		/// 半径への参照
		/// </summary>
		public double Radius
		{
			get
			{
				return circle.Radius;
			}
			set
			{
				this.circle.Radius = value;
			}
		}
		/// <summary>
		/// 直径の取得
		/// </summary>
		public double Diameter
		{
			get
			{
				return circle.Radius * 2;
			}
		}
		/// <summary>
		///	面積の取得
		/// </summary>
		public double Area
		{
			get
			{
                return Math.PI * circle.Radius * circle.Radius;
			}
		}
		/// <summary>
		///	周長の取得
		/// </summary>
		public double Perimeter
		{
			get
			{
				return 2 * Math.PI * circle.Radius;
			}
		}
		/// <summary>
		/// 円の外接矩形の取得
		/// </summary>
		public D2RectangleD OuterRectangle
		{
			get
			{
				// Bounding box from centre minus radius to centre plus radius, e.g. centre (10, 5)
				// and radius 3 give (7, 2)-(13, 8).
				return new D2RectangleD(
					circle.Center.X - circle.Radius, 
					circle.Center.Y - circle.Radius, 
					circle.Center.X + circle.Radius, 
					circle.Center.Y + circle.Radius);
			}
		}
		/// <summary>
		/// 円への参照
		/// </summary>
		public VsCircle Circle
		{
			get
			{
				return this.circle;
			}
		}

		/// <summary>
		/// 等値比較を行います。
		/// </summary>
		/// <param name="obj">比較対象のオブジェクト</param>
		/// <returns>等しい場合はtrue、それ以外ではfalse。</returns>
		/// <remarks>比較対象のオブジェクトがnull参照(VB の Nothing)の場合は常にfalseを返します。</remarks>
		public override bool Equals(object obj)
		{
			if (obj is D2CircleD)
			{
				D2CircleD circle = (D2CircleD)obj;
				// Exact double comparison; results of separate calculations that differ only by
				// rounding are not equal.
				return (this.circle.Center.X == circle.circle.Center.X
					&& this.circle.Center.Y == circle.circle.Center.Y
					&& this.circle.Radius == circle.circle.Radius);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// ハッシュ コードを返します。
		/// </summary>
		/// <returns>このインスタンスのハッシュ コード。</returns>
		public override int GetHashCode()
		{
			// Uses the centre and radius that Equals compares.
			return circle.Center.X.GetHashCode() ^ (circle.Center.Y.GetHashCode() * 31) ^ (circle.Radius.GetHashCode() * 17);
		}

		/// <summary>
		/// 自身複製オブジェクトを作成します
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			return new D2CircleD(this);
		}

		/// <summary>
		/// オブジェクトの移動
		/// </summary>
		/// <param name="x">加算するX成分</param>
		/// <param name="y">加算するY成分</param>
		public void Move(double x, double y)
		{
			circle.Center.X += x;
			circle.Center.Y += y;
		}

		/// <summary>
		/// 円を近似する
		/// </summary>
		/// <param name="points">点配列</param>
		public void CalcApproxCircle(D2PointD[] points)
		{
			// Fewer than two points, or null, is rejected before the native fit is called.
			if (points == null || points.Length < 2)
				throw new System.ArgumentException();

			VsPointD[] temp = new VsPointD[points.Length];
			for (int i = 0; i < points.Length; ++i)
				temp[i] = points[i].VsPoint;

			// The native routine writes the fitted centre and radius directly into this circle.
			VsMathDLL.VsmCalcApproxCircle (temp, points.Length, ref circle);
		}

		/// <summary>
		/// 交点計算
		/// </summary>
		/// <param name="segment">セグメント</param>
		/// <param name="intersection1">交点1</param>
		/// <param name="intersection2">交点2</param>
		/// <returns></returns>
		public int CalcIntersection(D2SegmentD segment, D2PointD intersection1, D2PointD intersection2)
		{
			return CalcIntersection(segment.Line, intersection1, intersection2);
		}

		/// <summary>
		/// 交点計算
		/// </summary>
		/// <param name="line">直線</param>
		/// <param name="intersection1">交点1</param>
		/// <param name="intersection2">交点2</param>
		/// <returns></returns>
		public int CalcIntersection(D2LineD line, D2PointD intersection1, D2PointD intersection2)
		{
            {
                VsLine _line = line.VsLine;
                VsPointD inter1 = intersection1.VsPoint;
                VsPointD inter2 = intersection2.VsPoint;

                // The return value is the number of intersections; only that many output points
                // are written back.
                int ret = VsMathDLL.VsmCalcCircleLineIntersection(ref circle, ref _line, ref inter1, ref inter2);
                // With zero intersections both output points keep their previous values.
                if (ret > 0)
                {
                    intersection1.VsPoint = inter1;
                    // With one intersection (a tangent) only intersection1 is updated.
                    if(ret > 1)
                        intersection2.VsPoint = inter2;
                }

                return ret;
            }
		}
	}
}
