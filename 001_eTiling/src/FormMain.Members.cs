using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using eTiling.Calibration;
using eTiling.CaptureFileNames;
using eTiling.CircuitAnalysisSystem;
using eTiling.Core.ImageProvider;
using eTiling.CustomControls;
using eTiling.FileSelector;
using eTiling.Microscope;
using eTiling.ProjectFile;
using eTiling.Resources;
using MiraTo;
using MiraTo.Camera;
using MiraTo.Imaging;
using MiraTo.Profile;

namespace eTiling
{
    /// <summary>
    /// Called by AsyncLoadFiles after each file is loaded; false stops the loading.
    /// </summary>
    internal delegate bool OneFileLoadCallback(ImageFileData imageFileData, HeightMapImageInfo heightMapImageInfo);

    /// <summary>
    /// The main window's controls, state and the members other classes call: start-up, the three
    /// viewing modes (file, camera, Live Wide Vision), the camera, the calibrations and the images
    /// of the two preview panels (full size and thumbnail, same order).
    /// </summary>
    public partial class FormMain : Form, IMicroscopeCalibrationManager
    {
        public enum ViewingMode
        {
            File,
            Camera,
            LiveWideVision
        }

        private const int ResampledSizeMax = 1024;
        private const int ResampledSizeMin = 64;
        private const int LiveWideVisionTimerInitInterval = 66;
        private const int VcamQuitWait = 500;

        #region Designer controls
        private System.ComponentModel.Container components;
        private Button btnDisplayRange, btnExit, btnLevelCorrectionCancel, btnLevelCorrectionClear, btnLevelCorrectionSpecify, buttonLiveWideVisionCapture, buttonLiveZoomFit, buttonLiveZoomIn, buttonLiveZoomOut, buttonLiveZoomPixel, buttonStartLiveWideVision, buttonStopLiveWideVision, ultraButtonCameraExport, ultraButtonCameraSetting, ultraButtonCaptureClearAll, ultraButtonCaptureClearOne, ultraButtonDoAll, ultraButtonDoStep, ultraButtonExport, ultraButtonFile, ultraButtonFocus, ultraButtonFocusReset, ultraButtonInputCameraCapture, ultraButtonInputFreeze, ultraButtonInputLive, ultraButtonInputTurn, ultraButtonLiveWideVisionClearAll, ultraButtonLiveWideVisionClearOne, ultraButtonLiveWideVisionExport, ultraButtonLiveWideVisionSetting, ultraButtonPointMatching, ultraButtonReConstract, ultraButtonSaveBackImage, ultraButtonSetIndicatorRect, ultraButtonShedingProperty, ultraButtonTilingProperty;
        private CheckBox ultraCheckLiveWideVisionVisible;
        private FolderBrowserDialog captomatorFolderBrowserDialog;
        private GroupBox groupCamera, groupCaptureFolder, groupCorrection, groupManualAdjust;
        private Label label1, labelFocus, labelLiveOpacity, labelLiveOpacity1, labelLiveOpacity2, labelMaxFocus, labelOpacity, labelOverlap, labelPixelValue1, labelPixelValue2, labelPixelValue3;
        private MenuStrip mnuMain;
        private CapturePanel capturePanel;
        private MultiImagePanel multiImageStandard, multiImageThumbnail;
        private Panel panel1, pnlCameraModeInn, pnlCameraModeView, pnlFileModeView, pnlFocusIndicator, pnlImageTray, pnlLevelCorrection, pnlLiveWideVision, pnlMatching, pnlMultiImage, pnlOperationPanels, pnlPreview, pnlPreviewControl, pnlViewRange, pnlViewTop;
        private SaveFileDialog saveAutoGridTilingFileDialog;
        private TextBox textCaptureFile, textFocus, textMaxFocus, textPixelValue1, textPixelValue2, textPixelValue3;
        private Timer timerCameraLive, timerLiveWideVisionLive;
        private ToolStripComboBox cmbCalibrationList;
        private ToolStripMenuItem backAllImagesToImageTrayTool, backImageToImageTrayTool, calibrationManagerTool, deleteTool, fileMenuItem, menuBGBackAll, menuContextBack, menuContextBackAll, menuContextBase, menuContextDelete, menuContextPreview, menuItemCameraBrightness, menuItemCameraControl, menuItemCameraResolution, menuItemCameraSelect, menuItemDeviceSetting, menuItemMainProperty, scaleSettingTool, setCalibrationTool, setToBaseImageTool;
        private ToolStripSeparator menuContextLine1, menuItem2, menuItem3, menuItemSplitDeviceSetting, toolStripSeparator2, toolStripSeparator3, toolStripSeparator4, toolStripSeparator6, toolStripSeparator7, toolStripSeparatorOpen, toolStripSeparatorViewMode;
        private AutoScrollPanel autoScrollPnlFocusIndicator, autoScrollPnlImageTray, autoScrollPnlLiveWideVision, autoScrollPnlMatching, pnlCameraMode;
        private CheckGroupBox checkEnableAjust, checkFocusIndicator, checkOverlap, checkPixelValue;
        private CustomCheckBox checkBackRemove, checkInputModeLive, checkSnap, chkLevelCorrection, chkMicroscopeControl;
        private CustomContextMenuStrip contextBG, contextCamera, contextImage;
        private CustomHorizontalTrackBar trackImageTraySize, trackLiveOpacity, trackOverlap;
        private CustomNumericUpDown numericOverlap;
        private CustomProgressBar ultraProgressFocus;
        private CustomRadioButton radioOverlapBottom, radioOverlapLeft, radioOverlapRight, radioOverlapTop, radioPixelValueHLS, radioPixelValueRGB;
        private CustomToolBar mnuTool;
        private CustomToolStripImageMenuItem scaleStatusTool;
        private CustomToolStripMenuItem aboutMenuItem, autoStageModeMenuItem, calibrationManagerMenuItem, calibrationMenuItem, calibrationToolBarMenuItem, cameraModeMenuItem, closeProjectMenuItem, deleteMenuItem, editMenuItem, englishMenuItem, fileModeMenuItem, helpMenuItem, imageOperateToolBarMenuItem, imageTrayMenuItem, japaneseMenuItem, languageMenuItem, liveWideVisionModeMenuItem, matchingMenuItem, openFileAutoGridTilingMenuItem, openFileMenuItem, openMenuItem, openProjectAutoMenuItem, openProjectCaptomatorMenuItem, openProjectMenuItem, quitMenuItem, saveFileMenuItem, saveProjectAsMenuItem, saveProjectMenuItem, scaleSettingMenuItem, scaleStatusMenuItem, setCalibrationMenuItem, showHelpMenuItem, startMenuMenuItem, transferSettingMenuItem, viewMenuItem, windowScaleMenuItem;
        private CustomToolTip toolTipButton;
        private SplitContainerEx pnlFileMode, pnlLiveWideVisionMode, pnlView, splitContainerVert;
        private ThumbnailPanel imageTray;
        private ImageZoomControl imageZoomControl;
        private MatchingPare matchingPare;
        private ControlAlignment controlAlignCameraMovingHorz, controlAlignCameraMovingVert;
        #endregion

        #region State
        private CommonProperties commonProps;
        private FormStartMenu startMenu;
        private WinROOFBridge wrBridge;
        private string startupProjectFile;
        private Ini _profile;
        private ViewingMode currentViewingMode = ViewingMode.File;
        private LanguageTypes changeLanguageType = LanguageTypes.Unknown;
        private bool isChangeScale;
        private MultiImagePanelZoomController multiImageZoomController;

        // File mode: the file-map cache, the loaded files and what they hold.
        private string _strFileMapFolderPath;
        private FileTypes fileType;
        private bool _bExist3DData;
        private string fileCalibrationName, fileCalibrationUnit;
        private double fileCalibration;
        private int _saveImageNum;
        private ProjectInformation _projectInfomation;
        private Dictionary<string, IImageProvider> additionalProviders = new Dictionary<string, IImageProvider>();
        private double _resizeScale = 1.0;
        private FlexibleResizeDib _pPreviousImage = new FlexibleResizeDib();
        private FlexibleResizeDib _pRecentImage = new FlexibleResizeDib();
        private readonly List<Point> levelCorrectionPoints = new List<Point>();
        private bool levelCorrectionSpecifying;

        // Calibrations (CalibrationLists.xml), the first is "default".
        private readonly List<CalibrationItem> calibrations = new List<CalibrationItem>();
        private CalibrationItem currentCalibration;

        // Camera and Live Wide Vision.
        private VcamHelperEx _vcamHelper;
        private string _strVcamFileName;
        private FlexibleResizeImageData _pLiveImage, _pLiveOverlapImage, _pCameraCaptureImage;
        private LiveWideVisionDibImage _liveWideVisionImage, _liveWideVisionImageThumb;
        private ThumbDibImage _liveWideVisionPrevCaptureDib;
        private LiveWideVisionLiveMatching liveWideVisionLiveMatching;
        private LiveWideVisionCaptureMatching liveWideVisionCaptureMathching;
        private Rectangle liveWideVisionIndicatorArea;
        // The measuring area being drawn on the live image, and the point it started at.
        private D2DrawFigure.D2DrawRectangle indicatorAreaFigure;
        private Point indicatorAreaStart;
        private JaldanixPixelFormat liveWideVisionPixelFormat;
        private bool isLiveWideVisionTiling;
        private DateTime _firstCaptureDate;
        private readonly CaptureFileNameCreator captureFileNameCreator = new CaptureFileNameCreator(false);
        private int captureJpegFileQuality = CaptureFileNameProperties.JpegHighQuality;
        private double maxFocusValue;
        #endregion

        public event EventHandler ExitRequest;
        public event EventHandler ViewingModeChanged;

        public FormMain()
        {
            InitializeComponent();
            ApplicationUIControlFont.SetApplicationFont(this);
            ApplicationScale.AutoFormScale(this);
            multiImageZoomController = new MultiImagePanelZoomController(multiImageStandard, multiImageThumbnail, imageZoomControl);
            Text = TilingConfig.ApplicationTitle;
            if (TilingConfig.ApplicationIcon != null)
            {
                Icon = TilingConfig.ApplicationIcon;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                QuitCamera();
                DisposeLiveWideVisionImages();
                foreach (var image in new[] { _pPreviousImage, _pRecentImage, _pLiveImage, _pLiveOverlapImage, _pCameraCaptureImage })
                {
                    image?.Dispose();
                }
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Called by the start menu
        public FormStartMenu StartMenu
        {
            get { return startMenu; }
            set { startMenu = value; }
        }

        public WinROOFBridge WinROOFBridge
        {
            get { return wrBridge; }
            set { wrBridge = value; }
        }

        /// <summary>Project opened when the window is first shown.</summary>
        public string StartupProjectFile
        {
            set { startupProjectFile = value; }
        }

        public ViewingMode CurrentViewingMode
        {
            get { return currentViewingMode; }
        }

        /// <summary>Language chosen in the menu; the program restarts in it when closed.</summary>
        public LanguageTypes ChangeLanguageType
        {
            get { return changeLanguageType; }
        }

        /// <summary>The window scale was changed; the program restarts when closed.</summary>
        public bool IsChangeScale
        {
            get { return isChangeScale; }
        }

        /// <summary>The screen holding the window bounds saved in the main profile.</summary>
        public static Screen GetStartupScreen()
        {
            FormBoundsSetting bounds = LoadBounds(new Ini(TilingConfig.Instance.ProfileMainIniFilePath));
            return bounds.IsDefault ? Screen.PrimaryScreen : Screen.FromPoint(bounds.Center);
        }

        private static FormBoundsSetting LoadBounds(Profile profile)
        {
            var bounds = new FormBoundsSetting();
            bounds.ReadProfile(profile);
            return bounds;
        }

        /// <summary>
        /// Takes the common settings, makes the file-map cache folder and loads the calibrations
        /// (selecting the one a WinROOF command gives) and the camera chosen last.
        /// </summary>
        public void Initialize(CommonProperties props)
        {
            commonProps = props;
            _profile = new Ini(TilingConfig.Instance.ProfileMainIniFilePath);
            FormBoundsSetting bounds = LoadBounds(_profile);
            if (!bounds.IsDefault)
            {
                StartPosition = FormStartPosition.Manual;
                Bounds = new Rectangle(bounds.Location, bounds.Size);
                WindowState = bounds.WindowState;
            }
            _strFileMapFolderPath = TemporaryFolder.Path;
            Directory.CreateDirectory(_strFileMapFolderPath);
            matchingPare.TilingProp = commonProps.TilingProperty;
            multiImageStandard.TransparentOverlap = multiImageThumbnail.TransparentOverlap = commonProps.TilingProperty.PreviewTransparent;
            checkBackRemove.Checked = commonProps.TilingProperty.ShadingOption;
            _strVcamFileName = _profile.GetValue("Camera", "VcamFile", "");
            if (string.IsNullOrEmpty(_strVcamFileName) && Camera.CameraList.Items.Length > 0)
            {
                _strVcamFileName = Camera.CameraList.Items[0].FilePath;
            }
            LoadCalibrations();
            if (wrBridge != null && wrBridge.HasCalibration)
            {
                SelectCalibrationValueAddNew(new CalibrationItem(wrBridge.CalibrationName,
                    wrBridge.CalibrationValueX, wrBridge.CalibrationValueY, wrBridge.CalibrationUnit));
            }
            UpdateOverlapDirection();
            UpdateControls();
        }

        public bool ChangeModeFile() => ChangeMode(ViewingMode.File);

        public bool ChangeModeInputCamera() => ChangeMode(ViewingMode.Camera);

        public bool ChangeModeLiveWideVision() => ChangeMode(ViewingMode.LiveWideVision);

        /// <summary>
        /// Opens the camera given by WinROOF when it has one (noCameraMode false), otherwise the
        /// camera chosen last, and starts live view.
        /// </summary>
        public void BeginCameraMode(bool noCameraMode)
        {
            string vcam = (!noCameraMode && wrBridge != null && wrBridge.HasCamera) ? wrBridge.CameraFilePath : _strVcamFileName;
            if (!InitCamera(vcam))
            {
                ETMessageBox.Show(this, MessageResource.StringCamInitFailed, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (checkInputModeLive.Checked)
            {
                StartLive();
            }
            else
            {
                checkInputModeLive.Checked = true;
            }
            UpdateControls();
        }

        /// <summary>Starts the microscope control when the edition and the licence allow it.</summary>
        public void InitMicroscope()
        {
            if (MicroscopeManager.Enabled)
            {
                try
                {
                    MicroscopeManager.StartControl(this, null);
                }
                catch (Exception ex)
                {
                    Logging.TraceLog.WriteExceptionInfo(ex);
                    ETMessageBox.Show(this, MessageResource.InitMicroscopeFailed, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            chkMicroscopeControl.Enabled = MicroscopeManager.Enabled;
            chkMicroscopeControl.Checked = MicroscopeManager.ControlFormVisible;
        }

        #endregion

        #region Viewing modes
        /// <summary>
        /// Switches the operation panel, the view and the menus to the mode. Leaving a mode with
        /// images asks first (false when refused) and closes the camera.
        /// </summary>
        private bool ChangeMode(ViewingMode mode)
        {
            if (mode != currentViewingMode)
            {
                if (multiImageStandard.Count > 0)
                {
                    if (ETMessageBox.Show(this, MessageResource.ClearAllImages, MessageResource.ClearCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
                    {
                        return false;
                    }
                    ClearAllCaptureImages(true);
                }
                if (currentViewingMode == ViewingMode.LiveWideVision)
                {
                    EndLiveWideVisionMode();
                    DisposeLiveWideVisionImages();
                }
                else
                {
                    QuitCamera();
                }
            }
            currentViewingMode = mode;
            bool file = mode == ViewingMode.File, camera = mode == ViewingMode.Camera, live = mode == ViewingMode.LiveWideVision;
            pnlFileMode.Visible = pnlFileModeView.Visible = file;
            pnlCameraMode.Visible = pnlCameraModeView.Visible = camera;
            pnlLiveWideVisionMode.Visible = live;
            pnlView.Panel1Collapsed = live || (file && !matchingMenuItem.Checked);
            pnlLevelCorrection.Visible = file;
            fileModeMenuItem.Checked = file;
            cameraModeMenuItem.Checked = camera;
            liveWideVisionModeMenuItem.Checked = live;
            openMenuItem.Enabled = saveProjectMenuItem.Enabled = saveProjectAsMenuItem.Enabled = closeProjectMenuItem.Enabled = file;
            imageTrayMenuItem.Enabled = matchingMenuItem.Enabled = file;
            multiImageStandard.VisibleRoi = multiImageThumbnail.VisibleRoi = !live;
            UpdateControls();
            ViewingModeChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>Enables the buttons that need images, a camera or 3D data.</summary>
        private void UpdateControls()
        {
            bool images = multiImageStandard.Count > 0, tray = imageTray.ThumbImageCount > 0, camera = _vcamHelper != null;
            ultraButtonExport.Enabled = ultraButtonCameraExport.Enabled = saveFileMenuItem.Enabled = images;
            ultraButtonDoStep.Enabled = ultraButtonDoAll.Enabled = tray;
            ultraButtonPointMatching.Enabled = ultraButtonReConstract.Enabled = multiImageStandard.Count > 1;
            backAllImagesToImageTrayTool.Enabled = menuContextBackAll.Enabled = menuBGBackAll.Enabled = images && currentViewingMode == ViewingMode.File;
            ultraButtonCaptureClearAll.Enabled = ultraButtonCaptureClearOne.Enabled = images;
            ultraButtonInputCameraCapture.Enabled = ultraButtonFocus.Enabled = ultraButtonSaveBackImage.Enabled = camera;
            ultraButtonInputLive.Enabled = ultraButtonInputFreeze.Enabled = checkInputModeLive.Enabled = camera;
            menuItemCameraControl.Enabled = menuItemCameraResolution.Enabled = menuItemCameraBrightness.Enabled = camera;
            menuItemDeviceSetting.Enabled = MicroscopeManager.Enabled;
            chkLevelCorrection.Enabled = _bExist3DData && images;
            btnLevelCorrectionSpecify.Enabled = btnLevelCorrectionClear.Enabled = btnLevelCorrectionCancel.Enabled = chkLevelCorrection.Checked;
            englishMenuItem.Checked = LanguageSwitcher.CurrentLanguage == LanguageTypes.English;
            japaneseMenuItem.Checked = LanguageSwitcher.CurrentLanguage == LanguageTypes.Japanese;
            japaneseMenuItem.Enabled = LanguageSwitcher.AvailableLangages.Contains(LanguageTypes.Japanese);
        }
        #endregion

        #region Camera
        private bool InitCamera(string vcamFile)
        {
            QuitCamera();
            if (string.IsNullOrEmpty(vcamFile))
            {
                return false;
            }
            _vcamHelper = new VcamHelperEx(vcamFile);
            if (_vcamHelper.CamInit() != 1)
            {
                _vcamHelper.Dispose();
                _vcamHelper = null;
                return false;
            }
            _strVcamFileName = vcamFile;
            return true;
        }

        private void QuitCamera()
        {
            StopLive();
            if (_vcamHelper != null)
            {
                _vcamHelper.CamQuit();
                _vcamHelper.Dispose();
                _vcamHelper = null;
                System.Threading.Thread.Sleep(VcamQuitWait);
            }
        }

        /// <summary>Camera mode live view: frames of the camera's size into the capture panel.</summary>
        private void StartLive()
        {
            if (_vcamHelper == null)
            {
                return;
            }
            int width, height, stride;
            JaldanixPixelFormat format;
            _vcamHelper.GetFrameSize(out width, out height, out stride, out format);
            if (_pLiveImage == null)
            {
                _pLiveImage = new FlexibleResizeImageData();
            }
            _pLiveImage.AllocMemory(width, height, format, null);
            _pLiveImage.DisplayRange = CommonProperties.DisplayRange;
            capturePanel.pImageData = _pLiveImage.DisplayImagePtr;
            capturePanel.UpdateImage();
            _vcamHelper.StartLive();
            timerCameraLive.Start();
        }

        private void StopLive()
        {
            timerCameraLive.Stop();
            _vcamHelper?.StopLive();
        }

        /// <summary>
        /// Runs action with the live view (camera or Live Wide Vision) paused; it restarts at the
        /// camera's size, which the action may have changed.
        /// </summary>
        private void RunWithLivePaused(Action action)
        {
            bool live = timerCameraLive.Enabled, wide = timerLiveWideVisionLive.Enabled;
            if (live)
                StopLive();
            if (wide)
                LiveWideVisionSuspendLive();
            try
            {
                action();
            }
            finally
            {
                if (live)
                    StartLive();
                if (wide)
                    LiveWideVisionResumeLive();
            }
        }

        /// <summary>Shows one of the camera's dialogs.</summary>
        private void ShowCameraProperty(string name)
        {
            if (_vcamHelper != null)
            {
                RunWithLivePaused(() => _vcamHelper.CamShowControlProperty(Handle, name));
            }
        }

        /// <summary>
        /// Takes one full-size frame into the capture buffer; live view is paused meanwhile.
        /// False when the camera gives no frame.
        /// </summary>
        private bool CaptureOneShot()
        {
            int width, height, stride;
            JaldanixPixelFormat format;
            if (_vcamHelper == null || !_vcamHelper.CamGetOneShotSize(out width, out height, out stride, out format))
            {
                return false;
            }
            if (_pCameraCaptureImage == null)
            {
                _pCameraCaptureImage = new FlexibleResizeImageData();
            }
            _pCameraCaptureImage.AllocMemory(width, height, format, null);
            _pCameraCaptureImage.DisplayRange = CommonProperties.DisplayRange;
            bool captured = false;
            RunWithLivePaused(() => captured = _vcamHelper.CamCaptureOneShot(_pCameraCaptureImage.SrcImagePtr) != 0);
            if (captured)
            {
                IntPtr shaded = Stage.FormStageMain.DoShading(commonProps, _pCameraCaptureImage.SrcImagePtr);
                if (shaded != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixCopyImageData(shaded, _pCameraCaptureImage.SrcImagePtr);
                    JaldanixCommon.JaldanixFreeImageData(shaded);
                }
                _pCameraCaptureImage.UpdateImage();
            }
            return captured;
        }

        /// <summary>
        /// Adds a camera image matched to the last image, or at offset when it is not null, and
        /// shows the new image over the live view.
        /// </summary>
        private bool AddCameraImage(FlexibleResizeImageData image, Point? offset)
        {
            if (multiImageStandard.Count == 0)
            {
                _firstCaptureDate = DateTime.Now;
                captureFileNameCreator.SetProperties(commonProps.CaptureProp.CaptureFileNameProperties);
                captureJpegFileQuality = commonProps.CaptureProp.CaptureFileNameProperties.JpegQuality;
                double scale = CalculateResizeScale(image.Size.Width, image.Size.Height);
                SetImageSize(image.Size.Width, image.Size.Height, image.PixelFormat, scale, null);
            }
            IntPtr thumb = TilingUtility.ResizeImageData(image.SrcImagePtr, _resizeScale);
            try
            {
                bool first = multiImageStandard.Count == 0;
                if (!AddCaptureImage(image.SrcImagePtr, thumb, offset ?? NextImageOffset()))
                {
                    return false;
                }
                if (!first)
                {
                    MatchImages(multiImageStandard.Count - 2, multiImageStandard.Count - 1);
                }
            }
            finally
            {
                JaldanixCommon.JaldanixFreeImageData(thumb);
            }
            UpdateMagnification();
            if (_pLiveOverlapImage == null)
            {
                _pLiveOverlapImage = new FlexibleResizeImageData();
            }
            _pLiveOverlapImage.CopyImageData(image.SrcImagePtr);
            _pLiveOverlapImage.DisplayRange = CommonProperties.DisplayRange;
            UpdateOverlapDirection();
            return true;
        }
        #endregion

        #region Images of the preview panels
        /// <summary>
        /// Saves a captured image (and its thumbnail) to the capture folder and adds it to both
        /// panels at offset (full-size coordinates).
        /// </summary>
        private bool AddCaptureImage(IntPtr image, IntPtr thumbImage, Point offset)
        {
            try
            {
                string folder = commonProps.CaptureProp.CreateFolderPath(_firstCaptureDate);
                Directory.CreateDirectory(folder);
                ImageData data = image.MarshalPtrToImageData();
                Size size = new Size(data.Width, data.Height);
                DiskFreeSpaceChecker.Check(folder, FileSize.GetD2ImageSize(data.PixelFormat, size.Width, size.Height));
                string path = Path.Combine(folder, captureFileNameCreator.CreateFileName(++_saveImageNum));
                SaveImageData(image, path);
                string texture = SaveFileMapImage(image, Path.Combine(_strFileMapFolderPath, Path.GetFileNameWithoutExtension(path)));
                string thumb = SaveFileMapImage(thumbImage, Path.Combine(_strFileMapFolderPath, Path.GetFileNameWithoutExtension(path) + "_s"));
                AddImage(new ImageFileData(path, size, texture, size), OpenFileMapDib(texture), OpenFileMapDib(thumb), offset);
                textCaptureFile.Text = path;
                return true;
            }
            catch (Exception ex)
            {
                Logging.TraceLog.WriteExceptionInfo(ex);
                ETMessageBox.Show(this, ex.Message, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        private void SaveImageData(IntPtr image, string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".tif":
                    JaldanixCommon.JaldanixSaveImageDataToTiff(image, path);
                    break;
                case ".bmp":
                    JaldanixCommon.JaldanixSaveImageDataToBmp(image, path);
                    break;
                default:
                    JaldanixCommon.JaldanixSaveImageDataToJpeg(image, path, captureJpegFileQuality);
                    break;
            }
        }

        /// <summary>Adds one image to both panels; offset is in full-size coordinates.</summary>
        private void AddImage(ImageFileData imageFile, IFileMapDIB standard, IFileMapDIB thumbnail, Point offset)
        {
            int number = multiImageStandard.Count;
            multiImageStandard.AddDibImage(new ThumbDibImage(standard, offset, number, imageFile), false);
            multiImageThumbnail.AddDibImage(new ThumbDibImage(thumbnail, ToThumbnail(offset), number, imageFile), false);
            multiImageStandard.FloatingImageIndex = multiImageThumbnail.FloatingImageIndex = number;
            if (number == 0)
            {
                multiImageStandard.BaseImageIndex = multiImageThumbnail.BaseImageIndex = 0;
            }
            UpdateMultiImageFrame();
            UpdateControls();
        }

        /// <summary>
        /// The full-size and thumbnail DIBs of a loaded file: its texture and a reduced copy
        /// written to the file-map folder.
        /// </summary>
        private void CreateFileMapDibs(ImageFileData imageFile, out IFileMapDIB standard, out IFileMapDIB thumbnail)
        {
            string texture = imageFile.TextureFilePath;
            standard = OpenFileMapDib(texture);
            IntPtr data = standard.GetImageData();
            IntPtr shaded = Stage.FormStageMain.DoShading(commonProps, data);
            if (shaded != IntPtr.Zero)
            {
                standard.ReleaseImageData(data);
                standard.Dispose();
                texture = SaveFileMapImage(shaded, Path.Combine(_strFileMapFolderPath, Path.GetFileNameWithoutExtension(texture) + "_b"));
                JaldanixCommon.JaldanixFreeImageData(shaded);
                standard = OpenFileMapDib(texture);
                data = standard.GetImageData();
            }
            IntPtr resized = TilingUtility.ResizeImageData(data, _resizeScale);
            standard.ReleaseImageData(data);
            try
            {
                thumbnail = OpenFileMapDib(SaveFileMapImage(resized, Path.Combine(_strFileMapFolderPath, Path.GetFileNameWithoutExtension(texture) + "_s")));
            }
            finally
            {
                JaldanixCommon.JaldanixFreeImageData(resized);
            }
        }

        /// <summary>Writes an image of the file-map folder: TIFF for 16-bit images, else bitmap.</summary>
        private static string SaveFileMapImage(IntPtr image, string pathWithoutExtension)
        {
            JaldanixPixelFormat format = image.MarshalPtrToImageData().PixelFormat;
            if (format == JaldanixPixelFormat.Gray16 || format == JaldanixPixelFormat.Bgr48)
            {
                JaldanixCommon.JaldanixSaveImageDataToTiff(image, pathWithoutExtension + ".tif");
                return pathWithoutExtension + ".tif";
            }
            JaldanixCommon.JaldanixSaveImageDataToBmp(image, pathWithoutExtension + ".bmp");
            return pathWithoutExtension + ".bmp";
        }

        private static IFileMapDIB OpenFileMapDib(string path) => Path.GetExtension(path).ToLowerInvariant().StartsWith(".tif") ? new FileMapDIBTiff(path) : new FileMapDIB(path);

        private Point ToThumbnail(Point offset) => new Point((int)(offset.X * _resizeScale), (int)(offset.Y * _resizeScale));

        /// <summary>
        /// Where the next image lies from the previous one; the overlap direction names the side
        /// of the new image that overlaps (left: the camera moves right).
        /// </summary>
        private Point OverlapDirection
        {
            get
            {
                return radioOverlapLeft.Checked ? new Point(1, 0) : radioOverlapRight.Checked ? new Point(-1, 0)
                     : radioOverlapTop.Checked ? new Point(0, 1) : new Point(0, -1);
            }
        }

        /// <summary>
        /// Place for a new image: on the last image, so that the matching searches the whole
        /// overlap from a zero initial offset (as the live matching does).
        /// </summary>
        private Point NextImageOffset()
        {
            if (multiImageStandard.Count == 0)
            {
                return Point.Empty;
            }
            return multiImageStandard[multiImageStandard.Count - 1].Offset;
        }

        /// <summary>
        /// Places the previous capture against the live view on the overlap side and shows the
        /// overlap with the chosen opacity.
        /// </summary>
        private void UpdateOverlapDirection()
        {
            Size size = _pLiveOverlapImage != null ? _pLiveOverlapImage.Size : Size.Empty;
            double rate = (double)numericOverlap.Value / 100.0;
            capturePanel.VisibleOverlap = checkOverlap.Checked;
            capturePanel.Transparent = trackOverlap.Value;
            capturePanel.OverlayOffset = new Point(-OverlapDirection.X * (size.Width - (int)(size.Width * rate)), -OverlapDirection.Y * (size.Height - (int)(size.Height * rate)));
            capturePanel.OverlapRectangle = Rectangle.Intersect(new Rectangle(Point.Empty, size), new Rectangle(capturePanel.OverlayOffset, size));
            capturePanel.Invalidate();
        }

        /// <summary>
        /// Matches images[floating] to images[baseIndex] (rough matching around their present
        /// places) and moves it, with its thumbnail; the pair becomes the base and floating images.
        /// </summary>
        private void MatchImages(int baseIndex, int floating)
        {
            if (baseIndex < 0 || floating < 0 || baseIndex == floating)
            {
                return;
            }
            var images = new[] { multiImageStandard[baseIndex], multiImageStandard[floating] };
            var thumbs = new[] { multiImageThumbnail[baseIndex], multiImageThumbnail[floating] };
            RunMatching(bgw => new ImageMapMatcher(images, thumbs, _pPreviousImage, _pRecentImage, _resizeScale, matchingPare, multiImageStandard, multiImageThumbnail).FreeMatch(bgw));
            SetMatchedImages(baseIndex, floating);
        }

        /// <summary>
        /// Makes the pair matched last the base and floating images of both panels (the matcher
        /// numbers them in the part of the images it was handed).
        /// </summary>
        private void SetMatchedImages(int baseIndex, int floating)
        {
            multiImageStandard.BaseImageIndex = multiImageThumbnail.BaseImageIndex = baseIndex;
            multiImageStandard.FloatingImageIndex = multiImageThumbnail.FloatingImageIndex = floating;
            UpdateMultiImageFrame();
        }

        /// <summary>Runs a matching job on a worker with the progress dialog.</summary>
        private void RunMatching(Action<BackgroundWorkerET> match)
        {
            using (var bgw = new BackgroundWorkerET())
            {
                bgw.ProgressDialogMessageText = MessageResource.MatchingRemainMessage;
                bgw.DoWork(args =>
                {
                    match(bgw);
                    if (!bgw.Canceled)
                    {
                        bgw.Succeed();
                    }
                }, null, true);
                if (bgw.Result == BackgroundWorkerResults.Failuer)
                {
                    ETMessageBox.Show(this, bgw.ErrorMessage, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            matchingPare.VisibleOverlay = true;
            matchingPare.Invalidate(true);
            if (_projectInfomation != null)
            {
                _projectInfomation.ModifiedLocation = true;
            }
            UpdateMultiImageFrame();
        }

        /// <summary>Matches all images again from their overlaps (grid or project layouts).</summary>
        private void MatchAllImages()
        {
            if (multiImageStandard.Count < 2)
            {
                return;
            }
            var images = multiImageStandard.Images.ToArray();
            var thumbs = multiImageThumbnail.Images.ToArray();
            RunMatching(bgw =>
            {
                using (var matcher = new ImageMapOverlapMatcher(images, thumbs, _pPreviousImage, _pRecentImage, _resizeScale, matchingPare, multiImageStandard, multiImageThumbnail))
                {
                    matcher.DoMatch(bgw);
                }
            });
        }

        /// <summary>Gives every thumbnail the scaled place of its full-size image.</summary>
        private void SyncThumbnailOffsets()
        {
            for (int i = 0; i < multiImageStandard.Count && i < multiImageThumbnail.Count; i++)
            {
                multiImageThumbnail[i].Offset = ToThumbnail(multiImageStandard[i].Offset);
            }
        }

        private void UpdateMultiImageFrame()
        {
            multiImageStandard.UpdateFrame();
            multiImageThumbnail.UpdateFrame();
            multiImageStandard.Invalidate();
            multiImageThumbnail.Invalidate();
        }

        private void UpdateMagnification() => multiImageZoomController.UpdateMagnification(null, null, true);

        /// <summary>
        /// Removes the floating image from both panels (back to the tray in file mode).
        /// </summary>
        private void DeleteSelectedImage(bool backToTray = false)
        {
            int index = multiImageStandard.FloatingImageIndex;
            if (index < 0 || index >= multiImageStandard.Count)
            {
                return;
            }
            if (backToTray && currentViewingMode == ViewingMode.File)
            {
                imageTray.AddFileList(new[] { multiImageStandard[index].ImageFileData });
            }
            multiImageStandard.DeleteImage(index);
            multiImageThumbnail.DeleteImage(index);
            int last = multiImageStandard.Count - 1;
            multiImageStandard.FloatingImageIndex = multiImageThumbnail.FloatingImageIndex = last;
            if (multiImageStandard.BaseImageIndex > last || multiImageStandard.BaseImageIndex == index)
            {
                multiImageStandard.BaseImageIndex = multiImageThumbnail.BaseImageIndex = last >= 0 ? 0 : -1;
            }
            matchingPare.PreviousImage = matchingPare.RecentImage = null;
            UpdateMultiImageFrame();
            if (imageZoomControl.ButtonZoomFit.Checked)
            {
                UpdateMagnification();
            }
            if (currentViewingMode == ViewingMode.LiveWideVision)
            {
                UpdateLiveWideVisionControls();
            }
            UpdateControls();
        }

        /// <summary>
        /// Removes every image from the panels (back to the tray in file mode unless discard).
        /// </summary>
        private void ClearAllCaptureImages(bool discard)
        {
            if (!discard && currentViewingMode != ViewingMode.File && multiImageStandard.Count > 0 &&
                ETMessageBox.Show(this, MessageResource.ClearAllImages, MessageResource.ClearCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
            {
                return;
            }
            if (!discard && currentViewingMode == ViewingMode.File && multiImageStandard.Count > 0)
            {
                imageTray.AddFileList(multiImageStandard.Images.ToArray().Select(i => i.ImageFileData).ToArray());
            }
            multiImageStandard.Clear();
            multiImageThumbnail.Clear();
            multiImageStandard.BaseImageIndex = multiImageThumbnail.BaseImageIndex = -1;
            multiImageStandard.FloatingImageIndex = multiImageThumbnail.FloatingImageIndex = -1;
            _liveWideVisionPrevCaptureDib = null;
            matchingPare.PreviousImage = matchingPare.RecentImage = null;
            _saveImageNum = 0;
            levelCorrectionPoints.Clear();
            multiImageStandard.D2Figures.Clear();
            multiImageThumbnail.D2Figures.Clear();
            textCaptureFile.Text = "";
            UpdateMultiImageFrame();
            if (currentViewingMode == ViewingMode.LiveWideVision)
            {
                UpdateLiveWideVisionControls();
            }
            UpdateControls();
        }

        /// <summary>Sets the size the images are shown at and the scale of the thumbnails.</summary>
        private void SetImageSize(int width, int height, JaldanixPixelFormat format, double resizeScale, ETColorPalette palette)
        {
            _resizeScale = resizeScale;
            multiImageZoomController.ResizeScale = (double)Math.Max((int)(width * resizeScale), 1) / Math.Max(width, 1);
            multiImageThumbnail.ScaleZoom = resizeScale;
        }

        /// <summary>Thumbnail scale: 320 pixels on the longer side, 0.3125 up to 1024 pixels.</summary>
        private static double CalculateResizeScale(int width, int height) => 320.0 / Math.Max(Math.Max(width, height), ResampledSizeMax);

        private static Size CalculateResizeDibSize(Size size, double scale) => TilingUtility.CalculateResizeImageSize(size.Width, size.Height, scale);

        private void SaveHeigtMap(ArrayList heightMaps, string path)
        {
            using (var fs = new FileStream(path, FileMode.Create))
            {
                new XmlSerializer(typeof(ArrayList), new[] { typeof(HeightMapImageInfo) }).Serialize(fs, heightMaps);
            }
        }
        #endregion

        #region Live Wide Vision
        private Rectangle LiveWideVisionIndicatorDefaultArea
        {
            get
            {
                Size s = _liveWideVisionImage.Size;
                return new Rectangle(s.Width / 4, s.Height / 4, s.Width / 2, s.Height / 2);
            }
        }

        /// <summary>Makes image index of the panels the base the live image is matched against.</summary>
        private void LiveWideVisionChangeBaseImage(int index)
        {
            _liveWideVisionPrevCaptureDib = LiveWideVisionCaptureMatchingImagePanel[index];
            ChangeBaseImage(LiveWideVisionLiveMatchingImagePanel[index], liveWideVisionLiveMatching.ChangeBaseImage);
            ChangeBaseImage(_liveWideVisionPrevCaptureDib, liveWideVisionCaptureMathching.ChangeBaseImage);
            multiImageStandard.BaseImageIndex = multiImageThumbnail.BaseImageIndex = index;
            LiveWideVisionSetLastCaptureImageFrame();
        }

        private static void ChangeBaseImage(ThumbDibImage image, Action<IntPtr> change)
        {
            IntPtr data = image.GetImageData();
            try
            {
                change(data);
            }
            finally
            {
                image.ReleaseImageData(data);
            }
        }

        /// <summary>Frames the base image of the live matching in both panels.</summary>
        private void LiveWideVisionSetLastCaptureImageFrame()
        {
            for (int i = 0; i < multiImageStandard.Count; i++)
            {
                bool isBase = i == multiImageStandard.BaseImageIndex;
                multiImageStandard[i].VisibleFixedFrame = multiImageThumbnail[i].VisibleFixedFrame = isBase;
            }
            multiImageStandard.Invalidate();
            multiImageThumbnail.Invalidate();
        }

        /// <summary>
        /// Focus value and mean pixel value (RGB or HLS) of the indicator area of the live image.
        /// </summary>
        private void LiveWideVisionUpdateIndicator(IntPtr imageData)
        {
            if (checkFocusIndicator.Checked)
            {
                double focus;
                JaldanixProcessing.JaldanixGetFocusValue(imageData, liveWideVisionIndicatorArea, out focus);
                maxFocusValue = Math.Max(maxFocusValue, focus);
                textFocus.Text = focus.ToString("F1");
                textMaxFocus.Text = maxFocusValue.ToString("F1");
                ultraProgressFocus.Value = maxFocusValue > 0 ? (int)(focus * ultraProgressFocus.Maximum / maxFocusValue) : 0;
            }
            if (checkPixelValue.Checked)
            {
                int a, b, c;
                if (radioPixelValueRGB.Checked)
                    JaldanixProcessing.JaldanixGetAverageValueRGB(imageData, liveWideVisionIndicatorArea, out a, out b, out c);
                else
                    JaldanixProcessing.JaldanixGetAverageValueHLS(imageData, liveWideVisionIndicatorArea, out a, out b, out c);
                textPixelValue1.Text = a.ToString();
                textPixelValue2.Text = b.ToString();
                textPixelValue3.Text = c.ToString();
            }
        }

        /// <summary>
        /// After an image was removed the live matching goes on from the last image left.
        /// </summary>
        private void LiveWideVisionMultiImagePanelImageRemoved(object sender, ImageCollectionChangedEventArgs e)
        {
            if (e.Image != _liveWideVisionPrevCaptureDib || sender != LiveWideVisionCaptureMatchingImagePanel.Images)
            {
                return;
            }
            _liveWideVisionPrevCaptureDib = null;
            int last = LiveWideVisionCaptureMatchingImagePanel.Count - 1;
            if (last >= 0 && LiveWideVisionLiveMatchingImagePanel.Count > last)
            {
                BeginInvoke((MethodInvoker)(() => LiveWideVisionChangeBaseImage(last)));
            }
        }

        /// <summary>The live image was dragged in the full-size panel: the thumbnail follows.</summary>
        private void standardLiveImageDragged(object sender, EventArgs e)
        {
            _liveWideVisionImageThumb.Offset = ToThumbnail(_liveWideVisionImage.Offset);
            InvalidateLiveWideVisionView();
        }

        private void thumbnailLiveImageDragged(object sender, EventArgs e)
        {
            Point p = _liveWideVisionImageThumb.Offset;
            _liveWideVisionImage.Offset = new Point((int)(p.X / _resizeScale), (int)(p.Y / _resizeScale));
            InvalidateLiveWideVisionView();
        }
        #endregion

        #region Calibrations (IMicroscopeCalibrationManager)
        private static string CalibrationFilePath
        {
            get { return ApplicationSetting.CombineAppDataFolder("CalibrationLists.xml"); }
        }

        public CalibrationItem[] Calibrations
        {
            get { return calibrations.ToArray(); }
        }

        public void SelectCalibration(string _name)
        {
            CalibrationItem item = calibrations.Find(c => c.CalibrationName == _name);
            if (item != null && item != currentCalibration)
            {
                currentCalibration = item;
                SaveCalibrations();
                UpdateCalibrationCombo();
            }
        }

        /// <summary>The saved calibration list, "default" (1 pixel) first.</summary>
        private void LoadCalibrations()
        {
            calibrations.Clear();
            calibrations.Add(new CalibrationItem("default", 1.0, 1.0, "pixel"));
            CalibrationItem[] items;
            CalibrationItem selected = null;
            if (File.Exists(CalibrationFilePath) && CalibrationListPersister.Load(CalibrationFilePath, out items, out selected))
            {
                calibrations.AddRange(items.Where(c => c.CalibrationName.Trim() != "default"));
            }
            currentCalibration = calibrations.Find(c => c.Equals(selected)) ?? calibrations.Find(c => selected != null && c.CalibrationName == selected.CalibrationName) ?? calibrations[0];
            UpdateCalibrationCombo();
        }

        private void SaveCalibrations()
        {
            try
            {
                CalibrationListPersister.Save(CalibrationFilePath, calibrations.ToArray(), currentCalibration);
            }
            catch (DiskFreeSpaceException ex)
            {
                ETMessageBox.Show(this, ex.Message, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Selects the calibration, adding it first when the list has no equal one; a name in use
        /// with other values gets a number appended.
        /// </summary>
        private void SelectCalibrationValueAddNew(CalibrationItem item)
        {
            CalibrationItem found = calibrations.Find(c => c.Equals(item));
            if (found == null)
            {
                string name = item.CalibrationName;
                for (int n = 2; calibrations.Exists(c => c.CalibrationName == item.CalibrationName); n++)
                {
                    item.CalibrationName = string.Format("{0}({1})", name, n);
                }
                calibrations.Add(found = item);
            }
            currentCalibration = found;
            SaveCalibrations();
            UpdateCalibrationCombo();
        }

        /// <summary>Fills the calibration box and gives the panels the current calibration.</summary>
        private void UpdateCalibrationCombo()
        {
            cmbCalibrationList.Items.Clear();
            cmbCalibrationList.Items.AddRange(calibrations.Select(c => (object)c.CalibrationName).ToArray());
            cmbCalibrationList.SelectedIndex = calibrations.IndexOf(currentCalibration);
            foreach (var panel in new[] { multiImageStandard, multiImageThumbnail })
            {
                panel.SourceImageCalibration = currentCalibration.CalibrationValueX;
                panel.SetScaleUnit(currentCalibration.CalibrationUnit);
            }
            capturePanel.SourceImageCalibration = currentCalibration.CalibrationValueX;
        }
        #endregion

        #region Files and projects
        /// <summary>The file selection dialog; null when cancelled.</summary>
        private List<string> SelectFiles()
        {
            using (var form = new FormFileSelecter())
            {
                return form.ShowDialog(this) == DialogResult.OK ? form.FileList : null;
            }
        }

        /// <summary>
        /// Checks the files, loads them into the file-map folder and puts them on the tray. The
        /// images already shown go first (after asking).
        /// </summary>
        private bool LoadFileList(List<string> files)
        {
            if (files == null || files.Count == 0)
            {
                return false;
            }
            if (ApplicationProductLevel.IsDisableSelectFile(files))
            {
                ETMessageBox.Show(this, ApplicationProductLevel.DisableSelectFileMessage, TilingConfig.ApplicationTitle);
                return false;
            }
            if (multiImageStandard.Count > 0 || imageTray.ThumbImageCount > 0)
            {
                if (ETMessageBox.Show(this, MessageResource.ClearAllImages, MessageResource.ClearCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
                {
                    return false;
                }
            }
            CloseProject();
            string extension = null;
            bool exist3D = false, useColor = false;
            using (var bgw = new BackgroundWorkerET())
            {
                bgw.DoWork(args =>
                {
                    string ext;
                    bool d3, color;
                    CheckFiles(bgw, files, true, out ext, out d3, out color);
                    extension = ext;
                    exist3D = d3;
                    useColor = color;
                }, null, true);
                if (bgw.Result == BackgroundWorkerResults.Failuer)
                {
                    ETMessageBox.Show(this, bgw.ErrorMessage, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                if (bgw.Result != BackgroundWorkerResults.Succeed)
                {
                    return false;
                }
            }
            bool loaded = LoadFiles(files, extension, exist3D, useColor);
            UpdateControls();
            return loaded;
        }

        /// <summary>
        /// Opens a project: its images are loaded and placed at the stored offsets; matched again
        /// when asked or set so.
        /// </summary>
        public bool OpenProject(string path, bool match)
        {
            var reader = new ProjectFileReader();
            var list = new ProjectImageDataList();
            try
            {
                reader.Open(path, null, false, list);
            }
            catch (Exception ex)
            {
                Logging.TraceLog.WriteExceptionInfo(ex);
                ETMessageBox.Show(this, string.Format("{0}\n{1}", MessageResource.LoadImageFileFailed, path), MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            if (list.Count == 0 || !LoadFileList(list.GetEnumerator().Select(i => i.File).ToList()))
            {
                return false;
            }
            Point baseOffset = reader.ProjectInformation.BaseImageOffset;
            for (int i = 0; i < list.Count && imageTray.ThumbImageCount > 0; i++)
            {
                PlaceTrayImage(0, new Point(list[i].OffsetX + baseOffset.X, list[i].OffsetY + baseOffset.Y));
            }
            _projectInfomation = reader.ProjectInformation;
            if (reader.IsFoundScaleAppearance)
            {
                multiImageStandard.ScaleAppear = multiImageThumbnail.ScaleAppear = reader.ScaleAppearance;
                multiImageStandard.VisibleScale = multiImageThumbnail.VisibleScale = reader.IsVisibleScale;
            }
            if (match || commonProps.TilingProperty.MatchAfterOpenProject)
            {
                MatchAllImages();
            }
            imageZoomControl.ButtonZoomFit.Checked = true;
            UpdateMagnification();
            return true;
        }

        /// <summary>
        /// Moves tray image index onto the panels at offset (on the last image when null).
        /// </summary>
        private void PlaceTrayImage(int index, Point? offset)
        {
            ImageFileData imageFile = imageTray[index].SrcImageFileData;
            IFileMapDIB standard, thumbnail;
            CreateFileMapDibs(imageFile, out standard, out thumbnail);
            imageTray.DeleteThumbImage(index);
            AddImage(imageFile, standard, thumbnail, offset ?? NextImageOffset());
            UpdateMagnification();
        }

        /// <summary>
        /// Writes the project: to its own file, or to one chosen in the save dialog. A
        /// circuit-analysis session's own file is its result project, and the offsets go to the
        /// host's Result.txt.
        /// </summary>
        private void SaveProject(bool saveAs)
        {
            if (multiImageStandard.Count == 0)
            {
                return;
            }
            bool visibleScale = multiImageStandard.VisibleScale;
            ScaleAppearance scale = multiImageStandard.ScaleAppear;
            CircuitAnalysisSystemBridge cas = CircuitAnalysisSystemBridge.Instance;
            if (cas != null)
            {
                _projectInfomation = _projectInfomation ?? new ProjectInformation();
                _projectInfomation.ProjectName = Path.GetFileNameWithoutExtension(cas.ProjectFileName);
                _projectInfomation.ProjectPath = cas.ProjectFileName;
                cas.SaveProject(multiImageStandard.Images.ToArray());
            }
            if (!saveAs && _projectInfomation != null && !string.IsNullOrEmpty(_projectInfomation.ProjectPath)
                && (File.Exists(_projectInfomation.ProjectPath) || cas != null))
            {
                _projectInfomation.CalibrationX = _projectInfomation.CalibrationY = currentCalibration.CalibrationValueX;
                new ProjectFileWriter(multiImageStandard.Images, _projectInfomation, visibleScale, scale, fileType).WriteProjectFile(true);
                return;
            }
            string folder = _projectInfomation != null && !string.IsNullOrEmpty(_projectInfomation.ProjectPath)
                ? Path.GetDirectoryName(_projectInfomation.ProjectPath) : commonProps.CaptureProp.FolderPath;
            using (var form = new FormSaveProject(folder, multiImageStandard.Images, _projectInfomation, visibleScale, scale, fileType))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    _projectInfomation = form.ProjectInfo;
                }
            }
        }

        /// <summary>Removes every image from the panels and the tray.</summary>
        private void CloseProject()
        {
            ClearAllCaptureImages(true);
            imageTray.Clear();
            additionalProviders.Clear();
            _projectInfomation = null;
            _bExist3DData = false;
            chkLevelCorrection.Checked = false;
            UpdateControls();
        }

        /// <summary>The export dialog of the edition for the images shown.</summary>
        private void ExportImages()
        {
            if (multiImageStandard.Count == 0)
            {
                return;
            }
            RunWithLivePaused(() =>
            {
                using (FormExport form = TilingFactory.Instance.CreateFormExport(new ArrayList(multiImageStandard.Images.ToArray()), additionalProviders,
                    multiImageStandard.ScaleAppear, currentCalibration.CalibrationName, currentCalibration.CalibrationValueX, currentCalibration.CalibrationUnit))
                {
                    form.WinROOFBridge = wrBridge;
                    form.LevelCorrectionPoints = levelCorrectionPoints.Count == 4 ? levelCorrectionPoints.ToArray() : null;
                    form.ShowDialog(this);
                }
            });
        }

        /// <summary>The full-size pixels of the floating image (or the first one), for dialogs.</summary>
        private ThumbDibImage SelectedImage
        {
            get
            {
                int i = multiImageStandard.FloatingImageIndex;
                return multiImageStandard.Count == 0 ? null : multiImageStandard[i >= 0 && i < multiImageStandard.Count ? i : 0];
            }
        }
        #endregion
    }
}
