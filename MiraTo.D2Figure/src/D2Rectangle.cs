using System;
using System.Drawing;

namespace MiraTo.D2Figure
{
	/// <summary>
	/// 整数の x、y、幅および高さによって定義される矩形を表します。
	/// </summary>
	public class D2Rectangle : ID2Figure, System.ICloneable
	{
		/// <summary>
		/// オブジェクト内において値が変更された場合に発生します。
		/// </summary>
		public event System.EventHandler Changed;
		/// <summary>
		/// VsRect is copied by value in the copy constructor, so copies share no state. Width and
		/// Height are never negative when set through SetPosition, but the X, Y, Width and Height
		/// setters accept any value and raise Changed when the value differs.
		/// </summary>
		VsRect rectangle;
		/// <summary>
		/// D2Rectangle クラスの新しいインスタンスを初期化します。
		/// </summary>
		public D2Rectangle()
		{
		}
		/// <summary>
		/// D2Rectangle クラスの新しいインスタンスを初期化します。
		/// 指定されたインスタンスをコピーして初期化します。
		/// </summary>
		/// <param name="r">D2Rectangle クラスの新しいインスタンスの初期値となる D2Rectangle のオブジェクト。</param>
		public D2Rectangle(D2Rectangle r)
		{
			// The Changed handlers are not copied, so a clone starts with no subscribers.
			this.rectangle = r.rectangle;
		}
		/// <summary>
		/// D2Rectangle クラスの新しいインスタンスを初期化します。
		/// 指定されたインスタンスをコピーして初期化します。
		/// </summary>
		/// <param name="r">D2Rectangle クラスの新しいインスタンスの初期値となる Rectangle のオブジェクト。</param>
		public D2Rectangle(Rectangle r)
		{
			this.rectangle.X = r.X;
			this.rectangle.Y = r.Y;
			this.rectangle.Width = r.Width;
			this.rectangle.Height = r.Height;
		}
		/// <summary>
		/// D2Rectangle クラスの新しいインスタンスを初期化します。
		/// 指定された２つのインスタンスの座標から矩形を初期化します。
		/// </summary>
		/// <param name="pt1">矩形の左上と右下の座標の初期値となる D2Point のオブジェクト。</param>
		/// <param name="pt2">矩形の左上と右下と異なる座標の初期値となる D2Point のオブジェクト。</param>
		public D2Rectangle(D2Point pt1, D2Point pt2)
		{
			this.SetPosition(pt1, pt2);
		}
		/// <summary>
		/// D2Rectangle クラスの新しいインスタンスを初期化します。
		/// 指定された２つの座標から矩形を初期化します。
		/// </summary>
		/// <param name="x1">矩形の左か右の座標の初期値となる Int.32 の値。</param>
		/// <param name="y1">矩形の上か下の座標の初期値となる Int.32 の値。</param>
		/// <param name="x2">矩形の左か右の残りの座標の初期値となる Int.32 の値。</param>
		/// <param name="y2">矩形の上か下の残りの座標の初期値となる Int.32 の値。</param>
		public D2Rectangle(int x1, int y1, int x2, int y2)
		{
			this.SetPosition(x1, y1, x2, y2);
		}

		/// <summary>
		/// 矩形の左上隅の x 座標を取得または設定します。
		/// </summary>
		public int X
		{
			get { return this.rectangle.X; }
			set { if (this.rectangle.X != value) { this.rectangle.X = value; FireChanged(); } }
		}
		/// <summary>
		/// 矩形の左上隅の y 座標を取得または設定します。
		/// </summary>
		public int Y
		{
			get { return this.rectangle.Y; }
			set { if (this.rectangle.Y != value) { this.rectangle.Y = value; FireChanged(); } }
		}
		/// <summary>
		/// 矩形の幅を取得または設定します。
		/// </summary>
		public int Width
		{
			get { return this.rectangle.Width; }
			set { if (this.rectangle.Width != value) { this.rectangle.Width = value; FireChanged(); } }
		}
		/// <summary>
		/// 矩形の高さを取得または設定します。
		/// </summary>
		public int Height
		{
			get { return this.rectangle.Height; }
			set { if (this.rectangle.Height != value) { this.rectangle.Height = value; FireChanged(); } }
		}
		/// <summary>
		/// 矩形の左辺の x 座標を取得します。
		/// </summary>
		public int Left
		{
			get { return this.rectangle.X; }
		}
		/// <summary>
		/// 矩形の上辺の y 座標を取得します。
		/// </summary>
		public int Top
		{
			get { return this.rectangle.Y; }
		}
		/// <summary>
		/// 矩形の右辺の x 座標を取得します。
		/// </summary>
		public int Right
		{
			// Right and Bottom are exclusive edges, X + Width. A rectangle from (2,3) to (5,7) has
			// Right 5 and Width 3.
			get { return (this.rectangle.X + this.rectangle.Width); }
		}
		/// <summary>
		/// 矩形の底辺の y 座標を取得します。
		/// </summary>
		public int Bottom
		{
			get { return (this.rectangle.Y + this.rectangle.Height); }
		}
		/// <summary>
		/// 矩形の左上隅の座標を取得します。
		/// </summary>
		public D2Point LeftTop
		{
			get { return new D2Point(this.Left, this.Top); }
		}
		/// <summary>
		/// 矩形の右上隅の座標を取得します。
		/// </summary>
		public D2Point RightTop
		{
			get { return new D2Point(this.Right, this.Top); }
		}
		/// <summary>
		/// 矩形の左下隅の座標を取得します。
		/// </summary>
		public D2Point LeftBottom
		{
			get { return new D2Point(this.Left, this.Bottom); }
		}
		/// <summary>
		/// 矩形の右下隅の座標を取得します。
		/// </summary>
		public D2Point RightBottom
		{
			get { return new D2Point(this.Right, this.Bottom); }
		}
		/// <summary>
		/// 矩形の左辺の線分を取得します。
		/// </summary>
		public D2Segment LeftSegment
		{
			get { return new D2Segment(this.LeftTop, this.LeftBottom); }
		}
		/// <summary>
		/// 矩形の上辺の線分を取得します。
		/// </summary>
		public D2Segment TopSegment
		{
			get { return new D2Segment(this.LeftTop, this.RightTop); }
		}
		/// <summary>
		/// 矩形の右辺の線分を取得します。
		/// </summary>
		public D2Segment RightSegment
		{
			get { return new D2Segment(this.RightTop, this.RightBottom); }
		}
		/// <summary>
		/// 矩形の底辺の線分を取得します。
		/// </summary>
		public D2Segment BottomSegment
		{
			get { return new D2Segment(this.LeftBottom, this.RightBottom); }
		}
		/// <summary>
		/// 矩形を取得します。
		/// </summary>
		public System.Drawing.Rectangle Rectangle
		{
			get { return new System.Drawing.Rectangle(this.X, this.Y, this.Width, this.Height); }
		}
		/// <summary>
		/// VsRectを取得します。
		/// </summary>
		public VsRect VsRect
		{
			get { return rectangle; }
		}
		/// <summary>
		/// このインスタンスが指定したオブジェクトと等しいかどうかを判断します。
		/// </summary>
		/// <param name="obj">比較対象となるオブジェクト.</param>
		/// <returns>obj が null 参照の場合は false を返します。objDouble オブジェクトの値がこのインスタンスの値と等しい場合は true を返します。
		/// それ以外の場合は false を返します。</returns>
		public override bool Equals(object obj)
		{
			if (obj is D2Rectangle)
			{
				D2Rectangle target = (D2Rectangle)obj;
				return ((this.rectangle.X == target.rectangle.X) &&
					(this.rectangle.Y == target.rectangle.Y) &&
					(this.rectangle.Width == target.rectangle.Width) &&
					(this.rectangle.Height == target.rectangle.Height));
			}
			return false;
		}
		/// <summary>
		/// このインスタンスのハッシュ コードを返します。 
		/// </summary>
		/// <returns>このインスタンスのハッシュ コード。</returns>
		public override int GetHashCode()
		{
			// The hash is based on the same values that Equals compares, so equal rectangles hash
			// alike. Do not change a rectangle while it is a key in a hash-based collection.
			return this.rectangle.X ^ (this.rectangle.Y << 8) ^ (this.rectangle.Width << 16) ^ (this.rectangle.Height << 24);
		}
		/// <summary>
		/// このインスタンスの複製を作成します。
		/// </summary>
		/// <returns>このインスタンスの複製。</returns>
		public object Clone()
		{
			return new D2Rectangle(this);
		}
		/// <summary>
		/// 矩形を指定の座標で形成します。
		/// </summary>
		/// <param name="x1">矩形の左か右の座標となる Int.32 の値。</param>
		/// <param name="y1">矩形の上か下の座標となる Int.32 の値。</param>
		/// <param name="x2">矩形の左か右の残りの座標となる Int.32 の値。</param>
		/// <param name="y2">矩形の上か下の残りの座標となる Int.32 の値。</param>
		public void SetPosition(int x1, int y1, int x2, int y2)
		{
			int x = System.Math.Min(x1, x2);
			int y = System.Math.Min(y1, y2);
			int right = System.Math.Max(x1, x2);
			int bottom = System.Math.Max(y1, y2);
			int width = right - x;
			int height = bottom - y;
			// Changed is raised only on a real change. Setting the same corners again, in either
			// order, stays silent.
			if ((rectangle.X != x) || (rectangle.Y != y) || (rectangle.Width != width) || (rectangle.Height != height))
			{
				rectangle.X = x;
				rectangle.Y = y;
				rectangle.Width = right - x;
				rectangle.Height = bottom - y;
				FireChanged();
			}
		}
		/// <summary>
		/// 矩形を２つの D2Point インスタンスの座標で形成します。
		/// </summary>
		/// <param name="pt1">矩形の左上と右下の座標。</param>
		/// <param name="pt2">矩形の左上と右下と異なる座標。</param>
		public void SetPosition(D2Point pt1, D2Point pt2)
		{
			SetPosition(pt1.X, pt1.Y, pt2.X, pt2.Y);
		}
		/// <summary>
		/// 矩形を指定された量だけずらします。
		/// </summary>
		/// <param name="x">矩形を移動する水平方向の量。</param>
		/// <param name="y">矩形を移動する垂直方向の量。</param>
		public void Move(int x, int y)
		{
			// The change event is raised only for a nonzero move, but the coordinates are always
			// updated.
			rectangle.X += x;
			rectangle.Y += y;
			if ((x != 0) || (y != 0))
			{
				FireChanged();
			}
		}
		/// <summary>
		/// 指定されたポイントが D2Rectangle 構造体内にあるかどうかを取得します。
		/// </summary>
		/// <param name="point">検査対象の D2Point 構造体。</param>
		/// <returns>このメソッドによって、指定されたポイントがこの D2Rectangle 構造体内にあると判断すると true。それ以外の場合は、false</returns>
		public bool Contains(D2Point point)
		{
			// System.Drawing.Rectangle.Contains excludes the Right and Bottom edges, so
			// Contains((5,7)) is false for the rectangle from (2,3) to (5,7).
			return (this.Rectangle.Contains(point.Point));
		}
		/// <summary>
		/// 指定されたポイントが VsRect 構造体内にあるかどうかを取得します。
		/// </summary>
		/// <param name="point">検査対象の VsPoint 構造体。</param>
		/// <returns>このメソッドによって、指定されたポイントがこの VsRect 構造体内にあると判断すると true。それ以外の場合は、false</returns>
		public bool Contains(VsPoint point)
		{
			Point pt = new Point(point.X, point.Y);
			return (this.Rectangle.Contains(pt));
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
