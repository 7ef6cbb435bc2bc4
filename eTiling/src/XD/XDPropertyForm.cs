/*
 * Provides a settings dialog for matching. The constructor loads preview transparency, the
 * template size index and the search range index from the Matching section of ProfileCommon.ini
 * into both the controls and the PropMatching value. SetProperties must be called before OK, since
 * OK saves the match-after-snap choice into those XD properties and then writes the matching
 * values to the profile and to PropMatching.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MiraTo.Profile;

namespace eTiling.XD
{
	public class XDPropertyForm : Form
	{
		/// <summary>
		/// Current matching settings; QualityIndex is set to 0 on load and not changed anywhere
		/// else here.
		/// </summary>
		private FormCommonProperty.PropertyMatching _propertyMatching;

		private XdProperties props;

		private readonly Profile _profile;

		private IContainer components;

		private CheckBox chkPreviewTransparent;

		private GroupBox groupTemplate;

		private ComboBox comboSearchRange;

		private ComboBox comboTemplateSize;

		private Label label6;

		private Label label5;

		private Button buttonCancel;

		private Button buttonOK;

		private CheckBox chkMatchAfterSnap;

		public FormCommonProperty.PropertyMatching PropMatching => _propertyMatching;

		public XDPropertyForm()
		{
			InitializeComponent();
			string strProfilePath = ApplicationSetting.CombineAppDataFolder("ProfileCommon.ini");
			_profile = new Ini(strProfilePath);
			LoadParameter();
		}

		public void SetProperties(XdProperties _props)
		{
			props = _props;
			chkMatchAfterSnap.Checked = props.MatchAfterSnap;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			SaveParameter();
		}

		private void LoadParameter()
		{
			bool flag = _profile.GetValue("Matching", "PreviewTransparent", defaultValue: true);
			chkPreviewTransparent.Checked = flag;
			_propertyMatching.PreviewTransparent = flag;
			int value = _profile.GetValue("Matching", "TemplateSizeIndex", 2);
			// Clamped to 0..4 to fit the five template size items; for example, a stored 7 becomes
			// 4 and -1 becomes 0.
			value = Math.Min(4, Math.Max(0, value));
			comboTemplateSize.SelectedIndex = value;
			_propertyMatching.TemplateSizeIndex = value;
			int value2 = _profile.GetValue("Matching", "SearchSizeIndex", 3);
			// Clamped to 0..5 to fit the six search range items.
			value2 = Math.Min(5, Math.Max(0, value2));
			comboSearchRange.SelectedIndex = value2;
			_propertyMatching.SearchSizeIndex = value2;
			_propertyMatching.QualityIndex = 0;
		}

		/// <summary>
		/// Called only from the OK click, so Cancel leaves both the profile and the XD properties
		/// as they were.
		/// </summary>
		public void SaveParameter()
		{
			props.MatchAfterSnap = chkMatchAfterSnap.Checked;
			props.Save();
			bool flag = chkPreviewTransparent.Checked;
			_profile.SetValue("Matching", "TemplateSizeIndex", comboTemplateSize.SelectedIndex);
			_profile.SetValue("Matching", "SearchSizeIndex", comboSearchRange.SelectedIndex);
			_profile.SetValue("Matching", "PreviewTransparent", flag);
			_propertyMatching.TemplateSizeIndex = comboTemplateSize.SelectedIndex;
			_propertyMatching.SearchSizeIndex = comboSearchRange.SelectedIndex;
			_propertyMatching.PreviewTransparent = flag;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XD.XDPropertyForm));
			this.chkPreviewTransparent = new System.Windows.Forms.CheckBox();
			this.groupTemplate = new System.Windows.Forms.GroupBox();
			this.comboSearchRange = new System.Windows.Forms.ComboBox();
			this.comboTemplateSize = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.chkMatchAfterSnap = new System.Windows.Forms.CheckBox();
			this.groupTemplate.SuspendLayout();
			this.SuspendLayout();
			// 
			// chkPreviewTransparent
			// 
			this.chkPreviewTransparent.AccessibleDescription = null;
			this.chkPreviewTransparent.AccessibleName = null;
			resources.ApplyResources(this.chkPreviewTransparent, "chkPreviewTransparent");
			this.chkPreviewTransparent.BackgroundImage = null;
			this.chkPreviewTransparent.Font = null;
			this.chkPreviewTransparent.Name = "chkPreviewTransparent";
			this.chkPreviewTransparent.UseVisualStyleBackColor = true;
			// 
			// groupTemplate
			// 
			this.groupTemplate.AccessibleDescription = null;
			this.groupTemplate.AccessibleName = null;
			resources.ApplyResources(this.groupTemplate, "groupTemplate");
			this.groupTemplate.BackgroundImage = null;
			this.groupTemplate.Controls.Add(this.comboSearchRange);
			this.groupTemplate.Controls.Add(this.comboTemplateSize);
			this.groupTemplate.Controls.Add(this.label6);
			this.groupTemplate.Controls.Add(this.label5);
			this.groupTemplate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupTemplate.Font = null;
			this.groupTemplate.Name = "groupTemplate";
			this.groupTemplate.TabStop = false;
			// 
			// comboSearchRange
			// 
			this.comboSearchRange.AccessibleDescription = null;
			this.comboSearchRange.AccessibleName = null;
			resources.ApplyResources(this.comboSearchRange, "comboSearchRange");
			this.comboSearchRange.BackgroundImage = null;
			this.comboSearchRange.Font = null;
			this.comboSearchRange.Items.AddRange(new object[] {
            resources.GetString("comboSearchRange.Items"),
            resources.GetString("comboSearchRange.Items1"),
            resources.GetString("comboSearchRange.Items2"),
            resources.GetString("comboSearchRange.Items3"),
            resources.GetString("comboSearchRange.Items4"),
            resources.GetString("comboSearchRange.Items5")});
			this.comboSearchRange.Name = "comboSearchRange";
			// 
			// comboTemplateSize
			// 
			this.comboTemplateSize.AccessibleDescription = null;
			this.comboTemplateSize.AccessibleName = null;
			resources.ApplyResources(this.comboTemplateSize, "comboTemplateSize");
			this.comboTemplateSize.BackgroundImage = null;
			this.comboTemplateSize.Font = null;
			this.comboTemplateSize.Items.AddRange(new object[] {
            resources.GetString("comboTemplateSize.Items"),
            resources.GetString("comboTemplateSize.Items1"),
            resources.GetString("comboTemplateSize.Items2"),
            resources.GetString("comboTemplateSize.Items3"),
            resources.GetString("comboTemplateSize.Items4")});
			this.comboTemplateSize.Name = "comboTemplateSize";
			// 
			// label6
			// 
			this.label6.AccessibleDescription = null;
			this.label6.AccessibleName = null;
			resources.ApplyResources(this.label6, "label6");
			this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label6.Font = null;
			this.label6.Name = "label6";
			// 
			// label5
			// 
			this.label5.AccessibleDescription = null;
			this.label5.AccessibleName = null;
			resources.ApplyResources(this.label5, "label5");
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Font = null;
			this.label5.Name = "label5";
			// 
			// buttonCancel
			// 
			this.buttonCancel.AccessibleDescription = null;
			this.buttonCancel.AccessibleName = null;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.BackgroundImage = null;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Font = null;
			this.buttonCancel.Name = "buttonCancel";
			// 
			// buttonOK
			// 
			this.buttonOK.AccessibleDescription = null;
			this.buttonOK.AccessibleName = null;
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.BackgroundImage = null;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Font = null;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// chkMatchAfterSnap
			// 
			this.chkMatchAfterSnap.AccessibleDescription = null;
			this.chkMatchAfterSnap.AccessibleName = null;
			resources.ApplyResources(this.chkMatchAfterSnap, "chkMatchAfterSnap");
			this.chkMatchAfterSnap.BackgroundImage = null;
			this.chkMatchAfterSnap.Font = null;
			this.chkMatchAfterSnap.Name = "chkMatchAfterSnap";
			this.chkMatchAfterSnap.UseVisualStyleBackColor = true;
			// 
			// XDPropertyForm
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = null;
			this.Controls.Add(this.chkMatchAfterSnap);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.chkPreviewTransparent);
			this.Controls.Add(this.groupTemplate);
			this.Font = null;
			this.Icon = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "XDPropertyForm";
			this.ShowInTaskbar = false;
			this.groupTemplate.ResumeLayout(false);
			this.groupTemplate.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
