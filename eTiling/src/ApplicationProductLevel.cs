using System.Collections.Generic;
using eTiling.ApplicationConfig;

namespace eTiling
{
    /// <summary>
    /// Edition of this build: the standard product. It needs the licence that ProtectChecker
    /// grants; without it IsProductNonHasp is true.
    /// </summary>
    internal static class ApplicationProductLevel
    {
        public static bool IsProduct
        {
            get { return true; }
        }

        public static bool IsNonProduct
        {
            get { return false; }
        }

        public static bool IsShareware
        {
            get { return false; }
        }

        public static bool IsDemoSoftware
        {
            get { return false; }
        }

        public static bool IsProductNonHasp
        {
            get { return !ProtectCheck.ProtectChecker.HasApplicationLicense; }
        }

        public static ITilingConfig TilingConfig
        {
            get { return new StandardTilingConfig(); }
        }

        public static string UnavailableMessage
        {
            get { return "This function is not available in this edition."; }
        }

        public static string DisableSelectFileMessage
        {
            get { return "These files cannot be opened in this edition."; }
        }

        /// <summary>
        /// The standard product opens every file.
        /// </summary>
        public static bool IsDisableSelectFile(List<string> files)
        {
            return false;
        }
    }
}
