using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MiraTo.Profile;
using eTiling.Imaging;
using eTiling.Stage;

namespace eTiling
{
    /// <summary>
    /// Settings dialog of the common properties: matching, capture, background removal and
    /// others. The values are kept in ProfileCommon.ini (capture settings in their own store) and
    /// read when the form is made, so a form that is never shown hands out the stored defaults.
    /// </summary>
    public class FormCommonProperty : Form
    {
        /// <summary>The pages of the dialog; a tiling configuration can disable some.</summary>
        public enum PropertyGroup { Matching, Capture, BackRemove, Others }

        /// <summary>
        /// Matching settings as indexes and options of the dialog's controls; each is stored
        /// under its own name in the [Matching] section.
        /// </summary>
        public struct PropertyMatching
        {
            public int SearchSizeIndex, TemplateSizeIndex, SizeOption, SizeIndex, QualityIndex;
            public int EdgeTypeOption, EdgeTypeIndex, EdgeThreshold, RangeOption, RangeValue, HorizontalVerticalOnly, ShadingOption;
            public bool GrayScaleComponentOption;
            public int GrayScaleComponentIndex;
            public bool PreviewTransparent, MatchAfterGrid, MatchAfterOpenProject, MatchAfterScan, TilingAfterScan;
        }

        private const string SectionBackRemove = "BackRemove";
        private const string KeyUseBackGroundImage = "UseBackGroundImage";
        private const string KeyBackGroundFilePath = "BackGroundFilePath";

        private readonly Ini profile = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileCommon.ini"));
        private readonly TabControl tabs = new TabControl { Location = new Point(8, 8), Size = new Size(460, 480) };
        private readonly ComboBox comboTemplateSize = Combo(new Point(160, 12), "8", "16", "32", "64", "128");
        private readonly ComboBox comboSearchSize = Combo(new Point(160, 40), "4", "8", "16", "32", "64", "128");
        private readonly ComboBox comboQuality = Combo(new Point(160, 68), "Standard", "High");
        private readonly CheckBox chkSize = Check("Thumbnail resolution", new Point(8, 96));
        private readonly ComboBox comboSize = Combo(new Point(160, 96), "100", "140", "180");
        private readonly CheckBox chkEdge = Check("Edge", new Point(8, 124));
        private readonly ComboBox comboEdgeType = Combo(new Point(160, 124), "Image", "Edge image");
        private readonly NumericUpDown numericEdgeThreshold = new NumericUpDown { Location = new Point(290, 124), Size = new Size(60, 20), Minimum = 0, Maximum = 255 };
        private readonly CheckBox chkRange = Check("Overlap search (%)", new Point(8, 152));
        private readonly NumericUpDown numericRange = new NumericUpDown { Location = new Point(160, 152), Size = new Size(60, 20), Minimum = 1, Maximum = 100 };
        private readonly CheckBox chkGrayScale = Check("Gray scale component", new Point(8, 180));
        private readonly ComboBox comboGrayScale = Combo(new Point(160, 180), "Average", "R", "G", "B");
        private readonly CheckBox chkHorizontalVerticalOnly = Check("Horizontal and vertical only", new Point(8, 208), 300);
        private readonly CheckBox chkShading = Check("Shading correction of captured images", new Point(8, 232), 300);
        private readonly CheckBox chkPreviewTransparent = Check("Transparent preview", new Point(8, 256), 300);
        private readonly CheckBox chkMatchAfterGrid = Check("Match after grid alignment", new Point(8, 280), 300);
        private readonly CheckBox chkMatchAfterOpenProject = Check("Match after opening a project", new Point(8, 304), 300);
        private readonly CheckBox chkMatchAfterScan = Check("Match after a scan", new Point(8, 328), 300);
        private readonly CheckBox chkTilingAfterScan = Check("Tile after a scan", new Point(8, 352), 300);
        private readonly CapturePropertyControl captureControl = new CapturePropertyControl { Location = new Point(4, 4) };
        private readonly RadioButton radioBackRemove = new RadioButton { Text = "Remove the background by filter", Location = new Point(8, 12), Size = new Size(300, 20) };
        private readonly Button buttonBackRemove = new Button { Text = "Setting...", Location = new Point(28, 36), Size = new Size(90, 26) };
        private readonly RadioButton radioBackGroundImage = new RadioButton { Text = "Subtract a background image", Location = new Point(8, 72), Size = new Size(300, 20) };
        private readonly TextBox textBackGround = new TextBox { Location = new Point(28, 96), Size = new Size(280, 20), ReadOnly = true };
        private readonly Button buttonBackGround = new Button { Text = "...", Location = new Point(314, 94), Size = new Size(40, 24) };
        private readonly CheckBox chkD3ShapeInvert = Check("Invert the shape of 3D data", new Point(8, 12), 300);
        private PropertyMatching propMatching;
        private ParamBackRemove paramBackRemove;
        private CaptureProperties captureProperties = new CaptureProperties();

        public FormCommonProperty(PropertyGroup[] disabledGroups)
        {
            Text = "Settings";
            ClientSize = new Size(476, 526);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            if (TilingConfig.ApplicationIcon != null)
            {
                Icon = TilingConfig.ApplicationIcon;
            }
            AddPage("Matching", new Control[] { Caption("Template size", 12), comboTemplateSize, Caption("Search size", 40), comboSearchSize, Caption("Quality", 68), comboQuality,
                chkSize, comboSize, chkEdge, comboEdgeType, numericEdgeThreshold, chkRange, numericRange, chkGrayScale, comboGrayScale,
                chkHorizontalVerticalOnly, chkShading, chkPreviewTransparent, chkMatchAfterGrid, chkMatchAfterOpenProject, chkMatchAfterScan, chkTilingAfterScan });
            AddPage("Capture", new Control[] { captureControl });
            AddPage("Background", new Control[] { radioBackRemove, buttonBackRemove, radioBackGroundImage, textBackGround, buttonBackGround });
            AddPage("Others", new Control[] { chkD3ShapeInvert });
            if (disabledGroups != null)
            {
                foreach (PropertyGroup group in disabledGroups)
                {
                    tabs.TabPages[(int)group].Enabled = false;
                }
            }
            Button ok = new Button { Text = "OK", Location = new Point(312, 494), Size = new Size(75, 26), DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", Location = new Point(393, 494), Size = new Size(75, 26), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { tabs, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ok.Click += delegate { SaveParameter(); };
            buttonBackRemove.Click += buttonBackRemove_Click;
            buttonBackGround.Click += buttonBackGround_Click;
            LoadParameter();
        }

        public PropertyMatching PropMatching { get { return propMatching; } }

        public StageProperties StageProp { get; set; }

        public CaptureProperties CaptureProp { get { return captureProperties; } }

        public ParamBackRemove ParameterBackRemove { get { return paramBackRemove; } }

        /// <summary>0: filter the background away; 1: subtract the background image.</summary>
        public int UseBackGroundImage { get { return radioBackGroundImage.Checked ? 1 : 0; } }

        public string BackGroundFilePath { get { return textBackGround.Text; } }

        /// <summary>The image the background settings are tried on.</summary>
        public string BackRemoveSrcFile { get; set; }

        public double BackRemoveImageCalibration { get; set; }

        public string BackRemoveImageCalibrationUnit { get; set; }

        public bool D3ShapeInvert { get { return chkD3ShapeInvert.Checked; } }

        private static ComboBox Combo(Point location, params object[] items)
        {
            ComboBox combo = new ComboBox { Location = location, Size = new Size(120, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            combo.Items.AddRange(items);
            return combo;
        }

        private static CheckBox Check(string text, Point location, int width = 150)
        {
            return new CheckBox { Text = text, Location = location, Size = new Size(width, 20) };
        }

        private static Label Caption(string text, int y)
        {
            return new Label { Text = text, Location = new Point(8, y + 2), Size = new Size(150, 20) };
        }

        private void AddPage(string text, Control[] controls)
        {
            TabPage page = new TabPage(text) { AutoScroll = true };
            page.Controls.AddRange(controls);
            tabs.TabPages.Add(page);
        }

        private int Get(string key, int defaultValue, int max)
        {
            return Math.Min(max, Math.Max(0, profile.GetValue("Matching", key, defaultValue)));
        }

        private void LoadParameter()
        {
            comboTemplateSize.SelectedIndex = Get("TemplateSizeIndex", 2, 4);
            comboSearchSize.SelectedIndex = Get("SearchSizeIndex", 3, 5);
            comboQuality.SelectedIndex = Get("QualityIndex", 0, 1);
            chkSize.Checked = Get("SizeOption", 0, 1) != 0;
            comboSize.SelectedIndex = Get("SizeIndex", 0, 2);
            chkEdge.Checked = Get("EdgeTypeOption", 0, 1) != 0;
            comboEdgeType.SelectedIndex = Get("EdgeTypeIndex", 0, 1);
            numericEdgeThreshold.Value = Get("EdgeThreshold", 3, 255);
            chkRange.Checked = Get("RangeOption", 0, 1) != 0;
            numericRange.Value = Math.Max(1, Get("RangeValue", 10, 100));
            chkGrayScale.Checked = profile.GetValue("Matching", "GrayScaleComponentOption", false);
            comboGrayScale.SelectedIndex = Get("GrayScaleComponentIndex", 0, 3);
            chkHorizontalVerticalOnly.Checked = Get("HorizontalVerticalOnly", 0, 1) != 0;
            chkShading.Checked = Get("ShadingOption", 0, 1) != 0;
            chkPreviewTransparent.Checked = profile.GetValue("Matching", "PreviewTransparent", true);
            chkMatchAfterGrid.Checked = profile.GetValue("Matching", "MatchAfterGrid", false);
            chkMatchAfterOpenProject.Checked = profile.GetValue("Matching", "MatchAfterOpenProject", false);
            chkMatchAfterScan.Checked = profile.GetValue("Matching", "MatchAfterScan", false);
            chkTilingAfterScan.Checked = profile.GetValue("Matching", "TilingAfterScan", false);
            ReadMatching();

            captureProperties.LoadParameter();
            captureControl.Properties = captureProperties;

            radioBackGroundImage.Checked = profile.GetValue(SectionBackRemove, KeyUseBackGroundImage, 0) == 1;
            radioBackRemove.Checked = !radioBackGroundImage.Checked;
            textBackGround.Text = profile.GetValue(SectionBackRemove, KeyBackGroundFilePath, "");
            paramBackRemove.ObjectSize = profile.GetValue(SectionBackRemove, "ObjectSize", 50);
            paramBackRemove.ColorType = profile.GetValue(SectionBackRemove, "ColorType", 0);

            chkD3ShapeInvert.Checked = profile.GetValue("D3", "ShapeInvert", false);
        }

        private void ReadMatching()
        {
            propMatching.TemplateSizeIndex = comboTemplateSize.SelectedIndex;
            propMatching.SearchSizeIndex = comboSearchSize.SelectedIndex;
            propMatching.QualityIndex = comboQuality.SelectedIndex;
            propMatching.SizeOption = chkSize.Checked ? 1 : 0;
            propMatching.SizeIndex = comboSize.SelectedIndex;
            propMatching.EdgeTypeOption = chkEdge.Checked ? 1 : 0;
            propMatching.EdgeTypeIndex = comboEdgeType.SelectedIndex;
            propMatching.EdgeThreshold = (int)numericEdgeThreshold.Value;
            propMatching.RangeOption = chkRange.Checked ? 1 : 0;
            propMatching.RangeValue = (int)numericRange.Value;
            propMatching.GrayScaleComponentOption = chkGrayScale.Checked;
            propMatching.GrayScaleComponentIndex = comboGrayScale.SelectedIndex;
            propMatching.HorizontalVerticalOnly = chkHorizontalVerticalOnly.Checked ? 1 : 0;
            propMatching.ShadingOption = chkShading.Checked ? 1 : 0;
            propMatching.PreviewTransparent = chkPreviewTransparent.Checked;
            propMatching.MatchAfterGrid = chkMatchAfterGrid.Checked;
            propMatching.MatchAfterOpenProject = chkMatchAfterOpenProject.Checked;
            propMatching.MatchAfterScan = chkMatchAfterScan.Checked;
            propMatching.TilingAfterScan = chkTilingAfterScan.Checked;
        }

        private void SaveParameter()
        {
            ReadMatching();
            foreach (FieldInfo field in typeof(PropertyMatching).GetFields())
            {
                profile.SetValue("Matching", field.Name, field.GetValue(propMatching));
            }

            captureProperties = captureControl.Properties;
            captureProperties.SaveParameter();

            profile.SetValue(SectionBackRemove, KeyUseBackGroundImage, UseBackGroundImage);
            profile.SetValue(SectionBackRemove, KeyBackGroundFilePath, BackGroundFilePath);
            profile.SetValue(SectionBackRemove, "ObjectSize", paramBackRemove.ObjectSize);
            profile.SetValue(SectionBackRemove, "ColorType", paramBackRemove.ColorType);

            profile.SetValue("D3", "ShapeInvert", D3ShapeInvert);
        }

        private void buttonBackRemove_Click(object sender, EventArgs e)
        {
            ETImageData image = File.Exists(BackRemoveSrcFile) ? ETImageData.CreateFromDIB(TilingUtility.LoadBitmapHandle(BackRemoveSrcFile)) : null;
            try
            {
                using (FormBackRemove form = new FormBackRemove(image, paramBackRemove, BackRemoveImageCalibration, BackRemoveImageCalibrationUnit))
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        paramBackRemove = form.Property;
                    }
                }
            }
            finally
            {
                if (image != null)
                {
                    image.Dispose();
                }
            }
        }

        private void buttonBackGround_Click(object sender, EventArgs e)
        {
            using (FormBackSubtraction form = new FormBackSubtraction(BackRemoveSrcFile, BackGroundFilePath))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    textBackGround.Text = form.BackGroundImagePath;
                    radioBackGroundImage.Checked = true;
                }
            }
        }
    }
}
