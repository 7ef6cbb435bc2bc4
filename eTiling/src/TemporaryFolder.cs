/*
 * Manages a folder named Temporary under the application's data folder. It can create the folder,
 * empty it and total the size of its contents. The path is worked out again on each access. Clean
 * removes files and subfolders one at a time and moves past any it cannot delete, while GetSize
 * walks the subfolders recursively and adds up each file's size.
 */
using System;
using System.IO;

namespace eTiling
{
    static class TemporaryFolder
    {
        private const string Name = "Temporary";

        public static string Path
        {
            get { return ApplicationSetting.CombineAppDataFolder(Name); }
        }

        public static void Create()
        {
            if (!Directory.Exists(Path))
                Directory.CreateDirectory(Path);
        }

        public static void Clean()
        {
            string path = Path;

            // When the folder does not exist, nothing happens and no exception is raised.
            if (!Directory.Exists(path))
                return;

            // Delete Files
            string[] files = Directory.GetFiles(path);
            foreach (string filename in files)
            {
                try
                {
                    // A failed file deletion is written to the console, and the remaining files
                    // are still processed.
                    TilingUtility.DeleteFile(filename);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex);
                }
            }

            // Delete sub-Folders
            string[] folders = Directory.GetDirectories(path);
            foreach (string dir in folders)
            {
                try
                {
                    // Each subfolder is deleted recursively; if that fails, the folder stays and
                    // the error is ignored.
                    Directory.Delete(dir, true);
                }
                catch 
                { 
                }
            }
        }
        
        // Get total size in in the temporary folder
        public static ulong GetSize()
        {
            // There is no existence check here, so DirectoryInfo throws if the folder is missing;
            // call Create first.
            return GetSize(new DirectoryInfo(Path));
        }
        // recursive function, 
        private static ulong GetSize(DirectoryInfo _dir)
        {
            ulong totalSize_byte = 0;

            // Get Files size
            FileInfo[] files = _dir.GetFiles();
            foreach (FileInfo file in files)
            {
                // The full path is rebuilt with a backslash separator before asking TilingUtility
                // for the size.
                string fileName = string.Format(@"{0}\{1}", _dir.FullName, file.Name);
                totalSize_byte += TilingUtility.GetSize(fileName);
            }  

            // Get sub-Folders size
            DirectoryInfo[] dirs = _dir.GetDirectories();
            foreach (DirectoryInfo dir in dirs)
            {
                // For example, two 100-byte files plus a subfolder holding one 50-byte file add up
                // to 250 bytes.
                totalSize_byte += GetSize(dir);
            }

            return totalSize_byte;
        }
    }
}
