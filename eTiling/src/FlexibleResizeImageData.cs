/*
 * Holds a native image as a source image plus a display image that UpdateImage refreshes using the
 * display range, and raises ImageDataChanged when either changes. Allocation and copying go
 * through Initialize, which caches the native header struct. A nesting counter defers the event:
 * while any Lock call is unmatched, changes only set a flag, and the final Unlock raises the event
 * once. Subclasses override allocation and release, and must call Initialize and keep Lock and
 * Unlock calls paired.
 */
using System;

using MiraTo;
using MiraTo.Imaging;

using eTiling.Imaging;

namespace eTiling
{
	class FlexibleResizeImageData : IDisposable
	{
		private ETImageData imageData;
		/// <summary>
		/// Copy of the native header taken in Initialize; Size and PixelFormat read it. FreeMemory
		/// does not clear it, so it keeps the last allocated values.
		/// </summary>
		private ImageData srcImageStruct;

		private int imageChangeEventLock = 0;
		private bool imageChanged = false;

		private VsRange displayRange;

		public FlexibleResizeImageData() { }

		public FlexibleResizeImageData(IntPtr pImageData, bool dispose)
		{
			Initialize(new ETImageData(pImageData, dispose));
		}

		public virtual void Dispose()
		{
			FreeMemory();
		}

		public IntPtr SrcImagePtr
		{
			get {
				if (imageData == null)
					return IntPtr.Zero;
				return imageData.SrcImage;
			}
		}

		public MiraTo.Imaging.ImageData SrcImageData
		{
			get { return srcImageStruct; }
		}

		public System.Drawing.Size Size
		{
			get { return new System.Drawing.Size((int)(srcImageStruct.Width), (int)(srcImageStruct.Height)); }
		}

		public JaldanixPixelFormat PixelFormat
		{
			get { return srcImageStruct.PixelFormat; }
		}

		public IntPtr DisplayImagePtr
		{
			get {
				if (imageData == null)
					return IntPtr.Zero;
				return imageData.DisplayImage;
			}
		}

		public VsRange DisplayRange
		{
			get { return displayRange; }
			set {
				// Setting an equal range returns early with no event. Without an image the range
				// is only stored, and Initialize applies it later.
				if (displayRange.Hi == value.Hi && displayRange.Lo == value.Lo)
					return;
				displayRange = value;

				if (imageData == null)
					return;
				imageData.DisplayRange = displayRange;
				imageData.UpdateImage();

				if (imageChangeEventLock <= 0) {
					imageChanged = false;
					if (ImageDataChanged != null)
						ImageDataChanged(this, EventArgs.Empty);
				}
				else
					imageChanged = true;
			}
		}

		public ETImageData ImageData
		{
			get { return imageData; }
		}

		public event EventHandler ImageDataChanged;

		public void CopyImageData(IntPtr pSrcImageData)
		{
			LockImageChangeEvent();
			try {
				var data = MiraTo.Imaging.Utility.MarshalPtrToImageData(pSrcImageData);
                
				MiraTo.Imaging.ETColorPalette palette = null;
				if (data.Palette != IntPtr.Zero)
					palette = MiraTo.Imaging.ETColorPalette.CreateFromVisColorPalette(data.Palette);

				AllocMemory((int)data.Width, (int)data.Height, data.PixelFormat, palette);
				// AllocMemory first gives this object a destination of the same size and format,
				// then the native copy fills it and the display image is rebuilt from it.
				JaldanixCommon.JaldanixCopyImageData(pSrcImageData, SrcImagePtr);

				imageData.UpdateImage();
			}
			finally {
				UnlockImageChangeEvent();
			}
		}

		public void Copy(FlexibleResizeImageData srcImageData)
		{
			LockImageChangeEvent();
			try {
                var data = MiraTo.Imaging.Utility.MarshalPtrToImageData(srcImageData.SrcImagePtr);

                MiraTo.Imaging.ETColorPalette palette = null;
				if (data.Palette != IntPtr.Zero)
                    palette = MiraTo.Imaging.ETColorPalette.CreateFromVisColorPalette(data.Palette);

				AllocMemory((int)data.Width, (int)data.Height, data.PixelFormat, palette);
				// The field is set directly instead of through the property, which skips
				// UpdateImage and the event. The display pixels are copied from the source object
				// below.
				displayRange = srcImageData.DisplayRange;
				imageData.DisplayRange = displayRange;
				JaldanixCommon.JaldanixCopyImageData(srcImageData.SrcImagePtr, SrcImagePtr);
				// When the source and display pointers are the same buffer, the first copy has
				// already filled it.
				if (SrcImagePtr != DisplayImagePtr)
					JaldanixCommon.JaldanixCopyImageData(srcImageData.DisplayImagePtr, DisplayImagePtr);
			}
			finally {
				UnlockImageChangeEvent();
			}
		}

		public virtual void AllocMemory(int width, int height, JaldanixPixelFormat pixelFormat, ETColorPalette palete)
		{
			LockImageChangeEvent();
			try {
				if (SrcImagePtr != IntPtr.Zero) {
					// Equal size and format skip reallocation and raise no event.
					if (srcImageStruct.Width == width && srcImageStruct.Height == height && srcImageStruct.PixelFormat == pixelFormat)
						return;
					FreeMemory();
				}

				Initialize(new ETImageData(width, height, pixelFormat));
			}
			finally {
				UnlockImageChangeEvent();
			}
		}

		public virtual void FreeMemory()
		{
			LockImageChangeEvent();
			try {
				if (imageData != null) {
					imageData.Dispose();
					imageData = null;
				}
			}
			finally {
				UnlockImageChangeEvent();
			}
		}

		public void UpdateImage()
		{
			// Needs an allocated image; imageData is null before allocation and after FreeMemory.
			imageData.UpdateImage();
		}

		protected void LockImageChangeEvent()
		{
			++imageChangeEventLock;
		}

		protected void UnlockImageChangeEvent()
		{
			--imageChangeEventLock;
			if (imageChangeEventLock <= 0 && imageChanged) {
				imageChanged = false;
				if (ImageDataChanged != null)
					ImageDataChanged(this, EventArgs.Empty);
			}
		}

		protected void Initialize(ETImageData newImageData)
		{
			imageData = newImageData;
			if (imageData != null) {
				// The stored range is pushed into each new image, so a range set before allocation
				// still takes effect.
				imageData.DisplayRange = displayRange;
				srcImageStruct = MiraTo.Imaging.Utility.MarshalPtrToImageData(imageData.SrcImage);
			}

			if (imageChangeEventLock <= 0) {
				imageChanged = false;
				if (ImageDataChanged != null)
					ImageDataChanged(this, EventArgs.Empty);
			}
			else
				imageChanged = true;
		}
	}
}
