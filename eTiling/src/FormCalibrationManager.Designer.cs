namespace eTiling
{
    partial class FormCalibrationManager
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナ生成コード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormCalibrationManager));
            this.groupSelected = new System.Windows.Forms.GroupBox();
            this.comboUnit = new eTiling.CustomControls.CustomComboBox();
            this.labelY = new System.Windows.Forms.Label();
            this.labelX = new System.Windows.Forms.Label();
            this.labelUnit = new System.Windows.Forms.Label();
            this.labelValue = new System.Windows.Forms.Label();
            this.textValueY = new System.Windows.Forms.TextBox();
            this.textValueX = new System.Windows.Forms.TextBox();
            this.labelName = new System.Windows.Forms.Label();
            this.textName = new System.Windows.Forms.TextBox();
            this.listCalibration = new System.Windows.Forms.ListView();
            this.CalibName = new System.Windows.Forms.ColumnHeader();
            this.ValueX = new System.Windows.Forms.ColumnHeader();
            this.ValueY = new System.Windows.Forms.ColumnHeader();
            this.Unit = new System.Windows.Forms.ColumnHeader();
            this.buttonModify = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonInport = new System.Windows.Forms.Button();
            this.buttonExport = new System.Windows.Forms.Button();
            this.buttonNew = new System.Windows.Forms.Button();
            this.groupLine = new System.Windows.Forms.GroupBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupSelected.SuspendLayout();
            this.SuspendLayout();
            //
            // groupSelected
            //
            this.groupSelected.Controls.Add(this.comboUnit);
            this.groupSelected.Controls.Add(this.labelY);
            this.groupSelected.Controls.Add(this.labelX);
            this.groupSelected.Controls.Add(this.labelUnit);
            this.groupSelected.Controls.Add(this.labelValue);
            this.groupSelected.Controls.Add(this.textValueY);
            this.groupSelected.Controls.Add(this.textValueX);
            this.groupSelected.Controls.Add(this.labelName);
            this.groupSelected.Controls.Add(this.textName);
            this.groupSelected.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupSelected, "groupSelected");
            this.groupSelected.Name = "groupSelected";
            this.groupSelected.TabStop = false;
            //
            // comboUnit
            //
            this.comboUnit.Items.AddRange(new object[] {
            resources.GetString("comboUnit.Items"),
            resources.GetString("comboUnit.Items1"),
            resources.GetString("comboUnit.Items2"),
            resources.GetString("comboUnit.Items3"),
            resources.GetString("comboUnit.Items4"),
            resources.GetString("comboUnit.Items5"),
            resources.GetString("comboUnit.Items6"),
            resources.GetString("comboUnit.Items7"),
            resources.GetString("comboUnit.Items8")});
            resources.ApplyResources(this.comboUnit, "comboUnit");
            this.comboUnit.Name = "comboUnit";
            this.comboUnit.SelectedIndexChanged += new System.EventHandler(this.comboUnit_SelectedIndexChanged);
            //
            // labelY
            //
            this.labelY.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelY, "labelY");
            this.labelY.Name = "labelY";
            //
            // labelX
            //
            this.labelX.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelX, "labelX");
            this.labelX.Name = "labelX";
            //
            // labelUnit
            //
            this.labelUnit.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelUnit, "labelUnit");
            this.labelUnit.Name = "labelUnit";
            //
            // labelValue
            //
            this.labelValue.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelValue, "labelValue");
            this.labelValue.Name = "labelValue";
            //
            // textValueY
            //
            resources.ApplyResources(this.textValueY, "textValueY");
            this.textValueY.Name = "textValueY";
            this.textValueY.ReadOnly = true;
            //
            // textValueX
            //
            resources.ApplyResources(this.textValueX, "textValueX");
            this.textValueX.Name = "textValueX";
            this.textValueX.ReadOnly = true;
            //
            // labelName
            //
            this.labelName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.Name = "labelName";
            //
            // textName
            //
            resources.ApplyResources(this.textName, "textName");
            this.textName.Name = "textName";
            this.textName.TextChanged += new System.EventHandler(this.textName_TextChanged);
            //
            // listCalibration
            //
            this.listCalibration.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.CalibName,
            this.ValueX,
            this.ValueY,
            this.Unit});
            this.listCalibration.FullRowSelect = true;
            this.listCalibration.GridLines = true;
            this.listCalibration.HideSelection = false;
            resources.ApplyResources(this.listCalibration, "listCalibration");
            this.listCalibration.MultiSelect = false;
            this.listCalibration.Name = "listCalibration";
            this.listCalibration.UseCompatibleStateImageBehavior = false;
            this.listCalibration.View = System.Windows.Forms.View.Details;
            this.listCalibration.SelectedIndexChanged += new System.EventHandler(this.listCalibration_SelectedIndexChanged);
            //
            // CalibName
            //
            resources.ApplyResources(this.CalibName, "CalibName");
            //
            // ValueX
            //
            resources.ApplyResources(this.ValueX, "ValueX");
            //
            // ValueY
            //
            resources.ApplyResources(this.ValueY, "ValueY");
            //
            // Unit
            //
            resources.ApplyResources(this.Unit, "Unit");
            //
            // buttonModify
            //
            resources.ApplyResources(this.buttonModify, "buttonModify");
            this.buttonModify.Name = "buttonModify";
            //
            // buttonDelete
            //
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            //
            // buttonInport
            //
            resources.ApplyResources(this.buttonInport, "buttonInport");
            this.buttonInport.Name = "buttonInport";
            this.buttonInport.Click += new System.EventHandler(this.buttonInport_Click);
            //
            // buttonExport
            //
            resources.ApplyResources(this.buttonExport, "buttonExport");
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
            //
            // buttonNew
            //
            resources.ApplyResources(this.buttonNew, "buttonNew");
            this.buttonNew.Name = "buttonNew";
            this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
            //
            // groupLine
            //
            resources.ApplyResources(this.groupLine, "groupLine");
            this.groupLine.Name = "groupLine";
            this.groupLine.TabStop = false;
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
            // FormCalibrationManager
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupLine);
            this.Controls.Add(this.buttonNew);
            this.Controls.Add(this.buttonExport);
            this.Controls.Add(this.buttonInport);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonModify);
            this.Controls.Add(this.listCalibration);
            this.Controls.Add(this.groupSelected);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormCalibrationManager";
            this.groupSelected.ResumeLayout(false);
            this.groupSelected.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
