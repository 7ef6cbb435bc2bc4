using System;
using System.Runtime.InteropServices;
using RGBQUAD = MiraTo.Win32.Gdi32.RGBQUAD;

namespace MiraTo.Imaging
{
	/// <summary>
	/// 画像のカラーパレットです。ネイティブの JaldanixColorPalette {uint PaletteCount; RGBQUAD* Palette} と相互に写します。
	/// </summary>
	public class ETColorPalette
	{
		private RGBQUAD[] colors;

		public ETColorPalette(RGBQUAD[] colors)
		{
			this.colors = (RGBQUAD[])colors.Clone();
		}

		/// <summary>
		/// ネイティブの JaldanixColorPalette から作ります。
		/// </summary>
		public static unsafe ETColorPalette CreateFromVisColorPalette(IntPtr pPalette)
		{
			uint count = *(uint*)pPalette;
			RGBQUAD* p = *(RGBQUAD**)((byte*)pPalette + 4);
			RGBQUAD[] colors = new RGBQUAD[count];
			for (int i = 0; i < count; i++)
			{
				colors[i] = p[i];
			}
			return new ETColorPalette(colors);
		}

		public int Count { get { return colors.Length; } }

		public RGBQUAD GetColor(int index)
		{
			return colors[index];
		}

		/// <summary>
		/// ネイティブの JaldanixColorPalette へ書き込みます (その大きさまで)。
		/// </summary>
		public unsafe void CopyToJaldanixColorPalette(IntPtr pPalette)
		{
			uint count = *(uint*)pPalette;
			RGBQUAD* p = *(RGBQUAD**)((byte*)pPalette + 4);
			for (int i = 0; i < count && i < colors.Length; i++)
			{
				p[i] = colors[i];
			}
		}

		/// <summary>
		/// イメージデータのパレットへ書き込みます。
		/// </summary>
		public void CopyToImageData(IntPtr pImageData)
		{
			IntPtr p = ImageDataUtil.PtrToStruct(pImageData).Palette;
			if (p != IntPtr.Zero)
			{
				CopyToJaldanixColorPalette(p);
			}
		}

		/// <summary>
		/// ブロックイメージデータ (jaldanix.h の BlockImageData、Pack=1) のパレットへ書き込みます。パレットは 36 バイト目のポインタです。
		/// </summary>
		public unsafe void CopyToBlockImageData(IntPtr pBlockImageData)
		{
			IntPtr p = *(IntPtr*)((byte*)pBlockImageData + 36);
			if (p != IntPtr.Zero)
			{
				CopyToJaldanixColorPalette(p);
			}
		}

		/// <summary>
		/// DIB (BITMAPINFOHEADER に続くカラーテーブル) へ書き込みます。
		/// </summary>
		public unsafe void CopyToDib(IntPtr pDib)
		{
			BitmapInfoHeader* h = (BitmapInfoHeader*)pDib;
			uint count = h->ClrUsed != 0 ? h->ClrUsed : (h->BitCount <= 8 ? 1u << h->BitCount : 0);
			RGBQUAD* p = (RGBQUAD*)((byte*)pDib + h->Size);
			for (int i = 0; i < count && i < colors.Length; i++)
			{
				p[i] = colors[i];
			}
		}

		public bool Equals(ETColorPalette palette)
		{
			if (palette == null || palette.colors.Length != colors.Length)
			{
				return false;
			}
			for (int i = 0; i < colors.Length; i++) {
				RGBQUAD a = colors[i], b = palette.colors[i];
				if (a.Blue != b.Blue || a.Green != b.Green || a.Red != b.Red)
				{
					return false;
				}
			}
			return true;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct BitmapInfoHeader
		{
			public uint Size;
			public int Width, Height;
			public ushort Planes, BitCount;
			public uint Compression, SizeImage;
			public int XPelsPerMeter, YPelsPerMeter;
			public uint ClrUsed, ClrImportant;
		}
	}
}
