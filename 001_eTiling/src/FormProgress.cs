using System;
using System.Drawing;
using System.Windows.Forms;

namespace eTiling
{
    /// <summary>
    /// Progress dialog: a message, a progress bar, a sub-message, an optional preview check box
    /// and a cancel button that raises Canceled.
    /// </summary>
    public class FormProgress : FormProgressBase
    {
        private readonly Label labelMessage = new Label { Location = new Point(12, 12), Size = new Size(376, 36) };
        private readonly ProgressBar progressBar = new ProgressBar { Location = new Point(12, 52), Size = new Size(376, 20) };
        private readonly Label labelSubMessage = new Label { Location = new Point(12, 78), Size = new Size(376, 20) };
        private readonly CheckBox checkPreview = new CheckBox { Location = new Point(12, 106), Size = new Size(270, 24), Text = "Show the microscope image", Visible = false };
        private readonly Button buttonCancel = new Button { Location = new Point(300, 104), Size = new Size(88, 26), Text = "Cancel" };
        private bool enableCancelDialogResult = true;
        private bool isCanceled;

        public FormProgress()
        {
            this.Text = "Processing...";
            this.ClientSize = new Size(400, 140);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.Controls.AddRange(new Control[] { labelMessage, progressBar, labelSubMessage, checkPreview, buttonCancel });
            this.buttonCancel.Click += delegate
            {
                this.isCanceled = true;
                FireCancel();
                if (this.enableCancelDialogResult)
                {
                    this.DialogResult = DialogResult.Cancel;
                }
            };
        }

        public override bool VisibleCancelButton
        {
            set { buttonCancel.Visible = value; }
        }

        public override bool EnableCancelButton
        {
            set { buttonCancel.Enabled = value; }
        }

        /// <summary>
        /// Whether the cancel button also closes the dialog with DialogResult.Cancel.
        /// </summary>
        public override bool EnableCancelDialogResult
        {
            set { enableCancelDialogResult = value; }
        }

        public override string MessageText
        {
            get { return labelMessage.Text; }
            set { labelMessage.Text = value; }
        }

        public override string SubMessageText
        {
            get { return labelSubMessage.Text; }
            set { labelSubMessage.Text = value; }
        }

        public override bool IsCanceled
        {
            get { return isCanceled; }
            set { isCanceled = value; }
        }

        public override int Percentage
        {
            get { return progressBar.Value; }
            set { progressBar.Value = Math.Max(0, Math.Min(100, value)); }
        }

        public bool VisiblePreviewCheckBox
        {
            set { checkPreview.Visible = value; }
        }

        public bool EnablePreviewCheckBox
        {
            set { checkPreview.Enabled = value; }
        }

        public bool PreviewOn
        {
            get { return checkPreview.Checked; }
        }
    }
}
