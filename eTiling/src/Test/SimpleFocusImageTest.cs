/*
 * Interactive test: the user picks an image file, and JPEG files or files with the listed
 * extensions are first written out as a .bmp beside the source file. The bitmap is then loaded and
 * passed to SimpleFocusImageChecker over the full image rectangle. There are no asserts, so the
 * test passes unless something throws.
 */
using System;
using System.Drawing;
using System.IO;
using NUnit.Framework;
using MiraTo;
using MiraTo.Imaging;
using System.Windows.Forms;
using eTiling.Core.HeightAdjusting;

namespace eTiling.Test
{
	[TestFixture]
	public class SimpleFocusImageTest
	{
		[Test]
		public void TestCheckFocus()
		{
			//
			// 入力ファイルを確認
			//
			OpenFileDialog ofd = new OpenFileDialog();
			// If the dialog is cancelled, the test ends without checking anything.
			DialogResult dr = ofd.ShowDialog();

			//
			// ファイル変換
			//
			if (dr == DialogResult.OK)
			{
				string inputFilename = ofd.FileName;

				// Files with any other extension skip conversion and are opened as they are.
				switch (Path.GetExtension(inputFilename).ToLower())
				{
					case ".jpg":
						using (Bitmap bmp = new Bitmap(inputFilename))
						{
							// Bitmap.Save replaces an existing file with the same name.
							inputFilename = Path.ChangeExtension(inputFilename, ".bmp");
							bmp.Save(inputFilename, System.Drawing.Imaging.ImageFormat.Bmp);
						}
						break;

					case ".tdv":
					case ".tdr":
					case ".vk3":
					case ".vk4":
					case ".ols":
						IntPtr memory = ImageFileLoader.LoadTextureImage(inputFilename);
						try
						{
							inputFilename = Path.ChangeExtension(inputFilename, ".bmp");
							JaldanixCommon.JaldanixSaveImageDataToBmp(memory, inputFilename);
						}
						finally
						{
							// The loaded image memory is freed in the finally block even if saving
							// the .bmp throws.
							JaldanixCommon.JaldanixFreeImageData(memory);
						}
						break;
				}

				//
				// 規定シーケンスによるチェック
				//
				FileMapDIB fmDIB = new FileMapDIB(inputFilename);
				ThumbDibImage dib = new ThumbDibImage(fmDIB, Point.Empty, 0, new ImageFileData(inputFilename, Size.Empty));
				try
				{
					SimpleFocusImageChecker sf = new SimpleFocusImageChecker(dib, new Rectangle(0, 0, dib.Width, dib.Height), 100, 30);
				}
				finally
				{
					dib.Dispose();
				}
			}
		}
	}
}
