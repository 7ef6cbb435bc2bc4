using System;

namespace MiraTo.D2Figure
{
	/// <summary>
	/// ２つの座標から構成される線分を表すクラスです。
	/// </summary>
	public class D2Segment : ID2Figure, System.ICloneable
	{
		/// <summary>
		/// 座標を変更した際に発生するイベント。
		/// </summary>
		public event System.EventHandler Changed;
		D2Point start,
			end;

		/// <summary>
		/// D2Segment クラスの新しいインスタンスを初期化します。
		/// </summary>
		public D2Segment()
		{
			this.start = new D2Point();
			this.end = new D2Point();
		}
		/// <summary>
		/// D2Segment クラスの新しいインスタンスを初期化します。
		/// 指定されたインスタンスをコピーして初期化します。
		/// </summary>
		/// <param name="value">D2Segment クラスの新しいインスタンスの初期値となる D2Segment のオブジェクト。</param>
		public D2Segment(D2Segment value)
		{
			this.start = new D2Point(value.start);
			this.end = new D2Point(value.end);
		}
		/// <summary>
		/// D2Segment クラスの新しいインスタンスを初期化します。
		/// 指定された２つの座標から線分を初期化します。
		/// </summary>
		/// <param name="ptStart">両端座標の初期値となる D2Point のオブジェクト。</param>
		/// <param name="ptEnd">もう一方の座標の初期値となる D2Point のオブジェクト。</param>
		public D2Segment(D2Point ptStart, D2Point ptEnd)
		{
			this.start = new D2Point(ptStart);
			this.end = new D2Point(ptEnd);
		}

		/// <summary>
		/// 座標を取得または設定します。
		/// </summary>
		public D2Point Start
		{
			get { return start; }
			set
			{
				// The value is copied, so later changes to the caller's point do not affect this
				// segment. Changed is raised only when the new value differs.
				if (!start.Equals(value))
				{
					this.start = new D2Point(value);
					FireChanged();
				}
			}
		}
		/// <summary>
		/// 座標を取得または設定します。
		/// </summary>
		public D2Point End
		{
			get { return end; }
			set
			{
				if (!end.Equals(value))
				{
					this.end = new D2Point(value);
					FireChanged();
				}
			}
		}
		/// <summary>
		/// 縦線かどうかを取得します。
		/// </summary>
		public bool IsVertical
		{
			get { return this.start.X == this.end.X; }
		}
		/// <summary>
		/// 横線かどうかを取得します。
		/// </summary>
		public bool IsHorizontal
		{
			get { return this.start.Y == this.end.Y; }
		}
		/// <summary>
		/// 線分の中心点を取得します。
		/// </summary>
		public D2Point Center
		{
			// Integer division truncates toward zero, so the center of (0,0)-(3,5) is (1,2).
			get { return new D2Point((Start.X + End.X) / 2, (Start.Y + End.Y) / 2); }
		}
		/// <summary>
		/// 線分の長さを取得します。
		/// </summary>
		public double Length
		{
			get
			{
				VsSegmentD s = GetVsSegmentD();
				return VsMathDLL.VsmCalcSegmentLength(ref s);
			}
		}
		/// <summary>
		/// このインスタンスが指定したオブジェクトと等しいかどうかを判断します。
		/// </summary>
		/// <param name="obj">比較対象となるオブジェクト.</param>
		/// <returns>obj が null 参照の場合は false を返します。objDouble オブジェクトの値がこのインスタンスの値と等しい場合は true を返します。
		/// それ以外の場合は false を返します。</returns>
		public override bool Equals(object obj)
		{
			if ((obj == null) || !obj.GetType().Equals(this.GetType()))
			{
				return false;
			}

			D2Segment target = (D2Segment)obj;
			// Equality ignores direction, so A-B equals B-A. GetHashCode follows this rule.
			if (target.Start.Equals(this.Start) && target.End.Equals(this.end))
			{
				return true;
			}
			if (target.Start.Equals(this.End) && target.End.Equals(this.Start))
			{
				return true;
			}

			return false;
		}
		/// <summary>
		/// このインスタンスのハッシュ コードを返します。 
		/// </summary>
		/// <returns>このインスタンスのハッシュ コード。</returns>
		public override int GetHashCode()
		{
			return start.GetHashCode() ^ end.GetHashCode();
		}
		/// <summary>
		/// 線分の情報を文字列で出力します。
		/// </summary>
		/// <returns>線分をテキストで文章化したもの。</returns>
		public override string ToString()
		{
			return string.Format("{0} - {1}", this.Start, this.End);
		}
		/// <summary>
		/// このインスタンスの複製を作成します。
		/// </summary>
		/// <returns>このインスタンスの複製。</returns>
		public object Clone()
		{
			return new D2Segment(this);
		}
		/// <summary>
		/// 線分を指定の座標で形成します。
		/// </summary>
		/// <param name="ptStart">
		/// 線分の始点となる座標。 <seealso cref="MiraTo.D2Figure.D2Point"/>
		/// </param>
		/// <param name="ptEnd">
		/// 線分の終点となる座標。 <seealso cref="MiraTo.D2Figure.D2Point"/>
		/// </param>
		public void SetSegment(D2Point ptStart, D2Point ptEnd)
		{
			// Changed is always raised, even when the endpoints are the same as before.
			this.start = new D2Point(ptStart);
			this.end = new D2Point(ptEnd);
			FireChanged();
		}
		/// <summary>
		/// 指定した座標との距離を求めます。
		/// </summary>
		/// <param name="point">距離を求めるポイント。</param>
		/// <returns>線分と指定したポイントの距離。</returns>
		/// <remarks>線分内部に垂線が延びているならばそれを、無いならば近い方の端点との距離を計算します。</remarks>
		public double GetDistance(D2Point point)
		{
			VsPointD pt;
			pt.X = point.X;
			pt.Y = point.Y;
			VsSegmentD s = GetVsSegmentD();
			double distance = 0;

			// When the perpendicular foot falls outside the segment, the distance to the nearer
			// endpoint is used instead.
			if (!VsMathDLL.VsmCalcPointToSegmentDistance(ref pt, ref s, ref distance))
			{
				distance = Math.Min(VsMathDLL.VsmCalc2PointsDistance(ref pt, ref s.Point1),
					VsMathDLL.VsmCalc2PointsDistance(ref pt, ref s.Point2));
			}
			return distance;
		}
		/// <summary>
		/// 線分を指定された量だけずらします。
		/// </summary>
		/// <param name="x">線分を移動する水平方向の量。</param>
		/// <param name="y">線分を移動する垂直方向の量。</param>
		public void Move(int x, int y)
		{
			// Changed is raised after both points are moved in place.
			start.Move(x, y);
			end.Move(x, y);
			FireChanged();
		}

		private VsSegmentD GetVsSegmentD()
		{
			VsSegmentD s;
			s.Point1.X = this.start.X;
			s.Point1.Y = this.start.Y;
			s.Point2.X = this.end.X;
			s.Point2.Y = this.end.Y;
			return s;
		}
		// オブジェクトのプロパティに変更があったことを通知します。
		private void FireChanged()
		{
			if (this.Changed != null)
			{
				this.Changed(this, EventArgs.Empty);
			}
		}
	}
}
