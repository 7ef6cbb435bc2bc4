using System.Drawing;
using eTiling.ApplicationConfig;

namespace eTiling
{
    /// <summary>
    /// Holds the edition settings in use; the standard edition's until Initialize sets others.
    /// </summary>
    internal static class TilingConfig
    {
        private static ITilingConfig instance;

        public static ITilingConfig Instance
        {
            get { return instance ?? (instance = new StandardTilingConfig()); }
        }

        public static string ApplicationTitle
        {
            get { return Instance.ApplicationTitle; }
        }

        public static Icon ApplicationIcon
        {
            get { return Instance.ApplicationIcon; }
        }

        public static void Initialize(ITilingConfig config)
        {
            instance = config;
        }
    }
}
