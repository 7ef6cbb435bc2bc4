namespace eTiling.Stage
{
    partial class FormStageGroupSetting
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormStageGroupSetting));
            System.Windows.Forms.DataGridViewCellStyle column1CellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle column2CellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.dataGridViewRelPositions = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.textNoYDirection = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textNoXDirection = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textPitchY = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textPitchX = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.radioRelativePosition = new eTiling.CustomControls.CustomRadioButton();
            this.radioPitch = new eTiling.CustomControls.CustomRadioButton();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewRelPositions)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.dataGridViewRelPositions);
            this.groupBox1.Controls.Add(this.buttonDelete);
            this.groupBox1.Controls.Add(this.textNoYDirection);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.textNoXDirection);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.textPitchY);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.textPitchX);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.radioRelativePosition);
            this.groupBox1.Controls.Add(this.radioPitch);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // dataGridViewRelPositions
            // 
            this.dataGridViewRelPositions.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridViewRelPositions, "dataGridViewRelPositions");
            this.dataGridViewRelPositions.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewRelPositions.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3});
            this.dataGridViewRelPositions.Name = "dataGridViewRelPositions";
            this.dataGridViewRelPositions.RowTemplate.DefaultCellStyle.NullValue = null;
            this.dataGridViewRelPositions.RowTemplate.Height = 21;
            this.dataGridViewRelPositions.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewRelPositions.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridViewRelPositions_CellValidating);
            this.dataGridViewRelPositions.SelectionChanged += new System.EventHandler(this.dataGridViewRelPositions_SelectionChanged);
            // 
            // Column1
            // 
            column1CellStyle.NullValue = null;
            this.Column1.DefaultCellStyle = column1CellStyle;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column2
            // 
            column2CellStyle.NullValue = null;
            this.Column2.DefaultCellStyle = column2CellStyle;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column3
            // 
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // textNoYDirection
            // 
            resources.ApplyResources(this.textNoYDirection, "textNoYDirection");
            this.textNoYDirection.Name = "textNoYDirection";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textNoXDirection
            // 
            resources.ApplyResources(this.textNoXDirection, "textNoXDirection");
            this.textNoXDirection.Name = "textNoXDirection";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textPitchY
            // 
            resources.ApplyResources(this.textPitchY, "textPitchY");
            this.textPitchY.Name = "textPitchY";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textPitchX
            // 
            resources.ApplyResources(this.textPitchX, "textPitchX");
            this.textPitchX.Name = "textPitchX";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // radioRelativePosition
            // 
            resources.ApplyResources(this.radioRelativePosition, "radioRelativePosition");
            this.radioRelativePosition.Name = "radioRelativePosition";
            this.radioRelativePosition.TabStop = true;
            this.radioRelativePosition.UseVisualStyleBackColor = true;
            this.radioRelativePosition.CheckedChanged += new System.EventHandler(this.radioRelativePosition_CheckedChanged);
            // 
            // radioPitch
            // 
            resources.ApplyResources(this.radioPitch, "radioPitch");
            this.radioPitch.Name = "radioPitch";
            this.radioPitch.TabStop = true;
            this.radioPitch.UseVisualStyleBackColor = true;
            this.radioPitch.CheckedChanged += new System.EventHandler(this.radioPitch_CheckedChanged);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FormStageGroupSetting
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.buttonCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormStageGroupSetting";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewRelPositions)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private eTiling.CustomControls.CustomRadioButton radioPitch;
        private eTiling.CustomControls.CustomRadioButton radioRelativePosition;
        private System.Windows.Forms.TextBox textPitchX;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textPitchY;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textNoYDirection;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textNoXDirection;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.DataGridView dataGridViewRelPositions;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
    }
}
