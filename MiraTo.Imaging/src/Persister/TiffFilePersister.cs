/*
 * Loads and saves TIFF files through native code and can pass the native struct held by a
 * TiffFileDependentData. Each method copies the file name into unmanaged Unicode memory and frees
 * it in finally. Load rejects dependent data of the wrong type, while Save ignores it and passes
 * null.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Persister
{
	/// <summary>
	/// TIFF形式で画像ファイルの入出力を行います。
	/// </summary>
	public class TiffFilePersister: IJaldanixImagePersister
	{
		// ロード保存はイメージを生成するかしないかだけ

		[ DllImport( "VSImaging.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, ExactSpelling=true) ]
		unsafe private static extern bool JaldanixLoadTiff( IntPtr fileName, IntPtr* ppImageData, TiffFileDependentData.JaldanixTiffDependentData* pDependentData );
		[ DllImport( "VSImaging.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, ExactSpelling=true) ]
		unsafe private static extern bool JaldanixSaveTiff( IntPtr strFileName, IntPtr pImageData, TiffFileDependentData.JaldanixTiffDependentData* pDependentData );

		/// <summary>
		/// Tiff形式で画像ファイルのロードを行います。
		/// </summary>
		/// <param name="fileName">ファイル名。</param>
		/// <param name="dependentData">Tiffの固有情報が入ったクラス。</param>
		/// <returns>ロードされた画像が入ったクラス。</returns>
		unsafe public IJaldanixImage Load( string fileName, IFormatDependentData dependentData )
		{
			IntPtr pFileName = Marshal.StringToHGlobalUni( fileName );
			try {
				IntPtr pImageData = IntPtr.Zero;
				// A null pointer tells native code that no dependent data was given.
				TiffFileDependentData.JaldanixTiffDependentData* pData = null;
				if( dependentData != null ) {
					// A non-null argument of any other IFormatDependentData type raises
					// ArgumentException.
					if( dependentData is TiffFileDependentData == false ) {
						throw new ArgumentException();
					}
					TiffFileDependentData t = (TiffFileDependentData)dependentData;
					pData = t.pData;
				}
				// Native code writes the new image pointer into pImageData; a failure raises a
				// plain Exception.
				if( JaldanixLoadTiff( pFileName, &pImageData, pData ) == false ) {
					throw new Exception();
				}
				// Wraps the native image pointer returned by the load.
				return new JaldanixImageData( pImageData );
			} finally {
				// Runs on both success and exception, so the unmanaged name buffer is always
				// released.
				Marshal.FreeHGlobal( pFileName );
			}
		}

		/// <summary>
		/// Tiff形式で画像ファイルの保存を行います。
		/// </summary>
		/// <param name="fileName">ファイル名。</param>
		/// <param name="image">保存する画像情報が入ったクラス。</param>
		/// <param name="dependentData">Tiffの固有情報が入ったクラス。</param>
		unsafe public void Save( string fileName, IJaldanixImage image, IFormatDependentData dependentData )
		{
			// Only JaldanixImageData and MaskImage yield a pointer; any other image type gets zero and
			// is rejected.
			IntPtr pImage = ImageDataUtil.GetJaldanixImageData( image );
			if( pImage == IntPtr.Zero ) {
				throw new NotSupportedException();
			}
			IntPtr pFileName = Marshal.StringToHGlobalUni( fileName );
			try {
				// Set dependent data
				TiffFileDependentData.JaldanixTiffDependentData* pData = null;
				// Unlike Load, dependent data of the wrong type is ignored and the save proceeds
				// without it.
				if( dependentData != null && dependentData is TiffFileDependentData ) {
					TiffFileDependentData tiffFD = (TiffFileDependentData)dependentData;
					pData = tiffFD.pData;
				}
				// Save image
				if( JaldanixSaveTiff( pFileName, pImage, pData ) == false ) {
					throw new Exception();
				}
			} finally {
				// Frees the name buffer even when the save throws.
				Marshal.FreeHGlobal( pFileName );
			}
		}
	}
}
