/*
 * Backs the image holder with a native DIB. Allocation creates the DIB, copies any palette into it
 * and wraps its image-data view. Freeing releases the DIB, the header and the wrapper. Event
 * locking makes one change notification fire after the whole reallocation.
 */
using System;

using MiraTo;
using MiraTo.Imaging;

using eTiling.Imaging;

namespace eTiling
{
	class FlexibleResizeDib : FlexibleResizeImageData
	{
		private IntPtr dib = IntPtr.Zero;

		public FlexibleResizeDib()
		{
		}

		public override void Dispose()
		{
			FreeMemory();
		}

		public IntPtr Dib
		{
			get { return dib; }
		}

		public override void AllocMemory(int width, int height, JaldanixPixelFormat pixelFormat, ETColorPalette palette)
		{
			LockImageChangeEvent();
			try {
				if (ImageData != null) {
					// Same size and format keep the existing DIB, so repeated calls with unchanged
					// dimensions do nothing and raise no event.
					if ((Size.Width == width) && (Size.Height == height) && (PixelFormat == pixelFormat))
						return;
					FreeMemory();
				}

				dib = MiraTo.Imaging.JaldanixCommon.JaldanixAllocDIB(width, height, (int)pixelFormat);
				if (palette != null)
					palette.CopyToDib(dib);
				var pImageData = JaldanixCommon.JaldanixDibToImageData(dib);
				Initialize(new ETImageData(pImageData, false));
			}
			finally {
				UnlockImageChangeEvent();
			}
		}

        public void AllocMemory(System.Drawing.Size size, JaldanixPixelFormat pixelFormat, ETColorPalette palette)
        {
            AllocMemory(size.Width, size.Height, pixelFormat, palette);
        }

		public override void FreeMemory()
		{
			LockImageChangeEvent();
			try {
				// Dib 해제
				if (dib != IntPtr.Zero) {
					MiraTo.Imaging.JaldanixCommon.JaldanixFreeDIB(dib);
					dib = IntPtr.Zero;
				}

                if (ImageData != null)
                {
                    // ImageData 의 SrcImage 해제
                    MiraTo.Imaging.JaldanixCommon.JaldanixFreeImageDataHeader(ImageData.SrcImage);

                    ImageData.Dispose();
                    // Initialize(null) clears the wrapper reference and, because the lock is held,
                    // marks the image changed so the unlock raises the event once.
                    Initialize(null);
                }
			}
			finally {
				UnlockImageChangeEvent();
			}
		}
	}
}
