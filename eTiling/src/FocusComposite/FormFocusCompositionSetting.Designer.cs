namespace eTiling.FocusComposite
{
    partial class FormFocusCompositionSetting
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormFocusCompositionSetting));
            this.labelFocusWindow = new System.Windows.Forms.Label();
            this.numericFocusWindow = new System.Windows.Forms.NumericUpDown();
            this.labelFocusWindowNote = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericFocusWindow)).BeginInit();
            this.SuspendLayout();
            // 
            // labelFocusWindow
            // 
            resources.ApplyResources(this.labelFocusWindow, "labelFocusWindow");
            this.labelFocusWindow.Name = "labelFocusWindow";
            // 
            // numericFocusWindow
            // 
            this.numericFocusWindow.Increment = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numericFocusWindow.Maximum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.numericFocusWindow.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            resources.ApplyResources(this.numericFocusWindow, "numericFocusWindow");
            this.numericFocusWindow.Name = "numericFocusWindow";
            this.numericFocusWindow.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // labelFocusWindowNote
            // 
            resources.ApplyResources(this.labelFocusWindowNote, "labelFocusWindowNote");
            this.labelFocusWindowNote.Name = "labelFocusWindowNote";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // FormFocusCompositionSetting
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.buttonCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.labelFocusWindow);
            this.Controls.Add(this.numericFocusWindow);
            this.Controls.Add(this.labelFocusWindowNote);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Name = "FormFocusCompositionSetting";
            ((System.ComponentModel.ISupportInitialize)(this.numericFocusWindow)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelFocusWindow;
        private System.Windows.Forms.NumericUpDown numericFocusWindow;
        private System.Windows.Forms.Label labelFocusWindowNote;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
