namespace eTiling.Microscope
{
    partial class MicObservationModeSetControl
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MicObservationModeSetControl));
            this.grpObservationMode = new System.Windows.Forms.GroupBox();
            this.cmbObservationMode = new eTiling.CustomControls.CustomComboBox();
            this.grpObservationMode.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpObservationMode
            // 
            this.grpObservationMode.Controls.Add(this.cmbObservationMode);
            resources.ApplyResources(this.grpObservationMode, "grpObservationMode");
            this.grpObservationMode.Name = "grpObservationMode";
            this.grpObservationMode.TabStop = false;
            // 
            // cmbObservationMode
            // 
            resources.ApplyResources(this.cmbObservationMode, "cmbObservationMode");
            this.cmbObservationMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbObservationMode.FormattingEnabled = true;
            this.cmbObservationMode.Name = "cmbObservationMode";
            this.cmbObservationMode.SelectedIndexChanged += new System.EventHandler(this.cmbObservationMode_SelectedIndexChanged);
            // 
            // MicObservationModeSetControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.grpObservationMode);
            this.Name = "MicObservationModeSetControl";
            resources.ApplyResources(this, "$this");
            this.grpObservationMode.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox grpObservationMode;
        private eTiling.CustomControls.CustomComboBox cmbObservationMode;
    }
}
