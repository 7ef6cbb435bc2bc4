using eTiling.Resources;
using System.Windows.Forms;
namespace eTiling.Stage
{
	partial class CoordinatesForm
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CoordinatesForm));
			this.exportButton = new Button();
			this.importButton = new Button();
			this.deleteButton = new Button();
			this.coordinatesList = new ListView();
			this.CalibName = new ColumnHeader();
			this.okButton = new Button();
			this.groupLine = new GroupBox();
			this.openFileDialog = new OpenFileDialog();
			this.saveFileDialog = new SaveFileDialog();
			this.SuspendLayout();
			// 
			// exportButton
			// 
			resources.ApplyResources(this.exportButton, "exportButton");
			this.exportButton.Name = "exportButton";
			this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
			// 
			// importButton
			// 
			resources.ApplyResources(this.importButton, "importButton");
			this.importButton.Name = "importButton";
			this.importButton.Click += new System.EventHandler(this.importButton_Click);
			// 
			// deleteButton
			// 
			resources.ApplyResources(this.deleteButton, "deleteButton");
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
			// 
			// coordinatesList
			// 
			this.coordinatesList.Columns.AddRange(new ColumnHeader[] {
            this.CalibName});
			resources.ApplyResources(this.coordinatesList, "coordinatesList");
			this.coordinatesList.FullRowSelect = true;
			this.coordinatesList.GridLines = true;
			this.coordinatesList.HideSelection = false;
			this.coordinatesList.Items.AddRange(new ListViewItem[] {
			((ListViewItem)(resources.GetObject("coordinatesList.Items")))});
			this.coordinatesList.MultiSelect = false;
			this.coordinatesList.Name = "coordinatesList";
			this.coordinatesList.UseCompatibleStateImageBehavior = false;
			this.coordinatesList.View = View.Details;
			// 
			// CalibName
			// 
			resources.ApplyResources(this.CalibName, "CalibName");
			// 
			// okButton
			// 
			this.okButton.DialogResult = DialogResult.OK;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			// 
			// groupLine
			// 
			resources.ApplyResources(this.groupLine, "groupLine");
			this.groupLine.Name = "groupLine";
			this.groupLine.TabStop = false;
			// 
			// openFileDialog
			// 
			resources.ApplyResources(this.openFileDialog, "openFileDialog");
			this.openFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.openFileDialog_FileOk);
			// 
			// saveFileDialog
			// 
			resources.ApplyResources(this.saveFileDialog, "saveFileDialog");
			this.saveFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.saveFileDialog_FileOk);
			// 
			// CoordinatesForm
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.groupLine);
			this.Controls.Add(this.exportButton);
			this.Controls.Add(this.importButton);
			this.Controls.Add(this.deleteButton);
			this.Controls.Add(this.coordinatesList);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CoordinatesForm";
			this.ShowIcon = false;
			this.ResumeLayout(false);
		}

		#endregion

		private StageCalibrationManager calibManager;
		private ScanningManager scanManager;
		private Button exportButton;
		private Button importButton;
		private Button deleteButton;
		private ListView coordinatesList;
		private ColumnHeader CalibName;
		private Button okButton;
		private GroupBox groupLine;
		private OpenFileDialog openFileDialog;
		private SaveFileDialog saveFileDialog;
	}
}
