using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MiraTo.Profile;
using MiraTo.Stage;
using eTiling.AutoFocus;
using eTiling.Imaging;
using eTiling.Stage;

namespace eTiling
{
    /// <summary>
    /// Settings dialog of the common properties: matching, capture, background removal, others
    /// and the stage. The values are kept in ProfileCommon.ini (capture settings in their own
    /// store, the stage and auto focus unit in ProfileStage.ini) and read when the form is made, so
    /// a form that is never shown hands out the stored defaults.
    /// </summary>
    public partial class FormCommonProperty : Form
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
        private readonly AutoFocusProperties autoFocusProperties = new AutoFocusProperties();
        private PropertyMatching propMatching;
        private ParamBackRemove paramBackRemove;
        private CaptureProperties captureProperties = new CaptureProperties();
        private StageProperties stageProperties;

        public FormCommonProperty(PropertyGroup[] disabledGroups)
        {
            this.InitializeComponent();
            if (TilingConfig.ApplicationIcon != null)
            {
                Icon = TilingConfig.ApplicationIcon;
            }
            // The stage page lists the models by their names.
            this.comboXYStageModel.Items.AddRange(Enum.GetNames(typeof(ModelOfStage)));
            this.comboZStageModel.Items.AddRange(Enum.GetNames(typeof(ModelOfStage)));
            this.comboAutoFocusModel.Items.AddRange(Enum.GetNames(typeof(ModelOfAutoFocus)));
            if (disabledGroups != null)
            {
                foreach (PropertyGroup group in disabledGroups)
                {
                    tabs.TabPages[(int)group].Enabled = false;
                }
            }
            LoadParameter();
        }

        public PropertyMatching PropMatching { get { return propMatching; } }

        /// <summary>The stage settings the stage page shows and, on OK, edits.</summary>
        public StageProperties StageProp
        {
            get { return this.stageProperties; }
            set
            {
                this.stageProperties = value;
                this.LoadStageParameter();
            }
        }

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

            this.comboAutoFocusModel.SelectedItem = this.autoFocusProperties.Model.ToString();
            this.numericAutoFocusComPort.Value = Math.Min(Math.Max(this.autoFocusProperties.Communication.ComPortNum, 1), 256);
        }

        /// <summary>Shows the stage models, their COM ports and baud rates and the Y axis setting.</summary>
        private void LoadStageParameter()
        {
            if (this.stageProperties == null)
            {
                return;
            }
            this.comboXYStageModel.SelectedItem = this.stageProperties.XYStageModel.ToString();
            this.comboZStageModel.SelectedItem = this.stageProperties.ZStageModel.ToString();
            this.numericXYComPort.Value = Math.Min(Math.Max(this.stageProperties.XYCommunication.ComNo, (short)1), (short)256);
            this.numericXYBaudRate.Value = Math.Max(this.stageProperties.XYCommunication.BaudRate, (short)300);
            this.numericZComPort.Value = Math.Min(Math.Max(this.stageProperties.ZCommunication.ComNo, (short)1), (short)256);
            this.numericZBaudRate.Value = Math.Max(this.stageProperties.ZCommunication.BaudRate, (short)300);
            this.chkYAxisDisabled.Checked = this.stageProperties.YAxisDisabled;
        }

        private void SaveStageParameter()
        {
            if (this.stageProperties != null)
            {
                this.stageProperties.XYStageModel = (ModelOfStage)Enum.Parse(typeof(ModelOfStage), (string)this.comboXYStageModel.SelectedItem);
                this.stageProperties.ZStageModel = (ModelOfStage)Enum.Parse(typeof(ModelOfStage), (string)this.comboZStageModel.SelectedItem);
                StageCommunicationParameter xy = this.stageProperties.XYCommunication;
                xy.ComNo = (short)this.numericXYComPort.Value;
                xy.BaudRate = (short)this.numericXYBaudRate.Value;
                this.stageProperties.XYCommunication = xy;
                StageCommunicationParameter z = this.stageProperties.ZCommunication;
                z.ComNo = (short)this.numericZComPort.Value;
                z.BaudRate = (short)this.numericZBaudRate.Value;
                this.stageProperties.ZCommunication = z;
                this.stageProperties.YAxisDisabled = this.chkYAxisDisabled.Checked;
            }
            this.autoFocusProperties.Model = (ModelOfAutoFocus)Enum.Parse(typeof(ModelOfAutoFocus), (string)this.comboAutoFocusModel.SelectedItem);
            this.autoFocusProperties.Communication.ComPortNum = (int)this.numericAutoFocusComPort.Value;
            this.autoFocusProperties.SaveParameter();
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

            this.SaveStageParameter();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.SaveParameter();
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
