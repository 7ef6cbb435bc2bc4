/*
 * Runs a modal picker in which the user browses a folder tree, sees the chosen folder's images in
 * one thumbnail view and builds a second list of chosen files by buttons or drag and drop. The
 * tree is filled lazily: each node gets a "dummy" child so it shows a plus sign, and
 * TreeNodeExpand swaps that placeholder for real children when the node opens. Tree selection
 * passes a path to thumbViewAll, and the Add and Remove handlers move paths between thumbViewAll
 * and thumbViewSelected. On OK the chosen files must pass a product check, an optional equal-size
 * check and an estimated free-disk check before FileList is set and the dialog closes. Pane
 * widths, view mode, window bounds and the last opened folder are read from an ini profile in the
 * constructor and written back in Dispose.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using eTiling.CustomControls;
using eTiling.Resources;
using eTiling.FileIO;

using MiraTo;
using MiraTo.Imaging;
using MiraTo.Profile;

using Win32API;

using Mpr = MiraTo.Mpr;

namespace eTiling.FileSelector
{
	/// <summary>
	/// 画像ファイル選択ダイアログです。
	/// </summary>
	public class FormFileSelecter : Form
	{
		/// <summary>
		/// Starts as the application's startup folder; the shown code never reads it except through
		/// StartUpPath.
		/// </summary>
		private string _startUpPath = Application.StartupPath;

		public string StartUpPath
		{
			get
			{
				return _startUpPath;
			}

			set
			{
				_startUpPath = value;
			}
		}

		/// <summary>
		/// Created empty in the constructor and only exposed read-only here.
		/// </summary>
		private ArrayList _srcFileList;
		/// <summary>
		/// ダイアログが表示された時点の SourceFileControlのファイルリスト
		/// </summary>
		public ArrayList SrcFileList
		{
			get
			{
				return _srcFileList;
			}
		}

		/// <summary>
		/// チェックされたファイルの取得/設定(メイン)
		/// </summary>
		private List<string> _fileList;
		/// <summary>
		/// Set by buttonOK_Click to thumbViewSelected.FileList only once every OK check passes, and
		/// read by OnClosed to decide which loaded file data to keep.
		/// </summary>
		public List<string> FileList
		{
			set
			{
				_fileList = value;
			}
			get
			{
				return _fileList;
			}
		}

		/// <summary>
		/// 画像サイズの一致チェックを行うかどうかの設定
		/// </summary>
		public bool CheckImageSize
		{
			// Write-only; buttonOK_Click reads the backing field to decide whether to run the
			// equal-size check.
			set
			{
				checkImageSize = value;
			}
		}

		// プロファイル
		private Profile _profile;

		private BackgroundWorker _addImageWorker = new BackgroundWorker();
		
		/// <summary>
		/// Folder that SelectDefaultNode opens at start-up; loaded from the profile, replaced by
		/// _lastSelectedPath on a successful OK, and saved again in SaveParameter.
		/// </summary>
		private string _defaultExpandPath;
		/// <summary>
		/// Tag text of the most recently selected tree node, updated in
		/// treeViewAllFolder_AfterSelect.
		/// </summary>
		private string _lastSelectedPath;

			// ノードの読み込みが終わったらtreeviewからフォルダを選択
		private bool _isSelectDefaultNode;

        /// <summary>
        /// These indexes match the image keys set in InitializeComponent: 13 is domain.gif, 14
        /// network.gif and 15 shared.gif, while servers reuse image 4, the same image as the My
        /// Computer root.
        /// </summary>
        private const int TreeImageIndex_Network = 14;
        private const int TreeImageIndex_Domain = 13;
        private const int TreeImageIndex_Server = 4;
        private const int TreeImageIndex_SharedFolder = 15;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Panel panelMain;
		private System.Windows.Forms.TabControl tabControlAllFolder;
		private System.Windows.Forms.TabPage TabAllFolder;
		private CustomHorizontalTrackBar trackBarThumbnailSize;
		private System.Windows.Forms.Panel panelAllFolder;
		private System.Windows.Forms.Splitter splitterAllFolder;
		private System.Windows.Forms.TreeView treeViewAllFolder;
		private System.Windows.Forms.TabControl tabControlSelected;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPageSelected;
		private System.Windows.Forms.Splitter splitterMain;
		private System.Windows.Forms.Button buttonAddSelected;
		private System.Windows.Forms.Button buttonAddAll;
		private System.Windows.Forms.Button buttonDeleteSelected;
		private System.Windows.Forms.Button buttonDeleteAll;
		private System.Windows.Forms.Panel panelSelected;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Timer timerInitTreeView;
        private System.Windows.Forms.Button ultraButtonAddOne;
        private System.Windows.Forms.Button ultraButtonAddAll;
        private System.Windows.Forms.Button ultraButtonRemoveOne;
        private System.Windows.Forms.Button ultraButtonRemoveAll;
		private ThumbnailView thumbViewAll;
        private ThumbnailView thumbViewSelected;

		/// <summary>
		/// Defaults to true, so images are checked for equal size unless a caller sets
		/// CheckImageSize to false.
		/// </summary>
		private bool checkImageSize = true;
		private CustomRadioButton radioList;
		private CustomRadioButton radioThumbnail;
        private System.Windows.Forms.Label labelSize;
        private System.ComponentModel.IContainer components;

		// サムネイルを更新するときに使うデリゲート
		private delegate void UpdataThumbnailDelegate();

		/// <summary>
		/// The order matters: the profile must exist before LoadParameter reads from it, and
		/// LoadParameter sets _defaultExpandPath, which the timer started in the Load handler later
		/// walks in SelectDefaultNode.
		/// </summary>
		public FormFileSelecter()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// フォント設定
			ApplicationUIControlFont.SetApplicationFont(this);
			// スケール設定
			ApplicationScale.AutoFormScale(this);
			ApplicationScale.ScaleImageList(imageList1);

            // プロファイルの設定
            string strIniFile = ApplicationSetting.CombineAppDataFolder("ProfileFileSelector.ini");
            // Settings are kept in ProfileFileSelector.ini inside the application data folder.
            this._profile = new Ini(strIniFile);

			// ローカル変数、保存してある変数 の設定
			this.LoadParameter();

			// サムネイルサイズの設定( .NETFrameworkの仕様上、Minimumより小さい値をセットできない.)
			int thumbnailSize = ApplicationScale.ScaleControlSize(95);
			// Clamps the scaled default into the track bar's 32..256 range; if scaling turned 95
			// into 285, the value would be cut to 256, since a TrackBar throws when given a value
			// outside its range.
			thumbnailSize = Math.Max( Math.Min(thumbnailSize, trackBarThumbnailSize.Maximum), trackBarThumbnailSize.Minimum);
			trackBarThumbnailSize.Value = thumbnailSize;
			thumbViewAll.ThumbNailSize = thumbnailSize;
			thumbViewSelected.ThumbNailSize = thumbnailSize;

			// 追加するファイルリストの生成
			this._srcFileList = new ArrayList();

			// フォルダツリー初期化
			this.InitFolderTree();

			// フォーム大きさ調整
			ApplicationScale.AdjustNonClientSize(this);
		}

		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// UIの配置を保存しておく
			this.SaveParameter();

			// SaveParameter above runs first so that pane widths and the radio state are read
			// while the controls still exist.
			thumbViewSelected.Dispose();
			thumbViewAll.Dispose();

			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormFileSelecter));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.panelMain = new System.Windows.Forms.Panel();
			this.ultraButtonRemoveAll = new System.Windows.Forms.Button();
			this.ultraButtonRemoveOne = new System.Windows.Forms.Button();
			this.ultraButtonAddAll = new System.Windows.Forms.Button();
			this.ultraButtonAddOne = new System.Windows.Forms.Button();
			this.buttonDeleteAll = new System.Windows.Forms.Button();
			this.buttonDeleteSelected = new System.Windows.Forms.Button();
			this.buttonAddAll = new System.Windows.Forms.Button();
			this.buttonAddSelected = new System.Windows.Forms.Button();
			this.tabControlSelected = new System.Windows.Forms.TabControl();
			this.tabPageSelected = new System.Windows.Forms.TabPage();
			this.panelSelected = new System.Windows.Forms.Panel();
			this.thumbViewSelected = new ThumbnailView();
			this.splitterMain = new System.Windows.Forms.Splitter();
			this.tabControlAllFolder = new System.Windows.Forms.TabControl();
			this.TabAllFolder = new System.Windows.Forms.TabPage();
			this.labelSize = new System.Windows.Forms.Label();
			this.radioList = new eTiling.CustomControls.CustomRadioButton();
			this.radioThumbnail = new eTiling.CustomControls.CustomRadioButton();
			this.trackBarThumbnailSize = new eTiling.CustomControls.CustomHorizontalTrackBar();
			this.panelAllFolder = new System.Windows.Forms.Panel();
			this.thumbViewAll = new ThumbnailView();
			this.splitterAllFolder = new System.Windows.Forms.Splitter();
			this.treeViewAllFolder = new System.Windows.Forms.TreeView();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.timerInitTreeView = new System.Windows.Forms.Timer(this.components);
			this.panelMain.SuspendLayout();
			this.tabControlSelected.SuspendLayout();
			this.tabPageSelected.SuspendLayout();
			this.panelSelected.SuspendLayout();
			this.tabControlAllFolder.SuspendLayout();
			this.TabAllFolder.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarThumbnailSize)).BeginInit();
			this.panelAllFolder.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			this.imageList1.Images.SetKeyName(2, "");
			this.imageList1.Images.SetKeyName(3, "");
			this.imageList1.Images.SetKeyName(4, "");
			this.imageList1.Images.SetKeyName(5, "");
			this.imageList1.Images.SetKeyName(6, "");
			this.imageList1.Images.SetKeyName(7, "");
			this.imageList1.Images.SetKeyName(8, "");
			this.imageList1.Images.SetKeyName(9, "");
			this.imageList1.Images.SetKeyName(10, "");
			this.imageList1.Images.SetKeyName(11, "");
			this.imageList1.Images.SetKeyName(12, "");
			this.imageList1.Images.SetKeyName(13, "domain.gif");
			this.imageList1.Images.SetKeyName(14, "network.gif");
			this.imageList1.Images.SetKeyName(15, "shared.gif");
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			// 
			// panelMain
			// 
			resources.ApplyResources(this.panelMain, "panelMain");
			this.panelMain.Controls.Add(this.ultraButtonRemoveAll);
			this.panelMain.Controls.Add(this.ultraButtonRemoveOne);
			this.panelMain.Controls.Add(this.ultraButtonAddAll);
			this.panelMain.Controls.Add(this.ultraButtonAddOne);
			this.panelMain.Controls.Add(this.buttonDeleteAll);
			this.panelMain.Controls.Add(this.buttonDeleteSelected);
			this.panelMain.Controls.Add(this.buttonAddAll);
			this.panelMain.Controls.Add(this.buttonAddSelected);
			this.panelMain.Controls.Add(this.tabControlSelected);
			this.panelMain.Controls.Add(this.splitterMain);
			this.panelMain.Controls.Add(this.tabControlAllFolder);
			this.panelMain.Name = "panelMain";
			// 
			// ultraButtonRemoveAll
			// 
			resources.ApplyResources(this.ultraButtonRemoveAll, "ultraButtonRemoveAll");
			this.ultraButtonRemoveAll.Name = "ultraButtonRemoveAll";
			this.ultraButtonRemoveAll.Click += new System.EventHandler(this.buttonDeleteAll_Click);
			// 
			// ultraButtonRemoveOne
			// 
			resources.ApplyResources(this.ultraButtonRemoveOne, "ultraButtonRemoveOne");
			this.ultraButtonRemoveOne.Name = "ultraButtonRemoveOne";
			this.ultraButtonRemoveOne.Click += new System.EventHandler(this.buttonDeleteSelected_Click);
			// 
			// ultraButtonAddAll
			// 
			resources.ApplyResources(this.ultraButtonAddAll, "ultraButtonAddAll");
			this.ultraButtonAddAll.Name = "ultraButtonAddAll";
			this.ultraButtonAddAll.Click += new System.EventHandler(this.buttonAddAll_Click);
			// 
			// ultraButtonAddOne
			// 
			resources.ApplyResources(this.ultraButtonAddOne, "ultraButtonAddOne");
			this.ultraButtonAddOne.Name = "ultraButtonAddOne";
			this.ultraButtonAddOne.Click += new System.EventHandler(this.buttonAddSelected_Click);
			// 
			// buttonDeleteAll
			// 
			resources.ApplyResources(this.buttonDeleteAll, "buttonDeleteAll");
			this.buttonDeleteAll.Name = "buttonDeleteAll";
			this.buttonDeleteAll.Click += new System.EventHandler(this.buttonDeleteAll_Click);
			// 
			// buttonDeleteSelected
			// 
			resources.ApplyResources(this.buttonDeleteSelected, "buttonDeleteSelected");
			this.buttonDeleteSelected.Name = "buttonDeleteSelected";
			this.buttonDeleteSelected.Click += new System.EventHandler(this.buttonDeleteSelected_Click);
			// 
			// buttonAddAll
			// 
			resources.ApplyResources(this.buttonAddAll, "buttonAddAll");
			this.buttonAddAll.Name = "buttonAddAll";
			this.buttonAddAll.Click += new System.EventHandler(this.buttonAddAll_Click);
			// 
			// buttonAddSelected
			// 
			resources.ApplyResources(this.buttonAddSelected, "buttonAddSelected");
			this.buttonAddSelected.Name = "buttonAddSelected";
			this.buttonAddSelected.Click += new System.EventHandler(this.buttonAddSelected_Click);
			// 
			// tabControlSelected
			// 
			this.tabControlSelected.Controls.Add(this.tabPageSelected);
			resources.ApplyResources(this.tabControlSelected, "tabControlSelected");
			this.tabControlSelected.Name = "tabControlSelected";
			this.tabControlSelected.SelectedIndex = 0;
			// 
			// tabPageSelected
			// 
			this.tabPageSelected.BackColor = System.Drawing.SystemColors.Window;
			this.tabPageSelected.Controls.Add(this.panelSelected);
			resources.ApplyResources(this.tabPageSelected, "tabPageSelected");
			this.tabPageSelected.Name = "tabPageSelected";
			// 
			// panelSelected
			// 
			resources.ApplyResources(this.panelSelected, "panelSelected");
			this.panelSelected.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelSelected.Controls.Add(this.thumbViewSelected);
			this.panelSelected.Name = "panelSelected";
			// 
			// thumbViewSelected
			// 
			this.thumbViewSelected.AllowDrop = true;
			resources.ApplyResources(this.thumbViewSelected, "thumbViewSelected");
			this.thumbViewSelected.FileList = ((System.Collections.Generic.List<string>)(resources.GetObject("thumbViewSelected.FileList")));
			this.thumbViewSelected.FolderName = "C:\\Program Files (x86)\\Microsoft Visual Studio\\2017\\Professional\\Common7\\IDE";
			this.thumbViewSelected.GridLines = true;
			this.thumbViewSelected.HideSelection = false;
			this.thumbViewSelected.Name = "thumbViewSelected";
			this.thumbViewSelected.ThumbBorderColor = System.Drawing.Color.Wheat;
			this.thumbViewSelected.ThumbNailSize = 95;
			this.thumbViewSelected.UseCompatibleStateImageBehavior = false;
			this.thumbViewSelected.DragDrop += new System.Windows.Forms.DragEventHandler(this.thumbnailSelected_DragDrop);
			this.thumbViewSelected.DragEnter += new System.Windows.Forms.DragEventHandler(this.thumbnailSelected_DragEnter);
			this.thumbViewSelected.MouseMove += new System.Windows.Forms.MouseEventHandler(this.thumbnail_MouseMove);
			// 
			// splitterMain
			// 
			resources.ApplyResources(this.splitterMain, "splitterMain");
			this.splitterMain.Name = "splitterMain";
			this.splitterMain.TabStop = false;
			this.splitterMain.Move += new System.EventHandler(this.splitterMain_Move);
			// 
			// tabControlAllFolder
			// 
			this.tabControlAllFolder.Controls.Add(this.TabAllFolder);
			resources.ApplyResources(this.tabControlAllFolder, "tabControlAllFolder");
			this.tabControlAllFolder.Name = "tabControlAllFolder";
			this.tabControlAllFolder.SelectedIndex = 0;
			this.tabControlAllFolder.SizeChanged += new System.EventHandler(this.tabControlAllFolder_SizeChanged);
			// 
			// TabAllFolder
			// 
			this.TabAllFolder.BackColor = System.Drawing.SystemColors.Window;
			this.TabAllFolder.Controls.Add(this.labelSize);
			this.TabAllFolder.Controls.Add(this.radioList);
			this.TabAllFolder.Controls.Add(this.radioThumbnail);
			this.TabAllFolder.Controls.Add(this.trackBarThumbnailSize);
			this.TabAllFolder.Controls.Add(this.panelAllFolder);
			resources.ApplyResources(this.TabAllFolder, "TabAllFolder");
			this.TabAllFolder.Name = "TabAllFolder";
			// 
			// labelSize
			// 
			resources.ApplyResources(this.labelSize, "labelSize");
			this.labelSize.Name = "labelSize";
			// 
			// radioList
			// 
			resources.ApplyResources(this.radioList, "radioList");
			this.radioList.Name = "radioList";
			this.radioList.UseVisualStyleBackColor = true;
			this.radioList.CheckedChanged += new System.EventHandler(this.radioView_CheckedChanged);
			// 
			// radioThumbnail
			// 
			this.radioThumbnail.Checked = true;
			resources.ApplyResources(this.radioThumbnail, "radioThumbnail");
			this.radioThumbnail.Name = "radioThumbnail";
			this.radioThumbnail.TabStop = true;
			this.radioThumbnail.UseVisualStyleBackColor = true;
			this.radioThumbnail.CheckedChanged += new System.EventHandler(this.radioView_CheckedChanged);
			// 
			// trackBarThumbnailSize
			// 
			resources.ApplyResources(this.trackBarThumbnailSize, "trackBarThumbnailSize");
			this.trackBarThumbnailSize.Maximum = 256;
			this.trackBarThumbnailSize.Minimum = 32;
			this.trackBarThumbnailSize.Name = "trackBarThumbnailSize";
			this.trackBarThumbnailSize.TickFrequency = 16;
			this.trackBarThumbnailSize.Value = 64;
			this.trackBarThumbnailSize.Scroll += new System.EventHandler(this.trackBarThumbnailSize_Scroll);
			this.trackBarThumbnailSize.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBarThumbnailSize_MouseUp);
			// 
			// panelAllFolder
			// 
			resources.ApplyResources(this.panelAllFolder, "panelAllFolder");
			this.panelAllFolder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelAllFolder.Controls.Add(this.thumbViewAll);
			this.panelAllFolder.Controls.Add(this.splitterAllFolder);
			this.panelAllFolder.Controls.Add(this.treeViewAllFolder);
			this.panelAllFolder.Name = "panelAllFolder";
			// 
			// thumbViewAll
			// 
			this.thumbViewAll.AllowDrop = true;
			resources.ApplyResources(this.thumbViewAll, "thumbViewAll");
			this.thumbViewAll.FileList = ((System.Collections.Generic.List<string>)(resources.GetObject("thumbViewAll.FileList")));
			this.thumbViewAll.FolderName = "C:\\Program Files (x86)\\Microsoft Visual Studio\\2017\\Professional\\Common7\\IDE";
			this.thumbViewAll.GridLines = true;
			this.thumbViewAll.HideSelection = false;
			this.thumbViewAll.Name = "thumbViewAll";
			this.thumbViewAll.ThumbBorderColor = System.Drawing.Color.Wheat;
			this.thumbViewAll.ThumbNailSize = 95;
			this.thumbViewAll.UseCompatibleStateImageBehavior = false;
			this.thumbViewAll.DragDrop += new System.Windows.Forms.DragEventHandler(this.thumbnailAll_DragDrop);
			this.thumbViewAll.DragEnter += new System.Windows.Forms.DragEventHandler(this.thumbnailAll_DragEnter);
			this.thumbViewAll.MouseMove += new System.Windows.Forms.MouseEventHandler(this.thumbnailAll_MouseMove);
			// 
			// splitterAllFolder
			// 
			this.splitterAllFolder.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.splitterAllFolder, "splitterAllFolder");
			this.splitterAllFolder.Name = "splitterAllFolder";
			this.splitterAllFolder.TabStop = false;
			// 
			// treeViewAllFolder
			// 
			this.treeViewAllFolder.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.treeViewAllFolder, "treeViewAllFolder");
			this.treeViewAllFolder.Name = "treeViewAllFolder";
			this.treeViewAllFolder.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewAllFolder_BeforeExpand);
			this.treeViewAllFolder.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewAllFolder_AfterSelect);
			// 
			// tabPage1
			// 
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Name = "tabPage1";
			// 
			// timerInitTreeView
			// 
			this.timerInitTreeView.Tick += new System.EventHandler(this.timerInitTreeView_Tick);
			// 
			// FormFileSelecter
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.panelMain);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.MinimizeBox = false;
			this.Name = "FormFileSelecter";
			this.Load += new System.EventHandler(this.FormFileSelecter_Load);
			this.SizeChanged += new System.EventHandler(this.FormFileSelecter_SizeChanged);
			this.panelMain.ResumeLayout(false);
			this.tabControlSelected.ResumeLayout(false);
			this.tabPageSelected.ResumeLayout(false);
			this.panelSelected.ResumeLayout(false);
			this.tabControlAllFolder.ResumeLayout(false);
			this.TabAllFolder.ResumeLayout(false);
			this.TabAllFolder.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarThumbnailSize)).EndInit();
			this.panelAllFolder.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		//
		private void SelectDefaultNode()
		{
			// nodeの読み込みが終わったらtreeviewからフォルダを選択
			this.treeViewAllFolder.Select();
			// Runs once from timerInitTreeView_Tick; while it works _isSelectDefaultNode is false,
			// so BeforeExpand and AfterSelect do not rebuild nodes or load thumbnails for each
			// step of the walk.
			this.treeViewAllFolder.Focus();

			//
			if( Directory.Exists(this._defaultExpandPath) == true )
			{
				// "マイ コンピュータ"を選択
				foreach (TreeNode root in this.treeViewAllFolder.Nodes)
				{
					// Root nodes are matched by their text, case-insensitively, against the
					// localized My Computer name.
					if(string.Compare(root.Text, MessageResource.MyComputer, true) == 0)
					{
						this.TreeNodeExpand(root);
						this.treeViewAllFolder.SelectedNode = root;
						break;
					}
				}

				// マルチパス対応のため、パスで展開
				char[] split = {'\\', '/'};
				// Trailing empty parts are dropped, so "C:\Data\" becomes {"C:", "Data"} and not
				// {"C:", "Data", ""}. A path from the root ("/home") starts at the root's node.
				string[] directories = this._defaultExpandPath.Split(split);
				List<string> dirList = new List<string>();
				dirList.AddRange(directories);
				// A path that starts with a separator gives an empty first part, so that part is
				// replaced with the path's root before matching.
				if (dirList[0] == "")
				{
					dirList[0] = Path.GetPathRoot(this._defaultExpandPath);
				}
				// Drops empty trailing parts: "C:\Data\" splits into {"C:", "Data", ""} and leaves
				// {"C:", "Data"}.
				while( dirList.Count > 0 && dirList[dirList.Count-1]=="")
				{
					dirList.RemoveAt(dirList.Count-1);
				}
				directories = dirList.ToArray();
				// Nothing is left to walk, so the method returns here without reaching the last
				// line and _isSelectDefaultNode stays false.
				if(directories.Length == 0)
				{
					return;
				}
				treeViewAllFolder.Focus();

				// 保存していた最終パスで展開
				for (int i = 0; i < directories.Length; i++)
				{
					string directory = directories[i];
					// For "C:\Data\Images" the walk starts at My Computer, whose drive children
					// have text "C:", then looks for "Data" and "Images" among the children of
					// each newly selected node; a part that matches nothing is skipped and the
					// next part is sought under the same node.
					foreach (TreeNode node in this.treeViewAllFolder.SelectedNode.Nodes)
					{
						if( string.Compare(node.Text, directory, true) == 0)
						{
							if( i == directories.Length-1)
							{
								// Set before the final selection so that the AfterSelect it raises
								// loads thumbnails for the target folder.
								this._isSelectDefaultNode = true;
							}

							this.TreeNodeExpand(node);
							this.treeViewAllFolder.SelectedNode = node;
							break;
						}
					}
				}
			}
			else
			{
				// "マイ コンピュータ"を選択
				foreach (TreeNode root in treeViewAllFolder.Nodes)
				{
					if(string.Compare(root.Text, MessageResource.MyComputer, true) == 0)
					{
						this.TreeNodeExpand(root);
						this.treeViewAllFolder.SelectedNode = root;
						break;
					}
				}
			}
			// From here on, tree expansion and selection behave normally for user actions.
			this._isSelectDefaultNode = true;
		}

		//
		private ArrayList GetAllNodes(TreeNodeCollection nodes)
		{
			ArrayList nodeList = new ArrayList(); 
			foreach (TreeNode node in nodes)
			{
				nodeList.Add(node);
				if (node.GetNodeCount(false) > 0)
					nodeList.AddRange( GetAllNodes(node.Nodes) );
			}
			return nodeList;
		}

		#region 設定管理関連
		/// <summary>
		/// Called from the constructor before InitFolderTree; the widths are stored unscaled and
		/// multiplied by the display scale here.
		/// </summary>
		public void LoadParameter()
		{
			// ツリーの横幅の設定
			int treeWidth = _profile.GetValue("Form", "TreeViewWidth", 200);
				this.treeViewAllFolder.Width = ApplicationScale.ScaleControlSize(treeWidth);
			// ファイル選択の横幅の設定
			int fileWidth = _profile.GetValue("Form", "AllFolderWidth", 500);	
				this.tabControlAllFolder.Width = ApplicationScale.ScaleControlSize(fileWidth);
			// ビューの切り替え設定
			if(_profile.GetValue("Form", "ThumbnailMode", true))
			{
				this.radioThumbnail.Checked = true;
				this.radioList.Checked = false;
			}
			else
			{
				this.radioThumbnail.Checked = false;
				this.radioList.Checked = true;
			}

			// 最後に選択したフォルダ
			string folder = this._profile.GetValue("FileSelector", "SelectedFolderPath", string.Empty);
				// With no saved folder, the Sample folder is tried first (beside the executable,
				// or at a fixed path when WinROOFisCloud is set), and the Recent special folder is
				// used if it does not exist.
				if( folder == string.Empty)
				{
					if (ApplicationInfo.WinROOFisCloud == false)
					{
						folder = Path.Combine(Application.StartupPath, "Sample");
					}
					else
					{
						folder = "C:\\Welvania Corporation\\e-Tiling\\Sample";
					}
					if( Directory.Exists(folder) == true)
					{
						this._defaultExpandPath = folder;
					}
					else
					{
						// 最近使ったファイルのパスを適用
						this._defaultExpandPath = Environment.GetFolderPath(Environment.SpecialFolder.Recent);
					}
				}
				else
				{
					this._defaultExpandPath = folder;
				}
		}
		/// <summary>
		/// Called from Dispose; writes the window bounds, pane widths, view mode and
		/// _defaultExpandPath back to the profile.
		/// </summary>
		public void SaveParameter()
		{
			// ウィンドウ位置を保存
			FormBoundsSetting setting = new FormBoundsSetting();
			setting.SetValueBy(this);
			setting.WriteProfile(this._profile);

			// ツリーの横幅を保存
			this._profile.SetValue("Form", "TreeViewWidth", this.treeViewAllFolder.Width);
			// ファイル選択の横幅を保存
			this._profile.SetValue("Form", "AllFolderWidth", this.tabControlAllFolder.Width);

			// ビューの切り替え設定を保存
			this._profile.SetValue("Form", "ThumbnailMode", this.radioThumbnail.Checked);

			// 最後に選択したフォルダを保存
			this._profile.SetValue("FileSelector", "SelectedFolderPath", this._defaultExpandPath);
		}
		#endregion 設定管理関連

		// フォルダツリーの初期化
		private void InitFolderTree()
		{
			// Builds the top-level roots: My Computer, My Documents, Desktop and, when present,
			// the network entry whose remote name matches the string below.
			this.treeViewAllFolder.ImageList = this.imageList1;
			
			string[] drives = Environment.GetLogicalDrives();

			// マイコンピュータ 
			TreeNode tn = new TreeNode(MessageResource.MyComputer);
			this.treeViewAllFolder.Nodes.Add(tn);
			// Each root gets a placeholder child so the tree draws an expand sign before its real
			// children are loaded.
			tn.Nodes.Add("dummy");
			tn.ImageIndex = 4;
			tn.SelectedImageIndex = 4;
			// An empty Tag marks My Computer; treeViewAllFolder_AfterSelect returns early for it,
			// so no thumbnails are loaded for it.
			tn.Tag = string.Empty;
			MyComputerExpand(tn);

			// マイ ドキュメント
			tn = new TreeNode(MessageResource.MyDocuments);
			this.treeViewAllFolder.Nodes.Add(tn);
			tn.Nodes.Add("dummy");
			tn.ImageIndex = 7;
			tn.SelectedImageIndex = 7;
			tn.Tag = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

			// デスクトップ
			tn = new TreeNode(MessageResource.Desktop);
			this.treeViewAllFolder.Nodes.Add(tn);
			tn.Nodes.Add("dummy");
			tn.ImageIndex = 6;
			tn.SelectedImageIndex = 6;
			tn.Tag = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

			// ネットワーク
			Mpr.NETRESOURCE[] resources = Mpr.EnumTopLevelResource();
			// Only the top-level provider with that exact remote name is added; other providers
			// are ignored.
			foreach (Mpr.NETRESOURCE resource in resources)
			{
				if (resource.lpRemoteName == "Microsoft Windows Network")
				{
					tn = new TreeNode(resource.lpRemoteName);
					this.treeViewAllFolder.Nodes.Add(tn);
                    tn.Nodes.Add("dummy");
					tn.ImageIndex = FormFileSelecter.TreeImageIndex_Network;
                    tn.SelectedImageIndex = FormFileSelecter.TreeImageIndex_Network;
					// Storing the NETRESOURCE itself in Tag is what routes this node to
					// NetworkExpand in TreeNodeExpand.
					tn.Tag = resource;
				}
			}
		}

		// マイ コンピュータ
		private void MyComputerExpand(TreeNode root)
		{
			// Adds one child per logical drive under root; it does not clear root, so
			// TreeNodeExpand does that first.
			string[] drives = Environment.GetLogicalDrives();

			foreach (string drive in drives)
			{
				TreeNode tn = new TreeNode();
				// "C:\" becomes text "C:" with Tag "C:\"; SelectDefaultNode relies on this text
				// when it matches the first part of a saved path.
				tn.Text		= drive.Substring(0, drive.Length - 1);
				tn.Tag		= drive;

				// フロッピーディスク
				if(drive == "A:\\")
				{
					// "A:\" gets image 0 without a WMI query.
					tn.ImageIndex = 0;
					tn.SelectedImageIndex = 0;
				}
				else if (!drive.EndsWith(@"\"))
				{
					// A mount point where there are no drive letters (Mono on Linux), and no WMI to ask.
					tn.Text = drive;
					// A drive string without a trailing backslash, such as "/mnt/data", keeps its
					// full text as the node label.
					tn.ImageIndex = 1;
					tn.SelectedImageIndex = 1;
				}
				else
				{
                    // Queries the WMI Win32_LogicalDisk entry whose DeviceID is the drive without
                    // its backslash, for example "C:".
                    System.Management.ManagementObject disk = new System.Management.ManagementObject("Win32_LogicalDisk.DeviceID=\"" + drive.Substring(0, drive.LastIndexOf(@"\")) + "\"");
					disk.Get();

					// The WMI DriveType value only picks the node image; any value other than the
					// four listed falls back to image 1.
					switch((string)disk["DriveType"].ToString())
					{
						case "2":
                            tn.ImageIndex = 0;
                            tn.SelectedImageIndex = 0;
                            break;
						case "3":
                            tn.ImageIndex = 1;
                            tn.SelectedImageIndex = 1;
                            break;
						case "4":
                            tn.ImageIndex = 11;
                            tn.SelectedImageIndex = 11;
                            break;
						case "5":
                            tn.ImageIndex = 12;
                            tn.SelectedImageIndex = 12;
                            break;
						default:
                            tn.ImageIndex = 1;
                            tn.SelectedImageIndex = 1;
                            break;
					}
				}
				root.Nodes.Add(tn);
				// Every drive gets a placeholder whether or not it has folders, so empty or
				// unreadable drives still show an expand sign.
				tn.Nodes.Add("dummy");
			}
		}

		// マイ ドキュメント
		private void MyDocumentsExpand(TreeNode root)
		{
			// マイ ドキュメント
			string myDocument = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

			// Only the first level under the Personal folder is listed; deeper levels load through
			// TreeNodeExpand with each subfolder's Tag path.
			root.Nodes.Clear();

			try
			{
				foreach (string childDir in Directory.GetDirectories(myDocument))
				{
					TreeNode tn = new TreeNode();
					tn.Text		= childDir.Substring(childDir.LastIndexOfAny(new[] { '\\', '/' }) + 1);
					tn.Tag		= childDir;

					this.SetFolderTreeIcon(tn, (string)tn.Tag);

					root.Nodes.Add(tn);
					tn.Nodes.Add("dummy");
				}
			}
			catch (Exception)
			{
			}
		}

		// デスクトップ
		private void DesktopExpand(TreeNode root)
		{
			// デスクトップ
			string desktop	= Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

			// Same pattern as MyDocumentsExpand; any exception stops the loop and keeps the nodes
			// added so far.
			try
			{
				foreach (string childDir in Directory.GetDirectories(desktop))
				{
					TreeNode tn = new TreeNode();
					tn.Text		= childDir.Substring(childDir.LastIndexOfAny(new[] { '\\', '/' }) + 1);
					tn.Tag		= childDir;

					this.SetFolderTreeIcon(tn, (string)tn.Tag);

					root.Nodes.Add(tn);
					tn.Nodes.Add("dummy");
				}
			}
			catch (Exception)
			{
			}
		}

		// ネットワーク
		private void NetworkExpand(TreeNode _parent)
		{
			// A container resource (a domain or server) is expanded through Mpr.EnumChildResource;
			// any other resource is treated as a folder path, so a share such as "\\srv\pics"
			// lists its subdirectories.
			try
			{
				Mpr.NETRESOURCE resource = (Mpr.NETRESOURCE)_parent.Tag;
				if ((resource.dwUsage & Mpr.RESOURCE_USAGE.RESOURCEUSAGE_CONTAINER) != 0)
				{
					Mpr.NETRESOURCE[] resources = Mpr.EnumChildResource(resource);
					MakeNodeTree(resources, _parent.Nodes);
				}
				else
				{
					string remoteName = resource.lpRemoteName;
					if (Directory.Exists(remoteName))
					{
						MakeNodeTree(Directory.GetDirectories(remoteName), _parent.Nodes);
					}
				}
			}
			catch( Exception ex)
			{
				// Failures are only written to the console, and the node is left with whatever
				// children were added.
				Console.WriteLine(ex);
			}
		}

		// ノードツリーを作る
		// ネットワーク
		private void MakeNodeTree(Mpr.NETRESOURCE[] _resources, TreeNodeCollection _nodes)
		{
			// Printer resources are skipped; every other resource gets a placeholder child and
			// keeps its NETRESOURCE in Tag, so it expands through NetworkExpand too.
			foreach (Mpr.NETRESOURCE resource in _resources)
			{
				if (resource.dwType != Mpr.RESOURCE_TYPE.RESOURCETYPE_PRINT)
				{
					// The label is the last segment of the remote name, for example "pics" for
					// "\\srv\pics".
					TreeNode tn = new TreeNode(this.GetNetworkName(resource.lpRemoteName));
					tn.Tag = resource;
					tn.Nodes.Add("dummy");

					switch (resource.dwDisplayType)
					{
						case Mpr.RESOURCE_DISPLAYTYPE.RESOURCEDISPLAYTYPE_DOMAIN:
							tn.ImageIndex = FormFileSelecter.TreeImageIndex_Domain;
                            tn.SelectedImageIndex = FormFileSelecter.TreeImageIndex_Domain;
							break;
						case Mpr.RESOURCE_DISPLAYTYPE.RESOURCEDISPLAYTYPE_SERVER:
							tn.ImageIndex = FormFileSelecter.TreeImageIndex_Server;
                            tn.SelectedImageIndex = FormFileSelecter.TreeImageIndex_Server;
							break;
						case Mpr.RESOURCE_DISPLAYTYPE.RESOURCEDISPLAYTYPE_SHARE:
							tn.ImageIndex = FormFileSelecter.TreeImageIndex_SharedFolder;
                            tn.SelectedImageIndex = FormFileSelecter.TreeImageIndex_SharedFolder;
							break;
						default:
							break;
					}
					_nodes.Add(tn);
				}
			}
		}

		// ネットワークで共有しているフォルダからネットワーク名を取り出す
		private string GetNetworkName(string _remoteName)
		{
			// Splits on the platform separator; a name containing no separator comes back whole.
			string[] splittedPath = _remoteName.Split(Path.DirectorySeparatorChar);
			return splittedPath[splittedPath.Length - 1];
		}

		// ローカル
		private void MakeNodeTree(string[] _directories, TreeNodeCollection _nodes)
		{
			// Paths that do not exist as directories are skipped; the rest get the usual folder
			// images, 2 normally and 3 when selected.
			foreach (string directory in _directories)
			{
				if (Directory.Exists(directory))
				{
					TreeNode tn = new TreeNode(new DirectoryInfo(directory).Name);
					tn.Tag = directory;
					tn.Nodes.Add("dummy");
					tn.ImageIndex = 2;
					tn.SelectedImageIndex = 3;
					_nodes.Add(tn);
				}
			}
		}

		// 特殊フォルダにフォルダツリーのアイコンを設定
		private void SetFolderTreeIcon(TreeNode tn, string folderPath)
		{
			// デスクトップ
			if(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) == folderPath)
			{
				// Only exact string matches with the special folder paths get the special images;
				// any other path gets the plain folder pair 2 and 3.
				tn.ImageIndex = 6;
				tn.SelectedImageIndex = 6;
			}
			// マイドキュメント
			else if(Environment.GetFolderPath(Environment.SpecialFolder.Personal) == folderPath)
			{
				tn.ImageIndex = 7;
				tn.SelectedImageIndex = 7;
			}
			// マイピクチャ
			else if(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) == folderPath)
			{
				tn.ImageIndex = 8;
				tn.SelectedImageIndex = 8;
			}
			// マイミュージック
			else if(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic) == folderPath)
			{
				tn.ImageIndex = 9;
				tn.SelectedImageIndex = 9;
			}
			else
			{
				tn.ImageIndex = 2;
				tn.SelectedImageIndex = 3;
			}
		}

		//
		public bool ThumbnailCallback()
		{
			return false;	// サムネイル取得を中止したい場合は true
		}

		/// <summary>
		/// Runs after the dialog closes, so DialogResult is final here.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			// When the dialog is cancelled, all file data loaded through the manager is dropped.
			if(this.DialogResult != DialogResult.OK)
			{
				ZrpFileDataManager.ClearFileData();
				return;
			}

			// On OK, loaded file data is kept only for paths that appear in _fileList and released
			// for every other path.
			foreach (string file in ZrpFileDataManager.Files)
			{
				if( this._fileList.IndexOf(file) < 0)
				{
					ZrpFileDataManager.ReleaseFileData(file);
				}
			}
		}

        /// <summary>
        /// Restores the saved window bounds, falling back to the 800x600 size, scaled and placed at
        /// (100, 100), when nothing usable was saved.
        /// </summary>
        private void SetFormBouds()
        {
            //  保存された位置情報がなかった場合は、適当に真ん中らへんに配置
            Size defaultRawSize = new Size(800, 600);
            Size defaultSize = ApplicationScale.ScaleControlSize(defaultRawSize);
            defaultSize = ApplicationScale.AdjustNonClientSize(defaultSize);
            Rectangle defaultBounds = new Rectangle(100, 100, defaultSize.Width, defaultSize.Height);

            FormBoundsSetting window = new FormBoundsSetting();
            window.ReadProfile(this._profile);

            //  最大化だった場合は、最大化オンリーで
            if (window.WindowState == FormWindowState.Maximized )
            {
                // A maximized window is placed on the screen that holds the saved window's centre,
                // filling its working area.
                Screen screenInfo = Screen.FromPoint(window.Center);
                if (screenInfo != null)
                {
                    this.Bounds = screenInfo.WorkingArea;
                    this.WindowState = FormWindowState.Maximized;
                    return;
                }
            }
            //  最大化以外なら、位置情報を調べて表示可能なスクリーン上に表示させる
            else if (window.IsDefault == false)
            {
                // Saved bounds are kept only if WindowPositioning reports that they are not off
                // screen; otherwise the default bounds below apply.
                this.Bounds = new Rectangle(window.Location, window.Size);
                if (WindowPositioning.OutOfScreen(this) == false)
                {
                    return;
                }
            }

            //  どこにも表示できそうになかった場合は、適当に配置
            WindowPositioning.SetBoundsOnOwerScreen(this, defaultBounds);
        }

        /// <summary>
        /// Clears the manager's file data before any selection begins, so OnClosed only handles
        /// data loaded during this session.
        /// </summary>
        private void FormFileSelecter_Load(object sender, EventArgs e) 
		{
			// 選択済みリストのクリア
			ZrpFileDataManager.ClearFileData();

			if (this._profile != null)
			{
				this.SetFormBouds();
			}

            // The tree walk is put off to the timer tick so that it runs after Load returns, on
            // the UI thread.
            this.timerInitTreeView.Start();


            // 最小サイズの設定
            Size minSize = this.MinimumSize;
			minSize = ApplicationScale.ScaleControlSize(minSize);
			this.MinimumSize = minSize;

			// The file pane keeps at least 300 scaled pixels and may grow only to the panel width
			// minus 300, leaving room for the selected-files pane; a height of 0 leaves height
			// unlimited.
			minSize = new Size(300, 0);
			minSize = ApplicationScale.ScaleControlSize(minSize);
			this.tabControlAllFolder.MinimumSize = minSize;
			// Both maximum widths are computed again in the two SizeChanged handlers at the end of
			// the class.
			this.tabControlAllFolder.MaximumSize = new Size(this.panelMain.Width-minSize.Width, 0);

			minSize = new Size(100, 0);
			minSize = ApplicationScale.ScaleControlSize(minSize);
			this.treeViewAllFolder.MinimumSize = minSize;
			this.treeViewAllFolder.MaximumSize = new Size(this.tabControlAllFolder.Width-minSize.Width, 0);
		}

		/// <summary>
		/// Every user expand rebuilds the node's children from disk, so the listing reflects the
		/// folder as it is when opened.
		/// </summary>
		private void treeViewAllFolder_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			// 起動時の展開処理をスキップ
			if(this._isSelectDefaultNode == false)
			{
				return;
			}

			// Expansions made during SelectDefaultNode call TreeNodeExpand themselves, which is
			// why the flag check above skips them here.
			TreeNode node = e.Node;
			this.TreeNodeExpand(node);
		}

		// ノードを展開
		private void TreeNodeExpand(TreeNode selectedNode)
		{
			// 子ノードをイッタン削除
			selectedNode.Nodes.Clear();

			// マイ コンピュータ
			if (selectedNode.FullPath == MessageResource.MyComputer)
			{
				// The root nodes are recognized by FullPath, which for a root equals its text;
				// each one has its own expand routine.
				this.MyComputerExpand(selectedNode);
				return;
			}

			// マイ ドキュメント
			if (selectedNode.FullPath == MessageResource.MyDocuments)
			{
				this.MyDocumentsExpand(selectedNode);
				return;
			}

			// デスクトップ
			if (selectedNode.FullPath == MessageResource.Desktop)
			{
				this.DesktopExpand(selectedNode);
				return;
			}

			// ネットワーク
			if(selectedNode.Tag is Mpr.NETRESOURCE)
			{
				this.NetworkExpand(selectedNode);
				return;
			}

			// Any other node holds a folder path in Tag; a trailing backslash is added when
			// missing, so "C:\Data" becomes "C:\Data\".
			string path = selectedNode.Tag.ToString();
			if (path.Substring(path.Length - 1) != Path.DirectorySeparatorChar.ToString() )
			{
				path += @"\";
			}
			DirectoryInfo di = new DirectoryInfo(path);

			// CD-ROMとか、フロッピーなどの場合でドライブがないと例外が返る
			if (di.Exists)
			{
				DirectoryInfo[] children;
				try
				{
					// A folder the user may not read expands to no children rather than failing.
					children = di.GetDirectories();
				}
				catch (UnauthorizedAccessException)
				{
					children = new DirectoryInfo[0];
				}
				foreach (DirectoryInfo diChild in children)
				{
					try
					{
						// システム ファイルを非表示
						if(diChild.Name == "System Volume Information")
						{
							continue;
						}

						// Each child is added before its own subfolders are probed, so a child
						// whose probe throws still appears, just without an expand sign.
						TreeNode tn	= new TreeNode();
						tn.Text		= diChild.Name.Substring(diChild.Name.LastIndexOf(@"\") + 1);
						tn.Tag      = diChild.FullName;
							tn.ImageIndex			= 2;
							tn.SelectedImageIndex	= 3;
							// サブディレクトリがあったらダミーノードを生成 = “＋の表示”
							selectedNode.Nodes.Add(tn);
							// The placeholder is added only when the child has subfolders, so leaf
							// folders show no expand sign.
							if (diChild.GetDirectories().Length != 0) tn.Nodes.Add("dummy");
					}
					// サブフォルダにアクセス権限が無くて取得に失敗しても気にしない
					catch(Exception)
					{
					}
				}
			}
			else
			{
				// A path that no longer exists, such as a drive with no media, produces a warning
				// naming its root.
				ETMessageBox.Show(string.Format(MessageResource.InsertDisk, di.Root.Name), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		// メインフォルダだけ表示させるバージョン
		private void treeViewAllFolder_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// The old thumbnails are cleared before any early return, so a root or an ignored node
			// shows an empty view.
			this.thumbViewAll.Clear();
			TreeNode node = e.Node;
			// Expanding here raises BeforeExpand, which fills the children when
			// _isSelectDefaultNode is true.
			node.Expand();

			// フォルダツリーで選択しているフォルダ
			this._lastSelectedPath = node.Tag.ToString();

			// タグが未設定、マイコンピュータの場合
			if ( node.Tag.ToString() == string.Empty)
			{
				return;
			}

			// 'this.SelectDefaultNode()'が動いている間はサムネイルを出力しない
			if (this._isSelectDefaultNode == false)
			{
				return;
			}

			// フロッピーの場合は処理を行わない
			if( e.Node.Text != @"A:\")
			{
				this.UpdateThumbnail();
			}
		}

		private void UpdateThumbnailThread()
		{
			this.Invoke(new UpdataThumbnailDelegate(this.UpdateThumbnailDelegateMain));
		}

		private void UpdateThumbnailDelegateMain()
		{
			string folder = treeViewAllFolder.SelectedNode.Tag.ToString();
			this.thumbViewAll.FolderName = folder;
		}

		/// <summary>
		/// Works out the folder to show: a string Tag is used as is, a share resource gives its
		/// remote name, and anything else leaves an empty string.
		/// </summary>
		private void UpdateThumbnail()
		{
			string folder = "";
			TreeNode selectNode = this.treeViewAllFolder.SelectedNode;
			if (selectNode != null)
			{
				if (selectNode.Tag is string)
				{
					folder = (string)this.treeViewAllFolder.SelectedNode.Tag;
				}
				else if (selectNode.Tag is Mpr.NETRESOURCE)
				{
					Mpr.NETRESOURCE resources = (Mpr.NETRESOURCE)selectNode.Tag;
					if (resources.dwDisplayType == Mpr.RESOURCE_DISPLAYTYPE.RESOURCEDISPLAYTYPE_SHARE)
					{
						folder = resources.lpRemoteName;
					}
				}
			}
			// The folder is handed to thumbViewAll through its FolderName property.
			this.thumbViewAll.FolderName = folder;
		}

		// サムネイルサイズの変更
		private void trackBarThumbnailSize_Scroll(object sender, System.EventArgs e)
		{
			// サムネイルサイズが変更するごとにサムネイル再描画処理するのはかっこ悪いから、判定で処理しない
		}

		// サムネイル表示サイズが変更する場合にサムネイルを再描画
		private void trackBarThumbnailSize_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The new size is applied only when the mouse is released, then both views are redrawn
			// at that size.
			thumbViewAll.ThumbNailSize = this.trackBarThumbnailSize.Value;
			thumbViewSelected.ThumbNailSize = this.trackBarThumbnailSize.Value;
			thumbViewAll.UpdateThumbnail();
			thumbViewSelected.UpdateThumbnail();
		}

		// ボタンの位置を調整
		private void splitterMain_Move(object sender, System.EventArgs e)
		{
            // splitter
			int splitterX = this.splitterMain.Location.X + (this.splitterMain.Width/2);
            // Selected
			int temp = this.buttonAddSelected.Location.Y;
			// Keeps each button's Y and centres both button columns on the splitter: with the
			// splitter at X 500 and width 4, the centre is 502, and a 40-pixel button gets X 482.
			int temp2 = this.buttonAddAll.Location.Y;
			int temp3 = this.buttonDeleteSelected.Location.Y;
			int temp4 = this.buttonDeleteAll.Location.Y;
			int offset = splitterX - (this.buttonAddSelected.Width/2);
            this.buttonAddSelected.Location = new System.Drawing.Point(offset, temp);
			this.buttonAddAll.Location      = new System.Drawing.Point(offset, temp2);
			this.buttonDeleteSelected.Location = new System.Drawing.Point(offset, temp3);
			this.buttonDeleteAll.Location   = new System.Drawing.Point(offset, temp4);
            // Root
			temp = this.ultraButtonAddOne.Location.Y;
			temp2 = this.ultraButtonAddAll.Location.Y;
			temp3 = this.ultraButtonRemoveOne.Location.Y;
			temp4 = this.ultraButtonRemoveAll.Location.Y;
			int offset2 = splitterX - (this.ultraButtonAddOne.Width/2);
            this.ultraButtonAddOne.Location = new System.Drawing.Point(offset2, temp);
			this.ultraButtonAddAll.Location      = new System.Drawing.Point(offset2, temp2);
			this.ultraButtonRemoveOne.Location = new System.Drawing.Point(offset2, temp3);
			this.ultraButtonRemoveAll.Location   = new System.Drawing.Point(offset2, temp4);
		}

		// サムネイルリストにチェックをしたファイルを登録
		private void buttonAddSelected_Click(object sender, EventArgs e)
		{
			// Assumes that Items[i] and FileList[i] describe the same file in each view.
			int numberOfThumbnails = thumbViewAll.Items.Count;
			int selectedThumbCount = thumbViewSelected.Items.Count;
			List<string> selectedFileList = new List<string>();

			for (int index = 0; index < numberOfThumbnails; index++)
			{
				if (!thumbViewAll.Items[index].Selected)
				{
					continue;
				}

				// 選択済のファイルが含まれていない場合
				bool isFileSelected = false;
				for (int j = 0; j < selectedThumbCount; j++)
				{
					// Paths are compared with exact, case-sensitive string equality, so a file
					// already in the selected list is not added again.
					if (thumbViewSelected.FileList[j] == thumbViewAll.FileList[index])
					{
						isFileSelected = true;
						break;
					}
				}

				if (!isFileSelected)
				{
					selectedFileList.Add(thumbViewAll.FileList[index]);
				}
			}

			// Only files that are both selected in thumbViewAll and not yet in thumbViewSelected
			// are added, in a single call.
			this.thumbViewSelected.AddFileList(selectedFileList.ToArray());
		}

		// サムネイルリストにすべてファイルを登録
		private void buttonAddAll_Click(object sender, EventArgs e)
		{
			// Same as buttonAddSelected_Click but takes every item in thumbViewAll, selected or
			// not.
			int totalItems       = thumbViewAll.Items.Count;
			int numberOfselected = thumbViewSelected.Items.Count;
			List<string> selectedFileList = new List<string>();

			for (int index = 0; index < totalItems; index++)
			{
				// 選択済のファイルが含まれていない場合
				bool isFileSelected = false;
				for (int j = 0; j < numberOfselected; j++)
				{
					if (thumbViewSelected.FileList[j] == thumbViewAll.FileList[index])
					{
						isFileSelected = true;
						break;
					}
				}

				if (!isFileSelected)
				{
					selectedFileList.Add(thumbViewAll.FileList[index]);
				}
			}

			thumbViewSelected.AddFileList(selectedFileList.ToArray());
		}

		// 選択ファイルの登録削除
		private void buttonDeleteSelected_Click(object sender, EventArgs e)
		{
			// Also runs when thumbnails are dragged from the selected view and dropped on
			// thumbViewAll.
			this.thumbViewSelected.RemoveSelectedItem(); 
		}

		// 選択ファイルリストの全削除
		private void buttonDeleteAll_Click(object sender, EventArgs e)
		{
			// Both the "delete all" and "remove all" buttons are wired to this handler.
			this.thumbViewSelected.RemoveAll();
		}

		// OKボタン クリック
		private void buttonOK_Click(object sender, EventArgs e)
		{
			// buttonOK already carries DialogResult.OK; setting None keeps the dialog open when
			// nothing is chosen.
			if (this.thumbViewSelected.FileList.Count <= 0)
			{
				this.DialogResult = DialogResult.None;
				return;
			}

			// Thumbnail loading is paused during the checks; the finally block resumes it whenever
			// the dialog stays open.
			this.thumbViewAll.StopImageLoading();
			this.thumbViewSelected.StopImageLoading();

			try
			{
				// The product check runs first; if it refuses the file list, no size or space
				// check runs.
				if (ApplicationProductLevel.IsDisableSelectFile(this.thumbViewSelected.FileList))
				{
					ETMessageBox.Show(ApplicationProductLevel.DisableSelectFileMessage, TilingConfig.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
					this.DialogResult = DialogResult.None;
					return;
				}

				if (this.checkImageSize)
				{
					// Runs the size check through BackgroundWorkerET with a progress message; a
					// failure recorded with Failed is read from Result and ErrorMessage after
					// DoWork.
					using (var bgw = new BackgroundWorkerET()
					{
						ProgressDialogMessageText = "Checking image sizes"
					})
					{
						Action<object> action = args =>
						{
							// The first file's size becomes the target, and any later file with a
							// different size fails the whole check.
							Size targetSize = Size.Empty;
							for (int i = 0;  i < this.thumbViewSelected.FileList.Count; ++i)
							{
								Size size;
								try
								{
									size = TilingUtility.GetImageSize(this.thumbViewSelected.FileList[i]);
								}
								catch (Exception)
								{
									bgw.Failed(string.Format("{0}\n{1}", MessageResource.LoadImageFileFailed, this.thumbViewSelected.FileList[i]));
									return;
								}

								// A file that cannot be read stops the loop at once with a message
								// naming that file.
								if (targetSize.IsEmpty)
								{
									targetSize = size;
								}
								else if (size != targetSize)
								{
									bgw.Failed(MessageResource.SelectSameSize);
									return;
								}

								// Progress is reported as a percentage in integer arithmetic: with
								// 3 files it reads 33, 66 and 100.
								bgw.ReportProgress((i + 1) * 100 / this.thumbViewSelected.FileList.Count);
							}
						};

						bgw.DoWork(action, null, false);

						if (bgw.Result == BackgroundWorkerResults.Failuer)
						{
							ETMessageBox.Show(bgw.ErrorMessage, MessageResource.ImageSize);
							this.DialogResult = DialogResult.None;
							return;
						}
					}
				}

				// Only after every check passes are the last browsed folder and the chosen file
				// list stored.
				if (this.CheckFreeSpace())
				{
					this._defaultExpandPath = this._lastSelectedPath;
					this._fileList = this.thumbViewSelected.FileList;
				}
				else
				{
					ETMessageBox.Show(MessageResource.DiskSpace, MessageResource.DiskSpaceCaption);
					this.DialogResult = DialogResult.None;
					return;
				}
			}
			finally
			{
				// Any branch that set DialogResult to None resumes loading in both views,
				// including the empty-list case that returned before loading was paused.
				if (this.DialogResult == DialogResult.None)
				{
					// ダイアログを閉じない場合は画像の読み込みを再開
					thumbViewAll.RestartImageLoading();
					thumbViewSelected.RestartImageLoading();
				}
			}
		}

		/// <summary>
		/// Estimates the disk space the chosen files will need and compares it with the free space
		/// on the application data drive, after subtracting what the temporary folder already uses.
		/// </summary>
		private bool CheckFreeSpace()
		{
			using (var bgw = new BackgroundWorkerET() { ProgressDialogMessageText = "Checking disk scpace" })
			{
				bool spaceEnough = false;
				Action<object> action = args =>
				{
					// The estimate is the file's own size plus a multiple that depends on its
					// type: a 10 MB Jpeg counts as 10 + 200 = 210 MB, and a Tdr file as 26 times
					// its size.
					double requestedAmount = 0;
					for (int i = 0; i < this.thumbViewSelected.FileList.Count; i++)
					{
						string fileName = this.thumbViewSelected.FileList[i];
						double fileSize = TilingUtility.GetSize(fileName);
						double bytesPerFile = fileSize;
						FileTypes fileType = FileUtility.GetFileType(Path.GetExtension(fileName));

						// Vk types count twice their size, and Vk6 files add another 1.5 times:
						// 100 MB gives 100 + 100 + 150 = 350 MB.
						if (fileType.IsVk())
						{
							bytesPerFile += fileSize;
							if (Vk6FileData.IsVk6File(fileType))
							{
								bytesPerFile += fileSize * 1.5;
							}
						}
						else
						{
							// Types with no case of their own count as three times their size, the
							// same as Zrp and Zon.
							switch (fileType)
							{
								case FileTypes.Tdr:
									bytesPerFile += fileSize * 25.0;
									break;
								case FileTypes.Tdv:
									bytesPerFile += fileSize * 2.0;
									break;
								case FileTypes.Lext:
									bytesPerFile += fileSize * 2.0;
									break;
								case FileTypes.Ols:
									bytesPerFile += fileSize * 2.0;
									break;
								case FileTypes.Frn:
									bytesPerFile += fileSize * 8.0;
									break;
								case FileTypes.Zrp:
								case FileTypes.Zon:
									bytesPerFile += fileSize * 2.0;
									break;
								case FileTypes.Jpeg:
									bytesPerFile += fileSize * 20.0;
									break;
								default:
									bytesPerFile += fileSize * 2.0;
									break;
							}
						}
						requestedAmount += bytesPerFile;
						bgw.ReportProgress((i + 1) * 100 / this.thumbViewSelected.FileList.Count);
					}

					ulong freeBytesAvailableToCaller;
					ulong totalFreeBytesAvailableToCaller;
					ulong totalBytesAvailableToCaller;

					try
					{
						// The first two characters of the application data path, such as "C:",
						// name the drive whose free space is checked.
						Kernel32.GetDiskFreeSpaceEx(
							ApplicationSetting.AppDataFolder.Substring(0, 2),
							out freeBytesAvailableToCaller,
							out totalFreeBytesAvailableToCaller,
							out totalBytesAvailableToCaller);
					}
					catch
					{
						// If the call throws, free space counts as zero, so any positive estimate
						// fails the check.
						freeBytesAvailableToCaller = 0;
					}

					// Bytes already in the temporary folder are taken off the free space before
					// the comparison.
					double remainingAmount = (double)freeBytesAvailableToCaller - (double)TemporaryFolder.GetSize();

					// The comparison is strict, so free space equal to the estimate is not enough.
					spaceEnough = (remainingAmount > requestedAmount);
				};

				TimeMeasurer.Start("CheckFreeSpace");
				bgw.DoWork(action, null, false);
				TimeMeasurer.Stop("CheckFreeSpace");

				// spaceEnough is set only inside the action; if the action stops before its last
				// line, the method returns false.
				return spaceEnough;
			}
		}

		//
		private void timerInitTreeView_Tick(object sender, System.EventArgs e)
		{
			// The timer is stopped before the walk, so SelectDefaultNode runs only once.
			timerInitTreeView.Stop();
			this.SelectDefaultNode();	// これで、ツリーを検索して最終選択したフォルダを開く
		}

		// "thumbnailAll" から "thumbnailSelected" へのドラッグ
		private void thumbnailAll_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				DoDragDrop("thumbnailAll", DragDropEffects.All);
			}
		}

		// "thumbnailAll" から "thumbnailSelected" へのドラッグ
		private void thumbnailAll_MouseMove(object sender, MouseEventArgs e)
		{
			// Holding the left button while moving over thumbViewAll starts a drag whose data is
			// the marker string "thumbnailAll"; dropping it on thumbViewSelected adds the selected
			// items.
			if (e.Button == MouseButtons.Left)
			{
				DoDragDrop("thumbnailAll", DragDropEffects.All);
			}
		}

		private void thumbnailAll_DragEnter(object sender, DragEventArgs e)
		{
			// Any string payload is accepted on enter; the drop handler then checks the marker
			// text.
			if (e.Data.GetDataPresent(typeof(string)))
			{
				e.Effect = DragDropEffects.Move;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		private void thumbnailAll_DragDrop(object sender, DragEventArgs e)
		{
			// Only the marker from the selected view removes items; a drop of "thumbnailAll" onto
			// its own view does nothing.
			if (e.Data.GetDataPresent(typeof(string)) && (string)e.Data.GetData(typeof(string)) == "thumbnailSelected")
			{
				this.buttonDeleteSelected_Click(null, null);
			}
		}

		// "thumbnailSelected" から "thumbnailAll" へのドラッグ
		private void thumbnailSelected_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				DoDragDrop("thumbnailSelected", DragDropEffects.All);
			}
		}

		// "thumbnailSelected" から "thumbnailAll" へのドラッグ
		private void thumbnail_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// Dragging out of thumbViewSelected carries "thumbnailSelected", which
				// thumbnailAll_DragDrop turns into a removal.
				DoDragDrop("thumbnailSelected", DragDropEffects.All);
			}
		}

		private void thumbnailSelected_DragEnter(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(string)))
			{
				e.Effect = DragDropEffects.Move;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		private void thumbnailSelected_DragDrop(object sender, DragEventArgs e)
		{
			// Only the marker from thumbViewAll triggers an add; any other string dropped here is
			// ignored.
			if (e.Data.GetDataPresent(typeof(string)) && (string)e.Data.GetData(typeof(string)) == "thumbnailAll")
			{
				this.buttonAddSelected_Click(null, null);
			}
		}

		/// <summary>
		/// Keeps the file pane's maximum width at the panel width minus 300 scaled pixels as the
		/// form is resized.
		/// </summary>
		private void FormFileSelecter_SizeChanged(object sender, EventArgs e)
		{
			Size maxSize = new Size(300, 0);
			maxSize = ApplicationScale.ScaleControlSize(maxSize);
			this.tabControlAllFolder.MaximumSize = new Size(this.panelMain.Width - maxSize.Width, 0);
		}

		/// <summary>
		/// Keeps the tree at least 100 scaled pixels narrower than the file pane whenever the pane
		/// resizes.
		/// </summary>
		private void tabControlAllFolder_SizeChanged(object sender, EventArgs e)
		{
			Size maxSize = new Size(100, 0);
			maxSize = ApplicationScale.ScaleControlSize(maxSize);
			this.treeViewAllFolder.MaximumSize = new Size(this.tabControlAllFolder.Width - maxSize.Width, 0);
		}

		/// <summary>
		/// Both radio buttons share this handler, and both thumbnail views always switch together
		/// between large-icon and list view.
		/// </summary>
		private void radioView_CheckedChanged(object sender, System.EventArgs e)
		{
			// サムネイル表示切替
			if (this.radioThumbnail.Checked == true)
			{
				this.thumbViewAll.View = View.LargeIcon;
				this.thumbViewSelected.View = View.LargeIcon;
			}
			else
			{
				this.thumbViewAll.View = View.List;
				this.thumbViewSelected.View = View.List;
			}
		}
    }
}
