using System;

namespace MiraTo.D2Figure
{
	/// <summary>
	/// ax+by+c=0 の式で表される直線のクラスです。
	/// </summary>
	public class D2LineD : ID2Figure, System.ICloneable
	{
		/// <summary>
		/// The coefficients describe a*x + b*y + c = 0. The segment keeps the two points that
		/// defined the line, or stays empty for the (a,b,c) and least-squares paths.
		/// </summary>
		VsLine line;
		D2SegmentD segment;

		/// <summary>
		/// D2LineD クラスの新しいインスタンスを初期化します。
		/// </summary>
		public D2LineD()
		{
			this.segment = new D2SegmentD();
		}
		/// <summary>
		/// D2LineD クラスの新しいインスタンスを初期化します。
		/// 指定されたインスタンスをコピーして初期化します。
		/// </summary>
		/// <param name="value">D2LineD クラスの新しいインスタンスの初期値となる D2LineD のオブジェクト。</param>
		public D2LineD(D2LineD value)
		{
			this.line = value.line;
			this.segment = new D2SegmentD(value.segment);
		}
		/// <summary>
		/// D2LineD クラスの新しいインスタンスを初期化します。
		/// 指定された２つの座標から直線を初期化します。
		/// </summary>
		/// <param name="point1">一方の座標となる D2PointD のオブジェクト。</param>
		/// <param name="point2">もう一方の座標となる D2PointD のオブジェクト。</param>
		public D2LineD(D2PointD point1, D2PointD point2)
			: this()
		{
			CalcLine(point1, point2);
		}
		/// <summary>
		/// D2LineD クラスの新しいインスタンスを初期化します。
		/// 指定された２つの座標から直線を初期化します。
		/// </summary>
		/// <param name="point1">一方の座標となる D2Point のオブジェクト。</param>
		/// <param name="point2">もう一方の座標となる D2Point のオブジェクト。</param>
		public D2LineD(D2Point point1, D2Point point2)
			: this()
		{
			CalcLine(new D2PointD(point1.VsPointD), new D2PointD(point2.VsPointD));
		}
		/// <summary>
		/// D2LineD クラスの新しいインスタンスを初期化します。
		/// 指定された係数から直線を初期化します。
		/// </summary>
		/// <param name="a">X軸方向の変化量となる Double の値。</param>
		/// <param name="b">Y軸方向の変化量となる Double の値。</param>
		/// <param name="c">定数項の変化量となる Double の値。</param>
		public D2LineD(double a, double b, double c)
			: this()
		{
			// This constructor calls this(), so segment starts empty, as no defining points are
			// given.
			line.A = a;
			line.B = b;
			line.C = c;
		}
		/// <summary>
		/// X軸方向の変化量を取得または設定します。
		/// </summary>
		public double A
		{
			get { return line.A; }
			set { line.A = value; }
		}
		/// <summary>
		/// Y軸方向の変化量を取得または設定します。
		/// </summary>
		public double B
		{
			get { return line.B; }
			set { line.B = value; }
		}
		/// <summary>
		/// 定数項の変化量を取得または設定します。
		/// </summary>
		public double C
		{
			get { return line.C; }
			set { line.C = value; }
		}
		/// <summary>
		/// 直線のY座標とX座標の変化量を表す値を取得します。
		/// </summary>
		public double DeltaYX
		{
			get
			{
				// A vertical line, where b is 0, has no finite slope and returns NaN.
				if (line.B == 0)
				{
					return double.NaN;
				}
				return (-(line.A / line.B));	// y = (-a/b)*x - c/b
			}
		}
		/// <summary>
		/// 直線を示す線分オブジェクトを取得します。
		/// </summary>
		public D2SegmentD Segment
		{
			// A clone is returned so that callers cannot move the stored segment out of step with
			// the line.
			get { return (D2SegmentD)this.segment.Clone(); }
		}
		/// <summary>
		/// VsLine構造体を取得します
		/// </summary>
		public VsLine VsLine
		{
			get { return line; }
		}
		/// <summary>
		/// このインスタンスが指定したオブジェクトと等しいかどうかを判断します。
		/// </summary>
		/// <param name="obj">比較対象となるオブジェクト.</param>
		/// <returns>obj が null 参照の場合は false を返します。objDouble オブジェクトの値がこのインスタンスの値と等しい場合は true を返します。
		/// それ以外の場合は false を返します。</returns>
		public override bool Equals(object obj)
		{
			if (obj is D2LineD)
			{
				D2LineD target = (D2LineD)obj;
				return ((this.line.A == target.line.A) &&
					(this.line.B == target.line.B) &&
					(this.line.C == target.line.C));
			}
			return false;
		}
		/// <summary>
		/// このインスタンスのハッシュ コードを返します。 
		/// </summary>
		/// <returns>このインスタンスのハッシュ コード。</returns>
		public override int GetHashCode()
		{
			return line.A.GetHashCode() ^ (line.B.GetHashCode() * 31) ^ (line.C.GetHashCode() * 17);
		}
		/// <summary>
		/// このインスタンスの複製を作成します。
		/// </summary>
		/// <returns>このインスタンスの複製。</returns>
		/// <remarks>objが返す値は、必要に応じて object から目的の型にキャストする必要があります。</remarks>
		public object Clone()
		{
			return new D2LineD(this);
		}
		/// <summary>
		/// 直線を指定の座標で形成します。
		/// </summary>
		/// <param name="point1">一方の座標となる ２Dの座標のオブジェクト。</param>
		/// <param name="point2">もう一方の座標となる ２Dの座標のオブジェクト。</param>
		/// <remarks>座標を通る直線の式を解いて直線を表現する式を得ます。</remarks>
		public void CalcLine(D2PointD point1, D2PointD point2)
		{
			VsPointD p1 = point1.VsPoint;
			VsPointD p2 = point2.VsPoint;
			this.line = VsMathDLL.VsmCalcLine(ref p1, ref p2);
			this.segment.Start = new D2PointD(p1);
			this.segment.End = new D2PointD(p2);
		}
		/// <summary>
		/// 「座標の配列」から直線を計算します。
		/// </summary>
		/// <param name="points">
		/// 座標を格納した配列。
		/// 配列の要素数が２の場合は D2Line.CalcLine(D2PointD point1, D2PointD point2) と同等です。
		/// 要素数が２より大きい場合は、最小二乗法によって近似直線を算出します。
		/// </param>
		public void CalcApproxLine(D2PointD[] points)
		{
			if ((points == null) || (points.Length < 2))
			{
				// At least two points are required. A null array or one with fewer than two points
				// throws ArgumentException.
				throw new ArgumentException();
			}

			VsPointD[] p = new VsPointD[points.Length];
			for (int i = 0;	i < p.Length;	i++)
			{
				p[i] = points[i].VsPoint;
			}
			// Only the line is updated here. Segment keeps its earlier endpoints.
			VsMathDLL.VsmCalcApproxLine(p, p.Length, ref this.line);
		}
		/// <summary>
		/// 画像枠で切られた直線の線分を取得します。
		/// </summary>
		/// <param name="rect">画像枠。</param>
		/// <returns>切れた直線の線分。</returns>
		/// <remarks>直線が画像枠に切れた線をだす。</remarks>
		public D2SegmentD GetImageEdgeSegment(D2RectangleD rect)
		{
			double _a = line.A;
			double _b = line.B;
			double _c = line.C;
			D2PointD pt1 = rect.LeftTop;
			D2PointD pt2 = rect.RightBottom;
			double[] x = new double[4]; 
			double[] y = new double[4]; 

			// 直線の式から上下左右を横切る座標を求める
			x[0] = pt1.X;								// LeftTop.X
			// If b or a is 0, these divisions give Infinity or NaN, and the comparisons below then
			// fail for that edge.
			y[0] = -1 * _a / _b * x[0] - _c / _b;
			x[1] = pt2.X;								// RightBottom.X
			y[1] = -1 * _a / _b * x[1] - _c / _b;

			y[2] = pt1.Y;								// LeftTop.Y
			x[2] = -1 * _b / _a * y[2] - _c / _a;
			y[3] = pt2.Y;								// RightBottom.Y
			x[3] = -1 * _b / _a * y[3] - _c / _a;

			// (-1,-1) at both ends means no crossing was found. pt1 and pt2 are fresh objects from
			// rect, so overwriting them leaves rect unchanged.
			pt1.X = -1;
			pt1.Y = -1;
			pt2.X = -1;
			pt2.Y = -1;
			// The comparisons are strict, so a line that crosses exactly at a corner or along an
			// edge may find no pair and give the (-1,-1) result.
			if ((rect.LeftTop.Y < y[0]) && (y[0] < rect.RightBottom.Y))
			{
				// 左右の辺で交差を検出する
				if ((rect.LeftTop.Y < y[1]) && (y[1] < rect.RightBottom.Y))
				{
					pt1.X = x[0];
					pt1.Y = y[0];
					pt2.X = x[1];
					pt2.Y = y[1];
				}
					// 上下の辺で交差を検出する
				else if ((rect.LeftTop.X < x[2]) && (x[2] < rect.RightBottom.X))
				{
					pt1.X = x[0];
					pt1.Y = y[0];
					pt2.X = x[2];
					pt2.Y = y[2];
				}
					// 上下の辺で交差を検出する
				else if ((rect.LeftTop.X < x[3]) && (x[3] < rect.RightBottom.X))
				{
					pt1.X = x[0];
					pt1.Y = y[0];
					pt2.X = x[3];
					pt2.Y = y[3];
				}
			}
			else if ((rect.LeftTop.Y < y[1]) && (y[1] < rect.RightBottom.Y))
			{
				// 上下の辺で交差を検出する
				if ((rect.LeftTop.X < x[2]) && (x[2] < rect.RightBottom.X))
				{
					pt1.X = x[1];
					pt1.Y = y[1];
					pt2.X = x[2];
					pt2.Y = y[2];
				}
					// 上下の辺で交差を検出する
				else if ((rect.LeftTop.X < x[3]) && (x[3] < rect.RightBottom.X))
				{
					pt1.X = x[1];
					pt1.Y = y[1];
					pt2.X = x[3];
					pt2.Y = y[3];
				}
			}
			else if ((rect.LeftTop.X < x[2]) && (x[2] < rect.RightBottom.X) && (rect.LeftTop.X < x[3]) && (x[3] < rect.RightBottom.X))
			{
				// 上下の辺で交差を検出する
				pt1.X = x[2];
				pt1.Y = y[2];
				pt2.X = x[3];
				pt2.Y = y[3];
			}

			return new D2SegmentD(pt1, pt2);
		}
		/// <summary>
		/// ２直線の交点を計算します。
		/// </summary>
		/// <param name="line">交点を計算する直線。</param>
		/// <returns>交点の座標。</returns>
		public D2PointD CalcIntersection(D2LineD line)
		{
			VsPointD point = new VsPointD();

			// When the library reports no intersection, such as for parallel lines, a plain
			// Exception is thrown.
			if (!VsMathDLL.VsmCalc2LinesIntersection(ref this.line, ref line.line, ref point))
			{
				throw new Exception();
			}

			return new D2PointD(point);
		}
		/// <summary>
		/// 直線を指定された量だけずらします。
		/// </summary>
		/// <param name="x">直線を移動する水平方向の量。</param>
		/// <param name="y">直線を移動する垂直方向の量。</param>
		public void Move(double x, double y)
		{
			// 直線がY軸と平行になっている場合（X軸と垂直の場合）
			if (line.B == 0)
			{
				// ax+bY+c=0という直線をx=d型の直線に変換する
				double _a = (-line.C) / line.A;
				// X座標に対してdX移動させる
				_a = _a + x;
				// もう一度ax+by+c=0型に戻す
				line.C = (-_a) * line.A;
			}
			else
			{
				// ax+bY+c=0という直線をY=dx+c型の直線に変換する
				double _a = (-line.A) / line.B;
				// In slope form y = m*x + k, with m = -a/b and k = -c/b. Shifting by (dx,dy) gives
				// k' = k - m*dx + dy, and then c = -k'*b.
				double _c = (-line.C) / line.B;
				// X座標に対してdX移動させる
				_c = _c + (-(x * _a));
				// Y座標に対してdY移動させる
				_c = _c + y;
				// もう一度ax+by+c=0型に戻す
				line.C = (-_c) * line.B;
			}

			segment.Move(x, y);
		}
		/// <summary>
		/// 直線に対して垂線を引いたときの交点を取得します。
		/// </summary>
		/// <param name="point">交点を求めるための座標。</param>
		/// <returns>交点の座標。</returns>
		public D2PointD GetPointPerpendicularIntersection(D2PointD point)
		{
			VsPointD iPoint = new VsPointD();
			VsPointD lPoint = point.VsPoint;
			VsMathDLL.VsmCalcLinePointPerpendicularIntersection(ref lPoint, ref this.line, ref iPoint);
			return new D2PointD(iPoint);
		}
	}
}
