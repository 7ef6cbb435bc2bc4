/*
 * Image panel that lets a mouse click set a marker point in image coordinates and paints a cross
 * at that point on the memory DC. OnMouseDown converts the click from client to image coordinates,
 * stores it and invalidates the panel. DrawFigure then maps the point back through the same
 * _drawLeft/_drawTop, _drawScale and scroll values. Scroll messages force a full repaint so the
 * cross follows the image.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MiraTo.Imaging
{
	public class StagePanel : ImagePanel
	{
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Point.Empty serves as "no marker", so a marker at image 0,0 is not drawn.
		/// </summary>
		private Point _markerPoint = Point.Empty;
		private Color _makerColor = Color.FromArgb(128, 128, 128);	// Gray
		public StagePanel()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Cursor = Cursors.Cross;
			this.Name = "StagePanel";
		}
		#endregion

		public Point MarkerPoint
		{
			get { return _markerPoint; }
			set { _markerPoint = value; }
		}
		protected override void DrawFigure(IntPtr memDC, Rectangle clipRectangle)
		{
			if (_markerPoint != Point.Empty)
			{
				IntPtr intLinePen = Win32API.GDI32.CreatePen(Win32API.GDI32.PenStyles.PS_SOLID, 1, Win32API.GDI32.RGB(_makerColor.R, _makerColor.G, _makerColor.B));
				// Raster op 7 is XOR, so the cross inverts the pixels under it and stays visible
				// on any background.
				Win32API.GDI32.SetROP2(memDC, 7);	// XOR
				// The previous pen is kept so it can be put back before the created pen is
				// deleted, since GDI must not delete a pen that is still selected.
				IntPtr oldPen = Win32API.GDI32.SelectObject(memDC, intLinePen);
				int scX = RoundOffScrollUnit(AutoScrollPosition.X);
				int scY = RoundOffScrollUnit(AutoScrollPosition.Y);
				int x_bias = 0;
				int y_bias = 0;
				// When zoomed in, the cross moves half an enlarged pixel so that it sits at that
				// pixel's centre: at _drawScale 4 the bias is 2.
				if (1.0 < _drawScale)
				{
					x_bias = (int)(_drawScale / 2);
					y_bias = (int)(_drawScale / 2);
				}
				// Both strokes are 20 device pixels long and centred on the marker, so the cross
				// keeps its size at any zoom.
				int x0 = _drawLeft + (int)(_markerPoint.X * _drawScale) + scX + x_bias - 10;
				int y0 = _drawTop + (int)(_markerPoint.Y * _drawScale) + scY + y_bias;
				int x1 = _drawLeft + (int)(_markerPoint.X * _drawScale) + scX + x_bias + 10;
				int y1 = _drawTop + (int)(_markerPoint.Y * _drawScale) + scY + y_bias;
				int x2 = _drawLeft + (int)(_markerPoint.X * _drawScale) + scX + x_bias;
				int y2 = _drawTop + (int)(_markerPoint.Y * _drawScale) + scY + y_bias - 10;
				int x3 = _drawLeft + (int)(_markerPoint.X * _drawScale) + scX + x_bias;
				int y3 = _drawTop + (int)(_markerPoint.Y * _drawScale) + scY + y_bias + 10;
				Win32API.GDI32.POINT[] pt = new Win32API.GDI32.POINT[2];
				pt[0].X = x0;
				pt[0].Y = y0;
				pt[1].X = x1;
				pt[1].Y = y1;
				Win32API.GDI32.Polyline(memDC, pt, 2);
				Win32API.GDI32.POINT[] pt2 = new Win32API.GDI32.POINT[2];
				pt2[0].X = x2;
				pt2[0].Y = y2;
				pt2[1].X = x3;
				pt2[1].Y = y3;
				Win32API.GDI32.Polyline(memDC, pt2, 2);
				Win32API.GDI32.SelectObject(memDC, oldPen);
				Win32API.GDI32.DeleteObject(intLinePen);
			}
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Reverses the drawing transform: with _drawLeft 10, _drawScale 2 and no scroll, a
			// click at x 110 gives image x 50.
			int x = (int)((double)(e.X - _drawLeft) / _drawScale - RoundOffScrollUnit(AutoScrollPosition.X) / _drawScale);
			int y = (int)((double)(e.Y - _drawTop) / _drawScale - RoundOffScrollUnit(AutoScrollPosition.Y) / _drawScale);
			_markerPoint = new Point(x, y);
			Invalidate();
			base.OnMouseDown (e);
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
		}

		protected override void WndProc(ref Message m) 
		{ 
			switch(m.Msg)
			{ 
				// Scrolling invalidates the panel and its children before the base handles the
				// message, so the marker is repainted at its new position.
				case Win32API.User32.WindowMessage.WM_HSCROLL:
					Invalidate(true);
					break;

				case Win32API.User32.WindowMessage.WM_VSCROLL:
					Invalidate(true);
					break;
			} 
			base.WndProc(ref m); 
		}
	}
}
