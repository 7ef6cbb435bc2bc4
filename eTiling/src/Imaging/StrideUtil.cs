using System;

namespace eTiling.Imaging
{
	internal static class StrideUtil
	{
		/// <summary>
		/// Get stride about the image.
		/// </summary>
		/// <param name="_bpp">Bit per pixel(Number of bits per pixel).</param>
		/// <param name="_width">Width.</param>
		/// <returns>Stride includes the padding.</returns>
		public static int GetStride(int _bpp, int _width)
		{
			// Rounds the row byte count up to a multiple of 4. Example: 24 bpp at width 10 gives
			// 30 bytes, padded to 32.
			return (int) (Math.Ceiling((double) _width * _bpp / 8.0 + 3) / 4) * (4);
		}
	}
}
