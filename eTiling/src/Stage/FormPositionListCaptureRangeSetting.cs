using System;
using System.Windows.Forms;

namespace eTiling.Stage
{
    /// <summary>
    /// Asks how large a capture range to build around the one registered position: by size (in
    /// the calibration unit) or by image count. OK writes the choice into the setting.
    /// </summary>
    internal partial class FormPositionListCaptureRangeSetting : Form
    {
        /// <summary>
        /// The setting shown, written by OK.
        /// </summary>
        private readonly PositionListCaptureRangeSetting setting;

        public FormPositionListCaptureRangeSetting(PositionListCaptureRangeSetting setting, bool enabledY, string units, double x, double y)
        {
            InitializeComponent();

            this.setting = setting;
            this.labelCenter.Text = string.Format(this.labelCenter.Text, x, y, units);
            this.radioSize.Text = string.Format(this.radioSize.Text, units);
            this.radioSize.Checked = setting.Mode == PositionListCaptureRangeSettingMode.Size;
            this.radioCount.Checked = setting.Mode == PositionListCaptureRangeSettingMode.Count;
            this.numericSizeX.Value = setting.SizeX;
            this.numericSizeY.Value = setting.SizeY;
            this.numericSizeY.Enabled = enabledY;
            this.numericCountX.Value = setting.CountX;
            this.numericCountY.Value = setting.CountY;
            this.numericCountY.Enabled = enabledY;
            ApplicationUIControlFont.SetApplicationFont(this);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.setting.Mode = this.radioSize.Checked ? PositionListCaptureRangeSettingMode.Size
                : PositionListCaptureRangeSettingMode.Count;
            this.setting.SizeX = this.numericSizeX.Value;
            this.setting.SizeY = this.numericSizeY.Value;
            this.setting.CountX = (int)this.numericCountX.Value;
            this.setting.CountY = (int)this.numericCountY.Value;
        }
    }
}
