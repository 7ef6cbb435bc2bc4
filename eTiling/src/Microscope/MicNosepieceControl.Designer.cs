namespace eTiling.Microscope
{
    partial class MicNosepieceControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MicNosepieceControl));
            this.grpNosepiece = new System.Windows.Forms.GroupBox();
            this.lblNosepieceReadonly = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnNosepieceForward = new System.Windows.Forms.Button();
            this.btnNosepieceReverse = new System.Windows.Forms.Button();
            this.cmbNosepiece = new eTiling.CustomControls.CustomComboBox();
            this.grpNosepiece.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpNosepiece
            // 
            this.grpNosepiece.Controls.Add(this.lblNosepieceReadonly);
            this.grpNosepiece.Controls.Add(this.label1);
            this.grpNosepiece.Controls.Add(this.btnNosepieceForward);
            this.grpNosepiece.Controls.Add(this.btnNosepieceReverse);
            this.grpNosepiece.Controls.Add(this.cmbNosepiece);
            resources.ApplyResources(this.grpNosepiece, "grpNosepiece");
            this.grpNosepiece.Name = "grpNosepiece";
            this.grpNosepiece.TabStop = false;
            // 
            // lblNosepieceReadonly
            // 
            resources.ApplyResources(this.lblNosepieceReadonly, "lblNosepieceReadonly");
            this.lblNosepieceReadonly.Name = "lblNosepieceReadonly";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btnNosepieceForward
            // 
            resources.ApplyResources(this.btnNosepieceForward, "btnNosepieceForward");
            this.btnNosepieceForward.Name = "btnNosepieceForward";
            this.btnNosepieceForward.UseVisualStyleBackColor = true;
            this.btnNosepieceForward.Click += new System.EventHandler(this.btnNosepieceForward_Click);
            // 
            // btnNosepieceReverse
            // 
            resources.ApplyResources(this.btnNosepieceReverse, "btnNosepieceReverse");
            this.btnNosepieceReverse.Name = "btnNosepieceReverse";
            this.btnNosepieceReverse.UseVisualStyleBackColor = true;
            this.btnNosepieceReverse.Click += new System.EventHandler(this.btnNosepieceReverse_Click);
            // 
            // cmbNosepiece
            // 
            resources.ApplyResources(this.cmbNosepiece, "cmbNosepiece");
            this.cmbNosepiece.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbNosepiece.FormattingEnabled = true;
            this.cmbNosepiece.Name = "cmbNosepiece";
            this.cmbNosepiece.SelectedIndexChanged += new System.EventHandler(this.cmbNosepiece_SelectedIndexChanged);
            // 
            // MicNosepieceControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.grpNosepiece);
            this.Name = "MicNosepieceControl";
            resources.ApplyResources(this, "$this");
            this.grpNosepiece.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox grpNosepiece;
        private System.Windows.Forms.Label lblNosepieceReadonly;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnNosepieceForward;
        private System.Windows.Forms.Button btnNosepieceReverse;
        private eTiling.CustomControls.CustomComboBox cmbNosepiece;
    }
}
