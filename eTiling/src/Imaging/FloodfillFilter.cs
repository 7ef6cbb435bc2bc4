/*
 * Recolors the 4-connected region of identical RGB pixels around a start point in a locked bitmap,
 * writing straight into its pixel memory, and returns how many pixels changed. Do picks the
 * routine by pixel format; only 24-bit RGB is handled, and other formats return 0. The helpers
 * address a pixel at row times stride plus three bytes per column, stored blue, green, red.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

using MiraTo.Imaging;

namespace eTiling.Imaging
{
	public class FloodfillFilter
	{
		public FloodfillFilter()
		{
		}

        public int Do(BitmapData _data, Point _start, Color _color)
        {
            PixelFormat pixelFormat = _data.PixelFormat;
            switch (pixelFormat)
            {
                case PixelFormat.Format24bppRgb:
                    return FloodfillRGB(_data, new Point(_start.X, _start.Y), _color);

                default:
                    return 0;
            }
        }

        public static unsafe Color GetColor(BitmapData _data, Point _point)
        {
            IntPtr ptr = _data.Scan0;
            byte* pDib = (byte*)ptr.ToPointer();
            // Example: x 2, y 1 and stride 12 give offset 18, so blue is byte 18, green 19 and red
            // 20.
            return Color.FromArgb(pDib[_point.Y * _data.Stride + _point.X * 3 + 2], pDib[_point.Y * _data.Stride + _point.X * 3 + 1], pDib[_point.Y * _data.Stride + _point.X * 3]);
        }

        public static unsafe bool ColorEquals(byte* _pDib, Point _point, Color _c, int _stride)
        {
            byte R = _pDib[_point.Y * _stride + _point.X * 3 + 2];
            byte G = _pDib[_point.Y * _stride + _point.X * 3 + 1];
            byte B = _pDib[_point.Y * _stride + _point.X * 3];
            return (R == _c.R && G == _c.G && B == _c.B);
        }

        public static unsafe void SetColor(byte* _pDib, Point _point, Color _c, int _stride)
        {
            _pDib[_point.Y * _stride + _point.X * 3 + 2] = _c.R;
            _pDib[_point.Y * _stride + _point.X * 3 + 1] = _c.G;
            _pDib[_point.Y * _stride + _point.X * 3] = _c.B;
        }

		private unsafe int FloodfillRGB(BitmapData _data, Point _start, Color _color)
		{

			int count = 0;

			Size size = new Size(_data.Width, _data.Height);

			// Byte*のポインタ取得
			int stride = _data.Stride;
			IntPtr ptr = _data.Scan0;
			byte* pDib = (byte*)ptr.ToPointer();

			Color fill = Color.FromArgb(pDib[_start.Y * stride + _start.X * 3 + 2],
				pDib[_start.Y * stride + _start.X * 3 + 1],
				pDib[_start.Y * stride + _start.X * 3]);
			// The fill stops here when the start already has the new color; otherwise recolored
			// pixels would still match and the loop would never end.
			if (ColorEquals(pDib, _start, _color, stride))
			{
				return 0;
			}

			Stack<Point> stack = new Stack<Point>();
			// Each pixel is recolored before it is pushed, so it no longer matches the region
			// color and is never pushed twice; count therefore equals the number of pixels
			// changed.
			SetColor(pDib, _start, _color, stride);
			++count;
			stack.Push(_start);
			while (stack.Count > 0)
			{
				// The neighbors right, down, left and up are tested, each only when it lies inside
				// the image edges.
				Point currentPoint = stack.Pop();

				//右
				if (currentPoint.X < size.Width - 1)
				{
					Point p = new Point(currentPoint.X + 1, currentPoint.Y);
					if (ColorEquals(pDib, p, fill, stride))
					{
						SetColor(pDib, p, _color, stride);
						++count;
						stack.Push(p);
					}
				}

				// 下
				if (currentPoint.Y < size.Height - 1)
				{
					Point p = new Point(currentPoint.X, currentPoint.Y + 1);
					if (ColorEquals(pDib, p, fill, stride))
					{
						SetColor(pDib, p, _color, stride);
						++count;
						stack.Push(p);
					}
				}

				//左
				if (currentPoint.X > 0)
				{
					Point p = new Point(currentPoint.X - 1, currentPoint.Y);
					if (ColorEquals(pDib, p, fill, stride))
					{
						SetColor(pDib, p, _color, stride);
						++count;
						stack.Push(p);
					}
				}

				//上
				if (currentPoint.Y > 0)
				{
					Point p = new Point(currentPoint.X, currentPoint.Y - 1);
					if (ColorEquals(pDib, p, fill, stride))
					{
						SetColor(pDib, p, _color, stride);
						++count;
						stack.Push(p);
					}
				}
			}

			return count;
		}
    }
}
