using System.Collections.Generic;
using System.IO;

namespace eTiling.FileIO
{
    /// <summary>
    /// VK6/VK7ファイルデータ管理
    /// Vk6FileDataManager
    /// </summary>
    internal static class Vk6FileDataManager
    {
        // 登録されているファイル一覧を取得。
        // VK6ファイルのパスがキー
        // The dictionary of registered Vk6file.
        // Key is the Vk6file path.
        public static string[] Files
        {
            get
            {
                lock (datas)
                {
                    List<string> ret = new List<string>();
                    foreach (string file in datas.Keys)
                    {
                        ret.Add(file);
                    }

                    return ret.ToArray();
                }
            }
        }

        // 情報ファイル保存フォルダのパスを取得
        // Get the path of the directory that the files are saved.
        public static string TempFolderPath
        {
            get
            {
                return tempFolder;
            }
        }

        // メンバ変数
        #region All members of Vk6FileDataManager

        // （kye:VK6ファイルのパス、value:Vk6FileData）
        // A Dictionary of registered Vk6FileData.
        // （kye:VK6ファイルのパス、value:Vk6FileData）
        private static Dictionary<string, Vk6FileData> datas
            = new Dictionary<string, Vk6FileData>();

        // 情報保持するディレクトリのパス。
        // 情報ファイル追加時、設定のみを行って実際にはディレクトリは作成されない
        // Path of directory that the Vk6FileData are contained.
        // If the Vk6FileData are added, just set the value at that time. The directory is not created at that time.
        private static string tempFolder = null;

        #endregion

        // メソッド
        #region All methods of Vk6FileDataManager

        /// <summary> 
        /// 初期化
        /// Initialize
        /// </summary>
        /// <param name="tempFolderPath">VK6ファイルを展開したファイルを置くディテクトリパスを設定。</param>
        public static void Initialize(string tempFolderPath)
        {
            tempFolder = tempFolderPath;
        }


        /// <summary>
        /// 情報ファイルの展開ファイル全て削除
        /// </summary> 
        public static void Uninitialize()
        {
            // 展開ファイルを削除する
            ClearFileData();

            // 作業用ディレクトリを削除する
            if (Directory.Exists(tempFolder))
            {
                Directory.Delete(tempFolder, true);
            }
        }

        /// <summary>
        /// VK6ファイルを展開して、
        /// 保存先（tempFolder）に展開ファイルを保存する。
        /// 
        /// Extract archive file of VK6,
        /// and, save the file to tempFolder.
        /// </summary>
        /// <param name="filePath">VK6ファイルパス。
        /// Path of the VK6 file path</param>
        /// <returns>VK6ファイルを展開して作ったファイル
        /// File created by extracting the VK6 file path.</returns>
        public static Vk6FileData GetFileData(string filePath)
        {
            Vk6FileData data = null;

            // 読み込み済みのファイルを取り合えす取得
            // Get Vk6FileData of filePath if exist.
            lock (datas)
            {
                // Lookup is by exact string, so different spellings of one path get separate
                // entries and separate extractions.
                if (!datas.ContainsKey(filePath))
                {
                    // The work dir argument is accepted but not stored. Load creates its own
                    // numbered subfolder under tempFolder.
                    data = new Vk6FileData(filePath, tempFolder, tempFolder);
                    datas.Add(filePath, data);
                }
                else
                {
                    data = datas[filePath];
                }
            }

            // 展開してなければ展開する
            // Extraxt archive file of VK6 if not extracted.
            if (!data.IsLoad)
            {
                // Exceptions from Load propagate to the caller, while the unloaded entry stays
                // cached for a later retry.
                data.Load();
            }

            return data;
        }

        /// <summary>
        /// 既にVk6ファイルはロード済みかどうかを判断する
        /// </summary>
        /// <param name="filePath">Vk6ファイルのパス</param>
        /// <returns>判定結果</returns>
        public static bool IsLoad(string filePath)
        {
            Vk6FileData data = null;
            lock (datas)
            {
                if (!datas.TryGetValue(filePath, out data))
                {
                    return false;
                }
            }

            return data.IsLoad;
        }

        /// <summary>
        /// ファイルのキャッシュデータを削除する。
        /// Remove cache of the file.
        /// </summary>
        /// <param name="filePath">データを削除するVk6ファイルのパス。
        /// Path of Vk6 file to be removed cached data.</param>
        public static void ReleaseFileData(string filePath)
        {
            // データを取り合えす取得。
            // Get data first.
            Vk6FileData data = null;
            lock (datas)
            {
                if (!datas.TryGetValue(filePath, out data))
                {
                    // データが登録されてない場合。
                    // If the data not exist.
                    return;
                }

                // データを登録リストから削除する。
                // Remove the data from registered list.
                datas.Remove(filePath);
            }

            // データの削除を行う。
            // Release the data.
            data.Release();
        }


        /// <summary>
        /// 全てのファイルのキャッシュデータを削除する。
        /// Remove cache of all files.
        /// </summary>
        public static void ClearFileData()
        {
            // 保存先が分からない場合は削除作業は行わない
            // Not to remove if the directory is not specified.
            if (string.IsNullOrEmpty(tempFolder))
            {
                return;
            }

            List<Vk6FileData> removeList = new List<Vk6FileData>();
            lock (datas)
            {
                foreach (Vk6FileData data in datas.Values)
                {
                    removeList.Add(data);
                }

                // 登録ファイルを削除する
                // Remove the registered data.
                datas.Clear();
            }

            // 削除場所を特定しているので、
            // ファイルの削除に失敗したかのオーバーヘッドを
            // 軽減するために、同期処理させる
            removeList.ForEach((data) => data.Release());
        }

        /// <summary>
        /// 指定したファイル以外のデータを削除する。
        /// The data of the files are removed except the specified file.
        /// </summary>
        /// <param name="files">保持するファイル。
        /// The files to be retained.</param>
        public static void ClearFileDataWithout(string[] files)
        {
            // 保存先が分からない場合は削除作業は行わない
            // Not to remove if the directory is not specified.
            if (string.IsNullOrEmpty(tempFolder))
            {
                return;
            }

            List<string> removeList = new List<string>();
            lock (datas)
            {
                foreach (string file in datas.Keys)
                {
                    // Keys are matched by exact string, and a null files array throws here.
                    if (System.Array.IndexOf(files, file) < 0)
                    {
                        removeList.Add(file);
                    }
                }
            }

            // ファイルデータ削除
            // Remove the data.
            foreach (string file in removeList)
            {
                // Each removal takes the lock again and is skipped if another thread already
                // released that file.
                ReleaseFileData(file);
            }
        }

        /// <summary>
        /// 展開ファイルのパスを指定して
        /// Vk6FileDataを取得する。
        /// </summary>
        /// <param name="extractedFilePath"></param>
        /// <returns></returns>
        public static Vk6FileData GetFileDataByExpectedFile(string extractedFilePath)
        {
            List<Vk6FileData> removeList = new List<Vk6FileData>();
            lock (datas)
            {
                // A snapshot is taken so that ExtractedFile, which takes each instance's lock, is
                // not read while the dictionary lock is held.
                foreach (var data in datas.Values)
                {
                    removeList.Add(data);
                }
            }

            foreach (var remove in removeList)
            {
                // Comparison is exact and case-sensitive. The first match in enumeration order is
                // returned.
                if (remove.ExtractedFile == extractedFilePath) return remove;
            }

            return null;
        }
        #endregion
    }
}
