// kernel32 of the maker's wrapper library, done in managed code (there is no kernel32 here).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Win32API
{
    public abstract class Kernel32 : MiraTo.Win32.Kernel32
    {
        public const uint BI_RGB = 0;

        protected Kernel32()
        {
        }

        /// <summary>
        /// Memory here is fixed (the handle is the address), so locking returns the handle.
        /// </summary>
        public static IntPtr GlobalLock(IntPtr hMem)
        {
            return hMem;
        }

        public static IntPtr GlobalLock(IntPtr hMem, bool throwOnError)
        {
            return GlobalLock(hMem);
        }

        public static bool GlobalUnlock(IntPtr hMem)
        {
            return true;
        }

        /// <summary>
        /// Frees memory of the C heap (malloc), which is where the native libraries allocate.
        /// </summary>
        public static IntPtr GlobalFree(IntPtr hMem)
        {
            Marshal.FreeHGlobal(hMem);
            return IntPtr.Zero;
        }

        public static bool GetDiskFreeSpaceEx(string directoryName, out ulong freeBytesAvailable, out ulong totalNumberOfBytes,
            out ulong totalNumberOfFreeBytes)
        {
            DriveInfo drive = new DriveInfo(Path.GetFullPath(directoryName));
            freeBytesAvailable = (ulong)drive.AvailableFreeSpace;
            totalNumberOfBytes = (ulong)drive.TotalSize;
            totalNumberOfFreeBytes = (ulong)drive.TotalFreeSpace;
            return true;
        }

        /// <summary>
        /// Also brings the bits of a DIB section up to date with drawing on its device context
        /// before they are read, as GdiFlush does.
        /// </summary>
        public static void CopyMemory(IntPtr destination, IntPtr source, int length)
        {
            GDI32.Flush(source, length);
            CopyMemory(destination, source, (uint)length);
        }
    }
}
