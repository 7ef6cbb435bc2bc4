using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using MiraTo.Imaging;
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
		private string dir;
		private List<string> files;

		[SetUp]
		public void SetUp()
		{
			dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			// Random colour discs on a slope: texture everywhere and an uneven background.
			Random random = new Random(13);
			using (Bitmap picture = new Bitmap(1020, 780, PixelFormat.Format24bppRgb))
			{
				using (Graphics g = Graphics.FromImage(picture))
				{
					using (var slope = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(0, 0), new Point(1020, 780), Color.White, Color.DimGray))
						g.FillRectangle(slope, 0, 0, 1020, 780);
					for (int i = 0; i < 3000; i++)
						using (SolidBrush brush = new SolidBrush(Color.FromArgb(random.Next(256), random.Next(256), random.Next(256))))
							g.FillEllipse(brush, random.Next(1020) - 10, random.Next(780) - 10, 8 + random.Next(16), 8 + random.Next(16));
				}
				files = Places.Select((p, i) => Path.Combine(dir, (i + 1) + ".bmp")).ToList();
				for (int i = 0; i < Places.Length; i++)
					using (Bitmap tile = picture.Clone(new Rectangle(Places[i], TileSize), PixelFormat.Format24bppRgb))
						tile.Save(files[i], ImageFormat.Bmp);
			}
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

		/// <summary>
		/// Runs action while a timer answers the dialogs it opens: the file selector gets the
		/// files, the tiling mode selection the button named mode.
		/// </summary>
		private void Answering(string mode, Action action)
		{
			using (var timer = new Timer { Interval = 100 })
			{
				timer.Tick += (s, e) =>
				{
					foreach (FormFileSelecter selector in Application.OpenForms.OfType<FormFileSelecter>().ToArray())
					{
						selector.FileList = files;
						selector.DialogResult = DialogResult.OK;
					}
					foreach (FormTilingModeSelection selection in Application.OpenForms.OfType<FormTilingModeSelection>().ToArray())
						Find<Button>(selection, mode).PerformClick();
				};
				timer.Start();
				action();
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
				Assert.AreEqual(Places[files.IndexOf(panel[i].SourceFilePath)], panel[i].Offset, panel[i].SourceFilePath);
		}

		/// <summary>Open (free tiling) matches each tile to the one before and puts all four at their places.</summary>
		[Test]
		public void FreeTilingPlacesSerpentineSet()
		{
			using (FormMain form = FileModeWindow())
			{
				Answering("ultraButtonFreeMode", form.OpenFile);
				AssertPlaced(Find<MultiImagePanel>(form, "multiImageStandard"), 4);
				form.Close();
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

				var toTray = (ToolStripItem)typeof(FormMain).GetField("backImageToImageTrayTool", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
				toTray.PerformClick();
				var tray = Find<ThumbnailPanel>(form, "imageTray");
				Assert.AreEqual(new[] { files[3], files[2] }, new[] { tray[0].SrcImageFileData.SrcFilePath, tray[1].SrcImageFileData.SrcFilePath });
				AssertPlaced(panel, 2);
				form.Close();
			}
		}
	}
}
