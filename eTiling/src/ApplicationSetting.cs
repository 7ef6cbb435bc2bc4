/*
 * Works out, once per process in the static constructor, the folder that holds the settings files,
 * and creates it if it is missing. A marker file beside the executable can redirect it. Otherwise
 * it sits under the user's roaming application-data folder, with a separate subfolder when the
 * free license file is present. CombineAppDataFolder builds paths inside that folder, and
 * DefaultCaptureFolder gives a fixed capture path on drive C.
 */
using System;
using System.IO;
using System.Windows.Forms;
using MiraTo;
using eTiling.ProtectCheck;

namespace eTiling
{
    internal class ApplicationSetting
    {
        private static readonly string appDataFolder;

        static ApplicationSetting()
        {
            // Only the presence of the marker file selects this branch, and only its first line is
            // read. An empty or missing line falls back to an AppData folder beside the
            // executable.
            if (File.Exists(Path.Combine(Application.StartupPath, "$ApplicationDataFolder")))
            {
                using (StreamReader sr = new StreamReader(Path.Combine(Application.StartupPath, "$ApplicationDataFolder")))
                {
                    string appDataPath = sr.ReadLine();
                    if (String.IsNullOrEmpty(appDataPath))
                        appDataFolder = Path.Combine(Application.StartupPath, @"AppData");
                    else
                        appDataFolder = appDataPath;
                    sr.Close();
                }
            }
            else
            {
                string AppName = "";
                if (NetLicenseFile.WinROOFFreeLicenseFileExists)
                    AppName = "e-Tiling_Free";
                else
                    AppName = "e-Tiling";
                //PCŒŸ¸—p
                string localAppDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                // The trailing separator becomes part of the stored value; Path.Combine in
                // CombineAppDataFolder accepts the folder either way.
                appDataFolder = Path.Combine(localAppDataPath, "Welvania Corporation", AppName)
                    + Path.DirectorySeparatorChar;
            }

            string folder = AppDataFolder;
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        public static string DefaultCaptureFolder
        {
            get
            {
                if (!String.IsNullOrEmpty(ApplicationInfo.Manufacturer))
                {
                    return string.Format(@"C:\{0}\e-Tiling\Live", ApplicationInfo.Manufacturer);
                }
                else
                {
                    return @"C:\e-Tiling\Live";
                }
            }
        }

        public static string AppDataFolder
        {
            get { return appDataFolder; }
        }
     
        public static string CombineAppDataFolder(string path)
        {
            return Path.Combine(ApplicationSetting.AppDataFolder, path);
        }
    }
}
