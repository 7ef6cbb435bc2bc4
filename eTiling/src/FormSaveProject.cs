/*
 * A modal dialog that asks for a project name and a destination folder, then writes the project
 * file there. The constructor stores the caller's images, project information, scale settings and
 * file type, and proposes the first unused "NewProject<n>" name. UpdateDialog recomputes the two
 * read-only path boxes from _initialFolderPath, the name and the checkbox; the name, checkbox and
 * folder-browse handlers each call it. buttonOK_Click validates the input, prepares the target
 * folder and hands everything to ProjectFileWriter. Every rejection resets DialogResult to None so
 * the form stays open.
 */
using System;
using System.Windows.Forms;

using eTiling.ProjectFile;
using eTiling.Resources;
using MiraTo.Imaging;

namespace eTiling
{
	/// <summary>
	/// プロジェクト名保存のダイアログの実装
	/// </summary>
	public class FormSaveProject : Form
	{
		private Label label1;
		private Label label2;
		private TextBox textProjectName;
		private TextBox textProjectPath;
		private Button buttonReference;
		private TextBox textProjectFolder;
		private CustomControls.CustomCheckBox checkInfomationFileOnly;
		private Button buttonOK;
		private Button buttonCancel;
		private Label label3;
		private Label label4;
        /// <summary>
        /// デザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public FormSaveProject(string initialFolderPath, ImageCollection images, ProjectInformation projectInformation,
			bool bVisibleAppearance, ScaleAppearance scaleAppearance, FileTypes fileType)
		{
            //
            // Windows フォーム デザイナ サポートに必須です
            //
            InitializeComponent();

            _images = images;
            _initialFolderPath = initialFolderPath;
			_projectInformation = projectInformation;
            _bVisibleScale = bVisibleAppearance;
            _scaleAppear = scaleAppearance;
            // The box first shows the path exactly as passed. If that folder does not exist, the
            // startup path replaces it below, and UpdateDialog then overwrites the box with the
            // corrected value.
            textProjectPath.Text = _initialFolderPath;

            if (!System.IO.Directory.Exists(_initialFolderPath))
            {
                _initialFolderPath = Application.StartupPath;
            }
			_fileType = fileType;
			// 初期のプロジェクト名称
			int nNum = 1;
			string strProjectTemp = "NewProject";
			// Counts up from 1 until no subfolder of that name exists in the (possibly fallback)
			// folder. For example, if NewProject1 and NewProject2 exist, the proposal is
			// NewProject3.
			while (System.IO.Directory.Exists(_initialFolderPath + "\\" + strProjectTemp + nNum.ToString()))
			{
				nNum ++;
			}
			// InitializeComponent has already wired TextChanged, so this assignment also runs
			// UpdateDialog once before the explicit call below.
			textProjectName.Text = strProjectTemp + nNum.ToString();

			UpdateDialog();

            ApplicationUIControlFont.SetApplicationFont(this);
            ApplicationScale.AutoFormScale(this);
		}


        /// <summary> 
        /// 使用されているリソースに後処理を実行します。 
        /// </summary>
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
        /// 転送元ファイル一覧
        /// </summary>
        private ImageCollection _images = null;
        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
               private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSaveProject));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textProjectName = new System.Windows.Forms.TextBox();
            this.textProjectPath = new System.Windows.Forms.TextBox();
            this.buttonReference = new System.Windows.Forms.Button();
            this.textProjectFolder = new System.Windows.Forms.TextBox();
            this.checkInfomationFileOnly = new eTiling.CustomControls.CustomCheckBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textProjectName
            // 
            resources.ApplyResources(this.textProjectName, "textProjectName");
            this.textProjectName.Name = "textProjectName";
            this.textProjectName.TextChanged += new System.EventHandler(this.textProjectName_TextChanged);
            // 
            // textProjectPath
            // 
            resources.ApplyResources(this.textProjectPath, "textProjectPath");
            this.textProjectPath.Name = "textProjectPath";
            this.textProjectPath.ReadOnly = true;
            // 
            // buttonReference
            // 
            resources.ApplyResources(this.buttonReference, "buttonReference");
            this.buttonReference.Name = "buttonReference";
            this.buttonReference.Click += new System.EventHandler(this.buttonReference_Click);
            // 
            // textProjectFolder
            // 
            resources.ApplyResources(this.textProjectFolder, "textProjectFolder");
            this.textProjectFolder.Name = "textProjectFolder";
            this.textProjectFolder.ReadOnly = true;
            // 
            // checkInfomationFileOnly
            // 
            resources.ApplyResources(this.checkInfomationFileOnly, "checkInfomationFileOnly");
            this.checkInfomationFileOnly.Name = "checkInfomationFileOnly";
            this.checkInfomationFileOnly.CheckedChanged += new System.EventHandler(this.checkCreateFolder_CheckChanged);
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
            // label3
            // 
            this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // FormSaveProject
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.checkInfomationFileOnly);
            this.Controls.Add(this.textProjectFolder);
            this.Controls.Add(this.buttonReference);
            this.Controls.Add(this.textProjectPath);
            this.Controls.Add(this.textProjectName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "FormSaveProject";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

		/// <summary>
		/// プロジェクト情報
		/// </summary>
		public ProjectInformation ProjectInfo
		{
			// Returns the instance passed to the constructor, or the one buttonOK_Click creates
			// when none was passed. After a successful OK it carries the chosen name, file path
			// and image count.
			get
			{
				return _projectInformation;
			}
		}

		/// <summary>
		/// ダイアログを更新する
		/// </summary>
		private void UpdateDialog()
		{
			textProjectPath.Text = _initialFolderPath;
			// Moving the caret to the end and scrolling keeps the tail of a long path visible. The
			// focus sequence ends on textProjectName so typing continues in the name box.
			textProjectPath.SelectionStart = textProjectPath.Text.Length;
			textProjectPath.Focus();
			textProjectPath.ScrollToCaret();

			// Unchecked means the project gets its own subfolder; checked means the file goes
			// straight into the chosen folder. For example, with folder C:\Work and name P, the
			// box shows C:\Work\P or C:\Work.
			if (checkInfomationFileOnly.Checked == false)
			{
				textProjectFolder.Text = _initialFolderPath + "\\" + textProjectName.Text;
			}
			else
			{
				textProjectFolder.Text = _initialFolderPath;
			}
			textProjectFolder.SelectionStart = textProjectFolder.Text.Length;
			textProjectFolder.Focus();
			textProjectFolder.ScrollToCaret();
			textProjectName.Focus();
		} 

		/// <summary>
		/// OKボタンがクリックされたときの処理
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// 使用できない文字が含まれているかを判別
			textProjectName.Text = textProjectName.Text.Trim();
			// The name is trimmed first, so a name of only spaces becomes empty and is rejected
			// along with any name containing a path or wildcard character.
			if (textProjectName.Text.IndexOf('\\') != -1 ||
				textProjectName.Text.IndexOf('/') != -1 ||
				textProjectName.Text.IndexOf(':') != -1 ||
				textProjectName.Text.IndexOf('*') != -1 ||
				textProjectName.Text.IndexOf('?') != -1 ||
				textProjectName.Text.IndexOf('<') != -1 ||
				textProjectName.Text.IndexOf('>') != -1 ||
				textProjectName.Text.IndexOf('|') != -1 ||
				textProjectName.Text.IndexOf('"') != -1 ||
				textProjectName.Text == "")
			{
				ETMessageBox.Show(MessageResource.InvalidProjectName, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// buttonOK carries DialogResult.OK from the designer, so without this reset the
				// form would close even after the error message.
				this.DialogResult = DialogResult.None;
				return;
			}

			string strDirectoryPath = _initialFolderPath;
			// In subfolder mode, an existing folder with the project's name is refused rather than
			// reused. If folder creation fails, the exception message is shown and the dialog
			// stays open.
			if (!checkInfomationFileOnly.Checked)
			{
				// 保存先のフォルダが存在するかを判別
				if (System.IO.Directory.Exists(_initialFolderPath + "\\" + textProjectName.Text))
				{
					ETMessageBox.Show(MessageResource.SameProjectName, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					this.DialogResult = DialogResult.None;
					return;
				}
				// プロジェクトを保存するフォルダを作成する
				strDirectoryPath = _initialFolderPath + "\\" + textProjectName.Text;
				// フォルダを作成
				try
				{
					FileIOUtility.CreateDirectory(strDirectoryPath);
				}
				catch (Exception ex)
				{
					// フォルダの作成に失敗した場合は処理を中止して前の画面へ戻る
					ETMessageBox.Show(ex.Message, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					this.DialogResult = DialogResult.None;
					return;
				}
			}
			else
			{
				// 新規登録画像存在チェック
				if (_projectInformation != null && _projectInformation.ModifiedImage)
				{
					DialogResult result1;
					// Writing into the chosen folder while the project reports modified images
					// needs confirmation. Answering No keeps the dialog open without writing
					// anything.
					result1 = ETMessageBox.Show(this, MessageResource.ImageChanged, "", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
					if (result1 == DialogResult.No)
					{
						this.DialogResult = DialogResult.None;
						return;
					}
				}
			}

			// プロジェクト情報を新規作成する
			if (_projectInformation == null)
			{
			    _projectInformation = new ProjectInformation();
			}

			// プロジェクト名称
			// プロジェクト保存先のプロジェクトフォルダ情報を取得
			string filePath = strDirectoryPath + "\\" + textProjectName.Text + ".eproj";
			// Example: folder C:\Work, name P and subfolder mode give C:\Work\P\P.eproj; with the
			// checkbox checked the result is C:\Work\P.eproj.
			_projectInformation.ProjectPath = filePath;

			// プロジェクト名を更新
			_projectInformation.ProjectName = textProjectName.Text;
			// プロジェクトファイルのパスを更新
			_projectInformation.ProjectPath = filePath;
			// 保存されているフレーム数
			_projectInformation.ImageNum = _images.Count;

			// The boolean passed to WriteProjectFile follows the checkbox state. A write failure
			// is reported with its message and keeps the dialog open; only a completed write sets
			// DialogResult to OK.
			ProjectFileWriter writer = new ProjectFileWriter(_images, _projectInformation, _bVisibleScale, 
				_scaleAppear, _fileType);
			try
			{
				if (!checkInfomationFileOnly.Checked)
				{
				writer.WriteProjectFile(false);
			}
			else
			{
					writer.WriteProjectFile(true);
				}
			}
			catch (Exception ex)
			{
				ETMessageBox.Show(ex.Message, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.DialogResult = DialogResult.None;
				return;
			}

			// ダイアログを終了
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// 参照ボタンがクリックされたときの処理
		/// </summary>
		private void buttonReference_Click(object sender, System.EventArgs e)
		{
			// FolderBrowserDialogクラスをインスタンス化
			//（RootFolderとDescriptionプロパティを設定しないと、
			//親フォルダ表示が正常に動作しない）
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			// ダイアログの説明
			dialog.Description = MessageResource.SelectFolder;
			// フォルダ作成ボタン表示有無
			dialog.ShowNewFolderButton = true;
			dialog.RootFolder = System.Environment.SpecialFolder.Desktop;
			// 初期表示ディレクトリ
			dialog.SelectedPath = _initialFolderPath;
			// ダイアログボックスの表示
			if (ShowFolderBrowserDialogInvoker.ShowDialog(this, dialog) == DialogResult.OK)
			{
				// 初期値スタートパス
				_initialFolderPath = dialog.SelectedPath;
				// ダイアログを更新
				UpdateDialog();
			}
		}

		/// <summary>
		/// プロジェクト名が変更された時の処理
		/// </summary>
		private void textProjectName_TextChanged(object sender, System.EventArgs e)
		{
			// ダイアログを更新
			UpdateDialog();
		}


		/// <summary>
		/// プロジェクト情報を保存フォルダに作成のチェックボックスが変更された時の処理
		/// </summary>
		private void checkCreateFolder_CheckChanged(object sender, System.EventArgs e)
		{
			// ダイアログを更新
			UpdateDialog();
		}


        #region プライベートフィールド
		/// <summary>
		/// 初期値
		/// </summary>
		private string _initialFolderPath;
		/// <summary>
		/// プロジェクト情報
		/// </summary>
		private ProjectInformation _projectInformation;
		/// <summary>
		/// ScaleMarkを明示するかチェック
		/// </summary>
        private bool _bVisibleScale;
        /// <summary>
		/// ScaleMark外観
		/// </summary>
		private ScaleAppearance _scaleAppear;
        /// <summary>
        /// プロジェクトファイルのファイル形式
        /// </summary>
        private FileTypes _fileType;
        #endregion
    }
}
