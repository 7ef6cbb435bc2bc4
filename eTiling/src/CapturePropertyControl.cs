/*
 * A settings panel that edits a CaptureProperties object. The setter pushes its values into the
 * child file-name controls, the radio buttons and the folder text box. The getter reads them back,
 * rebuilding the file-name settings and the subdirectory mode from the current control state, and
 * returns a clone. The folder text box is read-only, so the path changes only through the folder
 * dialog, and the getter checks that this folder exists before returning. A flag raised while the
 * setter runs keeps the append-position handler from writing back values that are only partly
 * applied.
 */
using System;
using System.Windows.Forms;
using System.IO;

using eTiling.Resources;
using eTiling.CaptureFileNames;

namespace eTiling
{
    public partial class CapturePropertyControl : UserControl
    {
        /// <summary>
        /// Working copy that the handlers edit directly. Callers of the getter receive a clone,
        /// while the setter stores the caller's own instance.
        /// </summary>
        private CaptureProperties properties;

        /// <summary>
        /// True only while the setter is applying values, so rdbAppendCapturePos_CheckedChanged
        /// ignores the radio changes that the setter itself causes.
        /// </summary>
        private bool isPropertiesUpdating;

        public CapturePropertyControl()
        {
            this.InitializeComponent();
            
            this.properties = new CaptureProperties();

            // Each child file-name control gets its own sample generator; SetSampleFileNameCreator
            // can later replace the capture one.
            this.captureFileNameControl.SetSampleFileNameCreator(new CaptureFileNameCreator(true));
            this.tilingFileNameControl.SetSampleFileNameCreator(new GroupTilingFileNameCreator());
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibility
            (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public CaptureProperties Properties
        {
            get
            {
                // For a missing folder, creation is tried and any exception is swallowed. The
                // second Exists check then decides whether to fall back to the default path, which
                // also changes the stored properties.
                if (!Directory.Exists(this.properties.FolderPath))
                {
                    try
                    {
                        Directory.CreateDirectory(this.properties.FolderPath);
                    }
                    catch
                    {
                    }

                    if (!Directory.Exists(this.properties.FolderPath))
                    {
                        this.properties.FolderPath = CaptureProperties.GetDefaultCaptureFolderPath();
                    }
                }

                this.properties.CaptureFileNameProperties
                    = this.captureFileNameControl.Properties;
                // Set after the control's properties are copied, so the radio choice overrides
                // whatever AppendCapturePosition that control held.
                this.properties.CaptureFileNameProperties.AppendCapturePosition 
                    = this.rdbAppendCapturePosOn.Checked;
                this.properties.TilingFileNameProperties
                    = this.tilingFileNameControl.Properties;

                // Example: with the box checked and the time radio selected the result is
                // TimeFolder; with the box unchecked it is None, whatever the radios show.
                if (!this.chkCreateSubDirectories.Checked)
                {
                    this.properties.SubDirectories = CaptureSubDirectories.None;
                }
                else
                {
                    this.properties.SubDirectories = this.rdbCreateTimeFolder.Checked ?
                        CaptureSubDirectories.TimeFolder : CaptureSubDirectories.PrifixFolder;
                }

                return (CaptureProperties)this.properties.Clone();
            }
            set
            {
                this.properties = value;
                if (this.properties == null)
                {
                    throw new NullReferenceException();
                }

                this.isPropertiesUpdating = true;
                try
                {
                    this.captureFileNameControl.Properties 
                        = this.properties.CaptureFileNameProperties;
                    // Both radios are set explicitly so they stay in step. Any CheckedChanged
                    // raised by the Off button here is ignored because of the flag.
                    this.rdbAppendCapturePosOn.Checked 
                        = this.properties.CaptureFileNameProperties.AppendCapturePosition;
                    this.rdbAppendCapturePosOff.Checked
                        = !this.properties.CaptureFileNameProperties.AppendCapturePosition;
                    this.tilingFileNameControl.Properties 
                        = this.properties.TilingFileNameProperties;
                    // Refreshes the folder text and the subdirectory controls; the subdirectory
                    // mode is read back from them only by the getter.
                    this.UpdateDisplay();
                }
                finally { this.isPropertiesUpdating = false; }
            }
        }

        public bool EnabledAppendCapturePosition
        {
            get
            {
                return this.pnlCapturePosition.Enabled;
            }
            set
            {
                this.pnlCapturePosition.Enabled = value;
            }
        }

        public bool EnabledTilingFile
        {
            get
            {
                return this.groupTilingFile.Enabled;
            }
            set
            {
                this.groupTilingFile.Enabled = value;
            }
        }

        public void SetSampleFileNameCreator(ISampleFileNameCreator sampleFileNameCreator)
        {
            this.captureFileNameControl.SetSampleFileNameCreator(sampleFileNameCreator);
        }

        private void UpdateDisplay()
        {
            this.textCaptureFolder.Text = this.properties.FolderPath;
            // Checking the box also enables the subdirectory panel through
            // chkCreateSubDirectories_CheckedChanged. For None, the switch matches no case and the
            // radios keep their previous state.
            this.chkCreateSubDirectories.Checked 
                = this.properties.SubDirectories != CaptureSubDirectories.None;
            switch (this.properties.SubDirectories)
            {
                case CaptureSubDirectories.TimeFolder:
                    {
                        this.rdbCreateTimeFolder.Checked = true;
                        this.rdbCreatePrifixFolder.Checked = false;
                        break;
                    }
                case CaptureSubDirectories.PrifixFolder:
                    {
                        this.rdbCreateTimeFolder.Checked = false;
                        this.rdbCreatePrifixFolder.Checked = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// The path is written to both the stored properties and the text box only on OK;
        /// cancelling leaves the path unchanged.
        /// </summary>
        private void buttonCaptureFolder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = MessageResource.SelectCaptureFolder;
                dlg.RootFolder = Environment.SpecialFolder.Desktop;
                dlg.SelectedPath = this.properties.FolderPath;
                dlg.ShowNewFolderButton = true;

                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    this.properties.FolderPath = dlg.SelectedPath;
                    this.textCaptureFolder.Text = this.properties.FolderPath;
                }
            }
        }

        private void chkCreateSubDirectories_CheckedChanged(object sender, EventArgs e)
        {
            this.pnlCreateSubDirectories.Enabled = this.chkCreateSubDirectories.Checked;
        }

        private void rdbCreateTimeFolder_Click(object sender, EventArgs e)
        {
            this.rdbCreateTimeFolder.Checked = true;
            this.rdbCreatePrifixFolder.Checked = false;
        }

        /// <summary>
        /// The prefix radio has AutoCheck off, so this handler and the time handler set both
        /// buttons by hand to keep exactly one of them selected.
        /// </summary>
        private void rdbCreatePrifixFolder_Click(object sender, EventArgs e)
        {
            this.rdbCreateTimeFolder.Checked = false;
            this.rdbCreatePrifixFolder.Checked = true;
        }

        /// <summary>
        /// Hooked only to the Off button. It writes the choice straight into the stored properties
        /// so the file-name sample refreshes immediately, rather than waiting for the getter.
        /// </summary>
        private void rdbAppendCapturePos_CheckedChanged(object sender, EventArgs e)
        {
            if (this.isPropertiesUpdating) { return; }

            this.properties.CaptureFileNameProperties.AppendCapturePosition
                    = this.rdbAppendCapturePosOn.Checked;
            this.captureFileNameControl.UpdateFileNameSample();
        }
    }
}
