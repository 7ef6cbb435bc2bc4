using System.Windows.Forms;

namespace eTiling
{
    /// <summary>
    /// A small window that shows a message while the caller works (closed by the caller).
    /// </summary>
    public partial class FormProcessingMessage : Form
    {
        public FormProcessingMessage()
        {
            InitializeComponent();
            this.Text = TilingConfig.ApplicationTitle;
        }

        public string MessageText
        {
            get { return this.labelMessage.Text; }
            set { this.labelMessage.Text = value; }
        }
    }
}
