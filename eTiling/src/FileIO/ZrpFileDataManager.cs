/*
 * Keeps one ZrpFileData per file path in a static dictionary, all sharing the temp folder and the
 * loader path set by Initialize. GetFileData creates an entry on first request and makes sure it
 * is extracted. ReleaseFileData disposes one entry, ClearFileData disposes all of them, and
 * Uninitialize also deletes the temp folder. Every access to the dictionary locks it.
 */
using System.Collections.Generic;
using System.IO;

namespace eTiling.FileIO {
	/// <summary>
	/// ファイルデータ管理静的クラス
	/// データ形式ごとのデータ取扱ロジックを保存する。
	/// </summary>
	static class ZrpFileDataManager {
		#region フィールド
		/// <summary>
		/// 現在管理中のデータ
		/// </summary>
		private static Dictionary<string, ZrpFileData> datas = new Dictionary<string, ZrpFileData>();
		/// <summary>
		/// 一時データフォルダ
		/// ファイルデータマネージャーの初期化処理にてパスが設定される。
		/// </summary>
		private static string tempFolder = null;
		#endregion

		#region プロパティ
		/// <summary>
		/// ファイルを取り扱える状態か
		/// </summary>
		public static bool AllowLoadFile {
			// Requires both a non-empty path and an existing file, which is the same check
			// ExtractImageFiles makes before starting the loader.
			get { return !string.IsNullOrEmpty(ZrpFileData.FileLoaderPath) && File.Exists(ZrpFileData.FileLoaderPath); }
		}
		/// <summary>
		/// 読み込んでいるファイルパスの一覧を返す。
		/// </summary>
		public static string[] Files {
			get {
				lock (datas) {
					List<string> list = new List<string>();
					foreach (string path in datas.Keys) {
						list.Add(path);
					}
					return list.ToArray();
				}
			}
		}
		/// <summary>
		/// 一時データフォルダのパスを取得します
		/// </summary>
		public static string TempFolderPath {
			get { return tempFolder; }
		}
		#endregion

		#region 初期化・終了処理
		/// <summary>
		/// 静的クラスを初期化します。
		/// </summary>
		/// <param name="fileLoaderPath">ファイルローダーパス</param>
		/// <param name="tempFoldePath">一時データフォルダパス</param>
		public static void Initialize(string fileLoaderPath, string tempFoldePath) {
			// ファイルローダーパスの保存
			ZrpFileData.FileLoaderPath = fileLoaderPath;
			// 一時データフォルダパスの保存
			tempFolder = tempFoldePath;
		}

		/// <summary>
		/// 静的クラスの終了処理を行います。
		/// </summary>
		public static void Uninitialize() {
			// 現在管理中のデータを解放する
			ClearFileData();
			// 保管している一時データフォルダを消去する。
			if (Directory.Exists(tempFolder)) {
				Directory.Delete(tempFolder, true);
			}
		}
		#endregion

		#region 管理メソッド
		/// <summary>
		/// ファイルデータを取得する
		/// </summary>
		/// <param name="filePath">ファイルデータパス</param>
		/// <returns>ファイルデータ</returns>
		public static ZrpFileData GetFileData(string filePath) {
			ZrpFileData data = null;
			lock (datas) {
				// Keys are compared exactly as given, so two spellings of the same path give two
				// separate entries.
				if (datas.ContainsKey(filePath)) {
					data = datas[filePath];
				} else {
					data = new ZrpFileData(filePath, tempFolder);
					datas.Add(filePath, data);
				}
			}
			// ファイルを展開する
			lock (data) {
				if (!data.IsImagesExtracted) {
					data.ExtractImageFiles();
				}
			}
			return data;
		}
		/// <summary>
		/// 指定したファイルデータを開放する
		/// </summary>
		/// <param name="filePath">ファイルデータファイル</param>
		public static void ReleaseFileData(string filePath) {
			lock (datas) {
				if (datas.ContainsKey(filePath)) {
					datas[filePath].Dispose();
					datas.Remove(filePath);
				}
			}
		}
		/// <summary>
		/// 保持しているファイルデータすべてを破棄する。
		/// </summary>
		public static void ClearFileData() {
			// Without Initialize there is no temp folder, and nothing is cleared.
			if (string.IsNullOrEmpty(tempFolder)) {
				return;
			}
			lock (datas) {
				foreach (ZrpFileData data in datas.Values) {
					data.Dispose();
				}
				datas.Clear();
				DirectoryInfo tempdir = new DirectoryInfo(tempFolder);
				if (tempdir.Exists) {
					// Besides each entry's own folder, every subfolder left in the temp folder is
					// deleted; files directly inside it stay.
					foreach (DirectoryInfo dir in tempdir.GetDirectories()) {
						dir.Delete(true);
					}
				}
			}
		}
		#endregion
	}
}
