namespace MiraTo.Imaging.MFocus
{
    partial class FormFocusComposite
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows フォーム デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormFocusComposite));
			this.panelContainer = new System.Windows.Forms.Panel();
			this.labelFocus = new System.Windows.Forms.Label();
			this.labelLive = new System.Windows.Forms.Label();
			this.imagePanelFocus = new MiraTo.Imaging.ImagePanel();
			this.imagePanelLive = new MiraTo.Imaging.ImagePanel();
			this.timerLive = new System.Windows.Forms.Timer(this.components);
			this.groupDisplay = new System.Windows.Forms.GroupBox();
			this.radioButton2 = new eTiling.CustomControls.CustomRadioButton();
			this.radioButton1 = new eTiling.CustomControls.CustomRadioButton();
			this.radioLiveAndFocus = new eTiling.CustomControls.CustomRadioButton();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.groupMicroscope = new System.Windows.Forms.GroupBox();
			this.radioMicroscopeSubstance = new eTiling.CustomControls.CustomRadioButton();
			this.radioMicrosopeStd = new eTiling.CustomControls.CustomRadioButton();
			this.labelSpaceKey = new System.Windows.Forms.Label();
			this.labelSpaceKeyHint = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel4 = new System.Windows.Forms.Panel();
			this.radioMulti = new eTiling.CustomControls.RadioGroupBox();
			this.textCaptureNum = new System.Windows.Forms.TextBox();
			this.labelCapture = new System.Windows.Forms.Label();
			this.buttonMultiComposition = new System.Windows.Forms.Button();
			this.buttonMultiCapture = new System.Windows.Forms.Button();
			this.buttonSetting = new System.Windows.Forms.Button();
			this.radioKurutto = new eTiling.CustomControls.RadioGroupBox();
			this.buttonStop = new System.Windows.Forms.Button();
			this.buttonStart = new System.Windows.Forms.Button();
			this.buttonClear = new System.Windows.Forms.Button();
			this.panel3 = new System.Windows.Forms.Panel();
			this.checkZoomAuto = new eTiling.CustomControls.CustomCheckBox();
			this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
			this.toolTip = new eTiling.CustomControls.CustomToolTip(this.components);
			this.panelContainer.SuspendLayout();
			this.groupDisplay.SuspendLayout();
			this.groupMicroscope.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel4.SuspendLayout();
			this.radioMulti.SuspendLayout();
			this.radioKurutto.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelContainer
			// 
			resources.ApplyResources(this.panelContainer, "panelContainer");
			this.panelContainer.BackColor = System.Drawing.SystemColors.Window;
			this.panelContainer.Controls.Add(this.labelFocus);
			this.panelContainer.Controls.Add(this.labelLive);
			this.panelContainer.Controls.Add(this.imagePanelFocus);
			this.panelContainer.Controls.Add(this.imagePanelLive);
			this.panelContainer.Name = "panelContainer";
			// 
			// labelFocus
			// 
			this.labelFocus.BackColor = System.Drawing.SystemColors.WindowText;
			resources.ApplyResources(this.labelFocus, "labelFocus");
			this.labelFocus.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.labelFocus.Name = "labelFocus";
			// 
			// labelLive
			// 
			this.labelLive.BackColor = System.Drawing.SystemColors.WindowText;
			resources.ApplyResources(this.labelLive, "labelLive");
			this.labelLive.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.labelLive.Name = "labelLive";
			// 
			// imagePanelFocus
			// 
			resources.ApplyResources(this.imagePanelFocus, "imagePanelFocus");
			this.imagePanelFocus.AutoZoom = MiraTo.Imaging.AutoZoomType.Off;
			this.imagePanelFocus.BackColor = System.Drawing.SystemColors.ControlDark;
			this.imagePanelFocus.FrameColor = System.Drawing.Color.Red;
			this.imagePanelFocus.GridLineHorizontalInterval = 100;
			this.imagePanelFocus.GridLinesVisible = false;
			this.imagePanelFocus.GridLineVerticalInterval = 100;
			this.imagePanelFocus.HighSpeedDrawMode = false;
			this.imagePanelFocus.Name = "imagePanelFocus";
			this.imagePanelFocus.OverlapRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.imagePanelFocus.ResizeScale = 1D;
			this.imagePanelFocus.ROI = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.imagePanelFocus.RoiColor = System.Drawing.Color.Orange;
			this.imagePanelFocus.RoiWidth = 0;
			this.imagePanelFocus.ScaleAppear = null;
			this.imagePanelFocus.SourceImageCalibration = 1D;
			this.imagePanelFocus.VisibleFrame = false;
			this.imagePanelFocus.VisibleScale = false;
			this.imagePanelFocus.Zoom = 1D;
			this.imagePanelFocus.OnHScroll += new System.EventHandler(this.imagePanelFocus_OnScroll);
			this.imagePanelFocus.OnVScroll += new System.EventHandler(this.imagePanelFocus_OnScroll);
			// 
			// imagePanelLive
			// 
			resources.ApplyResources(this.imagePanelLive, "imagePanelLive");
			this.imagePanelLive.AutoZoom = MiraTo.Imaging.AutoZoomType.Off;
			this.imagePanelLive.BackColor = System.Drawing.SystemColors.ControlDark;
			this.imagePanelLive.FrameColor = System.Drawing.Color.Red;
			this.imagePanelLive.GridLineHorizontalInterval = 100;
			this.imagePanelLive.GridLinesVisible = false;
			this.imagePanelLive.GridLineVerticalInterval = 100;
			this.imagePanelLive.HighSpeedDrawMode = false;
			this.imagePanelLive.Name = "imagePanelLive";
			this.imagePanelLive.OverlapRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.imagePanelLive.ResizeScale = 1D;
			this.imagePanelLive.ROI = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.imagePanelLive.RoiColor = System.Drawing.Color.Orange;
			this.imagePanelLive.RoiWidth = 0;
			this.imagePanelLive.ScaleAppear = null;
			this.imagePanelLive.SourceImageCalibration = 1D;
			this.imagePanelLive.VisibleFrame = false;
			this.imagePanelLive.VisibleScale = false;
			this.imagePanelLive.Zoom = 1D;
			this.imagePanelLive.OnHScroll += new System.EventHandler(this.imagePanelLive_OnScroll);
			this.imagePanelLive.OnVScroll += new System.EventHandler(this.imagePanelLive_OnScroll);
			// 
			// timerLive
			// 
			this.timerLive.Tick += new System.EventHandler(this.timerLive_Tick);
			// 
			// groupDisplay
			// 
			resources.ApplyResources(this.groupDisplay, "groupDisplay");
			this.groupDisplay.Controls.Add(this.radioButton2);
			this.groupDisplay.Controls.Add(this.radioButton1);
			this.groupDisplay.Controls.Add(this.radioLiveAndFocus);
			this.groupDisplay.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupDisplay.Name = "groupDisplay";
			this.groupDisplay.TabStop = false;
			// 
			// radioButton2
			// 
			resources.ApplyResources(this.radioButton2, "radioButton2");
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonFocus_MouseDown);
			// 
			// radioButton1
			// 
			resources.ApplyResources(this.radioButton1, "radioButton1");
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonLive_MouseDown);
			// 
			// radioLiveAndFocus
			// 
			this.radioLiveAndFocus.Checked = true;
			resources.ApplyResources(this.radioLiveAndFocus, "radioLiveAndFocus");
			this.radioLiveAndFocus.Name = "radioLiveAndFocus";
			this.radioLiveAndFocus.TabStop = true;
			this.radioLiveAndFocus.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonBoth_MouseDown);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Click += new System.EventHandler(this.ultraButtonOK_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			// 
			// groupMicroscope
			// 
			resources.ApplyResources(this.groupMicroscope, "groupMicroscope");
			this.groupMicroscope.Controls.Add(this.radioMicroscopeSubstance);
			this.groupMicroscope.Controls.Add(this.radioMicrosopeStd);
			this.groupMicroscope.Name = "groupMicroscope";
			this.groupMicroscope.TabStop = false;
			// 
			// radioMicroscopeSubstance
			// 
			resources.ApplyResources(this.radioMicroscopeSubstance, "radioMicroscopeSubstance");
			this.radioMicroscopeSubstance.Name = "radioMicroscopeSubstance";
			this.radioMicroscopeSubstance.UseVisualStyleBackColor = true;
			// 
			// radioMicrosopeStd
			// 
			this.radioMicrosopeStd.Checked = true;
			resources.ApplyResources(this.radioMicrosopeStd, "radioMicrosopeStd");
			this.radioMicrosopeStd.Name = "radioMicrosopeStd";
			this.radioMicrosopeStd.TabStop = true;
			this.radioMicrosopeStd.UseVisualStyleBackColor = true;
			this.radioMicrosopeStd.CheckedChanged += new System.EventHandler(this.radioMicroscope_CheckedChanged);
			// 
			// labelSpaceKey
			// 
			resources.ApplyResources(this.labelSpaceKey, "labelSpaceKey");
			this.labelSpaceKey.Name = "labelSpaceKey";
			// 
			// labelSpaceKeyHint
			// 
			resources.ApplyResources(this.labelSpaceKeyHint, "labelSpaceKeyHint");
			this.labelSpaceKeyHint.Name = "labelSpaceKeyHint";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.panelContainer);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.panel4);
			this.panel2.Controls.Add(this.buttonOK);
			this.panel2.Controls.Add(this.buttonCancel);
			this.panel2.Controls.Add(this.groupMicroscope);
			this.panel2.Controls.Add(this.radioMulti);
			this.panel2.Controls.Add(this.radioKurutto);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.labelSpaceKeyHint);
			this.panel4.Controls.Add(this.label1);
			this.panel4.Controls.Add(this.labelSpaceKey);
			this.panel4.Controls.Add(this.label2);
			resources.ApplyResources(this.panel4, "panel4");
			this.panel4.Name = "panel4";
			// 
			// radioMulti
			// 
			resources.ApplyResources(this.radioMulti, "radioMulti");
			this.radioMulti.Checked = true;
			this.radioMulti.Controls.Add(this.textCaptureNum);
			this.radioMulti.Controls.Add(this.labelCapture);
			this.radioMulti.Controls.Add(this.buttonMultiComposition);
			this.radioMulti.Controls.Add(this.buttonMultiCapture);
			this.radioMulti.Controls.Add(this.buttonSetting);
			this.radioMulti.Group = this.radioKurutto;
			this.radioMulti.Name = "radioMulti";
			this.radioMulti.RadioButtonAutoSize = false;
			this.radioMulti.TabStop = false;
			this.radioMulti.CheckedChanged += new System.EventHandler(this.radioCompositionType_CheckedChanged);
			// 
			// textCaptureNum
			// 
			resources.ApplyResources(this.textCaptureNum, "textCaptureNum");
			this.textCaptureNum.Name = "textCaptureNum";
			this.textCaptureNum.ReadOnly = true;
			// 
			// labelCapture
			// 
			resources.ApplyResources(this.labelCapture, "labelCapture");
			this.labelCapture.Name = "labelCapture";
			// 
			// buttonMultiComposition
			// 
			resources.ApplyResources(this.buttonMultiComposition, "buttonMultiComposition");
			this.buttonMultiComposition.Name = "buttonMultiComposition";
			this.buttonMultiComposition.UseVisualStyleBackColor = true;
			this.buttonMultiComposition.Click += new System.EventHandler(this.buttonMultiComposition_Click);
			// 
			// buttonMultiCapture
			// 
			resources.ApplyResources(this.buttonMultiCapture, "buttonMultiCapture");
			this.buttonMultiCapture.Name = "buttonMultiCapture";
			this.buttonMultiCapture.UseVisualStyleBackColor = true;
			this.buttonMultiCapture.Click += new System.EventHandler(this.buttonMultiCapture_Click);
			// 
			// buttonSetting
			// 
			resources.ApplyResources(this.buttonSetting, "buttonSetting");
			this.buttonSetting.Name = "buttonSetting";
			this.buttonSetting.Click += new System.EventHandler(this.buttonSetting_Click);
			// 
			// radioKurutto
			// 
			resources.ApplyResources(this.radioKurutto, "radioKurutto");
			this.radioKurutto.Checked = false;
			this.radioKurutto.Controls.Add(this.buttonStop);
			this.radioKurutto.Controls.Add(this.buttonStart);
			this.radioKurutto.Controls.Add(this.buttonClear);
			this.radioKurutto.Group = null;
			this.radioKurutto.Name = "radioKurutto";
			this.radioKurutto.RadioButtonAutoSize = false;
			this.radioKurutto.TabStop = false;
			// 
			// buttonStop
			// 
			resources.ApplyResources(this.buttonStop, "buttonStop");
			this.buttonStop.Name = "buttonStop";
			this.buttonStop.UseVisualStyleBackColor = true;
			this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
			// 
			// buttonStart
			// 
			resources.ApplyResources(this.buttonStart, "buttonStart");
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.UseVisualStyleBackColor = true;
			this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
			// 
			// buttonClear
			// 
			resources.ApplyResources(this.buttonClear, "buttonClear");
			this.buttonClear.Name = "buttonClear";
			this.buttonClear.Click += new System.EventHandler(this.ultraButtonClear_Click);
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.groupDisplay);
			this.panel3.Controls.Add(this.checkZoomAuto);
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Name = "panel3";
			// 
			// checkZoomAuto
			// 
			resources.ApplyResources(this.checkZoomAuto, "checkZoomAuto");
			this.checkZoomAuto.Checked = true;
			this.checkZoomAuto.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkZoomAuto.Name = "checkZoomAuto";
			this.checkZoomAuto.CheckedChanged += new System.EventHandler(this.checkZoomAuto_CheckedChanged);
			// 
			// backgroundWorker
			// 
			this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
			this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWoker_RunWokerCompleted);
			// 
			// toolTip
			// 
			this.toolTip.OwnerDraw = true;
			// 
			// FormFocusComposite
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.panel2);
			this.MinimizeBox = false;
			this.Name = "FormFocusComposite";
			this.panelContainer.ResumeLayout(false);
			this.groupDisplay.ResumeLayout(false);
			this.groupMicroscope.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.panel4.PerformLayout();
			this.radioMulti.ResumeLayout(false);
			this.radioMulti.PerformLayout();
			this.radioKurutto.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);

        }

        #endregion

        private MiraTo.Imaging.ImagePanel imagePanelLive;
        private MiraTo.Imaging.ImagePanel imagePanelFocus;
        private System.Windows.Forms.Panel panelContainer;
        private System.Windows.Forms.Timer timerLive;
        private eTiling.CustomControls.CustomToolTip toolTip;
        private System.Windows.Forms.GroupBox groupDisplay;
        private eTiling.CustomControls.CustomRadioButton radioLiveAndFocus;
        private eTiling.CustomControls.CustomRadioButton radioButton1;
        private eTiling.CustomControls.CustomRadioButton radioButton2;
        private eTiling.CustomControls.CustomCheckBox checkZoomAuto;
        private System.Windows.Forms.Label labelLive;
        private System.Windows.Forms.Label labelFocus;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonClear;
        private System.Windows.Forms.Button buttonSetting;
        private System.Windows.Forms.Button buttonMultiComposition;
        private System.Windows.Forms.Button buttonMultiCapture;
        private System.Windows.Forms.TextBox textCaptureNum;
        private System.Windows.Forms.Label labelCapture;
        private System.Windows.Forms.GroupBox groupMicroscope;
        private eTiling.CustomControls.CustomRadioButton radioMicroscopeSubstance;
        private eTiling.CustomControls.CustomRadioButton radioMicrosopeStd;
        private System.Windows.Forms.Button buttonStart;
        private System.Windows.Forms.Button buttonStop;
        private System.Windows.Forms.Label labelSpaceKey;
        private System.Windows.Forms.Label labelSpaceKeyHint;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;

        protected eTiling.CustomControls.RadioGroupBox radioKurutto;
        private eTiling.CustomControls.RadioGroupBox radioMulti;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel4;

    }
}
