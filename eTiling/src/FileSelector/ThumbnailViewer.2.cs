/*
 * Shows a scrollable grid of image thumbnails with file-name captions. The user selects them by
 * click, Ctrl-click, Shift-click or by dragging a rubber-band frame. Items live in one shared list
 * of ThumbImage objects. updateRowsCols turns the client width and thumbSize into a per-line count
 * and a cell size, and drawing, hit testing and band selection all place items from those values,
 * so it must run after any change to item count, size or width. AddFileList adds placeholder
 * entries and hands the paths to a BackgroundWorker, which loads each file off the UI thread and
 * swaps in the matching placeholder under a lock on the list; paths added while a load runs are
 * queued and started from the completion handler.
 */
using System;
using System.Collections;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using MiraTo;
using MiraTo.Imaging;

using eTiling;

namespace FileSelector
{
	public class ThumbnailViewer : UserControl
	{
		/// <summary>
		/// Long edge in pixels of the bitmap stored by Add and Insert; drawing scales it down to
		/// fit the cell.
		/// </summary>
		private const int baseSize = 150;
		/// <summary>
		/// Height of the caption strip under each thumbnail; every grid line is gridSize plus this
		/// tall.
		/// </summary>
		private const int TEXT_BOX_HEIGHT = 14;
		/// <summary>
		/// Inset used both around a thumbnail inside its cell and for the frame drawn around it.
		/// </summary>
		private const int padding = 2;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Number of grid lines needed for all items, used for the scroll height.
		/// </summary>
		private int cols;
		private Pen frameErasePen;
		private Pen framePen;
		private Pen nonActivePen;
		/// <summary>
		/// Width of one cell in pixels; a line is gridSize + TEXT_BOX_HEIGHT high.
		/// </summary>
		private int gridSize;
		/// <summary>
		/// Also scanned and rewritten by the background loader, so removals, clears and the
		/// loader's scans lock this list.
		/// </summary>
		private ArrayList _thumbImages;
		/// <summary>
		/// Holds how many thumbnails fit side by side on one line; index % rows gives the
		/// horizontal slot and index / rows the line.
		/// </summary>
		private int rows;
		/// <summary>
		/// Last clicked item and the anchor for Shift range selection; -1 means none, and inserts
		/// and deletes shift it.
		/// </summary>
		private int selectedIndex;
		private int thumbSize;
		private bool _multiSelect;
		/// <summary>
		/// True between a press on empty space and the next release; while set, OnMouseMove draws
		/// the band from _startPoint.
		/// </summary>
		private bool _haveMouseDown = false;
		private Point _startPoint = new Point();
		/// <summary>
		/// An X of -1 means no band frame has been drawn yet, so there is nothing to erase.
		/// </summary>
		private Point _lastPoint = new Point();
		/// <summary>
		/// Backing delegate for OnSelectImage.
		/// </summary>
		private EventHandler ee;

		BackgroundWorker myWorker = new BackgroundWorker();
		/// <summary>
		/// Paths handed to AddFileList while the worker was busy, started as one batch when the
		/// current run completes.
		/// </summary>
		private ArrayList _pendingFiles = new ArrayList();

		///////////////////////////////////////////////////////////////////////////
		public ThumbnailViewer()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// initialize thumb image list
			_thumbImages = new ArrayList();

			// multi select enabled
			_multiSelect = true;


			components = null;
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			AutoScroll = true;
			BackColor = SystemColors.Window;
			framePen = new Pen(SystemColors.Highlight, 2);
			frameErasePen = new Pen(BackColor, 2);
			nonActivePen = new Pen(SystemColors.Control, 1);
			thumbSize = 64;
			selectedIndex = -1;
			updateRowsCols();


			// Cancellation support lets CancelAsync stop a load between files.
			myWorker.WorkerSupportsCancellation = true;
			myWorker.DoWork += new DoWorkEventHandler(bwLoadImages_DoWork);
			myWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(myWorker_RunWorkerCompleted);

		}

		///////////////////////////////////////////////////////////////////////////
		protected override void Dispose(bool disposing)
		{
			// Every thumbnail is disposed here whatever the disposing flag, and the list and
			// selection are reset.
			foreach (ThumbImage image in _thumbImages)
			{
				image.Dispose();
			}

			_thumbImages.Clear();
			selectedIndex = -1;

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		///////////////////////////////////////////////////////////////////////////
		//add indexer to return thumb image
		public ThumbImage this[int index]
		{
			get
			{
				// Out-of-range indexes return null instead of throwing.
				if (0 <= index && index < _thumbImages.Count)
				{
					return (ThumbImage)_thumbImages[index];
				}
				return null;
			}
		}

		///////////////////////////////////////////////////////////////////////////
		public int ThumbImageCount
		{
			get
			{
				return _thumbImages.Count;
			}
		}

		///////////////////////////////////////////////////////////////////////////
		public int SelectedIndex
		{
			get
			{
				return selectedIndex;
			}
		}

		///////////////////////////////////////////////////////////////////////////
		public int ThumbnailSize
		{
			get
			{
				return thumbSize;
			}
			set
			{
				thumbSize = value;
				// With no items the layout is left as is; the new size takes effect on the next
				// add, resize or layout call.
				if (_thumbImages.Count > 0)
				{
					updateRowsCols();
					this.Invalidate();
				}
			}
		}

		///////////////////////////////////////////////////////////////////////////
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

		///////////////////////////////////////////////////////////////////////////
		public void SortNumericComparer()
		{
			// selectedIndex is not remapped and no repaint is requested here, so the stored index
			// then names whatever item lands in that slot.
			NumericComparer comparer = new NumericComparer();
			_thumbImages.Sort(comparer);
		}


		///////////////////////////////////////////////////////////////////////////
		public void UpdateImages()
		{

			Bitmap bitMap;
			Graphics gp;

			// create private graphics object
			Rectangle rt = this.Bounds;
			// Paints the visible lines into an off-screen bitmap and copies it straight onto the
			// control, so a drag shows selection changes at once without waiting for a paint
			// message.
			bitMap = new Bitmap(rt.Width, this.Bounds.Height);
			gp = Graphics.FromImage(bitMap);
			gp.DrawRectangle(new Pen(new SolidBrush(System.Drawing.SystemColors.ActiveBorder), 1), 0, 0, this.Bounds.Width, this.Bounds.Height);

			// スクロールバー情報からどこから表示するか確認
			int startRow = (-this.AutoScrollPosition.Y + this.ClientRectangle.Y) / (gridSize + TEXT_BOX_HEIGHT);
			// Example: with gridSize 80 each line is 94 high; scrolled 200 down with a 300-pixel
			// client, startRow is 200 / 94 = 2 and endRow 500 / 94 + 1 = 6, so items from 2*rows
			// up to 6*rows, capped at the count, are drawn.
			int endRow = (-this.AutoScrollPosition.Y + this.ClientRectangle.Y + this.ClientRectangle.Height) / (gridSize + TEXT_BOX_HEIGHT) + 1;

			for (int j = startRow * rows; j < Math.Min(endRow * rows, _thumbImages.Count); j++)
			{
				drawOne(gp, j, ((ThumbImage)_thumbImages[j]).Selected);
			}

			// draw into control on view surfasce
			this.CreateGraphics().DrawImage(bitMap, 0, 0);

			gp.Dispose();
			bitMap.Dispose();
		}

		///////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// rubberband 
		/// </summary>
		/// <param name="p1"></param>
		/// <param name="p2"></param>
		private void DrawRubberband(Point p1, Point p2)
		{
			// ControlPaint.DrawReversibleFrame takes screen coordinates and inverts pixels, so
			// drawing the same rectangle a second time erases it; OnMouseMove and OnMouseUp rely
			// on this to remove the previous frame.
			Rectangle rect = new Rectangle();

			p1 = this.PointToScreen(p1);
			p2 = this.PointToScreen(p2);

			// Orders the corners so the rectangle has a positive width and height whichever way
			// the mouse was dragged.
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
			ControlPaint.DrawReversibleFrame(rect, Color.White, FrameStyle.Dashed);

		}


		///////////////////////////////////////////////////////////////////////////
		public void ClearSelectAll()
		{
			for (int i = 0; i <= _thumbImages.Count - 1; i++)
			{
				((ThumbImage)_thumbImages[i]).Selected = false;
			}
			selectedIndex = -1;
			this.Invalidate();
		}

		///////////////////////////////////////////////////////////////////////////
		public void SelectImage(int index)
		{
			// Out-of-range indexes leave everything unchanged, and no repaint is requested.
			if ((0 <= index && index <= _thumbImages.Count - 1))
			{
				// clear all selection
				for (int i = 0; i <= _thumbImages.Count - 1; i++)
				{
					((ThumbImage)_thumbImages[i]).Selected = false;
				}
				((ThumbImage)_thumbImages[index]).Selected = true;
				selectedIndex = index;
			}
		}

		///////////////////////////////////////////////////////////////////////////
		public void Add(Image img, string filePath, string fileName)
		{
			Bitmap bmp;
			// Scales the long edge to baseSize; Math.Max keeps the short edge at least 1 pixel.
			// Example: 300x200 gives 150x100, and 1000x3 gives 150 x max(0, 1) = 150x1.
			if (img.Width > img.Height)
			{
				bmp = new Bitmap(img, baseSize, Math.Max(baseSize * img.Height / img.Width, 1));
			}
			else
			{
				bmp = new Bitmap(img, Math.Max(baseSize * img.Width / img.Height, 1), baseSize);
			}

			ThumbImage thumb = new ThumbImage(bmp, filePath, fileName);

			_thumbImages.Add(thumb);
			// Layout is recomputed before drawing so the new item lands in its slot; only that
			// item is drawn, without a full repaint.
			updateRowsCols();

			using (Graphics g = this.CreateGraphics())
			{
				drawOne(g, _thumbImages.Count - 1, false);
			}
		}

		///////////////////////////////////////////////////////////////////////////
		public void AddFileList(string[] fileList)
		{
			// One blank 100x100 bitmap is shared by all placeholders, which the loader replaces
			// one by one as files finish.
			Bitmap bmp = new Bitmap(100, 100);

			// 読み込み中の表示に１００×１００の「デフォルト」画像を挿入
			foreach (string file in fileList)
			{
				ThumbImage thumb = new ThumbImage(bmp, file, Path.GetFileName(file));
				thumb.IsDummy = true;
				_thumbImages.Add(thumb);

				Invalidate();
			}

			// A list added while the worker is still busy is queued and loaded when the current
			// run completes.
			if (myWorker != null && !myWorker.CancellationPending)
			{
				// When a cancellation is still pending, the placeholders above are added but their
				// paths are neither started nor queued.
				if (myWorker.IsBusy)
				{
					_pendingFiles.AddRange(fileList);
				}
				else
				{
					myWorker.RunWorkerAsync(fileList);
				}
			}

		}

		///////////////////////////////////////////////////////////////////////////
		public void Insert(int index, Image img, string filePath, string fileName)
		{
			// An index equal to the count is allowed and appends at the end.
			if (index < 0 || _thumbImages.Count < index)

			{
				return;
			}

			Bitmap bmp;
			if (img.Width > img.Height)
			{
				bmp = new Bitmap(img, baseSize, Math.Max(baseSize * img.Height / img.Width, 1));
			}
			else
			{
				bmp = new Bitmap(img, Math.Max(baseSize * img.Width / img.Height, 1), baseSize);
			}

			ThumbImage thumb = new ThumbImage(bmp, filePath, fileName);

			_thumbImages.Insert(index, thumb);
			// Items at or after the insertion point move up one, so the selection follows; e.g.
			// selected 3, insert at 2, selection becomes 4.
			if (0 <= selectedIndex && index <= selectedIndex)
			{
				selectedIndex++;
			}
			updateRowsCols();

			Invalidate();

			// Draws the item now in the last slot immediately; the rest waits for the repaint
			// requested above.
			using (Graphics g = this.CreateGraphics())
			{
				drawOne(g, _thumbImages.Count - 1, false);
			}
		}

		///////////////////////////////////////////////////////////////////////////
		public void AddThumbImage(ThumbImage thumb)
		{
			// Unlike Add, the layout is not recomputed here, so the scroll height catches up on
			// the next resize or layout call.
			_thumbImages.Add(thumb);
			// The new item goes at the end, so an existing selection index stays valid.
			Invalidate();
		}

		///////////////////////////////////////////////////////////////////////////
		public void DeleteThumbImage(int index)
		{
			if ((0 <= index && index <= _thumbImages.Count - 1))
			{
				ThumbImage thumb;
				lock (_thumbImages)
				{
					thumb = (ThumbImage)_thumbImages[index];
					// The thumbnail is disposed before removal, so an object obtained earlier from
					// the indexer must not be used afterwards.
					thumb.Dispose();
					_thumbImages.RemoveAt(index);
				}
				// deselect
				if (selectedIndex > index)
				{
					// Example: with item 5 selected, deleting item 2 moves the selection to 4;
					// deleting the selected item itself clears it.
					selectedIndex--;
				}
				else if (selectedIndex == index)
				{
					selectedIndex = -1;
				}
			}
			this.Invalidate();
		}

		///////////////////////////////////////////////////////////////////////////
		public void Clear()
		{
			// Wipes the visible surface to white at once, before the list empties.
			Graphics graphics = CreateGraphics();
			graphics.Clear(Color.White);
			graphics.Dispose();

			// Emptying the list under the lock also makes a running loader stop at its next count
			// check.
			lock (_thumbImages)
			{
				foreach (ThumbImage image in _thumbImages)
				{
					image.Dispose();
				}

				_thumbImages.Clear();
			}

			selectedIndex = -1;
			updateRowsCols();
		}

		///////////////////////////////////////////////////////////////////////////
		// for single item redraw
		private void drawFrame(Graphics g, int index, bool draw)
		{
			// Same placement as drawOne but on the cell before padding; drawFrameRectangle then
			// insets by padding on every side.
			int row = index % rows;
			int col = index / rows;

			drawFrameRectangle(
				g,
				row * gridSize + this.AutoScrollPosition.X + (gridSize - thumbSize) / 2,
				col * gridSize + this.AutoScrollPosition.Y + (col * TEXT_BOX_HEIGHT) + (gridSize - thumbSize) / 2,
				thumbSize, thumbSize,
				draw);
		}

		///////////////////////////////////////////////////////////////////////////
		private void drawFrameRectangle(Graphics g, int x, int y, int w, int h, bool draw)
		{
			// Selected items get the 2-pixel highlight pen, others a 1-pixel pen in the control
			// colour.
			Pen p = draw ? framePen : nonActivePen;
			g.DrawRectangle(p, x + padding, y + padding, w - 2 * padding, h - 2 * padding);
		}

		///////////////////////////////////////////////////////////////////////////
		// for single item redraw
		private void drawImageCenter(Graphics g, Image image, int x, int y, int w, int h, string fileName, bool selected)
		{
			// Fits the image inside w x h keeping its aspect ratio. Example: a 150x100 image in a
			// 60x60 box gives ratios 0.4 and 0.6, scale 0.4, drawn 60x40 and moved down 10 pixels
			// to centre it.
			float ratioW = (float)w / (float)image.Width;
			float ratioH = (float)h / (float)image.Height;
			float ratio = Math.Min(ratioW, ratioH);
			ratioW = (float)image.Width * ratio;
			ratioH = (float)image.Height * ratio;

			g.DrawImage(image,
				x + (w - ratioW) / 2,
				y + (h - ratioH) / 2,
				(float)Math.Ceiling(ratioW), (float)Math.Ceiling(ratioH));

			// select brush
			SolidBrush selectBrush;
			SolidBrush textBrush;
			if (selected)
			{
				selectBrush = new SolidBrush(SystemColors.Highlight);
				textBrush = new SolidBrush(SystemColors.HighlightText);
			}
			else
			{
				selectBrush = new SolidBrush(BackColor);
				textBrush = new SolidBrush(SystemColors.ControlText);
			}

			// The caption strip starts 4 pixels below the image box, filled with the highlight
			// colour when selected and the background otherwise.
			g.FillRectangle(selectBrush, new RectangleF(x, y + h + 4, w, TEXT_BOX_HEIGHT));

			// ファイル名が長い場合は末尾を切って末尾に"..."を表示。最大幅はw
			StringBuilder filesName = new StringBuilder(fileName);
			Font font = new Font("MS UI Gothic", 9);
			StringFormat strFormat = new StringFormat();
			strFormat.Alignment = StringAlignment.Center;
			SizeF strSize = g.MeasureString(filesName.ToString(), font, 1000, strFormat);
			// strSize still holds the full name's width, so the loop runs at least once; each pass
			// drops the "..." plus one more character, appends "..." and re-measures. Example:
			// "abcdefgh.jpg" becomes "abcdefgh.jp...", then "abcdefgh.j...", and so on until it
			// fits.
			if (w < (int)strSize.Width)
			{
				filesName.Remove(filesName.Length - 1, 1); // "<filename>..."から...へのチェンジ
				filesName.Append("...");
				while (w < (int)strSize.Width)
				{
					if (4 <= filesName.Length)
					{
						filesName.Remove(filesName.Length - 4, 4);
						filesName.Append("...");
						strSize = g.MeasureString(filesName.ToString(), font, 1000, strFormat);
					}
					else
					{
						// 残りが短すぎる場合は"..."のみ表示
						filesName = new StringBuilder("...");
						break;
					}
				}
			}
			g.DrawString(filesName.ToString(), font, textBrush, new RectangleF(x, y + h + 4, w, TEXT_BOX_HEIGHT), strFormat);
		}

		///////////////////////////////////////////////////////////////////////////
		// private helper
		private void drawOne(Graphics g, int index, bool selected)
		{
			// Each line also adds TEXT_BOX_HEIGHT for the caption, and AutoScrollPosition, zero or
			// negative, shifts everything by the scroll offset.
			int row = index % rows;
			int col = index / rows;
			//v4.7:ズーム表示系で使用する。
			drawImageCenter(g, ((ThumbImage)_thumbImages[index]).Image,
				row * gridSize + (gridSize - thumbSize) / 2 + padding + this.AutoScrollPosition.X,
				col * gridSize + (gridSize - thumbSize) / 2 + padding + this.AutoScrollPosition.Y + TEXT_BOX_HEIGHT * col,
				thumbSize - 2 * padding, thumbSize - 2 * padding,
				((ThumbImage)_thumbImages[index]).FileName,
				selected);
			// The frame is drawn after the image so it sits on top.
			drawFrame(g, index, selected);
		}




		///////////////////////////////////////////////////////////////////////////
		private void InitializeComponent()
		{
			//// ThumbViewer
			this.Name = "ThumbViewer";
		}

		///////////////////////////////////////////////////////////////////////////
		// private helper
		private void updateRowsCols()
		{
			Size size = ClientSize;
			// Layout is left unchanged while the client width is zero.
			if (size.Width > 0)
			{
				// Example: width 400 and thumbSize 64 give rows = 400 / 68 = 5 and gridSize 80; 12
				// items need 12 / 5 = 2 lines plus one for the remainder, so cols is 3 and the
				// scroll height 3 * 94 = 282.
				rows = ClientSize.Width / (thumbSize + padding * 2);
				if (rows == 0) rows = 1;
				gridSize = ClientSize.Width / rows;
				cols = _thumbImages.Count / rows;
				if (_thumbImages.Count % rows > 0) cols++;

				// サムネイルがgridSizeに収まらない場合はgridSizeを広げる
				if (thumbSize > gridSize - 2 * padding)
				{
					// A thumbnail wider than the client area still gets a full cell, one per line.
					gridSize = thumbSize + 2 * padding;
				}
				AutoScrollMinSize = new Size(thumbSize, cols * (gridSize + TEXT_BOX_HEIGHT));
			}
		}

		#region FileList読み込み用 Worker
		///////////////////////////////////////////////////////////////////////////
		private void bwLoadImages_DoWork(object sender, DoWorkEventArgs e)
		{
			// Runs on a worker thread; files are processed in order, each checked for cancellation
			// first.
			string[] fileList = e.Argument as string[];

			foreach (string file in fileList)
			{
				if (myWorker.CancellationPending)
				{
					e.Cancel = true;
					break;
				}
				lock (_thumbImages)
				{
					// An emptied list, as after Clear, ends the run early.
					if (_thumbImages.Count <= 0)
					{
						break;
					}
				}

				ExifDependentData exif = null;
				Bitmap thumbnail;
				try
				{
					thumbnail = GetThumbnail(file, ref exif) as Bitmap;    //v4.7
				}
				catch (Exception)
				{
					// A file that fails to load is skipped, leaving its placeholder in the list.
					continue;
				}

				ThumbImage thumb = new ThumbImage(thumbnail, file, Path.GetFileName(file), exif);

				// Matches the entry by both file name and path and replaces it in the same slot,
				// so order and selection indexes are unchanged; with no match, as after a delete,
				// the loaded thumbnail is not added.
				bool isExist = false;
				lock (_thumbImages)
				{
					for (int n = 0; n < _thumbImages.Count; n++)
					{
						ThumbImage img = _thumbImages[n] as ThumbImage;

						if (img.FileName == thumb.FileName &&
							img.FilePath == thumb.FilePath)
						{
							_thumbImages[n] = thumb;
							isExist = true;
							break;
						}
					}
				}

				if (isExist)
				{
					Invalidate();
				}
			}// foreach

		}

		///////////////////////////////////////////////////////////////////////////
		private void myWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			updateRowsCols();
			// If the run was cancelled, queued paths stay in _pendingFiles and are not started
			// here.
			if (_pendingFiles.Count > 0 && !e.Cancelled)
			{
				string[] next = (string[])_pendingFiles.ToArray(typeof(string));
				_pendingFiles.Clear();
				myWorker.RunWorkerAsync(next);
			}
		}

		///////////////////////////////////////////////////////////////////////////
		private Image GetThumbnail(string filePath, ref ExifDependentData exif)
		{
			//v4.7.1:アプリケーションが動作しなくなったので修正
			Image.GetThumbnailImageAbort dummyCallback = ThumbnailCallback;
			// exif is passed on by reference so the loader can fill it for the ThumbImage.
			Bitmap bitmap = TilingUtility.LoadBitmap(filePath, ref exif);
			int iW;
			int iH;
			//　幅と高さの縮小率の大きいほうに合わせる
			if (bitmap.Width > bitmap.Height)
			{
				// Scales the long edge to 120 pixels; e.g. 4000x3000 becomes 120x90, and the short
				// edge never drops below 1.
				iW = 120;
				iH = Math.Max(1, (bitmap.Height * 120 / bitmap.Width));
			}
			else
			{
				iW = Math.Max(1, bitmap.Width * 120 / bitmap.Height);
				iH = 120;
			}

			Image img = bitmap.GetThumbnailImage(iW, iH, dummyCallback, IntPtr.Zero);
			// The full-size bitmap is released once the small copy exists.
			bitmap.Dispose();

			return img;
		}
		// サムネイル取得のためのコールバック（Stub）
		public bool ThumbnailCallback()
		{
			// Always returns false; it only fills the callback GetThumbnailImage requires.
			return false;
		}

		///////////////////////////////////////////////////////////////////////////
		//UIスレッドからの対応できずに処理を行っては行けない処理向けの中断処理用
		public void CancelAsync()
		{
			if (myWorker != null && myWorker.IsBusy)
			{
				// Only requests a stop; the worker notices it before starting its next file.
				myWorker.CancelAsync();
			}
		}
		#endregion //FileList読み込み用 Worker

		#region Overrides

		///////////////////////////////////////////////////////////////////////////
		public event EventHandler OnSelectImage
		{
			add
			{
				// Locking serialises add and remove so concurrent subscriptions don't overwrite
				// each other.
				lock (this)
				{
					ee += value;
				}
			}
			remove
			{
				lock (this)
				{
					ee -= value;
				}
			}
		}

		///////////////////////////////////////////////////////////////////////////
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (_haveMouseDown)
			{
				// Clamps the pointer to the client area so the band stays inside the control.
				Point newPnt = new Point(e.X, e.Y);

				// X軸チェック
				if (newPnt.X < 0)
				{
					newPnt.X = 0;
				}
				if (ClientSize.Width < newPnt.X)
				{
					newPnt.X = ClientSize.Width;
				}

				// Y軸チェック
				if (newPnt.Y < 0)
				{
					newPnt.Y = 0;
				}
				if (ClientSize.Height < newPnt.Y)
				{
					newPnt.Y = ClientSize.Height;
				}

				// Clear the old.
				if (_lastPoint.X != -1)
				{
					// Redrawing the previous frame erases it, since the frame inverts pixels.
					DrawRubberband(_startPoint, _lastPoint);
				}

				_lastPoint = newPnt;

				// Draw the new.
				DrawRubberband(_startPoint, newPnt);

				int rangeX = Math.Min(_startPoint.X, newPnt.X);
				int rangeY = Math.Min(_startPoint.Y, newPnt.Y);
				int rangeWidth = Math.Abs(_startPoint.X - newPnt.X);
				int rangeHeight = Math.Abs(_startPoint.Y - newPnt.Y);
				Rectangle rangeImg = new Rectangle(rangeX, rangeY, rangeWidth, rangeHeight);

				// Items per line is derived from gridSize here and used for both slot positions
				// and list indexes.
				int counWidth = ClientSize.Width / gridSize;

				int startRow = -AutoScrollPosition.Y / (gridSize + TEXT_BOX_HEIGHT);
				// Only visible lines are tested; endRow here is a count of lines, not an end
				// index.
				int endRow = this.ClientSize.Height / (gridSize + TEXT_BOX_HEIGHT) + 1;

				for (int row = startRow; row < startRow + endRow; row++)
				{
					for (int col = 0; col < counWidth; col++)
					{
						if (_thumbImages.Count <= col + (row * counWidth))
						{
							break;
						}

						int x = col * gridSize + this.AutoScrollPosition.X + (gridSize - thumbSize) / 2;
						int y = row * gridSize + this.AutoScrollPosition.Y + (row * TEXT_BOX_HEIGHT) + (gridSize - thumbSize) / 2;

						Rectangle rangeThumb = new Rectangle(x, y, thumbSize, thumbSize);
						Rectangle includeRange = Rectangle.Intersect(rangeImg, rangeThumb);
						// Any overlap with the band selects the item; items outside are deselected
						// unless Ctrl is held, which adds to the existing selection.
						if (0 != includeRange.Width || 0 != includeRange.Height)
						{
							// in 
							((ThumbImage)_thumbImages[col + (row * counWidth)]).Selected = true;
						}
						else
						{
							if ((ModifierKeys & Keys.Control) != Keys.Control)
							{
								((ThumbImage)_thumbImages[col + (row * counWidth)]).Selected = false;
							}
						}
					}
				}

				// Drawn at once rather than through Invalidate so the selection follows the
				// pointer.
				UpdateImages();
			}
			base.OnMouseMove(e);
		}

		///////////////////////////////////////////////////////////////////////////
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// x is the offset inside the cell horizontally, with no horizontal scroll correction,
			// y the offset inside the scrolled line, and index = line * rows + slot.
			int x = e.X % gridSize;
			int y = (e.Y - this.AutoScrollPosition.Y) % (gridSize + TEXT_BOX_HEIGHT);
			int col = e.X / gridSize;
			int row = (e.Y - this.AutoScrollPosition.Y) / (gridSize + TEXT_BOX_HEIGHT);
			int index = row * rows + col;
			// Example with gridSize 80 and thumbSize 64: a hit needs x from 8 to 72 and y from 1 +
			// 4 = 5 to 1 + 64 + 14 + 4 = 83 within the 94-pixel line; anything else, or an index
			// past the last item, starts a rubber-band drag.
			if ((x < (gridSize - thumbSize) / 2) || ((gridSize - thumbSize) / 2 + thumbSize < x) ||
				(y < (gridSize - thumbSize - TEXT_BOX_HEIGHT) / 2 + 2 * padding)
				|| ((gridSize - thumbSize - TEXT_BOX_HEIGHT) / 2 + thumbSize + TEXT_BOX_HEIGHT + 2 * padding < y) ||
				(_thumbImages.Count <= index))
			{

				// Without Ctrl or Shift a drag starts from a cleared selection; the early return
				// means no OnSelectImage event and no base handler call for this press.
				if ((ModifierKeys & Keys.Control) != Keys.Control
					&& (ModifierKeys & Keys.Shift) != Keys.Shift)
				{
					ClearSelectAll();
				}

				_haveMouseDown = true;
				_startPoint.X = e.X;
				_startPoint.Y = e.Y;
				_lastPoint.X = -1;
				_lastPoint.Y = -1;
				return;
			}
			else
			{
				// point
				if (index <= _thumbImages.Count - 1)
				{
					// Shift selects every item between the anchor and the clicked one inclusive
					// without clearing others, then moves the anchor; with no anchor only the
					// anchor moves.
					if ((ModifierKeys & Keys.Shift) == Keys.Shift && _multiSelect)
					{
						if (-1 < selectedIndex)
						{
							if (selectedIndex < index)
							{
								for (int Key = selectedIndex; Key <= index; Key++)
								{
									((ThumbImage)_thumbImages[Key]).Selected = true;
								}
							}
							else
							{
								for (int Key = index; Key <= selectedIndex; Key++)
								{
									((ThumbImage)_thumbImages[Key]).Selected = true;
								}
							}
						}
						selectedIndex = index;
					}
					else if ((ModifierKeys & Keys.Control) == Keys.Control && _multiSelect)
					{
						// Ctrl toggles the clicked item and moves the anchor to it.
						if (!((ThumbImage)_thumbImages[index]).Selected)
						{
							((ThumbImage)_thumbImages[index]).Selected = true;
						}
						else
						{
							((ThumbImage)_thumbImages[index]).Selected = false;
						}
						selectedIndex = index;
					}
					else
					{
						// A plain click on an unselected item makes it the only selection; on an
						// already selected item the group stays until OnMouseUp narrows it.
						if (!((ThumbImage)_thumbImages[index]).Selected)
						{
							for (int i = 0; i <= _thumbImages.Count - 1; i++)
							{
								((ThumbImage)_thumbImages[i]).Selected = false;
							}
							((ThumbImage)_thumbImages[index]).Selected = true;
						}
						selectedIndex = index;
					}

				}
				else
				{
					if ((ModifierKeys & Keys.Control) == Keys.Control
						|| (ModifierKeys & Keys.Shift) == Keys.Shift)
					{
						return;
					}
					for (int i = 0; i <= _thumbImages.Count - 1; i++)
					{
						((ThumbImage)_thumbImages[i]).Selected = false;
					}
					selectedIndex = -1;
				}
			}

			Invalidate();
			// Update forces the repaint before the event fires, so handlers see the new selection
			// on screen.
			Update();

			if (ee != null)
			{
				ee(this, e);
			}
			base.OnMouseDown(e);
		}

		///////////////////////////////////////////////////////////////////////////
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// After a plain click the selection collapses to the anchor item; a plain rubber-band
			// drag starts with the anchor at -1, so its selection survives.
			if (0 <= selectedIndex &&
				(ModifierKeys & Keys.Control) != Keys.Control &&
				(ModifierKeys & Keys.Shift) != Keys.Shift)
			{
				for (int i = 0; i <= _thumbImages.Count - 1; i++)
				{
					((ThumbImage)_thumbImages[i]).Selected = false;
				}
				((ThumbImage)_thumbImages[selectedIndex]).Selected = true;
			}

			// マウスダウンしていない、またはマウスダウンした後で一度もマウスを動かしていないならなにもしない
			if (_lastPoint.X != -1)
			{
				DrawRubberband(_startPoint, _lastPoint);
			}
			_haveMouseDown = false;
			_lastPoint.X = -1;
			_lastPoint.Y = -1;
			_startPoint.X = -1;
			_startPoint.Y = -1;
			Invalidate();
			base.OnMouseUp(e);
		}

		///////////////////////////////////////////////////////////////////////////
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// move from updateimages
			Bitmap bitMap;
			Graphics gp;

			// create private graphics object
			Rectangle rt = this.Bounds;
			// Same drawing as UpdateImages, but cleared to white first, limited to the clip
			// rectangle's lines and drawn into the paint event's Graphics.
			bitMap = new Bitmap(rt.Width, this.Bounds.Height);
			gp = Graphics.FromImage(bitMap);
			gp.DrawRectangle(new Pen(new SolidBrush(System.Drawing.SystemColors.ActiveBorder), 1), 0, 0, this.Bounds.Width, this.Bounds.Height);
			gp.Clear(Color.White);

			// move from updateimages
			int startRow = (-this.AutoScrollPosition.Y + e.ClipRectangle.Y) / (gridSize + TEXT_BOX_HEIGHT);
			int endRow = (-this.AutoScrollPosition.Y + e.ClipRectangle.Y + e.ClipRectangle.Height) / (gridSize + TEXT_BOX_HEIGHT) + 1;
			for (int j = startRow * rows; j < Math.Min(endRow * rows, _thumbImages.Count); j++)
			{
				drawOne(gp, j, ((ThumbImage)_thumbImages[j]).Selected);
			}

			// draw into control on view surfasce
			e.Graphics.DrawImage(bitMap, 0, 0);

			gp.Dispose();
			bitMap.Dispose();
		}

		///////////////////////////////////////////////////////////////////////////
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// A new width changes items per line, so layout is recomputed and everything
			// repainted.
			updateRowsCols();
			this.Invalidate();
		}
		#endregion // overrides
	}
}
