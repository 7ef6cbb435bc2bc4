/*
 * Loads and saves JPEG files through native routines, marshaling the file name as a UTF-16 string
 * in unmanaged memory that is freed in a finally block. Load can take a JpegFileDependentData
 * whose unmanaged block the native loader receives. Save uses a JpegFileSaveDependentData and
 * creates a default one when none is given. A false return from either native call becomes a plain
 * Exception.
 */
using System;
using System.Runtime.InteropServices;
using MiraTo.Win32;

namespace MiraTo.Imaging.Persister
{
	public class JpegFilePersister : IJaldanixImagePersister
	{
		public JpegFilePersister()
		{
		}

	
		[DllImport("VSImaging.dll", EntryPoint = "JaldanixLoadJpeg")]
		private static extern unsafe bool JaldanixLoadJpeg(IntPtr fileName, IntPtr* ppImageData, JpegFileDependentData.JaldanixJpegDependentData* pDependentData);

		public unsafe IJaldanixImage Load(string fileName, IFormatDependentData dependentData)
		{
			IntPtr pFileName = Marshal.StringToHGlobalUni(fileName);
			try {
				IntPtr imageData = IntPtr.Zero;
				// Stays null when no dependent data is supplied, which tells the native loader
				// there is nowhere to put extra data.
				JpegFileDependentData.JaldanixJpegDependentData* depData = null;
				if (dependentData != null) {
					if ((dependentData is JpegFileDependentData) == false) {
						throw new System.ArgumentException();
					}
					JpegFileDependentData jfdd = (JpegFileDependentData)dependentData;
					depData = jfdd.pData;
				}
				// The native loader writes the image pointer through the address of the local, and
				// that pointer is then wrapped in JaldanixImageData.
				if (JaldanixLoadJpeg(pFileName, &imageData, depData) == false) {
					throw new System.Exception();
				}
				return new JaldanixImageData(imageData);
			}
			finally {
				Marshal.FreeHGlobal(pFileName);
			}
		}

		[DllImport("VSImaging.dll", EntryPoint = "JaldanixSaveJpeg")]
		private static extern unsafe bool JaldanixSaveJpeg(IntPtr strFileName, IntPtr pImageData, JpegFileSaveDependentData.JaldanixJpegSaveDependentData* pDependentData);

		public unsafe void Save(string fileName, IJaldanixImage image, IFormatDependentData dependentData)
		{
			// Only images that expose native image data can be saved; any other kind gives
			// NotSupportedException.
			IntPtr imageData = ImageDataUtil.GetJaldanixImageData(image);
			if (imageData == IntPtr.Zero) {
				throw new System.NotSupportedException();
			}
			if (dependentData == null) {
				dependentData = new JpegFileSaveDependentData();
			}
			// Any non-null dependent data of another type fails this cast with
			// InvalidCastException.
			JpegFileSaveDependentData depData = (JpegFileSaveDependentData)dependentData;
			IntPtr pFileName = Marshal.StringToHGlobalUni(fileName);
			try {

				if (JaldanixSaveJpeg(pFileName, imageData, depData.pData) == false) {
					throw new System.Exception();
				}
			}
			finally {
				Marshal.FreeHGlobal(pFileName);
			}
		}
	}
}
