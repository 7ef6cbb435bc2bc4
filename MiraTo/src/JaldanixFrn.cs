// FRN-file drawing and auto-detect types shared by D2Figure (005) and Imaging (006).
using System.Runtime.InteropServices;

namespace MiraTo
{
	/// <summary>自動領域検出の結果 (native が確保し JaldanixReleaseAutoDetectRegion で解放)。</summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct JaldanixAutoDetectRegion
	{
		public VsPolygon Outer;
		public int HoleCount;
		public VsPolygon* Holes;
	}

	/// <summary>座標軸の向き。座標に掛ける符号。</summary>
	public enum JaldanixFrnDirection { Minus = -1, Plus = 1 }

	/// <summary>FRN 座標の原点と軸の向き。</summary>
	public struct JaldanixFrnOriginSetting
	{
		public VsPointD Location;
		public JaldanixFrnDirection DirectionX, DirectionY;
	}

	/// <summary>FRN 文字描画の修飾ビット。</summary>
	[System.Flags]
	public enum JaldanixFrnDataDrawingModifierFlags : uint { Bold = 1, Italic = 2, Underline = 4, Edge = 8 }

	/// <summary>FRN ファイル入出力の定義。</summary>
	public static class JaldanixFileIOFrn
	{
		/// <summary>FRN の文字描画設定。</summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct JaldanixFrnDrawingTextProperty
		{
			/// <summary>フォント名 (UTF-16、NUL 終端)。</summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
			public byte[] FontName;
			public int FontSize;
			public Win32.Gdi32.COLORREF Color;
			/// <summary>JaldanixFrnDataDrawingModifierFlags のビット。</summary>
			public uint Modifier;

			/// <summary>FontName が未確保なら確保します。</summary>
			public void AllocFontName()
			{
				if (FontName == null)
				{
					FontName = new byte[64];
				}
			}
		}
	}
}
