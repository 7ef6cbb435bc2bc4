/*
 * Holds the folder, file type and quality used when splitting combined data for export. Load reads
 * three of them from the DividedExport section of ProfileExport.ini in the application data
 * folder, and Save writes them back. The project name is kept only in memory.
 */
using System;

namespace eTiling
{
    /// <summary>
    /// 「統合データの分割保存」設定のiniファイル情報を扱う。
    /// <para></para>
    /// [*.cs]内での異なるクラスに同じメソッド名を定義する設計を避ける
    /// 参照：ProfileExport.cs
    /// </summary>
    public class DividedFileExportProperties
    {
        /// <summary>
        /// フォルダパス
        /// </summary>
        private String _strFolderPath;

        /// <summary>
        /// ファイル名
        /// </summary>
        private String _strName;

        /// <summary>
        /// ファイルタイプ
        /// </summary>
        private int _fileType;

        /// <summary>
        /// Output quality; Load sets -1 when the ini gives no value.
        /// </summary>
        private int _quality;

        /// <summary>
        /// 結合データの出力先を取得／設定します
        /// </summary>
        public String FolderPath
        {
            get { return _strFolderPath; }
            set { _strFolderPath = value; }
        }

        /// <summary>
        /// 出力するファイルのファイル名を取得／設定します
        /// </summary>
        public String ProjectName
        {
            get { return _strName; }
            set { _strName = value; }
        }

        /// <summary>
        /// 出力するファイルの種類を取得／設定します
        /// </summary>
        public int FileType
        {
            get { return _fileType; }
            set { _fileType = value; }
        }

        /// <summary>
        /// 出力する画質を取得／設定します
        /// </summary>
        public int Quality
        {
            get { return _quality; }
            set { _quality = value; }
        }

        /// <summary>
        /// カレントユーザーの、e-Tilingの統合データの分割設定を取得する。
        /// ini形式のファイルとして保存されている。
        /// <para></para>
        /// [ファイル詳細]
        /// [DividedExport]
        /// FolderPath=
        /// FileType=-1
        /// Quality=-1
        /// </summary>
        public void Load()
        {
            MiraTo.Profile.Ini ini = new MiraTo.Profile.Ini(ApplicationSetting.CombineAppDataFolder("ProfileExport.ini"));
            _strFolderPath = ini.GetValue("DividedExport", "FolderPath", "");
            // FileType and Quality fall back to -1 and FolderPath to an empty string, the defaults
            // passed here.
            _fileType = ini.GetValue("DividedExport", "FileType", -1);
            _quality = ini.GetValue("DividedExport", "Quality", -1);
            // ProjectName is cleared on every Load because Save never writes it, so a name from an
            // earlier export does not carry over.
            _strName = null;
        }

        /// <summary>
        /// カレントユーザーの設定を保存する。
        /// ini形式のファイルとして保存される。
        /// </summary>
        public void Save()
        {
            // Writes to the same file and section Load reads; ProjectName is not stored.
            MiraTo.Profile.Ini ini = new MiraTo.Profile.Ini(ApplicationSetting.CombineAppDataFolder("ProfileExport.ini"));
            ini.SetValue("DividedExport", "FolderPath", _strFolderPath);
            ini.SetValue("DividedExport", "FileType", _fileType);
            ini.SetValue("DividedExport", "Quality", _quality);
        }
    }
}
