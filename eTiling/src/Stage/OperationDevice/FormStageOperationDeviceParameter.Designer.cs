namespace eTiling.Stage.OperationDevice
{
    partial class FormStageOperationDeviceParameter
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormStageOperationDeviceParameter));
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.rbtYMinus = new eTiling.CustomControls.CustomRadioButton();
            this.rbtYPlus = new eTiling.CustomControls.CustomRadioButton();
            this.panelX = new System.Windows.Forms.Panel();
            this.rbtXMinus = new eTiling.CustomControls.CustomRadioButton();
            this.rbtXPlus = new eTiling.CustomControls.CustomRadioButton();
            this.panel5 = new System.Windows.Forms.Panel();
            this.rbtZMinus = new eTiling.CustomControls.CustomRadioButton();
            this.rbtZPlus = new eTiling.CustomControls.CustomRadioButton();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tbpXYStage = new System.Windows.Forms.TabPage();
            this.grpSpeed = new System.Windows.Forms.GroupBox();
            this.tbxXYLowAccel = new System.Windows.Forms.TextBox();
            this.tbxXYLowLow = new System.Windows.Forms.TextBox();
            this.tbxXYMiddleAccel = new System.Windows.Forms.TextBox();
            this.tbxXYMiddleLow = new System.Windows.Forms.TextBox();
            this.tbxXYHighAccel = new System.Windows.Forms.TextBox();
            this.tbxXYHighLow = new System.Windows.Forms.TextBox();
            this.rbtXYLow = new eTiling.CustomControls.CustomRadioButton();
            this.rbtXYMiddle = new eTiling.CustomControls.CustomRadioButton();
            this.rbtXYHigh = new eTiling.CustomControls.CustomRadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tbpZStage = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.tbxZLowAccel = new System.Windows.Forms.TextBox();
            this.tbxZLowLow = new System.Windows.Forms.TextBox();
            this.tbxZMiddleAccel = new System.Windows.Forms.TextBox();
            this.tbxZMiddleLow = new System.Windows.Forms.TextBox();
            this.tbxZHighAccel = new System.Windows.Forms.TextBox();
            this.tbxZHighLow = new System.Windows.Forms.TextBox();
            this.rbtZLow = new eTiling.CustomControls.CustomRadioButton();
            this.rbtZMiddle = new eTiling.CustomControls.CustomRadioButton();
            this.rbtZHigh = new eTiling.CustomControls.CustomRadioButton();
            this.label6 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.panel1.SuspendLayout();
            this.panelX.SuspendLayout();
            this.panel5.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tbpXYStage.SuspendLayout();
            this.grpSpeed.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tbpZStage.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.rbtYMinus);
            this.panel1.Controls.Add(this.rbtYPlus);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // rbtYMinus
            // 
            resources.ApplyResources(this.rbtYMinus, "rbtYMinus");
            this.rbtYMinus.Name = "rbtYMinus";
            // 
            // rbtYPlus
            // 
            resources.ApplyResources(this.rbtYPlus, "rbtYPlus");
            this.rbtYPlus.Name = "rbtYPlus";
            // 
            // panelX
            // 
            this.panelX.Controls.Add(this.rbtXMinus);
            this.panelX.Controls.Add(this.rbtXPlus);
            resources.ApplyResources(this.panelX, "panelX");
            this.panelX.Name = "panelX";
            // 
            // rbtXMinus
            // 
            resources.ApplyResources(this.rbtXMinus, "rbtXMinus");
            this.rbtXMinus.Name = "rbtXMinus";
            // 
            // rbtXPlus
            // 
            resources.ApplyResources(this.rbtXPlus, "rbtXPlus");
            this.rbtXPlus.Name = "rbtXPlus";
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.rbtZMinus);
            this.panel5.Controls.Add(this.rbtZPlus);
            resources.ApplyResources(this.panel5, "panel5");
            this.panel5.Name = "panel5";
            // 
            // rbtZMinus
            // 
            resources.ApplyResources(this.rbtZMinus, "rbtZMinus");
            this.rbtZMinus.Name = "rbtZMinus";
            // 
            // rbtZPlus
            // 
            resources.ApplyResources(this.rbtZPlus, "rbtZPlus");
            this.rbtZPlus.Name = "rbtZPlus";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tbpXYStage);
            this.tabControl1.Controls.Add(this.tbpZStage);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tbpXYStage
            // 
            this.tbpXYStage.Controls.Add(this.grpSpeed);
            this.tbpXYStage.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.tbpXYStage, "tbpXYStage");
            this.tbpXYStage.Name = "tbpXYStage";
            // 
            // grpSpeed
            // 
            this.grpSpeed.Controls.Add(this.tbxXYLowAccel);
            this.grpSpeed.Controls.Add(this.tbxXYLowLow);
            this.grpSpeed.Controls.Add(this.tbxXYMiddleAccel);
            this.grpSpeed.Controls.Add(this.tbxXYMiddleLow);
            this.grpSpeed.Controls.Add(this.tbxXYHighAccel);
            this.grpSpeed.Controls.Add(this.tbxXYHighLow);
            this.grpSpeed.Controls.Add(this.rbtXYLow);
            this.grpSpeed.Controls.Add(this.rbtXYMiddle);
            this.grpSpeed.Controls.Add(this.rbtXYHigh);
            this.grpSpeed.Controls.Add(this.label3);
            this.grpSpeed.Controls.Add(this.label5);
            resources.ApplyResources(this.grpSpeed, "grpSpeed");
            this.grpSpeed.Name = "grpSpeed";
            this.grpSpeed.TabStop = false;
            // 
            // tbxXYLowAccel
            // 
            resources.ApplyResources(this.tbxXYLowAccel, "tbxXYLowAccel");
            this.tbxXYLowAccel.Name = "tbxXYLowAccel";
            // 
            // tbxXYLowLow
            // 
            resources.ApplyResources(this.tbxXYLowLow, "tbxXYLowLow");
            this.tbxXYLowLow.Name = "tbxXYLowLow";
            // 
            // tbxXYMiddleAccel
            // 
            resources.ApplyResources(this.tbxXYMiddleAccel, "tbxXYMiddleAccel");
            this.tbxXYMiddleAccel.Name = "tbxXYMiddleAccel";
            // 
            // tbxXYMiddleLow
            // 
            resources.ApplyResources(this.tbxXYMiddleLow, "tbxXYMiddleLow");
            this.tbxXYMiddleLow.Name = "tbxXYMiddleLow";
            // 
            // tbxXYHighAccel
            // 
            resources.ApplyResources(this.tbxXYHighAccel, "tbxXYHighAccel");
            this.tbxXYHighAccel.Name = "tbxXYHighAccel";
            // 
            // tbxXYHighLow
            // 
            resources.ApplyResources(this.tbxXYHighLow, "tbxXYHighLow");
            this.tbxXYHighLow.Name = "tbxXYHighLow";
            // 
            // rbtXYLow
            // 
            resources.ApplyResources(this.rbtXYLow, "rbtXYLow");
            this.rbtXYLow.Name = "rbtXYLow";
            this.rbtXYLow.TabStop = true;
            this.rbtXYLow.UseVisualStyleBackColor = true;
            // 
            // rbtXYMiddle
            // 
            resources.ApplyResources(this.rbtXYMiddle, "rbtXYMiddle");
            this.rbtXYMiddle.Name = "rbtXYMiddle";
            this.rbtXYMiddle.TabStop = true;
            this.rbtXYMiddle.UseVisualStyleBackColor = true;
            // 
            // rbtXYHigh
            // 
            resources.ApplyResources(this.rbtXYHigh, "rbtXYHigh");
            this.rbtXYHigh.Name = "rbtXYHigh";
            this.rbtXYHigh.TabStop = true;
            this.rbtXYHigh.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.panel1);
            this.groupBox1.Controls.Add(this.panelX);
            this.groupBox1.Controls.Add(this.label2);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // tbpZStage
            // 
            this.tbpZStage.Controls.Add(this.groupBox3);
            this.tbpZStage.Controls.Add(this.groupBox2);
            resources.ApplyResources(this.tbpZStage, "tbpZStage");
            this.tbpZStage.Name = "tbpZStage";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.tbxZLowAccel);
            this.groupBox3.Controls.Add(this.tbxZLowLow);
            this.groupBox3.Controls.Add(this.tbxZMiddleAccel);
            this.groupBox3.Controls.Add(this.tbxZMiddleLow);
            this.groupBox3.Controls.Add(this.tbxZHighAccel);
            this.groupBox3.Controls.Add(this.tbxZHighLow);
            this.groupBox3.Controls.Add(this.rbtZLow);
            this.groupBox3.Controls.Add(this.rbtZMiddle);
            this.groupBox3.Controls.Add(this.rbtZHigh);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.label8);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // tbxZLowAccel
            // 
            resources.ApplyResources(this.tbxZLowAccel, "tbxZLowAccel");
            this.tbxZLowAccel.Name = "tbxZLowAccel";
            // 
            // tbxZLowLow
            // 
            resources.ApplyResources(this.tbxZLowLow, "tbxZLowLow");
            this.tbxZLowLow.Name = "tbxZLowLow";
            // 
            // tbxZMiddleAccel
            // 
            resources.ApplyResources(this.tbxZMiddleAccel, "tbxZMiddleAccel");
            this.tbxZMiddleAccel.Name = "tbxZMiddleAccel";
            // 
            // tbxZMiddleLow
            // 
            resources.ApplyResources(this.tbxZMiddleLow, "tbxZMiddleLow");
            this.tbxZMiddleLow.Name = "tbxZMiddleLow";
            // 
            // tbxZHighAccel
            // 
            resources.ApplyResources(this.tbxZHighAccel, "tbxZHighAccel");
            this.tbxZHighAccel.Name = "tbxZHighAccel";
            // 
            // tbxZHighLow
            // 
            resources.ApplyResources(this.tbxZHighLow, "tbxZHighLow");
            this.tbxZHighLow.Name = "tbxZHighLow";
            // 
            // rbtZLow
            // 
            resources.ApplyResources(this.rbtZLow, "rbtZLow");
            this.rbtZLow.Name = "rbtZLow";
            this.rbtZLow.TabStop = true;
            this.rbtZLow.UseVisualStyleBackColor = true;
            // 
            // rbtZMiddle
            // 
            resources.ApplyResources(this.rbtZMiddle, "rbtZMiddle");
            this.rbtZMiddle.Name = "rbtZMiddle";
            this.rbtZMiddle.TabStop = true;
            this.rbtZMiddle.UseVisualStyleBackColor = true;
            // 
            // rbtZHigh
            // 
            resources.ApplyResources(this.rbtZHigh, "rbtZHigh");
            this.rbtZHigh.Name = "rbtZHigh";
            this.rbtZHigh.TabStop = true;
            this.rbtZHigh.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.panel5);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // FormStageOperationDeviceParameter
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormStageOperationDeviceParameter";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.panel1.ResumeLayout(false);
            this.panelX.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tbpXYStage.ResumeLayout(false);
            this.grpSpeed.ResumeLayout(false);
            this.grpSpeed.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tbpZStage.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panelX;
        private eTiling.CustomControls.CustomRadioButton rbtXMinus;
        private eTiling.CustomControls.CustomRadioButton rbtXPlus;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel1;
        private eTiling.CustomControls.CustomRadioButton rbtYMinus;
        private eTiling.CustomControls.CustomRadioButton rbtYPlus;
        private System.Windows.Forms.Panel panel5;
        private eTiling.CustomControls.CustomRadioButton rbtZMinus;
        private eTiling.CustomControls.CustomRadioButton rbtZPlus;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tbpXYStage;
        private System.Windows.Forms.TabPage tbpZStage;
        private System.Windows.Forms.GroupBox grpSpeed;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox tbxXYLowAccel;
        private System.Windows.Forms.TextBox tbxXYLowLow;
        private System.Windows.Forms.TextBox tbxXYMiddleAccel;
        private System.Windows.Forms.TextBox tbxXYMiddleLow;
        private System.Windows.Forms.TextBox tbxXYHighAccel;
        private System.Windows.Forms.TextBox tbxXYHighLow;
        private eTiling.CustomControls.CustomRadioButton rbtXYLow;
        private eTiling.CustomControls.CustomRadioButton rbtXYMiddle;
        private eTiling.CustomControls.CustomRadioButton rbtXYHigh;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TextBox tbxZLowAccel;
        private System.Windows.Forms.TextBox tbxZLowLow;
        private System.Windows.Forms.TextBox tbxZMiddleAccel;
        private System.Windows.Forms.TextBox tbxZMiddleLow;
        private System.Windows.Forms.TextBox tbxZHighAccel;
        private System.Windows.Forms.TextBox tbxZHighLow;
        private eTiling.CustomControls.CustomRadioButton rbtZLow;
        private eTiling.CustomControls.CustomRadioButton rbtZMiddle;
        private eTiling.CustomControls.CustomRadioButton rbtZHigh;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label8;
    }
}
