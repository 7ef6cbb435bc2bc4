/*
 * A ListView that shows a folder's image files as thumbnails and fills them in lazily. Setting
 * FolderName or View, or calling UpdateThumbnail, clears the items and image list. It then puts a
 * blank placeholder at image index 0 and adds one item per file that points at it, with the full
 * path in Tag. A timer picks the first item whose thumbnail is not loaded yet, stops itself, and
 * hands that item to a background worker, which builds a fixed-size framed thumbnail and posts it
 * back to the UI thread to be appended to LargeImageList before the timer is restarted. The static
 * CreateBitmapFrom helpers decode particular file extensions through native image buffers, and
 * item i is meant to show image i + 1, an order the removal methods rely on.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using eTiling;
using MiraTo;
using VsImaging = MiraTo.Imaging;
using MiraTo.Imaging;

namespace FileSelector
{
	/// <summary>
	/// Summary description for ThumbnailView.
	/// </summary>
	public class ThumbnailView : ListView
	{
        /// <summary>
        /// Name of a file in the application's startup folder whose mere presence switches
        /// ReLoadItems to the filter set that includes .ols and .lext; its contents are not read
        /// here.
        /// </summary>
        public const string PROFILE_OLS_INI = "ProfileOLS.ini";
        /// <summary>
        /// Edge length in pixels of the square thumbnails; kept equal to LargeImageList.ImageSize
        /// through ThumbNailSize and passed to GetThumbNail as the target box.
        /// </summary>
        private int thumbNailSize = 95;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Width at which GetThumbNail first decodes a file, before the result is fitted into the
        /// thumbNailSize box; the height of that first decode follows the source aspect ratio.
        /// </summary>
        private const int DEFAULT_THUMBNAIL_SIZE = 160;
        /// <summary>
        /// Colour of the one-pixel frame drawn around each loaded thumbnail; the placeholder made
        /// by AddDefaultThumb uses Wheat directly instead.
        /// </summary>
        private Color thumbBorderColor = Color.Wheat;
        /// <summary>
        /// Polls for the next item that still shows the placeholder; it is off while a thumbnail is
        /// being built and back on once the result is posted, so at most one load is in flight.
        /// </summary>
        private System.Windows.Forms.Timer timUpdateThumbnail;
        /// <summary>
        /// Builds one thumbnail off the UI thread per run; RemoveSelectedItem and RemoveAll wait
        /// for it to go idle before changing items or images.
        /// </summary>
        private System.ComponentModel.BackgroundWorker bgwLoadThumbnail;

        /// <summary>
        /// Starts at the executable's folder and changes only through FolderName, which ignores
        /// paths that do not exist.
        /// </summary>
        private string folderName = Path.GetDirectoryName(Application.ExecutablePath);

        /// <summary>
        /// Set once in the constructor; only chooses which extension filter ReLoadItems uses.
        /// </summary>
        private bool _bEnableOLS = false;

        /// <summary>
        /// Paths in the same order as Items, so entry i and item i name the same file. It is null
        /// until ReLoadItems runs or a caller assigns FileList, and one of those must happen before
        /// UpdateThumbnail, AddFileList or the remove methods are used.
        /// </summary>
        private List<string> _fileList = null;
	
		public ThumbnailView()
		{
			InitializeComponent();
			// The image list is built here so its size matches thumbNailSize; 32-bit depth matches
			// the 32-bit ARGB buffers GetThumbNail returns.
			ImageList imgList = new ImageList();	
			imgList.ImageSize = new Size(thumbNailSize,thumbNailSize);
			imgList.ColorDepth =ColorDepth.Depth32Bit;
			imgList.TransparentColor = Color.White;
			this.LargeImageList = imgList;

            // Only existence is checked, in the startup folder; the file is never opened.
            if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\" + PROFILE_OLS_INI))
            {
                _bEnableOLS = true;
            }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the components container is disposed here; the timer belongs to it, while the
			// background worker was created outside it.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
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

        /// <summary>
        /// Set or get list of selected files. This method is used for sharing the image-file-list between forms.
        /// </summary>
        public List<string> FileList
        {
            get
            {
                // Returns the live list, not a copy, so paths added by AddFileList are seen by the
                // caller and the caller's changes are seen here.
                return _fileList;
            }
            set
            {
                // Assigning does not refresh the view; UpdateThumbnail rebuilds the items from the
                // new list.
                _fileList = value;
            }
        }

        /// <summary>
        /// Thumbnail size property.
        /// </summary>
        public int ThumbNailSize
		{
			get
			{
				return thumbNailSize;
			}
			set
			{
				this.thumbNailSize = value;
                // Only the image list size changes here; thumbnails already built keep the old
                // size and items are not reloaded.
                this.LargeImageList.ImageSize = new Size(this.thumbNailSize, this.thumbNailSize);
			}
		}

        /// <summary>
        /// Thumbnail border property.
        /// </summary>
        public Color ThumbBorderColor
		{
			get
			{
				return thumbBorderColor;
			}
			set
			{
				// Only thumbnails built after this assignment use the new colour.
				this.thumbBorderColor = value;
			}
		}
		
        /// <summary>
        /// Folder-name of displayed image files.
        /// </summary>
        public string FolderName
		{
			get
			{
				return folderName;
			}
			set
			{
				// A missing folder is silently ignored and the current folder and items stay as
				// they are.
				if(!Directory.Exists(value)) return; 
				this.folderName = value;
				// Any existing folder triggers a full rescan, even when it equals the current one.
				ReLoadItems();
			}
		}

        /// <summary>
        /// Add setting for updating thumbnails when set view style.
        /// </summary>
        public new View View 
        {
            get
            {
                return base.View;
            }
            set
            {
                base.View = value;
                // Every assignment, even of the same style, rebuilds all items from _fileList and
                // restarts thumbnail loading at the first item.
                UpdateThumbnail();
            }
        }

        /// <summary>
        /// Update thumbnails and add items
        /// </summary>
        public void UpdateThumbnail()
		{
            // LoadItems clears the image list, so every thumbnail is rebuilt by the timer
            // afterwards; ToArray passes a copy, so _fileList itself is not changed.
            LoadItems(_fileList.ToArray());	
		}

        /// <summary>
        /// Append files to view-list.
        /// </summary>
        /// <param name="fileList">Thumbnail list to be added.</param>
        public void AddFileList(string[] fileList)
        {
            /// Check ImageList.Optimize() Method Remarks. http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpref/html/frlrfSystemWindowsFormsImageListClassOptimizeTopic.asp
            /// " To maintain the image order for indexing purposes, 
            ///   all new images added to the ImageList must be added after the images existing in the ImageList, that is, after the final entry in the Images collection. 
            ///    "

            if (this.LargeImageList.Images.Count == 0)
                AddDefaultThumb();


            // The placeholder check above must come first so index 0 exists before new items point
            // to it; batching repaints the list once for all added files.
            this.BeginUpdate();
            try
            {
                //ファイルを追加する
                foreach (string file in fileList)
                {
                    //ListViewItemを作る
                    //下の「.ImageIndex = 0;」で、Image.FromFileメソッドを呼ぶと、
                    //filesに登録されているファイルをすべて開こうとして重くなるので、
                    //とりあえず同じイメージを表示するようにしている
                    ListViewItem item;
                    // New items are appended after existing ones and start on the placeholder. The
                    // timer always takes item Images.Count - 1, so they load only after every
                    // earlier item has its thumbnail.
                    item = this.Items.Add(Path.GetFileName(file));
                    item.ImageIndex = 0;
                    // The path is also kept in Tag for the worker and appended to _fileList just
                    // below, so the list stays aligned with Items.
                    item.Tag = file;

                    //FileListは呼び出し元から
                    //取得したプロパティへの参照が必要
                    _fileList.Add(file);
                }
            }
            finally
            {
                this.EndUpdate();
            }

        }

        /// <summary>
        /// Deletes each selected item together with its path and thumbnail, then renumbers the
        /// image indexes of the items that remain.
        /// </summary>
        public void RemoveSelectedItem()
        {
            // IsBusy turns false only once the worker's completion has been handled on the UI
            // thread, so messages are pumped while waiting; this also lets a pending BeginInvoke
            // from the worker run first.
            while (bgwLoadThumbnail.IsBusy)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }

            int imageCount = this.LargeImageList.Images.Count;
            int itemCount = this.Items.Count;
            this.BeginUpdate();
            try
            {
                // Walking backwards keeps the indexes of not-yet-visited items valid while later
                // ones are removed.
                for (int i = itemCount - 1; 0 <= i; i--)
                {
                    if (this.Items[i].Selected == false)
                    {
                        continue;
                    }
                    // Same index as the item because _fileList is kept in item order.
                    _fileList.RemoveAt(i);

                    //インデックス0はデフォルトイメージ
                    // ImageListの要素と0番目はNoImage
                    if (this.LargeImageList.Images.Count > i + 1)
                    {
                        this.LargeImageList.Images.RemoveAt(i + 1);
                    }

                    // The item is removed after its image so both still share index i during the
                    // checks above.
                    this.Items.RemoveAt(i);
                }
                itemCount = this.Items.Count;
                // Renumbering assumes the remaining images follow the remaining items one for one
                // after the placeholder. Example: images [placeholder, A, B, C] with B removed
                // become [placeholder, A, C], and items A and C get indexes 1 and 2.
                for (int i = 0; i < itemCount; i++)
                {
                    this.Items[i].ImageIndex = i + 1;
                }
            }
            finally
            {
                this.EndUpdate();
            }
        }

        /// <summary>
        /// Waits for the worker like RemoveSelectedItem, then empties paths, items and images, and
        /// restores the placeholder at index 0 so later AddFileList items have an image to show.
        /// </summary>
        public void RemoveAll()
        {
            while (bgwLoadThumbnail.IsBusy)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }

            _fileList.Clear();
            this.Items.Clear();
            this.LargeImageList.Images.Clear();
            AddDefaultThumb();
        }

 
        #region THUMBNAIL_CREATE-BITMAP
        /// <summary>
        /// Create bitmap from *.OLS
        /// </summary>
        /// <param name="strOLSFilePath"></param>
        /// <param name="imgWidth"></param>
        /// <param name="imgHeight"></param>
        public static Bitmap CreateBitmapFromOLS(string strOLSFilePath, int imgWidth, int imgHeight)
        {
            // Reads the file's size from its header, then decodes either the BGR24 colour layer
            // or, when there is none, the GRAY8 buffer filled together with a GRAY16 buffer, and
            // scales it to the requested size; any exception yields a blank bitmap of that size.
            Bitmap retBitmap = null;
            try
            {
                int width, height;
                double cellX, cellY, cellZ, oX, oY, oZ;
                double objMag;
                StringBuilder model = new StringBuilder(255);
                StringBuilder manufacturer = new StringBuilder(255);
                StringBuilder objectiveLens = new StringBuilder(255);
                StringBuilder shootingMethod = new StringBuilder(255);


                // Only width and height from this call are used below; the other outputs are
                // required by its signature.
                MiraTo.Imaging.JaldanixCommon.JaldanixGet3DDataInfoOLS(
                strOLSFilePath,
                out width, out height,
                out cellX, out cellY, out cellZ,
                out oX, out oY, out oZ,
                model, manufacturer, objectiveLens, shootingMethod,
                out objMag);

                Bitmap retBmp = null;

                // Color
                if (ImageFileLoader.IsOLS2DColorExists(strOLSFilePath))
                {
                    // Each native buffer is freed right after its bitmap has been made, inside
                    // this branch.
                    IntPtr zImg = MiraTo.Imaging.JaldanixCommon.JaldanixAllocImageData(width, height, JaldanixPixelFormat.BGR24);
                    ImageFileLoader.LoadOlsD2Image(strOLSFilePath, zImg);
                    retBmp = TilingUtility.ImageDataToBitmap(zImg);
                    MiraTo.Imaging.JaldanixCommon.JaldanixFreeImageData(zImg);
                }
                else
                {
                    IntPtr zImg = MiraTo.Imaging.JaldanixCommon.JaldanixAllocImageData(width, height, JaldanixPixelFormat.GRAY16);
                    IntPtr colorMap = MiraTo.Imaging.JaldanixCommon.JaldanixAllocImageData(width, height, JaldanixPixelFormat.GRAY8);
                    ImageFileLoader.LoadOlsD3Images(strOLSFilePath, zImg, colorMap);
                    retBmp = TilingUtility.ImageDataToBitmap(colorMap);
                    MiraTo.Imaging.JaldanixCommon.JaldanixFreeImageData(zImg);
                    MiraTo.Imaging.JaldanixCommon.JaldanixFreeImageData(colorMap);
                }

                // GetThumbnailImage scales to exactly imgWidth by imgHeight without keeping the
                // aspect ratio; the callback and zero pointer are the values its signature
                // requires.
                retBitmap = (Bitmap)retBmp.GetThumbnailImage(imgWidth, imgHeight, () => false, IntPtr.Zero);
                retBmp.Dispose();
            }
            catch
            {
                // A new Bitmap of this kind is fully transparent, so a failed decode still gives
                // the caller an image of the requested size.
                retBitmap = new Bitmap(imgWidth, imgHeight);
            }

            return retBitmap;
        }

        /// <summary>
        /// Create bitmap from *.lext
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="imgWidth"></param>
        /// <param name="imgHeight"></param>
        /// <returns></returns>
        public static Bitmap CreateBitmapFromLext(string fileName, int imgWidth, int imgHeight)
        {
            // No catch here: a load or conversion failure propagates to GetThumbNail, whose catch
            // substitutes a blank image. The finally frees the native buffer even when the
            // thumbnail is returned from inside the using block.
            IntPtr imageD = ImageFileLoader.LoadTextureImage(fileName);

            try
            {
                using (Bitmap workBmp = TilingUtility.ImageDataToBitmap(imageD))
                {
                    return (Bitmap)workBmp.GetThumbnailImage(imgWidth, imgHeight, () => false, IntPtr.Zero);
                }
            }
            finally
            {
                MiraTo.Imaging.JaldanixCommon.JaldanixFreeImageData(imageD);
            }
        }

        /// <summary>
        /// Create bitmap from *.TDV
        /// </summary>
        /// <param name="strTDVFilePath"></param>
        /// <param name="imgWidth"></param>
        /// <param name="imgHeight"></param>
        public static Bitmap CreateBitmapFromTDV(string strTDVFilePath, int imgWidth, int imgHeight)
        {
            // Reads the size and two pixel formats from the header, loads both planes, converts
            // the second plane to BGR24 when needed, wraps its memory in a Bitmap, and returns a
            // vertically flipped thumbnail; any exception gives a blank bitmap.
            Bitmap imgBmp = null;
            Bitmap retBitmap;
            try
            {
                int width, height;
                int pixelFormatB, pixelFormatA;
                double cellX, cellY, cellZ, oX, oY, oZ;

                StringBuilder model = new StringBuilder(255);
                StringBuilder manufacturer = new StringBuilder(255);
                StringBuilder objectiveLens = new StringBuilder(255);


                MiraTo.Imaging.JaldanixCommon.JaldanixGet3DDataInfoTDV(
                strTDVFilePath,
                out width, out height, out pixelFormatB, out pixelFormatA,
                out cellX, out cellY, out cellZ, out oX, out oY, out oZ,
                model, manufacturer, objectiveLens);

                // Both planes are allocated in the formats the header reports, so the load call
                // can fill them as stored.
                IntPtr imgA = MiraTo.Imaging.JaldanixCommon.JaldanixAllocImageData(width, height, (JaldanixPixelFormat)pixelFormatA);
                IntPtr imgB = MiraTo.Imaging.JaldanixCommon.JaldanixAllocImageData(width, height, (JaldanixPixelFormat)pixelFormatB);
                int blendingType, blendingPosInt, blurIterationCount, blurKernelRadius;
                MiraTo.Imaging.JaldanixCommon.JaldanixLoad3DDataTDV(strTDVFilePath, imgB, imgA,
                    out blendingType, out blendingPosInt, out blurIterationCount, out blurKernelRadius);

                MiraTo.Imaging.ImageData imageInfo = MiraTo.Imaging.Utility.MarshalPtrToImageData(imgB);
                IntPtr zimgPtrOwn;

                //ZPosImageToolに合がり
                if (imageInfo.PixelFormat != JaldanixPixelFormat.BGR24)
                {
                    // The old pointer is held just long enough to free it after imgB is swapped
                    // for the converted copy.
                    zimgPtrOwn = imgB;
                    imgB = TilingUtility.ConvertPixelFormat(imageInfo, JaldanixPixelFormat.BGR24);
                    MiraTo.Imaging.JaldanixCommon.JaldanixFreeImageData(zimgPtrOwn);
                }


                // Read again because imgB may now point at the converted buffer.
                MiraTo.Imaging.ImageData displayInfo = MiraTo.Imaging.Utility.MarshalPtrToImageData(imgB);

                //TOP-LEFT原点になるよう、上下反転して表示
                if (displayInfo.PixelFormat == JaldanixPixelFormat.BGR24)
                {
                    // This Bitmap constructor wraps the native pixels without copying them, so
                    // imgB must stay allocated until the thumbnail below has been made; the free
                    // calls come after it for that reason.
                    imgBmp = new Bitmap((int)displayInfo.Width, (int)displayInfo.Height, displayInfo.Stride, PixelFormat.Format24bppRgb, displayInfo.Scan0);
                }
                else if (displayInfo.PixelFormat == JaldanixPixelFormat.GRAY8)
                {
                    // An 8-bit indexed bitmap needs an explicit palette; index i is mapped to grey
                    // i (0 black, 255 white), and because the Palette getter returns a copy, the
                    // edited palette is assigned back.
                    imgBmp = new Bitmap((int)displayInfo.Width, (int)displayInfo.Height, displayInfo.Stride, PixelFormat.Format8bppIndexed, displayInfo.Scan0);
                    ColorPalette monoPalette = imgBmp.Palette;
                    for (int i = 0; i < monoPalette.Entries.Length; i++)
                    {
                        monoPalette.Entries[i] = Color.FromArgb(i, i, i);
                    }
                    imgBmp.Palette = monoPalette;
                }

                // Rotate180FlipX equals a vertical flip; it is applied to the small thumbnail
                // rather than the full-size image.
                retBitmap = (Bitmap)imgBmp.GetThumbnailImage(imgWidth, imgHeight, () => false, IntPtr.Zero);
                retBitmap.RotateFlip(RotateFlipType.Rotate180FlipX);

                MiraTo.Imaging.JaldanixCommon.JaldanixFreeImageData(imgA);
                MiraTo.Imaging.JaldanixCommon.JaldanixFreeImageData(imgB);

                imgBmp.Dispose();
            }
            catch
            {
                retBitmap = new Bitmap(imgWidth, imgHeight); 
            }

            return retBitmap;
        }

        /// <summary>
        /// Create bitmap from *.TDR
        /// </summary>
        /// <param name="strTDVFilePath"></param>
        /// <param name="imgWidth"></param>
        /// <param name="imgHeight"></param>
        public static Bitmap CreateBitmapFromTDR(string strTDVFilePath, int imgWidth, int imgHeight)
        {
            // Reads the size, allocates a GRAY16 buffer and a BGR24 DIB, lets the reader fill
            // both, then wraps the DIB pixels in a Bitmap to make a vertically flipped thumbnail;
            // any exception gives a blank bitmap.
            Bitmap retBitmap;
            try
            {
                int width, height;
                StringBuilder strver = new StringBuilder(255);
                MiraTo.Imaging.Jaldanix3DDataFileInOut.Get3DDataSize(strTDVFilePath, out width, out height, strver);
                IntPtr imgA = MiraTo.Imaging.JaldanixCommon.JaldanixAllocImageData(width, height, JaldanixPixelFormat.GRAY16);

                MiraTo.Imaging.ImageData imageData = MiraTo.Imaging.Utility.MarshalPtrToImageData(imgA);
                MiraTo.Imaging.ImageData imageInfoDIB;

                IntPtr zlpBitmapInfo = MiraTo.Imaging.JaldanixCommon.JaldanixAllocDIB(width, height, (int)JaldanixPixelFormat.BGR24);
                // lpBitmapInfo is released with the header-only free call below, and the DIB it
                // comes from with its own free call after it.
                IntPtr lpBitmapInfo = MiraTo.Imaging.JaldanixCommon.JaldanixDibToImageData(zlpBitmapInfo);

                double oX, oY, oZ, cellX, cellY;
                int binning;
                StringBuilder model, manufacturer, objectiveLens;
                model = new StringBuilder(255);
                manufacturer = new StringBuilder(255);
                objectiveLens = new StringBuilder(255);

                MiraTo.Imaging.Jaldanix3DDataFileInOut.Read3DDataMinMax(strTDVFilePath,
                    zlpBitmapInfo, imageData.Scan0, model, manufacturer, objectiveLens,
                    out oX, out oY, out oZ, out cellX, out cellY, out binning);

                imageInfoDIB = MiraTo.Imaging.Utility.MarshalPtrToImageData(lpBitmapInfo);
                
                // The using block disposes the wrapping Bitmap before the DIB memory it points
                // into is freed further down.
                using(Bitmap imgBmp = new Bitmap((int)imageInfoDIB.Width, (int)imageInfoDIB.Height, imageInfoDIB.Stride,
                                           PixelFormat.Format24bppRgb, imageInfoDIB.Scan0))
                {
                    retBitmap = (Bitmap)imgBmp.GetThumbnailImage(imgWidth, imgHeight, () => false, IntPtr.Zero);
                    retBitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
                }
                MiraTo.Imaging.JaldanixCommon.JaldanixFreeImageDataHeader(lpBitmapInfo);
                MiraTo.Imaging.JaldanixCommon.JaldanixFreeDIB(zlpBitmapInfo);
                MiraTo.Imaging.JaldanixCommon.JaldanixFreeImageData(imgA);

                
            }
            catch
            {
                retBitmap = new Bitmap(imgWidth, imgHeight);
            }

            return retBitmap;
        }

        /// <summary>
        /// Create bitmap from *.VK1
        /// </summary>
        /// <param name="strVK1FilePath"></param>
        /// <param name="imgWidth"></param>
        /// <param name="imgHeight"></param>
        public static Bitmap CreateBitmapFromVK1(string strVK1FilePath, int imgWidth, int imgHeight)
        {
            Bitmap imgBmp = null;
            Bitmap retBitmap;
            try
            {
                // The buffers use a fixed 1024 x 768 rather than a size read from the file;
                // GetThumbNail likewise assumes 4:3 and asks for 160 x 120.
                int width = 1024;
                int height = 768;

                IntPtr imgA = MiraTo.Imaging.JaldanixCommon.JaldanixAllocImageData(width, height, JaldanixPixelFormat.GRAY16);
                IntPtr imgB = MiraTo.Imaging.JaldanixCommon.JaldanixAllocImageData(width, height, JaldanixPixelFormat.GRAY8);

                int luminanceR, luminanceG, luminanceB, binning;
                double objMag, cellX, cellY;

                // imgB receives the plane used for display; the luminance, binning and scale
                // outputs are not used here.
                MiraTo.Imaging.JaldanixCommon.JaldanixLoad3DDataVK1(strVK1FilePath, imgB, imgA,
                    out luminanceR, out luminanceG, out luminanceB, out binning, out objMag, out cellX, out cellY);

                ImageData imageData = MiraTo.Imaging.Utility.MarshalPtrToImageData(imgB);
              

                //ZPosImageToolに合がり
                if (imageData.PixelFormat == JaldanixPixelFormat.BGR24)
                {
                    // Same wrap, grey palette and vertical flip as in CreateBitmapFromTDV, with
                    // the native buffers freed only after the thumbnail exists.
                    imgBmp = new Bitmap((int)imageData.Width, (int)imageData.Height, imageData.Stride,
                        PixelFormat.Format24bppRgb, imageData.Scan0);
                }
                else if (imageData.PixelFormat == JaldanixPixelFormat.GRAY8)
                {
                    imgBmp = new Bitmap((int)imageData.Width, (int)imageData.Height, imageData.Stride, PixelFormat.Format8bppIndexed, imageData.Scan0);
                    ColorPalette monoPalette = imgBmp.Palette;
                    for (int i = 0; i < monoPalette.Entries.Length; i++)
                    {
                        monoPalette.Entries[i] = Color.FromArgb(i, i, i);
                    }
                    imgBmp.Palette = monoPalette;
                }

                retBitmap = (Bitmap)imgBmp.GetThumbnailImage(imgWidth, imgHeight, () => false, IntPtr.Zero);
                retBitmap.RotateFlip(RotateFlipType.Rotate180FlipX);

                MiraTo.Imaging.JaldanixCommon.JaldanixFreeImageData(imgA);
                MiraTo.Imaging.JaldanixCommon.JaldanixFreeImageData(imgB);

                imgBmp.Dispose();
            }
            catch
            {
                retBitmap = new Bitmap(imgWidth, imgHeight);
            }

            return retBitmap;
        }

        /// <summary>
        /// Create bitmap from *.VK3
        /// </summary>
        /// <param name="strVK3FilePath"></param>
        /// <param name="imgWidth"></param>
        /// <param name="imgHeight"></param>
        public static Bitmap CreateBitmapFromVK3(string strVK3FilePath, int imgWidth, int imgHeight)
        {
            // Same path as CreateBitmapFromLext; GetThumbNail sends both .vk3 and .vk4 here, and
            // exceptions reach GetThumbNail's catch.
            IntPtr imgD = ImageFileLoader.LoadTextureImage(strVK3FilePath);

            try
            {
                using (Bitmap workBmp = TilingUtility.ImageDataToBitmap(imgD))
                {
                    return (Bitmap)workBmp.GetThumbnailImage(imgWidth, imgHeight, () => false, IntPtr.Zero);
                }
            }
            finally
            {
                MiraTo.Imaging.JaldanixCommon.JaldanixFreeImageData(imgD);
            }
        }
        #endregion
 
        /// <summary>
        /// Rebuilds the list from scratch: clearing the image list and re-adding the placeholder at
        /// index 0 puts every item back on it, and the timer, which loads item Images.Count - 1,
        /// starts again at item 0. _fileList is not touched.
        /// </summary>
        private void LoadItems(string[] fileList)
        {
            this.BeginUpdate();
            try
            {
                this.Items.Clear();
                this.LargeImageList.Images.Clear();
                AddDefaultThumb();

                //ファイルを追加する
                foreach (string file in fileList)
                {
                    /// Execute GetThumbNail() by background task and load thumbnail images one by one.

                    //ListViewItemを作る
                    //下の「.ImageIndex = 0;」で、Image.FromFileメソッドを呼ぶと、
                    //filesに登録されているファイルをすべて開こうとして重くなるので、
                    //とりあえず同じイメージを表示するようにしている
                    ListViewItem item;
                    item = this.Items.Add(Path.GetFileName(file));
                    item.ImageIndex = 0;
                    item.Tag = file;
                }
            }
            finally
            {
                this.EndUpdate();
            }
        }

        private void ReLoadItems()
        {
            // Lists the folder's files for each pattern in the filter, sorts them, shows them, and
            // replaces _fileList with the new list.
            string filter;

            if (this._bEnableOLS)
            {
                filter = "*.jpg;*.bmp;*.tif;*.ols;*.tdv;*.frn;*.lext;";
            }
            else
            {
                filter = "*.jpg;*.bmp;*.tif;*.tdr;*.tdv;*.vk1;*.vk3;*.vk4;*.frn";
            }

            // Without the 3D option only plain raster formats are listed, whatever _bEnableOLS
            // chose above.
            if (ApplicationHasp.Has3DOption == false)
            {
                filter = "*.jpg;*.bmp;*.tif";
            }
            List<string> al = new List<string>();
            string[] extensions = filter.Split(';');

            for (int i = 0; i < extensions.Length; i++)
            {
                // Per Directory.GetFiles, a three-letter pattern such as *.tif also matches longer
                // extensions like .tiff.
                string[] files = Directory.GetFiles(folderName, extensions[i]);
                al.AddRange(files);
            }

            // Sorted with NumericCompare, which defers to StringLogicalComparer for non-null
            // paths.
            al.Sort(NumericCompare);
            this.LoadItems(al.ToArray());
            // Assigned after LoadItems, so _fileList ends up in the same sorted order as the
            // items.
            _fileList = al;
        }

        /// <summary>
        /// サムネイル用のImageを取得する
        /// </summary>
        private static Image GetThumbNail(string fileName, int imgWidth, int imgHeight, Color penColor)
        {
            // Decodes the file by extension at width 160, with the height set from the source
            // aspect ratio. It then centres the result, scaled to fit, in an imgWidth x imgHeight
            // ARGB buffer with a one-pixel frame. Example: a 1600 x 1200 source gives magY 0.75
            // and a 160 x 120 decode, and a 95-pixel box then gets a 95 x 71 image drawn at (0,
            // 12).
            Bitmap imgObj;
            try
            {
                //サムネイル用のImageを取得する
                string ext = Path.GetExtension(fileName);
                // Lower-casing makes the comparisons below match upper- and lower-case extensions
                // alike.
                ext = ext.ToLower();

                if (ext == ".ols")
                {
                    Size originalSize = TilingUtility.GetImageSize(fileName);
                    double magY = (double)originalSize.Height / (double)originalSize.Width;
                    int width = DEFAULT_THUMBNAIL_SIZE;
                    // Math.Max keeps the height at least 1 for very wide images. Example: 10000 x
                    // 20 gives 160 * 0.002 = 0.32, which truncates to 0 and becomes 1.
                    int height = Math.Max((int)(160 * magY), 1);
                    imgObj = CreateBitmapFromOLS(fileName, width, height);
                }
                else if (ext == ".lext")
                {
                    Size originalSize = TilingUtility.GetImageSize(fileName);
                    double magY = (double)originalSize.Height / (double)originalSize.Width;
                    int width = DEFAULT_THUMBNAIL_SIZE;
                    int height = Math.Max((int)(160 * magY), 1);
                    imgObj = CreateBitmapFromLext(fileName, width, height);
                }
                else if (ext == ".tdv")
                {
                    Size originalSize = TilingUtility.GetImageSize(fileName);
                    double magY = (double)originalSize.Height / (double)originalSize.Width;
                    int width = DEFAULT_THUMBNAIL_SIZE;
                    int height = Math.Max((int)(160 * magY), 1);
                    imgObj = CreateBitmapFromTDV(fileName, width, height);
                }
                else if (ext == ".tdr")
                {
                    Size originalSize = TilingUtility.GetImageSize(fileName);
                    double magY = (double)originalSize.Height / (double)originalSize.Width;
                    int width = DEFAULT_THUMBNAIL_SIZE;
                    int height = Math.Max((int)(160 * magY), 1);
                    imgObj = CreateBitmapFromTDR(fileName, width, height);
                }
                else if (ext == ".vk1")
                {
                    // Width and height here are fixed at 160 x 120 rather than read from the file.
                    int width = DEFAULT_THUMBNAIL_SIZE;
                    //imageのアスペクト比が4:3なのでwidthが160の場合のheightは120
                    int height = Math.Max(120, 1);
                    imgObj = CreateBitmapFromVK1(fileName, width, height);
                }
                else if (ext == ".vk3" || ext == ".vk4")
                {
                    Size originalSize = TilingUtility.GetImageSize(fileName);
                    double magY = (double)originalSize.Height / (double)originalSize.Width;
                    int width = DEFAULT_THUMBNAIL_SIZE;
                    int height = Math.Max((int)(160 * magY), 1);

                    imgObj = CreateBitmapFromVK3(fileName, width, height);
                }
                else if (ext == ".bmp")
                {
                    Size originalSize = TilingUtility.GetImageSize(fileName);
                    double magY = (double)originalSize.Height / (double)originalSize.Width;
                    int width = DEFAULT_THUMBNAIL_SIZE;
                    int height = Math.Max((int)(160 * magY), 1);

                    // BMP files go through a thumbnail loader given the target size, instead of
                    // being loaded at full size as in the last branch.
                    imgObj = TilingUtility.LoadBitmapThumbnail(fileName, new Size(width, height));
                }
                else
                {
                    // Any other extension (such as .jpg, .tif or .frn from the filters) is loaded
                    // fully and then resized; the original is disposed by the using block.
                    using (Bitmap origBitmap = TilingUtility.LoadBitmap(fileName))
                    {
                        double magY = (double)origBitmap.Height / (double)origBitmap.Width;
                        int width = DEFAULT_THUMBNAIL_SIZE;
                        int height = Math.Max((int)(160 * magY), 1);
                        imgObj = new Bitmap(origBitmap, width, height);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are written to the console and replaced by a blank image at the box
                // size, so the item still gets an image and loading moves on.
                Console.WriteLine(e);
                imgObj = new Bitmap(imgWidth, imgHeight);
            }

            //一応、サムネイル用のImageの大きさをそろえる
            Bitmap buffer = new Bitmap(imgWidth, imgHeight, PixelFormat.Format32bppPArgb);
            
            // The buffer always has the box size so every image-list entry matches; imgObj is
            // fitted into it keeping its aspect ratio.
            using (Graphics g = Graphics.FromImage(buffer))
            {
                int newImgWidth = imgWidth;
                int newImgHeight = imgHeight;

                // The longer side fills the box and the other shrinks in proportion, never below
                // 1; a square image fills the whole box.
                if (imgObj.Width > imgObj.Height)
                {
                    newImgHeight = Math.Max((int)((float)imgObj.Height / (float)imgObj.Width * newImgWidth),1);
                }
                else if (imgObj.Width < imgObj.Height)
                {
                    newImgWidth = Math.Max((int)((float)imgObj.Width / (float)imgObj.Height * newImgHeight),1);
                }
                // Halving with integers centres the image to within one pixel.
                int imgPosX = imgWidth / 2 - newImgWidth / 2;
                int imgPosY = imgHeight / 2 - newImgHeight / 2;

                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(imgObj, imgPosX, imgPosY, newImgWidth, newImgHeight);
                using (Pen p = new Pen(penColor, 1))
                {
                    // Width - 1 and Height - 1 keep the right and bottom edges of the frame inside
                    // the bitmap.
                    g.DrawRectangle(p, 0, 0, buffer.Width - 1, buffer.Height - 1);
                }
            }
            
            return buffer;
        }

        /// <summary>
        /// Add texture when image-file cannot open.
        /// </summary>
        private void AddDefaultThumb()
        {
            // Builds the placeholder at the image list's current size, as a white square with a
            // Wheat frame. Every caller adds it only to an empty image list, so it always lands at
            // index 0, where new items point.
            Size imgSize = this.LargeImageList.ImageSize;

            Bitmap buffer = new Bitmap(imgSize.Width, this.LargeImageList.ImageSize.Height, PixelFormat.Format32bppRgb);
            Graphics g = Graphics.FromImage(buffer);
            try
            {
                Rectangle rect = new Rectangle(0, 0, buffer.Width - 1, buffer.Height - 1);

                g.FillRectangle(Brushes.White, rect);
                g.DrawRectangle(Pens.Wheat, 0, 0, buffer.Width - 1, buffer.Height - 1);            
            }
            finally
            {
                if (g != null)
                {
                    g.Dispose();
                }
            }
            // The image list copies the bitmap into its own storage when it is added.
            this.LargeImageList.Images.Add(buffer);

        }

        /// <summary>
        /// A null on either side returns -1 without further ordering; the lists built by
        /// ReLoadItems come from Directory.GetFiles, which returns no null entries.
        /// </summary>
        private int NumericCompare(string x, string y)
        {
            if (x == null || y == null)
            {
                return -1;
            }
            return StringLogicalComparer.Compare(x, y);
        }

        /// <summary>
        /// Update thumbnail by timer in queue of work-list.
        /// </summary>
        private void timUpdateThumbnail_Tick(object sender, System.EventArgs e)
        {
            // Nothing loads while the control is hidden; the timer keeps ticking and work resumes
            // once the control is visible.
            if (this.Visible == false)
            {
                return;
            }

            //サムネイルを2重に表示しないように追加していく過程で、読み込まれたImage数がListのアイテムの要素とずれが生じる。
            //  ListのアイテムのImageListの要素ではない場合は、インデックスが-1になるので、 
            //  LargeImageList.Images.Count - 1 とすることでずれを修復する。
            if (LargeImageList.Images.Count - 1 < Items.Count)
            {
                // Images.Count - 1 is the number of loaded thumbnails without the placeholder,
                // which is also the index of the next item to load, since items are filled in
                // order. Example: the placeholder plus 3 thumbnails gives Count 4, so item 3 is
                // next.
                int imageCount = LargeImageList.Images.Count - 1;

                // Count is 0 only when the placeholder is missing, and then no load starts.
                if (0 <= imageCount)
                {
                    ListViewItem item = Items[imageCount];

                    // Disabled before the worker starts so that no later tick can call
                    // RunWorkerAsync while it is busy, which would throw
                    // InvalidOperationException.
                    this.timUpdateThumbnail.Enabled = false;

                    //単純にサムネイル生成部分をbgworkerにして、
                    //サムネイル生成後にItems,LargeImageListを操作すると、
                    //コンテンツを操作していることでスレッドがおかしくなることがあった。
                    bgwLoadThumbnail.RunWorkerAsync(item);
                }
            }
        }

        /// <summary>
        /// Load image on background task. 
        /// </summary>
        private void bgwLoadThumbnail_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Only the path and the size and colour fields are read on the worker thread;
                // GetThumbNail builds its own bitmaps and touches no control state.
                ListViewItem item = (ListViewItem)e.Argument;
                string fileName = (string)item.Tag;

                Image image;

                image = GetThumbNail(fileName, thumbNailSize, thumbNailSize, thumbBorderColor);

                // Without a window handle BeginInvoke cannot post, so the image is dropped and the
                // timer stays disabled.
                if (!this.IsHandleCreated)
                {
                    image.Dispose();
                    return;
                }

                // Items and LargeImageList are changed only on the UI thread; BeginInvoke does not
                // wait, so DoWork can end before the image is added.
                this.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate()
                {
                    // An item removed by a reload no longer belongs to this view, so its image is
                    // dropped and loading continues with the current items.
                    if (item.ListView != this)
                    {
                        // The unused image is disposed and the timer restarted, so loading
                        // continues with the items now in the list.
                        image.Dispose();
                        timUpdateThumbnail.Enabled = true;
                        return;
                    }
                    this.LargeImageList.Images.Add(image);
                    // The appended image's index is Count - 1, which for item k is k + 1, keeping
                    // the order the timer and RemoveSelectedItem rely on.
                    item.ImageIndex = LargeImageList.Images.Count - 1;

                    //増えてたらまたタイマーを有効にする
                    timUpdateThumbnail.Enabled = true;
                }));
            }
            catch
            { }
        }
    }
}
