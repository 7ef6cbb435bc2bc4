/*
 * Sets up the stage window's hardware, lists and handlers. Initialize loads the calibrations and
 * the saved position list, creates the XY controller and an optional Z controller, and starts a
 * timer that polls the stage position; CameraInit and MicroscopeInit attach the camera's live view
 * and the microscope later. Positions are kept in stage pulses and shown in the calibration unit
 * by multiplying them with the calibration manager's movement per pulse. The Z panel turns heights
 * the user registers into Up/Low ranges and steps for each position. On the worker,
 * PositionScanVector captures one scan position, and DoSpotFocusComposite later turns a saved Z
 * stack into that position's image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using eTiling.AutoFocus;
using eTiling.Camera;
using eTiling.Imaging;
using eTiling.Microscope;
using eTiling.OperationDevice;
using eTiling.Resources;
using eTiling.Stage.OperationDevice;
using MiraTo;
using MiraTo.Camera;
using MiraTo.Imaging;
using MiraTo.Profile;
using MiraTo.Stage;

namespace eTiling.Stage
{
    /// <summary>
    /// The stage window's start-up (stage, camera, microscope), its lists and the handlers its
    /// Designer wires.
    /// </summary>
    public partial class FormStageMain : Form, IMicroscopeListener, IStageControlWindow
    {
        #region ユーザ定義変数

        /// <summary>
        /// Profile section holding the window's Left and Top; LoadLocation reads it and
        /// FormStageMain_SaveOnClosed writes it.
        /// </summary>
        const string SectionStageMain = "StageMain";

        // State of the running scan, shared with the capture helpers in FormStageMain.OneShotCapture.cs.
        private BackgroundWorkerET bgw;
        /// <summary>
        /// Pulse XY of the scan position being captured, set at the start of PositionScanVector.
        /// </summary>
        private int capturePosX, capturePosY;
        /// <summary>
        /// Focus height in the unit of ZMovementPerPulse: ultraButtonAF_Click divides it by that
        /// value to get pulses, and ShowStagePosition shows it as Z when there is no Z stage but
        /// the auto focus unit is connected.
        /// </summary>
        private decimal capturePosZUm;
        /// <summary>
        /// Copy of the caller's capture count; PositionScanVector increments it and writes it back
        /// through its ref parameter once all slices are taken.
        /// </summary>
        private int captureCount;
        /// <summary>
        /// autoFocusFailed mirrors the caller's flag and is written back after capturing;
        /// doAutoFocus is true only when the auto focus unit is connected and its check box is on.
        /// </summary>
        private bool autoFocusFailed, doAutoFocus;

        /// <summary>
        /// True when there is no separate Z stage and the XY model has a three-axis layout, so Z
        /// moves through the XY controller; set in ConnectStage.
        /// </summary>
        private bool useXYZStage;
        /// <summary>
        /// Depth of focus last reported by the microscope; it is NaN until a report arrives and
        /// again after Deconnected, and ApplyMicroscopePitch rejects NaN.
        /// </summary>
        private double depthOfFocus = double.NaN;

        #endregion

        #region プロパティ

        public event EventHandler ExitRequest;
        /// <summary>
        /// Handlers get every window message by reference before the base WndProc processes it.
        /// </summary>
        public event WndProcEventHandler WindowMessage;

        public FormStartMenu StartMenu
        {
            get { return this._formStartMenu; }
            set { this._formStartMenu = value; }
        }

        public WinROOFBridge WinROOFBridge
        {
            get { return this.wrBridge; }
            set { this.wrBridge = value; }
        }

        public StagePanel DisplayPanel
        {
            get { return this.stagePanel; }
        }

        /// <summary>
        /// True while FormAddCoordinates is open: the add-coordinates button sets it and
        /// FinallyAddCoordinate clears it.
        /// </summary>
        public bool AddCoordinatesMode
        {
            get { return this._bAddCoordinatesMode; }
            set { this._bAddCoordinatesMode = value; }
        }

        /// <summary>
        /// The position-polling timer; each tick refreshes the X, Y and Z fields through
        /// ShowStagePosition.
        /// </summary>
        public System.Windows.Forms.Timer TimerStagePos
        {
            get { return this._timerStagePos; }
        }

        /// <summary>Z is driven: by its own controller or by the XY stage as its third axis.</summary>
        private bool IsUseZStage
        {
            get { return this._stageCtrlerZ != null || this.useXYZStage; }
        }

        /// <summary>
        /// Counts only a separate Z controller, not a Z axis on the XY stage; the Z panel shows its
        /// stage control panel only in that case.
        /// </summary>
        private bool IsUseZStageController
        {
            get { return this._stageCtrlerZ != null; }
        }

        /// <summary>Scale of the map thumbnails to the captured images.</summary>
        private double ResizeScale { get; set; } = ThumbImageResizeScale;

        #endregion

        #region 起動

        /// <summary>
        /// The screen holding the window position saved in the main profile.
        /// </summary>
        public static Screen GetStartupScreen()
        {
            // Static, so it builds its own Ini on the main profile instead of using _profileMain,
            // which is set only by Initialize.
            return Screen.FromPoint(LoadLocation(new Ini(TilingConfig.Instance.ProfileMainIniFilePath)));
        }

        static Point LoadLocation(Profile profile)
        {
            // Each coordinate falls back to DefaultLocation on its own, so a profile that has Left
            // but no Top keeps the default Top.
            return new Point(profile.GetValue(SectionStageMain, "Left", DefaultLocation.X),
                             profile.GetValue(SectionStageMain, "Top", DefaultLocation.Y));
        }

        /// <summary>
        /// Loads the calibrations and the last position list, connects the stage and the 3D mouse
        /// and starts the position display. The camera and the microscope follow separately.
        /// </summary>
        public void Initialize(CommonProperties props)
        {
            // The order of the steps matters: profile and location first, calibrations before the
            // position list they convert, and the stage before the calibration selection and
            // before the operation device that takes the active controller.
            this.commonProps = props;
            this._profileMain = new Ini(TilingConfig.Instance.ProfileMainIniFilePath);
            this.Location = LoadLocation(this._profileMain);
            // Subscribed here, so the position and the list are saved on close only once
            // Initialize has run.
            this.FormClosed += this.FormStageMain_SaveOnClosed;

            // Temporary folders, one for thumbnails and Z slice images and one for matching
            // images; Directory.CreateDirectory does nothing when a folder already exists.
            this._strTempCaptureFolderPath = Path.Combine(TemporaryFolder.Path, "StageCapture");
            this._strTempMatchingImageFolderPath = Path.Combine(TemporaryFolder.Path, "StageMatching");
            Directory.CreateDirectory(this._strTempCaptureFolderPath);
            Directory.CreateDirectory(this._strTempMatchingImageFolderPath);

            // Calibrations are loaded before the list, because ScanningManager.Load gets the
            // calibration manager.
            this.calibManager.Load();
            this.calibManager.CalibrationChanged += this.calibManager_CalibrationChanged;
            // Restores the list saved on the last close, from the same file
            // FormStageMain_SaveOnClosed and ScanDataCompleted write.
            this.LoadScanningManager(ApplicationSetting.CombineAppDataFolder(OLD_POSITION_LIST_FILENAME));
            // One thumbnail buffer, reallocated by SaveThumbnail for every image it writes.
            this._pThumbImage = new FlexibleResizeImageData();

            // Polls at five times the stage watch wait; for example, a wait of 20 ms gives a 100
            // ms interval.
            this._timerStagePos = new System.Windows.Forms.Timer { Interval = this.commonProps.StageProp.WaitForWatchStage * 5 };
            this._timerStagePos.Tick += this.timerStagePos_Tick;
            // Live frames are pulled every 50 ms, and timerLive_Tick redraws only when a frame
            // arrives.
            this._timerLive = new System.Windows.Forms.Timer { Interval = 50 };
            this._timerLive.Tick += this.timerLive_Tick;

            // ConnectStage sets the XY and Z pulse sizes, so it must run before the calibration
            // selection and before every pulse-to-unit display below.
            this.ConnectStage();
            // The calibration that converts the loaded coordinates (at the stage's pulse size).
            if (this.calibManager.CurrentCoordinatesIndex >= 0)
            {
                this.calibManager.SelectCalibrationByCoordinates();
            }

            // Any demo mode other than None checks the box.
            this.checkDemoMode.Checked = this.commonProps.StageProp.DemoMode != DemoModes.None;
            // The saved pitch is clamped into the control's range, because NumericUpDown.Value
            // throws outside Minimum..Maximum.
            this.nudPitch.Value = Math.Min(Math.Max(this.commonProps.StageProp.PitchZ, this.nudPitch.Minimum), this.nudPitch.Maximum);
            // Auto focus can be chosen only while the unit is connected; the interval control
            // stays off until chkAutoFocus is checked.
            this.chkAutoFocus.Enabled = this._autoFocusUnitOperator.IsConnecting;
            this.nudAutoFocus.Enabled = false;
            // The combos, list headers, list and Z fields are filled only now, since they convert
            // pulses with the pulse sizes ConnectStage set.
            this.UpdateCoordinatesCombo();
            this.UpdateCalibrationCombo();
            this.SetPositionListColumnHeader();
            this.UpdatePositionList();
            this.SetLayoutDefault();
            this.ShowRegisteredZ();

            // The device gets the active controller (the combined one when Z has its own
            // controller) and three axes whenever Z is driven in either way.
            StageOperationDeviceManager.Initialize(this);
            this.stageOperationDevice = StageOperationDeviceManager.GetStageOperationDevice(this._activeStageCtrler,
                this.IsUseZStage ? 3 : 2, this.commonProps.StageProp.XYStageModel, this.commonProps.StageProp.ZStageModel,
                this.commonProps.StageProp.YAxisDisabled, this.commonProps.StageProp.XYSpeed, this.commonProps.StageProp.ZSpeed);

            // Polling starts last, when the controllers and the display fields are all ready.
            this._timerStagePos.Start();
        }

        /// <summary>
        /// Keeps the window position and the position list for the next start and closes the
        /// camera.
        /// </summary>
        private void FormStageMain_SaveOnClosed(object sender, FormClosedEventArgs e)
        {
            this._profileMain.SetValue(SectionStageMain, "Left", this.Location.X);
            this._profileMain.SetValue(SectionStageMain, "Top", this.Location.Y);
            // Saves the list to the same file Initialize restores it from.
            this.scanManager.Save(ApplicationSetting.CombineAppDataFolder(OLD_POSITION_LIST_FILENAME));
            // Stops live view and releases the camera before the window goes away.
            this.CameraQuit();
        }

        private void calibManager_CalibrationChanged(object sender, EventArgs e)
        {
            // Rebuilds the combo with the current calibrations; UpdateCalibrationCombo keeps the
            // rebuild from counting as a user choice.
            this.UpdateCalibrationCombo();
        }

        private void timerStagePos_Tick(object sender, EventArgs e)
        {
            this.ShowStagePosition();
        }

        /// <summary>
        /// Shows the next live frame of the camera.
        /// </summary>
        private void timerLive_Tick(object sender, EventArgs e)
        {
            // A zero result skips the redraw and leaves the last frame on screen; any other result
            // refreshes the live image and the panel.
            if (this._vcamHelper.CamCapture(this._liveImage.SrcImage) != 0)
            {
                this._liveImage.UpdateImage();
                this.stagePanel.UpdateImage();
            }
        }

        /// <summary>
        /// Makes the XY and Z controllers from the stage settings: the simulator when no real XY
        /// stage is set, BX61Stage for a BX61 Z drive, StageController for the other models.
        /// </summary>
        private void ConnectStage()
        {
            StageProperties sp = this.commonProps.StageProp;
            // With no XY model set the simulator is used, so the window always has an XY
            // controller.
            ModelOfStage xyModel = sp.XYStageModel == ModelOfStage.None ? ModelOfStage.Dummy : sp.XYStageModel;
            // Without a Z stage the XY model is asked for a three-axis layout; a null answer means
            // it has none, and the two-axis layout is used below.
            StageAxisSettings xyAxes = sp.ZStageModel == ModelOfStage.None
                ? StageAxisSettings.GetUseAsXYZStage(xyModel, sp.YAxisDisabled) : null;
            this.useXYZStage = xyAxes != null;
            this._stageCtrler = this.CreateStageController(xyModel, xyAxes ?? StageAxisSettings.GetUseAsXYStage(xyModel, sp.YAxisDisabled),
                "XY", sp.XYCommunication, sp.XYSpeed);
            // The model's default resolution gives units per pulse; a model missing from the table
            // falls back to 1.0, so its positions show as plain pulses.
            this.calibManager.XYMovementPerPulse = ModelInfoTable.GetInfo(xyModel)?.DefaultResolution ?? 1.0;
            if (sp.ZStageModel != ModelOfStage.None)
            {
                this._stageCtrlerZ = this.CreateStageController(sp.ZStageModel, StageAxisSettings.GetUseAsZStage(sp.ZStageModel),
                    "Z", sp.ZCommunication, sp.ZSpeed);
                this.calibManager.ZMovementPerPulse = ModelInfoTable.GetInfo(sp.ZStageModel)?.DefaultResolution ?? 1.0;
                // With a separate Z controller the two are combined, so one XYZ command reaches
                // both.
                this._compStageCtrler = new ComplexedStageController(this._stageCtrler, this._stageCtrlerZ);
                this._activeStageCtrler = this._compStageCtrler;
            }
            else
            {
                if (this.useXYZStage)
                {
                    // A Z axis on the XY stage moves by the XY pulse size.
                    this.calibManager.ZMovementPerPulse = this.calibManager.XYMovementPerPulse;
                }
                this._activeStageCtrler = this._stageCtrler;
            }
            this.stageConnected = true;

            // The Z up/down buttons, the one-push length and the remote check are enabled only
            // when the Z controller is a BX61Stage.
            bool bx61 = this._stageCtrlerZ is BX61Stage;
            this.btnZStageUp.Enabled = this.btnZStageDown.Enabled = this.cmbOnepushLength.Enabled = this.chkRemote.Enabled = bx61;
            if (bx61)
            {
                // Sends the one-push length chosen in the combo to that Z controller as soon as it
                // exists.
                this.ApplyOnepushLength();
            }
        }

        private IStageController CreateStageController(ModelOfStage model, StageAxisSettings axes, string name,
            StageCommunicationParameter com, StageSpeed speed)
        {
            IStageController stage;
            if (model == ModelOfStage.BX61)
            {
                stage = new BX61Stage(this);
            }
            else if (model == ModelOfStage.Dummy)
            {
                stage = new DummyStageController(name, axes);
            }
            else
            {
                stage = new StageController(model, axes);
            }

            // Setup runs in a fixed order: start control, name the model and maker, map the axes,
            // set the port parameters, open the port, then set the speeds.
            stage.SendStageCtrl();
            ModelInfo info = ModelInfoTable.GetInfo(model);
            // Models missing from the table, or listed without a name, skip the naming step.
            if (info != null && info.Name != null)
            {
                stage.SendSetUseStageName(info.Name);
                stage.SendSetUseMakerType((short)info.MakerType);
            }
            // Only a StageController takes an axis mapping; the simulator already got its axes in
            // its constructor.
            if (stage is StageController real && axes != null)
            {
                real.SetAxisNum(axes.AxisX, axes.AxisY, axes.AxisZ);
            }
            stage.SendSetCommunicationParams(com.ComNo, com.BaudRate, com.Parity, com.BitLength,
                com.Stopbit, com.Flow, com.Delimit, com.Timeout);
            stage.SendOpenComPort();
            // Speed goes to one axis for the BX61 model, when no axes are given, or when Y is
            // disabled (AxisY below 0); otherwise it goes to axes 0 and 1.
            ApplySpeed(stage, speed, model == ModelOfStage.BX61 || axes == null || axes.AxisY < 0 ? 1 : 2);
            return stage;
        }

        private static void ApplySpeed(IStageController stage, StageSpeed speed, int axes)
        {
            // Sends the selected speed set's low, high and acceleration values to axes 0 up to
            // axes-1; for example, 2 sets axes 0 and 1.
            StageSpeed.Speed s = speed.SelectedSpeed;
            for (short axis = 0; axis < axes; axis++)
            {
                stage.SendSetMoveSpeeds(axis, s.Low, s.High, s.Accel);
            }
        }

        /// <summary>
        /// Opens the camera given by WinROOF when it has one (noCamera false), otherwise the
        /// camera chosen last (the first one found when none was chosen), and starts live view.
        /// </summary>
        public void CameraInit(bool noCamera)
        {
            // The bridge's camera is used only when the caller allows it and the bridge has one;
            // the profile's camera is kept in strVcamFileNameForBackup.
            if (!noCamera && this.wrBridge != null && this.wrBridge.HasCamera)
            {
                this.strVcamFileNameForBackup = this._profileMain.GetValue("Camera", "VcamFile", "");
                this._strVcamFileName = this.wrBridge.CameraFilePath;
            }
            else
            {
                this._strVcamFileName = this._profileMain.GetValue("Camera", "VcamFile", "");
                // An empty profile entry takes the first listed camera; with no camera listed the
                // name stays empty and InitCamera returns false without opening anything.
                if (string.IsNullOrEmpty(this._strVcamFileName) && CameraList.Items.Length > 0)
                {
                    this._strVcamFileName = CameraList.Items[0].FilePath;
                }
            }
            this.InitCamera();
        }

        private bool InitCamera()
        {
            // Any open camera is closed first, which lets cmenuCameraSelection_Click switch
            // cameras by calling this again.
            this.CameraQuit();
            if (string.IsNullOrEmpty(this._strVcamFileName))
            {
                return false;
            }
            // CamInit reports success as 1; for any other value the helper is disposed and
            // cleared, so later calls see no camera.
            this._vcamHelper = new VcamHelperEx(this._strVcamFileName);
            if (this._vcamHelper.CamInit() != 1)
            {
                this._vcamHelper.Dispose();
                this._vcamHelper = null;
                ETMessageBox.Show(this, MessageResource.StringCamInitFailed, MessageResource.Error,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // Buffers are sized from the camera first, then the grid ranges and the map follow
            // those sizes, and live view starts last.
            this._bInitCamera = true;
            this.AllocImageData();
            this.ApplyGridRanges();
            this.ShowMapGrid();
            this.StartLive();
            return true;
        }

        private void CameraQuit()
        {
            // Live view stops before the helper is released, so the live timer no longer captures
            // from it.
            this.StopLive();
            if (this._vcamHelper != null)
            {
                this._vcamHelper.CamQuit();
                this._vcamHelper.Dispose();
                this._vcamHelper = null;
                // This pause runs only when a camera was actually open.
                Thread.Sleep(VCAM_QUIT_WAIT);
            }
            this._bInitCamera = false;
        }

        /// <summary>
        /// Live and one-shot buffers of the camera's sizes; one buffer serves both when the sizes
        /// agree.
        /// </summary>
        private void AllocImageData()
        {
            int width, height, stride, oneShotWidth, oneShotHeight;
            JaldanixPixelFormat format, oneShotFormat;
            this._vcamHelper.GetFrameSize(out width, out height, out stride, out format);
            this._vcamHelper.CamGetOneShotSize(out oneShotWidth, out oneShotHeight, out stride, out oneShotFormat);
            this._liveImage = new ETImageData(width, height, format) { DisplayRange = CommonProperties.DisplayRange };
            // A separate one-shot buffer exists only when width, height or format differ; for
            // example, 1280x960 live with 2560x1920 one-shot gives two buffers, while equal sizes
            // share one.
            this._bOneShotImageAllocated = oneShotWidth != width || oneShotHeight != height || oneShotFormat != format;
            this._oneShotImage = this._bOneShotImageAllocated
                ? new ETImageData(oneShotWidth, oneShotHeight, oneShotFormat) { DisplayRange = CommonProperties.DisplayRange }
                : this._liveImage;
            // The thumbnail scale follows the one-shot width, because scans capture one-shot
            // images.
            this.ResizeScale = CalcThumbnailResizeScale(this._oneShotImage.ImageWidth);
            // The stage panel draws the live buffer's display image.
            this.stagePanel.pImageData = this._liveImage.DisplayImage;
            this.stagePanel.UpdateImage();
        }

        private void FreeImageData()
        {
            // The panel's pointer is cleared first, so the panel does not draw from memory that is
            // about to be freed.
            this.stagePanel.pImageData = IntPtr.Zero;
            // The one-shot buffer is disposed on its own only when it is separate; a shared buffer
            // is freed once, through the live image.
            if (this._bOneShotImageAllocated)
            {
                this._oneShotImage.Dispose();
            }
            this._liveImage?.Dispose();
            this._liveImage = this._oneShotImage = null;
            this._bOneShotImageAllocated = false;
        }

        public void StartLive()
        {
            // Does nothing without a camera or while liveOff is set.
            if (this._vcamHelper == null || this.liveOff)
            {
                return;
            }
            this._vcamHelper.StartLive();
            this._timerLive.Start();
        }

        public void StopLive()
        {
            // Null-conditional calls, so this also works before the timer or the camera exist.
            this._timerLive?.Stop();
            this._vcamHelper?.StopLive();
        }

        /// <summary>
        /// Starts the microscope control chosen in the profile; the microscope reports to this window.
        /// </summary>
        public void MicroscopeInit()
        {
            try
            {
                // A failure is logged and shown as a warning, and the window goes on without the
                // microscope.
                MicroscopeManager.StartControl(this.calibManager, this);
            }
            catch (Exception ex)
            {
                Logging.TraceLog.WriteExceptionInfo(ex);
                ETMessageBox.Show(this, MessageResource.InitMicroscopeFailed, MessageResource.Error,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // The check box follows whether the microscope control window is visible, after a
            // failure too.
            this.chkMicroscopeControl.Checked = MicroscopeManager.ControlFormVisible;
        }

        #endregion

        #region IStageControlWindow / IMicroscopeListener

        protected override void WndProc(ref Message m)
        {
            // Subscribers see each message first and can change it, because it is passed by
            // reference.
            this.WindowMessage?.Invoke(ref m);
            base.WndProc(ref m);
        }

        public void Deconnected()
        {
            // With no microscope there is no depth of focus, so the pitch option is turned off.
            this.depthOfFocus = double.NaN;
            this.chkZPitchMicroscope.Checked = false;
        }

        public void DepthOfFocusChanged(double _depthOfFocus)
        {
            // The pitch follows a new objective only while the microscope pitch option is checked.
            this.depthOfFocus = _depthOfFocus;
            if (this.chkZPitchMicroscope.Checked)
            {
                this.ApplyMicroscopePitch();
            }
        }

        /// <summary>
        /// Takes the Z step from the depth of focus of the current objective.
        /// </summary>
        private void ApplyMicroscopePitch()
        {
            // NaN (nothing reported) or a non-positive value cannot give a step, so the user is
            // warned and the option is unchecked.
            if (double.IsNaN(this.depthOfFocus) || this.depthOfFocus <= 0)
            {
                ETMessageBox.Show(this, MessageResource.InvalidLensDepthOfFocus, MessageResource.Error,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.chkZPitchMicroscope.Checked = false;
                return;
            }
            // Depth of focus divided by the Z pulse size and rounded up; for example, 3.2 over 0.5
            // is 6.4 and becomes 7 pulses, which is then clamped into minPitch..maxPitch.
            decimal pulses = (decimal)Math.Ceiling(this.depthOfFocus / this.calibManager.ZMovementPerPulse);
            // Setting nudPitch fires nudPitch_ValueChanged, which recomputes PitchZ.
            this.nudPitch.Value = Math.Min(Math.Max(pulses, this.minPitch), this.maxPitch);
        }

        #endregion

        #region ステージ位置

        public bool GetStagePos(ref int x, ref int y, ref int z)
        {
            try
            {
                // False when there is no controller, when the controller returns 0 or less, or
                // when it throws (the exception is logged); in those cases the caller should not
                // use x, y and z.
                return this._activeStageCtrler != null && this._activeStageCtrler.SendGetStagePosition(ref x, ref y, ref z) > 0;
            }
            catch (Exception ex)
            {
                Logging.TraceLog.WriteExceptionInfo(ex);
                return false;
            }
        }

        private void ShowStagePosition()
        {
            int x = 0, y = 0, z = 0;
            // A failed read leaves the fields showing their previous values.
            if (!this.GetStagePos(ref x, ref y, ref z))
            {
                return;
            }
            // Pulses times units per pulse, to three decimals; for example, 12345 pulses at 0.1
            // shows 1234.500.
            this.textPosX.Text = (x * this.calibManager.XYMovementPerPulse).ToString("0.000");
            this.textPosY.Text = (y * this.calibManager.XYMovementPerPulse).ToString("0.000");
            decimal zUm = (decimal)(z * this.calibManager.ZMovementPerPulse);
            // Z shows the stage height when Z is driven, otherwise the last auto-focus height when
            // the unit is connected, otherwise nothing.
            this.textPosZ.Text = this.IsUseZStage ? zUm.ToString("0.000")
                : this._autoFocusUnitOperator.IsConnecting ? this.capturePosZUm.ToString("0.000") : "";
            // The arrows light while Z rises or falls compared with the previous tick; oldZ keeps
            // the value for the next comparison.
            this.picZUp.Image = zUm > this.oldZ ? this.stageUpImage : this.stageUpStopImage;
            this.picZDown.Image = zUm < this.oldZ ? this.stageDownImage : this.stageDownStopImage;
            this.oldZ = zUm;
        }

        /// <summary>
        /// Moves to the XY position, keeping Z, and waits until the stage stops.
        /// </summary>
        private void MoveStageTo(Point position)
        {
            int x = 0, y = 0, z = 0;
            // Nothing moves when the position cannot be read, since Z would be unknown.
            if (!this.GetStagePos(ref x, ref y, ref z))
            {
                return;
            }
            this.MoveStageAndWait(position.X, position.Y, z);
        }

        private void MoveStageAndWait(int x, int y, int z)
        {
            // Polling is paused while this method uses the controller, and finally resumes it even
            // after a stage error.
            this._timerStagePos.Stop();
            try
            {
                this._activeStageCtrler.SendMoveABS(x, y, z);
                // Blocks the calling thread, checking every WaitForWatchStage milliseconds until
                // the controller reports the stage stopped.
                while (this._activeStageCtrler.SendIsStageRunning() != 0)
                {
                    Thread.Sleep(this.commonProps.StageProp.WaitForWatchStage);
                }
            }
            catch (StageException)
            {
                // Only a StageException is shown as a warning; any other exception leaves the
                // method after finally restarts polling.
                ETMessageBox.Show(this, MessageResource.StageError, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                this._timerStagePos.Start();
            }
        }

        /// <summary>Moves only Z, keeping the current XY.</summary>
        private void MoveStageZ(int z)
        {
            // The current Z is read only to get XY, and nothing moves when the read fails.
            int x = 0, y = 0, current = 0;
            if (this.GetStagePos(ref x, ref y, ref current))
            {
                this.MoveStageAndWait(x, y, z);
            }
        }

        #endregion

        #region 座標系・キャリブレーション

        /// <summary>
        /// Stores the current stage XY together with the panel's marker point; the read's result is
        /// not checked.
        /// </summary>
        public void GetMarkerPos()
        {
            int x = 0, y = 0, z = 0;
            this.GetStagePos(ref x, ref y, ref z);
            this._markerStagePos = new Point(x, y);
            this._markerImagePos = this.stagePanel.MarkerPoint;
        }

        public bool ContainsCoordinates(string name)
        {
            return this.calibManager.ContainsCoordinates(name);
        }

        public bool ContainsCalibration(string name)
        {
            return this.calibManager.ContainsCalibration(name);
        }

        public void AddCoordinates(string name, double pixelXPerPulseX, double pixelYPerPulseX,
            double pixelXPerPulseY, double pixelYPerPulseY)
        {
            // The new system becomes current, its calibration is selected, everything is saved and
            // both combos are rebuilt to show it.
            this.calibManager.AddCoordinates(name, pixelXPerPulseX, pixelYPerPulseX, pixelXPerPulseY, pixelYPerPulseY);
            this.calibManager.SelectCoordinates(name);
            this.calibManager.SelectCalibrationByCoordinates();
            this.calibManager.Save();
            this.UpdateCoordinatesCombo();
            this.UpdateCalibrationCombo();
        }

        /// <summary>Ends the registration of a coordinate system, whether it was added or not.</summary>
        public void FinallyAddCoordinate()
        {
            // Called whether or not a system was added; restarting a timer that is already running
            // has no effect.
            this._bAddCoordinatesMode = false;
            this._formAdd = null;
            this.stagePanel.MarkerPoint = Point.Empty;
            this.stagePanel.Invalidate();
            this.ultraButtonAddCoordinates.Enabled = true;
            this._timerStagePos.Start();
        }

        /// <summary>Shows a new one-shot image while live view is off.</summary>
        public void DisplayOneShotCaptureImage()
        {
            // Without a camera, or when the one-shot capture returns 0, the display stays as it
            // was.
            if (this._vcamHelper == null || this._vcamHelper.CamCaptureOneShot(this._oneShotImage.SrcImage) == 0)
            {
                return;
            }
            this._oneShotImage.UpdateImage();
            // From here the panel draws the one-shot buffer instead of the live one.
            this.stagePanel.pImageData = this._oneShotImage.DisplayImage;
            this.stagePanel.UpdateImage();
        }

        private void UpdateCoordinatesCombo()
        {
            this.comboCoordinates.Items.Clear();
            this.comboCoordinates.Items.AddRange(this.calibManager.CoordinatesNames);
            // Set first, so that the selection below is not taken for a choice of the user.
            this._coordinatesSelectedIndex = this.calibManager.CurrentCoordinatesIndex;
            // CurrentCoordinatesIndex may be -1, which leaves the combo with nothing selected.
            this.comboCoordinates.SelectedIndex = this._coordinatesSelectedIndex;
        }

        private void UpdateCalibrationCombo()
        {
            // The handler is detached while the combo is rebuilt, so clearing the items and
            // setting the new selection do not select a calibration; finally reattaches it even if
            // filling throws.
            this.cmbCalibration.SelectedIndexChanged -= this.cmbCalibration_SelectedIndexChanged;
            try
            {
                this.cmbCalibration.Items.Clear();
                // The names are cast to object to fit Items.AddRange(object[]).
                this.cmbCalibration.Items.AddRange(this.calibManager.Calibrations.Select(c => (object)c.CalibrationName).ToArray());
                this.cmbCalibration.SelectedIndex = this.calibManager.CurrentCalibrationIndex;
                // The remembered index matches the combo, so picking the same entry again is
                // ignored by the handler.
                this._calibrationSelectedIndex = this.cmbCalibration.SelectedIndex;
            }
            finally
            {
                this.cmbCalibration.SelectedIndexChanged += this.cmbCalibration_SelectedIndexChanged;
            }
        }

        private void comboCoordinates_SelectedIndexChanged(object sender, EventArgs e)
        {
            // -1 (a cleared combo) and picking the current entry again both do nothing.
            if (this.comboCoordinates.SelectedIndex < 0 || this.comboCoordinates.SelectedIndex == this._coordinatesSelectedIndex)
            {
                return;
            }
            this._coordinatesSelectedIndex = this.comboCoordinates.SelectedIndex;
            // Choosing a system also chooses its calibration, saves the choice and lays the
            // positions out again.
            this.calibManager.SelectCoordinates(this._coordinatesSelectedIndex);
            this.calibManager.SelectCalibrationByCoordinates();
            this.calibManager.Save();
            this.UpdateCalibrationCombo();
            this.ApplyCalibration();
        }

        private void cmbCalibration_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.cmbCalibration.SelectedIndex < 0 || this.cmbCalibration.SelectedIndex == this._calibrationSelectedIndex)
            {
                return;
            }
            this._calibrationSelectedIndex = this.cmbCalibration.SelectedIndex;
            // Selected by name; unlike a change of coordinate system, this choice is not saved
            // here.
            this.calibManager.SelectCalibration((string)this.cmbCalibration.SelectedItem);
            this.ApplyCalibration();
        }

        /// <summary>Re-lays the positions out in the coordinates now selected.</summary>
        private void ApplyCalibration()
        {
            // Positions are recomputed only when there is a one-shot image size and a list; the
            // overlap choice and the one-shot image size are passed in.
            if (this._oneShotImage != null && this.scanManager.HasStagePositionList)
            {
                this.scanManager.RemakePositions(this.radioOverlapFix.Checked, (int)this.nudOverlap.Value, this._oneShotImage.ImageSize);
            }
            this.UpdatePositionList();
            this.ShowMapGrid();
        }

        private void ultraButtonAddCoordinates_Click(object sender, EventArgs e)
        {
            // The dialog gets a default name, whether live view is running and whether Y is
            // disabled; it is shown modeless with this window as owner, and the button stays
            // disabled until FinallyAddCoordinate.
            this._formAdd = new FormAddCoordinates(this.calibManager.GetDefaultCoordinateName(), this._timerLive.Enabled,
                this.commonProps.StageProp.YAxisDisabled);
            this._formAdd.MainWindow = this;
            this._bAddCoordinatesMode = true;
            this.ultraButtonAddCoordinates.Enabled = false;
            this._formAdd.Show(this);
        }

        private void coordinatesManagerButton_Click(object sender, EventArgs e)
        {
            // The combo is rebuilt after the dialog closes, so it shows what the dialog changed.
            using (var form = new CoordinatesForm())
            {
                form.Initialize(this.calibManager, this.scanManager);
                form.ShowDialog(this);
            }
            this.UpdateCoordinatesCombo();
        }

        private void btnCalibrationManager_Click(object sender, EventArgs e)
        {
            this.calibManager.RunCalibrationManager(this);
        }

        private void cmenuCalibration_Click(object sender, EventArgs e)
        {
            // Both menu entries share this handler; any sender other than the setting entry opens
            // the manager.
            if (sender == this.cmenuCalibrationSetting)
            {
                this.calibManager.RunCalibrationSetting(this);
            }
            else
            {
                this.calibManager.RunCalibrationManager(this);
            }
        }

        #endregion

        #region スキャン領域一覧

        private void SetPositionListColumnHeader()
        {
            // Columns are re-added in a fixed order: number, group (only for grouped lists), X, Y,
            // Z; UpdatePositionList adds sub-items in the same order.
            this.listViewPosition.Columns.Clear();
            this.listViewPosition.Columns.Add(this.columnNo);
            if (this.scanManager.IsGroupRegist)
            {
                this.listViewPosition.Columns.Add(this.columnGroup);
            }
            this.listViewPosition.Columns.Add(this.columnX);
            this.listViewPosition.Columns.Add(this.columnY);
            this.listViewPosition.Columns.Add(this.columnZ);
        }

        /// <summary>Lists the positions to scan in the current unit; Z shows "up,low,pitch".</summary>
        private void UpdatePositionList()
        {
            // BeginUpdate and EndUpdate hold back redraws while the list is refilled; finally ends
            // the update even on error.
            this.listViewPosition.BeginUpdate();
            try
            {
                this.listViewPosition.Items.Clear();
                // Rows are numbered from 1 and tagged with their position, which the selection
                // handler reads back.
                int no = 1;
                foreach (StagePositionList spl in this.scanManager.Positions)
                {
                    var lvi = new ListViewItem((no++).ToString()) { Tag = spl };
                    if (this.scanManager.IsGroupRegist)
                    {
                        // Group numbers are 0-based in the data and shown starting from 1.
                        lvi.SubItems.Add((spl.GroupNo + 1).ToString());
                    }
                    // The 000.000 format pads to at least three integer digits, so 5.5 shows as
                    // 005.500.
                    lvi.SubItems.Add((spl.X * this.calibManager.XYMovementPerPulse).ToString("000.000"));
                    lvi.SubItems.Add((spl.Y * this.calibManager.XYMovementPerPulse).ToString("000.000"));
                    // Up and Low are converted to the unit, and the pitch is rounded up after
                    // conversion; for example, 25 pulses at 0.1 is 2.5 and shows as 003.000.
                    double[] zRange = new[] { spl.Up * this.calibManager.ZMovementPerPulse, spl.Low * this.calibManager.ZMovementPerPulse,
                        Math.Ceiling(spl.Pitch * this.calibManager.ZMovementPerPulse) };
                    lvi.SubItems.Add(string.Join(",", zRange.Select(v => v.ToString("000.000"))));
                    this.listViewPosition.Items.Add(lvi);
                }
            }
            finally
            {
                this.listViewPosition.EndUpdate();
            }
            this.AutoAdjustListColumnWidth(this.listViewPosition);
        }

        private void listViewPosition_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Several selected rows, or none, do not move the stage.
            if (this.listViewPosition.SelectedItems.Count != 1)
            {
                return;
            }
            var spl = (StagePositionList)this.listViewPosition.SelectedItems[0].Tag;
            // Selecting a row drives the stage to that row's XY, and the call blocks until the
            // stage stops.
            this.MoveStageTo(spl.XYPosition);
        }

        /// <summary>
        /// Shows the capture grid of the positions to scan on the map.
        /// </summary>
        private void ShowMapGrid()
        {
            // A grid needs the one-shot image size and a selected coordinate system to place
            // positions; without them the map shows no grid.
            this.mapViewPanel.ClearGrids();
            if (this._oneShotImage != null && this.comboCoordinates.SelectedIndex >= 0)
            {
                foreach (StagePositionList spl in this.scanManager.GetPositionsToScan(this._oneShotImage.ImageSize))
                {
                    // The stage XY becomes the image point at the tile's centre, and half the
                    // image size back gives the top-left; for example, centre (1000, 800) with
                    // 640x480 gives (680, 560).
                    Point topLeft = CalculateImageTopLeft(this.calibManager.StagePosToImagePos(spl.XYPosition),
                        this._oneShotImage.ImageSize);
                    // The tile's image rectangle is scaled by ResizeScale into map coordinates.
                    var grid = new MapGrid(this.CalculateThumbImageBounds(new Rectangle(topLeft, this._oneShotImage.ImageSize)), spl);
                    // The grid's InRange flag comes from the scan manager's range check on that
                    // tile.
                    grid.InRange = this.scanManager.IsInRange(spl, this._oneShotImage.ImageSize);
                    this.mapViewPanel.AddGrid(grid);
                }
            }
            this.mapViewPanel.VisibleImageGrid = true;
            this.mapViewPanel.ScaleZoom = this.ResizeScale;
            this.mapViewPanel.UpdateFrame();
            this.mapViewPanel.Invalidate();
        }

        /// <summary>The normal layout: the operation panel, no list being edited.</summary>
        private void SetLayoutDefault()
        {
            this.panelOperation.Visible = true;
            this.panelAddPosXY.Visible = false;
            this.panelAddPosZ.Visible = false;
            // Save and scan need a position list; Z ranges also need Z to be driven.
            bool hasPositions = this.scanManager.HasStagePositionList;
            this.ultraButtonAddPositionZ.Enabled = hasPositions && this.IsUseZStage;
            this.ultraButtonSavePositionList.Enabled = hasPositions;
            this.ultraButtonStartScan.Enabled = hasPositions;
        }

        private void ultraButtonNewPositionList_Click(object sender, EventArgs e)
        {
            // An existing list is cleared only after the user confirms with OK.
            if (this.scanManager.HasStagePositionList &&
                ETMessageBox.Show(this, MessageResource.ClearAllPositionList, MessageResource.ClearAll,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                return;
            }
            // Clearing also drops the project and the Z points the user registered.
            this.scanManager.Clear();
            this._stageProject = null;
            this.zPositionsByUser.Clear();
            this.UpdatePositionList();
            this.ShowMapGrid();
            this.SetLayoutDefault();
        }

        private void ultraButtonSavePositionList_Click(object sender, EventArgs e)
        {
            using (var dialog = new SaveFileDialog { Filter = MessageResource.XmlFilter, DefaultExt = "xml" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.scanManager.Save(dialog.FileName);
                }
            }
        }

        private void ultraButtonLoadPositionList_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = MessageResource.XmlFilter })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // A loaded list can bring another coordinate system and grouping, so the combos,
                // headers, list, map and buttons are all rebuilt.
                this.LoadScanningManager(dialog.FileName);
            }
            this.UpdateCoordinatesCombo();
            this.SetPositionListColumnHeader();
            this.UpdatePositionList();
            this.ShowMapGrid();
            this.SetLayoutDefault();
        }

        /// <summary>Loads a saved position list; false when the file does not exist.</summary>
        private bool LoadScanningManager(string fileName)
        {
            // Load runs even when the file is missing, and the returned flag tells the caller
            // whether the file was there.
            this.scanManager = ScanningManager.Load(fileName, this.calibManager);
            return File.Exists(fileName);
        }

        private void ultraButtonSetRange_Click(object sender, EventArgs e)
        {
            this.mapViewPanel.SetSelectImageInRoi();
            this.mapViewPanel.Invalidate();
        }

        private void ultraButtonCancelRange_Click(object sender, EventArgs e)
        {
            // Clears the ROI and every map selection.
            this.mapViewPanel.Roi = Rectangle.Empty;
            this.mapViewPanel.UnselectAllMapImage();
            this.mapViewPanel.Invalidate();
        }

        private void SetMapViewPanelMouseMoveEnabled()
        {
            // Moving the map with the mouse is turned off while the lock check box is on.
            this.mapViewPanel.EnableMouseMove = !this.chkLockScanDataPosition.Checked;
        }

        #endregion

        #region Z位置

        private void ultraButtonAddPositionZ_Click(object sender, EventArgs e)
        {
            // Switches to the Z panel and hides the operation panel and the XY panel.
            this.panelOperation.Visible = false;
            this.panelAddPosXY.Visible = false;
            this.panelAddPosZ.Visible = true;
            // The group column gets X's width only for grouped lists; otherwise it is given zero
            // width.
            this.chdZPositionGroup.Width = this.scanManager.IsGroupRegist ? this.chdZPositionX.Width : 0;
            // The stage control panel appears only with a separate Z controller.
            if (this.IsUseZStageController)
            {
                this.ShowPnlControlStage();
            }
            else
            {
                this.HidePnlControlStage();
            }

            this.lvwZPosition.BeginUpdate();
            try
            {
                this.lvwZPosition.Items.Clear();
                // Positions already given a Z range are listed; else the points registered before.
                var positions = this.scanManager.Positions;
                // Positions count as specified only if every one has a nonzero Up or Low; a single
                // position with both at zero, or an empty list, lists the user's points instead.
                bool specified = positions.Length > 0 && positions.All(p => p.Up != 0 || p.Low != 0);
                foreach (var spl in specified ? positions : this.zPositionsByUser.ToArray())
                {
                    // Rows hold clones, so the rows built here are separate objects from the scan
                    // manager's positions.
                    this.AddZPositionList((StagePositionList)spl.Clone());
                }
                this.AutoAdjustListColumnWidth(this.lvwZPosition);
            }
            finally
            {
                this.lvwZPosition.EndUpdate();
            }
            this.UpdateZPositionGrid();
            this.UpdateZPositionConvertButtons();
        }

        private void AddZPositionList(StagePositionList spl)
        {
            // Columns are X, Y, Up and Low in the unit, then the group counted from 1.
            var lvi = new ListViewItem((spl.X * this.calibManager.XYMovementPerPulse).ToString("000.000")) { Tag = spl };
            lvi.SubItems.Add((spl.Y * this.calibManager.XYMovementPerPulse).ToString("000.000"));
            lvi.SubItems.Add((spl.Up * this.calibManager.ZMovementPerPulse).ToString("000.000"));
            lvi.SubItems.Add((spl.Low * this.calibManager.ZMovementPerPulse).ToString("000.000"));
            lvi.SubItems.Add((spl.GroupNo + 1).ToString());
            this.lvwZPosition.Items.Add(lvi);
        }

        /// <summary>Marks on the map the positions that have a row in the Z list.</summary>
        private void UpdateZPositionGrid()
        {
            // A grid is matched to a row by exact pulse X and Y.
            var rows = this.lvwZPosition.Items.Cast<ListViewItem>().Select(i => (StagePositionList)i.Tag).ToArray();
            foreach (MapGrid grid in this.mapViewPanel.Grids)
            {
                grid.ZPositionExists = rows.Any(r => r.X == grid.StagePosition.X && r.Y == grid.StagePosition.Y);
            }
            this.mapViewPanel.Invalidate();
        }

        /// <summary>
        /// A plane needs three registered heights (two on a line), a curved surface six (three on a
        /// line); undo needs a conversion to undo.
        /// </summary>
        private void UpdateZPositionConvertButtons()
        {
            // For example, four points not on one line enable the plane but not the curved
            // surface, while three points on one line enable both.
            int count = this.zPositionsByUser.Count;
            bool inline = StagePositionList.IsInline(this.zPositionsByUser.ToArray()) != StagePositionList.Inline.None;
            this.btnZPositionPlane.Enabled = count >= (inline ? 2 : 3);
            this.btnZPositionSphere.Enabled = count >= (inline ? 3 : 6);
            // Top/bottom needs at least one registered height and apply-all needs a position list;
            // remove buttons need rows and are blocked once a conversion has filled the list.
            this.btnZPositionTopBottom.Enabled = count > 0;
            this.btnZPositionApplyAll.Enabled = this.scanManager.HasStagePositionList;
            this.btnUndoZConvert.Enabled = this.zPositionConverted;
            this.btnRemoveZPosition.Enabled = this.btnRemoveAllZPosition.Enabled =
                this.lvwZPosition.Items.Count > 0 && !this.zPositionConverted;
        }

        /// <summary>
        /// The Z step between Up and Low: the step entered, or the one giving the entered number
        /// of slices.
        /// </summary>
        private int GetZPitch(int up, int low)
        {
            if (this.radioZPitch.Checked)
            {
                return (int)this.nudPitch.Value;
            }
            int slices = (int)this.numericZNumber.Value;
            // Slice mode splits the range into slices-1 steps, rounding up: Up 100, Low 0 with 5
            // slices gives 25, with 7 slices 17; 1 slice or fewer gives 0, and the order of Up and
            // Low does not matter.
            return slices <= 1 ? 0 : (int)Math.Ceiling(Math.Abs(up - low) / (double)(slices - 1));
        }

        private void ShowRegisteredZ()
        {
            // Shows the registered heights in the unit and stores the pitch they give in the
            // settings, so every change of Up, Low, pitch or slice count ends up in PitchZ.
            this.textUp.Text = (this.commonProps.StageProp.PositionUp * this.calibManager.ZMovementPerPulse).ToString("000.000");
            this.textLow.Text = (this.commonProps.StageProp.PositionLow * this.calibManager.ZMovementPerPulse).ToString("000.000");
            this.commonProps.StageProp.PitchZ =
                this.GetZPitch(this.commonProps.StageProp.PositionUp, this.commonProps.StageProp.PositionLow);
        }

        private int CurrentZ()
        {
            // The read's success is not checked; z keeps its initial 0 unless the controller
            // writes it.
            int x = 0, y = 0, z = 0;
            this.GetStagePos(ref x, ref y, ref z);
            return z;
        }

        private void ultraButtonRegistUp_Click(object sender, EventArgs e)
        {
            // Registers the current height as Up and recomputes the pitch.
            this.commonProps.StageProp.PositionUp = this.CurrentZ();
            this.ShowRegisteredZ();
        }

        private void ultraButtonRegistLow_Click(object sender, EventArgs e)
        {
            this.commonProps.StageProp.PositionLow = this.CurrentZ();
            this.ShowRegisteredZ();
        }

        private void radMoveZUp_Click(object sender, EventArgs e)
        {
            this.MoveStageZ(this.commonProps.StageProp.PositionUp);
        }

        private void radMoveZRef_Click(object sender, EventArgs e)
        {
            // Integer midpoint, truncated toward zero: Up 101 with Low 0 gives 50.
            this.MoveStageZ((this.commonProps.StageProp.PositionUp + this.commonProps.StageProp.PositionLow) / 2);
        }

        private void radMoveZLow_Click(object sender, EventArgs e)
        {
            this.MoveStageZ(this.commonProps.StageProp.PositionLow);
        }

        private void nudPitch_ValueChanged(object sender, EventArgs e)
        {
            this.ShowRegisteredZ();
        }

        private void numericZNumber_ValueChanged(object sender, EventArgs e)
        {
            this.ShowRegisteredZ();
        }

        private void radioZNumber_CheckedChanged(object sender, EventArgs e)
        {
            this.numericZNumber.Enabled = this.radioZNumber.Checked;
            this.ShowRegisteredZ();
        }

        private void radioZPitch_CheckedChanged(object sender, EventArgs e)
        {
            // The pitch can be typed only in pitch mode without the microscope option, and the
            // option itself is offered only in pitch mode.
            this.nudPitch.Enabled = this.radioZPitch.Checked && !this.chkZPitchMicroscope.Checked;
            this.chkZPitchMicroscope.Enabled = this.radioZPitch.Checked;
            this.ShowRegisteredZ();
        }

        private void chkZPitchMicroscope_CheckedChanged(object sender, EventArgs e)
        {
            this.nudPitch.Enabled = this.radioZPitch.Checked && !this.chkZPitchMicroscope.Checked;
            if (this.chkZPitchMicroscope.Checked)
            {
                this.ApplyMicroscopePitch();
            }
        }

        /// <summary>Registers the current XY with the registered Up/Low range.</summary>
        private void btnAddZPosition_Click(object sender, EventArgs e)
        {
            int x = 0, y = 0, z = 0;
            // Nothing is registered when the position cannot be read.
            if (!this.GetStagePos(ref x, ref y, ref z))
            {
                ETMessageBox.Show(this, MessageResource.GetStageFailed, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            var sp = this.commonProps.StageProp;
            // The new point takes the current XY, the registered Up and Low, and the pitch they
            // give; its group is left at the default.
            var spl = new StagePositionList
            {
                X = x, Y = y, Up = sp.PositionUp, Low = sp.PositionLow, Pitch = this.GetZPitch(sp.PositionUp, sp.PositionLow)
            };
            // The point is kept in zPositionsByUser, which the conversion buttons work from, and
            // also shown as a row.
            this.zPositionsByUser.Add(spl);
            this.AddZPositionList(spl);
            this.AutoAdjustListColumnWidth(this.lvwZPosition);
            this.UpdateZPositionGrid();
            this.UpdateZPositionConvertButtons();
        }

        private void btnRemoveZPosition_Click(object sender, EventArgs e)
        {
            if (this.lvwZPosition.SelectedItems.Count == 0)
            {
                return;
            }
            // Only the first selected row is removed.
            ListViewItem item = this.lvwZPosition.SelectedItems[0];
            this.zPositionsByUser.Remove((StagePositionList)item.Tag);
            this.lvwZPosition.Items.Remove(item);
            this.UpdateZPositionGrid();
            this.UpdateZPositionConvertButtons();
        }

        private void btnRemoveAllZPosition_Click(object sender, EventArgs e)
        {
            this.zPositionsByUser.Clear();
            this.lvwZPosition.Items.Clear();
            this.UpdateZPositionGrid();
            this.UpdateZPositionConvertButtons();
        }

        /// <summary>Gives every position the registered Up/Low range.</summary>
        private void btnZPositionApplyAll_Click(object sender, EventArgs e)
        {
            var sp = this.commonProps.StageProp;
            this.ApplyZRange(sp.PositionUp, sp.PositionLow);
        }

        /// <summary>Gives every position the range from the highest to the lowest registered height.</summary>
        private void btnZPositionTopBottom_Click(object sender, EventArgs e)
        {
            this.ApplyZRange(this.FindZPosTop(), this.FindZPosBottom());
        }

        private void ApplyZRange(int up, int low)
        {
            // The list is rebuilt with one new row for each scan position, keeping its XY and
            // group; the scan manager's positions are not changed here.
            this.lvwZPosition.BeginUpdate();
            try
            {
                this.lvwZPosition.Items.Clear();
                foreach (var sp in this.scanManager.Positions)
                {
                    this.AddZPositionList(new StagePositionList
                    {
                        X = sp.X, Y = sp.Y, Up = up, Low = low, Pitch = this.GetZPitch(up, low), GroupNo = sp.GroupNo
                    });
                }
                this.AutoAdjustListColumnWidth(this.lvwZPosition);
            }
            finally
            {
                this.lvwZPosition.EndUpdate();
            }
            // Marks the list as converted, which enables undo and blocks removing rows.
            this.zPositionConverted = true;
            this.UpdateZPositionGrid();
            this.UpdateZPositionConvertButtons();
        }

        private void btnZPositionPlane_Click(object sender, EventArgs e)
        {
            var positions = this.zPositionsByUser.ToArray();
            // Points not on one line get the general plane; points on one line get the inline
            // variant, which is passed the Inline value found.
            var inline = StagePositionList.IsInline(positions);
            if (inline == StagePositionList.Inline.None)
            {
                this.ApplyZPositionPlaneFunction(positions);
            }
            else
            {
                this.ApplyZPositionInlinePlaneFunction(positions, inline);
            }
        }

        private void lvwZPosition_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.lvwZPosition.SelectedItems.Count != 1)
            {
                return;
            }
            this.MoveStageTo(((StagePositionList)this.lvwZPosition.SelectedItems[0].Tag).XYPosition);
        }

        #endregion

        #region 撮影

        private void chkAutoFocus_CheckedChanged(object sender, EventArgs e)
        {
            this.nudAutoFocus.Enabled = this.chkAutoFocus.Checked;
        }

        private void ultraButtonAF_Click(object sender, EventArgs e)
        {
            decimal? zPosUm;
            Cursor.Current = Cursors.WaitCursor;
            // DoAutoFocus can return a height even when it reports failure; any height it returns
            // is used below.
            bool focused = this._autoFocusUnitOperator.DoAutoFocus(out zPosUm);
            Cursor.Current = Cursors.Default;
            if (!focused)
            {
                ETMessageBox.Show(this, MessageResource.ProcessingFailed, MessageResource.Error,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // The focus height is kept as the scan's auto focus keeps it: the Z stage is moved
            // there, without one it is shown as Z.
            if (zPosUm.HasValue)
            {
                this.capturePosZUm = zPosUm.Value;
                // Height to pulses by dividing by the Z pulse size and rounding; for example,
                // 12.34 at 0.1 gives 123.
                if (this.IsUseZStage)
                {
                    this.MoveStageZ((int)Math.Round(this.capturePosZUm / (decimal)this.calibManager.ZMovementPerPulse));
                }
                // Refreshes the fields at once instead of waiting for the next timer tick.
                this.ShowStagePosition();
            }
        }

        /// <summary>Captures one image and saves it where the user chooses.</summary>
        private void ultraButtonCapture_Click(object sender, EventArgs e)
        {
            if (this._vcamHelper == null)
            {
                return;
            }
            // Live view stops for the one-shot, and finally restarts it after success, failure or
            // cancel.
            this.StopLive();
            try
            {
                // A result of 0 means the capture failed; the early return still runs finally.
                if (this._vcamHelper.CamCaptureOneShot(this._oneShotImage.SrcImage) == 0)
                {
                    ETMessageBox.Show(this, "Failed Capture .", MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                this._oneShotImage.UpdateImage();
                // The image is saved only when the user confirms a file name.
                if (this.dlgSaveCaptureImage.ShowDialog(this) == DialogResult.OK)
                {
                    this.SaveImage(this._oneShotImage, this.dlgSaveCaptureImage.FileName);
                }
            }
            finally
            {
                this.StartLive();
            }
        }

        /// <summary>Saves by the extension: TIFF keeps the captured data, BMP and JPEG the display image.</summary>
        private void SaveImage(ETImageData image, string path)
        {
            // Lower-cased, so .TIF or .Tiff also match; any other extension, or none, is written
            // as JPEG at _jpegQuality.
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".tif":
                case ".tiff":
                    JaldanixCommon.JaldanixSaveImageDataToTiff(image.SrcImage, path);
                    break;
                case ".bmp":
                    JaldanixCommon.JaldanixSaveImageDataToBmp(image.DisplayImage, path);
                    break;
                default:
                    JaldanixCommon.JaldanixSaveImageDataToJpeg(image.DisplayImage, path, this._jpegQuality);
                    break;
            }
        }

        /// <summary>Writes the thumbnail of the display image to a bitmap file.</summary>
        private void SaveThumbnail(ETImageData image, string thumbPath)
        {
            // The display image pointer is read as ImageData to get its size, stride and pixel
            // format.
            ImageData src = MiraTo.Imaging.Utility.MarshalPtrToImageData(image.DisplayImage);
            Size size = this.CalculateThumbImageSize(image.ImageSize);
            // The shared thumbnail buffer is allocated at the thumbnail size, in the source's
            // pixel format, before each resize.
            this._pThumbImage.AllocMemory(size.Width, size.Height, src.PixelFormat, null);
            ImageData dst = this._pThumbImage.SrcImageData;
            // Hermite resize from the full display image into the thumbnail buffer, using the
            // target's bytes per pixel.
            ResizeFilter.JaldanixResizeDib(src.Scan0, src.Width, src.Height, (uint)src.Stride,
                dst.Scan0, dst.Width, dst.Height, (uint)dst.Stride, (uint)dst.BytesPerPixel, ResizeFilter.ResizeFilterMethod.Hermite);
            JaldanixCommon.JaldanixSaveImageDataToBmp(this._pThumbImage.SrcImagePtr, thumbPath);
        }

        private static Point CalculateImageTopLeft(Point imageCenter, Size imageSize)
        {
            // Integer halves, so odd sizes round down: centre (100, 100) with 101x51 gives (50,
            // 75).
            return new Point(imageCenter.X - imageSize.Width / 2, imageCenter.Y - imageSize.Height / 2);
        }

        private static Point CalculateImageCenterPos(Rectangle imageBounds)
        {
            // Inverse of CalculateImageTopLeft, since both use the same integer half: (680, 560)
            // with 640x480 gives (1000, 800) back.
            return new Point(imageBounds.X + imageBounds.Width / 2, imageBounds.Y + imageBounds.Height / 2);
        }

        private Rectangle CalculateThumbImageBounds(Rectangle imageBounds)
        {
            // Positions are rounded and sizes rounded up; at scale 0.1, (1234, 567) becomes (123,
            // 57), and width 645 becomes 65.
            return new Rectangle((int)Math.Round(imageBounds.X * this.ResizeScale), (int)Math.Round(imageBounds.Y * this.ResizeScale),
                (int)Math.Ceiling(imageBounds.Width * this.ResizeScale), (int)Math.Ceiling(imageBounds.Height * this.ResizeScale));
        }

        // The dummy stage refuses calls from background threads, so the scan worker drives the
        // stage from a foreground thread, as MoveZ does.
        private static void RunOnForegroundThread(ThreadStart ts)
        {
            // The new thread takes the caller's name, and Join blocks the caller until the work is
            // done, so the call stays synchronous.
            var th = new Thread(ts) { Name = Thread.CurrentThread.Name };
            th.Start();
            th.Join();
        }

        /// <summary>
        /// Captures position i of the scan on the worker: moves the stage, focuses every
        /// nudAutoFocus-th image, captures (a Z stack when Z slices are taken) with shading
        /// correction, saves the image and its thumbnail and records the position.
        /// </summary>
        private void PositionScanVector(BackgroundWorkerET bgw, int i, StagePositionList p, List<string> matchingImageFiles,
            List<List<string>> focusImageFiles, ref bool autoFocusFailed,
            Dictionary<int, AutoScanResultPositionList> groupAutoScanResultPositionList,
            AutoScanResultPositionList autoScanResultPositionList, bool yPosValid, bool zPosValid, ref int captureCount,
            List<string> thumbFileList, ref JaldanixPixelFormat focusImagePixelFormat, Size oneImageSize, Size oneThumbImageSize,
            int jpegQuality)
        {
            // Parameters are copied into fields so the capture helpers (MoveZ, IsStageRunning,
            // OneShotImageCapture) can see the scan's state; the counters go back out through the
            // ref parameters.
            this.bgw = bgw;
            this.captureCount = captureCount;
            this.autoFocusFailed = autoFocusFailed;
            this.doAutoFocus = this._autoFocusUnitOperator.IsConnecting && this.chkAutoFocus.Checked;
            this.capturePosX = p.X;
            this.capturePosY = p.Y;
            // Z is used only when it is driven and the XY-only option is off; slices are taken
            // only then, without auto focus, and with more than one Z position.
            bool useZ = this.IsUseZStage && !this.checkUseXYOnly.Checked;
            bool zSlices = useZ && !this.doAutoFocus && p.ZPositions.Length > 1;
            int z = 0;
            // Reads the current Z on a foreground thread; that value is kept when Z is not used.
            RunOnForegroundThread(delegate()
            {
                int x = 0, y = 0;
                this.GetStagePos(ref x, ref y, ref z);
            });
            if (useZ)
            {
                // With Z in use, the position's Ref height replaces the current one.
                z = p.Ref;
            }

            var slices = new List<string>();
            // One pass per slice height for a Z stack, otherwise a single pass at z.
            foreach (int sliceZ in zSlices ? p.ZPositions : new[] { z })
            {
                this.MoveZ(sliceZ, false);
                // Waits at least one WaitForStageRunning period, then keeps waiting until the
                // stage stops or the scan is canceled.
                do
                {
                    Thread.Sleep(this.commonProps.StageProp.WaitForStageRunning);
                } while (this.IsStageRunning() && !bgw.Canceled);
                this.OneShotImageCapture();
                // On cancel or failure the method returns before anything is counted, saved or
                // listed for this position, including slices already written.
                if (bgw.Canceled || bgw.Result == BackgroundWorkerResults.Failuer)
                {
                    return;
                }
                // A non-zero pointer is a new shaded image, which is copied over the capture and
                // freed; zero leaves the capture unchanged.
                IntPtr shaded = DoShading(this.commonProps, this._oneShotImage.SrcImage);
                if (shaded != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixCopyImageData(shaded, this._oneShotImage.SrcImage);
                    JaldanixCommon.JaldanixFreeImageData(shaded);
                }
                this._oneShotImage.UpdateImage();
                if (zSlices)
                {
                    // Slice files are named by position index (4 digits) and slice index (3
                    // digits); for example, index 7, third slice ends in 0007_002.tif.
                    string slice = Path.Combine(this._strTempCaptureFolderPath,
                        Z_TEMPORARY_IMAGE + i.ToString("D4") + "_" + slices.Count.ToString("D3") + ".tif");
                    JaldanixCommon.JaldanixSaveImageDataToTiff(this._oneShotImage.SrcImage, slice);
                    slices.Add(slice);
                }
            }
            captureCount = ++this.captureCount;
            autoFocusFailed = this.autoFocusFailed;

            // Positions for the file name and results are in the unit: Y is 0 when Y is not valid,
            // and Z is the auto-focus height with auto focus, the converted pulse height when Z is
            // valid, otherwise 0.
            decimal xUm = (decimal)(p.X * this.calibManager.XYMovementPerPulse);
            decimal yUm = yPosValid ? (decimal)(p.Y * this.calibManager.XYMovementPerPulse) : 0;
            decimal zUm = this.doAutoFocus ? this.capturePosZUm : zPosValid ? (decimal)(z * this.calibManager.ZMovementPerPulse) : 0;
            // File names get 1-based position and group numbers.
            string capturePath = Path.Combine(this._strProjectFolderPath,
                this.captureFileNameCreator.CreateFileName(i + 1, p.GroupNo + 1, xUm, yUm, zUm));
            string thumbPath = Path.Combine(this._strTempCaptureFolderPath, TempThumbImageFilePrefix + i.ToString("D4") + ".bmp");
            string matchingPath = Path.Combine(this._strTempMatchingImageFolderPath, "Match" + i.ToString("D4") + ".bmp");
            if (zSlices)
            {
                // The image and its thumbnail are made by the focus composition after the scan.
                focusImageFiles.Add(slices);
                // The pixel format of the last slice is kept for the composition.
                focusImagePixelFormat = this._oneShotImage.SrcImagePixelFormat;
            }
            else
            {
                this.SaveImage(this._oneShotImage, capturePath);
                if (this.commonProps.TilingProperty.MatchAfterScan)
                {
                    JaldanixCommon.JaldanixSaveImageDataToBmp(this._oneShotImage.DisplayImage, matchingPath);
                }
                this.SaveThumbnail(this._oneShotImage, thumbPath);
            }
            // The matching path is listed for Z stacks too, although no matching file is written
            // for them here.
            if (this.commonProps.TilingProperty.MatchAfterScan)
            {
                matchingImageFiles.Add(matchingPath);
            }
            // The thumbnail path is listed for every position, including Z stacks whose thumbnail
            // is not written yet.
            thumbFileList.Add(thumbPath);

            autoScanResultPositionList.AddPosition(xUm, yUm, zUm);
            if (groupAutoScanResultPositionList != null)
            {
                AutoScanResultPositionList group;
                // A group's result list is created at its first position, with the same Y and Z
                // validity.
                if (!groupAutoScanResultPositionList.TryGetValue(p.GroupNo, out group))
                {
                    groupAutoScanResultPositionList.Add(p.GroupNo, group = new AutoScanResultPositionList(yPosValid, zPosValid));
                }
                group.AddPosition(xUm, yUm, zUm);
            }

            // The tile just taken is marked: by the highlight grid without preview, else by its frame.
            ThumbDibImage image = this.mapViewPanel[i];
            Rectangle previous = Rectangle.Empty;
            // The previous tile loses its floating frame, and its screen rectangle is kept so that
            // both areas are redrawn.
            if (i > 0)
            {
                this.mapViewPanel[i - 1].VisibleFloatingFrame = false;
                previous = this.mapViewPanel.ImagePosToScreenPos(this.mapViewPanel[i - 1].Offset, this.mapViewPanel[i - 1].Size);
            }
            // The map tile now points at the final capture file, at the one-image size.
            image.ReplaceImageFileData(new ImageFileData(capturePath, oneImageSize));
            // Z stack tiles get their thumbnail and become visible only after composition.
            if (!zSlices)
            {
                image.ReplaceFMDib(new FileMapDIB(thumbPath));
                image.VisibleImage = true;
                image.VisibleFixedFrame = false;
            }
            if (this.mapViewPanel.VisibleHighlightGridOnly)
            {
                this.mapViewPanel.HighlightGrid = this.mapViewPanel.GetMapImage(i);
            }
            else
            {
                image.VisibleFloatingFrame = true;
            }
            this.FonMapViewUpdate(previous, this.mapViewPanel.ImagePosToScreenPos(image.Offset, image.Size));
            // Progress is counted against the number of map tiles, at least 1 to avoid dividing by
            // zero; index 9 of 40 tiles reports 25.
            bgw.ReportProgress((i + 1) * 100 / Math.Max(this.mapViewPanel.Count, 1));
        }

        /// <summary>
        /// Composes the Z stack of one position into its capture image, thumbnail and, when
        /// exported, its 3D data.
        /// </summary>
        private bool DoSpotFocusComposite(MapImage mapImage, Rectangle imageBounds, StagePositionList p, List<string> imageFiles,
            JaldanixPixelFormat pixelFormat, string matchingImageFile, FlexibleResizeImageData pFocusImage, MapImage highlightMapImage,
            bool scanningPreview, BackgroundWorkerET bgw, out Rectangle focusCompImageSize)
        {
            // Set to the unchanged bounds first, so the out value is defined even when false is
            // returned.
            focusCompImageSize = imageBounds;
            // D3ShapeInvert flips the sign of the heights given to the composition.
            int sign = this.commonProps.D3ShapeInvert ? -1 : 1;
            // A new composition object for each position, so no images carry over from the last
            // one.
            this.InitializeFocusComposition();
            int[] zPositions = p.ZPositions;
            for (int i = 0; i < imageFiles.Count; i++)
            {
                // Slice i is paired with Z position i, the order PositionScanVector saved them in;
                // each height is the negated pulse value in the unit, times the sign.
                this.focusComposition.AddImage(imageFiles[i], -zPositions[i] * this.calibManager.ZMovementPerPulse * sign);
            }
            this.focusComposition.MakeResultImage();

            int width, height;
            JaldanixPixelFormat format;
            // False when the composition gives no result; the tile then keeps its bounds and gets
            // no image.
            if (!this.focusComposition.GetResultImageInfo(out width, out height, out format))
            {
                return false;
            }
            ThumbDibImage image = mapImage.Image;
            // The capture path set by PositionScanVector becomes the output file.
            string capturePath = image.ImageFileData.SrcFilePath;
            // The result buffer is freed when the using block ends, after the image, matching file
            // and thumbnail are written.
            using (var result = new ETImageData(width, height, format) { DisplayRange = CommonProperties.DisplayRange })
            {
                this.focusComposition.GetResultImage(result.SrcImage);
                result.UpdateImage();
                this.SaveImage(result, capturePath);
                if (matchingImageFile != null)
                {
                    JaldanixCommon.JaldanixSaveImageDataToBmp(result.DisplayImage, matchingImageFile);
                }
                string thumbPath = Path.Combine(this._strTempCaptureFolderPath,
                    TempThumbImageFilePrefix + Array.IndexOf(this.mapViewPanel.MapImages, mapImage).ToString("D4") + ".bmp");
                this.SaveThumbnail(result, thumbPath);
                image.ReplaceFMDib(new FileMapDIB(thumbPath));
            }
            // The .tdv file sits next to the capture, with the same name.
            if (this.bExport3DData)
            {
                this.focusComposition.SaveTDV(Path.ChangeExtension(capturePath, ".tdv"), this.calibManager.CurrentCalibration,
                    this.calibManager.CurrentCalibrationUnit, "um");
            }

            // The bounds keep their location and take the composed size, which can differ from the
            // captured one.
            focusCompImageSize = new Rectangle(imageBounds.Location, new Size(width, height));
            image.ReplaceImageFileData(new ImageFileData(capturePath, focusCompImageSize.Size));
            image.VisibleImage = true;
            image.VisibleFixedFrame = false;
            if (scanningPreview)
            {
                this.FonMapViewUpdate(Rectangle.Empty, this.mapViewPanel.ImagePosToScreenPos(image.Offset, image.Size));
            }
            return true;
        }

        private void InitializeFocusComposition()
        {
            this.focusComposition = new FocusComposite.VsfFocusComposition();
        }

        private void DeleteMatchingImageFiles()
        {
            // Deletes every file in the matching folder but keeps the folder.
            foreach (string file in Directory.GetFiles(this._strTempMatchingImageFolderPath))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Writes the project file of the scan: the captured images at their places.
        /// </summary>
        private void ExportTilingProjectFile(Rectangle[] imageBounds)
        {
            // All indexes from 0 to n-1 go into one project named by the file prefix.
            this.WriteProjectFile(this.captureFileNameCreator.Prefix, Enumerable.Range(0, imageBounds.Length).ToArray(), imageBounds);
        }

        /// <summary>Writes one project file for each group of the scan.</summary>
        private void ExportGroupTilingProjectFile(StagePositionList[] positions, Rectangle[] imageBounds)
        {
            // Indexes are grouped by their position's group number; for example, prefix Scan with
            // groups 0 and 1 writes Scan_Group1 and Scan_Group2.
            foreach (var group in Enumerable.Range(0, positions.Length).GroupBy(i => positions[i].GroupNo))
            {
                this.WriteProjectFile(string.Format("{0}_Group{1}", this.captureFileNameCreator.Prefix, group.Key + 1),
                    group.ToArray(), imageBounds);
            }
        }

        private void WriteProjectFile(string name, int[] indexes, Rectangle[] imageBounds)
        {
            var images = new ImageCollection();
            foreach (int i in indexes)
            {
                // Each entry takes its place and size from the bounds and its file path from the
                // map tile at the same index.
                images.Add(new ThumbDibImage(new FileMapDIBDummy(imageBounds[i].Width, imageBounds[i].Height), imageBounds[i].Location, i,
                    new ImageFileData(this.mapViewPanel[i].ImageFileData.SrcFilePath, imageBounds[i].Size)));
            }
            // Both calibration factors take the current calibration, and the project is written
            // into the project folder as name.eproj.
            var info = new ProjectFile.ProjectInformation
            {
                ProjectName = name,
                ProjectPath = this._strProjectFolderPath + "\\" + name + ".eproj",
                ImageNum = indexes.Length,
                CalibrationX = this.calibManager.CurrentCalibration,
                CalibrationY = this.calibManager.CurrentCalibration,
                Version = "1.1.0",
            };
            new ProjectFile.ProjectFileWriter(images, info, false, new ScaleAppearance(100), FileTypes.Undefine).WriteProjectFile(true);
            // The images are disposed once the file has been written.
            foreach (ThumbDibImage image in images)
            {
                image.Dispose();
            }
        }

        /// <summary>
        /// The scanned (or restored) images are on the map: they can be exported and the list is
        /// kept for the next start.
        /// </summary>
        private void ScanDataCompleted()
        {
            this.scanDataCompleted = true;
            this.ultraButtonExport.Enabled = true;
            this.mapViewPanel.VisibleImageGrid = false;
            // Saved to the same file Initialize loads at start.
            this.scanManager.Save(ApplicationSetting.CombineAppDataFolder(OLD_POSITION_LIST_FILENAME));
        }

        /// <summary>The images on the map no longer belong to a finished scan.</summary>
        private void ScanDataCanceled()
        {
            this.scanDataCompleted = false;
            this.ultraButtonExport.Enabled = false;
        }

        /// <summary>Ends a demonstration scan: its images are discarded.</summary>
        private void DisposeCrawler()
        {
            this.mapViewPanel.RemoveMapImageAll();
            this._iCaptureCount = 0;
            this.ScanDataCanceled();
            this.ShowMapGrid();
        }

        /// <summary>
        /// Goes on to tiling: the file mode, where the project written by the scan is opened and,
        /// when the scan asks for tiling after it, matched.
        /// </summary>
        private void ultraButtonExport_Click(object sender, EventArgs e)
        {
            // Needs a finished scan and a project folder; it opens the prefix.eproj that
            // ExportTilingProjectFile writes.
            if (this.scanDataCompleted && !string.IsNullOrEmpty(this._strProjectFolderPath))
            {
                this._formStartMenu.ShowFileMode(Path.Combine(this._strProjectFolderPath, this.captureFileNameCreator.Prefix + ".eproj"),
                    this.needsAutoTiling);
            }
        }

        #endregion

        #region 設定

        private void ultraButtonSetting_Click(object sender, EventArgs e)
        {
            // The menu opens just below the button.
            this.contextMenuSetting.Show(this.ultraButtonSetting, new Point(0, this.ultraButtonSetting.Height));
        }

        private void cmenuStageSetting_Click(object sender, EventArgs e)
        {
            // For the simulator this entry edits its limits; for real stages it opens the general
            // settings.
            if (this._stageCtrler is DummyStageController)
            {
                // The running stage's own limits, so that they apply at once.
                DummyStageSettings settings = ((DummyStageController)this._stageCtrler).Settings;
                using (var form = new DummyStageSettingForm(settings))
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        // Only OK writes the limits to storage.
                        DummyStageSettingsPersister.Save(settings);
                    }
                }
            }
            else
            {
                this.commonProps.Configure(null, this.calibManager.CurrentCalibration, this.calibManager.CurrentCalibrationUnit);
            }
        }

        private void cmenuXYSpeed_Click(object sender, EventArgs e)
        {
            // The dialog edits a clone, so Cancel (null) leaves the settings untouched.
            StageSpeed speed = this.EditSpeed(this.commonProps.StageProp.XYSpeed);
            if (speed == null)
            {
                return;
            }
            this.commonProps.StageProp.XYSpeed = speed;
            this.commonProps.StageProp.SaveParameter();
            // Applied to the XY controller on one axis when Y is disabled, otherwise on two.
            ApplySpeed(this._stageCtrler, speed, this.commonProps.StageProp.YAxisDisabled ? 1 : 2);
        }

        private void cmenuZSpeed_Click(object sender, EventArgs e)
        {
            StageSpeed speed = this.EditSpeed(this.commonProps.StageProp.ZSpeed);
            if (speed == null)
            {
                return;
            }
            this.commonProps.StageProp.ZSpeed = speed;
            this.commonProps.StageProp.SaveParameter();
            // A separate Z controller takes the speed on its single axis; a Z axis on the XY stage
            // is axis 2.
            if (this._stageCtrlerZ != null)
            {
                ApplySpeed(this._stageCtrlerZ, speed, 1);
            }
            else if (this.useXYZStage)
            {
                this._stageCtrler.SendSetMoveSpeeds(2, speed.SelectedSpeed.Low, speed.SelectedSpeed.High, speed.SelectedSpeed.Accel);
            }
        }

        private StageSpeed EditSpeed(StageSpeed speed)
        {
            // Returns the edited clone on OK, otherwise null.
            using (var form = new FormSpeed { Speed = (StageSpeed)speed.Clone() })
            {
                return form.ShowDialog(this) == DialogResult.OK ? form.Speed : null;
            }
        }

        private void cmenuCameraSelection_Click(object sender, EventArgs e)
        {
            // The chosen file is saved to the profile and the camera is reopened with it.
            CameraList.ShowSelectionMenu(this._strVcamFileName, file =>
            {
                this._strVcamFileName = file;
                this._profileMain.SetValue("Camera", "VcamFile", file);
                this.InitCamera();
            });
        }

        private void cmenuCameraResolution_Click(object sender, EventArgs e)
        {
            // ShowCameraProperty reallocates the buffers before the user is told that the live
            // resolution changed.
            this.ShowCameraProperty("Resolution");
            ETMessageBox.Show(this, MessageResource.LiveImageResolutionChanged, TilingConfig.ApplicationTitle);
        }

        private void cmenuCameraSetting_Click(object sender, EventArgs e)
        {
            this.ShowCameraProperty("Setting");
        }

        /// <summary>Shows the camera's dialog and takes the image sizes it may have changed.</summary>
        private void ShowCameraProperty(string name)
        {
            if (this._vcamHelper == null)
            {
                return;
            }
            this.StopLive();
            try
            {
                // The dialog may change the image sizes, so the buffers are freed and reallocated
                // and the map grid is redrawn.
                this._vcamHelper.CamShowControlProperty(this.Handle, name);
                this.FreeImageData();
                this.AllocImageData();
                this.ShowMapGrid();
            }
            finally
            {
                this.StartLive();
            }
        }

        private void cmenuCameraBrightness_Click(object sender, EventArgs e)
        {
            if (this._vcamHelper == null)
            {
                return;
            }
            this.StopLive();
            try
            {
                using (var form = new FormAdjustBrightness())
                {
                    // The dialog works on the live buffer, with the common profile, while live
                    // view is stopped.
                    form.Initialize(this._vcamHelper, this._liveImage.SrcImage,
                        new Ini(ApplicationSetting.CombineAppDataFolder("ProfileCommon.ini")));
                    form.ShowDialog(this);
                }
            }
            finally
            {
                this.StartLive();
            }
        }

        private void cmenuTilingSetting_Click(object sender, EventArgs e)
        {
            // The transparent preview setting is applied as soon as the dialog closes.
            this.commonProps.Configure(null, this.calibManager.CurrentCalibration, this.calibManager.CurrentCalibrationUnit);
            this.mapViewPanel.TransparentOverlap = this.commonProps.TilingProperty.PreviewTransparent;
        }

        private void cmenuOperationDeviceSetting_Click(object sender, EventArgs e)
        {
            if (this.stageOperationDevice == null)
            {
                return;
            }
            // A clone is edited, and only OK re-initializes the device with it.
            var parameter = (StageOperationDeviceParameter)this.stageOperationDevice.Parameter.Clone();
            using (var form = new FormStageOperationDeviceParameter(parameter, this.IsUseZStage))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    this.stageOperationDevice.Initialize(parameter);
                }
            }
        }

        #endregion
    }
}
