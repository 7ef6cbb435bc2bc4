/*
 * Moves a directory tree, copying and then deleting when the source and destination roots differ,
 * and wraps directory creation so that an access error carries the path and a localized message.
 */
using System;
using System.IO;
using eTiling.Resources;

namespace eTiling
{
    static class FileIOUtility
    {
        public static void MoveDirectory(string sourceDirName, string destDirName)
        {
            sourceDirName = Path.GetFullPath(sourceDirName);
            destDirName = Path.GetFullPath(destDirName);

            // Roots are compared in lower case, so "C:\a" and "c:\b" both give "c:\" and
            // Directory.Move handles the whole tree in one call.
            var sourceDrive = Path.GetPathRoot(sourceDirName).ToLower();
            var destDrive = Path.GetPathRoot(destDirName).ToLower();
            if (sourceDrive == destDrive)
            {
                Directory.Move(sourceDirName, destDirName);
                return;
            }

            if (!Directory.Exists(destDirName))
                Directory.CreateDirectory(destDirName);
            var sourceDir = new DirectoryInfo(sourceDirName);
            foreach (FileInfo file in sourceDir.GetFiles())
            {
                string destFile = Path.Combine(destDirName, file.Name);
                // CopyTo without overwrite throws if a file of that name already exists in the
                // destination.
                file.CopyTo(destFile);
            }
            foreach (DirectoryInfo dir in sourceDir.GetDirectories())
            {
                string destDir = Path.Combine(destDirName, dir.Name);
                MoveDirectory(dir.FullName, destDir);
            }
            // The source is deleted recursively only after every file and subdirectory has been
            // copied, so an exception earlier leaves the source in place.
            sourceDir.Delete(true);
        }

        public static void CreateDirectory(string directory)
        {
            try
            {
                Directory.CreateDirectory(directory);
            }
            catch (UnauthorizedAccessException exc)
            {
                throw new Exception(directory + "\n"
                    + MessageResource.UnauthorizedAccessError, exc);
            }
        }
    }
}
