using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using MiraTo;
using MiraTo.Camera;
using MiraTo.Imaging;
using eTiling.CustomControls;

namespace eTiling.Test
{
	/// <summary>
	/// The camera and Live Wide Vision windows, opened behind the licence gate the way the start
	/// menu opens them, on the Emulator camera (Emulator.vcam beside the tests).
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
		/// The focus indicator and pixel values, as each live frame updates them
		/// (LiveWideVisionUpdateIndicator, default area): a sharp frame has a higher focus value than its
		/// blurred copy and stays the maximum; a plain frame gives its colour in H, L, S and in R, G, B.
		/// </summary>
		[Test]
		public void LiveWideVisionIndicatorShowsFocusAndPixelValues()
		{
			using (FormMain form = TilingFactory.Instance.CreateFormMain())
			using (var sharp = new Bitmap(640, 480, PixelFormat.Format24bppRgb))
			using (var plain = new Bitmap(640, 480, PixelFormat.Format24bppRgb))
			{
				var random = new Random(7);
				using (Graphics g = Graphics.FromImage(sharp))
				{
					for (int y = 0; y < 480; y += 8)
						for (int x = 0; x < 640; x += 8)
							using (var brush = new SolidBrush(Color.FromArgb(random.Next(256), random.Next(256), random.Next(256))))
								g.FillRectangle(brush, x, y, 8, 8);
				}
				using (Graphics g = Graphics.FromImage(plain))
					g.Clear(Color.FromArgb(200, 100, 50));
				form.Initialize(Settings());
				Assert.IsTrue(form.ChangeModeLiveWideVision());
				form.Show();
				form.BeginLiveWideVisionMode();
				Func<string, Control> find = name => form.Controls.Find(name, true).Single();
				((CheckGroupBox)find("checkFocusIndicator")).Checked = true;
				((CheckGroupBox)find("checkPixelValue")).Checked = true;
				var watch = Stopwatch.StartNew();
				while (find("textFocus").Text == "" && watch.ElapsedMilliseconds < 5000)
				{
					Application.DoEvents();
					Thread.Sleep(20);
				}
				Assert.AreNotEqual("", find("textFocus").Text, "no live frame");
				((Button)find("ultraButtonFocusReset")).PerformClick();

				// A frame as the live timer hands it on; no tick runs in between, nothing here pumps messages.
				Func<Bitmap, string[]> show = picture =>
				{
					using (var frame = new JaldanixImageData(640, 480, JaldanixPixelFormat.Bgr24))
					using (Bitmap copy = new Bitmap(picture))
					{
						BitmapData bits = copy.LockBits(new Rectangle(0, 0, 640, 480), ImageLockMode.ReadOnly,
							PixelFormat.Format24bppRgb);
						var row = new byte[640 * 3];
						for (int y = 0; y < 480; y++)
						{
							Marshal.Copy(bits.Scan0 + y * bits.Stride, row, 0, row.Length);
							Marshal.Copy(row, 0, frame.Scan0 + y * frame.Stride, row.Length);
						}
						copy.UnlockBits(bits);
						typeof(FormMain).GetMethod("LiveWideVisionUpdateIndicator", BindingFlags.NonPublic | BindingFlags.Instance)
							.Invoke(form, new object[] { frame.ImageDataPointer });
					}
					return new[] { "textFocus", "textMaxFocus", "textPixelValue1", "textPixelValue2", "textPixelValue3" }
						.Select(n => find(n).Text).ToArray();
				};
				var progress = (ProgressBar)find("ultraProgressFocus");
				using (var small = new Bitmap(sharp, 160, 120))
				using (var blurred = new Bitmap(small, 640, 480))
				{
					double focusBlurred = double.Parse(show(blurred)[0]);
					string[] shown = show(sharp);
					Assert.Greater(double.Parse(shown[0]), 2 * focusBlurred);
					Assert.AreEqual(shown[0], shown[1]);
					Assert.AreEqual(shown[1], show(blurred)[1]);
					Assert.Less(progress.Value, progress.Maximum / 2);
				}
				Assert.AreEqual(new[] { "20", "125", "153" }, show(plain).Skip(2));
				((RadioButton)find("radioPixelValueRGB")).Checked = true;
				Assert.AreEqual(new[] { "200", "100", "50" }, show(plain).Skip(2));
				form.Close();
			}
		}
	}
}
