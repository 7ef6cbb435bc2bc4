using NUnit.Framework;
using MiraTo;
using MiraTo.Camera;
using MiraTo.Imaging;

namespace eTiling.Test
{
	[TestFixture]
	public class CameraTests
	{
		/// <summary>
		/// The camera list of the program's folder holds the Emulator camera; VcamHelperEx opens its
		/// camera file and captures a frame of the reported size into a JaldanixImageData.
		/// </summary>
		[Test]
		public void ListOpenCapture()
		{
			VsCameraInfoList list = new VsCameraInfoList();
			Assert.AreEqual(1, list.Load(TestContext.CurrentContext.TestDirectory));
			Assert.AreEqual("Emulator", list.List[0].DeviceName);

			using (VcamHelperEx camera = new VcamHelperEx(list.List[0].FilePath))
			{
				Assert.AreEqual(1, camera.CamInit());
				int width, height, stride;
				JaldanixPixelFormat format;
				Assert.AreEqual(1, camera.CamGetFrameSize(out width, out height, out stride, out format));
				using (JaldanixImageData image = new JaldanixImageData(width, height, format))
				{
					Assert.AreEqual((int)VsCaptureResults.Success, camera.CamCapture(image.ImageDataPointer));
					Assert.AreEqual(width, image.Width);
					Assert.AreEqual(height, image.Height);
				}
			}
		}
	}
}
