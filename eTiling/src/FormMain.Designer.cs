using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using eTiling.CustomControls;
using eTiling.FileSelector;
using eTiling.Imaging;
using eTiling.Microscope;
using Microsoft.Win32;

using MiraTo.Camera;
using MiraTo.Imaging;

namespace eTiling
{
    public partial class FormMain
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.pnlLiveWideVisionMode = new eTiling.CustomControls.SplitContainerEx();
            this.autoScrollPnlLiveWideVision = new eTiling.AutoScrollPanel();
            this.pnlLiveWideVision = new System.Windows.Forms.Panel();
            this.ultraButtonLiveWideVisionClearOne = new System.Windows.Forms.Button();
            this.ultraButtonLiveWideVisionClearAll = new System.Windows.Forms.Button();
            this.buttonLiveWideVisionCapture = new System.Windows.Forms.Button();
            this.buttonStopLiveWideVision = new System.Windows.Forms.Button();
            this.buttonStartLiveWideVision = new System.Windows.Forms.Button();
            this.ultraButtonLiveWideVisionSetting = new System.Windows.Forms.Button();
            this.ultraButtonLiveWideVisionExport = new System.Windows.Forms.Button();
            this.groupCamera = new System.Windows.Forms.GroupBox();
            this.ultraCheckLiveWideVisionVisible = new System.Windows.Forms.CheckBox();
            this.labelLiveOpacity2 = new System.Windows.Forms.Label();
            this.labelLiveOpacity1 = new System.Windows.Forms.Label();
            this.labelLiveOpacity = new System.Windows.Forms.Label();
            this.trackLiveOpacity = new eTiling.CustomControls.CustomHorizontalTrackBar();
            this.autoScrollPnlFocusIndicator = new eTiling.AutoScrollPanel();
            this.pnlFocusIndicator = new System.Windows.Forms.Panel();
            this.ultraButtonSetIndicatorRect = new System.Windows.Forms.Button();
            this.checkPixelValue = new eTiling.CustomControls.CheckGroupBox();
            this.labelPixelValue3 = new System.Windows.Forms.Label();
            this.labelPixelValue2 = new System.Windows.Forms.Label();
            this.labelPixelValue1 = new System.Windows.Forms.Label();
            this.textPixelValue3 = new System.Windows.Forms.TextBox();
            this.textPixelValue2 = new System.Windows.Forms.TextBox();
            this.textPixelValue1 = new System.Windows.Forms.TextBox();
            this.radioPixelValueRGB = new eTiling.CustomControls.CustomRadioButton();
            this.radioPixelValueHLS = new eTiling.CustomControls.CustomRadioButton();
            this.checkFocusIndicator = new eTiling.CustomControls.CheckGroupBox();
            this.ultraProgressFocus = new eTiling.CustomControls.CustomProgressBar();
            this.textMaxFocus = new System.Windows.Forms.TextBox();
            this.textFocus = new System.Windows.Forms.TextBox();
            this.labelFocus = new System.Windows.Forms.Label();
            this.ultraButtonFocusReset = new System.Windows.Forms.Button();
            this.labelMaxFocus = new System.Windows.Forms.Label();
            this.pnlFileMode = new eTiling.CustomControls.SplitContainerEx();
            this.autoScrollPnlImageTray = new eTiling.AutoScrollPanel();
            this.pnlImageTray = new System.Windows.Forms.Panel();
            this.ultraButtonExport = new System.Windows.Forms.Button();
            this.ultraButtonTilingProperty = new System.Windows.Forms.Button();
            this.ultraButtonDoStep = new System.Windows.Forms.Button();
            this.ultraButtonDoAll = new System.Windows.Forms.Button();
            this.ultraButtonFile = new System.Windows.Forms.Button();
            this.imageTray = new eTiling.FileSelector.ThumbnailPanel();
            this.trackImageTraySize = new eTiling.CustomControls.CustomHorizontalTrackBar();
            this.autoScrollPnlMatching = new eTiling.AutoScrollPanel();
            this.pnlMatching = new System.Windows.Forms.Panel();
            this.groupManualAdjust = new System.Windows.Forms.GroupBox();
            this.ultraButtonPointMatching = new System.Windows.Forms.Button();
            this.checkEnableAjust = new eTiling.CustomControls.CheckGroupBox();
            this.checkSnap = new eTiling.CustomControls.CustomCheckBox();
            this.ultraButtonReConstract = new System.Windows.Forms.Button();
            this.groupCorrection = new System.Windows.Forms.GroupBox();
            this.ultraButtonShedingProperty = new System.Windows.Forms.Button();
            this.checkBackRemove = new eTiling.CustomControls.CustomCheckBox();
            this.splitContainerVert = new eTiling.CustomControls.SplitContainerEx();
            this.pnlView = new eTiling.CustomControls.SplitContainerEx();
            this.pnlViewTop = new System.Windows.Forms.Panel();
            this.pnlFileModeView = new System.Windows.Forms.Panel();
            this.matchingPare = new eTiling.MatchingPare();
            this.pnlCameraModeView = new System.Windows.Forms.Panel();
            this.capturePanel = new MiraTo.Camera.CapturePanel();
            this.pnlPreview = new System.Windows.Forms.Panel();
            this.pnlMultiImage = new System.Windows.Forms.Panel();
            this.multiImageThumbnail = new MiraTo.Imaging.MultiImagePanel();
            this.multiImageStandard = new MiraTo.Imaging.MultiImagePanel();
            this.pnlPreviewControl = new System.Windows.Forms.Panel();
            this.pnlViewRange = new System.Windows.Forms.Panel();
            this.imageZoomControl = new eTiling.ImageZoomControl();
            this.btnDisplayRange = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.pnlLevelCorrection = new System.Windows.Forms.Panel();
            this.btnLevelCorrectionClear = new System.Windows.Forms.Button();
            this.btnLevelCorrectionCancel = new System.Windows.Forms.Button();
            this.chkLevelCorrection = new eTiling.CustomControls.CustomCheckBox();
            this.btnLevelCorrectionSpecify = new System.Windows.Forms.Button();
            this.pnlOperationPanels = new System.Windows.Forms.Panel();
            this.pnlCameraMode = new eTiling.AutoScrollPanel();
            this.pnlCameraModeInn = new System.Windows.Forms.Panel();
            this.checkOverlap = new eTiling.CustomControls.CheckGroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.labelOpacity = new System.Windows.Forms.Label();
            this.trackOverlap = new eTiling.CustomControls.CustomHorizontalTrackBar();
            this.radioOverlapRight = new eTiling.CustomControls.CustomRadioButton();
            this.radioOverlapLeft = new eTiling.CustomControls.CustomRadioButton();
            this.radioOverlapBottom = new eTiling.CustomControls.CustomRadioButton();
            this.radioOverlapTop = new eTiling.CustomControls.CustomRadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelOverlap = new System.Windows.Forms.Label();
            this.numericOverlap = new eTiling.CustomControls.CustomNumericUpDown();
            this.chkMicroscopeControl = new eTiling.CustomControls.CustomCheckBox();
            this.buttonLiveZoomPixel = new System.Windows.Forms.Button();
            this.buttonLiveZoomOut = new System.Windows.Forms.Button();
            this.buttonLiveZoomIn = new System.Windows.Forms.Button();
            this.ultraButtonInputCameraCapture = new System.Windows.Forms.Button();
            this.buttonLiveZoomFit = new System.Windows.Forms.Button();
            this.ultraButtonInputTurn = new System.Windows.Forms.Button();
            this.ultraButtonSaveBackImage = new System.Windows.Forms.Button();
            this.groupCaptureFolder = new System.Windows.Forms.GroupBox();
            this.ultraButtonCaptureClearOne = new System.Windows.Forms.Button();
            this.ultraButtonCaptureClearAll = new System.Windows.Forms.Button();
            this.textCaptureFile = new System.Windows.Forms.TextBox();
            this.ultraButtonFocus = new System.Windows.Forms.Button();
            this.ultraButtonInputFreeze = new System.Windows.Forms.Button();
            this.ultraButtonCameraSetting = new System.Windows.Forms.Button();
            this.ultraButtonInputLive = new System.Windows.Forms.Button();
            this.ultraButtonCameraExport = new System.Windows.Forms.Button();
            this.checkInputModeLive = new eTiling.CustomControls.CustomCheckBox();
            this.timerLiveWideVisionLive = new System.Windows.Forms.Timer(this.components);
            this.mnuMain = new System.Windows.Forms.MenuStrip();
            this.fileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.openFileMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.openFileAutoGridTilingMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.openProjectMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.openProjectAutoMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.openProjectCaptomatorMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.toolStripSeparatorOpen = new System.Windows.Forms.ToolStripSeparator();
            this.saveProjectMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.saveProjectAsMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.saveFileMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.startMenuMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.closeProjectMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.quitMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.editMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.deleteMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.transferSettingMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.viewMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.fileModeMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.liveWideVisionModeMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.cameraModeMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.autoStageModeMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.toolStripSeparatorViewMode = new System.Windows.Forms.ToolStripSeparator();
            this.calibrationToolBarMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.imageOperateToolBarMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.imageTrayMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.matchingMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.scaleStatusMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.scaleSettingMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.languageMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.englishMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.japaneseMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.windowScaleMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.calibrationMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.setCalibrationMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.calibrationManagerMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.helpMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.showHelpMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.aboutMenuItem = new eTiling.CustomControls.CustomToolStripMenuItem();
            this.timerCameraLive = new System.Windows.Forms.Timer(this.components);
            this.saveAutoGridTilingFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.captomatorFolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.mnuTool = new eTiling.CustomControls.CustomToolBar();
            this.cmbCalibrationList = new System.Windows.Forms.ToolStripComboBox();
            this.setCalibrationTool = new System.Windows.Forms.ToolStripMenuItem();
            this.calibrationManagerTool = new System.Windows.Forms.ToolStripMenuItem();
            this.scaleStatusTool = new eTiling.CustomControls.CustomToolStripImageMenuItem();
            this.scaleSettingTool = new System.Windows.Forms.ToolStripMenuItem();
            this.backImageToImageTrayTool = new System.Windows.Forms.ToolStripMenuItem();
            this.backAllImagesToImageTrayTool = new System.Windows.Forms.ToolStripMenuItem();
            this.setToBaseImageTool = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteTool = new System.Windows.Forms.ToolStripMenuItem();
            this.contextImage = new eTiling.CustomControls.CustomContextMenuStrip(this.components);
            this.menuContextBack = new System.Windows.Forms.ToolStripMenuItem();
            this.menuContextBackAll = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuContextBase = new System.Windows.Forms.ToolStripMenuItem();
            this.menuContextLine1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuContextPreview = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuContextDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.contextBG = new eTiling.CustomControls.CustomContextMenuStrip(this.components);
            this.menuBGBackAll = new System.Windows.Forms.ToolStripMenuItem();
            this.contextCamera = new eTiling.CustomControls.CustomContextMenuStrip(this.components);
            this.menuItemDeviceSetting = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSplitDeviceSetting = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemCameraSelect = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCameraControl = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCameraResolution = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCameraBrightness = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemMainProperty = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTipButton = new eTiling.CustomControls.CustomToolTip(this.components);
            this.controlAlignCameraMovingVert = new eTiling.ControlAlignment();
            this.controlAlignCameraMovingHorz = new eTiling.ControlAlignment();
            ((System.ComponentModel.ISupportInitialize)(this.pnlLiveWideVisionMode)).BeginInit();
            this.pnlLiveWideVisionMode.Panel1.SuspendLayout();
            this.pnlLiveWideVisionMode.Panel2.SuspendLayout();
            this.pnlLiveWideVisionMode.SuspendLayout();
            this.autoScrollPnlLiveWideVision.SuspendLayout();
            this.pnlLiveWideVision.SuspendLayout();
            this.groupCamera.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackLiveOpacity)).BeginInit();
            this.autoScrollPnlFocusIndicator.SuspendLayout();
            this.pnlFocusIndicator.SuspendLayout();
            this.checkPixelValue.SuspendLayout();
            this.checkFocusIndicator.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFileMode)).BeginInit();
            this.pnlFileMode.Panel1.SuspendLayout();
            this.pnlFileMode.Panel2.SuspendLayout();
            this.pnlFileMode.SuspendLayout();
            this.autoScrollPnlImageTray.SuspendLayout();
            this.pnlImageTray.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackImageTraySize)).BeginInit();
            this.autoScrollPnlMatching.SuspendLayout();
            this.pnlMatching.SuspendLayout();
            this.groupManualAdjust.SuspendLayout();
            this.checkEnableAjust.SuspendLayout();
            this.groupCorrection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerVert)).BeginInit();
            this.splitContainerVert.Panel1.SuspendLayout();
            this.splitContainerVert.Panel2.SuspendLayout();
            this.splitContainerVert.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlView)).BeginInit();
            this.pnlView.Panel1.SuspendLayout();
            this.pnlView.Panel2.SuspendLayout();
            this.pnlView.SuspendLayout();
            this.pnlViewTop.SuspendLayout();
            this.pnlFileModeView.SuspendLayout();
            this.pnlCameraModeView.SuspendLayout();
            this.pnlPreview.SuspendLayout();
            this.pnlMultiImage.SuspendLayout();
            this.pnlPreviewControl.SuspendLayout();
            this.pnlViewRange.SuspendLayout();
            this.pnlLevelCorrection.SuspendLayout();
            this.pnlOperationPanels.SuspendLayout();
            this.pnlCameraMode.SuspendLayout();
            this.pnlCameraModeInn.SuspendLayout();
            this.checkOverlap.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackOverlap)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericOverlap)).BeginInit();
            this.groupCaptureFolder.SuspendLayout();
            this.mnuMain.SuspendLayout();
            this.mnuTool.SuspendLayout();
            this.contextImage.SuspendLayout();
            this.contextBG.SuspendLayout();
            this.contextCamera.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLiveWideVisionMode
            // 
            this.pnlLiveWideVisionMode.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            resources.ApplyResources(this.pnlLiveWideVisionMode, "pnlLiveWideVisionMode");
            this.pnlLiveWideVisionMode.Name = "pnlLiveWideVisionMode";
            // 
            // pnlLiveWideVisionMode.Panel1
            // 
            this.pnlLiveWideVisionMode.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.pnlLiveWideVisionMode.Panel1.Controls.Add(this.autoScrollPnlLiveWideVision);
            // 
            // pnlLiveWideVisionMode.Panel2
            // 
            this.pnlLiveWideVisionMode.Panel2.Controls.Add(this.autoScrollPnlFocusIndicator);
            // 
            // autoScrollPnlLiveWideVision
            // 
            this.autoScrollPnlLiveWideVision.Controls.Add(this.pnlLiveWideVision);
            resources.ApplyResources(this.autoScrollPnlLiveWideVision, "autoScrollPnlLiveWideVision");
            this.autoScrollPnlLiveWideVision.Name = "autoScrollPnlLiveWideVision";
            // 
            // pnlLiveWideVision
            // 
            this.pnlLiveWideVision.BackColor = System.Drawing.SystemColors.Control;
            this.pnlLiveWideVision.Controls.Add(this.ultraButtonLiveWideVisionClearOne);
            this.pnlLiveWideVision.Controls.Add(this.ultraButtonLiveWideVisionClearAll);
            this.pnlLiveWideVision.Controls.Add(this.buttonLiveWideVisionCapture);
            this.pnlLiveWideVision.Controls.Add(this.buttonStopLiveWideVision);
            this.pnlLiveWideVision.Controls.Add(this.buttonStartLiveWideVision);
            this.pnlLiveWideVision.Controls.Add(this.ultraButtonLiveWideVisionSetting);
            this.pnlLiveWideVision.Controls.Add(this.ultraButtonLiveWideVisionExport);
            this.pnlLiveWideVision.Controls.Add(this.groupCamera);
            resources.ApplyResources(this.pnlLiveWideVision, "pnlLiveWideVision");
            this.pnlLiveWideVision.Name = "pnlLiveWideVision";
            // 
            // ultraButtonLiveWideVisionClearOne
            // 
            resources.ApplyResources(this.ultraButtonLiveWideVisionClearOne, "ultraButtonLiveWideVisionClearOne");
            this.ultraButtonLiveWideVisionClearOne.Name = "ultraButtonLiveWideVisionClearOne";
            this.ultraButtonLiveWideVisionClearOne.Click += new System.EventHandler(this.ultraButtonLiveWideVisionClearOne_Click);
            // 
            // ultraButtonLiveWideVisionClearAll
            // 
            resources.ApplyResources(this.ultraButtonLiveWideVisionClearAll, "ultraButtonLiveWideVisionClearAll");
            this.ultraButtonLiveWideVisionClearAll.Name = "ultraButtonLiveWideVisionClearAll";
            this.ultraButtonLiveWideVisionClearAll.Click += new System.EventHandler(this.ultraButtonLiveWideVisionClearAll_Click);
            // 
            // buttonLiveWideVisionCapture
            // 
            resources.ApplyResources(this.buttonLiveWideVisionCapture, "buttonLiveWideVisionCapture");
            this.buttonLiveWideVisionCapture.Name = "buttonLiveWideVisionCapture";
            this.buttonLiveWideVisionCapture.UseVisualStyleBackColor = true;
            this.buttonLiveWideVisionCapture.Click += new System.EventHandler(this.buttonLiveWideVisionCapture_Click);
            // 
            // buttonStopLiveWideVision
            // 
            resources.ApplyResources(this.buttonStopLiveWideVision, "buttonStopLiveWideVision");
            this.buttonStopLiveWideVision.Name = "buttonStopLiveWideVision";
            this.buttonStopLiveWideVision.UseVisualStyleBackColor = true;
            this.buttonStopLiveWideVision.Click += new System.EventHandler(this.buttonStopLiveWideVision_Click);
            // 
            // buttonStartLiveWideVision
            // 
            resources.ApplyResources(this.buttonStartLiveWideVision, "buttonStartLiveWideVision");
            this.buttonStartLiveWideVision.Name = "buttonStartLiveWideVision";
            this.buttonStartLiveWideVision.UseVisualStyleBackColor = true;
            this.buttonStartLiveWideVision.Click += new System.EventHandler(this.buttonStartLiveWideVision_Click);
            // 
            // ultraButtonLiveWideVisionSetting
            // 
            resources.ApplyResources(this.ultraButtonLiveWideVisionSetting, "ultraButtonLiveWideVisionSetting");
            this.ultraButtonLiveWideVisionSetting.Name = "ultraButtonLiveWideVisionSetting";
            this.ultraButtonLiveWideVisionSetting.Click += new System.EventHandler(this.ultraButtonCameraSetting_Click);
            // 
            // ultraButtonLiveWideVisionExport
            // 
            resources.ApplyResources(this.ultraButtonLiveWideVisionExport, "ultraButtonLiveWideVisionExport");
            this.ultraButtonLiveWideVisionExport.Name = "ultraButtonLiveWideVisionExport";
            this.ultraButtonLiveWideVisionExport.Click += new System.EventHandler(this.ultraButtonExport_Click);
            // 
            // groupCamera
            // 
            this.groupCamera.Controls.Add(this.ultraCheckLiveWideVisionVisible);
            this.groupCamera.Controls.Add(this.labelLiveOpacity2);
            this.groupCamera.Controls.Add(this.labelLiveOpacity1);
            this.groupCamera.Controls.Add(this.labelLiveOpacity);
            this.groupCamera.Controls.Add(this.trackLiveOpacity);
            resources.ApplyResources(this.groupCamera, "groupCamera");
            this.groupCamera.Name = "groupCamera";
            this.groupCamera.TabStop = false;
            // 
            // ultraCheckLiveWideVisionVisible
            // 
            resources.ApplyResources(this.ultraCheckLiveWideVisionVisible, "ultraCheckLiveWideVisionVisible");
            this.ultraCheckLiveWideVisionVisible.Name = "ultraCheckLiveWideVisionVisible";
            this.ultraCheckLiveWideVisionVisible.UseVisualStyleBackColor = true;
            this.ultraCheckLiveWideVisionVisible.CheckedChanged += new System.EventHandler(this.ultraCheckLiveWideVisionVisible_CheckedChanged);
            // 
            // labelLiveOpacity2
            // 
            resources.ApplyResources(this.labelLiveOpacity2, "labelLiveOpacity2");
            this.labelLiveOpacity2.Name = "labelLiveOpacity2";
            // 
            // labelLiveOpacity1
            // 
            resources.ApplyResources(this.labelLiveOpacity1, "labelLiveOpacity1");
            this.labelLiveOpacity1.Name = "labelLiveOpacity1";
            // 
            // labelLiveOpacity
            // 
            resources.ApplyResources(this.labelLiveOpacity, "labelLiveOpacity");
            this.labelLiveOpacity.Name = "labelLiveOpacity";
            // 
            // trackLiveOpacity
            // 
            resources.ApplyResources(this.trackLiveOpacity, "trackLiveOpacity");
            this.trackLiveOpacity.Maximum = 100;
            this.trackLiveOpacity.Minimum = 10;
            this.trackLiveOpacity.Name = "trackLiveOpacity";
            this.trackLiveOpacity.TickFrequency = 5;
            this.trackLiveOpacity.Value = 50;
            this.trackLiveOpacity.ValueChanged += new System.EventHandler(this.trackLiveOpacity_ValueChanged);
            // 
            // autoScrollPnlFocusIndicator
            // 
            this.autoScrollPnlFocusIndicator.Controls.Add(this.pnlFocusIndicator);
            resources.ApplyResources(this.autoScrollPnlFocusIndicator, "autoScrollPnlFocusIndicator");
            this.autoScrollPnlFocusIndicator.Name = "autoScrollPnlFocusIndicator";
            // 
            // pnlFocusIndicator
            // 
            this.pnlFocusIndicator.Controls.Add(this.ultraButtonSetIndicatorRect);
            this.pnlFocusIndicator.Controls.Add(this.checkPixelValue);
            this.pnlFocusIndicator.Controls.Add(this.checkFocusIndicator);
            resources.ApplyResources(this.pnlFocusIndicator, "pnlFocusIndicator");
            this.pnlFocusIndicator.Name = "pnlFocusIndicator";
            // 
            // ultraButtonSetIndicatorRect
            // 
            resources.ApplyResources(this.ultraButtonSetIndicatorRect, "ultraButtonSetIndicatorRect");
            this.ultraButtonSetIndicatorRect.Name = "ultraButtonSetIndicatorRect";
            this.ultraButtonSetIndicatorRect.Click += new System.EventHandler(this.ultraButtonSetIndicatorRect_Click);
            // 
            // checkPixelValue
            // 
            this.checkPixelValue.CheckBoxAutoSize = false;
            resources.ApplyResources(this.checkPixelValue, "checkPixelValue");
            this.checkPixelValue.Checked = false;
            this.checkPixelValue.Controls.Add(this.labelPixelValue3);
            this.checkPixelValue.Controls.Add(this.labelPixelValue2);
            this.checkPixelValue.Controls.Add(this.labelPixelValue1);
            this.checkPixelValue.Controls.Add(this.textPixelValue3);
            this.checkPixelValue.Controls.Add(this.textPixelValue2);
            this.checkPixelValue.Controls.Add(this.textPixelValue1);
            this.checkPixelValue.Controls.Add(this.radioPixelValueRGB);
            this.checkPixelValue.Controls.Add(this.radioPixelValueHLS);
            this.checkPixelValue.Name = "checkPixelValue";
            this.checkPixelValue.TabStop = false;
            // 
            // labelPixelValue3
            // 
            resources.ApplyResources(this.labelPixelValue3, "labelPixelValue3");
            this.labelPixelValue3.Name = "labelPixelValue3";
            // 
            // labelPixelValue2
            // 
            resources.ApplyResources(this.labelPixelValue2, "labelPixelValue2");
            this.labelPixelValue2.Name = "labelPixelValue2";
            // 
            // labelPixelValue1
            // 
            resources.ApplyResources(this.labelPixelValue1, "labelPixelValue1");
            this.labelPixelValue1.Name = "labelPixelValue1";
            // 
            // textPixelValue3
            // 
            this.textPixelValue3.BackColor = System.Drawing.SystemColors.HighlightText;
            resources.ApplyResources(this.textPixelValue3, "textPixelValue3");
            this.textPixelValue3.Name = "textPixelValue3";
            // 
            // textPixelValue2
            // 
            this.textPixelValue2.BackColor = System.Drawing.SystemColors.HighlightText;
            resources.ApplyResources(this.textPixelValue2, "textPixelValue2");
            this.textPixelValue2.Name = "textPixelValue2";
            // 
            // textPixelValue1
            // 
            this.textPixelValue1.BackColor = System.Drawing.SystemColors.HighlightText;
            resources.ApplyResources(this.textPixelValue1, "textPixelValue1");
            this.textPixelValue1.Name = "textPixelValue1";
            // 
            // radioPixelValueRGB
            // 
            resources.ApplyResources(this.radioPixelValueRGB, "radioPixelValueRGB");
            this.radioPixelValueRGB.Name = "radioPixelValueRGB";
            this.radioPixelValueRGB.CheckedChanged += new System.EventHandler(this.radioPixelValue_CheckedChanged);
            // 
            // radioPixelValueHLS
            // 
            this.radioPixelValueHLS.Checked = true;
            resources.ApplyResources(this.radioPixelValueHLS, "radioPixelValueHLS");
            this.radioPixelValueHLS.Name = "radioPixelValueHLS";
            this.radioPixelValueHLS.TabStop = true;
            this.radioPixelValueHLS.CheckedChanged += new System.EventHandler(this.radioPixelValue_CheckedChanged);
            // 
            // checkFocusIndicator
            // 
            this.checkFocusIndicator.CheckBoxAutoSize = false;
            resources.ApplyResources(this.checkFocusIndicator, "checkFocusIndicator");
            this.checkFocusIndicator.Checked = false;
            this.checkFocusIndicator.Controls.Add(this.ultraProgressFocus);
            this.checkFocusIndicator.Controls.Add(this.textMaxFocus);
            this.checkFocusIndicator.Controls.Add(this.textFocus);
            this.checkFocusIndicator.Controls.Add(this.labelFocus);
            this.checkFocusIndicator.Controls.Add(this.ultraButtonFocusReset);
            this.checkFocusIndicator.Controls.Add(this.labelMaxFocus);
            this.checkFocusIndicator.Name = "checkFocusIndicator";
            this.checkFocusIndicator.TabStop = false;
            // 
            // ultraProgressFocus
            // 
            resources.ApplyResources(this.ultraProgressFocus, "ultraProgressFocus");
            this.ultraProgressFocus.DisplayValueText = false;
            this.ultraProgressFocus.Name = "ultraProgressFocus";
            // 
            // textMaxFocus
            // 
            this.textMaxFocus.BackColor = System.Drawing.SystemColors.HighlightText;
            resources.ApplyResources(this.textMaxFocus, "textMaxFocus");
            this.textMaxFocus.Name = "textMaxFocus";
            this.textMaxFocus.ReadOnly = true;
            // 
            // textFocus
            // 
            this.textFocus.BackColor = System.Drawing.SystemColors.HighlightText;
            resources.ApplyResources(this.textFocus, "textFocus");
            this.textFocus.Name = "textFocus";
            this.textFocus.ReadOnly = true;
            // 
            // labelFocus
            // 
            this.labelFocus.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelFocus, "labelFocus");
            this.labelFocus.Name = "labelFocus";
            // 
            // ultraButtonFocusReset
            // 
            resources.ApplyResources(this.ultraButtonFocusReset, "ultraButtonFocusReset");
            this.ultraButtonFocusReset.Name = "ultraButtonFocusReset";
            this.ultraButtonFocusReset.Click += new System.EventHandler(this.ultraButtonFocusReset_Click);
            // 
            // labelMaxFocus
            // 
            this.labelMaxFocus.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelMaxFocus, "labelMaxFocus");
            this.labelMaxFocus.Name = "labelMaxFocus";
            // 
            // pnlFileMode
            // 
            this.pnlFileMode.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            resources.ApplyResources(this.pnlFileMode, "pnlFileMode");
            this.pnlFileMode.Name = "pnlFileMode";
            // 
            // pnlFileMode.Panel1
            // 
            this.pnlFileMode.Panel1.Controls.Add(this.autoScrollPnlImageTray);
            // 
            // pnlFileMode.Panel2
            // 
            this.pnlFileMode.Panel2.Controls.Add(this.autoScrollPnlMatching);
            // 
            // autoScrollPnlImageTray
            // 
            this.autoScrollPnlImageTray.Controls.Add(this.pnlImageTray);
            resources.ApplyResources(this.autoScrollPnlImageTray, "autoScrollPnlImageTray");
            this.autoScrollPnlImageTray.Name = "autoScrollPnlImageTray";
            // 
            // pnlImageTray
            // 
            this.pnlImageTray.BackColor = System.Drawing.SystemColors.Control;
            this.pnlImageTray.Controls.Add(this.ultraButtonExport);
            this.pnlImageTray.Controls.Add(this.ultraButtonTilingProperty);
            this.pnlImageTray.Controls.Add(this.ultraButtonDoStep);
            this.pnlImageTray.Controls.Add(this.ultraButtonDoAll);
            this.pnlImageTray.Controls.Add(this.ultraButtonFile);
            this.pnlImageTray.Controls.Add(this.imageTray);
            this.pnlImageTray.Controls.Add(this.trackImageTraySize);
            resources.ApplyResources(this.pnlImageTray, "pnlImageTray");
            this.pnlImageTray.Name = "pnlImageTray";
            // 
            // ultraButtonExport
            // 
            resources.ApplyResources(this.ultraButtonExport, "ultraButtonExport");
            this.ultraButtonExport.Name = "ultraButtonExport";
            this.toolTipButton.SetToolTip(this.ultraButtonExport, resources.GetString("ultraButtonExport.ToolTip"));
            this.ultraButtonExport.Click += new System.EventHandler(this.ultraButtonExport_Click);
            // 
            // ultraButtonTilingProperty
            // 
            resources.ApplyResources(this.ultraButtonTilingProperty, "ultraButtonTilingProperty");
            this.ultraButtonTilingProperty.Name = "ultraButtonTilingProperty";
            this.ultraButtonTilingProperty.Click += new System.EventHandler(this.ultraButtonMatchingProperty_Click);
            // 
            // ultraButtonDoStep
            // 
            resources.ApplyResources(this.ultraButtonDoStep, "ultraButtonDoStep");
            this.ultraButtonDoStep.Name = "ultraButtonDoStep";
            this.ultraButtonDoStep.Click += new System.EventHandler(this.ultraButtonDoStep_Click);
            // 
            // ultraButtonDoAll
            // 
            resources.ApplyResources(this.ultraButtonDoAll, "ultraButtonDoAll");
            this.ultraButtonDoAll.Name = "ultraButtonDoAll";
            this.ultraButtonDoAll.Click += new System.EventHandler(this.ultraButtonDoAll_Click);
            // 
            // ultraButtonFile
            // 
            resources.ApplyResources(this.ultraButtonFile, "ultraButtonFile");
            this.ultraButtonFile.Name = "ultraButtonFile";
            this.toolTipButton.SetToolTip(this.ultraButtonFile, resources.GetString("ultraButtonFile.ToolTip"));
            this.ultraButtonFile.Click += new System.EventHandler(this.ultraButtonFile_Click);
            // 
            // imageTray
            // 
            this.imageTray.AllowDrop = true;
            resources.ApplyResources(this.imageTray, "imageTray");
            this.imageTray.BorderColor = System.Drawing.Color.SteelBlue;
            this.imageTray.MultiSelect = true;
            this.imageTray.Name = "imageTray";
            this.imageTray.ThumbnailSize = 64;
            this.imageTray.OnSelectImage += new System.EventHandler<System.Windows.Forms.MouseEventArgs>(this.imageTray_OnSelectImage);
            // 
            // trackImageTraySize
            // 
            resources.ApplyResources(this.trackImageTraySize, "trackImageTraySize");
            this.trackImageTraySize.Maximum = 512;
            this.trackImageTraySize.Minimum = ResampledSizeMin;
            this.trackImageTraySize.Name = "trackImageTraySize";
            this.trackImageTraySize.TickFrequency = ResampledSizeMin;
            this.trackImageTraySize.Value = 128;
            this.trackImageTraySize.Scroll += new System.EventHandler(this.trackImageTraySize_Scroll);
            this.trackImageTraySize.ValueChanged += new System.EventHandler(this.trackImageTraySize_Scroll);
            // 
            // autoScrollPnlMatching
            // 
            this.autoScrollPnlMatching.Controls.Add(this.pnlMatching);
            resources.ApplyResources(this.autoScrollPnlMatching, "autoScrollPnlMatching");
            this.autoScrollPnlMatching.Name = "autoScrollPnlMatching";
            // 
            // pnlMatching
            // 
            this.pnlMatching.Controls.Add(this.groupManualAdjust);
            this.pnlMatching.Controls.Add(this.checkEnableAjust);
            this.pnlMatching.Controls.Add(this.groupCorrection);
            resources.ApplyResources(this.pnlMatching, "pnlMatching");
            this.pnlMatching.Name = "pnlMatching";
            // 
            // groupManualAdjust
            // 
            this.groupManualAdjust.Controls.Add(this.ultraButtonPointMatching);
            resources.ApplyResources(this.groupManualAdjust, "groupManualAdjust");
            this.groupManualAdjust.Name = "groupManualAdjust";
            this.groupManualAdjust.TabStop = false;
            // 
            // ultraButtonPointMatching
            // 
            resources.ApplyResources(this.ultraButtonPointMatching, "ultraButtonPointMatching");
            this.ultraButtonPointMatching.Name = "ultraButtonPointMatching";
            this.ultraButtonPointMatching.Click += new System.EventHandler(this.ultraButtonPointMatching_Click);
            // 
            // checkEnableAjust
            // 
            this.checkEnableAjust.CheckBoxAutoSize = false;
            resources.ApplyResources(this.checkEnableAjust, "checkEnableAjust");
            this.checkEnableAjust.Checked = false;
            this.checkEnableAjust.Controls.Add(this.checkSnap);
            this.checkEnableAjust.Controls.Add(this.ultraButtonReConstract);
            this.checkEnableAjust.Name = "checkEnableAjust";
            this.checkEnableAjust.TabStop = false;
            this.checkEnableAjust.CheckedChanged += new System.EventHandler(this.checkEnableAjust_CheckedChanged);
            // 
            // checkSnap
            // 
            this.checkSnap.Checked = true;
            this.checkSnap.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkSnap, "checkSnap");
            this.checkSnap.Name = "checkSnap";
            // 
            // ultraButtonReConstract
            // 
            resources.ApplyResources(this.ultraButtonReConstract, "ultraButtonReConstract");
            this.ultraButtonReConstract.Name = "ultraButtonReConstract";
            this.ultraButtonReConstract.Click += new System.EventHandler(this.ultraButtonReConstract_Click);
            // 
            // groupCorrection
            // 
            this.groupCorrection.Controls.Add(this.ultraButtonShedingProperty);
            this.groupCorrection.Controls.Add(this.checkBackRemove);
            resources.ApplyResources(this.groupCorrection, "groupCorrection");
            this.groupCorrection.Name = "groupCorrection";
            this.groupCorrection.TabStop = false;
            // 
            // ultraButtonShedingProperty
            // 
            resources.ApplyResources(this.ultraButtonShedingProperty, "ultraButtonShedingProperty");
            this.ultraButtonShedingProperty.Name = "ultraButtonShedingProperty";
            this.ultraButtonShedingProperty.Click += new System.EventHandler(this.ultraButtonShedingProperty_Click);
            // 
            // checkBackRemove
            // 
            resources.ApplyResources(this.checkBackRemove, "checkBackRemove");
            this.checkBackRemove.Name = "checkBackRemove";
            this.checkBackRemove.CheckedChanged += new System.EventHandler(this.checkBackRemove_CheckedChanged);
            // 
            // splitContainerVert
            // 
            resources.ApplyResources(this.splitContainerVert, "splitContainerVert");
            this.splitContainerVert.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerVert.Name = "splitContainerVert";
            // 
            // splitContainerVert.Panel1
            // 
            this.splitContainerVert.Panel1.Controls.Add(this.pnlView);
            // 
            // splitContainerVert.Panel2
            // 
            this.splitContainerVert.Panel2.Controls.Add(this.pnlOperationPanels);
            // 
            // pnlView
            // 
            resources.ApplyResources(this.pnlView, "pnlView");
            this.pnlView.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.pnlView.Name = "pnlView";
            // 
            // pnlView.Panel1
            // 
            this.pnlView.Panel1.Controls.Add(this.pnlViewTop);
            // 
            // pnlView.Panel2
            // 
            this.pnlView.Panel2.Controls.Add(this.pnlPreview);
            // 
            // pnlViewTop
            // 
            resources.ApplyResources(this.pnlViewTop, "pnlViewTop");
            this.pnlViewTop.Controls.Add(this.pnlFileModeView);
            this.pnlViewTop.Controls.Add(this.pnlCameraModeView);
            this.pnlViewTop.Name = "pnlViewTop";
            // 
            // pnlFileModeView
            // 
            this.pnlFileModeView.BackColor = System.Drawing.SystemColors.Control;
            this.pnlFileModeView.Controls.Add(this.matchingPare);
            resources.ApplyResources(this.pnlFileModeView, "pnlFileModeView");
            this.pnlFileModeView.Name = "pnlFileModeView";
            // 
            // matchingPare
            // 
            this.matchingPare.DetailMatchingPoint = new System.Drawing.Point(0, 0);
            resources.ApplyResources(this.matchingPare, "matchingPare");
            this.matchingPare.Name = "matchingPare";
            this.matchingPare.PreviousImage = null;
            this.matchingPare.PreviousOverlap = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.matchingPare.RecentImage = null;
            this.matchingPare.RecentOverlap = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.matchingPare.VisibleOverlay = true;
            // 
            // pnlCameraModeView
            // 
            this.pnlCameraModeView.BackColor = System.Drawing.SystemColors.Control;
            this.pnlCameraModeView.Controls.Add(this.capturePanel);
            resources.ApplyResources(this.pnlCameraModeView, "pnlCameraModeView");
            this.pnlCameraModeView.Name = "pnlCameraModeView";
            // 
            // capturePanel
            // 
            resources.ApplyResources(this.capturePanel, "capturePanel");
            this.capturePanel.AutoZoom = ZoomMode.None;
            this.capturePanel.BackColor = System.Drawing.SystemColors.ControlDark;
            this.capturePanel.FrameColor = System.Drawing.Color.Red;
            this.capturePanel.Name = "capturePanel";
            this.capturePanel.OverlapRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.capturePanel.OverlayOffset = new System.Drawing.Point(0, 0);
            this.capturePanel.ROI = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.capturePanel.RoiColor = System.Drawing.Color.Orange;
            this.capturePanel.RoiWidth = 0;
            this.capturePanel.ScaleAppear = null;
            this.capturePanel.SourceImageCalibration = 1;
            this.capturePanel.Transparent = 128;
            this.capturePanel.VisibleFrame = false;
            this.capturePanel.VisibleOverlap = true;
            this.capturePanel.VisibleScale = false;
            this.capturePanel.Zoom = 1;
            // 
            // pnlPreview
            // 
            this.pnlPreview.Controls.Add(this.pnlMultiImage);
            this.pnlPreview.Controls.Add(this.pnlPreviewControl);
            resources.ApplyResources(this.pnlPreview, "pnlPreview");
            this.pnlPreview.Name = "pnlPreview";
            // 
            // pnlMultiImage
            // 
            resources.ApplyResources(this.pnlMultiImage, "pnlMultiImage");
            this.pnlMultiImage.Controls.Add(this.multiImageThumbnail);
            this.pnlMultiImage.Controls.Add(this.multiImageStandard);
            this.pnlMultiImage.Name = "pnlMultiImage";
            // 
            // multiImageThumbnail
            // 
            this.multiImageThumbnail.AllowDrop = true;
            resources.ApplyResources(this.multiImageThumbnail, "multiImageThumbnail");
            this.multiImageThumbnail.AutoZoom = false;
            this.multiImageThumbnail.BaseColor = System.Drawing.Color.LightGreen;
            this.multiImageThumbnail.BaseImageIndex = -1;
            this.multiImageThumbnail.DrawGroupGuide = true;
            this.multiImageThumbnail.EnableMouseMove = false;
            this.multiImageThumbnail.EnableMouseUp = true;
            this.multiImageThumbnail.FloatingColor = System.Drawing.Color.Red;
            this.multiImageThumbnail.FloatingImageIndex = -1;
            this.multiImageThumbnail.FrameSize = new System.Drawing.Size(660, 384);
            this.multiImageThumbnail.ImagesVisible = true;
            this.multiImageThumbnail.IsDragged = false;
            this.multiImageThumbnail.LastSelectedIndex = -1;
            this.multiImageThumbnail.Name = "multiImageThumbnail";
            this.multiImageThumbnail.ScrollPosition = new System.Drawing.Point(0, 0);
            this.multiImageThumbnail.SourceImageCalibration = 1;
            this.multiImageThumbnail.TabStop = false;
            this.multiImageThumbnail.TransparentOverlap = false;
            this.multiImageThumbnail.VisibleBaseFrame = true;
            this.multiImageThumbnail.VisibleFloatingFrame = true;
            this.multiImageThumbnail.VisibleRoi = true;
            this.multiImageThumbnail.VisibleScale = false;
            this.multiImageThumbnail.Zoom = 1;
            this.multiImageThumbnail.OnImageMouseUp += new System.EventHandler(this.multiImageThumbnail_OnImageMouseUp);
            this.multiImageThumbnail.OnImageMouseDown += new System.EventHandler(this.thumbImage_OnImageMouseDown);
            this.multiImageThumbnail.MouseDown += new System.Windows.Forms.MouseEventHandler(this.multiImage_MouseDown);
            this.multiImageThumbnail.MouseMove += new System.Windows.Forms.MouseEventHandler(this.multiImage_MouseMove);
            this.multiImageThumbnail.MouseUp += new System.Windows.Forms.MouseEventHandler(this.multiImage_MouseUp);
            this.multiImageThumbnail.OnImageCursorKeyPress += new System.EventHandler(this.multiImageThumbnail_OnImageCursorKeyPress);
            this.multiImageThumbnail.DragDrop += new System.Windows.Forms.DragEventHandler(this.multiImage_DragDrop);
            this.multiImageThumbnail.DragEnter += new System.Windows.Forms.DragEventHandler(this.multiImage_DragEnter);
            this.multiImageThumbnail.DragOver += new System.Windows.Forms.DragEventHandler(this.multiImage_DragOver);
            this.multiImageThumbnail.DragLeave += new System.EventHandler(this.multiImage_DragLeave);
            // 
            // multiImageStandard
            // 
            this.multiImageStandard.AllowDrop = true;
            resources.ApplyResources(this.multiImageStandard, "multiImageStandard");
            this.multiImageStandard.AutoZoom = false;
            this.multiImageStandard.BaseColor = System.Drawing.Color.LightGreen;
            this.multiImageStandard.BaseImageIndex = -1;
            this.multiImageStandard.DrawGroupGuide = true;
            this.multiImageStandard.EnableMouseMove = false;
            this.multiImageStandard.EnableMouseUp = true;
            this.multiImageStandard.FloatingColor = System.Drawing.Color.Red;
            this.multiImageStandard.FloatingImageIndex = -1;
            this.multiImageStandard.FrameSize = new System.Drawing.Size(660, 384);
            this.multiImageStandard.ImagesVisible = true;
            this.multiImageStandard.IsDragged = false;
            this.multiImageStandard.LastSelectedIndex = -1;
            this.multiImageStandard.Name = "multiImageStandard";
            this.multiImageStandard.ScrollPosition = new System.Drawing.Point(0, 0);
            this.multiImageStandard.SourceImageCalibration = 1;
            this.multiImageStandard.TabStop = false;
            this.multiImageStandard.TransparentOverlap = false;
            this.multiImageStandard.VisibleBaseFrame = true;
            this.multiImageStandard.VisibleFloatingFrame = true;
            this.multiImageStandard.VisibleRoi = true;
            this.multiImageStandard.VisibleScale = false;
            this.multiImageStandard.Zoom = 1;
            this.multiImageStandard.OnImageMouseUp += new System.EventHandler(this.multiImageStandard_OnImageMouseUp);
            this.multiImageStandard.OnImageMouseDown += new System.EventHandler(this.multiImageStandard_OnImageMouseDown);
            this.multiImageStandard.MouseDown += new System.Windows.Forms.MouseEventHandler(this.multiImage_MouseDown);
            this.multiImageStandard.MouseMove += new System.Windows.Forms.MouseEventHandler(this.multiImage_MouseMove);
            this.multiImageStandard.MouseUp += new System.Windows.Forms.MouseEventHandler(this.multiImage_MouseUp);
            this.multiImageStandard.OnImageCursorKeyPress += new System.EventHandler(this.multiImageStandard_OnImageCursorKeyPress);
            this.multiImageStandard.DragDrop += new System.Windows.Forms.DragEventHandler(this.multiImage_DragDrop);
            this.multiImageStandard.DragEnter += new System.Windows.Forms.DragEventHandler(this.multiImage_DragEnter);
            this.multiImageStandard.DragOver += new System.Windows.Forms.DragEventHandler(this.multiImage_DragOver);
            this.multiImageStandard.DragLeave += new System.EventHandler(this.multiImage_DragLeave);
            // 
            // pnlPreviewControl
            // 
            resources.ApplyResources(this.pnlPreviewControl, "pnlPreviewControl");
            this.pnlPreviewControl.Controls.Add(this.pnlViewRange);
            this.pnlPreviewControl.Controls.Add(this.pnlLevelCorrection);
            this.pnlPreviewControl.Name = "pnlPreviewControl";
            // 
            // pnlViewRange
            // 
            this.pnlViewRange.Controls.Add(this.imageZoomControl);
            this.pnlViewRange.Controls.Add(this.btnDisplayRange);
            this.pnlViewRange.Controls.Add(this.btnExit);
            resources.ApplyResources(this.pnlViewRange, "pnlViewRange");
            this.pnlViewRange.Name = "pnlViewRange";
            // 
            // imageZoomControl
            // 
            resources.ApplyResources(this.imageZoomControl, "imageZoomControl");
            this.imageZoomControl.Name = "imageZoomControl";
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
            // pnlLevelCorrection
            // 
            this.pnlLevelCorrection.Controls.Add(this.btnLevelCorrectionClear);
            this.pnlLevelCorrection.Controls.Add(this.btnLevelCorrectionCancel);
            this.pnlLevelCorrection.Controls.Add(this.chkLevelCorrection);
            this.pnlLevelCorrection.Controls.Add(this.btnLevelCorrectionSpecify);
            resources.ApplyResources(this.pnlLevelCorrection, "pnlLevelCorrection");
            this.pnlLevelCorrection.Name = "pnlLevelCorrection";
            // 
            // btnLevelCorrectionClear
            // 
            resources.ApplyResources(this.btnLevelCorrectionClear, "btnLevelCorrectionClear");
            this.btnLevelCorrectionClear.Name = "btnLevelCorrectionClear";
            this.btnLevelCorrectionClear.UseVisualStyleBackColor = true;
            this.btnLevelCorrectionClear.Click += new System.EventHandler(this.btnLevelCorrectionClear_Click);
            // 
            // btnLevelCorrectionCancel
            // 
            resources.ApplyResources(this.btnLevelCorrectionCancel, "btnLevelCorrectionCancel");
            this.btnLevelCorrectionCancel.Name = "btnLevelCorrectionCancel";
            this.btnLevelCorrectionCancel.UseVisualStyleBackColor = true;
            this.btnLevelCorrectionCancel.Click += new System.EventHandler(this.btnLevelCorrectionCancel_Click);
            // 
            // chkLevelCorrection
            // 
            resources.ApplyResources(this.chkLevelCorrection, "chkLevelCorrection");
            this.chkLevelCorrection.Name = "chkLevelCorrection";
            this.chkLevelCorrection.UseVisualStyleBackColor = true;
            this.chkLevelCorrection.CheckedChanged += new System.EventHandler(this.chkLevelCorrection_CheckedChanged);
            // 
            // btnLevelCorrectionSpecify
            // 
            resources.ApplyResources(this.btnLevelCorrectionSpecify, "btnLevelCorrectionSpecify");
            this.btnLevelCorrectionSpecify.Name = "btnLevelCorrectionSpecify";
            this.btnLevelCorrectionSpecify.UseVisualStyleBackColor = true;
            this.btnLevelCorrectionSpecify.Click += new System.EventHandler(this.btnLevelCorrectionSpecify_Click);
            // 
            // pnlOperationPanels
            // 
            this.pnlOperationPanels.Controls.Add(this.pnlLiveWideVisionMode);
            this.pnlOperationPanels.Controls.Add(this.pnlFileMode);
            this.pnlOperationPanels.Controls.Add(this.pnlCameraMode);
            resources.ApplyResources(this.pnlOperationPanels, "pnlOperationPanels");
            this.pnlOperationPanels.Name = "pnlOperationPanels";
            // 
            // pnlCameraMode
            // 
            this.pnlCameraMode.Controls.Add(this.pnlCameraModeInn);
            resources.ApplyResources(this.pnlCameraMode, "pnlCameraMode");
            this.pnlCameraMode.Name = "pnlCameraMode";
            // 
            // pnlCameraModeInn
            // 
            this.pnlCameraModeInn.BackColor = System.Drawing.SystemColors.Control;
            this.pnlCameraModeInn.Controls.Add(this.checkOverlap);
            this.pnlCameraModeInn.Controls.Add(this.chkMicroscopeControl);
            this.pnlCameraModeInn.Controls.Add(this.buttonLiveZoomPixel);
            this.pnlCameraModeInn.Controls.Add(this.buttonLiveZoomOut);
            this.pnlCameraModeInn.Controls.Add(this.buttonLiveZoomIn);
            this.pnlCameraModeInn.Controls.Add(this.ultraButtonInputCameraCapture);
            this.pnlCameraModeInn.Controls.Add(this.buttonLiveZoomFit);
            this.pnlCameraModeInn.Controls.Add(this.ultraButtonInputTurn);
            this.pnlCameraModeInn.Controls.Add(this.ultraButtonSaveBackImage);
            this.pnlCameraModeInn.Controls.Add(this.groupCaptureFolder);
            this.pnlCameraModeInn.Controls.Add(this.ultraButtonFocus);
            this.pnlCameraModeInn.Controls.Add(this.ultraButtonInputFreeze);
            this.pnlCameraModeInn.Controls.Add(this.ultraButtonCameraSetting);
            this.pnlCameraModeInn.Controls.Add(this.ultraButtonInputLive);
            this.pnlCameraModeInn.Controls.Add(this.ultraButtonCameraExport);
            this.pnlCameraModeInn.Controls.Add(this.checkInputModeLive);
            resources.ApplyResources(this.pnlCameraModeInn, "pnlCameraModeInn");
            this.pnlCameraModeInn.Name = "pnlCameraModeInn";
            // 
            // checkOverlap
            // 
            this.checkOverlap.CheckBoxAutoSize = false;
            resources.ApplyResources(this.checkOverlap, "checkOverlap");
            this.checkOverlap.Checked = false;
            this.checkOverlap.Controls.Add(this.label1);
            this.checkOverlap.Controls.Add(this.labelOpacity);
            this.checkOverlap.Controls.Add(this.trackOverlap);
            this.checkOverlap.Controls.Add(this.radioOverlapRight);
            this.checkOverlap.Controls.Add(this.radioOverlapLeft);
            this.checkOverlap.Controls.Add(this.radioOverlapBottom);
            this.checkOverlap.Controls.Add(this.radioOverlapTop);
            this.checkOverlap.Controls.Add(this.panel1);
            this.checkOverlap.Controls.Add(this.labelOverlap);
            this.checkOverlap.Controls.Add(this.numericOverlap);
            this.checkOverlap.Name = "checkOverlap";
            this.checkOverlap.TabStop = false;
            this.checkOverlap.CheckedChanged += new System.EventHandler(this.checkOverlap_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelOpacity
            // 
            resources.ApplyResources(this.labelOpacity, "labelOpacity");
            this.labelOpacity.Name = "labelOpacity";
            // 
            // trackOverlap
            // 
            resources.ApplyResources(this.trackOverlap, "trackOverlap");
            this.trackOverlap.Maximum = 255;
            this.trackOverlap.Name = "trackOverlap";
            this.trackOverlap.TickFrequency = 10;
            this.trackOverlap.Value = 178;
            this.trackOverlap.ValueChanged += new System.EventHandler(this.trackOverlap_ValueChanged);
            // 
            // radioOverlapRight
            // 
            resources.ApplyResources(this.radioOverlapRight, "radioOverlapRight");
            this.radioOverlapRight.Name = "radioOverlapRight";
            this.radioOverlapRight.MouseDown += new System.Windows.Forms.MouseEventHandler(this.radioOverlapRight_MouseDown);
            // 
            // radioOverlapLeft
            // 
            this.radioOverlapLeft.Checked = true;
            resources.ApplyResources(this.radioOverlapLeft, "radioOverlapLeft");
            this.radioOverlapLeft.Name = "radioOverlapLeft";
            this.radioOverlapLeft.TabStop = true;
            this.radioOverlapLeft.MouseDown += new System.Windows.Forms.MouseEventHandler(this.radioOverlapLeft_MouseDown);
            // 
            // radioOverlapBottom
            // 
            resources.ApplyResources(this.radioOverlapBottom, "radioOverlapBottom");
            this.radioOverlapBottom.Name = "radioOverlapBottom";
            this.radioOverlapBottom.MouseDown += new System.Windows.Forms.MouseEventHandler(this.radioOverlapBottom_MouseDown);
            // 
            // radioOverlapTop
            // 
            resources.ApplyResources(this.radioOverlapTop, "radioOverlapTop");
            this.radioOverlapTop.Name = "radioOverlapTop";
            this.radioOverlapTop.MouseDown += new System.Windows.Forms.MouseEventHandler(this.radioOverlapTop_MouseDown);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // labelOverlap
            // 
            resources.ApplyResources(this.labelOverlap, "labelOverlap");
            this.labelOverlap.Name = "labelOverlap";
            // 
            // numericOverlap
            // 
            resources.ApplyResources(this.numericOverlap, "numericOverlap");
            this.numericOverlap.Name = "numericOverlap";
            this.numericOverlap.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.numericOverlap.ValueChanged += new System.EventHandler(this.numericOverlap_ValueChanged);
            // 
            // chkMicroscopeControl
            // 
            resources.ApplyResources(this.chkMicroscopeControl, "chkMicroscopeControl");
            this.chkMicroscopeControl.Name = "chkMicroscopeControl";
            this.chkMicroscopeControl.UseVisualStyleBackColor = true;
            this.chkMicroscopeControl.CheckedChanged += new System.EventHandler(this.chkMicroscopeControl_CheckedChanged);
            // 
            // buttonLiveZoomPixel
            // 
            resources.ApplyResources(this.buttonLiveZoomPixel, "buttonLiveZoomPixel");
            this.buttonLiveZoomPixel.Name = "buttonLiveZoomPixel";
            this.toolTipButton.SetToolTip(this.buttonLiveZoomPixel, resources.GetString("buttonLiveZoomPixel.ToolTip"));
            this.buttonLiveZoomPixel.UseVisualStyleBackColor = true;
            this.buttonLiveZoomPixel.Click += new System.EventHandler(this.buttonLiveZoomPixel_Click);
            // 
            // buttonLiveZoomOut
            // 
            resources.ApplyResources(this.buttonLiveZoomOut, "buttonLiveZoomOut");
            this.buttonLiveZoomOut.Name = "buttonLiveZoomOut";
            this.toolTipButton.SetToolTip(this.buttonLiveZoomOut, resources.GetString("buttonLiveZoomOut.ToolTip"));
            this.buttonLiveZoomOut.UseVisualStyleBackColor = true;
            this.buttonLiveZoomOut.Click += new System.EventHandler(this.buttonLiveZoomOut_Click);
            // 
            // buttonLiveZoomIn
            // 
            resources.ApplyResources(this.buttonLiveZoomIn, "buttonLiveZoomIn");
            this.buttonLiveZoomIn.Name = "buttonLiveZoomIn";
            this.toolTipButton.SetToolTip(this.buttonLiveZoomIn, resources.GetString("buttonLiveZoomIn.ToolTip"));
            this.buttonLiveZoomIn.UseVisualStyleBackColor = true;
            this.buttonLiveZoomIn.Click += new System.EventHandler(this.buttonLiveZoomIn_Click);
            // 
            // ultraButtonInputCameraCapture
            // 
            resources.ApplyResources(this.ultraButtonInputCameraCapture, "ultraButtonInputCameraCapture");
            this.ultraButtonInputCameraCapture.Name = "ultraButtonInputCameraCapture";
            this.toolTipButton.SetToolTip(this.ultraButtonInputCameraCapture, resources.GetString("ultraButtonInputCameraCapture.ToolTip"));
            this.ultraButtonInputCameraCapture.Click += new System.EventHandler(this.ultraButtonInputCameraCapture_Click);
            // 
            // buttonLiveZoomFit
            // 
            resources.ApplyResources(this.buttonLiveZoomFit, "buttonLiveZoomFit");
            this.buttonLiveZoomFit.Name = "buttonLiveZoomFit";
            this.toolTipButton.SetToolTip(this.buttonLiveZoomFit, resources.GetString("buttonLiveZoomFit.ToolTip"));
            this.buttonLiveZoomFit.UseVisualStyleBackColor = true;
            this.buttonLiveZoomFit.Click += new System.EventHandler(this.buttonLiveZoomFit_Click);
            // 
            // ultraButtonInputTurn
            // 
            resources.ApplyResources(this.ultraButtonInputTurn, "ultraButtonInputTurn");
            this.ultraButtonInputTurn.Name = "ultraButtonInputTurn";
            this.toolTipButton.SetToolTip(this.ultraButtonInputTurn, resources.GetString("ultraButtonInputTurn.ToolTip"));
            this.ultraButtonInputTurn.Click += new System.EventHandler(this.ultraButtonInputTurn_Click);
            // 
            // ultraButtonSaveBackImage
            // 
            resources.ApplyResources(this.ultraButtonSaveBackImage, "ultraButtonSaveBackImage");
            this.ultraButtonSaveBackImage.Name = "ultraButtonSaveBackImage";
            this.ultraButtonSaveBackImage.Click += new System.EventHandler(this.ultraButtonSaveBackImage_Click);
            // 
            // groupCaptureFolder
            // 
            this.groupCaptureFolder.Controls.Add(this.ultraButtonCaptureClearOne);
            this.groupCaptureFolder.Controls.Add(this.ultraButtonCaptureClearAll);
            this.groupCaptureFolder.Controls.Add(this.textCaptureFile);
            resources.ApplyResources(this.groupCaptureFolder, "groupCaptureFolder");
            this.groupCaptureFolder.Name = "groupCaptureFolder";
            this.groupCaptureFolder.TabStop = false;
            // 
            // ultraButtonCaptureClearOne
            // 
            resources.ApplyResources(this.ultraButtonCaptureClearOne, "ultraButtonCaptureClearOne");
            this.ultraButtonCaptureClearOne.Name = "ultraButtonCaptureClearOne";
            this.toolTipButton.SetToolTip(this.ultraButtonCaptureClearOne, resources.GetString("ultraButtonCaptureClearOne.ToolTip"));
            this.ultraButtonCaptureClearOne.Click += new System.EventHandler(this.ultraButtonCaptureClearOne_Click);
            // 
            // ultraButtonCaptureClearAll
            // 
            resources.ApplyResources(this.ultraButtonCaptureClearAll, "ultraButtonCaptureClearAll");
            this.ultraButtonCaptureClearAll.Name = "ultraButtonCaptureClearAll";
            this.toolTipButton.SetToolTip(this.ultraButtonCaptureClearAll, resources.GetString("ultraButtonCaptureClearAll.ToolTip"));
            this.ultraButtonCaptureClearAll.Click += new System.EventHandler(this.ultraButtonCaptureClearAll_Click);
            // 
            // textCaptureFile
            // 
            resources.ApplyResources(this.textCaptureFile, "textCaptureFile");
            this.textCaptureFile.Name = "textCaptureFile";
            this.textCaptureFile.ReadOnly = true;
            // 
            // ultraButtonFocus
            // 
            resources.ApplyResources(this.ultraButtonFocus, "ultraButtonFocus");
            this.ultraButtonFocus.Name = "ultraButtonFocus";
            this.ultraButtonFocus.Click += new System.EventHandler(this.ultraButtonFocus_Click);
            // 
            // ultraButtonInputFreeze
            // 
            resources.ApplyResources(this.ultraButtonInputFreeze, "ultraButtonInputFreeze");
            this.ultraButtonInputFreeze.Name = "ultraButtonInputFreeze";
            this.toolTipButton.SetToolTip(this.ultraButtonInputFreeze, resources.GetString("ultraButtonInputFreeze.ToolTip"));
            this.ultraButtonInputFreeze.Click += new System.EventHandler(this.ultraButtonInputFreeze_Click);
            // 
            // ultraButtonCameraSetting
            // 
            resources.ApplyResources(this.ultraButtonCameraSetting, "ultraButtonCameraSetting");
            this.ultraButtonCameraSetting.Name = "ultraButtonCameraSetting";
            this.ultraButtonCameraSetting.Click += new System.EventHandler(this.ultraButtonCameraSetting_Click);
            // 
            // ultraButtonInputLive
            // 
            resources.ApplyResources(this.ultraButtonInputLive, "ultraButtonInputLive");
            this.ultraButtonInputLive.Name = "ultraButtonInputLive";
            this.toolTipButton.SetToolTip(this.ultraButtonInputLive, resources.GetString("ultraButtonInputLive.ToolTip"));
            this.ultraButtonInputLive.Click += new System.EventHandler(this.ultraButtonInputLive_Click);
            // 
            // ultraButtonCameraExport
            // 
            resources.ApplyResources(this.ultraButtonCameraExport, "ultraButtonCameraExport");
            this.ultraButtonCameraExport.Name = "ultraButtonCameraExport";
            this.ultraButtonCameraExport.Click += new System.EventHandler(this.ultraButtonExport_Click);
            // 
            // checkInputModeLive
            // 
            resources.ApplyResources(this.checkInputModeLive, "checkInputModeLive");
            this.checkInputModeLive.Name = "checkInputModeLive";
            this.checkInputModeLive.CheckedChanged += new System.EventHandler(this.checkInputModeLive_CheckedChanged);
            // 
            // timerLiveWideVisionLive
            // 
            this.timerLiveWideVisionLive.Interval = 66;
            this.timerLiveWideVisionLive.Tick += new System.EventHandler(this.timerLiveWideVisionLive_Tick);
            // 
            // mnuMain
            // 
            this.mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMenuItem,
            this.editMenuItem,
            this.viewMenuItem,
            this.calibrationMenuItem,
            this.helpMenuItem});
            resources.ApplyResources(this.mnuMain, "mnuMain");
            this.mnuMain.Name = "mnuMain";
            // 
            // fileMenuItem
            // 
            this.fileMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openMenuItem,
            this.toolStripSeparatorOpen,
            this.saveProjectMenuItem,
            this.saveProjectAsMenuItem,
            this.saveFileMenuItem,
            this.toolStripSeparator2,
            this.startMenuMenuItem,
            this.toolStripSeparator3,
            this.closeProjectMenuItem,
            this.toolStripSeparator4,
            this.quitMenuItem});
            this.fileMenuItem.Name = "fileMenuItem";
            resources.ApplyResources(this.fileMenuItem, "fileMenuItem");
            // 
            // openMenuItem
            // 
            this.openMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openFileMenuItem,
            this.openFileAutoGridTilingMenuItem,
            this.openProjectMenuItem,
            this.openProjectAutoMenuItem,
            this.openProjectCaptomatorMenuItem});
            this.openMenuItem.Name = "openMenuItem";
            resources.ApplyResources(this.openMenuItem, "openMenuItem");
            // 
            // openFileMenuItem
            // 
            this.openFileMenuItem.Name = "openFileMenuItem";
            resources.ApplyResources(this.openFileMenuItem, "openFileMenuItem");
            this.openFileMenuItem.Click += new System.EventHandler(this.openFileMenuItem_Click);
            // 
            // openFileAutoGridTilingMenuItem
            // 
            this.openFileAutoGridTilingMenuItem.Name = "openFileAutoGridTilingMenuItem";
            resources.ApplyResources(this.openFileAutoGridTilingMenuItem, "openFileAutoGridTilingMenuItem");
            this.openFileAutoGridTilingMenuItem.Click += new System.EventHandler(this.openFileAutoGridTilingMenuItem_Click);
            // 
            // openProjectMenuItem
            // 
            this.openProjectMenuItem.Name = "openProjectMenuItem";
            resources.ApplyResources(this.openProjectMenuItem, "openProjectMenuItem");
            this.openProjectMenuItem.Click += new System.EventHandler(this.openProjectMenuItem_Click);
            // 
            // openProjectAutoMenuItem
            // 
            this.openProjectAutoMenuItem.Name = "openProjectAutoMenuItem";
            resources.ApplyResources(this.openProjectAutoMenuItem, "openProjectAutoMenuItem");
            this.openProjectAutoMenuItem.Click += new System.EventHandler(this.openProjectAutoMenuItem_Click);
            // 
            // openProjectCaptomatorMenuItem
            // 
            this.openProjectCaptomatorMenuItem.Name = "openProjectCaptomatorMenuItem";
            resources.ApplyResources(this.openProjectCaptomatorMenuItem, "openProjectCaptomatorMenuItem");
            this.openProjectCaptomatorMenuItem.Click += new System.EventHandler(this.openProjectCaptomatorMenuItem_Click);
            // 
            // toolStripSeparatorOpen
            // 
            this.toolStripSeparatorOpen.Name = "toolStripSeparatorOpen";
            resources.ApplyResources(this.toolStripSeparatorOpen, "toolStripSeparatorOpen");
            // 
            // saveProjectMenuItem
            // 
            this.saveProjectMenuItem.Name = "saveProjectMenuItem";
            resources.ApplyResources(this.saveProjectMenuItem, "saveProjectMenuItem");
            this.saveProjectMenuItem.Click += new System.EventHandler(this.saveProjectMenuItem_Click);
            // 
            // saveProjectAsMenuItem
            // 
            this.saveProjectAsMenuItem.Name = "saveProjectAsMenuItem";
            resources.ApplyResources(this.saveProjectAsMenuItem, "saveProjectAsMenuItem");
            this.saveProjectAsMenuItem.Click += new System.EventHandler(this.saveProjectAsMenuItem_Click);
            // 
            // saveFileMenuItem
            // 
            this.saveFileMenuItem.Name = "saveFileMenuItem";
            resources.ApplyResources(this.saveFileMenuItem, "saveFileMenuItem");
            this.saveFileMenuItem.Click += new System.EventHandler(this.saveFileMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // startMenuMenuItem
            // 
            this.startMenuMenuItem.Name = "startMenuMenuItem";
            resources.ApplyResources(this.startMenuMenuItem, "startMenuMenuItem");
            this.startMenuMenuItem.Click += new System.EventHandler(this.startMenuMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // closeProjectMenuItem
            // 
            this.closeProjectMenuItem.Name = "closeProjectMenuItem";
            resources.ApplyResources(this.closeProjectMenuItem, "closeProjectMenuItem");
            this.closeProjectMenuItem.Click += new System.EventHandler(this.closeProjectMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // quitMenuItem
            // 
            this.quitMenuItem.Name = "quitMenuItem";
            resources.ApplyResources(this.quitMenuItem, "quitMenuItem");
            this.quitMenuItem.Click += new System.EventHandler(this.quitMenuItem_Click);
            // 
            // editMenuItem
            // 
            this.editMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteMenuItem,
            this.transferSettingMenuItem});
            this.editMenuItem.Name = "editMenuItem";
            resources.ApplyResources(this.editMenuItem, "editMenuItem");
            // 
            // deleteMenuItem
            // 
            resources.ApplyResources(this.deleteMenuItem, "deleteMenuItem");
            this.deleteMenuItem.Name = "deleteMenuItem";
            this.deleteMenuItem.Click += new System.EventHandler(this.deleteMenuItem_Click);
            // 
            // transferSettingMenuItem
            // 
            this.transferSettingMenuItem.Name = "transferSettingMenuItem";
            resources.ApplyResources(this.transferSettingMenuItem, "transferSettingMenuItem");
            this.transferSettingMenuItem.Click += new System.EventHandler(this.transferSettingMenuItem_Click);
            // 
            // viewMenuItem
            // 
            this.viewMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileModeMenuItem,
            this.liveWideVisionModeMenuItem,
            this.cameraModeMenuItem,
            this.autoStageModeMenuItem,
            this.toolStripSeparatorViewMode,
            this.calibrationToolBarMenuItem,
            this.imageOperateToolBarMenuItem,
            this.imageTrayMenuItem,
            this.matchingMenuItem,
            this.toolStripSeparator6,
            this.scaleStatusMenuItem,
            this.scaleSettingMenuItem,
            this.toolStripSeparator7,
            this.languageMenuItem,
            this.windowScaleMenuItem});
            this.viewMenuItem.Name = "viewMenuItem";
            resources.ApplyResources(this.viewMenuItem, "viewMenuItem");
            // 
            // fileModeMenuItem
            // 
            this.fileModeMenuItem.Name = "fileModeMenuItem";
            resources.ApplyResources(this.fileModeMenuItem, "fileModeMenuItem");
            this.fileModeMenuItem.Click += new System.EventHandler(this.fileModeMenuItem_Click);
            // 
            // liveWideVisionModeMenuItem
            // 
            this.liveWideVisionModeMenuItem.Name = "liveWideVisionModeMenuItem";
            resources.ApplyResources(this.liveWideVisionModeMenuItem, "liveWideVisionModeMenuItem");
            this.liveWideVisionModeMenuItem.Click += new System.EventHandler(this.liveWideVisionModeMenuItem_Click);
            // 
            // cameraModeMenuItem
            // 
            this.cameraModeMenuItem.Name = "cameraModeMenuItem";
            resources.ApplyResources(this.cameraModeMenuItem, "cameraModeMenuItem");
            this.cameraModeMenuItem.Click += new System.EventHandler(this.cameraModeMenuItem_Click);
            // 
            // autoStageModeMenuItem
            // 
            this.autoStageModeMenuItem.Name = "autoStageModeMenuItem";
            resources.ApplyResources(this.autoStageModeMenuItem, "autoStageModeMenuItem");
            this.autoStageModeMenuItem.Click += new System.EventHandler(this.autoStageModeMenuItem_Click);
            // 
            // toolStripSeparatorViewMode
            // 
            this.toolStripSeparatorViewMode.Name = "toolStripSeparatorViewMode";
            resources.ApplyResources(this.toolStripSeparatorViewMode, "toolStripSeparatorViewMode");
            // 
            // calibrationToolBarMenuItem
            // 
            this.calibrationToolBarMenuItem.Checked = true;
            this.calibrationToolBarMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.calibrationToolBarMenuItem.Name = "calibrationToolBarMenuItem";
            resources.ApplyResources(this.calibrationToolBarMenuItem, "calibrationToolBarMenuItem");
            this.calibrationToolBarMenuItem.Click += new System.EventHandler(this.calibrationToolBarMenuItem_Click);
            // 
            // imageOperateToolBarMenuItem
            // 
            this.imageOperateToolBarMenuItem.Checked = true;
            this.imageOperateToolBarMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.imageOperateToolBarMenuItem.Name = "imageOperateToolBarMenuItem";
            resources.ApplyResources(this.imageOperateToolBarMenuItem, "imageOperateToolBarMenuItem");
            this.imageOperateToolBarMenuItem.Click += new System.EventHandler(this.imageOperateToolBarMenuItem_Click);
            // 
            // imageTrayMenuItem
            // 
            this.imageTrayMenuItem.Checked = true;
            this.imageTrayMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.imageTrayMenuItem.Name = "imageTrayMenuItem";
            resources.ApplyResources(this.imageTrayMenuItem, "imageTrayMenuItem");
            this.imageTrayMenuItem.Click += new System.EventHandler(this.imageTrayMenuItem_Click);
            // 
            // matchingMenuItem
            // 
            this.matchingMenuItem.Name = "matchingMenuItem";
            resources.ApplyResources(this.matchingMenuItem, "matchingMenuItem");
            this.matchingMenuItem.Click += new System.EventHandler(this.matchingMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // scaleStatusMenuItem
            // 
            resources.ApplyResources(this.scaleStatusMenuItem, "scaleStatusMenuItem");
            this.scaleStatusMenuItem.Name = "scaleStatusMenuItem";
            this.scaleStatusMenuItem.Click += new System.EventHandler(this.scaleStatusMenuItem_Click);
            // 
            // scaleSettingMenuItem
            // 
            resources.ApplyResources(this.scaleSettingMenuItem, "scaleSettingMenuItem");
            this.scaleSettingMenuItem.Name = "scaleSettingMenuItem";
            this.scaleSettingMenuItem.Click += new System.EventHandler(this.scaleSettingMenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            // 
            // languageMenuItem
            // 
            this.languageMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.englishMenuItem,
            this.japaneseMenuItem});
            this.languageMenuItem.Name = "languageMenuItem";
            resources.ApplyResources(this.languageMenuItem, "languageMenuItem");
            // 
            // englishMenuItem
            // 
            this.englishMenuItem.Name = "englishMenuItem";
            resources.ApplyResources(this.englishMenuItem, "englishMenuItem");
            this.englishMenuItem.Click += new System.EventHandler(this.englishMenuItem_Click);
            // 
            // japaneseMenuItem
            // 
            this.japaneseMenuItem.Name = "japaneseMenuItem";
            resources.ApplyResources(this.japaneseMenuItem, "japaneseMenuItem");
            this.japaneseMenuItem.Click += new System.EventHandler(this.japaneseMenuItem_Click);
            // 
            // windowScaleMenuItem
            // 
            this.windowScaleMenuItem.Name = "windowScaleMenuItem";
            resources.ApplyResources(this.windowScaleMenuItem, "windowScaleMenuItem");
            this.windowScaleMenuItem.Click += new System.EventHandler(this.windowScaleMenuItem_Click);
            // 
            // calibrationMenuItem
            // 
            this.calibrationMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.setCalibrationMenuItem,
            this.calibrationManagerMenuItem});
            this.calibrationMenuItem.Name = "calibrationMenuItem";
            resources.ApplyResources(this.calibrationMenuItem, "calibrationMenuItem");
            // 
            // setCalibrationMenuItem
            // 
            resources.ApplyResources(this.setCalibrationMenuItem, "setCalibrationMenuItem");
            this.setCalibrationMenuItem.Name = "setCalibrationMenuItem";
            this.setCalibrationMenuItem.Click += new System.EventHandler(this.setCalibrationMenuItem_Click);
            // 
            // calibrationManagerMenuItem
            // 
            resources.ApplyResources(this.calibrationManagerMenuItem, "calibrationManagerMenuItem");
            this.calibrationManagerMenuItem.Name = "calibrationManagerMenuItem";
            this.calibrationManagerMenuItem.Click += new System.EventHandler(this.calibrationManagerMenuItem_Click);
            // 
            // helpMenuItem
            // 
            this.helpMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showHelpMenuItem,
            this.aboutMenuItem});
            this.helpMenuItem.Name = "helpMenuItem";
            resources.ApplyResources(this.helpMenuItem, "helpMenuItem");
            // 
            // showHelpMenuItem
            // 
            this.showHelpMenuItem.Name = "showHelpMenuItem";
            resources.ApplyResources(this.showHelpMenuItem, "showHelpMenuItem");
            this.showHelpMenuItem.Click += new System.EventHandler(this.showHelpMenuItem_Click);
            // 
            // aboutMenuItem
            // 
            this.aboutMenuItem.Name = "aboutMenuItem";
            resources.ApplyResources(this.aboutMenuItem, "aboutMenuItem");
            this.aboutMenuItem.Click += new System.EventHandler(this.aboutMenuItem_Click);
            // 
            // timerCameraLive
            // 
            this.timerCameraLive.Tick += new System.EventHandler(this.timerLive_Tick);
            // 
            // saveAutoGridTilingFileDialog
            // 
            this.saveAutoGridTilingFileDialog.DereferenceLinks = false;
            this.saveAutoGridTilingFileDialog.OverwritePrompt = false;
            this.saveAutoGridTilingFileDialog.RestoreDirectory = true;
            // 
            // mnuTool
            // 
            this.mnuTool.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmbCalibrationList,
            this.setCalibrationTool,
            this.calibrationManagerTool,
            this.scaleStatusTool,
            this.scaleSettingTool,
            this.backImageToImageTrayTool,
            this.backAllImagesToImageTrayTool,
            this.setToBaseImageTool,
            this.deleteTool});
            resources.ApplyResources(this.mnuTool, "mnuTool");
            this.mnuTool.Name = "mnuTool";
            // 
            // cmbCalibrationList
            // 
            this.cmbCalibrationList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCalibrationList.Name = "cmbCalibrationList";
            resources.ApplyResources(this.cmbCalibrationList, "cmbCalibrationList");
            this.cmbCalibrationList.Click += new System.EventHandler(this.cmbCalibrationList_Click);
            // 
            // setCalibrationTool
            // 
            this.setCalibrationTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.setCalibrationTool, "setCalibrationTool");
            this.setCalibrationTool.Name = "setCalibrationTool";
            this.setCalibrationTool.Click += new System.EventHandler(this.setCalibrationMenuItem_Click);
            // 
            // calibrationManagerTool
            // 
            this.calibrationManagerTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.calibrationManagerTool, "calibrationManagerTool");
            this.calibrationManagerTool.Name = "calibrationManagerTool";
            this.calibrationManagerTool.Click += new System.EventHandler(this.calibrationManagerMenuItem_Click);
            // 
            // scaleStatusTool
            // 
            this.scaleStatusTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.scaleStatusTool, "scaleStatusTool");
            this.scaleStatusTool.Name = "scaleStatusTool";
            this.scaleStatusTool.Click += new System.EventHandler(this.scaleStatusMenuItem_Click);
            // 
            // scaleSettingTool
            // 
            this.scaleSettingTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.scaleSettingTool, "scaleSettingTool");
            this.scaleSettingTool.Name = "scaleSettingTool";
            this.scaleSettingTool.Click += new System.EventHandler(this.scaleSettingMenuItem_Click);
            // 
            // backImageToImageTrayTool
            // 
            this.backImageToImageTrayTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.backImageToImageTrayTool, "backImageToImageTrayTool");
            this.backImageToImageTrayTool.Name = "backImageToImageTrayTool";
            this.backImageToImageTrayTool.Click += new System.EventHandler(this.backImageToImageTrayTool_Click);
            // 
            // backAllImagesToImageTrayTool
            // 
            this.backAllImagesToImageTrayTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.backAllImagesToImageTrayTool, "backAllImagesToImageTrayTool");
            this.backAllImagesToImageTrayTool.Name = "backAllImagesToImageTrayTool";
            this.backAllImagesToImageTrayTool.Click += new System.EventHandler(this.backAllImagesToImageTrayTool_Click);
            // 
            // setToBaseImageTool
            // 
            this.setToBaseImageTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.setToBaseImageTool, "setToBaseImageTool");
            this.setToBaseImageTool.Name = "setToBaseImageTool";
            this.setToBaseImageTool.Click += new System.EventHandler(this.setToBaseImageTool_Click);
            // 
            // deleteTool
            // 
            this.deleteTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.deleteTool, "deleteTool");
            this.deleteTool.Name = "deleteTool";
            this.deleteTool.Click += new System.EventHandler(this.deleteMenuItem_Click);
            // 
            // contextImage
            // 
            resources.ApplyResources(this.contextImage, "contextImage");
            this.contextImage.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuContextBack,
            this.menuContextBackAll,
            this.menuItem2,
            this.menuContextBase,
            this.menuContextLine1,
            this.menuContextPreview,
            this.menuItem3,
            this.menuContextDelete});
            this.contextImage.Name = "contextImage";
            // 
            // menuContextBack
            // 
            this.menuContextBack.Name = "menuContextBack";
            resources.ApplyResources(this.menuContextBack, "menuContextBack");
            this.menuContextBack.Click += new System.EventHandler(this.menuContextBack_Click);
            // 
            // menuContextBackAll
            // 
            this.menuContextBackAll.Name = "menuContextBackAll";
            resources.ApplyResources(this.menuContextBackAll, "menuContextBackAll");
            this.menuContextBackAll.Click += new System.EventHandler(this.menuContextBackAll_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Name = "menuItem2";
            resources.ApplyResources(this.menuItem2, "menuItem2");
            // 
            // menuContextBase
            // 
            this.menuContextBase.Name = "menuContextBase";
            resources.ApplyResources(this.menuContextBase, "menuContextBase");
            this.menuContextBase.Click += new System.EventHandler(this.menuContextBase_Click);
            // 
            // menuContextLine1
            // 
            this.menuContextLine1.Name = "menuContextLine1";
            resources.ApplyResources(this.menuContextLine1, "menuContextLine1");
            // 
            // menuContextPreview
            // 
            this.menuContextPreview.Name = "menuContextPreview";
            resources.ApplyResources(this.menuContextPreview, "menuContextPreview");
            this.menuContextPreview.Click += new System.EventHandler(this.menuContextPreview_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Name = "menuItem3";
            resources.ApplyResources(this.menuItem3, "menuItem3");
            // 
            // menuContextDelete
            // 
            this.menuContextDelete.Name = "menuContextDelete";
            resources.ApplyResources(this.menuContextDelete, "menuContextDelete");
            this.menuContextDelete.Click += new System.EventHandler(this.menuContextDelete_Click);
            // 
            // contextBG
            // 
            resources.ApplyResources(this.contextBG, "contextBG");
            this.contextBG.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuBGBackAll});
            this.contextBG.Name = "contextBG";
            // 
            // menuBGBackAll
            // 
            this.menuBGBackAll.Name = "menuBGBackAll";
            resources.ApplyResources(this.menuBGBackAll, "menuBGBackAll");
            this.menuBGBackAll.Click += new System.EventHandler(this.menuContextBackAll_Click);
            // 
            // contextCamera
            // 
            resources.ApplyResources(this.contextCamera, "contextCamera");
            this.contextCamera.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemDeviceSetting,
            this.menuItemSplitDeviceSetting,
            this.menuItemCameraSelect,
            this.menuItemCameraControl,
            this.menuItemCameraResolution,
            this.menuItemCameraBrightness,
            this.menuItemMainProperty});
            this.contextCamera.Name = "contextCamera";
            // 
            // menuItemDeviceSetting
            // 
            this.menuItemDeviceSetting.Name = "menuItemDeviceSetting";
            resources.ApplyResources(this.menuItemDeviceSetting, "menuItemDeviceSetting");
            this.menuItemDeviceSetting.Click += new System.EventHandler(this.menuItemDeviceSetting_Click);
            // 
            // menuItemSplitDeviceSetting
            // 
            this.menuItemSplitDeviceSetting.Name = "menuItemSplitDeviceSetting";
            resources.ApplyResources(this.menuItemSplitDeviceSetting, "menuItemSplitDeviceSetting");
            // 
            // menuItemCameraSelect
            // 
            this.menuItemCameraSelect.Name = "menuItemCameraSelect";
            resources.ApplyResources(this.menuItemCameraSelect, "menuItemCameraSelect");
            this.menuItemCameraSelect.Click += new System.EventHandler(this.menuItemCameraSelect_Click);
            // 
            // menuItemCameraControl
            // 
            this.menuItemCameraControl.Name = "menuItemCameraControl";
            resources.ApplyResources(this.menuItemCameraControl, "menuItemCameraControl");
            this.menuItemCameraControl.Click += new System.EventHandler(this.menuItemCameraControl_Click);
            // 
            // menuItemCameraResolution
            // 
            this.menuItemCameraResolution.Name = "menuItemCameraResolution";
            resources.ApplyResources(this.menuItemCameraResolution, "menuItemCameraResolution");
            this.menuItemCameraResolution.Click += new System.EventHandler(this.menuItemCameraResolution_Click);
            // 
            // menuItemCameraBrightness
            // 
            this.menuItemCameraBrightness.Name = "menuItemCameraBrightness";
            resources.ApplyResources(this.menuItemCameraBrightness, "menuItemCameraBrightness");
            this.menuItemCameraBrightness.Click += new System.EventHandler(this.menuItemCameraBrightness_Click);
            // 
            // menuItemMainProperty
            // 
            this.menuItemMainProperty.Name = "menuItemMainProperty";
            resources.ApplyResources(this.menuItemMainProperty, "menuItemMainProperty");
            this.menuItemMainProperty.Click += new System.EventHandler(this.menuItemMainProperty_Click);
            // 
            // toolTipButton
            // 
            this.toolTipButton.OwnerDraw = true;
            // 
            // controlAlignCameraMovingVert
            // 
            this.controlAlignCameraMovingVert.Align = ControlAlign.VerticalCenter;
            this.controlAlignCameraMovingVert.Components = new Component[] {
        this.radioOverlapRight,
        this.radioOverlapLeft};
            this.controlAlignCameraMovingVert.Reference = this.panel1;
            // 
            // controlAlignCameraMovingHorz
            // 
            this.controlAlignCameraMovingHorz.Align = ControlAlign.HorizontalCenter;
            this.controlAlignCameraMovingHorz.Components = new Component[] {
        this.radioOverlapBottom,
        this.radioOverlapTop};
            this.controlAlignCameraMovingHorz.Reference = this.panel1;
            // 
            // FormMain
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.splitContainerVert);
            this.Controls.Add(this.mnuTool);
            this.Controls.Add(this.mnuMain);
            this.Name = "FormMain";
            this.Closed += new System.EventHandler(this.FormMain_Closed);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.Shown += new System.EventHandler(this.FormMain_Shown);
            this.VisibleChanged += new System.EventHandler(this.FormMain_VisibleChanged);
            this.pnlLiveWideVisionMode.Panel1.ResumeLayout(false);
            this.pnlLiveWideVisionMode.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlLiveWideVisionMode)).EndInit();
            this.pnlLiveWideVisionMode.ResumeLayout(false);
            this.autoScrollPnlLiveWideVision.ResumeLayout(false);
            this.pnlLiveWideVision.ResumeLayout(false);
            this.groupCamera.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trackLiveOpacity)).EndInit();
            this.autoScrollPnlFocusIndicator.ResumeLayout(false);
            this.pnlFocusIndicator.ResumeLayout(false);
            this.checkPixelValue.ResumeLayout(false);
            this.checkPixelValue.PerformLayout();
            this.checkFocusIndicator.ResumeLayout(false);
            this.checkFocusIndicator.PerformLayout();
            this.pnlFileMode.Panel1.ResumeLayout(false);
            this.pnlFileMode.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlFileMode)).EndInit();
            this.pnlFileMode.ResumeLayout(false);
            this.autoScrollPnlImageTray.ResumeLayout(false);
            this.pnlImageTray.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trackImageTraySize)).EndInit();
            this.autoScrollPnlMatching.ResumeLayout(false);
            this.pnlMatching.ResumeLayout(false);
            this.groupManualAdjust.ResumeLayout(false);
            this.checkEnableAjust.ResumeLayout(false);
            this.groupCorrection.ResumeLayout(false);
            this.splitContainerVert.Panel1.ResumeLayout(false);
            this.splitContainerVert.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerVert)).EndInit();
            this.splitContainerVert.ResumeLayout(false);
            this.pnlView.Panel1.ResumeLayout(false);
            this.pnlView.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlView)).EndInit();
            this.pnlView.ResumeLayout(false);
            this.pnlViewTop.ResumeLayout(false);
            this.pnlFileModeView.ResumeLayout(false);
            this.pnlCameraModeView.ResumeLayout(false);
            this.pnlPreview.ResumeLayout(false);
            this.pnlMultiImage.ResumeLayout(false);
            this.pnlPreviewControl.ResumeLayout(false);
            this.pnlViewRange.ResumeLayout(false);
            this.pnlLevelCorrection.ResumeLayout(false);
            this.pnlOperationPanels.ResumeLayout(false);
            this.pnlCameraMode.ResumeLayout(false);
            this.pnlCameraModeInn.ResumeLayout(false);
            this.pnlCameraModeInn.PerformLayout();
            this.checkOverlap.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trackOverlap)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericOverlap)).EndInit();
            this.groupCaptureFolder.ResumeLayout(false);
            this.groupCaptureFolder.PerformLayout();
            this.mnuMain.ResumeLayout(false);
            this.mnuMain.PerformLayout();
            this.mnuTool.ResumeLayout(false);
            this.mnuTool.PerformLayout();
            this.contextImage.ResumeLayout(false);
            this.contextBG.ResumeLayout(false);
            this.contextCamera.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
