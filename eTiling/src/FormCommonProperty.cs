/*
 * Shows and stores the application's common settings in one dialog. The constructor loads every
 * page from the stored settings. ReadMatching then copies the matching controls into propMatching,
 * so PropMatching holds the stored values before the form is shown. The caller supplies the stage
 * object through StageProp, whose setter fills the stage page. On OK, SaveParameter reads the
 * controls again and writes every group back, including the stage object and the auto focus unit.
 * The two background buttons open sub-dialogs whose results stay in this form until OK saves them.
 */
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
            /// <summary>
            /// The field names are the stored key names: SaveParameter writes each field by
            /// reflection under its own name, and LoadParameter reads the same names as string
            /// literals. A field added here is saved automatically, but it needs its own line in
            /// LoadParameter and in ReadMatching.
            /// </summary>
            public int SearchSizeIndex, TemplateSizeIndex, SizeOption, SizeIndex, QualityIndex;
            public int EdgeTypeOption, EdgeTypeIndex, EdgeThreshold, RangeOption, RangeValue, HorizontalVerticalOnly, ShadingOption;
            public bool GrayScaleComponentOption;
            public int GrayScaleComponentIndex;
            public bool PreviewTransparent, MatchAfterGrid, MatchAfterOpenProject, MatchAfterScan, TilingAfterScan;
        }

        #region フィールド

        /// <summary>
        /// Section and key names are shared by LoadParameter and SaveParameter, so the background
        /// settings are read and written under the same names.
        /// </summary>
        private const string SectionBackRemove = "BackRemove";
        private const string KeyUseBackGroundImage = "UseBackGroundImage";
        private const string KeyBackGroundFilePath = "BackGroundFilePath";

        private readonly Ini profile = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileCommon.ini"));
        private readonly AutoFocusProperties autoFocusProperties = new AutoFocusProperties();
        private PropertyMatching propMatching;
        private ParamBackRemove paramBackRemove;
        private CaptureProperties captureProperties = new CaptureProperties();
        /// <summary>
        /// Stays null until the caller sets StageProp, and the stage page is left unfilled until
        /// then.
        /// </summary>
        private StageProperties stageProperties;

        #endregion

        #region 生成

        public FormCommonProperty(PropertyGroup[] disabledGroups)
        {
            this.InitializeComponent();
            if (TilingConfig.ApplicationIcon != null)
            {
                this.Icon = TilingConfig.ApplicationIcon;
            }
            // The stage page lists the models by their names.
            this.comboXYStageModel.Items.AddRange(Enum.GetNames(typeof(ModelOfStage)));
            this.comboZStageModel.Items.AddRange(Enum.GetNames(typeof(ModelOfStage)));
            this.comboAutoFocusModel.Items.AddRange(Enum.GetNames(typeof(ModelOfAutoFocus)));
            if (disabledGroups != null)
            {
                foreach (PropertyGroup group in disabledGroups)
                {
                    // The enum value is used as the tab index, so the order of PropertyGroup's
                    // members must follow the order of the tab pages.
                    this.tabs.TabPages[(int)group].Enabled = false;
                }
            }
            // Runs after the model combos are filled, because LoadParameter selects the auto focus
            // model by its name among those items.
            this.LoadParameter();
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// Holds the values read at construction or at the last OK, not unsaved edits. Values read
        /// straight from the controls, such as UseBackGroundImage and D3ShapeInvert, do show
        /// unsaved edits.
        /// </summary>
        public PropertyMatching PropMatching { get { return this.propMatching; } }

        /// <summary>The stage settings the stage page shows and, on OK, edits.</summary>
        public StageProperties StageProp
        {
            get { return this.stageProperties; }
            set
            {
                this.stageProperties = value;
                // Setting the value fills the stage controls at once. The same object is then
                // edited in place by SaveStageParameter on OK.
                this.LoadStageParameter();
            }
        }

        public CaptureProperties CaptureProp { get { return this.captureProperties; } }

        /// <summary>
        /// Replaced when the background removal sub-dialog ends with OK, even before this form's OK
        /// saves it.
        /// </summary>
        public ParamBackRemove ParameterBackRemove { get { return this.paramBackRemove; } }

        /// <summary>0: filter the background away; 1: subtract the background image.</summary>
        public int UseBackGroundImage { get { return this.radioBackGroundImage.Checked ? 1 : 0; } }

        public string BackGroundFilePath { get { return this.textBackGround.Text; } }

        /// <summary>The image the background settings are tried on.</summary>
        public string BackRemoveSrcFile { get; set; }

        public double BackRemoveImageCalibration { get; set; }

        public string BackRemoveImageCalibrationUnit { get; set; }

        public bool D3ShapeInvert { get { return this.chkD3ShapeInvert.Checked; } }

        #endregion

        #region 設定の読み書き

        /// <summary>
        /// Reads an integer from the [Matching] section and clamps it to the range 0 to max. For
        /// example, a stored 7 with max 4 gives 4, and a stored -1 gives 0. The result is then safe
        /// to use as a combo index or a control value here.
        /// </summary>
        private int Get(string key, int defaultValue, int max)
        {
            return Math.Min(max, Math.Max(0, this.profile.GetValue("Matching", key, defaultValue)));
        }

        private void LoadParameter()
        {
            this.comboTemplateSize.SelectedIndex = this.Get("TemplateSizeIndex", 2, 4);
            this.comboSearchSize.SelectedIndex = this.Get("SearchSizeIndex", 3, 5);
            this.comboQuality.SelectedIndex = this.Get("QualityIndex", 0, 1);
            this.chkSize.Checked = this.Get("SizeOption", 0, 1) != 0;
            this.comboSize.SelectedIndex = this.Get("SizeIndex", 0, 2);
            this.chkEdge.Checked = this.Get("EdgeTypeOption", 0, 1) != 0;
            this.comboEdgeType.SelectedIndex = this.Get("EdgeTypeIndex", 0, 1);
            this.numericEdgeThreshold.Value = this.Get("EdgeThreshold", 3, 255);
            this.chkRange.Checked = this.Get("RangeOption", 0, 1) != 0;
            // After clamping to 0..100, the value is raised to at least 1. A stored 0 becomes 1,
            // while 50 stays 50.
            this.numericRange.Value = Math.Max(1, this.Get("RangeValue", 10, 100));
            this.chkGrayScale.Checked = this.profile.GetValue("Matching", "GrayScaleComponentOption", false);
            this.comboGrayScale.SelectedIndex = this.Get("GrayScaleComponentIndex", 0, 3);
            this.chkHorizontalVerticalOnly.Checked = this.Get("HorizontalVerticalOnly", 0, 1) != 0;
            this.chkShading.Checked = this.Get("ShadingOption", 0, 1) != 0;
            this.chkPreviewTransparent.Checked = this.profile.GetValue("Matching", "PreviewTransparent", true);
            this.chkMatchAfterGrid.Checked = this.profile.GetValue("Matching", "MatchAfterGrid", false);
            this.chkMatchAfterOpenProject.Checked = this.profile.GetValue("Matching", "MatchAfterOpenProject", false);
            this.chkMatchAfterScan.Checked = this.profile.GetValue("Matching", "MatchAfterScan", false);
            this.chkTilingAfterScan.Checked = this.profile.GetValue("Matching", "TilingAfterScan", false);
            // Copies the clamped control values into propMatching, so PropMatching never holds an
            // out-of-range stored number.
            this.ReadMatching();

            this.captureProperties.LoadParameter();
            // The control works on this object. SaveParameter later takes the control's object
            // back before saving it.
            this.captureControl.Properties = this.captureProperties;

            // Only a stored 1 selects background subtraction; any other number selects filtering.
            // The second radio is set explicitly so that exactly one of the two is checked.
            this.radioBackGroundImage.Checked = this.profile.GetValue(SectionBackRemove, KeyUseBackGroundImage, 0) == 1;
            this.radioBackRemove.Checked = !this.radioBackGroundImage.Checked;
            this.textBackGround.Text = this.profile.GetValue(SectionBackRemove, KeyBackGroundFilePath, "");
            this.paramBackRemove.ObjectSize = this.profile.GetValue(SectionBackRemove, "ObjectSize", 50);
            this.paramBackRemove.ColorType = this.profile.GetValue(SectionBackRemove, "ColorType", 0);

            this.chkD3ShapeInvert.Checked = this.profile.GetValue("D3", "ShapeInvert", false);

            this.comboAutoFocusModel.SelectedItem = this.autoFocusProperties.Model.ToString();
            // Clamps the stored COM port to 1..256. For example, 0 is shown as 1.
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
            // Both bounds are short values, so the clamp keeps the port in 1..256 before it
            // reaches the numeric control.
            this.numericXYComPort.Value = Math.Min(Math.Max(this.stageProperties.XYCommunication.ComNo, (short)1), (short)256);
            // Baud rates have only a lower bound here: anything below 300 is shown as 300.
            this.numericXYBaudRate.Value = Math.Max(this.stageProperties.XYCommunication.BaudRate, (short)300);
            this.numericZComPort.Value = Math.Min(Math.Max(this.stageProperties.ZCommunication.ComNo, (short)1), (short)256);
            this.numericZBaudRate.Value = Math.Max(this.stageProperties.ZCommunication.BaudRate, (short)300);
            this.chkYAxisDisabled.Checked = this.stageProperties.YAxisDisabled;
        }

        private void SaveStageParameter()
        {
            if (this.stageProperties != null)
            {
                // Converts the selected combo text back to the enum. This needs an item to be
                // selected, because Enum.Parse throws on a null string.
                this.stageProperties.XYStageModel = (ModelOfStage)Enum.Parse(typeof(ModelOfStage),
                    (string)this.comboXYStageModel.SelectedItem);
                this.stageProperties.ZStageModel = (ModelOfStage)Enum.Parse(typeof(ModelOfStage),
                    (string)this.comboZStageModel.SelectedItem);
                // The communication value is copied, edited and then assigned back through the
                // property. This way the change reaches stageProperties even if the property hands
                // out a copy.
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
            // The auto focus unit is saved even when no stage object was supplied.
            this.autoFocusProperties.Model = (ModelOfAutoFocus)Enum.Parse(typeof(ModelOfAutoFocus),
                (string)this.comboAutoFocusModel.SelectedItem);
            this.autoFocusProperties.Communication.ComPortNum = (int)this.numericAutoFocusComPort.Value;
            this.autoFocusProperties.SaveParameter();
        }

        /// <summary>
        /// Copies the control state into propMatching. Checkboxes stored as int become 1 or 0,
        /// matching the != 0 test LoadParameter applies when reading them.
        /// </summary>
        private void ReadMatching()
        {
            this.propMatching.TemplateSizeIndex = this.comboTemplateSize.SelectedIndex;
            this.propMatching.SearchSizeIndex = this.comboSearchSize.SelectedIndex;
            this.propMatching.QualityIndex = this.comboQuality.SelectedIndex;
            this.propMatching.SizeOption = this.chkSize.Checked ? 1 : 0;
            this.propMatching.SizeIndex = this.comboSize.SelectedIndex;
            this.propMatching.EdgeTypeOption = this.chkEdge.Checked ? 1 : 0;
            this.propMatching.EdgeTypeIndex = this.comboEdgeType.SelectedIndex;
            this.propMatching.EdgeThreshold = (int)this.numericEdgeThreshold.Value;
            this.propMatching.RangeOption = this.chkRange.Checked ? 1 : 0;
            this.propMatching.RangeValue = (int)this.numericRange.Value;
            this.propMatching.GrayScaleComponentOption = this.chkGrayScale.Checked;
            this.propMatching.GrayScaleComponentIndex = this.comboGrayScale.SelectedIndex;
            this.propMatching.HorizontalVerticalOnly = this.chkHorizontalVerticalOnly.Checked ? 1 : 0;
            this.propMatching.ShadingOption = this.chkShading.Checked ? 1 : 0;
            this.propMatching.PreviewTransparent = this.chkPreviewTransparent.Checked;
            this.propMatching.MatchAfterGrid = this.chkMatchAfterGrid.Checked;
            this.propMatching.MatchAfterOpenProject = this.chkMatchAfterOpenProject.Checked;
            this.propMatching.MatchAfterScan = this.chkMatchAfterScan.Checked;
            this.propMatching.TilingAfterScan = this.chkTilingAfterScan.Checked;
        }

        private void SaveParameter()
        {
            // Refreshes propMatching from the controls first, so the reflection loop writes the
            // user's current choices and not the values from load.
            this.ReadMatching();
            // GetFields returns the public instance fields, so every field of PropertyMatching is
            // written. Bool fields are written as bools and int fields as ints.
            foreach (FieldInfo field in typeof(PropertyMatching).GetFields())
            {
                this.profile.SetValue("Matching", field.Name, field.GetValue(this.propMatching));
            }

            // Takes the edited object back from the capture control, so CaptureProp returns what
            // was saved.
            this.captureProperties = this.captureControl.Properties;
            this.captureProperties.SaveParameter();

            // UseBackGroundImage writes 1 or 0, the same numbers LoadParameter tests for.
            this.profile.SetValue(SectionBackRemove, KeyUseBackGroundImage, this.UseBackGroundImage);
            this.profile.SetValue(SectionBackRemove, KeyBackGroundFilePath, this.BackGroundFilePath);
            this.profile.SetValue(SectionBackRemove, "ObjectSize", this.paramBackRemove.ObjectSize);
            this.profile.SetValue(SectionBackRemove, "ColorType", this.paramBackRemove.ColorType);

            this.profile.SetValue("D3", "ShapeInvert", this.D3ShapeInvert);

            // Runs last, after all the ini writes, and also saves the auto focus unit to its own
            // store.
            this.SaveStageParameter();
        }

        #endregion

        #region 制御項目のイベント呼出

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Settings are written only here. Closing the dialog any other way writes nothing to
            // the stores.
            this.SaveParameter();
        }

        private void buttonBackRemove_Click(object sender, EventArgs e)
        {
            // The image is loaded only when the source file exists, and File.Exists returns false
            // for null. Without a file, the sub-dialog receives a null image.
            ETImageData image = File.Exists(this.BackRemoveSrcFile)
                ? ETImageData.CreateFromDIB(TilingUtility.LoadBitmapHandle(this.BackRemoveSrcFile)) : null;
            try
            {
                // Passes the current parameters, so the sub-dialog starts from the last accepted
                // values. The calibration and its unit go to the sub-dialog with the image.
                using (FormBackRemove form = new FormBackRemove(image, this.paramBackRemove, this.BackRemoveImageCalibration,
                    this.BackRemoveImageCalibrationUnit))
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        // Kept in memory only; it reaches ProfileCommon.ini when this form's OK
                        // runs SaveParameter.
                        this.paramBackRemove = form.Property;
                    }
                }
            }
            finally
            {
                if (image != null)
                {
                    // Disposed once the sub-dialog has closed, so the sub-dialog must not keep
                    // using the image afterwards.
                    image.Dispose();
                }
            }
        }

        private void buttonBackGround_Click(object sender, EventArgs e)
        {
            using (FormBackSubtraction form = new FormBackSubtraction(this.BackRemoveSrcFile, this.BackGroundFilePath))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    // Accepting a background image also switches the mode to subtraction. Both
                    // take effect in the stored settings only after this form's OK.
                    this.textBackGround.Text = form.BackGroundImagePath;
                    this.radioBackGroundImage.Checked = true;
                }
            }
        }

        #endregion
    }
}
