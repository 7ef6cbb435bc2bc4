/*
 * Shows a dialog that previews bright-background removal on an image and returns the chosen object
 * size and color mode. The constructor copies the caller's image into a destination image of the
 * same size and format. Each preview then runs the removal from the untouched source into that
 * copy over the whole-image rectangle, so it never starts from an earlier result. The size
 * control, the color check box and the Preview button all lead to UpdateImage, while the source
 * check box only switches which of the two images the panel shows. Handlers are attached in OnLoad
 * after the initial state is applied, and the parameter object is written back only when OK is
 * clicked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MiraTo;
using MiraTo.Imaging;

using eTiling.Imaging;

namespace eTiling
{
    /// <summary>
    /// 明るいバックグラウンド除去処理。
    /// </summary>
    public class FormBackRemove : Form
    {
        private System.ComponentModel.Container components = null;
        private MiraTo.Imaging.ImagePanel imagePanel;
        private GroupBox groupRemoveSize;
        private Button buttonOK;
        private Button buttonCancel;

        private CustomControls.CustomCheckBox checkAutoSize;
        private CustomControls.CustomCheckBox checkColor;
        private CustomControls.CustomCheckBox checkSource;
        private Button buttonPreview;
        private FormBackRemoveObjectSizeControl objectSizeControl;

        /// <summary>
        /// Caller's image; read by every preview and shown while checkSource is ticked. This form
        /// does not dispose it.
        /// </summary>
        private ETImageData _pSrcImageData;
        /// <summary>
        /// Working copy owned by this form: created in the constructor, overwritten by each preview
        /// and disposed in Dispose. It is null when no image is given.
        /// </summary>
        private ETImageData _pDstImageData;
        /// <summary>
        /// Processing region; the whole image when an image is given, otherwise the empty default
        /// rectangle.
        /// </summary>
        private Rectangle _roi;
        /// <summary>
        /// Parameters passed in by the caller; ObjectSize and ColorType are overwritten only in
        /// buttonOK_Click, so after Cancel they hold the values given to the constructor.
        /// </summary>
        private ParamBackRemove _property;

        
        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        ///デザイナ サポートに必要なメソッドです。このメソッドの内容を
        ///コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBackRemove));
            this.groupRemoveSize = new System.Windows.Forms.GroupBox();
            this.objectSizeControl = new eTiling.FormBackRemoveObjectSizeControl();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.checkAutoSize = new eTiling.CustomControls.CustomCheckBox();
            this.checkColor = new eTiling.CustomControls.CustomCheckBox();
            this.checkSource = new eTiling.CustomControls.CustomCheckBox();
            this.buttonPreview = new System.Windows.Forms.Button();
            this.imagePanel = new MiraTo.Imaging.ImagePanel();
            this.groupRemoveSize.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupRemoveSize
            // 
            resources.ApplyResources(this.groupRemoveSize, "groupRemoveSize");
            this.groupRemoveSize.Controls.Add(this.objectSizeControl);
            this.groupRemoveSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupRemoveSize.Name = "groupRemoveSize";
            this.groupRemoveSize.TabStop = false;
            // 
            // objectSizeControl
            // 
            resources.ApplyResources(this.objectSizeControl, "objectSizeControl");
            this.objectSizeControl.Name = "objectSizeControl";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            // 
            // checkAutoSize
            // 
            resources.ApplyResources(this.checkAutoSize, "checkAutoSize");
            this.checkAutoSize.Checked = true;
            this.checkAutoSize.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkAutoSize.Name = "checkAutoSize";
            // 
            // checkColor
            // 
            resources.ApplyResources(this.checkColor, "checkColor");
            this.checkColor.Checked = true;
            this.checkColor.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkColor.Name = "checkColor";
            // 
            // checkSource
            // 
            resources.ApplyResources(this.checkSource, "checkSource");
            this.checkSource.Name = "checkSource";
            // 
            // buttonPreview
            // 
            resources.ApplyResources(this.buttonPreview, "buttonPreview");
            this.buttonPreview.Name = "buttonPreview";
            this.buttonPreview.Click += new System.EventHandler(this.buttonPreview_Click);
            // 
            // imagePanel
            // 
            resources.ApplyResources(this.imagePanel, "imagePanel");
            this.imagePanel.AutoZoom = MiraTo.Imaging.AutoZoomType.Zoom;
            this.imagePanel.BackColor = System.Drawing.SystemColors.ControlDark;
            this.imagePanel.FrameColor = System.Drawing.Color.Red;
            this.imagePanel.GridLineHorizontalInterval = 100;
            this.imagePanel.GridLinesVisible = false;
            this.imagePanel.GridLineVerticalInterval = 100;
            this.imagePanel.HighSpeedDrawMode = false;
            this.imagePanel.Name = "imagePanel";
            this.imagePanel.OverlapRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.imagePanel.ResizeScale = 1D;
            this.imagePanel.ROI = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.imagePanel.RoiColor = System.Drawing.Color.Orange;
            this.imagePanel.RoiWidth = 0;
            this.imagePanel.ScaleAppear = null;
            this.imagePanel.SourceImageCalibration = 1D;
            this.imagePanel.VisibleFrame = false;
            this.imagePanel.VisibleScale = false;
            this.imagePanel.Zoom = 1D;
            // 
            // FormBackRemove
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.buttonPreview);
            this.Controls.Add(this.checkSource);
            this.Controls.Add(this.checkColor);
            this.Controls.Add(this.checkAutoSize);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupRemoveSize);
            this.Controls.Add(this.imagePanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormBackRemove";
            this.Load += new System.EventHandler(this.FormBackRemove_Load);
            this.groupRemoveSize.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        
        /// <summary>
        /// パラメータつきのコンストラクタ
        /// </summary>
        /// <param name="pImageData">対象画像</param>
        /// <param name="property">パラメータ</param>
        internal FormBackRemove(ETImageData pImageData, ParamBackRemove property, double calibration, string calibrationUnit)
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

            if (TilingConfig.ApplicationIcon != null)
            {
                this.Icon = TilingConfig.ApplicationIcon;
            }

            int maxValue;
            if (pImageData != null)
            {
                // Reads the source's width, height, pixel format and palette so the destination
                // can be built to match.
                ImageData imgData = Utility.MarshalPtrToImageData(pImageData.SrcImage);

                // Source
                this._pSrcImageData = pImageData;
                ETColorPalette colorPalette = null;
                // A palette is copied only when the source has one, shown by a non-zero pointer;
                // otherwise the destination gets null.
                if (imgData.Palette != IntPtr.Zero)
                {
                    colorPalette = ETColorPalette.CreateFromVisColorPalette(imgData.Palette);
                }
                this._pDstImageData = new ETImageData((int)imgData.Width, (int)imgData.Height, imgData.PixelFormat, colorPalette);
                this._pDstImageData.DisplayRange = pImageData.DisplayRange;

                // Covers the whole image, e.g. a 640×480 source gives (0, 0, 640, 480).
                _roi = new Rectangle(0, 0, (int)imgData.Width, (int)imgData.Height);

                // Filling the destination with the source means the panel shows the unprocessed
                // image until OnLoad runs the first preview.
                JaldanixCommon.JaldanixCopyImageData(
                    _pSrcImageData.SrcImage,
                    _pDstImageData.SrcImage);
                _pDstImageData.UpdateImage();

                // The longer side is the largest object size the control allows, e.g. 640×480
                // allows up to 640 pixels.
                maxValue = Math.Max((int)imgData.Width, (int)imgData.Height);

            }
            else
            {
                // Without an image both image fields stay null, so UpdateImage and the source
                // toggle do nothing, and the two view check boxes are disabled.
                _pDstImageData = null;
                
                // 閲覧のみ情報がない場合テストモードで仮のサイズで確認する
                maxValue = 800;

                this.checkAutoSize.Enabled = false;
                this.checkSource.Enabled = false;
            }

            this.imagePanel.AutoZoom = AutoZoomType.Fit;
            // The panel is given IntPtr.Zero when there is no destination image.
            this.imagePanel.pImageData = _pDstImageData != null ? _pDstImageData.DisplayImage : IntPtr.Zero;
            this.imagePanel.UpdateImage();

            this._property = property;

            // Parameter setting
            if (_property.ColorType == 0)
            {
                // ColorType 0 leaves the box unticked. Any other value ticks it, and
                // buttonOK_Click later writes back 1, so e.g. 2 comes back as 1.
                this.checkColor.Checked = false;
            }
            else
            {
                this.checkColor.Checked = true;

            }




            // The size is handed over in pixels; the control shows it multiplied by calibration
            // and falls back to a middle value if it lies outside 1..maxValue.
            this.objectSizeControl.Initialize(calibration, calibrationUnit, maxValue, this._property.ObjectSize);

            ApplicationUIControlFont.SetApplicationFont(this);
            ApplicationScale.AutoFormScale(this);
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only the destination copy is released here; the source image belongs to the caller.
            if (this._pDstImageData != null)
            {
                this._pDstImageData.Dispose();
                this._pDstImageData = null;
            }

            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }


        /// <summary>
        /// パラメータ
        /// </summary>
        /// <returns>ダイアログで入力されたパラメータを含めた構造体</returns>
        public ParamBackRemove Property
        {
            get { return this._property; }
        }

        /// <summary>
        /// モニターを更新
        /// </summary>
        private void UpdateImage()
        {
            // Does nothing without a source image, as in the mode with no image.
            if (this._pSrcImageData != null)
            {
                int colorType = 0;
                if (this.checkColor.Checked)
                {
                    colorType = 1;
                }
                else
                {
                    colorType = 0;
                }

                this.Cursor = Cursors.WaitCursor;
                // Pixels, taken from the track bar, not the calibrated number shown in the numeric
                // box.
                int objectSize = this.objectSizeControl.Value;

                // Reads from the source and writes into the destination over the whole-image
                // region.
                int result = JaldanixProcessing.JaldanixBackRemove(
                    this._pSrcImageData.SrcImage,
                    this._pDstImageData.SrcImage,
                    objectSize,
                    colorType,
                    this._roi);

                this.Cursor = Cursors.Default;

                // The destination is re-rendered and the panel repainted only for a nonzero
                // result. While checkSource is ticked the panel still shows the source, and the
                // new result appears once the box is unticked.
                if (result != 0)
                {
                    this._pDstImageData.UpdateImage();
                    this.imagePanel.Invalidate();
                }
            }
        }

        #region イベント受付  
        /// <summary>
        /// ロードイベント
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad raises Load, so FormBackRemove_Load runs before the setup below.
            base.OnLoad(e);

            // ここにイベントの登録
            if (!UIDesignMode.IsDesignMode)
            {
                // Calling the handlers directly applies the initial check box states before any
                // handler is attached.
                this.checkAutoSize_CheckedChanged(this, EventArgs.Empty);
                this.checkSource_CheckedChanged(this, EventArgs.Empty);

                // First preview with the initial object size and color mode.
                this.UpdateImage();

                // Handlers are attached only now, so values set during construction, such as
                // Initialize moving the track bar, start no processing.
                this.checkAutoSize.CheckedChanged += new EventHandler(this.checkAutoSize_CheckedChanged);
                this.checkColor.CheckedChanged += new EventHandler(this.checkColor_CheckedChanged);
                this.checkSource.CheckedChanged += new EventHandler(this.checkSource_CheckedChanged);

                this.objectSizeControl.ValueChanged += new EventHandler(objectSizeControl_ValueChanged);
            }
        }

        private void FormBackRemove_Load(object sender, EventArgs e)
        {
            // Passes the current bounds to WindowPositioning, then scales MinimumSize by the
            // application scale and adjusts it for the non-client area.
            Rectangle bounds = this.Bounds;
            WindowPositioning.SetBounds(this, bounds);

            Size size = this.MinimumSize;
            size = ApplicationScale.ScaleControlSize(size);
            this.MinimumSize = ApplicationScale.AdjustNonClientSize(size);
        }

        /// <summary>
        /// 対象物イベント
        /// </summary>
        private void objectSizeControl_ValueChanged(object sender, EventArgs e)
        {
            UpdateImage();
        }

        /// <summary>
        ///　ソース表示/非表示
        /// </summary>
        private void checkSource_CheckedChanged(object sender, EventArgs e)
        {
            // Only the displayed image changes; no processing runs, and a null image leaves the
            // panel as it is.
            if (this.checkSource.Checked)
            {
                if (_pSrcImageData != null)
                {
                    this.imagePanel.pImageData = this._pSrcImageData.DisplayImage;
                    this.imagePanel.UpdateImage();
                }
            }
            else
            {
                if (this._pDstImageData != null)
                {
                    this.imagePanel.pImageData = this._pDstImageData.DisplayImage;
                    this.imagePanel.UpdateImage();
                }
            }

        }

        /// <summary>
        ///　画像自動調整
        /// </summary>
        private void checkAutoSize_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkAutoSize.Checked)
            {
                this.imagePanel.AutoZoom = AutoZoomType.Fit;
                this.imagePanel.Invalidate();
            }
            else
            {
                this.imagePanel.AutoZoom = AutoZoomType.Zoom;
                this.imagePanel.Invalidate();

            }
        }

        /// <summary>
        /// 処理色
        /// </summary>
        private void checkColor_CheckedChanged(object sender, EventArgs e)
        {
            UpdateImage();
        }

        /// <summary>
        /// Preview 
        /// </summary>
        private void buttonPreview_Click(object sender, EventArgs e)
        {
            UpdateImage();
        }

        /// <summary>
        /// OKボタンイベント
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // buttonOK has DialogResult OK, so the dialog closes after this handler. The size is
            // stored in pixels, and the color mode as 1 when ticked and 0 when not.
            this._property.ObjectSize = this.objectSizeControl.Value;
            if (this.checkColor.Checked)
            {
                this._property.ColorType = 1;
            }
            else
            {
                this._property.ColorType = 0;
            }
        }

        #endregion

    }
}
