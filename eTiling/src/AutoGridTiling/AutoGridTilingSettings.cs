/*
 * Reads and writes the AutoGridTiling section of ProfileAutoGridTiling.ini in the application data
 * folder, passing a default value with each read.
 */
using MiraTo.Profile;

namespace eTiling.AutoGridTiling
{
    /// <summary>
    /// profile.AutoGridTilingセクションの設定を扱うクラス。
    /// </summary>
    internal class AutoGridTilingSettings
    {
        /// <summary>
        /// 初期設定を扱うクラス。
        /// </summary>
        private Ini init;

        /// <summary>
        /// profileのpathを指定して初期化を行う。
        /// </summary>
        public AutoGridTilingSettings()
        {
            // The INI path is fixed once per instance.
            init = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileAutoGridTiling.ini"));
        }

        /// <summary>
        /// 出力されるファイルの数をprofileから取得、登録する。
        /// </summary>
        public int TilingFileCount
        {
            // 0 is the default passed when reading the tile count.
            get { return init.GetValue("AutoGridTiling", "TilingFileCount", 0); }
            set { init.SetValue("AutoGridTiling", "TilingFileCount", value); }
        }

        /// <summary>
        /// 2Dファイルを出力する設定がされているかどうか?
        /// （Output2DFile!=0?）
        /// </summary>
        public bool Output2DFile
        {
            // With a default of 1, 2D output counts as on unless the key holds 0.
            get { return init.GetValue("AutoGridTiling", "Output2DFile", 1) != 0; }
        }

        /// <summary>
        /// 出力する2Dファイルの拡張子をprofileから取得する。
        /// </summary>
        public string Output2DFileExtension
        {
            // The default .bmp includes the leading dot.
            get { return init.GetValue("AutoGridTiling", "Output2DFileType", ".bmp"); }
        }
    }
}
