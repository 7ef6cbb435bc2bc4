/*
 * Modal dialog that asks the user to pick a tiling mode and reports it as an integer through
 * TilingMode. Every button has a DialogResult, so a single click both stores that button's mode
 * code in _tilingMode and closes the dialog; callers read TilingMode after it returns. The
 * constructor can drop the demo button, then applies the shared font and scale helpers, and OnLoad
 * centres the form on its owner.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace eTiling
{
	/// <summary>
	/// FormTilingModeSelection の概要の説明です。
	/// </summary>
	public class FormTilingModeSelection : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button ultraButtonFreeMode;
		private System.Windows.Forms.Button ultraButtonGridMode;
		private System.Windows.Forms.Button ultraButtonManual;
		private System.Windows.Forms.ImageList imageList24x24;
		private System.Windows.Forms.Button ultraButtonDemo;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button ultraButtonTilingSetting;
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Mode code set by the clicked button: 0 cancel, 1 free, 2 grid, 3 manual, 4 demo, 5
		/// tiling setting. It starts at 0, so closing from the title bar also reads as cancel.
		/// </summary>
		private int _tilingMode;

		public FormTilingModeSelection( bool demo )
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			if( demo == false ){
				// Without demo, the form shrinks by the gap between the cancel and tiling-setting
				// button bottoms (e.g. bottoms 250 and 210 cut 40 pixels), and cancel moves to a
				// fixed spot in the freed area.
				int formHeight = this.Height - ( buttonCancel.Bottom - ultraButtonTilingSetting.Bottom );
				this.Size = new Size( this.Width, formHeight );
				buttonCancel.Location = new Point( 184, 196 );
				ultraButtonDemo.Visible = false;
			}

			// Runs after the demo adjustment, so that shrink and the fixed cancel position use
			// designer coordinates from before any font or scale change.
			ApplicationUIControlFont.SetApplicationFont( this );
			ApplicationScale.AutoFormScale( this );
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormTilingModeSelection));
			this.ultraButtonFreeMode = new System.Windows.Forms.Button();
			this.ultraButtonGridMode = new System.Windows.Forms.Button();
			this.ultraButtonManual = new System.Windows.Forms.Button();
			this.imageList24x24 = new System.Windows.Forms.ImageList(this.components);
			this.ultraButtonDemo = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.ultraButtonTilingSetting = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// ultraButtonFreeMode
			//
			this.ultraButtonFreeMode.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.ultraButtonFreeMode, "ultraButtonFreeMode");
			this.ultraButtonFreeMode.Name = "ultraButtonFreeMode";
			this.ultraButtonFreeMode.Click += new System.EventHandler(this.ultraButtonFreeMode_Click);
			//
			// ultraButtonGridMode
			//
			this.ultraButtonGridMode.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.ultraButtonGridMode, "ultraButtonGridMode");
			this.ultraButtonGridMode.Name = "ultraButtonGridMode";
			this.ultraButtonGridMode.Click += new System.EventHandler(this.ultraButtonGridMode_Click);
			//
			// ultraButtonManual
			//
			this.ultraButtonManual.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.ultraButtonManual, "ultraButtonManual");
			this.ultraButtonManual.Name = "ultraButtonManual";
			this.ultraButtonManual.Click += new System.EventHandler(this.ultraButtonManual_Click);
			//
			// imageList24x24
			//
			this.imageList24x24.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList24x24.ImageStream")));
			this.imageList24x24.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList24x24.Images.SetKeyName(0, "");
			this.imageList24x24.Images.SetKeyName(1, "");
			//
			// ultraButtonDemo
			//
			this.ultraButtonDemo.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.ultraButtonDemo, "ultraButtonDemo");
			this.ultraButtonDemo.Name = "ultraButtonDemo";
			this.ultraButtonDemo.Click += new System.EventHandler(this.ultraButtonDemo_Click);
			//
			// buttonCancel
			//
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			//
			// ultraButtonTilingSetting
			//
			this.ultraButtonTilingSetting.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.ultraButtonTilingSetting, "ultraButtonTilingSetting");
			this.ultraButtonTilingSetting.Name = "ultraButtonTilingSetting";
			this.ultraButtonTilingSetting.Click += new System.EventHandler(this.ultraButtonTilingSetting_Click);
			//
			// FormTilingModeSelection
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.ultraButtonTilingSetting);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.ultraButtonDemo);
			this.Controls.Add(this.ultraButtonManual);
			this.Controls.Add(this.ultraButtonGridMode);
			this.Controls.Add(this.ultraButtonFreeMode);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormTilingModeSelection";
			this.ResumeLayout(false);

		}
		#endregion

		public int TilingMode
		{
			get{
				return _tilingMode;
			}
		}
		private void ultraButtonFreeMode_Click(object sender, System.EventArgs e)
		{
			_tilingMode = 1;
		}

		private void ultraButtonGridMode_Click(object sender, System.EventArgs e)
		{
			_tilingMode = 2;
		}

		private void ultraButtonManual_Click(object sender, System.EventArgs e)
		{
			_tilingMode = 3;
		}

		private void ultraButtonDemo_Click(object sender, System.EventArgs e)
		{
			_tilingMode = 4;
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			_tilingMode = 0;
		}

		private void ultraButtonTilingSetting_Click(object sender, System.EventArgs e)
		{
			_tilingMode = 5;
		}

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);

			// 他画面のセンターに表示
			WindowPositioning.SetLocationOnCenterOwner(this);
		}
	}
}
