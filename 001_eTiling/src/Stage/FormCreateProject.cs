using System.Windows.Forms;
using eTiling.CaptureFileNames;

namespace eTiling.Stage
{
    /// <summary>
    /// Asks where and under which names the scan is saved; OK saves the capture settings.
    /// </summary>
    internal class FormCreateProject : Form
    {
        readonly CapturePropertyControl captureProperty = new CapturePropertyControl { Dock = DockStyle.Fill };

        public FormCreateProject()
        {
            var properties = new CaptureProperties();
            properties.LoadParameter();
            captureProperty.Properties = properties;

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.Click += (sender, e) => captureProperty.Properties.SaveParameter();
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(captureProperty);
            Controls.Add(buttons);

            Text = TilingConfig.ApplicationTitle;
            ClientSize = new System.Drawing.Size(captureProperty.Width, captureProperty.Height + ok.Height + 12);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = ok;
            CancelButton = cancel;
            ApplicationUIControlFont.SetApplicationFont(this);
            ApplicationScale.AutoFormScale(this);
        }

        /// <summary>Whether the names of the group tiling files can be set.</summary>
        public bool EnabledTilingFile
        {
            get { return captureProperty.EnabledTilingFile; }
            set { captureProperty.EnabledTilingFile = value; }
        }

        public void SetSampleFileNameCreator(CaptureFileNameCreator creator)
        {
            captureProperty.SetSampleFileNameCreator(creator);
        }
    }
}
