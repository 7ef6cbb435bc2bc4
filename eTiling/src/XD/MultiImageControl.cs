/*
 * Shows the captured image tiles of a TiledImageMap and the live camera frame, scaled by a
 * magnification and placed around a center point and scroll offset. Setup must run first: it reads
 * the camera frame size, subscribes to the map's add and remove events, sets the scroll range and
 * starts the 50 ms timer. On each tick the live frame is snapped and, once a reference image is
 * set through LastSnapImage and matching is on, a ShiftDetector measures the live frame's shift
 * against it to move the live tile and possibly raise AutoSnapSatisfied. Painting composes all
 * sources into offscreen GDI bitmaps, then adds borders, the live outline and detection text.
 * ModelToScreen is the shared mapping used for drawing, range checks and partial invalidation.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using MiraTo;
using MiraTo.Imaging;
using MiraTo.Camera;


namespace eTiling.XD {
public partial class MultiImageControl : UserControl {
	VcamHelperEx vcam;
	Size imageSize;
	TiledImageMap imageMap;
	ShiftDetector detector;
	/// <summary>
	/// Fraction of the frame width or height that a matched shift must reach before
	/// AutoSnapSatisfied is raised.
	/// </summary>
	double autoSnapThreshold;
	/// <summary>
	/// Stays null until the first detection; Paint draws its text only when set.
	/// </summary>
	ShiftResult lastResult;

	double magnification = 1.0;
	public double Magnification {
		get { return magnification;}
		// Only repaints; the scroll range follows the new value only after SetScrollStatus is
		// called.
		set { magnification = value; Invalidate();}
	}

	/// <summary>
	/// Model point that ModelToScreen keeps at the center of the client area.
	/// </summary>
	Point centerImageLocation = new Point(0, 0);

	/// <summary>
	/// Extra screen offset that ModelToScreen adds next to AutoScrollPosition; SetScrollStatus sets
	/// it and the Scroll handler changes it.
	/// </summary>
	Size scrollValue = Size.Empty;
	Size startControlSize = Size.Empty;

	bool matchingEnabled = true;

	public MultiImageControl() {
		InitializeComponent();
		this.Resize += WindowResize;
		MiraTo.Profile.Ini ini = new MiraTo.Profile.Ini(ApplicationSetting.CombineAppDataFolder("ProfileXd.ini"));
		autoSnapThreshold = ini.GetValue("Detect", "AutoSnapThreshold", 0.3);
	}

	/// <summary>
	/// Raised from the timer tick when a matched shift reaches autoSnapThreshold on either axis.
	/// </summary>
	public event EventHandler AutoSnapSatisfied;

	FileImageSource lastSnapImage = null;
	/// <summary>
	/// Turning this off stops both live snapping and shift matching, because both run only in the
	/// timer tick.
	/// </summary>
	public bool LiveEnabled {
		get { return timer1.Enabled; }
		set { timer1.Enabled = value; }
	}
	public FileImageSource LastSnapImage {
		get { return lastSnapImage; }
		set {
			// detector を置き換えて古いものを廃棄する
			if (detector != null){
				detector.Dispose();
				detector = null;
			}
			lastSnapImage = value;

			// The detector is built while the image data is held and released in finally.
			// Assigning null leaves no detector, so the tick skips matching.
			if (lastSnapImage != null) {
				IntPtr _pDib = IntPtr.Zero;
				try {
					_pDib = lastSnapImage.GetImageData();
					ImageData _imageData = Utility.MarshalPtrToImageData(_pDib);
					detector = new ShiftDetector(lastSnapImage.DibHeader, _imageData.Scan0);
				} finally {
					lastSnapImage.ReleaseImageData(_pDib);
				}
			}
		}
	}
	public Point CenterImageLocation {
		get { return centerImageLocation; }
		set { centerImageLocation = value; }
	}
	public bool MatchingEnabled {
		get { return matchingEnabled; }
		set { matchingEnabled = value; }
	}

 // add 13.11.08 キャプチャした画像の情報を取得する
	public IntPtr GetCapJaldanixImageData() {
		// Vsi形式の画像を取得するにはVsiAllocImageData(JaldanixFreeImageData)で確保した設定画像用メモリにコピーする
		LiveImageSource _imagesource = imageMap.GetLiveImageSource();
		// The returned pointer comes from JaldanixAllocImageData and belongs to the caller. The
		// live data is released in finally even after the return.
		IntPtr _hData = _imagesource.GetImageData();
		//vsiで確保したメモリ領域にコピー
		try {
			ImageData _image = Utility.MarshalPtrToImageData(_hData);
			IntPtr _ptr = JaldanixCommon.JaldanixAllocImageData((int)_image.Width, (int)_image.Height, _image.PixelFormat);
			JaldanixCommon.JaldanixCopyImageData(_hData, _ptr);
			return _ptr;
		} finally {
			_imagesource.ReleaseImageData(_hData);
		}
	}

	/// <summary>
	/// Clears any earlier reference image and detector, so matching stays off until LastSnapImage
	/// is set again. The field is cleared directly, not through the property.
	/// </summary>
	public void Setup(VcamHelperEx camera, TiledImageMap imageMap) {
		this.vcam = camera;
		this.imageMap = imageMap;

		int width, height, bpp;
		JaldanixPixelFormat pxFormat;
		// The frame size becomes imageSize: the size of the stretch buffer in DrawImages and the
		// basis of the auto-snap threshold.
		vcam.CamGetFrameSize(out width, out height, out bpp, out pxFormat);
		imageSize = new Size(width, height);

		lastSnapImage = null;
		if (detector != null){
			detector.Dispose();
			detector = null;
		}

		imageMap.ImageSourceAdded += ImageSourceAdded;
		imageMap.ImageSourceRemove += ImageSourceRemove;

		SetScrollStatus();

		timer1.Start();
	}

	/// <summary>
	/// The canvas is 10000 model units square, scaled by magnification. At 0.5 that gives 5000. A
	/// 561x435 control is smaller, so the else branch sets AutoScrollMinSize to 5000x5000 and
	/// scrolls so the canvas midpoint (2500) sits at the view center.
	/// </summary>
	public void SetScrollStatus() {
		int _actImageSize = (int)(10000 * magnification);

		int _orgValue = 0;
		this.scrollValue = Size.Empty;

		// When the control is wider or taller than the canvas, the minimum scroll size is clamped
		// per axis to the canvas size plus one, and no extra offset is used.
		if (this.Size.Width > _actImageSize || this.Size.Height > _actImageSize) {
			int _width = 0;
			int _height = 0;
			if (this.Size.Width > _actImageSize) {
				_width = _actImageSize;
			} else {
				_width = this.Size.Width;
			}
			if (this.Size.Height > _actImageSize) {
				_height = _actImageSize;
			} else {
				_height = this.Size.Height;
			}

			_orgValue = 1;

			this.AutoScrollMinSize = new Size(_width + _orgValue, _height + _orgValue);
			this.scrollValue = Size.Empty;
		} else {
			if (startControlSize != Size.Empty) {
				this.Size = startControlSize;
			}
			// scrollValue gets the same offset as AutoScrollPosition. ModelToScreen adds both, and
			// AutoScrollPosition reads back as a negative value, so the two cancel at the start
			// position.
			_orgValue = _actImageSize / 2;
			this.AutoScrollMinSize = new Size(_actImageSize, _actImageSize);
			this.AutoScrollPosition = new Point(_orgValue - this.ClientSize.Width / 2, _orgValue - this.ClientSize.Height / 2);
			this.scrollValue = new Size(_orgValue - this.ClientSize.Width / 2, _orgValue - this.ClientSize.Height / 2);
		}

		Invalidate();
	}

	/// <summary>
	/// Adds the live tile's scaled location to scrollValue and clamps it to AutoScrollMinSize. At
	/// magnification 1, scrollValue (100,200) and live at (50,30) give (150,230).
	/// </summary>
	public void LiveLocationToCenter() {
		LiveImageSource _target = imageMap.GetLiveImageSource();
		Point _movePoint = new Point(scrollValue.Width + (int)(_target.Location.X * magnification), scrollValue.Height + (int)(_target.Location.Y * magnification));
		if (AutoScrollMinSize.Width < _movePoint.X) {
			_movePoint.X = AutoScrollMinSize.Width;
		}
		if (AutoScrollMinSize.Height < _movePoint.Y) {
			_movePoint.Y = AutoScrollMinSize.Height;
		}

		AutoScrollPosition = _movePoint;
	}

	/// <summary>
	/// Takes the offset from imageMap.TopLeft, scales it, shifts it so centerImageLocation lands at
	/// the client center, then adds scroll offsets. Example: TopLeft (0,0), magnification 2, rect
	/// (10,10,5,5), center (20,20), client 200x100, no scroll: x = 20+100-40 = 80, y = 20+50-40 =
	/// 30, giving (80,30,10,10).
	/// </summary>
	public Rectangle ModelToScreen(Rectangle imageRect) {
		int _x = (int)((imageRect.Location.X - imageMap.TopLeft.X) * magnification);
		int _y = (int)((imageRect.Location.Y - imageMap.TopLeft.Y) * magnification);
		Size _imageSize = new Size((int)(imageMap.Size.Width * magnification), (int)(imageMap.Size.Height * magnification));

		int _cX = (centerImageLocation.X - imageMap.TopLeft.X);
		_x += ClientSize.Width / 2 - (int)(_cX * magnification);

		int _cY = (centerImageLocation.Y - imageMap.TopLeft.Y);
		_y += ClientSize.Height / 2 - (int)(_cY * magnification);
		Point _screenPos = new Point(_x + (AutoScrollPosition.X + scrollValue.Width), _y + (AutoScrollPosition.Y + scrollValue.Height));
		Size _screenSize = new Size((int)(imageRect.Width * magnification), (int)(imageRect.Height * magnification));

		return new Rectangle(_screenPos, _screenSize);
	}
	/// <summary>
	/// Divides by magnification and truncates; at 0.5, (150,75) gives (300,150). The center,
	/// TopLeft and scroll offsets that ModelToScreen adds are not removed here.
	/// </summary>
	public Point ChangeModelLocation(Point screenLocation) {
		Point _location;
		if (magnification < 1.0) {
			_location = new Point((int)(screenLocation.X / magnification), (int)(screenLocation.Y / magnification));
		} else {
			_location = new Point((int)(screenLocation.X / magnification), (int)(screenLocation.Y / magnification));
		}
		return _location;
	}

	/// <summary>
	/// Same effect as setting LiveEnabled.
	/// </summary>
	public void StarCameraTimer() { timer1.Start(); }
	public void StopCameraTimer() { timer1.Stop(); }

	// GDIを用いてすべてのデータ画像を描画する.
	// Blendを考慮（考慮たつもり）して描画する.
	// LiveはValidとかInvalidとか考慮してないです.
	// 当たり判定とかもやってない.
	void DrawImages(IntPtr hDC, Rectangle _clipRectangle) {
		// Nothing can be drawn before Setup has supplied the camera and map.
		if (vcam == null || imageMap == null) {
			return;
		}
		IImageSource[] sources = imageMap.ImageSourceList;

		// Bitblt用DC
		IntPtr hDCTemp = Win32API.GDI32.CreateCompatibleDC(hDC);
		// Back buffer the size of the control. All sources are composed here and copied to hDC
		// with one BitBlt at the end.
		IntPtr hDNBitmapTemp = Win32API.GDI32.CreateCompatibleBitmap(hDC, this.Width, this.Height);
		IntPtr hOldDC1 = Win32API.GDI32.SelectObject(hDCTemp, hDNBitmapTemp);

		// StretchBlt用DC
		IntPtr hDCStrethced = Win32API.GDI32.CreateCompatibleDC(hDC);
		// Frame-sized buffer: each source is drawn into it at full frame size, then AlphaBlend
		// stretches it onto its screen rectangle.
		IntPtr hDNBitmapStrethced = Win32API.GDI32.CreateCompatibleBitmap(hDC, imageSize.Width, imageSize.Height);
		IntPtr hOldDC2 = Win32API.GDI32.SelectObject(hDCStrethced, hDNBitmapStrethced);
		try {
			// 拡大縮小時の描画モードを設定
			Win32API.GDI32.SetStretchBltMode(hDCTemp, 3);

			// First pass draws every source that touches the clip opaquely into the back buffer,
			// last to first.
			for (int i = sources.Length - 1; i >= 0; i--) {//Zが小さい順に描画
				IImageSource image = sources[i];
				Rectangle imageRect = ModelToScreen(image.GetImageBounds());// スクリーン座標に変換した矩形
				Rectangle region = Rectangle.Intersect(imageRect, _clipRectangle);// 表示する部分がコントロールの全面かどうか判定用
				if (region.IsEmpty == false) {// 表示するものがあるもののみ描画
					image.Draw(hDCTemp, imageRect);
				}
			}

			Win32API.GDI32.BLENDFUNCTION blendFunction = new Win32API.GDI32.BLENDFUNCTION();
			blendFunction.BlendOp = 0;
			blendFunction.BlendFlags = 0;
			// 透明化を考慮してαを計算しながら描画していく
			for (int i = 0; i < sources.Length; i++) {
				var image = sources[i];
				var imageRect = ModelToScreen(image.GetImageBounds());// スクリーン座標に変換した矩形
				if (Rectangle.Intersect(imageRect, _clipRectangle).IsEmpty == true) {// 表示範囲外の場合はスキップ
					continue;
				}

				// Second pass runs first to last, the reverse of the first pass, blending each
				// source over the first-pass result.
				image.Draw(hDCStrethced, new Rectangle(0, 0, imageSize.Width, imageSize.Height));// 拡大は常にする

				// The source's Alpha is used as one constant alpha for the whole image; 255 is
				// opaque.
				blendFunction.SourceConstantAlpha = (byte)image.Alpha;
				// ライブかつインビジブルはブレンドしない
				if (image is LiveImageSource && ((LiveImageSource)image).IsVisible == false) {
					continue;
				}

				// Stretches the frame-sized buffer to imageRect. AlphaFormat is left at 0, so only
				// the constant alpha is applied.
				Win32API.GDI32.AlphaBlend(
					hDCTemp.ToInt32(), imageRect.X, imageRect.Y, imageRect.Width, imageRect.Height,
					hDCStrethced.ToInt32(), 0, 0, imageSize.Width, imageSize.Height,
					blendFunction
				);
			}

			// Bitmapをdchにbitblt
			Win32API.GDI32.BitBlt(hDC, 0, 0, this.Width, this.Height, hDCTemp, 0, 0, 0x00CC0020);

		} finally {
			// 後始末
			Win32API.GDI32.SelectObject(hDCTemp, hOldDC1);
			// The old bitmap was selected back just above, so the temporary bitmap is no longer
			// selected into the DC when it is deleted.
			Win32API.GDI32.DeleteObject(hDNBitmapTemp);
			Win32API.GDI32.DeleteDC(hDCTemp);

			Win32API.GDI32.SelectObject(hDCStrethced, hOldDC2);
			Win32API.GDI32.DeleteObject(hDNBitmapStrethced);
			Win32API.GDI32.DeleteDC(hDCStrethced);
		}
	}

 	/// <summary>
 	/// Runs every 50 ms while the timer is enabled; it does nothing until Setup has supplied a
 	/// camera.
 	/// </summary>
 	void timer1_Tick(object sender, EventArgs e) {
		if(vcam == null){
			return;
		}
		LiveImageSource live = imageMap.GetLiveImageSource();
		live.SnapLiveImage();

		// Matching needs a detector, which only exists after a non-null LastSnapImage.
		if (detector != null && matchingEnabled) {
			IntPtr _dib = live.GetImageData();
			try {
				ImageData _imageData = Utility.MarshalPtrToImageData(_dib);
				ShiftResult _result = detector.Detect(live.DibHeader, _imageData.Scan0);

				// Paint uses this flag to choose the blue outline or the red crossed one.
				live.IsLocationValid = _result.IsMatch;

				if (_result.IsMatch == true) {//うまくマッチした場合
					// シフト矩形用のスクリーン座標系矩形
					Point _movedLocation = new Point(
						LastSnapImage.Location.X + _result.ShiftSize.Width,
						LastSnapImage.Location.Y + _result.ShiftSize.Height);
					Rectangle _movedRectangle = ModelToScreen(new Rectangle(_movedLocation, live.Size));

					//スクロールにより移動
					_movedRectangle.X += -(AutoScrollPosition.X);
					// Subtracting AutoScrollPosition (zero or negative) turns the screen rectangle
					// into canvas coordinates for the range check.
					_movedRectangle.Y += -(AutoScrollPosition.Y);

					//スクロール範囲外の場合は更新しない
					if (_movedRectangle.Right > AutoScrollMinSize.Width || _movedRectangle.X < 0) {
						// Returning here still runs finally, but the live tile does not move and
						// lastResult keeps its previous value.
						return;
					}
					if (_movedRectangle.Bottom > AutoScrollMinSize.Height || _movedRectangle.Y < 0) {
						return;
					}

					// The live tile is placed at the reference image's location plus the measured
					// shift.
					live.Location = lastSnapImage.Location + _result.ShiftSize;// 値代入でLocationChangeが走りInvalidateされる

					//自動連写の条件を満たしたらイベントを発行する
					if (Math.Abs(_result.ShiftSize.Width) >= (int)(imageSize.Width * autoSnapThreshold) ||
							Math.Abs(_result.ShiftSize.Height) >= (int)(imageSize.Height * autoSnapThreshold)) {
						// Example: a 640-pixel frame width with threshold 0.3 gives 192, so a
						// width shift of -200 raises the event.
						if (AutoSnapSatisfied != null) {
							AutoSnapSatisfied(this, EventArgs.Empty);
						}
					}
				}
				lastResult = _result;
			} finally {
				live.ReleaseImageData(_dib);
			}
		}
 	}

	/// <summary>
	/// scrollValue moves opposite to the scroll bar. A horizontal move from 100 to 130 lowers
	/// scrollValue.Width by 30.
	/// </summary>
	void MultiImageControl_Scroll(object sender, ScrollEventArgs e) {
		int _scrollValue = e.NewValue - e.OldValue;//上から,右から

		if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll) {//水平
			scrollValue = new Size(scrollValue.Width - _scrollValue, scrollValue.Height);
		} else {
			scrollValue = new Size(scrollValue.Width, scrollValue.Height - _scrollValue);
		}

		Invalidate();
	}

	void WindowResize(object sender, EventArgs e) {
		Invalidate();
	}

	/// <summary>
	/// Draw order is composed images, file borders, live outline, then detection text. The HDC is
	/// released before any Graphics drawing.
	/// </summary>
	void MultiImageControl_Paint(object sender, PaintEventArgs e) {
		if (imageMap == null) {
			return;
		}
		IntPtr hDC = e.Graphics.GetHdc();
		try {
			DrawImages(hDC, e.ClipRectangle);
		} finally {
			e.Graphics.ReleaseHdc(hDC);
		}

		foreach (var image in imageMap.ImageSourceList) {
			if (image is FileImageSource){
				FileImageSource fs = (FileImageSource)image;
				if (fs.BorderColor != Color.Transparent) {
					using (Pen pen = new Pen(fs.BorderColor)) {
						Rectangle rect = ModelToScreen(fs.GetImageBounds());
						// Shrinking by one keeps the right and bottom edges inside the tile,
						// because DrawRectangle covers width+1 pixels.
						rect.Width -= 1;
						rect.Height -= 1;
						e.Graphics.DrawRectangle(pen, rect);
					}
				}
			}
		}

		// 最後にLiveを描画
		LiveImageSource live = imageMap.GetLiveImageSource();
		if (live.IsVisible) {
			Rectangle imageBounds = ModelToScreen(live.GetImageBounds());
			// Insets the 2-pixel pen by one pixel on each side.
			imageBounds.X += 1;
			imageBounds.Y += 1;
			imageBounds.Width -= 2;
			imageBounds.Height -= 2;
			// Blue when the location is valid or matching is off; otherwise a red box with a
			// cross.
			if (live.IsLocationValid || MatchingEnabled == false) {//位置が有効な場合
				using (Pen pen = new Pen(Color.Blue, 2)) {
					e.Graphics.DrawRectangle(pen, imageBounds);
				}
			} else {//位置が無効な場合
				using (Pen pen = new Pen(Color.Red, 2)) {
					e.Graphics.DrawRectangle(pen, imageBounds);
					e.Graphics.DrawLine(pen, imageBounds.Location, new Point(imageBounds.Location.X + imageBounds.Width, imageBounds.Y + imageBounds.Height));
					e.Graphics.DrawLine(pen, new Point(imageBounds.X + imageBounds.Width, imageBounds.Y), new Point(imageBounds.X, imageBounds.Y + imageBounds.Height));
				}
			}
		}

		if (lastResult != null) {
			LiveImageSource _live = imageMap.GetLiveImageSource();
			// Shows the last result with the current tick count at the live tile's corner, and the
			// detector's search bounds 20 pixels below.
			string text = string.Format("{0} ({1})", lastResult, Environment.TickCount);
			e.Graphics.DrawString(text, this.Font, Brushes.Yellow, ModelToScreen(_live.GetImageBounds()).Location);
			if (detector != null) {
				string text1 = string.Format("{0}, {1} - {2}, {3}",
					detector.SearchBounds.Left,
					detector.SearchBounds.Top,
					detector.SearchBounds.Right,
					detector.SearchBounds.Bottom);
				e.Graphics.DrawString(text1, this.Font, Brushes.Yellow, ModelToScreen(_live.GetImageBounds()).Location + new Size(0, 20));
			}
		}
	}


	/// <summary>
	/// Subscribing here lets later moves and redraws of this source invalidate only the area it
	/// covers.
	/// </summary>
	void ImageSourceAdded(object sender, ImageSourceListEventArgs e) {
		e.ImageSource.LocationChange += ImageSourceLocationChange;
		e.ImageSource.Invalidated += ImageSource_Invalidated;
		Rectangle imageRect = ModelToScreen(e.ImageSource.GetImageBounds());
		Invalidate(imageRect);
	}
	void ImageSourceRemove(object sender, ImageSourceListEventArgs e) {
		e.ImageSource.LocationChange -= ImageSourceLocationChange;
		e.ImageSource.Invalidated -= ImageSource_Invalidated;
		Rectangle imageRect = ModelToScreen(e.ImageSource.GetImageBounds());
		// Grows two pixels on each side so the border lines drawn in Paint are cleared too.
		imageRect.X -= 2; imageRect.Y -= 2; imageRect.Width += 4; imageRect.Height += 4;
		Invalidate(imageRect);
	}
	void ImageSourceLocationChange(object sender, LocationChangeEventArgs e) {
		// Repaints the union of the old and new positions, grown by one pixel on each side.
		Rectangle oldRect = ModelToScreen(new Rectangle(e.OldLocation, ((IImageSource)sender).Size));
		Rectangle newRect = ModelToScreen(new Rectangle(e.NewLocation, ((IImageSource)sender).Size));
		Rectangle clipRect = Rectangle.Union(oldRect, newRect);
		clipRect.Width += 2;
		clipRect.Height += 2;
		clipRect.X -= 1;
		clipRect.Y -= 1;
		Invalidate(clipRect);
	}
	private void ImageSource_Invalidated(object sender, EventArgs e) {
		var source = (IImageSource)sender;
		Rectangle invalidRect = ModelToScreen(source.GetImageBounds());
		// Offset then Inflate move the left and top edges out by 3 and the right and bottom edges
		// out by 1. For example, (10,10,100,50) becomes (7,7,104,54).
		invalidRect.Offset(-1, -1);
		invalidRect.Inflate(new Size(2, 2));
		Invalidate(invalidRect);
	}
}
}
