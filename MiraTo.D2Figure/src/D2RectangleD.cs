using System;
using System.Drawing;

namespace MiraTo.D2Figure
{
	/// <summary>
	/// double の x、y、幅および高さによって定義される矩形を表します。
	/// </summary>
	public class D2RectangleD : ID2Figure, System.ICloneable
	{
		/// <summary>
		/// オブジェクト内において値が変更された場合に発生します。
		/// </summary>
		public event System.EventHandler Changed;
		VsRectD rectangle;
		/// <summary>
		/// D2RectangleD クラスの新しいインスタンスを初期化します。
		/// </summary>
		public D2RectangleD()
		{
		}
		/// <summary>
		/// D2RectangleD クラスの新しいインスタンスを初期化します。
		/// 指定されたインスタンスをコピーして初期化します。
		/// </summary>
		/// <param name="value">D2RectangleD クラスの新しいインスタンスの初期値となる D2RectangleD のオブジェクト。</param>
		public D2RectangleD(D2RectangleD value)
		{
			// The struct is copied by value, and the Changed subscribers are not carried over.
			this.rectangle = value.rectangle;
			
		}
		/// <summary>
		/// D2RectangleD クラスの新しいインスタンスを初期化します。
		/// 指定された２つの座標から矩形を初期化します。
		/// </summary>
		/// <param name="x1">矩形の左か右の座標の初期値となる Double の値。</param>
		/// <param name="y1">矩形の上か下の座標の初期値となる Double の値。</param>
		/// <param name="x2">矩形の左か右の残りの座標の初期値となる Double の値。</param>
		/// <param name="y2">矩形の上か下の残りの座標の初期値となる Double の値。</param>
		public D2RectangleD(double x1, double y1, double x2, double y2)
		{
			this.SetPosition(x1, y1, x2, y2);
		}					
		/// <summary>
		/// D2RectangleD クラスの新しいインスタンスを初期化します。
		/// 指定された２つのインスタンスの座標から矩形を初期化します。
		/// </summary>
		/// <param name="pt1">矩形の左上と右下の座標の初期値となる D2PointD のオブジェクト。</param>
		/// <param name="pt2">矩形の左上と右下と異なる座標の初期値となる D2PointD のオブジェクト。</param>
		public D2RectangleD(D2PointD pt1, D2PointD pt2)
		{
			this.SetPosition(pt1, pt2);
		}
		/// <summary>
		/// D2RectangleD クラスの新しいインスタンスを初期化します。
		/// 指定された左上の座標とサイズから矩形を初期化します。
		/// </summary>
		public D2RectangleD(double x1, double y1, Size size)
		{
			// The size is used as given, so a negative width or height is not normalized here,
			// unlike SetPosition.
			this.rectangle.X = x1;
			this.rectangle.Y = y1;
			this.rectangle.Width = size.Width;
			this.rectangle.Height = size.Height;		
		}
		/// <summary>
		/// VsRectDを「2次元の矩形データ」にコンバートします
		/// </summary>
		/// <param name="value"></param>
		public D2RectangleD(VsRectD value)
		{
			this.rectangle = value;
		}

		/// <summary>
		/// 矩形の左上隅の x 座標を取得または設定します。
		/// </summary>
		public double X
		{
			get { return this.rectangle.X; }
			set { if (this.rectangle.X != value) { this.rectangle.X = value; FireChanged(); } }
		}
		/// <summary>
		/// 矩形の左上隅の y 座標を取得または設定します。
		/// </summary>
		public double Y
		{
			get { return this.rectangle.Y; }
			set { if (this.rectangle.Y != value) { this.rectangle.Y = value; FireChanged(); } }
		}
		/// <summary>
		/// 矩形の幅を取得または設定します。
		/// </summary>
		public double Width
		{
			get { return this.rectangle.Width; }
			set { if (this.rectangle.Width != value) { this.rectangle.Width = value; FireChanged(); } }
		}
		/// <summary>
		/// 矩形の高さを取得または設定します。
		/// </summary>
		public double Height
		{
			get { return this.rectangle.Height; }
			set { if (this.rectangle.Height != value) { this.rectangle.Height = value; FireChanged(); } }
		}
		/// <summary>
		/// 矩形の左辺の x 座標を取得します。
		/// </summary>
		public double Left
		{
			get { return this.rectangle.X; }
		}
		/// <summary>
		/// 矩形の上辺の y 座標を取得します。
		/// </summary>
		public double Top
		{
			get { return this.rectangle.Y; }
		}
		/// <summary>
		/// 矩形の右辺の x 座標を取得します。
		/// </summary>
		public double Right
		{
			get { return (this.rectangle.X + this.rectangle.Width); }
		}
		/// <summary>
		/// 矩形の底辺の y 座標を取得します。
		/// </summary>
		public double Bottom
		{
			get { return (this.rectangle.Y + this.rectangle.Height); }
		}
		/// <summary>
		/// 矩形の中心の座標を取得します。
		/// </summary>
		public D2PointD Center
		{
			get { return new D2PointD((Left + Right) / 2, (Top + Bottom) / 2); }
		}
		/// <summary>
		/// 矩形の左上隅の座標を取得します。
		/// </summary>
		public D2PointD LeftTop
		{
			get { return new D2PointD(this.Left, this.Top); }
		}
		/// <summary>
		/// 矩形の中央上辺の座標を取得します。
		/// </summary>
		public D2PointD CenterTop
		{
			get { return new D2PointD(this.Center.X, this.Top); }
		}
		/// <summary>
		/// 矩形の右上隅の座標を取得します。
		/// </summary>
		public D2PointD RightTop
		{
			get { return new D2PointD(this.Right, this.Top); }
		}
		/// <summary>
		/// 矩形の左辺の中央の座標を取得します。
		/// </summary>
		public D2PointD LeftMiddle
		{
			get { return new D2PointD(this.Left, this.Center.Y); }
		}
		/// <summary>
		/// 矩形の右辺の中央の座標を取得します。
		/// </summary>
		public D2PointD RightMiddle
		{
			get { return new D2PointD(this.Right, this.Center.Y); }
		}
		/// <summary>
		/// 矩形の左下隅の座標を取得します。
		/// </summary>
		public D2PointD LeftBottom
		{
			get { return new D2PointD(this.Left, this.Bottom); }
		}
		/// <summary>
		/// 矩形の中央下辺の座標を取得します。
		/// </summary>
		public D2PointD CenterBottom
		{
			get { return new D2PointD(this.Center.X, this.Bottom); }
		}
		/// <summary>
		/// 矩形の右下隅の座標を取得します。
		/// </summary>
		public D2PointD RightBottom
		{
			get { return new D2PointD(this.Right, this.Bottom); }
		}
		/// <summary>
		/// 矩形の左辺の線分を取得します。
		/// </summary>
		public D2SegmentD LeftSegment
		{
			get { return new D2SegmentD(this.LeftTop, this.LeftBottom); }
		}
		/// <summary>
		/// 矩形の上辺の線分を取得します。
		/// </summary>
		public D2SegmentD TopSegment
		{
			get { return new D2SegmentD(this.LeftTop, this.RightTop); }
		}
		/// <summary>
		/// 矩形の右辺の線分を取得します。
		/// </summary>
		public D2SegmentD RightSegment
		{
			get { return new D2SegmentD(this.RightTop, this.RightBottom); }
		}
		/// <summary>
		/// 矩形の底辺の線分を取得します。
		/// </summary>
		public D2SegmentD BottomSegment
		{
			get { return new D2SegmentD(this.LeftBottom, this.RightBottom); }
		}
		/// <summary>
		/// 矩形の領域を取得します。
		/// </summary>
		public double Area
		{
			get { return this.rectangle.Width * this.rectangle.Height; }
		}
		/// <summary>
		/// 矩形の周囲の長さを取得します。
		/// </summary>
		public double Perimeter
		{
			get { return (this.rectangle.Width + this.rectangle.Height) * 2; }
		}
		/// <summary>
		/// 矩形を取得します。
		/// </summary>
		public System.Drawing.Rectangle Rectangle
		{
			get
			{
				// Each field is rounded on its own, so Right may differ by 1 from HalfAdjust(X +
				// Width).
				return new System.Drawing.Rectangle((int)NumUtil.HalfAdjust(this.X),
													(int)NumUtil.HalfAdjust(this.Y),
													(int)NumUtil.HalfAdjust(this.Width),
													(int)NumUtil.HalfAdjust(this.Height));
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
			if (obj is D2RectangleD)
			{
				D2RectangleD target = (D2RectangleD)obj;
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
			return this.rectangle.X.GetHashCode() ^ (this.rectangle.Y.GetHashCode() << 7) ^
				(this.rectangle.Width.GetHashCode() << 13) ^ (this.rectangle.Height.GetHashCode() << 19);
		}
		/// <summary>
		/// このインスタンスの複製を作成します。
		/// </summary>
		/// <returns>このインスタンスの複製。</returns>
		public object Clone()
		{
			return new D2RectangleD(this);
		}
		/// <summary>
		/// 矩形を指定の座標で形成します。
		/// </summary>
		/// <param name="x1">矩形の左か右の座標となる Double の値。</param>
		/// <param name="y1">矩形の上か下の座標となる Double の値。</param>
		/// <param name="x2">矩形の左か右の別の座標となる Double の値。</param>
		/// <param name="y2">矩形の上か下の別の座標となる Double の値。</param>	
		public void SetPosition(double x1, double y1, double x2, double y2)
		{
			double x = System.Math.Min(x1, x2);
			double y = System.Math.Min(y1, y2);
			double right = System.Math.Max(x1, x2);
			double bottom = System.Math.Max(y1, y2);
			double width = right - x;
			double height = bottom - y;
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
		/// 矩形を２つの D2PointD インスタンスの座標で形成します。
		/// </summary>
		/// <param name="pt1">矩形の左上と右下の座標。</param>
		/// <param name="pt2">矩形の左上と右下と異なる座標。</param>
		public void SetPosition(D2PointD pt1, D2PointD pt2)
		{
			SetPosition(pt1.X, pt1.Y, pt2.X, pt2.Y);
		}
		/// <summary>
		/// 矩形を指定された量だけずらします。
		/// </summary>
		/// <param name="x">矩形を移動する水平方向の量。</param>
		/// <param name="y">矩形を移動する垂直方向の量。</param>
		public void Move(double x, double y)
		{
			rectangle.X += x;
			rectangle.Y += y;
			if ((x != 0) || (y != 0))
			{
				FireChanged();
			}
		}
		/// <summary>
		/// 指定されたポイントが D2RectangleD 構造体内にあるかどうかを取得します。
		/// </summary>
		/// <param name="point">検査対象の D2PointD 構造体。</param>
		/// <returns>このメソッドによって、指定されたポイントがこの D2RectangleD 構造体内にあると判断すると true。それ以外の場合は、false</returns>
		public bool Contains(D2PointD point)
		{
			// Unlike D2Rectangle, the edges count as inside, so a point at Right or Bottom is
			// contained.
			return (!(this.Left > point.X) && !(this.Right < point.X) && !(this.Top > point.Y) && !(this.Bottom < point.Y));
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
