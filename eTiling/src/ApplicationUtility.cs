using System;
using System.IO;

namespace eTiling
{
    /// <summary>
    /// Places shared by the maker's applications.
    /// </summary>
    internal static class ApplicationUtility
    {
        /// <summary>The program files folder of the maker's cloud edition (holds Miscam).</summary>
        public static string WelvaniaProgramFilesFolderPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Welvania"); }
        }
    }
}
