/*
 * Shows a list of image and measurement-data files as a grid of thumbnails, making one thumbnail
 * at a time on a worker thread. Each new item first shows a shared blank placeholder at image
 * index 0. A UI timer picks the next item from the image count, and a new thread renders its
 * thumbnail with GetThumbnail. A BeginInvoke callback then appends the image and restarts the
 * timer, so item i's thumbnail lands at image i + 1. GetThumbnail makes a 160-pixel-wide
 * intermediate bitmap with a loader chosen by file extension, then centers it on a square canvas
 * with a border. Methods that change the items call StopImageLoading first and mostly
 * RestartImageLoading after, and _fileList is kept in the same order as Items.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using eTiling.FileIO;
using eTiling.Imaging;
using eTiling.ProtectCheck;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling.FileSelector {
	/// <summary>
	/// サムネイル表示する ListView
	/// </summary>
	public class ThumbnailView : ListView {
		/// <summary>
		/// サムネイルの大きさのデフォルト値
		/// </summary>
		private const int DEFAULT_THUMBNAIL_SIZE = 160;

		/// <summary>
		/// Full paths of the shown files, in the same order as Items; RemoveSelectedItem removes
		/// from both by the same index, so any change to one must be made to the other.
		/// </summary>
		private List<String> _fileList = new List<String>();

		#region プロパティ
		/// <summary>
		/// サムネイルに表示するファイルのリスト
		/// </summary>
		public List<String> FileList {
			get { return _fileList; }
			// Replaces the list without touching Items; UpdateThumbnail rebuilds the view from it.
			set { _fileList = value; }
		}

		/// <summary>
		/// Side length in pixels of the square thumbnails; it sets the ImageList size and the
		/// canvas size that AsyncLoadImage passes to GetThumbnail.
		/// </summary>
		private int thumbNailSize = 95;
		/// <summary>
		/// thumbnail の大きさを表します。 (単位は ピクセル)
		/// </summary>
		public int ThumbNailSize {
			get { return thumbNailSize; }
			set {
				thumbNailSize = value;
				// Only the ImageList size changes here; this setter does not regenerate thumbnails
				// already added.
				this.LargeImageList.ImageSize = new Size(this.thumbNailSize, this.thumbNailSize);
			}
		}

		/// <summary>
		/// Pen color for the frame around each loaded thumbnail; the placeholder from
		/// AddDefaultThumb always uses Wheat.
		/// </summary>
		private Color thumbBorderColor = Color.Wheat;
		/// <summary>
		/// border の 色を表します。
		/// </summary>
		public Color ThumbBorderColor {
			get { return thumbBorderColor; }
			set { this.thumbBorderColor = value; }
		}

		/// <summary>
		/// The initializer only stores the executable's folder; files are read from a folder only
		/// when the setter runs.
		/// </summary>
		private String folderName = Path.GetDirectoryName(Application.ExecutablePath);
		/// <summary>
		/// フォルダの名前を表します。
		/// </summary>
		public String FolderName {
			get { return folderName; }
			set {
				// A folder that does not exist is ignored, and the previous folder and items stay
				// as they are.
				if (!Directory.Exists(value)) return;
				this.folderName = value;
				this.ReLoadItems();
			}
		}
		
		/// <summary>
		/// 表示状態
		/// </summary>
		public new View View {
			get { return base.View; }
			set {
				base.View = value;
				// Changing the view mode rebuilds every item from _fileList, so loaded thumbnails
				// are discarded and made again.
				this.UpdateThumbnail();
			}
		}
		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ThumbnailView()
			: base() {
			this.InitializeComponent();


			ImageList largeImageList = new ImageList();
			largeImageList.ImageSize = new Size(this.thumbNailSize, this.thumbNailSize);
			largeImageList.ColorDepth = ColorDepth.Depth32Bit;
			largeImageList.TransparentColor = Color.White;
			this.LargeImageList = largeImageList;
		}

		/// <summary>
		/// リソースの破棄
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing) {
			// Set before disposing so that a worker finishing its thumbnail afterward does not
			// post the result to this control.
			this.aboteImageLoading = true;
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// サムネイルを更新します。
		/// </summary>
		public void UpdateThumbnail() {
			// Loading starts over from the first item because LoadItems clears all images.
			LoadItems(this._fileList.ToArray());
		}

		/// <summary>
		/// ファイル一覧にファイルを追加して表示します。
		/// </summary>
		/// <param name="fileList"></param>
		public void AddFileList(string[] fileList) {

			// Loading must be idle before Items or Images change, since the timer chooses the next
			// item from the image count.
			this.StopImageLoading();

			this.BeginUpdate();
			try {
				// The placeholder must be at index 0, because new items start with ImageIndex 0
				// and loaded images are counted from index 1.
				if (this.LargeImageList.Images.Count == 0) {
					this.AddDefaultThumb();
				}
				var items = new List<ListViewItem>(fileList.Length);
				foreach (string item in fileList) {
					ListViewItem lvItem = new ListViewItem(Path.GetFileName(item));
					lvItem.ImageIndex = 0;
					lvItem.Tag = item;
					items.Add(lvItem);
				}
				this.Items.AddRange(items.ToArray());
				// Appending after the existing items keeps the loader's order: it continues from
				// the image count and reaches the new items after the old ones.
				this._fileList.AddRange(fileList);
			} finally {
				this.EndUpdate();
				this.RestartImageLoading();
			}
		}

		/// <summary>
		/// 選択項目をファイルリストおよびList Viewから削除します
		/// </summary>
		public void RemoveSelectedItem() {
			this.StopImageLoading();

			this.BeginUpdate();
			try {
				int removeStartIndex = -1;
				// Walking from the end keeps the indexes of unvisited items fixed while items are
				// removed, and it removes higher image indexes before lower ones.
				for (int i = this.Items.Count - 1; i >= 0; i--) {
					var item = this.Items[i];
					if (item.Selected != true) {
						continue;
					}
					removeStartIndex = i;
					int imageIndex = item.ImageIndex;
					this._fileList.RemoveAt(i);
					// Index 0 is the shared placeholder, so only an item's own loaded image is
					// removed from the list.
					if (imageIndex > 0) {
						this.LargeImageList.Images.RemoveAt(imageIndex);
					}
					this.Items.RemoveAt(i);
				}

				// With nothing selected, the return still runs the finally block, which ends the
				// update and restarts loading.
				if (removeStartIndex < 0) return;
				// Loaded images sit at item index + 1. After removals, the items from the lowest
				// removed index onward are renumbered, but only as far as images exist. For
				// example, with 5 items, 3 loaded, and item 1 removed: Images.Count = 3, last =
				// min(3, 1) = 1, so item 1 is renumbered to image 2.
				var last = Math.Min(Items.Count - 1, LargeImageList.Images.Count - 2);
				for (int idx = removeStartIndex; idx <= last; idx++) {
					this.Items[idx].ImageIndex = idx + 1;
				}
			} finally {
				this.EndUpdate();

				// When no items are left, loading is not restarted.
				if (this.Items.Count > 0) {
					this.RestartImageLoading();
				}
			}
		}

		/// <summary>
		/// 全項目のサムネイルを破棄し、ファイルリストをクリアします
		/// </summary>
		public void RemoveAll() {
			this.StopImageLoading();
			this._fileList.Clear();
			this.Items.Clear();
			this.LargeImageList.Images.Clear();
			// The placeholder is added back so that index 0 is valid for later items; this method
			// leaves imageLoadCanceling set and does not call RestartImageLoading.
			this.AddDefaultThumb();
		}

		/// <summary>
		/// サムネイル作成を停止させます。
		/// </summary>
		public void StopImageLoading() {
			// Blocks the calling thread, checking every 100 ms, until the worker leaves
			// AsyncLoadImage. A callback that the worker has already posted may still run after
			// this, but it will not restart the timer while this flag is set.
			this.imageLoadCanceling = true;
			while (this.imageLoading) {
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// サムネイル作成を再開させます。
		/// </summary>
		public void RestartImageLoading() {
			this.imageLoadCanceling = false;
			// Clearing the flag lets load callbacks restart the timer; loading resumes with the
			// item after the last loaded image.
			this.timUpdateThumbnail.Start();
		}

		#region private 静的メソッド

		/// <summary>
		/// Olympus Ols のファイルから Bitmap の クラスのインスタンスを作成します。
		/// </summary>
		/// <param name="strOLSFilePath">Ols ファイルへのパス</param>
		/// <param name="imgWidth">サムネイルの幅</param>
		/// <param name="imgHeight">サムネイルの高さ</param>
		/// <returns>サムネイルの Bitmap クラスのインスタンス</returns>
		private static Bitmap CreateBitmapFromOLS(string strOLSFilePath, int imgWidth, int imgHeight) {
			// Any failure, including one in the native loader, gives a blank bitmap of the
			// requested size instead of an exception.
			Bitmap result;
			Bitmap bitmapClass;
			try {
				// Files with color are loaded as 32-bit BGR; files without color are loaded as
				// 8-bit.
				bool bColorExists = ImageFileLoader.IsOLS2DColorExists(strOLSFilePath);
				using (OlsFileData olsFileData = new OlsFileData()) {
					olsFileData.Load(strOLSFilePath, bColorExists ? JaldanixPixelFormat.BGRColor32 : JaldanixPixelFormat.Bit8);
					IntPtr ptrImgData = IntPtr.Zero;
					try {
						ptrImgData = olsFileData.ExtractTextureImage();
						bitmapClass = TilingUtility.ImageDataToBitmap(ptrImgData);
					} finally {
						// The native texture memory is released whether or not the conversion
						// throws.
						if (ptrImgData != IntPtr.Zero) {
							JaldanixCommon.JaldanixFreeImageData(ptrImgData);
						}
					}
				}
				// GetThumbnailImage needs an abort callback; this one always returns false.
				result = (Bitmap)bitmapClass.GetThumbnailImage(imgWidth, imgHeight, () => (false), IntPtr.Zero);
				bitmapClass.Dispose();
			} catch {
				result = new Bitmap(imgWidth, imgHeight);
			}

			return result;
		}

		/// <summary>
		/// Olympus Lext のファイルから Bitmap の クラスのインスタンスを作成します。
		/// </summary>
		/// <param name="fileName">Lext ファイルへのパス</param>
		/// <param name="imgWidth">サムネイルの幅</param>
		/// <param name="imgHeight">サムネイルの高さ</param>
		/// <returns>サムネイルの Bitmap クラスのインスタンス</returns>
		private static Bitmap CreateBitmapFromLext(string fileName, int imgWidth, int imgHeight) {
			// This method has no catch, so exceptions reach GetThumbnail, which replaces them with
			// a blank bitmap; the finally frees the native texture.
			IntPtr imgData = ImageFileLoader.LoadTextureImage(fileName);
			try {
				using (Bitmap bitmap = TilingUtility.ImageDataToBitmap(imgData)) {
					return (Bitmap)bitmap.GetThumbnailImage(imgWidth, imgHeight, () => (false), IntPtr.Zero);
				}
			} finally {
				JaldanixCommon.JaldanixFreeImageData(imgData);
			}
		}

		/// <summary>
		/// TDV のファイルから Bitmap の クラスのインスタンスを作成します。
		/// </summary>
		/// <param name="strTDVFilePath">TDR かカラーのファイルへのパス</param>
		/// <param name="imgWidth">サムネイルの幅</param>
		/// <param name="imgHeight">サムネイルの高さ</param>
		/// <returns>サムネイルの Bitmap クラスのインスタンス</returns>
		private static Bitmap CreateBitmapFromTDV(string strTDVFilePath, int imgWidth, int imgHeight, VsRange displayRange) {
			Bitmap tempBitmap = null;
			Bitmap ret;
			try {
				int width, height;
				double longWidth, shortWidth, zLength;
				double lsbSizeX, lsbSizeY, lsbSizeZ;
				int humData, carryData;

				// 情報を取得する(ヘッダー情報を読み込む)
				// TDV 形式の場合
				// 画像の幅と高さを取得
				StringBuilder szUnitLength = new StringBuilder(255);
				StringBuilder szUnitAngle = new StringBuilder(255);
				StringBuilder szUnitTemperature = new StringBuilder(255);

				// Reads only the header, to get the size and the pixel formats (humData for color,
				// carryData for height) used for the buffers below.
				JaldanixCommon.JaldanixGet3DDataInfoTDV(strTDVFilePath, out width, out height, out humData, out carryData, out longWidth,
																		out shortWidth, out zLength, out lsbSizeX, out lsbSizeY, out lsbSizeZ,
																		szUnitLength, szUnitAngle, szUnitTemperature);
				// A color format that is not defined in the enum throws, which leads to the catch
				// and a blank bitmap.
				if (!Enum.IsDefined(typeof(JaldanixPixelFormat), humData)) throw new Exception();
				// 自動で MinMax を計算するため、DispMin, DispMax には意味を為さないので代入しない
				IntPtr pHeightData, pColorData;

				pHeightData = JaldanixCommon.JaldanixAllocImageData(width, height, (JaldanixPixelFormat)carryData);
				pColorData = JaldanixCommon.JaldanixAllocImageData(width, height, (JaldanixPixelFormat)humData);

				int lpMinData, lpMaxData, lpCIMinData, lpCIMaxData;
				JaldanixCommon.JaldanixLoad3DDataTDV(strTDVFilePath, pColorData, pHeightData, out lpMinData, out lpMaxData, out lpCIMinData, out lpCIMaxData);

				// This flag only decides whether the thumbnail is flipped vertically below; the
				// gray path through ETImageData is not flipped.
				bool transparent = false;
				ImageData imageData = Utility.MarshalPtrToImageData(pColorData);
				switch (imageData.PixelFormat) {
					case JaldanixPixelFormat.Gray8:
					case JaldanixPixelFormat.Gray64:
						using (ETImageData etImageData = new ETImageData(pColorData, false)) {
							// Gray data is mapped to display pixels through the display range
							// given by the caller.
							etImageData.DisplayRange = displayRange;
							etImageData.UpdateImage();
							tempBitmap = etImageData.GetDisplayBitmap();
						}
						break;
					case JaldanixPixelFormat.Bit8:
						// This Bitmap uses the native pixels at Scan0 without copying them, so it
						// must be disposed before pColorData is freed, as the using block below
						// does.
						tempBitmap = new Bitmap((int)imageData.Width, (int)imageData.Height, imageData.Stride, PixelFormat.Format8bppIndexed, imageData.Scan0);
						// Palette returns a copy, so the grayscale ramp (entry i becomes RGB(i, i,
						// i)) only takes effect when it is assigned back.
						ColorPalette palette = tempBitmap.Palette;
						for (int i = 0; i < palette.Entries.Length; i++) {
							palette.Entries[i] = Color.FromArgb(i, i, i);
						}
						tempBitmap.Palette = palette;
						transparent = true;
						break;
					default:
						// Other formats are first converted to 32-bit BGR; the old buffer is freed
						// and imageData is read again so that Scan0 and Stride describe the new
						// buffer.
						if (imageData.PixelFormat != JaldanixPixelFormat.BGRColor32) {
							var oldData = pColorData;
							pColorData = TilingUtility.ConvertPixelFormat(imageData, JaldanixPixelFormat.BGRColor32);
							JaldanixCommon.JaldanixFreeImageData(oldData);
							imageData = Utility.MarshalPtrToImageData(pColorData);
						}
						tempBitmap = new Bitmap((int)imageData.Width, (int)imageData.Height, imageData.Stride, PixelFormat.Format24bppRgb, imageData.Scan0);
						transparent = true;
						break;
				}
				using (tempBitmap) {
					ret = (Bitmap)tempBitmap.GetThumbnailImage(imgWidth, imgHeight, () => (false), IntPtr.Zero);
					if (transparent) {
						// Rotate180FlipX gives the same result as a vertical flip.
						ret.RotateFlip(RotateFlipType.Rotate180FlipX);
					}
				}
				// The native buffers are freed only after tempBitmap has been disposed, because it
				// read from pColorData.
				JaldanixCommon.JaldanixFreeImageData(pHeightData);
				JaldanixCommon.JaldanixFreeImageData(pColorData);
			} catch {
				ret = new Bitmap(imgWidth, imgHeight);
			}

			return ret;
		}

		/// <summary>
		/// TDR のファイルから Bitmap の クラスのインスタンスを作成します。
		/// </summary>
		/// <param name="strTDVFilePath">TDR かカラーのファイルへのパス</param>
		/// <param name="imgWidth">サムネイルの幅</param>
		/// <param name="imgHeight">サムネイルの高さ</param>
		/// <returns>サムネイルの Bitmap クラスのインスタンス</returns>
		private static Bitmap CreateBitmapFromTDR(string strTDVFilePath, int imgWidth, int imgHeight) {
			// Follows the TDV steps with fixed formats: 64-bit gray heights and 32-bit BGR color.
			// The color thumbnail is always flipped vertically, and the numeric outputs of
			// Read3DDataMinMax are not used.
			Bitmap ret;
			try {
				int width, height;
				StringBuilder szComment = new StringBuilder(255);
				Jaldanix3DDataFileInOut.Get3DDataSize(strTDVFilePath, out width, out height, szComment);

				IntPtr pHeightData = JaldanixCommon.JaldanixAllocImageData(width, height, JaldanixPixelFormat.Gray64);
				IntPtr pColorData = JaldanixCommon.JaldanixAllocImageData(width, height, JaldanixPixelFormat.BGRColor32);
				StringBuilder szUnitLength = new StringBuilder(255);
				StringBuilder szUnitAngle = new StringBuilder(255);
				StringBuilder szComment2 = new StringBuilder(255);
				double dummy1, dummy2, dummy3, dummy4, dummy5;
				int dummy6;
				Jaldanix3DDataFileInOut.Read3DDataMinMax(strTDVFilePath, pColorData, pHeightData,
					szUnitLength, szUnitAngle, szComment2,
					out dummy1, out dummy2, out dummy3, out dummy4, out dummy5, out dummy6);

				ImageData imageData = Utility.MarshalPtrToImageData(pColorData);
				Bitmap tempBitmap = new Bitmap((int)imageData.Width, (int)imageData.Height, imageData.Stride, PixelFormat.Format24bppRgb, imageData.Scan0);
				using (tempBitmap) {
					ret = (Bitmap)tempBitmap.GetThumbnailImage(imgWidth, imgHeight, () => (false), IntPtr.Zero);
					ret.RotateFlip(RotateFlipType.Rotate180FlipX);
				}
				JaldanixCommon.JaldanixFreeImageData(pColorData);
				JaldanixCommon.JaldanixFreeImageData(pHeightData);
			} catch {
				ret = new Bitmap(imgWidth, imgHeight);
			}
			return ret;
		}

		/// <summary>
		/// VK1 のファイルから Bitmap の クラスのインスタンスを作成します。
		/// </summary>
		/// <param name="strVK1FilePath">VK1 のファイルへのパス</param>
		/// <param name="imgWidth">サムネイルの幅</param>
		/// <param name="imgHeight">サムネイルの高さ</param>
		/// <returns>サムネイルの Bitmap クラスのインスタンス</returns>
		private static Bitmap CreateBitmapFromVK1(string strVK1FilePath, int imgWidth, int imgHeight) {
			Bitmap tempBitmap = null;
			Bitmap ret;

			try {
				// The buffers are allocated at a fixed 1024 by 768 before reading; the fixed
				// 120-pixel height in GetThumbnail matches this shape, since 160 × 768 / 1024 =
				// 120.
				int width = 1024;
				int height = 768;

				IntPtr pHeightDataTemp = JaldanixCommon.JaldanixAllocImageData(width, height, JaldanixPixelFormat.Gray64);
				IntPtr pColorDataTemp = JaldanixCommon.JaldanixAllocImageData(width, height, JaldanixPixelFormat.Bit8);

				int humData, carryData, lpMinData, lpMaxData;
				double dRangeX, dRangeY, dRangeZ;

				JaldanixCommon.JaldanixLoad3DDataVK1(strVK1FilePath, pColorDataTemp, pHeightDataTemp, out humData, out carryData, out lpMinData, out lpMaxData,
					out dRangeX, out dRangeY, out dRangeZ);

				ImageData imageData = Utility.MarshalPtrToImageData(pColorDataTemp);
				// Only 32-bit BGR and 8-bit color are handled; any other format leaves tempBitmap
				// null, so the thumbnail call throws and the catch returns a blank bitmap.
				if (imageData.PixelFormat == JaldanixPixelFormat.BGRColor32) {
					tempBitmap = new Bitmap((int)imageData.Width, (int)imageData.Height, imageData.Stride, PixelFormat.Format24bppRgb, imageData.Scan0);
				} else if (imageData.PixelFormat == JaldanixPixelFormat.Bit8) {
					tempBitmap = new Bitmap((int)imageData.Width, (int)imageData.Height, imageData.Stride, PixelFormat.Format8bppIndexed, imageData.Scan0);
					ColorPalette palette = tempBitmap.Palette;
					for (int i = 0; i < palette.Entries.Length; i++) {
						palette.Entries[i] = Color.FromArgb(i, i, i);
					}

					tempBitmap.Palette = palette;
				}

				ret = (Bitmap)tempBitmap.GetThumbnailImage(imgWidth, imgHeight, () => (false), IntPtr.Zero);
				ret.RotateFlip(RotateFlipType.Rotate180FlipX);

				JaldanixCommon.JaldanixFreeImageData(pHeightDataTemp);
				JaldanixCommon.JaldanixFreeImageData(pColorDataTemp);
				tempBitmap.Dispose();
			} catch {
				ret = new Bitmap(imgWidth, imgHeight);
			}
			return ret;
		}

		/// <summary>
		/// VK3/VK4 ファイルから Bitmap の クラスのインスタンスを作成します。
		/// </summary>
		/// <param name="strVK3FilePath">VK3 のファイルへのパス</param>
		/// <param name="imgWidth">サムネイルの幅</param>
		/// <param name="imgHeight">サムネイルの高さ</param>
		/// <returns>サムネイルの Bitmap クラスのインスタンス</returns>
		private static Bitmap CreateBitmapFromVK3(string strVK3FilePath, int imgWidth, int imgHeight) {
			// GetThumbnail sends both .vk3 and .vk4 here; exceptions go up to GetThumbnail's
			// catch.
			IntPtr imgData = ImageFileLoader.LoadTextureImage(strVK3FilePath);
			try {
				using (Bitmap bitmap = TilingUtility.ImageDataToBitmap(imgData)) {
					return (Bitmap)bitmap.GetThumbnailImage(imgWidth, imgHeight, () => (false), IntPtr.Zero);
				}
			} finally {
				JaldanixCommon.JaldanixFreeImageData(imgData);
			}
		}

		/// <summary>
		/// VK6 ファイルから Bitmap の クラスのインスタンスを作成します。
		/// </summary>
		/// <param name="vk6FileData"></param>
		/// <param name="imgWidth">サムネイルの幅</param>
		/// <param name="imgHeight">サムネイルの高さ</param>
		/// <returns>サムネイルの Bitmap クラスのインスタンス</returns>
		private static Bitmap CreateBitmapFromVK6(Vk6FileData vk6FileData, int imgWidth, int imgHeight) {
			// Takes file data that Vk6FileDataManager has already opened, not a path; exceptions
			// go up to GetThumbnail's catch.
			IntPtr imgData = ImageFileLoader.LoadTextureImage(vk6FileData);
			try {
				using (Bitmap bitmap = TilingUtility.ImageDataToBitmap(imgData)) {
					return (Bitmap)bitmap.GetThumbnailImage(imgWidth, imgHeight, () => (false), IntPtr.Zero);
				}
			} finally {
				JaldanixCommon.JaldanixFreeImageData(imgData);
			}
		}

		/// <summary>
		/// サムネイルを読み込みます。
		/// </summary>
		/// <param name="fileName">ファイル名</param>
		/// <param name="imgWidth">画像の幅</param>
		/// <param name="imgHeight">画像の高さ</param>
		/// <param name="penColor">ペンの色</param>
		/// <returns>イメージ</returns>
		private static Image GetThumbnail(string fileName, int imgWidth, int imgHeight, Color penColor, VsRange displayRange) {
			// Works in two stages: an extension-specific loader makes an intermediate bitmap, then
			// the second try block fits it onto an imgWidth by imgHeight canvas with a border.
			Bitmap tempBitmap = null;

			try {
				// The extension is lowercased, so the comparisons below ignore case.
				string fileExt = Path.GetExtension(fileName).ToLower();
				if (fileExt == ".ols") {
					Size size = TilingUtility.GetImageSize(fileName);
					// The intermediate is 160 pixels wide, with its height taken from the source's
					// aspect ratio. For example, a 1024×768 source gives scale 0.75 and a 160×120
					// bitmap; Math.Max keeps a very wide source at least 1 pixel high.
					double scale = (double)size.Height / size.Width;

					int tempWidth = DEFAULT_THUMBNAIL_SIZE;
					int tempHeight = Math.Max((int)(DEFAULT_THUMBNAIL_SIZE * scale), 1);

					tempBitmap = CreateBitmapFromOLS(fileName, tempWidth, tempHeight);

				} else if (fileExt == ".lext") {
					Size size = TilingUtility.GetImageSize(fileName);
					double scale = (double)size.Height / size.Width;

					int tempWidth = DEFAULT_THUMBNAIL_SIZE;
					int tempHeight = Math.Max((int)(DEFAULT_THUMBNAIL_SIZE * scale), 1);

					tempBitmap = CreateBitmapFromLext(fileName, tempWidth, tempHeight);

				} else if (fileExt == ".tdv") {
					Size size = TilingUtility.GetImageSize(fileName);
					double scale = (double)size.Height / size.Width;

					int tempWidth = DEFAULT_THUMBNAIL_SIZE;
					int tempHeight = Math.Max((int)(DEFAULT_THUMBNAIL_SIZE * scale), 1);

					tempBitmap = CreateBitmapFromTDV(fileName, tempWidth, tempHeight, displayRange);
				} else if (fileExt == ".tdr") {
					Size size = TilingUtility.GetImageSize(fileName);
					double scale = (double)size.Height / size.Width;

					int tempWidth = DEFAULT_THUMBNAIL_SIZE;
					int tempHeight = Math.Max((int)(DEFAULT_THUMBNAIL_SIZE * scale), 1);

					tempBitmap = CreateBitmapFromTDR(fileName, tempWidth, tempHeight);

				} else if (fileExt == ".vk1") {
					int tempWidth = DEFAULT_THUMBNAIL_SIZE;
					int tempHeight = Math.Max(120, 1);

					tempBitmap = CreateBitmapFromVK1(fileName, tempWidth, tempHeight);

				} else if (fileExt == ".vk3" || fileExt == ".vk4") {
					Size size = TilingUtility.GetImageSize(fileName);
					double scale = (double)size.Height / size.Width;

					int tempWidth = DEFAULT_THUMBNAIL_SIZE;
					int tempHeight = Math.Max((int)(DEFAULT_THUMBNAIL_SIZE * scale), 1);

					tempBitmap = CreateBitmapFromVK3(fileName, tempWidth, tempHeight);
				} else if (Vk6FileData.IsVk6File(fileExt)) {
					// Checks disk space in Vk6FileDataManager's temporary folder before the file
					// data is obtained.
					DiskFreeSpaceChecker.Check(Vk6FileDataManager.TempFolderPath, 0L);
					var vk6FileData = Vk6FileDataManager.GetFileData(fileName);
					if (vk6FileData.ExtractedFileIsVk4) {
						Size size = TilingUtility.GetImageSize(vk6FileData.ExtractedFile);
						double scale = (double)size.Height / size.Width;

						int tempWidth = DEFAULT_THUMBNAIL_SIZE;
						int tempHeight = Math.Max((int)(DEFAULT_THUMBNAIL_SIZE * scale), 1);

						tempBitmap = CreateBitmapFromVK6(vk6FileData, tempWidth, tempHeight);
					} else {
						// When the extracted file is not VK4, this method calls itself on the
						// extracted file and returns that result, which already has its frame, so
						// the second stage below is skipped here.
						return GetThumbnail(vk6FileData.ExtractedFile, imgWidth, imgHeight, penColor, displayRange);
					}
				} else if (fileExt == ".zrp" || fileExt == ".zon") {
					DiskFreeSpaceChecker.Check(ZrpFileDataManager.TempFolderPath, 0L);
					// The texture image is disposed as soon as its thumbnail has been taken.
					using (var zrpImage = ZrpFileDataManager.GetFileData(fileName).GetTextureImage()) {
						Size size = zrpImage.Size;
						double scale = (double)size.Height / size.Width;

						int tempWidth = DEFAULT_THUMBNAIL_SIZE;
						int tempHeight = Math.Max((int)(DEFAULT_THUMBNAIL_SIZE * scale), 1);

						tempBitmap = (Bitmap)zrpImage.GetThumbnailImage(tempWidth, tempHeight, () => (false), IntPtr.Zero);
					}
				} else {
					if (fileExt == ".bmp") {
						Size size = TilingUtility.GetImageSize(fileName);
						double scale = (double)size.Height / size.Width;

						int tempWidth = DEFAULT_THUMBNAIL_SIZE;
						int tempHeight = Math.Max((int)(DEFAULT_THUMBNAIL_SIZE * scale), 1);

						tempBitmap = TilingUtility.LoadBitmapThumbnail(fileName, new Size(tempWidth, tempHeight));
					} else {
						// Any other extension, such as JPEG, TIFF or FRN from the folder filter,
						// is loaded at full size with the display range and then resampled by the
						// Bitmap constructor.
						using (Bitmap displayBitmap = TilingUtility.LoadBitmap(fileName, displayRange)) {
							Size size = displayBitmap.Size;
							double scale = (double)size.Height / size.Width;

							int tempWidth = DEFAULT_THUMBNAIL_SIZE;
							int tempHeight = Math.Max((int)(DEFAULT_THUMBNAIL_SIZE * scale), 1);

							tempBitmap = new Bitmap(displayBitmap, tempWidth, tempHeight);
						}
					}
				}
			} catch (Exception e) {
				Console.WriteLine(e);
				// A failure is written to the console and replaced by a blank bitmap, so the
				// second stage still draws a framed empty thumbnail.
				tempBitmap = new Bitmap(imgWidth, imgHeight);
			}

			try {
				// Canvas areas not covered by the image are left transparent.
				Bitmap retBmp = new Bitmap(imgWidth, imgHeight, PixelFormat.Format32bppPArgb);


				using (Graphics g = Graphics.FromImage(retBmp)) {
					int retWidth = imgWidth;
					int retHeight = imgHeight;

					//本来は比較するwidthやheightにintはふさわしくないため
					//標準ライブラリの不備であると思うのだが、お作法をまもりこのような実装とした

					if (tempBitmap.Width > tempBitmap.Height) {
						// The image is fitted into the canvas with its aspect ratio kept. For
						// example, a 95 canvas and a 160×120 intermediate give retHeight =
						// (int)(120/160×95) = 71, ox = 47 − 47 = 0 and oy = 47 − 35 = 12; a square
						// image fills the canvas.
						retHeight = Math.Max((int)((float)tempBitmap.Height / (float)tempBitmap.Width * retWidth), 1);
					} else if (tempBitmap.Width < tempBitmap.Height) {
						retWidth = Math.Max((int)((float)tempBitmap.Width / (float)tempBitmap.Height * retHeight), 1);
					}
					int ox = imgWidth / 2 - retWidth / 2;
					int oy = imgHeight / 2 - retHeight / 2;

					g.PixelOffsetMode = PixelOffsetMode.None;    // ピクセルパターン用丸め方補間なしのモードに設定
					g.InterpolationMode = InterpolationMode.HighQualityBicubic;  // 補間アルゴリズム＜高品質・バイキュービック
					g.DrawImage(tempBitmap, ox, oy, retWidth, retHeight);

					using (Pen pen = new Pen(penColor)) {
						// Width − 1 and height − 1 keep the right and bottom edges of the frame
						// inside the bitmap.
						g.DrawRectangle(pen, 0, 0, retBmp.Width - 1, retBmp.Height - 1);
					}
				}
				return retBmp;
			} finally {
				// The intermediate bitmap is disposed even if drawing fails; the returned canvas
				// belongs to the caller.
				if (tempBitmap != null) {
					tempBitmap.Dispose();
				}
			}
		}

		#endregion

		#region private メソッド

		/// <summary>
		/// デフォルトのサムネイルを追加します
		/// </summary>
		private void AddDefaultThumb() {
			// The placeholder takes the current ImageList size; callers clear the list first or
			// check that it is empty, so it always ends up at index 0.
			Bitmap bitmap = new Bitmap(LargeImageList.ImageSize.Width, LargeImageList.ImageSize.Height, PixelFormat.Format32bppRgb);
			using (Graphics g = Graphics.FromImage(bitmap)) {
				Rectangle rect = new Rectangle(0, 0, bitmap.Width - 1, bitmap.Height - 1);
				g.FillRectangle(Brushes.White, rect);
				g.DrawRectangle(Pens.Wheat, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
			}
			LargeImageList.Images.Add(bitmap);

		}
		#endregion

		#region StringLogicalComparer内部クラスによるファイル名の比較

		/// <summary>
		/// ファイル名リストをファイル名で数値をパースしてソートする。
		/// </summary>
		/// <param name="x">オブジェクトX</param>
		/// <param name="y">オブジェクトY</param>
		/// <returns>-1: X＜Y、1: X＞Y、0: X＝Y</returns>
		private int NumericCompare(String x, String y) {
			// A null on either side returns −1 whatever the argument order; other pairs are passed
			// to StringLogicalComparer.
			if (x == null || y == null) {
				return -1;
			}
			return StringLogicalComparer.Compare(x, y);
		}
		#endregion

		#region 非同期で Load したイメージを追加するためのメソッドなど
		/// <summary>
		/// イメージのロードが実行されているかどうか
		/// </summary>
		System.Threading.Thread imageLoadThread;
		/// <summary>
		/// The worker sets this for the whole of AsyncLoadImage; StopImageLoading waits for it to
		/// clear.
		/// </summary>
		bool imageLoading;
		/// <summary>
		/// While this is set, load callbacks do not restart the timer.
		/// </summary>
		bool imageLoadCanceling;
		/// <summary>
		/// Set in Dispose; it stops the worker from posting its result.
		/// </summary>
		bool aboteImageLoading;

		private void timUpdateThumbnail_Tick(object sender, EventArgs e) {
			// While the control is hidden, the tick returns without stopping the timer, so it
			// keeps polling until the control is shown.
			if (this.Visible is false) return;
			this.timUpdateThumbnail.Stop();
			// Because index 0 is the placeholder, the image count minus one is the first item
			// still without a thumbnail. For example, with 3 items and only the placeholder, imgNo
			// is 0 and item 0 loads; once all 3 are loaded the count is 4, imgNo is 3, which is
			// not below 3, so the timer only restarts.
			int imgNo = LargeImageList.Images.Count - 1;
			if ((imgNo < this.Items.Count) && (imgNo >= 0)) {
				ListViewItem item = this.Items[imgNo];
				// A new thread is made for each thumbnail; the timer stays stopped until the
				// callback restarts it, so loads run one after another.
				imageLoadThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(AsyncLoadImage));
				imageLoadThread.Start(item);
			} else {
				// When every item has a thumbnail, or the image list is empty, the timer just
				// restarts and polls again.
				this.timUpdateThumbnail.Start();
			}
		}

		private void bgwLoadThumbnail_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {

		}

		private void AsyncLoadImage(Object args) {
			imageLoading = true;
			try {
				ListViewItem item = (ListViewItem)args;
				String fileName = (String)item.Tag;
				// The size and border color are read on the worker thread, at the time of the
				// call.
				Image image = GetThumbnail(fileName, this.thumbNailSize, this.thumbNailSize, this.thumbBorderColor, CommonProperties.DisplayRange);
				// BeginInvoke needs a window handle; without one, the thumbnail is thrown away.
				if (!IsHandleCreated) {
					image.Dispose();
					return;
				}
				if (false == aboteImageLoading) {
					this.BeginInvoke(new MethodInvoker(
						() => {
							// Index is −1 once the item has left the list during loading (removed
							// or cleared), so the image is disposed instead of added.
							if (item.Index < 0) {
								image.Dispose();
							} else {
								LargeImageList.Images.Add(image);
								// The appended image is at Images.Count − 1, which is i + 1 for
								// item i when items are loaded in order.
								item.ImageIndex = LargeImageList.Images.Count - 1;
							}
							// タイマーをスタートさせるのは非同期部分
							if (false == imageLoadCanceling) {
								this.timUpdateThumbnail.Start();
							}
						}
					));
				}
			} finally {
				// Cleared as soon as the callback has been posted, which may be before it has run
				// on the UI thread.
				imageLoading = false;
			}
		}

		#endregion

		#region ファイルリストの操作

		/// <summary>
		/// ファイルリストの内容をリストビューに反映
		/// </summary>
		private void LoadItems(String[] fileList) {
			// Items and Images are both cleared and the placeholder is put back at index 0, so
			// loading starts again from the first item.
			this.StopImageLoading();

			this.BeginUpdate();

			try {
				this.Items.Clear();
				this.LargeImageList.Images.Clear();


				this.AddDefaultThumb();

				var items = new List<ListViewItem>(fileList.Length);
				foreach (string item in fileList) {
					ListViewItem lvItem = new ListViewItem(Path.GetFileName(item));
					lvItem.ImageIndex = 0;
					lvItem.Tag = item;
					items.Add(lvItem);
				}
				// This method does not change _fileList: UpdateThumbnail passes that list in, and
				// ReLoadItems assigns it afterward.
				this.Items.AddRange(items.ToArray());
			} finally {
				this.EndUpdate();
				this.RestartImageLoading();
			}
		}

		private void ReLoadItems() {
			// The base patterns are always searched; other formats are added only with the 3D
			// option, each group also needing its ini flag or license option.
			List<string> filter = new List<string>();
			filter.Add("*.jpg");
			filter.Add("*.jpeg");
			filter.Add("*.bmp");
			filter.Add("*.tif");
			filter.Add("*.tiff");

			if (ProtectChecker.Has3DOption) {
				filter.Add("*.tdr");
				filter.Add("*.tdv");
				filter.Add("*.frn");
				if (eTilingIni.EnableReadOlympus == 1 || ProtectChecker.HasOlympusFileReadOption) {
					filter.Add("*.ols");
					filter.Add("*.lext");
				}
				if (eTilingIni.EnableReadVk4 == 1 || ProtectChecker.HasKeyenceFileReadOption) {
					filter.Add("*.vk1");
					filter.Add("*.vk3");
					filter.Add("*.vk4");
					filter.AddRange(Vk6FileData.FileExtentions.Select(ext => ("*" + ext)));
				}
				if (eTilingIni.EnableReadZRP == 1 || ProtectChecker.HasKeyenceFileReadOption) {
					if (ZrpFileDataManager.AllowLoadFile) {
						filter.Add("*.zrp");
						filter.Add("*.zon");
					}
				}
			}

			List<String> tempFileList = new List<String>();

			foreach (string item in filter) {
				// Each pattern is searched on its own, and only in the folder itself, not its
				// subfolders.
				String[] TempList = Directory.GetFiles(folderName, item);
				tempFileList.AddRange(TempList);
			}

			// Distinct removes a path that more than one pattern matched; on Windows, for example,
			// a three-letter pattern such as "*.tif" also matches ".tiff" files.
			tempFileList = tempFileList.Distinct().ToList();

			//内部クラス実装 (Numeric Container/Sort)
			tempFileList.Sort(NumericCompare);

			LoadItems(tempFileList.ToArray());

			// Assigned after LoadItems, which is fine because the loader takes each path from the
			// item's Tag and not from this list.
			this._fileList = tempFileList;
		}

		#endregion

		#region コンポーネント デザイナーで生成されたコード

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer timUpdateThumbnail;
		private System.ComponentModel.BackgroundWorker bgwLoadThumbnail;

		/// <summary>
		/// The timer is created enabled with the default 100 ms interval, so polling starts as soon
		/// as the control is constructed.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.timUpdateThumbnail = new System.Windows.Forms.Timer(this.components);
			this.bgwLoadThumbnail = new System.ComponentModel.BackgroundWorker();
			this.SuspendLayout();
			// 
			// timUpdateThumbnail
			// 
			this.timUpdateThumbnail.Enabled = true;
			this.timUpdateThumbnail.Tick += new System.EventHandler(this.timUpdateThumbnail_Tick);
			// 
			// bgwLoadThumbnail
			// 
			this.bgwLoadThumbnail.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwLoadThumbnail_DoWork);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
