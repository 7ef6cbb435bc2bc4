/*
 * Reads a launch request from the process command line and holds the values for the rest of the
 * program: a working folder, a grid of columns and rows, overlaps in X and Y, and an ordered list
 * of RAW bitmap files from that folder. Initialize must run first. It builds the single shared
 * instance, or leaves Instance null when any argument fails its check, so callers test Instance
 * for null before using it. SaveProject writes the result file into the same working folder
 * through ProjectPersister.
 */
using System;
using System.IO;
using System.Collections;
using MiraTo.Imaging;

namespace eTiling.CircuitAnalysisSystem
{
	/// <summary>
    /// CASコマンドライン引数からデータを抽出し、CAS結果を保存する
	/// </summary>
	public class CircuitAnalysisSystemBridge
	{
		#region 定数
		/// <summary>
		/// CAS結果ファイル名
		/// </summary>
        private const string ResultFileName = "Result.txt";	

		/// <summary>
        /// CAS結果プロジェクトファイル名
		/// </summary>
		private const string ResultProjectFileName = "Result.eproj";
		#endregion

		#region 静的メンバ変数
		/// <summary>
		/// インスタンス
		/// </summary>
		static CircuitAnalysisSystemBridge instance = null;
		#endregion

		#region メンバ変数
		/// <summary>
		/// 作業フォルダ
		/// </summary>
		string folder;

		/// <summary>
		/// 横方向マッチング回数
		/// </summary>
		int iGridRow;

		/// <summary>
		/// 縦方向マッチング回数
		/// </summary>
		int iGridCol;

		/// <summary>
		/// 横方向オーバーラップ量
		/// </summary>
		int iOverlapX;

		/// <summary>
		/// 縦方向オーバーラップ量
		/// </summary>
		int iOverlapY;

		/// <summary>
		/// 入力ファイルリスト
		/// </summary>
		private string[] bmpFiles;
		#endregion

		#region プロパティ
        /// <summary>
        /// インスタンス
        /// </summary>
        public static CircuitAnalysisSystemBridge Instance
        {
            get { return instance; }
        }
		
        /// <summary>
        /// CAS結果ファイルの存在を示す
        /// </summary>
        /// <returns>ファイルが存在する場合はtrue</returns>
        public bool ResultExists
        {
            // Checks for the .eproj file in the working folder, not for the text file that
            // SaveProject writes.
            get { return File.Exists(this.ProjectFileName); }
        }

        /// <summary>
        /// プロジェクトファイル名
        /// </summary>
        public string ProjectFileName
        {
            get { return Path.Combine(this.folder, ResultProjectFileName); }
        }

		/// <summary>
		/// 横方向オーバーラップ量取得
		/// </summary>
		public int OverlapX
		{
			get { return iOverlapX; }
		}

		/// <summary>
		/// 縦方向オーバーラップ量取得
		/// </summary>
		public int OverlapY
		{
			get { return iOverlapY; }
		}

		/// <summary>
		/// 横方向グリッド数取得
		/// </summary>
		public int GridRow
		{
			get { return iGridRow; }
		}

		/// <summary>
		/// 縦方向グリッド数取得
		/// </summary>
		public int GridCol
		{
			get { return iGridCol; }
		}

		/// <summary>
        /// 入力ファイルリスト取得
		/// </summary>
        public string[] Files
        {
            get { return this.bmpFiles; }
        }
		#endregion

		#region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
		private CircuitAnalysisSystemBridge()
		{
            string[] commandLine = Environment.GetCommandLineArgs();
            // Element 0 is the program path, so exactly five arguments must follow: folder, column
            // count, row count, X overlap and Y overlap.
            if (commandLine == null || commandLine.Length != 6)
            {
                throw new Exception();
            }

            if (!Directory.Exists(commandLine[1]))
            {
                throw new Exception();
            }

            DirectoryInfo info = new DirectoryInfo(commandLine[1]);
            // Convert.ToInt32 throws on text that is not a number. Like every throw in this
            // constructor, that is caught in Initialize, which leaves no instance.
            int gridCol = Convert.ToInt32(commandLine[2]);
            int gridRow = Convert.ToInt32(commandLine[3]);
            if (gridCol <= 0 || gridRow <= 0)
            {
                throw new Exception();
            }

            // The overlaps are not range checked, so zero and negative values are accepted.
            int overlapX = Convert.ToInt32(commandLine[4]);
            int overlapY = Convert.ToInt32(commandLine[5]);

            this.folder = info.FullName;
            this.iGridCol = gridCol;
            this.iGridRow = gridRow;
            this.iOverlapX = overlapX;
            this.iOverlapY = overlapY;
            // Only files matching RAW*.bmp in the top folder are considered; an empty match aborts
            // construction.
            System.IO.FileInfo[] fileInfos = info.GetFiles("RAW*.bmp");
            if (fileInfos == null || fileInfos.Length == 0)
            {
                throw new Exception();
            }

            ArrayList infos = new ArrayList();
            infos.AddRange(fileInfos);
            ArrayList files = new ArrayList();
            int count = infos.Count;
            int index = 0;
            // Collects files in order of a five-digit sequence number starting at 00000, and stops
            // at the first gap, because index moves on only when a match is found. For example,
            // with RAW00000.bmp, RAW00001.bmp and RAW00003.bmp, the first two are taken, 00002 is
            // never found, and the third file is left out.
            for (int i = 0; i < count; i++)
            {
                string number = index.ToString("00000");
                int j = 0;
                bool found = false;
                for (j = 0; j < infos.Count; j++)
                {
                    System.IO.FileInfo wfi = (System.IO.FileInfo)infos[j];
                    // A length of 12 fits "RAW", five digits and ".bmp" (3 + 5 + 4). Names of any
                    // other length are skipped, and digits are read from positions 3 to 7.
                    if (wfi.Name.Length == 12)
                    {
                        string digits = wfi.Name.Substring(3, 5);
                        if (number.CompareTo(digits) == 0)
                        {
                            found = true;
                            break;
                        }
                    }
                }

                if (found)
                {
                    files.Add(((System.IO.FileInfo)infos[j]).FullName);
                    ++index;
                }
            }
			
            if (files.Count == 0)
            {
                throw new Exception();
            }

            // The grid must be filled exactly: two columns by three rows needs six sequential
            // files, no more and no fewer.
            if (gridCol * gridRow != files.Count)
            {
                throw new Exception();
            }

            this.bmpFiles = (string[])files.ToArray(typeof(string));
		}
		#endregion

		#region 静的メソッド
        /// <summary>
        /// インスタンスの初期化
        /// </summary>
        public static void Initialize()
        {
            try
            {
                // Any exception raised while parsing the arguments or reading the folder is
                // swallowed here, and the instance is set to null.
                CircuitAnalysisSystemBridge.instance = new CircuitAnalysisSystemBridge();
            }
            catch
            {
                // CAS起動パラメータが正しくない場合は作成しない。
                CircuitAnalysisSystemBridge.instance = null;
            }
        }
        #endregion

		#region publicメソッド
		/// <summary>
		/// インスタンスの解放
		/// </summary>
		public static void Reset()
		{
			// Clears the shared instance, so Instance returns null until Initialize runs again.
			instance = null;
		}

        /// <summary>
        /// 結果保存
        /// </summary>
        /// <param name="images"></param>
		public void SaveProject(ThumbDibImage[] images)
		{
            // Writes Result.txt into the working folder; ProjectPersister does nothing when images
            // is null or empty.
            string resultPath = System.IO.Path.Combine(this.folder, ResultFileName);
            ProjectPersister persister = new ProjectPersister();
            persister.Save(resultPath, images);
		}
		#endregion
	}
}
