using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NUnit.Framework;
using MiraTo;
using MiraTo.Imaging;
using MiraTo.Imaging.Persister;
using MiraTo.Profile;
using eTiling.FocusComposite;
using eTiling.Stage;

namespace eTiling.Test
{
	/// <summary>
	/// The auto-stage mode as the start menu opens it behind the licence gate, after a restart
	/// with coordinates "CoordA" (0.2 px per pulse, 5 um per pixel) and a 2 x 2 position list kept
	/// from before: XY on the simulator, Z on a BX61 drive through the StageCtrl stand-in, the
	/// Emulator camera.
	/// </summary>
	[TestFixture]
	public class AutoStageTests
	{
		static readonly string ScanFolder = AppData("AutoStageTests");

		static string AppData(string name)
		{
			return ApplicationSetting.CombineAppDataFolder(name);
		}

		/// <summary>
		/// What the previous run left: the coordinates (only "default" among the calibrations),
		/// a "Half" calibration (0.5 um per pixel) in the main window's list, four positions 2000 pulses apart with 5 Z slices each, TIFF captures into ScanFolder and
		/// tiling after a scan.
		/// </summary>
		[SetUp]
		public void LeaveSettingsOfPreviousRun()
		{
			File.Delete(AppData(StageCalibrationManager.CoordinatesFileName));
			File.Delete(AppData(StageCalibrationManager.CalibrationFileName));
			var calibration = new StageCalibrationManager();
			calibration.AddCoordinates("CoordA", 0.2, 0, 0, 0.2);
			calibration.SelectCoordinates("CoordA");
			calibration.Save();
			Calibration.CalibrationListPersister.Save(AppData("CalibrationLists.xml"),
				new[] { new Calibration.CalibrationItem("Half", 0.5, 0.5, "um") }, null);
			ScanningManager positions = ScanningManager.Load(AppData("no such list.xml"), calibration);
			foreach (int[] xy in new[] { new[] { 0, 0 }, new[] { 2000, 0 }, new[] { 2000, 2000 }, new[] { 0, 2000 } })
			{
				positions.Add(new StagePositionList { X = xy[0], Y = xy[1], Up = 20, Low = 0, Pitch = 5 });
			}
			positions.Save(AppData("OldPositionList.xml"));

			var stage = new StageProperties { XYStageModel = ModelOfStage.None, ZStageModel = ModelOfStage.BX61 };
			stage.SaveParameter();
			if (Directory.Exists(ScanFolder))
			{
				Directory.Delete(ScanFolder, true);
			}
			Directory.CreateDirectory(ScanFolder);
			var capture = new CaptureProperties();
			capture.LoadParameter();
			capture.FolderPath = ScanFolder;
			capture.CaptureFileNameProperties.FormatMode = 2;
			capture.SaveParameter();
			new Ini(AppData("ProfileCommon.ini")).SetValue("Matching", "TilingAfterScan", true);
		}

		/// <summary>
		/// Runs the auto-stage mode from the start menu; the scan's project dialog and the save project
		/// dialog are confirmed and a file selector (file mode without a project) is cancelled.
		/// </summary>
		static void InAutoStageMode(Action<FormStartMenu, FormStageMain> use)
		{
			using (var menu = new FormStartMenu())
			using (var timer = new Timer { Interval = 100 })
			{
				timer.Tick += (s, e) =>
				{
					foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f is FormCreateProject || f is FormSaveProject).ToArray())
					{
						((Button)dialog.Controls["buttonOK"]).PerformClick();
					}
					foreach (Form selector in Application.OpenForms.OfType<FileSelector.FormFileSelecter>().ToArray())
					{
						selector.Close();
					}
				};
				timer.Start();
				// The menu lists the cameras beside the exe; the Emulator camera lies beside the tests.
				Camera.CameraList.Load(new[] { TestContext.CurrentContext.TestDirectory });
				menu.ShowAutoStageMode();
				FormStageMain stage = menu.FormStageMainInstance;
				try
				{
					use(menu, stage);
				}
				finally
				{
					menu.FormMainInstance?.Close();
					stage.Close();
				}
			}
		}

		static byte[] Pixels(string file)
		{
			using (var image = (JaldanixImageData)new JaldanixImagePersister().LoadbyExt(file))
			{
				ImageData data = image.ImageDataPointer.MarshalPtrToImageData();
				var bytes = new byte[data.Stride * data.Height];
				Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
				return bytes;
			}
		}

		/// <summary>The image composed from the Z slices the scan kept for position index.</summary>
		static byte[] ComposedFromOwnSlices(int index)
		{
			string[] slices = Directory.GetFiles(Path.Combine(TemporaryFolder.Path, "StageCapture"), string.Format("TempZ{0:D4}_*.tif", index));
			Assert.AreEqual(5, slices.Length);
			string composed = Path.Combine(ScanFolder, "composed.tif");
			using (var composition = new VsfFocusComposition())
			{
				foreach (string slice in slices.OrderBy(f => f))
				{
					composition.AddImage(slice, 0);
				}
				int width, height;
				JaldanixPixelFormat format;
				Assert.IsTrue(composition.GetResultImageInfo(out width, out height, out format));
				using (var result = new Imaging.ETImageData(width, height, format))
				{
					composition.GetResultImage(result.SrcImage);
					JaldanixCommon.JaldanixSaveImageDataToTiff(result.SrcImage, composed);
				}
			}
			return Pixels(composed);
		}

		[Test]
		public void RestartSelectsTheCalibrationOfTheCoordinates()
		{
			InAutoStageMode((menu, stage) =>
			{
				Assert.AreEqual("CoordA", stage.Controls.Find("comboCoordinates", true).Single().Text);
				Assert.AreEqual("CoordA", stage.Controls.Find("cmbCalibration", true).Single().Text);
			});
		}

		/// <summary>
		/// The one-push length of the BX61 Z drive takes a whole number from its box; an empty box or
		/// a decimal leaves the length as it was.
		/// </summary>
		[Test]
		public void OnepushLengthTakesWholeNumbersOnly()
		{
			InAutoStageMode((menu, stage) =>
			{
				Control box = stage.Controls.Find("cmbOnepushLength", true).Single();
				MethodInfo apply = typeof(FormStageMain).GetMethod("ApplyOnepushLength", BindingFlags.NonPublic | BindingFlags.Instance);
				var drive = (BX61Stage)typeof(FormStageMain).GetField("_stageCtrlerZ", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(stage);
				foreach (string text in new[] { "25", "", "2.5" })
				{
					box.Text = text;
					apply.Invoke(stage, null);
					Assert.AreEqual(25, drive.OnepushLength);
				}
			});
		}

		/// <summary>A click on the map moves the stage to the clicked position (to the pulse).</summary>
		[Test]
		public void ClickOnTheMapMovesTheStageThere()
		{
			InAutoStageMode((menu, stage) =>
			{
				var map = (MapViewPanel)stage.Controls.Find("mapViewPanel", true).Single();
				MapGrid grid = map.Grids[2];
				Rectangle bounds = map.ImagePosToScreenPos(grid.Bounds);
				var click = new MouseEventArgs(MouseButtons.Left, 1, bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2, 0);
				foreach (string name in new[] { "OnMouseDown", "OnMouseUp" })
				{
					typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(map, new object[] { click });
				}
				int x = 0, y = 0, z = 0;
				Assert.IsTrue(stage.GetStagePos(ref x, ref y, ref z));
				Assert.AreEqual(2000, x);
				Assert.AreEqual(2000, y, 1);
			});
		}

		/// <summary>
		/// Start scan takes 5 slices at each of the four positions and composes each position from
		/// its own slices; tiling after the scan opens the scan's project in file mode with the
		/// images 400 px (2000 pulses) apart and the scan's calibration, which Save project keeps;
		/// Save project as writes a new project with the calibration selected then.
		/// </summary>
		[Test]
		public void ZStackScanComposesEachPositionAndOpensItsProjectForTiling()
		{
			InAutoStageMode((menu, stage) =>
			{
				((Button)stage.Controls.Find("ultraButtonStartScan", true).Single()).PerformClick();

				string[] images = Enumerable.Range(1, 4).Select(i => Path.Combine(ScanFolder, string.Format("Image{0:D3}.tif", i))).ToArray();
				byte[][] pixels = images.Select(Pixels).ToArray();
				Assert.AreEqual(4, pixels.Select(Convert.ToBase64String).Distinct().Count());
				for (int i = 0; i < 4; i++)
				{
					CollectionAssert.AreEqual(ComposedFromOwnSlices(i), pixels[i], "position " + i);
				}

				// Matching after opening moves an image by less than the search size (32 px).
				var project = new ProjectFile.ProjectImageDataList();
				var reader = new ProjectFile.ProjectFileReader();
				reader.Open(Path.Combine(ScanFolder, "Image.eproj"), null, false, project);
				FormMain main = menu.FormMainInstance;
				var panel = (MultiImagePanel)main.Controls.Find("multiImageStandard", true).Single();
				Assert.IsTrue(main.Visible);
				Assert.AreEqual(4, panel.Count);
				for (int i = 0; i < 4; i++)
				{
					ThumbDibImage placed = panel[i];
					ProjectFile.ProjectImageData stored = project[i];
					Assert.AreEqual(images[i], stored.File);
					Assert.AreEqual(stored.File, placed.ImageFileData.SrcFilePath);
					Assert.That(Math.Abs(placed.Offset.X - stored.OffsetX), Is.LessThanOrEqualTo(32));
					Assert.That(Math.Abs(placed.Offset.Y - stored.OffsetY), Is.LessThanOrEqualTo(32));
				}
				Assert.AreEqual(new[] { -720, -640 }, new[] { project[2].OffsetX, project[2].OffsetY });

				Assert.AreEqual(5.0, reader.ProjectInformation.CalibrationX, 1e-9);
				Assert.AreEqual(5.0, panel.SourceImageCalibration, 1e-9);
				((ToolStripItem)typeof(FormMain).GetField("saveProjectMenuItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main)).PerformClick();
				reader.Open(Path.Combine(ScanFolder, "Image.eproj"), null, false, new ProjectFile.ProjectImageDataList());
				Assert.AreEqual(5.0, reader.ProjectInformation.CalibrationX, 1e-9);

				main.SelectCalibration("Half");
				((ToolStripItem)typeof(FormMain).GetField("saveProjectAsMenuItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main)).PerformClick();
				reader.Open(Path.Combine(ScanFolder, "NewProject1", "NewProject1.eproj"), null, false, new ProjectFile.ProjectImageDataList());
				Assert.AreEqual(new[] { 0.5, 0.5 }, new[] { reader.ProjectInformation.CalibrationX, reader.ProjectInformation.CalibrationY });
			});
		}
	}
}
