/*
 * Classifies a pixel of a provider's light image as bright when its 16-bit value exceeds
 * lightThreshold, and the whole image as bright when more than a given fraction of its pixels are.
 */
using eTiling.Core.ImageProvider;
using System;
using MiraTo.Imaging;

namespace eTiling.Core.HeightAdjusting {
	internal class LightImageChecker : IImageChecker {
		private readonly Vk3ImageProvider provider;
		private readonly int width;
		private readonly int height;
		private readonly IntPtr hLightImage;
		private readonly unsafe ushort*[] lines;
		private readonly int lightThreshold;

		public unsafe LightImageChecker(Vk3ImageProvider _provider, int _lightThreshold) {
			this.provider = _provider;
			this.lightThreshold = _lightThreshold;

			this.hLightImage = this.provider.GetLightImage();

			var prop = new DibProperty(this.hLightImage);
			this.width = prop.Width;
			this.height = prop.Height;
			var bpp = prop.BitCount;
			// Row length in bytes is width times bits per pixel over 8, e.g. 640 pixels at 16 bits
			// give 1,280.
			var stride = this.width * bpp / 8;


			IntPtr hPixels = JaldanixCommon.JaldanixFindDIBBits(this.hLightImage);

			this.lines = new ushort*[this.height];
			for (int i = 0; i < this.height; i++) {
				// Rows are stored bottom-up, so lines[i] is the i-th row from the top.
				this.lines[i] = (ushort*)((byte*)hPixels.ToPointer() + (this.height - 1 - i) * stride);
			}
		}

		public void Dispose() {
			if (this.hLightImage != IntPtr.Zero) {
				// Returns the light image to the provider it was borrowed from.
				this.provider.FreeLightImage(this.hLightImage);
			}
		}

		public bool CheckPoint(int _x, int _y) {
			var light = this.GetLight(_x, _y);
			// Strictly greater: a value equal to lightThreshold counts as dark.
			return light > this.lightThreshold;
		}

		public bool CheckImage(double _threshold) {
			int checkCount = 0;
			for (int i = 0; i < this.height; i++) {
				for (int j = 0; j < this.width; j++) {
					if (this.CheckPoint(j, i)) {
						checkCount++;
					}
				}
			}
			Logging.TraceLog.WriteLine("\tIsBrightImage {0} / {1}", checkCount, this.width * this.height);
			return checkCount > this.width * this.height * _threshold;
		}

		private unsafe int GetLight(int _x, int _y) {
			return this.lines[_y][_x];
		}
	}
}
