using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using MiraTo.Camera;
using MiraTo.Imaging;
using eTiling.Stage;

namespace eTiling.Test
{
	/// <summary>
	/// The camera, Live Wide Vision and auto-stage windows, opened behind the licence gate the way
	/// the start menu opens them, on the Emulator camera (Emulator.vcam beside the tests) and the
	/// simulated stage.
	/// </summary>
	[TestFixture]
	public class ModeWindowTests
	{
		static CommonProperties Settings()
		{
			Camera.CameraList.Load(new[] { TestContext.CurrentContext.TestDirectory });
			Assert.AreEqual("Emulator", Camera.CameraList.Items.Single().DeviceName);
			var props = new CommonProperties();
			props.Load();
			return props;
		}

		static byte[] Pixels(IntPtr image)
		{
			ImageData data = image.MarshalPtrToImageData();
			Assert.AreEqual(new[] { 640, 480 }, new[] { data.Width, data.Height });
			var bytes = new byte[data.Stride * data.Height];
			Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
			return bytes;
		}

		/// <summary>The image shown is a camera frame and a newer frame replaces it within 5 s.</summary>
		static void AssertLiveFrames(Func<IntPtr> image)
		{
			byte[] first = Pixels(image());
			var watch = Stopwatch.StartNew();
			do
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			while (first.SequenceEqual(Pixels(image())) && watch.ElapsedMilliseconds < 5000);
			Assert.IsFalse(first.SequenceEqual(Pixels(image())), "no new frame");
		}

		[Test]
		public void CameraModeShowsLiveFrames()
		{
			using (FormMain form = TilingFactory.Instance.CreateFormMain())
			{
				form.Initialize(Settings());
				Assert.IsTrue(form.ChangeModeInputCamera());
				form.Show();
				form.InitMicroscope();
				form.BeginCameraMode(true);
				var panel = (CapturePanel)form.Controls.Find("capturePanel", true).Single();
				AssertLiveFrames(() => panel.pImageData);
				form.Close();
			}
		}

		[Test]
		public void LiveWideVisionShowsLiveFrames()
		{
			using (FormMain form = TilingFactory.Instance.CreateFormMain())
			{
				form.Initialize(Settings());
				Assert.IsTrue(form.ChangeModeLiveWideVision());
				form.Show();
				form.BeginLiveWideVisionMode();
				var live = (LiveDibImage)((MultiImagePanel)form.Controls.Find("multiImageStandard", true).Single()).ForeDibImage;
				Assert.IsTrue(live.Visible);
				AssertLiveFrames(() => live.SrcImageData);
				form.Close();
			}
		}

		/// <summary>
		/// XY on the simulator, Z on a BX61 drive through the StageCtrl stand-in: the window shows
		/// live frames and reads the position.
		/// </summary>
		[Test]
		public void AutoStageShowsLiveFramesOnSimulatedStage()
		{
			CommonProperties props = Settings();
			props.StageProp.XYStageModel = ModelOfStage.None;
			props.StageProp.ZStageModel = ModelOfStage.BX61;
			using (var form = new FormStageMain())
			{
				form.Initialize(props);
				form.Show();
				form.CameraInit(false);
				form.MicroscopeInit();
				AssertLiveFrames(() => form.DisplayPanel.pImageData);
				int x = -1, y = -1, z = -1;
				Assert.IsTrue(form.GetStagePos(ref x, ref y, ref z));
				form.Close();
			}
		}
	}
}
