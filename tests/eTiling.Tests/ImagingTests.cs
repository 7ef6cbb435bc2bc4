using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using NUnit.Framework;
using MiraTo;
using MiraTo.Imaging;
using MiraTo.Imaging.Filter;
using MiraTo.Imaging.Persister;

namespace eTiling.Test
{
	/// <summary>
	/// MiraTo.Imaging over the native VSImaging replacement (stubs/lib on LD_LIBRARY_PATH).
	/// </summary>
	[TestFixture]
	public class ImagingTests
	{
		private string dir;

		[SetUp]
		public void SetUp()
		{
			dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
		}

		[TearDown]
		public void TearDown()
		{
			Directory.Delete(dir, true);
		}

		// A 16 x 8 colour gradient.
		private static Color Pattern(int x, int y)
		{
			return Color.FromArgb(x * 16, y * 32, 255 - x * 8);
		}

		// Address of pixel (x, y), counted from the top row.
		private static unsafe byte* At(JaldanixImageData image, int x, int y)
		{
			int row = image.Origin == JaldanixOrigin.BottomLeft ? image.Height - 1 - y : y;
			return (byte*)image.Scan0 + row * image.Stride + x * image.BytesPerPixel;
		}

		private static unsafe JaldanixImageData PatternImage()
		{
			JaldanixImageData image = new JaldanixImageData(16, 8, JaldanixPixelFormat.Bgr24);
			for (int y = 0; y < 8; y++)
				for (int x = 0; x < 16; x++) {
					byte* p = At(image, x, y);
					Color c = Pattern(x, y);
					p[0] = c.B; p[1] = c.G; p[2] = c.R;
				}
			return image;
		}

		private static unsafe void AssertPattern(JaldanixImageData image, int tolerance)
		{
			Assert.AreEqual(16, image.Width);
			Assert.AreEqual(8, image.Height);
			for (int y = 0; y < 8; y++)
				for (int x = 0; x < 16; x++) {
					byte* p = At(image, x, y);
					Color c = Pattern(x, y);
					Assert.That(Math.Abs(p[0] - c.B) <= tolerance && Math.Abs(p[1] - c.G) <= tolerance && Math.Abs(p[2] - c.R) <= tolerance,
						"pixel {0},{1} is {2},{3},{4}, not {5}", x, y, p[2], p[1], p[0], c);
				}
		}

		/// <summary>
		/// JaldanixImagePersister picks the reader by extension; BMP, JPEG and TIFF files written by
		/// System.Drawing come back with their size and pixels (JPEG within its loss).
		/// </summary>
		[Test]
		public void LoadbyExtReadsBmpJpegTiff()
		{
			using (Bitmap bitmap = new Bitmap(16, 8, System.Drawing.Imaging.PixelFormat.Format24bppRgb)) {
				for (int y = 0; y < 8; y++)
					for (int x = 0; x < 16; x++) bitmap.SetPixel(x, y, Pattern(x, y));
				foreach (var f in new[] { (".bmp", ImageFormat.Bmp, 0), (".jpg", ImageFormat.Jpeg, 40), (".tif", ImageFormat.Tiff, 0) }) {
					string file = Path.Combine(dir, "a" + f.Item1);
					bitmap.Save(file, f.Item2);
					using (JaldanixImageData image = (JaldanixImageData)new JaldanixImagePersister().LoadbyExt(file)) {
						AssertPattern(image, f.Item3);
					}
				}
			}
		}

		/// <summary>
		/// JpegFilePersister and TiffFilePersister write an image with its dependent data (quality,
		/// resolution set through Exif) and read it back with theirs.
		/// </summary>
		[Test]
		public void JpegAndTiffRoundTripWithDependentData()
		{
			JpegFileSaveDependentData jpeg = new JpegFileSaveDependentData();
			jpeg.Quality = 95;
			RoundTrip(new JpegFilePersister(), "b.jpg", jpeg, jpeg.Exif, new JpegFileDependentData(), 300, 24);
			TiffFileDependentData tiff = new TiffFileDependentData();
			RoundTrip(new TiffFilePersister(), "b.tif", tiff, tiff.Exif, new TiffFileDependentData(), 150, 0);
		}

		private void RoundTrip(IJaldanixImagePersister persister, string name, IFormatDependentData save, ExifDependentData exif, IFormatDependentData load, uint dpi, int tolerance)
		{
			string file = Path.Combine(dir, name);
			exif.SetXResolution(new VsUFraction { Numerator = dpi, Denominator = 1 });
			exif.SetYResolution(new VsUFraction { Numerator = dpi, Denominator = 1 });
			exif.SetResolutionUnit(2);
			using (JaldanixImageData image = PatternImage()) {
				persister.Save(file, image, save);
			}
			using (JaldanixImageData back = (JaldanixImageData)persister.Load(file, load)) {
				AssertPattern(back, tolerance);
			}
			((IDisposable)save).Dispose();
			((IDisposable)load).Dispose();
			using (Image i = Image.FromFile(file)) Assert.AreEqual(dpi, i.HorizontalResolution, 0.5);
		}

		/// <summary>
		/// FilterGrayscale turns a Bgr24 image into the Gray8 image it asks for, by luminance.
		/// </summary>
		[Test]
		public unsafe void FilterGrayscaleOfColourImage()
		{
			using (JaldanixImageData src = new JaldanixImageData(3, 1, JaldanixPixelFormat.Bgr24)) {
				At(src, 0, 0)[2] = 255;
				At(src, 1, 0)[1] = 255;
				At(src, 2, 0)[0] = 255;
				FilterGrayscale filter = new FilterGrayscale();
				using (JaldanixImageData dest = filter.GetGrayImage(src)) {
					Assert.AreEqual(JaldanixPixelFormat.Gray8, dest.PixelFormat);
					filter.Do(src, dest);
					Assert.AreEqual(76, *At(dest, 0, 0), 1);
					Assert.AreEqual(150, *At(dest, 1, 0), 1);
					Assert.AreEqual(29, *At(dest, 2, 0), 1);
				}
			}
		}

		/// <summary>
		/// Density statistics of a 4 x 4 ramp 0..15: whole image, then a 2 x 2 ROI through a linear
		/// grey calibration y = 2x. (ROI corners are exclusive at the right and bottom.)
		/// </summary>
		[Test]
		public unsafe void DensityFeaturesOfKnownImage()
		{
			using (JaldanixImageData image = new JaldanixImageData(4, 4, JaldanixPixelFormat.Gray8))
			using (RectangleRoi roi = new RectangleRoi()) {
				for (int y = 0; y < 4; y++)
					for (int x = 0; x < 4; x++) *At(image, x, y) = (byte)(x + 4 * y);
				JaldanixDensityFeatures density = new JaldanixDensityFeatures();
				roi.Rectangle.SetPosition(0, 0, 4, 4);
				density.GetDensityFeatures(image, roi, JaldanixChannel.Gray, null);
				Assert.AreEqual(16, density.NumberOfPixels);
				Assert.AreEqual(0, density.Statistics.Min);
				Assert.AreEqual(15, density.Statistics.Max);
				Assert.AreEqual(120, density.Statistics.Total, 1e-9);
				Assert.AreEqual(7.5, density.Statistics.Average, 1e-9);
				Assert.AreEqual(21.25, density.Statistics.Variance, 1e-9);

				roi.Rectangle.SetPosition(1, 1, 3, 3);
				density.GetDensityFeatures(image, roi, JaldanixChannel.Gray, new MiraTo.Imaging.Calibration(2));
				Assert.AreEqual(4, density.NumberOfPixels);
				Assert.AreEqual(10, density.Statistics.Min);
				Assert.AreEqual(20, density.Statistics.Max);
				Assert.AreEqual(15, density.Statistics.Average, 1e-9);
			}
		}
	}
}
