namespace eTiling.Stage
{
    partial class DummyStageForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DummyStageForm));
            this.textReceived = new System.Windows.Forms.TextBox();
            this.textReply = new System.Windows.Forms.TextBox();
            this.labelPosition = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textReceived
            // 
            this.textReceived.Multiline = true;
            this.textReceived.ReadOnly = true;
            this.textReceived.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            resources.ApplyResources(this.textReceived, "textReceived");
            this.textReceived.Name = "textReceived";
            // 
            // textReply
            // 
            resources.ApplyResources(this.textReply, "textReply");
            this.textReply.Name = "textReply";
            this.textReply.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textReply_KeyDown);
            // 
            // labelPosition
            // 
            resources.ApplyResources(this.labelPosition, "labelPosition");
            this.labelPosition.Name = "labelPosition";
            // 
            // DummyStageForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.textReceived);
            this.Controls.Add(this.textReply);
            this.Controls.Add(this.labelPosition);
            this.ShowInTaskbar = false;
            this.Name = "DummyStageForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox textReceived;
        private System.Windows.Forms.TextBox textReply;
        private System.Windows.Forms.Label labelPosition;
    }
}
