/*
 * Implements a dialog that subtracts a background image from a source image and previews the
 * source, the background or the result in one image panel. The three images live in the fields
 * _pSrcImageData, _pBgImageData and _pDstImageData, and the form owns and disposes them. Any
 * change of image follows the same order. First the old image is disposed and a new one is loaded
 * through LoadImageFile. Then a fresh destination buffer is allocated when the file that changed
 * loads, DoProcessing runs the subtraction, and UpdatePreview shows the image picked by the radio
 * buttons. The low-pass filter dialog can also replace the background, and BackGroundImagePath
 * reports the background path last chosen.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MiraTo;
using MiraTo.Imaging;
using MiraTo.Imaging.Persister;
using eTiling.CustomControls;
using eTiling.Imaging;
using eTiling.Resources;
using System.IO;

namespace eTiling
{
    /// <summary>
    /// フォーム上のボタンのクリックで背景画像を差し引く処理。
    /// </summary>
    public class FormBackSubtraction : Form
    {
        private Button buttonOK;
        private MiraTo.Imaging.ImagePanel imagePanel;
        private GroupBox groupDisplay;
        private GroupBox groupFilePath;
        private TextBox textBase;
        private TextBox textSrc;
        private Label label1;
        private Label label2;
        private Button buttonSrcPath;
        private Button buttonBasePath;
        private CustomCheckBox checkAutoSize;
        private Button buttonLowPassFilter;
        private CustomRadioButton radioSource;
        private CustomRadioButton radioBackground;
        private CustomRadioButton radioDestination;
        private ControlAlignment controlAlignment1;
        private ControlAlignment controlAlignment2;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Source image; null when no file has loaded. The form disposes it.
        /// </summary>
        private ETImageData _pSrcImageData;
        private ETImageData _pBgImageData;
        /// <summary>
        /// Result buffer. It is allocated to the width, height, pixel format and palette of
        /// whichever image was loaded last: the background in the constructor and in
        /// buttonBasePath_Click, the source in buttonSrcPath_Click.
        /// </summary>
        private ETImageData _pDstImageData;
        /// <summary>
        /// Region passed to the subtraction, reset on each DoProcessing call to the full background
        /// size; a 640x480 background gives (0, 0, 640, 480).
        /// </summary>
        private Rectangle _roi;
        /// <summary>
        /// Background path reported by BackGroundImagePath. It can hold a path whose file is
        /// missing or failed to load.
        /// </summary>
        private string _strBgFilePath;

        /// <summary>
        /// イニシャライザ
        /// </summary>
        /// <param name="strSrcFilePath"></param>
        /// <param name="strBgFilePath"></param>
        public FormBackSubtraction(string strSrcFilePath, string strBgFilePath)
        {
            InitializeComponent();

            if (TilingConfig.ApplicationIcon != null)
            {
                this.Icon = TilingConfig.ApplicationIcon;
            }

            // The path is stored before the existence check, so BackGroundImagePath returns the
            // caller's value even when no background loads.
            _strBgFilePath = strBgFilePath;

            // A missing file leaves its text box empty and its image field null, and both later
            // steps then skip that image.
            if (System.IO.File.Exists(strSrcFilePath))
            {
                textSrc.Text = strSrcFilePath;
                _pSrcImageData = this.LoadImageFile(strSrcFilePath);
            }

            if (System.IO.File.Exists(strBgFilePath))
            {
                textBase.Text = strBgFilePath;
                _pBgImageData = this.LoadImageFile(strBgFilePath);
            }

            // The destination is created only when a background loaded, so DoProcessing does
            // nothing until both images and this buffer exist.
            if (_pBgImageData != null)
            {
                ImageData pb = Utility.MarshalPtrToImageData(_pBgImageData.SrcImage);
                ETColorPalette p = null;
                if (pb.Palette != System.IntPtr.Zero)
                {
                    p = ETColorPalette.CreateFromVisColorPalette(pb.Palette);
                }
                // The destination copies the background's dimensions and pixel format, and copies
                // its palette only when the native palette pointer is non-zero.
                _pDstImageData = new ETImageData((int)pb.Width, (int)pb.Height, pb.PixelFormat, p);
                _pDstImageData.DisplayRange = CommonProperties.DisplayRange;
            }

            //初期カーソル位置出力パスの最後
            textSrc.SelectionStart = textSrc.Text.Length;
            // textBase is focused after textSrc, so focus ends on the background path with its
            // caret at the end.
            textSrc.Focus();
            textSrc.ScrollToCaret();
            textBase.SelectionStart = textBase.Text.Length;
            textBase.Focus();
            textBase.ScrollToCaret();

            // The subtraction runs before the first preview, so the result view already holds data
            // when the dialog opens.
            this.DoProcessing();
            this.UpdatePreview();

            //フォントの設定
            ApplicationUIControlFont.SetApplicationFont(this);

            //解像度に基づいたサイズの調整
            ApplicationScale.AutoFormScale(this);
        }

        /// <summary>
        /// リソースのクリア
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The image buffers are released whatever the value of disposing, and each field is
            // set to null, so a second Dispose call skips them.
            if (_pSrcImageData != null)
            {
                _pSrcImageData.Dispose();
                _pSrcImageData = null;
            }
            if (_pBgImageData != null)
            {
                _pBgImageData.Dispose();
                _pBgImageData = null;
            }
            if (_pDstImageData != null)
            {
                _pDstImageData.Dispose();
                _pDstImageData = null;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// フォーム上に部品の配置を定義
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBackSubtraction));
            this.buttonOK = new System.Windows.Forms.Button();
            this.groupDisplay = new System.Windows.Forms.GroupBox();
            this.radioDestination = new eTiling.CustomControls.CustomRadioButton();
            this.radioBackground = new eTiling.CustomControls.CustomRadioButton();
            this.radioSource = new eTiling.CustomControls.CustomRadioButton();
            this.checkAutoSize = new eTiling.CustomControls.CustomCheckBox();
            this.groupFilePath = new System.Windows.Forms.GroupBox();
            this.buttonLowPassFilter = new System.Windows.Forms.Button();
            this.buttonBasePath = new System.Windows.Forms.Button();
            this.buttonSrcPath = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.textBase = new System.Windows.Forms.TextBox();
            this.textSrc = new System.Windows.Forms.TextBox();
            this.imagePanel = new MiraTo.Imaging.ImagePanel();
            this.controlAlignment1 = new eTiling.ControlAlignment();
            this.controlAlignment2 = new eTiling.ControlAlignment();
            this.groupDisplay.SuspendLayout();
            this.groupFilePath.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            // 
            // groupDisplay
            // 
            resources.ApplyResources(this.groupDisplay, "groupDisplay");
            this.groupDisplay.Controls.Add(this.radioDestination);
            this.groupDisplay.Controls.Add(this.radioBackground);
            this.groupDisplay.Controls.Add(this.radioSource);
            this.groupDisplay.Controls.Add(this.checkAutoSize);
            this.groupDisplay.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupDisplay.Name = "groupDisplay";
            this.groupDisplay.TabStop = false;
            // 
            // radioDestination
            // 
            resources.ApplyResources(this.radioDestination, "radioDestination");
            this.radioDestination.Name = "radioDestination";
            this.radioDestination.CheckedChanged += new System.EventHandler(this.radioDestination_CheckedChanged);
            // 
            // radioBackground
            // 
            this.radioBackground.Checked = true;
            resources.ApplyResources(this.radioBackground, "radioBackground");
            this.radioBackground.Name = "radioBackground";
            this.radioBackground.TabStop = true;
            this.radioBackground.CheckedChanged += new System.EventHandler(this.radioBackground_CheckedChanged);
            // 
            // radioSource
            // 
            resources.ApplyResources(this.radioSource, "radioSource");
            this.radioSource.Name = "radioSource";
            this.radioSource.CheckedChanged += new System.EventHandler(this.radioSource_CheckedChanged);
            // 
            // checkAutoSize
            // 
            this.checkAutoSize.Checked = true;
            this.checkAutoSize.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkAutoSize, "checkAutoSize");
            this.checkAutoSize.Name = "checkAutoSize";
            this.checkAutoSize.CheckedChanged += new System.EventHandler(this.checkAutoSize_CheckedChanged);
            // 
            // groupFilePath
            // 
            resources.ApplyResources(this.groupFilePath, "groupFilePath");
            this.groupFilePath.Controls.Add(this.buttonLowPassFilter);
            this.groupFilePath.Controls.Add(this.buttonBasePath);
            this.groupFilePath.Controls.Add(this.buttonSrcPath);
            this.groupFilePath.Controls.Add(this.label2);
            this.groupFilePath.Controls.Add(this.label1);
            this.groupFilePath.Controls.Add(this.textBase);
            this.groupFilePath.Controls.Add(this.textSrc);
            this.groupFilePath.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupFilePath.Name = "groupFilePath";
            this.groupFilePath.TabStop = false;
            // 
            // buttonLowPassFilter
            // 
            resources.ApplyResources(this.buttonLowPassFilter, "buttonLowPassFilter");
            this.buttonLowPassFilter.Name = "buttonLowPassFilter";
            this.buttonLowPassFilter.Click += new System.EventHandler(this.buttonLowPassFilter_Click);
            // 
            // buttonBasePath
            // 
            resources.ApplyResources(this.buttonBasePath, "buttonBasePath");
            this.buttonBasePath.Name = "buttonBasePath";
            this.buttonBasePath.Click += new System.EventHandler(this.buttonBasePath_Click);
            // 
            // buttonSrcPath
            // 
            resources.ApplyResources(this.buttonSrcPath, "buttonSrcPath");
            this.buttonSrcPath.Name = "buttonSrcPath";
            this.buttonSrcPath.Click += new System.EventHandler(this.buttonSrcPath_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBase
            // 
            resources.ApplyResources(this.textBase, "textBase");
            this.textBase.Name = "textBase";
            this.textBase.ReadOnly = true;
            // 
            // textSrc
            // 
            resources.ApplyResources(this.textSrc, "textSrc");
            this.textSrc.Name = "textSrc";
            this.textSrc.ReadOnly = true;
            // 
            // imagePanel
            // 
            resources.ApplyResources(this.imagePanel, "imagePanel");
            this.imagePanel.AutoZoom = 0;
            this.imagePanel.BackColor = System.Drawing.SystemColors.ControlDark;
            this.imagePanel.FrameColor = System.Drawing.Color.Red;
            this.imagePanel.GridLineHorizontalInterval = 100;
            this.imagePanel.GridLinesVisible = false;
            this.imagePanel.GridLineVerticalInterval = 100;
            this.imagePanel.HighSpeedDrawMode = false;
            this.imagePanel.Name = "imagePanel";
            this.imagePanel.OverlapRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.imagePanel.ResizeScale = 1;
            this.imagePanel.ROI = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.imagePanel.RoiColor = System.Drawing.Color.Orange;
            this.imagePanel.RoiWidth = 0;
            this.imagePanel.ScaleAppear = null;
            this.imagePanel.SourceImageCalibration = 1;
            this.imagePanel.VisibleFrame = false;
            this.imagePanel.VisibleScale = false;
            this.imagePanel.Zoom = 1;
            // 
            // controlAlignment1
            // 
            this.controlAlignment1.Align = eTiling.ControlAlign.VerticalCenter;
            this.controlAlignment1.Components = new System.ComponentModel.Component[] {
        this.textSrc,
        this.buttonSrcPath};
            this.controlAlignment1.Reference = this.label1;
            // 
            // controlAlignment2
            // 
            this.controlAlignment2.Align = eTiling.ControlAlign.VerticalCenter;
            this.controlAlignment2.Components = new System.ComponentModel.Component[] {
        this.textBase,
        this.buttonBasePath};
            this.controlAlignment2.Reference = this.label2;
            // 
            // FormBackSubtraction
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupFilePath);
            this.Controls.Add(this.groupDisplay);
            this.Controls.Add(this.imagePanel);
            this.MinimizeBox = false;
            this.Name = "FormBackSubtraction";
            this.Load += new System.EventHandler(this.FormBackSubtraction_Load);
            this.groupDisplay.ResumeLayout(false);
            this.groupFilePath.ResumeLayout(false);
            this.groupFilePath.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// 背景画像ファイルのパス
        /// </summary>
        public string BackGroundImagePath
        {
            // Returns the stored path, which buttonBasePath_Click and buttonLowPassFilter_Click
            // update.
            get { return _strBgFilePath; }
        }

        /// <summary>
        /// 差し引き処理
        /// </summary>
        private void DoProcessing()
        {
            // All three images must exist, and the call is skipped silently otherwise, so callers
            // can invoke it after any change without checking first.
            if (_pBgImageData != null && _pSrcImageData != null && _pDstImageData != null)
            {
                ImageData pb = Utility.MarshalPtrToImageData(_pBgImageData.SrcImage);
                // The ROI comes from the background image, not from the source or the destination.
                _roi = new Rectangle(0, 0, (int)pb.Width, (int)pb.Height);
                // The display image of the result is regenerated only when the native call returns
                // a non-zero value; a zero result leaves the previous display data in place.
                if (JaldanixProcessing.JaldanixBackGroundSubtraction(_pSrcImageData.SrcImage, _pBgImageData.SrcImage, _pDstImageData.SrcImage, _roi) != 0)
                {
                    _pDstImageData.UpdateImage();
                }
            }
        }

        /// <summary>
        /// 選択された画像に対する再描画処理
        /// </summary>
        private void UpdatePreview()
        {
            // The radio buttons are checked in the order source, background, otherwise result. An
            // image that is not loaded shows as an empty panel (IntPtr.Zero) rather than leaving a
            // stale picture.
            if (radioSource.Checked)
            {
                if (_pSrcImageData != null)
                {
                    imagePanel.pImageData = _pSrcImageData.DisplayImage;
                }
                else
                {
                    imagePanel.pImageData = System.IntPtr.Zero;
                }
            }
            else if (radioBackground.Checked)
            {
                if (_pBgImageData != null)
                {
                    imagePanel.pImageData = _pBgImageData.DisplayImage;
                }
                else
                {
                    imagePanel.pImageData = System.IntPtr.Zero;
                }
            }
            else
            {
                if (_pDstImageData != null)
                {
                    imagePanel.pImageData = _pDstImageData.DisplayImage;
                }
                else
                {
                    imagePanel.pImageData = System.IntPtr.Zero;
                }
            }

            imagePanel.UpdateImage();
            // Auto zoom is set to 1 after every refresh, whatever the state of checkAutoSize.
            imagePanel.AutoZoom = 1;
        }

        /// <summary>
        /// 自動サイズチェックを行ったときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkAutoSize_CheckedChanged(object sender, System.EventArgs e)
        {
            // Checked maps to AutoZoom 1 and unchecked to 0, and the panel is redrawn so the new
            // zoom mode shows at once.
            if (checkAutoSize.Checked)
            {
                imagePanel.AutoZoom = 1;
            }
            else
            {
                imagePanel.AutoZoom = 0;
            }
            imagePanel.UpdateImage();
        }

        /// <summary>
        /// ローパスフィルター処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonLowPassFilter_Click(object sender, System.EventArgs e)
        {

            // The filter dialog needs a loaded background to work on; without one the button does
            // nothing.
            if (_pBgImageData != null)
            {
                FormLowPassFilter form = new FormLowPassFilter(_pBgImageData, _strBgFilePath);
                if (form.ShowDialog() == DialogResult.OK)
                {
                    // The filtered result replaces the background only after OK in the filter
                    // dialog and Yes in the confirmation box.
                    if (ETMessageBox.Show(MessageResource.SetBackImage, MessageResource.SetBackImageCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        _strBgFilePath = form.BackGroundFilePath;
                        // The path comes from the filter dialog and may not exist. In that case
                        // the current background and its path text stay as they were, but
                        // _strBgFilePath already holds the new value.
                        if (File.Exists(_strBgFilePath))
                        {
                            if (_pBgImageData != null)
                            {
                                _pBgImageData.Dispose();
                                _pBgImageData = null;
                            }

                            textBase.Text = _strBgFilePath;
                            // The destination buffer is not reallocated here, so the new
                            // background is subtracted into the existing buffer.
                            _pBgImageData = this.LoadImageFile(_strBgFilePath);
                            if (_pBgImageData == null)
                            {
                                // On a failed load the form is left without a background image,
                                // and the preview is refreshed to drop the freed image.
                                this.UpdatePreview();
                                return;
                            }
                            this.DoProcessing();
                            this.UpdatePreview();
                        }
                    }
                }
                form.Dispose();
            }
        }

        /// <summary>
        /// 指定されたパスの画像を読み込む
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private ETImageData LoadImageFile(string file)
        {
            // Only floating-point TIFF files take the TIFF reader path. Other TIFFs and all other
            // formats fall through to the bitmap-handle loader.
            if (JaldanixImagePersister.GetFileTypeFromFileName(file) == JaldanixImageFileType.Tiff)
            {
                using (TiffImageData tif = new TiffImageData(file))
                {
                    if (tif.ImagePixelFormat == JaldanixPixelFormat.FloatingPoint)
                    {
                        try
                        {
                            // The raw pixel data is loaded, copied into a new ETImageData of the
                            // same size and format, and released in the finally block, even when
                            // the copy throws.
                            tif.LoadImageData();
                            IntPtr pTif = tif.ImageData;

                            ETImageData image = new ETImageData(tif.ImageWidth, tif.ImageHeight, tif.ImagePixelFormat);
                            image.DisplayRange = CommonProperties.DisplayRange;

                            JaldanixCommon.JaldanixCopyImageData(pTif, image.SrcImage);
                            // The display image is built from the copied data before the image is
                            // returned, so it can be previewed right away.
                            image.UpdateImage();

                            return image;
                        }
                        finally
                        {
                            tif.ReleaseImageData();
                        }
                    }
                }
            }

            // A zero handle means the file could not be read as a bitmap, and the method returns
            // null. The caller owns any returned image and must dispose it.
            IntPtr pSrcBmp = TilingUtility.LoadBitmapHandle(file);
            if (pSrcBmp != System.IntPtr.Zero)
            {
                ETImageData image = ETImageData.CreateFromDIB(pSrcBmp);
                image.DisplayRange = CommonProperties.DisplayRange;
                image.UpdateImage();

                return image;
            }
            return null;
        }

        /// <summary>
        /// 出力イメージ選択時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioDestination_CheckedChanged(object sender, System.EventArgs e)
        {
            // Each radio handler only refreshes the preview.
            this.UpdatePreview();
        }

        /// <summary>
        /// 原画像選択時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioSource_CheckedChanged(object sender, System.EventArgs e)
        {
            this.UpdatePreview();
        }

        /// <summary>
        /// 背景画像選択時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioBackground_CheckedChanged(object sender, System.EventArgs e)
        {
            this.UpdatePreview();
        }

        /// <summary>
        /// 原画像をファイルダイアログから指定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonSrcPath_Click(object sender, System.EventArgs e)
        {
            // ユーザーにファイルを開かせる
            OpenFileDialog openFileDialog = new OpenFileDialog();

            //ダイアログの内容設定
            openFileDialog.FileName = "";
            openFileDialog.Filter = MessageResource.ImageFilter;
            // FilterIndex is one-based and picks the fourth entry of the resource filter string as
            // the initial filter.
            openFileDialog.FilterIndex = 4;
            openFileDialog.Title = MessageResource.SelectOriginalImage;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                string path = openFileDialog.FileName;

                // The path is checked again after the dialog's own CheckFileExists, and nothing
                // changes when the file is gone.
                if (System.IO.File.Exists(path))
                {
                    // The old source is disposed before loading. If the load fails, the source
                    // stays null while the old result and background are kept.
                    if (_pSrcImageData != null)
                    {
                        _pSrcImageData.Dispose();
                        _pSrcImageData = null;
                    }


                    textSrc.Text = path;
                    _pSrcImageData = this.LoadImageFile(path);

                    if (_pSrcImageData != null)
                    {
                        // The result buffer is rebuilt from the new source's size, format and
                        // palette, and the subtraction is rerun before the preview.
                        if (_pDstImageData != null)
                        {
                            _pDstImageData.Dispose();
                            _pDstImageData = null;
                        }
                        ImageData pb = Utility.MarshalPtrToImageData(_pSrcImageData.SrcImage);
                        ETColorPalette p = null;
                        if (pb.Palette != System.IntPtr.Zero)
                        {
                            p = ETColorPalette.CreateFromVisColorPalette(pb.Palette);
                        }
                        _pDstImageData = new ETImageData((int)pb.Width, (int)pb.Height, pb.PixelFormat, p);
                        _pDstImageData.DisplayRange = CommonProperties.DisplayRange;
                        this.DoProcessing();
                    }

                    this.UpdatePreview();
                }
            }
        }

        /// <summary>
        /// 背景画像をFile Dialogから指定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonBasePath_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            //ダイアログの内容設定
            openFileDialog.FileName = "";
            openFileDialog.Filter = MessageResource.ImageFilter;
            openFileDialog.FilterIndex = 4;
            openFileDialog.Title = MessageResource.SelectBackImage;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                string path = openFileDialog.FileName;

                // The background path follows the same pattern as the source path, and
                // _strBgFilePath is updated even if the new file fails to load.
                if (System.IO.File.Exists(path))
                {
                    if (_pBgImageData != null)
                    {
                        _pBgImageData.Dispose();
                        _pBgImageData = null;
                    }

                    textBase.Text = path;
                    _strBgFilePath = path;
                    _pBgImageData = this.LoadImageFile(path);

                    if (_pBgImageData != null)
                    {
                        // The destination is reallocated to match the new background, the same
                        // shape that DoProcessing uses for its ROI.
                        if (_pDstImageData != null)
                        {
                            _pDstImageData.Dispose();
                            _pDstImageData = null;
                        }
                        ImageData pb = Utility.MarshalPtrToImageData(_pBgImageData.SrcImage);
                        ETColorPalette p = null;
                        if (pb.Palette != System.IntPtr.Zero)
                        {
                            p = ETColorPalette.CreateFromVisColorPalette(pb.Palette);
                        }
                        _pDstImageData = new ETImageData((int)pb.Width, (int)pb.Height, pb.PixelFormat, p);
                        _pDstImageData.DisplayRange = CommonProperties.DisplayRange;
                        this.DoProcessing();
                    }
                    this.UpdatePreview();
                }
            }
        }

        /// <summary>
        /// フォーム表示時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormBackSubtraction_Load(object sender, System.EventArgs e)
        {
            // The current bounds are passed to WindowPositioning.SetBounds, which may adjust the
            // window position.
            System.Drawing.Rectangle rect = this.Bounds;
            WindowPositioning.SetBounds(this, rect);

            Size size = this.MinimumSize;
            // The designer's minimum size is scaled for the display resolution first, then
            // adjusted for the non-client area (title bar and borders).
            size = ApplicationScale.ScaleControlSize(size);
            this.MinimumSize = ApplicationScale.AdjustNonClientSize(size);
        }
    }
}
