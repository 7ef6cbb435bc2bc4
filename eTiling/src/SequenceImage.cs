/*
 * Holds the data for one image cut from an imported large joined picture: the name it is saved
 * under, the source path, its relative offset on import, a stage location and its serial number.
 * Every value is fixed by the constructor, and only four of them can be read back.
 */
namespace eTiling
{
    public class SequenceImage
    {
        private string _filePath;
        private string _srcFilePath;
        private System.Drawing.Point _offset;
        private System.Drawing.Point _stageLocation;
        private int _sequenceNumber;

        /// <summary>
        /// The values are stored without checks; the two Point arguments are structs, so they are
        /// copied rather than shared.
        /// </summary>
        public SequenceImage(string filePath, string srcFilePath, System.Drawing.Point offset, System.Drawing.Point stageLocation, int sequenceNumber)
        {
            _filePath = filePath;
            _srcFilePath = srcFilePath;
            _offset = offset;
            _stageLocation = stageLocation;
            _sequenceNumber = sequenceNumber;
        }

        /// <summary>
        /// 保存するときのファイル名
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        /// <summary>
        /// 取り込んだ大判連結画像のパス
        /// </summary>
        public string SrcFilePath
        {
            get { return _srcFilePath; }
            set { _srcFilePath = value; }
        }

        /// <summary>
        /// 取り込むときの画像の相対位置
        /// </summary>
        public System.Drawing.Point Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        /// <summary>
        /// 画像通し番号
        /// </summary>
        public int SequenceNumber
        {
            get { return _sequenceNumber; }
            set { _sequenceNumber = value; }
        }
    }
}
