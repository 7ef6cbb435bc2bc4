/*
 * Shows a set of positioned DIB images in one scrollable, zoomable control, together with an
 * optional foreground image, frames, a scale and vector figures. UpdateFrame unions the image
 * offsets into bounds in image coordinates and derives the zoomed content size, and
 * LayoutScrollBar turns that size into scroll bar visibility and ranges. ScreenPosToImagePos and
 * ImagePosToScreenPos convert between the two spaces using zoom, centering and the scroll values.
 * OnPaint passes the device context to DrawImage, which composes background and images into an
 * off-screen GDI bitmap and reuses a cached composite when the drawing description is unchanged.
 * It then overlays frames, scale, foreground image and figures. Mouse handlers pick the topmost
 * image under the cursor, drag selected images (optionally with the images that follow them) and
 * report through events.
 */
namespace MiraTo.Imaging
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;

	/// <summary>
	/// 複数の画像を扱うPanelクラス
	/// </summary>
	public class MultiImagePanel : UserControl
	{
		#region 変数
		/// <summary>
		/// 必要なデザイナ変数。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Scroll bars are positioned and shown by LayoutScrollBar; their Value is the scroll
		/// offset in zoomed screen pixels.
		/// </summary>
		private HScrollBar sbHorz;
		private VScrollBar sbVert;
		/// <summary>
		/// Fills the bottom-right corner between the two scroll bars; LayoutScrollBar shows it only
		/// when both bars are visible.
		/// </summary>
		private Panel spacer = new Panel();
		/// <summary>
		/// Size of the whole image area after zoom, in screen pixels; LayoutScrollBar compares it
		/// with the control size to decide which scroll bars appear.
		/// </summary>
		private Size zoomImageSize = Size.Empty;
		/// <summary>
		/// 表示倍率
		/// </summary>
		private double _zoom;
		/// <summary>
		/// Index of the image last chosen through SelectOneImage, AddDibImage or OnMouseUp; -1
		/// after DeleteImage and Clear. OnMouseDown reads it to keep an existing selection.
		/// </summary>
		private int _lastSelectedIndex = -1;
		protected ImageCollection _dibImages;
		private Color _floatingColor = Color.Red;
		private Color _baseColor = System.Drawing.Color.LightGreen;
		private ICustomThumbDibImage _foreDib;
		/// <summary>
		/// Grab point inside the selected image, in image pixels, recorded on mouse down so that
		/// OnMouseMove keeps that point under the cursor.
		/// </summary>
		private Point _imageInnerOffset = new Point();
		private ScaleAppearance _scaleAppearance = new ScaleAppearance(100);
		private double _sourceImageCalibration = 1.0;
		private bool imagesVisible = true;
		/// <summary>
		/// Set once a drag has really moved an image; while set, DrawImage suppresses the floating
		/// and base frames.
		/// </summary>
		private bool _isDragged;
		/// <summary>
		/// True between mouse down and mouse up; DrawImage then draws images at alpha 128 instead
		/// of 255.
		/// </summary>
		private bool _isClicked;
		/// <summary>
		/// _left, _top, _right and _bottom hold the union of all image rectangles in image
		/// coordinates, recomputed by UpdateFrame.
		/// </summary>
		private int _left;
		private int _top;
		private int _right;
		private int _bottom;
		private bool _visibleScale;
		private bool _autoZoom;
		/// <summary>
		/// Extra factor used only by DrawScale: scale lengths are divided by it and the scale
		/// drawing zoom is multiplied by it.
		/// </summary>
		private double _scaleZoom = 1.0;
		/// <summary>
		/// Right and bottom image edges from GetImageBounds, capped at _right and _bottom;
		/// DrawScale uses them for the scale length.
		/// </summary>
		private int _imageRight;
		private int _imageBottom;
		private bool _visibleRoi = true;
		private List<eTiling.D2DrawFigure.ID2DrawFigure> d2Figures = new List<eTiling.D2DrawFigure.ID2DrawFigure>();
		/// <summary>
		/// Cached composite of background and images from the last full redraw; DrawImage copies it
		/// instead of redrawing when the drawing description is unchanged.
		/// </summary>
		private IntPtr imagesDrawingScreanBmp = IntPtr.Zero;
		/// <summary>
		/// Passed as the sender of OnImageMouseUp: the index of the first selected image (or -1)
		/// and whether the move applied to the group (Shift not held).
		/// </summary>
		public struct MultiImageSender
		{
			public int selectedIndex;
			public bool moveGroup;
		}
		/// <summary>
		/// Snapshot bitmap from MakeSnapshotBackgroundImage; while set, DrawImage copies it as the
		/// background instead of filling with the control-dark color.
		/// </summary>
		private IntPtr backgroundImage = IntPtr.Zero;
		private bool _bEnableMouseMove;
		private bool _bEnableMouseUp;
		private bool transparentOverlap;
		private bool visibleFloatingFrame = true;
		private bool visibleBaseFrame = true;
		#endregion

		#region コンストラクタ
		/// <summary>
		///
		/// </summary>
		public MultiImagePanel()
		{
			// このクラスはUserControlオブジェクトから派生しています。
			InitializeComponent();
			// The initial zoom is 1.0, so one image pixel maps to one screen pixel until Zoom or
			// auto zoom changes it.
			this._zoom = 1.0;
			this.AutoScroll = false;

			// Panelの追加
			this.Controls.Add(this.spacer);

			// With no images the bounds equal the control area; UpdateFrame sets the same defaults
			// before GetImageBounds overwrites them.
			this._left = 0;
			this._top = 0;
			this._right = this.Width;
			this._bottom = this.Height;
			this._dibImages = new ImageCollection();

			this._bEnableMouseMove = true;
			this._bEnableMouseUp = true;
		}
		#endregion

		#region Dispose
		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The cached composite and the background snapshot are GDI handles, so they are
			// released whether or not disposing is true.
			if ( imagesDrawingScreanBmp != IntPtr.Zero )
			{
				_ = Win32API.GDI32.DeleteObject( imagesDrawingScreanBmp );
				imagesDrawingScreanBmp = IntPtr.Zero;
			}

			if ( backgroundImage != IntPtr.Zero )
			{
				ReleaseBackgroundImage();
			}

			// The shared ETImageData reused by DrawOneImage for every image is disposed here as
			// well.
			if ( etImageData != null )
			{
				etImageData.Dispose();
				etImageData = null;
			}

			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナサポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.sbHorz = new HScrollBar();
			this.sbVert = new VScrollBar();
			this.SuspendLayout();
			//
			// sbHorz
			//
			this.sbHorz.Location = new Point(141, 388);
			this.sbHorz.Name = "sbHorz";
			this.sbHorz.Size = new Size(80, 17);
			this.sbHorz.TabIndex = 0;
			this.sbHorz.ValueChanged += new EventHandler(this.sb_ValueChanged);
			//
			// sbVert
			//
			this.sbVert.Location = new Point(334, 230);
			this.sbVert.Name = "sbVert";
			this.sbVert.Size = new Size(17, 80);
			this.sbVert.TabIndex = 1;
			this.sbVert.ValueChanged += new EventHandler(this.sb_ValueChanged);
			//
			// MultiImagePanel
			//
			this.Controls.Add(this.sbVert);
			this.Controls.Add(this.sbHorz);
			this.Name = "MultiImagePanel";
			this.Size = new Size(560, 480);
			this.Resize += new EventHandler(this.MultiImagePanel_Resize);
			this.ResumeLayout(false);

		}
		#endregion

		#region プロパティ
		/// <summary>
		/// MouseUpイベントの排他制御
		/// </summary>
		public bool EnableMouseUp
		{
			// When false, OnMouseUp skips selection reporting and UpdateFrame and raises only
			// OnImageMouseUpAfter.
			get { return this._bEnableMouseUp; }
			set { this._bEnableMouseUp = value; }
		}

		/// <summary>
		/// MouseMovelイベントの排他制御
		/// </summary>
		public bool EnableMouseMove
		{
			// When false, OnMouseMove returns right after the base call, so neither dragging nor
			// OnImageMouseMove happens.
			get { return this._bEnableMouseMove; }
			set { this._bEnableMouseMove = value; }
		}

		/// <summary>
		/// 目盛の表示情報
		/// </summary>
		public ScaleAppearance ScaleAppear
		{
			set
			{
				this._scaleAppearance = value;
			}
			get
			{
				return this._scaleAppearance;
			}
		}

		public bool ImagesVisible
		{
			get
			{
				// When false, DrawImage draws only the background and figures: no images, frames,
				// scale or foreground image.
				return imagesVisible;
			}
			set
			{
				imagesVisible = value;
			}
		}

		/// <summary>
		/// 目盛の表示
		/// </summary>
		public bool VisibleScale
		{
			get
			{
				return this._visibleScale;
			}
			set
			{
				this._visibleScale = value;
			}
		}

		public double SourceImageCalibration
		{
			get
			{
				// Passed to ScaleAppearancePainter by DrawScale as the source calibration factor.
				return _sourceImageCalibration;
			}
			set
			{
				_sourceImageCalibration = value;
			}
		}

		public System.Drawing.Color FloatingColor
		{
			get
			{
				return this._floatingColor;
			}
			set
			{
				this._floatingColor = value;
			}
		}

		public System.Drawing.Color BaseColor
		{
			get
			{
				return this._baseColor;
			}
			set
			{
				this._baseColor = value;
			}
		}

		/// <summary>
		///
		/// </summary>
		public int Count
		{
			get
			{
				return this._dibImages.Count;
			}
		}

		/// <summary>
		///
		/// </summary>
		public bool IsDragged
		{
			get
			{
				return this._isDragged;
			}
			set
			{
				this._isDragged = value;
			}
		}

		public int FloatingImageIndex
		{
			get
			{
				// Returns the index of the first selected image in collection order, or -1 when
				// none is selected.
				int i = 0;
				int index = -1;
				foreach(ThumbDibImage dibImage in this._dibImages)
				{
					if(dibImage.Selected)
					{
						index = i;
						break;
					}
					i++;
				}
				return index;
			}
			set
			{
				// Every image is deselected first; an out-of-range index therefore leaves nothing
				// selected and does not invalidate.
				int index = value;
				foreach(ThumbDibImage dibImage in this._dibImages)
				{
					dibImage.Selected = false;
				}
				if((0 <= index) && (index <= this._dibImages.Count - 1))
				{
					this._dibImages[index].Selected = true;
					this.Invalidate();
				}
			}
		}

		public int BaseImageIndex
		{
			get
			{
				// Returns the index of the first image flagged as base, or -1.
				int i = 0;
				int index = -1;
				foreach(ThumbDibImage dibImage in this._dibImages)
				{
					if(dibImage.IsBase)
					{
						index = i;
						break;
					}
					i++;
				}
				return index;
			}
			set
			{
				// Clears the base flag everywhere and sets it on one image only if the index is in
				// range, so at most one base remains.
				int index = value;
				foreach(ThumbDibImage dibImage in this._dibImages)
				{
					dibImage.IsBase = false;
				}
				if((0 <= index) && (index <= this._dibImages.Count - 1))
				{
					this._dibImages[index].IsBase = true;
					this.Invalidate();
				}
			}
		}

		/// <summary>
		///
		/// </summary>
		public int LastSelectedIndex
		{
			get
			{
				return this._lastSelectedIndex;
			}
			set
			{
				this._lastSelectedIndex = value;
			}
		}
		/// <summary>
		///
		/// </summary>
		public ImageCollection Images
		{
			get
			{
				return this._dibImages;
			}
		}
		/// <summary>
		///
		/// </summary>
		public ThumbDibImage this[int index]
		{
			get
			{
				// Out-of-range indexes return null instead of throwing.
				if((index >= 0) && (index < this._dibImages.Count))
				{
					return this._dibImages[index];
				}
				else
				{
					return null;
				}
			}
		}
		/// <summary>
		///
		/// </summary>
		public Size FrameSize
		{
			set
			{
				// The given size is in image pixels and is stored multiplied by the current zoom;
				// for example 1000x800 at zoom 0.5 becomes 500x400 before the scroll bars are laid
				// out.
				int width = (int)(value.Width * this._zoom);
				int height = (int)(value.Height * this._zoom);
				this.zoomImageSize = new Size(width, height);

				this.LayoutScrollBar();
			}
			get
			{
				return this.zoomImageSize;
			}
		}
		/// <summary>
		///
		/// </summary>
		public double Zoom
		{
			set
			{
				// FrameSize already holds a zoomed size, and zoomImageSize is only replaced when
				// both the new width and height exceed the client rectangle; otherwise the
				// previous size is kept until UpdateFrame.
				this._zoom = value;
				int width = (int)(this.FrameSize.Width * this._zoom);
				int height = (int)(this.FrameSize.Height * this._zoom);
				if(this.ClientRectangle.Width < width)
				{
					if(this.ClientRectangle.Height < height)
					{
						this.zoomImageSize = new Size(width, height);
					}
				}
			}
			get
			{
				return this._zoom;
			}
		}
		/// <summary>
		///
		/// </summary>
		public double ScaleZoom
		{
			set
			{
				this._scaleZoom = value;
			}
		}
		/// <summary>
		///
		/// </summary>
		public bool AutoZoom
		{
			set
			{
				// Always recomputes the frame, which resets the scroll bars to 0 when auto zoom is
				// on.
				this.SetAutoZoom(value, true);
			}
			get
			{
				return this._autoZoom;
			}
		}
		/// <summary>
		/// ROIの表示
		/// </summary>
		public bool VisibleRoi
		{
			get
			{
				return this._visibleRoi;
			}
			set
			{
				this._visibleRoi = value;
			}
		}
		/// <summary>
		/// グルーピングガイドの表示
		/// </summary>
		public bool DrawGroupGuide
		{
			set
			{
				drawGroupGuide = value;
			}
			get
			{
				return drawGroupGuide;
			}
		}
		private bool drawGroupGuide = true;
		/// <summary>
		/// 画像全体のサイズ
		/// </summary>
		public System.Drawing.Size ImageSize
		{
			// Not normalized; ImagesBounds gives the same extent using Min and Abs.
			get { return new Size(this._right - this._left, this._bottom - this._top); }
		}
		/// <summary>
		/// 画像の描画モードを、アルファブレンディングの加算合成とする。
		/// （重畳配置用）
		/// </summary>
		public bool TransparentOverlap
		{
			get { return this.transparentOverlap; }
			set { this.transparentOverlap = value; }
		}
		/// <summary>
		/// フローティング枠の表示
		/// </summary>
		public bool VisibleFloatingFrame
		{
			get { return this.visibleFloatingFrame; }
			set { this.visibleFloatingFrame = value; }
		}
		/// <summary>
		/// ベース枠の表示
		/// </summary>
		public bool VisibleBaseFrame
		{
			get { return this.visibleBaseFrame; }
			set { this.visibleBaseFrame = value; }
		}
		/// <summary>
		/// 画像全体の矩形
		/// </summary>
		public virtual System.Drawing.Rectangle ImagesBounds
		{
			get
			{
				// With left=100, top=50, right=900, bottom=650 this yields (100, 50, 800, 600).
				return new Rectangle(
					Math.Min(this._left, this._right),
					Math.Min(this._top, this._bottom),
					Math.Abs(this._right - this._left),
					Math.Abs(this._bottom - this._top));
			}
		}

		/// <summary>
		/// スクロールバー位置
		/// </summary>
		public System.Drawing.Point ScrollPosition
		{
			set
			{
				// The value is in image pixels and is converted to scroll pixels by the zoom, then
				// clamped to each visible bar's range; hidden bars keep their value.
				int adjustX = (int)(value.X * this.Zoom);
				int adjustY = (int)(value.Y * this.Zoom);
				if(this.sbHorz.Visible)
				{
					adjustX = Math.Max(adjustX, this.sbHorz.Minimum);
					adjustX = Math.Min(adjustX, this.sbHorz.Maximum);
					this.sbHorz.Value = adjustX;
				}
				if(this.sbVert.Visible)
				{
					adjustY = Math.Max(adjustY, this.sbVert.Minimum);
					adjustY = Math.Min(adjustY, this.sbVert.Maximum);
					this.sbVert.Value = adjustY;
				}
				if(this.sbHorz.Visible || this.sbVert.Visible)
				{
					this.LayoutScrollBar();
				}
			}
			get
			{
				// Returns the negated scroll values, so the result is the screen offset of the
				// image origin rather than what the setter accepted.
				return new Point(-this.sbHorz.Value, -this.sbVert.Value);
			}
		}

		internal List<eTiling.D2DrawFigure.ID2DrawFigure> D2Figures
		{
			get { return this.d2Figures; }
		}

		internal ICustomThumbDibImage ForeDibImage
		{
			get
			{
				return this._foreDib;
			}
			set
			{
				this._foreDib = value;
			}
		}

		public bool VerticalScrollBarVisible
		{
			get { return this.sbVert.Visible; }
		}

		public bool HorizontalScrollBarVisible
		{
			get { return this.sbHorz.Visible; }
		}

		/// <summary>
		/// スクロールバーを除いた描画領域を返す
		/// </summary>
		public System.Drawing.Rectangle ImagePanelClientRectangle
		{
			get
			{
				// Height and width are cut at the scroll bar edges only when those bars are
				// visible.
				Rectangle clientRect = this.ClientRectangle;
				if(this.sbHorz.Visible)
				{
					clientRect.Height = this.sbHorz.Top - clientRect.Top;
				}
				if(this.sbVert.Visible)
				{
					clientRect.Width = this.sbVert.Left - clientRect.Left;
				}
				return clientRect;
			}
		}
		#endregion

		#region Public Method
		/// <summary>
		/// 自動ズーム機能の設定
		/// </summary>
		/// <param name="autoZoom">情報取得</param>
		/// <param name="updateFrame">矩形の更新</param>
		public void SetAutoZoom(bool autoZoom, bool updateFrame = true)
		{
			// The ratio itself is computed later in DrawImage on every paint while this flag is
			// set.
			this._autoZoom = autoZoom;
			if(updateFrame)
			{
				this.UpdateFrame();
			}
		}
		/// <summary>
		///
		/// </summary>
		public void ScrollToCenter(Rectangle bounds)
		{
			// bounds is made relative to the top-left of ImagesBounds, the origin of the scroll
			// range.
			Rectangle imagesBounds = this.ImagesBounds;
			bounds.Offset(-imagesBounds.Left, -imagesBounds.Top);

			// Scroll value that puts the bounds' center in the middle of the client area; for
			// example center x 400 at zoom 0.5 in a 560 wide client gives 200 - 280 = -80, which
			// the clamp below raises to the minimum.
			int adjustX = (int)(((bounds.Width / 2.0) + bounds.Left) * this.Zoom - (this.ClientSize.Width / 2.0));
			int adjustY = (int)(((bounds.Height / 2.0) + bounds.Top) * this.Zoom - (this.ClientSize.Height / 2.0));

			if(this.sbHorz.Visible)
			{
				adjustX = Math.Max(adjustX, this.sbHorz.Minimum);
				adjustX = Math.Min(adjustX, this.sbHorz.Maximum);
				this.sbHorz.Value = adjustX;
			}
			if(this.sbVert.Visible)
			{
				adjustY = Math.Max(adjustY, this.sbVert.Minimum);
				adjustY = Math.Min(adjustY, this.sbVert.Maximum);
				this.sbVert.Value = adjustY;
			}
			if(this.sbHorz.Visible || this.sbVert.Visible)
			{
				this.LayoutScrollBar();
			}
		}
		/// <summary>
		/// 指定画面座標を中央に表示するようにスクロールする
		/// </summary>
		public void ScrollToScreenPoint(System.Drawing.Point imagePos, System.Drawing.Point screenPos)
		{
			// Scrolls so that the image point imagePos appears at client position screenPos, not
			// necessarily at the center.
			Rectangle imagesBounds = this.ImagesBounds;
			imagePos.Offset(-imagesBounds.Left, -imagesBounds.Top);

			// For example at zoom 2, an image x of 150 relative to the bounds becomes 300; with
			// screenPos.X 100 the horizontal value is 200, clamped to 0..Maximum.
			int imageX = (int)Math.Round((double)imagePos.X * this.Zoom);
			int imageY = (int)Math.Round((double)imagePos.Y * this.Zoom);

			if(!this.sbHorz.Visible)
			{
				// A hidden bar is reset to 0 so a stale offset cannot shift the conversions.
				this.sbHorz.Value = 0;
			}
			else
			{
				int value = imageX - screenPos.X;
				value = Math.Min(Math.Max(value, 0), this.sbHorz.Maximum);
				this.sbHorz.Value = value;
			}

			if(!this.sbVert.Visible)
			{
				this.sbVert.Value = 0;
			}
			else
			{
				int value = imageY - screenPos.Y;
				value = Math.Min(Math.Max(value, 0), this.sbVert.Maximum);
				this.sbVert.Value = value;
			}
			this.UpdateFrame();
		}
		/// <summary>
		///
		/// </summary>
		public Point ScreenPosToImagePos(System.Drawing.Point _screen)
		{
			Rectangle imagesBounds = this.ImagesBounds;

			// Adds the scroll values to get a position in the full zoomed content.
			Point normalScrollPos = new Point(_screen.X + this.sbHorz.Value, _screen.Y + this.sbVert.Value);
			double realWidth = imagesBounds.Width * this._zoom;
			double realHeight = imagesBounds.Height * this._zoom;

			// When the zoomed content is narrower than the control, ImagePosToScreenPos centers
			// it, so the same margin is removed here; the control Width and Height are used, not
			// the client size.
			if(realWidth < this.Width)
			{
				normalScrollPos.X -= (int)Math.Floor((this.Width - realWidth) / 2.0);
			}
			if(realHeight < this.Height)
			{
				normalScrollPos.Y -= (int)Math.Floor((this.Height - realHeight) / 2.0);
			}
			// Example: zoom 0.5, bounds (100,50,800,600), control 560x480, no scroll; screen
			// (180,190) loses margins 80 and 90 to give (100,100), divides to (200,200) and maps
			// to image (300,250).
			Point adjustedPos = new Point((int)(normalScrollPos.X / this._zoom), (int)(normalScrollPos.Y / this._zoom));

			return new Point(adjustedPos.X + imagesBounds.Left, adjustedPos.Y + imagesBounds.Top);
		}
		/// <summary>
		///
		/// </summary>
		public Point ImagePosToScreenPos(Point _location)
		{
			Rectangle imagesBounds = this.ImagesBounds;

			// Inverse of ScreenPosToImagePos: image (300,250) with the same settings goes to
			// (200,200), then (100,100), plus margins (180,190), minus scroll values.
			Point adjustedLocation = new Point(_location.X - imagesBounds.Left, _location.Y - imagesBounds.Top);

			Point clientLocation = new Point((int)(adjustedLocation.X * this._zoom), (int)(adjustedLocation.Y * this._zoom));
			double realWidth = imagesBounds.Width * this._zoom;
			double realHeight = imagesBounds.Height * this._zoom;
			if(realWidth < this.Width)
			{
				clientLocation.X += (int)Math.Floor((this.Width - realWidth) / 2.0);
			}
			if(realHeight < this.Height)
			{
				clientLocation.Y += (int)Math.Floor((this.Height - realHeight) / 2.0);
			}
			return new Point(clientLocation.X - this.sbHorz.Value, clientLocation.Y - this.sbVert.Value);
		}

		public System.Drawing.Rectangle ImagePosToScreenPos(System.Drawing.Point _location, System.Drawing.Size _size)
		{
			// Only the location gets centering and scrolling; the size is just multiplied by the
			// zoom and truncated.
			return new Rectangle(this.ImagePosToScreenPos(_location), new Size((int)(_size.Width * this._zoom), (int)(_size.Height * this._zoom)));
		}
		/// <summary>
		///
		/// </summary>
		public Rectangle ImagePosToScreenPos(Rectangle _bounds)
		{
			return this.ImagePosToScreenPos(_bounds.Location, _bounds.Size);
		}
		/// <summary>
		/// 目盛の初期化
		/// </summary>
		/// <param name="scaleUnit"></param>
		public void SetScaleUnit(string scaleUnit)
		{
			// Changes the unit on the existing ScaleAppearance object without replacing it.
			this._scaleAppearance.ScaleUnit = scaleUnit;
		}

		/// <summary>
		/// 画像へのBase設定をすべて解除
		/// </summary>
		public void ClearBaseImage()
		{
			// Does not invalidate; the caller repaints when needed.
			foreach(ThumbDibImage dibImage in this._dibImages)
			{
				dibImage.IsBase = false;
			}
		}

		/// <summary>
		///
		/// </summary>
		public void ClearSelectedImage()
		{
			foreach(ThumbDibImage dibImage in this._dibImages)
			{
				dibImage.Selected = false;
			}
		}
		/// <summary>
		///
		/// </summary>
		public void SelectOneImage(int index)
		{
			// An out-of-range index changes nothing, including the current selection.
			if((index < 0) ||(this._dibImages.Count - 1 < index))
			{
				return;
			}

			for(int i = 0; i < this._dibImages.Count; i++)
			{
				ThumbDibImage dibImage = this._dibImages[i];
				if(i == index)
				{
					dibImage.Selected = true;
					this._lastSelectedIndex = i;
				}
				else
				{
					dibImage.Selected = false;
				}
			}
			this.Invalidate();
		}
		/// <summary>
		///
		/// </summary>
		public void UpdateFrame()
		{
			// The bounds start at the control size so that, with no images and no foreground
			// image, the frame covers the control area.
			this._left = 0;
			this._top = 0;
			this._right = this.Width;
			this._bottom = this.Height;

			this._imageRight = 0;
			this._imageBottom = 0;
			this.GetImageBounds(ref this._left, ref this._top, ref this._right, ref this._bottom, ref this._imageRight, ref this._imageBottom);

			int width = (int)((this._right - this._left) * this._zoom);
			int height = (int)((this._bottom - this._top) * this._zoom);
			// Caps the image edges at the union bounds used for the scale.
			this._imageRight = Math.Min(this._imageRight, this._right);
			this._imageBottom = Math.Min(this._imageBottom, this._bottom);
			// Without auto zoom the content size is the bounds extent times the zoom, e.g. 800x600
			// at zoom 0.5 gives 400x300.
			if(!this._autoZoom)
			{
				this.zoomImageSize = new Size(width, height);
			}
			else
			{
				// In auto zoom the content equals the control size, so no scroll bars are needed
				// and both values are reset to 0.
				this.zoomImageSize = this.Size;

				this.sbHorz.Value = 0;
				this.sbVert.Value = 0;
			}
			this.LayoutScrollBar();
			this.Invalidate();
		}
		/// <summary>
		///
		/// </summary>
		/// <param name="left"></param>
		/// <param name="top"></param>
		/// <param name="right"></param>
		/// <param name="bottom"></param>
		protected virtual void GetImageBounds(ref int left, ref int top, ref int right, ref int bottom, ref int imageRight, ref int imageBottom)
		{
			// isFirst makes the first counted rectangle initialize the bounds instead of being
			// combined with the default values.
			bool isFirst = true;
			int width = 0;
			int height = 0;
			// A visible foreground image is counted first; the collection images are counted
			// whether or not they are visible.
			if((this._foreDib != null) && this._foreDib.Visible)
			{
				width = this._foreDib.Width;
				height = this._foreDib.Height;

				left = this._foreDib.Offset.X;
				top = this._foreDib.Offset.Y;
				right = this._foreDib.Offset.X + width;
				bottom = this._foreDib.Offset.Y + height;
				imageRight = this._foreDib.Offset.X + width;
				imageBottom = this._foreDib.Offset.Y + height;
				isFirst = false;
			}
			foreach(ThumbDibImage dibImage in this._dibImages)
			{
				width = dibImage.Width;
				height = dibImage.Height;
				if(!isFirst)
				{
					// Grows the union; for images at offsets (0,0) size 100x100 and (50,-20) size
					// 100x100 the result is left 0, top -20, right 150, bottom 100.
					left = Math.Min(dibImage.Offset.X, left);
					top = Math.Min(dibImage.Offset.Y, top);
					right = Math.Max(dibImage.Offset.X + width, right);
					bottom = Math.Max(dibImage.Offset.Y + height, bottom);
					imageRight = Math.Max(imageRight, dibImage.Offset.X + width);
					imageBottom = Math.Max(imageBottom, dibImage.Offset.Y + height);
				}
				else
				{
					left = dibImage.Offset.X;
					top = dibImage.Offset.Y;
					right = dibImage.Offset.X + width;
					bottom = dibImage.Offset.Y + height;
					imageRight = dibImage.Offset.X + width;
					imageBottom = dibImage.Offset.Y + height;
					isFirst = false;
				}
			}
		}

		/// <summary>
		/// 画像枚数を指定して、画像データをd登録する
		/// </summary>
		public void AddDibImage(IFileMapDIB fmDib, Point point, int number, ImageFileData srcImageFileData, ExifDependentData exif, bool bUpdateFrame)
		{
			ThumbDibImage thumbDib = new ThumbDibImage(fmDib, point, number, srcImageFileData, exif);
			this.AddDibImage(thumbDib, bUpdateFrame);
		}

		/// <summary>
		///
		/// </summary>
		public void AddDibImage(ThumbDibImage thumbDib, bool bUpdateFrame)
		{
			// A new image becomes the only selected image and the last selected index.
			foreach(ThumbDibImage image in this._dibImages)
			{
				image.Selected = false;
			}
			thumbDib.Selected = true;
			this._dibImages.Add(thumbDib);
			this._lastSelectedIndex = this._dibImages.Count - 1;
			if(bUpdateFrame)
			{
				this.UpdateFrame();
			}
		}

		/// <summary>
		///
		/// </summary>
		public void AddRangeDibImage(ThumbDibImage[] thumbDibList, bool bUpdateFrame)
		{
			foreach(ThumbDibImage image in this._dibImages)
			{
				image.Selected = false;
			}
			// Every element but the last is deselected and the last is selected, so the array must
			// hold at least one element.
			for(int i = 0; i < thumbDibList.Length - 1; i++)
			{
				thumbDibList[i].Selected = false;
			}
			thumbDibList[thumbDibList.Length - 1].Selected = true;
			this._dibImages.AddRange(thumbDibList);
			this._lastSelectedIndex = this._dibImages.Count - 1;
			if(bUpdateFrame)
			{
				this.UpdateFrame();
			}
		}
		/// <summary>
		/// 削除
		/// </summary>
		public void DeleteImage(int index)
		{
			// Indexes at or beyond Count are ignored.
			if(this._dibImages.Count <= index)
			{
				return;
			}
			ThumbDibImage dibImage = this._dibImages[index];
			// The image is removed before disposal so the collection never holds a disposed image,
			// and the last selected index is cleared since indexes after it shift.
			this._dibImages.RemoveAt(index);

			dibImage.Dispose();
			this.Invalidate();
			this._lastSelectedIndex = -1;
		}

		/// <summary>
		///
		/// </summary>
		public void DeleteImage(ThumbDibImage image)
		{
			// Matches by reference and deletes only the first occurrence.
			for(int i = 0; i < this._dibImages.Count; i++)
			{
				if(this._dibImages[i] == image)
				{
					this.DeleteImage(i);
					return;
				}
			}
		}

		/// <summary>
		/// 登録情報のクリア
		/// </summary>
		public void Clear()
		{
			// Images are copied out and disposed last to first before the collection itself is
			// cleared.
			ArrayList deleteList = new ArrayList();
			foreach(ThumbDibImage dibImage in this._dibImages)
			{
				deleteList.Add(dibImage);
			}
			for(int i = deleteList.Count - 1; 0 <= i; i--)
			{
				ThumbDibImage dibImage = (ThumbDibImage)deleteList[i];
				deleteList.RemoveAt(i);
				dibImage.Dispose();
			}
			this._dibImages.Clear();
			this._lastSelectedIndex = -1;
			this.Invalidate();
		}
		/// <summary>
		/// 自動ズーム倍率の取得
		/// </summary>
		public double GetAutoZoomRatio()
		{
			Rectangle imagesRect = this.ImagesBounds;
			return this.CalculateAutoZoomRatio(imagesRect.Size);
		}
		/// <summary>
		/// 自動ズーム倍率の取得
		/// </summary>
		public double CalculateAutoZoomRatio(Size imageSize)
		{
			// Fits the whole bounds inside the client keeping aspect: a 560x480 client with a
			// 1000x500 image (ratio 2 is not below 1.17) gives 560/1000 = 0.56; with a 400x800
			// image it gives 480/800 = 0.6.
			double imageRatio = (double)imageSize.Width / (double)imageSize.Height;
			if(((double)this.ClientSize.Width / (double)this.ClientSize.Height) > imageRatio)
			{
				return (double)this.ClientSize.Height / (double)imageSize.Height;
			}
			else
			{
				return (double)this.ClientSize.Width / (double)imageSize.Width;
			}
		}
		/// <summary>
		/// 背景画像を作成する
		/// </summary>
		public void MakeSnapshotBackgroundImage()
		{
			// Any previous snapshot is released first; the new one is taken at the current client
			// size without scroll bars.
			this.ReleaseBackgroundImage();

			Size clientSize = this.GetClientSize();

			using(Graphics g = this.CreateGraphics())
			{
				IntPtr hDC = IntPtr.Zero;
				IntPtr memDC = IntPtr.Zero;
				IntPtr oldBmp = IntPtr.Zero;
				IntPtr newBmp = IntPtr.Zero;
				try
				{
					hDC = g.GetHdc();
					memDC = Win32API.GDI32.CreateCompatibleDC(hDC);
					newBmp = Win32API.GDI32.CreateCompatibleBitmap(hDC, clientSize.Width, clientSize.Height);
					oldBmp = Win32API.GDI32.SelectObject(memDC, newBmp);
					// DrawImage paints the current view into the memory DC; the resulting bitmap
					// becomes the background for later paints.
					this.DrawImage(memDC, new Rectangle(0, 0, clientSize.Width, clientSize.Height));
				}
				catch
				{
					// On failure the bitmap is deleted and backgroundImage ends up Zero, so
					// painting falls back to the solid fill.
					if(newBmp != IntPtr.Zero)
					{
						_ = Win32API.GDI32.DeleteObject(newBmp);
						newBmp = IntPtr.Zero;
					}
				}
				finally
				{
					if(memDC != IntPtr.Zero)
					{
						// The original bitmap is selected back before deleting the DC so newBmp
						// survives as a standalone bitmap.
						_ = Win32API.GDI32.SelectObject(memDC, oldBmp);
						_ = Win32API.GDI32.DeleteDC(memDC);
					}
					if(hDC != IntPtr.Zero)
					{
						g.ReleaseHdc(hDC);
					}
				}
				this.backgroundImage = newBmp;
			}
		}
		/// <summary>
		/// 背景画像を解放する
		/// </summary>
		public void ReleaseBackgroundImage()
		{
			if(this.backgroundImage != IntPtr.Zero)
			{
				_ = Win32API.GDI32.DeleteObject(this.backgroundImage);
				this.backgroundImage = IntPtr.Zero;
			}
		}
		#endregion

		#region private Method
		/// <summary>
		/// 描画関数
		/// </summary>
		/// <param name="hDC"></param>
		private void DrawImage(IntPtr hDC, Rectangle clipRectangle)
		{
			if(this._autoZoom)
			{
				// Auto zoom recomputes the zoom on every paint from the current bounds and client
				// size.
				this._zoom = this.GetAutoZoomRatio();
			}

			Size clientSize = this.GetClientSize();

			// ------------------------------------------------------
			// 画像細部の描画情報の構築
			// ------------------------------------------------------
			eTiling.MultiImagePanelDrawingInfo nextDrawingInfo =
				new eTiling.MultiImagePanelDrawingInfo
				{
					ClientSize = clientSize,
					DrawingRect = clipRectangle,
					DisplayRange = eTiling.CommonProperties.DisplayRange
				};
			List<FrameDrawingInfo> frameDrawingInfos = new List<FrameDrawingInfo>();
			// Images are drawn semi-transparent while the mouse is pressed or overlap mode is on.
			byte imageSourceAlpha = this.transparentOverlap || this._isClicked ? (byte)128 : (byte)255;
			if(this.ImagesVisible)
			{
				// 各画像情報の設定
				bool existsSelectedImage = false;
				// One drawing entry is created per image, drawn or not, so EqualsDrawing can
				// compare the full list with the previous paint.
				for(int i = 0; i < this._dibImages.Count; i++)
				{
					ThumbDibImage image = this._dibImages[i];
					eTiling.MultiImagePanelDrawingImageInfo imageDrawingInfo =
						new eTiling.MultiImagePanelDrawingImageInfo
					{
						DibImage = image,
						IsDrawing = false
					};
					nextDrawingInfo.Images.Add(imageDrawingInfo);

					if(image.Selected)
					{
						// Set as the loop advances, so only images after the first selected image
						// in collection order can get the group guide frame.
						existsSelectedImage = true;
					}

					// 画像の描画矩形と描画領域が重なっているかを調べる
					if(image.Visible)
					{
						Rectangle imageRect = this.ImagePosToScreenPos(image.Offset, image.Size);
						imageDrawingInfo.ImageRect = imageRect;

						Rectangle overlappedRect = clipRectangle;
						overlappedRect.Intersect(imageRect);
						// 重なっていない場合は、描画をしない
						if((overlappedRect.Width == 0) || (overlappedRect.Height == 0))
						{
							continue;
						}

						imageDrawingInfo.IsDrawing = true;

						// 実際に描画する画像範囲を求める
						// 切り出し位置（左上隅）
						int offsetLeft = 0;
						// The clipping against the client edges yields the part of the zoomed
						// image that is visible; for imageRect (-30,10,200,100) in a 560x480
						// client, offsetLeft is 30, offsetRight 0 and the width is 170.
						if(imageRect.Left < 0)
						{
							offsetLeft = -imageRect.Left;
						}
						// offsetRightは、offsetLeftと表現をそろえるため、MemDCの描画位置としての
						//プロパティが対応するoffsetLeft/offsetTopに対して相対値になる
						int offsetRight = 0;
						if(imageRect.Right > clientSize.Width)
						{
							offsetRight = imageRect.Right - clientSize.Width;
						}

						int offsetTop = 0;
						if(imageRect.Top < 0)
						{
							offsetTop = -imageRect.Top;
						}
						// offsetBottomは、offsetLeftと表現をそろえるため、MemDCの描画位置としての
						//プロパティが対応するoffsetLeft/offsetTopに対して相対値になる
						int offsetBottom = 0;
						if(imageRect.Bottom > clientSize.Height)
						{
							offsetBottom = imageRect.Bottom - clientSize.Height;
						}

						// 幅と高さ
						int srcWidth = imageRect.Width - offsetLeft - offsetRight;
						int srcHeight = imageRect.Height - offsetTop - offsetBottom;

						imageDrawingInfo.OffsetLeft = offsetLeft;
						imageDrawingInfo.OffsetTop = offsetTop;
						imageDrawingInfo.MemDCWidth = srcWidth;
						imageDrawingInfo.MemDCHeight = srcHeight;
						imageDrawingInfo.SourceConstantAlpha = imageSourceAlpha;
						imageDrawingInfo.ImageDrawing = image.VisibleImage;

						// 登録枠
						if(image.VisibleFixedFrame)
						{
							imageDrawingInfo.FrameDrawing = true;
							imageDrawingInfo.FrameColor = image.FixedFrameColor;
						}

						// フローティング枠／ベース枠
						if(this._visibleRoi) // ※ROI（フローティング時の赤枠、ベース時の緑枠）は、ROI表示の場合にのに表示
						{
							bool drawingFrame = false;
							Color frameColor = Color.Transparent;

							// Frame color precedence: selected (floating color) or group guide
							// (orange) first, then base color overrides, then the image's own
							// floating frame color overrides both.
							if((this.visibleFloatingFrame) && !this._isDragged)
							{
								if(image.Selected)
								{
									drawingFrame = true;
									frameColor = this._floatingColor;
								}
								else if(existsSelectedImage && this.DrawGroupGuide)
								{
									// フローティングが表示されている画像の重畳先（またはこの画像の重畳先）
									// の場合は枠を表示する
									drawingFrame = true;
									frameColor = Color.Orange;
								}
							}

							if(this.visibleBaseFrame && image.IsBase && !this._isDragged)
							{
								drawingFrame = true;
								frameColor = this._baseColor;
							}

							if(image.VisibleFloatingFrame)
							{
								drawingFrame = true;
								frameColor = image.FloatingFrameColor;
							}

							if(drawingFrame)
							{
								// These frames are drawn after the cached composite, so they are
								// not part of the cached bitmap and follow state changes without a
								// full redraw.
								FrameDrawingInfo frameDrawingInfo = new FrameDrawingInfo(imageDrawingInfo);
								frameDrawingInfo.Color = frameColor;
								frameDrawingInfos.Add(frameDrawingInfo);
							}
						}
					}
				}
			}

			// ------------------------------------------------------
			// 専用バッファに描画する
			// ------------------------------------------------------
			IntPtr memDC0 = Win32API.GDI32.CreateCompatibleDC(hDC);
			// Every paint composes into this temporary bitmap and copies it to the target DC once
			// at the end.
			IntPtr bitmap0 = Win32API.GDI32.CreateCompatibleBitmap(hDC, clientSize.Width, clientSize.Height);
			IntPtr old0 = Win32API.GDI32.SelectObject(memDC0, bitmap0);

			// When the drawing description matches the previous paint, the cached composite is
			// copied instead of decoding and stretching every image again.
			if((this.drawingInfo != null)
				&& (this.imagesDrawingScreanBmp != IntPtr.Zero)
				&& this.drawingInfo.EqualsDrawing(nextDrawingInfo))
			{
				// ------------------------------------------------------------------------
				// 描画しようとしている画像／環境が前回描画時と同一の場合
				// 合成済みビットマップから描画する
				// ------------------------------------------------------------------------
				IntPtr memDC = Win32API.GDI32.CreateCompatibleDC(hDC);
				IntPtr oldMemDCObject = IntPtr.Zero;
				try
				{
					oldMemDCObject = Win32API.GDI32.SelectObject(memDC, this.imagesDrawingScreanBmp);
					_ = Win32API.GDI32.BitBlt(memDC0, 0, 0, clientSize.Width, clientSize.Height,
						memDC, 0, 0, Win32API.GDI32.RasterOperation.SRCCOPY);
				}
				finally
				{
					_ = Win32API.GDI32.SelectObject(memDC, oldMemDCObject);
					_ = Win32API.GDI32.DeleteDC(memDC);
				}
			}
			else
			{
				// 画像／環境が前回描画時から変わっているので、画像を再生成する必要がある
				if(this.imagesDrawingScreanBmp != IntPtr.Zero)
				{
					// The stale composite is dropped before redrawing so a new one can be stored
					// below.
					_ = Win32API.GDI32.DeleteObject(this.imagesDrawingScreanBmp);
					this.imagesDrawingScreanBmp = IntPtr.Zero;
				}

				if(this.backgroundImage == IntPtr.Zero)
				{
					// 背景の描画
					ColorRef cr;
					// The union lets the three color bytes be set individually and passed as one
					// COLORREF value; clearing code first zeroes the unused high byte.
					cr.code = 0;
					cr.blue = SystemColors.ControlDark.B;
					cr.red = SystemColors.ControlDark.R;
					cr.green = SystemColors.ControlDark.G;
					IntPtr brush = Win32API.GDI32.CreateSolidBrush((int)cr.code);
					IntPtr oldBrush = Win32API.GDI32.SelectObject(memDC0, brush);
					// The rectangle extends 10 pixels beyond every edge so its outline falls
					// outside the client area.
					_ = Win32API.GDI32.Rectangle(memDC0, -10, -10, clientSize.Width + 10, clientSize.Height + 10);
					_ = Win32API.GDI32.SelectObject(memDC0, oldBrush);
					_ = Win32API.GDI32.DeleteObject(brush);
				}
				else
				{
					// 背景の描画
					IntPtr memDC = Win32API.GDI32.CreateCompatibleDC(hDC);
					IntPtr oldMemDCObject = IntPtr.Zero;
					try
					{
						oldMemDCObject = Win32API.GDI32.SelectObject(memDC, this.backgroundImage);
						_ = Win32API.GDI32.BitBlt(memDC0, 0, 0, clientSize.Width, clientSize.Height,
							memDC, 0, 0, Win32API.GDI32.RasterOperation.SRCCOPY);
					}
					finally
					{
						_ = Win32API.GDI32.SelectObject(memDC, oldMemDCObject);
						_ = Win32API.GDI32.DeleteDC(memDC);
					}
				}

				if(this.ImagesVisible) // ※画像は、Imagesプロパティの値が真の場合のみ表示
				{
					// With reduced alpha, all images are first drawn opaque from last to first, so
					// each spot shows the earliest image covering it before the blended pass runs.
					if(imageSourceAlpha != 255)
					{
						// 描画範囲の最後のステップから先頭に向かって描画していく
						for(int i = nextDrawingInfo.Images.Count - 1; 0 <= i; i--)
						{
							eTiling.MultiImagePanelDrawingImageInfo imageDrawingInfo =
								nextDrawingInfo.Images[i];
							if(!imageDrawingInfo.IsDrawing
								|| !imageDrawingInfo.ImageDrawing)
							{
								continue;
							}
							byte bakSourceConstantAlpha = imageDrawingInfo.SourceConstantAlpha;
							try
							{
								// Alpha is forced to 255 for the opaque pass and restored
								// afterwards so the blended pass below uses the reduced value.
								imageDrawingInfo.SourceConstantAlpha = 255;
								this.DrawOneImage(hDC, memDC0, imageDrawingInfo);
							}
							finally
							{
								imageDrawingInfo.SourceConstantAlpha = bakSourceConstantAlpha;
							}
						}
					}
					// Main pass in collection order: later images are drawn over earlier ones,
					// registered frames right after their image.
					foreach(eTiling.MultiImagePanelDrawingImageInfo imageDrawingInfo in nextDrawingInfo.Images)
					{
						if(!imageDrawingInfo.IsDrawing)
						{
							continue;
						}

						if(imageDrawingInfo.ImageDrawing)
						{
							// 画像の描画
							this.DrawOneImage(hDC, memDC0, imageDrawingInfo);
						}

						if(imageDrawingInfo.FrameDrawing)
						{
							// 登録枠の描画
							this.DrawOneFrame(memDC0, imageDrawingInfo.ImageRect, imageDrawingInfo.FrameColor);
						}

						// Marks the image as drawn; this happens only on the full redraw path.
						imageDrawingInfo.DibImage.ImageChanged = false;
					}
				}

				// 専用ビットマップ（メモリデバイス）の生成
				{
					IntPtr memDC = Win32API.GDI32.CreateCompatibleDC(hDC);
					{
						IntPtr oldMemDCObject = IntPtr.Zero;
						try
						{
							// Stores a copy of background and images so the next unchanged paint
							// can reuse it.
							this.imagesDrawingScreanBmp = Win32API.GDI32.CreateCompatibleBitmap(hDC, clientSize.Width, clientSize.Height);
							oldMemDCObject = Win32API.GDI32.SelectObject(memDC, this.imagesDrawingScreanBmp);
							_ = Win32API.GDI32.BitBlt(memDC, 0, 0, clientSize.Width, clientSize.Height,
								memDC0, 0, 0, Win32API.GDI32.RasterOperation.SRCCOPY);
						}
						finally
						{
							_ = Win32API.GDI32.SelectObject(memDC, oldMemDCObject);
							_ = Win32API.GDI32.DeleteDC(memDC);
						}
					}
				}
			}

			// Kept for comparison on the next paint, on both the cached and the full path.
			this.drawingInfo = nextDrawingInfo;

			// ------------------------------------------------------
			// MemDCへ描画
			// ------------------------------------------------------
			if(this.ImagesVisible)
			{
				if(this._visibleScale)
				{
					// Overlays are drawn on the temporary bitmap after the cache copy, so they
					// never enter the cached composite.
					this.DrawScale(memDC0);
				}

				foreach(FrameDrawingInfo frameInfo in frameDrawingInfos)
				{
					// 枠の描画
					this.DrawOneFrame(memDC0, frameInfo.ImageInfo.ImageRect, frameInfo.Color);
				}

				// フローティング画像は最前面に表示
				if((this._foreDib != null) && this._foreDib.Visible)
				{
					// The foreground image is drawn last among images so it stays on top of every
					// collection image.
					Rectangle rect0 = this.ImagePosToScreenPos(this._foreDib.Offset, this._foreDib.Size);
					this._foreDib.Draw(hDC, memDC0, clientSize, clipRectangle, rect0);
				}
			}

			// 図形描画
			this.DrawFigure(memDC0);

			// ------------------------------------------------------
			// 描画結果をコントロールに出力
			// ------------------------------------------------------
			_ = Win32API.GDI32.BitBlt(hDC, 0, 0, clientSize.Width, clientSize.Height,
				memDC0, 0, 0, Win32API.GDI32.RasterOperation.SRCCOPY);

			// ------------------------------------------------------
			// 終了処理
			// ------------------------------------------------------
			// Clean Up
			_ = Win32API.GDI32.SelectObject(memDC0, old0);
			// The temporary bitmap is deselected before being deleted, then the DC is deleted.
			_ = Win32API.GDI32.DeleteObject(bitmap0);
			_ = Win32API.GDI32.DeleteDC(memDC0);
		}

		/// <summary>
		/// 枠を描画
		/// </summary>
		/// <param name="memDC"></param>
		private void DrawOneFrame(IntPtr memDC, Rectangle imageRect, Color frameColor)
		{
			// Draws a one-pixel solid outline with a null brush, so the image inside the rectangle
			// is not filled.
			IntPtr hDC = memDC;
			IntPtr hPen = Win32API.GDI32.CreatePen(
				Win32API.GDI32.PenStyles.PS_SOLID, 1,
				Win32API.GDI32.RGB(frameColor.R, frameColor.G, frameColor.B));
			_ = Win32API.GDI32.SetROP2(hDC, 13); //安定Rev2.2
			IntPtr oldPen = Win32API.GDI32.SelectObject(hDC, hPen);
			IntPtr oldBrush = Win32API.GDI32.SelectObject(hDC,
				Win32API.GDI32.GetStockObject(Win32API.GDI32.GetStockObjectArgument.NULL_BRUSH));
			_ = Win32API.GDI32.Rectangle(hDC,
				imageRect.Left, imageRect.Top, imageRect.Right, imageRect.Bottom);
			_ = Win32API.GDI32.SelectObject(hDC, oldBrush);
			_ = Win32API.GDI32.SelectObject(hDC, oldPen);
			_ = Win32API.GDI32.DeleteObject(hPen);
		}

		/// <summary>
		/// 一つのイメージを描画する
		/// </summary>
		/// <param name="hDC">描画先DC</param>
		/// <param name="memDC0">中間DC
		/// hDCに直接描画するとレイヤー合成できないため、中間DCを介して描画する</param>
		/// <param name="imageDrawingInfo">画像情報</param>
		private void DrawOneImage(IntPtr hDC, IntPtr memDC0,
			eTiling.MultiImagePanelDrawingImageInfo imageDrawingInfo)
		{
			ThumbDibImage image = imageDrawingInfo.DibImage;
			Rectangle imageRect = imageDrawingInfo.ImageRect;

			IntPtr imageData = IntPtr.Zero;
			IntPtr memDC = IntPtr.Zero;
			IntPtr bitmap = IntPtr.Zero;
			IntPtr old = IntPtr.Zero;
			try
			{
				// Each early return below still runs the finally block, which releases the image
				// data and GDI objects.
				imageData = image.GetImageData();
				if(imageData == IntPtr.Zero)
				{
					return;
				}
				int srcWidth = image.Width;
				int srcHeight = image.Height;
				ETColorPalette palette = image.ColorPalette;
				JaldanixPixelFormat pixelFormat = image.PixelFormat;

				// ETImageDataの生成（生成済みの場合は、画像情報に変更があったかのチェックをする）
				if(etImageData != null)
				{
					// 大きさ／フォーマット／パレットの変更のチェック
					if((etImageDataWidth != srcWidth) || (etImageDataHeight != srcHeight)
						|| ((etImageDataPixelFormat != pixelFormat) || (((etImageDataPalette == null)
						!= (palette == null)) || ((etImageDataPalette != null) && !etImageDataPalette.Equals(palette)))))
					{
						etImageData.Dispose();
						etImageData = null;
					}
				}

				if(etImageData == null)
				{
					etImageData = new eTiling.Imaging.ETImageData(srcWidth, srcHeight,
						pixelFormat, palette);
					etImageDataWidth = srcWidth;
					etImageDataHeight = srcHeight;
					etImageDataPixelFormat = pixelFormat;
					etImageDataPalette = palette;
				}

				// DisplayRangeの設定（変更の有無に係わらず、毎回の描画で設定）
				etImageData.DisplayRange = eTiling.CommonProperties.DisplayRange;

				// SourceImageの書き換え
				JaldanixCommon.JaldanixCopyImageData(imageData, etImageData.SrcImage);

				memDC = Win32API.GDI32.CreateCompatibleDC(hDC);
				if(memDC == IntPtr.Zero)
				{
					return;
				}

				int offsetLeft = imageDrawingInfo.OffsetLeft;
				int offsetTop = imageDrawingInfo.OffsetTop;
				int memDCWidth = imageDrawingInfo.MemDCWidth;
				int memDCHeight = imageDrawingInfo.MemDCHeight;

				// The memory bitmap covers only the visible part (MemDCWidth x MemDCHeight), not
				// the full zoomed image.
				bitmap = Win32API.GDI32.CreateCompatibleBitmap(hDC, memDCWidth, memDCHeight);
				if(bitmap == IntPtr.Zero)
				{
					return;
				}

				old = Win32API.GDI32.SelectObject(memDC, bitmap);
				if(old == IntPtr.Zero)
				{
					return;
				}

				// 拡大表示のモードは「COLORONCOLOR（DELETESCANS）」にする
				Win32API.GDI32.SetStretchBltMode(memDC, Win32API.GDI32.StretchBltMode.STRETCH_DELETESCANS);

				Win32API.GDI32.BLENDFUNCTION bf;
				bf.BlendOp = 0;
				bf.BlendFlags = 0;
				bf.SourceConstantAlpha = imageDrawingInfo.SourceConstantAlpha;
				bf.AlphaFormat = 0;

				// ETImageData のUpdateImageを実行すると、
				// SourceImageに対して、ColorPaletteとDisplayRangeに基づく画像処理を
				// して、DisplayImageに結果を出力する
				etImageData.UpdateImage();

				ImageData displayData = Utility.MarshalPtrToImageData(etImageData.DisplayImage);

				// pScanBufferのロック
				IntPtr lockedMemory = Win32API.Kernel32.GlobalLock(displayData.Scan0, false);
				try
				{
					// The full image is stretched to imageRect size at a negative origin, so the
					// visible part lands at (0,0) of the small bitmap; with offsetLeft 30 the
					// image starts at x -30.
					_ = Win32API.GDI32.StretchDIBits(memDC, -offsetLeft, -offsetTop,
						imageRect.Width, imageRect.Height, 0, 0,
						srcWidth, srcHeight, lockedMemory, etImageData.DisplayDibHeader,
						Win32API.GDI32.DIBColorsModes.DIB_RGB_COLORS, Win32API.GDI32.RasterOperation.SRCCOPY);

					// The visible part is blended into the intermediate DC at 0 when the image was
					// clipped on that side, otherwise at the image's own screen position.
					_ = Win32API.GDI32.AlphaBlend((int)memDC0, offsetLeft > 0 ? 0 : imageRect.X,
						offsetTop > 0 ? 0 : imageRect.Y, memDCWidth, memDCHeight, (int)memDC,
						0, 0, memDCWidth, memDCHeight, bf);
				}
				finally
				{
					// ロック解除
					_ = Win32API.Kernel32.GlobalUnlock((IntPtr)displayData.Scan0);
				}

			}
			finally
			{
				// Clean Up
				if(old != IntPtr.Zero)
				{
					_ = Win32API.GDI32.SelectObject(memDC, old);
				}
				if(bitmap != IntPtr.Zero)
				{
					_ = Win32API.GDI32.DeleteObject(bitmap);
				}
				if(memDC != IntPtr.Zero)
				{
					_ = Win32API.GDI32.DeleteDC(memDC);
				}
				if(imageData != IntPtr.Zero)
				{
					// The image data obtained from GetImageData is handed back to its image after
					// use.
					image.ReleaseImageData(imageData);
				}
			}
		}

		/// <summary>
		/// Overlays a COLORREF value with its bytes: red at offset 0, green at 1, blue at 2, and
		/// the top byte unused.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		internal struct ColorRef
		{
			[FieldOffset(0)]
			public uint code;
			[FieldOffset(0)]
			public byte red;
			[FieldOffset(1)]
			public byte green;
			[FieldOffset(2)]
			public byte blue;
			[FieldOffset(3)]
			private byte dummy;
		}

		/// <summary>
		/// 目盛の描画（MemDCに対して）
		/// </summary>
		private void DrawScale(IntPtr memDC)
		{
			// Screen position of the top-left of the image bounds, shifted by the scroll values
			// before being passed on.
			Point location = this.ImagePosToScreenPos(new Point(this._left, this._top));
			location.X -= this.sbHorz.Value;
			location.Y -= this.sbVert.Value;

			// Lengths are divided by _scaleZoom and the drawing zoom multiplied by it; for example
			// an extent of 1000 with _scaleZoom 2 is drawn as 500 units at zoom _zoom*2.
			ScaleAppearancePainter.Draw(memDC, this._scaleAppearance,
				(int)((this._imageRight - this._left) / this._scaleZoom),
				(int)((this._imageBottom - this._top) / this._scaleZoom),
				location.X, location.Y, this._zoom * this._scaleZoom,
				this.sbHorz.Value, this.sbVert.Value, this.SourceImageCalibration);
		}
		/// <summary>
		///
		/// </summary>
		/// <param name="memDC"></param>
		protected virtual void DrawFigure(IntPtr memDC)
		{
			// With no figures the Graphics object is not created at all.
			if(this.d2Figures.Count <= 0)
			{
				return;
			}
			using(System.Drawing.Graphics g = System.Drawing.Graphics.FromHdc(memDC))
			{
				double ratio = this._zoom;
				System.Drawing.Size viewSize = this.ImageSize;
				// The view rectangle is the screen mapping of (0,0) plus ImageSize in image
				// coordinates; each enabled figure draws with the zoom as ratio and this
				// rectangle.
				System.Drawing.Rectangle viewRect = this.ImagePosToScreenPos(new System.Drawing.Rectangle(0, 0, viewSize.Width, viewSize.Height));
				foreach(eTiling.D2DrawFigure.ID2DrawFigure figure in this.d2Figures)
				{
					if(figure.Enable)
					{
						figure.Draw(g, ratio, viewRect);
					}
				}
			}
		}
		/// <summary>
		/// スクロールバーレイアウト
		/// </summary>
		private void LayoutScrollBar()
		{
			// The horizontal need is checked first; a vertical bar then narrows the width, which
			// can make the horizontal bar necessary too. For a 560x480 control and content
			// 550x500: no horizontal at first, vertical yes, width becomes 543 < 550, so both are
			// shown.
			Size clientSize = this.Size;
			bool horzScrollVisible = false;
			if(this.zoomImageSize.Width > clientSize.Width)
			{
				horzScrollVisible = true;
				clientSize.Height -= this.sbHorz.Height;
			}
			bool vertScrollVisible = false;
			if(this.zoomImageSize.Height > clientSize.Height)
			{
				vertScrollVisible = true;
				clientSize.Width -= this.sbVert.Width;
				if(this.zoomImageSize.Width > clientSize.Width)
				{
					horzScrollVisible = true;
				}
			}

			this.sbHorz.Visible = horzScrollVisible;
			this.sbHorz.Location = new Point(0, this.Height - this.sbHorz.Height);
			this.sbHorz.Width = this.Width - (vertScrollVisible ? this.sbVert.Width : 0);

			this.sbVert.Location = new Point(this.Width - this.sbVert.Width);
			this.sbVert.Height = this.Height - (horzScrollVisible ? this.sbHorz.Height : 0);
			this.sbVert.Visible = vertScrollVisible;

			// The corner panel always matches the bar sizes and is shown only when both bars are
			// visible.
			this.spacer.Location = new Point(this.Width - this.sbVert.Width, this.Height - this.sbHorz.Height);
			this.spacer.Width = this.sbVert.Width;
			this.spacer.Height = this.sbHorz.Height;
			this.spacer.Visible = this.sbHorz.Visible && this.sbVert.Visible;

			clientSize = this.GetClientSize(vertScrollVisible, horzScrollVisible);
			if(horzScrollVisible)
			{
				// Maximum is content size minus 1 and LargeChange the visible extent, so the
				// largest reachable value is content minus visible extent.
				int maxScroll = this.zoomImageSize.Width - 1;
				int clientRight = clientSize.Width;
				// The handler is detached while clamping so the adjustment neither repaints nor
				// raises OnScrollValueChanged.
				this.sbHorz.ValueChanged -= new EventHandler(this.sb_ValueChanged);
				this.sbHorz.Value = Math.Min(this.sbHorz.Value, maxScroll - clientRight);
				this.sbHorz.ValueChanged += new EventHandler(this.sb_ValueChanged);
				this.sbHorz.Maximum = maxScroll;
				this.sbHorz.LargeChange = clientRight;
			}
			if(vertScrollVisible)
			{
				int maxScroll = this.zoomImageSize.Height - 1;
				int clientBottom = clientSize.Height;
				this.sbVert.ValueChanged -= new EventHandler(this.sb_ValueChanged);
				this.sbVert.Value = Math.Min(this.sbVert.Value, Math.Max(maxScroll - clientBottom, 0));
				this.sbVert.ValueChanged += new EventHandler(this.sb_ValueChanged);
				this.sbVert.Maximum = maxScroll;
				this.sbVert.LargeChange = clientBottom;
			}
		}
		/// <summary>
		/// 内部画像の取得
		/// </summary>
		protected Size GetClientSize()
		{
			// Client size minus the currently visible scroll bars.
			return this.GetClientSize(this.sbVert.Visible, this.sbHorz.Visible);
		}
		/// <summary>
		///
		/// </summary>
		private Size GetClientSize(bool sbVertVisible, bool sbHorzVisble)
		{
			// Each dimension is clamped at 0 so a control smaller than a scroll bar does not give
			// a negative size.
			return new Size(
				Math.Max(this.Width - (sbVertVisible ? this.sbVert.Width : 0), 0),
				Math.Max(this.Height - (sbHorzVisble ? this.sbHorz.Height : 0), 0));
		}
		#endregion

		#region events

		#region Window Messages
		/// <summary>
		/// Scroll bar controls send these messages to their parent, so WndProc sees user scrolling
		/// here.
		/// </summary>
		private const int WM_HSCROLL = 0x114;
		private const int WM_VSCROLL = 0x115;
		#endregion
		public event EventHandler OnHScroll;
		public event EventHandler OnVScroll;
		public event EventHandler OnImageMouseUp;
		public event EventHandler OnImageMouseUpAfter;
		public event EventHandler OnImageMouseDown;
		public event EventHandler OnImageCursorKeyPress;
		public event EventHandler OnImageMouseMove;
		public event EventHandler OnScrollValueChanged;
		public event MouseEventHandler OnImageMouseWheel;

		protected override void OnPaint(PaintEventArgs e)
		{
			// In the designer, or without a collection, only the default background is painted.
			if(this.DesignMode)
			{
				base.OnPaintBackground(e);
				return;
			}
			if(this._dibImages == null)
			{
				base.OnPaintBackground(e);
				return;
			}

			IntPtr hDC = e.Graphics.GetHdc();
			try
			{
				// The Graphics HDC is released in finally so base.OnPaint can use e.Graphics
				// again.
				this.DrawImage(hDC, e.ClipRectangle);
			}
			finally
			{
				e.Graphics.ReleaseHdc(hDC);
			}
			base.OnPaint(e);
		}

		/// <summary>
		/// Empty on purpose: DrawImage covers the whole client area, so erasing first would only
		/// cause flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Repaints only after a content size has been computed; the Resize handler also calls
			// UpdateFrame.
			if(this.zoomImageSize != Size.Empty)
			{
				this.Invalidate();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if(!this._bEnableMouseMove)
				return;

			// フローティング画像があれば、ドラッグしているか？
			if((this._foreDib != null) && (this._foreDib.Visible) && this._foreDib.IsDragging)
			{
				Point imagePoint = this.ScreenPosToImagePos(e.Location);
				ThumbDibImage.OffsetWatcher.Operation = "移動(MultiImagePanel)";
				this._foreDib.Drag(imagePoint);
				ThumbDibImage.OffsetWatcher.Operation = "";
				this.Invalidate(true);
				return;
			}

			// ROIのトレース
			if(this._visibleRoi)
			{
				// Only moves images while the left button is held.
				if((Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left)
				{
					Point lastOperatorPoint = new Point(0, 0);
					Point lastSelectedOffset = Point.Empty;
					bool isLastMove = false;
					foreach(ThumbDibImage item in this._dibImages)
					{
						if(item.Selected
							&& item.Visible)
						{
							// Without Shift, later non-selected images follow the selected one as
							// a group.
							if((Control.ModifierKeys & Keys.Shift) == 0)
							{
								isLastMove = true;
								lastSelectedOffset = item.Offset;
							}

							Point operatorPoint = this.ScreenPosToImagePos(e.Location);
							Point offset = item.Offset;
							ThumbDibImage.OffsetWatcher.Operation = "移動(MultiImagePanel)";
							// Keeps the grab point under the cursor: with inner offset (20,10) and
							// cursor at image (320,210) the new offset is (300,200).
							item.Offset = new Point(operatorPoint.X - this._imageInnerOffset.X, operatorPoint.Y - this._imageInnerOffset.Y);
							ThumbDibImage.OffsetWatcher.Operation = "";
							// The delta is taken from the offset read back after assignment; from
							// (290,195) to (300,200) it is (10,5), which followers then receive.
							lastOperatorPoint = new Point(item.Offset.X - offset.X, item.Offset.Y - offset.Y);

							this.Invalidate(true);
							// No change means no drag yet, so _isDragged is left as is.
							if((offset.X == item.Offset.X) && (offset.Y == item.Offset.Y))
							{
								continue;
							}
							this._isDragged = true;
						}
						else
						{
							// The group follows only after a selected tile has been moved without
							// Shift.
							if(isLastMove)
							{
								Point offset = item.Offset;
								ThumbDibImage.OffsetWatcher.Operation = "グループ移動(MultiImagePanel)";
								item.Offset = new Point(offset.X + lastOperatorPoint.X, offset.Y + lastOperatorPoint.Y);
								ThumbDibImage.OffsetWatcher.Operation = "";

								this.Invalidate(true);
							}
						}

					}
				}
				// OnImageMouseMove is raised only while ROI display is on, whether or not a button
				// is pressed.
				if(this.OnImageMouseMove != null)
				{
					this.OnImageMouseMove(null, (EventArgs)e);
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			Point imagePoint = this.ScreenPosToImagePos(e.Location);

			// フローティング画像
			if((this._foreDib != null) && (this._foreDib.Visible))
			{
				// A hit on the foreground image starts its drag and returns before _isClicked is
				// set, so images keep full alpha.
				if(this._foreDib.Bounds.Contains(imagePoint))
				{
					this._foreDib.BeginDrag(imagePoint);
					return;
				}
			}

			// ROI
			this._isClicked = true;
			if(this._visibleRoi)
			{

				int selectedIndex = -1;

				bool isSelected = false;
				// 選択中の画像があったら
				if(0 <= this._lastSelectedIndex)
				{
					ThumbDibImage image0 = this._dibImages[this._lastSelectedIndex];
					Rectangle rect0 = new Rectangle(image0.Offset.X, image0.Offset.Y, image0.Width, image0.Height);
					if(image0.Selected && rect0.Contains(imagePoint))
					{
						ThumbDibImage.OffsetWatcher.Target = image0;
						this._imageInnerOffset = new Point(imagePoint.X - image0.Offset.X, imagePoint.Y - image0.Offset.Y);
						base.OnMouseDown(e);
						if(this.OnImageMouseDown != null)
						{
							this.OnImageMouseDown(this._lastSelectedIndex, (EventArgs)e);
						}
						return;
					}
				}
				// 表示位置の上位から順に、新たな選択を作る
				for(int i = this._dibImages.Count - 1; 0 <= i; i--)
				{
					ThumbDibImage image = this._dibImages[i];
					if(isSelected)
					{
						// 一つ前の画像で見つかっていたら、ここでは同時には選択しない
						image.Selected = false;
						continue;
					}
					if(!image.Visible)
					{
						// 非表示の画像はここで選ばない
						continue;
					}

					Rectangle imageRect = new Rectangle(
						image.Offset.X, image.Offset.Y, image.Width, image.Height);
					if(imageRect.Contains(imagePoint))
					{
						ThumbDibImage.OffsetWatcher.Target = image;
						image.Selected = true;
						this._imageInnerOffset = new Point(imagePoint.X - image.Offset.X, imagePoint.Y - image.Offset.Y);
						isSelected = true;
						selectedIndex = i;

					}
					else
					{
						image.Selected = false;
					}
				}

				// Mouse Down Event
				if(this.OnImageMouseDown != null)
				{
					// Sender is the selected index, or -1 when the click hit no visible image.
					this.OnImageMouseDown(selectedIndex, (EventArgs)e);
				}
				this.Invalidate(true);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			// フローティング画像があり、ドラッグしていた場合
			if((this._foreDib != null) && this._foreDib.Visible && this._foreDib.IsDragging)
			{
				this._foreDib.EndDrag();
				return;
			}

			// Restores full alpha for the next paint.
			this._isClicked = false;

			// ROI処理の排他制御
			if(!this._bEnableMouseUp)
			{
				if(this.OnImageMouseUpAfter != null)
				{
					this.OnImageMouseUpAfter(this, (EventArgs)e);
				}
				return;
			}

			if(this._visibleRoi)
			{
				// The first selected image in collection order becomes the last selected index.
				int i = 0;
				int selectedIndex = -1;
				foreach(ThumbDibImage image in this._dibImages)
				{
					if(image.Selected)
					{
						selectedIndex = i;
						this._lastSelectedIndex = i;
						break;
					}
					i++;
				}

				MultiImageSender sender;
				sender.selectedIndex = selectedIndex;
				sender.moveGroup = false;
				// moveGroup is true when Shift is not held, matching the group-follow rule in
				// OnMouseMove.
				if((Control.ModifierKeys & Keys.Shift) != Keys.Shift)
				{
					sender.moveGroup = true;
				}

				if(this.OnImageMouseUp != null)
				{
					this.OnImageMouseUp(sender, (EventArgs)e);
				}
			}

			if(this.OnImageMouseUpAfter != null)
			{
				this.OnImageMouseUpAfter(this, (EventArgs)e);
			}

			// Images may have moved, so the bounds and scroll bars are recomputed before the drag
			// target is cleared.
			this.UpdateFrame();
			this.Invalidate();
			ThumbDibImage.OffsetWatcher.Target = null;
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);

			// やれることは、通知
			if(this.OnImageMouseWheel != null)
			{
				this.OnImageMouseWheel(this, e);
			}
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if(this._visibleRoi)
			{
				// While ROI display is on, arrow keys are reported with keyData as sender and
				// consumed even with no handler, so they never move focus.
				if((keyData & Keys.KeyCode) == Keys.Left)
				{
					if(this.OnImageCursorKeyPress != null)
					{
						this.OnImageCursorKeyPress(keyData, null);
					}
					return true;
				}
				if((keyData & Keys.KeyCode) == Keys.Right)
				{
					if(this.OnImageCursorKeyPress != null)
					{
						this.OnImageCursorKeyPress(keyData, null);
					}
					return true;
				}
				if((keyData & Keys.KeyCode) == Keys.Up)
				{
					if(this.OnImageCursorKeyPress != null)
					{
						this.OnImageCursorKeyPress(keyData, null);
					}
					return true;
				}
				if((keyData & Keys.KeyCode) == Keys.Down)
				{
					if(this.OnImageCursorKeyPress != null)
					{
						this.OnImageCursorKeyPress(keyData, null);
					}
					return true;
				}
			}
			return base.ProcessDialogKey(keyData);
		}

		protected override void WndProc(ref Message m)
		{
			switch(m.Msg)
			{
				// The events are raised before base processing, so handlers run before the scroll
				// bar's own handling of the message.
				case MultiImagePanel.WM_HSCROLL:
					if(this.OnHScroll != null)
					{
						this.OnHScroll(this, EventArgs.Empty);
					}
					break;
				case MultiImagePanel.WM_VSCROLL:
					if(this.OnVScroll != null)
					{
						this.OnVScroll(this, EventArgs.Empty);
					}
					break;
			}
			base.WndProc(ref m);
		}
		#endregion

		#region event methods

		//  -------------------------------------------------------
		//  プロパティ
		//  -------------------------------------------------------
		// スケーリング
		private eTiling.Imaging.ETImageData etImageData;
		/// <summary>
		/// Size, format and palette the shared ETImageData was created for; DrawOneImage compares
		/// them to decide whether to recreate it.
		/// </summary>
		private int etImageDataWidth;
		private int etImageDataHeight;
		private JaldanixPixelFormat etImageDataPixelFormat;
		private ETColorPalette etImageDataPalette;

		/// <summary>
		/// 描画情報
		/// </summary>
		private eTiling.MultiImagePanelDrawingInfo drawingInfo;

		/// <summary>
		/// Pairs an image's drawing entry with the frame color chosen for it, so frames can be
		/// drawn after the cached composite.
		/// </summary>
		private class FrameDrawingInfo
		{
			private eTiling.MultiImagePanelDrawingImageInfo imageInfo;
			private Color color;

			public FrameDrawingInfo(eTiling.MultiImagePanelDrawingImageInfo imageInfo)
			{
				this.imageInfo = imageInfo;
			}

			public eTiling.MultiImagePanelDrawingImageInfo ImageInfo
			{
				get { return this.imageInfo; }
			}

			public Color Color
			{
				get { return this.color; }
				set { this.color = value; }
			}
		}
		#endregion

		private void sb_ValueChanged(object sender, EventArgs e)
		{
			// Any scroll change repaints; since the view changes, the cached composite will
			// normally not match.
			this.Invalidate(false);
			if(this.OnScrollValueChanged != null)
			{
				this.OnScrollValueChanged(this, EventArgs.Empty);
			}
		}

		private void MultiImagePanel_Resize(object sender, EventArgs e)
		{
			// Recomputes bounds and scroll bars for the new size; OnResize then invalidates.
			this.UpdateFrame();
		}
	}
}
