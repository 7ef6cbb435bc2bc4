using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using NUnit.Framework;
using MiraTo;
using MiraTo.Imaging;
using eTiling.Core;
using eTiling.Core.FileExport;
using eTiling.Core.HeightAdjusting;
using eTiling.FileIO;
using eTiling.Imaging;

namespace eTiling.GateTests
{
	/// <summary>
	/// Height data (3D option, open behind the gate) through the main window in file mode: tiles
	/// written by the program's own exporters are opened as a project at the offsets they were cut
	/// at, exported as 3D data from the export dialog and the export is opened again. Message boxes
	/// are closed by a timer and fail the test.
	/// </summary>
	[TestFixture]
	public class HeightDataTests
	{
		private static readonly Size TileSize = new Size(240, 200);
		private string dir;
		private Timer timer;
		private readonly List<string> messages = new List<string>();

		[SetUp]
		public void SetUp()
		{
			dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			messages.Clear();
			timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				foreach (ETMessageBoxForm box in Application.OpenForms.OfType<ETMessageBoxForm>().ToArray())
				{
					messages.Add(string.Join(" ", box.Controls.Cast<Control>().Select(c => c.Text)));
					box.Close();
				}
			};
			timer.Start();
		}

		[TearDown]
		public void TearDown()
		{
			timer.Dispose();
			Directory.Delete(dir, true);
			CollectionAssert.IsEmpty(messages);
		}

		/// <summary>Heights of the scene in um.</summary>
		private static double Height(int x, int y)
		{
			return 2.0 + 0.01 * (x + 2 * y);
		}

		/// <summary>Address of pixel (x, y), counted from the top row.</summary>
		private static unsafe byte* At(ImageData image, int x, int y)
		{
			int row = image.Origin == JaldanixOrigin.BottomLeft ? image.Height - 1 - y : y;
			return (byte*)image.Scan0 + row * image.Stride + x * image.BytesPerPixel;
		}

		/// <summary>The main window in file mode with the files opened as a project at the places.</summary>
		private FormMain Open(Point[] places, params string[] files)
		{
			return Open("", places, files);
		}

		/// <summary>As Open, with the project's own settings (elements of its ProjectInformation).</summary>
		private FormMain Open(string information, Point[] places, params string[] files)
		{
			string project = Path.Combine(dir, Path.GetRandomFileName() + ".eproj");
			File.WriteAllText(project, "<Project><ProjectInformation><ImageNum>" + files.Length + "</ImageNum>" + information + "</ProjectInformation>"
				+ string.Concat(files.Select((f, i) => "<Image><FilePath>" + f + "</FilePath><OffsetX>" + places[i].X
					+ "</OffsetX><OffsetY>" + places[i].Y + "</OffsetY></Image>")) + "</Project>");
			var props = new CommonProperties();
			props.Load();
			FormMain form = TilingFactory.Instance.CreateFormMain();
			form.Initialize(props);
			Assert.IsTrue(form.ChangeModeFile());
			form.StartupProjectFile = project;
			form.Show();
			Application.DoEvents();
			Assert.AreEqual(places, Panel(form).Images.Select(image => image.Offset).ToArray());
			return form;
		}

		private static MultiImagePanel Panel(FormMain form)
		{
			return (MultiImagePanel)form.Controls.Find("multiImageStandard", true).Single();
		}

		/// <summary>
		/// The Export button; in the one dialog 3D data is written to each output in turn, with
		/// Correct checked for the first and cleared for the rest.
		/// </summary>
		private static void Export(FormMain form, params string[] outputs)
		{
			using (var opened = new Timer { Interval = 100 })
			{
				opened.Tick += (s, e) =>
				{
					FormExport export = Application.OpenForms.OfType<FormExport>().FirstOrDefault();
					if (export == null)
					{
						return;
					}
					opened.Stop();
					var output3D = (RadioButton)typeof(FormExport).GetField("radOutput3D", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(export);
					if (output3D.Enabled)
					{
						output3D.Checked = true;
						foreach (string output in outputs)
						{
							typeof(FormExport).GetMethod("Output3DFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(export, new object[] { output, Path.GetExtension(output) });
							export.NotCorrect = true;
						}
					}
					export.Close();
				};
				opened.Start();
				typeof(FormMain).GetMethod("ultraButtonExport_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
			}
			Assert.IsTrue(outputs.All(File.Exists), "no 3D export");
		}

		/// <summary>The heights the window holds for its one loaded file (cache and HeightMapImageInfoList.xml).</summary>
		private static unsafe double[,] LoadedHeights()
		{
			HeightMapImageInfo info;
			using (FileStream fs = File.OpenRead(Path.Combine(TemporaryFolder.Path, "HeightMapImageInfoList.xml")))
			{
				info = (HeightMapImageInfo)((ArrayList)new XmlSerializer(typeof(ArrayList), new[] { typeof(HeightMapImageInfo) }).Deserialize(fs))[0];
			}
			IntPtr vim = JaldanixCommon.JaldanixLoadImageDataFromVim(Path.Combine(TemporaryFolder.Path, info.FileName));
			try
			{
				ImageData data = vim.MarshalPtrToImageData();
				var heights = new double[data.Width, data.Height];
				for (int y = 0; y < data.Height; y++)
					for (int x = 0; x < data.Width; x++)
						heights[x, y] = info.RealLowPos + info.CalibZ * (data.PixelFormat == JaldanixPixelFormat.Float ? *(float*)At(data, x, y) : *(ushort*)At(data, x, y));
				return heights;
			}
			finally
			{
				JaldanixCommon.JaldanixFreeImageData(vim);
			}
		}

		/// <summary>
		/// Two tiles of the scene (the second 3 um too high, 0.5 um a pixel) written as TDV, TDR or
		/// FRN height data load, show at their places and are tiled with the height adjustment, then
		/// from the same dialog without it; the exports open again with the scene's heights (TDR
		/// files carry no base: heights above the lowest) and the tiles' XY calibration.
		/// </summary>
		[TestCase(".tdv")]
		[TestCase(".tdr")]
		[TestCase(".frn")]
		public unsafe void HeightTilesLoadTileExportAndReadBack(string ext)
		{
			Point[] places = { new Point(0, 0), new Point(140, 30) };
			var random = new Random(7);
			byte[] cells = Enumerable.Range(0, 64 * 64).Select(i => (byte)random.Next(256)).ToArray();
			string[] tiles = places.Select(place =>
			{
				string path = Path.Combine(dir, "t" + place.X + ext);
				using (var height = new JaldanixImageData(TileSize.Width, TileSize.Height, JaldanixPixelFormat.Float))
				using (var texture = new JaldanixImageData(TileSize.Width, TileSize.Height, JaldanixPixelFormat.Bgr24))
				{
					ImageData h = height.ImageDataPointer.MarshalPtrToImageData(), t = texture.ImageDataPointer.MarshalPtrToImageData();
					for (int y = 0; y < TileSize.Height; y++)
						for (int x = 0; x < TileSize.Width; x++)
						{
							*(float*)At(h, x, y) = (float)(Height(place.X + x, place.Y + y) + (place.X > 0 ? 3.0 : 0.0));
							byte* p = At(t, x, y);
							p[0] = p[2] = cells[(place.Y + y) / 8 * 64 + (place.X + x) / 8];
							p[1] = (byte)(255 - p[0]);
						}
					using (IFileExport export = ext == ".tdr" ? new TdrFileExport(height.ImageDataPointer, texture.ImageDataPointer, 0.5, "um", "um")
						: ext == ".frn" ? (IFileExport)new FrnFileHeightDataExport(height.ImageDataPointer, 0.5, "um")
						: new TdvFileExport(height.ImageDataPointer, texture.ImageDataPointer, 0.5, "um", "um"))
					{
						export.Do(path, Rectangle.Empty);
					}
				}
				return path;
			}).ToArray();
			string[] outputs = { Path.Combine(dir, "tiled" + ext), Path.Combine(dir, "uncorrected" + ext) };
			using (FormMain form = Open(places, tiles))
			{
				// The TDV texture shows in colour; TDR and FRN textures are 16-bit grey.
				Assert.AreEqual(ext == ".tdv" ? JaldanixPixelFormat.Bgr24 : JaldanixPixelFormat.Gray16, Panel(form)[0].PixelFormat);
				Export(form, outputs);
				form.Close();
			}
			foreach (string output in outputs)
			{
				using (FormMain form = Open(new[] { Point.Empty }, output))
				{
					double[,] heights = LoadedHeights();
					double offset = ext == ".tdr" ? Height(0, 0) : 0;
					bool corrected = output == outputs[0];
					// Uncorrected, the second tile keeps its 3 um; TDR tiles load without their base, each
					// from its lowest (2 and 7 um), which leaves the second 2 um low. The overlap blends.
					double high = ext == ".tdr" ? -2.0 : 3.0;
					Assert.AreEqual(new[] { 380, 230 }, new[] { heights.GetLength(0), heights.GetLength(1) });
					Assert.AreEqual(new object[] { 0.5, "um" }, new object[] { Panel(form).SourceImageCalibration, Panel(form).ScaleAppear.ScaleUnit });
					for (int y = 0; y < 230; y++)
						for (int x = 0; x < 380; x++)
						{
							int count = places.Count(p => new Rectangle(p, TileSize).Contains(x, y));
							if (corrected ? count > 0 : count == 1)
								Assert.AreEqual(Height(x, y) + (!corrected && new Rectangle(places[1], TileSize).Contains(x, y) ? high : 0),
									heights[x, y] + offset, 1e-3, "{0} {1},{2}", output, x, y);
						}
					// The selection is kept in the settings; the next start takes the saved one.
					form.SelectCalibration("default");
					form.Close();
				}
			}
		}

		/// <summary>The base of Vk3.Save: a VK4 without images, 1 um per pixel and 1 nm per height digit.</summary>
		private string Vk4Template()
		{
			string template = Path.Combine(dir, "base.vk4");
			int[] sizes = { 12, 68, 4, Marshal.SizeOf(typeof(Vk3ConditionBlock)), Marshal.SizeOf(typeof(Vk4ConditionBlock)), 16 };
			var offsets = new Vk3OffsetTable { PatchWorkOffset = (uint)(sizes.Sum() - 16), Height0Offset = (uint)sizes.Sum() };
			offsets.StringDataOffset = offsets.Height0Offset + (uint)Marshal.SizeOf(typeof(Vk3PaletteImageHeader));
			var condition = new Vk3ConditionBlock { XYLengthUnit = 1, XLengthPerPixel = 1000000, YLengthPerPixel = 1000000, ZLengthUnit = 1, ZLengthPerDigit = 1000 };
			MethodInfo write = typeof(Vk3).GetMethod("WriteObject", BindingFlags.NonPublic | BindingFlags.Static);
			using (FileStream stream = File.Create(template))
			{
				foreach (object block in new object[] { new Vk3Header(), offsets, new Vk4OffsetTable(), condition, new Vk4ConditionBlock(), new Vk3CombineBlock(),
					new Vk3PaletteImageHeader { Palette = new Vk3Palette[256] } })
				{
					write.Invoke(null, new[] { block, stream });
				}
				stream.Write(new byte[8], 0, 8);
			}
			return template;
		}

		/// <summary>
		/// A VK4 tile whose height layer is half the size of its colour layer loads the heights at
		/// their own size.
		/// </summary>
		[Test]
		public unsafe void Vk4HeightOfItsOwnSizeLoads()
		{
			string path = Path.Combine(dir, "half.vk4");
			using (var height = new JaldanixImageData(121, 100, JaldanixPixelFormat.JaldanixPixelFormat32U))
			using (var texture = new JaldanixImageData(242, 200, JaldanixPixelFormat.Bgr24))
			{
				ImageData h = height.ImageDataPointer.MarshalPtrToImageData(), t = texture.ImageDataPointer.MarshalPtrToImageData();
				for (int y = 0; y < h.Height; y++)
					for (int x = 0; x < h.Width; x++)
						*(uint*)At(h, x, y) = (uint)(100 * (x + y));
				Vk3.Save(path, t, t, h, null, new Vk3(Vk4Template(), true), 1.0, "um");
			}
			using (FormMain form = Open(new[] { Point.Empty }, path))
			{
				double[,] heights = LoadedHeights();
				Assert.AreEqual(new[] { 121, 100 }, new[] { heights.GetLength(0), heights.GetLength(1) });
				Assert.AreEqual(0.1 * (120 + 99), heights[120, 99], 1e-3);
				form.Close();
			}
		}

		/// <summary>
		/// Level correction: two flat VK4 tiles, 1 um and 4 um high, with a gap between them. Four
		/// reference points clicked after Specify reach the VK4 export, which levels both blocks to
		/// the middle of the reference heights (LevelCorrection), 2.5 um; the export opens again,
		/// with the tiles' colour layer (rows of 726 bytes, not a multiple of 4) at their places.
		/// </summary>
		[Test]
		public unsafe void LevelCorrectionPointsReachVk4Export()
		{
			string template = Vk4Template();
			Point[] places = { new Point(0, 0), new Point(300, 0) };
			Size size = new Size(242, TileSize.Height);
			Func<int, int, int, byte> colour = (x, y, c) => (byte)(x * 7 + y * 13 + c * 50);
			string[] tiles = new[] { 1.0, 4.0 }.Select((level, i) =>
			{
				string path = Path.Combine(dir, "v" + i + ".vk4");
				using (var height = new JaldanixImageData(size.Width, size.Height, JaldanixPixelFormat.JaldanixPixelFormat32U))
				using (var texture = new JaldanixImageData(size.Width, size.Height, JaldanixPixelFormat.Bgr24))
				{
					ImageData h = height.ImageDataPointer.MarshalPtrToImageData(), t = texture.ImageDataPointer.MarshalPtrToImageData();
					for (int y = 0; y < size.Height; y++)
						for (int x = 0; x < size.Width; x++)
						{
							*(uint*)At(h, x, y) = (uint)(level * 1000);
							for (int c = 0; c < 3; c++)
								At(t, x, y)[c] = colour(places[i].X + x, y, c);
						}
					Vk3.Save(path, t, t, h, null, new Vk3(template, true), 1.0, "um");
				}
				return path;
			}).ToArray();
			string output = Path.Combine(dir, "tiled.vk4");
			using (FormMain form = Open(places, tiles))
			{
				((CheckBox)form.Controls.Find("chkLevelCorrection", true).Single()).Checked = true;
				((Button)form.Controls.Find("btnLevelCorrectionSpecify", true).Single()).PerformClick();
				MethodInfo mouseDown = typeof(MultiImagePanel).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
				foreach (Point p in new[] { new Point(50, 100), new Point(200, 100), new Point(350, 100), new Point(500, 100) })
				{
					Point screen = Panel(form).ImagePosToScreenPos(p);
					mouseDown.Invoke(Panel(form), new object[] { new MouseEventArgs(MouseButtons.Left, 1, screen.X, screen.Y, 0) });
				}
				Assert.AreEqual(4, Panel(form).D2Figures.Count);
				Export(form, output);
				form.Close();
			}
			using (FormMain form = Open(new[] { Point.Empty }, output))
			{
				double[,] heights = LoadedHeights();
				Assert.AreEqual(2.5, heights[100, 100], 1e-3);
				Assert.AreEqual(2.5, heights[400, 100], 1e-3);
				form.Close();
			}
			var vk3 = new Vk3(output, true);
			IntPtr dib = vk3.ReadColorDib(Rectangle.Empty), view = JaldanixCommon.JaldanixDibToImageData(dib);
			try
			{
				ImageData image = view.MarshalPtrToImageData();
				foreach (Point place in places)
					for (int y = 0; y < size.Height; y++)
						for (int x = place.X; x < place.X + size.Width; x++)
							for (int c = 0; c < 3; c++)
								Assert.AreEqual(colour(x, y, c), At(image, x, y)[c], "{0},{1}", x, y);
			}
			finally
			{
				JaldanixCommon.JaldanixFreeImageDataHeader(view);
				vk3.ReleaseDib(dib);
			}
		}

		/// <summary>
		/// Level correction refuses four reference points that lie in one block of two TDV tiles with
		/// a gap: the message says so and the points and their markers are cleared.
		/// </summary>
		[Test]
		public void LevelCorrectionRefusesPointsInOneBlock()
		{
			Point[] places = { new Point(0, 0), new Point(300, 0) };
			string[] tiles = places.Select(place =>
			{
				string path = Path.Combine(dir, "b" + place.X + ".tdv");
				using (var height = new JaldanixImageData(TileSize.Width, TileSize.Height, JaldanixPixelFormat.Float))
				using (var texture = new JaldanixImageData(TileSize.Width, TileSize.Height, JaldanixPixelFormat.Bgr24))
				using (IFileExport export = new TdvFileExport(height.ImageDataPointer, texture.ImageDataPointer, 1.0, "um", "um"))
				{
					export.Do(path, Rectangle.Empty);
				}
				return path;
			}).ToArray();
			// The refusal is read here, not failed by the fixture's timer.
			timer.Stop();
			var shown = new List<string>();
			using (var answer = new Timer { Interval = 100 })
			{
				answer.Tick += (s, e) =>
				{
					foreach (ETMessageBoxForm box in Application.OpenForms.OfType<ETMessageBoxForm>().ToArray())
					{
						shown.Add((string)typeof(ETMessageBoxForm).GetField("message", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
						box.Close();
					}
				};
				answer.Start();
				using (FormMain form = Open(places, tiles))
				{
					((CheckBox)form.Controls.Find("chkLevelCorrection", true).Single()).Checked = true;
					((Button)form.Controls.Find("btnLevelCorrectionSpecify", true).Single()).PerformClick();
					MethodInfo mouseDown = typeof(MultiImagePanel).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
					foreach (int x in new[] { 30, 80, 130, 180 })
					{
						Point screen = Panel(form).ImagePosToScreenPos(new Point(x, 100));
						mouseDown.Invoke(Panel(form), new object[] { new MouseEventArgs(MouseButtons.Left, 1, screen.X, screen.Y, 0) });
					}
					Assert.AreEqual(new[] { "The reference points for level correction are not valid." }, shown);
					Assert.AreEqual(0, Panel(form).D2Figures.Count);
					form.Close();
				}
			}
		}

		/// <summary>
		/// An OLS tile whose texture has one grey value and whose XY calibration is in cm: its size is
		/// read (through the 8-bit texture), it opens in a project calibrated 0.0002 cm a pixel, is
		/// exported as OLS and the export opens again with 2 um a pixel.
		/// </summary>
		[Test]
		public unsafe void OlsTileInCentimetresExportsInMicrometres()
		{
			string tile = Path.Combine(dir, "tile.ols");
			using (var texture = new JaldanixImageData(TileSize.Width, TileSize.Height, JaldanixPixelFormat.Gray16))
			using (var height = new JaldanixImageData(TileSize.Width, TileSize.Height, JaldanixPixelFormat.Gray16))
			{
				ImageData t = texture.ImageDataPointer.MarshalPtrToImageData(), h = height.ImageDataPointer.MarshalPtrToImageData();
				for (int y = 0; y < TileSize.Height; y++)
					for (int x = 0; x < TileSize.Width; x++)
					{
						*(ushort*)At(t, x, y) = 1000;
						*(ushort*)At(h, x, y) = (ushort)(x + 2 * y);
					}
				using (var ols = new OlsFileData(texture.ImageDataPointer, height.ImageDataPointer, "tile"))
				{
					ols.SetXYCalibration(0.0002, JaldanixCalibrationUnit.Cm);
					ols.SetZCalibration(0.01, 2.0, JaldanixCalibrationUnit.Um);
					ols.Save(tile);
				}
			}
			Assert.AreEqual(TileSize, TilingUtility.GetImageSize(tile));
			string output = Path.Combine(dir, "tiled.ols");
			string calibration = "<ProjectName>cm</ProjectName><CalibrationX>0.0002</CalibrationX><ScaleAppearance Visible=\"1\"><ScaleUnit>cm</ScaleUnit></ScaleAppearance>";
			using (FormMain form = Open(calibration, new[] { Point.Empty }, tile))
			{
				Assert.AreEqual(new object[] { 0.0002, "cm" }, new object[] { Panel(form).SourceImageCalibration, Panel(form).ScaleAppear.ScaleUnit });
				Export(form, output);
				form.Close();
			}
			// The export has a colour image beside its light image; the texture question is answered OK.
			using (var answer = new Timer { Interval = 100 })
			{
				answer.Tick += (s, e) => Application.OpenForms.OfType<TextureImageSelectingForm>().ToList().ForEach(f => f.DialogResult = DialogResult.OK);
				answer.Start();
				using (FormMain form = Open(new[] { Point.Empty }, output))
				{
					Assert.AreEqual(2.0, Panel(form).SourceImageCalibration, 1e-9);
					Assert.AreEqual("um", Panel(form).ScaleAppear.ScaleUnit);
					form.SelectCalibration("default");
					form.Close();
				}
			}
		}

		/// <summary>
		/// Reference points on the gap just beside a level correction block (mask 255 on columns 3 to
		/// 8): the left point at column 2 gives the block's left edge, the right point at column 9 its
		/// right edge.
		/// </summary>
		[Test]
		public unsafe void LevelCorrectionBlockBesidePoints()
		{
			using (var height = new JaldanixImageData(20, 4, JaldanixPixelFormat.GrayFloat32))
			using (var mask = new JaldanixImageData(20, 4, JaldanixPixelFormat.Gray8))
			{
				ImageData h = height.ImageDataPointer.MarshalPtrToImageData(), m = mask.ImageDataPointer.MarshalPtrToImageData();
				for (int y = 0; y < 4; y++)
					for (int x = 0; x < 20; x++)
					{
						*(float*)At(h, x, y) = 1.0f;
						*At(m, x, y) = (byte)(x >= 3 && x <= 8 ? 255 : 0);
					}
				var block = new LevelCorrectionBlockData(new Point(2, 1), new Point(9, 1), 1.0, 1.0, h, m);
				block.Initialize();
				Assert.AreEqual(new[] { 3, 8 }, new[] { block.BlockLeft, block.BlockRight });
			}
		}

		/// <summary>
		/// The focus check of a chequered 24-bit image with a focus range of 5 (below 10, as the
		/// export settings may give) finishes and finds the image in focus.
		/// </summary>
		[Test]
		public void FocusCheckWithSmallRangeFinishes()
		{
			string path = Path.Combine(dir, "focus.bmp");
			using (var bitmap = new Bitmap(64, 48, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
			{
				for (int y = 0; y < bitmap.Height; y++)
					for (int x = 0; x < bitmap.Width; x++)
						bitmap.SetPixel(x, y, (x / 4 + y / 4) % 2 == 0 ? Color.Black : Color.White);
				bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Bmp);
			}
			var image = new ThumbDibImage(new FileMapDIB(path), Point.Empty, 0, new ImageFileData(path, Size.Empty));
			Task<bool> check = Task.Run(() =>
			{
				using (var checker = new SimpleFocusImageChecker(image, new Rectangle(0, 0, image.Width, image.Height), 5, 30))
				{
					return checker.CheckImage(0.5);
				}
			});
			Assert.IsTrue(check.Wait(5000), "the focus check does not finish");
			Assert.IsTrue(check.Result);
			image.Dispose();
		}
	}
}
