using System.Drawing;
using System.Windows.Forms;

namespace eTiling
{
    /// <summary>
    /// A small window that shows a message while the caller works (closed by the caller).
    /// </summary>
    public class FormProcessingMessage : Form
    {
        private readonly Label labelMessage = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };

        public FormProcessingMessage()
        {
            Text = TilingConfig.ApplicationTitle;
            ClientSize = new Size(300, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ControlBox = false;
            ShowInTaskbar = false;
            Controls.Add(labelMessage);
        }

        public string MessageText
        {
            get { return labelMessage.Text; }
            set { labelMessage.Text = value; }
        }
    }
}
