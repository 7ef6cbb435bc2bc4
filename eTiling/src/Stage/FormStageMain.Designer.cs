using eTiling.CustomControls;

namespace eTiling.Stage
{
    partial class FormStageMain
    {
        /// <summary>
        /// Initialize the form design.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormStageMain));
            this.splitContainerVert = new SplitContainerEx();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.panelContainer = new System.Windows.Forms.Panel();
            this.splitContainerMain = new SplitContainerEx();
            this.pnlLiveView = new System.Windows.Forms.Panel();
            this.stagePanel = new MiraTo.Imaging.StagePanel();
            this.mapViewPanel = new MapViewPanel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.ultraButtonInputFreeze = new System.Windows.Forms.Button();
            this.ultraButtonInputLive = new System.Windows.Forms.Button();
            this.btnDisplayRange = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.buttonZoomPercent = new CustomRadioButton();
            this.buttonZoomFit = new CustomRadioButton();
            this.buttonZoomPixel = new CustomRadioButton();
            this.trackMultiImageScale = new CustomHorizontalTrackBar();
            this.pnlOperationControls = new System.Windows.Forms.Panel();
            this.pnlOperationTop = new System.Windows.Forms.Panel();
            this.groupXYZ = new System.Windows.Forms.GroupBox();
            this.btnReturnOrigin = new System.Windows.Forms.Button();
            this.picZDown = new System.Windows.Forms.PictureBox();
            this.picZUp = new System.Windows.Forms.PictureBox();
            this.textPosZ = new System.Windows.Forms.TextBox();
            this.labelPosZ = new System.Windows.Forms.Label();
            this.textPosY = new System.Windows.Forms.TextBox();
            this.labelPosY = new System.Windows.Forms.Label();
            this.textPosX = new System.Windows.Forms.TextBox();
            this.labelPosX = new System.Windows.Forms.Label();
            this.panelAF_and_Capture = new System.Windows.Forms.Panel();
            this.panelAFAutoScan = new System.Windows.Forms.Panel();
            this.nudAutoFocus = new CustomNumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.ultraButtonAF = new System.Windows.Forms.Button();
            this.ultraButtonCapture = new System.Windows.Forms.Button();
            this.chkAutoFocus = new CustomCheckBox();
            this.pnlOperationMain = new AutoScrollPanel();
            this.panelAddPosXY = new System.Windows.Forms.Panel();
            this.groupPosition = new System.Windows.Forms.GroupBox();
            this.btnGroupChange = new System.Windows.Forms.Button();
            this.btnFixStandardGroup = new System.Windows.Forms.Button();
            this.chkGroupRegist = new CustomCheckBox();
            this.btnRestoreCalibration = new System.Windows.Forms.Button();
            this.btnClearPositionsRange = new System.Windows.Forms.Button();
            this.chkEditPositionsRange = new CustomCheckBox();
            this.ultraButtonDeleteAllPosXY = new System.Windows.Forms.Button();
            this.ultraButtonDeletePosXY = new System.Windows.Forms.Button();
            this.ultraButtonAddPosXY = new System.Windows.Forms.Button();
            this.listViewPosXY = new System.Windows.Forms.ListView();
            this.chdXYPosListNo = new System.Windows.Forms.ColumnHeader();
            this.chdXYPosListX = new System.Windows.Forms.ColumnHeader();
            this.chdXYPosListY = new System.Windows.Forms.ColumnHeader();
            this.chdXYPosListZ = new System.Windows.Forms.ColumnHeader();
            this.chdXYPosListGroup = new System.Windows.Forms.ColumnHeader();
            this.ultraButtonAddPosXYCancel = new System.Windows.Forms.Button();
            this.ultraButtonAddPosXYOK = new System.Windows.Forms.Button();
            this.groupConvert = new System.Windows.Forms.GroupBox();
            this.ultraButtonConvertRange = new System.Windows.Forms.Button();
            this.numericCircleOffset = new CustomNumericUpDown();
            this.radioOverlapFix = new CustomRadioButton();
            this.radioOverlapAuto = new CustomRadioButton();
            this.labelCircleOffsetUnit = new System.Windows.Forms.Label();
            this.labelOverlap2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.labelOverlap = new System.Windows.Forms.Label();
            this.nudOverlap = new CustomNumericUpDown();
            this.ultraButtonConvertCircle = new System.Windows.Forms.Button();
            this.ultraButtonConvertRect = new System.Windows.Forms.Button();
            this.panelAddPosZ = new System.Windows.Forms.Panel();
            this.groupConvertZPos = new System.Windows.Forms.GroupBox();
            this.btnUndoZConvert = new System.Windows.Forms.Button();
            this.btnZPositionSphere = new System.Windows.Forms.Button();
            this.btnZPositionPlane = new System.Windows.Forms.Button();
            this.btnZPositionTopBottom = new System.Windows.Forms.Button();
            this.btnZPositionApplyAll = new System.Windows.Forms.Button();
            this.groupFocusComp = new System.Windows.Forms.GroupBox();
            this.ultraButtonFocusSetting = new System.Windows.Forms.Button();
            this.ultraButtonFousTest = new System.Windows.Forms.Button();
            this.ultraButtonZCancel = new System.Windows.Forms.Button();
            this.ultraButtonZOK = new System.Windows.Forms.Button();
            this.groupAddPosZ = new System.Windows.Forms.GroupBox();
            this.lvwZPosition = new System.Windows.Forms.ListView();
            this.chdZPositionX = new System.Windows.Forms.ColumnHeader();
            this.chdZPositionY = new System.Windows.Forms.ColumnHeader();
            this.chdZPositionUp = new System.Windows.Forms.ColumnHeader();
            this.chdZPositionLow = new System.Windows.Forms.ColumnHeader();
            this.chdZPositionGroup = new System.Windows.Forms.ColumnHeader();
            this.ultraButtonRegistUp = new System.Windows.Forms.Button();
            this.ultraButtonRegistLow = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.radMoveZLow = new CustomRadioButton();
            this.radMoveZRef = new CustomRadioButton();
            this.radMoveZUp = new CustomRadioButton();
            this.textUp = new System.Windows.Forms.TextBox();
            this.textLow = new System.Windows.Forms.TextBox();
            this.btnRemoveZPosition = new System.Windows.Forms.Button();
            this.btnAddZPosition = new System.Windows.Forms.Button();
            this.btnRemoveAllZPosition = new System.Windows.Forms.Button();
            this.nudPitch = new CustomNumericUpDown();
            this.numericZNumber = new CustomNumericUpDown();
            this.radioZNumber = new CustomRadioButton();
            this.radioZPitch = new CustomRadioButton();
            this.chkZPitchMicroscope = new CustomCheckBox();
            this.pnlControlStage = new System.Windows.Forms.Panel();
            this.btnZStageUp = new System.Windows.Forms.Button();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.btnZStageDown = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbOnepushLength = new CustomComboBox();
            this.chkRemote = new CustomCheckBox();
            this.panelOperation = new System.Windows.Forms.Panel();
            this.ultraButtonSetting = new System.Windows.Forms.Button();
            this.chkMicroscopeControl = new CustomCheckBox();
            this.chkLockScanDataPosition = new CustomCheckBox();
            this.ultraButtonCancelRange = new System.Windows.Forms.Button();
            this.ultraButtonSetRange = new System.Windows.Forms.Button();
            this.ultraButtonRestoreScanData = new System.Windows.Forms.Button();
            this.ultraButtonSaveBackImage = new System.Windows.Forms.Button();
            this.ultraButtonExport = new System.Windows.Forms.Button();
            this.ultraButtonStartMenu = new System.Windows.Forms.Button();
            this.checkDemoMode = new CustomCheckBox();
            this.ultraButtonStartScan = new System.Windows.Forms.Button();
            this.groupPositionList = new System.Windows.Forms.GroupBox();
            this.chkD2Only = new CustomCheckBox();
            this.checkUseXYOnly = new CustomCheckBox();
            this.ultraButtonLoadPositionList = new System.Windows.Forms.Button();
            this.ultraButtonNewPositionList = new System.Windows.Forms.Button();
            this.ultraButtonSavePositionList = new System.Windows.Forms.Button();
            this.ultraButtonAddPositionZ = new System.Windows.Forms.Button();
            this.ultraButtonAddPosition = new System.Windows.Forms.Button();
            this.listViewPosition = new System.Windows.Forms.ListView();
            this.columnNo = new System.Windows.Forms.ColumnHeader();
            this.columnX = new System.Windows.Forms.ColumnHeader();
            this.columnY = new System.Windows.Forms.ColumnHeader();
            this.columnZ = new System.Windows.Forms.ColumnHeader();
            this.columnGroup = new System.Windows.Forms.ColumnHeader();
            this.groupCoordinates = new System.Windows.Forms.GroupBox();
            this.coordinatesManagerButton = new System.Windows.Forms.Button();
            this.btnCalibrationManager = new System.Windows.Forms.Button();
            this.cmbCalibration = new CustomComboBox();
            this.ultraButtonAddCoordinates = new System.Windows.Forms.Button();
            this.comboCoordinates = new CustomComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.dlgSaveCaptureImage = new System.Windows.Forms.SaveFileDialog();
            this.menuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.contextMenuCamera = new CustomContextMenuStrip(this.components);
            this.cmenuCameraSelection = new System.Windows.Forms.ToolStripMenuItem();
            this.cmenuCameraResolution = new System.Windows.Forms.ToolStripMenuItem();
            this.cmenuCameraSetting = new System.Windows.Forms.ToolStripMenuItem();
            this.cmenuCameraBrightness = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuAddPosition = new CustomContextMenuStrip(this.components);
            this.cmenuAddPosXY = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemAddPosZ = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStage = new CustomContextMenuStrip(this.components);
            this.cmenuStageSetting = new System.Windows.Forms.ToolStripMenuItem();
            this.cmenuXYSpeed = new System.Windows.Forms.ToolStripMenuItem();
            this.cmenuZSpeed = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuCalibration = new CustomContextMenuStrip(this.components);
            this.cmenuCalibrationSetting = new System.Windows.Forms.ToolStripMenuItem();
            this.cmenuCalibrationManager = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuSetting = new CustomContextMenuStrip(this.components);
            this.menuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.cmenuTilingSetting = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.cmenuOperationDeviceSetting = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip = new eTiling.CustomControls.CustomToolTip(this.components);
            this.caAFPanel = new ControlAlignment();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerVert)).BeginInit();
            this.splitContainerVert.Panel1.SuspendLayout();
            this.splitContainerVert.Panel2.SuspendLayout();
            this.splitContainerVert.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.panelContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.pnlLiveView.SuspendLayout();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackMultiImageScale)).BeginInit();
            this.pnlOperationControls.SuspendLayout();
            this.pnlOperationTop.SuspendLayout();
            this.groupXYZ.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picZDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picZUp)).BeginInit();
            this.panelAF_and_Capture.SuspendLayout();
            this.panelAFAutoScan.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudAutoFocus)).BeginInit();
            this.pnlOperationMain.SuspendLayout();
            this.panelAddPosXY.SuspendLayout();
            this.groupPosition.SuspendLayout();
            this.groupConvert.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericCircleOffset)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudOverlap)).BeginInit();
            this.panelAddPosZ.SuspendLayout();
            this.groupConvertZPos.SuspendLayout();
            this.groupFocusComp.SuspendLayout();
            this.groupAddPosZ.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPitch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericZNumber)).BeginInit();
            this.pnlControlStage.SuspendLayout();
            this.panelOperation.SuspendLayout();
            this.groupPositionList.SuspendLayout();
            this.groupCoordinates.SuspendLayout();
            this.contextMenuAddPosition.SuspendLayout();
            this.contextMenuCalibration.SuspendLayout();
            this.contextMenuSetting.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerVert
            // 
            resources.ApplyResources(this.splitContainerVert, "splitContainerVert");
            this.splitContainerVert.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerVert.Name = "splitContainerVert";
            // 
            // splitContainerVert.Panel1
            // 
            this.splitContainerVert.Panel1.Controls.Add(this.pnlMain);
            // 
            // splitContainerVert.Panel2
            // 
            this.splitContainerVert.Panel2.Controls.Add(this.pnlOperationControls);
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.panelContainer);
            resources.ApplyResources(this.pnlMain, "pnlMain");
            this.pnlMain.Name = "pnlMain";
            // 
            // panelContainer
            // 
            resources.ApplyResources(this.panelContainer, "panelContainer");
            this.panelContainer.Controls.Add(this.splitContainerMain);
            this.panelContainer.Name = "panelContainer";
            // 
            // splitContainerMain
            // 
            resources.ApplyResources(this.splitContainerMain, "splitContainerMain");
            this.splitContainerMain.Name = "splitContainerMain";
            // 
            // splitContainerMain.Panel1
            // 
            this.splitContainerMain.Panel1.Controls.Add(this.pnlLiveView);
            // 
            // splitContainerMain.Panel2
            // 
            this.splitContainerMain.Panel2.Controls.Add(this.mapViewPanel);
            this.splitContainerMain.Panel2.Controls.Add(this.panel4);
            // 
            // pnlLiveView
            // 
            resources.ApplyResources(this.pnlLiveView, "pnlLiveView");
            this.pnlLiveView.Controls.Add(this.stagePanel);
            this.pnlLiveView.Name = "pnlLiveView";
            // 
            // stagePanel
            // 
            resources.ApplyResources(this.stagePanel, "stagePanel");
            this.stagePanel.AutoZoom = 0;
            this.stagePanel.BackColor = System.Drawing.SystemColors.ControlDark;
            this.stagePanel.Cursor = System.Windows.Forms.Cursors.Cross;
            this.stagePanel.FrameColor = System.Drawing.Color.Red;
            this.stagePanel.GridLineHorizontalInterval = STAGE_CHECK_WAITE;
            this.stagePanel.GridLinesVisible = false;
            this.stagePanel.GridLineVerticalInterval = STAGE_CHECK_WAITE;
            this.stagePanel.HighSpeedDrawMode = false;
            this.stagePanel.MarkerPoint = new System.Drawing.Point(0, 0);
            this.stagePanel.Name = "stagePanel";
            this.stagePanel.OverlapRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.stagePanel.ResizeScale = 1D;
            this.stagePanel.ROI = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.stagePanel.RoiColor = System.Drawing.Color.Orange;
            this.stagePanel.RoiWidth = 0;
            this.stagePanel.ScaleAppear = null;
            this.stagePanel.SourceImageCalibration = 1D;
            this.stagePanel.VisibleFrame = false;
            this.stagePanel.VisibleScale = false;
            this.stagePanel.Zoom = 1D;
            this.stagePanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.stagePanel_MouseDown);
            this.stagePanel.MouseLeave += new System.EventHandler(this.stagePanel_MouseLeave);
            // 
            // mapViewPanel
            // 
            resources.ApplyResources(this.mapViewPanel, "mapViewPanel");
            this.mapViewPanel.AutoZoom = true;
            this.mapViewPanel.BaseColor = System.Drawing.Color.LightGreen;
            this.mapViewPanel.BaseImageIndex = -1;
            this.mapViewPanel.DrawGroupGuide = true;
            this.mapViewPanel.EnableMouseMove = true;
            this.mapViewPanel.EnableMouseUp = true;
            this.mapViewPanel.FloatingColor = System.Drawing.Color.Red;
            this.mapViewPanel.FloatingImageIndex = -1;
            this.mapViewPanel.FrameSize = new System.Drawing.Size(686, 326);
            this.mapViewPanel.HighlightGrid = null;
            this.mapViewPanel.ImagesVisible = true;
            this.mapViewPanel.IsDragged = false;
            this.mapViewPanel.LastSelectedIndex = -1;
            this.mapViewPanel.Name = "mapViewPanel";
            this.mapViewPanel.Roi = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.mapViewPanel.ScrollPosition = new System.Drawing.Point(0, 0);
            this.mapViewPanel.SourceImageCalibration = 1D;
            this.mapViewPanel.TransparentOverlap = false;
            this.mapViewPanel.VisibleBaseFrame = true;
            this.mapViewPanel.VisibleFloatingFrame = false;
            this.mapViewPanel.VisibleHighlightGridOnly = false;
            this.mapViewPanel.VisibleImageGrid = false;
            this.mapViewPanel.VisibleRoi = true;
            this.mapViewPanel.VisibleScale = false;
            this.mapViewPanel.Zoom = 0.9386281588447654D;
            this.mapViewPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.mapViewPanel_MouseMove);
            this.mapViewPanel.OnImageMouseDown += new System.EventHandler(this.mapViewPanel_OnImageMouseDown);
            this.mapViewPanel.OnImageMouseMove += new System.EventHandler(this.mapViewPanel_OnImageMouseMove);
            this.mapViewPanel.OnImageMouseUpAfter += new System.EventHandler(this.mapViewPanel_OnImageMouseUpAfter);
            // 
            // panel4
            // 
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Controls.Add(this.ultraButtonInputFreeze);
            this.panel4.Controls.Add(this.ultraButtonInputLive);
            this.panel4.Controls.Add(this.btnDisplayRange);
            this.panel4.Controls.Add(this.btnExit);
            this.panel4.Controls.Add(this.buttonZoomPercent);
            this.panel4.Controls.Add(this.buttonZoomFit);
            this.panel4.Controls.Add(this.buttonZoomPixel);
            this.panel4.Controls.Add(this.trackMultiImageScale);
            this.panel4.Name = "panel4";
            // 
            // ultraButtonInputFreeze
            // 
            resources.ApplyResources(this.ultraButtonInputFreeze, "ultraButtonInputFreeze");
            this.ultraButtonInputFreeze.Name = "ultraButtonInputFreeze";
            this.toolTip.SetToolTip(this.ultraButtonInputFreeze, resources.GetString("ultraButtonInputFreeze.ToolTip"));
            this.ultraButtonInputFreeze.Click += new System.EventHandler(this.ultraButtonInputFreeze_Click);
            // 
            // ultraButtonInputLive
            // 
            resources.ApplyResources(this.ultraButtonInputLive, "ultraButtonInputLive");
            this.ultraButtonInputLive.Name = "ultraButtonInputLive";
            this.toolTip.SetToolTip(this.ultraButtonInputLive, resources.GetString("ultraButtonInputLive.ToolTip"));
            this.ultraButtonInputLive.Click += new System.EventHandler(this.ultraButtonInputLive_Click);
            // 
            // btnDisplayRange
            // 
            resources.ApplyResources(this.btnDisplayRange, "btnDisplayRange");
            this.btnDisplayRange.Name = "btnDisplayRange";
            this.btnDisplayRange.UseVisualStyleBackColor = true;
            this.btnDisplayRange.Click += new System.EventHandler(this.btnDisplayRange_Click);
            // 
            // btnExit
            // 
            resources.ApplyResources(this.btnExit, "btnExit");
            this.btnExit.Name = "btnExit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // buttonZoomPercent
            // 
            resources.ApplyResources(this.buttonZoomPercent, "buttonZoomPercent");
            this.buttonZoomPercent.Name = "buttonZoomPercent";
            this.toolTip.SetToolTip(this.buttonZoomPercent, resources.GetString("buttonZoomPercent.ToolTip"));
            // 
            // buttonZoomFit
            // 
            resources.ApplyResources(this.buttonZoomFit, "buttonZoomFit");
            this.buttonZoomFit.Name = "buttonZoomFit";
            this.toolTip.SetToolTip(this.buttonZoomFit, resources.GetString("buttonZoomFit.ToolTip"));
            // 
            // buttonZoomPixel
            // 
            resources.ApplyResources(this.buttonZoomPixel, "buttonZoomPixel");
            this.buttonZoomPixel.Name = "buttonZoomPixel";
            this.toolTip.SetToolTip(this.buttonZoomPixel, resources.GetString("buttonZoomPixel.ToolTip"));
            // 
            // trackMultiImageScale
            // 
            resources.ApplyResources(this.trackMultiImageScale, "trackMultiImageScale");
            this.trackMultiImageScale.Maximum = STAGE_CHECK_WAITE;
            this.trackMultiImageScale.Name = "trackMultiImageScale";
            this.trackMultiImageScale.TabStop = false;
            this.trackMultiImageScale.TickFrequency = 5;
            // 
            // pnlOperationControls
            // 
            this.pnlOperationControls.Controls.Add(this.pnlOperationTop);
            this.pnlOperationControls.Controls.Add(this.pnlOperationMain);
            resources.ApplyResources(this.pnlOperationControls, "pnlOperationControls");
            this.pnlOperationControls.Name = "pnlOperationControls";
            // 
            // pnlOperationTop
            // 
            this.pnlOperationTop.Controls.Add(this.groupXYZ);
            this.pnlOperationTop.Controls.Add(this.panelAF_and_Capture);
            resources.ApplyResources(this.pnlOperationTop, "pnlOperationTop");
            this.pnlOperationTop.Name = "pnlOperationTop";
            // 
            // groupXYZ
            // 
            this.groupXYZ.Controls.Add(this.btnReturnOrigin);
            this.groupXYZ.Controls.Add(this.picZDown);
            this.groupXYZ.Controls.Add(this.picZUp);
            this.groupXYZ.Controls.Add(this.textPosZ);
            this.groupXYZ.Controls.Add(this.labelPosZ);
            this.groupXYZ.Controls.Add(this.textPosY);
            this.groupXYZ.Controls.Add(this.labelPosY);
            this.groupXYZ.Controls.Add(this.textPosX);
            this.groupXYZ.Controls.Add(this.labelPosX);
            this.groupXYZ.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupXYZ, "groupXYZ");
            this.groupXYZ.Name = "groupXYZ";
            this.groupXYZ.TabStop = false;
            // 
            // btnReturnOrigin
            // 
            resources.ApplyResources(this.btnReturnOrigin, "btnReturnOrigin");
            this.btnReturnOrigin.Name = "btnReturnOrigin";
            this.toolTip.SetToolTip(this.btnReturnOrigin, resources.GetString("btnReturnOrigin.ToolTip"));
            this.btnReturnOrigin.UseVisualStyleBackColor = true;
            this.btnReturnOrigin.Click += new System.EventHandler(this.btnReturnOrigin_Click);
            // 
            // picZDown
            // 
            resources.ApplyResources(this.picZDown, "picZDown");
            this.picZDown.Name = "picZDown";
            this.picZDown.TabStop = false;
            // 
            // picZUp
            // 
            resources.ApplyResources(this.picZUp, "picZUp");
            this.picZUp.Name = "picZUp";
            this.picZUp.TabStop = false;
            // 
            // textPosZ
            // 
            resources.ApplyResources(this.textPosZ, "textPosZ");
            this.textPosZ.Name = "textPosZ";
            this.textPosZ.ReadOnly = true;
            this.textPosZ.TabStop = false;
            // 
            // labelPosZ
            // 
            this.labelPosZ.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelPosZ, "labelPosZ");
            this.labelPosZ.Name = "labelPosZ";
            // 
            // textPosY
            // 
            resources.ApplyResources(this.textPosY, "textPosY");
            this.textPosY.Name = "textPosY";
            this.textPosY.ReadOnly = true;
            this.textPosY.TabStop = false;
            // 
            // labelPosY
            // 
            this.labelPosY.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelPosY, "labelPosY");
            this.labelPosY.Name = "labelPosY";
            // 
            // textPosX
            // 
            resources.ApplyResources(this.textPosX, "textPosX");
            this.textPosX.Name = "textPosX";
            this.textPosX.ReadOnly = true;
            this.textPosX.TabStop = false;
            // 
            // labelPosX
            // 
            this.labelPosX.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelPosX, "labelPosX");
            this.labelPosX.Name = "labelPosX";
            // 
            // panelAF_and_Capture
            // 
            this.panelAF_and_Capture.Controls.Add(this.panelAFAutoScan);
            this.panelAF_and_Capture.Controls.Add(this.ultraButtonAF);
            this.panelAF_and_Capture.Controls.Add(this.ultraButtonCapture);
            this.panelAF_and_Capture.Controls.Add(this.chkAutoFocus);
            resources.ApplyResources(this.panelAF_and_Capture, "panelAF_and_Capture");
            this.panelAF_and_Capture.Name = "panelAF_and_Capture";
            // 
            // panelAFAutoScan
            // 
            this.panelAFAutoScan.Controls.Add(this.nudAutoFocus);
            this.panelAFAutoScan.Controls.Add(this.label3);
            resources.ApplyResources(this.panelAFAutoScan, "panelAFAutoScan");
            this.panelAFAutoScan.Name = "panelAFAutoScan";
            // 
            // nudAutoFocus
            // 
            resources.ApplyResources(this.nudAutoFocus, "nudAutoFocus");
            this.nudAutoFocus.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.nudAutoFocus.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudAutoFocus.Name = "nudAutoFocus";
            this.nudAutoFocus.Value = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // ultraButtonAF
            // 
            resources.ApplyResources(this.ultraButtonAF, "ultraButtonAF");
            this.ultraButtonAF.Name = "ultraButtonAF";
            this.ultraButtonAF.Click += new System.EventHandler(this.ultraButtonAF_Click);
            // 
            // ultraButtonCapture
            // 
            resources.ApplyResources(this.ultraButtonCapture, "ultraButtonCapture");
            this.ultraButtonCapture.Name = "ultraButtonCapture";
            this.ultraButtonCapture.Click += new System.EventHandler(this.ultraButtonCapture_Click);
            // 
            // chkAutoFocus
            // 
            resources.ApplyResources(this.chkAutoFocus, "chkAutoFocus");
            this.chkAutoFocus.Name = "chkAutoFocus";
            this.chkAutoFocus.UseVisualStyleBackColor = true;
            this.chkAutoFocus.CheckedChanged += new System.EventHandler(this.chkAutoFocus_CheckedChanged);
            // 
            // pnlOperationMain
            // 
            resources.ApplyResources(this.pnlOperationMain, "pnlOperationMain");
            this.pnlOperationMain.Controls.Add(this.panelAddPosXY);
            this.pnlOperationMain.Controls.Add(this.panelAddPosZ);
            this.pnlOperationMain.Controls.Add(this.panelOperation);
            this.pnlOperationMain.Name = "pnlOperationMain";
            // 
            // panelAddPosXY
            // 
            this.panelAddPosXY.Controls.Add(this.groupPosition);
            this.panelAddPosXY.Controls.Add(this.ultraButtonAddPosXYCancel);
            this.panelAddPosXY.Controls.Add(this.ultraButtonAddPosXYOK);
            this.panelAddPosXY.Controls.Add(this.groupConvert);
            resources.ApplyResources(this.panelAddPosXY, "panelAddPosXY");
            this.panelAddPosXY.Name = "panelAddPosXY";
            // 
            // groupPosition
            // 
            resources.ApplyResources(this.groupPosition, "groupPosition");
            this.groupPosition.Controls.Add(this.btnGroupChange);
            this.groupPosition.Controls.Add(this.btnFixStandardGroup);
            this.groupPosition.Controls.Add(this.chkGroupRegist);
            this.groupPosition.Controls.Add(this.btnRestoreCalibration);
            this.groupPosition.Controls.Add(this.btnClearPositionsRange);
            this.groupPosition.Controls.Add(this.chkEditPositionsRange);
            this.groupPosition.Controls.Add(this.ultraButtonDeleteAllPosXY);
            this.groupPosition.Controls.Add(this.ultraButtonDeletePosXY);
            this.groupPosition.Controls.Add(this.ultraButtonAddPosXY);
            this.groupPosition.Controls.Add(this.listViewPosXY);
            this.groupPosition.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupPosition.Name = "groupPosition";
            this.groupPosition.TabStop = false;
            // 
            // btnGroupChange
            // 
            resources.ApplyResources(this.btnGroupChange, "btnGroupChange");
            this.btnGroupChange.Name = "btnGroupChange";
            this.btnGroupChange.UseVisualStyleBackColor = true;
            this.btnGroupChange.Click += new System.EventHandler(this.btnGroupChange_Click);
            // 
            // btnFixStandardGroup
            // 
            resources.ApplyResources(this.btnFixStandardGroup, "btnFixStandardGroup");
            this.btnFixStandardGroup.Name = "btnFixStandardGroup";
            this.btnFixStandardGroup.UseVisualStyleBackColor = true;
            this.btnFixStandardGroup.Click += new System.EventHandler(this.btnFixStandardGroup_Click);
            // 
            // chkGroupRegist
            // 
            resources.ApplyResources(this.chkGroupRegist, "chkGroupRegist");
            this.chkGroupRegist.Name = "chkGroupRegist";
            this.chkGroupRegist.UseVisualStyleBackColor = true;
            this.chkGroupRegist.CheckedChanged += new System.EventHandler(this.chkGroupRegist_CheckedChanged);
            // 
            // btnRestoreCalibration
            // 
            resources.ApplyResources(this.btnRestoreCalibration, "btnRestoreCalibration");
            this.btnRestoreCalibration.Name = "btnRestoreCalibration";
            this.btnRestoreCalibration.UseVisualStyleBackColor = true;
            this.btnRestoreCalibration.Click += new System.EventHandler(this.btnRestoreCalibration_Click);
            // 
            // btnClearPositionsRange
            // 
            resources.ApplyResources(this.btnClearPositionsRange, "btnClearPositionsRange");
            this.btnClearPositionsRange.Name = "btnClearPositionsRange";
            this.btnClearPositionsRange.UseVisualStyleBackColor = true;
            this.btnClearPositionsRange.Click += new System.EventHandler(this.btnClearPositionsRange_Click);
            // 
            // chkEditPositionsRange
            // 
            resources.ApplyResources(this.chkEditPositionsRange, "chkEditPositionsRange");
            this.chkEditPositionsRange.Name = "chkEditPositionsRange";
            this.chkEditPositionsRange.UseVisualStyleBackColor = true;
            this.chkEditPositionsRange.CheckedChanged += new System.EventHandler(this.chkEditPositionsRange_CheckedChanged);
            // 
            // ultraButtonDeleteAllPosXY
            // 
            resources.ApplyResources(this.ultraButtonDeleteAllPosXY, "ultraButtonDeleteAllPosXY");
            this.ultraButtonDeleteAllPosXY.Name = "ultraButtonDeleteAllPosXY";
            this.ultraButtonDeleteAllPosXY.Click += new System.EventHandler(this.ultraButtonDeleteAllPosXY_Click);
            // 
            // ultraButtonDeletePosXY
            // 
            resources.ApplyResources(this.ultraButtonDeletePosXY, "ultraButtonDeletePosXY");
            this.ultraButtonDeletePosXY.Name = "ultraButtonDeletePosXY";
            this.ultraButtonDeletePosXY.Click += new System.EventHandler(this.ultraButtonDeletePosXY_Click);
            // 
            // ultraButtonAddPosXY
            // 
            resources.ApplyResources(this.ultraButtonAddPosXY, "ultraButtonAddPosXY");
            this.ultraButtonAddPosXY.Name = "ultraButtonAddPosXY";
            this.ultraButtonAddPosXY.Click += new System.EventHandler(this.ultraButtonAddPosXYCurrent_Click);
            // 
            // listViewPosXY
            // 
            resources.ApplyResources(this.listViewPosXY, "listViewPosXY");
            this.listViewPosXY.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chdXYPosListNo,
            this.chdXYPosListX,
            this.chdXYPosListY,
            this.chdXYPosListZ,
            this.chdXYPosListGroup});
            this.listViewPosXY.FullRowSelect = true;
            this.listViewPosXY.GridLines = true;
            this.listViewPosXY.HideSelection = false;
            this.listViewPosXY.MultiSelect = false;
            this.listViewPosXY.Name = "listViewPosXY";
            this.listViewPosXY.UseCompatibleStateImageBehavior = false;
            this.listViewPosXY.View = System.Windows.Forms.View.Details;
            this.listViewPosXY.SelectedIndexChanged += new System.EventHandler(this.listViewPositionXY_SelectedIndexChanged);
            // 
            // chdXYPosListNo
            // 
            resources.ApplyResources(this.chdXYPosListNo, "chdXYPosListNo");
            // 
            // chdXYPosListX
            // 
            resources.ApplyResources(this.chdXYPosListX, "chdXYPosListX");
            // 
            // chdXYPosListY
            // 
            resources.ApplyResources(this.chdXYPosListY, "chdXYPosListY");
            // 
            // chdXYPosListZ
            // 
            resources.ApplyResources(this.chdXYPosListZ, "chdXYPosListZ");
            // 
            // chdXYPosListGroup
            // 
            resources.ApplyResources(this.chdXYPosListGroup, "chdXYPosListGroup");
            // 
            // ultraButtonAddPosXYCancel
            // 
            resources.ApplyResources(this.ultraButtonAddPosXYCancel, "ultraButtonAddPosXYCancel");
            this.ultraButtonAddPosXYCancel.Name = "ultraButtonAddPosXYCancel";
            this.ultraButtonAddPosXYCancel.Click += new System.EventHandler(this.ultraButtonAddPosXYCancel_Click);
            // 
            // ultraButtonAddPosXYOK
            // 
            resources.ApplyResources(this.ultraButtonAddPosXYOK, "ultraButtonAddPosXYOK");
            this.ultraButtonAddPosXYOK.Name = "ultraButtonAddPosXYOK";
            this.ultraButtonAddPosXYOK.Click += new System.EventHandler(this.ultraButtonAddPosXYOK_Click);
            // 
            // groupConvert
            // 
            resources.ApplyResources(this.groupConvert, "groupConvert");
            this.groupConvert.Controls.Add(this.ultraButtonConvertRange);
            this.groupConvert.Controls.Add(this.numericCircleOffset);
            this.groupConvert.Controls.Add(this.radioOverlapFix);
            this.groupConvert.Controls.Add(this.radioOverlapAuto);
            this.groupConvert.Controls.Add(this.labelCircleOffsetUnit);
            this.groupConvert.Controls.Add(this.labelOverlap2);
            this.groupConvert.Controls.Add(this.label4);
            this.groupConvert.Controls.Add(this.labelOverlap);
            this.groupConvert.Controls.Add(this.nudOverlap);
            this.groupConvert.Controls.Add(this.ultraButtonConvertCircle);
            this.groupConvert.Controls.Add(this.ultraButtonConvertRect);
            this.groupConvert.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupConvert.Name = "groupConvert";
            this.groupConvert.TabStop = false;
            // 
            // ultraButtonConvertRange
            // 
            resources.ApplyResources(this.ultraButtonConvertRange, "ultraButtonConvertRange");
            this.ultraButtonConvertRange.Name = "ultraButtonConvertRange";
            this.ultraButtonConvertRange.Click += new System.EventHandler(this.ultraButtonConvertRange_Click);
            // 
            // numericCircleOffset
            // 
            this.numericCircleOffset.DecimalPlaces = 6;
            resources.ApplyResources(this.numericCircleOffset, "numericCircleOffset");
            this.numericCircleOffset.Name = "numericCircleOffset";
            // 
            // radioOverlapFix
            // 
            resources.ApplyResources(this.radioOverlapFix, "radioOverlapFix");
            this.radioOverlapFix.Name = "radioOverlapFix";
            this.radioOverlapFix.TabStop = true;
            // 
            // radioOverlapAuto
            // 
            this.radioOverlapAuto.Checked = true;
            resources.ApplyResources(this.radioOverlapAuto, "radioOverlapAuto");
            this.radioOverlapAuto.Name = "radioOverlapAuto";
            this.radioOverlapAuto.TabStop = true;
            // 
            // labelCircleOffsetUnit
            // 
            resources.ApplyResources(this.labelCircleOffsetUnit, "labelCircleOffsetUnit");
            this.labelCircleOffsetUnit.Name = "labelCircleOffsetUnit";
            // 
            // labelOverlap2
            // 
            resources.ApplyResources(this.labelOverlap2, "labelOverlap2");
            this.labelOverlap2.Name = "labelOverlap2";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // labelOverlap
            // 
            resources.ApplyResources(this.labelOverlap, "labelOverlap");
            this.labelOverlap.Name = "labelOverlap";
            // 
            // nudOverlap
            // 
            resources.ApplyResources(this.nudOverlap, "nudOverlap");
            this.nudOverlap.Maximum = new decimal(new int[] {
            80,
            0,
            0,
            0});
            this.nudOverlap.Name = "nudOverlap";
            this.nudOverlap.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
            // 
            // ultraButtonConvertCircle
            // 
            resources.ApplyResources(this.ultraButtonConvertCircle, "ultraButtonConvertCircle");
            this.ultraButtonConvertCircle.Name = "ultraButtonConvertCircle";
            this.ultraButtonConvertCircle.Click += new System.EventHandler(this.ultraButtonConvertCircle_Click);
            // 
            // ultraButtonConvertRect
            // 
            resources.ApplyResources(this.ultraButtonConvertRect, "ultraButtonConvertRect");
            this.ultraButtonConvertRect.Name = "ultraButtonConvertRect";
            this.ultraButtonConvertRect.Click += new System.EventHandler(this.ultraButtonConvertRect_Click);
            // 
            // panelAddPosZ
            // 
            this.panelAddPosZ.Controls.Add(this.groupAddPosZ);
            this.panelAddPosZ.Controls.Add(this.groupConvertZPos);
            this.panelAddPosZ.Controls.Add(this.groupFocusComp);
            this.panelAddPosZ.Controls.Add(this.ultraButtonZCancel);
            this.panelAddPosZ.Controls.Add(this.ultraButtonZOK);
            resources.ApplyResources(this.panelAddPosZ, "panelAddPosZ");
            this.panelAddPosZ.Name = "panelAddPosZ";
            // 
            // groupConvertZPos
            // 
            resources.ApplyResources(this.groupConvertZPos, "groupConvertZPos");
            this.groupConvertZPos.Controls.Add(this.btnUndoZConvert);
            this.groupConvertZPos.Controls.Add(this.btnZPositionSphere);
            this.groupConvertZPos.Controls.Add(this.btnZPositionPlane);
            this.groupConvertZPos.Controls.Add(this.btnZPositionTopBottom);
            this.groupConvertZPos.Controls.Add(this.btnZPositionApplyAll);
            this.groupConvertZPos.Name = "groupConvertZPos";
            this.groupConvertZPos.TabStop = false;
            // 
            // btnUndoZConvert
            // 
            resources.ApplyResources(this.btnUndoZConvert, "btnUndoZConvert");
            this.btnUndoZConvert.Name = "btnUndoZConvert";
            this.btnUndoZConvert.UseVisualStyleBackColor = true;
            this.btnUndoZConvert.Click += new System.EventHandler(this.btnUndoZConvert_Click);
            // 
            // btnZPositionSphere
            // 
            resources.ApplyResources(this.btnZPositionSphere, "btnZPositionSphere");
            this.btnZPositionSphere.Name = "btnZPositionSphere";
            this.btnZPositionSphere.UseVisualStyleBackColor = true;
            this.btnZPositionSphere.Click += new System.EventHandler(this.btnZPositionSphere_Click);
            // 
            // btnZPositionPlane
            // 
            resources.ApplyResources(this.btnZPositionPlane, "btnZPositionPlane");
            this.btnZPositionPlane.Name = "btnZPositionPlane";
            this.btnZPositionPlane.UseVisualStyleBackColor = true;
            this.btnZPositionPlane.Click += new System.EventHandler(this.btnZPositionPlane_Click);
            // 
            // btnZPositionTopBottom
            // 
            resources.ApplyResources(this.btnZPositionTopBottom, "btnZPositionTopBottom");
            this.btnZPositionTopBottom.Name = "btnZPositionTopBottom";
            this.btnZPositionTopBottom.UseVisualStyleBackColor = true;
            this.btnZPositionTopBottom.Click += new System.EventHandler(this.btnZPositionTopBottom_Click);
            // 
            // btnZPositionApplyAll
            // 
            resources.ApplyResources(this.btnZPositionApplyAll, "btnZPositionApplyAll");
            this.btnZPositionApplyAll.Name = "btnZPositionApplyAll";
            this.btnZPositionApplyAll.UseVisualStyleBackColor = true;
            this.btnZPositionApplyAll.Click += new System.EventHandler(this.btnZPositionApplyAll_Click);
            // 
            // groupFocusComp
            // 
            resources.ApplyResources(this.groupFocusComp, "groupFocusComp");
            this.groupFocusComp.Controls.Add(this.ultraButtonFocusSetting);
            this.groupFocusComp.Controls.Add(this.ultraButtonFousTest);
            this.groupFocusComp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupFocusComp.Name = "groupFocusComp";
            this.groupFocusComp.TabStop = false;
            // 
            // ultraButtonFocusSetting
            // 
            resources.ApplyResources(this.ultraButtonFocusSetting, "ultraButtonFocusSetting");
            this.ultraButtonFocusSetting.Name = "ultraButtonFocusSetting";
            this.ultraButtonFocusSetting.Click += new System.EventHandler(this.ultraButtonFocusSetting_Click);
            // 
            // ultraButtonFousTest
            // 
            resources.ApplyResources(this.ultraButtonFousTest, "ultraButtonFousTest");
            this.ultraButtonFousTest.Name = "ultraButtonFousTest";
            this.ultraButtonFousTest.Click += new System.EventHandler(this.ultraButtonFousTest_Click);
            // 
            // ultraButtonZCancel
            // 
            resources.ApplyResources(this.ultraButtonZCancel, "ultraButtonZCancel");
            this.ultraButtonZCancel.Name = "ultraButtonZCancel";
            this.ultraButtonZCancel.Click += new System.EventHandler(this.ultraButtonZCancel_Click);
            // 
            // ultraButtonZOK
            // 
            resources.ApplyResources(this.ultraButtonZOK, "ultraButtonZOK");
            this.ultraButtonZOK.Name = "ultraButtonZOK";
            this.ultraButtonZOK.Click += new System.EventHandler(this.ultraButtonAddPositionZOK_Click);
            // 
            // groupAddPosZ
            // 
            resources.ApplyResources(this.groupAddPosZ, "groupAddPosZ");
            this.groupAddPosZ.Controls.Add(this.lvwZPosition);
            this.groupAddPosZ.Controls.Add(this.ultraButtonRegistUp);
            this.groupAddPosZ.Controls.Add(this.ultraButtonRegistLow);
            this.groupAddPosZ.Controls.Add(this.panel3);
            this.groupAddPosZ.Controls.Add(this.textUp);
            this.groupAddPosZ.Controls.Add(this.textLow);
            this.groupAddPosZ.Controls.Add(this.btnRemoveZPosition);
            this.groupAddPosZ.Controls.Add(this.btnAddZPosition);
            this.groupAddPosZ.Controls.Add(this.btnRemoveAllZPosition);
            this.groupAddPosZ.Controls.Add(this.nudPitch);
            this.groupAddPosZ.Controls.Add(this.numericZNumber);
            this.groupAddPosZ.Controls.Add(this.radioZNumber);
            this.groupAddPosZ.Controls.Add(this.radioZPitch);
            this.groupAddPosZ.Controls.Add(this.chkZPitchMicroscope);
            this.groupAddPosZ.Controls.Add(this.pnlControlStage);
            this.groupAddPosZ.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupAddPosZ.Name = "groupAddPosZ";
            this.groupAddPosZ.TabStop = false;
            // 
            // lvwZPosition
            // 
            resources.ApplyResources(this.lvwZPosition, "lvwZPosition");
            this.lvwZPosition.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chdZPositionX,
            this.chdZPositionY,
            this.chdZPositionUp,
            this.chdZPositionLow,
            this.chdZPositionGroup});
            this.lvwZPosition.FullRowSelect = true;
            this.lvwZPosition.GridLines = true;
            this.lvwZPosition.HideSelection = false;
            this.lvwZPosition.MultiSelect = false;
            this.lvwZPosition.Name = "lvwZPosition";
            this.lvwZPosition.UseCompatibleStateImageBehavior = false;
            this.lvwZPosition.View = System.Windows.Forms.View.Details;
            this.lvwZPosition.SelectedIndexChanged += new System.EventHandler(this.lvwZPosition_SelectedIndexChanged);
            // 
            // chdZPositionX
            // 
            resources.ApplyResources(this.chdZPositionX, "chdZPositionX");
            // 
            // chdZPositionY
            // 
            resources.ApplyResources(this.chdZPositionY, "chdZPositionY");
            // 
            // chdZPositionUp
            // 
            resources.ApplyResources(this.chdZPositionUp, "chdZPositionUp");
            // 
            // chdZPositionLow
            // 
            resources.ApplyResources(this.chdZPositionLow, "chdZPositionLow");
            // 
            // chdZPositionGroup
            // 
            resources.ApplyResources(this.chdZPositionGroup, "chdZPositionGroup");
            // 
            // ultraButtonRegistUp
            // 
            resources.ApplyResources(this.ultraButtonRegistUp, "ultraButtonRegistUp");
            this.ultraButtonRegistUp.Name = "ultraButtonRegistUp";
            this.ultraButtonRegistUp.Click += new System.EventHandler(this.ultraButtonRegistUp_Click);
            // 
            // ultraButtonRegistLow
            // 
            resources.ApplyResources(this.ultraButtonRegistLow, "ultraButtonRegistLow");
            this.ultraButtonRegistLow.Name = "ultraButtonRegistLow";
            this.ultraButtonRegistLow.Click += new System.EventHandler(this.ultraButtonRegistLow_Click);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.radMoveZLow);
            this.panel3.Controls.Add(this.radMoveZRef);
            this.panel3.Controls.Add(this.radMoveZUp);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // radMoveZLow
            // 
            resources.ApplyResources(this.radMoveZLow, "radMoveZLow");
            this.radMoveZLow.Name = "radMoveZLow";
            this.radMoveZLow.UseVisualStyleBackColor = true;
            this.radMoveZLow.Click += new System.EventHandler(this.radMoveZLow_Click);
            // 
            // radMoveZRef
            // 
            resources.ApplyResources(this.radMoveZRef, "radMoveZRef");
            this.radMoveZRef.Name = "radMoveZRef";
            this.radMoveZRef.UseVisualStyleBackColor = true;
            this.radMoveZRef.Click += new System.EventHandler(this.radMoveZRef_Click);
            // 
            // radMoveZUp
            // 
            resources.ApplyResources(this.radMoveZUp, "radMoveZUp");
            this.radMoveZUp.Checked = true;
            this.radMoveZUp.Name = "radMoveZUp";
            this.radMoveZUp.TabStop = true;
            this.radMoveZUp.UseVisualStyleBackColor = true;
            this.radMoveZUp.Click += new System.EventHandler(this.radMoveZUp_Click);
            // 
            // textUp
            // 
            resources.ApplyResources(this.textUp, "textUp");
            this.textUp.Name = "textUp";
            this.textUp.ReadOnly = true;
            this.textUp.TabStop = false;
            // 
            // textLow
            // 
            resources.ApplyResources(this.textLow, "textLow");
            this.textLow.Name = "textLow";
            this.textLow.ReadOnly = true;
            this.textLow.TabStop = false;
            // 
            // btnRemoveZPosition
            // 
            resources.ApplyResources(this.btnRemoveZPosition, "btnRemoveZPosition");
            this.btnRemoveZPosition.Name = "btnRemoveZPosition";
            this.btnRemoveZPosition.UseVisualStyleBackColor = true;
            this.btnRemoveZPosition.Click += new System.EventHandler(this.btnRemoveZPosition_Click);
            // 
            // btnAddZPosition
            // 
            resources.ApplyResources(this.btnAddZPosition, "btnAddZPosition");
            this.btnAddZPosition.Name = "btnAddZPosition";
            this.btnAddZPosition.UseVisualStyleBackColor = true;
            this.btnAddZPosition.Click += new System.EventHandler(this.btnAddZPosition_Click);
            // 
            // btnRemoveAllZPosition
            // 
            resources.ApplyResources(this.btnRemoveAllZPosition, "btnRemoveAllZPosition");
            this.btnRemoveAllZPosition.Name = "btnRemoveAllZPosition";
            this.btnRemoveAllZPosition.UseVisualStyleBackColor = true;
            this.btnRemoveAllZPosition.Click += new System.EventHandler(this.btnRemoveAllZPosition_Click);
            // 
            // nudPitch
            // 
            resources.ApplyResources(this.nudPitch, "nudPitch");
            this.nudPitch.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.nudPitch.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudPitch.Name = "nudPitch";
            this.nudPitch.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.nudPitch.ValueChanged += new System.EventHandler(this.nudPitch_ValueChanged);
            // 
            // numericZNumber
            // 
            resources.ApplyResources(this.numericZNumber, "numericZNumber");
            this.numericZNumber.Maximum = new decimal(new int[] {
            65536,
            0,
            0,
            0});
            this.numericZNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericZNumber.Name = "numericZNumber";
            this.numericZNumber.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericZNumber.ValueChanged += new System.EventHandler(this.numericZNumber_ValueChanged);
            // 
            // radioZNumber
            // 
            resources.ApplyResources(this.radioZNumber, "radioZNumber");
            this.radioZNumber.Checked = true;
            this.radioZNumber.Name = "radioZNumber";
            this.radioZNumber.TabStop = true;
            this.radioZNumber.CheckedChanged += new System.EventHandler(this.radioZNumber_CheckedChanged);
            // 
            // radioZPitch
            // 
            resources.ApplyResources(this.radioZPitch, "radioZPitch");
            this.radioZPitch.Name = "radioZPitch";
            this.radioZPitch.CheckedChanged += new System.EventHandler(this.radioZPitch_CheckedChanged);
            // 
            // chkZPitchMicroscope
            // 
            resources.ApplyResources(this.chkZPitchMicroscope, "chkZPitchMicroscope");
            this.chkZPitchMicroscope.Name = "chkZPitchMicroscope";
            this.chkZPitchMicroscope.UseVisualStyleBackColor = true;
            this.chkZPitchMicroscope.CheckedChanged += new System.EventHandler(this.chkZPitchMicroscope_CheckedChanged);
            // 
            // pnlControlStage
            // 
            resources.ApplyResources(this.pnlControlStage, "pnlControlStage");
            this.pnlControlStage.Controls.Add(this.btnZStageUp);
            this.pnlControlStage.Controls.Add(this.btnZStageDown);
            this.pnlControlStage.Controls.Add(this.label1);
            this.pnlControlStage.Controls.Add(this.cmbOnepushLength);
            this.pnlControlStage.Controls.Add(this.chkRemote);
            this.pnlControlStage.Name = "pnlControlStage";
            // 
            // btnZStageUp
            // 
            resources.ApplyResources(this.btnZStageUp, "btnZStageUp");
            this.btnZStageUp.ImageList = this.imageList;
            this.btnZStageUp.Name = "btnZStageUp";
            this.btnZStageUp.UseVisualStyleBackColor = true;
            this.btnZStageUp.Click += new System.EventHandler(this.btnZStageUp_Click);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "down_alt.png");
            this.imageList.Images.SetKeyName(1, "up_alt.png");
            // 
            // btnZStageDown
            // 
            resources.ApplyResources(this.btnZStageDown, "btnZStageDown");
            this.btnZStageDown.ImageList = this.imageList;
            this.btnZStageDown.Name = "btnZStageDown";
            this.btnZStageDown.UseVisualStyleBackColor = true;
            this.btnZStageDown.Click += new System.EventHandler(this.btnZStageDown_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cmbOnepushLength
            // 
            this.cmbOnepushLength.FormattingEnabled = true;
            this.cmbOnepushLength.Items.AddRange(new object[] {
            resources.GetString("cmbOnepushLength.Items"),
            resources.GetString("cmbOnepushLength.Items1"),
            resources.GetString("cmbOnepushLength.Items2"),
            resources.GetString("cmbOnepushLength.Items3"),
            resources.GetString("cmbOnepushLength.Items4"),
            resources.GetString("cmbOnepushLength.Items5"),
            resources.GetString("cmbOnepushLength.Items6"),
            resources.GetString("cmbOnepushLength.Items7")});
            resources.ApplyResources(this.cmbOnepushLength, "cmbOnepushLength");
            this.cmbOnepushLength.Name = "cmbOnepushLength";
            // 
            // chkRemote
            // 
            this.chkRemote.Checked = true;
            this.chkRemote.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.chkRemote, "chkRemote");
            this.chkRemote.Name = "chkRemote";
            this.chkRemote.UseVisualStyleBackColor = true;
            this.chkRemote.CheckedChanged += new System.EventHandler(this.chkRemote_CheckedChanged);
            // 
            // panelOperation
            // 
            this.panelOperation.Controls.Add(this.ultraButtonSetting);
            this.panelOperation.Controls.Add(this.chkMicroscopeControl);
            this.panelOperation.Controls.Add(this.chkLockScanDataPosition);
            this.panelOperation.Controls.Add(this.ultraButtonCancelRange);
            this.panelOperation.Controls.Add(this.ultraButtonSetRange);
            this.panelOperation.Controls.Add(this.ultraButtonRestoreScanData);
            this.panelOperation.Controls.Add(this.ultraButtonSaveBackImage);
            this.panelOperation.Controls.Add(this.ultraButtonExport);
            this.panelOperation.Controls.Add(this.ultraButtonStartMenu);
            this.panelOperation.Controls.Add(this.checkDemoMode);
            this.panelOperation.Controls.Add(this.ultraButtonStartScan);
            this.panelOperation.Controls.Add(this.groupPositionList);
            this.panelOperation.Controls.Add(this.groupCoordinates);
            resources.ApplyResources(this.panelOperation, "panelOperation");
            this.panelOperation.Name = "panelOperation";
            // 
            // ultraButtonSetting
            // 
            resources.ApplyResources(this.ultraButtonSetting, "ultraButtonSetting");
            this.ultraButtonSetting.Name = "ultraButtonSetting";
            this.ultraButtonSetting.Click += new System.EventHandler(this.ultraButtonSetting_Click);
            // 
            // chkMicroscopeControl
            // 
            resources.ApplyResources(this.chkMicroscopeControl, "chkMicroscopeControl");
            this.chkMicroscopeControl.Name = "chkMicroscopeControl";
            this.chkMicroscopeControl.UseVisualStyleBackColor = true;
            this.chkMicroscopeControl.CheckedChanged += new System.EventHandler(this.chkMicroscopeControl_CheckedChanged);
            // 
            // chkLockScanDataPosition
            // 
            resources.ApplyResources(this.chkLockScanDataPosition, "chkLockScanDataPosition");
            this.chkLockScanDataPosition.Name = "chkLockScanDataPosition";
            this.chkLockScanDataPosition.UseVisualStyleBackColor = true;
            this.chkLockScanDataPosition.CheckedChanged += new System.EventHandler(this.chkLockScanDataPosition_CheckedChanged);
            // 
            // ultraButtonCancelRange
            // 
            resources.ApplyResources(this.ultraButtonCancelRange, "ultraButtonCancelRange");
            this.ultraButtonCancelRange.Name = "ultraButtonCancelRange";
            this.ultraButtonCancelRange.Click += new System.EventHandler(this.ultraButtonCancelRange_Click);
            // 
            // ultraButtonSetRange
            // 
            resources.ApplyResources(this.ultraButtonSetRange, "ultraButtonSetRange");
            this.ultraButtonSetRange.Name = "ultraButtonSetRange";
            this.ultraButtonSetRange.Click += new System.EventHandler(this.ultraButtonSetRange_Click);
            // 
            // ultraButtonRestoreScanData
            // 
            resources.ApplyResources(this.ultraButtonRestoreScanData, "ultraButtonRestoreScanData");
            this.ultraButtonRestoreScanData.Name = "ultraButtonRestoreScanData";
            this.ultraButtonRestoreScanData.Click += new System.EventHandler(this.ultraButtonRestoreScanData_Click);
            // 
            // ultraButtonSaveBackImage
            // 
            resources.ApplyResources(this.ultraButtonSaveBackImage, "ultraButtonSaveBackImage");
            this.ultraButtonSaveBackImage.Name = "ultraButtonSaveBackImage";
            this.ultraButtonSaveBackImage.Click += new System.EventHandler(this.ultraButtonSaveBackImage_Click);
            // 
            // ultraButtonExport
            // 
            resources.ApplyResources(this.ultraButtonExport, "ultraButtonExport");
            this.ultraButtonExport.Name = "ultraButtonExport";
            this.ultraButtonExport.Click += new System.EventHandler(this.ultraButtonExport_Click);
            // 
            // ultraButtonStartMenu
            // 
            resources.ApplyResources(this.ultraButtonStartMenu, "ultraButtonStartMenu");
            this.ultraButtonStartMenu.Name = "ultraButtonStartMenu";
            this.ultraButtonStartMenu.Click += new System.EventHandler(this.ultraButtonStartMenu_Click);
            // 
            // checkDemoMode
            // 
            resources.ApplyResources(this.checkDemoMode, "checkDemoMode");
            this.checkDemoMode.Name = "checkDemoMode";
            this.checkDemoMode.CheckedChanged += new System.EventHandler(this.checkDemoMode_CheckedChanged);
            // 
            // ultraButtonStartScan
            // 
            resources.ApplyResources(this.ultraButtonStartScan, "ultraButtonStartScan");
            this.ultraButtonStartScan.Name = "ultraButtonStartScan";
            this.ultraButtonStartScan.Click += new System.EventHandler(this.ultraButtonStartScan_Click);
            // 
            // groupPositionList
            // 
            resources.ApplyResources(this.groupPositionList, "groupPositionList");
            this.groupPositionList.Controls.Add(this.chkD2Only);
            this.groupPositionList.Controls.Add(this.checkUseXYOnly);
            this.groupPositionList.Controls.Add(this.ultraButtonLoadPositionList);
            this.groupPositionList.Controls.Add(this.ultraButtonNewPositionList);
            this.groupPositionList.Controls.Add(this.ultraButtonSavePositionList);
            this.groupPositionList.Controls.Add(this.ultraButtonAddPositionZ);
            this.groupPositionList.Controls.Add(this.ultraButtonAddPosition);
            this.groupPositionList.Controls.Add(this.listViewPosition);
            this.groupPositionList.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupPositionList.Name = "groupPositionList";
            this.groupPositionList.TabStop = false;
            // 
            // chkD2Only
            // 
            resources.ApplyResources(this.chkD2Only, "chkD2Only");
            this.chkD2Only.Name = "chkD2Only";
            this.chkD2Only.UseVisualStyleBackColor = true;
            // 
            // checkUseXYOnly
            // 
            resources.ApplyResources(this.checkUseXYOnly, "checkUseXYOnly");
            this.checkUseXYOnly.Name = "checkUseXYOnly";
            this.checkUseXYOnly.UseVisualStyleBackColor = true;
            this.checkUseXYOnly.CheckedChanged += new System.EventHandler(this.checkUseXYOnly_CheckedChanged);
            // 
            // ultraButtonLoadPositionList
            // 
            resources.ApplyResources(this.ultraButtonLoadPositionList, "ultraButtonLoadPositionList");
            this.ultraButtonLoadPositionList.Name = "ultraButtonLoadPositionList";
            this.ultraButtonLoadPositionList.Click += new System.EventHandler(this.ultraButtonLoadPositionList_Click);
            // 
            // ultraButtonNewPositionList
            // 
            resources.ApplyResources(this.ultraButtonNewPositionList, "ultraButtonNewPositionList");
            this.ultraButtonNewPositionList.Name = "ultraButtonNewPositionList";
            this.ultraButtonNewPositionList.Click += new System.EventHandler(this.ultraButtonNewPositionList_Click);
            // 
            // ultraButtonSavePositionList
            // 
            resources.ApplyResources(this.ultraButtonSavePositionList, "ultraButtonSavePositionList");
            this.ultraButtonSavePositionList.Name = "ultraButtonSavePositionList";
            this.ultraButtonSavePositionList.Click += new System.EventHandler(this.ultraButtonSavePositionList_Click);
            // 
            // ultraButtonAddPositionZ
            // 
            resources.ApplyResources(this.ultraButtonAddPositionZ, "ultraButtonAddPositionZ");
            this.ultraButtonAddPositionZ.Name = "ultraButtonAddPositionZ";
            this.ultraButtonAddPositionZ.Click += new System.EventHandler(this.ultraButtonAddPositionZ_Click);
            // 
            // ultraButtonAddPosition
            // 
            resources.ApplyResources(this.ultraButtonAddPosition, "ultraButtonAddPosition");
            this.ultraButtonAddPosition.Name = "ultraButtonAddPosition";
            this.ultraButtonAddPosition.Click += new System.EventHandler(this.ultraButtonAddPositionXY_Click);
            // 
            // listViewPosition
            // 
            resources.ApplyResources(this.listViewPosition, "listViewPosition");
            this.listViewPosition.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnNo,
            this.columnX,
            this.columnY,
            this.columnZ,
            this.columnGroup});
            this.listViewPosition.FullRowSelect = true;
            this.listViewPosition.GridLines = true;
            this.listViewPosition.HideSelection = false;
            this.listViewPosition.Name = "listViewPosition";
            this.listViewPosition.UseCompatibleStateImageBehavior = false;
            this.listViewPosition.View = System.Windows.Forms.View.Details;
            this.listViewPosition.SelectedIndexChanged += new System.EventHandler(this.listViewPosition_SelectedIndexChanged);
            // 
            // columnNo
            // 
            resources.ApplyResources(this.columnNo, "columnNo");
            // 
            // columnX
            // 
            resources.ApplyResources(this.columnX, "columnX");
            // 
            // columnY
            // 
            resources.ApplyResources(this.columnY, "columnY");
            // 
            // columnZ
            // 
            resources.ApplyResources(this.columnZ, "columnZ");
            // 
            // columnGroup
            // 
            resources.ApplyResources(this.columnGroup, "columnGroup");
            // 
            // groupCoordinates
            // 
            this.groupCoordinates.Controls.Add(this.coordinatesManagerButton);
            this.groupCoordinates.Controls.Add(this.btnCalibrationManager);
            this.groupCoordinates.Controls.Add(this.cmbCalibration);
            this.groupCoordinates.Controls.Add(this.ultraButtonAddCoordinates);
            this.groupCoordinates.Controls.Add(this.comboCoordinates);
            this.groupCoordinates.Controls.Add(this.label2);
            this.groupCoordinates.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupCoordinates, "groupCoordinates");
            this.groupCoordinates.Name = "groupCoordinates";
            this.groupCoordinates.TabStop = false;
            // 
            // coordinatesManagerButton
            // 
            resources.ApplyResources(this.coordinatesManagerButton, "coordinatesManagerButton");
            this.coordinatesManagerButton.Name = "coordinatesManagerButton";
            this.toolTip.SetToolTip(this.coordinatesManagerButton, resources.GetString("coordinatesManagerButton.ToolTip"));
            this.coordinatesManagerButton.UseVisualStyleBackColor = true;
            this.coordinatesManagerButton.Click += new System.EventHandler(this.coordinatesManagerButton_Click);
            // 
            // btnCalibrationManager
            // 
            resources.ApplyResources(this.btnCalibrationManager, "btnCalibrationManager");
            this.btnCalibrationManager.Name = "btnCalibrationManager";
            this.toolTip.SetToolTip(this.btnCalibrationManager, resources.GetString("btnCalibrationManager.ToolTip"));
            this.btnCalibrationManager.UseVisualStyleBackColor = true;
            this.btnCalibrationManager.Click += new System.EventHandler(this.btnCalibrationManager_Click);
            // 
            // cmbCalibration
            // 
            this.cmbCalibration.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCalibration.FormattingEnabled = true;
            resources.ApplyResources(this.cmbCalibration, "cmbCalibration");
            this.cmbCalibration.Name = "cmbCalibration";
            this.cmbCalibration.SelectedIndexChanged += new System.EventHandler(this.cmbCalibration_SelectedIndexChanged);
            // 
            // ultraButtonAddCoordinates
            // 
            resources.ApplyResources(this.ultraButtonAddCoordinates, "ultraButtonAddCoordinates");
            this.ultraButtonAddCoordinates.Name = "ultraButtonAddCoordinates";
            this.ultraButtonAddCoordinates.Click += new System.EventHandler(this.ultraButtonAddCoordinates_Click);
            // 
            // comboCoordinates
            // 
            this.comboCoordinates.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboCoordinates, "comboCoordinates");
            this.comboCoordinates.Name = "comboCoordinates";
            this.comboCoordinates.SelectedIndexChanged += new System.EventHandler(this.comboCoordinates_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // dlgSaveCaptureImage
            // 
            resources.ApplyResources(this.dlgSaveCaptureImage, "dlgSaveCaptureImage");
            // 
            // menuItem1
            // 
            this.menuItem1.Name = "menuItem1";
            resources.ApplyResources(this.menuItem1, "menuItem1");
            // 
            // menuItem2
            // 
            this.menuItem2.Name = "menuItem2";
            resources.ApplyResources(this.menuItem2, "menuItem2");
            // 
            // contextMenuCamera
            // 
            resources.ApplyResources(this.contextMenuCamera, "contextMenuCamera");
            this.contextMenuCamera.Name = "contextMenuCamera";
            // 
            // cmenuCameraSelection
            // 
            this.cmenuCameraSelection.Name = "cmenuCameraSelection";
            resources.ApplyResources(this.cmenuCameraSelection, "cmenuCameraSelection");
            this.cmenuCameraSelection.Click += new System.EventHandler(this.cmenuCameraSelection_Click);
            // 
            // cmenuCameraResolution
            // 
            this.cmenuCameraResolution.Name = "cmenuCameraResolution";
            resources.ApplyResources(this.cmenuCameraResolution, "cmenuCameraResolution");
            this.cmenuCameraResolution.Click += new System.EventHandler(this.cmenuCameraResolution_Click);
            // 
            // cmenuCameraSetting
            // 
            this.cmenuCameraSetting.Name = "cmenuCameraSetting";
            resources.ApplyResources(this.cmenuCameraSetting, "cmenuCameraSetting");
            this.cmenuCameraSetting.Click += new System.EventHandler(this.cmenuCameraSetting_Click);
            // 
            // cmenuCameraBrightness
            // 
            this.cmenuCameraBrightness.Name = "cmenuCameraBrightness";
            resources.ApplyResources(this.cmenuCameraBrightness, "cmenuCameraBrightness");
            this.cmenuCameraBrightness.Click += new System.EventHandler(this.cmenuCameraBrightness_Click);
            // 
            // contextMenuAddPosition
            // 
            resources.ApplyResources(this.contextMenuAddPosition, "contextMenuAddPosition");
            this.contextMenuAddPosition.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmenuAddPosXY,
            this.menuItemAddPosZ});
            this.contextMenuAddPosition.Name = "contextMenuAddPosition";
            // 
            // cmenuAddPosXY
            // 
            this.cmenuAddPosXY.Name = "cmenuAddPosXY";
            resources.ApplyResources(this.cmenuAddPosXY, "cmenuAddPosXY");
            this.cmenuAddPosXY.Click += new System.EventHandler(this.cmenuAddPosXY_Click);
            // 
            // menuItemAddPosZ
            // 
            this.menuItemAddPosZ.Name = "menuItemAddPosZ";
            resources.ApplyResources(this.menuItemAddPosZ, "menuItemAddPosZ");
            // 
            // contextMenuStage
            // 
            resources.ApplyResources(this.contextMenuStage, "contextMenuStage");
            this.contextMenuStage.Name = "contextMenuStage";
            // 
            // cmenuStageSetting
            // 
            this.cmenuStageSetting.Name = "cmenuStageSetting";
            resources.ApplyResources(this.cmenuStageSetting, "cmenuStageSetting");
            this.cmenuStageSetting.Click += new System.EventHandler(this.cmenuStageSetting_Click);
            // 
            // cmenuXYSpeed
            // 
            this.cmenuXYSpeed.Name = "cmenuXYSpeed";
            resources.ApplyResources(this.cmenuXYSpeed, "cmenuXYSpeed");
            this.cmenuXYSpeed.Click += new System.EventHandler(this.cmenuXYSpeed_Click);
            // 
            // cmenuZSpeed
            // 
            this.cmenuZSpeed.Name = "cmenuZSpeed";
            resources.ApplyResources(this.cmenuZSpeed, "cmenuZSpeed");
            this.cmenuZSpeed.Click += new System.EventHandler(this.cmenuZSpeed_Click);
            // 
            // contextMenuCalibration
            // 
            resources.ApplyResources(this.contextMenuCalibration, "contextMenuCalibration");
            this.contextMenuCalibration.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmenuCalibrationSetting,
            this.cmenuCalibrationManager});
            this.contextMenuCalibration.Name = "contextMenuCalibration";
            // 
            // cmenuCalibrationSetting
            // 
            this.cmenuCalibrationSetting.Name = "cmenuCalibrationSetting";
            resources.ApplyResources(this.cmenuCalibrationSetting, "cmenuCalibrationSetting");
            this.cmenuCalibrationSetting.Click += new System.EventHandler(this.cmenuCalibration_Click);
            // 
            // cmenuCalibrationManager
            // 
            this.cmenuCalibrationManager.Name = "cmenuCalibrationManager";
            resources.ApplyResources(this.cmenuCalibrationManager, "cmenuCalibrationManager");
            this.cmenuCalibrationManager.Click += new System.EventHandler(this.cmenuCalibration_Click);
            // 
            // contextMenuSetting
            // 
            resources.ApplyResources(this.contextMenuSetting, "contextMenuSetting");
            this.contextMenuSetting.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmenuStageSetting,
            this.cmenuXYSpeed,
            this.cmenuZSpeed,
            this.menuItem3,
            this.cmenuCameraSelection,
            this.cmenuCameraResolution,
            this.cmenuCameraSetting,
            this.cmenuCameraBrightness,
            this.menuItem4,
            this.cmenuTilingSetting,
            this.menuItem5,
            this.cmenuOperationDeviceSetting});
            this.contextMenuSetting.Name = "contextMenuSetting";
            // 
            // menuItem3
            // 
            this.menuItem3.Name = "menuItem3";
            resources.ApplyResources(this.menuItem3, "menuItem3");
            // 
            // menuItem4
            // 
            this.menuItem4.Name = "menuItem4";
            resources.ApplyResources(this.menuItem4, "menuItem4");
            // 
            // cmenuTilingSetting
            // 
            this.cmenuTilingSetting.Name = "cmenuTilingSetting";
            resources.ApplyResources(this.cmenuTilingSetting, "cmenuTilingSetting");
            this.cmenuTilingSetting.Click += new System.EventHandler(this.cmenuTilingSetting_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Name = "menuItem5";
            resources.ApplyResources(this.menuItem5, "menuItem5");
            // 
            // cmenuOperationDeviceSetting
            // 
            this.cmenuOperationDeviceSetting.Name = "cmenuOperationDeviceSetting";
            resources.ApplyResources(this.cmenuOperationDeviceSetting, "cmenuOperationDeviceSetting");
            this.cmenuOperationDeviceSetting.Click += new System.EventHandler(this.cmenuOperationDeviceSetting_Click);
            // 
            // toolTip
            // 
            this.toolTip.OwnerDraw = true;
            // 
            // caAFPanel
            // 
            this.caAFPanel.Align = ControlAlign.VerticalCenter;
            this.caAFPanel.Components = new System.ComponentModel.Component[] {
        this.nudAutoFocus};
            this.caAFPanel.Reference = this.label3;
            // 
            // FormStageMain
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.splitContainerVert);
            this.Name = "FormStageMain";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormStageMain_FormClosed);
            this.splitContainerVert.Panel1.ResumeLayout(false);
            this.splitContainerVert.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerVert)).EndInit();
            this.splitContainerVert.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            this.panelContainer.ResumeLayout(false);
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
            this.splitContainerMain.ResumeLayout(false);
            this.pnlLiveView.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trackMultiImageScale)).EndInit();
            this.pnlOperationControls.ResumeLayout(false);
            this.pnlOperationTop.ResumeLayout(false);
            this.groupXYZ.ResumeLayout(false);
            this.groupXYZ.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picZDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picZUp)).EndInit();
            this.panelAF_and_Capture.ResumeLayout(false);
            this.panelAFAutoScan.ResumeLayout(false);
            this.panelAFAutoScan.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudAutoFocus)).EndInit();
            this.pnlOperationMain.ResumeLayout(false);
            this.panelAddPosXY.ResumeLayout(false);
            this.groupPosition.ResumeLayout(false);
            this.groupConvert.ResumeLayout(false);
            this.groupConvert.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericCircleOffset)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudOverlap)).EndInit();
            this.panelAddPosZ.ResumeLayout(false);
            this.groupConvertZPos.ResumeLayout(false);
            this.groupFocusComp.ResumeLayout(false);
            this.groupAddPosZ.ResumeLayout(false);
            this.groupAddPosZ.PerformLayout();
            this.panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudPitch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericZNumber)).EndInit();
            this.pnlControlStage.ResumeLayout(false);
            this.pnlControlStage.PerformLayout();
            this.panelOperation.ResumeLayout(false);
            this.groupPositionList.ResumeLayout(false);
            this.groupCoordinates.ResumeLayout(false);
            this.groupCoordinates.PerformLayout();
            this.contextMenuAddPosition.ResumeLayout(false);
            this.contextMenuCalibration.ResumeLayout(false);
            this.contextMenuSetting.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ColumnHeader chdZPositionX;
        private System.Windows.Forms.ColumnHeader chdZPositionY;
        private System.Windows.Forms.Panel pnlControlStage;
        private System.Windows.Forms.ToolStripMenuItem cmenuCalibrationSetting;
        private System.Windows.Forms.Panel panelAFAutoScan;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ToolStripSeparator menuItem1;
        private System.Windows.Forms.ToolStripMenuItem cmenuCameraSetting;
        private System.Windows.Forms.SaveFileDialog dlgSaveCaptureImage;
        private CustomRadioButton radMoveZLow;
        private CustomRadioButton radMoveZRef;
        private CustomRadioButton radMoveZUp;
        private CustomCheckBox chkGroupRegist;
        private System.Windows.Forms.Button btnRestoreCalibration;
        private System.Windows.Forms.Button btnGroupChange;
        private System.Windows.Forms.ToolStripSeparator menuItem2;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ToolStripMenuItem cmenuXYSpeed;
        private System.Windows.Forms.ToolStripMenuItem cmenuZSpeed;
        private System.Windows.Forms.Button btnDisplayRange;
        private System.Windows.Forms.ToolStripMenuItem cmenuCameraBrightness;
        private System.Windows.Forms.ToolStripMenuItem cmenuOperationDeviceSetting;
        private System.Windows.Forms.ToolStripMenuItem cmenuCameraSelection;
        private System.Windows.Forms.ToolStripMenuItem cmenuCameraResolution;
        private System.Windows.Forms.ToolStripMenuItem cmenuCalibrationManager;
        private System.Windows.Forms.ToolStripMenuItem cmenuStageSetting;
        private CustomContextMenuStrip contextMenuCamera;
        private CustomContextMenuStrip contextMenuAddPosition;
        private CustomContextMenuStrip contextMenuStage;
        private CustomContextMenuStrip contextMenuCalibration;
        private CustomContextMenuStrip contextMenuSetting;
        private System.Windows.Forms.ToolStripSeparator menuItem3;
        private System.Windows.Forms.ToolStripSeparator menuItem4;
        private System.Windows.Forms.ToolStripMenuItem cmenuTilingSetting;
        private System.Windows.Forms.ToolStripSeparator menuItem5;
        private System.Windows.Forms.ToolStripMenuItem cmenuAddPosXY;
        private System.Windows.Forms.ToolStripMenuItem menuItemAddPosZ;
        private CustomToolTip toolTip;
        private SplitContainerEx splitContainerVert;
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.Panel panelContainer;
        private SplitContainerEx splitContainerMain;
        private System.Windows.Forms.Panel pnlLiveView;
        private MiraTo.Imaging.StagePanel stagePanel;
        private MapViewPanel mapViewPanel;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Button ultraButtonInputFreeze;
        private System.Windows.Forms.Button ultraButtonInputLive;
        private System.Windows.Forms.Button btnExit;
        private CustomRadioButton buttonZoomPercent;
        private CustomRadioButton buttonZoomFit;
        private CustomRadioButton buttonZoomPixel;
        private CustomHorizontalTrackBar trackMultiImageScale;
        private System.Windows.Forms.Panel pnlOperationControls;
        private System.Windows.Forms.Panel pnlOperationTop;
        private System.Windows.Forms.GroupBox groupXYZ;
        private System.Windows.Forms.Button btnReturnOrigin;
        private System.Windows.Forms.PictureBox picZDown;
        private System.Windows.Forms.PictureBox picZUp;
        private System.Windows.Forms.TextBox textPosZ;
        private System.Windows.Forms.Label labelPosZ;
        private System.Windows.Forms.TextBox textPosY;
        private System.Windows.Forms.Label labelPosY;
        private System.Windows.Forms.TextBox textPosX;
        private System.Windows.Forms.Label labelPosX;
        private System.Windows.Forms.Panel panelAF_and_Capture;
        private CustomNumericUpDown nudAutoFocus;
        private System.Windows.Forms.Button ultraButtonAF;
        private System.Windows.Forms.Button ultraButtonCapture;
        private CustomCheckBox chkAutoFocus;
        private AutoScrollPanel pnlOperationMain;
        private System.Windows.Forms.Panel panelAddPosXY;
        private System.Windows.Forms.GroupBox groupPosition;
        private System.Windows.Forms.Button btnFixStandardGroup;
        private System.Windows.Forms.Button btnClearPositionsRange;
        private System.Windows.Forms.Button ultraButtonDeleteAllPosXY;
        private System.Windows.Forms.Button ultraButtonDeletePosXY;
        private System.Windows.Forms.Button ultraButtonAddPosXY;
        private System.Windows.Forms.ListView listViewPosXY;
        private System.Windows.Forms.ColumnHeader chdXYPosListNo;
        private System.Windows.Forms.ColumnHeader chdXYPosListX;
        private System.Windows.Forms.ColumnHeader chdXYPosListY;
        private System.Windows.Forms.ColumnHeader chdXYPosListZ;
        private System.Windows.Forms.ColumnHeader chdXYPosListGroup;
        private System.Windows.Forms.Button ultraButtonAddPosXYCancel;
        private System.Windows.Forms.Button ultraButtonAddPosXYOK;
        private System.Windows.Forms.GroupBox groupConvert;
        private System.Windows.Forms.Button ultraButtonConvertRange;
        private CustomNumericUpDown numericCircleOffset;
        private CustomRadioButton radioOverlapFix;
        private CustomRadioButton radioOverlapAuto;
        private System.Windows.Forms.Label labelCircleOffsetUnit;
        private System.Windows.Forms.Label labelOverlap2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label labelOverlap;
        private CustomNumericUpDown nudOverlap;
        private System.Windows.Forms.Button ultraButtonConvertCircle;
        private System.Windows.Forms.Button ultraButtonConvertRect;
        private System.Windows.Forms.Panel panelAddPosZ;
        private System.Windows.Forms.GroupBox groupConvertZPos;
        private System.Windows.Forms.Button btnUndoZConvert;
        private System.Windows.Forms.Button btnZPositionSphere;
        private System.Windows.Forms.Button btnZPositionPlane;
        private System.Windows.Forms.Button btnZPositionTopBottom;
        private System.Windows.Forms.Button btnZPositionApplyAll;
        private System.Windows.Forms.GroupBox groupFocusComp;
        private System.Windows.Forms.Button ultraButtonFocusSetting;
        private System.Windows.Forms.Button ultraButtonFousTest;
        private System.Windows.Forms.Button ultraButtonZCancel;
        private System.Windows.Forms.Button ultraButtonZOK;
        private System.Windows.Forms.GroupBox groupAddPosZ;
        private System.Windows.Forms.ListView lvwZPosition;
        private System.Windows.Forms.ColumnHeader chdZPositionUp;
        private System.Windows.Forms.ColumnHeader chdZPositionLow;
        private System.Windows.Forms.ColumnHeader chdZPositionGroup;
        private System.Windows.Forms.Button ultraButtonRegistUp;
        private System.Windows.Forms.Button ultraButtonRegistLow;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.TextBox textUp;
        private System.Windows.Forms.TextBox textLow;
        private System.Windows.Forms.Button btnRemoveZPosition;
        private System.Windows.Forms.Button btnAddZPosition;
        private System.Windows.Forms.Button btnRemoveAllZPosition;
        private CustomNumericUpDown nudPitch;
        private CustomNumericUpDown numericZNumber;
        private CustomRadioButton radioZNumber;
        private CustomRadioButton radioZPitch;
        private CustomCheckBox chkZPitchMicroscope;
        private System.Windows.Forms.Button btnZStageUp;
        private System.Windows.Forms.Button btnZStageDown;
        private System.Windows.Forms.Label label1;
        private CustomComboBox cmbOnepushLength;
        private CustomCheckBox chkRemote;
        private System.Windows.Forms.Panel panelOperation;
        private System.Windows.Forms.Button ultraButtonSetting;
        private CustomCheckBox chkMicroscopeControl;
        private CustomCheckBox chkLockScanDataPosition;
        private System.Windows.Forms.Button ultraButtonCancelRange;
        private System.Windows.Forms.Button ultraButtonSetRange;
        private System.Windows.Forms.Button ultraButtonRestoreScanData;
        private System.Windows.Forms.Button ultraButtonSaveBackImage;
        private System.Windows.Forms.Button ultraButtonExport;
        private System.Windows.Forms.Button ultraButtonStartMenu;
        private CustomCheckBox checkDemoMode;
        private System.Windows.Forms.Button ultraButtonStartScan;
        private System.Windows.Forms.GroupBox groupPositionList;
        private CustomCheckBox chkD2Only;
        private CustomCheckBox checkUseXYOnly;
        private System.Windows.Forms.Button ultraButtonLoadPositionList;
        private System.Windows.Forms.Button ultraButtonNewPositionList;
        private System.Windows.Forms.Button ultraButtonSavePositionList;
        private System.Windows.Forms.Button ultraButtonAddPositionZ;
        private System.Windows.Forms.Button ultraButtonAddPosition;
        private System.Windows.Forms.ListView listViewPosition;
        private System.Windows.Forms.ColumnHeader columnNo;
        private System.Windows.Forms.ColumnHeader columnX;
        private System.Windows.Forms.ColumnHeader columnY;
        private System.Windows.Forms.ColumnHeader columnZ;
        private System.Windows.Forms.ColumnHeader columnGroup;
        private System.Windows.Forms.GroupBox groupCoordinates;
        private System.Windows.Forms.Button coordinatesManagerButton;
        private System.Windows.Forms.Button btnCalibrationManager;
        private CustomComboBox cmbCalibration;
        private System.Windows.Forms.Button ultraButtonAddCoordinates;
        private CustomComboBox comboCoordinates;
        private System.Windows.Forms.Label label2;
        private ControlAlignment caAFPanel;
        private CustomCheckBox chkEditPositionsRange;
    }
}
