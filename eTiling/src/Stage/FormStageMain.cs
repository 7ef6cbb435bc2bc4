/*
 * Runs a scan from the start-scan button. ScanWorker disables the form and, when present, the
 * stage operation device, pumps pending messages, then calls ScanWorkerImpl. A finally block
 * re-enables both whether the scan succeeds or throws. A thrown exception is logged and ends the
 * method. If the scan returns true and TilingAfterScan is set in commonProps, it raises
 * needsAutoTiling and clicks the export button in code, clearing the flag afterwards. The fields
 * hold stage controllers, camera image buffers, temporary folder paths and project state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using eTiling.AutoFocus;
using eTiling.CustomControls;
using eTiling.Imaging;
using eTiling.Microscope;
using eTiling.Stage.OperationDevice;
using Logging;
using MiraTo.Camera;

namespace eTiling.Stage
{
    public partial class FormStageMain : Form, IMicroscopeListener, IStageControlWindow
    {
        #region コントロール

        private System.ComponentModel.IContainer components;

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
        /// Readonly and created with the form, so it is never null and is never replaced.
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
        /// Scale applied when reducing images to thumbnail size, so a 1600-pixel width becomes 500.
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
        private const string Z_TEMPORARY_IMAGE = "TempZ";           // TempZ + 位置番号(4桁) + "_" + 連番(3桁) で保存

        private const string TempThumbImageFilePrefix = "TmpScan";
        private const string PositionListNameForRestore = "PositionList.xml";
        private const string ThumbnailFolderNameForRestore = "Thumbnail";
        private const string AutoScanFileName = "AutoScan.xml";
        private const string AutoScanResultPosListFileName = "PositionList.csv";
        /// <summary>
        /// Composite format string, so its {0} slot must be filled before it can be used as a file
        /// name.
        /// </summary>
        private const string GroupAutoScanResultPosListFileName = "PositionList_Group{0}.csv";
        #endregion

        #region イベントハンドラ

        /// <summary>
        /// Delegates straight to ScanWorker, so an exception from the automatic export in
        /// ScanWorker reaches this handler.
        /// </summary>
        private void ultraButtonStartScan_Click(object sender, EventArgs e)
        {
            ScanWorker();
        }

        #endregion

        #region 画面操作系

        /// <summary>
        /// Returns nothing, so callers can't tell whether the scan succeeded.
        /// </summary>
        private void ScanWorker()
        {
            // Assigned only inside try. The follow-up after the try/catch is reached only when
            // ScanWorkerImpl returned normally, so the variable is always set there.
            bool scanTest;
            try
            {
                // Blocks user input on the form for the entire scan, so controls can't start a
                // second operation meanwhile.
                this.Enabled = false;
                if (stageOperationDevice != null)
                {
                    stageOperationDevice.Enable = false;
                }
                // Lets the disabled state repaint before the long call. It also processes any
                // other queued messages at this point.
                System.Windows.Forms.Application.DoEvents();

                scanTest = ScanWorkerImpl();
            }
            catch (Exception except)
            {
                // The exception is swallowed here. The return skips the auto-export, but the
                // finally block still runs first.
                Logging.TraceLog.WriteExceptionInfo(except);
                return;
            }
            finally
            {
                // Runs on both success and failure, so the form and device never stay disabled
                // after the scan.
                this.Enabled = true;
                if (stageOperationDevice != null)
                {
                    stageOperationDevice.Enable = true;
                }
            }

            // Both conditions are required. A scan returning false skips the export even when
            // TilingAfterScan is on.
            if (scanTest
                && commonProps.TilingProperty.TilingAfterScan)
            {
                // needsAutoTiling is true only while the synchronous PerformClick runs. The
                // finally resets it even if the export click throws, and that exception is not
                // caught in this method.
                needsAutoTiling = true;
                try
                {
                    ultraButtonExport.PerformClick();
                }
                finally
                {
                    needsAutoTiling = false;
                }
            }
        }

        #endregion
    }
}
