namespace eTiling.Stage
{
    partial class FormPositionListCaptureRangeSetting
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormPositionListCaptureRangeSetting));
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.labelCenter = new System.Windows.Forms.Label();
            this.labelCorner = new System.Windows.Forms.Label();
            this.labelX = new System.Windows.Forms.Label();
            this.labelY = new System.Windows.Forms.Label();
            this.radioSize = new System.Windows.Forms.RadioButton();
            this.numericSizeX = new eTiling.CustomControls.CustomNumericUpDown();
            this.numericSizeY = new eTiling.CustomControls.CustomNumericUpDown();
            this.radioCount = new System.Windows.Forms.RadioButton();
            this.numericCountX = new eTiling.CustomControls.CustomNumericUpDown();
            this.numericCountY = new eTiling.CustomControls.CustomNumericUpDown();
            this.labelSpacer = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericSizeX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericSizeY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericCountX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericCountY)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.ColumnCount = 3;
            this.tableLayoutPanel.Controls.Add(this.labelCenter, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.labelCorner, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.labelX, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.labelY, 2, 1);
            this.tableLayoutPanel.Controls.Add(this.radioSize, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.numericSizeX, 1, 2);
            this.tableLayoutPanel.Controls.Add(this.numericSizeY, 2, 2);
            this.tableLayoutPanel.Controls.Add(this.radioCount, 0, 3);
            this.tableLayoutPanel.Controls.Add(this.numericCountX, 1, 3);
            this.tableLayoutPanel.Controls.Add(this.numericCountY, 2, 3);
            this.tableLayoutPanel.Controls.Add(this.labelSpacer, 0, 4);
            this.tableLayoutPanel.Controls.Add(this.buttonOK, 1, 4);
            this.tableLayoutPanel.Controls.Add(this.buttonCancel, 2, 4);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // labelCenter
            // 
            resources.ApplyResources(this.labelCenter, "labelCenter");
            this.tableLayoutPanel.SetColumnSpan(this.labelCenter, 3);
            this.labelCenter.Name = "labelCenter";
            // 
            // labelCorner
            // 
            resources.ApplyResources(this.labelCorner, "labelCorner");
            this.labelCorner.Name = "labelCorner";
            // 
            // labelX
            // 
            resources.ApplyResources(this.labelX, "labelX");
            this.labelX.Name = "labelX";
            // 
            // labelY
            // 
            resources.ApplyResources(this.labelY, "labelY");
            this.labelY.Name = "labelY";
            // 
            // radioSize
            // 
            resources.ApplyResources(this.radioSize, "radioSize");
            this.radioSize.Name = "radioSize";
            // 
            // numericSizeX
            // 
            this.numericSizeX.DecimalPlaces = 3;
            resources.ApplyResources(this.numericSizeX, "numericSizeX");
            this.numericSizeX.Maximum = new decimal(new int[] {
            -1,
            -1,
            -1,
            0});
            this.numericSizeX.Name = "numericSizeX";
            // 
            // numericSizeY
            // 
            this.numericSizeY.DecimalPlaces = 3;
            resources.ApplyResources(this.numericSizeY, "numericSizeY");
            this.numericSizeY.Maximum = new decimal(new int[] {
            -1,
            -1,
            -1,
            0});
            this.numericSizeY.Name = "numericSizeY";
            // 
            // radioCount
            // 
            resources.ApplyResources(this.radioCount, "radioCount");
            this.radioCount.Name = "radioCount";
            // 
            // numericCountX
            // 
            resources.ApplyResources(this.numericCountX, "numericCountX");
            this.numericCountX.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.numericCountX.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericCountX.Name = "numericCountX";
            this.numericCountX.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // numericCountY
            // 
            resources.ApplyResources(this.numericCountY, "numericCountY");
            this.numericCountY.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.numericCountY.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericCountY.Name = "numericCountY";
            this.numericCountY.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelSpacer
            // 
            resources.ApplyResources(this.labelSpacer, "labelSpacer");
            this.labelSpacer.Name = "labelSpacer";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            // 
            // FormPositionListCaptureRangeSetting
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.buttonCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormPositionListCaptureRangeSetting";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericSizeX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericSizeY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericCountX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericCountY)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Label labelCenter;
        private System.Windows.Forms.Label labelCorner;
        private System.Windows.Forms.Label labelX;
        private System.Windows.Forms.Label labelY;
        private System.Windows.Forms.RadioButton radioSize;
        private eTiling.CustomControls.CustomNumericUpDown numericSizeX;
        private eTiling.CustomControls.CustomNumericUpDown numericSizeY;
        private System.Windows.Forms.RadioButton radioCount;
        private eTiling.CustomControls.CustomNumericUpDown numericCountX;
        private eTiling.CustomControls.CustomNumericUpDown numericCountY;
        private System.Windows.Forms.Label labelSpacer;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
