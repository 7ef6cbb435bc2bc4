/*
 * Owns a zeroed unmanaged block holding Exif data, whose pointer the JPEG loader receives to fill.
 * Dispose releases the Exif contents natively and then frees the block.
 */
using System;
using System.Runtime.InteropServices;

using MiraTo.Win32;

namespace MiraTo.Imaging
{
	public class JpegFileDependentData : IFormatDependentData, IDisposable
	{
		[StructLayout(LayoutKind.Sequential,Pack=1)]
		internal struct JaldanixJpegDependentData
		{
			public ExifDependentData.JaldanixExifDependentData Exif;
		}

		
		internal unsafe JaldanixJpegDependentData* pData = null;

		public JpegFileDependentData()
		{
			unsafe {
				pData = (JaldanixJpegDependentData*)(IntPtr)Marshal.AllocHGlobal(sizeof(JaldanixJpegDependentData));
				// Zeroing gives the embedded Exif struct an empty starting state before any native
				// code reads or writes it.
				Kernel32.ZeroMemory((IntPtr)pData, (uint)sizeof(JaldanixJpegDependentData));
			}
		}
		public unsafe void Dispose()
		{
			// pData is set to null after freeing, so a second Dispose returns here and does
			// nothing.
			if (pData == null)
				return;
			ExifDependentData.JaldanixReleaseExifDependentData(ref pData->Exif);
			Marshal.FreeHGlobal((IntPtr)pData);
			pData = null;
		}
	}
}
