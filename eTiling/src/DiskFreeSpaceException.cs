/*
 * Exception carrying a drive name and required free space alongside its message, exposed as
 * read-only properties.
 */
using System;

namespace eTiling
{
	class DiskFreeSpaceException : Exception
	{
		public DiskFreeSpaceException(string driveName, long requiredFreeSpace, string message)
			:base(message)
		{
			this.DriveName = driveName;
			this.RequiredFreeSpace = requiredFreeSpace;
		}
		public string DriveName { get; }
		public long RequiredFreeSpace { get; }
	}
}
