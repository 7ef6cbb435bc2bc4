namespace eTiling
{
    partial class CapturePropertyControl
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CapturePropertyControl));
            this.groupCaptureFolder = new System.Windows.Forms.GroupBox();
            this.buttonCaptureFolder = new System.Windows.Forms.Button();
            this.textCaptureFolder = new System.Windows.Forms.TextBox();
            this.pnlCreateSubDirectories = new System.Windows.Forms.Panel();
            this.rdbCreatePrifixFolder = new eTiling.CustomControls.CustomRadioButton();
            this.rdbCreateTimeFolder = new eTiling.CustomControls.CustomRadioButton();
            this.groupTilingFile = new System.Windows.Forms.GroupBox();
            this.tilingFileNameControl = new eTiling.CaptureFileNamePropertyControl();
            this.groupFileName = new System.Windows.Forms.GroupBox();
            this.pnlCapturePosition = new System.Windows.Forms.Panel();
            this.rdbAppendCapturePosOn = new eTiling.CustomControls.CustomRadioButton();
            this.rdbAppendCapturePosOff = new eTiling.CustomControls.CustomRadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.captureFileNameControl = new eTiling.CaptureFileNamePropertyControl();
            this.chkCreateSubDirectories = new eTiling.CustomControls.CustomCheckBox();
            this.groupCaptureFolder.SuspendLayout();
            this.pnlCreateSubDirectories.SuspendLayout();
            this.groupTilingFile.SuspendLayout();
            this.groupFileName.SuspendLayout();
            this.pnlCapturePosition.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupCaptureFolder
            // 
            this.groupCaptureFolder.Controls.Add(this.buttonCaptureFolder);
            this.groupCaptureFolder.Controls.Add(this.textCaptureFolder);
            this.groupCaptureFolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupCaptureFolder, "groupCaptureFolder");
            this.groupCaptureFolder.Name = "groupCaptureFolder";
            this.groupCaptureFolder.TabStop = false;
            // 
            // buttonCaptureFolder
            // 
            resources.ApplyResources(this.buttonCaptureFolder, "buttonCaptureFolder");
            this.buttonCaptureFolder.Name = "buttonCaptureFolder";
            this.buttonCaptureFolder.Click += new System.EventHandler(this.buttonCaptureFolder_Click);
            // 
            // textCaptureFolder
            // 
            resources.ApplyResources(this.textCaptureFolder, "textCaptureFolder");
            this.textCaptureFolder.Name = "textCaptureFolder";
            this.textCaptureFolder.ReadOnly = true;
            // 
            // pnlCreateSubDirectories
            // 
            this.pnlCreateSubDirectories.Controls.Add(this.rdbCreatePrifixFolder);
            this.pnlCreateSubDirectories.Controls.Add(this.rdbCreateTimeFolder);
            resources.ApplyResources(this.pnlCreateSubDirectories, "pnlCreateSubDirectories");
            this.pnlCreateSubDirectories.Name = "pnlCreateSubDirectories";
            // 
            // rdbCreatePrifixFolder
            // 
            this.rdbCreatePrifixFolder.AutoCheck = false;
            resources.ApplyResources(this.rdbCreatePrifixFolder, "rdbCreatePrifixFolder");
            this.rdbCreatePrifixFolder.Name = "rdbCreatePrifixFolder";
            this.rdbCreatePrifixFolder.TabStop = true;
            this.rdbCreatePrifixFolder.UseVisualStyleBackColor = true;
            this.rdbCreatePrifixFolder.Click += new System.EventHandler(this.rdbCreatePrifixFolder_Click);
            // 
            // rdbCreateTimeFolder
            // 
            resources.ApplyResources(this.rdbCreateTimeFolder, "rdbCreateTimeFolder");
            this.rdbCreateTimeFolder.Checked = true;
            this.rdbCreateTimeFolder.Name = "rdbCreateTimeFolder";
            this.rdbCreateTimeFolder.TabStop = true;
            this.rdbCreateTimeFolder.UseVisualStyleBackColor = true;
            this.rdbCreateTimeFolder.Click += new System.EventHandler(this.rdbCreateTimeFolder_Click);
            // 
            // groupTilingFile
            // 
            this.groupTilingFile.Controls.Add(this.tilingFileNameControl);
            this.groupTilingFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupTilingFile, "groupTilingFile");
            this.groupTilingFile.Name = "groupTilingFile";
            this.groupTilingFile.TabStop = false;
            // 
            // tilingFileNameControl
            // 
            resources.ApplyResources(this.tilingFileNameControl, "tilingFileNameControl");
            this.tilingFileNameControl.Name = "tilingFileNameControl";
            // 
            // groupFileName
            // 
            this.groupFileName.Controls.Add(this.pnlCapturePosition);
            this.groupFileName.Controls.Add(this.captureFileNameControl);
            this.groupFileName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupFileName, "groupFileName");
            this.groupFileName.Name = "groupFileName";
            this.groupFileName.TabStop = false;
            // 
            // pnlCapturePosition
            // 
            this.pnlCapturePosition.Controls.Add(this.rdbAppendCapturePosOn);
            this.pnlCapturePosition.Controls.Add(this.rdbAppendCapturePosOff);
            this.pnlCapturePosition.Controls.Add(this.label1);
            resources.ApplyResources(this.pnlCapturePosition, "pnlCapturePosition");
            this.pnlCapturePosition.Name = "pnlCapturePosition";
            // 
            // rdbAppendCapturePosOn
            // 
            resources.ApplyResources(this.rdbAppendCapturePosOn, "rdbAppendCapturePosOn");
            this.rdbAppendCapturePosOn.Name = "rdbAppendCapturePosOn";
            this.rdbAppendCapturePosOn.TabStop = true;
            this.rdbAppendCapturePosOn.UseVisualStyleBackColor = true;
            // 
            // rdbAppendCapturePosOff
            // 
            this.rdbAppendCapturePosOff.Checked = true;
            resources.ApplyResources(this.rdbAppendCapturePosOff, "rdbAppendCapturePosOff");
            this.rdbAppendCapturePosOff.Name = "rdbAppendCapturePosOff";
            this.rdbAppendCapturePosOff.TabStop = true;
            this.rdbAppendCapturePosOff.UseVisualStyleBackColor = true;
            this.rdbAppendCapturePosOff.CheckedChanged += new System.EventHandler(this.rdbAppendCapturePos_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // captureFileNameControl
            // 
            resources.ApplyResources(this.captureFileNameControl, "captureFileNameControl");
            this.captureFileNameControl.Name = "captureFileNameControl";
            // 
            // chkCreateSubDirectories
            // 
            resources.ApplyResources(this.chkCreateSubDirectories, "chkCreateSubDirectories");
            this.chkCreateSubDirectories.Name = "chkCreateSubDirectories";
            this.chkCreateSubDirectories.UseVisualStyleBackColor = true;
            this.chkCreateSubDirectories.CheckedChanged += new System.EventHandler(this.chkCreateSubDirectories_CheckedChanged);
            // 
            // CapturePropertyControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.groupTilingFile);
            this.Controls.Add(this.chkCreateSubDirectories);
            this.Controls.Add(this.pnlCreateSubDirectories);
            this.Controls.Add(this.groupFileName);
            this.Controls.Add(this.groupCaptureFolder);
            this.Name = "CapturePropertyControl";
            resources.ApplyResources(this, "$this");
            this.groupCaptureFolder.ResumeLayout(false);
            this.groupCaptureFolder.PerformLayout();
            this.pnlCreateSubDirectories.ResumeLayout(false);
            this.pnlCreateSubDirectories.PerformLayout();
            this.groupTilingFile.ResumeLayout(false);
            this.groupFileName.ResumeLayout(false);
            this.pnlCapturePosition.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupCaptureFolder;
        private System.Windows.Forms.Button buttonCaptureFolder;
        private System.Windows.Forms.TextBox textCaptureFolder;
        private System.Windows.Forms.Panel pnlCreateSubDirectories;
        private CustomControls.CustomRadioButton rdbCreatePrifixFolder;
        private CustomControls.CustomRadioButton rdbCreateTimeFolder;
        private CustomControls.CustomCheckBox chkCreateSubDirectories;
        private System.Windows.Forms.GroupBox groupTilingFile;
        private CaptureFileNamePropertyControl tilingFileNameControl;
        private System.Windows.Forms.GroupBox groupFileName;
        private CaptureFileNamePropertyControl captureFileNameControl;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel pnlCapturePosition;
        private CustomControls.CustomRadioButton rdbAppendCapturePosOn;
        private CustomControls.CustomRadioButton rdbAppendCapturePosOff;
    }
}
