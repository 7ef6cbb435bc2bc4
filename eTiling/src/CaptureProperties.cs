/*
 * Holds the folder where captured images are saved, the file-naming settings for capture and
 * tiling output, and the subdirectory mode, and stores them in the "SaveFile" section of a shared
 * INI profile. LoadParameter and SaveParameter each open the profile, handle the folder path, then
 * call the same private helper twice: once with the capture keys and once with the tiling keys.
 * The tiling pass has no append-position key. CreateFolderPath builds the target folder from the
 * stored folder and subdirectory mode. Clone calls Clone on both file-name property objects rather
 * than copying their references.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using MiraTo.Profile;

namespace eTiling
{
    /// <summary>
    /// 撮像保存プロパティ.
    /// </summary>
    [Serializable]
    public class CaptureProperties : ICloneable
    {
        /// <summary>
        /// 撮像保存フォルダパス.
        /// </summary>
        public string FolderPath
        {
            get
            {
                return _strCaptureFolderPath;
            }
            set
            {
                _strCaptureFolderPath = value;
            }
        }
        /// <summary>
        /// ファイル保存属性.
        /// </summary>
        public CaptureFileNameProperties CaptureFileNameProperties
        {
            get
            {
                return _capgureFileNameProperties;
            }
            set
            {
                // Null is rejected with a plain Exception. This lets CreateFolderPath, Clone and
                // the load/save helpers dereference this object without checking it.
                if (value == null)
                    throw new Exception();

                _capgureFileNameProperties = value;
            }
        }
        /// <summary>
        /// ファイル保存属性.
        /// </summary>
        public CaptureFileNameProperties TilingFileNameProperties
        {
            get
            {
                return _tilingFileNameProperties;
            }
            set
            {
                // Same null rule as the capture properties, for the same reason.
                if (value == null)
                    throw new Exception();

                _tilingFileNameProperties = value;
            }
        }
        /// <summary>
        /// サブディレクトリ作成属性.
        /// </summary>
        public CaptureSubDirectories SubDirectories
        {
            get
            {
                return _subDirectories;
            }
            set
            {
                _subDirectories = value;
            }
        }

        /// <summary>
        /// デフォルト撮像保存フォルダパスを取得.
        /// </summary>
        /// <returns>デフォルト撮像保存フォルダパス</returns>
        public static string GetDefaultCaptureFolderPath()
        {
            return eTiling.ApplicationSetting.DefaultCaptureFolder;
        }

        /// <summary>
        /// 撮像保存プロパティをロードする.
        /// </summary>
        public void LoadParameter()
        {
            MiraTo.Profile.Profile profile = CreateProfile();

            string defaultFolder = GetDefaultCaptureFolderPath();
            // The application default folder is passed as the fallback value for this key.
            _strCaptureFolderPath = profile.GetValue(Section, "CaptureFolder", defaultFolder);

            // The capture pass includes the append-position key. The tiling pass passes null, so
            // the helper never reads or changes AppendCapturePosition on the tiling properties.
            LoadParameter(profile, KeyPrefix, KeyIndexDigit, KeyFormatMode, KeyQuality, KeyAppendCapturePosition, _capgureFileNameProperties);
            LoadParameter(profile, KeyTilingPrefix, KeyTilingIndexDigit, KeyTilingFormatMode, KeyTilingQuality, null, _tilingFileNameProperties);

            // Stored as an int and cast with no range check. An unknown number matches no case in
            // CreateFolderPath and adds no subdirectory.
            _subDirectories = (CaptureSubDirectories)profile.GetValue(Section, "CreateSubDirectories", 0);
        }

        /// <summary>
        /// 撮像保存プロパティを保存する.
        /// </summary>
        public void SaveParameter()
        {
            // Each save creates a new Ini object on ProfileCommon.ini, just as LoadParameter does.
            // No profile instance is kept between calls.
            MiraTo.Profile.Profile profile = CreateProfile();
            
            profile.SetValue(Section, "CaptureFolder", _strCaptureFolderPath);
            
            SaveParameter(profile, KeyPrefix, KeyIndexDigit, KeyFormatMode, KeyQuality, KeyAppendCapturePosition, _capgureFileNameProperties);
            SaveParameter(profile, KeyTilingPrefix, KeyTilingIndexDigit, KeyTilingFormatMode, KeyTilingQuality, null, _tilingFileNameProperties);

            // Written as an int to match the cast in LoadParameter.
            profile.SetValue(Section, "CreateSubDirectories", (int)_subDirectories);
        }

        /// <summary>
        /// 保存フォルダパスを生成する.
        /// </summary>
        /// <param name="dateTime">時刻情報</param>
        /// <returns>フォルダパス</returns>
        public string CreateFolderPath(DateTime dateTime)
        {
            // The folder path is used as given. One subdirectory level is added after a backslash,
            // depending on the mode.
            StringBuilder folderPath = new StringBuilder(FolderPath);
            switch (SubDirectories)
            {
                case CaptureSubDirectories.TimeFolder:
                    folderPath.Append("\\");
                    // Fourteen digits with no separators: year, month, day, hour, minute, second.
                    folderPath.Append(dateTime.ToString("yyyyMMddHHmmss"));
                    break;
                case CaptureSubDirectories.PrifixFolder:
                    // Only the capture prefix is used, never the tiling prefix. With folder
                    // "D:\Data" and prefix "Image" the result is "D:\Data\Image". A null or empty
                    // prefix returns the folder unchanged.
                    if (!String.IsNullOrEmpty(CaptureFileNameProperties.Prefix))
                    {
                        folderPath.Append("\\");
                        folderPath.Append(CaptureFileNameProperties.Prefix);
                    }
                    break;
                default:
                    break;
            }

            return folderPath.ToString();
        }

        #region ICloneable
        /// <summary>
        /// ディープコピーを生成します.
        /// </summary>
        /// <returns>複製されたインスタンス</returns>
        public object Clone()
        {
            // The object initializer can set private fields because it runs inside the class.
            return new CaptureProperties
            {
                _strCaptureFolderPath = _strCaptureFolderPath,
                _capgureFileNameProperties = (CaptureFileNameProperties) _capgureFileNameProperties.Clone(),
                _tilingFileNameProperties = (CaptureFileNameProperties)_tilingFileNameProperties.Clone(),
                _subDirectories = _subDirectories,
            };
        }
        #endregion //ICloneable

        #region Private Method
        /// <summary>
        /// Created at construction so both properties start non-null. LoadParameter fills these
        /// objects in place instead of replacing them.
        /// </summary>
        private CaptureFileNameProperties _capgureFileNameProperties = new CaptureFileNameProperties();
        private CaptureFileNameProperties _tilingFileNameProperties = new CaptureFileNameProperties();

        private static MiraTo.Profile.Profile CreateProfile()
        {
            return new Ini(ApplicationSetting.CombineAppDataFolder("ProfileCommon.ini"));
        }

        private void LoadParameter(MiraTo.Profile.Profile profile, string keyPrefix, string keyDigit, string keyMode, string keyQuality, string keyAppendPosition, CaptureFileNameProperties prop)
        {
            // Used as the prefix when the key is absent from the profile.
            string DefaultPrefix = "Image";
            
            prop.Prefix = profile.GetValue(Section, keyPrefix, DefaultPrefix);
            // Clamped to 1..10, so a stored 0 loads as 1 and a stored 12 loads as 10. The default
            // is 3.
            prop.IndexDigit = profile.GetValue(Section, keyDigit, 3);
            if (prop.IndexDigit < 1)
                prop.IndexDigit = 1;
            if (10 < prop.IndexDigit)
                prop.IndexDigit = 10;

            // Clamped to 0..2, with 0 as the default. Quality below uses the same range.
            prop.FormatMode = profile.GetValue(Section, keyMode, 0);
            if (prop.FormatMode < 0)
                prop.FormatMode = 0;
            if (2 < prop.FormatMode)
                prop.FormatMode = 2;

            prop.Quality = profile.GetValue(Section, keyQuality, 0);
            if (prop.Quality < 0)
                prop.Quality = 0;
            if (2 < prop.Quality)
                prop.Quality = 2;

            // A null or empty key skips the value entirely. The property keeps whatever it held
            // before.
            if(!string.IsNullOrEmpty(keyAppendPosition))
                prop.AppendCapturePosition = profile.GetValue(Section, keyAppendPosition, false);
        }

        private void SaveParameter(MiraTo.Profile.Profile profile, string keyPrefix, string keyDigit, string keyMode, string keyQuality, string keyAppendPosition, CaptureFileNameProperties prop)
        {
            // Values are written as they are. Range clamping happens only when loading.
            profile.SetValue(Section, keyPrefix, prop.Prefix);
            profile.SetValue(Section, keyDigit, prop.IndexDigit);
            profile.SetValue(Section, keyMode, prop.FormatMode);
            profile.SetValue(Section, keyQuality, prop.Quality);

            if (!string.IsNullOrEmpty(keyAppendPosition))
                profile.SetValue(Section, keyAppendPosition, prop.AppendCapturePosition);
        }

        /// <summary>
        /// Capture and tiling settings share this section. The tiling keys differ only by their
        /// "Tiling" prefix.
        /// </summary>
        private const string Section = "SaveFile";
        private const string KeyPrefix = "Prefix";
        private const string KeyIndexDigit = "IndexDigit";
        private const string KeyFormatMode = "FormatMode";
        private const string KeyQuality = "Quality";
        private const string KeyAppendCapturePosition = "AppendPosition";
        private const string KeyTilingPrefix = "TilingPrefix";
        private const string KeyTilingIndexDigit = "TilingIndexDigit";
        private const string KeyTilingFormatMode = "TilingFormatMode";
        private const string KeyTilingQuality = "TilingQuality";
        private string _strCaptureFolderPath;
        private CaptureSubDirectories _subDirectories;

        #endregion
    }
}
