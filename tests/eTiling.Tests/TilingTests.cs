using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using NUnit.Framework;
using MiraTo;
using MiraTo.Imaging;
using eTiling.Core;
using eTiling.Core.FileExport;

namespace eTiling.Test
{
	/// <summary>
	/// The tiling jobs of file mode over the native replacements (stubs/lib on LD_LIBRARY_PATH):
	/// two overlapping tiles cut from one synthetic picture are matched, blended and exported with
	/// heights the way FormMain and FormExport do it.
	/// </summary>
	[TestFixture]
	public class TilingTests
	{
		// Where the two tiles are cut from the picture.
		private static readonly Point PlaceA = new Point(0, 0), PlaceB = new Point(140, 30);
		private static readonly Size TileSize = new Size(240, 200);
		private string dir;
		private Bitmap picture;

		[SetUp]
		public void SetUp()
		{
			dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			// Random colour cells of 8 x 8 pixels: edges everywhere, nothing periodic.
			Random random = new Random(7);
			picture = new Bitmap(400, 260, PixelFormat.Format24bppRgb);
			using (Graphics g = Graphics.FromImage(picture))
				for (int y = 0; y < picture.Height; y += 8)
					for (int x = 0; x < picture.Width; x += 8)
						using (SolidBrush brush = new SolidBrush(Color.FromArgb(random.Next(256), random.Next(256), random.Next(256))))
							g.FillRectangle(brush, x, y, 8, 8);
		}

		[TearDown]
		public void TearDown()
		{
			picture.Dispose();
			Directory.Delete(dir, true);
		}

		/// <summary>The tile cut at place, saved as a bitmap and opened as file mode does, placed at offset.</summary>
		private ThumbDibImage Tile(Point place, Point offset)
		{
			string path = Path.Combine(dir, place.X + ".bmp");
			using (Bitmap tile = picture.Clone(new Rectangle(place, TileSize), PixelFormat.Format24bppRgb))
				tile.Save(path, ImageFormat.Bmp);
			return new ThumbDibImage(new FileMapDIB(path), offset, 0, new ImageFileData(path, TileSize));
		}

		/// <summary>Address of pixel (x, y), counted from the top row.</summary>
		private static unsafe byte* At(ImageData image, int x, int y)
		{
			int row = image.Origin == JaldanixOrigin.BottomLeft ? image.Height - 1 - y : y;
			return (byte*)image.Scan0 + row * image.Stride + x * image.BytesPerPixel;
		}

		/// <summary>The export dialog's complementation with both fills unchecked.</summary>
		private static OverlapRegionInvalidator NoFill
		{
			get { return new OverlapRegionInvalidator { FillOverapRegionEnabled = false }; }
		}

		private static bool Covered(int x, int y)
		{
			return new Rectangle(PlaceA, TileSize).Contains(x, y) || new Rectangle(PlaceB, TileSize).Contains(x, y);
		}

		/// <summary>Heights of the scene in um: 2 + 0.01 (x + 2y), stored per tile as 16-bit levels above 2 um.</summary>
		private static double Height(int x, int y)
		{
			return 2.0 + 0.01 * (x + 2 * y);
		}

		/// <summary>
		/// Matching all images (FormMain.MatchAllImages): the second tile, placed 6 pixels right and
		/// 5 up of where it was cut, is moved to the offset it was cut at; its thumbnail follows.
		/// </summary>
		[Test]
		public void OverlapMatcherFindsCutOffset()
		{
			ThumbDibImage[] images = { Tile(PlaceA, PlaceA), Tile(PlaceB, new Point(146, 25)) };
			ThumbDibImage[] thumbs = { new ThumbDibImage(new FileMapDIBDummy(60, 50), PlaceA, 0, images[0].ImageFileData),
				new ThumbDibImage(new FileMapDIBDummy(60, 50), new Point(36, 6), 1, images[1].ImageFileData) };
			try
			{
				using (FlexibleResizeDib previous = new FlexibleResizeDib())
				using (FlexibleResizeDib recent = new FlexibleResizeDib())
				using (MatchingPare pare = new MatchingPare())
				using (ImageMapOverlapMatcher matcher = new ImageMapOverlapMatcher(images, thumbs, previous, recent, 0.25, pare, null, null))
				{
					Assert.IsTrue(matcher.DoMatch(BackgroundWorkerET.Empty));
				}
				Assert.AreEqual(new Size(PlaceB.X - PlaceA.X, PlaceB.Y - PlaceA.Y), new Size(images[1].Offset) - new Size(images[0].Offset));
				Assert.AreEqual(new Size(35, 7), new Size(thumbs[1].Offset) - new Size(thumbs[0].Offset));
			}
			finally
			{
				foreach (ThumbDibImage image in images) image.Dispose();
				foreach (ThumbDibImage image in thumbs) image.Dispose();
			}
		}

		/// <summary>
		/// 2D export (FormExport.Tile2D): the blended image equals the picture wherever a tile lies
		/// and has the back colour elsewhere.
		/// </summary>
		[Test]
		public unsafe void CoreBlendsTilesIntoPicture()
		{
			ThumbDibImage[] images = { Tile(PlaceA, PlaceA), Tile(PlaceB, PlaceB) };
			IntPtr tiled = IntPtr.Zero;
			try
			{
				Size size = new ThumbDibAnalyze(images).Size;
				using (TilingCore core = new TilingCore(images, size, 1.0, DivideType.Combined, 0, 0, true, Color.Blue))
				{
					Assert.IsTrue(core.IsTileMemoryEnough(false));
					tiled = core.TileD2Image(BackgroundWorkerET.Empty, 255, NoFill, Environment.ProcessorCount);
				}
				ImageData data = tiled.MarshalPtrToImageData();
				Assert.AreEqual(new Size(380, 230), new Size(data.Width, data.Height));
				for (int y = 0; y < data.Height; y++)
					for (int x = 0; x < data.Width; x++)
					{
						byte* p = At(data, x, y);
						Color c = Covered(x, y) ? picture.GetPixel(x, y) : Color.Blue;
						Assert.That(Math.Abs(p[0] - c.B) <= 1 && Math.Abs(p[1] - c.G) <= 1 && Math.Abs(p[2] - c.R) <= 1, "pixel {0},{1}", x, y);
					}
			}
			finally
			{
				if (tiled != IntPtr.Zero) JaldanixCommon.JaldanixFreeImageData(tiled);
				foreach (ThumbDibImage image in images) image.Dispose();
			}
		}

		/// <summary>
		/// 3D export (FormExport.Output3DFile): the tiles' height maps are blended by TilingCore and
		/// saved as TDV (whole and clipped) and TDR; the program's readers give back the heights. TDR
		/// files carry no base height (TdrFileExport passes Min 0): they give heights above the lowest.
		/// </summary>
		[Test]
		public unsafe void HeightExportReadsBack()
		{
			ThumbDibImage[] images = { Tile(PlaceA, PlaceA), Tile(PlaceB, PlaceB) };
			HeightMapImageInfoTable heightMaps = new HeightMapImageInfoTable();
			IntPtr texture = IntPtr.Zero, height = IntPtr.Zero;
			TemporaryFolder.Create();
			try
			{
				foreach (ThumbDibImage image in images)
				{
					string name = Path.GetFileName(dir) + image.Offset.X + ".vim";
					using (JaldanixImageData levels = new JaldanixImageData(TileSize.Width, TileSize.Height, JaldanixPixelFormat.Gray16))
					{
						ImageData data = levels.ImageDataPointer.MarshalPtrToImageData();
						for (int y = 0; y < TileSize.Height; y++)
							for (int x = 0; x < TileSize.Width; x++)
								*(ushort*)At(data, x, y) = (ushort)(image.Offset.X + x + 2 * (image.Offset.Y + y));
						JaldanixCommon.JaldanixSaveImageDataToVim(levels.ImageDataPointer, TemporaryFolder.Path + "\\" + name);
					}
					heightMaps[image] = new HeightMapImageInfo(name, null, TileSize.Width, TileSize.Height, 0, 65535, 0, 255, 2.0, 1.0, 1.0, 0.01, "um", "um", "um");
				}
				Size size = new ThumbDibAnalyze(images).Size;
				using (TilingCore core = new TilingCore(images, size, 1.0, DivideType.Combined, 0, 0, true, Color.Black))
				{
					texture = core.TileD2Image(BackgroundWorkerET.Empty, 255, NoFill, Environment.ProcessorCount);
					height = core.TileHeightImage(BackgroundWorkerET.Empty, heightMaps, false, NoFill, Environment.ProcessorCount);
				}
				string tdv = Path.Combine(dir, "tiled.tdv"), tdr = Path.Combine(dir, "tiled.tdr"), clipped = Path.Combine(dir, "clipped.tdv");
				Rectangle clip = new Rectangle(100, 20, 200, 150);
				using (IFileExport export = new TdvFileExport(height, texture, 1.0, "um", "um"))
				{
					export.Do(tdv, Rectangle.Empty);
					export.Do(clipped, clip);
				}
				using (IFileExport export = new TdrFileExport(height, texture, 1.0, "um", "um")) export.Do(tdr, Rectangle.Empty);

				HeightMapImageInfo info = ImageFileLoader.GetHeightMapImageInfo(tdv, "h.vim", "t.bmp");
				IntPtr tdvLevels = ImageFileLoader.LoadHeightImage(tdv), clipLevels = ImageFileLoader.LoadHeightImage(clipped);
				int w, h;
				Assert.AreEqual(1, Jaldanix3DDataFileInOut.Get3DDataSize(tdr, out w, out h, new StringBuilder(255)));
				Assert.AreEqual(size, new Size(w, h));
				IntPtr tdrLevels = JaldanixCommon.JaldanixAllocImageData(w, h, JaldanixPixelFormat.Gray32);
				IntPtr tdrTexture = JaldanixCommon.JaldanixAllocImageData(w, h, JaldanixPixelFormat.Gray16);
				try
				{
					double xClb, yClb, zClb, min, max;
					int kind;
					Assert.AreNotEqual(0, Jaldanix3DDataFileInOut.Read3DDataMinMax(tdr, tdrTexture, tdrLevels, new StringBuilder(255), new StringBuilder(255),
						new StringBuilder(255), out xClb, out yClb, out zClb, out min, out max, out kind));
					ImageData a = tdvLevels.MarshalPtrToImageData(), b = tdrLevels.MarshalPtrToImageData(), c = clipLevels.MarshalPtrToImageData();
					Assert.AreEqual(clip.Size, new Size(c.Width, c.Height));
					for (int y = 0; y < size.Height; y++)
						for (int x = 0; x < size.Width; x++)
							if (Covered(x, y))
							{
								Assert.AreEqual(Height(x, y), info.GrayToHeight(*(ushort*)At(a, x, y)), 1e-4, "TDV {0},{1}", x, y);
								Assert.AreEqual(Height(x, y) - Height(0, 0), min + *(float*)At(b, x, y) * zClb, 1e-4, "TDR {0},{1}", x, y);
								if (clip.Contains(x, y))
									Assert.AreEqual(Height(x, y), info.GrayToHeight(*(ushort*)At(c, x - clip.X, y - clip.Y)), 1e-4, "clipped TDV {0},{1}", x, y);
							}
				}
				finally
				{
					JaldanixCommon.JaldanixFreeImageData(tdvLevels);
					JaldanixCommon.JaldanixFreeImageData(clipLevels);
					JaldanixCommon.JaldanixFreeImageData(tdrLevels);
					JaldanixCommon.JaldanixFreeImageData(tdrTexture);
				}
			}
			finally
			{
				foreach (HeightMapImageInfo info in heightMaps.Values) File.Delete(Path.Combine(TemporaryFolder.Path, info.FileName));
				if (height != IntPtr.Zero) JaldanixCommon.JaldanixFreeImageData(height);
				if (texture != IntPtr.Zero) JaldanixCommon.JaldanixFreeImageData(texture);
				foreach (ThumbDibImage image in images) image.Dispose();
			}
		}

		/// <summary>
		/// The live indicators (FormMain.LiveWideVisionUpdateIndicator): the focus value of the sharp
		/// picture exceeds that of a blurred copy; the mean RGB and HLS of a plain area are its colour.
		/// </summary>
		[Test]
		public void IndicatorFocusAndPixelValues()
		{
			string sharp = Path.Combine(dir, "sharp.bmp"), blurred = Path.Combine(dir, "blurred.bmp");
			picture.Save(sharp, ImageFormat.Bmp);
			using (Bitmap small = new Bitmap(picture, 100, 65))
			using (Bitmap soft = new Bitmap(small, 400, 260))
			{
				using (Graphics g = Graphics.FromImage(soft))
					g.FillRectangle(Brushes.Red, 0, 0, 50, 40);
				soft.Save(blurred, ImageFormat.Bmp);
			}
			Rectangle area = new Rectangle(100, 80, 200, 150);
			double focusSharp, focusBlurred;
			int r, g2, b, hue, l, s;
			using (FileMapDIB dib = new FileMapDIB(sharp))
			{
				IntPtr image = dib.GetImageData();
				Assert.AreEqual(1, JaldanixProcessing.JaldanixGetFocusValue(image, area, out focusSharp));
				dib.ReleaseImageData(image);
			}
			using (FileMapDIB dib = new FileMapDIB(blurred))
			{
				IntPtr image = dib.GetImageData();
				Assert.AreEqual(1, JaldanixProcessing.JaldanixGetFocusValue(image, area, out focusBlurred));
				Assert.AreEqual(1, JaldanixProcessing.JaldanixGetAverageValueRGB(image, new Rectangle(5, 5, 40, 30), out r, out g2, out b));
				Assert.AreEqual(1, JaldanixProcessing.JaldanixGetAverageValueHLS(image, new Rectangle(5, 5, 40, 30), out hue, out l, out s));
				dib.ReleaseImageData(image);
			}
			Assert.Greater(focusSharp, 2 * focusBlurred);
			Assert.AreEqual(new[] { 255, 0, 0 }, new[] { r, g2, b });
			Assert.AreEqual(new[] { 0, 128, 255 }, new[] { hue, l, s });
		}
	}
}
