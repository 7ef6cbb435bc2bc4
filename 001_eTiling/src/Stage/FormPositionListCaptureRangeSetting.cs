using System.Windows.Forms;
using eTiling.CustomControls;

namespace eTiling.Stage
{
    /// <summary>
    /// Asks how large a capture range to build around the one registered position: by size (in
    /// the calibration unit) or by image count. OK writes the choice into the setting.
    /// </summary>
    internal class FormPositionListCaptureRangeSetting : Form
    {
        public FormPositionListCaptureRangeSetting(PositionListCaptureRangeSetting setting, bool enabledY, string units, double x, double y)
        {
            var radioSize = new RadioButton { Text = "Size (" + units + ")", AutoSize = true, Checked = setting.Mode == PositionListCaptureRangeSettingMode.Size };
            var radioCount = new RadioButton { Text = "Count", AutoSize = true, Checked = setting.Mode == PositionListCaptureRangeSettingMode.Count };
            var sizeX = new CustomNumericUpDown { Maximum = decimal.MaxValue, DecimalPlaces = 3, Value = setting.SizeX };
            var sizeY = new CustomNumericUpDown { Maximum = decimal.MaxValue, DecimalPlaces = 3, Value = setting.SizeY, Enabled = enabledY };
            var countX = new CustomNumericUpDown { Minimum = 1, Maximum = int.MaxValue, Value = setting.CountX };
            var countY = new CustomNumericUpDown { Minimum = 1, Maximum = int.MaxValue, Value = setting.CountY, Enabled = enabledY };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.Click += (sender, e) =>
            {
                setting.Mode = radioSize.Checked ? PositionListCaptureRangeSettingMode.Size : PositionListCaptureRangeSettingMode.Count;
                setting.SizeX = sizeX.Value;
                setting.SizeY = sizeY.Value;
                setting.CountX = (int)countX.Value;
                setting.CountY = (int)countY.Value;
            };

            var table = new TableLayoutPanel { ColumnCount = 3, Dock = DockStyle.Fill, AutoSize = true };
            table.Controls.Add(new Label { Text = string.Format("Center X: {0:0.000}  Y: {1:0.000} {2}", x, y, units), AutoSize = true }, 0, 0);
            table.SetColumnSpan(table.GetControlFromPosition(0, 0), 3);
            table.Controls.AddRange(new Control[] { new Label(), new Label { Text = "X", AutoSize = true }, new Label { Text = "Y", AutoSize = true } });
            table.Controls.AddRange(new Control[] { radioSize, sizeX, sizeY, radioCount, countX, countY, new Label(), ok, cancel });
            Controls.Add(table);

            Text = "Capture Range";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            AcceptButton = ok;
            CancelButton = cancel;
            ApplicationUIControlFont.SetApplicationFont(this);
        }
    }
}
