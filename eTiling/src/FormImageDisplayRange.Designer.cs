using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MiraTo.Imaging;
using MiraTo.Imaging.Forms;
using eTiling.CustomControls;

namespace eTiling
{
	partial class FormImageDisplayRange
	{
		/// <summary>
		/// 必要なデザイナー変数です。
		/// </summary>
		private IContainer components = null;

		#region Windows Form Designer generated code

		/// <summary>
		/// デザイナー サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormImageDisplayRange));
			this.graph = new System.Windows.Forms.Panel();
			this.chkAutoPreview = new eTiling.CustomControls.CustomCheckBox();
			this.btnPreview = new System.Windows.Forms.Button();
			this.btnRangeOptimization = new System.Windows.Forms.Button();
			this.btnRangeReset = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblLow = new System.Windows.Forms.Label();
			this.lblHi = new System.Windows.Forms.Label();
			this.pnlControl = new System.Windows.Forms.Panel();
			this.sldRange = new MiraTo.Imaging.Forms.RangeSlider2();
			this.txtHi = new eTiling.NumericTextBox();
			this.txtLo = new eTiling.NumericTextBox();
			this.btnImageFile = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.txtImageFile = new System.Windows.Forms.TextBox();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.imagePanel = new MiraTo.Imaging.ImagePanel();
			this.controlAlignment1 = new eTiling.ControlAlignment();
			this.pnlControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// graph
			// 
			this.graph.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.graph, "graph");
			this.graph.Name = "graph";
			this.graph.Paint += new System.Windows.Forms.PaintEventHandler(this.graph_Paint);
			// 
			// chkAutoPreview
			// 
			this.chkAutoPreview.Checked = true;
			this.chkAutoPreview.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.chkAutoPreview, "chkAutoPreview");
			this.chkAutoPreview.Name = "chkAutoPreview";
			this.chkAutoPreview.UseVisualStyleBackColor = true;
			this.chkAutoPreview.CheckedChanged += new System.EventHandler(this.chkAutoPreview_CheckedChanged);
			// 
			// btnPreview
			// 
			resources.ApplyResources(this.btnPreview, "btnPreview");
			this.btnPreview.Name = "btnPreview";
			this.btnPreview.UseVisualStyleBackColor = true;
			this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
			// 
			// btnRangeOptimization
			// 
			resources.ApplyResources(this.btnRangeOptimization, "btnRangeOptimization");
			this.btnRangeOptimization.Name = "btnRangeOptimization";
			this.btnRangeOptimization.UseVisualStyleBackColor = true;
			this.btnRangeOptimization.Click += new System.EventHandler(this.btnRangeOptimization_Click);
			// 
			// btnRangeReset
			// 
			resources.ApplyResources(this.btnRangeReset, "btnRangeReset");
			this.btnRangeReset.Name = "btnRangeReset";
			this.btnRangeReset.UseVisualStyleBackColor = true;
			this.btnRangeReset.Click += new System.EventHandler(this.btnRangeReset_Click);
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// lblLow
			// 
			resources.ApplyResources(this.lblLow, "lblLow");
			this.lblLow.Name = "lblLow";
			// 
			// lblHi
			// 
			resources.ApplyResources(this.lblHi, "lblHi");
			this.lblHi.Name = "lblHi";
			// 
			// pnlControl
			// 
			resources.ApplyResources(this.pnlControl, "pnlControl");
			this.pnlControl.Controls.Add(this.graph);
			this.pnlControl.Controls.Add(this.chkAutoPreview);
			this.pnlControl.Controls.Add(this.lblHi);
			this.pnlControl.Controls.Add(this.btnPreview);
			this.pnlControl.Controls.Add(this.lblLow);
			this.pnlControl.Controls.Add(this.btnRangeOptimization);
			this.pnlControl.Controls.Add(this.sldRange);
			this.pnlControl.Controls.Add(this.btnRangeReset);
			this.pnlControl.Controls.Add(this.txtHi);
			this.pnlControl.Controls.Add(this.txtLo);
			this.pnlControl.Name = "pnlControl";
			// 
			// sldRange
			// 
			this.sldRange.HiValue = 100;
			resources.ApplyResources(this.sldRange, "sldRange");
			this.sldRange.LowValue = 0;
			this.sldRange.Maximum = 100;
			this.sldRange.Minimum = 0;
			this.sldRange.Name = "sldRange";
			// 
			// txtHi
			// 
			this.txtHi.AllowDecimal = false;
			this.txtHi.AllowNegativeSign = false;
			resources.ApplyResources(this.txtHi, "txtHi");
			this.txtHi.Name = "txtHi";
			this.txtHi.Validated += new System.EventHandler(this.txtHi_Validated);
			// 
			// txtLo
			// 
			this.txtLo.AllowDecimal = false;
			this.txtLo.AllowNegativeSign = false;
			resources.ApplyResources(this.txtLo, "txtLo");
			this.txtLo.Name = "txtLo";
			this.txtLo.Validated += new System.EventHandler(this.txtLo_Validated);
			// 
			// btnImageFile
			// 
			resources.ApplyResources(this.btnImageFile, "btnImageFile");
			this.btnImageFile.Name = "btnImageFile";
			this.btnImageFile.Click += new System.EventHandler(this.btnImageFile_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// txtImageFile
			// 
			resources.ApplyResources(this.txtImageFile, "txtImageFile");
			this.txtImageFile.Name = "txtImageFile";
			this.txtImageFile.ReadOnly = true;
			// 
			// openFileDialog
			// 
			resources.ApplyResources(this.openFileDialog, "openFileDialog");
			// 
			// imagePanel
			// 
			resources.ApplyResources(this.imagePanel, "imagePanel");
			this.imagePanel.AutoZoom = 0;
			this.imagePanel.BackColor = System.Drawing.SystemColors.ControlDark;
			this.imagePanel.FrameColor = System.Drawing.Color.Red;
			this.imagePanel.GridLineHorizontalInterval = 100;
			this.imagePanel.GridLinesVisible = false;
			this.imagePanel.GridLineVerticalInterval = 100;
			this.imagePanel.HighSpeedDrawMode = false;
			this.imagePanel.Name = "imagePanel";
			this.imagePanel.OverlapRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.imagePanel.ResizeScale = 1D;
			this.imagePanel.ROI = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.imagePanel.RoiColor = System.Drawing.Color.Orange;
			this.imagePanel.RoiWidth = 0;
			this.imagePanel.ScaleAppear = null;
			this.imagePanel.SourceImageCalibration = 1D;
			this.imagePanel.VisibleFrame = false;
			this.imagePanel.VisibleScale = false;
			this.imagePanel.Zoom = 1D;
			// 
			// controlAlignment1
			// 
			this.controlAlignment1.Align = eTiling.ControlAlign.VerticalCenter;
			this.controlAlignment1.Components = new System.ComponentModel.Component[] {
        this.label1,
        this.txtImageFile};
			this.controlAlignment1.Reference = this.btnImageFile;
			// 
			// FormImageDisplayRange
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.btnImageFile);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtImageFile);
			this.Controls.Add(this.imagePanel);
			this.Controls.Add(this.pnlControl);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormImageDisplayRange";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.FormImageDisplayRange_Load);
			this.pnlControl.ResumeLayout(false);
			this.pnlControl.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		private Panel graph;
		private CustomCheckBox chkAutoPreview;
		private Button btnPreview;
		private Button btnRangeOptimization;
		private Button btnRangeReset;
		private Button btnOK;
		private Button btnCancel;
		private NumericTextBox txtLo;
		private RangeSlider2 sldRange;
		private NumericTextBox txtHi;
		private Label lblLow;
		private Label lblHi;
		private ImagePanel imagePanel;
		private Panel pnlControl;
		private Button btnImageFile;
		private Label label1;
		private TextBox txtImageFile;
		private OpenFileDialog openFileDialog;
		private ControlAlignment controlAlignment1;
	}
}
