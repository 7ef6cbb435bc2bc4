/*
 * Builds group tiling file names from the prefix, "_Group", a zero-padded number and the extension
 * chosen by format code. CreateSampleFileName previews number 1 on a clone loaded from the
 * properties, so this instance is left unchanged.
 */
namespace eTiling.CaptureFileNames
{
    /// <summary>
    /// グループタイリング時のファイル名生成器
    /// </summary>
    internal class GroupTilingFileNameCreator : ISampleFileNameCreator
    {
        public GroupTilingFileNameCreator() { }

        public int FileFormat { get; set; }

        /// <summary>
        /// サンプルとして表示するためのファイル名を作成する。
        /// アプリケーションプロパティの値をもとに作成しデータの出力は行わない
        /// </summary>
        /// <returns>作成したファイル名</returns>
        public string CreateSampleFileName(CaptureFileNameProperties prop)
        {
            var nameCreator = this.Clone();
            nameCreator.SetProperties(prop);
            return nameCreator.CreateFileName(1);
        }

        public GroupTilingFileNameCreator Clone()
        {
            // Copies all three settings, so the clone produces the same names as this instance.
            return new GroupTilingFileNameCreator()
            {
                Prefix = this.Prefix,
                IndexDigit = this.IndexDigit,
                FileFormat = this.FileFormat,
            };
        }

        /// <summary>
        /// 設定データを取得し、動的データメンバで保持する
        /// </summary>
        public void SetProperties(CaptureFileNameProperties props)
        {
            // These are the only three settings the class has, and all of them come from the
            // properties.
            this.Prefix = props.Prefix;
            this.IndexDigit = props.IndexDigit;
            this.FileFormat = props.FormatMode;
        }

        /// <summary>
        /// マルチタイリング用のファイル名（拡張子なし）を作成する
        /// </summary>
        /// <param name="fileNum">タイリング数</param>
        public string CreateFileNameWithoutExtension(int fileNum)
        {
            // With prefix "Map" and IndexDigit 3, number 2 gives "Map_Group002"; a number wider
            // than IndexDigit is kept whole, not cut.
            return string.Format("{0}_Group{1}", this.Prefix, fileNum.ToString("D" + this.IndexDigit.ToString()));
        }

        /// <summary>
        /// マルチタイリング用のファイル名を作成する
        /// </summary>
        /// <param name="fileNum">タイリング数</param>
        public string CreateFileName(int fileNum)
        {
            string ret = this.CreateFileNameWithoutExtension(fileNum);

            // Format code 2, for example, turns "Map_Group002" into "Map_Group002.tif".
            ret += CaptureFileNameUtil.GetExtension(this.FileFormat);

            return ret;
        }

        /// <summary>
        /// 測定を行ったＭＡＰ番号時のプレフィックス名
        /// </summary>
        public string Prefix { get; set; } = "";

        /// <summary>
        /// ファイル名の桁数
        /// </summary>
        public int IndexDigit { get; set; } = 3;
    }
}
