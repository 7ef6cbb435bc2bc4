using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging
{
	/// <summary>
	/// Size and depth of a packed DIB, read from its BITMAPINFOHEADER. Stride is the length of a
	/// pixel row, padded to 4 bytes.
	/// </summary>
	public class DibProperty
	{
		public DibProperty(IntPtr dib)
		{
			Width = Marshal.ReadInt32(dib, 4);
			Height = Math.Abs(Marshal.ReadInt32(dib, 8));
			BitCount = Marshal.ReadInt16(dib, 14);
			Stride = (Width * BitCount + 31) / 32 * 4;
		}

		public int Width { get; private set; }
		public int Height { get; private set; }
		public int BitCount { get; private set; }
		public int Stride { get; private set; }
	}
}
