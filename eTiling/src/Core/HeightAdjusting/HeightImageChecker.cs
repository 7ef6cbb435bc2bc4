/*
 * Decides for each pixel whether a height image's raw value lies within a real-world height range,
 * after converting that range to raw units with the provider's RealLowPos and ZCalibration. The
 * constructor borrows the height image from the provider and indexes its rows top-down, and
 * Dispose hands the image back.
 */
using eTiling.Core.ImageProvider;
using System;
using MiraTo.Imaging;

namespace eTiling.Core.HeightAdjusting {
	class HeightImageChecker : IImageChecker {

		private IntPtr pHeightImage = IntPtr.Zero;
		private IHeightImageProvider provider;
		private int imageWidth;
		private int imageHeight;
		private unsafe ushort*[] lines;
		
		private double heightLo;
		private double heightHi;

		public unsafe HeightImageChecker(IHeightImageProvider provider, double realHeightLo, double realHeightHi) {
			this.provider = provider;
			// Example: RealLowPos 10 and ZCalibration 0.5 turn a real bound of 12 into 4 raw
			// units.
			this.heightLo = (realHeightLo - this.provider.RealLowPos) / this.provider.ZCalibration;
			this.heightHi = (realHeightHi - this.provider.RealLowPos) / this.provider.ZCalibration;
			this.pHeightImage = this.provider.GetHeightImage();
			// The provider gives a DIB; the view over its rows is freed at once, the rows stay.
			IntPtr view = JaldanixCommon.JaldanixDibToImageData(this.pHeightImage);
			ImageData heightData = Utility.MarshalPtrToImageData(view);
			JaldanixCommon.JaldanixFreeImageDataHeader(view);
			this.imageHeight = (int)heightData.Height;
			this.imageWidth = (int)heightData.Width;
			int stride = heightData.Stride;
			IntPtr hPixels = heightData.Scan0;

			this.lines = new ushort*[this.imageHeight];
			for (int i = 0; i < this.imageHeight; i++) {
				// Stored rows are bottom-up, so lines[0] points at the last stored row.
				this.lines[i] = (ushort*)((byte*)hPixels.ToPointer() + (this.imageHeight - 1 - i) * stride);
			}
		}

		public void Dispose() {
			// Frees the image only once; repeated calls do nothing.
			if (this.pHeightImage != IntPtr.Zero) {
				this.provider.FreeHeightImage(this.pHeightImage);
				this.pHeightImage = IntPtr.Zero;
			}
		}

		public unsafe bool CheckPoint(int _x, int _y) {
			var line = this.lines[_y];
			var value = line[_x];
			// Both bounds are inclusive.
			return value >= this.heightLo && value <= this.heightHi;
		}

		public bool CheckImage(double _threshold) {
			int checkCount = 0;
			for (int i = 0; i < this.imageHeight; i++) {
				for (int j = 0; j < this.imageWidth; j++) {
					if (this.CheckPoint(j, i)) {
						checkCount++;
					}
				}
			}
			Logging.TraceLog.WriteLine("\tIsCheckClearPixel {0} / {1}", checkCount, this.imageWidth * this.imageHeight);
			// Needs strictly more than the fraction: 7,000 of 10,000 pixels at 0.7 fails.
			return checkCount > this.imageWidth * this.imageHeight * _threshold;
		}
	}
}
