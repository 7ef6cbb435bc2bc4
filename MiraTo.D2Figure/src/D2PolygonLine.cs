using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;//use marshal class

namespace MiraTo.D2Figure
{
	/// <summary>
	/// Represents a polygon representing an area composed of straight lines.
	/// </summary>
	public class D2PolygonLine : ID2Figure,ICloneable
	{
		/// <summary>
		/// Control information of closed polygon
		/// </summary>
		private bool bClosed = false;
		/// <summary>
		///Polygon vertex array
		/// </summary>
		private List<D2Point> vertexes = new List<D2Point>();

		public D2PolygonLine()
		{
		}

		/// <summary>
		/// Generate a polygon with the specified closed information.
		/// </summary>
		/// <param name="close">Close control information.</param>
		public D2PolygonLine(bool close) : this()
		{
			bClosed = close;
		}

		/// <summary>
		/// Generate from a VsPolygon object.
		/// In this case, the object must be closed surely.
		/// </summary>
		public unsafe D2PolygonLine(VsPolygon p) : this(true)
		{
			//Add vertices
			for(int i=0; i < p.Count; ++i) 
			{
				// Adding the vertices through AddVertex creates a new D2Point for each one.
				AddVertex( p.Points[i].X, p.Points[i].Y );
			}
		}

		/// <summary>
		/// Copy a polygon.
		/// </summary>
		/// <param name="polygon">Polygon to copy.</param>
		public D2PolygonLine(D2PolygonLine polygon) : this()
		{
            for (int i = 0; i < polygon.vertexes.Count; ++i)
            {
                // Each vertex is copied, so SetVertex or Move on the copy leaves the original
                // unchanged; Clone has this behaviour too.
                vertexes.Add(new D2Point(polygon.vertexes[i]));
            }
			bClosed = polygon.bClosed;
		}

		/// <summary>
		/// Set whether it is closed.
		/// </summary>
		public bool Closed 
		{
			get { return bClosed; }
			set { bClosed = value; }
		}
		/// <summary>
		/// Obtain the coordinates of the starting point.
		/// </summary>
		public D2Point StartPos 
		{
			// Throws when there are no vertices.
			get { return vertexes[0]; }
		}
		/// <summary>
		/// Obtain the end-point coordinates.
		/// </summary>
		public D2Point EndPos 
		{
			get { return vertexes[vertexes.Count - 1]; }
		}
		/// <summary>
		/// Obtains the number of vertices.
		/// </summary>
		public int VertexCount 
		{
			get { return vertexes.Count; }
		}

		/// <summary>
		/// Acquire the total distance length of the line segment.
		/// </summary>
		public double Length 
		{
			get 
			{
				//Convert to VsPolylineD.
				int num = vertexes.Count;
				VsPolylineD vsline;
				// The array is managed and is passed to the native call inside the struct, unlike
				// Area, Perimeter and CenterOfGravity, which copy the vertices to unmanaged
				// memory.
				vsline.Points = new VsPointD[num];
				vsline.Count = num;
				for (int i = 0; i < num; ++i)
				{
					vsline.Points[i].X = vertexes[i].X;
					vsline.Points[i].Y = vertexes[i].Y;
				}
				//Find the length.
				double length = VsMathDLL.VsmCalcPolylineLength(ref vsline);
				return length;
			}
		}

		/// <summary>
		/// found the area.
		/// </summary>
		public unsafe double Area
		{
			get
			{
				int num = vertexes.Count;
				IntPtr pi = IntPtr.Zero;
				try
				{
					//resv the area for unmanaged memory
					pi = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(VsPointD)) * num);
					//Convert to VsPolygonD.
					VsPolygonD vspoly;
					// Points is a raw pointer into the CoTaskMem block, so it must not outlive the
					// finally block.
					vspoly.Points = (VsPointD *)pi.ToPointer();
					vspoly.Count = num;
					for (int i = 0; i < num; ++i)
					{
						vspoly.Points[i].X = vertexes[i].X;
						vspoly.Points[i].Y = vertexes[i].Y;
					}
					//Find the area of the polygon.
					double area = VsMathDLL.VsmCalcPolygonArea(ref vspoly);
					return area;
				}
				finally
				{
					if (pi != IntPtr.Zero) Marshal.FreeCoTaskMem(pi);
				}
			}
		}

		/// <summary>
		/// found the perimeter.
		/// </summary>
		public unsafe double Perimeter
		{
			get
			{
				int num = vertexes.Count;
				IntPtr pi = IntPtr.Zero;
				try
				{
					//resv the area for unmanaged memory
					pi = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(VsPointD)) * num);
					//Convert to VsPolygonD.
					VsPolygonD vspoly;
					vspoly.Points = (VsPointD *)pi.ToPointer();
					vspoly.Count = num;
					for (int i = 0; i < num; ++i)
					{
						vspoly.Points[i].X = vertexes[i].X;
						vspoly.Points[i].Y = vertexes[i].Y;
					}
					//Find the perimeter of the polygon.
					double perimeter = VsMathDLL.VsmCalcPolygonPerimeter(ref vspoly);
					return perimeter;
				}
				finally
				{
					if (pi != IntPtr.Zero) Marshal.FreeCoTaskMem(pi);
				}
			}
		}

		/// <summary>
		/// Find the gravity point.
		/// </summary>
		public unsafe D2PointD CenterOfGravity
		{
			get
			{
				int num = vertexes.Count;
				IntPtr pi = IntPtr.Zero;
				try
				{
					//make memory
					pi = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(VsPointD)) * num);
					//Convert to VsPolygonD.
					VsPolygonD vsPolygon;
					vsPolygon.Points = (VsPointD *)pi.ToPointer();
					vsPolygon.Count = num;
					for (int i = 0; i < num; ++i)
					{
						vsPolygon.Points[i].X = vertexes[i].X;
						vsPolygon.Points[i].Y = vertexes[i].Y;
					}
					VsPointD vsCenter = new VsPointD();
					VsMathDLL.VsmCalcPolygonGravity(ref vsPolygon, ref vsCenter);
					D2PointD pt = new D2PointD(vsCenter.X, vsCenter.Y);
					return pt;
				}
				finally
				{
					if (pi != IntPtr.Zero) Marshal.FreeCoTaskMem(pi);
				}
			}
		}

		/// <summary>
		/// Obtain the minimum rectangle in contact with the polygon.
		/// </summary>
		public D2Rectangle Rect 
		{
			get
			{
				int x1 = 0, y1 = 0;
				int x2 = 0, y2 = 0;
				// With no vertices the rectangle is the degenerate one at (0,0).
				if( vertexes.Count > 0 ) {
					D2Point pt = vertexes[0];
					x1 = x2 = pt.X;
					y1 = y2 = pt.Y;
					for(int i = 1; i < vertexes.Count; ++i)  {
						D2Point vex = vertexes[i];
						x1 = x1 < vex.X ? x1 : vex.X;
						x2 = x2 > vex.X ? x2 : vex.X;
						y1 = y1 < vex.Y ? y1 : vex.Y;
						y2 = y2 > vex.Y ? y2 : vex.Y;
					}
				}
				return new D2Rectangle(new D2Point(x1,y1), new D2Point(x2,y2));
			}
		}

		#region implementation of ID2Figure Interface
		public override bool Equals(object obj) 
		{
			if( obj is D2PolygonLine ) {
				D2PolygonLine polygon = (D2PolygonLine)obj;
				if( this.bClosed != polygon.bClosed )
					return false;
				if( vertexes.Count != polygon.vertexes.Count)
					return false;
				for(int i = 0; i < polygon.vertexes.Count; ++i)  {
					// Vertices are compared by coordinates.
					if( !vertexes[i].Equals(polygon.vertexes[i]) )
						return false;
				}
				return true;
			}
			return false;
		}

		public override int GetHashCode() 
		{
			// Uses the same fields that Equals compares.
			int hash = bClosed ? 1 : 0;
			for(int i = 0; i < vertexes.Count; ++i)
				hash = hash * 31 + vertexes[i].GetHashCode();
			return hash;
		}

		public object Clone()
		{
			return new D2PolygonLine(this);
		}
		#endregion




		#region Relating to the acquisition and setting of the vertex (the specified vertex)
		/// <summary>
		/// Get the position of the specified vertex.
		/// </summary>
		/// <param name="index">Vertex index</param>
		/// <returns>Vertex position</returns>
		public D2Point GetVertex(int index) 
		{
			return vertexes[index];
		}

		/// <summary>
		/// Set the vertex of the specified index.
		/// </summary>
		/// <param name="index">Vertex index.</param>
		/// <param name="x">Vertex x-coordinate.</param>
		/// <param name="y">Vertex y-coordinate.</param>
		public void SetVertex(int index, int x, int y) 
		{
			// An index out of range is silently ignored, unlike GetVertex and RemoveVertex, which
			// throw.
			if( index >= 0 && index < vertexes.Count ) {
				// The D2Point is changed in place, so any other polygon or caller that holds the
				// same instance sees the change.
				vertexes[index].X = x;
				vertexes[index].Y = y;
			}
		}

		/// <summary>
		/// Set the vertex of the specified index.
		/// </summary>
		/// <param name="index">Vertex index.</param>
		/// <param name="pt">Vertex coordinate</param>
		public void SetVertex(int index, D2Point pt) 
		{
			SetVertex(index, pt.X, pt.Y);
		}

		/// <summary>
		/// Delete all the vertices.
		/// </summary>
		public void ClearVertex() 
		{
			vertexes.Clear();
		}

		/// <summary>
		/// Add a vertex.
		/// </summary>
		/// <param name="x">Vertex x-coordinate.</param>
		/// <param name="y">Vertex y-coordinate.</param>
		public void AddVertex(int x, int y) 
		{
			AddVertex(new D2Point(x,y));
		}

		/// <summary>
		/// Add a vertex.
		/// </summary>
		/// <param name="pt">Vertex coordinate</param>
		public void AddVertex(D2Point pt) 
		{
			vertexes.Add(pt);
		}

		/// <summary>
		/// Delete the specified vertex.
		/// </summary>
		/// <param name="index">Vertex index</param>
		public void RemoveVertex(int index) 
		{
			vertexes.RemoveAt(index);
		}

		/// <summary>
		/// Move the polygon for the quantity specified with x and y.
		/// </summary>
		/// <param name="x">Movement amount of X axis</param>
		/// <param name="y">Movement amount of Y axis</param>
		public void Move(int x, int y)
		{
			for(int i = 0; i < vertexes.Count; ++i) 
			{
				D2Point vertex = vertexes[i];
				// Because SetVertex writes into the shared D2Point, a vertex instance that appears
				// twice in the list is moved twice.
				SetVertex(i,vertex.X + x, vertex.Y + y);
			}
		}

		/// <summary>
		/// Returns a value that judges whether the specified point is included in the rectangle enclosing this polygon.
		/// </summary>
		/// <param name="point">Specify a point</param>
		/// <returns>Judgment result</returns>
		public bool Contains(D2Point point)
		{
			// This tests against the bounding rectangle only, so points outside the polygon but
			// inside its bounds return true.
			D2Rectangle r = this.Rect;
			return r.Contains(point);
		}
		#endregion
	}
}
