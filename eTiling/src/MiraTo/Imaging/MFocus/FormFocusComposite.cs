/*
 * Runs a dialog that shows a camera's live image beside a focus-composited image and builds that
 * composite in one of two modes: a continuous mode that feeds live frames into the composition on
 * each timer tick (or one frame per Space press), and a multi mode that captures one-shot frames
 * and composes them on a BackgroundWorker behind a modal progress form. The public constructor
 * runs the designer setup and then Initialize, which restores the mode from an INI profile, sizes
 * the image buffers from the camera, starts a composition session and starts live capture. The
 * form owns the live buffer, an optional separate one-shot buffer and the result buffer; the image
 * panels only hold pointers into their display images, so a panel pointer is cleared before the
 * buffer behind it is freed. UpdateControl recomputes control states from the shared flags after
 * each change, and Dispose writes the mode and window bounds back to the profile before freeing
 * the buffers.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.Management;

using eTiling;
using eTiling.FocusComposite;
using eTiling.Imaging;
using MiraTo;
using MiraTo.Camera;
using MiraTo.Imaging;
using MiraTo.Profile;

using eTiling.CustomControls;
using eTiling.Resources;

namespace MiraTo.Imaging.MFocus
{
    /// <summary>
    /// FocuseComposite用Formクラス。
    /// Constructorでコンストラクト→Initializeで初期化を行う
    /// </summary>
    public partial class FormFocusComposite : Form
    {
        private const string PROFILE_MFOCUSWRAP_INI = "ProfileMFocusWrap.ini";

        /// <summary>
        /// Continuous composition is possible only while this stays true; Initialize clears it when
        /// the one-shot frame differs from the live frame, and UpdateControl then disables
        /// radioKurutto and forces multi mode.
        /// </summary>
        private bool _bApplyKurutto = true;

        /// <summary>
        /// Selects the DPI-scaled branches of UpdateLayout; the constructor is the only place shown
        /// that assigns it, and it sets it to true.
        /// </summary>
        private bool scaleupped;

        /// <summary>
        /// Protected so that a caller must go through the public constructor, or call Initialize
        /// itself, before the form is usable.
        /// </summary>
        protected FormFocusComposite()
        {
            InitializeComponent();

            //UIの起動時サイズ補正
            scaleupped = true;
            eTiling.ApplicationUIControlFont.SetApplicationFont(this);
            ApplicationScale.AutoFormScale(this);
        }

        public FormFocusComposite(VcamHelperEx vcamHelper) : this()
        {
            Initialize(vcamHelper);
        }

        /// <summary>
        /// Order matters here: the composition object and profile must exist before the radio
        /// buttons are restored, and the radio states must be restored before
        /// InitializeFocusComposition reads them.
        /// </summary>
        protected void Initialize(VcamHelperEx vcamHelper)
        {
            _focusComposition = new VsfFocusComposition();

            // カメラ、顕微鏡タイプの設定
            // Profile名は設定ファイル検索のエラーを防ぐため、special nameを使用
            string profilename = ApplicationSetting.CombineAppDataFolder(PROFILE_MFOCUSWRAP_INI);
            _profile = new Ini(profilename);

            // マルチ継続したか確認
            int multi = _profile.GetValue("MFocus", "Multi", 0);
            // From here on a change on radioKurutto also runs radioCompositionType_CheckedChanged,
            // alongside the handler that InitializeComponent attached to radioMulti.
            radioKurutto.CheckedChanged -= new EventHandler(this.radioCompositionType_CheckedChanged);
            if (multi == 1)
            {
                radioMulti.Checked = true;
            }
            else
            {
                radioKurutto.Checked = true;
            }
            radioKurutto.CheckedChanged += new EventHandler(this.radioCompositionType_CheckedChanged);
           
            // 顕微鏡タイプを設定
            radioMicrosopeStd.CheckedChanged -= new EventHandler(this.radioMicroscope_CheckedChanged);
            // The microscope handler is detached around this block, so copying the static
            // MicroscopeType into the radio buttons neither writes it back nor restarts the
            // composition.
            if (VsfFocusComposition.MicroscopeType == VsfFocusComposition.MicroscopeTypes.Standard)
            {
                // Standard

                radioMicrosopeStd.Checked = true;
            }
            else
            {
                // Substance

                radioMicroscopeSubstance.Checked = true;
            }
            radioMicrosopeStd.CheckedChanged += new EventHandler(this.radioMicroscope_CheckedChanged);
            
            _stringManager = new eTiling.StringManager();

            _preveiwMode = enumPreviewMode.PreviewBoth;

            _vcamHelper = vcamHelper;

            int width, height, bits;
            JaldanixPixelFormat pixelFormat;

            // The live frame size and pixel format decide the size of the live buffer that every
            // tick captures into.
            _vcamHelper.GetFrameSize(out width, out height, out bits, out pixelFormat);

            _pLiveImageData = new eTiling.Imaging.ETImageData(width, height, pixelFormat);
            // 現在の表示範囲を設定
            _pLiveImageData.DisplayRange = displayRange;
            // 露光時間の問題で、Liveサイズとワンショットサイズが異なる場合あり、
            // その際はスケーリングかける必要あり
            int shotW, shotH, shotBits;
            JaldanixPixelFormat shotPixel;

            _vcamHelper.CamGetOneShotSize(out shotW, out shotH, out shotBits, out shotPixel);

            // Example: a 1920x1080 live frame and a 1920x1080 one-shot frame with the same bits
            // and format share one buffer; any difference, or live capture being unavailable,
            // gives the one-shot frame its own buffer and turns off continuous mode.
            if (_vcamHelper.LiveEnabled && width == shotW && height == shotH && bits == shotBits && pixelFormat == shotPixel)        // ２つの画像サイズ、画素数が同じだったら、ワンショットのための画像メモリを使わない
            {
                // The two fields now refer to the same object, which is why Dispose compares them
                // before freeing the one-shot buffer.
                _pOneShortImageData = _pLiveImageData;
            }
            else
            {
                _pOneShortImageData = new eTiling.Imaging.ETImageData(shotW, shotH, shotPixel);
                // 現在の表示範囲を設定
                _pOneShortImageData.DisplayRange = displayRange;

                _bApplyKurutto = false;
            }

            // Starts the session that matches the mode and microscope type just restored.
            InitializeFocusComposition();
           
            _bKuruttoCompositioning = false;
            _bResultExist = false;

            _nCaptureNum = 0;
            textCaptureNum.Text = _nCaptureNum.ToString();

            // Runs before live capture starts, so a camera without a matching one-shot size is
            // forced into multi mode before the first tick.
            UpdateControl();
            // 30 ms between the end of one tick and the start of the next, because each tick stops
            // and restarts the timer.
            timerLive.Interval = 30;
            StartLive();

            imagePanelFocus.AutoZoom = AutoZoomType.Auto;
            imagePanelLive.AutoZoom = AutoZoomType.Auto;

            // The panel draws straight from the live buffer's display image, so every UpdateImage
            // on that buffer shows up after an Invalidate with no new pointer assignment.
            imagePanelLive.pImageData = _pLiveImageData.DisplayImage;
            imagePanelLive.UpdateImage();

            // One progress form is created here and reused for every multi composition; its Shown
            // event is what starts the background worker.
            _formProgress = new FormProgress();
            _formProgress.MessageText = "Processing focus composition ...";
            _formProgress.Text = "Processing...";
            _formProgress.Shown += new System.EventHandler(this._formProgress_Shown);
        }

        protected override void Dispose(bool disposing)
        {
            // shown is set only at the end of OnLoad, so bounds are saved only for a form that was
            // actually loaded outside design mode.
            if (shown)
            {
                var boundsSetting = new FormBoundsSetting();
                boundsSetting.SetValueBy(this);
                boundsSetting.WriteProfile(_profile);
            }

            int continuous = 0;
            if (_bKuruttoCompositioning)
            {
                continuous = 1;
            }
            // Continuous records whether continuous composition was running at close; Multi
            // records the mode and is what Initialize reads back on the next open.
            _profile.SetValue("MFocus", "Continuous", continuous);
            int multi = 0;
            if (radioMulti.Checked)
            {
                multi = 1;
            }
            _profile.SetValue("MFocus", "Multi", multi);

            _focusComposition.Dispose();
            
            // The live panel lets go of the display image before the buffer that owns it is
            // disposed below.
            imagePanelLive.pImageData = IntPtr.Zero;

			// When the one-shot buffer is the live buffer, it is freed once, through
			// _pLiveImageData.
			if (_pOneShortImageData != _pLiveImageData)
			{
				_pOneShortImageData.Dispose();
				_pOneShortImageData = null;
			}

			if (_pLiveImageData != null)
			{
				_pLiveImageData.Dispose();
				_pLiveImageData = null;
			}

			if (_pFocusImageData != null)
			{
				_pFocusImageData.Dispose();
				_pFocusImageData = null;
			}

            if (_formProgress != null)
            {
                _formProgress.Dispose();
                _formProgress = null;
            }

			if(disposing && components != null)
			{
				components.Dispose();
			}
            base.Dispose( disposing );
        }

        public Size FocusImageSize
        {
            get
            {
                // Reads the size from the result buffer, so it needs a composite to exist;
                // _pFocusImageData is null until the first result is made.
                ImageData image = Utility.MarshalPtrToImageData(_pFocusImageData.SrcImage);
                return new Size((int)image.Width, (int)image.Height);
            }
        }

        // 表示範囲属性
        private VsRange displayRange = new VsRange(0, 65535);
        /// <summary>
        /// The setter pushes the new range into every buffer that exists now; buffers made later
        /// copy displayRange when they are created, so all images keep one range.
        /// </summary>
        public VsRange DisplayRange
        {
            get { return displayRange; }
            set 
            { 
                displayRange = value;
                if(_pLiveImageData != null)
                {
                    _pLiveImageData.DisplayRange = displayRange;
                }
                if(_pOneShortImageData != null)
                {
                    _pOneShortImageData.DisplayRange = displayRange;
                }
                if (_pFocusImageData != null)
                {
                    _pFocusImageData.DisplayRange = displayRange;
                }
            }
        }

        //コンポジット画像データ取得メソッド
        public void GetFocusImage(IntPtr pImageData)
        {
            // Copies the result into a buffer the caller supplies; like FocusImageSize it needs
            // _pFocusImageData to be non-null.
            JaldanixCommon.JaldanixCopyImageData(_pFocusImageData.SrcImage, pImageData);
        }

        /// <summary>
        /// Called after every change of mode, microscope type or parameters, after Clear and after
        /// a finished multi composition, so the session always matches the current radio buttons.
        /// </summary>
        private void InitializeFocusComposition()
        {
            VsfFocusComposition.MicroscopeTypes type;
            type = (radioMicrosopeStd.Checked) ? VsfFocusComposition.MicroscopeTypes.Standard : VsfFocusComposition.MicroscopeTypes.Substance; 
            if (radioKurutto.Checked)
            {
                _focusComposition.StartKuruttoFocusComposition(type);
            }
            else
            {
                _focusComposition.StartFocusComposition(type, false);
            }
        }

        /// <summary>
        /// Derives all control states from the flags; call it after any change to _bApplyKurutto,
        /// _bKuruttoCompositioning, _nCaptureNum, _bResultExist or the composition's
        /// initialization.
        /// </summary>
        private void UpdateControl()
        {
            // The radioKurutto.Enabled check makes this switch run only once; the handler is
            // detached so forcing multi mode does not restart the session through radioMulti.
            if (_bApplyKurutto == false && radioKurutto.Enabled)
            {
                radioKurutto.Enabled = false;
                radioMulti.Enabled = true;

                radioMulti.CheckedChanged -= new EventHandler(this.radioCompositionType_CheckedChanged);
                radioMulti.Checked = true;
                radioMulti.CheckedChanged += new EventHandler(this.radioCompositionType_CheckedChanged);
            }

            // While the composition reports it is not initialized, only the checked microscope
            // radio stays enabled, so the type can't be switched and parameters can't be set.
            if (_focusComposition.IsInitialized == false)
            {
                radioMicroscopeSubstance.Enabled = radioMicroscopeSubstance.Checked;
                radioMicrosopeStd.Enabled = radioMicrosopeStd.Checked;
                buttonSetting.Enabled = false;
            }
            else
            {
                radioMicroscopeSubstance.Enabled = true;
                radioMicrosopeStd.Enabled = true;
                buttonSetting.Enabled = true;
            }

            buttonStart.Enabled = !_bKuruttoCompositioning;
            buttonStop.Enabled = _bKuruttoCompositioning;

            // Composing needs at least one captured shot, and OK needs a result.
            buttonMultiComposition.Enabled = (_nCaptureNum > 0);
            buttonOK.Enabled = _bResultExist;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // In the designer the profile and helpers from Initialize do not exist, so bounds
            // restoration is skipped.
            if (UIDesignMode.IsDesignMode) return;

            // フォームの位置とサイズをiniファイルより復元する
            SetFormBouds();
            var size = this.MinimumSize;
            size = ApplicationScale.ScaleControlSize(size);
            // The minimum size is scaled like the rest of the UI and then adjusted for the
            // non-client frame.
            this.MinimumSize = ApplicationScale.AdjustNonClientSize(size);
            shown = true;
        }

        /// <summary>
        /// Tries the saved state in order: maximized on the screen containing the saved center,
        /// then the saved bounds if they stay on screen; anything else falls through to the default
        /// rectangle.
        /// </summary>
        void SetFormBouds()
        {
            FormBoundsSetting formSetting = new FormBoundsSetting();
            formSetting.ReadProfile(_profile);

            if (formSetting.WindowState == FormWindowState.Maximized)
            {
                Screen maxScreen = Screen.FromPoint(formSetting.Center);
                if (maxScreen != null)
                {
                    Bounds = maxScreen.WorkingArea;
                    WindowState = FormWindowState.Maximized;
                    return;
                }
            }
            else if (!formSetting.IsDefault)
            {
                Bounds = new Rectangle(formSetting.Location, formSetting.Size);

                if (!WindowPositioning.OutOfScreen(this))
                {
                    return;
                }
            }

            // setting is default value or failed to get setting
            Rectangle defaultBounds = new Rectangle(10, 10, 1000, 728);
            // Fallback when the profile holds defaults, the saved bounds lie off screen, or no
            // screen was found for a maximized window.
            WindowPositioning.SetBoundsOnOwerScreen(this, defaultBounds);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            UpdateLayout();
        }

        /// <summary>
        /// Space and Return are handled here and return true, so they never reach the focused
        /// control or the default dialog-key handling.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
			if (keyData == System.Windows.Forms.Keys.Space)
			{
				// In continuous mode Space adds a single frame only while continuous composition
				// is stopped; in multi mode it captures a shot through the same path as the
				// button.
				if (radioKurutto.Checked)
				{
					if (_bKuruttoCompositioning == false)
					{
						AddKuruttoFocusCompositionImage();
					}
				}
				else
				{
					buttonMultiCapture_Click(null, null);
				}

                return true;
			}
            else if (keyData == System.Windows.Forms.Keys.Return)
            {
                // Return composes only in multi mode but is consumed in both modes.
                if (radioMulti.Checked)
                {
                    buttonMultiComposition_Click(null, null);
                }
                return true;
            }
            else
            {
                return base.ProcessDialogKey(keyData);
            }
        }

        private void StartLive()
        {
            _vcamHelper.StartLive();
            timerLive.Start();
        }

        private void StopLive()
        {
            _vcamHelper.StopLive();
            timerLive.Stop();
        }

        private void ultraButtonOK_Click(object sender, EventArgs e)
        {
            // Live capture is stopped before deciding, and restarted if the dialog has to stay
            // open.
            StopLive();
            if (_pFocusImageData == null)
            {
                ETMessageBox.Show(MessageResource.StringFocusImageIsNotCreated, MessageResource.StringMessageTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                StartLive();
                // None keeps the dialog open after this click.
                DialogResult = System.Windows.Forms.DialogResult.None;        // 親ダイアログを閉じない
            }
            else
            {
                if (timerLive != null)
                {
                    // The timer is disposed and cleared before the dialog closes with OK.
                    timerLive.Dispose();
                    timerLive = null;
                }

                DialogResult = System.Windows.Forms.DialogResult.OK;        // 親ダイアログを閉じる
            }
        }

        private void radioCompositionType_CheckedChanged(object sender, EventArgs e)
        {
            // Any mode change starts a new session and discards the capture count and the
            // continuous flag; an earlier result stays shown and still enables OK.
            InitializeFocusComposition();
            
            _bKuruttoCompositioning = false;
            _nCaptureNum = 0;
            textCaptureNum.Text = _nCaptureNum.ToString();

            UpdateControl();
        }

        private void radioMicroscope_CheckedChanged(object sender, EventArgs e)
        {
            // MicroscopeType is set through the class, not this instance, so the chosen type is
            // what the next Initialize copies into the radio buttons.
            VsfFocusComposition.MicroscopeType = (radioMicrosopeStd.Checked) ? VsfFocusComposition.MicroscopeTypes.Standard : VsfFocusComposition.MicroscopeTypes.Substance;
            InitializeFocusComposition();
        }

        private VsfFocusComposition _focusComposition;

        private enumPreviewMode _preveiwMode;
        private VcamHelperEx _vcamHelper;

        private ETImageData _pLiveImageData;
        /// <summary>
        /// Either a separate buffer sized for one-shot frames or the same object as
        /// _pLiveImageData; see Initialize.
        /// </summary>
        private ETImageData _pOneShortImageData;

        /// <summary>
        /// Null until a composite is made; replaced, not reused, each time a new result arrives,
        /// since the result size can change.
        /// </summary>
        private ETImageData _pFocusImageData;
        private MiraTo.Profile.Profile _profile;

        private int _nCaptureNum;       // 取り込んだ画像ファイルの枚数

        private FormProgress _formProgress;

        StringManager _stringManager;

        /// <summary>
        /// True while a displayed composite can be returned; it enables OK.
        /// </summary>
        bool _bResultExist;

        /// <summary>
        /// True between Start and Stop in continuous mode; while true each tick adds a live frame
        /// to the composition.
        /// </summary>
        bool _bKuruttoCompositioning;

        //管理フラグ
        private bool shown = false;

        /// <summary>
        /// Runs on the UI thread; stopping the timer first means the next wait begins only after
        /// this frame's capture and composition finish.
        /// </summary>
        private void timerLive_Tick(object sender, System.EventArgs e)
        {
            timerLive.Stop();

            if (_bApplyKurutto == false)
            {
                // A return of 1 means a frame was captured into the live buffer, and only then is
                // the display refreshed.
                if (_vcamHelper.CamCapture(_pLiveImageData.SrcImage) == 1)
                {
                    _pLiveImageData.UpdateImage();
                    imagePanelLive.Invalidate();        //再描画
                }
            }
            else
            {
                if (_vcamHelper.CamCapture(_pLiveImageData.SrcImage) == 1)
                {
                    _pLiveImageData.UpdateImage();
                    imagePanelLive.Invalidate();        //再描画
                }

                if (_bKuruttoCompositioning)
                {
                    if (_pFocusImageData != null)
                    {
                        // The focus panel drops its pointer before the old result buffer is freed.
                        imagePanelFocus.pImageData = IntPtr.Zero;
                        _pFocusImageData.Dispose();
                        _pFocusImageData = null;
                    }

                    // Adds the live buffer's current content on every continuous tick, whether or
                    // not this tick's capture returned 1.
                    _focusComposition.AddImage(_pLiveImageData.SrcImage);

                    {
                        int w, h;
                        JaldanixPixelFormat pixFmt;
                        // Result info is read first so the new buffer matches the composite's
                        // current size and format; with no result yet, the focus panel stays empty
                        // for this tick.
                        if (_focusComposition.GetResultImageInfo(out w, out h, out pixFmt))
                        {
                            _pFocusImageData = new eTiling.Imaging.ETImageData(w, h, pixFmt);
                            // 現在の表示範囲を設定
                            _pFocusImageData.DisplayRange = displayRange;
                            _focusComposition.GetResultImage(_pFocusImageData.SrcImage);
                            _bResultExist = true;
                            UpdateControl();

                            _pFocusImageData.UpdateImage();

                            imagePanelFocus.pImageData = _pFocusImageData.DisplayImage;
                            imagePanelFocus.UpdateImage();

                            imagePanelFocus.Invalidate();
                        }
                    }
                }
            }

            timerLive.Start();
        }

        // 表示モード フォーム内の２つの画像をそれぞれどのようにプレビューするか
        private enum enumPreviewMode
        {
            PreviewBoth,							// 両方とも画像表示（原画像とフォーカス合成画像）
            PreviewLive,							// 原画像表示
            PreviewFocus,							// フォーカス合成画像表示
        }

        private void buttonBoth_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _preveiwMode = enumPreviewMode.PreviewBoth;
           
            UpdateLayout();
        }

        private void buttonLive_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _preveiwMode = enumPreviewMode.PreviewLive;

            UpdateLayout();
        }

        private void buttonFocus_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _preveiwMode = enumPreviewMode.PreviewFocus;

            UpdateLayout();
        }

        /// <summary>
        /// Chooses panel visibility and widths from _preveiwMode; it also runs on every resize so
        /// widths follow the container.
        /// </summary>
        private void UpdateLayout()
        {
            if (_preveiwMode == enumPreviewMode.PreviewBoth)
            {
                imagePanelLive.Visible = true;
                labelLive.Visible = true;
                imagePanelFocus.Visible = true;
                labelFocus.Visible = true;
                if (scaleupped)
                {
                    // Example without scaling: a 1000-pixel container gives (1000 - 20) / 2 = 490
                    // pixels per panel, with the focus panel and its label 5 pixels right of the
                    // live panel and 8 pixels from the top.
                    int space = (panelContainer.Width - ApplicationScale.ScaleControlSize(20))/ 2;
                    imagePanelLive.Width = space;
                    imagePanelFocus.Width = space;
                    int location = ApplicationScale.ScaleControlSize(8);
                    int labelspace = ApplicationScale.ScaleControlSize(5);
                    imagePanelFocus.Location = new Point(imagePanelLive.Location.X + imagePanelLive.Width + labelspace, location);
                    labelFocus.Location = new Point(imagePanelLive.Location.X + imagePanelLive.Width + labelspace, location);
                }
                else
                {
                    imagePanelLive.Width = (panelContainer.Width - 20)/ 2;
                    imagePanelFocus.Width = (panelContainer.Width - 20)/ 2;
                    imagePanelFocus.Location = new Point(imagePanelLive.Location.X + imagePanelLive.Width + 5, 8);
                    labelFocus.Location = new Point(imagePanelLive.Location.X + imagePanelLive.Width + 5, 8);
                }
            }
            else
            {
                if (_preveiwMode == enumPreviewMode.PreviewFocus)
                {
                    imagePanelFocus.Visible = true;
                    labelFocus.Visible = true;
                    imagePanelLive.Visible = false;
                    labelLive.Visible = false;
                    if (scaleupped)
                    {
                        // One panel fills the container minus 8 pixels of margin on each side,
                        // scaled when scaleupped is set.
                        imagePanelFocus.Width = (panelContainer.Width - ApplicationScale.ScaleControlSize(16));
                        int location = ApplicationScale.ScaleControlSize(8);
                        imagePanelFocus.Location = new Point(location, location);
                        labelFocus.Location = new Point(location, location);
                    }
                    else
                    {
                        imagePanelFocus.Width = (panelContainer.Width - 16);
                        imagePanelFocus.Location = new Point(8, 8);
                        labelFocus.Location = new Point(8, 8);
                    }
                }
                else if (_preveiwMode == enumPreviewMode.PreviewLive)
                {
                    imagePanelFocus.Visible = false;
                    labelFocus.Visible = false;
                    imagePanelLive.Visible = true;
                    labelLive.Visible = true;
                    if (scaleupped)
                    {
                        // Only the width changes here; the live panel keeps its location.
                        imagePanelLive.Width = (panelContainer.Width - ApplicationScale.ScaleControlSize(16));
                    }
                    else
                    {
                        imagePanelLive.Width = (panelContainer.Width - 16);
                    }
                }
            }
        }

        private void checkZoomAuto_CheckedChanged(object sender, System.EventArgs e)
        {
            // Both panels always share one zoom mode so their images stay comparable.
            if (checkZoomAuto.Checked)
            {
                imagePanelFocus.AutoZoom = AutoZoomType.Auto;
                imagePanelLive.AutoZoom = AutoZoomType.Auto;
            }
            else
            {
                imagePanelFocus.AutoZoom = AutoZoomType.Off;
                imagePanelLive.AutoZoom = AutoZoomType.Off;
            }

            imagePanelFocus.Invalidate();
            imagePanelLive.Invalidate();
        }

        private void imagePanelLive_OnScroll(Object sender, EventArgs e)
        {
            // Keeps the two panels scrolled together; the position read is negated before being
            // assigned, so a read of (-120, -40) is set on the other panel as (120, 40).
            imagePanelFocus.AutoScrollPosition = new Point(-imagePanelLive.AutoScrollPosition.X, -imagePanelLive.AutoScrollPosition.Y);
        }

        private void imagePanelFocus_OnScroll(Object sender, EventArgs e)
        {
            imagePanelLive.AutoScrollPosition = new Point(-imagePanelFocus.AutoScrollPosition.X, -imagePanelFocus.AutoScrollPosition.Y);
        }

        private void buttonStart_Click(object sender, System.EventArgs e)
        {
            // Only the flag changes; the timer tick does the adding while it is true.
            _bKuruttoCompositioning = true;

            UpdateControl();
        }

        private void buttonStop_Click(object sender, System.EventArgs e)
        {
            _bKuruttoCompositioning = false;

            UpdateControl();
        }

        private void ultraButtonClear_Click(object sender, System.EventArgs e)
        {
            string message = MessageResource.StringClearImage;
            string title = MessageResource.StringMessageTitle;

            // Nothing is cleared unless the user confirms.
            if (ETMessageBox.Show(message, title, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
            {
                return;
            }

            // The timer is stopped so no tick adds a frame while the session is being restarted.
            timerLive.Stop();

            InitializeFocusComposition();

            imagePanelFocus.pImageData = IntPtr.Zero;
            imagePanelFocus.UpdateImage();
            _bResultExist = false;
            UpdateControl();

            timerLive.Start();
        }

        /// <summary>
        /// Adds exactly one live frame in continuous mode, through the Space key, following the
        /// same release, add, fetch and show steps as a continuous tick.
        /// </summary>
        private void AddKuruttoFocusCompositionImage()
        {
            timerLive.Stop();

            imagePanelFocus.pImageData = IntPtr.Zero;

            if (_pFocusImageData != null)
            {
                _pFocusImageData.Dispose();
                _pFocusImageData = null;
            }

            // Captures fresh into the live buffer before adding it, and adds the buffer whether or
            // not this capture succeeded.
            _vcamHelper.CamCapture(_pLiveImageData.SrcImage);

            _focusComposition.AddImage(_pLiveImageData.SrcImage);

            {
                int w, h;
                JaldanixPixelFormat pixFmt;
                if (_focusComposition.GetResultImageInfo(out w, out h, out pixFmt))
                {
                    _pFocusImageData = new ETImageData(w, h, pixFmt); 
                    // 現在の表示範囲を設定
                    _pFocusImageData.DisplayRange = displayRange;
                    _focusComposition.GetResultImage(_pFocusImageData.SrcImage);
                    _bResultExist = true;
                    UpdateControl();

                    _pFocusImageData.UpdateImage();

                    imagePanelFocus.pImageData = _pFocusImageData.DisplayImage;
                    imagePanelFocus.UpdateImage();
                }
            }

            timerLive.Start();
        }

        private void buttonSetting_Click(object sender, System.EventArgs e)
        {
            // Static call, then a new session so the composition starts again after the parameter
            // step.
            VsfFocusComposition.StartParameterSetting(false);
            InitializeFocusComposition();
        }

        private void buttonMultiCapture_Click(object sender, System.EventArgs e)
        {
            // Space calls this method directly, so the button's Enabled state, which in WinForms
            // also reads false when a parent is disabled, is checked here instead of relying on
            // the click.
            if (buttonMultiCapture.Enabled == false)        // disable状態なので動作時も取込禁止する
            {
                return;
            }

            // The first shot of a new batch removes a composite left on screen from the last run.
            if (_nCaptureNum == 0)
            {
                if (_bResultExist)      // 最後の実行の結果が残っていて、かつ新規に始める時
                {
                    imagePanelFocus.pImageData = IntPtr.Zero;
                    imagePanelFocus.UpdateImage();
                }
            }
            
            // OK stays disabled from the first shot of a batch until that batch is composed.
            _bResultExist = false;

            timerLive.Stop();
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                _vcamHelper.CamCaptureOneShot(_pOneShortImageData.SrcImage);
                // When the composition uses temporary files, each shot is checked against the free
                // space the temp folder needs for one more frame of this size and format.
                if (_focusComposition.IsCreatedTempFile)
                {
                    long tempFileSize = _focusComposition.GetTempFileSize(_pOneShortImageData.SrcImagePixelFormat, _pOneShortImageData.ImageWidth, _pOneShortImageData.ImageHeight);
                    try
                    {
                        DiskFreeSpaceChecker.Check(_focusComposition.TempFolder, tempFileSize);
                    }
                    catch(DiskFreeSpaceException ex)
                    {
                        ETMessageBox.Show(this, ex.Message, eTiling.Resources.MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // Returning inside try still runs finally, which restores the cursor and
                        // restarts the timer.
                        return;
                    }
                }
                
                // The count grows only when the composition accepts the shot, and that count is
                // what enables the Compose button.
                if (_focusComposition.AddImage(_pOneShortImageData.SrcImage, 0.0))
                {
                    _nCaptureNum++;
                    textCaptureNum.Text = _nCaptureNum.ToString();
                }

            }
            finally
            {
                // Runs even if capturing throws, so the UI is never left with a wait cursor and a
                // stopped live view.
                UpdateControl();
                this.Cursor = System.Windows.Forms.Cursors.Default;
                timerLive.Start();
            }
        }

        private void buttonMultiComposition_Click(object sender, System.EventArgs e)
        {
            // Return reaches this method directly, so an empty batch is rejected here.
            if (_nCaptureNum == 0)
            {
                return;
            }
            // Disabled for the whole composition so a second compose cannot start while the worker
            // runs.
            buttonMultiComposition.Enabled = false;
            timerLive.Stop();
            // The panel lets go of the shown result here, on the UI thread, before the worker
            // frees it.
            imagePanelFocus.pImageData = IntPtr.Zero;

            // ShowDialog blocks until the progress form is closed; its Shown event starts the
            // worker, and the completion handler closes it, so the worker never starts before the
            // dialog is visible.
            _formProgress.ShowDialog();
        }

        /// <summary>
        /// Starting the worker from Shown rather than before ShowDialog ensures the progress window
        /// exists when the completion handler calls Close on it.
        /// </summary>
        void _formProgress_Shown(object sender, EventArgs e)
        {
            backgroundWorker.RunWorkerAsync();
        }

        #region BackgroundWorker関連
        private BackgroundWorker backgroundWorker;

        /// <summary>
        /// Runs on a worker thread. On any early return e.Result stays null and _pFocusImageData
        /// may still be null or the previous result, which the completion handler then doesn't show.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Composing the added shots is the step that can fail; a false result leaves e.Result
            // null.
            if (! _focusComposition.MakeResultImage())
            {
                return;
            }

            {
                int w, h;
                JaldanixPixelFormat pixFmt;
                if (!_focusComposition.GetResultImageInfo(out w, out h, out pixFmt))
                {
                    return;
                }

                // The compose click has already cleared the panel pointer on the UI thread, so the
                // panel never holds the display buffer of the result freed here.
                if (_pFocusImageData != null)
                {
                    _pFocusImageData.Dispose();
                    _pFocusImageData = null;
                }

                // Allocated on the worker thread to the size and format the composition reports
                // for its result.
                _pFocusImageData = new ETImageData(w, h, pixFmt);
                // 現在の表示範囲を設定
                _pFocusImageData.DisplayRange = displayRange;
                _focusComposition.GetResultImage(_pFocusImageData.SrcImage);

                _pFocusImageData.UpdateImage();
                // Set on the worker thread and read by UpdateControl in the completion handler,
                // which runs after DoWork returns.
                _bResultExist = true;
            }
            // The only success signal the completion handler checks.
            e.Result = (true);
        }

        private void backgroundWoker_RunWokerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A composition that gave no result (DoWork returned early or threw) shows no image,
            // says so and keeps the captured shots, so composing can be tried again.
            if (e.Error != null || e.Result == null)
            {
                _formProgress.Close();
                timerLive.Start();
                UpdateControl();
                ETMessageBox.Show(this, MessageResource.StringFocusImageIsNotCreated, MessageResource.StringMessageTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The new result is shown only after DoWork succeeded, so the panel never points at a
            // buffer that is still being filled.
            imagePanelFocus.pImageData = _pFocusImageData.DisplayImage;
            imagePanelFocus.UpdateImage();

            // A new session for the next batch; the shots just composed are given up only on
            // success, while the failure branch keeps them.
            InitializeFocusComposition();

            _formProgress.Close();
            timerLive.Start();

            _nCaptureNum = 0;
            textCaptureNum.Text = _nCaptureNum.ToString();

            // With the count now zero Compose is disabled, and OK is enabled by the result flag
            // set in DoWork.
            UpdateControl();

            return;
        }
        #endregion
    }
}
