using System;
using MiraTo.Imaging;

namespace MiraTo.VsEx.Imaging
{
	/// <summary>
	/// Histogram of one channel of an image inside a region: one bin per pixel level (Depth bins).
	/// Min and Max are the lowest and highest levels that occur.
	/// </summary>
	public class JaldanixHistgram : IDisposable
	{
		private uint[] counts = new uint[0];

		public uint Min { get; private set; }
		public uint Max { get; private set; }

		public void GetHistgram(IJaldanixImage image, IRoi roi, JaldanixChannel channel, bool parallel)
		{
			IntPtr pImage = ((JaldanixImageData)image).ImageDataPointer;
			int w = image.Width;
			counts = new uint[Math.Max(image.Depth, 1)];
			int[] m = new int[w];
			int[] v = new int[w];
			using (MaskImage mask = (roi == null) ? null : roi.GetMask(w, image.Height))
			{
				for (int y = 0; y < image.Height; y++)
				{
					if (mask != null)
					{
						VSImaginDLL.JaldanixGetLinePixel(mask.ImageDataPointer, 0, y, JaldanixChannel.Chanel0, m, (uint)w);
					}
					VSImaginDLL.JaldanixGetLinePixel(pImage, 0, y, channel, v, (uint)w);
					for (int x = 0; x < w; x++)
					{
						if (mask == null || m[x] != 0)
						{
							counts[Math.Min(Math.Max(v[x], 0), counts.Length - 1)]++;
						}
					}
				}
			}
			Min = (uint)Math.Max(Array.FindIndex(counts, c => c != 0), 0);
			Max = (uint)Math.Max(Array.FindLastIndex(counts, c => c != 0), 0);
		}

		/// <summary>Number of pixels at the level.</summary>
		public uint GetHistgram(int level)
		{
			return counts[level];
		}

		public void Dispose()
		{
		}
	}
}
