using System.Drawing;
using System.Windows.Forms;

namespace eTiling.AutoGridTiling
{
    /// <summary>
    /// Asks whether an existing output file may be replaced: this one, all, or none.
    /// </summary>
    public class FormAutoGridTilingReplaceFileConfirm : Form
    {
        public enum Results { Yes, YesAll, No }

        private readonly Label labelMessage = new Label { Location = new Point(12, 12), Size = new Size(336, 40) };

        public FormAutoGridTilingReplaceFileConfirm()
        {
            Text = TilingConfig.ApplicationTitle;
            ClientSize = new Size(360, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            Controls.Add(labelMessage);
            AddButton("Yes", Results.Yes, 100);
            AddButton("Yes to all", Results.YesAll, 185);
            AddButton("No", Results.No, 270);
            ControlBox = false;
        }

        public string FileName
        {
            set { labelMessage.Text = string.Format("{0} already exists. Replace it?", value); }
        }

        public Results Result { get; private set; }

        private void AddButton(string text, Results result, int x)
        {
            Button button = new Button { Text = text, Location = new Point(x, 64), Size = new Size(80, 26), DialogResult = DialogResult.OK };
            button.Click += delegate { Result = result; };
            Controls.Add(button);
        }
    }
}
