namespace eTiling
{
    partial class CaptureFileNamePropertyControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Cleans up any resources being used.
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CaptureFileNamePropertyControl));
            this.labelPrefix = new System.Windows.Forms.Label();
            this.textPrefix = new System.Windows.Forms.TextBox();
            this.labelDigit = new System.Windows.Forms.Label();
            this.numericDigit = new System.Windows.Forms.NumericUpDown();
            this.labelFormat = new System.Windows.Forms.Label();
            this.comboFormat = new System.Windows.Forms.ComboBox();
            this.comboQuality = new System.Windows.Forms.ComboBox();
            this.labelSampleTitle = new System.Windows.Forms.Label();
            this.labelSample = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericDigit)).BeginInit();
            this.SuspendLayout();
            // 
            // labelPrefix
            // 
            resources.ApplyResources(this.labelPrefix, "labelPrefix");
            this.labelPrefix.Name = "labelPrefix";
            // 
            // textPrefix
            // 
            resources.ApplyResources(this.textPrefix, "textPrefix");
            this.textPrefix.Name = "textPrefix";
            this.textPrefix.TextChanged += new System.EventHandler(this.fileNameSetting_Changed);
            // 
            // labelDigit
            // 
            resources.ApplyResources(this.labelDigit, "labelDigit");
            this.labelDigit.Name = "labelDigit";
            // 
            // numericDigit
            // 
            resources.ApplyResources(this.numericDigit, "numericDigit");
            this.numericDigit.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.numericDigit.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericDigit.Name = "numericDigit";
            this.numericDigit.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.numericDigit.ValueChanged += new System.EventHandler(this.fileNameSetting_Changed);
            // 
            // labelFormat
            // 
            resources.ApplyResources(this.labelFormat, "labelFormat");
            this.labelFormat.Name = "labelFormat";
            // 
            // comboFormat
            // 
            this.comboFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboFormat.Items.AddRange(new object[] {
            resources.GetString("comboFormat.Items"),
            resources.GetString("comboFormat.Items1"),
            resources.GetString("comboFormat.Items2")});
            resources.ApplyResources(this.comboFormat, "comboFormat");
            this.comboFormat.Name = "comboFormat";
            this.comboFormat.SelectedIndexChanged += new System.EventHandler(this.fileNameSetting_Changed);
            // 
            // comboQuality
            // 
            this.comboQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboQuality.Items.AddRange(new object[] {
            resources.GetString("comboQuality.Items"),
            resources.GetString("comboQuality.Items1"),
            resources.GetString("comboQuality.Items2")});
            resources.ApplyResources(this.comboQuality, "comboQuality");
            this.comboQuality.Name = "comboQuality";
            this.comboQuality.SelectedIndexChanged += new System.EventHandler(this.fileNameSetting_Changed);
            // 
            // labelSampleTitle
            // 
            resources.ApplyResources(this.labelSampleTitle, "labelSampleTitle");
            this.labelSampleTitle.Name = "labelSampleTitle";
            // 
            // labelSample
            // 
            resources.ApplyResources(this.labelSample, "labelSample");
            this.labelSample.Name = "labelSample";
            // 
            // CaptureFileNamePropertyControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.labelPrefix);
            this.Controls.Add(this.textPrefix);
            this.Controls.Add(this.labelDigit);
            this.Controls.Add(this.numericDigit);
            this.Controls.Add(this.labelFormat);
            this.Controls.Add(this.comboFormat);
            this.Controls.Add(this.comboQuality);
            this.Controls.Add(this.labelSampleTitle);
            this.Controls.Add(this.labelSample);
            this.Name = "CaptureFileNamePropertyControl";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.numericDigit)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelPrefix;
        private System.Windows.Forms.TextBox textPrefix;
        private System.Windows.Forms.Label labelDigit;
        private System.Windows.Forms.NumericUpDown numericDigit;
        private System.Windows.Forms.Label labelFormat;
        private System.Windows.Forms.ComboBox comboFormat;
        private System.Windows.Forms.ComboBox comboQuality;
        private System.Windows.Forms.Label labelSampleTitle;
        private System.Windows.Forms.Label labelSample;
    }
}
