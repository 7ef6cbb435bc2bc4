using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging
{
	/// <summary>
	/// VSImaging.dll の画像データ関数です。
	/// </summary>
	public static class VSImaginDLL
	{
		[DllImport("VSImaging.dll")]
		public static extern IntPtr JaldanixAllocImageData(int nWidth, int nHeight, JaldanixPixelFormat format);
		[DllImport("VSImaging.dll")]
		public static extern IntPtr JaldanixFreeImageData(IntPtr pImageData);
		/// <summary>JaldanixDibToImageData のヘッダだけを解放します (画素は DIB のもの)。</summary>
		[DllImport("VSImaging.dll")]
		internal static extern void JaldanixFreeImageDataHeader(IntPtr pImageData);
		/// <summary>画像を DIB の画素 (画像の行順のまま、行は 4 バイト境界) へ写します。16 ビット以上は range で 8 ビットへ写します。</summary>
		[DllImport("VSImaging.dll")]
		public static extern bool JaldanixCopyDIBDataFromImageData(IntPtr pDibData, uint dibStride, IntPtr pImageData, ref VsRange range, bool parallelProc);

		[DllImport("VSImaging.dll")]
		public static extern bool JaldanixIsFormatGrayscale(JaldanixPixelFormat format);
		[DllImport("VSImaging.dll")]
		public static extern bool JaldanixIsFormatBgr(JaldanixPixelFormat format);
		[DllImport("VSImaging.dll")]
		public static extern bool JaldanixIsFormatIndexed(JaldanixPixelFormat format);
		/// <summary>画素の最大値 (Gray8 は 255)。未知の形式は 0。</summary>
		[DllImport("VSImaging.dll")]
		public static extern uint JaldanixGetMaxVal(JaldanixPixelFormat format);
		/// <summary>画素値の段数 (Gray8 は 256)。未知の形式は 0。</summary>
		[DllImport("VSImaging.dll")]
		public static extern uint JaldanixGetDepth(JaldanixPixelFormat format);
		[DllImport("VSImaging.dll")]
		public static extern bool JaldanixIsSameSize(IntPtr pImageData1, IntPtr pImageData2);
		[DllImport("VSImaging.dll")]
		public static extern bool JaldanixIsSamePixelFormat(IntPtr pImageData1, IntPtr pImageData2);
		/// <summary>(x, y) から count 画素の channel の値を buffer へ読みます。</summary>
		[DllImport("VSImaging.dll")]
		public static extern bool JaldanixGetLinePixel(IntPtr pImageData, int x, int y, JaldanixChannel channel, int[] buffer, uint count);
		/// <summary>buffer の count 画素を (x, y) から channel へ書きます。</summary>
		[DllImport("VSImaging.dll")]
		public static extern bool JaldanixSetLinePixel(IntPtr pImageData, int x, int y, JaldanixChannel channel, int[] buffer, uint count);
	}
}
