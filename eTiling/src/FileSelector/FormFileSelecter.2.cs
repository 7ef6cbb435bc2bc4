using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Management;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;

using Win32API;
using eTiling;
using eTiling.Resources;
using MiraTo;
using MiraTo.Profile;

namespace FileSelector
{
	/// <summary>
	/// FormFileSelecter の概要の説明です。
	/// </summary>
	public class FormFileSelecter : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Panel panelMain;
		private System.Windows.Forms.TabControl tabControlAllFolder;
		private System.Windows.Forms.TabPage TabAllFolder;
		private System.Windows.Forms.TrackBar trackBarThumbnailSize;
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
		private System.Windows.Forms.TrackBar trackBarSelected;
		private System.Windows.Forms.Timer timerInitTreeView;
		private System.Windows.Forms.RadioButton radioThumbnail;
		private System.ComponentModel.IContainer components;

		// ファイル名リスト
		private List<string> _fileList;

        /// <summary>
        /// Created empty in the constructor and handed out as-is by SrcFileList.
        /// </summary>
        private System.Collections.ArrayList _srcFileList;

		// 標準で選択されているパスの初期値
		private string _defaultExpandPath;

		// 前回選択したディレクトリのパス
		private string _lastSelectedPath;

		// ツリービューは初期化したらデフォルトノードを選択することが決まっているので
		// 最初のAfterSelect呼び出しをスルーするためのフラグ
		private bool _isSelectDefaultNode;

        private System.Windows.Forms.RadioButton radioList;
        private Infragistics.Win.Misc.UltraButton ultraButtonAddOne;
        private Infragistics.Win.Misc.UltraButton ultraButtonAddAll;
        private Infragistics.Win.Misc.UltraButton ultraButtonRemoveOne;
        private Infragistics.Win.Misc.UltraButton ultraButtonRemoveAll;
		/// <summary>
		/// Shows the images of the folder selected in the tree; its Items and FileList are the
		/// source for the add buttons and for drags out of this view.
		/// </summary>
		private ThumbnailView thumbViewAll;
		/// <summary>
		/// Holds the chosen files; its FileList is what buttonOK_Click validates and copies into
		/// _fileList.
		/// </summary>
		private ThumbnailView thumbViewSelected;
        private System.Windows.Forms.Label labelSize;

        // アプリケーションを実行している場所のパス
		private string _startUpPath = Application.StartupPath;

		private System.ComponentModel.BackgroundWorker _addImageWorker = new System.ComponentModel.BackgroundWorker();

		/// <summary>
		/// Positions in imageList1 used for network nodes; the server icon shares index 4 with the
		/// local computer node.
		/// </summary>
		private const int TreeImageIndex_Network = 14;
		private const int TreeImageIndex_Domain = 13;
		private const int TreeImageIndex_Server = 4;
		private const int TreeImageIndex_SharedFolder = 15;

		/// <summary>
		/// INI-backed settings store opened in the constructor; LoadParameter reads it and
		/// SaveParameter writes the same keys back.
		/// </summary>
		private MiraTo.Profile.Profile _profile;

		/// <summary>
		/// Order matters here: InitializeComponent must create the controls before LoadParameter
		/// sets their sizes and values, and _profile must exist before LoadParameter reads it.
		/// </summary>
		public FormFileSelecter()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// 設定ファイルの設定
			string fileName = Application.StartupPath + @"\ProfileFileSelector.ini";
			// The settings file sits in the executable's folder, so each installation keeps one
			// shared set of dialog settings.
			this._profile = new MiraTo.Profile.Ini( fileName );
			this.LoadParameter();

			// サムネイルのサイズ
			this.thumbViewAll.ThumbNailSize = 95;
			// Both views start at 95 pixels, whatever trackBarThumbnailSize holds, until the size
			// slider is released.
			this.thumbViewSelected.ThumbNailSize = 95;
			this.tabControlAllFolder.MinimumSize = new Size( 300, 0 );
			this.treeViewAllFolder.MinimumSize = new Size( 100, 0 );
			// The left tab control may take all but 300 pixels of panelMain, e.g. an 800-wide
			// panel allows at most 500; FormFileSelecter_SizeChanged recomputes this later.
			this.tabControlAllFolder.MaximumSize = new Size( this.panelMain.Width - 300, 0 );
			// The tree may take all but 100 pixels of the tab control, e.g. a 500-wide tab allows
			// a 400-wide tree; tabControlAllFolder_SizeChanged keeps this current.
			this.treeViewAllFolder.MaximumSize = new Size( this.tabControlAllFolder.Width - 100, 0 );

			// ファイルリストの初期化
			this._srcFileList = new ArrayList();

			// ツリービューの初期化
            InitFolderTree();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// 現在の設定を保存する
			SaveParameter();

			// SaveParameter has already run above, while the controls whose widths and values it
			// reads still exist; the two thumbnail views are disposed here by hand, not through
			// components.
			this.thumbViewSelected.Dispose();
            this.thumbViewAll.Dispose();

            // components only holds the image list and timer, so it is disposed only on an
            // explicit Dispose call.
            if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormFileSelecter));

			// ノードのアイコンリスト
			this.imageList1 = new System.Windows.Forms.ImageList( this.components );

			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.panelMain = new System.Windows.Forms.Panel();

            this.ultraButtonRemoveAll = new Infragistics.Win.Misc.UltraButton();
            this.ultraButtonRemoveOne = new Infragistics.Win.Misc.UltraButton();
            this.ultraButtonAddAll = new Infragistics.Win.Misc.UltraButton();
            this.ultraButtonAddOne = new Infragistics.Win.Misc.UltraButton();

            this.buttonDeleteAll = new System.Windows.Forms.Button();
            this.buttonDeleteSelected = new System.Windows.Forms.Button();
            this.buttonAddAll = new System.Windows.Forms.Button();
            this.buttonAddSelected = new System.Windows.Forms.Button();

			this.tabControlSelected = new System.Windows.Forms.TabControl();
			this.tabPageSelected = new System.Windows.Forms.TabPage();
			this.trackBarSelected = new System.Windows.Forms.TrackBar();
			this.panelSelected = new System.Windows.Forms.Panel();
			this.thumbViewSelected = new ThumbnailView();
			this.splitterMain = new System.Windows.Forms.Splitter();
			this.tabControlAllFolder = new System.Windows.Forms.TabControl();
			this.TabAllFolder = new System.Windows.Forms.TabPage();
            this.labelSize = new System.Windows.Forms.Label();
			this.radioList = new System.Windows.Forms.RadioButton();
			this.radioThumbnail = new System.Windows.Forms.RadioButton();
			this.trackBarThumbnailSize = new System.Windows.Forms.TrackBar();
			this.panelAllFolder = new System.Windows.Forms.Panel();
			this.thumbViewAll = new ThumbnailView();
			this.splitterAllFolder = new System.Windows.Forms.Splitter();
			this.treeViewAllFolder = new System.Windows.Forms.TreeView();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.timerInitTreeView = new System.Windows.Forms.Timer( this.components );
			this.panelMain.SuspendLayout();
			this.tabControlSelected.SuspendLayout();
			this.tabPageSelected.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarSelected)).BeginInit();
			this.panelSelected.SuspendLayout();
			this.tabControlAllFolder.SuspendLayout();
			this.TabAllFolder.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarThumbnailSize)).BeginInit();
			this.panelAllFolder.SuspendLayout();
            this.SuspendLayout();

			// imageList1 ノード アイコン
			this.imageList1.ImageStream = ( (System.Windows.Forms.ImageListStreamer)(resources.GetObject( "imageList1.ImageStream" )) );
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName( 0, "" );

			this.imageList1.Images.SetKeyName( 1, "" );
			this.imageList1.Images.SetKeyName( 2, "" );
			this.imageList1.Images.SetKeyName( 3, "" );
			this.imageList1.Images.SetKeyName( 4, "" );
			this.imageList1.Images.SetKeyName( 5, "" );
			this.imageList1.Images.SetKeyName( 6, "" );
			this.imageList1.Images.SetKeyName( 7, "" );
			this.imageList1.Images.SetKeyName( 8, "" );
			this.imageList1.Images.SetKeyName( 9, "" );
			this.imageList1.Images.SetKeyName( 10, "" );
			this.imageList1.Images.SetKeyName( 11, "" );
			this.imageList1.Images.SetKeyName( 12, "" );
			this.imageList1.Images.SetKeyName( TreeImageIndex_Domain, "domain.gif" );
			this.imageList1.Images.SetKeyName( TreeImageIndex_Network, "network.gif" );
			this.imageList1.Images.SetKeyName( TreeImageIndex_SharedFolder, "shared.gif" );
			// 
			// buttonOK
			// 
			resources.ApplyResources( this.buttonOK, "buttonOK" );
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Click += new System.EventHandler( this.buttonOK_Click );
			// 
			// buttonCancel
			// 
			resources.ApplyResources( this.buttonCancel, "buttonCancel" );
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			// 
			// panelMain
			// 
			resources.ApplyResources( this.panelMain, "panelMain" );
			this.panelMain.Controls.Add( this.ultraButtonRemoveAll );
			this.panelMain.Controls.Add( this.ultraButtonRemoveOne );
			this.panelMain.Controls.Add( this.ultraButtonAddAll );
			this.panelMain.Controls.Add( this.ultraButtonAddOne );

			this.panelMain.Controls.Add( this.buttonDeleteAll );
			this.panelMain.Controls.Add( this.buttonDeleteSelected );
			this.panelMain.Controls.Add( this.buttonAddAll );
			this.panelMain.Controls.Add( this.buttonAddSelected );
			this.panelMain.Controls.Add( this.tabControlSelected );
			this.panelMain.Controls.Add( this.splitterMain );
			this.panelMain.Controls.Add( this.tabControlAllFolder );
			this.panelMain.Name = "panelMain";
			// 
			// ultraButtonRemoveAll
			//
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            appearance1.Image = resources.GetObject("appearance1.Image");
            appearance1.ImageHAlign = Infragistics.Win.HAlign.Center;
            this.ultraButtonRemoveAll.Appearance = appearance1;
            this.ultraButtonRemoveAll.ImageSize = new System.Drawing.Size(24, 24);
            resources.ApplyResources(this.ultraButtonRemoveAll, "ultraButtonRemoveAll");
            this.ultraButtonRemoveAll.Name = "ultraButtonRemoveAll";
			this.ultraButtonRemoveAll.Click += new System.EventHandler(this.buttonDeleteAll_Click);
			// 
			// ultraButtonRemoveOne
			//
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            appearance2.Image = resources.GetObject("appearance2.Image");
            appearance2.ImageHAlign = Infragistics.Win.HAlign.Center;
            this.ultraButtonRemoveOne.Appearance = appearance2;
            this.ultraButtonRemoveOne.ImageSize = new System.Drawing.Size(24, 24);
            resources.ApplyResources(this.ultraButtonRemoveOne, "ultraButtonRemoveOne");
            this.ultraButtonRemoveOne.Name = "ultraButtonRemoveOne";
			this.ultraButtonRemoveOne.Click += new System.EventHandler(this.buttonDeleteSelected_Click);
			// 
			// ultraButtonAddAll
			//
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            appearance3.Image = resources.GetObject("appearance3.Image");
            appearance3.ImageHAlign = Infragistics.Win.HAlign.Center;
            this.ultraButtonAddAll.Appearance = appearance3;
            this.ultraButtonAddAll.ImageSize = new System.Drawing.Size(24, 24);
            resources.ApplyResources(this.ultraButtonAddAll, "ultraButtonAddAll");
            this.ultraButtonAddAll.Name = "ultraButtonAddAll";
			this.ultraButtonAddAll.Click += new System.EventHandler(this.buttonAddAll_Click);
			// 
			// ultraButtonAddOne
			//
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            appearance4.Image = resources.GetObject("appearance4.Image");
            appearance4.ImageHAlign = Infragistics.Win.HAlign.Center;
            this.ultraButtonAddOne.Appearance = appearance4;
            this.ultraButtonAddOne.ImageSize = new System.Drawing.Size(24, 24);
            resources.ApplyResources(this.ultraButtonAddOne, "ultraButtonAddOne");
            this.ultraButtonAddOne.Name = "ultraButtonAddOne";
			this.ultraButtonAddOne.Click += new System.EventHandler(this.buttonAddSelected_Click);
			// 
			// buttonDeleteAll
			// 
			resources.ApplyResources( this.buttonDeleteAll, "buttonDeleteAll" );
			this.buttonDeleteAll.Name = "buttonDeleteAll";
			this.buttonDeleteAll.Click += new System.EventHandler( this.buttonDeleteAll_Click );
			// 
			// buttonDeleteSelected
			// 
			resources.ApplyResources( this.buttonDeleteSelected, "buttonDeleteSelected" );
			this.buttonDeleteSelected.Name = "buttonDeleteSelected";
			this.buttonDeleteSelected.Click += new System.EventHandler( this.buttonDeleteSelected_Click );
			// 
			// buttonAddAll
			// 
			resources.ApplyResources( this.buttonAddAll, "buttonAddAll" );
			this.buttonAddAll.Name = "buttonAddAll";
			this.buttonAddAll.Click += new System.EventHandler( this.buttonAddAll_Click );
			// 
			// buttonAddSelected
			// 
			resources.ApplyResources( this.buttonAddSelected, "buttonAddSelected" );
			this.buttonAddSelected.Name = "buttonAddSelected";
			this.buttonAddSelected.Click += new System.EventHandler( this.buttonAddSelected_Click );
			// 
			// tabControlSelected
			// 
			this.tabControlSelected.Controls.Add( this.tabPageSelected );
			resources.ApplyResources( this.tabControlSelected, "tabControlSelected" );
			this.tabControlSelected.Name = "tabControlSelected";
			this.tabControlSelected.SelectedIndex = 0;
			// 
			// tabPageSelected
			// 
			this.tabPageSelected.BackColor = System.Drawing.SystemColors.Window;
			this.tabPageSelected.Controls.Add( this.trackBarSelected );
			this.tabPageSelected.Controls.Add( this.panelSelected );
			resources.ApplyResources( this.tabPageSelected, "tabPageSelected" );
			this.tabPageSelected.Name = "tabPageSelected";
			// 
			// trackBarSelected
			// 
			resources.ApplyResources( this.trackBarSelected, "trackBarSelected" );
			this.trackBarSelected.Maximum = 512;
			this.trackBarSelected.Minimum = 32;
			this.trackBarSelected.Name = "trackBarSelected";
			this.trackBarSelected.TickFrequency = 16;
			this.trackBarSelected.Value = 64;
			this.trackBarSelected.Scroll += new System.EventHandler( this.trackBarSelected_Scroll );
			// 
			// panelSelected
			// 
			resources.ApplyResources( this.panelSelected, "panelSelected" );
			this.panelSelected.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelSelected.Controls.Add( this.thumbViewSelected );
			this.panelSelected.Name = "panelSelected";
			// 
			// thumbViewSelected
			// 
			this.thumbViewSelected.AllowDrop = true;
			resources.ApplyResources( this.thumbViewSelected, "thumbViewSelected" );
			this.thumbViewSelected.FileList = ( (System.Collections.Generic.List<string>)(resources.GetObject( "thumbViewSelected.FileList" )) );
			this.thumbViewSelected.FolderName = "C:\\Program Files\\Microsoft Visual Studio 8\\Common7\\IDE";
			this.thumbViewSelected.GridLines = true;
			this.thumbViewSelected.Name = "thumbViewSelected";
            this.thumbViewSelected.ThumbBorderColor = System.Drawing.Color.Wheat;
			this.thumbViewSelected.ThumbNailSize = 95;
			this.thumbViewSelected.UseCompatibleStateImageBehavior = false;
			this.thumbViewSelected.DragEnter += new System.Windows.Forms.DragEventHandler( this.thumbnailSelected_DragEnter );
			this.thumbViewSelected.DragDrop += new System.Windows.Forms.DragEventHandler( this.thumbnailSelected_DragDrop );
            this.thumbViewSelected.MouseMove +=new MouseEventHandler(thumbnail_MouseMove);

			// 
			// splitterMain
			// 
			resources.ApplyResources( this.splitterMain, "splitterMain" );
			this.splitterMain.Name = "splitterMain";
			this.splitterMain.TabStop = false;
			this.splitterMain.Move += new System.EventHandler( this.splitterMain_Move );
			// 
			// tabControlAllFolder
			// 
			this.tabControlAllFolder.Controls.Add( this.TabAllFolder );
			resources.ApplyResources( this.tabControlAllFolder, "tabControlAllFolder" );
			this.tabControlAllFolder.Name = "tabControlAllFolder";
			this.tabControlAllFolder.SelectedIndex = 0;
			this.tabControlAllFolder.SizeChanged += new System.EventHandler( this.tabControlAllFolder_SizeChanged );
			// 
			// TabAllFolder
			// 
			this.TabAllFolder.BackColor = System.Drawing.SystemColors.Window;
			this.TabAllFolder.Controls.Add( this.labelSize );
			this.TabAllFolder.Controls.Add( this.radioList );
			this.TabAllFolder.Controls.Add( this.radioThumbnail );
			this.TabAllFolder.Controls.Add( this.trackBarThumbnailSize );
			this.TabAllFolder.Controls.Add( this.panelAllFolder );
			resources.ApplyResources( this.TabAllFolder, "TabAllFolder" );
			this.TabAllFolder.Name = "TabAllFolder";
			// 
			// labelSize
			//
            resources.ApplyResources(this.labelSize, "labelSize");
            this.labelSize.Name = "labelSize";
			// 
			// radioList
			// 
			resources.ApplyResources( this.radioList, "radioList" );
			this.radioList.Name = "radioList";
			this.radioList.UseVisualStyleBackColor = true;
			this.radioList.CheckedChanged += new System.EventHandler( this.radioView_CheckedChanged );
			// 
			// radioThumbnail
			// 
			resources.ApplyResources( this.radioThumbnail, "radioThumbnail" );
			this.radioThumbnail.Checked = true;
			this.radioThumbnail.Name = "radioThumbnail";
			this.radioThumbnail.TabStop = true;
			this.radioThumbnail.UseVisualStyleBackColor = true;
			this.radioThumbnail.CheckedChanged += new System.EventHandler( this.radioView_CheckedChanged );
			// 
			// trackBarThumbnailSize
			// 
			resources.ApplyResources( this.trackBarThumbnailSize, "trackBarThumbnailSize" );
			this.trackBarThumbnailSize.Maximum = 256;
			this.trackBarThumbnailSize.Minimum = 32;
			this.trackBarThumbnailSize.Name = "trackBarThumbnailSize";
			this.trackBarThumbnailSize.TickFrequency = 16;
			this.trackBarThumbnailSize.Value = 64;
			this.trackBarThumbnailSize.Scroll += new System.EventHandler( this.trackBarThumbnailSize_Scroll );
			this.trackBarThumbnailSize.MouseUp += new System.Windows.Forms.MouseEventHandler( this.trackBarThumbnailSize_MouseUp );
			// 
			// panelAllFolder
			//
			resources.ApplyResources( this.panelAllFolder, "panelAllFolder" );
			this.panelAllFolder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelAllFolder.Controls.Add( this.thumbViewAll );
			this.panelAllFolder.Controls.Add( this.splitterAllFolder );
			this.panelAllFolder.Controls.Add( this.treeViewAllFolder );
			this.panelAllFolder.Name = "panelAllFolder";
			// 
			// thumbnailAll
			//
            this.thumbViewAll.AllowDrop = true;
			resources.ApplyResources( this.thumbViewAll, "thumbViewAll" );
			this.thumbViewAll.FileList = ( (System.Collections.Generic.List<string>)(resources.GetObject( "thumbViewAll.FileList" )) );
			this.thumbViewAll.FolderName = "C:\\Program Files\\Microsoft Visual Studio 8\\Common7\\IDE";
			this.thumbViewAll.GridLines = true;
			this.thumbViewAll.MinimumSize = new System.Drawing.Size( 100, 200 );
			this.thumbViewAll.Name = "thumbViewAll";
            this.thumbViewAll.ThumbBorderColor = System.Drawing.Color.Wheat;
			this.thumbViewAll.ThumbNailSize = 95;
			this.thumbViewAll.UseCompatibleStateImageBehavior = false;
			this.thumbViewAll.DragEnter += new System.Windows.Forms.DragEventHandler( this.thumbnailAll_DragEnter );
			this.thumbViewAll.DragDrop += new System.Windows.Forms.DragEventHandler( this.thumbnailAll_DragDrop );
            this.thumbViewAll.MouseMove += new MouseEventHandler(thumbnailAll_MouseMove);
			// 
			// splitterAllFolder
			// 
			this.splitterAllFolder.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources( this.splitterAllFolder, "splitterAllFolder" );
			this.splitterAllFolder.Name = "splitterAllFolder";
			this.splitterAllFolder.TabStop = false;
			// 
			// treeViewAllFolder
			// 
			this.treeViewAllFolder.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources( this.treeViewAllFolder, "treeViewAllFolder" );
			this.treeViewAllFolder.Name = "treeViewAllFolder";
			this.treeViewAllFolder.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler( this.treeViewAllFolder_BeforeExpand );
			this.treeViewAllFolder.AfterSelect += new System.Windows.Forms.TreeViewEventHandler( this.treeViewAllFolder_AfterSelect );
			// 
			// tabPage1
			// 
			resources.ApplyResources( this.tabPage1, "tabPage1" );
			this.tabPage1.Name = "tabPage1";
			// 
			// timerInitTreeView
			// 
			this.timerInitTreeView.Tick += new System.EventHandler( this.timerInitTreeView_Tick );
			// 
			// FormFileSelecter
			// 
			resources.ApplyResources( this, "$this" );
			this.Controls.Add( this.panelMain );
			this.Controls.Add( this.buttonCancel );
			this.Controls.Add( this.buttonOK );
			this.MinimizeBox = false;
			this.Name = "FormFileSelecter";
			this.SizeChanged += new System.EventHandler( this.FormFileSelecter_SizeChanged );
			this.Load += new System.EventHandler( this.FormFileSelecter_Load );
			this.panelMain.ResumeLayout( false );
			this.tabControlSelected.ResumeLayout( false );
			this.tabPageSelected.ResumeLayout( false );
			((System.ComponentModel.ISupportInitialize)(this.trackBarSelected)).EndInit();
			this.panelSelected.ResumeLayout( false );
			this.tabControlAllFolder.ResumeLayout( false );
			this.TabAllFolder.ResumeLayout( false );
			this.TabAllFolder.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarThumbnailSize)).EndInit();
			this.panelAllFolder.ResumeLayout( false );
			this.ResumeLayout( false );

		}
		#endregion

        #region 外部から呼ぶメソッド

        /// <summary>
        /// 何も選択しない状態で選択画面を立ち上げたときのデフォルトのパス
        /// </summary>
        public string StartUpPath
        {
            // Defaults to the executable's folder.
            get { return _startUpPath; }
            set { _startUpPath = value; }
        }

		/// <summary>
		/// 複数作成で通常選択されたファイルのリスト
		/// </summary>
        public System.Collections.ArrayList SrcFileList
        {
            // Returns the list instance itself, not a copy.
            get { return _srcFileList; }
        }

		/// <summary>
		/// 選択されたファイル群
		/// </summary>
		public List<string> FileList
		{
			// Stays null until OK passes its checks, unless a caller sets it; then it holds
			// whatever thumbViewSelected.FileList returned at that moment.
			get { return _fileList; }
			set { _fileList = value; }
		}

		#endregion

		/// <summary>
		/// 設定された正しいデフォルトのディレクトリを選択する
		/// </summary>
		private void SelectDefaultNode()
		{
			// SelectedNode.Expand() を行うにはまずツリービューにフォーカスを合わせる必要がある
			// selectedNode が存在するディレクトリを表しているかどうかに関わらず、
			// 必ずフォーカスを当てる必要がある
			this.treeViewAllFolder.Select();
			this.treeViewAllFolder.Focus();

			// With an existing stored path the tree is walked down from the computer root one path
			// segment at a time; otherwise only the computer root is expanded and selected.
			if( Directory.Exists( this._defaultExpandPath ) == true )
			{
				// デフォルトの指定のパスが存在する場合はそれを選択する

				// マイコンピュータの直下にあるどれかのノードを起点に展開する
				foreach( TreeNode node in this.treeViewAllFolder.Nodes )
				{
					// Root nodes are recognised by the display text InitFolderTree gave them from
					// MessageResource.
					if( node.Text == MessageResource.MyComputer )
					{
						// TreeNodeExpand is called directly because BeforeExpand does nothing
						// until _isSelectDefaultNode is set.
						TreeNodeExpand( node );
						this.treeViewAllFolder.SelectedNode = node;
						break;
					}
				}

				// ターゲットのディレクトリまで
				// SelectedNode.Expanc() を繰り返しながら下りてゆく
				char[] separator = { '\\' };
				// For example "C:\Work\Images" splits into "C:", "Work", "Images"; "C:" matches a
				// drive node because MyComputerExpand shows "C:\" without its trailing backslash.
				string[] dirs = this._defaultExpandPath.Split( separator );

				// ネットワークパスとコンピュータパスが存在する場合は
				// "" のパスが一つ多くできてしまうので、その対応をしておく
				List<string> dirList = new List<string>();
				dirList.AddRange( dirs );
				while( dirList.Count > 0 && dirList[ dirList.Count - 1 ] == "" ) dirList.RemoveAt( dirList.Count - 1 );
				dirs = dirList.ToArray();

				// If no segment remains the method returns here, before the flag is set at the
				// end.
				if( dirs.Length > 0 )
				{
					this.treeViewAllFolder.Focus();

					// Each segment is looked up among the children of the current SelectedNode; a
					// segment with no matching child leaves SelectedNode unchanged, so the next
					// segment is searched under the same node.
					foreach( string dir in dirs )
					{
						TreeNode selectedNode = this.treeViewAllFolder.SelectedNode;
						foreach( TreeNode node in selectedNode.Nodes )
						{
							if( node.Text == dir )
							{
								// The flag is raised just before the last segment is selected, so
								// the AfterSelect fired by that selection loads thumbnails while
								// earlier selections return early.
								if( dirs[ dirs.Length - 1 ] == dir )
								{
									this._isSelectDefaultNode = true;
								}

								// Expanding before selecting makes the child nodes exist for the
								// next segment's lookup.
								TreeNodeExpand( node );
								this.treeViewAllFolder.SelectedNode = node;
								break;
							}
						}
					}
				}
				else
				{
					return;
				}
			}
			else
			{
				// デフォルトの指定のパスが存在しない場合はマイコンピュータを選択する
				foreach( TreeNode node in this.treeViewAllFolder.Nodes )
				{
					if( node.Text == MessageResource.MyComputer )
					{
						TreeNodeExpand( node );
						this.treeViewAllFolder.SelectedNode = node;
						break;
					}
				}
			}

			// From here on BeforeExpand rebuilds nodes on user expansion and AfterSelect loads
			// thumbnails.
			this._isSelectDefaultNode = true;
		}

		/// <summary>
		///	すべてのノードを取得する
		/// </summary>
		/// <param name="nodes">起点となるノード</param>
		/// <returns>指定したノード以下すべてのノード</returns>
		private ArrayList GetAllNodes( TreeNodeCollection nodes )
		{
			// Depth-first, each node followed by all its descendants: roots A and C with A holding
			// B, and B holding D, give A, B, D, C.
			ArrayList ret = new ArrayList();

			foreach( TreeNode node in nodes )
			{
				ret.Add( node );
				if( 0 < node.GetNodeCount( false ) )
				{
					ret.AddRange( GetAllNodes( node.Nodes ) );
				}
			}

			return ret;
		}

        #region プロファイル
        /// <summary>
        /// 設定の読み込み
        /// </summary>
        public void LoadParameter()
        {
            // Position and size are clamped between 0 and the primary screen's width or height,
            // e.g. a stored Left of -50 becomes 0 and a Width of 3000 on a 1920-wide screen
            // becomes 1920.
            Rectangle r = Screen.PrimaryScreen.Bounds;
            int left = this._profile.GetValue("Form", "Left", 100);
            int top = this._profile.GetValue("Form", "Top", 100);
            int width = this._profile.GetValue("Form", "Width", 800);
            int height = this._profile.GetValue("Form", "Height", 600);

            this.Left = Math.Min(r.Width, Math.Max(0, left));
			this.Top = Math.Min(r.Height, Math.Max(0, top));
			this.Width = Math.Min( r.Width, Math.Max( 0, width ) );
			this.Height = Math.Min( r.Height, Math.Max( 0, height ) );

            // The splitter widths are restored unclamped; the MaximumSize limits set in the
            // constructor apply afterwards.
            this.treeViewAllFolder.Width = this._profile.GetValue("Form", "TreeViewWidth", 200);
            this.tabControlAllFolder.Width = this._profile.GetValue("Form", "AllFolderWidth", 500);

			// thumbnailAll のサムネイルサイズ
			int trackValue = this._profile.GetValue( "Form", "TrackValueAll", 64 );
			// The upper bound matches the track bar's Maximum of 256.
			trackValue = Math.Min( Math.Max( 0, trackValue ), 256 );
			this.trackBarThumbnailSize.Value = trackValue;

			// thumbnail 選択された画像のサムネイルサイズ
			this.trackBarSelected.Value = this._profile.GetValue( "Form", "TrackValueSelected", 64 );

			// thumbnailAll の表示スタイル
			bool thumbMode = this._profile.GetValue( "Form", "ThumbnailMode", true );
			// Setting the radios fires radioView_CheckedChanged, which puts both thumbnail views
			// into LargeIcon or List mode.
			if( thumbMode )
			{
				this.radioThumbnail.Checked = true;
				this.radioList.Checked = false;
			}
			else
			{
				this.radioThumbnail.Checked = false;
				this.radioList.Checked = true;
			}

            // An empty value means no folder has been confirmed yet.
            string selectedFolderPath = this._profile.GetValue("FileSelector", "SelectedFolderPath", string.Empty);
            if (selectedFolderPath == string.Empty)
            {
                // A fixed sample folder is used when installed; otherwise the user's Recent folder
                // is the starting point.
                selectedFolderPath = @"C:\Program Files\Welvania Corporation\e-Tiling\Sample";
                if (Directory.Exists(selectedFolderPath))
                {
                    this._defaultExpandPath = selectedFolderPath;
                    return;
                }

                this._defaultExpandPath = Environment.GetFolderPath(Environment.SpecialFolder.Recent);
                return;
            }

            // A stored path is taken as-is; SelectDefaultNode checks that it still exists.
            this._defaultExpandPath = selectedFolderPath;
        }

        /// <summary>
        /// 設定の保存
        /// </summary>
		public void SaveParameter()
		{
			// SelectedFolderPath gets _defaultExpandPath, which only a passed OK changes, so a
			// cancelled dialog keeps the previously confirmed folder.
			this._profile.SetValue( "Form", "Top", this.Top );
			this._profile.SetValue( "Form", "Left", this.Left );
			this._profile.SetValue( "Form", "Width", this.Width );
			this._profile.SetValue( "Form", "Height", this.Height );
            this._profile.SetValue("Form", "TreeViewWidth", this.treeViewAllFolder.Width);
            this._profile.SetValue("Form", "AllFolderWidth", this.tabControlAllFolder.Width);
            this._profile.SetValue( "Form", "TrackValueAll", this.trackBarThumbnailSize.Value );
			this._profile.SetValue( "Form", "TrackValueSelected", this.trackBarSelected.Value );
			this._profile.SetValue( "Form", "ThumbnailMode", this.radioThumbnail.Checked );
            this._profile.SetValue("FileSelector", "SelectedFolderPath", this._defaultExpandPath);
		}
        #endregion

        #region ツリービュー

        /// <summary>
        /// Each root node gets a "dummy" child so an expander shows before any real children are
        /// read; the Tag tells TreeNodeExpand and UpdateThumbnail what the node stands for.
        /// </summary>
        private void InitFolderTree()
        {
            this.treeViewAllFolder.ImageList = this.imageList1;
            string[] drivers = Environment.GetLogicalDrives();

            #region マイコンピュータ
            string localComputerName = MessageResource.MyComputer;
            TreeNode localComputerNode = new TreeNode(localComputerName);
            this.treeViewAllFolder.Nodes.Add(localComputerNode);
            localComputerNode.Nodes.Add("dummy");
            localComputerNode.ImageIndex = 4;
            localComputerNode.SelectedImageIndex = 4;
            // An empty Tag makes treeViewAllFolder_AfterSelect return before loading thumbnails
            // for the computer root.
            localComputerNode.Tag = string.Empty;
            // Drive nodes are added right away so SelectDefaultNode can find them by text.
            MyComputerExpand(localComputerNode);
            #endregion

            #region マイドキュメント
            string userName = MessageResource.MyDocuments;
            TreeNode userNode = new TreeNode(userName);
            this.treeViewAllFolder.Nodes.Add(userNode);
            userNode.Nodes.Add("dummy");
            userNode.ImageIndex = 7;
            userNode.SelectedImageIndex = 7;
            userNode.Tag = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            #endregion

            #region デスクトップ
            string deskTopName = MessageResource.Desktop;
            TreeNode deskTopNode = new TreeNode(deskTopName);
            this.treeViewAllFolder.Nodes.Add(deskTopNode);
            deskTopNode.Nodes.Add("dummy");
            deskTopNode.ImageIndex = 6;
            deskTopNode.SelectedImageIndex = 6;
            deskTopNode.Tag = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            #endregion

            #region ネットワーク
            // Only the top-level network provider whose remote name equals the compared string
            // becomes a root; its NETRESOURCE is kept in Tag for NetworkExpand.
            Mpr.NETRESOURCE[] topResource = Mpr.EnumTopLevelResource();
            foreach (Mpr.NETRESOURCE resource in topResource)
            {
                if (resource.lpRemoteName == "Microsoft Windows Network")
                {
                    TreeNode networkNode = new TreeNode(resource.lpRemoteName);
                    this.treeViewAllFolder.Nodes.Add(networkNode);
                    networkNode.Nodes.Add("dummy");
                    networkNode.ImageIndex = FileSelector.FormFileSelecter.TreeImageIndex_Network;
                    networkNode.SelectedImageIndex = FileSelector.FormFileSelecter.TreeImageIndex_Network;
                    networkNode.Tag = resource;
                }
            }
            #endregion
        }

        /// <summary>
        /// For each logical drive, e.g. "C:\", makes a node shown as "C:" with Tag "C:\", picks an
        /// icon from the drive type and adds a dummy child.
        /// </summary>
        private void MyComputerExpand(TreeNode root)
        {
            string[] drivers = Environment.GetLogicalDrives();
            foreach (string drv in drivers)
            {
                TreeNode subRoot = new TreeNode();
                subRoot.Text = drv.Substring(0, drv.Length - 1);
                subRoot.Tag = drv;

                // The A: drive gets the floppy icon without a WMI query.
                if (drv == @"A:\")
                {
                    subRoot.ImageIndex = 0;
                    subRoot.SelectedImageIndex = 0;
                }
                else
                {
                    // For "C:\" the last backslash is at index 2, so the WMI path becomes
                    // Win32_LogicalDisk.DeviceID="C:".
                    string s = @"Win32_LogicalDisk.DeviceID=""" + drv.Substring(0, drv.LastIndexOf("\\")) + @"""";
                    ManagementObject mo = new ManagementObject(s);
                    mo.Get();
                    // DriveType is a numeric WMI property read back as text, hence the string
                    // cases below.
                    string driveType = mo["DriveType"].ToString();

                    // ドライブのタイプを判別してアイコンのインデックスを設定する
                    switch (driveType)
                    {
                        case "2": // 三インチ(3.5)フロッピードライブ
                            {
                                subRoot.ImageIndex = 0;
                                subRoot.SelectedImageIndex = 0;
                                break;
                            }
                        case "3": // ハードディスク
                            {
                                subRoot.ImageIndex = 1;
                                subRoot.SelectedImageIndex = 1;
                                break;
                            }
                        case "4": // ネットワークドライブ
                            {
                                subRoot.ImageIndex = 11;
                                subRoot.SelectedImageIndex = 11;
                                break;
                            }
                        case "5": // CD-ROMドライブ
                            {
                                subRoot.ImageIndex = 12;
                                subRoot.SelectedImageIndex = 12;
                                break;
                            }
                        // Any other drive type gets the same icon as a hard disk.
                        default: // その他
                            {
                                subRoot.ImageIndex = 1;
                                subRoot.SelectedImageIndex = 1;
                                break;
                            }
                    }
                }

                root.Nodes.Add(subRoot);
                subRoot.Nodes.Add("dummy");
            }
        }

        /// <summary>
        /// Lists only the direct subfolders of the personal folder; any exception is swallowed,
        /// leaving whatever nodes were added before it.
        /// </summary>
        private void MyDocumentsExpand(TreeNode root)
        {
            string documentPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            // マイドキュメント直下のフォルダノードを作成
            // ダミーノードも作成
            root.Nodes.Clear();

            try
            {
                string[] dirs = Directory.GetDirectories(documentPath);
                foreach (string dir in dirs)
                {
                    TreeNode folderTree = new TreeNode();
                    // "C:\Users\Name\Documents\Work" gives the node text "Work".
                    folderTree.Text = dir.Substring(dir.LastIndexOf("\\") + 1);
                    folderTree.Tag = dir;
                    this.SetFolderTreeIcon(folderTree, (string)folderTree.Tag);
                    root.Nodes.Add(folderTree);
                    // Every folder gets a dummy child whether or not it has subfolders; expanding
                    // it later clears the dummy and reads the real ones.
                    folderTree.Nodes.Add("dummy");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same as MyDocumentsExpand for the desktop folder, but without clearing first;
        /// TreeNodeExpand has cleared the node before calling either.
        /// </summary>
        private void DesktopExpand(TreeNode root)
        {
            string documentPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

            // デスクトップ直下のフォルダノードを作成
            // ダミーノードも作成
            try
            {
                string[] dirs = Directory.GetDirectories(documentPath);
                foreach (string dir in dirs)
                {
                    TreeNode folderTree = new TreeNode();
                    folderTree.Text = dir.Substring(dir.LastIndexOf("\\") + 1);
                    folderTree.Tag = dir;
                    this.SetFolderTreeIcon(folderTree, (string)folderTree.Tag);
                    root.Nodes.Add(folderTree);
                    folderTree.Nodes.Add("dummy");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
		/// ネットワークビューを展開する
		/// </summary>
		/// <param name="_parent">展開するネットワークビューのノード</param>
		private void NetworkExpand( TreeNode _parent )
		{
			// Containers such as domains and servers are enumerated through the network API, while
			// other resources such as shares are listed as ordinary directories via their UNC
			// path.
			try
			{
				Mpr.NETRESOURCE parentResource = (Mpr.NETRESOURCE)_parent.Tag;
				// dwUsage is a bit set, so the container flag is tested with a mask.
				if( ( parentResource.dwUsage & Mpr.RESOURCE_USAGE.RESOURCEUSAGE_CONTAINER ) != 0 )
				{
					// コンテナ(フォルダ)はネットワークを検索して表示する
					Mpr.NETRESOURCE[] resources = Mpr.EnumChildResource( parentResource );
					this.MakeNodeTree( resources, _parent.Nodes );
				}
				else
				{
					// コンテナ以外は .net で対応しているので高速に動く
					string remoteName = parentResource.lpRemoteName;
                    if (Directory.Exists(remoteName))
					{
                        this.MakeNodeTree(Directory.GetDirectories(remoteName), _parent.Nodes);
                    }
                }
			}
			catch( Exception e )
			{
				// Errors go to the console; the node keeps no children because TreeNodeExpand
				// already cleared it.
				Console.WriteLine( e );
			}
		}

		/// <summary>
		/// ネットワークのノードを作成する
		/// </summary>
		/// <param name="_resources">ネットワーク</param>
		/// <param name="_nodes">ネットワークノード</param>
		private void MakeNodeTree( Mpr.NETRESOURCE[] _resources, TreeNodeCollection _nodes )
		{
			// Printer resources get no node; domains, servers and shares get their own icons,
			// other display types keep the tree's default icon.
			foreach( Mpr.NETRESOURCE childResource in _resources )
			{
				if( childResource.dwType != Mpr.RESOURCE_TYPE.RESOURCETYPE_PRINT ) // プリンタは登録しない
				{
					// Only the last segment of the remote name is shown, so a share shows its
					// share name rather than its full UNC path.
					TreeNode node = new TreeNode( this.GetNetworkName( childResource.lpRemoteName ) );
					node.Tag = childResource;
					node.Nodes.Add( "dummy" );

					switch( childResource.dwDisplayType )
					{
						case Mpr.RESOURCE_DISPLAYTYPE.RESOURCEDISPLAYTYPE_DOMAIN:
						{
							node.ImageIndex = FileSelector.FormFileSelecter.TreeImageIndex_Domain;
							node.SelectedImageIndex = FileSelector.FormFileSelecter.TreeImageIndex_Domain;
							break;
						}

						case Mpr.RESOURCE_DISPLAYTYPE.RESOURCEDISPLAYTYPE_SERVER:
						{
							node.ImageIndex = FileSelector.FormFileSelecter.TreeImageIndex_Server;
							node.SelectedImageIndex = FileSelector.FormFileSelecter.TreeImageIndex_Server;
							break;
						}

						case Mpr.RESOURCE_DISPLAYTYPE.RESOURCEDISPLAYTYPE_SHARE:
						{
							node.ImageIndex = FileSelector.FormFileSelecter.TreeImageIndex_SharedFolder;
							node.SelectedImageIndex = FileSelector.FormFileSelecter.TreeImageIndex_SharedFolder;
							break;
						}
					}

					_nodes.Add( node );
				}
			}
		}

		/// <summary>
		///	ネットワーク表示用の文字列を取得する
		/// </summary>
		/// <param name="_remoteName">変換対象となる文字列</param>
		/// <returns>文字列</returns>
		private string GetNetworkName( string _remoteName )
		{
			// "\\SERVER\share" splits into "", "", "SERVER", "share" and returns "share"; a name
			// with no separator comes back whole.
			string[] paths = _remoteName.Split( Path.DirectorySeparatorChar );
			return paths[ paths.Length - 1 ];
		}

		/// <summary>
		/// 指定したパスのノードを作る
		/// </summary>
		/// <param name="_directories">パス文字列</param>
		/// <param name="nodes">生成したノードを登録するコレクション</param>
		private void MakeNodeTree( string[] _directories, TreeNodeCollection _nodes )
        {
            // Paths that no longer exist are skipped; each remaining one gets a closed-folder icon
            // (2), an open one when selected (3), its full path as Tag, and a dummy child.
            foreach (string path in _directories)
            {
                if (Directory.Exists(path))
                {
                    DirectoryInfo di = new DirectoryInfo(path);
                    TreeNode node = new TreeNode(di.Name);
                    node.Tag = path;
                    node.Nodes.Add("dummy");
                    node.ImageIndex = 2;
                    node.SelectedImageIndex = 3;
                    _nodes.Add(node);
                }
            }
		}

        /// <summary>
        /// Exact string comparison against the special folders: desktop 6, documents 7, pictures 8,
        /// music 9, otherwise the plain folder pair 2 and 3.
        /// </summary>
        private void SetFolderTreeIcon(TreeNode tn, string folderPath)
        {
            if (Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) == folderPath)
            {
                tn.ImageIndex = 6;
                tn.SelectedImageIndex = 6;
                return;
            }

            if (Environment.GetFolderPath(Environment.SpecialFolder.Personal) == folderPath)
            {
                tn.ImageIndex = 7;
                tn.SelectedImageIndex = 7;
                return;
            }

            if (Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) == folderPath)
            {
                tn.ImageIndex = 8;
                tn.SelectedImageIndex = 8;
                return;
            }

            if (Environment.GetFolderPath(Environment.SpecialFolder.MyMusic) == folderPath)
            {
                tn.ImageIndex = 9;
                tn.SelectedImageIndex = 9;
                return;
            }

            tn.ImageIndex = 2;
            tn.SelectedImageIndex = 3;
        }
        #endregion

        #region サムネイル

		/// <summary>
		/// サムネイル取得中断コールバック関数
		/// </summary>
		/// <returns></returns>
		public bool ThumbnailCallback()
		{
			// いつでも画像の作成を続ける
			return false;
		}

        /// <summary>
        /// Returns a new image 240 pixels high whose width keeps the aspect ratio, e.g. 1600x1200
        /// gives a ratio of 1.333 and a width of 320; the full bitmap is disposed once the
        /// thumbnail exists.
        /// </summary>
        public Image GetThumbnail(string filePath)
        {
			// 画像を取得する際中止確認するための関数を登録する
			Image.GetThumbnailImageAbort myCallback = new Image.GetThumbnailImageAbort(ThumbnailCallback);

            // 画像を取得する
			Bitmap image = TilingUtility.LoadBitmap(filePath);

			// サムネイル用に縦横比を保ったままリサイズ
			float count = (float)(image.Width) / (float)(image.Height);
			// The cast truncates, so 1000x3000 gives 0.333 * 240 = 79.99, stored as 79.
			int width = (int)( count * 240f );

			// サムネイルを取得する
			Image iconImage = image.GetThumbnailImage( width, 240, myCallback, System.IntPtr.Zero );

			// サムネイルを取った元の画像は使わないので、お掃除してしまう。
			image.Dispose();

			return iconImage;
		}

		#endregion


		#region メッセージハンドラ

		/// <summary>
		/// Geometry is read and clamped again exactly as in LoadParameter, now that the form is
		/// loading; the tree walk is left to the timer so it runs from the message loop after Load
		/// returns.
		/// </summary>
		private void FormFileSelecter_Load( object sender, EventArgs e )
		{
			// プロファイルが存在する場合は初期化情報を読み込む
			if( this._profile != null )
			{
				Rectangle r = Screen.PrimaryScreen.Bounds;
                int left = this._profile.GetValue("Form", "Left", 100);
                int top = this._profile.GetValue("Form", "Top", 100);
                int width = this._profile.GetValue("Form", "Width", 800);
                int height = this._profile.GetValue("Form", "Height", 600);

                this.Left = Math.Min(r.Width, Math.Max(0, left));
				this.Top = Math.Min(r.Height, Math.Max(0, top));
				this.Width = Math.Min( r.Width, Math.Max( 0, width ) );
				this.Height = Math.Min( r.Height, Math.Max( 0, height ) );
			}
			// ツリービューの展開を始める
			this.timerInitTreeView.Start();
		}

		/// <summary>
		/// ツリービューが展開されたとき発生する関数
		/// </summary>
		private void treeViewAllFolder_BeforeExpand( object sender, System.Windows.Forms.TreeViewCancelEventArgs e )
		{
			// デフォルトノードを選択する際
			// _selectedNode.Expand() で AfterExpand が呼ばれてループしてしまうので
			// それを防ぐため
			if( this._isSelectDefaultNode == true )
			{
				// Until SelectDefaultNode has finished, expansions it triggers are filled by its
				// own TreeNodeExpand calls instead of here.
				TreeNode node = e.Node;
				this.TreeNodeExpand( node );
			}
		}

		/// <summary>
		/// ツリービューのノードを展開する
		/// </summary>
		/// <param name="selectedNode"></param>
		private void TreeNodeExpand( TreeNode selectedNode )
		{
            // Clearing removes the dummy and any earlier children, so every expansion rereads the
            // folder.
            selectedNode.Nodes.Clear();
            // A root node's FullPath equals its Text, so the three named roots are matched by
            // display text; a deeper node with the same name has a longer FullPath.
            if (selectedNode.FullPath == MessageResource.MyComputer)
            {
                this.MyComputerExpand(selectedNode);
                return;
            }
            else if (selectedNode.FullPath == MessageResource.MyDocuments)
            {
                this.MyDocumentsExpand(selectedNode);
                return;
            }
            else if (selectedNode.FullPath == MessageResource.Desktop)
            {
                this.DesktopExpand(selectedNode);
                return;
            }
            else
            {
                // ネットワークビューの場合には
                if (selectedNode.Tag is Mpr.NETRESOURCE)
                {
                    // Domains, servers and shares carry a NETRESOURCE Tag and are filled by
                    // NetworkExpand.
                    this.NetworkExpand(selectedNode);
                    return;
                }
            }

            // Remaining nodes hold a path in Tag; a trailing backslash is added when missing, e.g.
            // "D:\Photos" becomes "D:\Photos\".
            string path = selectedNode.Tag.ToString();
            if (path.Substring(path.Length - 1) != @"\")
            {
                path += @"\";
            }

            DirectoryInfo di = new DirectoryInfo(path);

            // A missing path, such as a drive with no disk, shows a message naming the root, e.g.
            // "E:\".
            if (di.Exists == true)
            {
                DirectoryInfo[] dis;
                try
                {
                    // If the folder cannot be listed, e.g. access is denied, the node is left with
                    // no children.
                    dis = di.GetDirectories();
                }
                catch (Exception ee)
                {
                    ee.Message.ToString();
                    return;
                }
                foreach (DirectoryInfo diInfo in dis)
                {
                    try
                    {
                        // This system folder is skipped by name.
                        if (diInfo.Name == "System Volume Information")
                        {
                            continue;
                        }

                        TreeNode folderTree = new TreeNode();
                        folderTree.Text = diInfo.Name.Substring(diInfo.Name.LastIndexOf(@"\") + 1);
                        folderTree.Tag = diInfo.FullName;

                        folderTree.ImageIndex = 2;
                        folderTree.SelectedImageIndex = 3;

                        selectedNode.Nodes.Add(folderTree);

                        // A dummy is added only when the folder has subfolders; if this listing
                        // throws, the node stays in the tree without an expander.
                        DirectoryInfo[] diNext = diInfo.GetDirectories();
                        if (diNext.Length > 0)
                        {
                            folderTree.Nodes.Add("dummy");
                        }
                    }
                    catch (Exception ee)
                    {
                        ee.Message.ToString();
                    }
                }
            }
            else
            {
                MessageBox.Show(String.Format(MessageResource.InsertDisk, di.Root.Name), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
		}

		/// <summary>
		/// ツリービューのノードが選択されたとき発生する
		/// </summary>
		private void treeViewAllFolder_AfterSelect( object sender, System.Windows.Forms.TreeViewEventArgs e )
		{
			// サムネイル全消去
			this.thumbViewAll.Clear();

			// Expand fires BeforeExpand, which rebuilds the children once _isSelectDefaultNode is
			// set.
			TreeNode selectedNode = e.Node;

            selectedNode.Expand();

			// 次回読み込みパスとして次回展開した際に読み込むパスを選択する
			this._lastSelectedPath = selectedNode.Tag.ToString();
			
			// パスが設定されていないものはサムネイル取得NG
			if( selectedNode.Tag.ToString() == string.Empty )
			{
				// The computer root, whose Tag is empty, shows no images.
				return;
			}

			// デフォルトノードを選択している場合は選択ノードを表示しない
			if( this._isSelectDefaultNode == false )
			{
				// During the default walk only the final selection gets past here; the A: drive is
				// also skipped below to avoid reading the floppy.
				return;
			}

			// Aドライブの場合はサムネイルを検索しない
			if( e.Node.Text != "A:" )
			{
				// 画像を表示する
				this.UpdateThumbnail();
			}
        }

		/// <summary>
		/// サムネイルを更新する
		/// </summary>
		private void UpdateThumbnailThread()
		{
			// Control.Invoke runs the update on the UI thread, so this can be called from a worker
			// thread.
			this.Invoke( new UpdataThumbnailDelegate( UpdateThumbnailDelegateMain ) );
		}

		/// <summary>
		/// 直下にメソッドを書くと外側からの操作が不可能になっているので、そのためのメソッド
		/// </summary>
		private void UpdateThumbnailDelegateMain()
		{
			// Expects a selected node with a non-null Tag.
			string folderPath = this.treeViewAllFolder.SelectedNode.Tag.ToString();

			// サムネイル表示
			this.thumbViewAll.FolderName = folderPath;
		}

        /// <summary>
		/// サムネイルを更新する
		/// </summary>
		private void UpdateThumbnail()
		{
            // A string Tag is used as the folder, a network share uses its UNC name, and anything
            // else, including no selection, sets FolderName to an empty string.
            string selectedFolder = "";
            TreeNode selectedNode = this.treeViewAllFolder.SelectedNode;
            if (selectedNode != null)
            {
                if (selectedNode.Tag is string)
                {
                    selectedFolder = (string)this.treeViewAllFolder.SelectedNode.Tag;
                }
                else if (selectedNode.Tag is Mpr.NETRESOURCE)
                {
                    Mpr.NETRESOURCE resource = (Mpr.NETRESOURCE)selectedNode.Tag;
                    if (resource.dwDisplayType == Mpr.RESOURCE_DISPLAYTYPE.RESOURCEDISPLAYTYPE_SHARE)
                    {
                        selectedFolder = resource.lpRemoteName;
                    }
                }
            }

			this.thumbViewAll.FolderName = selectedFolder;
		}

		/// <summary>
		/// サムネイルのサイズを変更して更新する
		/// </summary>
		private void trackBarThumbnailSize_Scroll( object sender, System.EventArgs e )
		{
		}

		private void trackBarThumbnailSize_MouseUp( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			// The size is applied only when the mouse is released, and the selected view takes the
			// same size from this slider.
			this.thumbViewAll.ThumbNailSize = this.trackBarThumbnailSize.Value;
			this.thumbViewSelected.ThumbNailSize = this.trackBarThumbnailSize.Value;
			this.thumbViewAll.UpdateThumbnail();
			this.thumbViewSelected.UpdateThumbnail();
		}

		/// <summary>
		/// 移動して以上
		/// </summary>
		private void splitterMain_Move( object sender, System.EventArgs e )
		{
            // 中央の追加、削除ボタンを動かす
            int y, y2, y3, y4;
            // The buttons keep their vertical positions and follow the splitter horizontally: with
            // the splitter at X 400, the standard buttons go to 402 and the image buttons to 399.
            y = this.buttonAddSelected.Location.Y;
            y2 = this.buttonAddAll.Location.Y;
            y3 = this.buttonDeleteSelected.Location.Y;
            y4 = this.buttonDeleteAll.Location.Y;

			this.buttonAddSelected.Location = new Point( this.splitterMain.Location.X + 2, y );
			this.buttonAddAll.Location = new Point( this.splitterMain.Location.X + 2, y2 );
			this.buttonDeleteSelected.Location = new Point( this.splitterMain.Location.X + 2, y3 );
			this.buttonDeleteAll.Location = new Point( this.splitterMain.Location.X + 2, y4 );

            y = this.ultraButtonAddOne.Location.Y;
            y2 = this.ultraButtonAddAll.Location.Y;
            y3 = this.ultraButtonRemoveOne.Location.Y;
            y4 = this.ultraButtonRemoveAll.Location.Y;

            this.ultraButtonAddOne.Location = new Point(this.splitterMain.Location.X - 1, y);
            this.ultraButtonAddAll.Location = new Point(this.splitterMain.Location.X - 1, y2);
            this.ultraButtonRemoveOne.Location = new Point(this.splitterMain.Location.X - 1, y3);
            this.ultraButtonRemoveAll.Location = new Point(this.splitterMain.Location.X - 1, y4);
		}

		/// <summary>
		/// 選択されたファイルを追加して表示する
		/// </summary>
		private void buttonAddSelected_Click( object sender, System.EventArgs e )
		{
			// 表示されているファイルの数
			int fileNum = this.thumbViewAll.Items.Count;
			// Matching relies on item i of Items holding the path FileList[i]; with a, b and c
			// shown, b and c selected, and c already chosen, only b is added.
			int fileNumSelected = this.thumbViewSelected.Items.Count;

			List<string> addFileList = new List<string>();

			for( int i = 0; i < fileNum; i++ )
			{
				// 選択されているものだけを選手する
				if( this.thumbViewAll.Items[ i ].Selected == true )
				{
					// Set when the path is already in the selected view; paths are compared with
					// ordinal, case-sensitive string equality.
					bool freeFlag = false;
					for( int j = 0; j < fileNumSelected; j++ )
					{
						if( this.thumbViewSelected.FileList[ j ] == this.thumbViewAll.FileList[ i ] )
						{
							freeFlag = true;
							break;
						}
					}

					// 重複が無いと判断されたとき
					if( freeFlag == false )
					{
                        addFileList.Add(this.thumbViewAll.FileList[i]);
					}
				}
			}

			// 選択画像に追加する
			this.thumbViewSelected.AddFileList( addFileList.ToArray() );
		}

		/// <summary>
		/// すべてのファイルを追加して表示する
		/// </summary>
		private void buttonAddAll_Click( object sender, System.EventArgs e )
		{
			// 表示されているファイルの数
			int fileNum = this.thumbViewAll.Items.Count;
			// Same duplicate check as buttonAddSelected_Click, applied to every shown file
			// regardless of selection.
			int fileNumSelected = this.thumbViewSelected.Items.Count;

            List<string> addFileList = new List<string>();

            for (int i = 0; i < fileNum; i++)
            {
                bool freeFlag = false;
                for (int j = 0; j < fileNumSelected; j++)
                {
                    if (this.thumbViewSelected.FileList[j] == this.thumbViewAll.FileList[i])
                    {
                        freeFlag = true;
                        break;
                    }
                }

                // 重複が無いと判断されたとき
                if (freeFlag == false)
                {
                    addFileList.Add(this.thumbViewAll.FileList[i]);
                }
            }

            // 選択画像に追加する
            this.thumbViewSelected.AddFileList(addFileList.ToArray());
		}

		/// <summary>
		/// 選択されたファイルを削除して表示する
		/// </summary>
		private void buttonDeleteSelected_Click( object sender, System.EventArgs e )
		{
			// 選択されているアイテムを削除する
			this.thumbViewSelected.RemoveSelectedItem();
		}

		/// <summary>
		/// すべてのファイルを削除して表示する
		/// </summary>
		private void buttonDeleteAll_Click( object sender, System.EventArgs e )
		{
			// すべてのアイテムを削除する
			this.thumbViewSelected.RemoveAll();
		}

		private void trackBarSelected_Scroll( object sender, System.EventArgs e )
		{
			// Applies live while dragging and only to the selected view, unlike the other slider.
			this.thumbViewSelected.ThumbNailSize = this.trackBarSelected.Value;
		}

		/// <summary>
		/// OKボタンが押された
		/// </summary>
		private void buttonOK_Click( object sender, System.EventArgs e )
		{
			// 消耗品かどうか
			if( ApplicationProductLevel.IsDisableSelectFile( this.thumbViewSelected.FileList ) == true )
			{
				// Resetting DialogResult to None keeps the dialog open even though buttonOK has
				// DialogResult OK.
				MessageBox.Show( ApplicationProductLevel.DisableSelectFileMessage, TilingConfig.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand );
				this.DialogResult = DialogResult.None;
				return;
			}

			// 選択したファイルの画像サイズが全て同じかどうか
			using( FormProgress form = new FormProgress() )
			{
				// A progress window owned by this form shows while each image's size is read.
				form.MessageText = "Checking image sizes...";
				form.Percentage = 0;
				form.IsCanceled = false;
				form.VisibleCancelButton = false;
				this.AddOwnedForm( form );
				form.Show();
				form.Refresh();

				Size resultSize = Size.Empty;
				// The first file sets the reference size and each later file must match it, e.g.
				// 800x600, 800x600, 1024x768 stops at the third; an empty list skips the loop and
				// passes.
				for( int i = 0; i < this.thumbViewSelected.FileList.Count; i++ )
				{
					string filePath = this.thumbViewSelected.FileList[ i ];
					Size curSize = TilingUtility.GetImageSize( filePath );
					if( resultSize.IsEmpty == true )
					{
						resultSize = curSize;
					}
					else if( curSize != resultSize )
					{
						MessageBox.Show( MessageResource.SelectSameSize, MessageResource.ImageSize );
						this.DialogResult = DialogResult.None;
						// Returning inside the using block still disposes the progress form.
						return;
					}

					// Integer arithmetic: with 3 files this gives 33, 66 and 100.
					form.Percentage = ( i + 1 ) * 100 / this.thumbViewSelected.FileList.Count;
					form.Refresh();
				}

				form.Close();
			}

			// ディスクフリースペースチェック
			if( this.CheckFreeSpace() == true )
			{
				// The folder last selected in the tree becomes the starting folder for next time,
				// and is saved in Dispose.
				this._defaultExpandPath = this._lastSelectedPath;
				this._fileList = this.thumbViewSelected.FileList;
			}
			else
			{
				MessageBox.Show( MessageResource.DiskSpace, MessageResource.DiskSpaceCaption );
				this.DialogResult = DialogResult.None;
			}
		}

		/// <summary>
		/// Passes only when free space, minus what the temporary folder already holds, exceeds the
		/// total size of the chosen files by more than 10 percent.
		/// </summary>
		private bool CheckFreeSpace()
		{
			// 必要な量を求める
			ulong needSpace = 0;
			// Sums file sizes as ulong.
			foreach( string filePath in this.thumbViewSelected.FileList )
			{
				needSpace += TilingUtility.GetSize( filePath );
			}

			// ディスク空き容量 - 作業用フォルダのサイズが必要量より大きいかどうか
			ulong diskFreeSpace = this.GetFreeSpace();
			ulong temporarySize = TemporaryFolder.GetSize();
			// This guard keeps the ulong subtraction below from wrapping around.
			if( diskFreeSpace < temporarySize )
			{
				return false;
			}
			ulong freeSpace = diskFreeSpace - temporarySize;
			// The product is a double; needing 1,000 MB requires more than 1,100 MB left after
			// subtracting the temporary folder.
			return freeSpace > needSpace * 1.1;
		}

		// ディスクの空き容量を取得する
		private UInt64 GetFreeSpace()
		{
			try
			{
				// The first two characters of the executable's path, e.g. "C:" from "C:\Apps",
				// pick the drive to query.
				string queryPath = Application.StartupPath.Substring( 0, 2 );

				UInt64 lpFreeBytesAvailable;
				UInt64 lpTotalNumberOfBytes;
				UInt64 lpTotalNumberOfFreeBytes;

				Win32API.Kernel32.GetDiskFreeSpaceEx( queryPath, out lpFreeBytesAvailable, out lpTotalNumberOfBytes, out lpTotalNumberOfFreeBytes );

				// Returns the bytes available to the calling user; on an exception 0 is returned,
				// which makes CheckFreeSpace return false.
				return lpFreeBytesAvailable;
			}
			catch
			{
				return 0;
			}
		}

		/// <summary>
		/// ツリービューを初期化する
		/// </summary>
		private void timerInitTreeView_Tick( object sender, System.EventArgs e )
		{
			// Stopped first so the default selection runs only once.
			this.timerInitTreeView.Stop();
			this.SelectDefaultNode();
		}

		/// <summary>
		/// The string payload names the source view; drop handlers act on it instead of on file
		/// data.
		/// </summary>
		private void thumbnailAll_MouseDown( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			if( e.Button == MouseButtons.Left )
			{
				this.DoDragDrop( "thumbnailAll", DragDropEffects.All );
			}
		}

		/// <summary>
		/// A left-button move starts a drag carrying the text "thumbnailAll".
		/// </summary>
		private void thumbnailAll_MouseMove( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			if( e.Button == MouseButtons.Left )
			{
				this.DoDragDrop( "thumbnailAll", DragDropEffects.All );
			}
		}

        /// <summary>
        /// Any string payload is accepted as a move.
        /// </summary>
        private void thumbnailAll_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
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

		/// <summary>
		/// Dropping from the selected view onto the folder view removes the selected items from the
		/// selected view.
		/// </summary>
		private void thumbnailAll_DragDrop( object sender, System.Windows.Forms.DragEventArgs e )
		{
			if( e.Data.GetDataPresent( typeof( string ) ) )
			{
				string senderName = (string)e.Data.GetData( typeof( string ) );
				if( senderName == "thumbnailSelected" )
				{
					// サムネイルからサムネイルへのドロップの場合は
					// 選択された物の削除扱い
					this.buttonDeleteSelected_Click( null, null );
				}
			}
		}

		private void thumbnailSelected_MouseDown( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			if( e.Button == MouseButtons.Left )
			{
				this.DoDragDrop( "thumbnailSelected", DragDropEffects.All );
			}
		}

        /// <summary>
        /// Wired to the selected view, so its drags carry "thumbnailSelected".
        /// </summary>
        private void thumbnail_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.DoDragDrop("thumbnailSelected", DragDropEffects.All);
            }
        }

		/// <summary>
		/// Any string payload is accepted as a move; the source is checked only on drop.
		/// </summary>
		private void thumbnailSelected_DragEnter( object sender, System.Windows.Forms.DragEventArgs e )
		{
			if( e.Data.GetDataPresent( typeof( string ) ) )
			{
				string senderName = (string)e.Data.GetData( typeof( string ) );

				e.Effect = System.Windows.Forms.DragDropEffects.Move;
			}
			else
			{
				e.Effect = System.Windows.Forms.DragDropEffects.None;
			}
		}


		/// <summary>
		/// Dropping from the folder view adds its selected files, with the same duplicate check as
		/// the add button.
		/// </summary>
		private void thumbnailSelected_DragDrop( object sender, System.Windows.Forms.DragEventArgs e )
		{
			if( e.Data.GetDataPresent( typeof( string ) ) )
			{
				string senderName = (string)e.Data.GetData( typeof( string ) );
				if( senderName == "thumbnailAll" )
				{
					this.buttonAddSelected_Click( null, null );
				}
			}
		}

		private void FormFileSelecter_SizeChanged( object sender, System.EventArgs e )
		{
			// Keeps 300 pixels for the right side, e.g. a 1000-wide panelMain lets the left tab
			// control grow to 700.
			this.tabControlAllFolder.MaximumSize = new Size( this.panelMain.Width - 300, 0 );
		}

		private void tabControlAllFolder_SizeChanged( object sender, System.EventArgs e )
		{
			// Keeps 100 pixels beside the tree, e.g. a 700-wide tab control lets the tree grow to
			// 600.
			this.treeViewAllFolder.MaximumSize = new Size( this.tabControlAllFolder.Width - 100, 0 );
		}

		/// <summary>
		/// サムネイルのアイコン表示が大きい、小さいの変更
		/// </summary>
		private void radioView_CheckedChanged( object sender, System.EventArgs e )
		{
			// Both views switch together; both radios are wired here, so one change fires it
			// twice.
			if( this.radioThumbnail.Checked == true )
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
		#endregion

		#region Delegate
		/// <summary>
		/// Signature used by UpdateThumbnailThread to marshal UpdateThumbnailDelegateMain onto the
		/// UI thread.
		/// </summary>
		private delegate void UpdataThumbnailDelegate();
		#endregion

	}

}
