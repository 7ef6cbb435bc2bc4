using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging
{
	/// Image data を管理するクラスのユーティリ
	internal static class ImageDataUtil
	{
		/// <summary>
		/// Jaldanix イメージへのポインタを参照します。
		/// </summary>
		/// <param name="image">参照を取得する Jaldanix イメージ。</param>
		/// <returns>参照されたポイント。</returns>
		public static IntPtr GetJaldanixImageData( IJaldanixImage image )
		{
			// Any other IJaldanixImage implementation, and null, give IntPtr.Zero; callers check for
			// zero.
			IntPtr pImage = IntPtr.Zero;
			if( image is JaldanixImageData ) {
				JaldanixImageData t = (JaldanixImageData)image;
				pImage = t.ImageDataPointer;
			} else if( image is MaskImage ) {
				MaskImage t = (MaskImage)image;
				pImage = t.ImageDataPointer;
			}
			return pImage;
		}

		/// Jaldanix イメージのポインタを ImageData に変換して参照します。
		/// <param name="pImageData">Jaldanix イメージへのポインタ。</param>
		/// <returns>イメージ情報を格納した構造体。</returns>
		public static ImageData PtrToStruct( IntPtr pImageData )
		{
			// Copies the native header into a managed struct; later changes to the native image
			// are not reflected in it.
			return (ImageData)Marshal.PtrToStructure( pImageData, typeof( ImageData ) );
		}
	}
}
