/*
 * Tracks the UI language and switches the current thread's culture to it. The static constructor
 * fixes the list of offered languages once. SwitchLanguage maps a stored integer to a culture name
 * and applies it, leaving everything unchanged for Unknown.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace eTiling
{
    /// <summary>
    /// 言語切り替え
    /// </summary>
    public static class LanguageSwitcher
    {
        /// <summary>
        /// 現在の言語
        /// </summary>
        private static LanguageTypes currentLanguage = LanguageTypes.Unknown;

        /// <summary>
        /// 利用可能な言語
        /// </summary>
        private static readonly List<LanguageTypes> availableLangages;

        /// <summary>
        /// 静的コンストラクタ
        /// </summary>
        static LanguageSwitcher()
        {
            // Japanese is offered only when a ja subfolder exists beside the executable, where
            // .NET looks for Japanese satellite resources; English is always offered.
            var list = new List<LanguageTypes>();

            //日本語チェック
            var path = Path.Combine(Application.StartupPath, "ja");
            if (Directory.Exists(path))
            {
                list.Add(LanguageTypes.Japanese);
            }

            //英語チェック
            list.Add(LanguageTypes.English);

            availableLangages = list;
        }

        /// <summary>
        /// 言語
        /// </summary>
        public static LanguageTypes CurrentLanguage
        {
            get { return currentLanguage; }
        }

        /// <summary>
        /// 使用可能な言語
        /// </summary>
        public static LanguageTypes[] AvailableLangages
        {
            // Returns a copy, so callers cannot change the stored list.
            get { return availableLangages.ToArray(); }
        }

        /// <summary>
        /// 言語を切り替え
        /// </summary>
        /// <param name="languageType"></param>
        public static void SwitchLanguage(int languageType)
        {
            LanguageTypes lType = LanguageTypes.Unknown;

            try
            {
                // Any integer is accepted. Values outside the known members fall to the default
                // branch of GetCaltureName, so e.g. 7 applies en-US while CurrentLanguage becomes
                // (LanguageTypes)7.
                lType = (LanguageTypes)languageType;
            }
            catch
            {
            }

            string name = GetCaltureName(lType);
            // An empty name, which comes only from Unknown, leaves both the culture and
            // CurrentLanguage as they were.
            if (!string.IsNullOrEmpty(name))
            {
                CultureInfo cultureInfo = new CultureInfo(name);
                // Only the calling thread changes; setting both cultures affects formatting and
                // resource lookup for forms created afterwards on it.
                Thread.CurrentThread.CurrentCulture = cultureInfo;
                Thread.CurrentThread.CurrentUICulture = cultureInfo;

                currentLanguage = lType;
            }
        }

        /// <summary>
        /// カルチャー名
        /// </summary>
        /// <param name="languageType"></param>
        /// <returns></returns>
        private static string GetCaltureName(LanguageTypes languageType)
        {
            string result = "";

            switch (languageType)
            {
                case LanguageTypes.Unknown:
                    {
                        result = "";
                        break;
                    }

                case LanguageTypes.Japanese:
                    {
                        result = "ja-JP";
                        break;
                    }

                case LanguageTypes.English:
                default:
                    {
                        result = "en-US";
                        break;
                    }
            }

            return result;
        }
    }
}
