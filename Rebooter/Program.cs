using System.Diagnostics;
using System.IO;

namespace Rebooter
{
    /// <summary>
    /// Restarts eTiling: FormStartMenu starts this program when the language or the window scale
    /// has been changed and then ends. It waits until the running eTiling has ended and starts
    /// eTiling.exe from its own folder again.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Process name of the program to restart.
        /// </summary>
        private const string ProgramName = "eTiling";

        private static void Main()
        {
            foreach (Process process in Process.GetProcessesByName(ProgramName))
            {
                process.WaitForExit();
            }
            string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            Process.Start(Path.Combine(folder, ProgramName + ".exe"));
        }
    }
}
