/*
 * Holds the main window's controls and state, and moves images between the tray, the two preview
 * panels and disk in three viewing modes. Camera captures and tray files become file-map DIBs in
 * the temporary folder. AddImage then puts a full-size copy and a scaled thumbnail at the same
 * index of multiImageStandard and multiImageThumbnail, and the code keeps their order, base index
 * and floating index in step. _resizeScale, set by SetImageSize from the first image, converts
 * between full-size and thumbnail coordinates. Matching runs on a BackgroundWorkerET and moves the
 * images, and calibrations form a list headed by a one-pixel default that is written to an XML
 * file whenever one is selected. Initialize must run before the camera, capture or calibration
 * members are used, because it sets commonProps, the profile and the file-map folder.
 */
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
        #region Viewing mode and constants
        /// <summary>
        /// Set by ChangeMode, which handles leaving LiveWideVision on its own and closes the camera
        /// when leaving either of the other two modes.
        /// </summary>
        public enum ViewingMode
        {
            File,
            Camera,
            LiveWideVision
        }

        /// <summary>
        /// Lower bound for the longer side in CalculateResizeScale, so every image up to this size
        /// gets the thumbnail scale 320/1024 = 0.3125.
        /// </summary>
        private const int ResampledSizeMax = 1024;
        private const int ResampledSizeMin = 64;
        private const int LiveWideVisionTimerInitInterval = 66;
        /// <summary>
        /// Milliseconds that QuitCamera blocks the calling thread after closing a camera that was
        /// open.
        /// </summary>
        private const int VcamQuitWait = 500;
        #endregion

        #region Designer controls
        /// <summary>
        /// Disposed last in Dispose, after the camera and image buffers.
        /// </summary>
        private System.ComponentModel.Container components;
        private Button btnDisplayRange;
        private Button btnExit;
        private Button btnLevelCorrectionCancel;
        private Button btnLevelCorrectionClear;
        private Button btnLevelCorrectionSpecify;
        private Button buttonLiveWideVisionCapture;
        private Button buttonLiveZoomFit;
        private Button buttonLiveZoomIn;
        private Button buttonLiveZoomOut;
        private Button buttonLiveZoomPixel;
        private Button buttonStartLiveWideVision;
        private Button buttonStopLiveWideVision;
        private Button ultraButtonCameraExport;
        private Button ultraButtonCameraSetting;
        private Button ultraButtonCaptureClearAll;
        private Button ultraButtonCaptureClearOne;
        private Button ultraButtonDoAll;
        private Button ultraButtonDoStep;
        private Button ultraButtonExport;
        private Button ultraButtonFile;
        private Button ultraButtonFocus;
        private Button ultraButtonFocusReset;
        private Button ultraButtonInputCameraCapture;
        private Button ultraButtonInputFreeze;
        private Button ultraButtonInputLive;
        private Button ultraButtonInputTurn;
        private Button ultraButtonLiveWideVisionClearAll;
        private Button ultraButtonLiveWideVisionClearOne;
        private Button ultraButtonLiveWideVisionExport;
        private Button ultraButtonLiveWideVisionSetting;
        private Button ultraButtonPointMatching;
        private Button ultraButtonReConstract;
        private Button ultraButtonSaveBackImage;
        private Button ultraButtonSetIndicatorRect;
        private Button ultraButtonShedingProperty;
        private Button ultraButtonTilingProperty;
        private CheckBox ultraCheckLiveWideVisionVisible;
        private FolderBrowserDialog captomatorFolderBrowserDialog;
        private GroupBox groupCamera;
        private GroupBox groupCaptureFolder;
        private GroupBox groupCorrection;
        private GroupBox groupManualAdjust;
        private Label label1;
        private Label labelFocus;
        private Label labelLiveOpacity;
        private Label labelLiveOpacity1;
        private Label labelLiveOpacity2;
        private Label labelMaxFocus;
        private Label labelOpacity;
        private Label labelOverlap;
        private Label labelPixelValue1;
        private Label labelPixelValue2;
        private Label labelPixelValue3;
        private MenuStrip mnuMain;
        /// <summary>
        /// Shows the camera-mode live frame from the display memory of _pLiveImage, with the
        /// previous capture as an overlay placed by UpdateOverlapDirection.
        /// </summary>
        private CapturePanel capturePanel;
        /// <summary>
        /// Full-size panel; each of its images shares its index, base index and floating index with
        /// the same image in multiImageThumbnail.
        /// </summary>
        private MultiImagePanel multiImageStandard;
        /// <summary>
        /// Holds the same images as multiImageStandard, scaled by _resizeScale, in the same order.
        /// </summary>
        private MultiImagePanel multiImageThumbnail;
        private Panel panel1;
        private Panel pnlCameraModeInn;
        private Panel pnlCameraModeView;
        private Panel pnlFileModeView;
        private Panel pnlFocusIndicator;
        private Panel pnlImageTray;
        private Panel pnlLevelCorrection;
        private Panel pnlLiveWideVision;
        private Panel pnlMatching;
        private Panel pnlMultiImage;
        private Panel pnlOperationPanels;
        private Panel pnlPreview;
        private Panel pnlPreviewControl;
        private Panel pnlViewRange;
        private Panel pnlViewTop;
        private SaveFileDialog saveAutoGridTilingFileDialog;
        private TextBox textCaptureFile;
        private TextBox textFocus;
        private TextBox textMaxFocus;
        private TextBox textPixelValue1;
        private TextBox textPixelValue2;
        private TextBox textPixelValue3;
        /// <summary>
        /// Enabled only while camera-mode live view runs; RunWithLivePaused reads this state to
        /// decide what it must restart.
        /// </summary>
        private Timer timerCameraLive;
        /// <summary>
        /// Its Enabled state tells RunWithLivePaused whether Live Wide Vision live view has to be
        /// suspended and resumed.
        /// </summary>
        private Timer timerLiveWideVisionLive;
        private ToolStripComboBox cmbCalibrationList;
        private ToolStripMenuItem backAllImagesToImageTrayTool;
        private ToolStripMenuItem backImageToImageTrayTool;
        private ToolStripMenuItem calibrationManagerTool;
        private ToolStripMenuItem deleteTool;
        private ToolStripMenuItem fileMenuItem;
        private ToolStripMenuItem menuBGBackAll;
        private ToolStripMenuItem menuContextBack;
        private ToolStripMenuItem menuContextBackAll;
        private ToolStripMenuItem menuContextBase;
        private ToolStripMenuItem menuContextDelete;
        private ToolStripMenuItem menuContextPreview;
        private ToolStripMenuItem menuItemCameraBrightness;
        private ToolStripMenuItem menuItemCameraControl;
        private ToolStripMenuItem menuItemCameraResolution;
        private ToolStripMenuItem menuItemCameraSelect;
        private ToolStripMenuItem menuItemDeviceSetting;
        private ToolStripMenuItem menuItemMainProperty;
        private ToolStripMenuItem scaleSettingTool;
        private ToolStripMenuItem setCalibrationTool;
        private ToolStripMenuItem setToBaseImageTool;
        private ToolStripSeparator menuContextLine1;
        private ToolStripSeparator menuItem2;
        private ToolStripSeparator menuItem3;
        private ToolStripSeparator menuItemSplitDeviceSetting;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripSeparator toolStripSeparatorOpen;
        private ToolStripSeparator toolStripSeparatorViewMode;
        private AutoScrollPanel autoScrollPnlFocusIndicator;
        private AutoScrollPanel autoScrollPnlImageTray;
        private AutoScrollPanel autoScrollPnlLiveWideVision;
        private AutoScrollPanel autoScrollPnlMatching;
        private AutoScrollPanel pnlCameraMode;
        private CheckGroupBox checkEnableAjust;
        private CheckGroupBox checkFocusIndicator;
        private CheckGroupBox checkOverlap;
        private CheckGroupBox checkPixelValue;
        private CustomCheckBox checkBackRemove;
        private CustomCheckBox checkInputModeLive;
        private CustomCheckBox checkSnap;
        private CustomCheckBox chkLevelCorrection;
        private CustomCheckBox chkMicroscopeControl;
        private CustomContextMenuStrip contextBG;
        private CustomContextMenuStrip contextCamera;
        private CustomContextMenuStrip contextImage;
        private CustomHorizontalTrackBar trackImageTraySize;
        private CustomHorizontalTrackBar trackLiveOpacity;
        private CustomHorizontalTrackBar trackOverlap;
        private CustomNumericUpDown numericOverlap;
        private CustomProgressBar ultraProgressFocus;
        private CustomRadioButton radioOverlapBottom;
        private CustomRadioButton radioOverlapLeft;
        private CustomRadioButton radioOverlapRight;
        private CustomRadioButton radioOverlapTop;
        private CustomRadioButton radioPixelValueHLS;
        private CustomRadioButton radioPixelValueRGB;
        private CustomToolBar mnuTool;
        private CustomToolStripImageMenuItem scaleStatusTool;
        private CustomToolStripMenuItem aboutMenuItem;
        private CustomToolStripMenuItem autoStageModeMenuItem;
        private CustomToolStripMenuItem calibrationManagerMenuItem;
        private CustomToolStripMenuItem calibrationMenuItem;
        private CustomToolStripMenuItem calibrationToolBarMenuItem;
        private CustomToolStripMenuItem cameraModeMenuItem;
        private CustomToolStripMenuItem closeProjectMenuItem;
        private CustomToolStripMenuItem deleteMenuItem;
        private CustomToolStripMenuItem editMenuItem;
        private CustomToolStripMenuItem englishMenuItem;
        private CustomToolStripMenuItem fileModeMenuItem;
        private CustomToolStripMenuItem helpMenuItem;
        private CustomToolStripMenuItem imageOperateToolBarMenuItem;
        private CustomToolStripMenuItem imageTrayMenuItem;
        private CustomToolStripMenuItem japaneseMenuItem;
        private CustomToolStripMenuItem languageMenuItem;
        private CustomToolStripMenuItem liveWideVisionModeMenuItem;
        private CustomToolStripMenuItem matchingMenuItem;
        private CustomToolStripMenuItem openFileAutoGridTilingMenuItem;
        private CustomToolStripMenuItem openFileMenuItem;
        private CustomToolStripMenuItem openMenuItem;
        private CustomToolStripMenuItem openProjectAutoMenuItem;
        private CustomToolStripMenuItem openProjectCaptomatorMenuItem;
        private CustomToolStripMenuItem openProjectMenuItem;
        private CustomToolStripMenuItem quitMenuItem;
        private CustomToolStripMenuItem saveFileMenuItem;
        private CustomToolStripMenuItem saveProjectAsMenuItem;
        private CustomToolStripMenuItem saveProjectMenuItem;
        private CustomToolStripMenuItem scaleSettingMenuItem;
        private CustomToolStripMenuItem scaleStatusMenuItem;
        private CustomToolStripMenuItem setCalibrationMenuItem;
        private CustomToolStripMenuItem showHelpMenuItem;
        private CustomToolStripMenuItem startMenuMenuItem;
        private CustomToolStripMenuItem transferSettingMenuItem;
        private CustomToolStripMenuItem viewMenuItem;
        private CustomToolStripMenuItem windowScaleMenuItem;
        private CustomToolTip toolTipButton;
        private SplitContainerEx pnlFileMode;
        private SplitContainerEx pnlLiveWideVisionMode;
        private SplitContainerEx pnlView;
        private SplitContainerEx splitContainerVert;
        /// <summary>
        /// Files that are loaded but not yet placed; PlaceTrayImage moves them to the panels, and
        /// DeleteSelectedImage or ClearAllCaptureImages can send them back in file mode.
        /// </summary>
        private ThumbnailPanel imageTray;
        private ImageZoomControl imageZoomControl;
        /// <summary>
        /// Gets the tiling property in Initialize and shows its overlay after each matching; its
        /// previous and recent images are cleared whenever images are removed.
        /// </summary>
        private MatchingPare matchingPare;
        private ControlAlignment controlAlignCameraMovingHorz;
        private ControlAlignment controlAlignCameraMovingVert;
        #endregion

        #region State
        private CommonProperties commonProps;
        private FormStartMenu startMenu;
        private WinROOFBridge wrBridge;
        private string startupProjectFile;
        private Ini _profile;
        /// <summary>
        /// Starts as File; in this file only ChangeMode changes it.
        /// </summary>
        private ViewingMode currentViewingMode = ViewingMode.File;
        private LanguageTypes changeLanguageType = LanguageTypes.Unknown;
        private bool isChangeScale;
        /// <summary>
        /// Ties the zoom of both panels to imageZoomControl; SetImageSize sets its ResizeScale.
        /// </summary>
        private MultiImagePanelZoomController multiImageZoomController;

        // File mode: the file-map cache, the loaded files and what they hold.
        private string _strFileMapFolderPath;
        /// <summary>
        /// Passed to the project writer and to the save dialog.
        /// </summary>
        private FileTypes fileType;
        /// <summary>
        /// Together with images on the panels, this enables level correction; CloseProject resets
        /// it.
        /// </summary>
        private bool _bExist3DData;
        private string fileCalibrationName, fileCalibrationUnit;
        private double fileCalibration;
        /// <summary>
        /// Number used in the last capture file name; AddCaptureImage raises it before naming, and
        /// ClearAllCaptureImages sets it back to 0, so each new series starts at 1.
        /// </summary>
        private int _saveImageNum;
        /// <summary>
        /// Null until a project is opened or saved; RunMatching marks its location as modified.
        /// </summary>
        private ProjectInformation _projectInfomation;
        /// <summary>
        /// Extra image providers handed to the export dialog; CloseProject clears them.
        /// </summary>
        private Dictionary<string, IImageProvider> additionalProviders = new Dictionary<string, IImageProvider>();
        /// <summary>
        /// Thumbnail scale relative to full size; it stays 1.0 until SetImageSize sets it from the
        /// first image.
        /// </summary>
        private double _resizeScale = 1.0;
        /// <summary>
        /// Working images handed to every matcher this file creates.
        /// </summary>
        private FlexibleResizeDib _pPreviousImage = new FlexibleResizeDib();
        private FlexibleResizeDib _pRecentImage = new FlexibleResizeDib();
        /// <summary>
        /// Points for level correction; the export dialog receives them only when exactly four are
        /// set.
        /// </summary>
        private readonly List<Point> levelCorrectionPoints = new List<Point>();
        private bool levelCorrectionSpecifying;

        // Calibrations (CalibrationLists.xml), the first is "default".
        private readonly List<CalibrationItem> calibrations = new List<CalibrationItem>();
        /// <summary>
        /// In every path shown, this is an entry of calibrations, with the first entry as the
        /// fallback in LoadCalibrations.
        /// </summary>
        private CalibrationItem currentCalibration;

        // Camera and Live Wide Vision.
        private VcamHelperEx _vcamHelper;
        /// <summary>
        /// vcam file of the open camera or of the camera chosen last; Initialize reads it from the
        /// profile, and only a successful InitCamera replaces it.
        /// </summary>
        private string _strVcamFileName;
        /// <summary>
        /// _pLiveImage is the camera-mode live buffer, _pLiveOverlapImage a copy of the last
        /// capture shown over it, and _pCameraCaptureImage the one-shot buffer; each is created on
        /// first use and disposed in Dispose.
        /// </summary>
        private FlexibleResizeImageData _pLiveImage, _pLiveOverlapImage, _pCameraCaptureImage;
        private LiveWideVisionDibImage _liveWideVisionImage, _liveWideVisionImageThumb;
        /// <summary>
        /// Capture that the live matching uses as its base; it is reset when that capture is
        /// removed or when all images are cleared.
        /// </summary>
        private ThumbDibImage _liveWideVisionPrevCaptureDib;
        private LiveWideVisionLiveMatching liveWideVisionLiveMatching;
        private LiveWideVisionCaptureMatching liveWideVisionCaptureMathching;
        /// <summary>
        /// Region of the live image used for the focus and pixel value readouts.
        /// </summary>
        private Rectangle liveWideVisionIndicatorArea;
        // The measuring area being drawn on the live image, and the point it started at.
        private D2DrawFigure.D2DrawRectangle indicatorAreaFigure;
        private Point indicatorAreaStart;
        private JaldanixPixelFormat liveWideVisionPixelFormat;
        private bool isLiveWideVisionTiling;
        /// <summary>
        /// Time of the first capture of a series; the capture folder path is built from it, so the
        /// whole series shares one folder.
        /// </summary>
        private DateTime _firstCaptureDate;
        /// <summary>
        /// Receives the capture name settings at the first capture of each series.
        /// </summary>
        private readonly CaptureFileNameCreator captureFileNameCreator = new CaptureFileNameCreator(false);
        /// <summary>
        /// JPEG quality for captures, taken from the capture settings at the first capture of a
        /// series.
        /// </summary>
        private int captureJpegFileQuality = CaptureFileNameProperties.JpegHighQuality;
        /// <summary>
        /// Highest focus value seen so far; code in this file only ever raises it.
        /// </summary>
        private double maxFocusValue;
        #endregion

        #region Construction
        public event EventHandler ExitRequest;
        public event EventHandler ViewingModeChanged;

        /// <summary>
        /// Creates the window's controls in the application's font and scale.
        /// </summary>
        public FormMain()
        {
            this.InitializeComponent();
            ApplicationUIControlFont.SetApplicationFont(this);
            ApplicationScale.AutoFormScale(this);
            // Created after InitializeComponent because it needs the two panels and the zoom
            // control built there.
            this.multiImageZoomController = new MultiImagePanelZoomController(
                this.multiImageStandard, this.multiImageThumbnail, this.imageZoomControl);
            this.Text = TilingConfig.ApplicationTitle;
            // The designer's icon stays unless the configuration supplies one.
            if (TilingConfig.ApplicationIcon != null)
            {
                this.Icon = TilingConfig.ApplicationIcon;
            }
        }

        /// <summary>
        /// Closes the camera and frees the images.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stops the live timer and the camera before the buffers they fill are disposed.
                this.QuitCamera();
                this.DisposeLiveWideVisionImages();
                // Each buffer is disposed through a null check because some of them may never have
                // been created.
                foreach (var image in new[] { this._pPreviousImage, this._pRecentImage,
                    this._pLiveImage, this._pLiveOverlapImage, this._pCameraCaptureImage })
                {
                    image?.Dispose();
                }
                this.components?.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Called by the start menu
        public FormStartMenu StartMenu
        {
            get { return this.startMenu; }
            set { this.startMenu = value; }
        }

        public WinROOFBridge WinROOFBridge
        {
            get { return this.wrBridge; }
            set { this.wrBridge = value; }
        }

        /// <summary>
        /// Project opened when the window is first shown.
        /// </summary>
        public string StartupProjectFile
        {
            set { this.startupProjectFile = value; }
        }

        public ViewingMode CurrentViewingMode
        {
            get { return this.currentViewingMode; }
        }

        /// <summary>
        /// Language chosen in the menu; the program restarts in it when closed.
        /// </summary>
        public LanguageTypes ChangeLanguageType
        {
            get { return this.changeLanguageType; }
        }

        /// <summary>
        /// The window scale was changed; the program restarts when closed.
        /// </summary>
        public bool IsChangeScale
        {
            get { return this.isChangeScale; }
        }

        /// <summary>
        /// The screen holding the window bounds saved in the main profile.
        /// </summary>
        public static Screen GetStartupScreen()
        {
            // Static, so it opens its own profile instead of using _profile; default bounds give
            // the primary screen, otherwise the screen that holds the centre of the saved bounds.
            FormBoundsSetting bounds = LoadBounds(new Ini(TilingConfig.Instance.ProfileMainIniFilePath));
            return bounds.IsDefault ? Screen.PrimaryScreen : Screen.FromPoint(bounds.Center);
        }

        /// <summary>
        /// The window bounds saved in profile.
        /// </summary>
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
            this.commonProps = props;
            this._profile = new Ini(TilingConfig.Instance.ProfileMainIniFilePath);
            FormBoundsSetting bounds = LoadBounds(this._profile);
            // Saved bounds are applied only when the profile holds some; otherwise the designer's
            // start position stays.
            if (!bounds.IsDefault)
            {
                this.StartPosition = FormStartPosition.Manual;
                this.Bounds = new Rectangle(bounds.Location, bounds.Size);
                this.WindowState = bounds.WindowState;
            }
            // Every capture and tray image gets its texture and thumbnail copies in this folder.
            this._strFileMapFolderPath = TemporaryFolder.Path;
            Directory.CreateDirectory(this._strFileMapFolderPath);
            this.matchingPare.TilingProp = this.commonProps.TilingProperty;
            this.multiImageStandard.TransparentOverlap = this.multiImageThumbnail.TransparentOverlap =
                this.commonProps.TilingProperty.PreviewTransparent;
            this.checkBackRemove.Checked = this.commonProps.TilingProperty.ShadingOption;
            this._strVcamFileName = this._profile.GetValue("Camera", "VcamFile", "");
            // With no camera in the profile, the first camera in the list is used; if there is no
            // camera at all, the name stays empty and InitCamera fails.
            if (string.IsNullOrEmpty(this._strVcamFileName) && Camera.CameraList.Items.Length > 0)
            {
                this._strVcamFileName = Camera.CameraList.Items[0].FilePath;
            }
            // The list must be loaded before a bridge calibration is selected, because selecting
            // searches the list for an equal entry.
            this.LoadCalibrations();
            if (this.wrBridge != null && this.wrBridge.HasCalibration)
            {
                this.SelectCalibrationValueAddNew(new CalibrationItem(this.wrBridge.CalibrationName,
                    this.wrBridge.CalibrationValueX, this.wrBridge.CalibrationValueY, this.wrBridge.CalibrationUnit));
            }
            // No capture exists yet, so the overlay gets an empty size, a zero offset and an empty
            // overlap.
            this.UpdateOverlapDirection();
            this.UpdateControls();
        }

        /// <summary>
        /// Switches to file mode; false when refused.
        /// </summary>
        public bool ChangeModeFile()
        {
            return this.ChangeMode(ViewingMode.File);
        }

        /// <summary>
        /// Switches to camera mode; false when refused.
        /// </summary>
        public bool ChangeModeInputCamera()
        {
            return this.ChangeMode(ViewingMode.Camera);
        }

        /// <summary>
        /// Switches to Live Wide Vision mode; false when refused.
        /// </summary>
        public bool ChangeModeLiveWideVision()
        {
            return this.ChangeMode(ViewingMode.LiveWideVision);
        }

        /// <summary>
        /// Opens the camera given by WinROOF when it has one (noCameraMode false), otherwise the
        /// camera chosen last, and starts live view.
        /// </summary>
        public void BeginCameraMode(bool noCameraMode)
        {
            // When noCameraMode is true, the bridge's camera is ignored even if it has one.
            string vcam = (!noCameraMode && this.wrBridge != null && this.wrBridge.HasCamera)
                ? this.wrBridge.CameraFilePath : this._strVcamFileName;
            if (!this.InitCamera(vcam))
            {
                ETMessageBox.Show(this, MessageResource.StringCamInitFailed, MessageResource.Error,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (this.checkInputModeLive.Checked)
            {
                this.StartLive();
            }
            else
            {
                // Checking an unchecked box raises its change event; StartLive is called directly
                // only when the box is already checked, because then no change event would follow.
                this.checkInputModeLive.Checked = true;
            }
            this.UpdateControls();
        }

        /// <summary>
        /// Starts the microscope control when the edition and the licence allow it.
        /// </summary>
        public void InitMicroscope()
        {
            // A failure to start is logged and shown as a warning, and the check box still
            // reflects the manager's state afterwards.
            if (MicroscopeManager.Enabled)
            {
                try
                {
                    MicroscopeManager.StartControl(this, null);
                }
                catch (Exception ex)
                {
                    Logging.TraceLog.WriteExceptionInfo(ex);
                    ETMessageBox.Show(this, MessageResource.InitMicroscopeFailed, MessageResource.Error,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            this.chkMicroscopeControl.Enabled = MicroscopeManager.Enabled;
            this.chkMicroscopeControl.Checked = MicroscopeManager.ControlFormVisible;
        }

        #endregion

        #region Viewing modes
        /// <summary>
        /// Switches the operation panel, the view and the menus to the mode. Leaving a mode with
        /// images asks first (false when refused) and closes the camera.
        /// </summary>
        private bool ChangeMode(ViewingMode mode)
        {
            // Selecting the current mode again skips the question and the camera shutdown, but it
            // still refreshes the panels and raises ViewingModeChanged.
            if (mode != this.currentViewingMode)
            {
                if (this.multiImageStandard.Count > 0)
                {
                    if (ETMessageBox.Show(this, MessageResource.ClearAllImages, MessageResource.ClearCaption,
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
                    {
                        return false;
                    }
                    // Discards the images without returning them to the tray.
                    this.ClearAllCaptureImages(true);
                }
                // Live Wide Vision has its own end and image disposal; any other mode closes the
                // camera, and with no camera open that only stops the live timer.
                if (this.currentViewingMode == ViewingMode.LiveWideVision)
                {
                    this.EndLiveWideVisionMode();
                    this.DisposeLiveWideVisionImages();
                }
                else
                {
                    this.QuitCamera();
                }
            }
            this.currentViewingMode = mode;
            bool file = mode == ViewingMode.File, camera = mode == ViewingMode.Camera, live = mode == ViewingMode.LiveWideVision;
            this.pnlFileMode.Visible = this.pnlFileModeView.Visible = file;
            this.pnlCameraMode.Visible = this.pnlCameraModeView.Visible = camera;
            this.pnlLiveWideVisionMode.Visible = live;
            // Panel1 is hidden in Live Wide Vision, and in file mode unless matching is shown;
            // camera mode always shows it.
            this.pnlView.Panel1Collapsed = live || (file && !this.matchingMenuItem.Checked);
            this.pnlLevelCorrection.Visible = file;
            this.fileModeMenuItem.Checked = file;
            this.cameraModeMenuItem.Checked = camera;
            this.liveWideVisionModeMenuItem.Checked = live;
            this.openMenuItem.Enabled = this.saveProjectMenuItem.Enabled =
                this.saveProjectAsMenuItem.Enabled = this.closeProjectMenuItem.Enabled = file;
            this.imageTrayMenuItem.Enabled = this.matchingMenuItem.Enabled = file;
            // The ROI is hidden only in Live Wide Vision.
            this.multiImageStandard.VisibleRoi = this.multiImageThumbnail.VisibleRoi = !live;
            this.UpdateControls();
            this.ViewingModeChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Enables the buttons that need images, a camera or 3D data.
        /// </summary>
        private void UpdateControls()
        {
            // Each enabled state follows the counts at the time of the call, so callers run this
            // after every change to the images, the tray or the camera.
            bool images = this.multiImageStandard.Count > 0, tray = this.imageTray.ThumbImageCount > 0, camera = this._vcamHelper != null;
            this.ultraButtonExport.Enabled = this.ultraButtonCameraExport.Enabled = this.saveFileMenuItem.Enabled = images;
            this.ultraButtonDoStep.Enabled = this.ultraButtonDoAll.Enabled = tray;
            // Point matching and reconstruction need a pair, so at least two images.
            this.ultraButtonPointMatching.Enabled = this.ultraButtonReConstract.Enabled = this.multiImageStandard.Count > 1;
            this.backAllImagesToImageTrayTool.Enabled = this.menuContextBackAll.Enabled = this.menuBGBackAll.Enabled =
                images && this.currentViewingMode == ViewingMode.File;
            this.ultraButtonCaptureClearAll.Enabled = this.ultraButtonCaptureClearOne.Enabled = images;
            this.ultraButtonInputCameraCapture.Enabled = this.ultraButtonFocus.Enabled = this.ultraButtonSaveBackImage.Enabled = camera;
            this.ultraButtonInputLive.Enabled = this.ultraButtonInputFreeze.Enabled = this.checkInputModeLive.Enabled = camera;
            this.menuItemCameraControl.Enabled = this.menuItemCameraResolution.Enabled = this.menuItemCameraBrightness.Enabled = camera;
            this.menuItemDeviceSetting.Enabled = MicroscopeManager.Enabled;
            // Level correction needs 3D data and images; its three buttons follow only the check
            // box.
            this.chkLevelCorrection.Enabled = this._bExist3DData && images;
            this.btnLevelCorrectionSpecify.Enabled = this.btnLevelCorrectionClear.Enabled =
                this.btnLevelCorrectionCancel.Enabled = this.chkLevelCorrection.Checked;
            this.englishMenuItem.Checked = LanguageSwitcher.CurrentLanguage == LanguageTypes.English;
            this.japaneseMenuItem.Checked = LanguageSwitcher.CurrentLanguage == LanguageTypes.Japanese;
            // Japanese is offered only when that language is available.
            this.japaneseMenuItem.Enabled = LanguageSwitcher.AvailableLangages.Contains(LanguageTypes.Japanese);
        }
        #endregion

        #region Camera
        /// <summary>
        /// Opens the camera of the vcam file; false when it can't be opened.
        /// </summary>
        private bool InitCamera(string vcamFile)
        {
            // Any open camera is closed first, so a failed open leaves no camera at all.
            this.QuitCamera();
            if (string.IsNullOrEmpty(vcamFile))
            {
                return false;
            }
            this._vcamHelper = new VcamHelperEx(vcamFile);
            // CamInit reports success with 1; any other value disposes the helper and leaves
            // _vcamHelper null.
            if (this._vcamHelper.CamInit() != 1)
            {
                this._vcamHelper.Dispose();
                this._vcamHelper = null;
                return false;
            }
            // The name is stored only after success, so a file that fails to open never replaces
            // the last one that worked.
            this._strVcamFileName = vcamFile;
            return true;
        }

        /// <summary>
        /// Stops the live view and closes the camera.
        /// </summary>
        private void QuitCamera()
        {
            // Works with no camera open, because the stop and the close are both guarded by null
            // checks.
            this.StopLive();
            if (this._vcamHelper != null)
            {
                this._vcamHelper.CamQuit();
                this._vcamHelper.Dispose();
                this._vcamHelper = null;
                // The wait runs only when a camera was actually closed.
                System.Threading.Thread.Sleep(VcamQuitWait);
            }
        }

        /// <summary>
        /// Camera mode live view: frames of the camera's size into the capture panel.
        /// </summary>
        private void StartLive()
        {
            // Without a camera this does nothing, and the timer stays off.
            if (this._vcamHelper == null)
            {
                return;
            }
            int width, height, stride;
            JaldanixPixelFormat format;
            // The buffer is reallocated at the camera's current frame size on every start, so a
            // size changed while paused takes effect here.
            this._vcamHelper.GetFrameSize(out width, out height, out stride, out format);
            if (this._pLiveImage == null)
            {
                this._pLiveImage = new FlexibleResizeImageData();
            }
            this._pLiveImage.AllocMemory(width, height, format, null);
            this._pLiveImage.DisplayRange = CommonProperties.DisplayRange;
            // Set after AllocMemory, so the panel shows the buffer that was just allocated.
            this.capturePanel.pImageData = this._pLiveImage.DisplayImagePtr;
            this.capturePanel.UpdateImage();
            this._vcamHelper.StartLive();
            this.timerCameraLive.Start();
        }

        /// <summary>
        /// Stops the camera mode live view.
        /// </summary>
        private void StopLive()
        {
            // The timer stops first, then the camera's live feed if a camera is open.
            this.timerCameraLive.Stop();
            this._vcamHelper?.StopLive();
        }

        /// <summary>
        /// Runs action with the live view (camera or Live Wide Vision) paused; it restarts at the
        /// camera's size, which the action may have changed.
        /// </summary>
        private void RunWithLivePaused(Action action)
        {
            // Both states are read once before anything stops, so only what was running is
            // restarted; the restart sits in finally, so it also happens when action throws.
            bool live = this.timerCameraLive.Enabled, wide = this.timerLiveWideVisionLive.Enabled;
            if (live)
            {
                this.StopLive();
            }
            if (wide)
            {
                this.LiveWideVisionSuspendLive();
            }
            try
            {
                action();
            }
            finally
            {
                if (live)
                {
                    this.StartLive();
                }
                if (wide)
                {
                    this.LiveWideVisionResumeLive();
                }
            }
        }

        /// <summary>
        /// Shows one of the camera's dialogs.
        /// </summary>
        private void ShowCameraProperty(string name)
        {
            // Nothing is shown when no camera is open.
            if (this._vcamHelper != null)
            {
                this.RunWithLivePaused(() => this._vcamHelper.CamShowControlProperty(this.Handle, name));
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
            // The one-shot size can differ from the live frame size, so the capture buffer is
            // sized from CamGetOneShotSize on every capture.
            if (this._vcamHelper == null || !this._vcamHelper.CamGetOneShotSize(out width, out height, out stride, out format))
            {
                return false;
            }
            if (this._pCameraCaptureImage == null)
            {
                this._pCameraCaptureImage = new FlexibleResizeImageData();
            }
            this._pCameraCaptureImage.AllocMemory(width, height, format, null);
            this._pCameraCaptureImage.DisplayRange = CommonProperties.DisplayRange;
            bool captured = false;
            // A nonzero return from CamCaptureOneShot counts as a captured frame.
            this.RunWithLivePaused(() => captured = this._vcamHelper.CamCaptureOneShot(this._pCameraCaptureImage.SrcImagePtr) != 0);
            if (captured)
            {
                // IntPtr.Zero means no shaded image came back, and the raw capture is kept;
                // otherwise the shaded copy replaces the captured pixels and is then freed.
                IntPtr shaded = Stage.FormStageMain.DoShading(this.commonProps, this._pCameraCaptureImage.SrcImagePtr);
                if (shaded != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixCopyImageData(shaded, this._pCameraCaptureImage.SrcImagePtr);
                    JaldanixCommon.JaldanixFreeImageData(shaded);
                }
                // Called only after the source pixels are final.
                this._pCameraCaptureImage.UpdateImage();
            }
            return captured;
        }

        /// <summary>
        /// Adds a camera image matched to the last image, or at offset when it is not null, and
        /// shows the new image over the live view.
        /// </summary>
        private bool AddCameraImage(FlexibleResizeImageData image, Point? offset)
        {
            // For the first image of a series, the date, name settings, JPEG quality and thumbnail
            // scale are fixed here for the whole series; they must be set before AddCaptureImage
            // builds the folder and file name. A 1600x1200 image gives a scale of 320/1600 = 0.2.
            if (this.multiImageStandard.Count == 0)
            {
                this._firstCaptureDate = DateTime.Now;
                this.captureFileNameCreator.SetProperties(this.commonProps.CaptureProp.CaptureFileNameProperties);
                this.captureJpegFileQuality = this.commonProps.CaptureProp.CaptureFileNameProperties.JpegQuality;
                double scale = CalculateResizeScale(image.Size.Width, image.Size.Height);
                this.SetImageSize(image.Size.Width, image.Size.Height, image.PixelFormat, scale, null);
            }
            // The thumbnail uses _resizeScale, which was just set for a first image; it is freed
            // in finally whether or not adding succeeds.
            IntPtr thumb = TilingUtility.ResizeImageData(image.SrcImagePtr, this._resizeScale);
            try
            {
                // first is read before adding; afterwards the new image is at Count - 1 and the
                // previous one at Count - 2, so with three images the match runs from 1 to 2.
                bool first = this.multiImageStandard.Count == 0;
                // A null offset places the image on top of the last one, and the matching that
                // follows finds its actual place.
                if (!this.AddCaptureImage(image.SrcImagePtr, thumb, offset ?? this.NextImageOffset()))
                {
                    return false;
                }
                if (!first)
                {
                    this.MatchImages(this.multiImageStandard.Count - 2, this.multiImageStandard.Count - 1);
                }
            }
            finally
            {
                JaldanixCommon.JaldanixFreeImageData(thumb);
            }
            this.UpdateMagnification();
            if (this._pLiveOverlapImage == null)
            {
                this._pLiveOverlapImage = new FlexibleResizeImageData();
            }
            // The new capture becomes the overlay shown against the live view, and the overlay is
            // positioned again for its size.
            this._pLiveOverlapImage.CopyImageData(image.SrcImagePtr);
            this._pLiveOverlapImage.DisplayRange = CommonProperties.DisplayRange;
            this.UpdateOverlapDirection();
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
                // The folder depends on _firstCaptureDate, so every capture of a series lands in
                // the same folder.
                string folder = this.commonProps.CaptureProp.CreateFolderPath(this._firstCaptureDate);
                Directory.CreateDirectory(folder);
                ImageData data = image.MarshalPtrToImageData();
                Size size = new Size(data.Width, data.Height);
                // Checks for room for the raw image size before writing; any exception from here
                // on is logged, shown and turned into false.
                DiskFreeSpaceChecker.Check(folder, FileSize.GetD2ImageSize(data.PixelFormat, size.Width, size.Height));
                // The counter rises before naming, so the first capture after a reset is number 1;
                // a failure later in this block still uses up the number.
                string path = Path.Combine(folder, this.captureFileNameCreator.CreateFileName(++this._saveImageNum));
                this.SaveImageData(image, path);
                // The file-map copies reuse the capture's base name: a capture name.jpg gives
                // name.bmp (or name.tif for 16-bit data) and name_s.bmp for the thumbnail.
                string texture = SaveFileMapImage(image, Path.Combine(this._strFileMapFolderPath, Path.GetFileNameWithoutExtension(path)));
                string thumb = SaveFileMapImage(thumbImage,
                    Path.Combine(this._strFileMapFolderPath, Path.GetFileNameWithoutExtension(path) + "_s"));
                // Both sizes are the full-size image's, because the texture is an unscaled copy.
                this.AddImage(new ImageFileData(path, size, texture, size), OpenFileMapDib(texture), OpenFileMapDib(thumb), offset);
                this.textCaptureFile.Text = path;
                return true;
            }
            catch (Exception ex)
            {
                Logging.TraceLog.WriteExceptionInfo(ex);
                ETMessageBox.Show(this, ex.Message, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Writes a captured image in the format its extension names (JPEG at the chosen quality otherwise).
        /// </summary>
        private void SaveImageData(IntPtr image, string path)
        {
            // The extension is compared in lower case; only .tif and .bmp select their own
            // writers, and any other extension gets the JPEG writer.
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".tif":
                    JaldanixCommon.JaldanixSaveImageDataToTiff(image, path);
                    break;
                case ".bmp":
                    JaldanixCommon.JaldanixSaveImageDataToBmp(image, path);
                    break;
                default:
                    JaldanixCommon.JaldanixSaveImageDataToJpeg(image, path, this.captureJpegFileQuality);
                    break;
            }
        }

        /// <summary>
        /// Adds one image to both panels; offset is in full-size coordinates.
        /// </summary>
        private void AddImage(ImageFileData imageFile, IFileMapDIB standard, IFileMapDIB thumbnail, Point offset)
        {
            // Count before adding is the new image's index in both panels, and adding to both
            // panels keeps their order in step.
            int number = this.multiImageStandard.Count;
            this.multiImageStandard.AddDibImage(new ThumbDibImage(standard, offset, number, imageFile), false);
            this.multiImageThumbnail.AddDibImage(new ThumbDibImage(thumbnail, this.ToThumbnail(offset), number, imageFile), false);
            // The newest image becomes the floating image; the base is set only for the first
            // image and is otherwise left alone.
            this.multiImageStandard.FloatingImageIndex = this.multiImageThumbnail.FloatingImageIndex = number;
            if (number == 0)
            {
                this.multiImageStandard.BaseImageIndex = this.multiImageThumbnail.BaseImageIndex = 0;
            }
            this.UpdateMultiImageFrame();
            this.UpdateControls();
        }

        /// <summary>
        /// The full-size and thumbnail DIBs of a loaded file: its texture and a reduced copy
        /// written to the file-map folder.
        /// </summary>
        private void CreateFileMapDibs(ImageFileData imageFile, out IFileMapDIB standard, out IFileMapDIB thumbnail)
        {
            string texture = imageFile.TextureFilePath;
            // standard is first opened on the texture so that shading has pixels to work on.
            standard = OpenFileMapDib(texture);
            IntPtr data = standard.GetImageData();
            IntPtr shaded = Stage.FormStageMain.DoShading(this.commonProps, data);
            // When shading returns an image, the unshaded DIB is released and disposed, and the
            // shaded pixels are saved with the suffix _b and reopened, so standard ends up over
            // the shaded copy: a.bmp becomes a_b.bmp.
            if (shaded != IntPtr.Zero)
            {
                standard.ReleaseImageData(data);
                standard.Dispose();
                texture = SaveFileMapImage(shaded,
                    Path.Combine(this._strFileMapFolderPath, Path.GetFileNameWithoutExtension(texture) + "_b"));
                JaldanixCommon.JaldanixFreeImageData(shaded);
                standard = OpenFileMapDib(texture);
                data = standard.GetImageData();
            }
            // The thumbnail is made from whatever pixels standard now holds, and its name adds _s:
            // a.bmp gives a_s.bmp, and a shaded image gives a_b_s.bmp.
            IntPtr resized = TilingUtility.ResizeImageData(data, this._resizeScale);
            // The pixel pointer is released once the resized copy exists; the resized copy is
            // freed in finally after it has been written.
            standard.ReleaseImageData(data);
            try
            {
                thumbnail = OpenFileMapDib(SaveFileMapImage(resized,
                    Path.Combine(this._strFileMapFolderPath, Path.GetFileNameWithoutExtension(texture) + "_s")));
            }
            finally
            {
                JaldanixCommon.JaldanixFreeImageData(resized);
            }
        }

        /// <summary>
        /// Writes an image of the file-map folder: TIFF for 16-bit images, else bitmap.
        /// </summary>
        private static string SaveFileMapImage(IntPtr image, string pathWithoutExtension)
        {
            JaldanixPixelFormat format = image.MarshalPtrToImageData().PixelFormat;
            // Only Gray16 and Bgr48 are written as TIFF, and every other format as bitmap; the
            // return value is the full path with the extension that was chosen.
            if (format == JaldanixPixelFormat.Gray16 || format == JaldanixPixelFormat.Bgr48)
            {
                JaldanixCommon.JaldanixSaveImageDataToTiff(image, pathWithoutExtension + ".tif");
                return pathWithoutExtension + ".tif";
            }
            JaldanixCommon.JaldanixSaveImageDataToBmp(image, pathWithoutExtension + ".bmp");
            return pathWithoutExtension + ".bmp";
        }

        /// <summary>
        /// A DIB over an image file of the file-map folder (TIFF or bitmap).
        /// </summary>
        private static IFileMapDIB OpenFileMapDib(string path)
        {
            // StartsWith lets both .tif and .tiff open as TIFF; any other extension opens as
            // bitmap.
            return Path.GetExtension(path).ToLowerInvariant().StartsWith(".tif") ? new FileMapDIBTiff(path) : new FileMapDIB(path);
        }

        /// <summary>
        /// A full-size position in thumbnail coordinates.
        /// </summary>
        private Point ToThumbnail(Point offset)
        {
            // The casts truncate toward zero: (1001, -5) at a scale of 0.3125 gives (312, -1).
            return new Point((int)(offset.X * this._resizeScale), (int)(offset.Y * this._resizeScale));
        }

        /// <summary>
        /// Where the next image lies from the previous one; the overlap direction names the side
        /// of the new image that overlaps (left: the camera moves right).
        /// </summary>
        private Point OverlapDirection
        {
            get
            {
                // Left gives (1,0), right (-1,0) and top (0,1); bottom, or no button checked,
                // gives (0,-1).
                return this.radioOverlapLeft.Checked ? new Point(1, 0) : this.radioOverlapRight.Checked ? new Point(-1, 0)
                     : this.radioOverlapTop.Checked ? new Point(0, 1) : new Point(0, -1);
            }
        }

        /// <summary>
        /// Place for a new image: on the last image, so that the matching searches the whole
        /// overlap from a zero initial offset (as the live matching does).
        /// </summary>
        private Point NextImageOffset()
        {
            if (this.multiImageStandard.Count == 0)
            {
                // The first image sits at the origin.
                return Point.Empty;
            }
            return this.multiImageStandard[this.multiImageStandard.Count - 1].Offset;
        }

        /// <summary>
        /// Places the previous capture against the live view on the overlap side and shows the
        /// overlap with the chosen opacity.
        /// </summary>
        private void UpdateOverlapDirection()
        {
            // Without a previous capture the size is empty, which gives a zero offset and an empty
            // overlap.
            Size size = this._pLiveOverlapImage != null ? this._pLiveOverlapImage.Size : Size.Empty;
            double rate = (double)this.numericOverlap.Value / 100.0;
            this.capturePanel.VisibleOverlap = this.checkOverlap.Checked;
            this.capturePanel.Transparent = this.trackOverlap.Value;
            // The overlay is shifted against the direction by the part that does not overlap. With
            // width 1000, overlap 20 % and left checked: (int)(1000*0.2) = 200, offset X =
            // -(1000-200) = -800, and the intersection below spans x 0 to 200, the strip shared
            // with the live view.
            this.capturePanel.OverlayOffset = new Point(-this.OverlapDirection.X * (size.Width - (int)(size.Width * rate)),
                -this.OverlapDirection.Y * (size.Height - (int)(size.Height * rate)));
            this.capturePanel.OverlapRectangle = Rectangle.Intersect(new Rectangle(Point.Empty, size),
                new Rectangle(this.capturePanel.OverlayOffset, size));
            this.capturePanel.Invalidate();
        }

        /// <summary>
        /// Matches images[floating] to images[baseIndex] (rough matching around their present
        /// places) and moves it, with its thumbnail; the pair becomes the base and floating images.
        /// </summary>
        private void MatchImages(int baseIndex, int floating)
        {
            // Negative or equal indexes do nothing.
            if (baseIndex < 0 || floating < 0 || baseIndex == floating)
            {
                return;
            }
            // The matcher receives only the pair, so inside it the base is element 0 and the
            // floating image element 1; SetMatchedImages then applies the panel indexes again.
            var images = new[] { this.multiImageStandard[baseIndex], this.multiImageStandard[floating] };
            var thumbs = new[] { this.multiImageThumbnail[baseIndex], this.multiImageThumbnail[floating] };
            this.RunMatching(bgw => new ImageMapMatcher(images, thumbs, this._pPreviousImage, this._pRecentImage,
                this._resizeScale, this.matchingPare, this.multiImageStandard, this.multiImageThumbnail).FreeMatch(bgw));
            this.SetMatchedImages(baseIndex, floating);
        }

        /// <summary>
        /// Makes the pair matched last the base and floating images of both panels (the matcher
        /// numbers them in the part of the images it was handed).
        /// </summary>
        private void SetMatchedImages(int baseIndex, int floating)
        {
            this.multiImageStandard.BaseImageIndex = this.multiImageThumbnail.BaseImageIndex = baseIndex;
            this.multiImageStandard.FloatingImageIndex = this.multiImageThumbnail.FloatingImageIndex = floating;
            this.UpdateMultiImageFrame();
        }

        /// <summary>
        /// Runs a matching job on a worker with the progress dialog.
        /// </summary>
        private void RunMatching(Action<BackgroundWorkerET> match)
        {
            using (var bgw = new BackgroundWorkerET())
            {
                bgw.ProgressDialogMessageText = MessageResource.MatchingRemainMessage;
                // The lambda runs on the worker, and Succeed is reported only when the job was not
                // cancelled.
                bgw.DoWork(args =>
                {
                    match(bgw);
                    if (!bgw.Canceled)
                    {
                        bgw.Succeed();
                    }
                }, null, true);
                // Only a failure shows a message; a cancel passes without one.
                if (bgw.Result == BackgroundWorkerResults.Failuer)
                {
                    ETMessageBox.Show(this, bgw.ErrorMessage, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            // These steps run after success, cancel and failure alike: the overlay is shown, an
            // open project's location is marked as modified, and both panels are redrawn.
            this.matchingPare.VisibleOverlay = true;
            this.matchingPare.Invalidate(true);
            if (this._projectInfomation != null)
            {
                this._projectInfomation.ModifiedLocation = true;
            }
            this.UpdateMultiImageFrame();
        }

        /// <summary>
        /// Matches all images again from their overlaps (grid or project layouts).
        /// </summary>
        private void MatchAllImages()
        {
            if (this.multiImageStandard.Count < 2)
            {
                return;
            }
            // The arrays are snapshots taken on the UI thread before the worker starts.
            var images = this.multiImageStandard.Images.ToArray();
            var thumbs = this.multiImageThumbnail.Images.ToArray();
            this.RunMatching(bgw =>
            {
                using (var matcher = new ImageMapOverlapMatcher(images, thumbs, this._pPreviousImage, this._pRecentImage,
                    this._resizeScale, this.matchingPare, this.multiImageStandard, this.multiImageThumbnail))
                {
                    // The matcher is disposed on the worker when DoMatch returns or throws.
                    matcher.DoMatch(bgw);
                }
            });
        }

        /// <summary>
        /// Gives every thumbnail the scaled place of its full-size image.
        /// </summary>
        private void SyncThumbnailOffsets()
        {
            // Stops at the shorter panel, so if the counts differ, the extra thumbnails keep their
            // offsets.
            for (int i = 0; i < this.multiImageStandard.Count && i < this.multiImageThumbnail.Count; i++)
            {
                this.multiImageThumbnail[i].Offset = this.ToThumbnail(this.multiImageStandard[i].Offset);
            }
        }

        /// <summary>
        /// Redraws the frames and images of both panels.
        /// </summary>
        private void UpdateMultiImageFrame()
        {
            this.multiImageStandard.UpdateFrame();
            this.multiImageThumbnail.UpdateFrame();
            this.multiImageStandard.Invalidate();
            this.multiImageThumbnail.Invalidate();
        }

        /// <summary>
        /// Applies the present zoom again after the layout of the images changed.
        /// </summary>
        private void UpdateMagnification()
        {
            this.multiImageZoomController.UpdateMagnification(null, null, true);
        }

        /// <summary>
        /// Removes the floating image from both panels (back to the tray in file mode).
        /// </summary>
        private void DeleteSelectedImage(bool backToTray = false)
        {
            int index = this.multiImageStandard.FloatingImageIndex;
            // An out-of-range floating index, such as -1 on an empty panel, does nothing.
            if (index < 0 || index >= this.multiImageStandard.Count)
            {
                return;
            }
            // Only in file mode does the image's file go back to the tray.
            if (backToTray && this.currentViewingMode == ViewingMode.File)
            {
                this.imageTray.AddFileList(new[] { this.multiImageStandard[index].ImageFileData });
            }
            // The same index is removed from both panels to keep them in step.
            this.multiImageStandard.DeleteImage(index);
            this.multiImageThumbnail.DeleteImage(index);
            int last = this.multiImageStandard.Count - 1;
            // The last image becomes the floating image, or -1 when no images are left.
            this.multiImageStandard.FloatingImageIndex = this.multiImageThumbnail.FloatingImageIndex = last;
            // The base goes back to the first image when it was the one removed or now lies past
            // the end; indexes above the removed one are not shifted, so with base 2 in three
            // images, deleting image 0 sets the base to 0. With no images left it becomes -1.
            if (this.multiImageStandard.BaseImageIndex > last || this.multiImageStandard.BaseImageIndex == index)
            {
                this.multiImageStandard.BaseImageIndex = this.multiImageThumbnail.BaseImageIndex = last >= 0 ? 0 : -1;
            }
            this.matchingPare.PreviousImage = this.matchingPare.RecentImage = null;
            this.UpdateMultiImageFrame();
            // The fit zoom is recalculated only while fit is selected.
            if (this.imageZoomControl.ButtonZoomFit.Checked)
            {
                this.UpdateMagnification();
            }
            if (this.currentViewingMode == ViewingMode.LiveWideVision)
            {
                this.UpdateLiveWideVisionControls();
            }
            this.UpdateControls();
        }

        /// <summary>
        /// Removes every image from the panels (back to the tray in file mode unless discard).
        /// </summary>
        private void ClearAllCaptureImages(bool discard)
        {
            // Without discard, camera and Live Wide Vision modes ask first, while file mode asks
            // nothing and returns every image's file to the tray.
            if (!discard && this.currentViewingMode != ViewingMode.File && this.multiImageStandard.Count > 0 &&
                ETMessageBox.Show(this, MessageResource.ClearAllImages, MessageResource.ClearCaption,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
            {
                return;
            }
            if (!discard && this.currentViewingMode == ViewingMode.File && this.multiImageStandard.Count > 0)
            {
                this.imageTray.AddFileList(this.multiImageStandard.Images.ToArray().Select(i => i.ImageFileData).ToArray());
            }
            // Resets both panels, their indexes, the live base, the matching pair, the name
            // counter, the level points and the drawn figures, so the next image starts a new
            // series.
            this.multiImageStandard.Clear();
            this.multiImageThumbnail.Clear();
            this.multiImageStandard.BaseImageIndex = this.multiImageThumbnail.BaseImageIndex = -1;
            this.multiImageStandard.FloatingImageIndex = this.multiImageThumbnail.FloatingImageIndex = -1;
            this._liveWideVisionPrevCaptureDib = null;
            this.matchingPare.PreviousImage = this.matchingPare.RecentImage = null;
            this._saveImageNum = 0;
            this.levelCorrectionPoints.Clear();
            this.multiImageStandard.D2Figures.Clear();
            this.multiImageThumbnail.D2Figures.Clear();
            this.textCaptureFile.Text = "";
            this.UpdateMultiImageFrame();
            if (this.currentViewingMode == ViewingMode.LiveWideVision)
            {
                this.UpdateLiveWideVisionControls();
            }
            this.UpdateControls();
        }

        /// <summary>
        /// Sets the size the images are shown at and the scale of the thumbnails.
        /// </summary>
        private void SetImageSize(int width, int height, JaldanixPixelFormat format, double resizeScale, ETColorPalette palette)
        {
            this._resizeScale = resizeScale;
            // Ratio of the truncated thumbnail width to the full width, with both kept at 1 or
            // more: width 1000 at 0.3125 gives 312/1000 = 0.312, slightly below _resizeScale.
            this.multiImageZoomController.ResizeScale = (double)Math.Max((int)(width * resizeScale), 1) / Math.Max(width, 1);
            this.multiImageThumbnail.ScaleZoom = resizeScale;
        }

        /// <summary>
        /// Thumbnail scale: 320 pixels on the longer side, 0.3125 up to 1024 pixels.
        /// </summary>
        private static double CalculateResizeScale(int width, int height)
        {
            // 640x480 gives 320/1024 = 0.3125 and a 200x150 thumbnail; 2048x1536 gives 320/2048 =
            // 0.15625 and a 320x240 thumbnail.
            return 320.0 / Math.Max(Math.Max(width, height), ResampledSizeMax);
        }

        /// <summary>
        /// The size of an image of size at scale.
        /// </summary>
        private static Size CalculateResizeDibSize(Size size, double scale)
        {
            return TilingUtility.CalculateResizeImageSize(size.Width, size.Height, scale);
        }

        /// <summary>
        /// Writes the height map list to path as XML.
        /// </summary>
        private void SaveHeigtMap(ArrayList heightMaps, string path)
        {
            using (var fs = new FileStream(path, FileMode.Create))
            {
                // The extra type lets the serializer write HeightMapImageInfo entries held in the
                // untyped list; FileMode.Create replaces an existing file.
                new XmlSerializer(typeof(ArrayList), new[] { typeof(HeightMapImageInfo) }).Serialize(fs, heightMaps);
            }
        }
        #endregion

        #region Live Wide Vision
        private Rectangle LiveWideVisionIndicatorDefaultArea
        {
            get
            {
                Size s = this._liveWideVisionImage.Size;
                // The central half of the live image, so _liveWideVisionImage must be set: 640x480
                // gives x 160, y 120, 320 by 240.
                return new Rectangle(s.Width / 4, s.Height / 4, s.Width / 2, s.Height / 2);
            }
        }

        /// <summary>
        /// Makes image index of the panels the base the live image is matched against.
        /// </summary>
        private void LiveWideVisionChangeBaseImage(int index)
        {
            // The capture becomes the base of both the capture matching and the live matching,
            // each of which takes its pixels from its own panel's image at index.
            this._liveWideVisionPrevCaptureDib = this.LiveWideVisionCaptureMatchingImagePanel[index];
            ChangeBaseImage(this.LiveWideVisionLiveMatchingImagePanel[index], this.liveWideVisionLiveMatching.ChangeBaseImage);
            ChangeBaseImage(this._liveWideVisionPrevCaptureDib, this.liveWideVisionCaptureMathching.ChangeBaseImage);
            this.multiImageStandard.BaseImageIndex = this.multiImageThumbnail.BaseImageIndex = index;
            this.LiveWideVisionSetLastCaptureImageFrame();
        }

        /// <summary>
        /// Hands the pixels of image to change (a matching's base image setter).
        /// </summary>
        private static void ChangeBaseImage(ThumbDibImage image, Action<IntPtr> change)
        {
            // The pointer is released in finally, even when the setter throws.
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

        /// <summary>
        /// Frames the base image of the live matching in both panels.
        /// </summary>
        private void LiveWideVisionSetLastCaptureImageFrame()
        {
            // Both panels are read at the same i, which relies on their shared order.
            for (int i = 0; i < this.multiImageStandard.Count; i++)
            {
                bool isBase = i == this.multiImageStandard.BaseImageIndex;
                this.multiImageStandard[i].VisibleFixedFrame = this.multiImageThumbnail[i].VisibleFixedFrame = isBase;
            }
            this.multiImageStandard.Invalidate();
            this.multiImageThumbnail.Invalidate();
        }

        /// <summary>
        /// Focus value and mean pixel value (RGB or HLS) of the indicator area of the live image.
        /// </summary>
        private void LiveWideVisionUpdateIndicator(IntPtr imageData)
        {
            if (this.checkFocusIndicator.Checked)
            {
                double focus;
                // Focus is measured only inside the indicator area, and the bar shows it relative
                // to the best value seen: Maximum 100, focus 30 and best 60 give 50. The best
                // already includes the current value, so for nonnegative values the bar stays
                // within Maximum.
                JaldanixProcessing.JaldanixGetFocusValue(imageData, this.liveWideVisionIndicatorArea, out focus);
                this.maxFocusValue = Math.Max(this.maxFocusValue, focus);
                this.textFocus.Text = focus.ToString("F1");
                this.textMaxFocus.Text = this.maxFocusValue.ToString("F1");
                // The bar stays at zero until a positive focus has been seen, which also avoids
                // dividing by zero.
                this.ultraProgressFocus.Value = this.maxFocusValue > 0
                    ? (int)(focus * this.ultraProgressFocus.Maximum / this.maxFocusValue) : 0;
            }
            if (this.checkPixelValue.Checked)
            {
                int a, b, c;
                // The same three boxes show either the RGB or the HLS averages of the indicator
                // area, depending on the radio button.
                if (this.radioPixelValueRGB.Checked)
                {
                    JaldanixProcessing.JaldanixGetAverageValueRGB(imageData, this.liveWideVisionIndicatorArea, out a, out b, out c);
                }
                else
                {
                    JaldanixProcessing.JaldanixGetAverageValueHLS(imageData, this.liveWideVisionIndicatorArea, out a, out b, out c);
                }
                this.textPixelValue1.Text = a.ToString();
                this.textPixelValue2.Text = b.ToString();
                this.textPixelValue3.Text = c.ToString();
            }
        }

        /// <summary>
        /// After an image was removed the live matching goes on from the last image left.
        /// </summary>
        private void LiveWideVisionMultiImagePanelImageRemoved(object sender, ImageCollectionChangedEventArgs e)
        {
            // Acts only when the removed image is the current base and the event comes from the
            // collection of the capture matching panel.
            if (e.Image != this._liveWideVisionPrevCaptureDib || sender != this.LiveWideVisionCaptureMatchingImagePanel.Images)
            {
                return;
            }
            this._liveWideVisionPrevCaptureDib = null;
            int last = this.LiveWideVisionCaptureMatchingImagePanel.Count - 1;
            if (last >= 0 && this.LiveWideVisionLiveMatchingImagePanel.Count > last)
            {
                // Deferred with BeginInvoke so the base changes after the removal has finished;
                // last is fixed when the event fires, and the check above requires the live
                // matching panel to hold that index too.
                this.BeginInvoke((MethodInvoker)(() => this.LiveWideVisionChangeBaseImage(last)));
            }
        }

        /// <summary>
        /// The live image was dragged in the full-size panel: the thumbnail follows.
        /// </summary>
        private void standardLiveImageDragged(object sender, EventArgs e)
        {
            // The thumbnail offset is the full-size offset scaled down by _resizeScale.
            this._liveWideVisionImageThumb.Offset = this.ToThumbnail(this._liveWideVisionImage.Offset);
            this.InvalidateLiveWideVisionView();
        }

        /// <summary>
        /// The live image was dragged in the thumbnail panel: the full-size one follows.
        /// </summary>
        private void thumbnailLiveImageDragged(object sender, EventArgs e)
        {
            Point p = this._liveWideVisionImageThumb.Offset;
            // Inverse of ToThumbnail with truncation: 100 at 0.3125 gives 320, but 101 gives 323,
            // which maps back to 100.
            this._liveWideVisionImage.Offset = new Point((int)(p.X / this._resizeScale), (int)(p.Y / this._resizeScale));
            this.InvalidateLiveWideVisionView();
        }
        #endregion

        #region Calibrations (IMicroscopeCalibrationManager)
        private static string CalibrationFilePath
        {
            // Kept in the application data folder.
            get { return ApplicationSetting.CombineAppDataFolder("CalibrationLists.xml"); }
        }

        public CalibrationItem[] Calibrations
        {
            // Returns a new array on each call, so changing the array leaves the list as it is.
            get { return this.calibrations.ToArray(); }
        }

        /// <summary>
        /// Selects the calibration of the name, keeps it and shows it.
        /// </summary>
        public void SelectCalibration(string _name)
        {
            CalibrationItem item = this.calibrations.Find(c => c.CalibrationName == _name);
            // An unknown name, or the name already selected, changes nothing and writes nothing.
            if (item != null && item != this.currentCalibration)
            {
                this.currentCalibration = item;
                this.SaveCalibrations();
                this.UpdateCalibrationCombo();
            }
        }

        /// <summary>
        /// The saved calibration list, "default" (1 pixel) first.
        /// </summary>
        private void LoadCalibrations()
        {
            this.calibrations.Clear();
            // The default entry is rebuilt on every load, and saved entries named default (after
            // trimming) are dropped, so only one default exists.
            this.calibrations.Add(new CalibrationItem("default", 1.0, 1.0, "pixel"));
            CalibrationItem[] items;
            CalibrationItem selected = null;
            // A missing file or a failed load leaves only the default.
            if (File.Exists(CalibrationFilePath) && CalibrationListPersister.Load(CalibrationFilePath, out items, out selected))
            {
                this.calibrations.AddRange(items.Where(c => c.CalibrationName.Trim() != "default"));
            }
            // The saved selection is looked up by Equals first, then by name, and falls back to
            // the default, so an entry with the same name but other values is still picked.
            this.currentCalibration = this.calibrations.Find(c => c.Equals(selected))
                ?? this.calibrations.Find(c => selected != null && c.CalibrationName == selected.CalibrationName)
                ?? this.calibrations[0];
            this.UpdateCalibrationCombo();
        }

        /// <summary>
        /// Writes the calibration list and the selected one.
        /// </summary>
        private void SaveCalibrations()
        {
            try
            {
                // Only DiskFreeSpaceException is caught and shown; other exceptions reach the
                // caller.
                CalibrationListPersister.Save(CalibrationFilePath, this.calibrations.ToArray(), this.currentCalibration);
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
            // An equal entry already in the list is selected as it is, and item is not added.
            CalibrationItem found = this.calibrations.Find(c => c.Equals(item));
            if (found == null)
            {
                string name = item.CalibrationName;
                // The loop tests the current name and rebuilds it from the original on each pass:
                // with Cal and Cal(2) in use, Cal becomes Cal(2), then Cal(3), and that is added.
                // item itself is renamed.
                for (int n = 2; this.calibrations.Exists(c => c.CalibrationName == item.CalibrationName); n++)
                {
                    item.CalibrationName = string.Format("{0}({1})", name, n);
                }
                this.calibrations.Add(found = item);
            }
            this.currentCalibration = found;
            this.SaveCalibrations();
            this.UpdateCalibrationCombo();
        }

        /// <summary>
        /// Fills the calibration box and gives the panels the current calibration.
        /// </summary>
        private void UpdateCalibrationCombo()
        {
            this.cmbCalibrationList.Items.Clear();
            this.cmbCalibrationList.Items.AddRange(this.calibrations.Select(c => (object)c.CalibrationName).ToArray());
            // Every path shown sets currentCalibration to an entry of the list, so the index is
            // found.
            this.cmbCalibrationList.SelectedIndex = this.calibrations.IndexOf(this.currentCalibration);
            foreach (var panel in new[] { this.multiImageStandard, this.multiImageThumbnail })
            {
                // Both panels get the X value and the unit; the capture panel gets only the X
                // value.
                panel.SourceImageCalibration = this.currentCalibration.CalibrationValueX;
                panel.SetScaleUnit(this.currentCalibration.CalibrationUnit);
            }
            this.capturePanel.SourceImageCalibration = this.currentCalibration.CalibrationValueX;
        }
        #endregion

        #region Files and projects
        /// <summary>
        /// The file selection dialog; null when cancelled.
        /// </summary>
        private List<string> SelectFiles()
        {
            using (var form = new FormFileSelecter())
            {
                // On OK the dialog's file list is returned.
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
            // Files this edition does not allow stop the load with a message.
            if (ApplicationProductLevel.IsDisableSelectFile(files))
            {
                ETMessageBox.Show(this, ApplicationProductLevel.DisableSelectFileMessage, TilingConfig.ApplicationTitle);
                return false;
            }
            // Images on the panels or in the tray are discarded only after the user confirms with
            // OK.
            if (this.multiImageStandard.Count > 0 || this.imageTray.ThumbImageCount > 0)
            {
                if (ETMessageBox.Show(this, MessageResource.ClearAllImages, MessageResource.ClearCaption,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
                {
                    return false;
                }
            }
            // Everything is closed before the files are checked, so a check that is refused still
            // leaves an empty window.
            this.CloseProject();
            string extension = null;
            bool exist3D = false, useColor = false;
            using (var bgw = new BackgroundWorkerET())
            {
                // The worker writes its findings into these locals, which are read after DoWork
                // returns, as the result check below does.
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
                // Any result other than success, including a cancel, stops here; only a failure
                // shows a message.
                if (bgw.Result != BackgroundWorkerResults.Succeed)
                {
                    return false;
                }
            }
            bool loaded = this.LoadFiles(files, extension, exist3D, useColor);
            this.UpdateControls();
            return loaded;
        }

        /// <summary>
        /// Opens a project: its images are loaded and placed at the stored offsets, its calibration
        /// selected; matched again when asked or set so.
        /// </summary>
        public bool OpenProject(string path, bool match)
        {
            var reader = new ProjectFileReader();
            var list = new ProjectImageDataList();
            try
            {
                // Any exception from reading is logged and reported with the path, and the method
                // then returns false.
                reader.Open(path, null, false, list);
            }
            catch (Exception ex)
            {
                Logging.TraceLog.WriteExceptionInfo(ex);
                ETMessageBox.Show(this, string.Format("{0}\n{1}", MessageResource.LoadImageFileFailed, path),
                    MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            // An empty project or a refused load returns false; the files go through LoadFileList,
            // which asks for confirmation and clears the window first.
            if (list.Count == 0 || !this.LoadFileList(list.GetEnumerator().Select(i => i.File).ToList()))
            {
                return false;
            }
            Point baseOffset = reader.ProjectInformation.BaseImageOffset;
            // Always uses tray index 0: PlaceTrayImage removes the image it places, so the next
            // one moves to the front and pairs with list[i] in order. Offsets add the project's
            // base offset, so base (100, 50) and image (-20, 10) give (80, 60). The loop ends
            // early if the tray runs empty.
            for (int i = 0; i < list.Count && this.imageTray.ThumbImageCount > 0; i++)
            {
                this.PlaceTrayImage(0, new Point(list[i].OffsetX + baseOffset.X, list[i].OffsetY + baseOffset.Y));
            }
            // Set after LoadFileList, because the CloseProject it calls clears this field.
            this._projectInfomation = reader.ProjectInformation;
            if (reader.IsFoundScaleAppearance)
            {
                this.multiImageStandard.ScaleAppear = this.multiImageThumbnail.ScaleAppear = reader.ScaleAppearance;
                this.multiImageStandard.VisibleScale = this.multiImageThumbnail.VisibleScale = reader.IsVisibleScale;
                if (this._projectInfomation.HasCalibrationX)
                {
                    // In the unit of the scale bar; a calibration of the list with these values is
                    // selected under its own name, else one named after the project is added.
                    var item = new CalibrationItem(this._projectInfomation.ProjectName, this._projectInfomation.CalibrationX,
                        this._projectInfomation.CalibrationY, reader.ScaleAppearance.ScaleUnit);
                    // Each entry is compared as a copy carrying the project's name, so names alone
                    // can't cause a mismatch; a hit selects the existing entry, otherwise item is
                    // added and renamed if its name is already taken.
                    this.SelectCalibrationValueAddNew(this.calibrations.Find(c => item.Equals(new CalibrationItem(
                        item.CalibrationName, c.CalibrationValueX, c.CalibrationValueY, c.CalibrationUnit))) ?? item);
                }
            }
            // The tiling property can make every open run a full matching as well.
            if (match || this.commonProps.TilingProperty.MatchAfterOpenProject)
            {
                this.MatchAllImages();
            }
            // Fit zoom shows the whole layout after opening.
            this.imageZoomControl.ButtonZoomFit.Checked = true;
            this.UpdateMagnification();
            return true;
        }

        /// <summary>
        /// Moves tray image index onto the panels at offset (on the last image when null).
        /// </summary>
        private void PlaceTrayImage(int index, Point? offset)
        {
            // The file data is read before the tray entry is deleted.
            ImageFileData imageFile = this.imageTray[index].SrcImageFileData;
            IFileMapDIB standard, thumbnail;
            this.CreateFileMapDibs(imageFile, out standard, out thumbnail);
            this.imageTray.DeleteThumbImage(index);
            // A null offset puts the image on top of the last one.
            this.AddImage(imageFile, standard, thumbnail, offset ?? this.NextImageOffset());
            this.UpdateMagnification();
        }

        /// <summary>
        /// Writes the project: to its own file, or to one chosen in the save dialog. A
        /// circuit-analysis session's own file is its result project, and the offsets go to the
        /// host's Result.txt.
        /// </summary>
        private void SaveProject(bool saveAs)
        {
            // Nothing is written when there are no images.
            if (this.multiImageStandard.Count == 0)
            {
                return;
            }
            bool visibleScale = this.multiImageStandard.VisibleScale;
            ScaleAppearance scale = this.multiImageStandard.ScaleAppear;
            CircuitAnalysisSystemBridge cas = CircuitAnalysisSystemBridge.Instance;
            this._projectInfomation = this._projectInfomation ?? new ProjectInformation();
            // In a circuit-analysis session, the project name and path come from the bridge's
            // project file, and the bridge saves the images first.
            if (cas != null)
            {
                this._projectInfomation.ProjectName = Path.GetFileNameWithoutExtension(cas.ProjectFileName);
                this._projectInfomation.ProjectPath = cas.ProjectFileName;
                cas.SaveProject(this.multiImageStandard.Images.ToArray());
            }
            // The selected calibration is stored on every save.
            this._projectInfomation.CalibrationX = this.currentCalibration.CalibrationValueX;
            this._projectInfomation.CalibrationY = this.currentCalibration.CalibrationValueY;
            // The project is written in place when not saving as, a path is set, and that file
            // either exists or belongs to the session; otherwise the dialog opens.
            if (!saveAs && !string.IsNullOrEmpty(this._projectInfomation.ProjectPath)
                && (File.Exists(this._projectInfomation.ProjectPath) || cas != null))
            {
                new ProjectFileWriter(this.multiImageStandard.Images, this._projectInfomation,
                    visibleScale, scale, this.fileType).WriteProjectFile(true);
                return;
            }
            // The dialog starts in the project's folder, or in the capture folder when the project
            // has no path.
            string folder = !string.IsNullOrEmpty(this._projectInfomation.ProjectPath)
                ? Path.GetDirectoryName(this._projectInfomation.ProjectPath) : this.commonProps.CaptureProp.FolderPath;
            using (var form = new FormSaveProject(folder, this.multiImageStandard.Images, this._projectInfomation,
                visibleScale, scale, this.fileType))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    // The project information is replaced only on OK.
                    this._projectInfomation = form.ProjectInfo;
                }
            }
        }

        /// <summary>
        /// Removes every image from the panels and the tray.
        /// </summary>
        private void CloseProject()
        {
            // Discards the images without returning them to the tray, since the tray is cleared
            // next anyway.
            this.ClearAllCaptureImages(true);
            this.imageTray.Clear();
            this.additionalProviders.Clear();
            this._projectInfomation = null;
            this._bExist3DData = false;
            this.chkLevelCorrection.Checked = false;
            this.UpdateControls();
        }

        /// <summary>
        /// The export dialog of the edition for the images shown.
        /// </summary>
        private void ExportImages()
        {
            if (this.multiImageStandard.Count == 0)
            {
                return;
            }
            // Live view is paused while the dialog is open and restarts afterwards.
            this.RunWithLivePaused(() =>
            {
                using (FormExport form = this.CreateFormExport())
                {
                    form.WinROOFBridge = this.wrBridge;
                    // Level points go to the export only when all four are set.
                    form.LevelCorrectionPoints = this.levelCorrectionPoints.Count == 4 ? this.levelCorrectionPoints.ToArray() : null;
                    form.ShowDialog(this);
                }
            });
        }

        /// <summary>
        /// The export dialog for the images of the window, with the selected calibration.
        /// </summary>
        private FormExport CreateFormExport()
        {
            // The images are handed over as a new list built from the panel, together with the
            // name, X value and unit of the selected calibration.
            return TilingFactory.Instance.CreateFormExport(
                new ArrayList(this.multiImageStandard.Images.ToArray()), this.additionalProviders,
                this.multiImageStandard.ScaleAppear, this.currentCalibration.CalibrationName,
                this.currentCalibration.CalibrationValueX, this.currentCalibration.CalibrationUnit);
        }

        /// <summary>
        /// The full-size pixels of the floating image (or the first one), for dialogs.
        /// </summary>
        private ThumbDibImage SelectedImage
        {
            get
            {
                int i = this.multiImageStandard.FloatingImageIndex;
                // An empty panel gives null, and an out-of-range floating index falls back to the
                // first image.
                return this.multiImageStandard.Count == 0 ? null
                    : this.multiImageStandard[i >= 0 && i < this.multiImageStandard.Count ? i : 0];
            }
        }
        #endregion
    }
}
