using System;
using MiraTo.Imaging.Persister;

namespace MiraTo.Imaging
{
	/// <summary>
	/// A TIFF file's image: its size and pixel format, and its pixels between LoadImageData and
	/// ReleaseImageData (or until ExtractImageData hands them over).
	/// </summary>
	public class TiffImageData : IDisposable
	{
		private JaldanixImageData image;

		public TiffImageData(string filePath)
		{
			FilePath = filePath;
			LoadImageData();
			ImageWidth = image.Width;
			ImageHeight = image.Height;
			ImagePixelFormat = image.PixelFormat;
		}

		public string FilePath { get; private set; }
		public int ImageWidth { get; private set; }
		public int ImageHeight { get; private set; }
		public JaldanixPixelFormat ImagePixelFormat { get; private set; }

		/// <summary>The loaded image data, IntPtr.Zero when not loaded.</summary>
		public IntPtr ImageData
		{
			get { return (image == null) ? IntPtr.Zero : image.ImageDataPointer; }
		}

		public void LoadImageData()
		{
			if (image == null)
			{
				image = (JaldanixImageData)new TiffFilePersister().Load(FilePath, null);
			}
		}

		public void ReleaseImageData()
		{
			if (image != null)
			{
				image.Dispose();
				image = null;
			}
		}

		/// <summary>Hands the loaded image over to the caller.</summary>
		public JaldanixImageData ExtractImageData()
		{
			JaldanixImageData extracted = image;
			image = null;
			return extracted;
		}

		public void Dispose()
		{
			ReleaseImageData();
		}
	}
}
