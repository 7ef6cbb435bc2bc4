/*
 * Works out default executable paths for WinROOF and 3DMeasurement once, in the static
 * constructor, starting from the parent of the application's startup folder. ApplicationInfo flags
 * choose the WinROOF rule: cloud installs use a fixed subfolder, OEM installs scan sibling folders
 * for a single executable, and other installs use a versioned WinROOF folder. The two read-only
 * properties only return the stored results.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace eTiling
{
    static class TransferApplicationFiles
    {
        static string[] ExclusionFolders = new string[] { "3dmeasurement", "e-tiling", "license", "miscam", "runtime", "magicalfine", "surftopeye" };
        static string[] ExclusionExes = new string[] { "demosecurity.exe", "hasp_rt.exe", "rebooter.exe" };

        static readonly string defaultWinROOFApplicationPath;
        static readonly string default3DMApplicationPath;

        static TransferApplicationFiles()
        {
            DirectoryInfo etilingDir = new DirectoryInfo(Application.StartupPath);
            string OEMDirectory = "";
            // A startup folder with no parent leaves OEMDirectory empty, so Path.Combine produces
            // relative paths such as "WinROOF\WinROOF.exe".
            if (etilingDir.Parent != null)
                OEMDirectory = etilingDir.Parent.FullName;
            defaultWinROOFApplicationPath = "WinROOF.exe";
            if (ApplicationInfo.WinROOFisCloud)
            {
                defaultWinROOFApplicationPath = System.IO.Path.Combine(OEMDirectory, @"WinROOF\WinROOF.exe");
            }
            else if (ApplicationInfo.IsOEM)
            {
                string winROOFdirectory = "";
                var dir = new DirectoryInfo(OEMDirectory);
                // Folder names are lowercased before matching, so a folder named "Runtime" is
                // skipped as well.
                var candidateDirs = dir.GetDirectories().Where(n => !ExclusionFolders.Any(folder => folder == n.Name.ToLower())).ToArray();
                bool findMore = false;
                foreach (var candidateDir in candidateDirs)
                {
                    // GetFiles returns full paths, so the one match stored below is a complete
                    // file path, not just a directory.
                    var exes = Directory.GetFiles(candidateDir.FullName, "*.exe").Where(n => !ExclusionExes.Any(file => file == Path.GetFileName(n).ToLower())).ToArray();
                    // Two or more candidate executables in one folder make the choice ambiguous,
                    // so the scan stops.
                    if (exes.Length > 1)
                    {
                        findMore = true;
                        break;
                    }
                    if (exes.Length == 1)
                    {
                        // A second folder that also holds exactly one executable is ambiguous too;
                        // for example, A\a.exe and B\b.exe give an empty result.
                        if (!string.IsNullOrEmpty(winROOFdirectory))
                        {
                            findMore = true;
                            break;
                        }
                        winROOFdirectory = exes[0];
                    }
                }
                // An empty string is also the result when no folder holds an executable.
                defaultWinROOFApplicationPath = findMore ? "" : winROOFdirectory;
            }
            else
            {
                string WinROOFDirectoryName = OEMDirectory;
                // With no parent folder, the version subfolder is skipped and the path is just
                // "WinROOF.exe".
                if (!String.IsNullOrEmpty(WinROOFDirectoryName))
                {
                    if (ApplicationInfo.IsVs2005Ver)
                        WinROOFDirectoryName = Path.Combine(WinROOFDirectoryName, "WinROOF2018");
                    else
                        WinROOFDirectoryName = Path.Combine(WinROOFDirectoryName, "WinROOF2023");
                }

                defaultWinROOFApplicationPath = Path.Combine(WinROOFDirectoryName, @"WinROOF.exe");
            }

            default3DMApplicationPath = "3DMeasurement.exe";
            // Without a parent folder, the bare file name is kept.
            if (!String.IsNullOrEmpty(OEMDirectory))
            {
                default3DMApplicationPath = System.IO.Path.Combine(OEMDirectory, @"3DMeasurement\3DMeasurement.exe");
            }
        }

        public static string DefaultWinROOFApplicationPath { get { return defaultWinROOFApplicationPath; ; } }
        public static string Default3DMApplicationPath { get { return default3DMApplicationPath; ; } }
    }
}
