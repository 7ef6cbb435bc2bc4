using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Persister
{
	/// <summary>
	/// Bitmap 形式で画像ファイルの入出力を行います。
	/// </summary>
	public class BitmapFilePersister: IJaldanixImagePersister
	{
		// ロード保存はイメージを生成するかしないかだけ

		[ DllImport( "VSImaging.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, ExactSpelling=true) ]
		unsafe private static extern bool JaldanixLoadBitmap( IntPtr fileName, IntPtr* ppImageData );
		[ DllImport( "VSImaging.dll", CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Unicode, ExactSpelling=true) ]
		private static extern bool JaldanixSaveBitmap( IntPtr fileName, IntPtr pImageData );

		#region IJaldanixImagePersister メンバ

		/// <summary>
		/// Bitmap 形式で画像ファイルのロードを行います。アンマネージメモリを持つイメージを生成します。
		/// </summary>
		/// <param name="fileName">ファイル名。</param>
		/// <param name="dependentData">Bitmap の固有情報が入ったクラス ( 現在未使用 ) 。</param>
		/// <returns>ロードされた画像が入ったクラス。</returns>
		unsafe public IJaldanixImage Load( string fileName, IFormatDependentData dependentData )
		{
			// Freed in the finally block whether loading succeeds or throws.
			IntPtr pFileName = Marshal.StringToHGlobalUni( fileName );
			try {
				IntPtr pImageData = IntPtr.Zero;
				bool bRt = JaldanixLoadBitmap( pFileName, &pImageData );
				if( bRt == false ) {
					throw new Exception();
				}
				// Per the summary, the image owns unmanaged memory allocated by the native loader.
				return new JaldanixImageData( pImageData );
			} finally {
				Marshal.FreeHGlobal( pFileName );
			}
		}

		/// <summary>
		/// Bitmap 形式で画像ファイルの保存を行います。
		/// </summary>
		/// <param name="fileName">ファイル名。</param>
		/// <param name="image">保存する画像情報が入ったクラス。</param>
		/// <param name="dependentData">Bitmap の固有情報が入ったクラス ( 現在未使用 ) 。</param>
		public void Save( string fileName, IJaldanixImage image, IFormatDependentData dependentData )
		{
			// Only JaldanixImageData and MaskImage can be saved; other types raise
			// NotSupportedException.
			IntPtr pImage = ImageDataUtil.GetJaldanixImageData( image );
			if( pImage == IntPtr.Zero ) {
				throw new NotSupportedException();
			}
			// A failed native save raises an exception here, as in the PNG and TIFF
			// persisters.
			IntPtr pFileName = Marshal.StringToHGlobalUni( fileName );
			try {
				// Save image
				bool bRt = JaldanixSaveBitmap( pFileName, pImage );
				if( bRt == false ) {
					throw new Exception();
				}
			} finally {
				Marshal.FreeHGlobal( pFileName );
			}
		}

		#endregion

		/// <summary>
		/// Bitmap 形式で画像ファイルのロードを行います。
		/// </summary>
		/// <param name="fileName">ファイル名。</param>
		/// <returns>ロードされた画像が入ったクラス。</returns>
		public IJaldanixImage Load( string fileName )
		{
			// Bitmap loading uses no format-specific data, so null is passed.
			return Load( fileName, null );
		}

		/// <summary>
		/// Bitmap 形式で画像ファイルの保存を行います。
		/// </summary>
		/// <param name="fileName">ファイル名。</param>
		/// <param name="image">保存する画像情報が入ったクラス。</param>
		public void Save( string fileName, IJaldanixImage image )
		{
			Save( fileName, image, null );
		}
	}
}
