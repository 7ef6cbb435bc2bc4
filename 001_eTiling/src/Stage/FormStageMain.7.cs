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

        const string SectionStageMain = "StageMain";

        // State of the running scan, shared with the capture helpers of FormStageMain.6.
        private BackgroundWorkerET bgw;
        private int capturePosX, capturePosY;
        private decimal capturePosZUm;
        private int captureCount;
        private bool autoFocusFailed, doAutoFocus;

        private bool useXYZStage;
        private double depthOfFocus = double.NaN;

        #endregion

        #region プロパティ

        public event EventHandler ExitRequest;
        public event WndProcEventHandler WindowMessage;

        public FormStartMenu StartMenu
        {
            get { return _formStartMenu; }
            set { _formStartMenu = value; }
        }

        public WinROOFBridge WinROOFBridge
        {
            get { return wrBridge; }
            set { wrBridge = value; }
        }

        public StagePanel DisplayPanel
        {
            get { return stagePanel; }
        }

        public bool AddCoordinatesMode
        {
            get { return _bAddCoordinatesMode; }
            set { _bAddCoordinatesMode = value; }
        }

        public System.Windows.Forms.Timer TimerStagePos
        {
            get { return _timerStagePos; }
        }

        /// <summary>Z is driven: by its own controller or by the XY stage as its third axis.</summary>
        private bool IsUseZStage
        {
            get { return _stageCtrlerZ != null || useXYZStage; }
        }

        private bool IsUseZStageController
        {
            get { return _stageCtrlerZ != null; }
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
            return Screen.FromPoint(LoadLocation(new Ini(TilingConfig.Instance.ProfileMainIniFilePath)));
        }

        static Point LoadLocation(Profile profile)
        {
            return new Point(profile.GetValue(SectionStageMain, "Left", DefaultLocation.X),
                             profile.GetValue(SectionStageMain, "Top", DefaultLocation.Y));
        }

        /// <summary>
        /// Loads the calibrations and the last position list, connects the stage and the 3D mouse
        /// and starts the position display. The camera and the microscope follow separately.
        /// </summary>
        public void Initialize(CommonProperties props)
        {
            commonProps = props;
            _profileMain = new Ini(TilingConfig.Instance.ProfileMainIniFilePath);
            Location = LoadLocation(_profileMain);
            FormClosed += FormStageMain_SaveOnClosed;

            _strTempCaptureFolderPath = Path.Combine(TemporaryFolder.Path, "StageCapture");
            _strTempMatchingImageFolderPath = Path.Combine(TemporaryFolder.Path, "StageMatching");
            Directory.CreateDirectory(_strTempCaptureFolderPath);
            Directory.CreateDirectory(_strTempMatchingImageFolderPath);

            calibManager.Load();
            calibManager.CalibrationChanged += calibManager_CalibrationChanged;
            LoadScanningManager(ApplicationSetting.CombineAppDataFolder(OLD_POSITION_LIST_FILENAME));
            _pThumbImage = new FlexibleResizeImageData();

            _timerStagePos = new System.Windows.Forms.Timer { Interval = commonProps.StageProp.WaitForWatchStage * 5 };
            _timerStagePos.Tick += timerStagePos_Tick;
            _timerLive = new System.Windows.Forms.Timer { Interval = 50 };
            _timerLive.Tick += timerLive_Tick;

            ConnectStage();
            // The calibration that converts the loaded coordinates (at the stage's pulse size).
            if (calibManager.CurrentCoordinatesIndex >= 0)
            {
                calibManager.SelectCalibrationByCoordinates();
            }

            checkDemoMode.Checked = commonProps.StageProp.DemoMode != DemoModes.None;
            nudPitch.Value = Math.Min(Math.Max(commonProps.StageProp.PitchZ, nudPitch.Minimum), nudPitch.Maximum);
            chkAutoFocus.Enabled = _autoFocusUnitOperator.IsConnecting;
            nudAutoFocus.Enabled = false;
            UpdateCoordinatesCombo();
            UpdateCalibrationCombo();
            SetPositionListColumnHeader();
            UpdatePositionList();
            SetLayoutDefault();
            ShowRegisteredZ();

            StageOperationDeviceManager.Initialize(this);
            stageOperationDevice = StageOperationDeviceManager.GetStageOperationDevice(_activeStageCtrler,
                IsUseZStage ? 3 : 2, commonProps.StageProp.XYStageModel, commonProps.StageProp.ZStageModel,
                commonProps.StageProp.YAxisDisabled, commonProps.StageProp.XYSpeed, commonProps.StageProp.ZSpeed);

            _timerStagePos.Start();
        }

        /// <summary>
        /// Keeps the window position and the position list for the next start and closes the
        /// camera.
        /// </summary>
        private void FormStageMain_SaveOnClosed(object sender, FormClosedEventArgs e)
        {
            _profileMain.SetValue(SectionStageMain, "Left", Location.X);
            _profileMain.SetValue(SectionStageMain, "Top", Location.Y);
            scanManager.Save(ApplicationSetting.CombineAppDataFolder(OLD_POSITION_LIST_FILENAME));
            CameraQuit();
        }

        private void calibManager_CalibrationChanged(object sender, EventArgs e)
        {
            UpdateCalibrationCombo();
        }

        private void timerStagePos_Tick(object sender, EventArgs e)
        {
            ShowStagePosition();
        }

        /// <summary>
        /// Shows the next live frame of the camera.
        /// </summary>
        private void timerLive_Tick(object sender, EventArgs e)
        {
            if (_vcamHelper.CamCapture(_liveImage.SrcImage) != 0)
            {
                _liveImage.UpdateImage();
                stagePanel.UpdateImage();
            }
        }

        /// <summary>
        /// Makes the XY and Z controllers from the stage settings: the simulator when no real XY
        /// stage is set, BX61Stage for a BX61 Z drive, StageController for the other models.
        /// </summary>
        private void ConnectStage()
        {
            StageProperties sp = commonProps.StageProp;
            ModelOfStage xyModel = sp.XYStageModel == ModelOfStage.None ? ModelOfStage.Dummy : sp.XYStageModel;
            StageAxisSettings xyAxes = sp.ZStageModel == ModelOfStage.None
                ? StageAxisSettings.GetUseAsXYZStage(xyModel, sp.YAxisDisabled) : null;
            useXYZStage = xyAxes != null;
            _stageCtrler = CreateStageController(xyModel, xyAxes ?? StageAxisSettings.GetUseAsXYStage(xyModel, sp.YAxisDisabled),
                "XY", sp.XYCommunication, sp.XYSpeed);
            calibManager.XYMovementPerPulse = ModelInfoTable.GetInfo(xyModel)?.DefaultResolution ?? 1.0;
            if (sp.ZStageModel != ModelOfStage.None)
            {
                _stageCtrlerZ = CreateStageController(sp.ZStageModel, StageAxisSettings.GetUseAsZStage(sp.ZStageModel),
                    "Z", sp.ZCommunication, sp.ZSpeed);
                calibManager.ZMovementPerPulse = ModelInfoTable.GetInfo(sp.ZStageModel)?.DefaultResolution ?? 1.0;
                _compStageCtrler = new ComplexedStageController(_stageCtrler, _stageCtrlerZ);
                _activeStageCtrler = _compStageCtrler;
            }
            else
            {
                if (useXYZStage)
                {
                    calibManager.ZMovementPerPulse = calibManager.XYMovementPerPulse;
                }
                _activeStageCtrler = _stageCtrler;
            }
            stageConnected = true;

            bool bx61 = _stageCtrlerZ is BX61Stage;
            btnZStageUp.Enabled = btnZStageDown.Enabled = cmbOnepushLength.Enabled = chkRemote.Enabled = bx61;
            if (bx61)
            {
                ApplyOnepushLength();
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

            stage.SendStageCtrl();
            ModelInfo info = ModelInfoTable.GetInfo(model);
            if (info != null && info.Name != null)
            {
                stage.SendSetUseStageName(info.Name);
                stage.SendSetUseMakerType((short)info.MakerType);
            }
            if (stage is StageController real && axes != null)
            {
                real.SetAxisNum(axes.AxisX, axes.AxisY, axes.AxisZ);
            }
            stage.SendSetCommunicationParams(com.ComNo, com.BaudRate, com.Parity, com.BitLength,
                com.Stopbit, com.Flow, com.Delimit, com.Timeout);
            stage.SendOpenComPort();
            ApplySpeed(stage, speed, model == ModelOfStage.BX61 || axes == null || axes.AxisY < 0 ? 1 : 2);
            return stage;
        }

        private static void ApplySpeed(IStageController stage, StageSpeed speed, int axes)
        {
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
            if (!noCamera && wrBridge != null && wrBridge.HasCamera)
            {
                strVcamFileNameForBackup = _profileMain.GetValue("Camera", "VcamFile", "");
                _strVcamFileName = wrBridge.CameraFilePath;
            }
            else
            {
                _strVcamFileName = _profileMain.GetValue("Camera", "VcamFile", "");
                if (string.IsNullOrEmpty(_strVcamFileName) && CameraList.Items.Length > 0)
                {
                    _strVcamFileName = CameraList.Items[0].FilePath;
                }
            }
            InitCamera();
        }

        private bool InitCamera()
        {
            CameraQuit();
            if (string.IsNullOrEmpty(_strVcamFileName))
            {
                return false;
            }
            _vcamHelper = new VcamHelperEx(_strVcamFileName);
            if (_vcamHelper.CamInit() != 1)
            {
                _vcamHelper.Dispose();
                _vcamHelper = null;
                ETMessageBox.Show(this, MessageResource.StringCamInitFailed, MessageResource.Error,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            _bInitCamera = true;
            AllocImageData();
            ApplyGridRanges();
            ShowMapGrid();
            StartLive();
            return true;
        }

        private void CameraQuit()
        {
            StopLive();
            if (_vcamHelper != null)
            {
                _vcamHelper.CamQuit();
                _vcamHelper.Dispose();
                _vcamHelper = null;
                Thread.Sleep(VCAM_QUIT_WAIT);
            }
            _bInitCamera = false;
        }

        /// <summary>
        /// Live and one-shot buffers of the camera's sizes; one buffer serves both when the sizes
        /// agree.
        /// </summary>
        private void AllocImageData()
        {
            int width, height, stride, oneShotWidth, oneShotHeight;
            JaldanixPixelFormat format, oneShotFormat;
            _vcamHelper.GetFrameSize(out width, out height, out stride, out format);
            _vcamHelper.CamGetOneShotSize(out oneShotWidth, out oneShotHeight, out stride, out oneShotFormat);
            _liveImage = new ETImageData(width, height, format) { DisplayRange = CommonProperties.DisplayRange };
            _bOneShotImageAllocated = oneShotWidth != width || oneShotHeight != height || oneShotFormat != format;
            _oneShotImage = _bOneShotImageAllocated
                ? new ETImageData(oneShotWidth, oneShotHeight, oneShotFormat) { DisplayRange = CommonProperties.DisplayRange }
                : _liveImage;
            ResizeScale = CalcThumbnailResizeScale(_oneShotImage.ImageWidth);
            stagePanel.pImageData = _liveImage.DisplayImage;
            stagePanel.UpdateImage();
        }

        private void FreeImageData()
        {
            stagePanel.pImageData = IntPtr.Zero;
            if (_bOneShotImageAllocated)
            {
                _oneShotImage.Dispose();
            }
            _liveImage?.Dispose();
            _liveImage = _oneShotImage = null;
            _bOneShotImageAllocated = false;
        }

        public void StartLive()
        {
            if (_vcamHelper == null || liveOff)
            {
                return;
            }
            _vcamHelper.StartLive();
            _timerLive.Start();
        }

        public void StopLive()
        {
            _timerLive?.Stop();
            _vcamHelper?.StopLive();
        }

        /// <summary>
        /// Starts the microscope control chosen in the profile; the microscope reports to this window.
        /// </summary>
        public void MicroscopeInit()
        {
            try
            {
                MicroscopeManager.StartControl(calibManager, this);
            }
            catch (Exception ex)
            {
                Logging.TraceLog.WriteExceptionInfo(ex);
                ETMessageBox.Show(this, MessageResource.InitMicroscopeFailed, MessageResource.Error,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            chkMicroscopeControl.Checked = MicroscopeManager.ControlFormVisible;
        }

        #endregion

        #region IStageControlWindow / IMicroscopeListener

        protected override void WndProc(ref Message m)
        {
            WindowMessage?.Invoke(ref m);
            base.WndProc(ref m);
        }

        public void Deconnected()
        {
            depthOfFocus = double.NaN;
            chkZPitchMicroscope.Checked = false;
        }

        public void DepthOfFocusChanged(double _depthOfFocus)
        {
            depthOfFocus = _depthOfFocus;
            if (chkZPitchMicroscope.Checked)
            {
                ApplyMicroscopePitch();
            }
        }

        /// <summary>
        /// Takes the Z step from the depth of focus of the current objective.
        /// </summary>
        private void ApplyMicroscopePitch()
        {
            if (double.IsNaN(depthOfFocus) || depthOfFocus <= 0)
            {
                ETMessageBox.Show(this, MessageResource.InvalidLensDepthOfFocus, MessageResource.Error,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                chkZPitchMicroscope.Checked = false;
                return;
            }
            decimal pulses = (decimal)Math.Ceiling(depthOfFocus / calibManager.ZMovementPerPulse);
            nudPitch.Value = Math.Min(Math.Max(pulses, minPitch), maxPitch);
        }

        #endregion

        #region ステージ位置

        public bool GetStagePos(ref int x, ref int y, ref int z)
        {
            try
            {
                return _activeStageCtrler != null && _activeStageCtrler.SendGetStagePosition(ref x, ref y, ref z) > 0;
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
            if (!GetStagePos(ref x, ref y, ref z))
            {
                return;
            }
            textPosX.Text = (x * calibManager.XYMovementPerPulse).ToString("0.000");
            textPosY.Text = (y * calibManager.XYMovementPerPulse).ToString("0.000");
            decimal zUm = (decimal)(z * calibManager.ZMovementPerPulse);
            textPosZ.Text = IsUseZStage ? zUm.ToString("0.000")
                : _autoFocusUnitOperator.IsConnecting ? capturePosZUm.ToString("0.000") : "";
            picZUp.Image = zUm > oldZ ? stageUpImage : stageUpStopImage;
            picZDown.Image = zUm < oldZ ? stageDownImage : stageDownStopImage;
            oldZ = zUm;
        }

        /// <summary>
        /// Moves to the XY position, keeping Z, and waits until the stage stops.
        /// </summary>
        private void MoveStageTo(Point position)
        {
            int x = 0, y = 0, z = 0;
            if (!GetStagePos(ref x, ref y, ref z))
            {
                return;
            }
            MoveStageAndWait(position.X, position.Y, z);
        }

        private void MoveStageAndWait(int x, int y, int z)
        {
            _timerStagePos.Stop();
            try
            {
                _activeStageCtrler.SendMoveABS(x, y, z);
                while (_activeStageCtrler.SendIsStageRunning() != 0)
                {
                    Thread.Sleep(commonProps.StageProp.WaitForWatchStage);
                }
            }
            catch (StageException)
            {
                ETMessageBox.Show(this, MessageResource.StageError, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                _timerStagePos.Start();
            }
        }

        /// <summary>Moves only Z, keeping the current XY.</summary>
        private void MoveStageZ(int z)
        {
            int x = 0, y = 0, current = 0;
            if (GetStagePos(ref x, ref y, ref current))
            {
                MoveStageAndWait(x, y, z);
            }
        }

        #endregion

        #region 座標系・キャリブレーション

        public void GetMarkerPos()
        {
            int x = 0, y = 0, z = 0;
            GetStagePos(ref x, ref y, ref z);
            _markerStagePos = new Point(x, y);
            _markerImagePos = stagePanel.MarkerPoint;
        }

        public bool ContainsCoordinates(string name)
        {
            return calibManager.ContainsCoordinates(name);
        }

        public bool ContainsCalibration(string name)
        {
            return calibManager.ContainsCalibration(name);
        }

        public void AddCoordinates(string name, double pixelXPerPulseX, double pixelYPerPulseX,
            double pixelXPerPulseY, double pixelYPerPulseY)
        {
            calibManager.AddCoordinates(name, pixelXPerPulseX, pixelYPerPulseX, pixelXPerPulseY, pixelYPerPulseY);
            calibManager.SelectCoordinates(name);
            calibManager.SelectCalibrationByCoordinates();
            calibManager.Save();
            UpdateCoordinatesCombo();
            UpdateCalibrationCombo();
        }

        /// <summary>Ends the registration of a coordinate system, whether it was added or not.</summary>
        public void FinallyAddCoordinate()
        {
            _bAddCoordinatesMode = false;
            _formAdd = null;
            stagePanel.MarkerPoint = Point.Empty;
            stagePanel.Invalidate();
            ultraButtonAddCoordinates.Enabled = true;
            _timerStagePos.Start();
        }

        /// <summary>Shows a new one-shot image while live view is off.</summary>
        public void DisplayOneShotCaptureImage()
        {
            if (_vcamHelper == null || _vcamHelper.CamCaptureOneShot(_oneShotImage.SrcImage) == 0)
            {
                return;
            }
            _oneShotImage.UpdateImage();
            stagePanel.pImageData = _oneShotImage.DisplayImage;
            stagePanel.UpdateImage();
        }

        private void UpdateCoordinatesCombo()
        {
            comboCoordinates.Items.Clear();
            comboCoordinates.Items.AddRange(calibManager.CoordinatesNames);
            // Set first, so that the selection below is not taken for a choice of the user.
            _coordinatesSelectedIndex = calibManager.CurrentCoordinatesIndex;
            comboCoordinates.SelectedIndex = _coordinatesSelectedIndex;
        }

        private void UpdateCalibrationCombo()
        {
            cmbCalibration.SelectedIndexChanged -= cmbCalibration_SelectedIndexChanged;
            try
            {
                cmbCalibration.Items.Clear();
                cmbCalibration.Items.AddRange(calibManager.Calibrations.Select(c => (object)c.CalibrationName).ToArray());
                cmbCalibration.SelectedIndex = calibManager.CurrentCalibrationIndex;
                _calibrationSelectedIndex = cmbCalibration.SelectedIndex;
            }
            finally
            {
                cmbCalibration.SelectedIndexChanged += cmbCalibration_SelectedIndexChanged;
            }
        }

        private void comboCoordinates_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboCoordinates.SelectedIndex < 0 || comboCoordinates.SelectedIndex == _coordinatesSelectedIndex)
            {
                return;
            }
            _coordinatesSelectedIndex = comboCoordinates.SelectedIndex;
            calibManager.SelectCoordinates(_coordinatesSelectedIndex);
            calibManager.SelectCalibrationByCoordinates();
            calibManager.Save();
            UpdateCalibrationCombo();
            ApplyCalibration();
        }

        private void cmbCalibration_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbCalibration.SelectedIndex < 0 || cmbCalibration.SelectedIndex == _calibrationSelectedIndex)
            {
                return;
            }
            _calibrationSelectedIndex = cmbCalibration.SelectedIndex;
            calibManager.SelectCalibration((string)cmbCalibration.SelectedItem);
            ApplyCalibration();
        }

        /// <summary>Re-lays the positions out in the coordinates now selected.</summary>
        private void ApplyCalibration()
        {
            if (_oneShotImage != null && scanManager.HasStagePositionList)
            {
                scanManager.RemakePositions(radioOverlapFix.Checked, (int)nudOverlap.Value, _oneShotImage.ImageSize);
            }
            UpdatePositionList();
            ShowMapGrid();
        }

        private void ultraButtonAddCoordinates_Click(object sender, EventArgs e)
        {
            _formAdd = new FormAddCoordinates(calibManager.GetDefaultCoordinateName(), _timerLive.Enabled,
                commonProps.StageProp.YAxisDisabled);
            _formAdd.MainWindow = this;
            _bAddCoordinatesMode = true;
            ultraButtonAddCoordinates.Enabled = false;
            _formAdd.Show(this);
        }

        private void coordinatesManagerButton_Click(object sender, EventArgs e)
        {
            using (var form = new CoordinatesForm())
            {
                form.Initialize(calibManager, scanManager);
                form.ShowDialog(this);
            }
            UpdateCoordinatesCombo();
        }

        private void btnCalibrationManager_Click(object sender, EventArgs e)
        {
            calibManager.RunCalibrationManager(this);
        }

        private void cmenuCalibration_Click(object sender, EventArgs e)
        {
            if (sender == cmenuCalibrationSetting)
            {
                calibManager.RunCalibrationSetting(this);
            }
            else
            {
                calibManager.RunCalibrationManager(this);
            }
        }

        #endregion

        #region スキャン領域一覧

        private void SetPositionListColumnHeader()
        {
            listViewPosition.Columns.Clear();
            listViewPosition.Columns.Add(columnNo);
            if (scanManager.IsGroupRegist)
            {
                listViewPosition.Columns.Add(columnGroup);
            }
            listViewPosition.Columns.Add(columnX);
            listViewPosition.Columns.Add(columnY);
            listViewPosition.Columns.Add(columnZ);
        }

        /// <summary>Lists the positions to scan in the current unit; Z shows "up,low,pitch".</summary>
        private void UpdatePositionList()
        {
            listViewPosition.BeginUpdate();
            try
            {
                listViewPosition.Items.Clear();
                int no = 1;
                foreach (StagePositionList spl in scanManager.Positions)
                {
                    var lvi = new ListViewItem((no++).ToString()) { Tag = spl };
                    if (scanManager.IsGroupRegist)
                    {
                        lvi.SubItems.Add((spl.GroupNo + 1).ToString());
                    }
                    lvi.SubItems.Add((spl.X * calibManager.XYMovementPerPulse).ToString("000.000"));
                    lvi.SubItems.Add((spl.Y * calibManager.XYMovementPerPulse).ToString("000.000"));
                    double[] zRange = new[] { spl.Up * calibManager.ZMovementPerPulse, spl.Low * calibManager.ZMovementPerPulse,
                        Math.Ceiling(spl.Pitch * calibManager.ZMovementPerPulse) };
                    lvi.SubItems.Add(string.Join(",", zRange.Select(v => v.ToString("000.000"))));
                    listViewPosition.Items.Add(lvi);
                }
            }
            finally
            {
                listViewPosition.EndUpdate();
            }
            AutoAdjustListColumnWidth(listViewPosition);
        }

        private void listViewPosition_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listViewPosition.SelectedItems.Count != 1)
            {
                return;
            }
            var spl = (StagePositionList)listViewPosition.SelectedItems[0].Tag;
            MoveStageTo(spl.XYPosition);
        }

        /// <summary>
        /// Shows the capture grid of the positions to scan on the map.
        /// </summary>
        private void ShowMapGrid()
        {
            mapViewPanel.ClearGrids();
            if (_oneShotImage != null && comboCoordinates.SelectedIndex >= 0)
            {
                foreach (StagePositionList spl in scanManager.GetPositionsToScan(_oneShotImage.ImageSize))
                {
                    Point topLeft = CalculateImageTopLeft(calibManager.StagePosToImagePos(spl.XYPosition), _oneShotImage.ImageSize);
                    var grid = new MapGrid(CalculateThumbImageBounds(new Rectangle(topLeft, _oneShotImage.ImageSize)), spl);
                    grid.InRange = scanManager.IsInRange(spl, _oneShotImage.ImageSize);
                    mapViewPanel.AddGrid(grid);
                }
            }
            mapViewPanel.VisibleImageGrid = true;
            mapViewPanel.ScaleZoom = ResizeScale;
            mapViewPanel.UpdateFrame();
            mapViewPanel.Invalidate();
        }

        /// <summary>The normal layout: the operation panel, no list being edited.</summary>
        private void SetLayoutDefault()
        {
            panelOperation.Visible = true;
            panelAddPosXY.Visible = false;
            panelAddPosZ.Visible = false;
            bool hasPositions = scanManager.HasStagePositionList;
            ultraButtonAddPositionZ.Enabled = hasPositions && IsUseZStage;
            ultraButtonSavePositionList.Enabled = hasPositions;
            ultraButtonStartScan.Enabled = hasPositions;
        }

        private void ultraButtonNewPositionList_Click(object sender, EventArgs e)
        {
            if (scanManager.HasStagePositionList &&
                ETMessageBox.Show(this, MessageResource.ClearAllPositionList, MessageResource.ClearAll,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                return;
            }
            scanManager.Clear();
            _stageProject = null;
            zPositionsByUser.Clear();
            UpdatePositionList();
            ShowMapGrid();
            SetLayoutDefault();
        }

        private void ultraButtonSavePositionList_Click(object sender, EventArgs e)
        {
            using (var dialog = new SaveFileDialog { Filter = MessageResource.XmlFilter, DefaultExt = "xml" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    scanManager.Save(dialog.FileName);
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
                LoadScanningManager(dialog.FileName);
            }
            UpdateCoordinatesCombo();
            SetPositionListColumnHeader();
            UpdatePositionList();
            ShowMapGrid();
            SetLayoutDefault();
        }

        /// <summary>Loads a saved position list; false when the file does not exist.</summary>
        private bool LoadScanningManager(string fileName)
        {
            scanManager = ScanningManager.Load(fileName, calibManager);
            return File.Exists(fileName);
        }

        private void ultraButtonSetRange_Click(object sender, EventArgs e)
        {
            mapViewPanel.SetSelectImageInRoi();
            mapViewPanel.Invalidate();
        }

        private void ultraButtonCancelRange_Click(object sender, EventArgs e)
        {
            mapViewPanel.Roi = Rectangle.Empty;
            mapViewPanel.UnselectAllMapImage();
            mapViewPanel.Invalidate();
        }

        private void SetMapViewPanelMouseMoveEnabled()
        {
            mapViewPanel.EnableMouseMove = !chkLockScanDataPosition.Checked;
        }

        #endregion

        #region Z位置

        private void ultraButtonAddPositionZ_Click(object sender, EventArgs e)
        {
            panelOperation.Visible = false;
            panelAddPosXY.Visible = false;
            panelAddPosZ.Visible = true;
            chdZPositionGroup.Width = scanManager.IsGroupRegist ? chdZPositionX.Width : 0;
            if (IsUseZStageController)
            {
                ShowPnlControlStage();
            }
            else
            {
                HidePnlControlStage();
            }

            lvwZPosition.BeginUpdate();
            try
            {
                lvwZPosition.Items.Clear();
                // Positions already given a Z range are listed; else the points registered before.
                var positions = scanManager.Positions;
                bool specified = positions.Length > 0 && positions.All(p => p.Up != 0 || p.Low != 0);
                foreach (var spl in specified ? positions : zPositionsByUser.ToArray())
                {
                    AddZPositionList((StagePositionList)spl.Clone());
                }
                AutoAdjustListColumnWidth(lvwZPosition);
            }
            finally
            {
                lvwZPosition.EndUpdate();
            }
            UpdateZPositionGrid();
            UpdateZPositionConvertButtons();
        }

        private void AddZPositionList(StagePositionList spl)
        {
            var lvi = new ListViewItem((spl.X * calibManager.XYMovementPerPulse).ToString("000.000")) { Tag = spl };
            lvi.SubItems.Add((spl.Y * calibManager.XYMovementPerPulse).ToString("000.000"));
            lvi.SubItems.Add((spl.Up * calibManager.ZMovementPerPulse).ToString("000.000"));
            lvi.SubItems.Add((spl.Low * calibManager.ZMovementPerPulse).ToString("000.000"));
            lvi.SubItems.Add((spl.GroupNo + 1).ToString());
            lvwZPosition.Items.Add(lvi);
        }

        /// <summary>Marks on the map the positions that have a row in the Z list.</summary>
        private void UpdateZPositionGrid()
        {
            var rows = lvwZPosition.Items.Cast<ListViewItem>().Select(i => (StagePositionList)i.Tag).ToArray();
            foreach (MapGrid grid in mapViewPanel.Grids)
            {
                grid.ZPositionExists = rows.Any(r => r.X == grid.StagePosition.X && r.Y == grid.StagePosition.Y);
            }
            mapViewPanel.Invalidate();
        }

        /// <summary>
        /// A plane needs three registered heights (two on a line), a curved surface six (three on a
        /// line); undo needs a conversion to undo.
        /// </summary>
        private void UpdateZPositionConvertButtons()
        {
            int count = zPositionsByUser.Count;
            bool inline = StagePositionList.IsInline(zPositionsByUser.ToArray()) != StagePositionList.Inline.None;
            btnZPositionPlane.Enabled = count >= (inline ? 2 : 3);
            btnZPositionSphere.Enabled = count >= (inline ? 3 : 6);
            btnZPositionTopBottom.Enabled = count > 0;
            btnZPositionApplyAll.Enabled = scanManager.HasStagePositionList;
            btnUndoZConvert.Enabled = zPositionConverted;
            btnRemoveZPosition.Enabled = btnRemoveAllZPosition.Enabled = lvwZPosition.Items.Count > 0 && !zPositionConverted;
        }

        /// <summary>
        /// The Z step between Up and Low: the step entered, or the one giving the entered number
        /// of slices.
        /// </summary>
        private int GetZPitch(int up, int low)
        {
            if (radioZPitch.Checked)
            {
                return (int)nudPitch.Value;
            }
            int slices = (int)numericZNumber.Value;
            return slices <= 1 ? 0 : (int)Math.Ceiling(Math.Abs(up - low) / (double)(slices - 1));
        }

        private void ShowRegisteredZ()
        {
            textUp.Text = (commonProps.StageProp.PositionUp * calibManager.ZMovementPerPulse).ToString("000.000");
            textLow.Text = (commonProps.StageProp.PositionLow * calibManager.ZMovementPerPulse).ToString("000.000");
            commonProps.StageProp.PitchZ = GetZPitch(commonProps.StageProp.PositionUp, commonProps.StageProp.PositionLow);
        }

        private int CurrentZ()
        {
            int x = 0, y = 0, z = 0;
            GetStagePos(ref x, ref y, ref z);
            return z;
        }

        private void ultraButtonRegistUp_Click(object sender, EventArgs e)
        {
            commonProps.StageProp.PositionUp = CurrentZ();
            ShowRegisteredZ();
        }

        private void ultraButtonRegistLow_Click(object sender, EventArgs e)
        {
            commonProps.StageProp.PositionLow = CurrentZ();
            ShowRegisteredZ();
        }

        private void radMoveZUp_Click(object sender, EventArgs e)
        {
            MoveStageZ(commonProps.StageProp.PositionUp);
        }

        private void radMoveZRef_Click(object sender, EventArgs e)
        {
            MoveStageZ((commonProps.StageProp.PositionUp + commonProps.StageProp.PositionLow) / 2);
        }

        private void radMoveZLow_Click(object sender, EventArgs e)
        {
            MoveStageZ(commonProps.StageProp.PositionLow);
        }

        private void nudPitch_ValueChanged(object sender, EventArgs e)
        {
            ShowRegisteredZ();
        }

        private void numericZNumber_ValueChanged(object sender, EventArgs e)
        {
            ShowRegisteredZ();
        }

        private void radioZNumber_CheckedChanged(object sender, EventArgs e)
        {
            numericZNumber.Enabled = radioZNumber.Checked;
            ShowRegisteredZ();
        }

        private void radioZPitch_CheckedChanged(object sender, EventArgs e)
        {
            nudPitch.Enabled = radioZPitch.Checked && !chkZPitchMicroscope.Checked;
            chkZPitchMicroscope.Enabled = radioZPitch.Checked;
            ShowRegisteredZ();
        }

        private void chkZPitchMicroscope_CheckedChanged(object sender, EventArgs e)
        {
            nudPitch.Enabled = radioZPitch.Checked && !chkZPitchMicroscope.Checked;
            if (chkZPitchMicroscope.Checked)
            {
                ApplyMicroscopePitch();
            }
        }

        /// <summary>Registers the current XY with the registered Up/Low range.</summary>
        private void btnAddZPosition_Click(object sender, EventArgs e)
        {
            int x = 0, y = 0, z = 0;
            if (!GetStagePos(ref x, ref y, ref z))
            {
                ETMessageBox.Show(this, MessageResource.GetStageFailed, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            var sp = commonProps.StageProp;
            var spl = new StagePositionList
            {
                X = x, Y = y, Up = sp.PositionUp, Low = sp.PositionLow, Pitch = GetZPitch(sp.PositionUp, sp.PositionLow)
            };
            zPositionsByUser.Add(spl);
            AddZPositionList(spl);
            AutoAdjustListColumnWidth(lvwZPosition);
            UpdateZPositionGrid();
            UpdateZPositionConvertButtons();
        }

        private void btnRemoveZPosition_Click(object sender, EventArgs e)
        {
            if (lvwZPosition.SelectedItems.Count == 0)
            {
                return;
            }
            ListViewItem item = lvwZPosition.SelectedItems[0];
            zPositionsByUser.Remove((StagePositionList)item.Tag);
            lvwZPosition.Items.Remove(item);
            UpdateZPositionGrid();
            UpdateZPositionConvertButtons();
        }

        private void btnRemoveAllZPosition_Click(object sender, EventArgs e)
        {
            zPositionsByUser.Clear();
            lvwZPosition.Items.Clear();
            UpdateZPositionGrid();
            UpdateZPositionConvertButtons();
        }

        /// <summary>Gives every position the registered Up/Low range.</summary>
        private void btnZPositionApplyAll_Click(object sender, EventArgs e)
        {
            var sp = commonProps.StageProp;
            ApplyZRange(sp.PositionUp, sp.PositionLow);
        }

        /// <summary>Gives every position the range from the highest to the lowest registered height.</summary>
        private void btnZPositionTopBottom_Click(object sender, EventArgs e)
        {
            ApplyZRange(FindZPosTop(), FindZPosBottom());
        }

        private void ApplyZRange(int up, int low)
        {
            lvwZPosition.BeginUpdate();
            try
            {
                lvwZPosition.Items.Clear();
                foreach (var sp in scanManager.Positions)
                {
                    AddZPositionList(new StagePositionList
                    {
                        X = sp.X, Y = sp.Y, Up = up, Low = low, Pitch = GetZPitch(up, low), GroupNo = sp.GroupNo
                    });
                }
                AutoAdjustListColumnWidth(lvwZPosition);
            }
            finally
            {
                lvwZPosition.EndUpdate();
            }
            zPositionConverted = true;
            UpdateZPositionGrid();
            UpdateZPositionConvertButtons();
        }

        private void btnZPositionPlane_Click(object sender, EventArgs e)
        {
            var positions = zPositionsByUser.ToArray();
            var inline = StagePositionList.IsInline(positions);
            if (inline == StagePositionList.Inline.None)
            {
                ApplyZPositionPlaneFunction(positions);
            }
            else
            {
                ApplyZPositionInlinePlaneFunction(positions, inline);
            }
        }

        private void lvwZPosition_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvwZPosition.SelectedItems.Count != 1)
            {
                return;
            }
            MoveStageTo(((StagePositionList)lvwZPosition.SelectedItems[0].Tag).XYPosition);
        }

        #endregion

        #region 撮影

        private void chkAutoFocus_CheckedChanged(object sender, EventArgs e)
        {
            nudAutoFocus.Enabled = chkAutoFocus.Checked;
        }

        private void ultraButtonAF_Click(object sender, EventArgs e)
        {
            decimal? zPosUm;
            Cursor.Current = Cursors.WaitCursor;
            bool focused = _autoFocusUnitOperator.DoAutoFocus(out zPosUm);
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
                capturePosZUm = zPosUm.Value;
                if (IsUseZStage)
                {
                    MoveStageZ((int)Math.Round(capturePosZUm / (decimal)calibManager.ZMovementPerPulse));
                }
                ShowStagePosition();
            }
        }

        /// <summary>Captures one image and saves it where the user chooses.</summary>
        private void ultraButtonCapture_Click(object sender, EventArgs e)
        {
            if (_vcamHelper == null)
            {
                return;
            }
            StopLive();
            try
            {
                if (_vcamHelper.CamCaptureOneShot(_oneShotImage.SrcImage) == 0)
                {
                    ETMessageBox.Show(this, "Failed Capture .", MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                _oneShotImage.UpdateImage();
                if (dlgSaveCaptureImage.ShowDialog(this) == DialogResult.OK)
                {
                    SaveImage(_oneShotImage, dlgSaveCaptureImage.FileName);
                }
            }
            finally
            {
                StartLive();
            }
        }

        /// <summary>Saves by the extension: TIFF keeps the captured data, BMP and JPEG the display image.</summary>
        private void SaveImage(ETImageData image, string path)
        {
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
                    JaldanixCommon.JaldanixSaveImageDataToJpeg(image.DisplayImage, path, _jpegQuality);
                    break;
            }
        }

        /// <summary>Writes the thumbnail of the display image to a bitmap file.</summary>
        private void SaveThumbnail(ETImageData image, string thumbPath)
        {
            ImageData src = MiraTo.Imaging.Utility.MarshalPtrToImageData(image.DisplayImage);
            Size size = CalculateThumbImageSize(image.ImageSize);
            _pThumbImage.AllocMemory(size.Width, size.Height, src.PixelFormat, null);
            ImageData dst = _pThumbImage.SrcImageData;
            ResizeFilter.JaldanixResizeDib(src.Scan0, src.Width, src.Height, (uint)src.Stride,
                dst.Scan0, dst.Width, dst.Height, (uint)dst.Stride, (uint)dst.BytesPerPixel, ResizeFilter.ResizeFilterMethod.Hermite);
            JaldanixCommon.JaldanixSaveImageDataToBmp(_pThumbImage.SrcImagePtr, thumbPath);
        }

        private static Point CalculateImageTopLeft(Point imageCenter, Size imageSize)
        {
            return new Point(imageCenter.X - imageSize.Width / 2, imageCenter.Y - imageSize.Height / 2);
        }

        private static Point CalculateImageCenterPos(Rectangle imageBounds)
        {
            return new Point(imageBounds.X + imageBounds.Width / 2, imageBounds.Y + imageBounds.Height / 2);
        }

        private Rectangle CalculateThumbImageBounds(Rectangle imageBounds)
        {
            return new Rectangle((int)Math.Round(imageBounds.X * ResizeScale), (int)Math.Round(imageBounds.Y * ResizeScale),
                (int)Math.Ceiling(imageBounds.Width * ResizeScale), (int)Math.Ceiling(imageBounds.Height * ResizeScale));
        }

        // The dummy stage refuses calls from background threads, so the scan worker drives the
        // stage from a foreground thread, as MoveZ does.
        private static void RunOnForegroundThread(ThreadStart ts)
        {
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
            this.bgw = bgw;
            this.captureCount = captureCount;
            this.autoFocusFailed = autoFocusFailed;
            doAutoFocus = _autoFocusUnitOperator.IsConnecting && chkAutoFocus.Checked;
            capturePosX = p.X;
            capturePosY = p.Y;
            bool useZ = IsUseZStage && !checkUseXYOnly.Checked;
            bool zSlices = useZ && !doAutoFocus && p.ZPositions.Length > 1;
            int z = 0;
            RunOnForegroundThread(delegate()
            {
                int x = 0, y = 0;
                GetStagePos(ref x, ref y, ref z);
            });
            if (useZ)
            {
                z = p.Ref;
            }

            var slices = new List<string>();
            foreach (int sliceZ in zSlices ? p.ZPositions : new[] { z })
            {
                MoveZ(sliceZ, false);
                do
                {
                    Thread.Sleep(commonProps.StageProp.WaitForStageRunning);
                } while (IsStageRunning() && !bgw.Canceled);
                OneShotImageCapture();
                if (bgw.Canceled || bgw.Result == BackgroundWorkerResults.Failuer)
                {
                    return;
                }
                IntPtr shaded = DoShading(commonProps, _oneShotImage.SrcImage);
                if (shaded != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixCopyImageData(shaded, _oneShotImage.SrcImage);
                    JaldanixCommon.JaldanixFreeImageData(shaded);
                }
                _oneShotImage.UpdateImage();
                if (zSlices)
                {
                    string slice = Path.Combine(_strTempCaptureFolderPath,
                        Z_TEMPORARY_IMAGE + i.ToString("D4") + "_" + slices.Count.ToString("D3") + ".tif");
                    JaldanixCommon.JaldanixSaveImageDataToTiff(_oneShotImage.SrcImage, slice);
                    slices.Add(slice);
                }
            }
            captureCount = ++this.captureCount;
            autoFocusFailed = this.autoFocusFailed;

            decimal xUm = (decimal)(p.X * calibManager.XYMovementPerPulse);
            decimal yUm = yPosValid ? (decimal)(p.Y * calibManager.XYMovementPerPulse) : 0;
            decimal zUm = doAutoFocus ? capturePosZUm : zPosValid ? (decimal)(z * calibManager.ZMovementPerPulse) : 0;
            string capturePath = Path.Combine(_strProjectFolderPath,
                captureFileNameCreator.CreateFileName(i + 1, p.GroupNo + 1, xUm, yUm, zUm));
            string thumbPath = Path.Combine(_strTempCaptureFolderPath, TempThumbImageFilePrefix + i.ToString("D4") + ".bmp");
            string matchingPath = Path.Combine(_strTempMatchingImageFolderPath, "Match" + i.ToString("D4") + ".bmp");
            if (zSlices)
            {
                // The image and its thumbnail are made by the focus composition after the scan.
                focusImageFiles.Add(slices);
                focusImagePixelFormat = _oneShotImage.SrcImagePixelFormat;
            }
            else
            {
                SaveImage(_oneShotImage, capturePath);
                if (commonProps.TilingProperty.MatchAfterScan)
                {
                    JaldanixCommon.JaldanixSaveImageDataToBmp(_oneShotImage.DisplayImage, matchingPath);
                }
                SaveThumbnail(_oneShotImage, thumbPath);
            }
            if (commonProps.TilingProperty.MatchAfterScan)
            {
                matchingImageFiles.Add(matchingPath);
            }
            thumbFileList.Add(thumbPath);

            autoScanResultPositionList.AddPosition(xUm, yUm, zUm);
            if (groupAutoScanResultPositionList != null)
            {
                AutoScanResultPositionList group;
                if (!groupAutoScanResultPositionList.TryGetValue(p.GroupNo, out group))
                {
                    groupAutoScanResultPositionList.Add(p.GroupNo, group = new AutoScanResultPositionList(yPosValid, zPosValid));
                }
                group.AddPosition(xUm, yUm, zUm);
            }

            // The tile just taken is marked: by the highlight grid without preview, else by its frame.
            ThumbDibImage image = mapViewPanel[i];
            Rectangle previous = Rectangle.Empty;
            if (i > 0)
            {
                mapViewPanel[i - 1].VisibleFloatingFrame = false;
                previous = mapViewPanel.ImagePosToScreenPos(mapViewPanel[i - 1].Offset, mapViewPanel[i - 1].Size);
            }
            image.ReplaceImageFileData(new ImageFileData(capturePath, oneImageSize));
            if (!zSlices)
            {
                image.ReplaceFMDib(new FileMapDIB(thumbPath));
                image.VisibleImage = true;
                image.VisibleFixedFrame = false;
            }
            if (mapViewPanel.VisibleHighlightGridOnly)
            {
                mapViewPanel.HighlightGrid = mapViewPanel.GetMapImage(i);
            }
            else
            {
                image.VisibleFloatingFrame = true;
            }
            FonMapViewUpdate(previous, mapViewPanel.ImagePosToScreenPos(image.Offset, image.Size));
            bgw.ReportProgress((i + 1) * 100 / Math.Max(mapViewPanel.Count, 1));
        }

        /// <summary>
        /// Composes the Z stack of one position into its capture image, thumbnail and, when
        /// exported, its 3D data.
        /// </summary>
        private bool DoSpotFocusComposite(MapImage mapImage, Rectangle imageBounds, StagePositionList p, List<string> imageFiles,
            JaldanixPixelFormat pixelFormat, string matchingImageFile, FlexibleResizeImageData pFocusImage, MapImage highlightMapImage,
            bool scanningPreview, BackgroundWorkerET bgw, out Rectangle focusCompImageSize)
        {
            focusCompImageSize = imageBounds;
            int sign = commonProps.D3ShapeInvert ? -1 : 1;
            InitializeFocusComposition();
            int[] zPositions = p.ZPositions;
            for (int i = 0; i < imageFiles.Count; i++)
            {
                focusComposition.AddImage(imageFiles[i], -zPositions[i] * calibManager.ZMovementPerPulse * sign);
            }
            focusComposition.MakeResultImage();

            int width, height;
            JaldanixPixelFormat format;
            if (!focusComposition.GetResultImageInfo(out width, out height, out format))
            {
                return false;
            }
            ThumbDibImage image = mapImage.Image;
            string capturePath = image.ImageFileData.SrcFilePath;
            using (var result = new ETImageData(width, height, format) { DisplayRange = CommonProperties.DisplayRange })
            {
                focusComposition.GetResultImage(result.SrcImage);
                result.UpdateImage();
                SaveImage(result, capturePath);
                if (matchingImageFile != null)
                {
                    JaldanixCommon.JaldanixSaveImageDataToBmp(result.DisplayImage, matchingImageFile);
                }
                string thumbPath = Path.Combine(_strTempCaptureFolderPath,
                    TempThumbImageFilePrefix + Array.IndexOf(mapViewPanel.MapImages, mapImage).ToString("D4") + ".bmp");
                SaveThumbnail(result, thumbPath);
                image.ReplaceFMDib(new FileMapDIB(thumbPath));
            }
            if (bExport3DData)
            {
                focusComposition.SaveTDV(Path.ChangeExtension(capturePath, ".tdv"), calibManager.CurrentCalibration,
                    calibManager.CurrentCalibrationUnit, "um");
            }

            focusCompImageSize = new Rectangle(imageBounds.Location, new Size(width, height));
            image.ReplaceImageFileData(new ImageFileData(capturePath, focusCompImageSize.Size));
            image.VisibleImage = true;
            image.VisibleFixedFrame = false;
            if (scanningPreview)
            {
                FonMapViewUpdate(Rectangle.Empty, mapViewPanel.ImagePosToScreenPos(image.Offset, image.Size));
            }
            return true;
        }

        private void InitializeFocusComposition()
        {
            focusComposition = new FocusComposite.VsfFocusComposition();
        }

        private void DeleteMatchingImageFiles()
        {
            foreach (string file in Directory.GetFiles(_strTempMatchingImageFolderPath))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Writes the project file of the scan: the captured images at their places.
        /// </summary>
        private void ExportTilingProjectFile(Rectangle[] imageBounds)
        {
            WriteProjectFile(captureFileNameCreator.Prefix, Enumerable.Range(0, imageBounds.Length).ToArray(), imageBounds);
        }

        /// <summary>Writes one project file for each group of the scan.</summary>
        private void ExportGroupTilingProjectFile(StagePositionList[] positions, Rectangle[] imageBounds)
        {
            foreach (var group in Enumerable.Range(0, positions.Length).GroupBy(i => positions[i].GroupNo))
            {
                WriteProjectFile(string.Format("{0}_Group{1}", captureFileNameCreator.Prefix, group.Key + 1), group.ToArray(), imageBounds);
            }
        }

        private void WriteProjectFile(string name, int[] indexes, Rectangle[] imageBounds)
        {
            var images = new ImageCollection();
            foreach (int i in indexes)
            {
                images.Add(new ThumbDibImage(new FileMapDIBDummy(imageBounds[i].Width, imageBounds[i].Height), imageBounds[i].Location, i,
                    new ImageFileData(mapViewPanel[i].ImageFileData.SrcFilePath, imageBounds[i].Size)));
            }
            var info = new ProjectFile.ProjectInformation
            {
                ProjectName = name,
                ProjectPath = _strProjectFolderPath + "\\" + name + ".eproj",
                ImageNum = indexes.Length,
                CalibrationX = calibManager.CurrentCalibration,
                CalibrationY = calibManager.CurrentCalibration,
                Version = "1.1.0",
            };
            new ProjectFile.ProjectFileWriter(images, info, false, new ScaleAppearance(100), FileTypes.Undefine).WriteProjectFile(true);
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
            scanDataCompleted = true;
            ultraButtonExport.Enabled = true;
            mapViewPanel.VisibleImageGrid = false;
            scanManager.Save(ApplicationSetting.CombineAppDataFolder(OLD_POSITION_LIST_FILENAME));
        }

        /// <summary>The images on the map no longer belong to a finished scan.</summary>
        private void ScanDataCanceled()
        {
            scanDataCompleted = false;
            ultraButtonExport.Enabled = false;
        }

        /// <summary>Ends a demonstration scan: its images are discarded.</summary>
        private void DisposeCrawler()
        {
            mapViewPanel.RemoveMapImageAll();
            _iCaptureCount = 0;
            ScanDataCanceled();
            ShowMapGrid();
        }

        /// <summary>
        /// Goes on to tiling: the file mode, where the project written by the scan is opened and,
        /// when the scan asks for tiling after it, matched.
        /// </summary>
        private void ultraButtonExport_Click(object sender, EventArgs e)
        {
            if (scanDataCompleted && !string.IsNullOrEmpty(_strProjectFolderPath))
            {
                _formStartMenu.ShowFileMode(Path.Combine(_strProjectFolderPath, captureFileNameCreator.Prefix + ".eproj"), needsAutoTiling);
            }
        }

        #endregion

        #region 設定

        private void ultraButtonSetting_Click(object sender, EventArgs e)
        {
            contextMenuSetting.Show(ultraButtonSetting, new Point(0, ultraButtonSetting.Height));
        }

        private void cmenuStageSetting_Click(object sender, EventArgs e)
        {
            if (_stageCtrler is DummyStageController)
            {
                // The running stage's own limits, so that they apply at once.
                DummyStageSettings settings = ((DummyStageController)_stageCtrler).Settings;
                using (var form = new DummyStageSettingForm(settings))
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        DummyStageSettingsPersister.Save(settings);
                    }
                }
            }
            else
            {
                commonProps.Configure(null, calibManager.CurrentCalibration, calibManager.CurrentCalibrationUnit);
            }
        }

        private void cmenuXYSpeed_Click(object sender, EventArgs e)
        {
            StageSpeed speed = EditSpeed(commonProps.StageProp.XYSpeed);
            if (speed == null)
            {
                return;
            }
            commonProps.StageProp.XYSpeed = speed;
            commonProps.StageProp.SaveParameter();
            ApplySpeed(_stageCtrler, speed, commonProps.StageProp.YAxisDisabled ? 1 : 2);
        }

        private void cmenuZSpeed_Click(object sender, EventArgs e)
        {
            StageSpeed speed = EditSpeed(commonProps.StageProp.ZSpeed);
            if (speed == null)
            {
                return;
            }
            commonProps.StageProp.ZSpeed = speed;
            commonProps.StageProp.SaveParameter();
            if (_stageCtrlerZ != null)
            {
                ApplySpeed(_stageCtrlerZ, speed, 1);
            }
            else if (useXYZStage)
            {
                _stageCtrler.SendSetMoveSpeeds(2, speed.SelectedSpeed.Low, speed.SelectedSpeed.High, speed.SelectedSpeed.Accel);
            }
        }

        private StageSpeed EditSpeed(StageSpeed speed)
        {
            using (var form = new FormSpeed { Speed = (StageSpeed)speed.Clone() })
            {
                return form.ShowDialog(this) == DialogResult.OK ? form.Speed : null;
            }
        }

        private void cmenuCameraSelection_Click(object sender, EventArgs e)
        {
            CameraList.ShowSelectionMenu(_strVcamFileName, file =>
            {
                _strVcamFileName = file;
                _profileMain.SetValue("Camera", "VcamFile", file);
                InitCamera();
            });
        }

        private void cmenuCameraResolution_Click(object sender, EventArgs e)
        {
            ShowCameraProperty("Resolution");
            ETMessageBox.Show(this, MessageResource.LiveImageResolutionChanged, TilingConfig.ApplicationTitle);
        }

        private void cmenuCameraSetting_Click(object sender, EventArgs e)
        {
            ShowCameraProperty("Setting");
        }

        /// <summary>Shows the camera's dialog and takes the image sizes it may have changed.</summary>
        private void ShowCameraProperty(string name)
        {
            if (_vcamHelper == null)
            {
                return;
            }
            StopLive();
            try
            {
                _vcamHelper.CamShowControlProperty(Handle, name);
                FreeImageData();
                AllocImageData();
                ShowMapGrid();
            }
            finally
            {
                StartLive();
            }
        }

        private void cmenuCameraBrightness_Click(object sender, EventArgs e)
        {
            if (_vcamHelper == null)
            {
                return;
            }
            StopLive();
            try
            {
                using (var form = new FormAdjustBrightness())
                {
                    form.Initialize(_vcamHelper, _liveImage.SrcImage,
                        new Ini(ApplicationSetting.CombineAppDataFolder("ProfileCommon.ini")));
                    form.ShowDialog(this);
                }
            }
            finally
            {
                StartLive();
            }
        }

        private void cmenuTilingSetting_Click(object sender, EventArgs e)
        {
            commonProps.Configure(null, calibManager.CurrentCalibration, calibManager.CurrentCalibrationUnit);
            mapViewPanel.TransparentOverlap = commonProps.TilingProperty.PreviewTransparent;
        }

        private void cmenuOperationDeviceSetting_Click(object sender, EventArgs e)
        {
            if (stageOperationDevice == null)
            {
                return;
            }
            var parameter = (StageOperationDeviceParameter)stageOperationDevice.Parameter.Clone();
            using (var form = new FormStageOperationDeviceParameter(parameter, IsUseZStage))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    stageOperationDevice.Initialize(parameter);
                }
            }
        }

        #endregion
    }
}
