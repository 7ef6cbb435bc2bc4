namespace eTiling
{
    partial class FormExportCorrectionSetting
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormExportCorrectionSetting));
            this.labelHeightLo = new System.Windows.Forms.Label();
            this.numericHeightLo = new System.Windows.Forms.NumericUpDown();
            this.labelHeightHi = new System.Windows.Forms.Label();
            this.numericHeightHi = new System.Windows.Forms.NumericUpDown();
            this.buttonOK = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericHeightLo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericHeightHi)).BeginInit();
            this.SuspendLayout();
            // 
            // labelHeightLo
            // 
            resources.ApplyResources(this.labelHeightLo, "labelHeightLo");
            this.labelHeightLo.Name = "labelHeightLo";
            // 
            // numericHeightLo
            // 
            this.numericHeightLo.DecimalPlaces = 3;
            resources.ApplyResources(this.numericHeightLo, "numericHeightLo");
            this.numericHeightLo.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericHeightLo.Minimum = new decimal(new int[] {
            1000000,
            0,
            0,
            -2147483648});
            this.numericHeightLo.Name = "numericHeightLo";
            // 
            // labelHeightHi
            // 
            resources.ApplyResources(this.labelHeightHi, "labelHeightHi");
            this.labelHeightHi.Name = "labelHeightHi";
            // 
            // numericHeightHi
            // 
            this.numericHeightHi.DecimalPlaces = 3;
            resources.ApplyResources(this.numericHeightHi, "numericHeightHi");
            this.numericHeightHi.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericHeightHi.Minimum = new decimal(new int[] {
            1000000,
            0,
            0,
            -2147483648});
            this.numericHeightHi.Name = "numericHeightHi";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            // 
            // FormExportCorrectionSetting
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.labelHeightLo);
            this.Controls.Add(this.numericHeightLo);
            this.Controls.Add(this.labelHeightHi);
            this.Controls.Add(this.numericHeightHi);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormExportCorrectionSetting";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.numericHeightLo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericHeightHi)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelHeightLo;
        private System.Windows.Forms.NumericUpDown numericHeightLo;
        private System.Windows.Forms.Label labelHeightHi;
        private System.Windows.Forms.NumericUpDown numericHeightHi;
        private System.Windows.Forms.Button buttonOK;
    }
}
