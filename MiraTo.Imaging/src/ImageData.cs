using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging
{
	/// <summary>
	/// ネイティブのイメージデータのヘッダです。レイアウトは stubs/include/jaldanix.h の ImageData と同じです。
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ImageData
	{
		public int Width;
		public int Height;
		/// <summary>1 行のバイト数。</summary>
		public int Stride;
		/// <summary>先頭行の画素へのポインタ。</summary>
		public IntPtr Scan0;
		public JaldanixPixelFormat PixelFormat;
		public int BytesPerPixel;
		/// <summary>JaldanixColorPalette へのポインタ。パレットのない形式では 0。</summary>
		public IntPtr Palette;
		public JaldanixOrigin Origin;
	}
}
