/*
 * Picks one location inside a rectangle of a single-channel 8- or 16-bit image, passed as a
 * pointer and marshalled to ImageData, to serve as a matching template. Candidates are first
 * ranked by the sum of pixel values in a template-sized box, computed from running column sums and
 * a sliding window that several threads share row by row, and only those at least half as strong
 * as the best are kept. Four thread-pool tasks then give each kept candidate four sums of absolute
 * differences between neighbouring pixels: vertical, horizontal, down-right and down-left. Each
 * task writes only its own field of the shared candidate objects. The chooser walks candidates
 * from strongest down and stops at the first that does not have exactly one direction below 0.6 of
 * the four-way mean; if every candidate has exactly one, it keeps the one whose lowest ratio is
 * highest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling
{
	/// <summary>
	/// Static helpers only: no fields, and all state passes through locals and the candidate
	/// objects handed between methods.
	/// </summary>
	internal class ImageMatchingTemplateArea
	{
		/// <summary>
		/// One candidate top-left corner in image coordinates, with its box sum and the four
		/// directional difference sums that the worker tasks fill in after construction.
		/// </summary>
		private class CharacteristicsData
		{
			public readonly Point Location;
			/// <summary>
			/// Sum of pixel values in the template box at Location; the only value used for ranking
			/// and for the half-of-maximum cut.
			/// </summary>
			public readonly double Characteristics;
			/// <summary>
			/// V, H, R and L stay 0 until the vertical, horizontal, down-right and down-left passes
			/// write them. Each is written by one task only, and only for locations present in the
			/// candidate map.
			/// </summary>
			public double CharacteristicsV = 0;
			public double CharacteristicsH = 0;
			public double CharacteristicsR = 0;
			public double CharacteristicsL = 0;

			public CharacteristicsData(int locationX, int locationY, double characteristics)
			{
				Location = new Point(locationX, locationY);
				Characteristics = characteristics;
			}
		}

		/// <summary>
		/// Reversed comparison, so List.Sort puts the largest box sum first; equal sums keep no
		/// guaranteed order because that sort is not stable.
		/// </summary>
		private class CharacteristicComparer : IComparer<CharacteristicsData>
		{
			public int Compare(CharacteristicsData x, CharacteristicsData y)
			{
				return (y.Characteristics.CompareTo(x.Characteristics));
			}
		}

		/// <summary>
		/// 2025/08/12 ゴースト発生区間でサーチに失敗する問題に対応
		/// 継ぎ合わせエリア外のゴーストを検知したいため、以下対応を行う
		/// 1.継ぎ合わせエリア外で、特徴量が閾値以上となる箇所の抽出
		/// 2.継ぎ合わせエリア右・左・上・下において、特徴量が閾値以上となる箇所を探索し、ゴーストがあるか判定
		/// 3.ゴースト無しの箇所に限定して、継ぎ合わせエリア外で抽出した箇所から特徴量の比較、および特徴量の比較を行う
		/// </summary>
		/// <param name="pSobel">Sobelデータ</param>
		/// <param name="overlapRect">継ぎ合わせ領域</param>
		/// <param name="templateSize">特徴量の値を求める領域のサイズ</param>
		/// <param name="characteristicsPoint">特徴量の大きい位置</param> 
		/// <returns>結果</returns>
		public static int SearchTemplateArea(IntPtr pSobel, Rectangle overlapRect, int templateSize, out Point characteristicsPoint)
		{
			// The format check comes before any pointer arithmetic, since every later pass reads
			// only Mono8 or Mono16 samples.
			ImageData sobel = Utility.MarshalPtrToImageData(pSobel);

			if (sobel.PixelFormat != JaldanixPixelFormat.Npv_Mono8 && sobel.PixelFormat != JaldanixPixelFormat.Npv_Mono16)
			{
				throw new ArgumentException();
			}

			// Point.Empty is what the caller gets when no candidate exists, for example when the
			// rectangle is no larger than the template in one dimension; the return value is 1
			// either way.
			characteristicsPoint = Point.Empty;
			List<CharacteristicsData> characteristicList = GetCharacteristics(sobel, overlapRect, templateSize);

			if (characteristicList != null && characteristicList.Count > 0)
			{
				CharacteristicsData pt = null;
				double maxMinRate = double.MinValue;

				// Candidates arrive strongest first, so the early break takes the highest-ranked
				// acceptable one.
				for (int i = 0; i < characteristicList.Count; i++)
				{
					CharacteristicsData target = characteristicList[i];
					// The candidate's four directional sums; their mean is the reference for every
					// ratio below.
					double[] characteristicsDatasSortedArray = new double[] { target.CharacteristicsH, target.CharacteristicsV, target.CharacteristicsR, target.CharacteristicsL };
					double avg = 0;
					for (int j = 0; j < characteristicsDatasSortedArray.Length; j++)
					{
						avg += characteristicsDatasSortedArray[j];
					}
					avg = avg / characteristicsDatasSortedArray.Length;

					// Example: H=100, V=100, R=100, L=20 gives a mean of 80 and ratios 1.25, 1.25,
					// 1.25 and 0.25, so one ratio is below 0.6 and minRate is 0.25.
					double minRate = double.MaxValue;
					int smallDataCount = 0;
					for (int j = 0; j < characteristicsDatasSortedArray.Length; j++)
					{
						double rate = characteristicsDatasSortedArray[j] / avg;
						if (rate < 0.6) { smallDataCount++; }
						minRate = Math.Min(minRate, rate);
					}

					// Zero, two or more weak directions accept the candidate at once. For 100,
					// 100, 20, 20 the mean is 60, both 20s give 0.33 and the count is 2. If all
					// four sums are 0, every ratio is NaN, the 0.6 test is false, the count is 0
					// and the candidate is taken.
					if (smallDataCount != 1)
					{
						pt = target;
						break;
					}

					// Only candidates with exactly one weak direction get here. Among them, the
					// one whose weakest ratio is highest is kept as the result for when the loop
					// ends without a break.
					if (minRate > maxMinRate)
					{
						maxMinRate = minRate;
						pt = target;
					}
				}
				characteristicsPoint = pt.Location;
			}

			return 1;
		}

		private static List<CharacteristicsData> GetCharacteristics(ImageData image, Rectangle rect, int templateSize)
		{
			Dictionary<Point, CharacteristicsData> characteristicsMap;

			// Clamping keeps the box inside the rectangle, so rect.Height - templateHeight and
			// rect.Width - templateWidth, the numbers of box positions used everywhere below, are
			// never negative.
			int templateWidth = Math.Min(templateSize, rect.Width);
			int templateHeight = Math.Min(templateSize, rect.Height);

			List<CharacteristicsData> characteristics;
			GetCharacteristics(image, rect, templateWidth, templateHeight, out characteristics, out characteristicsMap);
			// Returns early on an empty list because the map is left null in that case, and the
			// four passes below read it.
			if (characteristics.Count <= 0)
			{
				return characteristics;
			}

			// One slot per task, each task setting its own index. WaitAll holds the caller until
			// all four fields of every mapped candidate are written, so the list can be read
			// safely afterwards.
			MultiThreadSignal doEvents = new MultiThreadSignal(4);
			ThreadPool.QueueUserWorkItem(
				obj =>
				{
					GetCharacteristicsVertical(image, rect, templateWidth, templateHeight, characteristicsMap);
					doEvents.Set(0);
				});
			ThreadPool.QueueUserWorkItem(
				obj =>
				{
					GetCharacteristicsHorizontal(image, rect, templateWidth, templateHeight, characteristicsMap);
					doEvents.Set(1);
				});
			ThreadPool.QueueUserWorkItem(
				obj =>
				{
					GetCharacteristicsRightDown(image, rect, templateWidth, templateHeight, characteristicsMap);
					doEvents.Set(2);
				});
			ThreadPool.QueueUserWorkItem(
				obj =>
				{
					GetCharacteristicsLeftDown(image, rect, templateWidth, templateHeight, characteristicsMap);
					doEvents.Set(3);
				});
			doEvents.WaitAll();
			return characteristics;
		}

		/// <summary>
		/// Builds the candidate list, sorted strongest first and cut to sums of at least half the
		/// top one, plus a map from location to the same objects. The box sums come in two stages:
		/// column sums of templateHeight pixels per ROI position, then a window of templateWidth
		/// columns slid along each row of those sums.
		/// </summary>
		private unsafe static void GetCharacteristics(ImageData image, Rectangle rect, int templateWidth, int templateHeight, out List<CharacteristicsData> _characteristics, out Dictionary<Point, CharacteristicsData> characteristicsMap)
		{
			int imageHeight = (int)image.Height;
			int roiWidth = rect.Width;
			int roiHeight = rect.Height;
			int roiX = rect.X;
			int roiY = rect.Y;

			// Image row r is read at buffer row imageHeight - r - 1, so ROI rows count back from
			// the end of the buffer. x indexes samples directly, and for Mono16 the samples are
			// ushort.
			byte* srcPtr = (byte*)image.Scan0.ToPointer();
			int srcStride = image.Stride;

			// verticalSum[row * roiWidth + col] holds, for the ROI-relative position (col, row),
			// the sum of templateHeight pixels in that column starting at that row. Only the first
			// roiHeight - templateHeight rows are filled.
			double[] verticalSum = new double[roiWidth * roiHeight];

			if (image.PixelFormat == JaldanixPixelFormat.Npv_Mono8)
			{
				for (int y = roiY; y < roiY + roiHeight - templateHeight; y++)
				{
					for (int x = roiX; x < roiX + roiWidth; x++)
					{
						// The first ROI row is summed directly; pixels past the image end are
						// skipped and count as 0.
						if (y == roiY)
						{
							double sum = 0;

							for (int i = 0; i < templateHeight; i++)
							{
								if (imageHeight > y + i)
									sum = (srcPtr + (imageHeight - y - 1 - i) * srcStride)[x] + sum;
							}
							verticalSum[roiWidth * (y - roiY) + x - roiX] = sum;
						}
						else
						{
							// Later rows reuse the sum from the row above: the pixel in row y-1,
							// held in addValue, leaves the window, and the pixel in row
							// y+templateHeight-1, held in subValue, enters it. With templateHeight
							// 3 and column values 1, 2, 3, 4 in rows 0 to 3, row 0 gives 6 and row
							// 1 gives 6 - 1 + 4 = 9.
							double subValue;
							if (imageHeight <= (y + (templateHeight - 1)))
								subValue = 0;
							else
								subValue = (srcPtr + (imageHeight - y - 1 - (templateHeight - 1)) * srcStride)[x];

							double addValue = (srcPtr + (imageHeight - y - 1 + 1) * srcStride)[x];
							double sum = verticalSum[roiWidth * (y - roiY - 1) + x - roiX];
							verticalSum[roiWidth * (y - roiY) + x - roiX] = sum - addValue + subValue;
						}
					}
				}
			}
			else
			{
				// Same column sums as the 8-bit branch, read through ushort pointers.
				for (int y = roiY; y < roiY + roiHeight - templateHeight; y++)
				{
					for (int x = roiX; x < roiX + roiWidth; x++)
					{
						if (y == roiY)
						{
							double sum = 0;

							for (int i = 0; i < templateHeight; i++)
							{
								if (imageHeight > y + i)
									sum = ((ushort*)(srcPtr + (imageHeight - y - 1 - i) * srcStride))[x] + sum;
							}
							verticalSum[roiWidth * (y - roiY) + x - roiX] = sum;
						}
						else
						{
							double subValue;
							if (imageHeight <= (y + (templateHeight - 1)))
								subValue = 0;
							else
								subValue = (((ushort*)(srcPtr + (imageHeight - y - 1 - (templateHeight - 1)) * srcStride)))[x];

							double addValue = ((ushort*)(srcPtr + (imageHeight - y - 1 + 1) * srcStride))[x];
							double sum = verticalSum[roiWidth * (y - roiY - 1) + x - roiX];
							verticalSum[roiWidth * (y - roiY) + x - roiX] = sum - addValue + subValue;
						}
					}
				}
			}

			// Reserves one slot per box position. The list also serves as the lock object guarding
			// the shared row counter, the threshold and the list itself.
			List<CharacteristicsData> characteristics = new List<CharacteristicsData>((roiHeight - templateHeight) * (roiWidth - templateWidth));
			_characteristics = characteristics;

			characteristicsMap = null;
			double sumMax = double.MinValue;

			// At most one thread per processor and never more threads than box rows. With zero box
			// rows no thread starts, and WaitAll waits on no worker.
			int cx = Math.Min(roiHeight - templateHeight, Environment.ProcessorCount);
			int ty = 0;

			Thread[] threads = new Thread[cx];
			MultiThreadSignal doEvents = new MultiThreadSignal(threads.Length);
			for (int j = 0; j < threads.Length; j++)
			{
				threads[j] = new Thread(
					threadNumber =>
					{
						// Each thread claims the next unclaimed box row under the lock. Every row
						// is therefore processed once and every location added at most once, which
						// keeps the later Dictionary.Add from meeting a duplicate key.
						while(true)
						{
							double sum = 0;
							double sumo = 0;
							double subValue = 0, addValue = 0;

							int i;
							lock(characteristics)
							{
								i = ty;
								ty++;
							}

							if (i >= (roiHeight - templateHeight))
							{
								break;
							}

							// Slides a templateWidth window along the row of column sums, so sum
							// becomes the total of a templateWidth by templateHeight box whose
							// corner is (xx, i) within the ROI.
							for (int xx = 0; xx < (roiWidth - templateWidth); xx++)
							{
								sum = 0;

								if (xx == 0)
								{
									for (int x = 0; x < templateWidth; x++)
									{
										if (roiWidth <= (x + xx)) { break; }
										sum = verticalSum[roiWidth * (i) + xx + x] + sum;
									}
								}
								else
								{
									// Moving one column right drops column xx-1 (addValue) and
									// takes in column xx+templateWidth-1 (subValue); sumo carries
									// the previous window's total within this thread.
									if (roiWidth <= (xx + (templateWidth - 1)))
										subValue = 0;
									else
										subValue = verticalSum[roiWidth * (i) + xx + (templateWidth - 1)];

									addValue = verticalSum[roiWidth * (i) + xx - 1];

									sum = sumo - addValue + subValue;
								}

								lock (characteristics)
								{
									// The threshold is half the largest sum any thread has seen so
									// far, so it only rises. Anything it rejects is already below
									// half the final maximum, and the cut after sorting trims the
									// rest, so the kept set does not depend on thread timing.
									// Because sumMax starts at double.MinValue, the first sum is
									// always accepted.
									if (sum >= sumMax / 2)
									{
										CharacteristicsData tmp = new CharacteristicsData(xx + roiX, i + roiY, sum);
										characteristics.Add(tmp);
										if (sum > sumMax)
											sumMax = sum;
									}
								}

								sumo = sum;
							}
						}

						doEvents.Set((int)threadNumber);
					});
				threads[j].Start(j);
			}
			// Every row must be finished before sorting, because the workers add to the list until
			// they signal.
			doEvents.WaitAll();

			_characteristics = characteristics;
			if (characteristics.Count <= 0) { return; }

			characteristics.Sort(new CharacteristicComparer());

			// Example: with a top sum of 1000, entries of 500 or more go into the map. The first
			// entry below 500 is removed together with everything after it, which the descending
			// order makes correct.
			double divisionAverageValueCharacteristics = characteristics[0].Characteristics / 2;
			characteristicsMap = new Dictionary<Point, CharacteristicsData>(characteristics.Count);
			for (int i = 0; i < characteristics.Count; i++)
			{
				CharacteristicsData pt = characteristics[i];

				if (pt.Characteristics >= divisionAverageValueCharacteristics)
				{
					characteristicsMap.Add(pt.Location, pt);
				}
				else
				{
					characteristics.RemoveRange(i, characteristics.Count - i);
					break;
				}
			}
		}

		/// <summary>
		/// Sets CharacteristicsV for each mapped candidate to a sum of absolute differences between
		/// vertically adjacent pixels over its box. A sliding window first turns each cell into the
		/// sum of templateWidth cells starting there; mapped positions then add templateHeight such
		/// rows downward.
		/// </summary>
		private unsafe static void GetCharacteristicsVertical(ImageData image, Rectangle rect, int templateWidth, int templateHeight, Dictionary<Point, CharacteristicsData> characteristicsMap)
		{
			byte* srcPtr = (byte*)image.Scan0.ToPointer();
			int srcStride = image.Stride;

			double[,] verticalDiff = new double[rect.Height, rect.Width];

			if (image.PixelFormat == JaldanixPixelFormat.Npv_Mono8)
			{
				// scanP1 starts at the ROI's top-left sample, and scanP2 is one ROI row below it.
				// Moving down one ROI row subtracts the stride, because rows count back from the
				// end of the buffer.
				byte* scanP1 = srcPtr + ((ulong)(image.Height - 1) - (ulong)(rect.Top)) * (ulong)srcStride + rect.Left;
				byte* scanP2 = scanP1 - srcStride;

				double rowSum = 0;
				for (int x = 0; x < rect.Width; x++)
				{
					double diff = Math.Abs(scanP2[x] - scanP1[x]);
					verticalDiff[0, x] = diff;
					rowSum += diff;

					// Once templateWidth diffs are in the running sum, the raw diff at the
					// window's left end is replaced by the window total and then removed from the
					// sum. With templateWidth 3 and diffs 1, 2, 3, 4, cell 0 becomes 6 and cell 1
					// becomes 9; the last templateWidth-1 cells keep raw diffs.
					if (x >= (templateWidth - 1))
					{
						int leftX = x - (templateWidth - 1);
						double diffLeft = verticalDiff[0, leftX];
						verticalDiff[0, leftX] = rowSum;
						rowSum -= diffLeft;
					}
				}

				for (int y = 1; y < rect.Height; y++)
				{
					rowSum = 0;
					for (int x = 0; x < rect.Width; x++)
					{
						double diff = Math.Abs(scanP2[x] - scanP1[x]);
						verticalDiff[y, x] = diff;
						rowSum += diff;

						if (x >= (templateWidth - 1))
						{
							int leftX = x - (templateWidth - 1);
							double diffLeft = verticalDiff[y, leftX];
							verticalDiff[y, leftX] = rowSum;
							rowSum -= diffLeft;
						}
					}
					scanP1 = scanP2;
					scanP2 -= srcStride;
				}
			}
			else if (image.PixelFormat == JaldanixPixelFormat.Npv_Mono16)
			{
				ushort* scanP1 = (ushort*)(srcPtr + ((ulong)(image.Height - 1) - (ulong)(rect.Top)) * (ulong)srcStride) + rect.Left;
				ushort* scanP2 = (ushort*)((byte*)scanP1 - srcStride);

				double rowSum = 0;
				for (int x = 0; x < rect.Width; x++)
				{
					double diff = Math.Abs(scanP2[x] - scanP1[x]);
					verticalDiff[0, x] = diff;
					rowSum += diff;

					if (x >= (templateWidth - 1))
					{
						int leftX = x - (templateWidth - 1);
						double diffLeft = verticalDiff[0, leftX];
						verticalDiff[0, leftX] = rowSum;
						rowSum -= diffLeft;
					}
				}

				for (int y = 1; y < rect.Height; y++)
				{
					rowSum = 0;
					for (int x = 0; x < rect.Width; x++)
					{
						double diff = Math.Abs(scanP2[x] - scanP1[x]);

						verticalDiff[y, x] = diff;
						rowSum += diff;

						if (x >= (templateWidth - 1))
						{
							int leftX = x - (templateWidth - 1);
							double diffLeft = verticalDiff[y, leftX];
							verticalDiff[y, leftX] = rowSum;
							rowSum -= diffLeft;
						}
					}
					scanP1 = scanP2;
					scanP2 = (ushort*)((ulong)scanP2 - (ulong)srcStride);
				}
			}

			// Box corners cover rect.Height - templateHeight rows and rect.Width - templateWidth
			// columns, the same positions the candidate list can hold.
			int h = rect.Height - templateHeight;
			int w = rect.Width - templateWidth;

			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					Point point = new Point(x + rect.Left, y + rect.Top);
					CharacteristicsData characteristics;
					if (characteristicsMap.TryGetValue(point, out characteristics))
					{
						// Adding in place works because y ascends: cell [y, x] is read only by
						// rows above it, which are finished before it is overwritten.
						for (int i = 1; i < templateHeight; i++)
						{
							verticalDiff[y, x] += verticalDiff[y + i, x];
						}
						characteristics.CharacteristicsV = verticalDiff[y, x];
					}
				}
			}
		}

		/// <summary>
		/// Sets CharacteristicsH the same way, using differences between horizontally adjacent
		/// pixels. The window runs down each column over templateHeight rows, and mapped positions
		/// then add templateWidth columns to the right.
		/// </summary>
		private unsafe static void GetCharacteristicsHorizontal(ImageData image, Rectangle rect, int templateWidth, int templateHeight, Dictionary<Point, CharacteristicsData> characteristicsMap)
		{
			byte* srcPtr = (byte*)image.Scan0.ToPointer();
			int srcStride = image.Stride;

			double[,] horizontalDiff = new double[rect.Height, rect.Width];

			if (image.PixelFormat == JaldanixPixelFormat.Npv_Mono8)
			{
				byte* scanP1 = srcPtr + ((ulong)(image.Height - 1) - (ulong)(rect.Top)) * (ulong)srcStride + rect.Left;
				byte* scanP1_1 = scanP1 + 1;

				double colSum = 0;
				for (int y = 0; y < rect.Height; y++)
				{
					// Each step down one ROI row subtracts one more stride from the two column
					// pointers.
					int offset = y * srcStride;
					double diff = Math.Abs(scanP1_1[-offset] - scanP1[-offset]);
					horizontalDiff[y, 0] = diff;
					colSum += diff;

					if (y >= (templateHeight - 1))
					{
						int topY = y - (templateHeight - 1);
						double diffTop = horizontalDiff[topY, 0];
						horizontalDiff[topY, 0] = colSum;
						colSum -= diffTop;
					}
				}

				for (int x = 1; x < rect.Width; x++)
				{
					colSum = 0;
					for (int y = 0; y < rect.Height; y++)
					{
						int offset = y * srcStride;
						double diff = Math.Abs(scanP1_1[-offset] - scanP1[-offset]);
						horizontalDiff[y, x] = diff;
						colSum += diff;

						if (y >= (templateHeight - 1))
						{
							int topY = y - (templateHeight - 1);
							double diffTop = horizontalDiff[topY, x];
							horizontalDiff[topY, x] = colSum;
							colSum -= diffTop;
						}
					}
					scanP1 = scanP1_1;
					scanP1_1++;
				}
			}
			else if (image.PixelFormat == JaldanixPixelFormat.Npv_Mono16)
			{
				// Pointers stay byte pointers here, so each column is 2 bytes wide and the left
				// edge lies rect.Left * 2 bytes into the row.
				byte* scanP2_1 = srcPtr + ((ulong)(image.Height - 1) - (ulong)(rect.Top)) * (ulong)srcStride + rect.Left * 2;
				byte* scanP2_2 = scanP2_1 + 2;

				double colSum = 0;
				for (int y = 0; y < rect.Height; y++)
				{
					int offset = y * srcStride;
					double diff = Math.Abs(*(ushort*)(scanP2_2 - offset) - *(ushort*)(scanP2_1 - offset));
					horizontalDiff[y, 0] = diff;
					colSum += diff;

					if (y >= (templateHeight - 1))
					{
						int topY = y - (templateHeight - 1);
						double diffTop = horizontalDiff[topY, 0];
						horizontalDiff[topY, 0] = colSum;
						colSum -= diffTop;
					}
				}

				for (int x = 1; x < rect.Width; x++)
				{
					colSum = 0;
					for (int y = 0; y < rect.Height; y++)
					{
						int offset = y * srcStride;
						double diff = Math.Abs(*(ushort*)(scanP2_2 - offset) - *(ushort*)(scanP2_1 - offset));

						horizontalDiff[y, x] = diff;
						colSum += diff;

						if (y >= (templateHeight - 1))
						{
							int topY = y - (templateHeight - 1);
							double diffTop = horizontalDiff[topY, x];
							horizontalDiff[topY, x] = colSum;
							colSum -= diffTop;
						}
					}
					scanP2_1 = scanP2_2;
					scanP2_2 += 2;
				}
			}

			int h = rect.Height - templateHeight;
			int w = rect.Width - templateWidth;

			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					Point point = new Point(x + rect.Left, y + rect.Top);
					CharacteristicsData characteristics;
					if (characteristicsMap.TryGetValue(point, out characteristics))
					{
						// In-place adding is valid for the same reason as in the vertical pass,
						// with x ascending.
						for (int i = 1; i < templateWidth; i++)
						{
							horizontalDiff[y, x] += horizontalDiff[y, x + i];
						}
						characteristics.CharacteristicsH = horizontalDiff[y, x];
					}
				}
			}
		}

		/// <summary>
		/// Sets CharacteristicsR to sums of absolute differences between each pixel and its
		/// neighbour one row down and one column right. It uses the same row window and downward
		/// block sum as the vertical pass.
		/// </summary>
		private unsafe static void GetCharacteristicsRightDown(ImageData image, Rectangle rect, int templateWidth, int templateHeight, Dictionary<Point, CharacteristicsData> characteristicsMap)
		{
			byte* srcPtr = (byte*)image.Scan0.ToPointer();
			int srcStride = image.Stride;

			double[,] rdDiff = new double[rect.Height, rect.Width];

			if (image.PixelFormat == JaldanixPixelFormat.Npv_Mono8)
			{
				byte* scanP1 = srcPtr + ((ulong)(image.Height - 1) - (ulong)(rect.Top)) * (ulong)srcStride + rect.Left;
				byte* scanP2 = scanP1 - srcStride;

				double rowSum = 0;
				for (int x = 0; x < rect.Width - 1; x++)
				{
					double diff = Math.Abs(scanP2[x + 1] - scanP1[x]);
					rdDiff[0, x] = diff;
					rowSum += diff;

					if (x >= (templateWidth - 1))
					{
						int leftX = x - (templateWidth - 1);
						double diffLeft = rdDiff[0, leftX];
						rdDiff[0, leftX] = rowSum;
						rowSum -= diffLeft;
					}
				}

				for (int y = 1; y < rect.Height; y++)
				{
					rowSum = 0;
					// Later rows pair the lower row's pixel x with the upper row's pixel x-1. This
					// is the same down-right relation, indexed by the lower pixel.
					for (int x = 1; x < rect.Width; x++)
					{
						double diff = Math.Abs(scanP2[x] - scanP1[x - 1]);

						rdDiff[y, x] = diff;
						rowSum += diff;

						if (x >= (templateWidth - 1))
						{
							int leftX = x - (templateWidth - 1);
							double diffLeft = rdDiff[y, leftX];
							rdDiff[y, leftX] = rowSum;
							rowSum -= diffLeft;
						}
					}
					scanP1 = scanP2;
					scanP2 -= srcStride;
				}
			}
			else if (image.PixelFormat == JaldanixPixelFormat.Npv_Mono16)
			{
				ushort* scanP1 = (ushort*)(srcPtr + ((ulong)(image.Height - 1) - (ulong)(rect.Top)) * (ulong)srcStride) + rect.Left;
				ushort* scanP2 = (ushort*)((byte*)scanP1 - srcStride);

				double rowSum = 0;
				for (int x = 0; x < rect.Width - 1; x++)
				{
					double diff = Math.Abs(scanP2[x + 1] - scanP1[x]);
					rdDiff[0, x] = diff;
					rowSum += diff;

					if (x >= (templateWidth - 1))
					{
						int leftX = x - (templateWidth - 1);
						double diffLeft = rdDiff[0, leftX];
						rdDiff[0, leftX] = rowSum;
						rowSum -= diffLeft;
					}
				}

				for (int y = 1; y < rect.Height; y++)
				{
					rowSum = 0;
					for (int x = 1; x < rect.Width; x++)
					{
						double diff = Math.Abs(scanP2[x] - scanP1[x - 1]);

						rdDiff[y, x] = diff;
						rowSum += diff;

						if (x >= (templateWidth - 1))
						{
							int leftX = x - (templateWidth - 1);

							double diffLeft = rdDiff[y, leftX];
							rdDiff[y, leftX] = rowSum;
							rowSum -= diffLeft;
						}
					}
					scanP1 = scanP2;
					scanP2 = (ushort*)((byte*)scanP2 - srcStride);
				}
			}

			int h = rect.Height - templateHeight;
			int w = rect.Width - templateWidth;

			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					Point point = new Point(x + rect.Left, y + rect.Top);
					CharacteristicsData characteristics;
					if (characteristicsMap.TryGetValue(point, out characteristics))
					{
						for (int i = 1; i < templateHeight; i++)
						{
							rdDiff[y, x] += rdDiff[y + i, x];
						}
						characteristics.CharacteristicsR = rdDiff[y, x];
					}
				}
			}
		}

		/// <summary>
		/// Sets CharacteristicsL the same way with the down-left neighbour. The first row pairs the
		/// lower pixel x-1 with the upper pixel x; later rows pair the lower pixel x with the upper
		/// pixel x+1.
		/// </summary>
		private unsafe static void GetCharacteristicsLeftDown(ImageData image, Rectangle rect, int templateWidth, int templateHeight, Dictionary<Point, CharacteristicsData> characteristicsMap)
		{
			byte* srcPtr = (byte*)image.Scan0.ToPointer();
			int srcStride = image.Stride;

			double[,] ldDiff = new double[rect.Height, rect.Width];

			if (image.PixelFormat == JaldanixPixelFormat.Npv_Mono8)
			{
				byte* scanP1 = srcPtr + ((ulong)(image.Height - 1) - (ulong)(rect.Top)) * (ulong)srcStride + rect.Left;
				byte* scanP2 = scanP1 - srcStride;

				double rowSum = 0;
				for (int x = 1; x < rect.Width; x++)
				{
					double diff = Math.Abs(scanP2[x - 1] - scanP1[x]);
					ldDiff[0, x] = diff;
					rowSum += diff;

					if (x >= (templateWidth - 1))
					{
						int leftX = x - (templateWidth - 1);
						double diffLeft = ldDiff[0, leftX];
						ldDiff[0, leftX] = rowSum;
						rowSum -= diffLeft;
					}
				}

				for (int y = 1; y < rect.Height; y++)
				{
					rowSum = 0;
					for (int x = 0; x < rect.Width - 1; x++)
					{
						double diff = Math.Abs(scanP2[x] - scanP1[x + 1]);

						ldDiff[y, x] = diff;
						rowSum += diff;

						if (x >= (templateWidth - 1))
						{
							int leftX = x - (templateWidth - 1);

							double diffLeft = ldDiff[y, leftX];
							ldDiff[y, leftX] = rowSum;
							rowSum -= diffLeft;
						}
					}
					scanP1 = scanP2;
					scanP2 -= srcStride;
				}
			}
			else if (image.PixelFormat == JaldanixPixelFormat.Npv_Mono16)
			{
				ushort* scanP1 = (ushort*)(srcPtr + ((ulong)(image.Height - 1) - (ulong)(rect.Top)) * (ulong)srcStride) + rect.Left;
				ushort* scanP2 = (ushort*)((byte*)scanP1 - srcStride);

				double rowSum = 0;
				for (int x = 1; x < rect.Width; x++)
				{
					double diff = Math.Abs(scanP2[x - 1] - scanP1[x]);
					ldDiff[0, x] = diff;
					rowSum += diff;

					if (x >= (templateWidth - 1))
					{
						int leftX = x - (templateWidth - 1);
						double diffLeft = ldDiff[0, leftX];
						ldDiff[0, leftX] = rowSum;
						rowSum -= diffLeft;
					}
				}

				for (int y = 1; y < rect.Height; y++)
				{
					rowSum = 0;
					for (int x = 0; x < rect.Width - 1; x++)
					{
						double diff = Math.Abs(scanP2[x] - scanP1[x + 1]);

						ldDiff[y, x] = diff;
						rowSum += diff;

						if (x >= (templateWidth - 1))
						{
							int leftX = x - (templateWidth - 1);

							double diffLeft = ldDiff[y, leftX];
							ldDiff[y, leftX] = rowSum;
							rowSum -= diffLeft;
						}
					}
					scanP1 = scanP2;
					scanP2 = (ushort*)((byte*)scanP2 - srcStride);
				}
			}

			int h = rect.Height - templateHeight;
			int w = rect.Width - templateWidth;

			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					Point point = new Point(x + rect.Left, y + rect.Top);
					CharacteristicsData characteristics;
					if (characteristicsMap.TryGetValue(point, out characteristics))
					{
						for (int i = 1; i < templateHeight; i++)
						{
							ldDiff[y, x] += ldDiff[y + i, x];
						}
						characteristics.CharacteristicsL = ldDiff[y, x];
					}
				}
			}
		}

		/// <summary>
		/// Lets one thread wait until every numbered worker has called Set with its own index, from
		/// 0 to threadCount-1. The wait style is chosen from the apartment of the constructing
		/// thread; in this file that is also the thread calling WaitAll, and the choice relies on
		/// it.
		/// </summary>
		class MultiThreadSignal
		{
			interface IThreadSignal
			{
				void Set(int number);
				void WaitAll();
			}

			/// <summary>
			/// Waits with WaitHandle.WaitAll on one ManualResetEvent per worker; .NET does not
			/// allow that call with several handles on an STA thread, hence the other variant. The
			/// events stay set, so a Set that comes before WaitAll is not lost.
			/// </summary>
			class MTAThreadSignal : IThreadSignal
			{
				private ManualResetEvent[] doEvents;

				public MTAThreadSignal(int threadCount)
				{
					this.doEvents = new ManualResetEvent[threadCount];
					for (int i = 0; i < threadCount; i++)
					{
						this.doEvents[i] = new ManualResetEvent(false);
					}
				}

				public void Set(int number)
				{
					this.doEvents[number].Set();
				}

				public void WaitAll()
				{
					// WaitHandle.WaitAll rejects an empty array, so with zero workers the wait is
					// skipped.
					if (this.doEvents.Length > 0)
					{
						WaitHandle[] waitHandles = this.doEvents;
						WaitHandle.WaitAll(waitHandles);
					}
				}
			}

			/// <summary>
			/// Polls one flag per worker every 50 ms until all are true; it always sleeps at least
			/// once, even with zero workers.
			/// </summary>
			class STAThreadSignal : IThreadSignal
			{
				private bool[] signal;

				public STAThreadSignal(int threadCount)
				{
					this.signal = new bool[threadCount];
				}

				public void Set(int number)
				{
					this.signal[number] = true;
				}

				public void WaitAll()
				{
					bool wait = false;
					do
					{
						Thread.Sleep(50);
						wait = false;
						foreach (bool empty in this.signal)
						{
							if (!empty)
							{
								wait = true;
								break;
							}
						}
					} while (wait);
				}

			}

			private IThreadSignal signal = null;

			/// <summary>
			/// MTA threads get the event-based wait; any other apartment gets the polling one.
			/// </summary>
			public MultiThreadSignal(int threadCount)
			{
				if (Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA)
				{
					this.signal = new MTAThreadSignal(threadCount);
				}
				else
				{
					this.signal = new STAThreadSignal(threadCount);
				}
			}

			public virtual void Set(int number)
			{
				this.signal.Set(number);
			}

			public virtual void WaitAll()
			{
				this.signal.WaitAll();
			}
		}
	}
}
