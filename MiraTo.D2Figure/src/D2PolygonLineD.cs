/*
 * Holds an ordered list of mutable D2PointD vertices and a closed flag, and derives geometry from
 * them. Length, Area, Perimeter and CenterOfGravity copy the vertices into VsMathDLL structures
 * and leave the calculation to the native routines. The area, perimeter and centroid getters place
 * the points in a CoTaskMem buffer that is freed in a finally block. Rect, Contains, Equals and
 * GetHashCode work in managed code on the same list. AddVertex(D2PointD) stores the caller's point
 * object itself, while the copy constructor creates new point objects.
 */
using System;
using System.Collections.Generic;

using MiraTo;

namespace MiraTo.D2Figure
{
	/// <summary>
	/// 多角形クラス(double -> D2PolygonLineD)
	/// </summary>
	public class D2PolygonLineD : ID2Figure,System.ICloneable
	{
		// 線を閉じるかどうか
		private bool bClosed = false;
		// 座標
		private List<D2PointD> vertexes = new List<D2PointD>();


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public D2PolygonLineD()
		{
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="close">線を閉じるかどうか</param>
		public D2PolygonLineD(bool close)
		{
			// Sets only the closed flag. The vertex list starts empty.
			this.bClosed = close;
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="polygon"></param>
		public D2PolygonLineD(D2PolygonLineD polygon)
		{
			// Copies each point into a new object, so the copy and the original are independent.
			for (int i=0; i<polygon.vertexes.Count; i++)
				this.vertexes.Add(new D2PointD(polygon.vertexes[i].X, polygon.vertexes[i].Y));
			// The copy also takes over the closed flag, so the copy equals the source under
			// Equals.
			this.bClosed  = polygon.bClosed;
		}


		/// <summary>
		/// 線を閉じるかどうかを設定または取得します
		/// </summary>
		public bool Closed
		{
			// The flag takes part in Equals and GetHashCode. Contains always wraps from the last
			// vertex back to the first, whatever this value is.
			get { return this.bClosed; }
			set { this.bClosed = value; }
		}

		/// <summary>
		/// 始点を取得します
		/// </summary>
		public D2PointD StartPos
		{
			// With no vertices the List indexer throws ArgumentOutOfRangeException.
			get { return this.vertexes[0]; }
		}
		/// <summary>
		/// 終点を取得します
		/// </summary>
		public D2PointD EndPos
		{
			// With no vertices the index is -1, so this throws ArgumentOutOfRangeException.
			get { return this.vertexes[this.vertexes.Count-1]; }
		}
		/// <summary>
		/// 頂点数を取得します
		/// </summary>
		public int VertexCount
		{
			get { return this.vertexes.Count; }
		}
		/// <summary>
		/// 多角形の長さを取得します
		/// </summary>
		public double Length
		{
			get
			{
                // VsPolylineD takes a managed array of points, so this getter needs no unmanaged
                // buffer and no cleanup, unlike the polygon getters below.
                int len = this.vertexes.Count;
                VsPolylineD vsPolyline;
                vsPolyline.Points = new VsPointD[len];
                vsPolyline.Count = len;
                for (int i = 0; i < len; i++)
                {
                    vsPolyline.Points[i].X = this.vertexes[i].X;
                    vsPolyline.Points[i].Y = this.vertexes[i].Y;
                }
                // The native routine measures only the copied points; the Closed flag is not
                // passed to it.
                double dRetValue = VsMathDLL.VsmCalcPolylineLength(ref vsPolyline);
                return dRetValue;
			}
		}
        /// <summary>
        /// 多角形の面積を取得します
        /// </summary>
        public unsafe double Area
        {
            get
            {
                int len = this.vertexes.Count;
                System.IntPtr ptr = System.IntPtr.Zero;
                try
                {
                    // The buffer holds one VsPointD per vertex: SizeOf(VsPointD) * vertex count
                    // bytes. With no vertices this asks for zero bytes.
                    ptr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(VsPointD)) * len);

                    VsPolygonD vsPolygon;
                    unsafe
                    {
                        // Points is a raw pointer into the unmanaged buffer, so the loop below
                        // writes the coordinates straight into that memory.
                        vsPolygon.Points = (VsPointD*)ptr.ToPointer();
                    }
                    vsPolygon.Count = len;
                    for (int i = 0; i < len; i++)
                    {
                        vsPolygon.Points[i].X = this.vertexes[i].X;
                        vsPolygon.Points[i].Y = this.vertexes[i].Y;
                    }
                    // The native call must finish before the finally block frees the buffer that
                    // vsPolygon points into.
                    double dRetValue = VsMathDLL.VsmCalcPolygonArea(ref vsPolygon);
                    return dRetValue;
                }
                finally
                {
                    // If AllocCoTaskMem threw, ptr is still Zero and nothing is freed.
                    if (ptr != System.IntPtr.Zero)
                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ptr);
                }
            }
        }
        /// <summary>
        /// 多角形の周長を取得します
        /// </summary>
        public unsafe double Perimeter
        {
            get
            {
                int len = this.vertexes.Count;
                System.IntPtr ptr = System.IntPtr.Zero;
                try
                {
                    // Same buffer layout as in Area: one VsPointD per vertex in unmanaged memory.
                    ptr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(VsPointD)) * len);

                    VsPolygonD vsPolygon;
                    unsafe
                    {
                        vsPolygon.Points = (VsPointD*)ptr.ToPointer();
                    }
                    vsPolygon.Count = len;
                    for (int i = 0; i < len; i++)
                    {
                        vsPolygon.Points[i].X = this.vertexes[i].X;
                        vsPolygon.Points[i].Y = this.vertexes[i].Y;
                    }
                    // The perimeter is computed while the buffer is still allocated; the finally
                    // block then releases it.
                    double dRetValue = VsMathDLL.VsmCalcPolygonPerimeter(ref vsPolygon);
                    return dRetValue;
                }
                finally
                {
                    if (ptr != System.IntPtr.Zero)
                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ptr);
                }
            }
        }
        /// <summary>
        /// 多角形の重心を取得します
        /// </summary>
        public unsafe D2PointD CenterOfGravity
        {
            get
            {
                int len = this.vertexes.Count;
                System.IntPtr ptr = System.IntPtr.Zero;
                try
                {
                    ptr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(VsPointD)) * len);

                    VsPolygonD vsPolygon;
                    unsafe
                    {
                        vsPolygon.Points = (VsPointD*)ptr.ToPointer();
                    }
                    vsPolygon.Count = len;
                    for (int i = 0; i < len; i++)
                    {
                        vsPolygon.Points[i].X = this.vertexes[i].X;
                        vsPolygon.Points[i].Y = this.vertexes[i].Y;
                    }
                    // The native routine writes the centroid into gravity through the ref
                    // parameter.
                    VsPointD gravity = new VsPointD();
                    VsMathDLL.VsmCalcPolygonGravity(ref vsPolygon, ref gravity);
                    // A new D2PointD is built on each call, so changing the returned point does
                    // not move the polygon.
                    D2PointD retVal = new D2PointD(gravity.X, gravity.Y);
                    
                    return retVal;
                }
                finally
                {
                    // Frees the buffer on both the normal return and the exception path.
                    if (ptr != System.IntPtr.Zero)
                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ptr);
                }
            }
        }
        /// <summary>
        /// 多角形に外接する矩形を取得します
        /// </summary>
        public D2RectangleD Rect
        {
            get
            {
                // With no vertices these stay 0, and the result is a degenerate rectangle at
                // (0,0).
                double left = 0.0;
                double right = 0.0;
                double top = 0.0;
                double bottom = 0.0;
                if (this.vertexes.Count > 0)
                {
                    D2PointD pt = this.vertexes[0];
                    left = pt.X;
                    right = left;
                    top = pt.Y;
                    bottom = top;

                    for (int i = 1; i < this.vertexes.Count; i++)
                    {
                        pt = this.vertexes[i];

                        // Running minimum and maximum. For vertices (3,1), (1,4), (5,2) the loop
                        // ends with left 1, right 5, top 1 and bottom 4, so top holds the smallest
                        // Y.
                        left = (left < pt.X) ? left : pt.X;
                        right = (right > pt.X) ? right : pt.X;
                        top = (top < pt.Y) ? top : pt.Y;
                        bottom = (bottom > pt.Y) ? bottom : pt.Y;
                    }
                }

                // Built from the (min X, min Y) corner and the (max X, max Y) corner.
                return new D2RectangleD(new D2PointD(left, top), new D2PointD(right, bottom));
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
			// The is test is false for null and for other types, and both return false.
			if (obj is D2PolygonLineD)
			{
				D2PolygonLineD poly = (D2PolygonLineD)obj;
				
				if (this.bClosed != poly.bClosed)
					return false;

				// Polygons with different vertex counts never compare equal, even if they trace
				// the same shape.
				if (this.vertexes.Count != poly.vertexes.Count)
					return false;

				// Comparison is by index, so the same points in rotated or reversed order compare
				// unequal.
				for (int i=0; i<poly.vertexes.Count; i++)
				{
					// Vertices are compared by coordinates.
					if (this.vertexes[i].X != poly.vertexes[i].X || this.vertexes[i].Y != poly.vertexes[i].Y)
						return false;
				}
				
				return true;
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
			// Uses the same fields that Equals compares.
			unchecked
			{
				// Seeds the hash with the closed flag, then folds in X and then Y of each vertex
				// in order, multiplying by 31 each time. Unchecked lets the value wrap instead of
				// throwing. The vertices are mutable, so the hash changes whenever SetVertex,
				// Move, AddVertex or RemoveVertex changes them.
				int hash = this.bClosed ? 1 : 0;
				for (int i=0; i<this.vertexes.Count; i++)
					hash = (hash * 31 + this.vertexes[i].X.GetHashCode()) * 31 + this.vertexes[i].Y.GetHashCode();
				return hash;
			}
		}

		/// <summary>
		/// 自身複製オブジェクトを作成します
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// Goes through the copy constructor, so the clone gets new point objects and can be
			// changed without affecting this polygon.
			return new D2PolygonLineD(this);
		}

		/// <summary>
		/// 頂点座標の取得
		/// </summary>
		/// <param name="index">インデックス</param>
		public D2PointD GetVertex(int index)
		{
			// Returns the stored point object, so writing to its X or Y changes this polygon.
			return this.vertexes[index];
		}

		/// <summary>
		/// 頂点座標の設定
		/// </summary>
		/// <param name="index">インデックス</param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public void SetVertex(int index, double x, double y)
		{
			// An out-of-range index is silently ignored here, while GetVertex and RemoveVertex
			// throw for the same index.
			if (index < 0 || index >= vertexes.Count)
				return;

			// Changes the existing point object in place. Any other holder of that D2PointD, such
			// as a caller that passed it to AddVertex, sees the change.
			vertexes[index].X = x;
			vertexes[index].Y = y;
		}
		/// <summary>
		/// 頂点座標の設定
		/// </summary>
		/// <param name="index">インデックス</param>
		/// <param name="pt"></param>
		public void SetVertex(int index, D2PointD pt)
		{
			SetVertex(index, pt.X, pt.Y);
		}

		/// <summary>
		/// 頂点リストの消去
		/// </summary>
		public void ClearVertex()
		{
			this.vertexes.Clear();
		}
		/// <summary>
		/// 頂点の追加
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public void AddVertex(double x, double y)
		{
			// Wraps the coordinates in a new point, so this polygon alone owns that object.
			AddVertex(new D2PointD(x, y));
		}
		/// <summary>
		/// 頂点の追加
		/// </summary>
		/// <param name="pt"></param>
		public void AddVertex(D2PointD pt)
		{
			// Stores the caller's object itself rather than a copy.
			this.vertexes.Add(pt);
		}
		/// <summary>
		/// 頂点の削除
		/// </summary>
		/// <param name="index"></param>
		public void RemoveVertex(int index)
		{
			// Throws ArgumentOutOfRangeException for an invalid index, and later vertices shift
			// down by one.
			this.vertexes.RemoveAt(index);
		}

		/// <summary>
		/// オブジェクトの移動
		/// </summary>
		/// <param name="x">加算するX成分</param>
		/// <param name="y">加算するY成分</param>
		public void Move(double x, double y)
		{
			// Shifts each vertex in place through SetVertex, so shared point objects move as well.
			for (int i=0; i<this.vertexes.Count; i++)
			{
				D2PointD pos = this.vertexes[i];
				SetVertex(i, pos.X + x, pos.Y + y);
			}
		}

		/// <summary>
		/// 指定した座標が多角形に含まれるかどうかを判定する
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public bool Contains(D2PointD point)
		{
            // Tests the bounding rectangle first, then the polygon area.
            D2RectangleD rect = this.Rect;
			// A point outside the bounding rectangle is rejected before the edge loop. Whether a
			// point on the rectangle's border passes is decided by D2RectangleD.Contains.
			if (!rect.Contains(point))
				return false;
			bool inside = false;
			int n = this.vertexes.Count;
			// Even-odd ray casting. j trails i and starts at the last vertex, so the closing edge
			// from the last vertex back to the first is always tested.
			for (int i = 0, j = n - 1; i < n; j = i++)
			{
				D2PointD a = this.vertexes[i];
				D2PointD b = this.vertexes[j];
				// An edge counts only when exactly one endpoint lies above point.Y. This also
				// skips horizontal edges, so b.Y - a.Y is never zero in the division. Example: for
				// the square (0,0), (4,0), (4,4), (0,4) and the point (1,2), the edge (0,0)-(0,4)
				// crosses at x = 0, which is not greater than 1, and the edge (4,4)-(4,0) crosses
				// at x = 4, which toggles once, so the result is inside.
				if (((a.Y > point.Y) != (b.Y > point.Y)) &&
					(point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X))
					inside = !inside;
			}
			return inside;
		}
	}
}
