using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Persister
{
	/// <summary>
	/// PNG形式で画像ファイルの入出力を行います。
	/// </summary>
	public class PngFilePersister : IJaldanixImagePersister
	{
		// ロード保存はイメージを生成するかしないかだけ

		[ DllImport( "VSImaging.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, ExactSpelling=true) ]
		unsafe private static extern bool JaldanixLoadPng( IntPtr fileName, IntPtr* ppImageData );
		[ DllImport( "VSImaging.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, ExactSpelling=true) ]
		private static extern bool JaldanixSavePng( IntPtr strFileName, IntPtr pImageData );

		/// <summary>
		/// PNG形式で画像ファイルのロードを行います。
		/// </summary>
		/// <param name="fileName">ファイル名。</param>
		/// <param name="dependentData">PNGの固有情報が入ったクラス ( 現在未使用 ) 。</param>
		/// <returns>ロードされた画像が入ったクラス。</returns>
		unsafe public IJaldanixImage Load( string fileName, IFormatDependentData dependentData )
		{
			// Freed in the finally block, so it is released even when loading fails.
			IntPtr pFileName = Marshal.StringToHGlobalUni( fileName );
			try {
				IntPtr pImageData = IntPtr.Zero;
				// PNG loading takes no format-specific data, so dependentData is never read.
				bool bRt = JaldanixLoadPng( pFileName, &pImageData );
				if( bRt == false ) {
					throw new Exception();
				}
				return new JaldanixImageData( pImageData );
			} finally {
				Marshal.FreeHGlobal( pFileName );
			}
		}

		/// <summary>
		/// PNG形式で画像ファイルの保存を行います。
		/// </summary>
		/// <param name="fileName">ファイル名。</param>
		/// <param name="image">保存する画像情報が入ったクラス。</param>
		/// <param name="dependentData">PNGの固有情報が入ったクラス ( 現在未使用 ) 。</param>
		public void Save( string fileName, IJaldanixImage image, IFormatDependentData dependentData )
		{
			// Image types other than JaldanixImageData and MaskImage give zero here and raise
			// NotSupportedException.
			IntPtr pImage = ImageDataUtil.GetJaldanixImageData( image );
			if( pImage == IntPtr.Zero ) {
				throw new NotSupportedException();
			}
			// Allocated only after the image check, so a rejected image leaks nothing.
			IntPtr pFileName = Marshal.StringToHGlobalUni( fileName );
			try {
				// Save image
				if( JaldanixSavePng( pFileName, pImage ) == false ) {
					throw new Exception();
				}
			} finally {
				Marshal.FreeHGlobal( pFileName );
			}
		}
	}
}
