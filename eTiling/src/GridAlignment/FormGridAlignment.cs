/*
 * Lays a list of already loaded images out on a regular grid, previews the layout in two linked
 * image panels, and writes the result to an XML project file. The constructor builds hidden
 * placeholder tiles in a standard-size panel and a thumbnail panel. It also restores settings from
 * an ini profile, sets control ranges from the first image's size and seeds the row and column
 * counts. OnShown then swaps the real bitmaps into those tiles. Changes to sort order, sequence,
 * grid size, overlap or skew all end in UpdateArrangement, which recomputes each tile's offset in
 * both panels. The OK handler reads the grid, writes the project file and sets the dialog result;
 * closing detaches the bitmaps, clears both panels and saves the settings back to the profile.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.Xml;
using Profile = MiraTo.Profile.Profile;
using Ini = MiraTo.Profile.Ini;
using MultiImagePanel = MiraTo.Imaging.MultiImagePanel;
using ImageFileData = MiraTo.Imaging.ImageFileData;
using ThumbDibImage = MiraTo.Imaging.ThumbDibImage;
using FileModeImageLoadingInfo = MiraTo.Imaging.FileModeImageLoadingInfo;
using FileMapDIBDummy = MiraTo.Imaging.FileMapDIBDummy;
using IFileMapDIB = MiraTo.Imaging.IFileMapDIB;
using ExifDependentData = MiraTo.Imaging.ExifDependentData;
using eTiling.CustomControls;

namespace eTiling.GridAlignment
{
	/// <summary>
	/// Both panels hold one tile per image at the same index, so an index computed in
	/// UpdateArrangement addresses the same source image in the thumbnail view and the standard
	/// view.
	/// </summary>
	public class FormGridAlignment : System.Windows.Forms.Form
	{
        #region フィールド
        private System.Windows.Forms.GroupBox groupSort;
		private eTiling.CustomControls.CustomComboBox comboSort;
		private System.Windows.Forms.Label labelSort;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// numericH is the row count (Y direction) and numericW the column count (X direction);
		/// each one's change handler recomputes the other so that rows times columns covers the
		/// images.
		/// </summary>
		private eTiling.CustomControls.CustomNumericUpDown numericH;
		private eTiling.CustomControls.CustomNumericUpDown numericW;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.GroupBox groupOverlap;
        private eTiling.CustomControls.CustomHorizontalTrackBar hScrollOverlapX;
        private eTiling.CustomControls.CustomHorizontalTrackBar hScrollOverlapY;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.ImageList imageList32x32;
		private eTiling.CustomControls.CustomImageComboBox ultraComboSequence;
        private eTiling.CustomControls.CustomNumericUpDown nudOverlapX;
        private eTiling.CustomControls.CustomNumericUpDown nudOverlapY;
        private eTiling.CustomControls.CustomNumericUpDown nudOverlapThetaX;
        private eTiling.CustomControls.CustomHorizontalTrackBar hScrollThetaX;
		private System.Windows.Forms.Label label7;
		private eTiling.CustomControls.CustomHorizontalTrackBar hScrollThetaY;
		private eTiling.CustomControls.CustomNumericUpDown nudOverlapThetaY;
		private eTiling.CustomControls.CustomCheckBox checkTheta;
		private eTiling.CustomControls.CustomToolTip toolTipButton;
        private MiraTo.Imaging.MultiImagePanel multiImageThumbnail;
        private MiraTo.Imaging.MultiImagePanel multiImageStandard;
		private System.Windows.Forms.Label label8;
		private System.ComponentModel.IContainer components;
		private eTiling.CustomControls.CustomCheckBox chkTransparent;
		private System.Windows.Forms.Panel pnlControl;
		private System.Windows.Forms.Panel pnlZoom;
		private System.Windows.Forms.Panel pnlImage;
		private ImageZoomControl imageZoomControl;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// 新規作成時のコンストラクタ。
        /// </summary>
        /// <param name="imageFiles">取込済みの画像リスト</param>
        /// <param name="iRow">Ｙ方向の格子数。</param>
        /// <param name="iCol">Ｘ方向の格子数。</param>
        public FormGridAlignment(List<ImageFileData> imageFiles, double resizeScale, int iRow, int iCol, bool autoExport)
            : this(imageFiles, resizeScale,  iRow, iCol, 0, 0, 0, true, autoExport)
        {
        }

        private Point imageCenter = new Point(0, 0);

        /// <summary>
        /// プロジェクト・ファイル読込時のコンストラクタ。
        /// </summary>
        /// <param name="imageFiles">取込済みの画像リスト</param>
        /// <param name="iRow">Ｙ方向の格子数。</param>
        /// <param name="iCol">Ｘ方向の格子数。</param>
        /// <param name="iOverlapX">Ｘ方向の重なり。</param>
        /// <param name="iOverlapY">Ｙ方向の重なり。</param>
        public FormGridAlignment(List<ImageFileData> imageFiles, double resizeScale, int iRow, int iCol, int iOverlapX, int iOverlapY, int iSequence, bool bLoadParam, bool autoExport)
		{
			// InitializeComponent must run first: every later step reads or sets controls it
			// creates, including the minimum of 1 on both grid controls.
			InitializeComponent();

            //引数有効性チェック
            foreach (ImageFileData ifd in imageFiles)
            {
                // Each image must carry a FileModeImageLoadingInfo tag, because the size lookup
                // below and the bitmap swap in OnShown cast the tag to that type; any other tag
                // rejects the whole list before anything is built.
                if (!(ifd.Tag is FileModeImageLoadingInfo))
                {
                    throw new ArgumentException();
                }
            }

            // コントロールサイズ変更や移行の前に高精度型タイリングか否かをセットする
            isAutoExport = autoExport;

            // This handler is attached only after InitializeComponent, so it does not run when the
            // designer sets the check box's initial Checked state.
            this.checkTheta.CheckedChanged += new System.EventHandler(this.CheckTheta_CheckedChanged);

            // The thumbnail panel is given the standard panel's bounds so both occupy the same
            // area, and the zoom controller is built over the two panels and the zoom control
            // together.
            multiImageThumbnail.Bounds = multiImageStandard.Bounds;
            multiImageZoomController = new MultiImagePanelZoomController(this.multiImageStandard, this.multiImageThumbnail, this.imageZoomControl);

            if (TilingConfig.ApplicationIcon != null)
            {
                this.Icon = TilingConfig.ApplicationIcon;
            }

            // Settings persist in an ini file in the application data folder; LoadParameter reads
            // from it here and SaveParameter writes back on closing.
            string iniFile = ApplicationSetting.CombineAppDataFolder("ProfileGridAlignment.ini");
			_profile = new Ini(iniFile);
			// Both branches load the saved settings first. When bLoadParam is false, the overlap
			// and sequence passed in then override them, each only if it lies inside the control's
			// current range; an out-of-range value leaves the loaded one in place.
			if (bLoadParam)
			{
				// 設定ファイルからパラメータを読込み。
				this.LoadParameter();
			}
			else
			{
				// 設定ファイルからパラメータを読込み。
				this.LoadParameter();

				// プロジェクトファイルの値を適用。
				if (0 <= iOverlapX && iOverlapX <= this.hScrollOverlapX.Maximum)
					this.hScrollOverlapX.Value = iOverlapX;
				if (0 <= iOverlapY && iOverlapY <= this.hScrollOverlapY.Maximum)
					this.hScrollOverlapY.Value = iOverlapY;
				// The sequence list has eight entries, indices 0 to 7, matching the cases
				// UpdateArrangement and buttonOK_Click handle.
				if (0 <= iSequence && iSequence <= 7)
					this.ultraComboSequence.SelectedIndex = iSequence;
            }

            // In auto-export mode the row and column counts that LoadParameter read from the
            // profile replace the ones passed in.
            if (isAutoExport)
            {
                iRow    = _row;
                iCol    = _col;
            }

			_imageNum = imageFiles.Count;
            _resizeScale = resizeScale;
            // A zero or negative scale falls back to 1, so the thumbnail tiles are then placed at
            // the same coordinates as the standard ones.
            if (_resizeScale <= 0)
            {
                _resizeScale = 1;
            }

            this.imageFiles = imageFiles;
			// With no images the form stops here, leaving grid limits, track ranges and
			// synchronizers unset; trackSynchronizers stays null, which OnFormClosing and
			// buttonOK_Click check for.
			if (_imageNum == 0)
			{
				return;
			}
            for (int i = 0; i < imageFiles.Count; i++)
            {
                ImageFileData ifd = imageFiles[i];

                // Only the first image's bitmap sizes are read, and every tile in both panels is
                // sized from them, so the layout treats all images as that size.
                if (i == 0)
                {
                    //サムネイル画像の元画像ﾋﾟｸｾﾙｻｲｽﾞ
                    FileModeImageLoadingInfo fmile = (FileModeImageLoadingInfo)ifd.Tag;
                    IFileMapDIB fmDibThumb = fmile.ThumbMultiImagePanelDIB;
                    IFileMapDIB fmDibNormal = fmile.StandardMultiImagePanelDIB;
                    _widthThumbnail = fmDibThumb.ImageWidth;
                    _heightThumbnail = fmDibThumb.ImageHeight;
                    _widthStandard = fmDibNormal.ImageWidth;
                    _heightStandard = fmDibNormal.ImageHeight;
                }

                // Each tile starts with a dummy bitmap of the right size, stacked vertically at i
                // times the height and hidden; OnShown puts in the real bitmap and shows it, and
                // UpdateArrangement sets the final position.
                ThumbDibImage tdiThumb = new ThumbDibImage(new FileMapDIBDummy(_widthThumbnail, _heightThumbnail),
                    new Point(0, (i * _heightThumbnail)), i, ifd, null);
                tdiThumb.Visible = false;
                multiImageThumbnail.AddDibImage(tdiThumb, false);

                ThumbDibImage tdiNormal = new ThumbDibImage(new FileMapDIBDummy(_widthStandard, _heightStandard),
                    new Point(0, (i * _heightStandard)), i, ifd, null);
                tdiNormal.Visible = false;
                multiImageStandard.AddDibImage(tdiNormal, false);
            }

            // The standard-view scale is recomputed from the truncated pixel width, never below
            // one pixel. Example: width 1000 and scale 0.25 give (int)250 / 1000 = 0.25; width 3
            // and scale 0.1 give (int)0.3 = 0, raised to 1, so 1/3.
            double resizeScaleStandard = (double)Math.Max((int)(this._widthStandard * this._resizeScale), 1) / (double)this._widthStandard;
            this.multiImageZoomController.ResizeScale = resizeScaleStandard;
            this.multiImageThumbnail.ScaleZoom = _resizeScale;
            this.multiImageThumbnail.UpdateFrame();
			this.multiImageStandard.UpdateFrame();


			// Neither dimension can exceed the image count, since a single row or a single column
			// already holds every image.
			numericH.Maximum = _imageNum;
			numericW.Maximum = _imageNum;

            // ｽｸﾛｰﾙﾊﾞｰ、数値入力型ｺﾝﾄﾛｰﾙに最大値の設定をおこなう
			hScrollOverlapX.Maximum = _widthStandard / 2;
			// Overlap is limited to half the image size in each direction, so the step between
			// neighbours, image size minus overlap, stays at least half an image; for a 640 by 480
			// image the limits are 320 and 240.
			hScrollOverlapY.Maximum = _heightStandard / 2;
			nudOverlapX.Maximum = _widthStandard / 2;
			nudOverlapY.Maximum = _heightStandard / 2;

            // ThetaX、ThetaYの値を設定
            int maxThetaValue = Math.Max(_widthStandard, _heightStandard) / 2;
            // Skew runs symmetrically from minus to plus half the larger image side, 320 for a 640
            // by 480 image, in both the track bars and the numeric fields.
            hScrollThetaX.Minimum   = -maxThetaValue;
            hScrollThetaX.Maximum   = maxThetaValue;
            hScrollThetaY.Minimum   = -maxThetaValue;
            hScrollThetaY.Maximum   = maxThetaValue;
            nudOverlapThetaX.Minimum = -maxThetaValue;
            nudOverlapThetaX.Maximum = maxThetaValue;
            nudOverlapThetaY.Minimum = -maxThetaValue;
            nudOverlapThetaY.Maximum = maxThetaValue;

			// ｽｸﾛｰﾙﾊﾞｰと数値入力型ｺﾝﾄﾛｰﾙ間で値を自動同期
            TrackSynchronizer syncOX    = new TrackSynchronizer(hScrollOverlapX, nudOverlapX);
            TrackSynchronizer syncOY    = new TrackSynchronizer(hScrollOverlapY, nudOverlapY);
            TrackSynchronizer syncTX    = new TrackSynchronizer(hScrollThetaX, nudOverlapThetaX);
            TrackSynchronizer syncTY    = new TrackSynchronizer(hScrollThetaY, nudOverlapThetaY);
            // Each synchronizer pairs a track bar with its numeric field; all four are kept so
            // buttonOK_Click or OnFormClosing can dispose them.
            trackSynchronizers          = new TrackSynchronizer[] { syncOX, syncOY, syncTX, syncTY };

            //Rowとcolが設定されている場合は設定値をセット
            if (iCol > 0 && iRow > 0)
            {
                //Row,Columnの組み合わせが使用可能なImageNum以上であればイベントを切ってから値をセットする
                bool handlersDetached = iCol * iRow > _imageNum;
                // When the saved grid has more cells than images, the change handlers are detached
                // while both values are set, so neither handler replaces the other value with a
                // derived one. Example: 5 rows by 4 columns with 12 images is 20 cells, so both
                // are set as they are.
                if (handlersDetached)
                {
                    numericH.ValueChanged -= new System.EventHandler(this.numericH_ValueChanged);
                    numericW.ValueChanged -= new System.EventHandler(this.numericW_ValueChanged);
                }
                // Each value is first clamped into its control's range, 1 to the image count,
                // because assigning an out-of-range value to the control is not allowed.
                iRow = (int)Math.Min(iRow, numericH.Maximum);
                iRow = (int)Math.Max(iRow, numericH.Minimum);
                iCol = (int)Math.Min(iCol, numericW.Maximum);
                iCol = (int)Math.Max(iCol, numericW.Minimum);
                numericH.Value = iRow;
                numericW.Value = iCol;
                if (handlersDetached)
                {
                    numericH.ValueChanged += new System.EventHandler(this.numericH_ValueChanged);
                    numericW.ValueChanged += new System.EventHandler(this.numericW_ValueChanged);
                }
            }
            else
            {
                // Without a saved grid the column count starts at the integer square root of the
                // image count; the assignment can raise numericW_ValueChanged, which derives the
                // rows, so 10 images give 3 columns and 4 rows.
                int dimen = (int)Math.Sqrt(_imageNum);
                if (dimen > 0)
                {
                    numericW.Value = dimen;
                }
            }

            // _indexList is filled only in buttonOK_Click; it is created here so that method can
            // clear and refill it.
            _indexList = new List<string>();

            // Regions of interest are hidden in both panels; the designer turns them on.
            multiImageThumbnail.VisibleRoi = false;
            multiImageStandard.VisibleRoi = false;

            multiImageStandard.SetAutoZoom(false);
            multiImageThumbnail.SetAutoZoom(false);
            this.multiImageZoomController.ZoomFit();

			// 収納方向変更に備え、現在の並べ方に応じて表示位置を調整しておく。
			this.UpdateArrangement();

            // Transparentチェックボックスの状態をセット
            multiImageStandard.TransparentOverlap = chkTransparent.Checked;
            // The transparency flag is copied after LoadParameter may have changed the check box,
            // so both panels start with the restored setting.
            multiImageThumbnail.TransparentOverlap = chkTransparent.Checked;

            // 表示フォントの変更
            ApplicationUIControlFont.SetApplicationFont(this);

            // 解像度に合わせて自動スケーリングする
            ApplicationScale.AutoFormScale(this);
		}
        #endregion

        #region プロパティ
        /// <summary>
        /// Set only in buttonOK_Click, to the path of the project file written there; it stays null
        /// until OK is pressed.
        /// </summary>
        public string ProjectPath
		{
			get { return this._projectPath; }
			private set { this._projectPath = value; }
		}

		/// <summary>
		/// Column and Row expose _col and _row, which hold the profile values after construction
		/// and the grid control values once OK is pressed.
		/// </summary>
		public int Column
		{
			get { return this._col; }
			set { this._col = value; }
		}

		public int Row
		{
			get { return this._row; }
			set { this._row = value; }
		}
		#endregion

		#region public メソッド
		/// <summary>
		/// The designer container owns the image list and tooltip created with it, so disposing it
		/// releases them too.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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

		#region プロテクト メソッド
		#region public // OnFormClosing

		/// <summary>
		/// 表示終了の前処理
		/// </summary>
		/// <param name="e">表示終了時のイベント引数</param>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
            // ボタンが離された時に呼ばれる代理人を解除。
            if (this.trackSynchronizers != null)
            {
                // The synchronizers are disposed once and the field nulled, so whichever of this
                // method and buttonOK_Click runs second skips this step.
                foreach (TrackSynchronizer sync in this.trackSynchronizers)
                {
                    sync.Dispose();
                }
                this.trackSynchronizers = null;
            }

			base.OnFormClosing(e);

			/*
             * 元画像ビューア側で表示中のITiledImageSetを保持しているので、
             * 表示画像のIFileMapDIBを取り除いておく。
             */
			for (int i = 0;i < this.multiImageThumbnail.Count;++i)
			{
				// Detaching has to happen before Clear, while the tiles are still reachable by
				// index; the standard panel below gets the same treatment.
				this.multiImageThumbnail[i].ExtractFileMapDIB();
			}
			this.multiImageThumbnail.Clear();

			for (int i = 0;i < this.multiImageStandard.Count;++i)
			{
				this.multiImageStandard[i].ExtractFileMapDIB();
			}
			this.multiImageStandard.Clear();

			// Settings are saved last. _row and _col change only when OK is pressed, so a
			// cancelled dialog writes back the row and column loaded at start-up, while overlap,
			// skew and selections come from the controls as they are now.
			SaveParameter();
		}

		/// <summary>
		/// 表示時の処理
		/// </summary>
		/// <param name="e">イベント引数</param>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

            // サイズ調整・レイアウト直後にサムネイルと通常表示の倍率比較が正しく行われない場合があるようなので、ここで改めて倍率比較をおこなう。
            multiImageZoomController.UpdateMagnification();

			//元画像ビューア側のメモリイメージには、画像が沢山存在していてビューア側にメモリを独占される可能性がある。
			//プロジェクトファイル読み込み、編集後呼び出しでタイリングウィンドウに切り替えるのが遅くなる原因。

			//処理中のフォーム表示
			using (FormProcessingMessage win = new FormProcessingMessage())
			{
				win.MessageText = "Loading...";

				// The loading work runs inside the message window's own Shown handler, so the
				// window is visible while the real bitmaps are attached; it closes itself when
				// done, which lets ShowDialog return.
				win.Shown += delegate(Object sender, EventArgs args) {
                    this.Refresh();
					win.Refresh();

					//全画像IFileMapDIB取得
					for (int i = 0; i < imageFiles.Count; i++)
					{
						FileModeImageLoadingInfo fmile = (FileModeImageLoadingInfo)imageFiles[i].Tag;
						// Tile i in each panel belongs to image i, as built in the constructor;
						// the dummy bitmap is replaced by the real one and the tile made visible.
						multiImageStandard[i].ReplaceFMDib(fmile.StandardMultiImagePanelDIB);
						multiImageThumbnail[i].ReplaceFMDib(fmile.ThumbMultiImagePanelDIB);
						multiImageStandard[i].Visible = true;
						multiImageThumbnail[i].Visible = true;
					}
                    
                    win.Close();
                };

				win.ShowDialog(this);
			}

            // The wait cursor covers the time until the posted callback runs; BeginInvoke queues
            // it behind the messages already waiting, so the refresh, timing stop and cursor reset
            // come after the form has handled them.
            System.Windows.Forms.Cursor oldCur = System.Windows.Forms.Cursor.Current;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            this.BeginInvoke(new MethodInvoker(() =>
                {
                    this.Refresh();
                    TimeMeasurer.Stop("Show FormGridAlignment");
                    System.Windows.Forms.Cursor.Current = oldCur;

                    // 高精度型タイリングならここでOKボタンを自動実行する
                    if (isAutoExport)
                    {
                        // In auto-export mode OK is clicked in code, so the project file is
                        // written with the restored settings without user input.
                        this.buttonOK.PerformClick();
                    }
                }));
		}

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // MinimumSize is read, cleared, scaled for the display, adjusted for the window frame
            // and then set again.
            Size size = this.MinimumSize;
            this.MinimumSize = Size.Empty;
            size = ApplicationScale.ScaleControlSize(size);
            this.MinimumSize = ApplicationScale.AdjustNonClientSize(size);
        }
        #endregion
        #endregion

        #region プライベート メソッド

        private void FormGridAlignment_Shown(object sender, EventArgs e)
		{
		}

		//OKボタン
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Synchronizers are disposed only while no dialog result is set; this method assigns
			// the result at its end.
			if (this.DialogResult == DialogResult.None)
			{
                // ボタンが離された時に呼ばれる代理人を解除。
                if (this.trackSynchronizers != null)
                {
                    foreach (TrackSynchronizer sync in this.trackSynchronizers)
                    {
                        sync.Dispose();
                    }
                    this.trackSynchronizers = null;
                }
            }

			TimeMeasurer.Start("Grid Tiling");


			// The current grid controls are copied into _row and _col, which Row, Column and
			// SaveParameter read.
			this._row = (int)this.numericH.Value;
			this._col = (int)this.numericW.Value;

			int iArr = this.ultraComboSequence.SelectedIndex;
			// Sequence indices 0 to 7 map to the arrangement names written to the project; any
			// other index, such as -1 with nothing selected, gives Free.
			if (iArr == 0)
			{
				_arrangementType = "Spiral1";
			}
			else if (iArr == 1)
			{
				_arrangementType = "Spiral2";
			}
			else if (iArr == 2)
			{
				_arrangementType = "Spiral3";
			}
            else if (iArr == 3)
            {
                _arrangementType = "Spiral4";
            }
            else if (iArr == 4)
			{
				_arrangementType = "Zigzag1";
			}
            else if (iArr == 5)
            {
                _arrangementType = "Zigzag2";
            }
            else if (iArr == 6)
            {
                _arrangementType = "Zigzag3";
            }
            else if (iArr == 7)
            {
                _arrangementType = "Zigzag4";
            }
            else
			{
				_arrangementType = "Free";
			}

			// インデックス・リストを作成する
			this._indexList.Clear();
			// The index list has one "0" per row for the row-wise sequences (0, 1, 4, 5) and one
			// per column for the column-wise ones (2, 3, 6, 7); Free gets an empty list. With 3
			// rows and sequence 0 the string becomes "0,0,0" after the trailing comma is removed.
			switch (iArr)
			{
				case 0: // Spiral1
				case 1: // Spiral2
				case 4:	// Zigzag
				case 5:	// 横方向
					for (int i = 0; i < _row; i++) // 行数
						this._indexList.Add("0");
					break;
				case 2: // Spiral3
				case 3: // Spiral4
				case 6:	// Zigzag
				case 7:	// 縦方向
					for (int i = 0; i < _col; i++) // 列数
						this._indexList.Add("0");
					break;
			}
			StringBuilder sbIndex = new StringBuilder();
			if (0 < _indexList.Count)
			{
				foreach (string s in _indexList)
				{
					sbIndex.Append(s);
					sbIndex.Append(",");
				}
				// 末尾の文字列を取り除く
				sbIndex.Remove(sbIndex.Length - 1, 1);
			}
			// The image count comes from the standard panel, which holds one tile per input image.
			int imageCount = this.multiImageStandard.Count;
			// プロジェクトファイルを作成する。
			this.ProjectPath = ApplicationSetting.CombineAppDataFolder("GridAlignmentProject.eproj");
			
			XmlTextWriter xtw = null;
			// The project always goes to the same fixed file in the application data folder, and
			// XmlTextWriter replaces any earlier file at that path.
			xtw = new XmlTextWriter(this.ProjectPath, Encoding.UTF8);
			// コメントの自動付加を抑制するために、Formattingを使う。
			xtw.Formatting = Formatting.Indented;
			xtw.WriteStartDocument();
			xtw.WriteStartElement("Project");
				// プロジェクトの情報を書き込みます。
			xtw.WriteStartElement("ProjectInformation");
			xtw.WriteElementString("ProjectName", "GridAlignmentProject");
			xtw.WriteElementString("FormatVersion", "1.0.0");
			xtw.WriteElementString("ImageNum", imageCount.ToString());
			// ここでは、格子Grid同士で整列配置するのだから、キャリブレーション倍率はX方向もY方向もいらない。よって便宜的に1.0とする。
			xtw.WriteElementString("CalibrationX", "1.0");
			xtw.WriteElementString("CalibrationY", "1.0");
			xtw.WriteElementString("ArrangementType", this._arrangementType);
			xtw.WriteElementString("Row", this._row.ToString());
			xtw.WriteElementString("Col", this._col.ToString());
			xtw.WriteElementString("IndexList", sbIndex.ToString());
			xtw.WriteEndElement();// end of ProjectInformation

			xtw.WriteStartElement("ImageLists");
			// Each image is written with its source path and the standard-panel offset set by
			// UpdateArrangement, so the project records the previewed layout at full image scale.
			for (int i = 0; i < imageCount; ++i)
			{
				ThumbDibImage tdi = this.multiImageStandard[i];
				string m_FilePath = tdi.ImageFileData.SrcFilePath;
				xtw.WriteStartElement("Image");
				int m_Offset_X = tdi.Offset.X;
				int m_Offset_Y = tdi.Offset.Y;
				xtw.WriteElementString("FilePath", m_FilePath);
				xtw.WriteElementString("OffsetX", m_Offset_X.ToString());
				xtw.WriteElementString("OffsetY", m_Offset_Y.ToString());
				xtw.WriteEndElement();// end of Image
			}
			xtw.WriteEndElement();// end of ImageLists
			xtw.WriteEndElement();// end of Project
			xtw.WriteEndDocument();
			xtw.Close();

			// Set here and not on the button: Mono closes the dialog as soon as the button sets
			// its DialogResult, before this handler runs, and closing clears the panels.
			this.DialogResult = DialogResult.OK;
		}

        /// <summary>
        /// 「ソート」の選択が変化したときの処理
        /// </summary>
		private void comboSort_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Reversing the sort changes only which image each cell gets, so the grid size is left
			// alone.
			this.UpdateArrangement();
		}

        /// <summary>
        /// 「収納方向」の選択が変化したときの処理
        /// </summary>
		private void comboSequence_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// With no images there is nothing to lay out, and the divisions below are skipped.
			if (_imageNum <= 0)
				return;

			// 収納方向の選択肢に応じて、値を増やす方向を変える。
			switch (ultraComboSequence.SelectedIndex)
			{
				// Row-wise sequences keep the column count and derive the rows; column-wise ones
				// keep the row count and derive the columns. Both round up: 10 images in 3 columns
				// need 4 rows, 12 images need exactly 4.
				case 0: // Spiral1
				case 1: // Spiral2
				case 4:	// Zigzag1
				case 5:	// Zigzag2
					if (_imageNum % (int)this.numericW.Value == 0)
						this.numericH.Value = (decimal)_imageNum / this.numericW.Value;
					else
						this.numericH.Value = (decimal)(int)((decimal)_imageNum / this.numericW.Value + 1);
					break;
				case 2: // Spiral3
				case 3: // Spiral4
				case 6:	// Zigzag3
				case 7:	// Zigzag4
					if (_imageNum % (int)this.numericH.Value == 0)
						this.numericW.Value = (decimal)_imageNum / this.numericH.Value;
					else
						this.numericW.Value = (decimal)(int)((decimal)_imageNum / this.numericH.Value + 1);
					break;
			}

			this.UpdateArrangement();
		}

        /// <summary>
        /// X方向格子数が変化したときの処理
        /// </summary>
		private void numericW_ValueChanged(object sender, System.EventArgs e)
		{
			// Rows become the image count divided by the columns, rounded up: 10 images and 3
			// columns give 10 % 3 = 1, so (int)(10 / 3 + 1) = 4. Setting numericH can raise
			// numericH_ValueChanged, which recomputes (int)(10 / 4 + 1) = 3 columns, the same
			// value.
			if (_imageNum <= 0)
				return;

            // XとYに対して相互のrow,colを自動で変化させる
			if (_imageNum % (int)this.numericW.Value == 0)
				this.numericH.Value = (decimal)_imageNum / this.numericW.Value;
			else
				this.numericH.Value = (decimal)(int)((decimal)_imageNum / this.numericW.Value + 1);

			this.UpdateArrangement();
		}

        /// <summary>
        /// Y方向格子数が変化したときの処理
        /// </summary>
		private void numericH_ValueChanged(object sender, System.EventArgs e)
		{
			// The counterpart of numericW_ValueChanged: columns are derived from rows, rounded up
			// the same way, so 7 images in 2 rows give (int)(3.5 + 1) = 4 columns.
			if (_imageNum <= 0)
				return;

            // XとYに対して相互のrow,colを自動で変化させる
			if (_imageNum % (int)this.numericH.Value == 0)
				this.numericW.Value = (decimal)_imageNum / this.numericH.Value;
			else
				this.numericW.Value = (decimal)(int)((decimal)_imageNum / this.numericH.Value + 1);

			this.UpdateArrangement();
		}

        /// <summary>
        /// Ｘ方向の重なりが変化したときの処理
        /// </summary>
		private void hScrollOverlapX_ValueChanged(object sender, System.EventArgs e)
		{
			this.UpdateArrangement();
		}

        /// <summary>
        /// Ｙ方向の重なりが変化したときの処理
        /// </summary>
		private void hScrollOverlapY_ValueChanged(object sender, System.EventArgs e)
		{
			this.UpdateArrangement();
		}

        /// <summary>
        /// Ｘ方向スキューが変化したときの処理
        /// </summary>
		private void hScrollThetaX_ValueChanged(object sender, System.EventArgs e)
		{
            // X同士・Y同士をリンクさせる
			if (this.checkTheta.Checked)
			{
                // ｽｸﾛｰﾙﾊﾞｰ間で値をリンクさせる場合、イベントを外さないと無限ループになる
				this.hScrollThetaY.ValueChanged -= new EventHandler(this.hScrollThetaY_ValueChanged);
				// With the link checked, Y skew follows X. Y's handler is detached during the
				// assignment so it does not copy the value back, and UpdateArrangement below runs
				// once for the pair.
				this.hScrollThetaY.Value = this.hScrollThetaX.Value;
				this.hScrollThetaY.ValueChanged += new EventHandler(this.hScrollThetaY_ValueChanged);
			}

			this.UpdateArrangement();
		}

        /// <summary>
        /// Ｙ方向スキューが変化したときの処理
        /// </summary>
		private void hScrollThetaY_ValueChanged(object sender, System.EventArgs e)
		{
            // X同士・Y同士をリンクさせる
			if (this.checkTheta.Checked)
			{
                // ｽｸﾛｰﾙﾊﾞｰ間で値をリンクさせる場合、イベントを外さないと無限ループになる
				this.hScrollThetaX.ValueChanged -= new EventHandler(this.hScrollThetaX_ValueChanged);
				// The same link in the other direction: X skew follows Y while X's handler is
				// detached.
				this.hScrollThetaX.Value = this.hScrollThetaY.Value;
				this.hScrollThetaX.ValueChanged += new EventHandler(this.hScrollThetaX_ValueChanged);
			}

			this.UpdateArrangement();
		}

        /// <summary>
        /// チェック時はＹ方向スキューをＸ方向スキューに合わせる
        /// </summary>
		private void CheckTheta_CheckedChanged(object sender, System.EventArgs e)
		{
			// Checking the box copies X skew to Y; when the two differ, the assignment raises
			// hScrollThetaY_ValueChanged, which updates the layout.
			if (this.checkTheta.Checked)
				this.hScrollThetaY.Value = this.hScrollThetaX.Value;
		}

		/// <summary>
		/// Transparentチェックボックスの状態が変化したときの処理
		/// </summary>
		private void chkTransparent_CheckedChanged(object sender, System.EventArgs e)
		{
            // Both panels get the same flag, and each is repainted only if it is visible.
            multiImageStandard.TransparentOverlap = chkTransparent.Checked;
            multiImageThumbnail.TransparentOverlap = chkTransparent.Checked;

            if (multiImageStandard.Visible)
            {
                multiImageStandard.Invalidate();
            }
            if (multiImageThumbnail.Visible)
            {
                multiImageThumbnail.Invalidate();
            }
		}


        /// <summary>
        /// このウィンドウの設定値を保存する。
        /// </summary>
        private void SaveParameter()
        {
            // The current selections and track values are stored, but row and column come from
            // _row and _col, not from the grid controls.
            _profile.SetValue(Section, KeySortIndex, this.comboSort.SelectedIndex);
            _profile.SetValue(Section, KeySequence, this.ultraComboSequence.SelectedIndex);
            _profile.SetValue(Section, KeyRow, _row);
            _profile.SetValue(Section, KeyColumn, _col);
            _profile.SetValue(Section, KeyOverlapX, this.hScrollOverlapX.Value);
            _profile.SetValue(Section, KeyOverlapY, this.hScrollOverlapY.Value);
            _profile.SetValue(Section, KeyThetaX, this.hScrollThetaX.Value);
            _profile.SetValue(Section, KeyThetaY, this.hScrollThetaY.Value);
            _profile.SetValue(Section, KeyPreviewTransparent, this.chkTransparent.Checked);
        }

        /// <summary>
        /// 設定ファイルからパラメータを読込み。
        /// </summary>
        private void LoadParameter()
        {
            // 値がない場合は0を指定することにより読込しない。
            int val;

            // Every key defaults to 0 when absent, and each value is applied only inside its valid
            // range, otherwise the control keeps its value. The sort list has two entries (0, 1)
            // and the sequence list eight (0 to 7).
            val = _profile.GetValue(Section, KeySortIndex, 0);
            if (0 <= val && val <= 1)
                this.comboSort.SelectedIndex = val;

            val = _profile.GetValue(Section, KeySequence, 0);
            if (0 <= val && val <= 7)
                this.ultraComboSequence.SelectedIndex = val;

            // Row and column go only into _row and _col, which the constructor uses in auto-export
            // mode and SaveParameter writes back.
            val = _profile.GetValue(Section, KeyRow, 0);
            if (0 <= val)
                _row = val;

            val = _profile.GetValue(Section, KeyColumn, 0);
            if (0 <= val)
                _col = val;

            // Overlap and skew are checked against the track bars' ranges as they stand now; the
            // constructor narrows those ranges to the image size afterwards.
            val = _profile.GetValue(Section, KeyOverlapX, 0);
            if (0 <= val && val <= this.hScrollOverlapX.Maximum)
                this.hScrollOverlapX.Value = val;

            val = _profile.GetValue(Section, KeyOverlapY, 0);
            if (0 <= val && val <= this.hScrollOverlapY.Maximum)
                this.hScrollOverlapY.Value = val;

            val = _profile.GetValue(Section, KeyThetaX, 0);
            if (this.hScrollThetaX.Minimum <= val && val <= this.hScrollThetaX.Maximum)
                this.hScrollThetaX.Value = val;

            val = _profile.GetValue(Section, KeyThetaY, 0);
            if (this.hScrollThetaY.Minimum <= val && val <= this.hScrollThetaY.Maximum)
                this.hScrollThetaY.Value = val;

            // Preview transparency defaults to on when the key is absent.
            this.chkTransparent.Checked = _profile.GetValue(Section, KeyPreviewTransparent, true);
        }

        /// <summary>
        /// 「並べ方」の設定を更新する。
        /// </summary>
		private void UpdateArrangement()
		{
            // 変更直後をリアルタイムで表示し編集中の値が認識できるよう+・Enter・Text変更時にテキスト項目を更新する
            nudOverlapX.Text    = this.hScrollOverlapX.Value.ToString();
            // The numeric fields are set from the track bars on every layout update, so their text
            // always matches the values used below.
            nudOverlapY.Text    = this.hScrollOverlapY.Value.ToString();
            nudOverlapThetaX.Text = this.hScrollThetaX.Value.ToString();
            nudOverlapThetaY.Text = this.hScrollThetaY.Value.ToString();

			// The step between neighbouring tiles is the image size minus the overlap; with a
			// 640-pixel width and an overlap of 40, the next column starts 600 pixels to the
			// right.
			int iWidthOriginNoOver = this._widthStandard - (int)hScrollOverlapX.Value; 
			int iHeightOriginNoOver = this._heightStandard - (int)hScrollOverlapY.Value; 

            try
            {
                // Offsets are computed for the standard panel in image pixels. For row j and
                // column i a tile goes to (i * stepX + j * thetaX, j * stepY - i * thetaY), so
                // skew shifts each later row right and each later column up. Example: steps 600
                // and 440, thetaX 10, thetaY 5, row 1, column 2 give (1210, 430).
                if (this.ultraComboSequence.SelectedIndex == 0
                    || this.ultraComboSequence.SelectedIndex == 1)
                {
                    // 1行ずつ
                    for (int j = 0; j < this.numericH.Value; j++)
                    {
                        for (int i = 0; i < this.numericW.Value; i++)
                        {
                            int index = (i + j * (int)this.numericW.Value);
                            // Cells are indexed row by row, i + j * columns. The first cell past
                            // the image count ends the whole method, and the finally block still
                            // runs.
                            if (_imageNum <= index)
                            {
                                return;
                            }

                            if (this.comboSort.SelectedIndex == 1)
                            {
                                // Descending sort fills cells from the last image backwards: with
                                // 10 images, cell 0 gets image 9.
                                index = this._imageNum - index - 1;
                            }

                            ThumbDibImage tdi = this.multiImageThumbnail[index];
                            ThumbDibImage tdiNormal = this.multiImageStandard[index];

                            // Sequence 0 runs even rows left to right and odd rows right to left,
                            // mirroring the column as columns - 1 - i; sequence 1 starts right to
                            // left on even rows.
                            if (this.ultraComboSequence.SelectedIndex == 0)
                            {
                                if (j % 2 == 0)
                                {
                                    // a.XとY、XとYのオーバーラップを反転し、ｽｸｲｰと絡み合わないようにする
                                    tdiNormal.Offset = new Point(
                                        i * iWidthOriginNoOver + j * hScrollThetaX.Value
                                        , j * iHeightOriginNoOver - i * hScrollThetaY.Value
                                        );
                                    // The thumbnail offset is the standard offset times
                                    // _resizeScale, truncated: 1210 at scale 0.25 gives 302.
                                    tdi.Offset = new Point((int)(tdiNormal.Offset.X * this._resizeScale), (int)(tdiNormal.Offset.Y * this._resizeScale));
                                }
                                else
                                {
                                    // a.XとY・XとYのオーバーラップを反転し斜め表示時に輪郭のみ表示されてしまうのを解消する
                                    tdiNormal.Offset = new Point(
                                        ((int)numericW.Value - 1 - i) * iWidthOriginNoOver + j * hScrollThetaX.Value
                                        , j * iHeightOriginNoOver - ((int)numericW.Value - 1 - i) * hScrollThetaY.Value
                                        );
                                    tdi.Offset = new Point((int)(tdiNormal.Offset.X * this._resizeScale), (int)(tdiNormal.Offset.Y * this._resizeScale));
                                }
                            }
                            else if (this.ultraComboSequence.SelectedIndex == 1)
                            {
                                // a.XとY・XとYのオーバーラップを反転し斜め表示時に輪郭のみ表示されてしまうのを解消する
                                if (j % 2 == 0)
                                {
                                    tdiNormal.Offset = new Point(
                                        ((int)numericW.Value - 1 - i) * iWidthOriginNoOver + j * hScrollThetaX.Value
                                        , j * iHeightOriginNoOver - ((int)numericW.Value - 1 - i) * hScrollThetaY.Value
                                        );
                                    tdi.Offset = new Point((int)(tdiNormal.Offset.X * this._resizeScale), (int)(tdiNormal.Offset.Y * this._resizeScale));
                                }
                                else
                                {
                                    // a.XとY、XとYのオーバーラップを反転し、ｽｸｲｰと絡み合わないようにする
                                    tdiNormal.Offset = new Point(i * iWidthOriginNoOver + j * hScrollThetaX.Value
                                        , j * iHeightOriginNoOver - i * hScrollThetaY.Value
                                        );
                                    tdi.Offset = new Point((int)(tdiNormal.Offset.X * this._resizeScale), (int)(tdiNormal.Offset.Y * this._resizeScale));
                                }
                            }
                        }
                    }
                }
                else if (this.ultraComboSequence.SelectedIndex == 2
                    || this.ultraComboSequence.SelectedIndex == 3)
                {
                    // 1列ずつ
                    for (int j = 0; j < this.numericW.Value; j++)
                    {
                        for (int i = 0; i < this.numericH.Value; i++)
                        {
                            // Column-wise sequences index cells column by column, i + j * rows,
                            // placing column j at x = j * stepX and row i at y = i * stepY, with
                            // the skew terms swapped accordingly.
                            int index = (i + j * (int)this.numericH.Value);
                            if (_imageNum <= index)
                            {
                                return;
                            }
                            if (this.comboSort.SelectedIndex == 1)
                            {
                                index = this._imageNum - index - 1;
                            }

                            ThumbDibImage tdi = this.multiImageThumbnail[index];
                            ThumbDibImage tdiNormal = this.multiImageStandard[index];


                            // Sequence 2 runs even columns top to bottom and odd columns bottom to
                            // top, using rows - 1 - i; sequence 3 starts bottom to top on even
                            // columns.
                            if (this.ultraComboSequence.SelectedIndex == 2) // Spiral3
                            {
                                if (j % 2 == 0)
                                {
                                    // b.XとY、XとYのオーバーラップを反転し、ｽｸｲｰと絡み合わないようにする
                                    tdiNormal.Offset = new Point(
                                        j * iWidthOriginNoOver + i * hScrollThetaX.Value
                                        , i * iHeightOriginNoOver - j * hScrollThetaY.Value
                                        );
                                    tdi.Offset = new Point((int)(tdiNormal.Offset.X * this._resizeScale), (int)(tdiNormal.Offset.Y * this._resizeScale));
                                }
                                else
                                {
                                    // b.XとY・XとYのオーバーラップを反転し斜め表示時に輪郭のみ表示されてしまうのを解消する
                                    tdiNormal.Offset = new Point(
                                        j * iWidthOriginNoOver + (int)(numericH.Value - 1 - i) * hScrollThetaX.Value
                                        , ((int)numericH.Value - 1 - i) * iHeightOriginNoOver - j * hScrollThetaY.Value
                                        );
                                    tdi.Offset = new Point((int)(tdiNormal.Offset.X * this._resizeScale), (int)(tdiNormal.Offset.Y * this._resizeScale));
                                }
                            }
                            else if (this.ultraComboSequence.SelectedIndex == 3)
                            {
                                // b.XとY・XとYのオーバーラップを反転し斜め表示時に輪郭のみ表示されてしまうのを解消する
                                if (j % 2 == 0)
                                {
                                    tdiNormal.Offset = new Point(
                                        j * iWidthOriginNoOver + (int)(numericH.Value - 1 - i) * hScrollThetaX.Value
                                        , ((int)numericH.Value - 1 - i) * iHeightOriginNoOver - j * hScrollThetaY.Value
                                        );
                                    tdi.Offset = new Point((int)(tdiNormal.Offset.X * this._resizeScale), (int)(tdiNormal.Offset.Y * this._resizeScale));
                                }
                                else
                                {
                                    // b.XとY、XとYのオーバーラップを反転し、ｽｸｲｰと絡み合わないようにする
                                    tdiNormal.Offset = new Point(
                                        j * iWidthOriginNoOver + i * hScrollThetaX.Value
                                        , i * iHeightOriginNoOver - j * hScrollThetaY.Value
                                        );
                                    tdi.Offset = new Point((int)(tdiNormal.Offset.X * this._resizeScale), (int)(tdiNormal.Offset.Y * this._resizeScale));
                                }
                            }
                        }
                    }
                }
                else if (this.ultraComboSequence.SelectedIndex == 4
                    || this.ultraComboSequence.SelectedIndex == 5)
                {
                    // 1行分を2ステップに分けて進む
                    for (int j = 0; j < this.numericH.Value; j++)
                    {
                        for (int i = 0; i < this.numericW.Value; i++)
                        {
                            int index = (i + j * (int)this.numericW.Value);
                            if (_imageNum <= index)
                            {
                                return;
                            }
                            if (this.comboSort.SelectedIndex == 1)
                            {
                                index = this._imageNum - index - 1;
                            }
                            ThumbDibImage tdi = this.multiImageThumbnail[index];
                            ThumbDibImage tdiNormal = this.multiImageStandard[index];

                            // Sequences 4 and 5 keep every row in the same direction: 4 left to
                            // right, 5 right to left.
                            if (this.ultraComboSequence.SelectedIndex == 4)
                            {
                                // a.XとY、XとYのオーバーラップを反転し、ｽｸｲｰと絡み合わないようにする
                                tdiNormal.Offset = new Point(
                                    i * iWidthOriginNoOver + j * hScrollThetaX.Value
                                    , j * iHeightOriginNoOver - i * hScrollThetaY.Value
                                    );
                                tdi.Offset = new Point((int)(tdiNormal.Offset.X * this._resizeScale), (int)(tdiNormal.Offset.Y * this._resizeScale));
                            }
                            else
                            {

                                // a.XとY・XとYのオーバーラップを反転し斜め表示時に輪郭のみ表示されてしまうのを解消する
                                tdiNormal.Offset = new Point(
                                    ((int)numericW.Value - 1 - i) * iWidthOriginNoOver + j * hScrollThetaX.Value
                                    , j * iHeightOriginNoOver - (int)(numericW.Value - 1 - i) * hScrollThetaY.Value
                                    );
                                tdi.Offset = new Point((int)(tdiNormal.Offset.X * this._resizeScale), (int)(tdiNormal.Offset.Y * this._resizeScale));
                            }
                        }
                    }
                }
                else if (this.ultraComboSequence.SelectedIndex == 6
                    || this.ultraComboSequence.SelectedIndex == 7)
                {
                    // 1列分を2ステップに分けて進む
                    for (int j = 0; j < this.numericW.Value; j++)
                    {
                        for (int i = 0; i < this.numericH.Value; i++)
                        {
                            int index = (i + j * (int)this.numericH.Value);
                            if (_imageNum <= index)
                            {
                                return;
                            }
                            if (this.comboSort.SelectedIndex == 1)
                            {
                                index = this._imageNum - index - 1;
                            }
                            ThumbDibImage tdi = this.multiImageThumbnail[index];
                            ThumbDibImage tdiNormal = this.multiImageStandard[index];

                            // Sequences 6 and 7 keep every column in the same direction: 6 top to
                            // bottom, 7 bottom to top.
                            if (this.ultraComboSequence.SelectedIndex == 6)
                            {
                                // b.XとY、XとYのオーバーラップを反転し、ｽｸｲｰと絡み合わないようにする
                                tdiNormal.Offset = new Point(
                                    j * iWidthOriginNoOver + i * hScrollThetaX.Value
                                    , i * iHeightOriginNoOver - j * hScrollThetaY.Value
                                    );
                                tdi.Offset = new Point((int)(tdiNormal.Offset.X * this._resizeScale), (int)(tdiNormal.Offset.Y * this._resizeScale));
                            }
                            else
                            {
                                // b.XとY・XとYのオーバーラップを反転し斜め表示時に輪郭のみ表示されてしまうのを解消する
                                tdiNormal.Offset = new Point(j * iWidthOriginNoOver + ((int)numericH.Value - 1 - i) * hScrollThetaX.Value
                                    , ((int)numericH.Value - 1 - i) * iHeightOriginNoOver - j * hScrollThetaY.Value
                                    );
                                tdi.Offset = new Point((int)(tdiNormal.Offset.X * this._resizeScale), (int)(tdiNormal.Offset.Y * this._resizeScale));
                            }
                        }
                    }
                }
            }
            finally
            {
                // This runs on every exit, including the early return at the first cell past the
                // image count, so the magnification update and repaint always follow an offset
                // change.
                this.multiImageZoomController.UpdateMagnification();

                this.multiImageStandard.Invalidate();
                this.multiImageThumbnail.Invalidate();
            }
		}
        #endregion

        #region デザイナーで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormGridAlignment));
            this.groupSort = new System.Windows.Forms.GroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.ultraComboSequence = new eTiling.CustomControls.CustomImageComboBox();
            this.imageList32x32 = new System.Windows.Forms.ImageList(this.components);
            this.label3 = new System.Windows.Forms.Label();
            this.numericW = new eTiling.CustomControls.CustomNumericUpDown();
            this.numericH = new eTiling.CustomControls.CustomNumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.labelSort = new System.Windows.Forms.Label();
            this.comboSort = new eTiling.CustomControls.CustomComboBox();
            this.groupOverlap = new System.Windows.Forms.GroupBox();
            this.checkTheta = new eTiling.CustomControls.CustomCheckBox();
            this.nudOverlapThetaY = new eTiling.CustomControls.CustomNumericUpDown();
            this.hScrollThetaY = new eTiling.CustomControls.CustomHorizontalTrackBar();
            this.label7 = new System.Windows.Forms.Label();
            this.nudOverlapThetaX = new eTiling.CustomControls.CustomNumericUpDown();
            this.nudOverlapY = new eTiling.CustomControls.CustomNumericUpDown();
            this.nudOverlapX = new eTiling.CustomControls.CustomNumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.hScrollThetaX = new eTiling.CustomControls.CustomHorizontalTrackBar();
            this.hScrollOverlapY = new eTiling.CustomControls.CustomHorizontalTrackBar();
            this.hScrollOverlapX = new eTiling.CustomControls.CustomHorizontalTrackBar();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.pnlControl = new System.Windows.Forms.Panel();
            this.chkTransparent = new eTiling.CustomControls.CustomCheckBox();
            this.pnlZoom = new System.Windows.Forms.Panel();
            this.pnlImage = new System.Windows.Forms.Panel();
            this.multiImageStandard = new MiraTo.Imaging.MultiImagePanel();
            this.multiImageThumbnail = new MiraTo.Imaging.MultiImagePanel();
            this.toolTipButton = new eTiling.CustomControls.CustomToolTip(this.components);
            this.imageZoomControl = new eTiling.ImageZoomControl();
            this.groupSort.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericW)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericH)).BeginInit();
            this.groupOverlap.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudOverlapThetaY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.hScrollThetaY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudOverlapThetaX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudOverlapY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudOverlapX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.hScrollThetaX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.hScrollOverlapY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.hScrollOverlapX)).BeginInit();
            this.pnlControl.SuspendLayout();
            this.pnlZoom.SuspendLayout();
            this.pnlImage.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupSort
            // 
            this.groupSort.Controls.Add(this.label8);
            this.groupSort.Controls.Add(this.ultraComboSequence);
            this.groupSort.Controls.Add(this.label3);
            this.groupSort.Controls.Add(this.numericW);
            this.groupSort.Controls.Add(this.numericH);
            this.groupSort.Controls.Add(this.label2);
            this.groupSort.Controls.Add(this.label1);
            this.groupSort.Controls.Add(this.labelSort);
            this.groupSort.Controls.Add(this.comboSort);
            this.groupSort.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupSort, "groupSort");
            this.groupSort.Name = "groupSort";
            this.groupSort.TabStop = false;
            // 
            // label8
            // 
            this.label8.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // ultraComboSequence
            // 
            this.ultraComboSequence.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.ultraComboSequence.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.ultraComboSequence, "ultraComboSequence");
            this.ultraComboSequence.ImageList = this.imageList32x32;
            this.ultraComboSequence.Items.AddRange(new object[] {
            resources.GetString("ultraComboSequence.Items"),
            resources.GetString("ultraComboSequence.Items1"),
            resources.GetString("ultraComboSequence.Items2"),
            resources.GetString("ultraComboSequence.Items3"),
            resources.GetString("ultraComboSequence.Items4"),
            resources.GetString("ultraComboSequence.Items5"),
            resources.GetString("ultraComboSequence.Items6"),
            resources.GetString("ultraComboSequence.Items7")});
            this.ultraComboSequence.Name = "ultraComboSequence";
            this.ultraComboSequence.SelectedIndexChanged += new System.EventHandler(this.comboSequence_SelectedIndexChanged);
            // 
            // imageList32x32
            // 
            this.imageList32x32.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList32x32.ImageStream")));
            this.imageList32x32.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList32x32.Images.SetKeyName(0, "");
            this.imageList32x32.Images.SetKeyName(1, "");
            this.imageList32x32.Images.SetKeyName(2, "");
            this.imageList32x32.Images.SetKeyName(3, "");
            this.imageList32x32.Images.SetKeyName(4, "");
            this.imageList32x32.Images.SetKeyName(5, "");
            this.imageList32x32.Images.SetKeyName(6, "");
            this.imageList32x32.Images.SetKeyName(7, "");
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // numericW
            // 
            resources.ApplyResources(this.numericW, "numericW");
            this.numericW.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericW.Name = "numericW";
            this.numericW.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericW.ValueChanged += new System.EventHandler(this.numericW_ValueChanged);
            // 
            // numericH
            // 
            resources.ApplyResources(this.numericH, "numericH");
            this.numericH.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericH.Name = "numericH";
            this.numericH.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericH.ValueChanged += new System.EventHandler(this.numericH_ValueChanged);
            // 
            // label2
            // 
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelSort
            // 
            this.labelSort.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelSort, "labelSort");
            this.labelSort.Name = "labelSort";
            // 
            // comboSort
            // 
            this.comboSort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboSort.Items.AddRange(new object[] {
            resources.GetString("comboSort.Items"),
            resources.GetString("comboSort.Items1")});
            resources.ApplyResources(this.comboSort, "comboSort");
            this.comboSort.Name = "comboSort";
            this.comboSort.SelectedIndexChanged += new System.EventHandler(this.comboSort_SelectedIndexChanged);
            // 
            // groupOverlap
            // 
            this.groupOverlap.Controls.Add(this.checkTheta);
            this.groupOverlap.Controls.Add(this.nudOverlapThetaY);
            this.groupOverlap.Controls.Add(this.hScrollThetaY);
            this.groupOverlap.Controls.Add(this.label7);
            this.groupOverlap.Controls.Add(this.nudOverlapThetaX);
            this.groupOverlap.Controls.Add(this.nudOverlapY);
            this.groupOverlap.Controls.Add(this.nudOverlapX);
            this.groupOverlap.Controls.Add(this.label6);
            this.groupOverlap.Controls.Add(this.label5);
            this.groupOverlap.Controls.Add(this.label4);
            this.groupOverlap.Controls.Add(this.hScrollThetaX);
            this.groupOverlap.Controls.Add(this.hScrollOverlapY);
            this.groupOverlap.Controls.Add(this.hScrollOverlapX);
            this.groupOverlap.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupOverlap, "groupOverlap");
            this.groupOverlap.Name = "groupOverlap";
            this.groupOverlap.TabStop = false;
            // 
            // checkTheta
            // 
            this.checkTheta.Checked = true;
            this.checkTheta.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkTheta, "checkTheta");
            this.checkTheta.Name = "checkTheta";
            // 
            // nudOverlapThetaY
            // 
            resources.ApplyResources(this.nudOverlapThetaY, "nudOverlapThetaY");
            this.nudOverlapThetaY.Name = "nudOverlapThetaY";
            // 
            // hScrollThetaY
            // 
            resources.ApplyResources(this.hScrollThetaY, "hScrollThetaY");
            this.hScrollThetaY.Maximum = 1000;
            this.hScrollThetaY.Minimum = -1000;
            this.hScrollThetaY.Name = "hScrollThetaY";
            this.hScrollThetaY.TickStyle = System.Windows.Forms.TickStyle.None;
            this.hScrollThetaY.ValueChanged += new System.EventHandler(this.hScrollThetaY_ValueChanged);
            // 
            // label7
            // 
            this.label7.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // nudOverlapThetaX
            // 
            resources.ApplyResources(this.nudOverlapThetaX, "nudOverlapThetaX");
            this.nudOverlapThetaX.Name = "nudOverlapThetaX";
            // 
            // nudOverlapY
            // 
            resources.ApplyResources(this.nudOverlapY, "nudOverlapY");
            this.nudOverlapY.Name = "nudOverlapY";
            // 
            // nudOverlapX
            // 
            resources.ApplyResources(this.nudOverlapX, "nudOverlapX");
            this.nudOverlapX.Name = "nudOverlapX";
            // 
            // label6
            // 
            this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // hScrollThetaX
            // 
            resources.ApplyResources(this.hScrollThetaX, "hScrollThetaX");
            this.hScrollThetaX.Maximum = 1000;
            this.hScrollThetaX.Minimum = -1000;
            this.hScrollThetaX.Name = "hScrollThetaX";
            this.hScrollThetaX.TickStyle = System.Windows.Forms.TickStyle.None;
            this.hScrollThetaX.ValueChanged += new System.EventHandler(this.hScrollThetaX_ValueChanged);
            // 
            // hScrollOverlapY
            // 
            resources.ApplyResources(this.hScrollOverlapY, "hScrollOverlapY");
            this.hScrollOverlapY.Maximum = 1000;
            this.hScrollOverlapY.Name = "hScrollOverlapY";
            this.hScrollOverlapY.TickStyle = System.Windows.Forms.TickStyle.None;
            this.hScrollOverlapY.ValueChanged += new System.EventHandler(this.hScrollOverlapY_ValueChanged);
            // 
            // hScrollOverlapX
            // 
            resources.ApplyResources(this.hScrollOverlapX, "hScrollOverlapX");
            this.hScrollOverlapX.Maximum = 1000;
            this.hScrollOverlapX.Name = "hScrollOverlapX";
            this.hScrollOverlapX.TickStyle = System.Windows.Forms.TickStyle.None;
            this.hScrollOverlapX.ValueChanged += new System.EventHandler(this.hScrollOverlapX_ValueChanged);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            // 
            // pnlControl
            // 
            this.pnlControl.Controls.Add(this.groupSort);
            this.pnlControl.Controls.Add(this.groupOverlap);
            this.pnlControl.Controls.Add(this.chkTransparent);
            this.pnlControl.Controls.Add(this.buttonOK);
            this.pnlControl.Controls.Add(this.buttonCancel);
            resources.ApplyResources(this.pnlControl, "pnlControl");
            this.pnlControl.Name = "pnlControl";
            // 
            // chkTransparent
            // 
            resources.ApplyResources(this.chkTransparent, "chkTransparent");
            this.chkTransparent.Name = "chkTransparent";
            this.chkTransparent.CheckedChanged += new System.EventHandler(this.chkTransparent_CheckedChanged);
            // 
            // pnlZoom
            // 
            this.pnlZoom.Controls.Add(this.imageZoomControl);
            resources.ApplyResources(this.pnlZoom, "pnlZoom");
            this.pnlZoom.Name = "pnlZoom";
            // 
            // pnlImage
            // 
            this.pnlImage.Controls.Add(this.multiImageStandard);
            this.pnlImage.Controls.Add(this.multiImageThumbnail);
            resources.ApplyResources(this.pnlImage, "pnlImage");
            this.pnlImage.Name = "pnlImage";
            // 
            // multiImageStandard
            // 
            resources.ApplyResources(this.multiImageStandard, "multiImageStandard");
            this.multiImageStandard.AutoZoom = false;
            this.multiImageStandard.BaseColor = System.Drawing.Color.LightGreen;
            this.multiImageStandard.BaseImageIndex = -1;
            this.multiImageStandard.DrawGroupGuide = true;
            this.multiImageStandard.EnableMouseMove = true;
            this.multiImageStandard.EnableMouseUp = true;
            this.multiImageStandard.FloatingColor = System.Drawing.Color.Red;
            this.multiImageStandard.FloatingImageIndex = -1;
            this.multiImageStandard.FrameSize = new System.Drawing.Size(760, 570);
            this.multiImageStandard.ImagesVisible = true;
            this.multiImageStandard.IsDragged = false;
            this.multiImageStandard.LastSelectedIndex = -1;
            this.multiImageStandard.Name = "multiImageStandard";
            this.multiImageStandard.ScrollPosition = new System.Drawing.Point(0, 0);
            this.multiImageStandard.SourceImageCalibration = 1D;
            this.multiImageStandard.TransparentOverlap = true;
            this.multiImageStandard.VisibleBaseFrame = true;
            this.multiImageStandard.VisibleFloatingFrame = true;
            this.multiImageStandard.VisibleRoi = true;
            this.multiImageStandard.VisibleScale = false;
            this.multiImageStandard.Zoom = 1D;
            // 
            // multiImageThumbnail
            // 
            resources.ApplyResources(this.multiImageThumbnail, "multiImageThumbnail");
            this.multiImageThumbnail.AutoZoom = false;
            this.multiImageThumbnail.BaseColor = System.Drawing.Color.LightGreen;
            this.multiImageThumbnail.BaseImageIndex = -1;
            this.multiImageThumbnail.DrawGroupGuide = true;
            this.multiImageThumbnail.EnableMouseMove = true;
            this.multiImageThumbnail.EnableMouseUp = true;
            this.multiImageThumbnail.FloatingColor = System.Drawing.Color.Red;
            this.multiImageThumbnail.FloatingImageIndex = -1;
            this.multiImageThumbnail.FrameSize = new System.Drawing.Size(760, 570);
            this.multiImageThumbnail.ImagesVisible = true;
            this.multiImageThumbnail.IsDragged = false;
            this.multiImageThumbnail.LastSelectedIndex = -1;
            this.multiImageThumbnail.Name = "multiImageThumbnail";
            this.multiImageThumbnail.ScrollPosition = new System.Drawing.Point(0, 0);
            this.multiImageThumbnail.SourceImageCalibration = 1D;
            this.multiImageThumbnail.TransparentOverlap = true;
            this.multiImageThumbnail.VisibleBaseFrame = true;
            this.multiImageThumbnail.VisibleFloatingFrame = true;
            this.multiImageThumbnail.VisibleRoi = true;
            this.multiImageThumbnail.VisibleScale = false;
            this.multiImageThumbnail.Zoom = 1D;
            // 
            // toolTipButton
            // 
            this.toolTipButton.OwnerDraw = true;
            // 
            // imageZoomControl
            // 
            resources.ApplyResources(this.imageZoomControl, "imageZoomControl");
            this.imageZoomControl.Name = "imageZoomControl";
            // 
            // FormGridAlignment
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.pnlImage);
            this.Controls.Add(this.pnlZoom);
            this.Controls.Add(this.pnlControl);
            this.MinimizeBox = false;
            this.Name = "FormGridAlignment";
            this.Shown += new System.EventHandler(this.FormGridAlignment_Shown);
            this.groupSort.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericW)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericH)).EndInit();
            this.groupOverlap.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudOverlapThetaY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.hScrollThetaY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudOverlapThetaX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudOverlapY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudOverlapX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.hScrollThetaX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.hScrollOverlapY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.hScrollOverlapX)).EndInit();
            this.pnlControl.ResumeLayout(false);
            this.pnlZoom.ResumeLayout(false);
            this.pnlImage.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region プライベート定数
        /// <summary>
        /// The section and keys under which SaveParameter and LoadParameter store this dialog's
        /// settings in the ini profile.
        /// </summary>
        private const string Section = "GridAlignment";
		private const string KeySortIndex = "SortIndex";
		private const string KeySequence  = "Sequence";
		private const string KeyRow       = "Row";
		private const string KeyColumn    = "Column";
		private const string KeyOverlapX  = "OverlapX";
		private const string KeyOverlapY  = "OverlapY";
		private const string KeyThetaX    = "ThetaX";
		private const string KeyThetaY    = "ThetaY";
		private const string KeyPreviewTransparent = "PreviewTransparent";
        #endregion

        #region クラスメンバー
		/// <summary>
		/// Created in the constructor only when there are images; disposed and nulled by whichever
		/// of buttonOK_Click or OnFormClosing runs first.
		/// </summary>
		private TrackSynchronizer[] trackSynchronizers;

		/// <summary>プロファイル</summary>
		private Profile _profile;

        /// <summary>サムネイルのピクセルサイズ-横</summary>
        private int _widthThumbnail;

        /// <summary>サムネイルのピクセルサイズ-縦</summary>
        private int _heightThumbnail;

        /// <summary>画像のピクセルサイズ-横</summary>
        private int _widthStandard;

        /// <summary>画像のピクセルサイズ-縦</summary>
        private int _heightStandard;

        /// <summary>サムネイル画像の縮小倍率</summary>
        private double _resizeScale;

        /// <summary>画像枚数</summary>
        private int _imageNum;
        
        /// <summary>生成したプロジェクトファイルのファイル名</summary>
        private string _projectPath;
        
        /// <summary>並べ方</summary>
        private string _arrangementType;

        /// <summary>Ｘ方向の格子数。</summary>
        private int _col;

        /// <summary>Ｙ方向の格子数。</summary>
        private int _row;

        /// <summary>1行または1列ごとのインデックス文字列リスト。</summary>
        private List<string> _indexList;

        /// <summary>高精度型タイリング機能判定をするため、高精度型タイリング画面の表示からのUIの自動処理か否か。</summary>
        private bool isAutoExport;

        /// <summary> 画像ファイルデータ </summary>
        private List<ImageFileData> imageFiles;

        /// <summary>
        /// Built in the constructor over both panels and the zoom control; OnShown and
        /// UpdateArrangement call UpdateMagnification on it after the view or layout changes.
        /// </summary>
        private MultiImagePanelZoomController multiImageZoomController;
        #endregion
    }
}
