/*
 * NUnit tests that run ShiftDetector on numbered bitmap series. Test1 resets a CSV log and then
 * compares frames 1 to 30 against frame 0 through TestShiftDetector, which appends one log row per
 * pair and saves a composite JPEG. Test2 and Test3 build one detector from frame 0, detect frames
 * 1 and 2 in turn, and check SearchBounds after each call. The CSV file in the startup folder and
 * the process current directory are shared state: TestShiftDetector changes the directory and
 * resets it to Application.StartupPath, so later relative paths resolve from there.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;

using MiraTo.Imaging;

namespace eTiling.XD.Test
{
	/// <summary>
	/// ShiftDetectorTest の概要の説明です。
	/// </summary>
	[TestFixture]
	public class ShiftDetectorTest
	{
		/// <summary>
		/// テスト
		/// </summary>
		[Test]
		public void Test1()
		{
			Console.WriteLine(Environment.CurrentDirectory);
			
			string logFileName = string.Format("{0}\\ShiftDetector.csv", Application.StartupPath);
			// Not appending truncates the log, so each Test1 run starts with only this header and
			// TestShiftDetector appends the data rows.
			StreamWriter sw = new StreamWriter(logFileName);
			try {
				sw.WriteLine("dir,live,base,time,width,height,dif,isMatch");
			} finally {
				sw.Close();
			}
			// A frame that is missing is skipped with a console message rather than failing the
			// test.
			TestImagesShift("右1", 30);
		}

		/// <summary>
		/// テスト
		/// </summary>
		[Test]
		public void Test2()
		{
			string firstFile  = GetFileName("右1", 0);
			string secondFile = GetFileName("右1", 1);
			string thirdFile  = GetFileName("右1", 2);
			
			FileMapDIB fmd1 = new FileMapDIB(firstFile);
			// The DibHeader pointer of each image feeds both ShiftDetector and
			// JaldanixFindDIBBits; the FileMapDIB objects are disposed only after the detector's
			// using block has ended.
			ThumbDibImage firstDib = new ThumbDibImage(fmd1, new Point(0,0), 0, new ImageFileData(firstFile, Size.Empty));
			IntPtr firstPtr = firstDib.DibHeader;
			
			FileMapDIB fmd2 = new FileMapDIB(secondFile);
			ThumbDibImage secondDib = new ThumbDibImage(fmd2, new Point(0,0), 0, new ImageFileData(secondFile, Size.Empty));
			IntPtr secondPtr = secondDib.DibHeader;

			FileMapDIB fmd3 = new FileMapDIB(thirdFile);
			ThumbDibImage thirdDib = new ThumbDibImage(fmd3, new Point(0,0), 0, new ImageFileData(thirdFile, Size.Empty));
			IntPtr thirdPtr = thirdDib.DibHeader;

			try {
				// The first frame is the base, and each Detect call compares a new frame against
				// it.
				using (ShiftDetector sd = new ShiftDetector(firstPtr, JaldanixCommon.JaldanixFindDIBBits(firstPtr))) {
					ShiftResult result1 = sd.Detect(secondPtr, JaldanixCommon.JaldanixFindDIBBits(secondPtr));
					Assert.IsNotNull(result1);
					Console.WriteLine(result1.ShiftSize);
					Console.WriteLine(sd.SearchBounds);
					
					// A negative shift moves the left edge right by its size, and a positive one
					// leaves it at 0. For example, a shift width of 20 expects Left 0 and Width
					// 1004, while -20 expects Left 20 and Width 1044.
					Assert.AreEqual(Math.Max(-result1.ShiftSize.Width, 0), sd.SearchBounds.Left);
					Assert.AreEqual(Math.Max(-result1.ShiftSize.Height, 0), sd.SearchBounds.Top);
					Assert.AreEqual(1024 - result1.ShiftSize.Width, sd.SearchBounds.Width);
					Assert.AreEqual(768 - result1.ShiftSize.Height, sd.SearchBounds.Height);
					
					// The same detector is reused, so these checks require SearchBounds to follow
					// the latest Detect call.
					ShiftResult result2 = sd.Detect(thirdPtr, JaldanixCommon.JaldanixFindDIBBits(thirdPtr));
					Assert.IsNotNull(result2);
					Console.WriteLine(result2.ShiftSize);
					Console.WriteLine(sd.SearchBounds);

					Assert.AreEqual(Math.Max(-result2.ShiftSize.Width, 0), sd.SearchBounds.Left);
					Assert.AreEqual(Math.Max(-result2.ShiftSize.Height, 0), sd.SearchBounds.Top);
					Assert.AreEqual(1024 - result2.ShiftSize.Width, sd.SearchBounds.Width);
					Assert.AreEqual(768 - result2.ShiftSize.Height, sd.SearchBounds.Height);
				}
			} finally {
				
				fmd1.Dispose();
				fmd2.Dispose();
				fmd3.Dispose();
			}
		}

		/// <summary>
		/// テスト
		/// </summary>
		[Test]
		public void Test3()
		{
			// This repeats Test2 on a different series folder.
			string firstFile  = GetFileName("左1", 0);
			string secondFile = GetFileName("左1", 1);
			string thirdFile  = GetFileName("左1", 2);
			
			FileMapDIB fmd1 = new FileMapDIB(firstFile);
			ThumbDibImage firstDib = new ThumbDibImage(fmd1, new Point(0,0), 0, new ImageFileData(firstFile, Size.Empty));
			IntPtr firstPtr = firstDib.DibHeader;
			
			FileMapDIB fmd2 = new FileMapDIB(secondFile);
			ThumbDibImage secondDib = new ThumbDibImage(fmd2, new Point(0,0), 0, new ImageFileData(secondFile, Size.Empty));
			IntPtr secondPtr = secondDib.DibHeader;

			FileMapDIB fmd3 = new FileMapDIB(thirdFile);
			ThumbDibImage thirdDib = new ThumbDibImage(fmd3, new Point(0,0), 0, new ImageFileData(thirdFile, Size.Empty));
			IntPtr thirdPtr = thirdDib.DibHeader;

			try {
				using (ShiftDetector sd = new ShiftDetector(firstPtr, JaldanixCommon.JaldanixFindDIBBits(firstPtr))) {
					ShiftResult result1 = sd.Detect(secondPtr, JaldanixCommon.JaldanixFindDIBBits(secondPtr));
					Assert.IsNotNull(result1);
					Console.WriteLine(result1.ShiftSize);
					Console.WriteLine(sd.SearchBounds);
					
					Assert.AreEqual(Math.Max(-result1.ShiftSize.Width, 0), sd.SearchBounds.Left);
					Assert.AreEqual(Math.Max(-result1.ShiftSize.Height, 0), sd.SearchBounds.Top);
					Assert.AreEqual(1024 - result1.ShiftSize.Width, sd.SearchBounds.Width);
					Assert.AreEqual(768 - result1.ShiftSize.Height, sd.SearchBounds.Height);
					
					ShiftResult result2 = sd.Detect(thirdPtr, JaldanixCommon.JaldanixFindDIBBits(thirdPtr));
					Assert.IsNotNull(result2);
					Console.WriteLine(result2.ShiftSize);
					Console.WriteLine(sd.SearchBounds);

					Assert.AreEqual(Math.Max(-result2.ShiftSize.Width, 0), sd.SearchBounds.Left);
					Assert.AreEqual(Math.Max(-result2.ShiftSize.Height, 0), sd.SearchBounds.Top);
					Assert.AreEqual(1024 - result2.ShiftSize.Width, sd.SearchBounds.Width);
					Assert.AreEqual(768 - result2.ShiftSize.Height, sd.SearchBounds.Height);
				}
			} finally {
				
				fmd1.Dispose();
				fmd2.Dispose();
				fmd3.Dispose();
			}
		}

		private void TestImagesShift(string _parent, int _max)
		{
			// The loop is inclusive of _max, and a _max below 1 runs nothing.
			for (int index = 1; index <= _max; index++) {
				TestShiftDetector(GetFileName(_parent, index), GetFileName(_parent, 0));
			}
		}

		private string GetFileName(string _parent, int _number)
		{
			// D5 pads to five digits, so frame 7 gives 00007.bmp; the path is relative to the
			// current directory at call time.
			return string.Format("..\\..\\..\\..\\ドキュメント\\0905_XDタイリング\\テストデータ\\再撮影版\\{0}\\{1:D5}.bmp", _parent, _number);
		}

		/// <summary>
		/// Returns null when either file is missing; otherwise it returns the detection result
		/// after writing the log row and the composite image.
		/// </summary>
		private ShiftResult TestShiftDetector(string _liveFile, string _baseFile)
		{
			if (!(File.Exists(_liveFile) && File.Exists(_baseFile))) {
				Console.WriteLine("TestShiftDetector : File not found");
				return null;
			}

			FileMapDIB liveFmdib = new FileMapDIB(_liveFile);
			ThumbDibImage liveTdib = new ThumbDibImage(liveFmdib, new Point(0,0), 0, new ImageFileData(_liveFile, Size.Empty));
			
			FileMapDIB baseFmdib = new FileMapDIB(_baseFile);
			ThumbDibImage baseTdib = new ThumbDibImage(baseFmdib, new Point(0,0), 0, new ImageFileData(_baseFile, Size.Empty));

			IntPtr livePtr = liveTdib.DibHeader;
			IntPtr basePtr = baseTdib.DibHeader;

			try {
				FileInfo liveFile = new FileInfo(_liveFile);

				// For live 00003 and base 00000 this gives a folder 00003-00000 beside the live
				// file. Making it current directs relative writes there.
				string newCurrentDirectory = string.Format("{0}\\{1}-{2}", liveFile.DirectoryName, Path.GetFileNameWithoutExtension(_liveFile), Path.GetFileNameWithoutExtension(_baseFile));
				Directory.CreateDirectory(newCurrentDirectory);
				Environment.CurrentDirectory = newCurrentDirectory;
				
				// The elapsed ticks cover only constructing the detector and one Detect call.
				int t1 = Environment.TickCount;
				
				ShiftDetector sd = new ShiftDetector(basePtr, JaldanixCommon.JaldanixFindDIBBits(basePtr));
				ShiftResult result1 = sd.Detect(livePtr, JaldanixCommon.JaldanixFindDIBBits(livePtr));

				string logFileName = string.Format("{0}\\ShiftDetector.csv", Application.StartupPath);
					
				// Rows are appended after the header that Test1 wrote.
				StreamWriter sw = new StreamWriter(logFileName, true, System.Text.Encoding.GetEncoding("Shift_JIS"));
				try {
					sw.WriteLine("{0},{1},{2},{3},{4},{5},{6},{7}",
					             liveFile.Directory.Name,
					             Path.GetFileName(_liveFile),
					             Path.GetFileName(_baseFile),
					             Environment.TickCount - t1,
					             result1.ShiftSize.Width,
					             result1.ShiftSize.Height,
					             result1.BrightnessDif,
					             result1.IsMatch);
				} finally {
					sw.Close();
				}
				
				int width = 0;
				int height = 0;
				int bits = 0;
				int widthBytes = 0;
				// The width, height and row stride read here size the canvas and the Bitmap views
				// below, which treat the pixel data as 24 bits per pixel.
				MiraTo.Imaging.JaldanixCommon.JaldanixGetDIBProperty(livePtr, ref width, ref height, ref bits, ref widthBytes);
				// The canvas grows by the absolute shift on each axis; for example, width 100 with
				// shift -20 gives 120.
				Size resultSize = new Size(width + Math.Abs(result1.ShiftSize.Width), height + Math.Abs(result1.ShiftSize.Height));
				
				Bitmap bmp = new Bitmap(resultSize.Width, resultSize.Height);
				try {
					using (Graphics g = Graphics.FromImage(bmp)) {
						IntPtr liveBitsPtr = MiraTo.Imaging.JaldanixCommon.JaldanixFindDIBBits(basePtr);
						using (Bitmap liveBmp = new Bitmap(width, height, widthBytes, System.Drawing.Imaging.PixelFormat.Format24bppRgb, liveBitsPtr)) {
							// Rotate180FlipX is equivalent to a vertical flip.
							liveBmp.RotateFlip(RotateFlipType.Rotate180FlipX);
							// Across the two draws, exactly one image is offset by the shift size
							// on each axis. With a shift width of 15 this one sits at x 0 and the
							// next at x 15.
							g.DrawImage(liveBmp, Math.Max(-result1.ShiftSize.Width, 0), Math.Max(-result1.ShiftSize.Height, 0));
						} 
						
						IntPtr baseBitsPtr = MiraTo.Imaging.JaldanixCommon.JaldanixFindDIBBits(livePtr);
						using (Bitmap baseBmp = new Bitmap(width, height, widthBytes, System.Drawing.Imaging.PixelFormat.Format24bppRgb, baseBitsPtr)) {
							baseBmp.RotateFlip(RotateFlipType.Rotate180FlipX);
							g.DrawImage(baseBmp, Math.Max(result1.ShiftSize.Width, 0), Math.Max(result1.ShiftSize.Height, 0));
						}
						
						g.Flush();
						
						Color penColor;
						// The border colour shows at a glance whether the pair was judged a match.
						if (result1.IsMatch) {
							penColor = Color.Blue;
						} else {
							penColor = Color.Red;
						}
						
						using (Pen pen = new Pen(penColor, 5)) {
							// The border outlines the image drawn at the positive-shift position.
							g.DrawRectangle(pen, Math.Max(result1.ShiftSize.Width, 0), Math.Max(result1.ShiftSize.Height, 0), width, height);
						}
					}
					
					// The leading parent path puts the JPEG in the live file's folder, next to the
					// per-pair folder, with IsMatch and Match in its name.
					string outputFileName = string.Format("..\\shift_{0}-{1}({2} {3}).jpg", Path.GetFileNameWithoutExtension(_liveFile), Path.GetFileNameWithoutExtension(_baseFile), result1.IsMatch, result1.Match);
					bmp.Save(outputFileName, System.Drawing.Imaging.ImageFormat.Jpeg);
				} finally {
					bmp.Dispose();
				}
				
				return result1;

			} finally {
				
				// These run even when detection or drawing throws, so the mapped files are
				// released and the current directory is restored for the next pair.
				liveFmdib.Dispose();
				baseFmdib.Dispose();
				
				Environment.CurrentDirectory = Application.StartupPath;
			}
		}
	}
}
