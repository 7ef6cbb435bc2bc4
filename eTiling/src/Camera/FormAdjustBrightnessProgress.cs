/*
 * A modeless wait dialog whose lower label shows a growing row of dots. The caller calls
 * UpdateStatus once for each step of progress, and each call advances a counter that wraps back to
 * zero, rebuilds the dots from it and repaints at once.
 */
using System.Text;
using System.Windows.Forms;
using eTiling.Resources;

namespace eTiling.Camera
{
	/// <summary>
	/// 明るさ調整実行中の進捗表示ダイアログ
	/// </summary>
	public class FormAdjustBrightnessProgress : Form
	{
		#region フィールド
		/// <summary>
		/// 進捗状態
		/// </summary>
		private int status;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblProgress;
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FormAdjustBrightnessProgress()
		{
			InitializeComponent();

			// Clears the designer text so the first frame shows no dots.
			this.lblProgress.Text = "";

			ApplicationUIControlFont.SetApplicationFont(this);

			ApplicationScale.AutoFormScale(this);
		}
		#endregion

		#region メソッド
		/// <summary>
		/// 進捗表示を更新する。
		/// </summary>
		public void UpdateStatus()
		{
			//----状態を進める
			status++;

			// The counter runs 1 to 5 and then wraps to 0, so successive calls show 3, 6, 9, 12
			// and 15 dots and then an empty label.
			if (5 < status)
			{
				//----ローテーション
				status = 0;
			}

			//----表示文字列を作る。
			StringBuilder text = new StringBuilder();
			for (int i = 0; i  < status; i++)
			{
				text.Append("...");
			}

			//----表示する
			this.lblProgress.Text = text.ToString();

			//----再描画
			this.Refresh();
		}
		#endregion

		#region プログラム・ハンドラー
		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAdjustBrightnessProgress));
			this.label1 = new System.Windows.Forms.Label();
			this.lblProgress = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// lblProgress
			// 
			resources.ApplyResources(this.lblProgress, "lblProgress");
			this.lblProgress.Name = "lblProgress";
			// 
			// FormAdjustBrightnessProgress
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ControlBox = false;
			this.Controls.Add(this.lblProgress);
			this.Controls.Add(this.label1);
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FromAdjustBrightnessProgress";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion プログラム・ハンドラー
	}
}
