using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using MiraTo.Imaging;
using MiraTo.Imaging.MFocus;
using eTiling.CustomControls;

namespace eTiling.Test
{
	/// <summary>
	/// Camera mode and Live Wide Vision on the Emulator camera: choosing the camera again with tiles
	/// placed, and the multi-shot focus composition.
	/// </summary>
	[TestFixture]
	public class CameraModeTests
	{
		static FormMain Open(Func<FormMain, bool> changeMode)
		{
			Camera.CameraList.Load(new[] { TestContext.CurrentContext.TestDirectory });
			var props = new CommonProperties();
			props.Load();
			props.CaptureProp.FolderPath = ApplicationSetting.CombineAppDataFolder("CameraModeTests");
			FormMain form = TilingFactory.Instance.CreateFormMain();
			form.Initialize(props);
			Assert.IsTrue(changeMode(form));
			form.Show();
			return form;
		}

		static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true).Single();
		}

		static void WaitFor(Func<bool> done)
		{
			var watch = Stopwatch.StartNew();
			while (!done() && watch.ElapsedMilliseconds < 10000)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Assert.IsTrue(done(), "timed out");
		}

		/// <summary>Select camera with a tile placed keeps the tile and restarts the live image.</summary>
		[Test]
		public void LiveWideVisionCameraChosenAgainKeepsTiles()
		{
			using (FormMain form = Open(f => f.ChangeModeLiveWideVision()))
			{
				form.BeginLiveWideVisionMode();
				var panel = Find<MultiImagePanel>(form, "multiImageStandard");
				Find<Button>(form, "buttonStartLiveWideVision").PerformClick();
				WaitFor(() => panel.Count == 1);
				Find<Button>(form, "buttonStopLiveWideVision").PerformClick();

				typeof(FormMain).GetMethod("SelectCamera", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(form, new object[] { Camera.CameraList.Items.Single().FilePath });
				Assert.AreEqual(1, panel.Count);
				Assert.IsTrue(((LiveDibImage)panel.ForeDibImage).Visible);
				form.Close();
			}
		}

		/// <summary>
		/// Two shots composed in the focus composition dialog: the dialog takes OK afterwards and the
		/// composed image becomes the first captured image of the enabled main window.
		/// </summary>
		[Test]
		public void MultiShotFocusCompositionAddsItsImage()
		{
			using (FormMain form = Open(f => f.ChangeModeInputCamera()))
			using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
			{
				form.BeginCameraMode(true);
				int shots = 0, ticks = 0;
				bool busy = false, composed = false;
				timer.Tick += (s, e) =>
				{
					FormFocusComposite dialog = Application.OpenForms.OfType<FormFocusComposite>().SingleOrDefault();
					if (++ticks > 100)
					{
						// A locked dialog is closed so that the test ends.
						foreach (Form open in Application.OpenForms.OfType<Form>().Where(f => f != form).ToArray())
						{
							open.Enabled = true;
							open.Close();
						}
						return;
					}
					if (busy || dialog == null)
					{
						return;
					}
					busy = true;
					Find<RadioGroupBox>(dialog, "radioMulti").Checked = true;
					if (shots < 2)
					{
						Find<Button>(dialog, "buttonMultiCapture").PerformClick();
						shots++;
					}
					else if (!composed)
					{
						composed = true;
						Find<Button>(dialog, "buttonMultiComposition").PerformClick();
					}
					else if (dialog.Enabled && Find<Button>(dialog, "buttonOK").Enabled)
					{
						Find<Button>(dialog, "buttonOK").PerformClick();
					}
					busy = false;
				};
				timer.Start();
				Find<Button>(form, "ultraButtonFocus").PerformClick();

				Assert.AreEqual(1, Find<MultiImagePanel>(form, "multiImageStandard").Count);
				Assert.IsTrue(form.Enabled);
				form.Close();
			}
		}
	}
}
