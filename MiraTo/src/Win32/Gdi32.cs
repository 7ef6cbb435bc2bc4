// gdi32 value types of the maker's wrapper library. Non-static with a protected constructor so
// that Win32API.GDI32 can inherit the nested types.
using System.Runtime.InteropServices;

namespace MiraTo.Win32
{
	public abstract class Gdi32
	{
		protected Gdi32() { }

		/// <summary>パレットの色 (BGR の順)。</summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct RGBQUAD { public byte Blue, Green, Red, Reserved; }

		/// <summary>GDI の色 0x00BBGGRR。</summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct COLORREF { public byte Red, Green, Blue, Reserved; }
	}
}
