/*
 * Builds a half-resolution 8-bit focus map from a thumbnail and answers whether points, or the
 * whole image, are in focus. The constructor allocates the native map, keeps bottom-up row
 * pointers into it and fills it with the routine that matches the thumbnail's pixel format. Every
 * second pixel inside the bounds gets a focus value: the mean absolute difference between its gray
 * level and a sparse grid of neighbours within focusRange, stored at cell (x/2, y/2). CheckPoint
 * compares one cell with focusThreshold, and CheckImage counts cells above it against a fraction
 * of the map. Dispose frees the map, after which the row pointers must not be used.
 */
using System;
using System.Drawing;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling.Core.HeightAdjusting
{
    /// <summary>
    /// Z確認のための簡易フォーカスイメージチェック
    /// </summary>
    internal class SimpleFocusImageChecker : IImageChecker
    {
        /// <summary>
        /// Serves both as the sampling stride in the source and as the scale from source to map
        /// coordinates. The Make loops, GetFocus and SetFocus all divide or step by it.
        /// </summary>
        private const int Step = 2;

        private IntPtr pFocusImage;
        /// <summary>
        /// Header snapshot of pFocusImage; its Width, Height, Stride and Scan0 drive every map
        /// access.
        /// </summary>
        private ImageData focusImage;
        /// <summary>
        /// Entry y points at stored row Height-1-y, so map row 0 is the last row in memory.
        /// </summary>
        private readonly unsafe byte*[] focusLines;
        private int focusRange;
        private int focusThreshold;

        /// <summary>
        /// フォーカスイメージを作成する
        /// </summary>
        /// <param name="_image">処理対象の画像</param>
        /// <param name="_bounds">処理対象範囲</param>
        /// <param name="_focusRange">フォーカス範囲</param>
        /// <param name="_focusThreshold">フォーカス閾値</param>
        public unsafe SimpleFocusImageChecker(ThumbDibImage _image, Rectangle _bounds, int _focusRange, int _focusThreshold)
        {
            this.focusRange = _focusRange;
            this.focusThreshold = _focusThreshold;

            // Integer halving drops an odd last row or column: a 101x75 thumbnail gives a 50x37
            // map.
            this.pFocusImage = JaldanixCommon.JaldanixAllocImageData(_image.Width / 2, _image.Height / 2, JaldanixPixelFormat.VisPixelFormatGray8);
            this.focusImage = Utility.MarshalPtrToImageData(this.pFocusImage);
            this.focusLines = new byte*[this.focusImage.Height];
            for (uint y = 0; y < this.focusImage.Height; y++)
            {
                // With Height 37 and Stride 52, entry 0 points at Scan0 + 36*52 and entry 36
                // points at Scan0.
                this.focusLines[y] = ((byte*)this.focusImage.Scan0.ToPointer()) + (this.focusImage.Height - 1 - y) * this.focusImage.Stride;
            }

            int tick = Environment.TickCount;
            switch (_image.PixelFormat)
            {
                case JaldanixPixelFormat.VisPixelFormatGray8:
                case JaldanixPixelFormat.VisPixelFormatPalette8:
                    this.MakeFocusImage8(_image, _bounds);
                    break;

                case JaldanixPixelFormat.VisPixelFormatGray16:
                case JaldanixPixelFormat.VisPixelFormatPaletteGray16:
                    this.MakeFocusImage16(_image, _bounds);
                    break;

                // Palette16 and any unlisted format make the constructor throw
                // NotSupportedException.
                case JaldanixPixelFormat.VisPixelFormatPalette16:
                    throw new NotSupportedException();

                case JaldanixPixelFormat.VisPixelFormat24bppRGB24:
                    this.MakeFocusImage24(_image, _bounds);
                    break;

                default:
                    throw new NotSupportedException();
            }
            Logging.TraceLog.WriteLine("フォーカスチェック {0} ms", Environment.TickCount - tick);
        }

        /// <summary>
        /// オブジェクトの破棄
        /// </summary>
        public void Dispose()
        {
            if (this.pFocusImage != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeImageData(this.pFocusImage);
                this.pFocusImage = IntPtr.Zero;
            }
        }

        /// <summary>
        /// フォーカスがあるか調べる
        /// </summary>
        /// <param name="_x">チェックする X 位置</param>
        /// <param name="_y">チェックする Y 位置</param>
        public bool CheckPoint(int _x, int _y)
        {
            byte focus;
            if (!this.GetFocus(_x, _y, out focus))
                return false;

            // Strictly greater: a cell equal to focusThreshold counts as unfocused.
            return focus > this.focusThreshold;
        }

        /// <summary>
        /// フォーカスイメージのチェックを行う
        /// </summary>
        public bool CheckImage(double _threshold)
        {
            int count = 0;
            for (uint y = 0; y < this.focusImage.Height; y++)
            {
                for (uint x = 0; x < this.focusImage.Width; x++)
                {
                    // Map cells are converted back to source coordinates, which GetFocus divides
                    // by Step again.
                    if (this.CheckPoint((int)x * 2, (int)y * 2))
                        count++;
                }
            }

            Logging.TraceLog.WriteLine("\tIsFocusedImage {0} / {1}", 
                count, this.focusImage.Width * this.focusImage.Height);

            // For a 50x37 map (1850 cells) and _threshold 0.3, more than 555 focused cells are
            // needed.
            return count > (this.focusImage.Width * this.focusImage.Height * _threshold); 
        }

        /// <summary>
        /// 画像をビットマップファイルとして保存する
        /// </summary>
        /// <param name="_fileName">保存するファイル名</param>
        [Obsolete]
        public void Save(string _fileName)
        {
            // Writes the focus map itself as a BMP, not the thumbnail.
            JaldanixCommon.JaldanixSaveImageDataToBmp(this.pFocusImage, _fileName);
        }

        /// <summary>
        /// 8bit画像をフォーカス抽出する
        /// </summary>
        /// <param name="_image">サムネイルイメージ</param>
        private unsafe void MakeFocusImage8(ThumbDibImage _image, Rectangle _bounds)
        {
            // Each GetImageData is paired with ReleaseImageData in the finally block.
            IntPtr p = _image.GetImageData();
            try
            {
                ImageData img = Utility.MarshalPtrToImageData(p);
                byte* scan0 = (byte*)img.Scan0.ToPointer();
                int stride = _image.Stride;

                // Clamping to twice the map size keeps SetFocus inside the map: with a map 50
                // wide, x stays below 100, so the cell index stays at most 49. Cells outside
                // _bounds are not written.
                int yl = (int)Math.Min(_bounds.Bottom, this.focusImage.Height * 2);
                int xl = (int)Math.Min(_bounds.Right, this.focusImage.Width * 2);
                for (int y = _bounds.Top; y < yl; y += Step)
                {
                    for (int x = _bounds.Left; x < xl; x += Step)
                    {
                        byte focus = this.GetFocus8(scan0, _image.Size, stride, x, y);
                        this.SetFocus(x, y, focus);
                    }
                }
            }
            finally
            {
                _image.ReleaseImageData(p);
            }
        }

        /// <summary>
        /// 座標指定でフォーカスを取得する(8bit用)
        /// </summary>
        /// <param name="scan0">処理対象の画像</param>
        /// <param name="size">対象画像のサイズ</param>
        /// <param name="stride">対象画像のストライド</param>
        /// <param name="x">処理 X 位置</param>
        /// <param name="y">処理 Y 位置</param>
        private unsafe byte GetFocus8(byte* scan0, Size size, int stride, int x, int y)
        {
            // Neighbours lie on a grid with spacing focusRange/10, but at least 1. With focusRange
            // 25 the spacing is 2 and the offsets run -25, -23, ..., 25, giving 26 per axis.
            int value = scan0[x + (y * stride)];
            int total = 0;
            int c = 0;
            int step = Math.Max(1, this.focusRange / 10);
            for (int iy = -this.focusRange; iy <= this.focusRange; iy += step)
            {
                for (int ix = -this.focusRange; ix <= this.focusRange; ix += step)
                {
                    int lx = (x + ix);
                    int ly = (y + iy);
                    // Samples outside the image are skipped, and c counts only those that were
                    // used, so edge pixels average over fewer samples.
                    if ((lx >= 0) && (lx < size.Width) && (ly >= 0) && (ly < size.Height))
                    {
                        int l = scan0[lx + (ly * stride)];
                        total += Math.Abs(l - value);
                        c++;
                    }
                }
            }

            // A mean of byte differences never exceeds 255. c is 0 only when nothing was sampled;
            // for example, a negative focusRange means the loops never run.
            return (byte)((c > 0) ? (total / c) : 0);
        }

        /// <summary>
        /// 16bit画像をフォーカス抽出する
        /// </summary>
        /// <param name="_image">サムネイルイメージ</param>
        private unsafe void MakeFocusImage16(ThumbDibImage _image, Rectangle _bounds)
        {
            IntPtr p = _image.GetImageData();
            try
            {
                ImageData img = Utility.MarshalPtrToImageData(p);
                byte* scan0 = (byte*)img.Scan0.ToPointer();
                int stride = _image.Stride;

                int yl = (int)Math.Min(_bounds.Bottom, this.focusImage.Height * 2);
                int xl = (int)Math.Min(_bounds.Right, this.focusImage.Width * 2);
                for (int y = _bounds.Top; y < yl; y += Step)
                {
                    for (int x = _bounds.Left; x < xl; x += Step)
                    {
                        byte focus = this.GetFocus16(scan0, _image.Size, stride, x, y);
                        this.SetFocus(x, y, focus);
                    }
                }
            }
            finally
            {
                _image.ReleaseImageData(p);
            }
        }

        /// <summary>
        /// 座標指定でフォーカスを取得する(16bit用)
        /// </summary>
        /// <param name="scan0">処理対象の画像</param>
        /// <param name="size">対象画像のサイズ</param>
        /// <param name="stride">対象画像のストライド</param>
        /// <param name="x">処理 X 位置</param>
        /// <param name="y">処理 Y 位置</param>
        /// <returns>何パーセントのフォーカスなのか</returns>
        private unsafe byte GetFocus16(byte* scan0, Size size, int stride, int x, int y)
        {
            // The row is addressed in bytes through stride, then the column in 16-bit elements.
            int value = *(ushort*)((short*)(scan0 + (y * stride)) + x);
            // Uses long because 16-bit differences of up to 65535, summed over many samples, can
            // exceed an int.
            long total = 0;
            int c = 0;
            int step = Math.Max(1, this.focusRange / 10);
            for (int iy = -this.focusRange; iy <= this.focusRange; iy += step)
            {
                for (int ix = -this.focusRange; ix <= this.focusRange; ix += step)
                {
                    int lx = (x + ix);
                    int ly = (y + iy);
                    if ((lx >= 0) && (lx < size.Width) && (ly >= 0) && (ly < size.Height))
                    {
                        int l = *(ushort*)((short*)(scan0 + (ly * stride)) + lx);
                        total += Math.Abs(l - value);
                        c++;
                    }
                }
            }

            // Scales the 16-bit mean to 8 bits: 65535/257 = 255, and a mean of 514 gives 2.
            return (byte)((ushort)((c > 0) ? (total / c) : 0) / 257);
        }

        /// <summary>
        /// 24bit画像をフォーカス抽出する
        /// </summary>
        /// <param name="_image">サムネイルイメージ</param>
        private unsafe void MakeFocusImage24(ThumbDibImage _image, Rectangle _bounds)
        {
            IntPtr p = _image.GetImageData();
            ImageData img = Utility.MarshalPtrToImageData(p);
            // The pixels are copied into a separately allocated DIB, Stride times Height bytes,
            // and it is freed in the finally block.
            IntPtr pDib = JaldanixCommon.JaldanixAllocDIB(_image.Width, _image.Height, (int)JaldanixPixelFormat.VisPixelFormat24bppRGB24);
            Win32API.Kernel32.CopyMemory(JaldanixCommon.JaldanixFindDIBBits(pDib), img.Scan0, _image.Stride * _image.Height);
            try
            {
                byte* scan0 = (byte*)JaldanixCommon.JaldanixFindDIBBits(pDib).ToPointer();
                int stride = _image.Stride;
                byte*[] lines = new byte*[_image.Height];
                for (int y = 0; y < _image.Height; y++)
                {
                    // Rows are bottom-up, matching focusLines: lines[0] is the last row in memory.
                    lines[y] = scan0 + (_image.Height - 1 - y) * _image.Stride;
                }
                int yl = (int)Math.Min(_bounds.Bottom, this.focusImage.Height * 2);
                int xl = (int)Math.Min(_bounds.Right, this.focusImage.Width * 2);
                for (int y = _bounds.Top; y < yl; y += Step)
                {
                    for (int x = _bounds.Left; x < xl; x += Step)
                    {
                        byte focus = this.GetFocus24(lines, _image.Size, stride, x, y);
                        this.SetFocus(x, y, focus);
                    }
                }
            }
            finally
            {
                _image.ReleaseImageData(p);
                JaldanixCommon.JaldanixFreeDIB(pDib);
            }
        }
        
        /// <summary>
        /// 座標指定でフォーカスを取得する(24bit用)
        /// </summary>
        /// <param name="lines">処理対象の画像のラインバッファ</param>
        /// <param name="size">対象画像のサイズ</param>
        /// <param name="stride">対象画像のストライド</param>
        /// <param name="x">処理 X 位置</param>
        /// <param name="y">処理 Y 位置</param>
        /// <returns>何パーセントのフォーカスなのか</returns>
        private unsafe byte GetFocus24(byte*[] lines, Size size, int stride, int x, int y)
        {
            // Gray level is the integer mean of the three channel bytes, for example (30+60+91)/3
            // = 60.
            int value = (lines[y][(x * 3)] + lines[y][(x * 3) + 1] + lines[y][(x * 3) + 2]) / 3;
            int total = 0;
            int c = 0;
            int cstep = Math.Max(1, this.focusRange / 10);
            for (int iy = -this.focusRange; iy <= this.focusRange; iy += cstep)
            {
                int ly = (y + iy);
                for (int ix = -this.focusRange; ix <= this.focusRange; ix += cstep)
                {
                    int lx = (x + ix);
                    if ((lx >= 0) && (lx < size.Width) && (ly >= 0) && (ly < size.Height))
                    {
                        int lv = (lines[ly][(lx * 3)] + lines[ly][(lx * 3) + 1] + lines[ly][(lx * 3) + 2]) / 3;
                        total += Math.Abs(lv - value);
                        c++;
                    }
                }
            }

            // The mean of 0–255 gray differences fits in a byte.
            return (byte)((c > 0) ? (total / c) : 0);
        }

        /// <summary>
        /// 指定座標のフォーカスを取得する
        /// </summary>
        /// <param name="_x">位置 X</param>
        /// <param name="_y">位置 Y</param>
        /// <param name="_value">フォーカスの値</param>
        /// <returns>true フォーカスの取得に成功した場合, false フォーカスの取得に失敗した場合</returns>
        private unsafe bool GetFocus(int _x, int _y, out byte _value)
        {
            _value = 0;
            int x = _x / Step;
            int y = _y / Step;
            // Returns false past the right or bottom edge of the map. Negative inputs are not
            // rejected: -1/2 is 0 in C#, so -1 reads cell 0.
            if (x >= this.focusImage.Width)
                return false;
            if (y >= this.focusImage.Height)
                return false;

            _value = this.focusLines[y][x];
            return true;
        }

        /// <summary>
        /// 指定座標にフォーカスをセットする
        /// </summary>
        /// <param name="_x">位置 X</param>
        /// <param name="_y">位置 Y</param>
        /// <param name="_focus">フォーカスの値</param>
        private unsafe void SetFocus(int _x, int _y, byte _focus)
        {
            int x = _x / Step;
            int y = _y / Step;
            // No bounds check is made here; the callers' xl and yl clamps keep the indices inside
            // the map.
            this.focusLines[y][x] = _focus;
        }
    }
}
