/*
 * A scrollable grid of captioned thumbnails with click, Shift-range, Ctrl-toggle and rubber-band
 * selection. Items arrive either as images scaled at once or as file data shown with a shared
 * placeholder. A background thread later replaces each placeholder with a loaded thumbnail. Every
 * list change stops that thread, updates both the list and the path-keyed table together, then
 * restarts it, so the thread never sees a half-made change. updateRowsCols derives the grid from
 * the client width, and painting, hit testing and rubber-band selection all share that geometry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using MiraTo.Imaging;

namespace eTiling.FileSelector
{
	public class ThumbnailViewer : UserControl
	{
		/// <summary>
		/// Height of the caption strip under each cell; the static constructor rescales it once for
		/// the display.
		/// </summary>
		private static readonly int TEXT_BOX_HEIGHT = 14;
		/// <summary>
		/// One shared placeholder bitmap shown for every item whose real thumbnail has not been
		/// loaded yet.
		/// </summary>
		private static readonly Bitmap DummyImage = new Bitmap(100, 100);
		private Container components;
		/// <summary>
		/// Longest side in pixels of the bitmaps that AddList and Insert store.
		/// </summary>
		const int baseSize = 150;
		/// <summary>
		/// Number of grid lines needed for all items; it sets the scrollable height.
		/// </summary>
		int cols;
		Pen frameErasePen;
		Pen framePen;
		Pen nonActivePen;
		int gridSize;
		/// <summary>
		/// Display order; selectedIndex and all grid positions index into this list.
		/// </summary>
		List<ThumbImage> _thumbImages;
		/// <summary>
		/// Same items keyed by SrcFilePath, so the loader finds an item by its path and not by its
		/// position.
		/// </summary>
		Dictionary<string, ThumbImage> _thumbImageTable;
		const int padding = 2;
		int rows;
		/// <summary>
		/// Anchor for Shift-range selection; -1 means no anchor.
		/// </summary>
		int selectedIndex;
		int thumbSize;
		/// <summary>
		/// True while the left button drags a rubber band that started outside any thumbnail.
		/// </summary>
		bool _multiSelect;
		bool _haveMouseDown;
		Point _startPoint;
		/// <summary>
		/// Corner of the last rubber-band frame drawn; X of -1 means no frame is currently drawn.
		/// </summary>
		Point _lastPoint;
		Thread thread;
		/// <summary>
		/// Set before the loader thread starts and cleared as its last step; StopImageLoading waits
		/// on it.
		/// </summary>
		bool imageLoading;
		/// <summary>
		/// Asks the loader to stop between files; cleared by RestartImageLoading.
		/// </summary>
		bool imageLoadCanceling;
		/// <summary>
		/// Set on Dispose; it stops the loader and keeps it from posting work back to a control
		/// being destroyed.
		/// </summary>
		bool aboteImageLoading;

		static ThumbnailViewer()
		{
			TEXT_BOX_HEIGHT = ApplicationScale.ScaleControlSize(TEXT_BOX_HEIGHT);
		}

		public ThumbnailViewer()
		{
			InitializeComponent();
			_thumbImages = new List<ThumbImage>();
			_thumbImageTable = new Dictionary<string, ThumbImage>();
			_multiSelect = true;

			components = null;

			// Double buffering with all painting in WM_PAINT avoids flicker when the grid is
			// redrawn.
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			AutoScroll = true;

			BackColor = SystemColors.Window;
			framePen = new Pen(SystemColors.Highlight, 2);
			frameErasePen = new Pen(BackColor, 2);
			nonActivePen = new Pen(SystemColors.Control, 1);
			thumbSize = 64;
			// -1 means nothing selected.
			selectedIndex = -1;

			// Computes the layout before any item exists, so gridSize is set before the first
			// paint.
			updateRowsCols();
		}

		public event EventHandler<MouseEventArgs> OnSelectImage;

		protected override void Dispose(bool disposing)
		{
			// Set first so a running loader quits at its next file and skips its BeginInvoke.
			aboteImageLoading = true;

			foreach (var item in _thumbImages)
			{
				item.Dispose();
			}
			_thumbImages.Clear();
			_thumbImageTable.Clear();
			selectedIndex = -1;

			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// ThumbnailViewer
			// 
			Name = "ThumbViewer";
		}
		#endregion

		/// <summary>
		/// Returns null for an out-of-range index instead of throwing.
		/// </summary>
		public ThumbImage this[int index]
		{
			get
			{
				if (0 <= index && index < _thumbImages.Count)
				{
					return _thumbImages[index];
				}
				return null;
			}
		}

		public int ThumbImageCount
		{
			get
			{
				return _thumbImages.Count;
			}
		}

		public int SelectedIndex
		{
			get
			{
				return selectedIndex;
			}
		}

		public int ThumbnailSize
		{
			get
			{
				return thumbSize;
			}
			set
			{
				thumbSize = value;
				// With no items the layout is left as is; the next add recomputes it with the new
				// size.
				if (0 != _thumbImages.Count)
				{
					updateRowsCols();
					Invalidate();
				}
			}
		}

		public bool MultiSelect
		{
			get
			{
				return _multiSelect;
			}
			set
			{
				_multiSelect = value;
			}
		}

		/// <summary>
		/// Redraws the visible cells straight onto the control through CreateGraphics, so
		/// rubber-band changes show at once without waiting for a paint message.
		/// </summary>
		public void UpdateImages()
		{
			Bitmap bmp = new Bitmap(Bounds.Width, Bounds.Height);
			Graphics gphBMP = Graphics.FromImage(bmp);

			// クライアント領域の周囲に枠を描画
			gphBMP.DrawRectangle(new Pen(new SolidBrush(SystemColors.ActiveBorder), 1), 0, 0, this.Bounds.Width, this.Bounds.Height);

			// 表示範囲内の行数を求める
			// クライアント領域の起点(Top)を 0とした場合の起点(Top)
			int top_row = (-this.AutoScrollPosition.Y + this.ClientRectangle.Y) / (gridSize + TEXT_BOX_HEIGHT);
			// クライアント領域の終点(Bottom)を 0とした場合の起点(Bottom)
			int bottom_row = (-this.AutoScrollPosition.Y + this.ClientRectangle.Y + ClientRectangle.Height) / (gridSize + TEXT_BOX_HEIGHT) + 1;
			// rows holds the number of thumbnails per grid line, so first line times rows gives
			// the first visible item.
			int index = top_row * rows;

			// Stops at the end of the list even when the visible lines reach past it.
			while (index < Math.Min(bottom_row * rows, this._thumbImages.Count))
			{
				drawOne(gphBMP, index, _thumbImages[index].Selected);
				index++;
			}

			this.CreateGraphics().DrawImage(bmp, 0, 0);

			gphBMP.Dispose();
			bmp.Dispose();
		}

		//間違いでリリースファイルを開いていた場合、Stopスレッド処理を実施し、その後、ファイルを開きなおす。
		//Stop処理を待っているのは、スレッドが完全に終了してから、ファイルを開きなおさないと、ファイルを２重にオープンしようとして
		//例外発生になるため。
		public void StopImageLoading()
		{
			// Returns at once when no loader runs, so callers can stop without checking first.
			if (!imageLoading)
			{
				return;
			}
				
			imageLoadCanceling = true;

			// Polls every 50 ms; the loader checks the flag only between files, so this waits
			// until the current file has finished loading.
			while (imageLoading)
			{				
				Thread.Sleep(50);
			}
		}


		public void RestartImageLoading()
		{
			if (imageLoading)
			{
				return;
			}
				
			imageLoadCanceling = false;

			// A fresh thread each time; it rebuilds its own list of placeholders from the current
			// items.
			thread = new Thread(AsyncLoadImages);
			// Set before Start so a Stop right after this call already sees a running loader and
			// waits for it.
			imageLoading = true;
			thread.Start();
		}

		public void ClearSelectAll()
		{
			int index = 0;

			//選択をすべてクリアしておく。
			while (index <= _thumbImages.Count - 1)
			{
				_thumbImages[index].Selected = false;
				index = index + 1;
			}

			selectedIndex = -1;
			Invalidate();
		}

		public void SelectImage(int index)
		{
			int i = 0;

			// An out-of-range index leaves the selection unchanged; no repaint is requested here.
			if (0 <= index && index <= (_thumbImages.Count - 1))
			{
				//選択をすべてクリアしておく。
				while (i <= _thumbImages.Count - 1)
				{
					_thumbImages[i].Selected = false;
					i = i + 1;
				}
				//指定したサムネイルを選択
				_thumbImages[index].Selected = true;
				selectedIndex = index;
			}
		}

		/// <summary>
		/// imgList and srcImageFileDataList are paired by position. Each image is scaled so that
		/// its longer side is baseSize: a 400x300 image becomes 150x112, and the Math.Max keeps a
		/// very thin side at 1 pixel or more.
		/// </summary>
		public void AddList(Image[] imgList, ImageFileData[] srcImageFileDataList)
		{
			StopImageLoading();
			try
			{
				for (int i = 0; i < imgList.Length; ++i)
				{
					var img = imgList[i];
					var imgFileData = srcImageFileDataList[i];

					Bitmap bitmap;
					if (img.Width > img.Height)
					{
						bitmap = new Bitmap(img, baseSize, Math.Max(baseSize * img.Height / img.Width, 1));
					}
					else
					{
						bitmap = new Bitmap(img, Math.Max(baseSize * img.Width / img.Height, 1), baseSize);
					}
					ThumbImage thumbImg = new ThumbImage(bitmap, imgFileData);
					_thumbImages.Add(thumbImg);
					// A SrcFilePath already in the table makes Dictionary.Add throw; the finally
					// still restarts the loader.
					_thumbImageTable.Add(imgFileData.SrcFilePath, thumbImg);
					updateRowsCols();

					using (Graphics g = this.CreateGraphics())
					{
						drawOne(g, _thumbImages.Count - 1, false);
					}
				}
			}
			finally
			{
				RestartImageLoading();
			}
		}

		public void AddFileList(ImageFileData[] fileList)
		{
			// An empty list returns before the loader is stopped, so no restart is needed.
			if (0 == fileList.Length)
			{
				return;
			}

			StopImageLoading();
			try
			{
				foreach (var fileData in fileList)
				{
					ThumbImage thumbImg = new ThumbImage(DummyImage, fileData);
					// Flagged items are what AsyncLoadImages picks up once RestartImageLoading
					// runs.
					thumbImg.IsDummy = true;
					_thumbImages.Add(thumbImg);
					_thumbImageTable.Add(thumbImg.SrcImageFileData.SrcFilePath, thumbImg);
				}
				updateRowsCols();
				Invalidate();
			}
			finally
			{
				RestartImageLoading();
			}
		}

		public void Insert(int index, Image img, ImageFileData srcImageFileData)
		{
			// index may equal Count, which appends at the end.
			if (index < 0 || _thumbImages.Count < index)
			{
				return;
			}

			Bitmap bitmap;
			if (img.Width > img.Height)
			{
				bitmap = new Bitmap(img, baseSize, Math.Max(baseSize * img.Height / img.Width, 1));
			}
			else
			{
				bitmap = new Bitmap(img, Math.Max(baseSize * img.Width / img.Height, 1), baseSize);
			}

			StopImageLoading();
			try
			{
				ThumbImage thumbImg = new ThumbImage(bitmap, srcImageFileData);
				_thumbImages.Insert(index, thumbImg);
				_thumbImageTable.Add(thumbImg.SrcImageFileData.SrcFilePath, thumbImg);
				// Keeps the selection on the same item: with item 3 selected, inserting at 2 moves
				// it to 4.
				if (-1 < selectedIndex && index <= selectedIndex)
				{
					++selectedIndex;
				}
				updateRowsCols();
				Invalidate();
				using (Graphics g = this.CreateGraphics())
				{
					drawOne(g, _thumbImages.Count - 1, false);
				}
			}
			finally
			{
				RestartImageLoading();
			}
		}

		/// <summary>
		/// A ThumbImage, such as one from ExtractThumbImages, is reused as it is, and ImageFileData
		/// gets a placeholder. Items of other types are skipped.
		/// </summary>
		public void AddList(object[] items)
		{
			StopImageLoading();
			try
			{
				foreach (var item in items)
				{					
					if (item is ThumbImage)
					{
						ThumbImage thumbImg = (ThumbImage)item;
						_thumbImages.Add(thumbImg);
						_thumbImageTable.Add(thumbImg.SrcImageFileData.SrcFilePath, thumbImg);
					}
					else if (item is ImageFileData)
					{
						ImageFileData fileData = (ImageFileData)item;
						ThumbImage thumbImg = new ThumbImage(DummyImage, fileData);
						thumbImg.IsDummy = true;
						_thumbImages.Add(thumbImg);
						_thumbImageTable.Add(fileData.SrcFilePath, thumbImg);
					}
				}
				updateRowsCols();
				// Items are appended after the end, so the selected index stays as it is.

				Invalidate();
			}
			finally
			{
				RestartImageLoading();
			}
		}

		/// <summary>
		/// The loader is restarted only if it was running when the call began.
		/// </summary>
		public void DeleteThumbImage(int index)
		{
			bool callRestartImageLoading = imageLoading;
			if (imageLoading)
			{
				StopImageLoading();
			}

			try
			{
				if (0 <= index && index <= _thumbImages.Count - 1)
				{
					var thumbImg = _thumbImages[index];

					thumbImg.Dispose();
					_thumbImages.RemoveAt(index);
					_thumbImageTable.Remove(thumbImg.SrcImageFileData.SrcFilePath);

					// Deleting item 1 while item 3 is selected moves the selection to 2; deleting
					// the selected item clears it.
					if (index < selectedIndex)
					{
						--selectedIndex;
					}
					else if (index == selectedIndex)
					{
						selectedIndex = -1;
					}
					Invalidate();
				}
			}
			finally
			{
				if (callRestartImageLoading)
				{
					RestartImageLoading();
				}
			}
		}

		/// <summary>
		/// Hands the items to the caller without disposing them, unlike Clear; afterwards the
		/// control is empty.
		/// </summary>
		public ThumbImage[] ExtractThumbImages()
		{
			StopImageLoading();

			Graphics g = this.CreateGraphics();
			g.Clear(Color.White);
			g.Dispose();

			// These objects now belong to the caller.
			ThumbImage[] outputArray = _thumbImages.ToArray();
			//今回はImage削除する必要性がない。
			_thumbImages.Clear();
			_thumbImageTable.Clear();
			selectedIndex = -1;
			updateRowsCols();
			return outputArray;
		}

		/// <summary>
		/// Disposes every item, then empties both collections and resets the selection.
		/// </summary>
		public void Clear()
		{
			StopImageLoading();

			Graphics g = this.CreateGraphics();
			g.Clear(Color.White);
			g.Dispose();

			foreach (var item in _thumbImages)
			{
				item.Dispose();
			}
			_thumbImages.Clear();
			_thumbImageTable.Clear();
			selectedIndex = -1;
			updateRowsCols();
		}

		private void drawFrame(Graphics g, int index, bool draw)
		{
			int col = index % rows;
			int row = index / rows;
			int x = col * gridSize + AutoScrollPosition.X + (gridSize - thumbSize) / 2;
			int y = row * gridSize + AutoScrollPosition.Y + row * TEXT_BOX_HEIGHT +  (gridSize - thumbSize) / 2;
			drawFrameRectangle(g, x, y, thumbSize, thumbSize, draw);
		}

		/// <summary>
		/// A selected cell gets the 2-pixel highlight pen and any other cell a 1-pixel
		/// control-coloured pen, both inset by padding.
		/// </summary>
		private void drawFrameRectangle(Graphics g, int x, int y, int w, int h, bool draw)
		{
			Pen pen;
			pen = draw ? framePen : nonActivePen;
			g.DrawRectangle(pen, x + padding, y + padding, w - 2 * padding, h - 2 * padding);
		}

		private void drawImageCenter(Graphics g, Image image, int x, int y, int w, int h, string caption, bool selected)
		{
			// Uniform scale that fits the image into the box; the result is centred on both axes.
			float scaleX = (float) w / (float) image.Width;
			float scaleY = (float) h / (float) image.Height;
			float scale = Math.Min(scaleX, scaleY);

			scaleX = image.Width * scale;
			scaleY = image.Height * scale;

			g.DrawImage(image, (float) (x + (w - scaleX) / 2f), (float) (y + (h - scaleY) / 2f), (float) Math.Ceiling(scaleX), (float) Math.Ceiling(scaleY));

			SolidBrush backBrush, textBrush;
			if (selected)
			{
				backBrush = new SolidBrush(SystemColors.Highlight);
				textBrush = new SolidBrush(SystemColors.HighlightText);
			}
			else
			{
				backBrush = new SolidBrush(BackColor);
				textBrush = new SolidBrush(SystemColors.ControlText);
			}
			// The caption strip starts 4 pixels below the image box and is always filled, which
			// wipes the highlight of a cell that is no longer selected.
			g.FillRectangle(backBrush, new RectangleF(x, y + h + 4, w, TEXT_BOX_HEIGHT));

			StringBuilder text = new StringBuilder(caption);
			Font font = this.Font;
			var strFormat = new StringFormat();
			strFormat.Alignment = StringAlignment.Center;
			var textSize = g.MeasureString(text.ToString(), font, 1000, strFormat);
			// Text is measured with a width limit of 1000, so only a caption wider than the cell
			// is shortened.
			if (w < (int) textSize.Width)
			{
				// The first step swaps the last character for "..."; each loop pass then drops one
				// more character before the ellipsis and measures again, so "ABCDEFG" becomes
				// "ABCDEF...", then "ABCDE...", and so on until it fits.
				text.Remove(text.Length - 1, 1);
				text.Append("...");
				// With fewer than four characters left, the caption becomes just "...".
				while (w < (int) textSize.Width)
				{
					if (4 <= text.Length)
					{
						text.Remove(text.Length - 4, 4);
						text.Append("...");
						textSize = g.MeasureString(text.ToString(), font, 1000, strFormat);
					}
					else
					{
						text = new StringBuilder("...");
						break;
					}
				}
			}
			g.DrawString(text.ToString(), font, textBrush, new RectangleF(x, y + h + 4, w, TEXT_BOX_HEIGHT), strFormat);
		}

		private void drawOne(Graphics g, int index, bool selected)
		{
			int col = index % rows;
			int row = index / rows;
			var thumbImg = _thumbImages[index];
			// Paired with the lock in AsyncLoadImages, so the image is never read while the loader
			// swaps it.
			lock (thumbImg)
			{
				drawImageCenter(g, thumbImg.Image, (int) ((double) (col * gridSize + (gridSize - thumbSize) / 2 + 2) + AutoScrollPosition.X), (int) ((double) (row * gridSize + (gridSize - thumbSize) / 2 + 2) + AutoScrollPosition.Y + TEXT_BOX_HEIGHT * row), thumbSize - 2 * padding, thumbSize - 2 * padding, thumbImg.Caption, selected);
			}
			drawFrame(g, index, selected);
		}

		private void updateRowsCols()
		{
			if (0 < ClientSize.Width)
			{
				// With width 300, thumbSize 64 and padding 2, 300 / 68 gives 4 per line; a control
				// narrower than one cell still gets 1.
				rows = ClientSize.Width / (thumbSize + 2 * padding);
				if (rows == 0)
				{
					rows = 1;
				}

				// Extra width is shared out, so 300 / 4 gives cells 75 wide.
				gridSize = ClientSize.Width / rows;
				// Ceiling division: 10 items at 4 per line need 3 grid lines.
				cols = _thumbImages.Count / rows;

				if (0 < (_thumbImages.Count % rows))
				{
					++cols;
				}
				// When only one narrow cell fits, the cell keeps at least its full thumbnail width
				// and may spill past the client edge.
				if (gridSize < (thumbSize + 2 * padding))
				{
					gridSize = thumbSize + 2 * padding;
				}
				// Each grid line takes gridSize plus the caption height, so this height lets the
				// view scroll to the last line.
				AutoScrollMinSize = new Size(thumbSize, cols * (gridSize + TEXT_BOX_HEIGHT));
			}
		}

		private void AsyncLoadImages()
		{
			imageLoading = true;
			try
			{
				// Collects the placeholder paths first, so the loop below does not walk
				// _thumbImages while it loads.
				var dummyList = new List<ImageFileData>();
				foreach (var item in _thumbImages)
				{
					if (item.IsDummy)
					{
						dummyList.Add(item.SrcImageFileData);
					}
				}

				foreach (var imageFileData in dummyList)
				{
					// Checked before each file, so both a stop request and Dispose end the loop
					// between files.
					if (imageLoadCanceling || aboteImageLoading)
					{
						break;
					}
					if (_thumbImages.Count <= 0)
					{
						break;
					}

					ThumbImage thumbImg;
					// Found by path; an item removed in the meantime is simply skipped.
					if (_thumbImageTable.TryGetValue(imageFileData.SrcFilePath, out thumbImg))
					{
						lock (thumbImg)
						{
							try
							{
								ExifDependentData exifData = thumbImg.ExtractExif();
								if (null != exifData)
								{
									exifData.Dispose();
								}
								// The loaded thumbnail replaces the shared placeholder, and
								// clearing IsDummy keeps later loader runs from loading it again.
								thumbImg.Image = (Bitmap) GetThumbnail(imageFileData.TextureFilePath, ref exifData);
								thumbImg.IsDummy = false;
							}
							catch (Exception)
							{
								// The placeholder is kept for a file that cannot be loaded.
							}
						}

						Invalidate();
					}
				}
			}
			finally
			{
				// Recomputes the layout on the UI thread once loading ends.
				if (!aboteImageLoading)
				{//破棄中にInvokeするとエラーになるので。
					BeginInvoke((MethodInvoker)delegate() 
					{ 
						updateRowsCols();
					});
				}
				// Cleared last, which ends the wait in StopImageLoading.
				imageLoading = false;
			}
		}

		/// <summary>
		/// Loads the full bitmap, then returns a copy whose longer side is 120: a 600x400 image
		/// gives 120x80, and a thin side stays at 1 pixel or more.
		/// </summary>
		private Image GetThumbnail(string filePath, ref ExifDependentData exif)
		{
			Image.GetThumbnailImageAbort myCallback = new Image.GetThumbnailImageAbort(ThumbnailCallback);

			//EXIF情報を取得するのにBMP（ハイダイ配慮のため)をロードしている。
			Bitmap img = TilingUtility.LoadBitmap(filePath, CommonProperties.DisplayRange, ref exif);
			int tWidth;
			int tHeight;
			if (img.Width > img.Height)
			{
				tWidth = 120;
				tHeight = Math.Max(img.Height * 120 / img.Width, 1);
			}
			else
			{
				tWidth = Math.Max(img.Width * 120 / img.Height, 1);
				tHeight = 120;
			}
			Image pRet;
			//表示はBMP画像で行っている。
			//※BMP画像ありきの処理になっているので、この部分の仕組みを変更するためには大幅な修正が必要になる。

			pRet = img.GetThumbnailImage(tWidth, tHeight, myCallback, IntPtr.Zero);
			img.Dispose();

			return pRet;
		}

		/// <summary>
		/// Abort callback that GetThumbnailImage requires; it always returns false.
		/// </summary>
		private bool ThumbnailCallback()
		{
			return false;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			Bitmap bmp = new Bitmap(Bounds.Width, Bounds.Height);
			Graphics gphBMP = Graphics.FromImage(bmp);

			// クライアント領域の周囲に枠を描画
			gphBMP.DrawRectangle(new Pen(new SolidBrush(SystemColors.ActiveBorder), 1), 0, 0, this.Bounds.Width, this.Bounds.Height);

			gphBMP.Clear(Color.White);
			// 表示範囲内の行数を求める
			// クライアント領域の起点(Top)を 0とした場合の起点(Top)
			int top_row = (-this.AutoScrollPosition.Y + e.ClipRectangle.Y) / (gridSize + TEXT_BOX_HEIGHT);
			// クライアント領域の終点(Bottom)を 0とした場合の起点(Bottom)
			int bottom_row = (-this.AutoScrollPosition.Y + e.ClipRectangle.Y + e.ClipRectangle.Height) / (gridSize + TEXT_BOX_HEIGHT) + 1;
			int index = top_row * rows;
			// Items are drawn into an offscreen bitmap that is then copied in one step.
			while (index < Math.Min(bottom_row * rows, this._thumbImages.Count))
			{
				drawOne(gphBMP, index, _thumbImages[index].Selected);
				index++;
			}

			e.Graphics.DrawImage(bmp, 0, 0);

			gphBMP.Dispose();
			bmp.Dispose();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// A new width can change how many thumbnails fit per line.
			updateRowsCols();
			Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (_haveMouseDown)
			{
				// The point is clamped to the client area, so the band never reaches past the
				// control's edges.
				Point curPoint = new Point(e.X, e.Y);
				if(curPoint.X < 0){ curPoint.X = 0;}
				if(curPoint.Y < 0){ curPoint.Y = 0;}
				if(ClientSize.Width < curPoint.X){ curPoint.X = ClientSize.Width;}
				if(ClientSize.Height < curPoint.Y){ curPoint.Y = ClientSize.Height;}

				// The reversible frame is drawn again at the old corner, which erases it before
				// the new frame is drawn.
				if (_lastPoint.X != -1)
				{
					DrawRubberband(_startPoint, _lastPoint);
				}
				_lastPoint = curPoint;
				DrawRubberband(_startPoint, curPoint);

				// Normalises the band to a rectangle with non-negative size whatever the drag
				// direction.
				int left = Math.Min(_startPoint.X, curPoint.X);
				int top = Math.Min(_startPoint.Y, curPoint.Y);
				int width = Math.Abs(_startPoint.X - curPoint.X);
				int height = Math.Abs(_startPoint.Y - curPoint.Y);

				// 選択領域の Rectangle
				Rectangle selectAreaRect = new Rectangle(left, top, width, height);

				// クライアント領域上の 1行あたりの表示個数
				int wview_count = ClientSize.Width / gridSize;

				// 表示された高さ / 1行のピクセル数
				int hview_count = ClientSize.Height / (gridSize + TEXT_BOX_HEIGHT) + 1;

				// Only items on visible grid lines are tested, so items scrolled out of view keep
				// their state during a drag.
				int top_row = -this.AutoScrollPosition.Y / (gridSize + TEXT_BOX_HEIGHT);

				for (int curRow = top_row; curRow < top_row + hview_count; curRow++)
				{
					// 表示された幅 / 1行の枚数
					for (int h = 0; h < wview_count; h++)
					{
						// n 行 * n 行あたりの個数 + 枚数 > nサムネイルの総数の場合表示を止める
						if (_thumbImages.Count <= h + curRow * wview_count)
						{
							break; 
						}

						// 画像の左上の座標
						// 列             * 行あたりの大きさ
						int dx = h * gridSize + AutoScrollPosition.X + (gridSize - thumbSize) / 2;
						// 行             * 行あたりの大きさ
						int dy = curRow * gridSize + AutoScrollPosition.Y + curRow * TEXT_BOX_HEIGHT + (gridSize - thumbSize) / 2;

						Rectangle thumbImgRect = new Rectangle(dx, dy, thumbSize, thumbSize);

						// 選択領域と画像の矩形領域に関して論理積を求める
						Rectangle rect = Rectangle.Intersect(selectAreaRect, thumbImgRect);

						// Any overlap with the band selects an item.
						if (0 != rect.Width || 0 != rect.Height)
						{
							_thumbImages[h + curRow * wview_count].Selected = true;
						}
						else
						{	//Ctrlキーを押しながら選択する場合、解除しない
							// Outside the band, an item is deselected unless Ctrl is held, so
							// Ctrl-drag adds to the selection made so far.
							if ((ModifierKeys & Keys.Control) != Keys.Control)
							{
								_thumbImages[h + curRow * wview_count].Selected = false;
							}
						}
					}
				}
				// Repaints at once so the selection follows the drag.
				UpdateImages();
			}

			base.OnMouseMove(e);
		}

		/// <summary>
		/// Maps the click to a cell: with cells 75 wide and 64-pixel thumbnails, x must lie within
		/// 5..69 of the cell's left edge. A click outside every thumbnail, or past the last item,
		/// starts a rubber band instead.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// The row offset adds back the scroll position, so num is the item's list index.
			int x = e.X % gridSize;
			int y = (e.Y - AutoScrollPosition.Y) % (gridSize + TEXT_BOX_HEIGHT);
			int col = e.X / gridSize;
			int num = (e.Y - AutoScrollPosition.Y) / (gridSize + TEXT_BOX_HEIGHT) * rows + col;


			if (x < (gridSize - thumbSize) / 2 || ((gridSize - thumbSize) / 2 + thumbSize) < x ||
			    y < (gridSize - thumbSize - TEXT_BOX_HEIGHT) / 2 + 2 * padding || ((gridSize - thumbSize - TEXT_BOX_HEIGHT) / 2 + thumbSize + TEXT_BOX_HEIGHT + 2 * padding) < y || this._thumbImages.Count <= num)
			{
				// A plain click on empty space clears the selection; with Ctrl or Shift it is kept
				// for the band to add to.
				if ((ModifierKeys & Keys.Control) != Keys.Control && (ModifierKeys & Keys.Shift) != Keys.Shift)
				{
					ClearSelectAll();
				}
				_startPoint.X = e.X;
				_startPoint.Y = e.Y;
				_lastPoint.X = -1;
				_lastPoint.Y = -1;
				_haveMouseDown = true;
				return;
			}

			if (num <= (_thumbImages.Count - 1))
			{
				// Shift selects every item between the anchor and the click, inclusive, and moves
				// the anchor to the click.
				if ((ModifierKeys & Keys.Shift) == Keys.Shift && _multiSelect)
				{
					if (-1 < selectedIndex)
					{
						if (selectedIndex < num)
						{
							for (int j = selectedIndex; j <= num; j++)
							{
								_thumbImages[j].Selected = true;
							}
						}
						else
						{
							for (int j = num; j <= selectedIndex; j++)
							{
								_thumbImages[j].Selected = true;
							}
						}
					}
					selectedIndex = num;
				}
				else if ((ModifierKeys & Keys.Control) == Keys.Control && _multiSelect)
				{
					// Ctrl toggles only the clicked item.
					if (!_thumbImages[num].Selected)
					{
						_thumbImages[num].Selected = true;
					}
					else
					{
						_thumbImages[num].Selected = false;
					}
					selectedIndex = num;
				}
				else
				{
					// A plain click on an already selected item keeps the group selected, so it is
					// narrowed to that item only on mouse up.
					if (!_thumbImages[num].Selected)
					{
						for (int j = 0; j <= _thumbImages.Count - 1; j++)
						{
							_thumbImages[j].Selected = false;
						}
						_thumbImages[num].Selected = true;
					}
					selectedIndex = num;
				}
			}
			else
			{
				if ((ModifierKeys & Keys.Control) == Keys.Control || (ModifierKeys & Keys.Shift) == Keys.Shift)
				{
					return;
				}

				for (int j = 0; j <= _thumbImages.Count - 1; j++)
				{
					_thumbImages[j].Selected = false;
				}
				selectedIndex = -1;
			}

			Invalidate();
			Update();
			if (OnSelectImage != null)
			{
				OnSelectImage(this, e);
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// With no modifier held, releasing the button leaves only the anchor item selected.
			if (0 <= selectedIndex
				&& (ModifierKeys & Keys.Control) != Keys.Control
				&& (ModifierKeys & Keys.Shift) != Keys.Shift)
			{
				for (int index = 0; index <= _thumbImages.Count - 1; ++index)
				{
					_thumbImages[index].Selected = false;
				}
				_thumbImages[selectedIndex].Selected = true;
			}
			_haveMouseDown = false;
			// Erases the last band frame by drawing it again.
			if (_lastPoint.X != -1)
			{
				Point curPoint = new Point(e.X, e.Y);
				DrawRubberband(_startPoint, _lastPoint);
			}
			_lastPoint.X = -1;
			_lastPoint.Y = -1;
			_startPoint.X = -1;
			_startPoint.Y = -1;
			Invalidate();

			base.OnMouseUp(e);
		}

		/// <summary>
		/// DrawReversibleFrame takes screen coordinates and inverts the pixels, so drawing the same
		/// frame twice restores the screen.
		/// </summary>
		void DrawRubberband(Point p1, Point p2)
		{
			// スクリーンの位置に変換
			p1 = this.PointToScreen(p1);
			p2 = this.PointToScreen(p2);

			// 矩形作成
			Rectangle rect = new Rectangle();
			// Orders the corners so the width and height are never negative.
			if (p1.X < p2.X)
			{
				rect.X = p1.X;
				rect.Width = p2.X - p1.X;
			}
			else
			{
				rect.X = p2.X;
				rect.Width = p1.X - p2.X;
			}
			if (p1.Y < p2.Y)
			{
				rect.Y = p1.Y;
				rect.Height = p2.Y - p1.Y;
			}
			else
			{
				rect.Y = p2.Y;
				rect.Height = p1.Y - p2.Y;
			}

			// Rubberband 描画
			ControlPaint.DrawReversibleFrame(rect, Color.White, FrameStyle.Dashed);
		}
	}
}
