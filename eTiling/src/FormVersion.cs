using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;

namespace eTiling
{
	/// <summary>
	/// Summary description for FormVersion.
	/// </summary>
	public class FormVersion : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.Label labelVersion;
		private System.Windows.Forms.Label labelVersionNum;
		private System.Windows.Forms.Label labelCopyright;
		private System.Windows.Forms.Label labelAllRight;
		private System.Windows.Forms.GroupBox groupBox;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.LinkLabel linkURL;
        private System.Windows.Forms.Panel pnlInfo;
        private System.Windows.Forms.Panel pnlControl;

		private System.ComponentModel.Container components = null;

		public FormVersion():
            this(true)
		{}
        // constructor
        public FormVersion(bool copyrightVisible)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Both calls need the controls that InitializeComponent created, and they run before
            // the height is reduced below, so that reduction reads the control heights after these
            // adjustments.
            ApplicationUIControlFont.SetApplicationFont(this);
            ApplicationScale.AutoFormScale(this);

            // Culture String Setting
            this.Text = this.Text.Replace("e-Tiling", TilingConfig.ApplicationTitle);

            // Application Information Setting
            if (TilingConfig.ApplicationIcon != null)
            {
                this.Icon = TilingConfig.ApplicationIcon;
                // The picture box gets its own bitmap copy of the icon, and Dispose releases it.
                this.pictureBox.Image = this.Icon.ToBitmap();
            }
            else
            {
                // With no icon configured, the picture box is only hidden; the form size stays as
                // designed.
                this.pictureBox.Visible = false;
            }
            this.labelTitle.Text = TilingConfig.ApplicationTitle;

            // Assembly Information Setting
            FileVersionInfo ver = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            // The version comes from the file version resource of the executing assembly, not from
            // its assembly version attribute.
            this.labelVersionNum.Text = ver.ProductVersion;

            if (copyrightVisible == true && 
                ver.LegalCopyright != null && ver.LegalCopyright.Trim().Length > 0)
            {
                this.labelCopyright.Text = ver.LegalCopyright;
            }
            else
            {
                this.labelCopyright.Visible = false;
                this.labelAllRight.Visible  = false;
                this.linkURL.Visible = false;

                // If each of the three controls is 13 px tall, the form loses 39 px of height.
                int offset = this.labelCopyright.Height +this.labelAllRight.Height + this.linkURL.Height;
                this.Height -= offset;
            }
        }
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The bitmap made from the icon is released whatever the disposing flag says, and the
			// reference is cleared.
			if (pictureBox.Image != null)
			{
				pictureBox.Image.Dispose();
				pictureBox.Image = null;
			}

			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

      #region [Windows Form Designer generated code]
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormVersion));
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelVersionNum = new System.Windows.Forms.Label();
            this.labelCopyright = new System.Windows.Forms.Label();
            this.labelAllRight = new System.Windows.Forms.Label();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.linkURL = new System.Windows.Forms.LinkLabel();
            this.pnlInfo = new System.Windows.Forms.Panel();
            this.pnlControl = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.pnlInfo.SuspendLayout();
            this.pnlControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            // 
            // labelVersion
            // 
            resources.ApplyResources(this.labelVersion, "labelVersion");
            this.labelVersion.Name = "labelVersion";
            // 
            // labelVersionNum
            // 
            resources.ApplyResources(this.labelVersionNum, "labelVersionNum");
            this.labelVersionNum.Name = "labelVersionNum";
            // 
            // labelCopyright
            // 
            resources.ApplyResources(this.labelCopyright, "labelCopyright");
            this.labelCopyright.Name = "labelCopyright";
            // 
            // labelAllRight
            // 
            resources.ApplyResources(this.labelAllRight, "labelAllRight");
            this.labelAllRight.Name = "labelAllRight";
            // 
            // groupBox
            // 
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            // 
            // linkURL
            // 
            this.linkURL.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.linkURL, "linkURL");
            this.linkURL.Name = "linkURL";
            this.linkURL.TabStop = true;
            this.linkURL.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkURL_LinkClicked);
            // 
            // pnlInfo
            // 
            resources.ApplyResources(this.pnlInfo, "pnlInfo");
            this.pnlInfo.Controls.Add(this.linkURL);
            this.pnlInfo.Controls.Add(this.labelAllRight);
            this.pnlInfo.Controls.Add(this.labelCopyright);
            this.pnlInfo.Controls.Add(this.labelVersion);
            this.pnlInfo.Controls.Add(this.labelTitle);
            this.pnlInfo.Controls.Add(this.pictureBox);
            this.pnlInfo.Name = "pnlInfo";
            // 
            // pnlControl
            // 
            this.pnlControl.Controls.Add(this.buttonOK);
            this.pnlControl.Controls.Add(this.groupBox);
            resources.ApplyResources(this.pnlControl, "pnlControl");
            this.pnlControl.Name = "pnlControl";
            // 
            // FormVersion
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.pnlControl);
            this.Controls.Add(this.labelVersionNum);
            this.Controls.Add(this.pnlInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormVersion";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.pnlInfo.ResumeLayout(false);
            this.pnlInfo.PerformLayout();
            this.pnlControl.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

		private void linkURL_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
            // The link's displayed text is the launch target itself, so it must be something the
            // shell can open.
            Process.Start(this.linkURL.Text);
            this.linkURL.LinkVisited = true;
		}
	}
      #endregion
}
