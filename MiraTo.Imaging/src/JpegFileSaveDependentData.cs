/*
	Jpeg Save Dependent Data.
*/
using System;
using System.Runtime.InteropServices;
using MiraTo.Win32;

namespace MiraTo.Imaging
{
	/// <summary>
	/// Jpegファイルセーブ時の依存情報クラスです。
	/// </summary>
	public partial class JpegFileSaveDependentData : IFormatDependentData, IDisposable
	{
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct JaldanixJpegSaveDependentData
		{
			public int		    Quality;			// 圧縮品質
			public ExifDependentData.JaldanixExifDependentData Exif;				// Exif情報
		};
		
		internal unsafe JaldanixJpegSaveDependentData* pData=null;
		
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public unsafe JpegFileSaveDependentData()
		{
			pData=(JaldanixJpegSaveDependentData*)Marshal.AllocHGlobal(sizeof(JaldanixJpegSaveDependentData));
			Kernel32.ZeroMemory( (IntPtr)pData, (uint)sizeof(JaldanixJpegSaveDependentData) );
			// Default compression quality is 75; the embedded Exif pointers stay null.
			pData->Quality=75;
		}
		/// <summary>
		/// リソースを解放します。
		/// </summary>
		public unsafe void Dispose()
		{
			// Native Exif buffers are released before the block that contains them is freed.
			if( pData == null )
				return;
			ExifDependentData.JaldanixReleaseExifDependentData(ref pData->Exif);
			Marshal.FreeHGlobal( (IntPtr)pData );
			pData = null;
		}

		/// <summary>
		/// 圧縮品質を取得／設定します。
		/// </summary>
		public unsafe int Quality
		{
			get
			{
				return pData->Quality;
			}
			set
			{
				pData->Quality=value;
			}
		}
	}

}
