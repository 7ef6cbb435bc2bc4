/*
 * Owns a zeroed unmanaged block holding two pointer fields and Exif data, whose pointer TIFF
 * persisters can hand to native code. Dispose releases the Exif contents natively and then frees
 * the block. pData is cleared afterwards, so a repeated Dispose is a no-op.
 */
using System;
using System.Runtime.InteropServices;

using MiraTo.Win32;

namespace MiraTo.Imaging
{
	public partial class TiffFileDependentData : IFormatDependentData, IDisposable
	{
		internal unsafe JaldanixTiffDependentData* pData = null;
		
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct JaldanixTiffDependentData
		{
			public IntPtr ApplicationName;
			public IntPtr ApplicationVersion;
			public ExifDependentData.JaldanixExifDependentData Exif;
		}

		public TiffFileDependentData() {
			unsafe {
				pData = (JaldanixTiffDependentData*)(IntPtr)Marshal.AllocHGlobal(sizeof(JaldanixTiffDependentData));
				// Zeroing makes both pointer fields start as null pointers and gives the embedded
				// Exif struct an empty starting state.
				Kernel32.ZeroMemory((IntPtr)pData, (uint)sizeof(JaldanixTiffDependentData));
			}
		}
		public unsafe void Dispose()
		{
			if (pData == null)
				return;
			// The Exif contents are released before the block that holds them is freed.
			ExifDependentData.JaldanixReleaseExifDependentData(ref pData->Exif);
			Marshal.FreeHGlobal((IntPtr)pData);
			pData = null;
		}
	}
}
