/*
 * Writes tiling results as a Shift_JIS text file with one line per image. Each line holds the file
 * name without its folder, then the X and Y offsets, separated by tabs.
 */
using System.IO;
using System.Text;
using MiraTo.Imaging;

namespace eTiling.CircuitAnalysisSystem
{
    /// <summary>
    /// プロジェクトの管理を行う
    /// </summary>
    /// <remarks>
    /// エンコード方法の独立のみのため、Web推奨クラスとして作成。
    /// </remarks>
    public class ProjectPersister
    {
        #region 定数
        /// <summary>
        /// エンコード
        /// </summary>
        private const string Encode = "Shift_JIS";
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ProjectPersister()
        {
        }

        #endregion

        #region publicメソッド
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="strFileName">ファイル名</param>
        /// <param name="images">画像リスト</param>
        public void Save(string strFileName, ThumbDibImage[] images)
        {
            // Returns without creating or touching the file when there are no images.
            if (images == null || images.Length == 0)
            {
                return;
            }

            StreamWriter writer = null;
            try
            {
                // The second argument false overwrites any existing file instead of appending to
                // it.
                writer = new StreamWriter(strFileName, false, Encoding.GetEncoding(Encode));
                for (int i = 0; i < images.Length; i++)
                {
                    string name = new System.IO.FileInfo(images[i].SourceFilePath).Name;
                    // Each line ends with CRLF; for example, an image at C:\w\RAW00001.bmp with
                    // offset (120, -8) gives "RAW00001.bmp\t120\t-8".
                    string line = string.Format("{0}\t{1}\t{2}\r\n",
                        name, images[i].Offset.X.ToString(), images[i].Offset.Y.ToString());
                    writer.Write(line);
                }
                writer.Flush();
            }
            finally
            {
                // The writer is closed even when writing throws; it stays null only if opening the
                // file failed.
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }
        #endregion
    }
}
