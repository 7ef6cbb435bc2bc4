using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace eTiling
{
    /// <summary>
    /// Checks that writing a number of bytes still leaves the required free space on the drive
    /// of a path, and throws <see cref="DiskFreeSpaceException"/> when it does not.
    /// </summary>
    internal static class DiskFreeSpaceChecker
    {
        /// <summary>
        /// Space in bytes that must stay free after the write.
        /// </summary>
        public static long RequiredFreeSpace { get; set; }

        public static void Check(string path, long size)
        {
            Check(path, size, RequiredFreeSpace);
        }

        public static void Check(string path, long size, long requiredFreeSpace)
        {
            DriveInfo drive = GetDrive(path);
            long free = drive.AvailableFreeSpace;
            if (free < size + requiredFreeSpace)
            {
                throw new DiskFreeSpaceException(drive.Name, requiredFreeSpace, string.Format(
                    "There is not enough free space on {0}. {1:N0} MB is needed; {2:N0} MB is free.",
                    drive.Name, (size + requiredFreeSpace) >> 20, free >> 20));
            }
        }

        /// <summary>
        /// Checks several writes at once; sizes on the same drive are added together.
        /// </summary>
        public static void Check(IEnumerable<Tuple<string, long>> pathAndSizes)
        {
            foreach (var drive in pathAndSizes.GroupBy(p => GetDrive(p.Item1).Name))
            {
                Check(drive.First().Item1, drive.Sum(p => p.Item2));
            }
        }

        private static DriveInfo GetDrive(string path)
        {
            return new DriveInfo(Path.GetFullPath(path));
        }
    }
}
