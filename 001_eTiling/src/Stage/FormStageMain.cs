using System;
using System.Drawing;
using System.Windows.Forms;
using eTiling.AutoFocus;
using eTiling.CustomControls;
using eTiling.ETEnum;
using eTiling.GridProperty;
using eTiling.Imaging;
using eTiling.Microscope;
using eTiling.ProjectManager;
using eTiling.ScanData;
using eTiling.ScanData.Serializers;
using eTiling.Stage.Gvs;
using eTiling.Stage.ImportModel;
using eTiling.Stage.OperationDevice;
using eTiling.Stage.OperationDevice.ScanDevice;
using eTiling.Utility;
using eTiling.WinROOFBridge;
using Logging;
using MiraTo.Camera;
using MiraTo.Utility;
using eTiling.WinROOFBridge.UI;

namespace eTiling.Stage
{
    public partial class FormStageMain : Form, IMicroscopeListener, IStageControlWindow
    {
        #region コントロール

        private System.Windows.Forms.Panel panelOperation;
        private eTiling.CustomControls.CustomContextMenuStrip contextMenuCamera;
        private System.Windows.Forms.ToolStripMenuItem cmenuCameraSelection;
        private System.Windows.Forms.ToolStripMenuItem cmenuCameraResolution;
        private System.Windows.Forms.ToolStripMenuItem cmenuCameraSetting;
        private System.Windows.Forms.GroupBox groupCoordinates;
        private eTiling.CustomControls.CustomComboBox comboCoordinates;
        private System.Windows.Forms.Button ultraButtonAddCoordinates;
        private System.Windows.Forms.GroupBox groupPositionList;
        private System.Windows.Forms.ListView listViewPosition;
        private System.Windows.Forms.ColumnHeader columnNo;
        private System.Windows.Forms.ColumnHeader columnX;
        private System.Windows.Forms.ColumnHeader columnY;
        private System.Windows.Forms.ColumnHeader columnZ;
        private System.Windows.Forms.Button ultraButtonAddPosition;
        private eTiling.CustomControls.CustomContextMenuStrip contextMenuAddPosition;
        private System.Windows.Forms.ToolStripMenuItem cmenuAddPosXY;
        private System.Windows.Forms.ToolStripMenuItem menuItemAddPosZ;
        private System.Windows.Forms.Panel panelAddPosXY;
        private System.Windows.Forms.Button ultraButtonAddPosXYOK;
        private System.Windows.Forms.Button ultraButtonAddPosXYCancel;
        private System.Windows.Forms.Panel panelContainer;
        private MiraTo.Imaging.StagePanel stagePanel;
        private MapViewPanel mapViewPanel;
        private System.Windows.Forms.GroupBox groupConvert;
        private System.Windows.Forms.Button ultraButtonConvertRect;
        private eTiling.CustomControls.CustomNumericUpDown nudOverlap;
        private System.Windows.Forms.Label labelOverlap;
        private System.Windows.Forms.Label labelOverlap2;
        private System.Windows.Forms.GroupBox groupPosition;
        private System.Windows.Forms.ListView listViewPosXY;
        private System.Windows.Forms.ColumnHeader chdXYPosListNo;
        private System.Windows.Forms.ColumnHeader chdXYPosListX;
        private System.Windows.Forms.ColumnHeader chdXYPosListY;
        private System.Windows.Forms.Button ultraButtonAddPosXY;
        private System.Windows.Forms.Button ultraButtonStartScan;
        private System.Windows.Forms.Button ultraButtonDeleteAllPosXY;
        private System.Windows.Forms.Button ultraButtonDeletePosXY;
        private System.Windows.Forms.Button ultraButtonAddPositionZ;
        private System.Windows.Forms.Panel panelAddPosZ;
        private System.Windows.Forms.Button ultraButtonZCancel;
        private System.Windows.Forms.Button ultraButtonZOK;
        private System.Windows.Forms.GroupBox groupAddPosZ;
        private eTiling.CustomControls.CustomRadioButton radioZPitch;
        private eTiling.CustomControls.CustomRadioButton radioZNumber;
        private eTiling.CustomControls.CustomNumericUpDown numericZNumber;
        private System.Windows.Forms.GroupBox groupXYZ;
        private System.Windows.Forms.TextBox textPosZ;
        private System.Windows.Forms.Label labelPosZ;
        private System.Windows.Forms.TextBox textPosY;
        private System.Windows.Forms.Label labelPosY;
        private System.Windows.Forms.TextBox textPosX;
        private System.Windows.Forms.Label labelPosX;
        private System.Windows.Forms.Button ultraButtonSavePositionList;
        private System.Windows.Forms.Button ultraButtonLoadPositionList;
        private System.Windows.Forms.GroupBox groupFocusComp;
        private System.Windows.Forms.Button ultraButtonFousTest;
        private System.Windows.Forms.Button ultraButtonFocusSetting;
        private eTiling.CustomControls.CustomCheckBox checkDemoMode;
        private System.Windows.Forms.Button ultraButtonStartMenu;
        private eTiling.CustomControls.CustomRadioButton radioOverlapAuto;
        private eTiling.CustomControls.CustomRadioButton radioOverlapFix;
        private eTiling.CustomControls.CustomCheckBox checkUseXYOnly;
        private System.Windows.Forms.ColumnHeader chdXYPosListZ;
        private eTiling.CustomControls.CustomCheckBox chkD2Only;
        private eTiling.CustomControls.CustomCheckBox chkRemote;
        private eTiling.CustomControls.CustomComboBox cmbOnepushLength;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnZStageUp;
        private System.Windows.Forms.ImageList imageList;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnZStageDown;
        private System.Windows.Forms.Button btnRemoveZPosition;
        private System.Windows.Forms.Button btnRemoveAllZPosition;
        private System.Windows.Forms.ListView lvwZPosition;
        private System.Windows.Forms.Panel pnlControlStage;
        private System.Windows.Forms.ColumnHeader chdZPositionUp;
        private System.Windows.Forms.ColumnHeader chdZPositionLow;
        private System.Windows.Forms.ColumnHeader chdZPositionX;
        private System.Windows.Forms.ColumnHeader chdZPositionY;
        private System.Windows.Forms.GroupBox groupConvertZPos;
        private System.Windows.Forms.Button btnZPositionApplyAll;
        private System.Windows.Forms.Button btnZPositionSphere;
        private System.Windows.Forms.Button btnZPositionPlane;
        private System.Windows.Forms.Button btnZPositionTopBottom;
        private System.Windows.Forms.PictureBox picZUp;
        private eTiling.CustomControls.CustomNumericUpDown nudPitch;
        private System.Windows.Forms.PictureBox picZDown;
        private System.Windows.Forms.Panel panel3;
        private eTiling.CustomControls.CustomRadioButton radMoveZLow;
        private eTiling.CustomControls.CustomRadioButton radMoveZRef;
        private eTiling.CustomControls.CustomRadioButton radMoveZUp;
        private System.Windows.Forms.Button btnUndoZConvert;
        private System.Windows.Forms.Button btnCalibrationManager;
        private System.Windows.Forms.Label label2;
        private eTiling.CustomControls.CustomComboBox cmbCalibration;
        private System.Windows.Forms.Button btnClearPositionsRange;
        private eTiling.CustomControls.CustomCheckBox chkEditPositionsRange;
        private System.Windows.Forms.Button ultraButtonNewPositionList;
        private System.Windows.Forms.Button ultraButtonConvertCircle;
        private System.Windows.Forms.Button btnRestoreCalibration;
        private System.Windows.Forms.Button coordinatesManagerButton;
        private eTiling.CustomControls.CustomToolTip toolTip;
        private eTiling.CustomControls.CustomContextMenuStrip contextMenuStage;
        private System.Windows.Forms.ToolStripMenuItem cmenuStageSetting;
        private System.Windows.Forms.ToolStripMenuItem cmenuXYSpeed;
        private System.Windows.Forms.ToolStripMenuItem cmenuZSpeed;
        private eTiling.CustomControls.CustomNumericUpDown nudAutoFocus;
        private eTiling.CustomControls.CustomCheckBox chkAutoFocus;
        private System.Windows.Forms.Button ultraButtonAF;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panelAF_and_Capture;
        private System.Windows.Forms.Panel panelAFAutoScan;
        private eTiling.CustomControls.CustomCheckBox chkLockScanDataPosition;
        private eTiling.CustomControls.CustomCheckBox chkMicroscopeControl;
        private System.Windows.Forms.Button ultraButtonCapture;
        private System.Windows.Forms.SaveFileDialog dlgSaveCaptureImage;
        private System.Windows.Forms.Panel panel4;
        private eTiling.CustomControls.CustomHorizontalTrackBar trackMultiImageScale;
        private System.Windows.Forms.Button ultraButtonRegistUp;
        private System.Windows.Forms.Button ultraButtonRegistLow;
        private System.Windows.Forms.TextBox textUp;
        private System.Windows.Forms.TextBox textLow;
        private System.Windows.Forms.Button btnAddZPosition;
        private eTiling.CustomControls.CustomCheckBox chkZPitchMicroscope;
        private eTiling.CustomControls.CustomRadioButton buttonZoomPercent;
        private eTiling.CustomControls.CustomRadioButton buttonZoomFit;
        private eTiling.CustomControls.CustomRadioButton buttonZoomPixel;
        private System.Windows.Forms.Panel pnlLiveView;
        private System.Windows.Forms.ToolStripMenuItem cmenuCameraBrightness;
        private System.Windows.Forms.Label labelCircleOffsetUnit;
        private System.Windows.Forms.Label label4;
        private eTiling.CustomControls.CustomNumericUpDown numericCircleOffset;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Button ultraButtonCancelRange;
        private System.Windows.Forms.Button ultraButtonSetRange;
        private System.Windows.Forms.Button ultraButtonRestoreScanData;
        private System.Windows.Forms.Button ultraButtonSaveBackImage;
        private System.Windows.Forms.Button ultraButtonExport;
        private eTiling.CustomControls.CustomContextMenuStrip contextMenuCalibration;
        private System.Windows.Forms.ToolStripMenuItem cmenuCalibrationSetting;
        private System.Windows.Forms.ToolStripMenuItem cmenuCalibrationManager;
        private eTiling.CustomControls.CustomContextMenuStrip contextMenuSetting;
        private System.Windows.Forms.ToolStripSeparator menuItem1;
        private System.Windows.Forms.ToolStripSeparator menuItem2;
        private System.Windows.Forms.ToolStripSeparator menuItem3;
        private System.Windows.Forms.ToolStripSeparator menuItem4;
        private System.Windows.Forms.ToolStripMenuItem cmenuTilingSetting;
        private System.Windows.Forms.Button ultraButtonSetting;
        private System.Windows.Forms.Panel pnlOperationControls;
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.ToolStripSeparator menuItem5;
        private System.Windows.Forms.ToolStripMenuItem cmenuOperationDeviceSetting;
        private System.Windows.Forms.Button btnDisplayRange;
        private System.Windows.Forms.Button btnReturnOrigin;
        private System.Windows.Forms.Button ultraButtonInputFreeze;
        private System.Windows.Forms.Button ultraButtonInputLive;
        private eTiling.CustomControls.CustomCheckBox chkGroupRegist;
        private System.Windows.Forms.ColumnHeader chdXYPosListGroup;
        private System.Windows.Forms.Button btnFixStandardGroup;
        private System.Windows.Forms.Button btnGroupChange;
        private System.Windows.Forms.ColumnHeader columnGroup;
        private System.Windows.Forms.ColumnHeader chdZPositionGroup;
        private ControlAlignment caAFPanel;
        private AutoScrollPanel pnlOperationMain;
        private System.Windows.Forms.Panel pnlOperationTop;
        private SplitContainerEx splitContainerVert;
        private SplitContainerEx splitContainerMain;
        private System.Windows.Forms.Button ultraButtonConvertRange;

        #endregion

        #region コントロールラッパー

        private IStageController _stageCtrler;
        private IStageController _stageCtrlerZ;
        private ComplexedStageController _compStageCtrler;
        private IStageController _activeStageCtrler;
        private bool stageConnected;

        private AutoFocusUnitOperator _autoFocusUnitOperator;
        private MiraTo.Profile.Profile _profileMain;

        private decimal oldZ;

        /// <summary>
        /// Readonly and created with the form, so it is never null and is never replaced during the
        /// form's lifetime.
        /// </summary>
        private readonly StageCalibrationManager calibManager = new StageCalibrationManager();

        #endregion

        #region ユーザ定義変数

        private ScanningManager scanManager;
        private System.Drawing.Point rangeStart;
        private bool isPositionsRange;
        private System.Drawing.Point moveStart;
        private bool isThumbnailMove;

        // ステージ座標から、画像左上原点座標系にコンバートする際に使用するデータ
        private System.Drawing.Point _markerStagePos;
        private System.Drawing.Point _markerImagePos;

        // ステージ座標登録モード
        private bool _bAddCoordinatesMode;

        // ステージ座標リスト登録フォーム
        private FormAddCoordinates _formAdd;

        // キャプチャ用の一時フォルダのパス
        private string _strTempCaptureFolderPath;

        // マッチング用の一時フォルダのパス
        private string _strTempMatchingImageFolderPath;

        // 位置調整用のカウント
        private int _iCaptureCount;

        // スキャン直前のキャリブレーション
        private double capturedCalibration;

        // Tilingファイルを出力して、かつ3D用ファイルも出力するかどうか
        private bool bExport3DData;

        private string _strProjectFolderPath;
        private FormStartMenu _formStartMenu;
        private StageProject _stageProject;
        private string _strFileMapFolderPath;
        private System.Windows.Forms.Timer _timerStagePos;
        private System.Windows.Forms.Timer _timerLive;
        private bool _bInitCamera;
        private eTiling.Imaging.ETImageData _liveImage;
        private eTiling.Imaging.ETImageData _oneShotImage;
        private FlexibleResizeImageData _pThumbImage;
        private eTiling.Imaging.ETImageData _pTestFocusImage;
        private bool _bOneShotImageAllocated;
        private string _strVcamFileName;
        private MiraTo.Camera.VcamHelperEx _vcamHelper;
        private CommonProperties commonProps;
        private bool needsAutoTiling;

        private WinROOFBridge wrBridge;
        private string strVcamFileNameForBackup;
        private AutoScanState importAutoScanState;
        private bool scanDataCompleted;

        private IStageOperationDevice stageOperationDevice;
        private bool liveOff;
        private bool shown;

        private MultiImagePanelZoomController mapZoomController;
        private int operationPanelDefaultWidth;

        private StageProject edittingProject;

        private bool zPositionConverted;
        private int pitch;

        #endregion

        #region 定数
        /// <summary>
        /// Scale applied to thumbnails. For example, a 1600 × 1200 image becomes 500 × 375.
        /// </summary>
        private const double ThumbImageResizeScale = 0.3125; // 5/16
        private const int STAGE_CHECK_WAITE = 100; // ステージの接続確認ウエイト
        private const int VCAM_QUIT_WAIT = 1000; // VCAMのカメラを解放するまで待つ時間
        private const string OLD_POSITION_LIST_FILENAME = "OldPositionList.xml"; // 前回の撮影位置情報のファイル名
        private const string OLD_STAGE_PROJECT_FILENAME = "OldStageProject.xml"; // 前回のプロジェクト情報のファイル名
        private const int WAIT_PROGRESS = 1000; // 撮影進捗画面を表示するまでの時間

        // フォーカス設定ファイルを識別するための定数
        private const string PROFILE_MFOCUS_INI = "ProfileMFocus.ini";

        // Zスタック制御で使用する
        private const string Z_TEMPORARY_IMAGE = "TempZ";           // TempZ + 連番(3桁) で保存

        private const string TempThumbImageFilePrefix = "TmpScan";
        private const string PositionListNameForRestore = "PositionList.xml";
        private const string ThumbnailFolderNameForRestore = "Thumbnail";
        private const string AutoScanFileName = "AutoScan.xml";
        private const string AutoScanResultPosListFileName = "PositionList.csv";
        /// <summary>
        /// Format string; the group goes into {0}, e.g. string.Format with 2 gives
        /// "PositionList_Group2.csv".
        /// </summary>
        private const string GroupAutoScanResultPosListFileName = "PositionList_Group{0}.csv";
        #endregion

        #region イベントハンドラ

        /// <summary>
        /// The button handler only delegates. Locking, error logging and the export after the scan
        /// all live in ScanWorker.
        /// </summary>
        private void ultraButtonStartScan_Click(object sender, EventArgs e)
        {
            ScanWorker();
        }

        #endregion

        #region 画面操作系

        /// <summary>
        /// Runs one scan with the window and the operating device locked. Any exception from the
        /// scan is logged and swallowed. The locks are always released, and the export runs only
        /// after a scan that returned true.
        /// </summary>
        private void ScanWorker()
        {
            // Assigned only inside the try. It is definitely assigned at the check below because
            // the catch always returns.
            bool scanTest;
            try
            {
                // Disabling the form blocks input to every child control, including the start
                // button, for the whole scan.
                this.Enabled = false;
                // The operating device is optional. Both the lock and the unlock check for null so
                // a missing device is skipped consistently.
                if (stageOperationDevice != null)
                {
                    stageOperationDevice.Enable = false;
                }
                // Lets the window repaint in its disabled state before the scan blocks the UI
                // thread. Queued input is processed while the form is already disabled.
                System.Windows.Forms.Application.DoEvents();

                scanTest = ScanWorkerImpl();
            }
            catch (Exception except)
            {
                Logging.TraceLog.WriteExceptionInfo(except);
                // This return still runs the finally block first, so the window and device are
                // unlocked. Auto-tiling is skipped after a failed scan.
                return;
            }
            finally
            {
                // Runs on success, on a false result and after an exception. This keeps the form
                // from staying disabled whatever the scan does.
                this.Enabled = true;
                if (stageOperationDevice != null)
                {
                    stageOperationDevice.Enable = true;
                }
            }

            // Reached only when the scan returned without throwing. Both a true result and the
            // setting are required, so a false result never triggers an export.
            if (scanTest
                && commonProps.TilingProperty.TilingAfterScan)
            {
                // Set only for the duration of the synchronous export click. The finally below
                // clears it even if the export throws, so it never stays true into a later,
                // user-started export.
                needsAutoTiling = true;
                try
                {
                    // PerformClick raises Click synchronously, but only when the button can be
                    // selected. So this call must come after the finally above has re-enabled the
                    // form; while the form is disabled, the click would do nothing.
                    ultraButtonExport.PerformClick();
                }
                finally
                {
                    // Exceptions from the export are not caught in this method; only the flag
                    // reset is guaranteed.
                    needsAutoTiling = false;
                }
            }
        }

        #endregion
    }
}
