/*
 * Edits how a measurement scale is drawn on one or more image panels, and previews each edit at
 * once. A constructor reads the panel's ScaleAppear into both _scaleAppearance and
 * _scaleAppearanceOld. It then fills the controls through InitScaleAppearance, while the
 * initializing flag stops the change handlers from writing back. After that, every change handler
 * and each accepted color pick calls GetDialogItem, which copies all controls into
 * _scaleAppearance, assigns it to each non-null panel and invalidates that panel. Cancel assigns
 * the saved old value back to the same panels; OK only closes through its DialogResult, because
 * the edits are already applied.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MiraTo.Imaging;

namespace eTiling
{
    /// <summary>
    /// Window for scale setting.
    /// </summary>
    public class FormScaleSetting : Form
    {
        // Component control(Component constituent control)
        private Label labelLength;
        /// <summary>
        /// Read-only field that shows ScaleUnit from the incoming appearance. GetDialogItem never
        /// writes it back, so the unit cannot be changed here.
        /// </summary>
        private TextBox textUnit;
        private Label label1;
        private GroupBox groupLine;
        private GroupBox groupPosition;
        /// <summary>
        /// Ruler length with two decimal places and a step of 0.01. GetDialogItem converts it to
        /// double for ScaleLength.
        /// </summary>
        private CustomControls.CustomNumericUpDown ultraNumericLength;
        /// <summary>
        /// The panel's BackColor is the only place the chosen line color is kept. Clicking the
        /// panel opens a color dialog; the panel raises no change event of its own.
        /// </summary>
        private Panel panelLineColor;
        private Label label2;
        private CustomControls.CustomNumericUpDown ultraNumericWidth;
        /// <summary>
        /// The nine position radios form a 3x3 grid. Column maps to ScalePositionIndexX (left 0,
        /// center 1, right 2) and row maps to ScalePositionIndexY (top 0, middle 1, bottom 2), in
        /// both InitScaleAppearance and GetDialogItem.
        /// </summary>
        private CustomControls.CustomRadioButton radioTopLeft;
        private CustomControls.CustomRadioButton radioTopCenter;
        private CustomControls.CustomRadioButton radioTopRifht;
        private CustomControls.CustomRadioButton radioMiddleLeft;
        private CustomControls.CustomRadioButton radioMiddleCenter;
        private CustomControls.CustomRadioButton radioMiddleRight;
        private CustomControls.CustomRadioButton radioBottomLeft;
        /// <summary>
        /// Scale offset in whole units within ±3000, stored as ScaleOffset.X; ultraNumericY holds
        /// ScaleOffset.Y the same way.
        /// </summary>
        private CustomControls.CustomNumericUpDown ultraNumericX;
        private Label label3;
        private Label label4;
        private CustomControls.CustomNumericUpDown ultraNumericY;
        private Button buttonOK;
        private Button buttonCancel;
        private GroupBox groupText;
        private Label label6;
        private Label label7;
        private Label label8;
        private CustomControls.CustomNumericUpDown ultraNumericFontSize;
        /// <summary>
        /// Holds the text color in its BackColor, the same way panelLineColor holds the line color.
        /// </summary>
        private Panel panelFontColor;
        /// <summary>
        /// The selected item is a font family name. GetDialogItem reads it with Convert.ToString
        /// and builds a new Font from it.
        /// </summary>
        private CustomControls.FontFamilyComboBox ultraFont;
        private Label label5;
        /// <summary>
        /// Number of sub lines, stored as ScaleSubLine. The designer sets no explicit range for it.
        /// </summary>
        private CustomControls.CustomNumericUpDown ultraNumericSubLine;
        private Label label9;
        private CustomControls.CustomRadioButton radioBottomCenter;
        private CustomControls.CustomRadioButton radioBottomRight;
        /// <summary>
        /// Text offsets within ±3000 that end up in ScaleTextOffset, separate from the scale's own
        /// offset.
        /// </summary>
        private CustomControls.CustomNumericUpDown ultraNumericTextOffsetX;
        private CustomControls.CustomNumericUpDown ultraNumericTextOffsetY;
        private Label label10;
        /// <summary>
        /// The two direction radios share groupBox1, so they exclude each other, and they map to
        /// ScaleDirection.Horizontal and ScaleDirection.Vertical.
        /// </summary>
        private CustomControls.CustomRadioButton radDirectionHorizontal;
        private GroupBox groupBox1;
        private CustomControls.CustomRadioButton radDirectionVertical;
        /// <summary>
        /// Released in Dispose only when it is not null.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>constituent control arrangement management</summary>
        /// <summary>length of ruler </summary>
        private ControlAlignment controlAlignmentLength;
        /// <summary>color of ruler </summary>
        private ControlAlignment controlAlignmentColor;
        /// <summary>width of the ruler </summary>
        private ControlAlignment controlAlignmentWidth;
        /// <summary>height of the auxiliary line</summary>
        private ControlAlignment controlAlignmentALine;
        /// <summary>font </summary>
        private ControlAlignment controlAlignment1;
        /// <summary>font color </summary>
        private ControlAlignment controlAlignment2;
        /// <summary>font size </summary>
        private ControlAlignment controlAlignment3;
        /// <summary>左右位置の指定を含んだ表示方法の指定</summary>
        private ControlAlignment controlAlignment4;

        // object for control(Instance for control)
        /// <summary>
        /// Scale information
        /// </summary>
        private ScaleAppearance _scaleAppearance = null;
        /// <summary>
        /// Scale old information
        /// </summary>
        private ScaleAppearance _scaleAppearanceOld = null;
        /// <summary>
        /// MultiImagePanelmag panel thumbnail control
        /// </summary>
        private MultiImagePanel _multiImageThumbnail = null;
        /// <summary>
        ///  MultiImagePanelmag panel standard control
        /// </summary>
        private MultiImagePanel _multiImageStandard = null;
        /// <summary>
        /// MultiImagePanelmag panel control
        /// </summary>
        private ImagePanel _imagePanel = null;
        /// <summary> Used for initialization processing of the class (valid both when dialog is not shown and when shown).(クラスの初期化処理に用いる (ダイアログ非表示時と表示時の両方で有効)。)</summary>
        private bool initializing;
        /// <summary>Clean up of currently used resources</summary>
        /// <param name="disposing">Describes</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on explicit disposal (disposing true), not on
            // the finalizer path.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コントロール初期化
        /// <summary>
        /// Creates the controls, applies text and layout from the form's resources, sets the
        /// numeric limits and wires each change event. BeginInit/EndInit and
        /// SuspendLayout/ResumeLayout let properties be set in any order without intermediate
        /// validation or relayout. Each decimal is built as new decimal(int[] {low, mid, high,
        /// flags}), where flags bits 16–23 hold the scale and bit 31 the sign. For example,
        /// {1,0,0,131072} is 0.01, {99999999,0,0,131072} is 999999.99, and {3000,0,0,-2147483648}
        /// is -3000. Each ControlAlignment pairs a Reference control with the controls in
        /// Components under an Align mode.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormScaleSetting));
            this.groupLine = new System.Windows.Forms.GroupBox();
            this.ultraNumericSubLine = new eTiling.CustomControls.CustomNumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.ultraNumericWidth = new eTiling.CustomControls.CustomNumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.panelLineColor = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.textUnit = new System.Windows.Forms.TextBox();
            this.ultraNumericLength = new eTiling.CustomControls.CustomNumericUpDown();
            this.labelLength = new System.Windows.Forms.Label();
            this.groupPosition = new System.Windows.Forms.GroupBox();
            this.label9 = new System.Windows.Forms.Label();
            this.ultraNumericY = new eTiling.CustomControls.CustomNumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.ultraNumericX = new eTiling.CustomControls.CustomNumericUpDown();
            this.radioBottomRight = new eTiling.CustomControls.CustomRadioButton();
            this.radioBottomCenter = new eTiling.CustomControls.CustomRadioButton();
            this.radioBottomLeft = new eTiling.CustomControls.CustomRadioButton();
            this.radioMiddleRight = new eTiling.CustomControls.CustomRadioButton();
            this.radioMiddleCenter = new eTiling.CustomControls.CustomRadioButton();
            this.radioMiddleLeft = new eTiling.CustomControls.CustomRadioButton();
            this.radioTopRifht = new eTiling.CustomControls.CustomRadioButton();
            this.radioTopCenter = new eTiling.CustomControls.CustomRadioButton();
            this.radioTopLeft = new eTiling.CustomControls.CustomRadioButton();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupText = new System.Windows.Forms.GroupBox();
            this.ultraNumericTextOffsetX = new eTiling.CustomControls.CustomNumericUpDown();
            this.label10 = new System.Windows.Forms.Label();
            this.ultraNumericTextOffsetY = new eTiling.CustomControls.CustomNumericUpDown();
            this.ultraFont = new eTiling.CustomControls.FontFamilyComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.ultraNumericFontSize = new eTiling.CustomControls.CustomNumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.panelFontColor = new System.Windows.Forms.Panel();
            this.label7 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radDirectionVertical = new eTiling.CustomControls.CustomRadioButton();
            this.radDirectionHorizontal = new eTiling.CustomControls.CustomRadioButton();
            this.controlAlignmentLength = new eTiling.ControlAlignment();
            this.controlAlignmentColor = new eTiling.ControlAlignment();
            this.controlAlignmentWidth = new eTiling.ControlAlignment();
            this.controlAlignmentALine = new eTiling.ControlAlignment();
            this.controlAlignment1 = new eTiling.ControlAlignment();
            this.controlAlignment2 = new eTiling.ControlAlignment();
            this.controlAlignment3 = new eTiling.ControlAlignment();
            this.controlAlignment4 = new eTiling.ControlAlignment();
            this.groupLine.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericSubLine)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericLength)).BeginInit();
            this.groupPosition.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericX)).BeginInit();
            this.groupText.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericTextOffsetX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericTextOffsetY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericFontSize)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupLine
            // 
            this.groupLine.Controls.Add(this.ultraNumericSubLine);
            this.groupLine.Controls.Add(this.label5);
            this.groupLine.Controls.Add(this.ultraNumericWidth);
            this.groupLine.Controls.Add(this.label2);
            this.groupLine.Controls.Add(this.panelLineColor);
            this.groupLine.Controls.Add(this.label1);
            this.groupLine.Controls.Add(this.textUnit);
            this.groupLine.Controls.Add(this.ultraNumericLength);
            this.groupLine.Controls.Add(this.labelLength);
            this.groupLine.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupLine, "groupLine");
            this.groupLine.Name = "groupLine";
            this.groupLine.TabStop = false;
            // 
            // ultraNumericSubLine
            // 
            resources.ApplyResources(this.ultraNumericSubLine, "ultraNumericSubLine");
            this.ultraNumericSubLine.Name = "ultraNumericSubLine";
            this.ultraNumericSubLine.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.ultraNumericSubLine.ValueChanged += new System.EventHandler(this.ultraNumericSubLine_ValueChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // ultraNumericWidth
            // 
            resources.ApplyResources(this.ultraNumericWidth, "ultraNumericWidth");
            this.ultraNumericWidth.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.ultraNumericWidth.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.ultraNumericWidth.Name = "ultraNumericWidth";
            this.ultraNumericWidth.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.ultraNumericWidth.ValueChanged += new System.EventHandler(this.ultraNumericWidth_ValueChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // panelLineColor
            // 
            this.panelLineColor.BackColor = System.Drawing.Color.Red;
            this.panelLineColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelLineColor.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(this.panelLineColor, "panelLineColor");
            this.panelLineColor.Name = "panelLineColor";
            this.panelLineColor.Click += new System.EventHandler(this.panelLineColor_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textUnit
            // 
            resources.ApplyResources(this.textUnit, "textUnit");
            this.textUnit.Name = "textUnit";
            this.textUnit.ReadOnly = true;
            // 
            // ultraNumericLength
            // 
            this.ultraNumericLength.DecimalPlaces = 2;
            this.ultraNumericLength.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            resources.ApplyResources(this.ultraNumericLength, "ultraNumericLength");
            this.ultraNumericLength.Maximum = new decimal(new int[] {
            99999999,
            0,
            0,
            131072});
            this.ultraNumericLength.Name = "ultraNumericLength";
            this.ultraNumericLength.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.ultraNumericLength.ValueChanged += new System.EventHandler(this.ultraNumericLength_ValueChanged);
            // 
            // labelLength
            // 
            resources.ApplyResources(this.labelLength, "labelLength");
            this.labelLength.Name = "labelLength";
            // 
            // groupPosition
            // 
            this.groupPosition.Controls.Add(this.label9);
            this.groupPosition.Controls.Add(this.ultraNumericY);
            this.groupPosition.Controls.Add(this.label4);
            this.groupPosition.Controls.Add(this.label3);
            this.groupPosition.Controls.Add(this.ultraNumericX);
            this.groupPosition.Controls.Add(this.radioBottomRight);
            this.groupPosition.Controls.Add(this.radioBottomCenter);
            this.groupPosition.Controls.Add(this.radioBottomLeft);
            this.groupPosition.Controls.Add(this.radioMiddleRight);
            this.groupPosition.Controls.Add(this.radioMiddleCenter);
            this.groupPosition.Controls.Add(this.radioMiddleLeft);
            this.groupPosition.Controls.Add(this.radioTopRifht);
            this.groupPosition.Controls.Add(this.radioTopCenter);
            this.groupPosition.Controls.Add(this.radioTopLeft);
            this.groupPosition.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupPosition, "groupPosition");
            this.groupPosition.Name = "groupPosition";
            this.groupPosition.TabStop = false;
            // 
            // label9
            // 
            this.label9.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // ultraNumericY
            // 
            resources.ApplyResources(this.ultraNumericY, "ultraNumericY");
            this.ultraNumericY.Maximum = new decimal(new int[] {
            3000,
            0,
            0,
            0});
            this.ultraNumericY.Minimum = new decimal(new int[] {
            3000,
            0,
            0,
            -2147483648});
            this.ultraNumericY.Name = "ultraNumericY";
            this.ultraNumericY.ValueChanged += new System.EventHandler(this.ultraNumericY_ValueChanged);
            // 
            // label4
            // 
            this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // ultraNumericX
            // 
            resources.ApplyResources(this.ultraNumericX, "ultraNumericX");
            this.ultraNumericX.Maximum = new decimal(new int[] {
            3000,
            0,
            0,
            0});
            this.ultraNumericX.Minimum = new decimal(new int[] {
            3000,
            0,
            0,
            -2147483648});
            this.ultraNumericX.Name = "ultraNumericX";
            this.ultraNumericX.ValueChanged += new System.EventHandler(this.ultraNumericX_ValueChanged);
            // 
            // radioBottomRight
            // 
            resources.ApplyResources(this.radioBottomRight, "radioBottomRight");
            this.radioBottomRight.Name = "radioBottomRight";
            this.radioBottomRight.CheckedChanged += new System.EventHandler(this.radioBottomRight_CheckedChanged);
            // 
            // radioBottomCenter
            // 
            resources.ApplyResources(this.radioBottomCenter, "radioBottomCenter");
            this.radioBottomCenter.Name = "radioBottomCenter";
            this.radioBottomCenter.CheckedChanged += new System.EventHandler(this.radioBottomCenter_CheckedChanged);
            // 
            // radioBottomLeft
            // 
            resources.ApplyResources(this.radioBottomLeft, "radioBottomLeft");
            this.radioBottomLeft.Name = "radioBottomLeft";
            this.radioBottomLeft.CheckedChanged += new System.EventHandler(this.radioBottomLeft_CheckedChanged);
            // 
            // radioMiddleRight
            // 
            resources.ApplyResources(this.radioMiddleRight, "radioMiddleRight");
            this.radioMiddleRight.Name = "radioMiddleRight";
            this.radioMiddleRight.CheckedChanged += new System.EventHandler(this.radioMiddleRight_CheckedChanged);
            // 
            // radioMiddleCenter
            // 
            resources.ApplyResources(this.radioMiddleCenter, "radioMiddleCenter");
            this.radioMiddleCenter.Name = "radioMiddleCenter";
            this.radioMiddleCenter.CheckedChanged += new System.EventHandler(this.radioMiddleCenter_CheckedChanged);
            // 
            // radioMiddleLeft
            // 
            resources.ApplyResources(this.radioMiddleLeft, "radioMiddleLeft");
            this.radioMiddleLeft.Name = "radioMiddleLeft";
            this.radioMiddleLeft.CheckedChanged += new System.EventHandler(this.radioMiddleLeft_CheckedChanged);
            // 
            // radioTopRifht
            // 
            resources.ApplyResources(this.radioTopRifht, "radioTopRifht");
            this.radioTopRifht.Name = "radioTopRifht";
            this.radioTopRifht.CheckedChanged += new System.EventHandler(this.radioTopRifht_CheckedChanged);
            // 
            // radioTopCenter
            // 
            resources.ApplyResources(this.radioTopCenter, "radioTopCenter");
            this.radioTopCenter.Name = "radioTopCenter";
            this.radioTopCenter.CheckedChanged += new System.EventHandler(this.radioTopCenter_CheckedChanged);
            // 
            // radioTopLeft
            // 
            resources.ApplyResources(this.radioTopLeft, "radioTopLeft");
            this.radioTopLeft.Name = "radioTopLeft";
            this.radioTopLeft.CheckedChanged += new System.EventHandler(this.radioTopLeft_CheckedChanged);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // groupText
            // 
            this.groupText.Controls.Add(this.ultraNumericTextOffsetX);
            this.groupText.Controls.Add(this.label10);
            this.groupText.Controls.Add(this.ultraNumericTextOffsetY);
            this.groupText.Controls.Add(this.ultraFont);
            this.groupText.Controls.Add(this.label8);
            this.groupText.Controls.Add(this.ultraNumericFontSize);
            this.groupText.Controls.Add(this.label6);
            this.groupText.Controls.Add(this.panelFontColor);
            this.groupText.Controls.Add(this.label7);
            this.groupText.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupText, "groupText");
            this.groupText.Name = "groupText";
            this.groupText.TabStop = false;
            // 
            // ultraNumericTextOffsetX
            // 
            resources.ApplyResources(this.ultraNumericTextOffsetX, "ultraNumericTextOffsetX");
            this.ultraNumericTextOffsetX.Maximum = new decimal(new int[] {
            3000,
            0,
            0,
            0});
            this.ultraNumericTextOffsetX.Minimum = new decimal(new int[] {
            3000,
            0,
            0,
            -2147483648});
            this.ultraNumericTextOffsetX.Name = "ultraNumericTextOffsetX";
            this.ultraNumericTextOffsetX.ValueChanged += new System.EventHandler(this.ultraNumericTextOffsetX_ValueChanged);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // ultraNumericTextOffsetY
            // 
            resources.ApplyResources(this.ultraNumericTextOffsetY, "ultraNumericTextOffsetY");
            this.ultraNumericTextOffsetY.Maximum = new decimal(new int[] {
            3000,
            0,
            0,
            0});
            this.ultraNumericTextOffsetY.Minimum = new decimal(new int[] {
            3000,
            0,
            0,
            -2147483648});
            this.ultraNumericTextOffsetY.Name = "ultraNumericTextOffsetY";
            this.ultraNumericTextOffsetY.ValueChanged += new System.EventHandler(this.ultraNumericTextOffsetY_ValueChanged);
            // 
            // ultraFont
            // 
            this.ultraFont.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            resources.ApplyResources(this.ultraFont, "ultraFont");
            this.ultraFont.Name = "ultraFont";
            this.ultraFont.SelectedIndexChanged += new System.EventHandler(this.ultraFont_SelectionChanged);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // ultraNumericFontSize
            // 
            resources.ApplyResources(this.ultraNumericFontSize, "ultraNumericFontSize");
            this.ultraNumericFontSize.Minimum = new decimal(new int[] {
            8,
            0,
            0,
            0});
            this.ultraNumericFontSize.Name = "ultraNumericFontSize";
            this.ultraNumericFontSize.Value = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.ultraNumericFontSize.ValueChanged += new System.EventHandler(this.ultraNumericFontSize_ValueChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // panelFontColor
            // 
            this.panelFontColor.BackColor = System.Drawing.Color.Red;
            this.panelFontColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelFontColor.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(this.panelFontColor, "panelFontColor");
            this.panelFontColor.Name = "panelFontColor";
            this.panelFontColor.Click += new System.EventHandler(this.panelFontColor_Click);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radDirectionVertical);
            this.groupBox1.Controls.Add(this.radDirectionHorizontal);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // radDirectionVertical
            // 
            resources.ApplyResources(this.radDirectionVertical, "radDirectionVertical");
            this.radDirectionVertical.Name = "radDirectionVertical";
            this.radDirectionVertical.TabStop = true;
            this.radDirectionVertical.UseVisualStyleBackColor = true;
            this.radDirectionVertical.CheckedChanged += new System.EventHandler(this.radDirectionVertical_CheckedChanged);
            // 
            // radDirectionHorizontal
            // 
            resources.ApplyResources(this.radDirectionHorizontal, "radDirectionHorizontal");
            this.radDirectionHorizontal.Name = "radDirectionHorizontal";
            this.radDirectionHorizontal.TabStop = true;
            this.radDirectionHorizontal.UseVisualStyleBackColor = true;
            this.radDirectionHorizontal.CheckedChanged += new System.EventHandler(this.radDirectionHorizontal_CheckedChanged);
            // 
            // controlAlignmentLength
            // 
            this.controlAlignmentLength.Align = eTiling.ControlAlign.VerticalCenter;
            this.controlAlignmentLength.Components = new System.ComponentModel.Component[] {
        this.textUnit,
        this.labelLength};
            this.controlAlignmentLength.Reference = this.ultraNumericLength;
            // 
            // controlAlignmentColor
            // 
            this.controlAlignmentColor.Align = eTiling.ControlAlign.VerticalCenter;
            this.controlAlignmentColor.Components = new System.ComponentModel.Component[] {
        this.label1};
            this.controlAlignmentColor.Reference = this.panelLineColor;
            // 
            // controlAlignmentWidth
            // 
            this.controlAlignmentWidth.Align = eTiling.ControlAlign.VerticalCenter;
            this.controlAlignmentWidth.Components = new System.ComponentModel.Component[] {
        this.label2};
            this.controlAlignmentWidth.Reference = this.ultraNumericWidth;
            // 
            // controlAlignmentALine
            // 
            this.controlAlignmentALine.Align = eTiling.ControlAlign.VerticalCenter;
            this.controlAlignmentALine.Components = new System.ComponentModel.Component[] {
        this.label5};
            this.controlAlignmentALine.Reference = this.ultraNumericSubLine;
            // 
            // controlAlignment1
            // 
            this.controlAlignment1.Align = eTiling.ControlAlign.VerticalCenter;
            this.controlAlignment1.Components = new System.ComponentModel.Component[0];
            this.controlAlignment1.Reference = this.ultraFont;
            // 
            // controlAlignment2
            // 
            this.controlAlignment2.Align = eTiling.ControlAlign.VerticalCenter;
            this.controlAlignment2.Components = new System.ComponentModel.Component[] {
        this.label7};
            this.controlAlignment2.Reference = this.panelFontColor;
            // 
            // controlAlignment3
            // 
            this.controlAlignment3.Align = eTiling.ControlAlign.VerticalCenter;
            this.controlAlignment3.Components = new System.ComponentModel.Component[] {
        this.label6};
            this.controlAlignment3.Reference = this.ultraNumericFontSize;
            // 
            // controlAlignment4
            // 
            this.controlAlignment4.Align = eTiling.ControlAlign.Top;
            this.controlAlignment4.Components = new System.ComponentModel.Component[] {
        this.ultraNumericTextOffsetY,
        this.label10};
            this.controlAlignment4.Reference = this.ultraNumericTextOffsetX;
            // 
            // FormScaleSetting
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupText);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupPosition);
            this.Controls.Add(this.groupLine);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormScaleSetting";
            this.groupLine.ResumeLayout(false);
            this.groupLine.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericSubLine)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericLength)).EndInit();
            this.groupPosition.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericX)).EndInit();
            this.groupText.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericTextOffsetX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericTextOffsetY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraNumericFontSize)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        // 創造&破壊(Creation & Destruction)
        #region 生成
        /// <summary>
        /// Constructor for thumbnail
        /// </summary>
        /// <param name="multiImageStd">MultiImagePanelmag panel control of standard image</param>
        /// <param name="multiImageThumb">MultiImagePanelmag panel control of thumbnail image</param>
        public FormScaleSetting( MultiImagePanel multiImageStd, MultiImagePanel multiImageThumb)
        {
            // The controls must exist before InitScaleAppearance can fill them, so
            // InitializeComponent runs first.
            InitializeComponent();

            // Both fields come from the thumbnail's ScaleAppear, and the standard panel's own
            // appearance is not read. Cancel and every later edit therefore assign the
            // thumbnail-derived value to both multi-image panels.
            this._scaleAppearanceOld = multiImageThumb.ScaleAppear;
            ScaleAppearance scaleAppear =  multiImageThumb.ScaleAppear;

            this._scaleAppearance = scaleAppear;
            this._multiImageStandard = multiImageStd;
            this._multiImageThumbnail = multiImageThumb;

            // Fills the controls first; the application font and form scaling are applied after
            // that.
            InitScaleAppearance(scaleAppear);
            ApplicationUIControlFont.SetApplicationFont(this);
            ApplicationScale.AutoFormScale(this);
         }

        /// <summary>
        /// Constructor for microscope display image
        /// </summary>
        /// <param name="imagePanel">Microscope display picture ImagePanelmag panel control</param>
        public FormScaleSetting(ImagePanel imagePanel)
        {
            InitializeComponent();

            // Only _imagePanel is set here, so GetDialogItem and Cancel reach this single panel
            // and skip the two multi-image fields.
            this._imagePanel = imagePanel;
            this._scaleAppearanceOld = this._imagePanel.ScaleAppear;
            this._scaleAppearance = imagePanel.ScaleAppear;

            InitScaleAppearance(_scaleAppearance);
            ApplicationUIControlFont.SetApplicationFont(this);
            ApplicationScale.AutoFormScale(this);
        }

        /// <summary>
        /// Constructor for standard image
        /// </summary>
        /// <param name="multiImagePanel">Standard image (MultiImagePanelmag panel control</param>
        public FormScaleSetting( MultiImagePanel multiImagePanel)
        {
            InitializeComponent();

            // Only the standard panel is set; the thumbnail and image panel fields stay null and
            // are skipped. This constructor calls neither SetApplicationFont nor AutoFormScale.
            this._multiImageStandard = multiImagePanel;
            this._scaleAppearanceOld = this._multiImageStandard.ScaleAppear;
            this._scaleAppearance = _multiImageStandard.ScaleAppear;

            InitScaleAppearance(this._scaleAppearance);
        }

        /// <summary>
        /// Exposes the object that GetDialogItem writes into. Setting it changes that target but
        /// does not refresh the controls or any panel.
        /// </summary>
        public ScaleAppearance ScaleAppear
        {
            get { return this._scaleAppearance; }
            set { this._scaleAppearance = value; }
        }
        
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // Runs before the dialog closes with DialogResult.Cancel. It hands _scaleAppearanceOld
            // back to each panel that a constructor received and repaints it, undoing the live
            // previews. OK has no handler, so the last GetDialogItem result stays in place.
            if (_multiImageThumbnail != null)
            {
                _multiImageThumbnail.ScaleAppear = this._scaleAppearanceOld;
                _multiImageThumbnail.Invalidate();
            }
            if (_multiImageStandard != null)
            {
                _multiImageStandard.ScaleAppear = this._scaleAppearanceOld;
                _multiImageStandard.Invalidate();
            }
            if (_imagePanel != null)
            {
                _imagePanel.ScaleAppear = this._scaleAppearanceOld;
                _imagePanel.Invalidate();
            }
        }

        private void panelLineColor_Click(object sender, System.EventArgs e)
        {
            // Seeds the dialog with the current panel color. If the user accepts, the pick is
            // stored in the panel and GetDialogItem is called, because the panel has no change
            // event to trigger it. A cancelled dialog changes nothing.
            CustomControls.CustomColorDialog dialog = new CustomControls.CustomColorDialog();

            dialog.Color = panelLineColor.BackColor;
            if (dialog.ShowDialog(((Control)sender)) == DialogResult.OK)
            {
                panelLineColor.BackColor = dialog.Color;
                GetDialogItem();
            }
        }

        private void panelFontColor_Click(object sender, EventArgs e)
        {
            // Same pattern as the line color, applied to the scale text color.
            CustomControls.CustomColorDialog dialog = new CustomControls.CustomColorDialog();

            dialog.Color = panelFontColor.BackColor;
            if (dialog.ShowDialog(((Control)sender)) == DialogResult.OK)
            {
                panelFontColor.BackColor = dialog.Color;
                GetDialogItem();
            }
        }

        /// <summary>
        /// Setting the initial value
        /// </summary>
        /// <param name="scaleAppear">Scale information</param>
        private void InitScaleAppearance(ScaleAppearance scaleAppear)
        {
            // Set before any control is assigned, so the ValueChanged, CheckedChanged and
            // SelectedIndexChanged events raised below return early in GetDialogItem. Without it,
            // half-filled values would be written into the appearance and the panels. The finally
            // block clears the flag even if an assignment throws.
            this.initializing = true;

            try
            {
                //(Length)
                if( 0.0 < scaleAppear.ScaleLength )
                {
                    // A positive length is shown as stored (12.5 shows as 12.50). A length of zero
                    // or below falls back to 100.
                    ultraNumericLength.Value = (decimal)scaleAppear.ScaleLength;
                }
                else
                {
                    ultraNumericLength.Value = 100;
                }
                // Shown only; GetDialogItem does not read the unit back.
                textUnit.Text = scaleAppear.ScaleUnit;

                //(Color)
                panelLineColor.BackColor = scaleAppear.ScaleColor;

                //(Width)
                if (((int)ultraNumericWidth.Minimum <= scaleAppear.ScaleWidth)
                &&  (scaleAppear.ScaleWidth <= (int)ultraNumericWidth.Maximum))
                {
                    // A width within the control's 1–20 range is copied. Otherwise no fallback is
                    // assigned and the control keeps its current value, which is 1 from the
                    // designer.
                    ultraNumericWidth.Value = (decimal)scaleAppear.ScaleWidth;
                }

                //(Number of Sub Lines)
                if( (int)ultraNumericSubLine.Minimum <= scaleAppear.ScaleSubLine
                &&  scaleAppear.ScaleSubLine <= (int)ultraNumericSubLine.Maximum)
                {
                    // A sub-line count outside the control's range falls back to 10.
                    ultraNumericSubLine.Value = (decimal)scaleAppear.ScaleSubLine;
                }
                else
                {
                    ultraNumericSubLine.Value = 10;
                }

                //(Font)
                ultraFont.SelectedItem = scaleAppear.ScaleFont.Name;

                //(Font size)
                if( (int)ultraNumericFontSize.Minimum <= (int)scaleAppear.ScaleFont.Size
                &&  (int)scaleAppear.ScaleFont.Size <= (int)ultraNumericFontSize.Maximum)
                {
                    // The range test truncates the size to int. So 8.5 passes as 8 and is assigned
                    // as 8.5, while 7.9 truncates to 7, fails the minimum of 8 and becomes 12.
                    ultraNumericFontSize.Value = (decimal)scaleAppear.ScaleFont.Size;
                }
                else
                {
                    ultraNumericFontSize.Value = 12;
                }

                //(Font color)
                panelFontColor.BackColor = scaleAppear.ScaleFontColor;

                //(Text offsetX)
                if( (int)ultraNumericTextOffsetX.Minimum <= scaleAppear.ScaleTextOffset.X
                &&  scaleAppear.ScaleTextOffset.X <= (int)ultraNumericTextOffsetX.Maximum )
                {
                    // Text offsets outside the control's ±3000 range reset to 0.
                    ultraNumericTextOffsetX.Value = (decimal)scaleAppear.ScaleTextOffset.X;
                }
                else
                {
                    ultraNumericTextOffsetX.Value = 0;
                }

                //(Text offsetY)
                if( (int)ultraNumericTextOffsetY.Minimum <= scaleAppear.ScaleTextOffset.Y
                &&  scaleAppear.ScaleTextOffset.Y <= (int)ultraNumericTextOffsetY.Maximum )
                {
                    ultraNumericTextOffsetY.Value = (decimal)scaleAppear.ScaleTextOffset.Y;
                }
                else
                {
                    ultraNumericTextOffsetY.Value = 0;
                }

                //(Display method)
                if (scaleAppear.ScalePositionIndexX == 0)
                {
                    // X index 0 selects the left column. Within each column, Y 0 is top, 1 is
                    // middle, and any other value is bottom.
                    if (scaleAppear.ScalePositionIndexY == 0)
                    {
                        this.radioTopLeft.Checked = true;
                    }
                    else if (scaleAppear.ScalePositionIndexY == 1)
                    {
                        this.radioMiddleLeft.Checked = true;
                    }
                    else
                    {
                        this.radioBottomLeft.Checked = true;
                    }
                }
                else if (scaleAppear.ScalePositionIndexX == 1)
                {
                    // X index 1 selects the center column, with the same row rule.
                    if (scaleAppear.ScalePositionIndexY == 0)
                    {
                        this.radioTopCenter.Checked = true;
                    }
                    else if (scaleAppear.ScalePositionIndexY == 1)
                    {
                        this.radioMiddleCenter.Checked = true;
                    }
                    else
                    {
                        this.radioBottomCenter.Checked = true;
                    }
                }
                else
                {
                    // Any X index other than 0 or 1 falls into the right column. For example, X 5
                    // with Y -1 checks radioBottomRight.
                    if (scaleAppear.ScalePositionIndexY == 0)
                    {
                        this.radioTopRifht.Checked = true;
                    }
                    else if (scaleAppear.ScalePositionIndexY == 1)
                    {
                        this.radioMiddleRight.Checked = true;
                    }
                    else
                    {
                        this.radioBottomRight.Checked = true;
                    }
                }

                //(posittional relationship)
                // - (X)
                if( (int)ultraNumericX.Minimum <= scaleAppear.ScaleOffset.X
                &&  scaleAppear.ScaleOffset.X <= (int)ultraNumericX.Maximum )
                {
                    // Scale offsets outside ±3000 are ignored, and the control keeps its current
                    // value rather than resetting to 0.
                    ultraNumericX.Value = (decimal)scaleAppear.ScaleOffset.X;
                }

                // - (Y)
                if( (int)ultraNumericY.Minimum <= scaleAppear.ScaleOffset.Y
                &&  scaleAppear.ScaleOffset.Y <= (int)ultraNumericY.Maximum )
                {
                    ultraNumericY.Value = (decimal)scaleAppear.ScaleOffset.Y;
                }

                //(Display form)
                if (scaleAppear.Direction == ScaleDirection.Horizontal)
                {
                    // Direction is matched explicitly, so a value that is neither Horizontal nor
                    // Vertical leaves both radios as they were.
                    this.radDirectionHorizontal.Checked = true;
                }
                else if (scaleAppear.Direction == ScaleDirection.Vertical)
                {
                    this.radDirectionVertical.Checked = true;
                }
            }
            finally
            {
                // Re-enables GetDialogItem; from here on every control change is applied to the
                // panels.
                this.initializing = false;
            }
        }

        /// <summary>
        /// Reflecting the setting values
        /// </summary>
        private void GetDialogItem()
        {
            // Copies every control into _scaleAppearance, then assigns it to each non-null panel
            // and invalidates it, so every edit is previewed at once. Each call reads all
            // controls, so the order in which events arrive does not matter. It returns at once
            // while InitScaleAppearance is filling the controls.
            if (this.initializing) { return; }
            
            //(Length)
            this._scaleAppearance.ScaleLength = Convert.ToDouble(ultraNumericLength.Value);

            //(Width)
            this._scaleAppearance.ScaleWidth = (int)ultraNumericWidth.Value;

            //(Color)
            this._scaleAppearance.ScaleColor = panelLineColor.BackColor;

            //(NumberOfScaleLines)
            this._scaleAppearance.ScaleSubLine = (int)ultraNumericSubLine.Value;

            //(FontColor)
            this._scaleAppearance.ScaleFontColor = panelFontColor.BackColor;

            //(Font)
            string fontName = Convert.ToString(ultraFont.SelectedItem);

            //(Font Size)
            float fontSize = Convert.ToSingle(ultraNumericFontSize.Value);

            // A new Font is built on every call from the selected family name and the numeric
            // size.
            this._scaleAppearance.ScaleFont = new Font(fontName, fontSize);

            //(Position)
            if (this.radioTopLeft.Checked)
            {
                // Mirrors the mapping in InitScaleAppearance: radioMiddleRight gives X 2, Y 1, and
                // radioTopLeft gives 0, 0. If no radio is checked, both indexes keep their
                // previous values.
                this._scaleAppearance.ScalePositionIndexX = 0;
                this._scaleAppearance.ScalePositionIndexY = 0;
            }
            else if (this.radioTopCenter.Checked)
            {
                this._scaleAppearance.ScalePositionIndexX = 1;
                this._scaleAppearance.ScalePositionIndexY = 0;
            }
            else if (this.radioTopRifht.Checked)
            {
                this._scaleAppearance.ScalePositionIndexX = 2;
                this._scaleAppearance.ScalePositionIndexY = 0;
            }
            else if (this.radioMiddleLeft.Checked)
            {
                this._scaleAppearance.ScalePositionIndexX = 0;
                this._scaleAppearance.ScalePositionIndexY = 1;
            }
            else if (this.radioMiddleCenter.Checked)
            {
                this._scaleAppearance.ScalePositionIndexX = 1;
                this._scaleAppearance.ScalePositionIndexY = 1;
            }
            else if (this.radioMiddleRight.Checked)
            {
                this._scaleAppearance.ScalePositionIndexX = 2;
                this._scaleAppearance.ScalePositionIndexY = 1;
            }
            else if (this.radioBottomLeft.Checked)
            {
                this._scaleAppearance.ScalePositionIndexX = 0;
                this._scaleAppearance.ScalePositionIndexY = 2;
            }
            else if (this.radioBottomCenter.Checked)
            {
                this._scaleAppearance.ScalePositionIndexX = 1;
                this._scaleAppearance.ScalePositionIndexY = 2;
            }
            else if (this.radioBottomRight.Checked)
            {
                this._scaleAppearance.ScalePositionIndexX = 2;
                this._scaleAppearance.ScalePositionIndexY = 2;
            }
            // Convert.ToInt32 rounds any fractional decimal to the nearest integer, with halves
            // going to the even neighbour.
            this._scaleAppearance.ScaleOffset = new Point(
                           Convert.ToInt32(ultraNumericX.Value),
                           Convert.ToInt32(ultraNumericY.Value));
            
            //(PositionText)
            this._scaleAppearance.ScaleTextOffset = new Point(
                                Convert.ToInt32(ultraNumericTextOffsetX.Value),
                                Convert.ToInt32(ultraNumericTextOffsetY.Value));
            
            //(Adopt to scale dimension control)
            if (this._multiImageThumbnail != null)
            {
                // Each panel that a constructor received is assigned _scaleAppearance and
                // invalidated, so it repaints with the new settings on its next paint.
                this._multiImageThumbnail.ScaleAppear = this._scaleAppearance;
                this._multiImageThumbnail.Invalidate();
            }
            if (this._multiImageStandard != null)
            {
                this._multiImageStandard.ScaleAppear = this._scaleAppearance;
                this._multiImageStandard.Invalidate();
            }
            if (this._imagePanel != null)
            {
                this._imagePanel.ScaleAppear = this._scaleAppearance;
                this._imagePanel.Invalidate();
            }
            
            // Display method
            if (this.radDirectionHorizontal.Checked)
            {
                // Direction is written after the panels were assigned and invalidated. It keeps
                // its previous value if neither direction radio is checked.
                this._scaleAppearance.Direction = ScaleDirection.Horizontal;
            }
            else if (this.radDirectionVertical.Checked)
            {
                this._scaleAppearance.Direction = ScaleDirection.Vertical;
            }
        }
        #endregion

        // イベント(Event)
        #region 制御項目のイベント呼出
        /// <summary>
        /// Length change data capture EVENT
        /// </summary>
        /// <param name="sender">Object issuing the event</param>
        /// <param name="e">Additional information of the event</param>
        private void ultraNumericLength_ValueChanged(object sender, EventArgs e)
        {
            // Any length change re-runs the full copy in GetDialogItem rather than updating only
            // ScaleLength.
            GetDialogItem();
        }

        /// <summary>
        /// Width of changed data receiving EVENT
        /// </summary>
        /// <param name="sender">Object issuing the event</param>
        /// <param name="e">Additional information of the event</param>
        private void ultraNumericWidth_ValueChanged(object sender, EventArgs e)
        {
            // The control itself keeps the width within 1–20, so GetDialogItem can cast it to int
            // directly.
            GetDialogItem();
        }

        /// <summary>
        /// Number of auxiliary line change data receiving EVENT
        /// </summary>
        /// <param name="sender">Object issuing the event</param>
        /// <param name="e">Additional information of the event</param>
        private void ultraNumericSubLine_ValueChanged(object sender, EventArgs e)
        {
            // The count is cast to int in GetDialogItem and stored as ScaleSubLine.
            GetDialogItem();
        }

        /// <summary>
        /// Font change data capture EVENT
        /// </summary>
        /// <param name="sender">Object issuing the event</param>
        /// <param name="e">Additional information of the event</param>
        private void ultraFont_SelectionChanged(object sender, EventArgs e)
        {
            // Wired to SelectedIndexChanged. It also fires when InitScaleAppearance sets
            // SelectedItem, and the initializing flag absorbs that call.
            GetDialogItem();
        }

        /// <summary>
        /// Font size change data capture EVENT
        /// </summary>
        /// <param name="sender">Object issuing the event</param>
        /// <param name="e">Additional information of the event</param>
        private void ultraNumericFontSize_ValueChanged(object sender, EventArgs e)
        {
            // The size feeds the new Font built in GetDialogItem, together with the selected
            // family.
            GetDialogItem();
        }

        /// <summary>
        /// Upper left of the changed data receiving EVENT
        /// </summary>
        /// <param name="sender">Object issuing the event</param>
        /// <param name="e">Additional information of the event</param>
        private void radioTopLeft_CheckedChanged(object sender, System.EventArgs e)
        {
            // Radio buttons raise CheckedChanged on both the button being cleared and the one
            // being set, so one position change runs GetDialogItem twice. The second call sees the
            // final state and wins.
            GetDialogItem();
        }

        /// <summary>
        /// Upper center change data receiving EVENT
        /// </summary>
        /// <param name="sender">Object issuing the event</param>
        /// <param name="e">Additional information of the event</param>
        private void radioTopCenter_CheckedChanged(object sender, System.EventArgs e)
        {
            // Same double-call behaviour as the other position radios; only the last call's result
            // remains.
            GetDialogItem();
        }

        /// <summary>
        /// Event of changed data reception in the upper right
        /// </summary>
        /// <param name="sender">Object issuing the event</param>
        /// <param name="e">Additional information of the event</param>
        private void radioTopRifht_CheckedChanged(object sender, System.EventArgs e)
        {
            // Maps to X 2, Y 0 in GetDialogItem.
            GetDialogItem();
        }

        /// <summary>
        /// Event to accept a change in the middle left data
        /// </summary>
        /// <param name="sender">Object issuing the event</param>
        /// <param name="e">Additional information of the event</param>
        private void radioMiddleLeft_CheckedChanged(object sender, System.EventArgs e)
        {
            // Maps to X 0, Y 1 in GetDialogItem.
            GetDialogItem();
        }

        /// <summary>
        /// Center of the changed data receiving EVENT
        /// </summary>
        /// <param name="sender">Object issuing the event</param>
        /// <param name="e">Additional information of the event</param>
        private void radioMiddleCenter_CheckedChanged(object sender, System.EventArgs e)
        {
            // Maps to X 1, Y 1 in GetDialogItem.
            GetDialogItem();
        }

        /// <summary>
        /// Middle right change data receiving EVENT
        /// </summary>
        /// <param name="sender">Object issuing the event</param>
        /// <param name="e">Additional information of the event</param>
        private void radioMiddleRight_CheckedChanged(object sender, System.EventArgs e)
        {
            // Maps to X 2, Y 1 in GetDialogItem.
            GetDialogItem();
        }

        /// <summary>
        /// Event that changes data when the bottom left is received
        /// </summary>
        /// <param name="sender">Object issuing the event</param>
        /// <param name="e">Additional information of the event</param>
        private void radioBottomLeft_CheckedChanged(object sender, System.EventArgs e)
        {
            // Maps to X 0, Y 2 in GetDialogItem.
            GetDialogItem();
        }

        /// <summary>
        /// Event of the changed data accept the bottom of the center
        /// </summary>
        /// <param name="sender">Object issuing the event</param>
        /// <param name="e">Additional information of the event</param>
        private void radioBottomCenter_CheckedChanged(object sender, System.EventArgs e)
        {
            // Maps to X 1, Y 2 in GetDialogItem.
            GetDialogItem();
        }

        /// <summary>
        /// EVENT to accept the lower right change data
        /// </summary>
        /// <param name="sender">Object issuing the event</param>
        /// <param name="e">Additional information of the event</param>
        private void radioBottomRight_CheckedChanged(object sender, System.EventArgs e)
        {
            // Maps to X 2, Y 2 in GetDialogItem.
            GetDialogItem();
        }

        /// <summary>
        /// EVENT to accommodate change data on the horizontal position of the ruler
        /// </summary>
        /// <param name="sender">Object issuing the event</param>
        /// <param name="e">Additional information of the event</param>
        private void ultraNumericX_ValueChanged(object sender, EventArgs e)
        {
            // Updates ScaleOffset.X, which is rebuilt together with Y as a new Point on every
            // call.
            GetDialogItem();
        }

        /// <summary>
        /// EVENT to accept change in vertical position data of the ruler
        /// </summary>
        /// <param name="sender">Object issuing the event</param>
        /// <param name="e">Additional information of the event</param>
        private void ultraNumericY_ValueChanged(object sender, EventArgs e)
        {
            // Updates ScaleOffset.Y; the X value is re-read in the same call.
            GetDialogItem();
        }

        /// <summary>
        /// Event that accepts the change of the data of the horizontal movement of the ruler
        /// </summary>
        /// <param name="sender">Object issuing the event</param>
        /// <param name="e">Additional information of the event</param>
        private void ultraNumericTextOffsetX_ValueChanged(object sender, EventArgs e)
        {
            // Updates ScaleTextOffset.X, which is separate from the scale's ScaleOffset.
            GetDialogItem();
        }

        /// <summary>
        /// EVENT for accepting change in vertical movement data of the ruler
        /// </summary>
        /// <param name="sender">Object issuing the event</param>
        /// <param name="e">Additional information of the event</param>
        private void ultraNumericTextOffsetY_ValueChanged(object sender, EventArgs e)
        {
            // Updates ScaleTextOffset.Y together with the X value.
            GetDialogItem();
        }

        private void radDirectionHorizontal_CheckedChanged(object sender, EventArgs e)
        {
            // Switching direction fires this handler and its partner's, so GetDialogItem runs
            // twice and the second call sets the final Direction.
            GetDialogItem();
        }

        private void radDirectionVertical_CheckedChanged(object sender, EventArgs e)
        {
            // Selecting this radio sets Direction to Vertical in GetDialogItem.
            GetDialogItem();
        }
        #endregion
    }
}
