namespace MiraTo.Imaging.Iac
{
    public partial class ApplicationExecuterData
    {
        /// <summary>起動したアプリケーションのウィンドウを表示するかどうか。</summary>
        public bool ShowWindow { get; set; }

        /// <summary>転送の完了を待つかどうか。</summary>
        public bool Synchronize { get; set; }

        /// <summary>アプリケーションの起動を待つ時間 [ms]。</summary>
        public int WaitTime { get; set; }
    }
}
