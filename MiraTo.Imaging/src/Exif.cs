using System.Runtime.InteropServices;

namespace MiraTo.Imaging
{
	public partial class ExifDependentData
	{
		/// <summary>
		/// ネイティブの Exif 値を解放し、自分で確保したブロックなら解放します。
		/// </summary>
		public unsafe void Dispose()
		{
			if (isNecessaryToDispose && pData != null) {
				JaldanixReleaseExifDependentData(ref *pData);
				Marshal.FreeHGlobal((System.IntPtr)pData);
			}
			pData = null;
		}

		public unsafe void SetXResolution(VsUFraction value)
		{
			JaldanixSetExifDependentDataXResolution(ref *pData, ref value);
		}

		public unsafe void SetYResolution(VsUFraction value)
		{
			JaldanixSetExifDependentDataYResolution(ref *pData, ref value);
		}

		public unsafe void SetResolutionUnit(ushort value)
		{
			JaldanixSetExifDependentDataResolutionUnit(ref *pData, value);
		}
	}

	public partial class TiffFileDependentData
	{
		/// <summary>このデータに含まれる Exif 情報 (解放は親のデータが行います)。</summary>
		public unsafe ExifDependentData Exif { get { return new ExifDependentData(&pData->Exif); } }
	}

	public partial class JpegFileSaveDependentData
	{
		/// <summary>このデータに含まれる Exif 情報 (解放は親のデータが行います)。</summary>
		public unsafe ExifDependentData Exif { get { return new ExifDependentData(&pData->Exif); } }
	}
}
