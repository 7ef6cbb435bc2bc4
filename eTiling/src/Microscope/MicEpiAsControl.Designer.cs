namespace eTiling.Microscope
{
    partial class MicEpiAsControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MicEpiAsControl));
            this.grpEpiAS = new System.Windows.Forms.GroupBox();
            this.btnEpiASInc = new System.Windows.Forms.Button();
            this.lblEpiASUnit = new System.Windows.Forms.Label();
            this.btnEpiASPreset = new System.Windows.Forms.Button();
            this.btnEpiASDec = new System.Windows.Forms.Button();
            this.nmrEpiAS = new eTiling.CustomControls.CustomNumericUpDown();
            this.trcEpiAS = new eTiling.CustomControls.CustomHorizontalTrackBar();
            this.grpEpiAS.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nmrEpiAS)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trcEpiAS)).BeginInit();
            this.SuspendLayout();
            // 
            // grpEpiAS
            // 
            this.grpEpiAS.Controls.Add(this.btnEpiASInc);
            this.grpEpiAS.Controls.Add(this.lblEpiASUnit);
            this.grpEpiAS.Controls.Add(this.btnEpiASPreset);
            this.grpEpiAS.Controls.Add(this.btnEpiASDec);
            this.grpEpiAS.Controls.Add(this.nmrEpiAS);
            this.grpEpiAS.Controls.Add(this.trcEpiAS);
            resources.ApplyResources(this.grpEpiAS, "grpEpiAS");
            this.grpEpiAS.Name = "grpEpiAS";
            this.grpEpiAS.TabStop = false;
            // 
            // btnEpiASInc
            // 
            resources.ApplyResources(this.btnEpiASInc, "btnEpiASInc");
            this.btnEpiASInc.Name = "btnEpiASInc";
            this.btnEpiASInc.UseVisualStyleBackColor = true;
            this.btnEpiASInc.Click += new System.EventHandler(this.btnEpiASInc_Click);
            // 
            // lblEpiASUnit
            // 
            resources.ApplyResources(this.lblEpiASUnit, "lblEpiASUnit");
            this.lblEpiASUnit.Name = "lblEpiASUnit";
            // 
            // btnEpiASPreset
            // 
            resources.ApplyResources(this.btnEpiASPreset, "btnEpiASPreset");
            this.btnEpiASPreset.Name = "btnEpiASPreset";
            this.btnEpiASPreset.UseVisualStyleBackColor = true;
            this.btnEpiASPreset.Click += new System.EventHandler(this.btnEpiASPreset_Click);
            // 
            // btnEpiASDec
            // 
            resources.ApplyResources(this.btnEpiASDec, "btnEpiASDec");
            this.btnEpiASDec.Name = "btnEpiASDec";
            this.btnEpiASDec.UseVisualStyleBackColor = true;
            this.btnEpiASDec.Click += new System.EventHandler(this.btnEpiASDec_Click);
            // 
            // nmrEpiAS
            // 
            this.nmrEpiAS.DecimalPlaces = 1;
            resources.ApplyResources(this.nmrEpiAS, "nmrEpiAS");
            this.nmrEpiAS.Maximum = new decimal(new int[] {
            85,
            0,
            0,
            65536});
            this.nmrEpiAS.Minimum = new decimal(new int[] {
            12,
            0,
            0,
            65536});
            this.nmrEpiAS.Name = "nmrEpiAS";
            this.nmrEpiAS.Value = new decimal(new int[] {
            12,
            0,
            0,
            65536});
            this.nmrEpiAS.ValueChanged += new System.EventHandler(this.nmrEpiAS_ValueChanged);
            // 
            // trcEpiAS
            // 
            resources.ApplyResources(this.trcEpiAS, "trcEpiAS");
            this.trcEpiAS.Maximum = 85;
            this.trcEpiAS.Minimum = 12;
            this.trcEpiAS.Name = "trcEpiAS";
            this.trcEpiAS.TickFrequency = 10;
            this.trcEpiAS.Value = 12;
            this.trcEpiAS.Scroll += new System.EventHandler(this.trcEpiAS_Scroll);
            // 
            // MicEpiAsControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.grpEpiAS);
            this.Name = "MicEpiAsControl";
            resources.ApplyResources(this, "$this");
            this.grpEpiAS.ResumeLayout(false);
            this.grpEpiAS.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nmrEpiAS)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trcEpiAS)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox grpEpiAS;
        private System.Windows.Forms.Button btnEpiASInc;
        private System.Windows.Forms.Label lblEpiASUnit;
        private System.Windows.Forms.Button btnEpiASPreset;
        private System.Windows.Forms.Button btnEpiASDec;
        private eTiling.CustomControls.CustomNumericUpDown nmrEpiAS;
        private eTiling.CustomControls.CustomHorizontalTrackBar trcEpiAS;
    }
}
