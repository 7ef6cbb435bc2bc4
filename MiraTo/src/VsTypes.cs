// The maker's plain value types (points, rectangles, ranges, figures) shared by the libraries and
// the native engines. Callers fill them field by field, so they hold public fields only.
using System.Runtime.InteropServices;

namespace MiraTo
{
	/// <summary>整数座標。</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct VsPoint { public int X, Y; }

	/// <summary>実数座標。</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct VsPointD { public double X, Y; }

	/// <summary>整数矩形。Right と Bottom は含まない端 (X + Width, Y + Height)。</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct VsRect
	{
		public int X, Y, Width, Height;
		public int Right
		{
			get { return X + Width; }
		}

		public int Bottom
		{
			get { return Y + Height; }
		}
	}

	/// <summary>実数矩形。</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct VsRectD { public double X, Y, Width, Height; }

	/// <summary>整数範囲 (下限と上限を含む)。</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct VsRange
	{
		public int Lo, Hi;
		public VsRange(int lo, int hi)
		{
			Lo = lo;
			Hi = hi;
		}
	}

	/// <summary>符号なし整数範囲。</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct VsURange { public uint Lo, Hi; }

	/// <summary>符号なし分数 (TIFF の RATIONAL)。</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct VsUFraction { public uint Numerator, Denominator; }

	/// <summary>円。</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct VsCircle { public VsPointD Center; public double Radius; }

	/// <summary>外接矩形で表す楕円。</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct VsEllipse { public int X, Y, Width, Height; }

	/// <summary>外接矩形で表す楕円 (実数)。</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct VsEllipseD { public double X, Y, Width, Height; }

	/// <summary>直線 A·x + B·y + C = 0。</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct VsLine { public double A, B, C; }

	/// <summary>整数多角形 (頂点はアンマネージメモリ)。</summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct VsPolygon { public VsPoint* Points; public int Count; }

	/// <summary>実数多角形 (頂点はアンマネージメモリ)。</summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct VsPolygonD { public VsPointD* Points; public int Count; }

	/// <summary>実数折れ線 (頂点はマネージ配列、VsMathDLL が計算する)。</summary>
	public struct VsPolylineD { public VsPointD[] Points; public int Count; }

	/// <summary>整数線分。</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct VsSegment { public VsPoint Point1, Point2; }

	/// <summary>実数線分。</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct VsSegmentD { public VsPointD Point1, Point2; }

	/// <summary>ネイティブ処理のエラーコード。</summary>
	public enum VsError { VsErrNone = 0 }
}
