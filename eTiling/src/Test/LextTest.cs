/*
 * NUnit fixture that runs the Lext reader on sample .lext files from two test-data folders. It
 * checks image count and type, reads colour or 1-bit image data as unmanaged pointers, saves them
 * through JaldanixCommon and frees each buffer after saving. It also checks ceiling-division strip
 * counts and the expected row strides. TestReadTag opens dest0.tif, which TestSave writes, so
 * TestSave must have run first.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

using eTiling.Imaging;
using MiraTo.Imaging;

using NUnit.Framework;

namespace eTiling.Test
{
    [TestFixture]
	public class LextTest
	{
		/// <summary>
		/// The relative path is resolved against the current directory once, when the type is
		/// initialized, going four levels up.
		/// </summary>
		private static readonly string TestPath = Path.GetFullPath(@"..\..\..\..\ドキュメント\テストデータ\LEXT\10x10-4");
		private static readonly string TestPath2 = Path.GetFullPath(@"..\..\..\..\ドキュメント\テストデータ\LEXT\StitchingImage500");

		/// <summary>
		/// 読み込みテスト
		/// </summary>
		[Test]
		public void TestTypes()
		{
			string path = Path.Combine(TestPath, "ColorAutoExt_000_X001_Y009.lext");
			Assert.IsTrue(File.Exists(path));
			using (Lext lext = new Lext(path))
			{
				// The ColorLightHeight sample is expected to hold 5 images, while the LightHeight
				// sample in TestPath2 holds 4.
				Assert.AreEqual(5, lext.ImageCount);
				Assert.AreEqual(LextType.ColorLightHeight, lext.Type);
			}

			{
				string path2 = Path.Combine(TestPath2, "Acquisition_000_0001.lext");
				Assert.IsTrue(File.Exists(path2));
				using (Lext lext = new Lext(path2))
				{
					Assert.AreEqual(4, lext.ImageCount);
					Assert.AreEqual(LextType.LightHeight, lext.Type);
				}
			}
		}

		/// <summary>
		/// 読み込みテスト
		/// </summary>
		[Test]
		public void TestStrips()
		{
			int rowsPerStrip = 10;
			Assert.AreEqual(1, GetStrips(1, rowsPerStrip));
			Assert.AreEqual(1, GetStrips(2, rowsPerStrip));
			Assert.AreEqual(1, GetStrips(9, rowsPerStrip));
			Assert.AreEqual(1, GetStrips(10, rowsPerStrip));
			Assert.AreEqual(2, GetStrips(11, rowsPerStrip));

			int height = 256;
			int left = height;
			// This is the same ceiling division as GetStrips. For 256 rows it gives (256+9)/10 =
			// 26 strips, and the loop prints 10 rows for 25 of them and 6 for the last.
			int currStrip = (height + rowsPerStrip - 1) / rowsPerStrip;
			for (int i = 0; i < currStrip; i++)
			{
				int currRowsPerStrip = (int)Math.Min(rowsPerStrip, left);
				left -= currRowsPerStrip;
				Console.WriteLine("{0} {1}", currRowsPerStrip, left);
			}
		}
		/// <summary>
		/// Rounds up: 11 rows at 10 per strip gives (11+9)/10 = 2, while 10 rows gives exactly 1.
		/// </summary>
		private int GetStrips(int height, int rowsPerStrip)
		{
			return (height + rowsPerStrip - 1) / rowsPerStrip;
		}

		[Test]
		public void Test()
		{
			string path = Path.Combine(TestPath, "ColorAutoExt_000_X001_Y009.lext");
			Assert.IsTrue(File.Exists(path));

			string dest = Path.Combine(TestPath, "dest2.tif");

			using (Lext lext = new Lext(path))
			{
				// The buffer is saved as read, with no rotation or channel swap, and it is freed
				// by JaldanixFreeImageData only after the save has used it.
				IntPtr pData = lext.ReadColorImage();
				JaldanixCommon.JaldanixSaveLext(new IntPtr[] { pData }, 1,
					path, lext.ImageDescription, dest);
				JaldanixCommon.JaldanixFreeImageData(pData);
			}
		}

		// 保存テスト
		[Test]
		public void TestSave()
		{
			string path = Path.Combine(TestPath, "ColorAutoExt_000_X001_Y009.lext");
			Assert.IsTrue(File.Exists(path));

			string dest = Path.Combine(TestPath, "dest0.tif");
			try
			{
				Console.WriteLine("start");
				string description;

				using (Lext lext = new Lext(path))
				{
					IntPtr pData = lext.ReadColorImage();
					// Both transforms work in place on pData. They must run before the save and
					// before the free, since the pointer is invalid afterwards.
					TilingUtility.RotateFlip(pData);

					// 保存
					TilingUtility.FlipRgb(pData);		// RGB⇔BGR反転
					// The description is captured in a variable declared outside the using block,
					// so it can still be compared after the first Lext is disposed.
					description = lext.ImageDescription;
					bool ret = JaldanixCommon.JaldanixSaveLext(new IntPtr[] { pData }, 1,
						path, description, dest);
					JaldanixCommon.JaldanixFreeImageData(pData);
					Assert.IsTrue(ret);
				}

				using (Lext lext2 = new Lext(dest))
				{
					Console.WriteLine(lext2.ImageDescription);
					// Reads back the saved file and expects the written description in it.
					Assert.AreEqual(description, lext2.ImageDescription);
				}
			}
			catch (AssertionException)
			{
				// Assertion failures are rethrown untouched so NUnit reports them as failures.
				// Other exceptions are printed first and then rethrown.
				throw;
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				throw;
			}
		}

		// Tagが正しく取得できているか調べるテスト
		[Test]
		public void TestReadTag()
		{
			string path = Path.Combine(TestPath, "ColorAutoExt_000_X001_Y009.lext");
			// dest0.tif is produced by TestSave. If it does not exist, constructing the Bitmap
			// throws.
			string dest = Path.Combine(TestPath, "dest0.tif");

			using (Bitmap imageSource = new Bitmap(path))
			using (Bitmap imageDest = new Bitmap(dest))
			{
				// Only the number of TIFF property items is compared. The loop below just prints
				// the source tag ids.
				Assert.AreEqual(imageSource.PropertyItems.Length, imageDest.PropertyItems.Length);
				foreach (PropertyItem pi in imageSource.PropertyItems)
				{
					Console.WriteLine("{0}", pi.Id);
				}
			}
		}

		// 保存テスト
		[Test]
		public void TestSave1bit()
		{
			string path = Path.Combine(TestPath, "ColorAutoExt_000_X001_Y009.lext");
			Assert.IsTrue(File.Exists(path));

			string dest = Path.Combine(TestPath, "ColorAutoExt_000_X001_Y009_1bit.bmp");
			try
			{
				using (Lext lext = new Lext(path))
				{
					// The 1-bit data follows the same ownership rule: save it, then free it with
					// JaldanixFreeImageData.
					IntPtr p = lext.Read1bitImage();
					JaldanixCommon.JaldanixSaveImageDataToBmp(p, dest);
					JaldanixCommon.JaldanixFreeImageData(p);
				}
			}
			catch (AssertionException)
			{
				throw;
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				throw;
			}
		}

		// 保存テスト
		[Test]
		public void TestSave1bit2()
		{
			string path = Path.Combine(TestPath2, "Acquisition_000_0001.lext");
			Assert.IsTrue(File.Exists(path));

			string dest = Path.Combine(TestPath2, "Acquisition_000_0001_1bit.bmp");
			try
			{
				using (Lext lext = new Lext(path))
				{
					IntPtr p = lext.Read1bitImage();
					JaldanixCommon.JaldanixSaveImageDataToBmp(p, dest);
					JaldanixCommon.JaldanixFreeImageData(p);
				}
			}
			catch (AssertionException)
			{
				throw;
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				throw;
			}
		}

		/// <summary>
		/// 読み込みテスト
		/// </summary>
		[Test]
		public void TestStride()
		{
			// The expected values match width × bits rounded up to a multiple of 32 bits, then
			// given in bytes. For example, 1 bit × 129 pixels is 129 bits, which rounds up to 5
			// words, or 20 bytes, and 24 bits × 101 pixels is 2424 bits, which rounds up to 76
			// words, or 304 bytes.
			Assert.AreEqual(16, StrideUtil.GetStride(1, 100), "1-100");
			Assert.AreEqual(16, StrideUtil.GetStride(1, 101), "1-101");
			Assert.AreEqual(16, StrideUtil.GetStride(1, 102), "1-102");
			Assert.AreEqual(16, StrideUtil.GetStride(1, 127), "1-127");
			Assert.AreEqual(16, StrideUtil.GetStride(1, 128), "1-128");
			Assert.AreEqual(20, StrideUtil.GetStride(1, 129), "1-129");
			Assert.AreEqual(20, StrideUtil.GetStride(1, 130), "1-130");

			Assert.AreEqual(100, StrideUtil.GetStride(8, 100), "8-100");
			Assert.AreEqual(104, StrideUtil.GetStride(8, 101), "8-101");
			Assert.AreEqual(104, StrideUtil.GetStride(8, 102), "8-102");
			Assert.AreEqual(104, StrideUtil.GetStride(8, 103), "8-103");
			Assert.AreEqual(104, StrideUtil.GetStride(8, 104), "8-104");

			Assert.AreEqual(200, StrideUtil.GetStride(16, 100), "16-100");
			Assert.AreEqual(204, StrideUtil.GetStride(16, 101), "16-101");
			Assert.AreEqual(204, StrideUtil.GetStride(16, 102), "16-102");

			Assert.AreEqual(300, StrideUtil.GetStride(24, 100), "24-100");
			Assert.AreEqual(304, StrideUtil.GetStride(24, 101), "24-101");
			Assert.AreEqual(308, StrideUtil.GetStride(24, 102), "24-102");
			Assert.AreEqual(312, StrideUtil.GetStride(24, 103), "24-103");
			Assert.AreEqual(312, StrideUtil.GetStride(24, 104), "24-104");
		}
	}
}
