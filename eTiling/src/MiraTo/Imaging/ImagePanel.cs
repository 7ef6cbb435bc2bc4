/*
 * Shows a device-independent bitmap in a scrollable Windows Forms control, with zoom or
 * fit-to-window display, plus an optional ROI square, image frame, scale, grid lines and
 * translucent overlay. An image arrives either as a caller-owned DIB handle through DIB, or as
 * image data through pImageData, which builds a header owned by this control and, for 16-bit gray,
 * a converted pixel buffer that is also owned. Zoom, SetZoom and UpdateImage call UpdateZoom,
 * which sizes the scroll area and requests a repaint. OnPaint then runs DrawImage, which records
 * the last destination and source rectangles in the _draw fields. The coordinate conversions and
 * mouse handlers read those fields, so they reflect only the most recent paint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using MiraTo;
using MiraTo.Imaging;
using Win32API;

namespace MiraTo.Imaging
{
    /// <summary>
    /// イメージ用パネルコントロールです。
    /// </summary>
    public class ImagePanel : UserControl
    {
        #region 変数
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// 画像データ
        /// </summary>
        private IntPtr _hDIB;

        /// <summary>
        /// アイコンを画像サイズに合わせて自動拡大します。
        /// </summary>
        private int _autoZoom;

        /// <summary>
        /// 画像データ
        /// </summary>
        private IntPtr _pImageData;
        /// <summary>
        /// True only after the pImageData setter allocated the header; Dispose, ClearImage and that
        /// setter free it only then, so a handle given through DIB is never freed here.
        /// </summary>
        private bool           _DibHeaderAllocated;
        /// <summary>
        /// True only for the 16-bit gray formats, whose pixels are converted into a buffer this
        /// control owns; for the other formats the bits belong to the source.
        /// </summary>
        private bool           _DibDataAllocated;
		/// <summary>
		/// Header passed to StretchDIBits; both setters make it equal to _hDIB, so the two always
		/// describe the same image.
		/// </summary>
		private IntPtr         _bitmapInfoHeader;
		/// <summary>
		/// Pixel bits locked with GlobalLock for each paint; this is zero for pixel formats the
		/// pImageData setter does not handle.
		/// </summary>
		private IntPtr         _bitmapData;

		/// <summary>
		/// 描画開始Ｘ座標
		/// </summary>
		protected int _drawLeft;

		/// <summary>
		/// 描画開始Ｙ座標
		/// </summary>
		protected int _drawTop;

		/// <summary>
		/// 描画幅
		/// </summary>
		protected int _drawWidth;

		/// <summary>
		/// 描画高さ
		/// </summary>
		protected int _drawHeight;

		/// <summary>
		/// 拡大縮小率
		/// </summary>
		private double _zoom = 1.0;

		/// <summary>
        /// 描画開始Ｘ座標
        /// </summary>
        private int _drawSrcLeft;

        /// <summary>
        /// 描画開始Ｙ座標
        /// </summary>
        private int _drawSrcTop;

        /// <summary>
        /// 描画幅
        /// </summary>
        private int _drawSrcWidth;

        /// <summary>
        /// 描画高さ
        /// </summary>
        private int _drawSrcHeight;

        /// <summary>
        /// 画像を拡大表示する範囲
        /// </summary>
        private Rectangle _rectOverlap = Rectangle.Empty;

        /// <summary>
        /// 画像を拡大表示する範囲(ROI)
        /// </summary>
        private Rectangle _rectRoi = Rectangle.Empty;

        /// <summary>
        /// 描画拡大縮小率
        /// </summary>
        protected double _drawScale = 1.0;

        /// <summary>
        /// 画像枠取りフレームの幅
        /// </summary>
        private int _roiWidth;

        /// <summary>
        /// 画像枠取りフレームの表示
        /// </summary>
        private bool _visibleFrame;

        /// <summary>
        /// 画像枠取りフレームの色
        /// </summary>
        private Color _frameColor = Color.Red;

        /// <summary>
        /// 画像拡大表示範囲の色
        /// </summary>
        private Color _roiColor = Color.Orange;

        /// <summary>
        /// 描画用拡大縮小率
        /// </summary>
        private double _resizeScale = 1.0;

        /// <summary>
        /// 画像の分解能 pixel/mm
        /// </summary>
        private double _sourceImageCalibration = 1.0;

        /// <summary>
        /// スケールの表示
        /// </summary>
        private bool _visibleScale;

        /// <summary>
        /// スケールの外観
        /// </summary>
        private ScaleAppearance _scaleAppearance;

		// グリッド線表示関連
		private bool gridLinesVisible = false;
		/// <summary>
		/// Step in source-image pixels between successive y positions; each line drawn at such a y
		/// runs horizontally across the clip rectangle, and a value of zero or less turns these
		/// lines off.
		/// </summary>
		private int gridLineVerticalInterval = 100;
		/// <summary>
		/// Step in source-image pixels between successive x positions; each line drawn at such an x
		/// runs vertically, and a value of zero or less turns these lines off.
		/// </summary>
		private int gridLineHorizontalInterval = 100;

		// ハイスピードモード関連
		private bool highSpeedDrawMode = false;
		#endregion

		#region コンストラクタ・デストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ImagePanel()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

		}

		/// <summary>
		/// リソースの後始末処理を行います。
		/// </summary>
		/// <param name="disposing">
		/// マネージド リソースとアンマネージド リソースの両方を破棄する場合は true
		/// アンマネージド リソースのみを破棄する場合は false に設定します。
		/// </param>
		protected override void Dispose( bool disposing )
		{
			// The owned native buffers are released whether or not disposing is true, because they
			// are unmanaged. The flags are cleared so that a later ClearImage or a second Dispose
			// does not free them again.
			if( _DibHeaderAllocated ){
				JaldanixCommon.JaldanixFreeDibHeader(_bitmapInfoHeader);
				_bitmapInfoHeader = IntPtr.Zero;
				_DibHeaderAllocated   = false;
			}
			if( _DibDataAllocated ){
				JaldanixCommon.JaldanixFreeDibData(_bitmapData);
				_bitmapData		  = IntPtr.Zero;
				_DibDataAllocated = false;
			}
			// Only the designer container is managed, so it is disposed only on the disposing
			// path.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.ControlDark;
			this.Name = "ImagePanel";
			this.Size = new System.Drawing.Size(328, 312);
			this.Resize += new System.EventHandler(this.ImagePanel_Resize);
		}
		#endregion
		#region スクロールイベントの定義
		/// <summary>
		/// Windowsメッセージにより水平スクロールが生じた時
		/// に発生します。
		/// </summary>
		public event EventHandler OnHScroll;

		/// <summary>
		/// Windowsメッセージにより垂直スクロールが生じた時
		/// に発生します。
		/// </summary>
		public event EventHandler OnVScroll;
		#endregion

		#region マウスのホイールイベントの定義
		/// <summary>
		/// マウスのホイールイベントの定義
		/// </summary>
		public event MouseEventHandler OnImageMouseWheel;
		#endregion
		#region プロパティ
		/// <summary>
		/// 画像の分解能 pixel/mm
		/// </summary>
		public double SourceImageCalibration{
			get{
				return _sourceImageCalibration;
			}
			set{
				_sourceImageCalibration = value;
			}
		}

		/// <summary>
		/// スケールの外観
		/// </summary>
		public ScaleAppearance ScaleAppear
		{
			get
			{
				return _scaleAppearance;
			}
			set
			{
				_scaleAppearance = value;
			}
		}

		/// <summary>
		/// 画像の分解能 pixel/mm
		/// </summary>
		public double DisplayImageCalibration{
			get{
				// Calibration after display magnification. For example, 10 pixel/mm at ResizeScale
				// 1 and Zoom 2 gives 10 / (1 × 2) = 5 pixel/mm on screen.
				return _sourceImageCalibration / (_resizeScale * _zoom);
			}
		}

		/// <summary>
		/// 描画用拡大縮小率
		/// </summary>
		public double ResizeScale
		{
			get
			{
				return _resizeScale;
			}
			set
			{
				// Changing this does not repaint; it only affects DisplayImageCalibration, and
				// through that the scale drawn by DrawFigure.
				_resizeScale = value;
			}
		}

		/// <summary>
		/// スケールの表示・非表示設定
		/// </summary>
		public bool VisibleScale
		{
			get
			{
				return _visibleScale;
			}
			set
			{
				// Like the other appearance setters in this region, this stores the value only; it
				// takes effect at the next paint, so call Invalidate if it must show at once.
				_visibleScale = value;
			}
		}

		/// <summary>
		/// 画像拡大表示範囲の色
		/// </summary>
		public Color RoiColor
		{
			get
			{
				return _roiColor;
			}
			set
			{
				_roiColor = value;
			}
		}

		/// <summary>
		/// 画像枠取りフレームの表示
		/// </summary>
		public bool VisibleFrame
		{
			get
			{
				return _visibleFrame;
			}
			set
			{
				_visibleFrame = value;
			}
		}

		/// <summary>
		/// 画像枠取りフレームの色
		/// </summary>
		public Color FrameColor
		{
			get
			{
				return _frameColor;
			}
			set
			{
				_frameColor = value;
			}
		}

		/// <summary>
		/// DIB データを設定します。
		/// </summary>
		public IntPtr DIB{
			get{
				return _hDIB;
			}
			// ClearImage runs first, so buffers owned from an earlier pImageData are freed before
			// the caller's handle replaces them. The handle then serves as both DIB and header,
			// and its bits are found with JaldanixFindDIBBits only when it is non-zero. Ownership
			// flags stay false, so the caller keeps the handle. The scroll area is not resized, so
			// call UpdateImage or set Zoom afterwards.
			set{
				ClearImage();
				_hDIB = value;
				_bitmapInfoHeader = _hDIB;
				if( _hDIB != IntPtr.Zero ){
					_bitmapData	    = JaldanixCommon.JaldanixFindDIBBits(_hDIB);
				}
			}
		}

		/// <summary>
		/// 画像のサイズを返します。
        /// [ツール]-[オプション...]-[Win Forms デザイナ]-[変更対象外のコード行を常に生成する]を有効にして下さい。
		/// </summary>
		public Size ImageSize{
			// Size.Empty when no image is set; otherwise the width and height are read from the
			// DIB header through DibProperty.
			get{
				if( DIB == IntPtr.Zero  ){
					return Size.Empty;
				}
				DibProperty dib = new DibProperty(this.DIB);
				int cxDIB = dib.Width;		// DIB の幅を取得
				int cyDIB = dib.Height;		// DIB の高さを取得
				return new Size(cxDIB, cyDIB);
			}
		}


		/// <summary>
		/// 拡大縮小率を設定します。
		/// [ツール]-[オプション...]-[Win Forms デザイナ]-[変更対象外のコード行を常に生成する]を有効にして下さい。
		/// </summary>
		public double Zoom{
			get{
				return _zoom;
			}
			// UpdateZoom(true) keeps the scroll position at the same fraction of the scrollable
			// range.
			set{
				_zoom = value;
				UpdateZoom(true);
			}
		}

        /// <summary>
        /// 画像データを設定します。
        /// </summary>
        public IntPtr pImageData
        {
            get
            {
                return _pImageData;
            }
            set
            {
                // Any previously owned header and data are released before new ones are built, so
                // switching images never leaves two owned buffers behind.
                _pImageData = value;
                if (_DibHeaderAllocated)
                {
                    JaldanixCommon.JaldanixFreeDibHeader(_bitmapInfoHeader);
                    _bitmapInfoHeader = IntPtr.Zero;
                    _DibHeaderAllocated = false;
                }

            
                if (_DibDataAllocated)
                {
                    JaldanixCommon.JaldanixFreeDibData(_bitmapData);
                    _bitmapData = IntPtr.Zero;
                    _DibDataAllocated = false;
                }


                // A zero value empties the panel and repaints. The scroll area keeps its old size
                // until UpdateImage or a zoom change.
                if (value == IntPtr.Zero)
				{
					_bitmapData = IntPtr.Zero;
					_hDIB = IntPtr.Zero;
					Invalidate();
					return;
				}
				// The header is built from the image data and owned here, then freed by
				// ClearImage, Dispose or the next assignment.
				_bitmapInfoHeader = JaldanixCommon.JaldanixAllocDibHeaderFromImageData(_pImageData);
				_DibHeaderAllocated = true;
				_hDIB = _bitmapInfoHeader;

                ImageData id = Utility.MarshalPtrToImageData(_pImageData);
                // For these 8-bit and 24-bit formats the existing bits are used directly and are
                // not owned. The 16-bit gray formats get a converted, owned buffer. Any other
                // format leaves _bitmapData zero while _hDIB is still set.
                if (id.PixelFormat == JaldanixPixelFormat.JaldanixPixelFormat8bppIndexed ||
                     id.PixelFormat == JaldanixPixelFormat.JaldanixPixelFormat8bppIndexedPacked ||
                     id.PixelFormat == JaldanixPixelFormat.JaldanixPixelFormat8bppIndexedPalletTable ||
					 id.PixelFormat == JaldanixPixelFormat.JaldanixPixelFormat24bppLab ||
					 id.PixelFormat == JaldanixPixelFormat.Bgr24 ||
					 id.PixelFormat == JaldanixPixelFormat.Gray8)
                {
                    _bitmapData = JaldanixCommon.JaldanixGetDibData(_pImageData);
				}
                else if (id.PixelFormat == JaldanixPixelFormat.JaldanixPixelFormat16bppGray ||
                          id.PixelFormat == JaldanixPixelFormat.JaldanixPixelFormat16bppGrayPacked)
                {
                    // The allocated buffer is marked as owned so that it is released with
                    // JaldanixFreeDibData later.
                    _bitmapData = JaldanixCommon.JaldanixAllocDibDataFromImageData(_pImageData, 0, 65535);
                    _DibDataAllocated = true;
                }
                else
                {
                    _bitmapData = IntPtr.Zero;
				}
		    }
        }

		/// <summary>
		/// アイコンを画像サイズに合わせて自動拡大するかどうかを設定します。
		/// </summary>
		public int AutoZoom{
			get{
				return _autoZoom;
			}
			// DrawImage treats the value 1 as fit-to-window mode with scrollbars off; every other
			// value uses _zoom with scrolling.
			set{
				_autoZoom = value;
			}
		}

		/// <summary>
		/// 画像を拡大表示する範囲を任意に設定します。
		/// </summary>
		public Rectangle OverlapRectangle{
			get{
				return _rectOverlap;
			}
			set{
				// The overlay is drawn by DrawOverlay only while an image is set and this
				// rectangle is not Rectangle.Empty; setting it does not repaint.
				_rectOverlap = value;
			}
		}

		/// <summary>
		/// 画像を拡大表示する範囲(ROI)を任意に設定します。
		/// </summary>
		public Rectangle ROI{
			get{
				return _rectRoi;
			}
			set{
				// Given in image pixels and drawn only while not Rectangle.Empty. OnMouseDown
				// replaces it on every click.
				_rectRoi = value;
			}
		}

		/// <summary>
		/// 画像枠取りフレームの幅を任意に設定します。
		/// </summary>
		public int RoiWidth{
			get{
				return _roiWidth;
			}
			set{
				// Used as both the width and the height of the square ROI that OnMouseDown creates
				// around the click.
				_roiWidth = value;
			}
		}

		/// <summary>
		/// 描画開始Ｘ座標を取得します。
		/// </summary>
		public int DrawLeft{
			// Destination origin of the image in client pixels from the last paint; zero before
			// the first paint. In scroll mode it is non-zero only when the zoomed image is smaller
			// than the client and is centred.
			get{
				return _drawLeft;
			}
		}

		/// <summary>
		/// 描画開始Ｙ座標を取得します。
		/// </summary>
		public int DrawTop{
			get{
				return _drawTop;
			}
		}

		/// <summary>
		/// 描画拡大縮小率を取得します。
		/// </summary>
		public double DrawScale{
			// Ratio of destination width to source width from the last paint; it is 1.0 before any
			// paint.
			get{
				return _drawScale;
			}
		}
		#endregion
		#region グリッド線関連のプロパティ
		/// <summary>
		/// グリッド線の表示／非表示を設定します。
		/// </summary>
		public bool GridLinesVisible
		{
			get {return gridLinesVisible;}
			set {gridLinesVisible = value;}
		}

		/// <summary>
		/// グリッド線の垂直方向の間隔を取得／設定します(pixel)
		/// </summary>
		public int GridLineVerticalInterval
		{
			get {return gridLineVerticalInterval;}
			set {gridLineVerticalInterval = value;}
		}

		/// <summary>
		/// グリッド線の水平方向の間隔を取得／設定します(pixel)
		/// </summary>
		public int GridLineHorizontalInterval
		{
			get {return gridLineHorizontalInterval;}
			set {gridLineHorizontalInterval = value;}
		}
		#endregion
		#region ハイスピードモード設定

		/// <summary>
		/// ハイスピードモードを取得／設定します。
		/// 真：画像拡大表示時における再描画時間を短縮します。
		/// </summary>
		public bool HighSpeedDrawMode{
			// When true, DrawImage transfers only the clip rectangle's part of the image instead
			// of the whole visible area.
			get{
				return highSpeedDrawMode;
			}
			set{
				highSpeedDrawMode = value;
			}
		}

		#endregion

		#region メソッド
		/// <summary>
		/// 拡大縮小率を設定します。
		/// </summary>
		/// <param name="zoom"></param>
		/// <param name="keepScrollPosition">スクロール位置の比率を保持する場合は true</param>
		public void SetZoom(double zoom,bool keepScrollPosition){
			// With keepScrollPosition false, the scroll position is left to the base control after
			// AutoScrollMinSize changes.
			_zoom = zoom;
			UpdateZoom(keepScrollPosition);
		}

		/// <summary>
		/// スクロールバーの状態などを画像データに合わせて更新します。
		/// </summary>
		public void UpdateImage(){
			// Call this after assigning DIB or pImageData so the scroll area matches the new image
			// size at the current zoom.
			UpdateZoom(true);
		}

        /// <summary>
        /// 画像データの無い状態にする。
        /// </summary>
        public void ClearImage()
        {
            // Only buffers flagged as owned are freed; a caller's handle set through DIB is just
            // forgotten.
            _hDIB = IntPtr.Zero;
            if (_DibHeaderAllocated)
            {
                JaldanixCommon.JaldanixFreeDibHeader(_bitmapInfoHeader);
                _bitmapInfoHeader = IntPtr.Zero;
                _DibHeaderAllocated = false;
            }

            if (_DibDataAllocated)
            {
                JaldanixCommon.JaldanixFreeDibData(_bitmapData);
                _bitmapData = IntPtr.Zero;
                _DibDataAllocated = false;
            }
            Invalidate();
        }
		#region 座標変換メソッド
		/// <summary>
		/// スクロール位置単位の調整(少ない方へ)
		/// </summary>
		/// <param name="scrollSize">スクロールバーの設定値</param>
		/// <returns>調整後のスクロールバーの設定値</returns>
		public int RoundOffScrollUnit(int scrollSize)
		{
			// When magnified, the scroll offset is truncated to a whole multiple of the scale, so
			// it falls on an image-pixel boundary. For example, 250 at scale 3 gives 83 × 3 = 249.
			// At a scale of 1 or less the value is returned unchanged.
			int nRoundOffScrollUnit = scrollSize;
			if(1.0 < _drawScale)		//拡大した場合
			{
				nRoundOffScrollUnit = (int)(scrollSize/_drawScale);
				nRoundOffScrollUnit = (int)(nRoundOffScrollUnit*_drawScale);
			}
			return (nRoundOffScrollUnit);
		}

		/// <summary>
		/// 描画画面上の点を画像上の点に変換します。
		/// </summary>
		/// <param name="pt">描画画面上の点</param>
		/// <returns>画像上の点</returns>
		public Point ScreenToModel(Point pt)
		{
			return ScreenToModel(pt.X,pt.Y);
		}

		/// <summary>
		/// 描画画面上の点を画像上の点に変換します。
		/// </summary>
		/// <param name="x">描画画面上のＸ座標</param>
		/// <param name="y">描画画面上のＹ座標</param>
		/// <returns>画像上の点</returns>
		public Point ScreenToModel(int x,int y){

			//-- 座標計算 --
			int drawPosX = DrawLeft;
			int drawPosY = DrawTop;
			double zoom   = DrawScale;
			Point auscpos = this.AutoScrollPosition;

			// Removes the draw origin and the aligned scroll offset, then divides by the scale.
			// Example: x 130, DrawLeft 10, scale 2, scroll X −100 gives 120/2 − (−100)/2 = 110.
			// The int cast truncates toward zero.
			int posX = (int)((x - drawPosX) / zoom - RoundOffScrollUnit(auscpos.X, zoom) / zoom);
			int posY = (int)((y - drawPosY) / zoom - RoundOffScrollUnit(auscpos.Y, zoom) / zoom);

			return new Point(posX,posY);
		}

		/// <summary>
		/// 画像上の点を描画画面上の点に変換します。
		/// </summary>
		/// <param name="pt">画像上の点</param>
		/// <returns>描画画面上の点</returns>
		public Point ModelToScreen(Point pt){
			//-- 座標計算 --
			int drawPosX = DrawLeft;
			int drawPosY = DrawTop;
			double zoom   = DrawScale;
			Point auscpos = this.AutoScrollPosition;

			// Inverse of ScreenToModel. With the same values, 110 × 2 + (−100) + 10 = 130.
			int posX = (int)(pt.X * zoom + RoundOffScrollUnit(auscpos.X,zoom) + drawPosX);
			int posY = (int)(pt.Y * zoom + RoundOffScrollUnit(auscpos.Y,zoom) + drawPosY);

			return new Point(posX,posY);
		}

		/// <summary>
		/// 画像上の矩形を描画画面上の矩形に変換します。
		/// </summary>
		/// <param name="rect">画像上の矩形</param>
		/// <returns>描画画面上の矩形</returns>
		public RectangleF ImageBoundsToScreen(Rectangle rect){

			int drawPosX = DrawLeft;
			int drawPosY = DrawTop;
			double zoom   = DrawScale;
			// The origin is the image coordinate that falls at client x = 0, derived from the last
			// source rectangle instead of the scroll position. Example: _drawSrcLeft 50, DrawLeft
			// 0, scale 2 gives an origin of 50, so a rect at Left 60 maps to x 20 and its width
			// doubles.
			double originX = _drawSrcLeft - drawPosX / zoom;
			double originY = _drawSrcTop  - drawPosY / zoom;
			double posX = (rect.Left - originX) * zoom;
			double posY = (rect.Top  - originY) * zoom;
			double sizeW = rect.Width  * zoom;
			double sizeH = rect.Height * zoom;
			return new RectangleF((float)posX,(float)posY,(float)sizeW,(float)sizeH);
		}

		/// <summary>
		/// 点を画像の内側に包含する点に変換します。X、Y 座標が共に0未満の場合は x=0、y=0になって返ります。
		/// </summary>
		/// <param name="pt">画像上の点</param>
		/// <returns>画像上の点</returns>
		public Point AdjustPointInImage(Point pt){
			//-- 調整 --
			Point ptAdjusted = pt;
			DibProperty dib = new DibProperty(DIB);
			int nWidth  = dib.Width;
			int nHeight = dib.Height;
			// Clamps each axis to 0 through size − 1. For a 1000×800 image, (−5, 900) becomes (0,
			// 799).
			if(ptAdjusted.X < 0) ptAdjusted.X = 0;
			if(ptAdjusted.X >= nWidth)  ptAdjusted.X = nWidth - 1;
			if(ptAdjusted.Y < 0) ptAdjusted.Y = 0;
			if(ptAdjusted.Y >= nHeight) ptAdjusted.Y = nHeight - 1;
			return ptAdjusted;
		}

		/// <summary>
		/// 始点と終点が与えられた時、それらを含んだ矩形を作り出します。
		/// </summary>
		/// <param name="pt1">始点</param>
		/// <param name="pt2">終点</param>
		/// <returns>矩形</returns>
		public static Rectangle GetRectangle(Point pt1, Point pt2){
			// Either corner order gives the same rectangle. For example, (10,40) and (30,20) give
			// X 10, Y 20, width 20, height 20; the larger corner lies on Right and Bottom, which
			// Rectangle excludes.
			int tmpX = Math.Min(pt1.X, pt2.X);
			int tmpY = Math.Min(pt1.Y, pt2.Y);
			int tmpWidth  = Math.Abs(pt1.X - pt2.X);
			int tmpHeight = Math.Abs(pt1.Y - pt2.Y);
			return new Rectangle(tmpX, tmpY, tmpWidth, tmpHeight);
		}

		/// <summary>
		/// 画像中の指定位置を指定画面座標に移動させます。
		/// </summary>
		/// <param name="imagePos">画像上の点</param>
		/// <param name="screenPos">画面上の点</param>
		public void ScrollToScreenPoint(Point imagePos, Point screenPos){
			//-- ウィンドウが表示されていない時は何もしない --
			if(this.AutoScroll == false) return;

			//-- 現在のイメージサイズを計算 --
			double zoom = DrawScale;
			// The full zoomed image size serves as the upper limit for the scroll offset.
			Size size = ImageSize;
			double imageW = size.Width * zoom;
			double imageH = size.Height * zoom;
			int imageWidth  = (int)Math.Floor(imageW);
			int imageHeight = (int)Math.Floor(imageH);

			//-- 画面上の指定画像位置座標を計算 --
			double targetX = imagePos.X * zoom;
			// Example: scale 2, imagePos (300,200) and screenPos (100,50) give targets 600 and
			// 400, so the scroll offsets become 500 and 350 after clamping.
			double targetY = imagePos.Y * zoom;

			int positionX = 0;
			// Only an axis with a visible scrollbar is moved; the other axis is set to 0.
			if(this.HorizontalScroll.Visible == true){
				//-- 水平のスクロール位置を計算 --
				positionX = (int)Math.Floor(targetX - screenPos.X);
				//-- 水平のスクロール位置の調整 --
				positionX = System.Math.Min(Math.Max(positionX,0),imageWidth);
			}

			int positionY = 0;
			if(this.VerticalScroll.Visible == true){
				//-- 垂直のスクロール位置を計算 --
				positionY = (int)System.Math.Floor(targetY - screenPos.Y);
				//-- 垂直のスクロール位置の調整 --
				positionY = System.Math.Min(System.Math.Max(positionY,0),imageHeight);
			}
			//-- スクロール位置の設定 --
			this.AutoScrollPosition = new Point(positionX,positionY);
			Invalidate();
		}
		#endregion
		/// <summary>
		/// 図形の描画を設定します。
		/// </summary>
		/// <param name="memDC">デバイスコンテキストハンドル</param>
		/// <param name="clipRectangle">クリッピング矩形</param>
		protected virtual void DrawFigure(IntPtr memDC,Rectangle clipRectangle){
			// Called by DrawImage on the back-buffer DC after the image, ROI and frame and before
			// the blit, so overrides draw into the same frame. Calling the base keeps the scale
			// and grid lines.
			if(_visibleScale == true){
				DibProperty dib = new DibProperty(_hDIB);
				int width  = dib.Width;
				int height = dib.Height;
				ScaleAppearancePainter.Draw(memDC,_scaleAppearance,width,height,_drawLeft,_drawTop,_drawScale,AutoScrollPosition.X,AutoScrollPosition.Y,DisplayImageCalibration);
			}
			DrawGridLines(memDC,clipRectangle);
		}

		/// <summary>
		/// グリッド線を描画します。
		/// </summary>
		/// <param name="hDC">デバイスコンテキストハンドル</param>
		/// <param name="clipRectangle">クリッピング矩形</param>
		private void DrawGridLines(IntPtr hDC, Rectangle clipRectangle)
		{
			if(GridLinesVisible == false) return;

			// The clip is narrowed to the drawn image area so that lines never extend into the
			// centring margins.
			Rectangle drawRect = new Rectangle(_drawLeft,_drawTop,_drawWidth,_drawHeight);
			clipRectangle.Intersect(drawRect);

			DibProperty dib = new DibProperty(_hDIB);
			int width  = dib.Width;
			int height = dib.Height;

			//-- グリッド描画色(灰色)の描画設定 --
			IntPtr hPen = GDI32.CreatePen(GDI32.PenStyles.PS_SOLID, 1, 0xAAAAAA);
			// The gray pen is selected here, and the old pen is restored in finally before
			// deletion so the DC never keeps a deleted pen.
			IntPtr hPenSave = GDI32.SelectObject(hDC, hPen);

			try
			{
				//-- 垂直方向の線を描画 --
				if(GridLineVerticalInterval > 0)
				{
					for(int y = 0; y < height; y += GridLineVerticalInterval)
					{
						//-- 垂直位置の算出 --
						int dy = (int)(y * _drawScale) + _drawTop + AutoScrollPosition.Y;
						// Lines outside the narrowed clip are skipped, which limits GDI calls to
						// the area being repainted.
						if(dy >= clipRectangle.Top && dy <= clipRectangle.Bottom)
						{
							GDI32.POINT[] points = new GDI32.POINT[]{
								new GDI32.POINT(clipRectangle.Left,dy),
								new GDI32.POINT(clipRectangle.Right,dy)
							};
							GDI32.Polyline(hDC, points, points.Length);
						}
					}
				}
				//-- 水平方向の線を描画 --
				if(GridLineHorizontalInterval > 0)
				{
					for(int x = 0; x < width; x += GridLineHorizontalInterval)
					{
						//-- 水平位置の算出 --
						int dx = (int)(x * _drawScale) + _drawLeft + AutoScrollPosition.X;
						if(dx >= clipRectangle.Left && dx <= clipRectangle.Right)
						{
							GDI32.POINT[] points = new GDI32.POINT[]{
								new GDI32.POINT(dx,clipRectangle.Top),
								new GDI32.POINT(dx,clipRectangle.Bottom)
							};
							GDI32.Polyline(hDC, points, points.Length);
						}
					}
				}
			}
			finally
			{
				GDI32.SelectObject(hDC,hPenSave);
				GDI32.DeleteObject(hPen);
			}
		}
		/// <summary>
		/// オーバーレイ画像を描画します。
		/// </summary>
		/// <param name="g">グラフィックスオブジェクト</param>
		private void DrawOverlay(Graphics g){
			// A green fill with alpha 64 lets the image show through. It is drawn with GDI+ after
			// the GDI back buffer has been blitted, and is positioned from the last draw origin
			// and scale.
			if((_hDIB != IntPtr.Zero) && (_rectOverlap != Rectangle.Empty)){
                SolidBrush bgBrush = new SolidBrush(Color.FromArgb(64,0,192,0));

				//-- オーバレイ描画 --
                g.FillRectangle(bgBrush,
					_drawLeft + (int)(_rectOverlap.X * _drawScale),
					_drawTop  + (int)(_rectOverlap.Y * _drawScale),
					(int)(_rectOverlap.Width  * _drawScale),
					(int)(_rectOverlap.Height * _drawScale));
			}
		}

		/// <summary>
		/// 画像を描画します。
		/// </summary>
		/// <param name="hDC">デバイスコンテキストハンドル</param>
		/// <param name="clipRectangle">クリッピング矩形</param>
		private void DrawImage(IntPtr hDC, Rectangle clipRectangle)
		{
			if(_hDIB != IntPtr.Zero)
			{
				DibProperty dib = new DibProperty(_hDIB);
				int width  = dib.Width;
				int height = dib.Height;
				int scrollPositionX = AutoScrollPosition.X;
				int scrollPositionY = AutoScrollPosition.Y;
				// Zoomed image size, used only to decide whether to centre the image in scroll
				// mode.
				uint realWidth  = (uint)(_zoom * width);
				uint realHeight = (uint)(_zoom * height);

				Rectangle rect = this.ClientRectangle;
				//-- バックグラウンドDCの作成 --
				IntPtr memDC = GDI32.CreateCompatibleDC(hDC);
				if(memDC != IntPtr.Zero){
					//-- バックグラウンド用ビットマップの作成 --
					IntPtr hBitmap = GDI32.CreateCompatibleBitmap(hDC,rect.Width,rect.Height);
					if(hBitmap != IntPtr.Zero){
						//-- ビットマップの選択 --
						IntPtr hBitmapSave = GDI32.SelectObject(memDC,hBitmap);
						if(hBitmapSave != IntPtr.Zero){
							//-- DIBの描画 --

							//-- 背景を描画 --
							MultiImagePanel.ColorRef clrBack = default(MultiImagePanel.ColorRef);
                            // The background colour is built from ControlDark, matching the
                            // BackColor set in InitializeComponent.
                            clrBack.blue   = SystemColors.ControlDark.B;
                            clrBack.red    = SystemColors.ControlDark.R;
                            clrBack.green  = SystemColors.ControlDark.G;

							IntPtr hBackBrush = GDI32.CreateSolidBrush((int)clrBack.code);
							IntPtr hBackBrushSave = GDI32.SelectObject(memDC,hBackBrush);
							// The rectangle extends 10 pixels past every edge so that the pen
							// outline falls outside the bitmap and only the brush fill shows.
							GDI32.Rectangle(memDC,-10,-10,rect.Width+10,rect.Height+10);
							GDI32.SelectObject(memDC,hBackBrushSave);
							GDI32.DeleteObject(hBackBrush);

							//-- ストレッチモードの設定 --
							GDI32.SetStretchBltMode(memDC, (int)StretchMode.STRETCH_DELETESCANS);

							//-- 画像の描画パラメータの初期化 --
							int nDstPosX, nDstPosY, nSrcPosX, nSrcPosY, nSrcBottomPosY, nDstWidth, nDstHeight, nSrcWidth, nSrcHeight;
							nSrcPosX  = 0;
							nSrcPosY  = 0;
							nSrcWidth = width;
							nSrcHeight  = height;

							//-- 画像表示エリアに合わせて描画パラメータを調整する --
							nDstPosX = 0;
							nDstPosY = 0;
                            nDstWidth = width;
                            nDstHeight = height;

							if(_autoZoom == 1){
								// Scrollbars are turned off in fit mode; ScrollToScreenPoint
								// checks this flag and does nothing.
								AutoScroll = false;
								nSrcPosX = 0;
								nSrcPosY = 0;
								nSrcBottomPosY = 0;
								nSrcWidth  = width;
								nSrcHeight = height;
								// Fit mode compares aspect ratios. For a 1000×500 image (2.0) in a
								// 400×300 view (1.33), width limits the size: 400×200 at y 50. For
								// a 500×1000 image, height limits it: 150×300 at x 125.
								double rateImage = (double)width/(double)height;
								double rateView  = (double)rect.Width/(double)rect.Height;
								if(rateImage < 0){
									return;
								}
								if(rateView < rateImage){
									nDstWidth = rect.Width;
									nDstHeight = (int)(rect.Width/rateImage);
									nDstPosX = 0;
									nDstPosY = (int)(((double)rect.Height-(double)nDstHeight)/2.0);
								}else{
									nDstWidth = (int)(rect.Height*rateImage);
									nDstHeight = rect.Height;
									nDstPosX = (int)(((double)rect.Width-(double)nDstWidth)/2.0);
									nDstPosY = 0;
								}
							}else{
								AutoScroll = true;
								// AutoScrollPosition is negative when scrolled, so negating and
								// dividing by the zoom gives the first visible source pixel. For
								// example, scroll X −300 at zoom 2 gives 150.
								nSrcPosX = (int)(-scrollPositionX / _zoom);
								nSrcPosY = (int)(-scrollPositionY / _zoom);
								//-- 左下原点での転送元Ｙ座標 --
								nSrcBottomPosY = (int)(AutoScrollMinSize.Height / _zoom) - (int)(rect.Height / _zoom) - nSrcPosY - 1;
								// The extra source pixel covers a partly visible column or row at
								// the right or bottom edge.
								nSrcWidth   = (int)(rect.Width / _zoom) + 1;
								nSrcHeight  = (int)(rect.Height / _zoom) + 1;
								nDstPosX = 0;
								nDstPosY = 0;
								nDstWidth  = (int)(nSrcWidth * _zoom);
								nDstHeight = (int)(nSrcHeight * _zoom);
								// A zoomed image narrower or shorter than the client is centred.
								// For example, a width of 200 in a 400-pixel client starts at x
								// 100.
								if(realWidth < rect.Width){
									nDstPosX  = (int)((rect.Width - realWidth)/2.0);		// 幅が小さい場合は中央に表示
								}
								if(realHeight < rect.Height){
									nDstPosY  = (int)((rect.Height- realHeight)/2.0);	// 高さが小さい場合は中央に表示
								}
							}

							// The bits stay locked only while StretchDIBits reads them.
							IntPtr bmpData = Kernel32.GlobalLock(_bitmapData, false);
							if(highSpeedDrawMode == true){
								//-- ハイスピードモード時は、表示ウィンドウの座標系に対応する座標を
								//-- 左下原点としてボーダーした上で、描画先座標を作成する --
								int invalidDrawDstPosX  = clipRectangle.X;
								int invalidDrawDstPosY  = clipRectangle.Y;
								int invalidDrawDstWidth = clipRectangle.Width;
								int invalidDrawDstHeight= clipRectangle.Height;
								// Only the clip rectangle is transferred. Its destination position
								// is mapped back to source pixels using the destination-to-source
								// ratio, then flipped to a bottom origin using the full image
								// height. This path does not use nSrcBottomPosY.
								double invalidDrawRateX = (double)nDstWidth/(double)nSrcWidth;
								double invalidDrawRateY = (double)nDstHeight/(double)nSrcHeight;
								int invalidDrawSrcWidth  = (int)Math.Round(clipRectangle.Width/invalidDrawRateX);
								int invalidDrawSrcHeight = (int)Math.Round(clipRectangle.Height/invalidDrawRateY);
								//-- 左上隅を始点とした場合の座標 --
								int invalidDrawSrcPosY   = (int)Math.Round((clipRectangle.Top-nDstPosY)/invalidDrawRateY)+nSrcPosY;
								//-- ここで左下原点に座標変換 --
								invalidDrawSrcPosY = height-invalidDrawSrcHeight-invalidDrawSrcPosY;
								int invalidDrawSrcPosX   = (int)Math.Round((clipRectangle.Left-nDstPosX)/invalidDrawRateX)+nSrcPosX;

								GDI32.StretchDIBits(
									memDC,
									invalidDrawDstPosX, invalidDrawDstPosY, invalidDrawDstWidth, invalidDrawDstHeight,
									invalidDrawSrcPosX, invalidDrawSrcPosY, invalidDrawSrcWidth, invalidDrawSrcHeight,
									bmpData, _bitmapInfoHeader, 0, (uint)RasterOperations.SRCCOPY);
							}else{
								GDI32.StretchDIBits(
									memDC,
									nDstPosX,nDstPosY,nDstWidth,nDstHeight,
									nSrcPosX,nSrcBottomPosY,nSrcWidth,nSrcHeight,
									bmpData, _bitmapInfoHeader, 0, (uint)RasterOperations.SRCCOPY);
							}
							Kernel32.GlobalUnlock(_bitmapData);

							//-- 描画に使用したパラメータを保持する --
							_drawScale   = (double)nDstWidth / (double)nSrcWidth;
							_drawLeft    = nDstPosX;
							_drawTop     = nDstPosY;
							_drawWidth   = nDstWidth;
							_drawHeight  = nDstHeight;
							_drawSrcLeft   = nSrcPosX;
							_drawSrcTop    = nSrcPosY;
							_drawSrcWidth  = nSrcWidth;
							_drawSrcHeight = nSrcHeight;

							if(_rectRoi != Rectangle.Empty){
								//-- ROI 描画 --
								IntPtr hROIPen = GDI32.CreatePen(
									GDI32.PenStyles.PS_SOLID,1,
									GDI32.RGB(_roiColor.R,_roiColor.G,_roiColor.B));
								// R2_COPYPEN draws the pen colour as-is, whatever raster mode was
								// set before.
								GDI32.SetROP2(memDC,13);	// R2_COPYPEN
								IntPtr hPenSave = GDI32.SelectObject(memDC,hROIPen);
								IntPtr hBrushSave = GDI32.SelectObject(memDC,GDI32.GetStockObject(GDI32.NULL_BRUSH));
								// The ROI is kept in image pixels and mapped with the new
								// destination origin and scale. Example: ROI X 75 at scale 2 with
								// nDstPosX 0 gives left 150. The null brush leaves it as an
								// outline.
								int rectROILeft   = nDstPosX + (int)(_rectRoi.X * _drawScale);
								int rectROITop    = nDstPosY + (int)(_rectRoi.Y * _drawScale);
								int rectROIRight  = rectROILeft + (int)(_rectRoi.Width * _drawScale);
								int rectROIBottom = rectROITop  + (int)(_rectRoi.Height * _drawScale);
								GDI32.Rectangle(memDC,rectROILeft,rectROITop,rectROIRight,rectROIBottom);
								GDI32.SelectObject(memDC,hBrushSave);
								GDI32.SelectObject(memDC,hPenSave);
								GDI32.DeleteObject(hROIPen);
							}

							if(_visibleFrame == true){
								//-- フレーム描画 --
								IntPtr hFramePen = GDI32.CreatePen(
									GDI32.PenStyles.PS_SOLID,1,
									GDI32.RGB(_frameColor.R,_frameColor.G,_frameColor.B));
								GDI32.SetROP2(memDC,13);	// R2_COPYPEN
								IntPtr hPenSave = GDI32.SelectObject(memDC,hFramePen);
								IntPtr hBrushSave = GDI32.SelectObject(memDC,GDI32.GetStockObject(GDI32.NULL_BRUSH));
                                // The frame outlines the destination rectangle of the image,
                                // including the centring offset.
                                GDI32.Rectangle(memDC,nDstPosX,nDstPosY,nDstPosX + nDstWidth,nDstPosY + nDstHeight);
								GDI32.SelectObject(memDC,hBrushSave);
								GDI32.SelectObject(memDC,hPenSave);
								GDI32.DeleteObject(hFramePen);
							}

							//-- 図形描画 --
							DrawFigure(memDC,clipRectangle);

							//-- バックグラウンドから画面へビットブリットする --
							GDI32.BitBlt(hDC,0,0,rect.Width,rect.Height,memDC,0,0,(int)RasterOperations.SRCCOPY);

							//-- ビットマップを元に戻す --
							GDI32.SelectObject(memDC,hBitmapSave);
							//-- ビットマップを削除する --
							GDI32.DeleteObject(hBitmap);
							//-- バックグラウンドDCを削除する --
							GDI32.DeleteDC(memDC);
						}
					}
				}
			}
		}
		#endregion
		#region プロテクトメソッド

		/// <summary>
		/// ゼロから100%にズーム設定します。
		/// </summary>
		void Zoom100(){
			// Resets to a zoom of 1 with the scroll origin at the top left.
			if(_hDIB == IntPtr.Zero) return;
			DibProperty dib = new DibProperty(_hDIB);
			int cxDIB = dib.Width;		// DIB の幅を取得
			int cyDIB = dib.Height;		// DIB の高さを取得
			this.AutoScrollMinSize = new Size(cxDIB, cyDIB);
			AutoScrollPosition = new Point(0,0);
			_zoom = 1.0;
			Invalidate();
		}

		/// <summary>
		/// 拡大縮小率によってスクロールバーおよび描画を更新します。
		/// </summary>
		/// <param name="keepScrollPosition">スクロール位置の比率を保持する場合は true</param>
		private void UpdateZoom(bool keepScrollPosition){
			if(_hDIB == IntPtr.Zero){
				// Without an image the scroll area is removed.
				this.AutoScrollMinSize = Size.Empty;
				return;
			}

			DibProperty dib = new DibProperty(_hDIB);
			int cxDIB = dib.Width;
			int cyDIB = dib.Height;

			//-- 比率 --
			double sizeRateX = (double)(-this.AutoScrollPosition.X) / (this.ClientRectangle.Width - this.AutoScrollMinSize.Width);
			double sizeRateY = (double)(-this.AutoScrollPosition.Y) / (this.ClientRectangle.Height - this.AutoScrollMinSize.Height);

			//-- AutoScrollMinSizeの設定 --
			this.AutoScrollMinSize = new Size((int)(cxDIB * _zoom),(int)(cyDIB * _zoom));

			if(keepScrollPosition){
				//-- AutoScrollPositionの算出 --
				int tmpX = (int)((this.ClientRectangle.Width  - this.AutoScrollMinSize.Width ) * sizeRateX);
				// Reapplies the saved fraction. Continuing the example with content 2000 gives
				// (400 − 2000) × −0.5 = 800, again half the range.
				int tmpY = (int)((this.ClientRectangle.Height - this.AutoScrollMinSize.Height) * sizeRateY);

				//-- AutoScrollPositionの設定 --
				this.AutoScrollPosition = new Point(tmpX,tmpY);
			}

			//--再描画 --
			Invalidate();
		}
		#endregion

		#region オーバーライドメソッド
		/// <summary>
		/// マウスのボタンが押されたときに発生するイベントです。
		/// </summary>
		/// <param name="e">ＭｏｕｓｅＥｖｅｎｔＡｒｇｓ</param>
		protected override void OnMouseDown(MouseEventArgs e){
			//-- ＲＯＩを描画エリアのマウス位置にセット --
			int roiX = (int)((e.X - _drawLeft)/_drawScale - _roiWidth/2);
			int roiY = (int)((e.Y - _drawTop )/_drawScale - _roiWidth/2);
			int roiW = _roiWidth;
			int roiH = _roiWidth;
			_rectRoi = new Rectangle(roiX,roiY,roiW,roiH);
			Invalidate();
			base.OnMouseDown(e);
		}

		/// <summary>
		/// マウスのホイールが回転したときに発生するメソッド
		/// </summary>
		/// <param name="e">e</param>
		protected override void OnMouseWheel(MouseEventArgs e){
			// When OnImageMouseWheel has handlers, wheel input never scrolls. It is forwarded only
			// while the pointer is over the last drawn image area; otherwise the base scrolling
			// applies.
			if(OnImageMouseWheel != null){
				if(this.DIB == IntPtr.Zero) return;
				Rectangle rect = new Rectangle(_drawLeft,_drawTop,_drawWidth,_drawHeight);
				if(rect.Contains(e.Location)){
					OnImageMouseWheel(this,e);
				}
				return;
			}
			base.OnMouseWheel (e);
		}

		/// <summary>
		/// コントロールに再描画が必要なときに発生します。
		/// </summary>
		/// <param name="e">e</param>
		protected override void OnPaint(PaintEventArgs e){
			// The OnPaintBackground override below is empty, so the base version is called
			// directly to paint a blank panel.
			if(_hDIB == IntPtr.Zero){
				//-- 画像ハンドルがゼロならば、バックグラウンドを描画 --
				base.OnPaintBackground(e);
				return;
			}

			//-- イメージ描画 --
			IntPtr hDC = e.Graphics.GetHdc();
			DrawImage(hDC, e.ClipRectangle);
			e.Graphics.ReleaseHdc(hDC);

			//-- オーバーレイ描画 --
			DrawOverlay(e.Graphics);

			base.OnPaint(e);
		}

		/// <summary>
		/// オーバーライドして画像の外側の描画を制御するメソッドです。
		/// </summary>
		/// <param name="pevent"></param>
		protected override void OnPaintBackground(PaintEventArgs pevent){
		}
		#endregion

		#region イベントメソッド
		private void ImagePanel_Resize(object sender, System.EventArgs e) {
			// Fit-mode size and centring depend on the client size, so any resize needs a full
			// repaint.
			Invalidate();
		}
		#endregion

		#region オーバーライドメソッド

		/// <summary>
		/// オーバーライドしてスクロールバーの動作を制御するメソッドです。
		/// </summary>
		/// <param name="m"></param>
		protected override void WndProc(ref Message m) {

			// The events are raised before base.WndProc handles the message, so handlers see
			// AutoScrollPosition before this scroll is applied.
			switch(m.Msg){
				//-- スクロールによるデータ変更を記憶しておく --
				//-- 水平のスクロールを検出
				case 0x0114:	//-- WM_HSCROLL --
					if(OnHScroll != null) OnHScroll(this,EventArgs.Empty);
					break;
				case 0x0115:	//-- WM_VSCROLL --
					if(OnVScroll != null) OnVScroll(this,EventArgs.Empty);
					break;
				default:
					break;
			}
			base.WndProc (ref m);
		}
		#endregion

		#region static メソッド
		/// <summary>
		/// スクロール位置単位の調整(少ない方へ)
		/// </summary>
		/// <param name="scrollSize">スクロールバーの設定値</param>
		/// <param name="dDrawScale">描画倍率</param>
		/// <returns>調整後のスクロールバーの設定値</returns>
		private static int RoundOffScrollUnit(int scrollSize, double dDrawScale){
			// Same rounding as the instance overload, but takes the scale as an argument.
			// Truncation goes toward zero, so −250 at scale 3 becomes −249.
			int nRoundOffScrollUnit = scrollSize;
			if(1.0 < dDrawScale){		//拡大した場合
				nRoundOffScrollUnit = (int)(scrollSize/dDrawScale);
				nRoundOffScrollUnit = (int)(nRoundOffScrollUnit*dDrawScale);
			}
			return (nRoundOffScrollUnit);
		}
		#endregion
	}
}
