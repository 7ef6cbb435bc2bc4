namespace eTiling.XD {
partial class MultiImageControl {
	private System.ComponentModel.IContainer components = null;

	protected override void Dispose(bool disposing) {
		if (disposing && (components != null)) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}
	#region コンポーネント デザイナで生成されたコード

	/// <summary>
	/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
	/// コード エディタで変更しないでください。
	/// </summary>
	private void InitializeComponent() {
		this.components = new System.ComponentModel.Container();
		this.timer1 = new System.Windows.Forms.Timer(this.components);
		this.SuspendLayout();
		// 
		// timer1
		// 
		this.timer1.Interval = 50;
		this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
		// 
		// MultiImageControl
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.AutoScroll = true;
		this.DoubleBuffered = true;
		this.Name = "MultiImageControl";
		this.Size = new System.Drawing.Size(561, 435);
		this.Paint += new System.Windows.Forms.PaintEventHandler(this.MultiImageControl_Paint);
		this.Scroll += new System.Windows.Forms.ScrollEventHandler(this.MultiImageControl_Scroll);
		this.ResumeLayout(false);

	}

	#endregion

	private System.Windows.Forms.Timer timer1;
}
}
