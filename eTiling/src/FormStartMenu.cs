/*
 * Acts as the program's entry point and its start menu, which hands control to the tiling main
 * form or the stage form. Main probes the framework and takes a named mutex, then AppRun reads the
 * arguments and sets up the optional WinROOF bridge, language, disk-space limits and scaling.
 * Finally it runs this form, whose constructor uses GetStartupMode to either show the menu or open
 * a child form directly while staying invisible. Static state (wrBridge, the mutex flag,
 * startupProjectFile) is set in AppRun before the form is built and read by GetStartupMode,
 * SetScale and the closing handlers. Menu position, the "don't show" flag, the last mode and the
 * language persist in ProfileStartUpMenu.ini.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using MiraTo.Profile;

namespace eTiling
{
    /// <summary>
    /// 必要な起動スクリプトへ制御を移行するための起動メニュー
    /// </summary>
    public class FormStartMenu : Form
    {
        #region Private Fields

        // 起動メニュー情報
        private const int ProcessExitCode_Success = 0;
        /// <summary>
        /// AppRun returns this when another instance already holds the mutex and no bridge is
        /// present; with a bridge the bridge's own exit code is returned instead.
        /// </summary>
        private const int ProcessExitCode_DoubleBoot = 1;
        /// <summary>
        /// Resolved under the application data folder by GetProfile and by the language read in
        /// AppRun; it holds the sections Form, StartMenu and Language.
        /// </summary>
        private const string ProfileFileName = "ProfileStartUpMenu.ini";
        /// <summary>
        /// Used when the profile has no saved position, or when the saved position would put the
        /// menu off screen.
        /// </summary>
        private static readonly Point DefaultLocation = new Point(300, 200);

        // 連携情報
        private static WinROOFBridge wrBridge = null;

        /// <summary>
        /// Created in Main before AppRun and closed only after AppRun returns, so it stays held for
        /// the whole run.
        /// </summary>
        private static Mutex appMutex = null;
        /// <summary>
        /// False when another process already owns a mutex of the same name; AppRun then shows a
        /// warning (unless "/d" was given) and exits early.
        /// </summary>
        private static bool appMutexCreatedNew = false;
        /// <summary>
        /// Set by AppRun only when no bridge exists, from a ".eproj" argument; a non-empty value
        /// makes GetStartupMode choose FileMode and is passed to the main form.
        /// </summary>
        private static string startupProjectFile = null;

        // 本ソフト情報
        private Button ultraButtonFile;
        private GroupBox groupBox;
        private CustomControls.CustomCheckBox checkDontUseStartMenu;
        private Button buttonOK;
        private Button ultraButtonCamera;
        private PictureBox ultraPictureBox1;
        private Button ultraButtonAutoStage;
        private Button ultraButtonLiveWideVision;

        // ライセンス情報
        private bool isNoLicense = true;

        /// <summary>
        /// Both child forms are created lazily on first need and reused afterwards; Dispose clears
        /// their StartMenu link and disposes them.
        /// </summary>
        private FormMain _formMain;
        private Stage.FormStageMain _formStage;

        /// <summary>
        /// Loaded once in the constructor and passed to every Initialize call on the child forms.
        /// </summary>
        private CommonProperties commonProps;

        /// <summary>
        /// Set by formMain_ExitRequest just before it closes the sender, read by
        /// formMain_FormClosing to decide whether to transfer the last image, and reset there in
        /// finally.
        /// </summary>
        private bool exitRequest;
        /// <summary>
        /// False when the constructor opened a child form directly; the menu is then made
        /// transparent and hidden in OnShown.
        /// </summary>
        private bool initVisible = true;
        /// <summary>
        /// Becomes true the first time the menu is really shown; Dispose saves the location only in
        /// that case.
        /// </summary>
        private bool shown;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// 起動メニューの新しいインスタンスを初期化する
        /// </summary>
        public FormStartMenu()
        {
            // InitializeComponent
            this.InitializeComponent();

            // フォントを設定する
            ApplicationUIControlFont.SetApplicationFont(this);

            // 拡大率対応
            ApplicationScale.AutoFormScale(this);

            GetProfile();

            // Setting Checked raises CheckedChanged, so this writes the same flag straight back to
            // the profile.
            this.checkDontUseStartMenu.Checked = !LoadDisplayStartMenuFormParameter();
            this.initVisible = true;

            commonProps = new CommonProperties();
            commonProps.Load();

            // Miscamリストにフォルダパスを追加
            string[] strArrMisCamFolder = new string[2];

            // カレントディレクトリの上から順に取得して設定する

            if (ApplicationInfo.WinROOFisCloud)
                strArrMisCamFolder[0] = System.IO.Path.Combine(ApplicationUtility.WelvaniaProgramFilesFolderPath, "Miscam");
            else
                strArrMisCamFolder[0] = System.IO.Path.Combine(
                    System.IO.Directory.GetParent(Application.StartupPath).FullName,
                    "Miscam");

            // Camera definitions are searched first in the Miscam folder, then in the startup
            // folder; for a program in X\bin that is X\Miscam, then X\bin.
            strArrMisCamFolder[1] = Application.StartupPath;

            Camera.CameraList.Load(strArrMisCamFolder);

            // When started from the circuit-analysis system, the main form opens in file mode
            // regardless of the saved mode, and no bridge settings are passed.
            if (CircuitAnalysisSystem.CircuitAnalysisSystemBridge.Instance != null)
            {
                if (this._formMain == null)
                {
                    this.CreateFormMain();

                    this._formMain.Initialize(this.commonProps);
                    this._formMain.StartMenu = this;
                }

                this._formMain.ChangeModeFile();
                this._formMain.Show();

                this.initVisible = false;
            }
            else
            {
                // 起動画面を表示しない設定？
                StartupMode startupMode = GetStartupMode();
                // Clearing isNoLicense makes FormStartMenu_Load close the form at once, so
                // Application.Run ends without showing anything.
                if (startupMode == StartupMode.NotStart)
                {
                    this.isNoLicense = false;
                    return;
                }
                else if (startupMode == StartupMode.StartMenu)
                {
                    // The menu stays visible (initVisible remains true); returning here also skips
                    // the Opacity change below.
                    this.checkDontUseStartMenu.Checked = false;
                    this.ultraButtonAutoStage.Enabled = ProtectCheck.ProtectChecker.HasAutoOption;   // AutoOption=EdgeOption + StageOption
                    return;
                }

                // WinROOFから起動された場合の対応
                if (startupMode == StartupMode.FileMode)
                {
                    if (this._formMain == null)
                    {
                        this.CreateFormMain();

                        // WinROOF対応
                        this._formMain.WinROOFBridge = wrBridge;
                        // Only this mode hands over the project file; the main form receives it
                        // before Initialize.
                        this._formMain.StartupProjectFile = startupProjectFile;

                        this._formMain.Initialize(this.commonProps);
                        this._formMain.StartMenu = this;
                    }

                    this._formMain.ChangeModeFile();
                    this._formMain.Show();
                }
                else if (startupMode == StartupMode.CameraMode)
                {
                    if (this._formMain == null)
                    {
                        this.CreateFormMain();

                        // WinROOFカメラ動作確認
                        this._formMain.WinROOFBridge = wrBridge;

                        this._formMain.Initialize(this.commonProps);
                        this._formMain.StartMenu = this;
                    }

                    this._formMain.ChangeModeInputCamera();
                    this._formMain.Show();
                    this._formMain.InitMicroscope();

                    // True when there is no bridge or the bridge reports no camera, e.g. a bridge
                    // with HasCamera false starts camera mode without a camera.
                    bool noCameraMode = wrBridge == null || !wrBridge.HasCamera;
                    this._formMain.BeginCameraMode(noCameraMode);
                }
                else if (startupMode == StartupMode.StageMode)
                {
                    if (this._formStage == null)
                    {
                        this.CreateFormStageMain();

                        // WinROOFクローズ処理
                        this._formStage.WinROOFBridge = wrBridge;

                        this._formStage.Initialize(this.commonProps);
                        this._formStage.StartMenu = this;
                    }
                    this._formStage.Show();

                    // WinROOFカメラ動作確認
                    bool noCamera = wrBridge == null || !wrBridge.HasCamera;
                    // Here the camera flag follows the bridge, unlike ShowAutoStageMode, which
                    // always passes false.
                    this._formStage.CameraInit(noCamera);

                    this._formStage.MicroscopeInit();
                }
                else if (startupMode == StartupMode.LiveWideVisionMode)
                {
                    if (this._formMain == null)
                    {
                        this.CreateFormMain();

                        this._formMain.Initialize(this.commonProps);
                        this._formMain.StartMenu = this;
                    }

                    this._formMain.ChangeModeLiveWideVision();
                    this._formMain.Show();

                    //描画を待つ(画面表示イメージは置いておいた方が良い)
                    this._formMain.Refresh();

                    //起動時にドライブ選択ダイアログを起動する 20200417
                    this._formMain.BeginLiveWideVisionMode();
                }

                // Every direct-start branch reaches this line, so the menu is hidden and only the
                // child form remains on screen.
                this.initVisible = false;
            }

            if (!this.initVisible)
            {
                // Opacity 0 keeps the menu from flashing before OnShown hides it.
                this.Opacity = 0;
            }
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Runs regardless of the disposing flag; each child form's StartMenu back-reference is
        /// cleared before that form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.shown)
            {
                // The position is saved only if the menu was actually displayed, so a hidden-start
                // run keeps the previously stored position.
                SaveStartMenuFormLocationParameter(this.Location);
            }

            if (this._formMain != null)
            {
                this._formMain.StartMenu = null;
                this._formMain.Dispose();
            }

            if (this._formStage != null)
            {
                this._formStage.StartMenu = null;
                this._formStage.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Builds the controls, applies their localized resources and wires each button, the check
        /// box and the form Load event to the handlers below.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormStartMenu));
            this.ultraButtonFile = new System.Windows.Forms.Button();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.ultraButtonAutoStage = new System.Windows.Forms.Button();
            this.ultraButtonCamera = new System.Windows.Forms.Button();
            this.ultraPictureBox1 = new System.Windows.Forms.PictureBox();
            this.ultraButtonLiveWideVision = new System.Windows.Forms.Button();
            this.checkDontUseStartMenu = new eTiling.CustomControls.CustomCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.ultraPictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraButtonFile
            // 
            resources.ApplyResources(this.ultraButtonFile, "ultraButtonFile");
            this.ultraButtonFile.Name = "ultraButtonFile";
            this.ultraButtonFile.Click += new System.EventHandler(this.ultraButtonFile_Click);
            // 
            // groupBox
            // 
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // ultraButtonAutoStage
            // 
            resources.ApplyResources(this.ultraButtonAutoStage, "ultraButtonAutoStage");
            this.ultraButtonAutoStage.Name = "ultraButtonAutoStage";
            this.ultraButtonAutoStage.Click += new System.EventHandler(this.ultraButtonAutoStage_Click);
            // 
            // ultraButtonCamera
            // 
            resources.ApplyResources(this.ultraButtonCamera, "ultraButtonCamera");
            this.ultraButtonCamera.Name = "ultraButtonCamera";
            this.ultraButtonCamera.Click += new System.EventHandler(this.ultraButtonCamera_Click);
            // 
            // ultraPictureBox1
            // 
            resources.ApplyResources(this.ultraPictureBox1, "ultraPictureBox1");
            this.ultraPictureBox1.Name = "ultraPictureBox1";
            this.ultraPictureBox1.TabStop = false;
            // 
            // ultraButtonLiveWideVision
            // 
            resources.ApplyResources(this.ultraButtonLiveWideVision, "ultraButtonLiveWideVision");
            this.ultraButtonLiveWideVision.Name = "ultraButtonLiveWideVision";
            this.ultraButtonLiveWideVision.Click += new System.EventHandler(this.ultraButtonLiveWideVision_Click);
            // 
            // checkDontUseStartMenu
            // 
            resources.ApplyResources(this.checkDontUseStartMenu, "checkDontUseStartMenu");
            this.checkDontUseStartMenu.Name = "checkDontUseStartMenu";
            this.checkDontUseStartMenu.CheckedChanged += new System.EventHandler(this.checkDontUseStartMenu_CheckedChanged);
            // 
            // FormStartMenu
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.ultraPictureBox1);
            this.Controls.Add(this.ultraButtonCamera);
            this.Controls.Add(this.ultraButtonAutoStage);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.checkDontUseStartMenu);
            this.Controls.Add(this.groupBox);
            this.Controls.Add(this.ultraButtonLiveWideVision);
            this.Controls.Add(this.ultraButtonFile);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormStartMenu";
            this.Load += new System.EventHandler(this.FormStartMenu_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ultraPictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            // Creating an XmlDocument serves as a probe: if the framework's XML support cannot
            // even load, a message is shown and the process exits with code 0 before anything else
            // starts.
            try
            {
                var xml = new XmlDocument();
            }
            catch
            {
                MessageBox.Show(
                            Resources.MessageResource.DotNetFrameworkDamaged,
                            Resources.MessageResource.Error,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                return ProcessExitCode_Success;
            }

            // The mutex is requested as initially owned; appMutexCreatedNew tells AppRun whether
            // this process is the first instance.
            appMutex = new Mutex (true, "e-Tiling", out appMutexCreatedNew);
            int exitCode = AppRun(args);
            if (appMutex != null)
            {
                appMutex.Close();
                appMutex = null;
            }
            return exitCode;
        }

        /// <summary>
        /// 起動モードを取得する
        /// </summary>
        /// <returns>起動モード</returns>
        private static StartupMode GetStartupMode()
        {
            // The Ini returned here is not kept; each Load call below opens the profile again.
            GetProfile();

            bool displayStartMenu = LoadDisplayStartMenuFormParameter();
            StartupMode startupMode = LoadStartupModeParameter();
            string projectFile = startupProjectFile;

            // Priority order: circuit-analysis host, then bridge command, then project-file
            // argument, then the "show menu" flag, then the saved mode, which is downgraded to
            // FileMode when its license is missing.
            if (CircuitAnalysisSystem.CircuitAnalysisSystemBridge.Instance != null)
            {
                return StartupMode.FileMode;
            }

            if (wrBridge != null)
            {
                switch (wrBridge.CommandMode)
                {
                    case  WinROOFBridge.CommandModes.Stage:
                        if (!ProtectCheck.ProtectChecker.HasAutoOption)
                        {
                            // Stage mode without the automatic option returns NotStart rather than
                            // a fallback, so the constructor closes the program silently.
                            return StartupMode.NotStart;
                        }

                        return StartupMode.StageMode;
                    case WinROOFBridge.CommandModes.Camera:
                        return StartupMode.CameraMode;
                    case WinROOFBridge.CommandModes.File:
                    default:
                        return StartupMode.FileMode;
                }
            }
            else
            {
                // A ".eproj" argument overrides both the menu setting and the saved mode.
                if (!string.IsNullOrEmpty(projectFile))
                {
                    return StartupMode.FileMode;
                }

                if (displayStartMenu)
                {
                    return StartupMode.StartMenu;
                }

                if (ApplicationProductLevel.IsNonProduct)
                {
                    return StartupMode.FileMode;
                }

                // Camera mode needs either a WinROOF license or the live option; without both the
                // saved choice becomes FileMode.
                if (startupMode == StartupMode.CameraMode &&
                    !ProtectCheck.ProtectChecker.HasWinROOFLicense &&
                    !ProtectCheck.ProtectChecker.HasLiveOption)
                {
                    return StartupMode.FileMode;
                }

                if (startupMode == StartupMode.StageMode &&
                    !ProtectCheck.ProtectChecker.HasAutoOption)
                {
                    return StartupMode.FileMode;
                }
                // LiveWideVisionMode and any other stored value not checked above are returned as
                // read.
                return startupMode;
            }
        }

        /// <summary>
        /// 本ソフトを実行する
        /// </summary>
        /// <param name="args">起動引数</param>
        /// <returns>実行結果</returns>
        private static int AppRun(string[] args)
        {
            int exitCode = ProcessExitCode_Success;
            bool ignoreMultipleStart = false;
            string projectFile = null;

            // Initialized before arguments are parsed or any license query is made later in this
            // method or in GetStartupMode.
            ProtectCheck.HaspChecker.Initialize(ApplicationInfo.WinROOFisCloud);

            // コマンドライン引数の確認
            foreach (string arg in args)
            {
                // Each argument is lower-cased before matching, so "/D" and "X.EPROJ" are also
                // accepted. The project path is kept as given.
                string value = arg.ToLower().Trim();
                if (!string.IsNullOrEmpty(value))
                {
                    // "/d" only suppresses the already-running warning; a second instance still
                    // exits.
                    if (value == "/d")
                    {
                        ignoreMultipleStart = true;
                    }
                    else if (value.EndsWith(".eproj"))
                    {
                        // When several ".eproj" arguments are given, the last one wins.
                        projectFile = arg.Trim();
                    }
                }
            }

            // 外部プロジェクトから起動した場合、プロジェクト情報の読み込みを行なう
            CircuitAnalysisSystem.CircuitAnalysisSystemBridge.Initialize();

            // WinROOF連携
            if (CircuitAnalysisSystem.CircuitAnalysisSystemBridge.Instance == null)
            {
                try
                {
                    wrBridge = new WinROOFBridge();

                    //WinROOFで起動したデモソフトはLiveWideOptionだけ使用出来るようにする
                    if (wrBridge.IsDemo)
                    {
                        // For a demo host, the protection state is released right after the bridge
                        // is created.
                        ProtectCheck.ProtectChecker.Free();
                    }
                }
                catch
                {
                    wrBridge = null;
                }
            }

            bool noProductSerialNumber = false;

            if (wrBridge != null)
            {
                // WinROOFパッチ適用事象への対応。
                if (!string.IsNullOrEmpty(wrBridge.ApplicationTitle))
                {
                    // An empty title keeps the default TilingConfig, so ApplicationTitle below
                    // comes from it.
                    var tlgconfig = new ApplicationConfig.WinROOFTilingConfig(wrBridge.ApplicationTitle);
                    TilingConfig.Initialize(tlgconfig);
                }

                // WinROOF言語切り替え対応(must be called after TilingConfig.Initialize)
                // 言語設定は本体ソフト設定に従う
                try
                {
                    // Any failure to switch to the host's language is ignored and the current
                    // language stays.
                    LanguageSwitcher.SwitchLanguage(wrBridge.LunguageType);
                }
                catch
                {
                }

                // 多重起動の抑止制御
                if (!appMutexCreatedNew)
                {
                    if (!ignoreMultipleStart)
                    {
                        Screen sc = Screen.PrimaryScreen;
                        SetScale(sc);

                        ETMessageBox.Show(
                            Resources.MessageResource.AlreadyRunning,
                            TilingConfig.ApplicationTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }

                    // With a bridge, both early exits return the bridge's exit code, not
                    // ProcessExitCode_DoubleBoot.
                    return wrBridge.ExitCode;
                }

                // シェアウェア・デモソフトでは連携起動できない
                if (ApplicationProductLevel.IsShareware || ApplicationProductLevel.IsDemoSoftware)
                {
                    Screen sc = Screen.PrimaryScreen;
                    SetScale(sc);

                    ETMessageBox.Show(
                        ApplicationProductLevel.UnavailableMessage,
                        TilingConfig.ApplicationTitle,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);

                    return wrBridge.ExitCode;
                }
            }
            else
            {
                Ini profileCommon = new Ini(ApplicationSetting.CombineAppDataFolder(ProfileFileName));
                // スタートアップ画面で最後に設定した言語を読み込む

                int type = profileCommon.GetValue("Language", "Type", -1);

                if (type == -1)
                {
                    type = eTilingIni.LanguageType;
                }

                LanguageSwitcher.SwitchLanguage(type);

                // 多重起動の抑止制御
                if (!appMutexCreatedNew)
                {
                    if (!ignoreMultipleStart)
                    {
                        Screen sc = Screen.PrimaryScreen;
                        SetScale(sc);

                        ETMessageBox.Show(
                            Resources.MessageResource.AlreadyRunning,
                            TilingConfig.ApplicationTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }

                    return ProcessExitCode_DoubleBoot;
                }

                if (ApplicationProductLevel.IsProductNonHasp)
                {
                    noProductSerialNumber = true;
                }

                // The project argument is kept only in the stand-alone case; with a bridge it is
                // dropped.
                startupProjectFile = projectFile;
            }

            string zrpImageLoader = eTilingIni.ZRPImageLoader;

            if (!string.IsNullOrEmpty(zrpImageLoader))
            {
                FileIO.ZrpFileDataManager.Initialize(zrpImageLoader, ApplicationSetting.CombineAppDataFolder("$temp_zrp"));
            }

            FileIO.Vk6FileDataManager.Initialize(ApplicationSetting.CombineAppDataFolder("$temp_vk"));

            Ini pc = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileCommon.ini"));

            //トレースログ出力
            //DebugのLogの値が0のときログを抑制する20200324
            if (pc.GetValue("Debug", "Log", false))
            {
                // The log file is named from the start time, for example
                // AppData\Log\20240101-093000.log for a start at 09:30:00, and its folder is
                // created first.
                string logFilePath = string.Format(
                    "{0}\\Log\\{1}.log",
                    ApplicationSetting.AppDataFolder,
                    DateTime.Now.ToString("yyyyMMdd-HHmmss"));

                FileInfo fi = new FileInfo(logFilePath);
                fi.Directory.Create();

                Logging.TraceLog.InitializeFile(logFilePath);
            }

            // ディスクの残り空き容量を指定する
            Func<long, long> toMByte = delegate(long spaceM)
            {
                // Values of 1000 or more are read as decimal thousands of a GiB, smaller ones as
                // MiB: 1000 gives 1073741824 bytes, 1500 gives 1610612736, and 500 gives
                // 524288000.
                return (spaceM >= 1000) ?
                    (long)((spaceM / 1000d) * 1024 * 1024 * 1024) :
                    spaceM * 1024 * 1024;
            };

            {
                // Defaults to 1000, and anything below 500 is raised to 500, so a stored 200
                // checks for 524288000 bytes.
                long diskFreeSpace = pc.GetValue("DiskFreeSpace", "DataFiles", 1000); // [MB]

                // [2014/12/12] 空き容量のデフォルトチェック値を 500 ⇒ 1000MB に変更。
                //              プロファイルの設定で、500MB 以下の指定時は 500MB に矯正する。
                if (diskFreeSpace < 500)
                {
                    diskFreeSpace = 500;
                }

                DiskFreeSpaceChecker.RequiredFreeSpace= toMByte(diskFreeSpace);

                long calibrationListXmlFreeSpace = pc.GetValue("DiskFreeSpace", "CalibrationListXml", 500); // [MB]
                if (calibrationListXmlFreeSpace < 500)
                {
                    calibrationListXmlFreeSpace = 500;
                }

                Calibration.CalibrationListPersister.RequiredFreeSpace = toMByte(calibrationListXmlFreeSpace);

                // The possibly raised values are written back, so the profile always ends up
                // holding at least 500 for both keys.
                pc.SetValue("DiskFreeSpace", "DataFiles", diskFreeSpace);
                pc.SetValue("DiskFreeSpace", "CalibrationListXml", calibrationListXmlFreeSpace);
            }

            //起動画面で表示するスクリーンを決定する
            Screen screen = Screen.PrimaryScreen;

            // GetStartupMode runs here only to choose the screen; NotStart has no case and keeps
            // the primary screen.
            switch (GetStartupMode())
            {
                case StartupMode.StartMenu:
                    Point startPoint;
                    // The return value is ignored; either the saved or the default position
                    // decides which monitor the menu appears on.
                    GetStartupLocation(out startPoint);
                    screen = Screen.FromPoint(startPoint);
                    break;
                case StartupMode.FileMode:
                case StartupMode.CameraMode:
                case StartupMode.LiveWideVisionMode:
                    screen = FormMain.GetStartupScreen();
                    break;
                case StartupMode.StageMode:
                    screen = Stage.FormStageMain.GetStartupScreen();
                    break;
            }

            #region アプリケーション拡大率の設定
            // Scaling must be initialized for the chosen screen before any form, including the
            // menu, is created.
            SetScale(screen);
            #endregion

            if (noProductSerialNumber)
            {
                ETMessageBox.Show(
                    Resources.MessageResource.LicenseFailed,
                    TilingConfig.ApplicationTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }

            // Blocks until the menu form closes; the child forms are disposed with it in Dispose.
            Application.Run(new FormStartMenu());

            // Cleanup runs only after the message loop ends: temporary files, both file data
            // managers, microscope control, then the protection checker.
            TemporaryFolder.Clean();

            FileIO.ZrpFileDataManager.Uninitialize();
            FileIO.Vk6FileDataManager.Uninitialize();

            Microscope.MicroscopeManager.TerminateControl();

            ProtectCheck.ProtectChecker.Uninitialize();

            // 終了コード
            if (wrBridge != null)
            {
                // With a bridge the process exit code is whatever the bridge holds at exit;
                // otherwise it stays ProcessExitCode_Success.
                exitCode = wrBridge.ExitCode;
            }

            return exitCode;
        }

        //アプリケーションの拡大率設定
        internal static void SetScale(System.Windows.Forms.Screen screen)
        {

            //テキスト拡大率によって、画像拡大率を次のように変更するよう変更
            //・拡大率テキスト100％画面の場合　　　　　　　　　　　   ⇒　画像拡大率100%
            //・拡大率テキスト150％画面の場合　　　　　　　　　　　   ⇒　画像拡大率150%
            //・拡大率テキスト200％画面の場合　　　　　　　　　　　   ⇒　画像拡大率200%

            using (ApplicationScaleSetting appSet = new ApplicationScaleSetting())
            {
                // Scale source: the bridge's value when it has one, else the saved setting; zero
                // or a negative value means unset.
                appSet.Reload();

                int TarazuScale = 0;

                if (wrBridge != null && wrBridge.ApplicationScale != null)
                {
                    TarazuScale = (int)wrBridge.ApplicationScale;
                }
                else
                {
                    TarazuScale = appSet.ApplicationScale;
                }

                if (TarazuScale <= 0)       //拡大率の設定をしてない場合
                {
                    var sc = screen;
                    System.Drawing.Rectangle rect = sc.Bounds;
                    // Unset scale is derived from the screen height, e.g. a 3840×2160 screen gives
                    // 200 and a 1920×1080 screen gives 100.
                    if (rect.Height >= 1920)        //高さ1920以上の画面ならスケール200％起動
                    {
                        TarazuScale = 200;
                    }
                    else
                    {
                        TarazuScale = 100;
                    }
                }

                // The percent becomes a factor, e.g. 150 gives 1.5f.
                ApplicationScale.Initialize(screen, TarazuScale / 100f);

                MiraTo.Imaging.WindowScalingSetting scalingsetting = new MiraTo.Imaging.WindowScalingSetting();

                scalingsetting.Type = MiraTo.Imaging.JaldanixWindowScalingSettingTypes.WideScreen;     //画像拡大率の設定手段は画像ウィンドウの横基準に変更

                // Only 100, 150 and 200 have image magnifications; any other percent, such as 125,
                // uses the 100% magnification while the UI factor keeps 1.25.
                switch (TarazuScale)        //画像サイズの倍率設定
                {
                    case 100:
                        scalingsetting.DisplayMagnifiation = MiraTo.Imaging.JaldanixWindowScalingDisplayMagnifications.MagnificationOneHundred;
                        break;
                    case 150:
                        scalingsetting.DisplayMagnifiation = MiraTo.Imaging.JaldanixWindowScalingDisplayMagnifications.MagnificationOneHundredFifty;
                        break;
                    case 200:
                        scalingsetting.DisplayMagnifiation = MiraTo.Imaging.JaldanixWindowScalingDisplayMagnifications.MagnificationTwoHundred;
                        break;
                    default:
                        scalingsetting.DisplayMagnifiation = MiraTo.Imaging.JaldanixWindowScalingDisplayMagnifications.MagnificationOneHundred;
                        break;
                }

                // Array.IndexOf yields -1 if the screen is not among AllScreens.
                scalingsetting.MonitorNo = Array.IndexOf(Screen.AllScreens, screen);

                MiraTo.Imaging.JaldanixWindowScaling.SetWindowScalingSetting(scalingsetting);
            }
        }

        private static void SaveStartMenuFormLocationParameter(Point location)
        {
            Ini profileCommon = GetProfile();
            profileCommon.SetValue("Form", "Top", location.Y);
            profileCommon.SetValue("Form", "Left", location.X);
        }

        private static void SaveDisplayStartMenuFormParameter(bool dispThisMenu)
        {
            Ini profileCommon = GetProfile();
            // The stored flag is inverted: showing the menu writes 0, hiding it writes 1.
            profileCommon.SetValue("StartMenu", "DontDisplayThisMenu", dispThisMenu ? 0 : 1);
        }

        private static bool LoadDisplayStartMenuFormParameter()
        {
            Ini profileCommon = GetProfile();
            // A missing key reads as 0, so the menu is shown by default.
            return profileCommon.GetValue("StartMenu", "DontDisplayThisMenu", 0) == 0;
        }

        private static void SaveStartupModeParameter(StartupMode startUpMode)
        {
            Ini profileCommon = GetProfile();
            profileCommon.SetValue("StartMenu", "StartUpMode", (int)startUpMode);
        }

        private static StartupMode LoadStartupModeParameter()
        {
            Ini profileCommon = GetProfile();
            // A missing key reads as 0, which casts to FileMode; any stored integer is cast
            // without range checking.
            return (StartupMode)profileCommon.GetValue("StartMenu", "StartUpMode", 0);
        }

        public FormMain FormMainInstance
        {
            get
            {
                return this._formMain;
            }
            set
            {
                this._formMain = value;
            }
        }

        public Stage.FormStageMain FormStageMainInstance
        {
            get
            {
                return this._formStage;
            }
            set
            {
                this._formStage = value;
            }
        }

        /// <summary>
        /// 起動メニューを表示する
        /// </summary>
        public void ShowForm()
        {
            // Placement from the profile happens only on the first real showing; later calls keep
            // the current position.
            if (!this.shown)
            {
                SetFormLocation();
                this.shown = true;
            }

            // Restores visibility after HideForm or the constructor set Opacity to 0.
            this.Opacity = 100;
            this.Show();
        }

        /// <summary>
        /// 起動メニューを隠す
        /// </summary>
        public void HideForm()
        {
            // Opacity and Hide are paired so ShowForm can undo both.
            this.Opacity = 0;
            this.Hide();
        }

        /// <summary>
        /// [ステージテンプレートマッチング]モードを起動
        /// </summary>
        public void ShowAutoStageMode()
        {
            if (this._formStage == null)
            {
                this.CreateFormStageMain();

                this._formStage.Initialize(this.commonProps);
                this._formStage.StartMenu = this;
            }

            // The mode is saved before the stage form is shown, so the next start reopens this
            // mode.
            SaveStartupModeParameter(StartupMode.StageMode);

            // The location is saved only while the menu is visible, because a hidden menu was
            // never placed by the user.
            if (this.Visible)
            {
                SaveStartMenuFormLocationParameter(this.Location);
            }

            this._formStage.Show();

            // WinROOFカメラ動作確認。
            this._formStage.CameraInit(false);
            // Camera setup comes before microscope setup here, while the main-form camera path
            // initializes the microscope first.
            this._formStage.MicroscopeInit();

            this.HideForm();
        }

        /// <summary>
        /// [カメラ入力]モードを起動
        /// </summary>
        public void ShowInputCameraMode()
        {
            if (this._formMain == null)
            {
                CreateFormMain();

                this._formMain.Initialize(this.commonProps);
                this._formMain.StartMenu = this;
            }

            // The mode is saved even if the switch below fails, so the next start may still try
            // camera mode.
            SaveStartupModeParameter(StartupMode.CameraMode);
            if (this.Visible)
            {
                SaveStartMenuFormLocationParameter(this.Location);
            }

            if (!this._formMain.ChangeModeInputCamera())
            {
                // On failure the menu stays visible and the main form is not shown.
                return;
            }

            this._formMain.Show();
            this._formMain.InitMicroscope();

            //描画を待つ(画面表示イメージは置いておいた方が良い)
            this._formMain.Refresh();

            // The menu path always passes true, unlike the constructor, where the value depends on
            // the bridge camera.
            this._formMain.BeginCameraMode(true);

            HideForm();
        }

        /// <summary>
        /// [ファイル入力]モードを起動
        /// </summary>
        /// <param name="projectFile">開くプロジェクト(null ならファイルを選ばせる)</param>
        /// <param name="match">プロジェクトを開いてからマッチングするか</param>
        public void ShowFileMode(string projectFile = null, bool match = false)
        {
            if (this._formMain == null)
            {
                this.CreateFormMain();

                this._formMain.Initialize(this.commonProps);
                this._formMain.StartMenu = this;
            }

            SaveStartupModeParameter(StartupMode.FileMode);

            if (this.Visible)
            {
                SaveStartMenuFormLocationParameter(this.Location);
            }

            if (!this._formMain.ChangeModeFile())
            {
                return;
            }

            this._formMain.Show();

            //描画を待つ(画面表示イメージは置いておいた方が良い)
            this._formMain.Refresh();

            // With a project, OpenProject runs, matching only when match is true; without one, a
            // file dialog lets the user choose.
            if (projectFile != null)
            {
                this._formMain.OpenProject(projectFile, match);
            }
            else
            {
                //起動時にファイルを開く確認ダイアログを出す変更 20200414
                this._formMain.OpenFile();
            }

            HideForm();
        }

        /// <summary>
        /// [LiveWideVision]モードを起動
        /// </summary>
        public void ShowLiveWideVisionMode()
        {
            if (this._formMain == null)
            {
                CreateFormMain();

                this._formMain.Initialize(this.commonProps);
                this._formMain.StartMenu = this;
            }

            SaveStartupModeParameter(StartupMode.LiveWideVisionMode);
            if (this.Visible)
            {
                SaveStartMenuFormLocationParameter(this.Location);
            }

            if (!this._formMain.ChangeModeLiveWideVision())
            {
                return;
            }

            this._formMain.Show();

            //描画を待つ(画面表示イメージは置いておいた方が良い)
            this._formMain.Refresh();

            //起動時にドライブ選択ダイアログを起動する
            this._formMain.BeginLiveWideVisionMode();

            HideForm();
        }

        #endregion Private Methods

        #region Private Enums

        /// <summary>
        /// 起動モードを表す列挙型
        /// </summary>
        private enum StartupMode
        {
            /// <summary>
            /// These integers are what the profile stores; negative values are only produced by
            /// GetStartupMode and are never saved by the menu.
            /// </summary>
            NotStart = -2,      // 起動しない
            StartMenu = -1,     // 起動メニュー

            FileMode = 0,       // ファイル入力
            CameraMode = 1,     // カメラ入力
            StageMode = 2,      // AutoStage
            LiveWideVisionMode = 3,     //　LiveWideVision
        }

        #endregion Private Enums

        #region イベント

        /// <summary>
        /// [通常]ボタンがクリックされた場合に動作する。
        /// [ビューアの構築]を表示する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Same as ShowFileMode except that the result of ChangeModeFile is ignored and no file
            // or project is opened.
            if (this._formMain == null)
            {
                this.CreateFormMain();

                this._formMain.Initialize(this.commonProps);
                this._formMain.StartMenu = this;
            }

            SaveStartupModeParameter(StartupMode.FileMode);
            if (this.Visible)
            {
                SaveStartMenuFormLocationParameter(this.Location);
            }

            this._formMain.ChangeModeFile();
            this._formMain.Show();
            HideForm();
        }

        /// <summary>
        /// [ファイル入力]ボタンがクリックされた場合に動作する。
        /// [ビューアの構築]を表示する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ultraButtonFile_Click(object sender, EventArgs e)
        {
            this.ShowFileMode();
        }

        /// <summary>
        /// ボタン： [LiveWideVision]　がクリックされた場合に動作する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ultraButtonLiveWideVision_Click(object sender, EventArgs e)
        {
            this.ShowLiveWideVisionMode();
        }

        /// <summary>
        /// [入力]ボタンがクリックされた場合に動作する。
        /// [カメラ制御]を表示する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ultraButtonCamera_Click(object sender, EventArgs e)
        {
            this.ShowInputCameraMode();
        }

        /// <summary>
        /// [自動ステージ]ボタンがクリックされた場合に動作する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ultraButtonAutoStage_Click(object sender, EventArgs e)
        {
            this.ShowAutoStageMode();
        }

        /// <summary>
        /// 起動メニューを出す チェックボックスがクリックされた場合に動作する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkDontUseStartMenu_CheckedChanged(object sender, EventArgs e)
        {
            // Checked means "don't show", so the inverse is stored as the display flag.
            SaveDisplayStartMenuFormParameter(!this.checkDontUseStartMenu.Checked);
        }

        /// <summary>
        /// 起動メニューのイベント
        /// </summary>
        /// <param name="sender">送信オブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void FormStartMenu_Load(object sender, EventArgs e)
        {
            // 起動対象のライセンスがない場合は閉じる
            if (!this.isNoLicense)
            {
                // Reached only when the constructor saw NotStart; closing here ends
                // Application.Run at once.
                this.Close();
                return;
            }

            if (this.initVisible)
            {
                // Hidden starts skip placement here; ShowForm places the menu later when it first
                // appears.
                this.SetFormLocation();
            }

            // 仮製品
            if (ApplicationProductLevel.IsNonProduct)
            {
                // For a non-product build, LiveWideVision, camera and stage are all disabled,
                // leaving only file input.
                TilingConfig.Initialize(ApplicationProductLevel.TilingConfig);
                this.ultraButtonLiveWideVision.Enabled =
                this.ultraButtonCamera.Enabled = this.ultraButtonAutoStage.Enabled = false;
            }

            // [カメラ入力]ボタンの制御...ｅ-TilingOption付加？
            if (!ProtectCheck.ProtectChecker.HasWinROOFLicense &&
                !ProtectCheck.ProtectChecker.HasLiveOption)
            {
                // The same license rule as in GetStartupMode, so the button state matches the
                // modes allowed at start.
                this.ultraButtonCamera.Enabled = false;
            }

            bool hasFocusOption = ProtectCheck.ProtectChecker.HasFocusOption;

            if (!ProtectCheck.ProtectChecker.HasAutoOption)
            {
                // This repeats the constructor's enable rule for the stage button so that every
                // visible-menu path applies it.
                this.ultraButtonAutoStage.Enabled = false;
            }

            // 外部連携
            this.Text = TilingConfig.ApplicationTitle;

            if (TilingConfig.ApplicationIcon != null)
            {
                this.Icon = TilingConfig.ApplicationIcon;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // The first Show forced by Application.Run is undone right away when a child form was
            // opened directly.
            if (!this.initVisible)
            {
                this.Hide();
            }
            else
            {
                this.shown = true;
            }
        }
        #endregion イベント

        #region Private採用メソッド。
        /// <summary>
        /// 起動メニュー表示位置取得
        /// </summary>
        /// <param name="location">表示座標</param>
        /// <returns>初期値を返却したかどうか</returns>
        private static bool GetStartupLocation(out Point location)
        {
            Ini profileCommon = GetProfile();

            // int.MinValue marks a missing key; if either coordinate is missing, both defaults are
            // used.
            int left = profileCommon.GetValue("Form", "Left", int.MinValue);
            int top = profileCommon.GetValue("Form", "Top", int.MinValue);

            if (left == int.MinValue || top == int.MinValue)
            {
                location = FormStartMenu.DefaultLocation;
                return true;
            }

            location = new Point(left, top);
            return false;
        }

        /// <summary>
        /// フォームの位置を設定する
        /// </summary>
        private void SetFormLocation()
        {
            Point location;
            if (GetStartupLocation(out location))
            {
                // A default position goes through WindowPositioning, while a saved one is assigned
                // directly and checked afterwards.
                WindowPositioning.SetLocation(this, location);
            }
            else
            {
                this.Location = location;
                if (WindowPositioning.OutOfScreen(this))
                {
                    // A saved position that now lies outside every screen, e.g. after a monitor
                    // was removed, falls back to the default.
                    WindowPositioning.SetLocation(this, FormStartMenu.DefaultLocation);
                }
            }
        }

        /// <summary>
        /// FormMainのインスタンスを作成する
        /// </summary>
        private void CreateFormMain()
        {
            // The factory supplies the main form; the four handlers wired here let the menu react
            // to exit requests, closing, loading and viewing-mode changes.
            this._formMain = TilingFactory.Instance.CreateFormMain();
            this._formMain.ExitRequest += this.formMain_ExitRequest;
            this._formMain.FormClosing += this.formMain_FormClosing;
            this._formMain.Load += this.formMain_Load;
            this._formMain.ViewingModeChanged += this.formMain_ViewingModeChanged;
        }

        /// <summary>
        /// FormStageMainのインスタンスを作成する
        /// </summary>
        private void CreateFormStageMain()
        {
            // The stage form gets only exit and closing handlers, since it has no viewing modes.
            this._formStage = new Stage.FormStageMain();
            this._formStage.ExitRequest += this.formMain_ExitRequest;
            this._formStage.FormClosing += this.formMain_FormClosing;
        }

        private void formMain_ExitRequest(object sender, EventArgs e)
        {
            // The flag must be set before Close, because Close raises FormClosing synchronously
            // and that handler reads it.
            exitRequest = true;
            ((Form)sender).Close();
        }

        /// <summary>
        /// FormMainのFormClosingイベントハンドラ
        /// </summary>
        /// <param name="sender">送信オブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void formMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A language or scale change writes what the next start needs and launches
            // Rebooter.exe; the form then closes without the bridge handling below.
            if (sender is FormMain)
            {
                FormMain call = (FormMain)sender;
                // アプリケーション言語が変更された場合はソフトウェアを再起動する
                if (call.ChangeLanguageType != LanguageTypes.Unknown)
                {
                    Ini profileCommon = GetProfile();
                    // Written to the same key AppRun reads for stand-alone starts, so the
                    // restarted process uses the new language.
                    profileCommon.SetValue("Language", "Type", (int)call.ChangeLanguageType);
                    System.Diagnostics.Process.Start(System.IO.Path.Combine(Application.StartupPath, "Rebooter.exe"));
                    return;
                }

                // 表示倍率拡大率が変更された場合はソフトウェアを再起動する
                if (call.IsChangeScale == true)
                {
                    System.Diagnostics.Process.Start(System.IO.Path.Combine(Application.StartupPath, "Rebooter.exe"));
                    return;
                }
            }

            // This local shadows the static field and takes the bridge from the form being closed;
            // forms without one close without further work.
            WinROOFBridge wrBridge = null;
            if (sender is FormMain)
            {
                wrBridge = ((FormMain)sender).WinROOFBridge;
            }
            else if (sender is Stage.FormStageMain)
            {
                wrBridge = ((Stage.FormStageMain)sender).WinROOFBridge;
            }

            if (wrBridge == null)
            {
                return;
            }

            ((Form)sender).Cursor = Cursors.WaitCursor;

            try
            {
                // The last image is transferred only for an exit request; if that fails and the
                // user does not answer Yes, closing is cancelled.
                if (exitRequest && !wrBridge.TransferLastTilingImage())
                {
                    if (ETMessageBox.Show(
                            Resources.MessageResource.WinRoofBridgeExit,
                            Resources.MessageResource.Confirm,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning,
                            MessageBoxDefaultButton.Button2)
                        != DialogResult.Yes)
                    {
                        e.Cancel = true;
                        return;
                    }
                }

                // Reached on every non-cancelled close of a bridged form, including closes that
                // are not exit requests.
                wrBridge.ClearImages();
            }
            finally
            {
                // Runs on every path, so a cancelled close does not leave the flag set for the
                // next close.
                this.exitRequest = false;
                ((Form)sender).Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// FormMainのLoadイベントハンドラ
        /// </summary>
        /// <param name="sender">送信オブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void formMain_Load(object sender, EventArgs e)
        {
            // The handler is reused so the stage-form check also runs once when the main form
            // first loads.
            this.formMain_ViewingModeChanged(sender, e);
        }

        /// <summary>
        /// FormMainのCurrentViewingModeChangedイベントハンドラ
        /// </summary>
        /// <param name="sender">送信オブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void formMain_ViewingModeChanged(object sender, EventArgs e)
        {
            // Creates at most one stage form, and only when the product is a full product and the
            // viewing mode is not File.
            if (this._formStage != null)
            {
                return; // すでにFormStageMainのインスタンスを作成済み
            }

            if (ApplicationProductLevel.IsNonProduct)
            {
                return;
            }

            if (this._formMain.CurrentViewingMode == FormMain.ViewingMode.File)
            {
                return;
            }

            // [2015/11/26] 汎用連携(WinROOF)使用時は、FormStageMain クラスをインスタンス化して起動する。
            //              これにより、[自動ステージ]モードに UI 部分以外も対応(Ver.7.1.0.1)
            // AutoStage オプション？
            if (ProtectCheck.ProtectChecker.HasAutoOption || wrBridge != null)
            {
                // Needs the automatic option or a bridge (the static field here), plus a connected
                // stage operation device; the stage form is created and initialized but not shown.
                if (!Stage.OperationDevice.StageOperationDeviceManager.IsDeviceConnected(this.Handle))
                {
                    return;
                }

                this.CreateFormStageMain();

                this._formStage.Initialize(this.commonProps);
                this._formStage.StartMenu = this;
            }
        }

        /// <summary>
        /// フォームが持っているプロパティを値をプロファイルから取得する
        /// </summary>
        /// <returns>起動メニューのプロファイル取得メソッド</returns>
        private static Ini GetProfile()
        {
            // A new Ini is created on every call, so each load or save works on the file directly
            // rather than on a shared cached object.
            return new Ini(ApplicationSetting.CombineAppDataFolder(ProfileFileName));
        }

        #endregion Private採用メソッド。

    }
}
