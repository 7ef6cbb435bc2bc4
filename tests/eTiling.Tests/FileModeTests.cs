using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using MiraTo.Imaging;
using MiraTo.Profile;
using eTiling.AutoGridTiling;
using eTiling.FileSelector;

namespace eTiling.Test
{
	/// <summary>
	/// File mode as a user drives it: four tiles cut from one picture at known places, opened in the
	/// main window, tiled and exported. Dialogs the window opens are answered by a timer.
	/// </summary>
	[TestFixture]
	public class FileModeTests
	{
		// The tiles in serpentine order: each overlaps the one before.
		private static readonly Point[] Places = { new Point(0, 0), new Point(420, 0), new Point(420, 330), new Point(0, 330) };
		private static readonly Size TileSize = new Size(600, 450);
		// A 2 x 2 serpentine set of smaller tiles: a1 a2 a3 a4 = top left, top right, bottom right, bottom left.
		private static readonly Point[] SnakePlaces = { new Point(0, 0), new Point(430, 8), new Point(436, 338), new Point(6, 330) };
		private string dir;
		private List<string> files, snake;
		private Dictionary<string, Point> places;

		[SetUp]
		public void SetUp()
		{
			dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			// Random colour at five scales, each finer grid drawn smoothed and half see-through over the
			// coarser ones: texture everywhere, soft edges and an uneven background.
			Random random = new Random(11);
			using (Bitmap picture = new Bitmap(1020, 780, PixelFormat.Format24bppRgb))
			{
				using (Graphics g = Graphics.FromImage(picture))
				{
					g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
					for (int k = 0; k < 5; k++)
						using (Bitmap grid = new Bitmap(4 << 2 * k, 3 << 2 * k, PixelFormat.Format32bppArgb))
						{
							for (int i = 0; i < grid.Width * grid.Height; i++)
								grid.SetPixel(i % grid.Width, i / grid.Width, Color.FromArgb(k == 0 ? 255 : 110, random.Next(256), random.Next(256), random.Next(256)));
							g.DrawImage(grid, new Rectangle(0, 0, 1020, 780), 0, 0, grid.Width, grid.Height, GraphicsUnit.Pixel);
						}
				}
				places = new Dictionary<string, Point>();
				files = Cut(picture, Places, TileSize, "");
				snake = Cut(picture, SnakePlaces, new Size(500, 400), "a");
			}
		}

		/// <summary>Saves the tiles of picture at places as name1.bmp, name2.bmp, ... and notes their places.</summary>
		private List<string> Cut(Bitmap picture, Point[] at, Size size, string name)
		{
			List<string> paths = at.Select((p, i) => Path.Combine(dir, name + (i + 1) + ".bmp")).ToList();
			for (int i = 0; i < at.Length; i++)
			{
				using (Bitmap tile = picture.Clone(new Rectangle(at[i], size), PixelFormat.Format24bppRgb))
					tile.Save(paths[i], ImageFormat.Bmp);
				places[paths[i]] = at[i];
			}
			return paths;
		}

		[TearDown]
		public void TearDown()
		{
			Directory.Delete(dir, true);
		}

		private static T Find<T>(Control form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true).Single();
		}

		private static ToolStripItem Item(FormMain form, string name)
		{
			return (ToolStripItem)typeof(FormMain).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
		}

		/// <summary>
		/// Runs action while a timer answers the dialogs it opens: the file selector gets the
		/// files in its selected list (it makes their thumbnails) and OK (it checks their sizes),
		/// other dialogs the button with the text answer (or named answer). A dialog is
		/// answered a tick after it was first seen: Mono's file dialog locks up when its button is
		/// pressed while it still makes thumbnails.
		/// </summary>
		private void Answering(string answer, Action action)
		{
			var seen = new HashSet<Form>();
			using (var timer = new Timer { Interval = 300 })
			{
				timer.Tick += (s, e) =>
				{
					foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
					{
						var selector = dialog as FormFileSelecter;
						if (selector != null)
						{
							// Nested answerers each see the selector: the first fills it.
							var selected = Find<ThumbnailView>(selector, "thumbViewSelected");
							if (!seen.Add(dialog))
								Find<Button>(selector, "buttonOK").PerformClick();
							else if (selected.Items.Count == 0)
								selected.AddFileList(files.ToArray());
							continue;
						}
						if (seen.Add(dialog))
							continue;
						Button button = dialog.Controls.Find(answer, true).OfType<Button>().FirstOrDefault()
							?? Descendants(dialog).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == answer);
						if (button != null)
							button.PerformClick();
					}
				};
				timer.Start();
				action();
			}
		}

		private static IEnumerable<Control> Descendants(Control control)
		{
			return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
		}

		/// <summary>The pixels of a 24-bit image file, top row first.</summary>
		private static byte[] Pixels(string path, Size size)
		{
			using (var bitmap = new Bitmap(path))
			{
				Assert.AreEqual(size, bitmap.Size);
				BitmapData data = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
				var bytes = new byte[size.Width * 3 * size.Height];
				for (int y = 0; y < size.Height; y++)
					System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, bytes, y * size.Width * 3, size.Width * 3);
				bitmap.UnlockBits(data);
				return bytes;
			}
		}

		/// <summary>Writes the images of the window as one 2D file the way auto grid tiling does.</summary>
		private static void Export(FormMain form, string path, bool fillOverlaps, bool drawBorders = false)
		{
			var panel = Find<MultiImagePanel>(form, "multiImageStandard");
			using (FormExport export = TilingFactory.Instance.CreateFormExport(new ArrayList(panel.Images.ToArray()), null, panel.ScaleAppear, "default", 1.0, "pixel"))
			{
				var fill = (CheckBox)typeof(FormExport).GetField("chkFillOverlapFixedValue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(export);
				fill.Checked = fillOverlaps;
				((CheckBox)typeof(FormExport).GetField("chkDrawBorderFixedValue", System.Reflection.BindingFlags.NonPublic
					| System.Reflection.BindingFlags.Instance).GetValue(export)).Checked = drawBorders;
				export.Export2DFile(path);
			}
		}

		private static FormMain FileModeWindow()
		{
			var props = new CommonProperties();
			props.Load();
			FormMain form = TilingFactory.Instance.CreateFormMain();
			form.Initialize(props);
			Assert.IsTrue(form.ChangeModeFile());
			form.Show();
			return form;
		}

		private void AssertPlaced(MultiImagePanel panel, int count)
		{
			Assert.AreEqual(count, panel.Count);
			for (int i = 0; i < count; i++)
				Assert.AreEqual(places[panel[i].SourceFilePath], panel[i].Offset, panel[i].SourceFilePath);
		}

		/// <summary>
		/// Open (free tiling) matches each tile to the one before and puts all four at their places, in
		/// both serpentine sets (the 2 x 2 set's a3 below a2, not right of it).
		/// </summary>
		[Test]
		public void FreeTilingPlacesSerpentineSet()
		{
			foreach (List<string> set in new[] { files, snake })
			{
				files = set;
				using (FormMain form = FileModeWindow())
				{
					Answering("ultraButtonFreeMode", form.OpenFile);
					AssertPlaced(Find<MultiImagePanel>(form, "multiImageStandard"), 4);
					form.Close();
				}
			}
		}

		/// <summary>
		/// Tile one (images left on the tray) places each tile and makes it the floating image, so
		/// To tray sends back the one just tiled.
		/// </summary>
		[Test]
		public void TileOneThenToTray()
		{
			using (FormMain form = FileModeWindow())
			{
				Answering("ultraButtonManual", form.OpenFile);
				var panel = Find<MultiImagePanel>(form, "multiImageStandard");
				var tileOne = Find<Button>(form, "ultraButtonDoStep");
				for (int i = 0; i < 3; i++)
					tileOne.PerformClick();
				AssertPlaced(panel, 3);
				Assert.AreEqual(new[] { 1, 2 }, new[] { panel.BaseImageIndex, panel.FloatingImageIndex });

				Item(form, "backImageToImageTrayTool").PerformClick();
				var tray = Find<ThumbnailPanel>(form, "imageTray");
				Assert.AreEqual(new[] { files[3], files[2] }, new[] { tray[0].SrcImageFileData.SrcFilePath, tray[1].SrcImageFileData.SrcFilePath });
				AssertPlaced(panel, 2);
				form.Close();
			}
		}

		/// <summary>
		/// The colour export of the tiled set: Fill overlaps blackens exactly the overlaps; with
		/// background removal checked the images tiled again (All to tray, Tile all) export otherwise.
		/// </summary>
		[Test]
		public void ColourExportFillOverlapsAndBackgroundRemoval()
		{
			using (FormMain form = FileModeWindow())
			{
				Answering("ultraButtonFreeMode", form.OpenFile);
				Size size = new Size(1020, 780);
				string plain = Path.Combine(dir, "plain.bmp"), filled = Path.Combine(dir, "filled.bmp"), removed = Path.Combine(dir, "removed.bmp");
				Export(form, plain, false);
				Export(form, filled, true);
				byte[] a = Pixels(plain, size), b = Pixels(filled, size);
				var tiles = Places.Select(p => new Rectangle(p, TileSize)).ToArray();
				for (int y = 0; y < size.Height; y++)
					for (int x = 0; x < size.Width; x++)
					{
						bool overlap = tiles.Count(t => t.Contains(x, y)) > 1;
						for (int c = 0; c < 3; c++)
							Assert.AreEqual(overlap ? 0 : a[(y * size.Width + x) * 3 + c], b[(y * size.Width + x) * 3 + c], "({0}, {1}) overlap {2}", x, y, overlap);
					}

				Find<CheckBox>(form, "checkBackRemove").Checked = true;
				Item(form, "backAllImagesToImageTrayTool").PerformClick();
				Find<Button>(form, "ultraButtonDoAll").PerformClick();
				AssertPlaced(Find<MultiImagePanel>(form, "multiImageStandard"), 4);
				Export(form, removed, false);
				CollectionAssert.AreNotEqual(a, Pixels(removed, size));
				form.Close();
			}
		}

		/// <summary>
		/// Tiles in an 8-bit palette format, which the border lines don't draw in, export with
		/// Draw border checked.
		/// </summary>
		[Test]
		public void PaletteTilesExportWithBorder()
		{
			// Each pixel takes the palette entry of its green value (the palette Mono gives a new bitmap).
			for (int i = 0; i < files.Count; i++)
				using (Bitmap palette = new Bitmap(TileSize.Width, TileSize.Height, PixelFormat.Format8bppIndexed))
				{
					byte[] bgr = Pixels(files[i], TileSize), indexes = new byte[TileSize.Width];
					BitmapData data = palette.LockBits(new Rectangle(Point.Empty, TileSize), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
					for (int y = 0; y < TileSize.Height; y++)
					{
						for (int x = 0; x < TileSize.Width; x++)
							indexes[x] = bgr[(y * TileSize.Width + x) * 3 + 1];
						System.Runtime.InteropServices.Marshal.Copy(indexes, 0, data.Scan0 + y * data.Stride, TileSize.Width);
					}
					palette.UnlockBits(data);
					palette.Save(files[i], ImageFormat.Bmp);
				}
			string output = Path.Combine(dir, "border.bmp");
			using (FormMain form = FileModeWindow())
			{
				Answering("ultraButtonFreeMode", form.OpenFile);
				Assert.AreEqual(MiraTo.JaldanixPixelFormat.PixelFormat8bppIndexed, Find<MultiImagePanel>(form, "multiImageStandard")[0].PixelFormat);
				// A failed export says so in a message box, which OK closes.
				Answering("OK", () => Export(form, output, false, true));
				form.Close();
			}
			Assert.IsTrue(File.Exists(output));
		}

		/// <summary>
		/// A 2D FRN export of the tiled set opens again in file mode (Open) as one image with the
		/// pixels of the export.
		/// </summary>
		[Test]
		public void FrnExportOpensAgain()
		{
			Size size = new Size(1020, 780);
			string frn = Path.Combine(dir, "tiled.frn"), plain = Path.Combine(dir, "plain.bmp"), again = Path.Combine(dir, "again.bmp");
			using (FormMain form = FileModeWindow())
			{
				Answering("ultraButtonFreeMode", form.OpenFile);
				Export(form, plain, false);
				Export(form, frn, false);
				form.Close();
			}
			files = new List<string> { frn };
			places[frn] = Point.Empty;
			using (FormMain form = FileModeWindow())
			{
				Answering("ultraButtonFreeMode", form.OpenFile);
				AssertPlaced(Find<MultiImagePanel>(form, "multiImageStandard"), 1);
				Export(form, again, false);
				form.Close();
			}
			CollectionAssert.AreEqual(Pixels(plain, size), Pixels(again, size));
		}

		/// <summary>
		/// Auto grid tiling with two sets of four files (ProfileAutoGridTiling.ini) on a saved 2 x 2
		/// grid: the output name is asked and each set is written tiled (out_1.bmp, out_2.bmp), and Save
		/// project asks where to write the set shown; run
		/// again with the last set shown, the replace question answered Yes to all writes every set
		/// again, answered No writes nothing.
		/// </summary>
		[Test]
		public void AutoGridTilingWritesEachSet()
		{
			var grid = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileGridAlignment.ini"));
			string settings = ApplicationSetting.CombineAppDataFolder("ProfileAutoGridTiling.ini");
			try
			{
				grid.SetValue("GridAlignment", "Row", 2);
				grid.SetValue("GridAlignment", "Column", 2);
				grid.SetValue("GridAlignment", "OverlapX", 180);
				grid.SetValue("GridAlignment", "OverlapY", 120);
				new AutoGridTilingSettings().TilingFileCount = 2;
				files = files.Concat(files).ToList();
				string output = Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "out")).FullName, "out.bmp");
				using (FormMain form = FileModeWindow())
				{
					var dialog = (SaveFileDialog)typeof(FormMain).GetField("saveAutoGridTilingFileDialog", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
					dialog.FileName = output;
					Answering("Save", Item(form, "openFileAutoGridTilingMenuItem").PerformClick);
					foreach (int i in new[] { 1, 2 })
						Pixels(Path.Combine(dir, "out", "out_" + i + ".bmp"), new Size(1020, 780));

					// The set shown is a new project: Save project asks where, in the capture folder.
					((CommonProperties)typeof(FormMain).GetField("commonProps", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form)).CaptureProp.FolderPath = dir;
					Answering("buttonOK", Item(form, "saveProjectMenuItem").PerformClick);
					var project = new ProjectFile.ProjectImageDataList();
					new ProjectFile.ProjectFileReader().Open(Path.Combine(dir, "NewProject1", "NewProject1.eproj"), null, false, project);
					Assert.AreEqual(4, project.Count);

					File.Delete(Path.Combine(dir, "out", "out_2.bmp"));
					dialog.FileName = output;
					Answering("OK", () => Answering("Yes to all", () => Answering("Save", Item(form, "openFileAutoGridTilingMenuItem").PerformClick)));
					Pixels(Path.Combine(dir, "out", "out_2.bmp"), new Size(1020, 780));

					File.Delete(Path.Combine(dir, "out", "out_2.bmp"));
					dialog.FileName = output;
					Answering("No", () => Answering("Save", Item(form, "openFileAutoGridTilingMenuItem").PerformClick));
					Assert.IsFalse(File.Exists(Path.Combine(dir, "out", "out_2.bmp")));
					form.Close();
				}
			}
			finally
			{
				File.Delete(grid.Name);
				File.Delete(settings);
			}
		}

		/// <summary>
		/// Open refuses images of different sizes (a tile and a smaller cut of it, as sizes/ of
		/// filemode-tiles.sh), and an image file that can't be read: the file selector's OK says so
		/// and nothing is placed.
		/// </summary>
		[TestCase(false)]
		[TestCase(true)]
		public void OpenRefusesImagesOfDifferentSizesOrUnreadable(bool unreadable)
		{
			string small = Path.Combine(dir, "z2.bmp");
			using (Bitmap tile = new Bitmap(files[0]))
			using (Bitmap cut = tile.Clone(new Rectangle(0, 0, 400, 300), PixelFormat.Format24bppRgb))
				cut.Save(small, ImageFormat.Bmp);
			if (unreadable)
				File.WriteAllBytes(small, new byte[10]);
			var shown = new List<string>();
			bool seen = false, pressed = false;
			using (FormMain form = FileModeWindow())
			using (var timer = new Timer { Interval = 300 })
			{
				timer.Tick += (s, e) =>
				{
					Form[] dialogs = Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray();
					ETMessageBoxForm box = dialogs.OfType<ETMessageBoxForm>().FirstOrDefault();
					FormFileSelecter selector = dialogs.OfType<FormFileSelecter>().FirstOrDefault();
					if (box != null)
					{
						shown.Add((string)typeof(ETMessageBoxForm).GetField("message", System.Reflection.BindingFlags.NonPublic
							| System.Reflection.BindingFlags.Instance).GetValue(box));
						box.Close();
					}
					else if (selector != null && !seen)
					{
						seen = true;
					}
					else if (selector != null && !pressed)
					{
						pressed = true;
						Find<ThumbnailView>(selector, "thumbViewSelected").AddFileList(new[] { files[0], small });
						// Pressed after this tick: Mono runs no tick while a tick's handler waits on a dialog.
						selector.BeginInvoke((MethodInvoker)Find<Button>(selector, "buttonOK").PerformClick);
					}
					else if (pressed)
					{
						// The selector left open by the refusal, or the tiling mode question were the files taken.
						foreach (Form dialog in dialogs.Where(d => (d == selector && shown.Count > 0) || d is FormTilingModeSelection))
						{
							dialog.Close();
						}
					}
				};
				timer.Start();
				form.OpenFile();
				Assert.AreEqual(new[] { unreadable ? "The image file could not be loaded.\n" + small : "Please select images of the same size." }, shown);
				Assert.AreEqual(0, Find<MultiImagePanel>(form, "multiImageStandard").Count);
				Assert.AreEqual(0, Find<ThumbnailPanel>(form, "imageTray").ThumbImageCount);
				form.Close();
			}
		}

		/// <summary>
		/// The image tray makes the thumbnails of the images it is given: a file that cannot be read
		/// keeps its placeholder and the good image after it gets its thumbnail.
		/// </summary>
		[Test]
		public void ImageTrayKeepsPlaceholderForUnreadableFile()
		{
			string junk = Path.Combine(dir, "junk.bmp");
			File.WriteAllBytes(junk, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 });
			using (var form = new Form())
			using (var tray = new ThumbnailPanel { Dock = DockStyle.Fill })
			{
				form.Controls.Add(tray);
				form.Show();
				tray.AddFileList(new[] { new ImageFileData(junk, new Size(600, 450)), new ImageFileData(files[0], TileSize) });
				DateTime end = DateTime.Now.AddSeconds(5);
				while (tray[1].IsDummy && DateTime.Now < end)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(50);
				}
				Assert.AreEqual(2, tray.ThumbImageCount);
				Assert.AreEqual(new[] { true, false }, new[] { tray[0].IsDummy, tray[1].IsDummy });
				form.Close();
			}
		}

		/// <summary>
		/// The background removal dialog opens at a calibration below one unit a pixel (0.001 mm, so
		/// the object size of 100 pixels is 0.1 mm), and its size control takes a second, wider range.
		/// </summary>
		[Test]
		public void BackgroundRemovalSizeAtSmallCalibrationAndNewRange()
		{
			using (var dialog = new FormBackRemove(null, new ParamBackRemove { ObjectSize = 100 }, 0.001, "mm"))
			{
				var size = Find<FormBackRemoveObjectSizeControl>(dialog, "objectSizeControl");
				Assert.AreEqual(100, size.Value);
				size.Initialize(0.001, "mm", 2000, 1500);
				Assert.AreEqual(1500, size.Value);
			}
		}

		/// <summary>
		/// The display range dialog gives back the range it was opened with when nothing is changed,
		/// also when that range is where its slider starts (0 to 100).
		/// </summary>
		[Test]
		public void DisplayRangeDialogKeepsGivenRange()
		{
			using (var dialog = new FormImageDisplayRange(IntPtr.Zero, new MiraTo.VsRange(0, 100)))
			{
				Assert.AreEqual(new[] { 0, 100 }, new[] { dialog.DisplayRange.Lo, dialog.DisplayRange.Hi });
			}
		}
	}
}
