using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace MiraTo.Imaging
{
	/// <summary>
	/// ネイティブのイメージデータ (VSImaging.dll) を保持するクラスです。
	/// </summary>
	public class JaldanixImageData : IJaldanixImage, IDisposable, ICloneable
	{
		// イメージデータへのポインタ
		private IntPtr pImageData;

		// Dispose でイメージデータを解放するかどうか
		private bool dispose;

		// DIB から作ったヘッダだけのイメージデータかどうか
		private bool dibHeader;

		/// <summary>
		/// 指定したサイズとフォーマットのイメージデータを確保します。
		/// </summary>
		public JaldanixImageData(int width, int height, JaldanixPixelFormat format)
			: this(VSImaginDLL.JaldanixAllocImageData(width, height, format))
		{
			if (pImageData == IntPtr.Zero) {
				throw new OutOfMemoryException();
			}
		}

		/// <summary>
		/// イメージデータを引き取ります。Dispose で解放します。
		/// </summary>
		public JaldanixImageData(IntPtr pImageData)
			: this(pImageData, true)
		{
		}

		/// <summary>
		/// イメージデータを包みます。dispose が false なら Dispose でも解放しません。
		/// </summary>
		public JaldanixImageData(IntPtr pImageData, bool dispose)
		{
			this.pImageData = pImageData;
			this.dispose = dispose;
		}

		/// <summary>
		/// DIB の画素を参照するイメージデータを作ります。DIB はこのインスタンスより長く生きている必要があります。
		/// </summary>
		public JaldanixImageData(JaldanixDib dib)
			: this(JaldanixDib.JaldanixDibToImageData(dib.Handle))
		{
			dibHeader = true;
		}

		public void Dispose()
		{
			if (dispose && pImageData != IntPtr.Zero) {
				if (dibHeader) {
					VSImaginDLL.JaldanixFreeImageDataHeader(pImageData);
				} else {
					VSImaginDLL.JaldanixFreeImageData(pImageData);
				}
			}
			pImageData = IntPtr.Zero;
		}

		/// <summary>
		/// イメージデータの所有を手放してポインタを返します。以後このインスタンスは何も指しません。
		/// </summary>
		public IntPtr Release()
		{
			IntPtr p = pImageData;
			pImageData = IntPtr.Zero;
			return p;
		}

		public object Clone()
		{
			JaldanixImageData image = new JaldanixImageData(Width, Height, PixelFormat);
			Copy(image);
			return image;
		}

		public IntPtr ImageDataPointer { get { return pImageData; } }

		private ImageData Data { get { return ImageDataUtil.PtrToStruct(pImageData); } }

		public int Width { get { return Data.Width; } }

		public int Height { get { return Data.Height; } }

		public int Stride { get { return Data.Stride; } }

		public IntPtr Scan0 { get { return Data.Scan0; } }

		public int BytesPerPixel { get { return Data.BytesPerPixel; } }

		public JaldanixPixelFormat PixelFormat { get { return Data.PixelFormat; } }

		public JaldanixOrigin Origin { get { return Data.Origin; } }

		/// <summary>
		/// パレットを取得します。パレットのない形式では null です。
		/// </summary>
		public ETColorPalette Palette
		{
			get {
				IntPtr p = Data.Palette;
				return p == IntPtr.Zero ? null : ETColorPalette.CreateFromVisColorPalette(p);
			}
		}

		public bool IsFormatGrayscale { get { return VSImaginDLL.JaldanixIsFormatGrayscale(PixelFormat); } }

		public bool IsFormatBgr { get { return VSImaginDLL.JaldanixIsFormatBgr(PixelFormat); } }

		public bool IsFormatIndexed { get { return VSImaginDLL.JaldanixIsFormatIndexed(PixelFormat); } }

		public int MaxValue { get { return (int)VSImaginDLL.JaldanixGetMaxVal(PixelFormat); } }

		public int Depth { get { return (int)VSImaginDLL.JaldanixGetDepth(PixelFormat); } }

		public bool IsSameSize(IJaldanixImage image)
		{
			return (Width == image.Width) && (Height == image.Height);
		}

		public bool IsSamePixelFormat(IJaldanixImage image)
		{
			return PixelFormat == image.PixelFormat;
		}

		/// <summary>
		/// この画像を同じサイズ・フォーマットの image へコピーします。原点が違えば上下を入れ替えます。
		/// </summary>
		public unsafe void Copy(IJaldanixImage image)
		{
			IntPtr pDest = ImageDataUtil.GetJaldanixImageData(image);
			if (pDest == IntPtr.Zero) {
				throw new NotSupportedException();
			}
			if (!IsSameSize(image) || !IsSamePixelFormat(image)) {
				throw new JaldanixException(JaldanixException.Errors.DifferentFromExpectedImageFormat);
			}
			ImageData s = Data;
			ImageData d = ImageDataUtil.PtrToStruct(pDest);
			int length = Math.Min(s.Stride, d.Stride);
			for (int y = 0; y < s.Height; y++) {
				int sy = (s.Origin == d.Origin) ? y : s.Height - 1 - y;
				Buffer.MemoryCopy((byte*)s.Scan0 + sy * s.Stride, (byte*)d.Scan0 + y * d.Stride, length, length);
			}
		}

		/// <summary>
		/// roi の内側 (roi が null なら全体) の全チャンネルを color にします。
		/// </summary>
		public bool Fill(IRoi roi, int color)
		{
			int w = Width;
			MaskImage mask = (roi == null) ? null : roi.GetMask(w, Height);
			JaldanixChannel[] channels = IsFormatBgr
				? new JaldanixChannel[] { JaldanixChannel.Blue, JaldanixChannel.Green, JaldanixChannel.Red }
				: new JaldanixChannel[] { JaldanixChannel.Chanel0 };
			int[] m = new int[w];
			int[] v = new int[w];
			for (int y = 0; y < Height; y++) {
				if (mask != null) {
					VSImaginDLL.JaldanixGetLinePixel(mask.ImageDataPointer, 0, y, JaldanixChannel.Chanel0, m, (uint)w);
				}
				foreach (JaldanixChannel ch in channels) {
					VSImaginDLL.JaldanixGetLinePixel(pImageData, 0, y, ch, v, (uint)w);
					for (int x = 0; x < w; x++) {
						if (mask == null || m[x] != 0)
						{
							v[x] = color;
						}
					}
					VSImaginDLL.JaldanixSetLinePixel(pImageData, 0, y, ch, v, (uint)w);
				}
			}
			return true;
		}

		/// <summary>
		/// 画素の色を取得します。カラーでない画像は 3 つとも同じ値です。
		/// </summary>
		public JaldanixColor GetPixel(int x, int y)
		{
			int[] v = new int[1];
			JaldanixColor c = new JaldanixColor();
			if (IsFormatBgr) {
				VSImaginDLL.JaldanixGetLinePixel(pImageData, x, y, JaldanixChannel.Blue, v, 1);
				c.Blue = v[0];
				VSImaginDLL.JaldanixGetLinePixel(pImageData, x, y, JaldanixChannel.Green, v, 1);
				c.Green = v[0];
				VSImaginDLL.JaldanixGetLinePixel(pImageData, x, y, JaldanixChannel.Red, v, 1);
				c.Red = v[0];
			} else {
				VSImaginDLL.JaldanixGetLinePixel(pImageData, x, y, JaldanixChannel.Chanel0, v, 1);
				c.Blue = c.Green = c.Red = v[0];
			}
			return c;
		}

		/// <summary>
		/// 8 ビット (パレットがなければグレー) と 24 ビットの画像を Bitmap にコピーします。
		/// </summary>
		public unsafe Bitmap GetBitmap()
		{
			ImageData d = Data;
			System.Drawing.Imaging.PixelFormat format;
			if (d.BytesPerPixel == 1) {
				format = System.Drawing.Imaging.PixelFormat.Format8bppIndexed;
			} else if (d.BytesPerPixel == 3) {
				format = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
			} else {
				throw new NotSupportedException();
			}
			Bitmap bitmap = new Bitmap(d.Width, d.Height, format);
			if (d.BytesPerPixel == 1) {
				ColorPalette palette = bitmap.Palette;
				ETColorPalette p = Palette;
				for (int i = 0; i < palette.Entries.Length; i++) {
					MiraTo.Win32.Gdi32.RGBQUAD q = (p != null && i < p.Count) ? p.GetColor(i)
						: new MiraTo.Win32.Gdi32.RGBQUAD { Blue = (byte)i, Green = (byte)i, Red = (byte)i };
					palette.Entries[i] = Color.FromArgb(q.Red, q.Green, q.Blue);
				}
				bitmap.Palette = palette;
			}
			BitmapData bd = bitmap.LockBits(new Rectangle(0, 0, d.Width, d.Height), ImageLockMode.WriteOnly, format);
			try {
				int length = d.Width * d.BytesPerPixel;
				for (int y = 0; y < d.Height; y++) {
					int sy = (d.Origin == JaldanixOrigin.BottomLeft) ? d.Height - 1 - y : y;
					Buffer.MemoryCopy((byte*)d.Scan0 + sy * d.Stride, (byte*)bd.Scan0 + y * bd.Stride, length, length);
				}
			} finally {
				bitmap.UnlockBits(bd);
			}
			return bitmap;
		}
	}
}
