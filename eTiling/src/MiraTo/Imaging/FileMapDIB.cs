using System;
using System.Drawing;
using System.IO;

namespace MiraTo.Imaging
{
	/// <summary>
	/// An image file held as a packed DIB. GetImageData gives an image data view over the DIB's
	/// pixels (bottom-up rows) that ReleaseImageData frees.
	/// </summary>
	public class FileMapDIB : IFileMapDIB
	{
		private IntPtr dib;
		private readonly ImageData data;

		public FileMapDIB(string filePath)
			: this(filePath, eTiling.TilingUtility.LoadBitmapHandle(filePath))
		{
		}

		protected FileMapDIB(string filePath, IntPtr dib)
		{
			if (dib == IntPtr.Zero)
			{
				throw new IOException(filePath);
			}
			FilePath = filePath;
			this.dib = dib;
			IntPtr view = GetImageData();
			data = view.MarshalPtrToImageData();
			ImageColorPalette = (data.Palette == IntPtr.Zero) ? null : ETColorPalette.CreateFromVisColorPalette(data.Palette);
			ReleaseImageData(view);
		}

		public string FilePath { get; private set; }
		public int ImageWidth { get { return data.Width; } }
		public int ImageHeight { get { return data.Height; } }
		public int ImageStride { get { return data.Stride; } }
		public JaldanixPixelFormat ImagePixelFormat { get { return data.PixelFormat; } }
		public ETColorPalette ImageColorPalette { get; private set; }
		public IntPtr DibHeader { get { return dib; } }

		public IntPtr GetImageData()
		{
			return JaldanixCommon.JaldanixDibToImageData(dib);
		}

		public void ReleaseImageData(IntPtr pImage)
		{
			if (pImage != IntPtr.Zero)
			{
				JaldanixCommon.JaldanixFreeImageDataHeader(pImage);
			}
		}

		public void Dispose()
		{
			if (dib != IntPtr.Zero)
			{
				JaldanixCommon.JaldanixFreeDIB(dib);
				dib = IntPtr.Zero;
			}
		}
	}

	/// <summary>
	/// A TIFF file (also 16-bit grey) held as a DIB of the same depth.
	/// </summary>
	public class FileMapDIBTiff : FileMapDIB
	{
		public FileMapDIBTiff(string filePath)
			: base(filePath)
		{
		}
	}

	/// <summary>
	/// A black 8-bit image of the given size that stands in for a tile whose file is not loaded.
	/// </summary>
	public class FileMapDIBDummy : FileMapDIB
	{
		public FileMapDIBDummy(int width, int height)
			: base(null, JaldanixCommon.JaldanixAllocDIB(width, height, (int)JaldanixPixelFormat.Gray8))
		{
		}
	}

	/// <summary>
	/// What the file mode keeps per loaded file (ImageFileData.Tag): the clipping of the source and
	/// the DIBs of the file for the standard and the thumbnail image panel.
	/// </summary>
	public class FileModeImageLoadingInfo
	{
		public FileModeImageLoadingInfo(Rectangle clippingRect)
		{
			ClippingRect = clippingRect;
		}

		public Rectangle ClippingRect { get; private set; }
		public IFileMapDIB StandardMultiImagePanelDIB { get; set; }
		public IFileMapDIB ThumbMultiImagePanelDIB { get; set; }
	}
}
