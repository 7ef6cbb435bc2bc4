using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NUnit.Framework;
using MiraTo.Imaging;
using MiraTo.Imaging.Persister;
using eTiling.Calibration;
using eTiling.CircuitAnalysisSystem;
using eTiling.FileSelector;
using eTiling.GridAlignment;

namespace eTiling.Test
{
	/// <summary>
	/// Sessions a host program starts: WinROOF (command file) and the circuit-analysis system
	/// (folder and grid). The bridges read the process's command line, so each test gives the
	/// process the arguments the host starts the program with (Mono's own entry for them) and
	/// puts the test runner's back afterwards.
	/// </summary>
	[TestFixture]
	public class HostSessionTests
	{
		private static readonly Size TileSize = new Size(200, 160);
		private string dir;
		private string[] runnerArgs;
		private Bitmap picture;

		[DllImport("__Internal")]
		private static extern int mono_runtime_set_main_args(int argc, string[] argv);

		[SetUp]
		public void SetUp()
		{
			dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			runnerArgs = Environment.GetCommandLineArgs();
			// Random colour cells of 8 x 8 pixels: edges everywhere, nothing periodic.
			Random random = new Random(11);
			picture = new Bitmap(520, 280, PixelFormat.Format24bppRgb);
			using (Graphics g = Graphics.FromImage(picture))
				for (int y = 0; y < picture.Height; y += 8)
					for (int x = 0; x < picture.Width; x += 8)
						using (SolidBrush brush = new SolidBrush(Color.FromArgb(random.Next(256), random.Next(256), random.Next(256))))
							g.FillRectangle(brush, x, y, 8, 8);
		}

		[TearDown]
		public void TearDown()
		{
			mono_runtime_set_main_args(runnerArgs.Length, runnerArgs);
			CircuitAnalysisSystemBridge.Reset();
			picture.Dispose();
			Directory.Delete(dir, true);
		}

		/// <summary>Starts the program's part of the process as the host does: eTiling.exe and args.</summary>
		private static void HostStarts(params string[] args)
		{
			string[] argv = new[] { typeof(FormStartMenu).Assembly.Location }.Concat(args).ToArray();
			mono_runtime_set_main_args(argv.Length, argv);
		}

		/// <summary>The tile cut at place, saved as a bitmap under name.</summary>
		private string Tile(string name, Point place)
		{
			string path = Path.Combine(dir, name);
			using (Bitmap tile = picture.Clone(new Rectangle(place, TileSize), PixelFormat.Format24bppRgb))
				tile.Save(path, ImageFormat.Bmp);
			return path;
		}

		/// <summary>Runs the message loop (and the dialogs the timer serves) until done or 20 s.</summary>
		private static void Pump(Func<bool> done)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!done() && watch.ElapsedMilliseconds < 20000)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			Assert.IsTrue(done(), "timed out");
		}

		/// <summary>
		/// WinROOF file command with three tiles of a strip and a calibration: the window selects
		/// the command's calibration, Tile all and the export's Send to hand the tiled image to the
		/// bridge, and Exit's transfer writes result.frn in the command folder with the tiled size
		/// and that calibration; the exit code becomes 1. The selection kept in the settings has
		/// the command's own Y value.
		/// </summary>
		[Test]
		public void WinROOFFileSessionWritesResultFrn()
		{
			string command = Path.Combine(dir, "cmd.xml");
			File.WriteAllText(command, "<WinROOFCommand command=\"3\"><ImageFiles>"
				+ string.Concat(Enumerable.Range(0, 3).Select(i => string.Format("<Image{0}>{1}</Image{0}>", i, Tile("t" + i + ".bmp", new Point(i * 160, 60)))))
				+ "</ImageFiles><Calibration><Name>WR</Name><ValueX>0.5</ValueX><ValueY>0.25</ValueY><Unit>um</Unit></Calibration></WinROOFCommand>");
			HostStarts("-WinROOF", command, "WinROOF Tiling", "0", "100");
			WinROOFBridge bridge = new WinROOFBridge();
			var props = new CommonProperties();
			props.Load();
			using (FormMain form = TilingFactory.Instance.CreateFormMain())
			using (var timer = new Timer { Interval = 100 })
			{
				bool sent = false;
				timer.Tick += (s, e) =>
				{
					FormExport export = Application.OpenForms.OfType<FormExport>().FirstOrDefault();
					if (export != null && !sent)
					{
						sent = true;
						Button sendTo = export.Controls.OfType<GroupBox>().SelectMany(g => g.Controls.OfType<Button>()).Single(b => b.Text == "Send to...");
						Assert.IsTrue(sendTo.Visible);
						sendTo.PerformClick();
						export.Close();
					}
				};
				timer.Start();
				form.WinROOFBridge = bridge;
				form.Initialize(props);
				CalibrationItem selected = CalibrationListPersister.LoadSelectedItem(ApplicationSetting.CombineAppDataFolder("CalibrationLists.xml"));
				Assert.AreEqual(0.5, selected.CalibrationValueX);
				Assert.AreEqual(0.25, selected.CalibrationValueY);
				Assert.IsTrue(form.ChangeModeFile());
				form.Show();
				var tray = (ThumbnailPanel)form.Controls.Find("imageTray", true).Single();
				Pump(() => tray.ThumbImageCount == 3);
				((Button)form.Controls.Find("ultraButtonDoAll", true).Single()).PerformClick();
				((Button)form.Controls.Find("ultraButtonExport", true).Single()).PerformClick();
				Assert.IsTrue(sent);
				// The selection is kept in the settings; the next start takes the saved one.
				form.SelectCalibration("default");
				form.Close();
			}
			Assert.IsTrue(bridge.TransferLastTilingImage());
			Assert.AreEqual(1, bridge.ExitCode);
			FrnDependentData dep = new FrnDependentData();
			using (JaldanixImageData result = (JaldanixImageData)new FrnFilePersister().Load(Path.Combine(dir, "result.frn"), dep))
			{
				Assert.AreEqual(new Size(520, 160), new Size(result.Width, result.Height));
			}
			object fdd = typeof(FrnDependentData).GetField("fdd", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dep);
			Assert.AreEqual(0.5, fdd.GetType().GetField("CalibrationValue").GetValue(fdd));
			Assert.AreEqual("um", fdd.GetType().GetField("CalibrationUnitString").GetValue(fdd));
		}

		/// <summary>
		/// Circuit-analysis session on a 2 x 2 grid with overlaps 80 and 40: the start menu opens
		/// file mode, the grid dialog comes up with the session's grid and lays the RAW files out
		/// (rows alternating, as saved by default), and saving the project writes Result.txt with
		/// each file and its offset.
		/// </summary>
		[Test]
		public void CircuitAnalysisSessionSavesResultTxt()
		{
			Point[] places = { new Point(0, 0), new Point(120, 0), new Point(120, 120), new Point(0, 120) };
			for (int i = 0; i < places.Length; i++)
			{
				Tile(string.Format("RAW{0:00000}.bmp", i), places[i]);
			}
			HostStarts(dir, "2", "2", "80", "40");
			CircuitAnalysisSystemBridge.Initialize();
			Assert.IsNotNull(CircuitAnalysisSystemBridge.Instance);
			using (var timer = new Timer { Interval = 100 })
			{
				int grids = 0;
				timer.Tick += (s, e) =>
				{
					FormGridAlignment grid = Application.OpenForms.OfType<FormGridAlignment>().FirstOrDefault();
					if (grid != null && grid.Visible && !Application.OpenForms.OfType<FormProcessingMessage>().Any() && grids++ == 2)
					{
						((Button)grid.Controls.Find("buttonOK", true).Single()).PerformClick();
					}
				};
				timer.Start();
				using (var menu = new FormStartMenu())
				{
					FormMain main = menu.FormMainInstance;
					var panel = (MultiImagePanel)main.Controls.Find("multiImageStandard", true).Single();
					Pump(() => panel.Count == 4);
					var menus = (MenuStrip)main.Controls.Find("mnuMain", true).Single();
					((ToolStripMenuItem)menus.Items["fileMenuItem"]).DropDownItems["saveProjectMenuItem"].PerformClick();
					main.Close();
				}
			}
			string[] lines = File.ReadAllLines(Path.Combine(dir, "Result.txt"));
			Assert.AreEqual(places.Select((p, i) => string.Format("RAW{0:00000}.bmp\t{1}\t{2}", i, p.X, p.Y)).ToArray(), lines);
		}
	}
}
