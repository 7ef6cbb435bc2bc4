namespace eTiling
{
    partial class FormExport
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormExport));
            this.groupResolution = new System.Windows.Forms.GroupBox();
            this.radioPixelSize = new System.Windows.Forms.RadioButton();
            this.radioHalf = new System.Windows.Forms.RadioButton();
            this.radioQuarter = new System.Windows.Forms.RadioButton();
            this.radioOptionalSize = new System.Windows.Forms.RadioButton();
            this.numericOptionalSize = new System.Windows.Forms.NumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.groupColor = new System.Windows.Forms.GroupBox();
            this.buttonBackColor = new System.Windows.Forms.Button();
            this.btnDisplayRange = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radOutput2D = new System.Windows.Forms.RadioButton();
            this.radOutput3D = new System.Windows.Forms.RadioButton();
            this.chkBrend = new System.Windows.Forms.CheckBox();
            this.buttonPreview = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.comboDivide = new System.Windows.Forms.ComboBox();
            this.groupScale = new System.Windows.Forms.GroupBox();
            this.checkScale = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.chkTransferM3D = new System.Windows.Forms.CheckBox();
            this.buttonSendTo = new System.Windows.Forms.Button();
            this.chkFillOverlapFixedValue = new System.Windows.Forms.CheckBox();
            this.pnlDrawBorderFixedValue = new System.Windows.Forms.Panel();
            this.numericBorderWidth = new System.Windows.Forms.NumericUpDown();
            this.chkDrawBorderFixedValue = new System.Windows.Forms.CheckBox();
            this.chkCorrect = new System.Windows.Forms.CheckBox();
            this.buttonCorrectSetting = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.radExcludeBGEnabled = new System.Windows.Forms.RadioButton();
            this.radExcludeBGDisabled = new System.Windows.Forms.RadioButton();
            this.picturePreview = new System.Windows.Forms.PictureBox();
            this.groupResolution.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericOptionalSize)).BeginInit();
            this.groupColor.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupScale.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.pnlDrawBorderFixedValue.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericBorderWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picturePreview)).BeginInit();
            this.SuspendLayout();
            // 
            // groupResolution
            // 
            this.groupResolution.Controls.Add(this.radioPixelSize);
            this.groupResolution.Controls.Add(this.radioHalf);
            this.groupResolution.Controls.Add(this.radioQuarter);
            this.groupResolution.Controls.Add(this.radioOptionalSize);
            this.groupResolution.Controls.Add(this.numericOptionalSize);
            this.groupResolution.Controls.Add(this.label9);
            resources.ApplyResources(this.groupResolution, "groupResolution");
            this.groupResolution.Name = "groupResolution";
            this.groupResolution.TabStop = false;
            // 
            // radioPixelSize
            // 
            this.radioPixelSize.Checked = true;
            resources.ApplyResources(this.radioPixelSize, "radioPixelSize");
            this.radioPixelSize.Name = "radioPixelSize";
            // 
            // radioHalf
            // 
            resources.ApplyResources(this.radioHalf, "radioHalf");
            this.radioHalf.Name = "radioHalf";
            // 
            // radioQuarter
            // 
            resources.ApplyResources(this.radioQuarter, "radioQuarter");
            this.radioQuarter.Name = "radioQuarter";
            // 
            // radioOptionalSize
            // 
            resources.ApplyResources(this.radioOptionalSize, "radioOptionalSize");
            this.radioOptionalSize.Name = "radioOptionalSize";
            // 
            // numericOptionalSize
            // 
            resources.ApplyResources(this.numericOptionalSize, "numericOptionalSize");
            this.numericOptionalSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericOptionalSize.Name = "numericOptionalSize";
            this.numericOptionalSize.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // groupColor
            // 
            this.groupColor.Controls.Add(this.buttonBackColor);
            this.groupColor.Controls.Add(this.btnDisplayRange);
            resources.ApplyResources(this.groupColor, "groupColor");
            this.groupColor.Name = "groupColor";
            this.groupColor.TabStop = false;
            // 
            // buttonBackColor
            // 
            resources.ApplyResources(this.buttonBackColor, "buttonBackColor");
            this.buttonBackColor.Name = "buttonBackColor";
            this.buttonBackColor.Click += new System.EventHandler(this.buttonBackColor_Click);
            // 
            // btnDisplayRange
            // 
            resources.ApplyResources(this.btnDisplayRange, "btnDisplayRange");
            this.btnDisplayRange.Name = "btnDisplayRange";
            this.btnDisplayRange.Click += new System.EventHandler(this.btnDisplayRange_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radOutput2D);
            this.groupBox1.Controls.Add(this.radOutput3D);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // radOutput2D
            // 
            this.radOutput2D.Checked = true;
            resources.ApplyResources(this.radOutput2D, "radOutput2D");
            this.radOutput2D.Name = "radOutput2D";
            // 
            // radOutput3D
            // 
            this.radOutput3D.Enabled = false;
            resources.ApplyResources(this.radOutput3D, "radOutput3D");
            this.radOutput3D.Name = "radOutput3D";
            // 
            // chkBrend
            // 
            this.chkBrend.Checked = true;
            this.chkBrend.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.chkBrend, "chkBrend");
            this.chkBrend.Name = "chkBrend";
            // 
            // buttonPreview
            // 
            resources.ApplyResources(this.buttonPreview, "buttonPreview");
            this.buttonPreview.Name = "buttonPreview";
            this.buttonPreview.Click += new System.EventHandler(this.buttonPreview_Click);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // comboDivide
            // 
            this.comboDivide.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboDivide.Items.AddRange(new object[] {
            resources.GetString("comboDivide.Items"),
            resources.GetString("comboDivide.Items1"),
            resources.GetString("comboDivide.Items2"),
            resources.GetString("comboDivide.Items3")});
            resources.ApplyResources(this.comboDivide, "comboDivide");
            this.comboDivide.Name = "comboDivide";
            // 
            // groupScale
            // 
            this.groupScale.Controls.Add(this.checkScale);
            resources.ApplyResources(this.groupScale, "groupScale");
            this.groupScale.Name = "groupScale";
            this.groupScale.TabStop = false;
            // 
            // checkScale
            // 
            resources.ApplyResources(this.checkScale, "checkScale");
            this.checkScale.Name = "checkScale";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.chkTransferM3D);
            this.groupBox2.Controls.Add(this.buttonSendTo);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // chkTransferM3D
            // 
            resources.ApplyResources(this.chkTransferM3D, "chkTransferM3D");
            this.chkTransferM3D.Name = "chkTransferM3D";
            // 
            // buttonSendTo
            // 
            resources.ApplyResources(this.buttonSendTo, "buttonSendTo");
            this.buttonSendTo.Name = "buttonSendTo";
            this.buttonSendTo.Click += new System.EventHandler(this.buttonSendTo_Click);
            // 
            // chkFillOverlapFixedValue
            // 
            resources.ApplyResources(this.chkFillOverlapFixedValue, "chkFillOverlapFixedValue");
            this.chkFillOverlapFixedValue.Name = "chkFillOverlapFixedValue";
            // 
            // pnlDrawBorderFixedValue
            // 
            this.pnlDrawBorderFixedValue.Controls.Add(this.numericBorderWidth);
            resources.ApplyResources(this.pnlDrawBorderFixedValue, "pnlDrawBorderFixedValue");
            this.pnlDrawBorderFixedValue.Name = "pnlDrawBorderFixedValue";
            // 
            // numericBorderWidth
            // 
            resources.ApplyResources(this.numericBorderWidth, "numericBorderWidth");
            this.numericBorderWidth.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.numericBorderWidth.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericBorderWidth.Name = "numericBorderWidth";
            this.numericBorderWidth.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // chkDrawBorderFixedValue
            // 
            resources.ApplyResources(this.chkDrawBorderFixedValue, "chkDrawBorderFixedValue");
            this.chkDrawBorderFixedValue.Name = "chkDrawBorderFixedValue";
            // 
            // chkCorrect
            // 
            this.chkCorrect.Checked = true;
            this.chkCorrect.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.chkCorrect, "chkCorrect");
            this.chkCorrect.Name = "chkCorrect";
            // 
            // buttonCorrectSetting
            // 
            resources.ApplyResources(this.buttonCorrectSetting, "buttonCorrectSetting");
            this.buttonCorrectSetting.Name = "buttonCorrectSetting";
            this.buttonCorrectSetting.Click += new System.EventHandler(this.buttonCorrectSetting_Click);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // radExcludeBGEnabled
            // 
            resources.ApplyResources(this.radExcludeBGEnabled, "radExcludeBGEnabled");
            this.radExcludeBGEnabled.Name = "radExcludeBGEnabled";
            // 
            // radExcludeBGDisabled
            // 
            this.radExcludeBGDisabled.Checked = true;
            resources.ApplyResources(this.radExcludeBGDisabled, "radExcludeBGDisabled");
            this.radExcludeBGDisabled.Name = "radExcludeBGDisabled";
            // 
            // picturePreview
            // 
            resources.ApplyResources(this.picturePreview, "picturePreview");
            this.picturePreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picturePreview.Name = "picturePreview";
            this.picturePreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picturePreview.TabStop = false;
            // 
            // FormExport
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.groupResolution);
            this.Controls.Add(this.groupColor);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.chkBrend);
            this.Controls.Add(this.buttonPreview);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.comboDivide);
            this.Controls.Add(this.groupScale);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.chkFillOverlapFixedValue);
            this.Controls.Add(this.pnlDrawBorderFixedValue);
            this.Controls.Add(this.chkDrawBorderFixedValue);
            this.Controls.Add(this.chkCorrect);
            this.Controls.Add(this.buttonCorrectSetting);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.radExcludeBGEnabled);
            this.Controls.Add(this.radExcludeBGDisabled);
            this.Controls.Add(this.picturePreview);
            this.MinimizeBox = false;
            this.Name = "FormExport";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.groupResolution.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericOptionalSize)).EndInit();
            this.groupColor.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupScale.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.pnlDrawBorderFixedValue.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericBorderWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picturePreview)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        protected System.Windows.Forms.GroupBox groupResolution;
        protected System.Windows.Forms.RadioButton radioPixelSize;
        protected System.Windows.Forms.RadioButton radioHalf;
        protected System.Windows.Forms.RadioButton radioQuarter;
        protected System.Windows.Forms.RadioButton radioOptionalSize;
        protected System.Windows.Forms.NumericUpDown numericOptionalSize;
        protected System.Windows.Forms.Label label9;
        protected System.Windows.Forms.GroupBox groupColor;
        protected System.Windows.Forms.Button btnDisplayRange;
        protected System.Windows.Forms.GroupBox groupBox1;
        protected System.Windows.Forms.RadioButton radOutput2D;
        protected System.Windows.Forms.CheckBox chkBrend;
        protected System.Windows.Forms.Button buttonPreview;
        protected System.Windows.Forms.Button buttonOK;
        protected System.Windows.Forms.ComboBox comboDivide;
        protected System.Windows.Forms.GroupBox groupScale;
        protected System.Windows.Forms.CheckBox checkScale;
        protected System.Windows.Forms.GroupBox groupBox2;
        protected System.Windows.Forms.CheckBox chkTransferM3D;
        protected System.Windows.Forms.Button buttonSendTo;
        protected System.Windows.Forms.CheckBox chkFillOverlapFixedValue;
        protected System.Windows.Forms.Panel pnlDrawBorderFixedValue;
        protected System.Windows.Forms.CheckBox chkDrawBorderFixedValue;
        protected System.Windows.Forms.CheckBox chkCorrect;
        protected System.Windows.Forms.Button buttonCorrectSetting;
        protected System.Windows.Forms.Label label10;
        protected System.Windows.Forms.RadioButton radExcludeBGEnabled;
        protected System.Windows.Forms.RadioButton radExcludeBGDisabled;
        private System.Windows.Forms.RadioButton radOutput3D;
        private System.Windows.Forms.Button buttonBackColor;
        private System.Windows.Forms.NumericUpDown numericBorderWidth;
        private System.Windows.Forms.PictureBox picturePreview;
    }
}
