using System.Windows.Forms;

namespace eTiling
{
    partial class FormHeightDataToImageParameter
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormHeightDataToImageParameter));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpEmptyValueCondition = new System.Windows.Forms.GroupBox();
            this.pnlEmptyValueCondition = new System.Windows.Forms.Panel();
            this.txtEmptyValueManual = new eTiling.NumericTextBox();
            this.rdbEmptyValueInterpolated = new eTiling.CustomControls.CustomRadioButton();
            this.rdbEmptyValueManual = new eTiling.CustomControls.CustomRadioButton();
            this.rdbEmptyValueLowest = new eTiling.CustomControls.CustomRadioButton();
            this.lblEmptyLowestValue = new System.Windows.Forms.Label();
            this.grpEmptyValueCondition.SuspendLayout();
            this.pnlEmptyValueCondition.SuspendLayout();
            this.SuspendLayout();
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
            // grpEmptyValueCondition
            // 
            resources.ApplyResources(this.grpEmptyValueCondition, "grpEmptyValueCondition");
            this.grpEmptyValueCondition.Controls.Add(this.pnlEmptyValueCondition);
            this.grpEmptyValueCondition.Name = "grpEmptyValueCondition";
            this.grpEmptyValueCondition.TabStop = false;
            // 
            // pnlEmptyValueCondition
            // 
            this.pnlEmptyValueCondition.Controls.Add(this.txtEmptyValueManual);
            this.pnlEmptyValueCondition.Controls.Add(this.rdbEmptyValueInterpolated);
            this.pnlEmptyValueCondition.Controls.Add(this.rdbEmptyValueManual);
            this.pnlEmptyValueCondition.Controls.Add(this.rdbEmptyValueLowest);
            this.pnlEmptyValueCondition.Controls.Add(this.lblEmptyLowestValue);
            resources.ApplyResources(this.pnlEmptyValueCondition, "pnlEmptyValueCondition");
            this.pnlEmptyValueCondition.Name = "pnlEmptyValueCondition";
            // 
            // txtEmptyValueManual
            // 
            this.txtEmptyValueManual.AllowDecimal = true;
            this.txtEmptyValueManual.AllowNegativeSign = true;
            resources.ApplyResources(this.txtEmptyValueManual, "txtEmptyValueManual");
            this.txtEmptyValueManual.Name = "txtEmptyValueManual";
            this.txtEmptyValueManual.Validated += new System.EventHandler(this.txtEmptyValueManual_Validated);
            // 
            // rdbEmptyValueInterpolated
            // 
            resources.ApplyResources(this.rdbEmptyValueInterpolated, "rdbEmptyValueInterpolated");
            this.rdbEmptyValueInterpolated.Name = "rdbEmptyValueInterpolated";
            this.rdbEmptyValueInterpolated.UseVisualStyleBackColor = true;
            this.rdbEmptyValueInterpolated.CheckedChanged += new System.EventHandler(this.rdbEmptyValue_CheckedChanged);
            // 
            // rdbEmptyValueManual
            // 
            resources.ApplyResources(this.rdbEmptyValueManual, "rdbEmptyValueManual");
            this.rdbEmptyValueManual.Name = "rdbEmptyValueManual";
            this.rdbEmptyValueManual.UseVisualStyleBackColor = true;
            this.rdbEmptyValueManual.CheckedChanged += new System.EventHandler(this.rdbEmptyValue_CheckedChanged);
            // 
            // rdbEmptyValueLowest
            // 
            resources.ApplyResources(this.rdbEmptyValueLowest, "rdbEmptyValueLowest");
            this.rdbEmptyValueLowest.Name = "rdbEmptyValueLowest";
            this.rdbEmptyValueLowest.UseVisualStyleBackColor = true;
            this.rdbEmptyValueLowest.CheckedChanged += new System.EventHandler(this.rdbEmptyValue_CheckedChanged);
            // 
            // lblEmptyLowestValue
            // 
            resources.ApplyResources(this.lblEmptyLowestValue, "lblEmptyLowestValue");
            this.lblEmptyLowestValue.Name = "lblEmptyLowestValue";
            // 
            // FormHeightDataToImageParameter
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.grpEmptyValueCondition);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormHeightDataToImageParameter";
            this.ShowInTaskbar = false;
            this.grpEmptyValueCondition.ResumeLayout(false);
            this.pnlEmptyValueCondition.ResumeLayout(false);
            this.pnlEmptyValueCondition.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;        
        private System.Windows.Forms.GroupBox grpEmptyValueCondition;
        private NumericTextBox txtEmptyValueManual;
        private CustomControls.CustomRadioButton rdbEmptyValueManual;
        private CustomControls.CustomRadioButton rdbEmptyValueLowest;
        private CustomControls.CustomRadioButton rdbEmptyValueInterpolated;
        private Label lblEmptyLowestValue;
        private Panel pnlEmptyValueCondition;
    }
}
