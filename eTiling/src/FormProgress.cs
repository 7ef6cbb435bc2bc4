/*
 * Shows the progress of a long task and lets the user cancel it. The caller sets MessageText,
 * SubMessageText and Percentage as work goes on and polls IsCanceled. The cancel button sets that
 * flag, notifies through the base class's FireCancel and, unless EnableCancelDialogResult was set
 * false, sets DialogResult to Cancel. The caller shows and enables the preview check box and reads
 * PreviewOn.
 */
using System;
using System.Windows.Forms;

namespace eTiling
{
    /// <summary>
    /// Progress dialog: a message, a progress bar, a sub-message, an optional preview check box
    /// and a cancel button that raises Canceled.
    /// </summary>
    public partial class FormProgress : FormProgressBase
    {
        /// <summary>
        /// True by default, so a cancel click also sets DialogResult, which ends a modal
        /// ShowDialog; when false the dialog stays open and the caller must close it.
        /// </summary>
        private bool enableCancelDialogResult = true;
        private bool isCanceled;

        public FormProgress()
        {
            InitializeComponent();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Set before FireCancel so that anything it notifies already reads IsCanceled as true.
            this.isCanceled = true;
            this.FireCancel();
            if (this.enableCancelDialogResult)
            {
                this.DialogResult = DialogResult.Cancel;
            }
        }

        public override bool VisibleCancelButton
        {
            set { this.buttonCancel.Visible = value; }
        }

        public override bool EnableCancelButton
        {
            set { this.buttonCancel.Enabled = value; }
        }

        /// <summary>
        /// Whether the cancel button also closes the dialog with DialogResult.Cancel.
        /// </summary>
        public override bool EnableCancelDialogResult
        {
            set { this.enableCancelDialogResult = value; }
        }

        public override string MessageText
        {
            get { return this.labelMessage.Text; }
            set { this.labelMessage.Text = value; }
        }

        public override string SubMessageText
        {
            get { return this.labelSubMessage.Text; }
            set { this.labelSubMessage.Text = value; }
        }

        public override bool IsCanceled
        {
            get { return this.isCanceled; }
            // The setter lets the caller clear or set the flag; the cancel button only ever sets
            // it.
            set { this.isCanceled = value; }
        }

        public override int Percentage
        {
            get { return this.progressBar.Value; }
            // Values are clamped to 0..100 before they reach the bar: 130 shows as 100 and -5 as
            // 0.
            set { this.progressBar.Value = Math.Max(0, Math.Min(100, value)); }
        }

        public bool VisiblePreviewCheckBox
        {
            set { this.checkPreview.Visible = value; }
        }

        public bool EnablePreviewCheckBox
        {
            set { this.checkPreview.Enabled = value; }
        }

        public bool PreviewOn
        {
            get { return this.checkPreview.Checked; }
        }
    }
}
