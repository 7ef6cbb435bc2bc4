/*
 * Lets the user draw one line on an image and shows it over the picture, optionally snapping each
 * end to a point found by an image search near the cursor. The first mouse click starts a line,
 * mouse moves update its end, and a second click fixes it; `_isDrawing` holds that state and also
 * gates the timer and what `DrawFigure` paints. `DrawFigure` maps the stored image coordinates to
 * client pixels using the inherited scale, offset and scroll values. It draws the line with a
 * perpendicular tick of `AdditionalLineLength` each side of both ends, plus a snap cross while
 * idle. While drawing, a timer scrolls the view when the cursor leaves the client area.
 */
namespace eTiling
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using MiraTo;
	using MiraTo.Imaging;

	/// <summary>
	/// キャリブレーション用イメージパネルクラス        
	/// <para>線ＲＯＩの描画に使用される</para>
	/// </summary>
	public class CalibrationPanel : ImagePanel
	{
		#region クラス固有のメンバ
		private System.ComponentModel.Container components;
		/// <summary>
		/// Runs only between the starting and finishing clicks; each tick may scroll the view
		/// toward the cursor.
		/// </summary>
		private System.Windows.Forms.Timer timerScroll;

		/// <summary>
		/// ROIを描画中かどうか        
		/// </summary>
		private bool _isDrawing;
		/// <summary>
		/// スナップするかどうか        
		/// </summary>
		private bool _bSnap = true;
		/// <summary>
		/// クロスドロスの座標位置        
		/// </summary>
		private Point _crossPoint = Point.Empty;
		/// <summary>
		/// 線の開始座標        
		/// </summary>
		private Point _lineRoiStartPt = Point.Empty;
		/// <summary>
		/// 線の終了座標        
		/// </summary>
		private Point _lineRoiEndPt = Point.Empty;
		/// <summary>
		/// 描画する線の色        
		/// </summary>
		private Color _lineRoiColor = Color.Black;
		/// <summary>
		/// 線の追加の長さ        
		/// </summary>
		private int _additionalLineLength = 50;
		#endregion  //クラス固有のメンバ


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CalibrationPanel()
		{
			// この呼び出しはデザイナ用です。
			InitializeComponent();

			//スクロール用タイマーの設定
			timerScroll = new Timer();
			// The auto-scroll check runs every 50 ms, about 20 times a second.
			timerScroll.Interval = 50;
			timerScroll.Tick += new EventHandler(this.timerScroll_Tick);

			// (-1,-1) marks an unset point; `DrawFigure` skips the line while any coordinate of
			// either end is -1.
			_lineRoiEndPt = new Point(-1, -1);
			_lineRoiStartPt = new Point(-1, -1);
		}

		/// <summary>
		/// 使用されているリソースに、後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The timer is created by this panel, so it is released here together with the
			// designer container.
			if (disposing)
			{
				timerScroll.Dispose();
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。
		/// </summary>
		private void InitializeComponent()
		{
			this.Cursor = Cursors.Cross;
			this.Name = "CalibrationPanel";
		}
		#endregion

		#region クラス固有の処理
		#region プロパティ
		/// <summary>
		/// オートスナップの設定
		/// </summary>
		public bool AutoSnap
		{
			get { return _bSnap; }
			set { _bSnap = value; }
		}
		/// <summary>
		/// 追加の線の長さの設定
		/// </summary>
		public int AdditionalLineLength
		{
			get { return _additionalLineLength; }
			set { _additionalLineLength = value; }
		}
		/// <summary>
		/// 線の色の設定
		/// </summary>
		public Color LineRoiColor
		{
			get { return _lineRoiColor; }
			set { _lineRoiColor = value; }
		}
		/// <summary>
		/// 線の開始座標の取得
		/// </summary>
		public Point StartPoint
		{
			// Image coordinates of the line start; (-1,-1) until the first click.
			get { return _lineRoiStartPt; }
		}
		/// <summary>
		/// 線の終了座標の取得
		/// </summary>
		public Point EndPoint
		{
			// Image coordinates of the line end; (-1,-1) after a starting click until the mouse
			// moves.
			get { return _lineRoiEndPt; }
		}
		#endregion	//プロパティ

		/// <summary>
		/// 各要素（線、スナップ用の十字）を描画
		/// </summary>
		/// <param name="memDC">メモリデバイスコンテキスト</param>
		/// <param name="clipRectangle">クリッピングフレーム</param>
		protected override void DrawFigure(IntPtr memDC, Rectangle clipRectangle)
		{
			//初期図形描画
			if (_lineRoiStartPt.X != -1 && _lineRoiEndPt.X != -1 &&
				_lineRoiStartPt.Y != -1 && _lineRoiEndPt.Y != -1)
			{
				// The pen is made for this paint only; it is swapped back out and deleted at the
				// end of the block.
				IntPtr hPen = Win32API.GDI32.CreatePen(Win32API.GDI32.PenStyles.PS_SOLID, 1, Win32API.GDI32.RGB(_lineRoiColor.R, _lineRoiColor.G, _lineRoiColor.B));
				Win32API.GDI32.SetROP2(memDC, Win32API.GDI32.ROPCodes.R2_COPYPEN);
				IntPtr hPenOld = Win32API.GDI32.SelectObject(memDC, hPen);

				//自動スクロールの位置取得
				int nScrollLeft = this.RoundOffScrollUnit(base.AutoScrollPosition.X);
				// WinForms reports `AutoScrollPosition` as zero or negative when scrolled, so
				// adding it shifts the drawing left and up with the content.
				int nScrollTop = this.RoundOffScrollUnit(base.AutoScrollPosition.Y);

				int nAdjustScale = 0;
				int nAdjustScroll = 0;

				//拡大してるとき（デバイス座標からクライアント座標の変換）
				if (1.0 < _drawScale)
				{
					// Centres the line in the magnified pixel block: at scale 4 both axes gain 2;
					// at scale 1.5 the cast gives 0.
					nAdjustScale = (int)(_drawScale / 2);
					nAdjustScroll = (int)(_drawScale / 2);
				}

				//開始座標
				int nX1 = (int)(_lineRoiStartPt.X * _drawScale) + _drawLeft + nScrollLeft + nAdjustScale;
				// Example: start (10,20), scale 2, `_drawLeft` 5, `_drawTop` 0, no scroll gives
				// client (20+5+1, 40+0+1) = (26,41).
				int nY1 = (int)(_lineRoiStartPt.Y * _drawScale) + _drawTop + nScrollTop + nAdjustScroll;

				//終了座標
				int nX2 = (int)(_lineRoiEndPt.X * _drawScale) + _drawLeft + nScrollLeft + nAdjustScale;
				int nY2 = (int)(_lineRoiEndPt.Y * _drawScale) + _drawTop + nScrollTop + nAdjustScroll;


				//線を描く
				Win32API.GDI32.POINT[] points1 = new Win32API.GDI32.POINT[2];
				points1[0].X = nX1;
				points1[0].Y = nY1;
				points1[1].X = nX2;
				points1[1].Y = nY2;
				// Main line between the two mapped ends, in client pixels.
				Win32API.GDI32.Polyline(memDC, points1, 2);

				//中心の線
				double nLineLength = _additionalLineLength;
				double x1 = nX1;
				double y1 = nY1;
				double x2 = nX1;
				double y2 = nY1;

				double x3 = nX2;
				double y3 = nY2;
				double x4 = nX2;
				double y4 = nY2;
				// For a non-horizontal line, (1, 1/k) points perpendicular to it and nA is that
				// vector's length, so each tick spans `nLineLength` each side. Example: ends (0,0)
				// and (100,100) with length 50 give k = -1, nA = 1.414 and a tick from (35,-35) to
				// (-35,35). A vertical line makes k infinite, so nA = 1 and the ticks come out
				// horizontal.
				if (nY2 != nY1)
				{
					double k = -(double)(nY2 - nY1) / (double)(nX2 - nX1);
					double nA = Math.Sqrt(1 + 1 / (k * k));
					x1 = nX1 + (nLineLength / nA);
					y1 = nY1 + (nLineLength / nA) * (1 / k);
					x2 = nX1 - (nLineLength / nA);
					y2 = nY1 - (nLineLength / nA) * (1 / k);

					x3 = nX2 + (nLineLength / nA);
					y3 = nY2 + (nLineLength / nA) * (1 / k);
					x4 = nX2 - (nLineLength / nA);
					y4 = nY2 - (nLineLength / nA) * (1 / k);
				}
				else
				{
					// A horizontal line, or two equal ends, would divide by k = 0 above; its ticks
					// are simply vertical.
					x1 = nX1;
					y1 = nY1 + nLineLength;
					x2 = nX1;
					y2 = nY1 - nLineLength;

					x3 = nX2;
					y3 = nY2 + nLineLength;
					x4 = nX2;
					y4 = nY2 - nLineLength;
				}


				Win32API.GDI32.POINT[] points2 = new Win32API.GDI32.POINT[2];
				// The casts truncate toward zero when turning the tick ends into GDI points.
				points2[0].X = (int)x1;
				points2[0].Y = (int)y1;
				points2[1].X = (int)x2;
				points2[1].Y = (int)y2;
				Win32API.GDI32.Polyline(memDC, points2, 2);

				points2[0].X = (int)x3;
				points2[0].Y = (int)y3;
				points2[1].X = (int)x4;
				points2[1].Y = (int)y4;
				Win32API.GDI32.Polyline(memDC, points2, 2);

				// The old pen goes back into the DC before the new one is deleted, since a
				// selected pen must not be deleted.
				Win32API.GDI32.SelectObject(memDC, hPenOld);
				Win32API.GDI32.DeleteObject(hPen);
			}
			// スナップ描画
			if (_bSnap == true && _isDrawing == false)
			{
				IntPtr hPen = Win32API.GDI32.CreatePen(Win32API.GDI32.PenStyles.PS_SOLID, 1, Win32API.GDI32.RGB(_lineRoiColor.R, _lineRoiColor.G, _lineRoiColor.B));
				Win32API.GDI32.SetROP2(memDC, Win32API.GDI32.ROPCodes.R2_COPYPEN);
				IntPtr hPenOld = Win32API.GDI32.SelectObject(memDC, hPen);

				//自動スクロールの位置取得
				int nScrollLeft = this.RoundOffScrollUnit(base.AutoScrollPosition.X);
				int nScrollTop = this.RoundOffScrollUnit(base.AutoScrollPosition.Y);

				int nAdjustScale = 0;
				int nAdjustScroll = 0;

				//拡大してるとき（デバイス座標からクライアント座標の変換）
				if (1.0 < _drawScale)
				{
					nAdjustScale = (int)(_drawScale / 2);
					nAdjustScroll = (int)(_drawScale / 2);
				}

				//水平の線
				int nX1 = (int)(_crossPoint.X * _drawScale) + _drawLeft + nScrollLeft + nAdjustScale - 10;
				// The cross arms reach 10 client pixels from the mapped point at every zoom level.
				int nY1 = (int)(_crossPoint.Y * _drawScale) + _drawTop + nScrollTop + nAdjustScroll;

				int nX3 = (int)(_crossPoint.X * _drawScale) + _drawLeft + nScrollLeft + nAdjustScale + 10;
				int nY3 = (int)(_crossPoint.Y * _drawScale) + _drawTop + nScrollTop + nAdjustScroll;

				//垂直の線
				int nX5 = (int)(_crossPoint.X * _drawScale) + _drawLeft + nScrollLeft + nAdjustScale;
				int nY5 = (int)(_crossPoint.Y * _drawScale) + _drawTop + nScrollTop + nAdjustScroll - 10;

				int nX6 = (int)(_crossPoint.X * _drawScale) + _drawLeft + nScrollLeft + nAdjustScale;
				int nY6 = (int)(_crossPoint.Y * _drawScale) + _drawTop + nScrollTop + nAdjustScroll + 10;

				//線を描く
				Win32API.GDI32.POINT[] points1 = new Win32API.GDI32.POINT[2];
				points1[0].X = nX1;
				points1[0].Y = nY1;
				points1[1].X = nX3;
				points1[1].Y = nY3;
				Win32API.GDI32.Polyline(memDC, points1, 2);

				//線を描く
				Win32API.GDI32.POINT[] points2 = new Win32API.GDI32.POINT[2];
				points2[0].X = nX5;
				points2[0].Y = nY5;
				points2[1].X = nX6;
				points2[1].Y = nY6;
				Win32API.GDI32.Polyline(memDC, points2, 2);

				Win32API.GDI32.SelectObject(memDC, hPenOld);
				Win32API.GDI32.DeleteObject(hPen);
			}
		}

		/// <summary>
		/// スクロールタイマー
		/// </summary>
		private void timerScroll_Tick(object sender, System.EventArgs e)
		{
			// Acts only while a line is being drawn and `AutoZoom` equals 0.
			if (_isDrawing == true && AutoZoom == 0)
			{
				Point pt = this.PointToClient(Cursor.Position);
				// Cursor position relative to the image origin, compared below against the client
				// size.
				int nX = pt.X - _drawLeft;
				int nY = pt.Y - _drawTop;

				//スクロールの位置取得
				int nScrollLeft = -base.AutoScrollPosition.X;
				int nScrollTop = -base.AutoScrollPosition.Y;
				if (this.ClientRectangle.Width < nX)
				{
					int nScrollX = 0;
					if (1.0 < _drawScale)
					{
						// When magnified, the step is rounded up to whole image pixels: at scale 4
						// an overshoot of 10 gives (int)2.5 + 1 = 3 pixels, so the view scrolls
						// 12.
						nScrollX = (int)((nX - this.ClientRectangle.Width) / _drawScale) + 1;
						nScrollX = (int)(nScrollX * _drawScale);
					}
					else
					{
						nScrollX = nX - this.ClientRectangle.Width;
					}

					Point ptScroll = new Point(0, 0);
					ptScroll.X = nScrollLeft + nScrollX;
					ptScroll.Y = nScrollTop;
					this.AutoScrollPosition = ptScroll;
				}
				else if (nX < 0)
				{
					Point ptScroll = new Point(0, 0);
					int nScrollX = 0;
					if (1.0 < _drawScale)
					{
						// Example at scale 4 with nX = -6: -6/4 = -1.5 truncates to -1, negated
						// and incremented to 2, so the view scrolls 8 left.
						nScrollX = -(int)(nX / _drawScale) + 1;
						nScrollX = (int)(nScrollX * _drawScale);
					}
					else
					{
						nScrollX = -nX;
					}
					ptScroll.X = nScrollLeft - nScrollX;
					ptScroll.Y = nScrollTop;
					this.AutoScrollPosition = ptScroll;
				}

				// The vertical direction follows the same rules as the horizontal one, using the
				// height and nY.
				if (this.ClientRectangle.Height < nY)
				{
					int nScrollY = 0;
					if (1.0 < _drawScale)
					{
						nScrollY = (int)((nY - this.ClientRectangle.Height) / _drawScale) + 1;
						nScrollY = (int)(nScrollY * _drawScale);
					}
					else
					{
						nScrollY = nY - this.ClientRectangle.Height;
					}

					Point ptScroll = new Point(0, 0);
					ptScroll.X = nScrollLeft;
					ptScroll.Y = nScrollTop + nScrollY;
					this.AutoScrollPosition = ptScroll;
				}
				else if (nY < 0)
				{
					Point ptScroll = new Point(0, 0);
					int nScrollY = 0;
					if (1.0 < _drawScale)
					{
						nScrollY = -(int)(nY / _drawScale) + 1;
						nScrollY = (int)(nScrollY * _drawScale);
					}
					else
					{
						nScrollY = -nY;
					}
					ptScroll.X = nScrollLeft;
					ptScroll.Y = nScrollTop - nScrollY;
					this.AutoScrollPosition = ptScroll;
				}
				// Repaints on every active tick so the line follows the new scroll position.
				this.Invalidate();
			}
		}


		/// <summary>
		/// マウスリーブのイベントをオーバーライド
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			// Passes straight through; leaving the panel does not end drawing.
			base.OnMouseLeave(e);
		}
		/// <summary>
		/// マウスダウンのイベントをオーバーライド
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Each click toggles drawing; mouse up is ignored, so a line is fixed by the second
			// click, not by releasing the button.
			if (_isDrawing == false)
			{
				// Client to image conversion: e.X 45, `_drawLeft` 5, scale 2, no scroll gives 20;
				// subtracting the negative scroll adds the scrolled amount.
				int nX = (int)((e.X - _drawLeft) / _drawScale - this.RoundOffScrollUnit(base.AutoScrollPosition.X) / _drawScale);
				int nY = (int)((e.Y - _drawTop) / _drawScale - this.RoundOffScrollUnit(base.AutoScrollPosition.Y) / _drawScale);
				// オートスナップ
				if (_bSnap == true)
				{
					// With snapping, the start is the cross point from the last mouse move; the
					// computed nX and nY go unused.
					_lineRoiStartPt = _crossPoint;
				}
				else
				{
					_lineRoiStartPt = new Point(nX, nY);
				}
				// Clearing the end hides the previous line until the mouse next moves.
				_lineRoiEndPt = new Point(-1, -1);
				_isDrawing = true;
				timerScroll.Start();
			}
			else
			{
				// The end stays where the last mouse move put it; this click's position is not
				// used.
				_isDrawing = false;
				timerScroll.Stop();
			}
			this.Invalidate();
			base.OnMouseDown(e);
		}
		/// <summary>
		/// マウスムーブのイベントをオーバーライド
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (_isDrawing == true)
			{
				int nX = (int)((e.X - _drawLeft) / _drawScale - this.RoundOffScrollUnit(base.AutoScrollPosition.X) / _drawScale);
				int nY = (int)((e.Y - _drawTop) / _drawScale - this.RoundOffScrollUnit(base.AutoScrollPosition.Y) / _drawScale);
				// スナップ
				if (_bSnap == true)
				{
					_lineRoiEndPt = _crossPoint;
				}
				else
				{
					_lineRoiEndPt = new Point(nX, nY);
				}
				this.Invalidate();
			}

			// The snap search runs on every move, drawing or not, and after the end point was set
			// above. As a result, a snapped end takes the cross point from the previous move.
			if (_bSnap == true)
			{
				int nX = (int)((e.X - _drawLeft) / _drawScale - this.RoundOffScrollUnit(base.AutoScrollPosition.X) / _drawScale);
				int nY = (int)((e.Y - _drawTop) / _drawScale - this.RoundOffScrollUnit(base.AutoScrollPosition.Y) / _drawScale);

				// 白線の中心線を検索
				JaldanixPointF pfRet;
				JaldanixPoint ptFind;
				ptFind.X = nX;
				ptFind.Y = nY;
				double nRetAngle;
				// The search starts at the cursor's image coordinates; its floating result is
				// truncated to become the new cross point.
				JaldanixProcessing.JaldanixSearchEdgePointInclination(pImageData, ref ptFind, 20, 50, out pfRet, out nRetAngle, 0);
				_crossPoint = new Point((int)pfRet.X, (int)pfRet.Y);
				this.Invalidate();
			}

			base.OnMouseMove(e);
		}
		/// <summary>
		/// マウスアップのイベントをオーバーライド
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Passes straight through; see the click toggle in `OnMouseDown`.
			base.OnMouseUp(e);
		}
		#endregion	//クラス固有の処理


		#region Operation strategy override
		/// <summary>
		/// Override window Proc
		/// </summary>
		/// <param name="m"></param>
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			switch (m.Msg)
			{
				// Scroll bar messages repaint the panel and its children so the overlay is redrawn
				// at the new offset; the default handling still runs afterwards.
				case 0x114:     //WM_HSCROLL
					Invalidate(true);
					break;

				case 0x115:     //WM_VSCROLL
					Invalidate(true);
					break;
			}
			base.WndProc(ref m);
		}
		#endregion
	}
}
