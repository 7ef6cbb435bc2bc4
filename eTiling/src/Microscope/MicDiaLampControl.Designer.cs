namespace eTiling.Microscope
{
    partial class MicDiaLampControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MicDiaLampControl));
            this.grpDiaLamp = new System.Windows.Forms.GroupBox();
            this.btnDiaVoltageInc = new System.Windows.Forms.Button();
            this.lblDiaVoltageUnit = new System.Windows.Forms.Label();
            this.btnDiaVoltagePreset = new System.Windows.Forms.Button();
            this.btnDiaVoltageDec = new System.Windows.Forms.Button();
            this.nmrDiaVoltage = new System.Windows.Forms.NumericUpDown();
            this.trcDiaVoltage = new System.Windows.Forms.TrackBar();
            this.chkDiaLamp = new System.Windows.Forms.CheckBox();
            this.grpDiaLamp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nmrDiaVoltage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trcDiaVoltage)).BeginInit();
            this.SuspendLayout();
            // 
            // grpDiaLamp
            // 
            this.grpDiaLamp.Controls.Add(this.btnDiaVoltageInc);
            this.grpDiaLamp.Controls.Add(this.lblDiaVoltageUnit);
            this.grpDiaLamp.Controls.Add(this.btnDiaVoltagePreset);
            this.grpDiaLamp.Controls.Add(this.btnDiaVoltageDec);
            this.grpDiaLamp.Controls.Add(this.nmrDiaVoltage);
            this.grpDiaLamp.Controls.Add(this.trcDiaVoltage);
            this.grpDiaLamp.Controls.Add(this.chkDiaLamp);
            resources.ApplyResources(this.grpDiaLamp, "grpDiaLamp");
            this.grpDiaLamp.Name = "grpDiaLamp";
            this.grpDiaLamp.TabStop = false;
            // 
            // btnDiaVoltageInc
            // 
            resources.ApplyResources(this.btnDiaVoltageInc, "btnDiaVoltageInc");
            this.btnDiaVoltageInc.Name = "btnDiaVoltageInc";
            this.btnDiaVoltageInc.UseVisualStyleBackColor = true;
            this.btnDiaVoltageInc.Click += new System.EventHandler(this.btnDiaVoltageInc_Click);
            // 
            // lblDiaVoltageUnit
            // 
            resources.ApplyResources(this.lblDiaVoltageUnit, "lblDiaVoltageUnit");
            this.lblDiaVoltageUnit.Name = "lblDiaVoltageUnit";
            // 
            // btnDiaVoltagePreset
            // 
            resources.ApplyResources(this.btnDiaVoltagePreset, "btnDiaVoltagePreset");
            this.btnDiaVoltagePreset.Name = "btnDiaVoltagePreset";
            this.btnDiaVoltagePreset.UseVisualStyleBackColor = true;
            this.btnDiaVoltagePreset.Click += new System.EventHandler(this.btnDiaVoltagePreset_Click);
            // 
            // btnDiaVoltageDec
            // 
            resources.ApplyResources(this.btnDiaVoltageDec, "btnDiaVoltageDec");
            this.btnDiaVoltageDec.Name = "btnDiaVoltageDec";
            this.btnDiaVoltageDec.UseVisualStyleBackColor = true;
            this.btnDiaVoltageDec.Click += new System.EventHandler(this.btnDiaVoltageDec_Click);
            // 
            // nmrDiaVoltage
            // 
            this.nmrDiaVoltage.DecimalPlaces = 1;
            resources.ApplyResources(this.nmrDiaVoltage, "nmrDiaVoltage");
            this.nmrDiaVoltage.Maximum = new decimal(new int[] {
            12,
            0,
            0,
            0});
            this.nmrDiaVoltage.Name = "nmrDiaVoltage";
            this.nmrDiaVoltage.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nmrDiaVoltage.ValueChanged += new System.EventHandler(this.nmrDiaVoltage_ValueChanged);
            // 
            // trcDiaVoltage
            // 
            resources.ApplyResources(this.trcDiaVoltage, "trcDiaVoltage");
            this.trcDiaVoltage.Maximum = 120;
            this.trcDiaVoltage.Name = "trcDiaVoltage";
            this.trcDiaVoltage.TickFrequency = 10;
            this.trcDiaVoltage.Scroll += new System.EventHandler(this.trcDiaVoltage_Scroll);
            // 
            // chkDiaLamp
            // 
            resources.ApplyResources(this.chkDiaLamp, "chkDiaLamp");
            this.chkDiaLamp.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkDiaLamp.Name = "chkDiaLamp";
            this.chkDiaLamp.UseVisualStyleBackColor = true;
            this.chkDiaLamp.CheckedChanged += new System.EventHandler(this.chkDiaLamp_CheckedChanged);
            // 
            // MicDiaLampControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.grpDiaLamp);
            this.Name = "MicDiaLampControl";
            resources.ApplyResources(this, "$this");
            this.grpDiaLamp.ResumeLayout(false);
            this.grpDiaLamp.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nmrDiaVoltage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trcDiaVoltage)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox grpDiaLamp;
        private System.Windows.Forms.Button btnDiaVoltageInc;
        private System.Windows.Forms.Label lblDiaVoltageUnit;
        private System.Windows.Forms.Button btnDiaVoltagePreset;
        private System.Windows.Forms.Button btnDiaVoltageDec;
        private System.Windows.Forms.NumericUpDown nmrDiaVoltage;
        private System.Windows.Forms.TrackBar trcDiaVoltage;
        private System.Windows.Forms.CheckBox chkDiaLamp;
    }
}
