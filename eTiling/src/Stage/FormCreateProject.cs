using System;
using System.Windows.Forms;
using eTiling.CaptureFileNames;

namespace eTiling.Stage
{
    /// <summary>
    /// Asks where and under which names the scan is saved; OK saves the capture settings.
    /// </summary>
    internal partial class FormCreateProject : Form
    {
        public FormCreateProject()
        {
            this.InitializeComponent();
            var properties = new CaptureProperties();
            properties.LoadParameter();
            this.captureProperty.Properties = properties;

            this.Text = TilingConfig.ApplicationTitle;
            ApplicationUIControlFont.SetApplicationFont(this);
            ApplicationScale.AutoFormScale(this);
        }

        /// <summary>Whether the names of the group tiling files can be set.</summary>
        public bool EnabledTilingFile
        {
            get { return this.captureProperty.EnabledTilingFile; }
            set { this.captureProperty.EnabledTilingFile = value; }
        }

        public void SetSampleFileNameCreator(CaptureFileNameCreator creator)
        {
            this.captureProperty.SetSampleFileNameCreator(creator);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.captureProperty.Properties.SaveParameter();
        }
    }
}
