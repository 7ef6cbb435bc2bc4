namespace eTiling
{
    partial class FormCommonProperty
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormCommonProperty));
            this.tabs = new System.Windows.Forms.TabControl();
            this.tabMatching = new System.Windows.Forms.TabPage();
            this.labelTemplateSize = new System.Windows.Forms.Label();
            this.comboTemplateSize = new System.Windows.Forms.ComboBox();
            this.labelSearchSize = new System.Windows.Forms.Label();
            this.comboSearchSize = new System.Windows.Forms.ComboBox();
            this.labelQuality = new System.Windows.Forms.Label();
            this.comboQuality = new System.Windows.Forms.ComboBox();
            this.chkSize = new System.Windows.Forms.CheckBox();
            this.comboSize = new System.Windows.Forms.ComboBox();
            this.chkEdge = new System.Windows.Forms.CheckBox();
            this.comboEdgeType = new System.Windows.Forms.ComboBox();
            this.numericEdgeThreshold = new System.Windows.Forms.NumericUpDown();
            this.chkRange = new System.Windows.Forms.CheckBox();
            this.numericRange = new System.Windows.Forms.NumericUpDown();
            this.chkGrayScale = new System.Windows.Forms.CheckBox();
            this.comboGrayScale = new System.Windows.Forms.ComboBox();
            this.chkHorizontalVerticalOnly = new System.Windows.Forms.CheckBox();
            this.chkShading = new System.Windows.Forms.CheckBox();
            this.chkPreviewTransparent = new System.Windows.Forms.CheckBox();
            this.chkMatchAfterGrid = new System.Windows.Forms.CheckBox();
            this.chkMatchAfterOpenProject = new System.Windows.Forms.CheckBox();
            this.chkMatchAfterScan = new System.Windows.Forms.CheckBox();
            this.chkTilingAfterScan = new System.Windows.Forms.CheckBox();
            this.tabCapture = new System.Windows.Forms.TabPage();
            this.captureControl = new eTiling.CapturePropertyControl();
            this.tabBackRemove = new System.Windows.Forms.TabPage();
            this.radioBackRemove = new System.Windows.Forms.RadioButton();
            this.buttonBackRemove = new System.Windows.Forms.Button();
            this.radioBackGroundImage = new System.Windows.Forms.RadioButton();
            this.textBackGround = new System.Windows.Forms.TextBox();
            this.buttonBackGround = new System.Windows.Forms.Button();
            this.tabOthers = new System.Windows.Forms.TabPage();
            this.chkD3ShapeInvert = new System.Windows.Forms.CheckBox();
            this.tabStage = new System.Windows.Forms.TabPage();
            this.groupXYStage = new System.Windows.Forms.GroupBox();
            this.labelXYStageModel = new System.Windows.Forms.Label();
            this.comboXYStageModel = new System.Windows.Forms.ComboBox();
            this.labelXYComPort = new System.Windows.Forms.Label();
            this.numericXYComPort = new System.Windows.Forms.NumericUpDown();
            this.labelXYBaudRate = new System.Windows.Forms.Label();
            this.numericXYBaudRate = new System.Windows.Forms.NumericUpDown();
            this.chkYAxisDisabled = new System.Windows.Forms.CheckBox();
            this.groupZStage = new System.Windows.Forms.GroupBox();
            this.labelZStageModel = new System.Windows.Forms.Label();
            this.comboZStageModel = new System.Windows.Forms.ComboBox();
            this.labelZComPort = new System.Windows.Forms.Label();
            this.numericZComPort = new System.Windows.Forms.NumericUpDown();
            this.labelZBaudRate = new System.Windows.Forms.Label();
            this.numericZBaudRate = new System.Windows.Forms.NumericUpDown();
            this.groupAutoFocus = new System.Windows.Forms.GroupBox();
            this.labelAutoFocusModel = new System.Windows.Forms.Label();
            this.comboAutoFocusModel = new System.Windows.Forms.ComboBox();
            this.labelAutoFocusComPort = new System.Windows.Forms.Label();
            this.numericAutoFocusComPort = new System.Windows.Forms.NumericUpDown();
            this.labelStageNote = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.tabs.SuspendLayout();
            this.tabMatching.SuspendLayout();
            this.tabCapture.SuspendLayout();
            this.tabBackRemove.SuspendLayout();
            this.tabOthers.SuspendLayout();
            this.tabStage.SuspendLayout();
            this.groupXYStage.SuspendLayout();
            this.groupZStage.SuspendLayout();
            this.groupAutoFocus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdgeThreshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericRange)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericXYComPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericXYBaudRate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericZComPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericZBaudRate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericAutoFocusComPort)).BeginInit();
            this.SuspendLayout();
            // 
            // tabs
            // 
            this.tabs.Controls.Add(this.tabMatching);
            this.tabs.Controls.Add(this.tabCapture);
            this.tabs.Controls.Add(this.tabBackRemove);
            this.tabs.Controls.Add(this.tabOthers);
            this.tabs.Controls.Add(this.tabStage);
            resources.ApplyResources(this.tabs, "tabs");
            this.tabs.Name = "tabs";
            // 
            // tabMatching
            // 
            this.tabMatching.Controls.Add(this.labelTemplateSize);
            this.tabMatching.Controls.Add(this.comboTemplateSize);
            this.tabMatching.Controls.Add(this.labelSearchSize);
            this.tabMatching.Controls.Add(this.comboSearchSize);
            this.tabMatching.Controls.Add(this.labelQuality);
            this.tabMatching.Controls.Add(this.comboQuality);
            this.tabMatching.Controls.Add(this.chkSize);
            this.tabMatching.Controls.Add(this.comboSize);
            this.tabMatching.Controls.Add(this.chkEdge);
            this.tabMatching.Controls.Add(this.comboEdgeType);
            this.tabMatching.Controls.Add(this.numericEdgeThreshold);
            this.tabMatching.Controls.Add(this.chkRange);
            this.tabMatching.Controls.Add(this.numericRange);
            this.tabMatching.Controls.Add(this.chkGrayScale);
            this.tabMatching.Controls.Add(this.comboGrayScale);
            this.tabMatching.Controls.Add(this.chkHorizontalVerticalOnly);
            this.tabMatching.Controls.Add(this.chkShading);
            this.tabMatching.Controls.Add(this.chkPreviewTransparent);
            this.tabMatching.Controls.Add(this.chkMatchAfterGrid);
            this.tabMatching.Controls.Add(this.chkMatchAfterOpenProject);
            this.tabMatching.Controls.Add(this.chkMatchAfterScan);
            this.tabMatching.Controls.Add(this.chkTilingAfterScan);
            resources.ApplyResources(this.tabMatching, "tabMatching");
            this.tabMatching.Name = "tabMatching";
            // 
            // labelTemplateSize
            // 
            resources.ApplyResources(this.labelTemplateSize, "labelTemplateSize");
            this.labelTemplateSize.Name = "labelTemplateSize";
            // 
            // comboTemplateSize
            // 
            this.comboTemplateSize.Items.AddRange(new object[] {
            resources.GetString("comboTemplateSize.Items"),
            resources.GetString("comboTemplateSize.Items1"),
            resources.GetString("comboTemplateSize.Items2"),
            resources.GetString("comboTemplateSize.Items3"),
            resources.GetString("comboTemplateSize.Items4")});
            this.comboTemplateSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboTemplateSize, "comboTemplateSize");
            this.comboTemplateSize.Name = "comboTemplateSize";
            // 
            // labelSearchSize
            // 
            resources.ApplyResources(this.labelSearchSize, "labelSearchSize");
            this.labelSearchSize.Name = "labelSearchSize";
            // 
            // comboSearchSize
            // 
            this.comboSearchSize.Items.AddRange(new object[] {
            resources.GetString("comboSearchSize.Items"),
            resources.GetString("comboSearchSize.Items1"),
            resources.GetString("comboSearchSize.Items2"),
            resources.GetString("comboSearchSize.Items3"),
            resources.GetString("comboSearchSize.Items4"),
            resources.GetString("comboSearchSize.Items5")});
            this.comboSearchSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboSearchSize, "comboSearchSize");
            this.comboSearchSize.Name = "comboSearchSize";
            // 
            // labelQuality
            // 
            resources.ApplyResources(this.labelQuality, "labelQuality");
            this.labelQuality.Name = "labelQuality";
            // 
            // comboQuality
            // 
            this.comboQuality.Items.AddRange(new object[] {
            resources.GetString("comboQuality.Items"),
            resources.GetString("comboQuality.Items1")});
            this.comboQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboQuality, "comboQuality");
            this.comboQuality.Name = "comboQuality";
            // 
            // chkSize
            // 
            resources.ApplyResources(this.chkSize, "chkSize");
            this.chkSize.Name = "chkSize";
            // 
            // comboSize
            // 
            this.comboSize.Items.AddRange(new object[] {
            resources.GetString("comboSize.Items"),
            resources.GetString("comboSize.Items1"),
            resources.GetString("comboSize.Items2")});
            this.comboSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboSize, "comboSize");
            this.comboSize.Name = "comboSize";
            // 
            // chkEdge
            // 
            resources.ApplyResources(this.chkEdge, "chkEdge");
            this.chkEdge.Name = "chkEdge";
            // 
            // comboEdgeType
            // 
            this.comboEdgeType.Items.AddRange(new object[] {
            resources.GetString("comboEdgeType.Items"),
            resources.GetString("comboEdgeType.Items1")});
            this.comboEdgeType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboEdgeType, "comboEdgeType");
            this.comboEdgeType.Name = "comboEdgeType";
            // 
            // numericEdgeThreshold
            // 
            this.numericEdgeThreshold.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericEdgeThreshold.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            resources.ApplyResources(this.numericEdgeThreshold, "numericEdgeThreshold");
            this.numericEdgeThreshold.Name = "numericEdgeThreshold";
            // 
            // chkRange
            // 
            resources.ApplyResources(this.chkRange, "chkRange");
            this.chkRange.Name = "chkRange";
            // 
            // numericRange
            // 
            this.numericRange.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericRange.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            resources.ApplyResources(this.numericRange, "numericRange");
            this.numericRange.Name = "numericRange";
            // 
            // chkGrayScale
            // 
            resources.ApplyResources(this.chkGrayScale, "chkGrayScale");
            this.chkGrayScale.Name = "chkGrayScale";
            // 
            // comboGrayScale
            // 
            this.comboGrayScale.Items.AddRange(new object[] {
            resources.GetString("comboGrayScale.Items"),
            resources.GetString("comboGrayScale.Items1"),
            resources.GetString("comboGrayScale.Items2"),
            resources.GetString("comboGrayScale.Items3")});
            this.comboGrayScale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboGrayScale, "comboGrayScale");
            this.comboGrayScale.Name = "comboGrayScale";
            // 
            // chkHorizontalVerticalOnly
            // 
            resources.ApplyResources(this.chkHorizontalVerticalOnly, "chkHorizontalVerticalOnly");
            this.chkHorizontalVerticalOnly.Name = "chkHorizontalVerticalOnly";
            // 
            // chkShading
            // 
            resources.ApplyResources(this.chkShading, "chkShading");
            this.chkShading.Name = "chkShading";
            // 
            // chkPreviewTransparent
            // 
            resources.ApplyResources(this.chkPreviewTransparent, "chkPreviewTransparent");
            this.chkPreviewTransparent.Name = "chkPreviewTransparent";
            // 
            // chkMatchAfterGrid
            // 
            resources.ApplyResources(this.chkMatchAfterGrid, "chkMatchAfterGrid");
            this.chkMatchAfterGrid.Name = "chkMatchAfterGrid";
            // 
            // chkMatchAfterOpenProject
            // 
            resources.ApplyResources(this.chkMatchAfterOpenProject, "chkMatchAfterOpenProject");
            this.chkMatchAfterOpenProject.Name = "chkMatchAfterOpenProject";
            // 
            // chkMatchAfterScan
            // 
            resources.ApplyResources(this.chkMatchAfterScan, "chkMatchAfterScan");
            this.chkMatchAfterScan.Name = "chkMatchAfterScan";
            // 
            // chkTilingAfterScan
            // 
            resources.ApplyResources(this.chkTilingAfterScan, "chkTilingAfterScan");
            this.chkTilingAfterScan.Name = "chkTilingAfterScan";
            // 
            // tabCapture
            // 
            this.tabCapture.Controls.Add(this.captureControl);
            resources.ApplyResources(this.tabCapture, "tabCapture");
            this.tabCapture.Name = "tabCapture";
            // 
            // captureControl
            // 
            resources.ApplyResources(this.captureControl, "captureControl");
            this.captureControl.Name = "captureControl";
            // 
            // tabBackRemove
            // 
            this.tabBackRemove.Controls.Add(this.radioBackRemove);
            this.tabBackRemove.Controls.Add(this.buttonBackRemove);
            this.tabBackRemove.Controls.Add(this.radioBackGroundImage);
            this.tabBackRemove.Controls.Add(this.textBackGround);
            this.tabBackRemove.Controls.Add(this.buttonBackGround);
            resources.ApplyResources(this.tabBackRemove, "tabBackRemove");
            this.tabBackRemove.Name = "tabBackRemove";
            // 
            // radioBackRemove
            // 
            resources.ApplyResources(this.radioBackRemove, "radioBackRemove");
            this.radioBackRemove.Name = "radioBackRemove";
            // 
            // buttonBackRemove
            // 
            resources.ApplyResources(this.buttonBackRemove, "buttonBackRemove");
            this.buttonBackRemove.Name = "buttonBackRemove";
            this.buttonBackRemove.Click += new System.EventHandler(this.buttonBackRemove_Click);
            // 
            // radioBackGroundImage
            // 
            resources.ApplyResources(this.radioBackGroundImage, "radioBackGroundImage");
            this.radioBackGroundImage.Name = "radioBackGroundImage";
            // 
            // textBackGround
            // 
            this.textBackGround.ReadOnly = true;
            resources.ApplyResources(this.textBackGround, "textBackGround");
            this.textBackGround.Name = "textBackGround";
            // 
            // buttonBackGround
            // 
            resources.ApplyResources(this.buttonBackGround, "buttonBackGround");
            this.buttonBackGround.Name = "buttonBackGround";
            this.buttonBackGround.Click += new System.EventHandler(this.buttonBackGround_Click);
            // 
            // tabOthers
            // 
            this.tabOthers.Controls.Add(this.chkD3ShapeInvert);
            resources.ApplyResources(this.tabOthers, "tabOthers");
            this.tabOthers.Name = "tabOthers";
            // 
            // chkD3ShapeInvert
            // 
            resources.ApplyResources(this.chkD3ShapeInvert, "chkD3ShapeInvert");
            this.chkD3ShapeInvert.Name = "chkD3ShapeInvert";
            // 
            // tabStage
            // 
            this.tabStage.Controls.Add(this.groupXYStage);
            this.tabStage.Controls.Add(this.groupZStage);
            this.tabStage.Controls.Add(this.groupAutoFocus);
            this.tabStage.Controls.Add(this.labelStageNote);
            resources.ApplyResources(this.tabStage, "tabStage");
            this.tabStage.Name = "tabStage";
            // 
            // groupXYStage
            // 
            this.groupXYStage.Controls.Add(this.labelXYStageModel);
            this.groupXYStage.Controls.Add(this.comboXYStageModel);
            this.groupXYStage.Controls.Add(this.labelXYComPort);
            this.groupXYStage.Controls.Add(this.numericXYComPort);
            this.groupXYStage.Controls.Add(this.labelXYBaudRate);
            this.groupXYStage.Controls.Add(this.numericXYBaudRate);
            this.groupXYStage.Controls.Add(this.chkYAxisDisabled);
            resources.ApplyResources(this.groupXYStage, "groupXYStage");
            this.groupXYStage.Name = "groupXYStage";
            // 
            // labelXYStageModel
            // 
            resources.ApplyResources(this.labelXYStageModel, "labelXYStageModel");
            this.labelXYStageModel.Name = "labelXYStageModel";
            // 
            // comboXYStageModel
            // 
            this.comboXYStageModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboXYStageModel, "comboXYStageModel");
            this.comboXYStageModel.Name = "comboXYStageModel";
            // 
            // labelXYComPort
            // 
            resources.ApplyResources(this.labelXYComPort, "labelXYComPort");
            this.labelXYComPort.Name = "labelXYComPort";
            // 
            // numericXYComPort
            // 
            this.numericXYComPort.Maximum = new decimal(new int[] {
            256,
            0,
            0,
            0});
            this.numericXYComPort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            resources.ApplyResources(this.numericXYComPort, "numericXYComPort");
            this.numericXYComPort.Name = "numericXYComPort";
            // 
            // labelXYBaudRate
            // 
            resources.ApplyResources(this.labelXYBaudRate, "labelXYBaudRate");
            this.labelXYBaudRate.Name = "labelXYBaudRate";
            // 
            // numericXYBaudRate
            // 
            this.numericXYBaudRate.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.numericXYBaudRate.Minimum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            resources.ApplyResources(this.numericXYBaudRate, "numericXYBaudRate");
            this.numericXYBaudRate.Name = "numericXYBaudRate";
            // 
            // chkYAxisDisabled
            // 
            resources.ApplyResources(this.chkYAxisDisabled, "chkYAxisDisabled");
            this.chkYAxisDisabled.Name = "chkYAxisDisabled";
            // 
            // groupZStage
            // 
            this.groupZStage.Controls.Add(this.labelZStageModel);
            this.groupZStage.Controls.Add(this.comboZStageModel);
            this.groupZStage.Controls.Add(this.labelZComPort);
            this.groupZStage.Controls.Add(this.numericZComPort);
            this.groupZStage.Controls.Add(this.labelZBaudRate);
            this.groupZStage.Controls.Add(this.numericZBaudRate);
            resources.ApplyResources(this.groupZStage, "groupZStage");
            this.groupZStage.Name = "groupZStage";
            // 
            // labelZStageModel
            // 
            resources.ApplyResources(this.labelZStageModel, "labelZStageModel");
            this.labelZStageModel.Name = "labelZStageModel";
            // 
            // comboZStageModel
            // 
            this.comboZStageModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboZStageModel, "comboZStageModel");
            this.comboZStageModel.Name = "comboZStageModel";
            // 
            // labelZComPort
            // 
            resources.ApplyResources(this.labelZComPort, "labelZComPort");
            this.labelZComPort.Name = "labelZComPort";
            // 
            // numericZComPort
            // 
            this.numericZComPort.Maximum = new decimal(new int[] {
            256,
            0,
            0,
            0});
            this.numericZComPort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            resources.ApplyResources(this.numericZComPort, "numericZComPort");
            this.numericZComPort.Name = "numericZComPort";
            // 
            // labelZBaudRate
            // 
            resources.ApplyResources(this.labelZBaudRate, "labelZBaudRate");
            this.labelZBaudRate.Name = "labelZBaudRate";
            // 
            // numericZBaudRate
            // 
            this.numericZBaudRate.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.numericZBaudRate.Minimum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            resources.ApplyResources(this.numericZBaudRate, "numericZBaudRate");
            this.numericZBaudRate.Name = "numericZBaudRate";
            // 
            // groupAutoFocus
            // 
            this.groupAutoFocus.Controls.Add(this.labelAutoFocusModel);
            this.groupAutoFocus.Controls.Add(this.comboAutoFocusModel);
            this.groupAutoFocus.Controls.Add(this.labelAutoFocusComPort);
            this.groupAutoFocus.Controls.Add(this.numericAutoFocusComPort);
            resources.ApplyResources(this.groupAutoFocus, "groupAutoFocus");
            this.groupAutoFocus.Name = "groupAutoFocus";
            // 
            // labelAutoFocusModel
            // 
            resources.ApplyResources(this.labelAutoFocusModel, "labelAutoFocusModel");
            this.labelAutoFocusModel.Name = "labelAutoFocusModel";
            // 
            // comboAutoFocusModel
            // 
            this.comboAutoFocusModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboAutoFocusModel, "comboAutoFocusModel");
            this.comboAutoFocusModel.Name = "comboAutoFocusModel";
            // 
            // labelAutoFocusComPort
            // 
            resources.ApplyResources(this.labelAutoFocusComPort, "labelAutoFocusComPort");
            this.labelAutoFocusComPort.Name = "labelAutoFocusComPort";
            // 
            // numericAutoFocusComPort
            // 
            this.numericAutoFocusComPort.Maximum = new decimal(new int[] {
            256,
            0,
            0,
            0});
            this.numericAutoFocusComPort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            resources.ApplyResources(this.numericAutoFocusComPort, "numericAutoFocusComPort");
            this.numericAutoFocusComPort.Name = "numericAutoFocusComPort";
            // 
            // labelStageNote
            // 
            resources.ApplyResources(this.labelStageNote, "labelStageNote");
            this.labelStageNote.Name = "labelStageNote";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            // 
            // FormCommonProperty
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.buttonCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tabs);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Name = "FormCommonProperty";
            ((System.ComponentModel.ISupportInitialize)(this.numericEdgeThreshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericRange)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericXYComPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericXYBaudRate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericZComPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericZBaudRate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericAutoFocusComPort)).EndInit();
            this.tabs.ResumeLayout(false);
            this.tabs.PerformLayout();
            this.tabMatching.ResumeLayout(false);
            this.tabMatching.PerformLayout();
            this.tabCapture.ResumeLayout(false);
            this.tabCapture.PerformLayout();
            this.tabBackRemove.ResumeLayout(false);
            this.tabBackRemove.PerformLayout();
            this.tabOthers.ResumeLayout(false);
            this.tabOthers.PerformLayout();
            this.tabStage.ResumeLayout(false);
            this.tabStage.PerformLayout();
            this.groupXYStage.ResumeLayout(false);
            this.groupXYStage.PerformLayout();
            this.groupZStage.ResumeLayout(false);
            this.groupZStage.PerformLayout();
            this.groupAutoFocus.ResumeLayout(false);
            this.groupAutoFocus.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TabControl tabs;
        private System.Windows.Forms.TabPage tabMatching;
        private System.Windows.Forms.Label labelTemplateSize;
        private System.Windows.Forms.ComboBox comboTemplateSize;
        private System.Windows.Forms.Label labelSearchSize;
        private System.Windows.Forms.ComboBox comboSearchSize;
        private System.Windows.Forms.Label labelQuality;
        private System.Windows.Forms.ComboBox comboQuality;
        private System.Windows.Forms.CheckBox chkSize;
        private System.Windows.Forms.ComboBox comboSize;
        private System.Windows.Forms.CheckBox chkEdge;
        private System.Windows.Forms.ComboBox comboEdgeType;
        private System.Windows.Forms.NumericUpDown numericEdgeThreshold;
        private System.Windows.Forms.CheckBox chkRange;
        private System.Windows.Forms.NumericUpDown numericRange;
        private System.Windows.Forms.CheckBox chkGrayScale;
        private System.Windows.Forms.ComboBox comboGrayScale;
        private System.Windows.Forms.CheckBox chkHorizontalVerticalOnly;
        private System.Windows.Forms.CheckBox chkShading;
        private System.Windows.Forms.CheckBox chkPreviewTransparent;
        private System.Windows.Forms.CheckBox chkMatchAfterGrid;
        private System.Windows.Forms.CheckBox chkMatchAfterOpenProject;
        private System.Windows.Forms.CheckBox chkMatchAfterScan;
        private System.Windows.Forms.CheckBox chkTilingAfterScan;
        private System.Windows.Forms.TabPage tabCapture;
        private eTiling.CapturePropertyControl captureControl;
        private System.Windows.Forms.TabPage tabBackRemove;
        private System.Windows.Forms.RadioButton radioBackRemove;
        private System.Windows.Forms.Button buttonBackRemove;
        private System.Windows.Forms.RadioButton radioBackGroundImage;
        private System.Windows.Forms.TextBox textBackGround;
        private System.Windows.Forms.Button buttonBackGround;
        private System.Windows.Forms.TabPage tabOthers;
        private System.Windows.Forms.CheckBox chkD3ShapeInvert;
        private System.Windows.Forms.TabPage tabStage;
        private System.Windows.Forms.GroupBox groupXYStage;
        private System.Windows.Forms.Label labelXYStageModel;
        private System.Windows.Forms.ComboBox comboXYStageModel;
        private System.Windows.Forms.Label labelXYComPort;
        private System.Windows.Forms.NumericUpDown numericXYComPort;
        private System.Windows.Forms.Label labelXYBaudRate;
        private System.Windows.Forms.NumericUpDown numericXYBaudRate;
        private System.Windows.Forms.CheckBox chkYAxisDisabled;
        private System.Windows.Forms.GroupBox groupZStage;
        private System.Windows.Forms.Label labelZStageModel;
        private System.Windows.Forms.ComboBox comboZStageModel;
        private System.Windows.Forms.Label labelZComPort;
        private System.Windows.Forms.NumericUpDown numericZComPort;
        private System.Windows.Forms.Label labelZBaudRate;
        private System.Windows.Forms.NumericUpDown numericZBaudRate;
        private System.Windows.Forms.GroupBox groupAutoFocus;
        private System.Windows.Forms.Label labelAutoFocusModel;
        private System.Windows.Forms.ComboBox comboAutoFocusModel;
        private System.Windows.Forms.Label labelAutoFocusComPort;
        private System.Windows.Forms.NumericUpDown numericAutoFocusComPort;
        private System.Windows.Forms.Label labelStageNote;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
