namespace eTiling.SV
{
    internal class SVFormFocusComposite : MiraTo.Imaging.MFocus.FormFocusComposite
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
		private System.ComponentModel.IContainer components = null;

		private SVFormFocusComposite() { InitializeComponent(); }

		public SVFormFocusComposite(MiraTo.Camera.VcamHelperEx vcamHelper) : this() { Initialize(vcamHelper); }

		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SVFormFocusComposite));
            this.SuspendLayout();
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "SVFormFocusComposite";
            this.ShowIcon = false;
            this.ResumeLayout(false);
		}
	}
}
