using System;
using System.Windows.Forms;

namespace eTiling.AutoGridTiling
{
    /// <summary>
    /// Asks whether an existing output file may be replaced: this one, all, or none.
    /// </summary>
    public partial class FormAutoGridTilingReplaceFileConfirm : Form
    {
        public enum Results { Yes, YesAll, No }

        /// <summary>
        /// The message with {0} for the file name, as the designer sets it; the dialog is
        /// shown again for each existing file.
        /// </summary>
        private readonly string messageFormat;

        public FormAutoGridTilingReplaceFileConfirm()
        {
            InitializeComponent();

            this.messageFormat = this.labelMessage.Text;
            this.labelMessage.Text = string.Empty;
            this.Text = TilingConfig.ApplicationTitle;
        }

        public string FileName
        {
            set { this.labelMessage.Text = string.Format(this.messageFormat, value); }
        }

        public Results Result { get; private set; }

        private void buttonYes_Click(object sender, EventArgs e)
        {
            this.Result = Results.Yes;
        }

        private void buttonYesAll_Click(object sender, EventArgs e)
        {
            this.Result = Results.YesAll;
        }

        private void buttonNo_Click(object sender, EventArgs e)
        {
            this.Result = Results.No;
        }
    }
}
