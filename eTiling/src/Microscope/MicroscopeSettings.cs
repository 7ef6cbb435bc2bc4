namespace eTiling.Microscope
{
    /// <summary>
    /// 顕微鏡設定
    /// </summary>
    internal class MicroscopeSettings
    {
        /// <summary>
        /// レンズ
        /// </summary>
        private Lens[] lenses;

        /// <summary>
        /// レンズを取得・設定する
        /// </summary>
        public Lens[] Lenses
        {
            // May be null when no settings file exists.
            get { return this.lenses; }
            set { this.lenses = value; }
        }
    }
}
