/*
 * Corrects the base height (RealLowPos) of a set of tiles so that neighbouring tiles agree where
 * they overlap. Do first splits the images in parallel into an upper group, whose checker passes
 * more than sortingThreshold of their pixels, and a lower group. It then runs AdjustImages on each
 * group in turn, both against one shared list of already-corrected indices. Adjust corrects each
 * image by averaging GetShift's height differences against every corrected image it overlaps. In
 * the upper pass, an overlap that reaches back across most of the sequence closes a loop, and the
 * remaining error is spread in steps over the corrected images. heightInfoTable and countThreshold
 * are mutable state that carries across both passes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using MiraTo.Imaging;
using MiraTo.Profile;

namespace eTiling.Core.HeightAdjusting {

	/// <summary>
	/// Subclasses differ only in the checker: CreateImageChecker decides which pixels count, both
	/// when sorting whole images and when comparing heights inside an overlap.
	/// </summary>
	abstract class HeightAdjustingCore : IHeightAdjuster {

		#region インターフェースの実装

		public int ImageCount {
			get { return images.Length; }
		}

		/// <summary>
		/// Progress runs from 0 to sortingProgressWeight during sorting and from there up to 100
		/// during adjustment; a cancel leaves any corrections already made in heightInfoTable.
		/// </summary>
		public virtual void Do(IBackgroundWorker bgw) {

			var start = Environment.TickCount;

			// 分類
			var indicesUpper = new List<int>();
			var indicesLower = new List<int>();
			this.SortImages(bgw, indicesUpper, indicesLower);
			if (bgw.Canceled) {
				return;
			}


			// 高さ補正
			// 上のグループ
			var adjustedUpper = new List<int>();
			// adjustedUpper starts empty, so the first upper image becomes the unmoved anchor;
			// corrected indices are removed from indicesUpper, leaving only those the pass gave up
			// on.
			this.AdjustImages(bgw, indicesUpper, adjustedUpper, true);
			// 上でadjustedしきれなかった画像は強引に下へ落とす
			if (indicesUpper.Count > 0) {
				// Leftovers join the lower group, and the sort restores the index order that the
				// lower pass follows.
				indicesLower.AddRange(indicesUpper);
				indicesLower.Sort();
			}

			// The lower pass reuses adjustedUpper, so lower images are aligned to upper ones and
			// appended to the same list; with _isUpper false it does no loop closure. If the upper
			// group was empty, the first lower image becomes the anchor.
			if (bgw.Canceled) {
				return;
			}

			// 下のグループ
			this.AdjustImages(bgw, indicesLower, adjustedUpper, false);

			Logging.TraceLog.WriteLine("高さ補正完了 {0} ms", Environment.TickCount - start);
		}

		#endregion

		#region 子供受け

		protected MiraTo.Imaging.ThumbDibImage GetImage(int index) {
			return this.images[index];
		}

		protected HeightMapImageInfo GetHeightInfo(MiraTo.Imaging.ThumbDibImage image) {
			return this.heightInfoTable[image];
		}
		/// <summary>
		/// Implementations return a disposable checker whose CheckPoint takes coordinates in the
		/// whole image; the callers here dispose it after use.
		/// </summary>
		protected abstract IImageChecker CreateImageChecker(MiraTo.Imaging.ThumbDibImage image, Rectangle bounds);

		#endregion

		/// <summary>
		/// Share of the 0 to 100 progress range given to sorting.
		/// </summary>
		private readonly int sortingProgressWeight;
		private readonly double sortingThreshold;
		/// <summary>
		/// Fraction of the image count: an overlap between indices at least this far apart is
		/// treated as closing a loop.
		/// </summary>
		private readonly double roundThreshold;
		/// <summary>
		/// Minimum passing-pixel count GetShift needs; not readonly because AdjustImages can drop
		/// it to 0, where it stays for this instance.
		/// </summary>
		private int countThreshold;

		protected HeightAdjustingCore(
			HeightMapImageInfoTable _hmii,
			MiraTo.Imaging.ThumbDibImage[] _images,
			int _sortingProgressWeight,
			double _sortingThreshold,
			double _roundThreshold,
			int _defaultCountThreshold) {

			this.images = _images;

			foreach (var img in this.images) {
				var hmii = _hmii[img];
				this.heightInfoTable[img] = hmii;
			}
			this.sortingProgressWeight = _sortingProgressWeight;
			this.sortingThreshold = _sortingThreshold;
			this.roundThreshold = _roundThreshold;
			this.countThreshold = _defaultCountThreshold;
		}

		private ThumbDibImage[] images;
		private Dictionary<ThumbDibImage, HeightMapImageInfo> heightInfoTable = new Dictionary<ThumbDibImage, HeightMapImageInfo>();

		/// <summary>
		/// 画像の分類
		/// </summary>
		/// <param name="bgw"></param>
		/// <param name="_upperImages"></param>
		/// <param name="_lowerImages"></param>
		private void SortImages(
			IBackgroundWorker bgw,
			List<int> _upperImages,
			List<int> _lowerImages) {

			_upperImages.Clear();
			_lowerImages.Clear();

			// Each worker takes the front index under a lock on toCheck, so each image is checked
			// once.
			List<int> toCheck = new List<int>();
			for (int i = 0; i < this.images.Length; i++) {
				toCheck.Add(i);
			}

			// Every checked index goes here and into one output list under a lock on done; the
			// waiting loop compares its count with the image count.
			List<int> done = new List<int>();

			System.Windows.Forms.MethodInvoker method = () => {
				for (; ; ) {
					if (bgw.Canceled) {
						return;
					}
					int imageIndex;
					lock (toCheck) {
						if (toCheck.Count == 0) {
							Logging.TraceLog.WriteLine("スレッド終了");
							break;
						}
						imageIndex = toCheck[0];
						toCheck.RemoveAt(0);
					}

					Logging.TraceLog.WriteLine("{0}をチェック 開始", imageIndex);

					var image = this.images[imageIndex];
					using (IImageChecker checker = this.CreateImageChecker(image, new Rectangle(0, 0, image.Width, image.Height))) {
						// CheckImage passes when more than sortingThreshold of the pixels pass,
						// e.g. over 7,000 of 10,000 at 0.7.
						if (checker.CheckImage(this.sortingThreshold)) {
							Logging.TraceLog.WriteLine("{0}をチェック OK", imageIndex);
							lock (done) {
								_upperImages.Add(imageIndex);
								done.Add(imageIndex);
							}
						} else {
							Logging.TraceLog.WriteLine("{0}をチェック NG", imageIndex);
							lock (done) {
								_lowerImages.Add(imageIndex);
								done.Add(imageIndex);
							}
						}
					}
				}
			};
			// cpu分マルチスレッドで
			for (int i = 0; i < Environment.ProcessorCount; i++) {
				// One worker per processor, started as asynchronous delegate calls; no handle is
				// kept, so completion is seen only through done.
				method.BeginInvoke(null, null);
			}

			// マルチスレッドで実行している間待つ、進捗報告
			while (done.Count != this.images.Length) {
				Thread.Sleep(1000);
				if (bgw.Canceled) {
					return;
				}
				// Example: 6 of 12 done with weight 30 reports 15. On cancel the method returns
				// with the lists partly filled, and Do checks bgw.Canceled before using them.
				int progress = done.Count * this.sortingProgressWeight / this.images.Length;
				bgw.ReportProgress(progress);
			}

			// スレッドがアトランダムにindexを引っこ抜くので結果をソートして返す
			_upperImages.Sort();
			_lowerImages.Sort();
		}

		/// <summary>
		/// Works _toAdjust as a queue: corrected indices move to _adjusted, and failed ones go to
		/// the back. Indices still in _toAdjust on return were not corrected.
		/// </summary>
		private void AdjustImages(
			IBackgroundWorker bgw,
			List<int> _toAdjust,
			List<int> _adjusted,
			bool _isUpper) {

			if (_toAdjust.Count == 0) {
				return;
			}
			// With nothing to align against, the first index becomes the reference and keeps its
			// height.
			if (_adjusted.Count == 0) {
				_adjusted.Add(_toAdjust[0]);
				_toAdjust.RemoveAt(0);
			}
			if (_toAdjust.Count <= 0) {
				return;
			}

			TimeMeasurer.Start("AdjustImages");

			// Loop-closure tracking exists only in the upper pass; a null here makes Adjust treat
			// every overlap as an ordinary one.
			RoundAdjustmentData adjustData = null;
			if (_isUpper) {
				adjustData = new RoundAdjustmentData();
			}

			// Marks where the current run of failures began; seeing it at the front again means
			// every remaining index has failed once since the last success.
			int retryFirstIndex = _toAdjust[0];
			bool hasOverlapImages = false;

			while (_toAdjust.Count > 0) {
				Logging.TraceLog.WriteLine("{0}を補正", _toAdjust[0]);
				if (this.Adjust(_toAdjust[0], _adjusted, adjustData, ref hasOverlapImages)) {
					Logging.TraceLog.WriteLine("成功");
					var adjusted = _toAdjust[0];
					Logging.TraceLog.WriteLine("{0}を補正", adjusted);
					_adjusted.Add(adjusted);
					_toAdjust.RemoveAt(0);
					if (_toAdjust.Count > 0) {
						retryFirstIndex = _toAdjust[0];
						hasOverlapImages = false;
					}

					// Loop closure: GetShift(adjusted, start) gives the start image's height minus
					// that of the just-corrected image; the average over the start images is split
					// into equal steps along _adjusted. Example: an average gap of 0.6 with 4
					// entries gives 0.2, so entries 1 to 3 move by 0.2, 0.4 and 0.6, and the
					// newest one lands on the start level.
					if (adjustData != null && adjustData.IsRounded) {
						double sumShift = 0;
						foreach (var startIndex in adjustData.StartPosImages) {
							double shift;
							this.GetShift(adjusted, startIndex, true, out shift);
							sumShift += shift;
						}
						var shiftDist = sumShift / adjustData.StartPosImages.Count / (_adjusted.Count - 1);

						Logging.TraceLog.WriteLine("// ↓円周調整============");
						foreach (var startIndex in adjustData.StartPosImages) {
							Logging.TraceLog.WriteLine(string.Format("start={0}", startIndex));
						}
						Logging.TraceLog.WriteLine(string.Format("end={0}", adjusted));
						Logging.TraceLog.WriteLine(string.Format("diff={0}", sumShift / adjustData.StartPosImages.Count));
						Logging.TraceLog.WriteLine(string.Format("distribution={0}", shiftDist));


						Logging.TraceLog.WriteLine("// ↑円周調整============");
						for (int i = 1; i < _adjusted.Count; i++) {
							// 最初の画像は触らない。
							this.heightInfoTable[this.images[_adjusted[i]]].RealLowPos += shiftDist * i;
						}
						// Clearing it applies the closure at most once per pass; later images get
						// ordinary corrections only.
						adjustData = null;
					}

				} else {

					// 失敗したのでリトライキュー行き
					Logging.TraceLog.WriteLine("失敗");
					// The failed index goes to the back so the others get a turn; a later success
					// may give it a new overlap.
					_toAdjust.Add(_toAdjust[0]);
					_toAdjust.RemoveAt(0);
					// After a full round with no success, the pass gives up if nothing
					// overlapped. Otherwise countThreshold drops to 0 for the rest of the run,
					// including the lower pass, so any overlap yields a shift.
					if (retryFirstIndex == _toAdjust[0]) {
						// ループ1周した

						// 前に補正できた画像が重なりを持たないなら、スキップして
						// 以降の補正を試行する
						if (!hasOverlapImages) {
							break;
						}

						// 重なりを持っていなかったり、明るい部分が少なくて
						// どうしても補正することのできなかった画像を
						// 全て補正する
						this.countThreshold = 0;
					}
				}

				if (bgw.Canceled) {
					return;
				}
				// 進捗報告とハイトの更新
				int progress = _adjusted.Count * (100 - this.sortingProgressWeight) / this.images.Length + this.sortingProgressWeight;
				// Counts every corrected index, upper ones included during the lower pass.
				// Example: weight 50, 10 images and 4 corrected give 4 * 50 / 10 + 50 = 70.
				bgw.ReportProgress(progress);

			}
			TimeMeasurer.Stop("AdjustImages");
		}

		private bool Adjust(
			int _index,
			List<int> _adjusted,
			RoundAdjustmentData _outAdjustData,
			ref bool _outHasOverlapImages) {

			// Each GetShift gives this image's height minus the other's over the shared pixels,
			// and the mean of those shifts is subtracted from this image's RealLowPos. Returns
			// false when no overlap yields a shift.
			var overlapImages = FindOverlapImages(_index, _adjusted, this.images);
			int count = 0;
			double sum = 0;

			if (overlapImages.Length != 0) {
				_outHasOverlapImages = true;
			}

			// With one overlap, GetShift builds its two checkers in parallel; with several, the
			// overlaps are split among threads and each GetShift runs single-threaded.
			if (overlapImages.Length == 1) {
				var prev = overlapImages[0];
				double shift;
				if (this.GetShift(prev, _index, true, out shift)) {
					// Example: with 20 images and roundThreshold 0.9, image 19 overlapping image 1
					// (19 - 1 = 18 >= 18) is recorded as a loop start instead of being averaged.
					if (_outAdjustData != null &&
						_index - prev >= this.images.Length * this.roundThreshold) {

						if (_outAdjustData.StartPosImages == null) {
							_outAdjustData.StartPosImages = new List<int>();
						}
						_outAdjustData.IsRounded = true;

						_outAdjustData.StartPosImages.Add(prev);
					} else {
						sum += shift;
						count++;
					}
				}
			} else if (overlapImages.Length > 1) {
				// マルチスレッドで重なり画像を一つ一つ処理
				int threadCount = Math.Min(Environment.ProcessorCount, overlapImages.Length);
				// Splits the overlaps into contiguous chunks of floor(n / threadCount), and the
				// last chunk takes the rest: 5 overlaps on 4 threads give chunks of 1, 1, 1 and 2.
				AsyncAdjustArgs[] args = new AsyncAdjustArgs[threadCount];
				int imageIndex = 0;
				for (int i = 0; i < threadCount; i++) {
					args[i] = new AsyncAdjustArgs();
					int last;
					if (i == threadCount - 1) {
						last = overlapImages.Length - 1;
					} else {
						last = (int)((double)overlapImages.Length / threadCount) * (i + 1) - 1;
					}
					for (int j = imageIndex; j <= last; j++) {
						args[i].overlapIndices.Add(overlapImages[j]);
					}
					imageIndex = last + 1;
				}

				for (int i = 0; i < threadCount; i++) {
					// Each worker writes only to its own AsyncAdjustArgs, so no locking is needed;
					// Completed signals the merge loop.
					ThreadPool.QueueUserWorkItem(obj => {
						var arg = (AsyncAdjustArgs)obj;
						foreach (var index in arg.overlapIndices) {
							double shift;
							if (this.GetShift(index, _index, false, out shift)) {
								if (_outAdjustData != null &&
									_index - index >= this.images.Length * this.roundThreshold) {

									if (arg.StartPosImages == null) {
										arg.StartPosImages = new List<int>();
									}
									arg.IsRounded = true;

									arg.StartPosImages.Add(index);
								} else {
									arg.sum += shift;
									arg.count++;
								}
							}
						}
						arg.Completed.Set();
						return;
					}, args[i]);
				}
				// Waits for each worker in turn and merges its sums and loop starts; a worker can
				// only set IsRounded when _outAdjustData is not null.
				foreach (var arg in args) {
					arg.Completed.WaitOne();
					sum += arg.sum;
					count += arg.count;
					if (arg.IsRounded) {
						_outAdjustData.IsRounded = true;
						if (_outAdjustData.StartPosImages == null) {
							_outAdjustData.StartPosImages = new List<int>();
						}
						_outAdjustData.StartPosImages.AddRange(arg.StartPosImages);
					}
				}
			}

			// 重ねてハイトの差分を取得
			if (count > 0) {
				// Example: shifts of 0.3 and 0.5 lower this image's RealLowPos by 0.4.
				var image = this.images[_index];
				this.heightInfoTable[image].RealLowPos -= sum / count;
				return true;
			}
			else if (_outAdjustData != null && _outAdjustData.IsRounded) {
				// An image whose only usable overlaps are loop starts still counts as corrected;
				// its height is left to the loop-closure step in AdjustImages.
				return true;
			}
			return false;
		}

		// Gray16Imageを直接操作するのでunsafeを使う。
		private unsafe bool GetShift(int _prevIndex, int _nextIndex, bool multiThread, out double shift) {

			// Computes the mean height difference, next minus prev, over overlap pixels that pass
			// both checkers; returns false with NaN when fewer than countThreshold pixels qualify.
			var prevImage = this.images[_prevIndex];
			var nextImage = this.images[_nextIndex];
			var prevInfo = this.heightInfoTable[prevImage];
			var nextInfo = this.heightInfoTable[nextImage];

			var diff = new Size(
				nextImage.Offset.X - prevImage.Offset.X,
				nextImage.Offset.Y - prevImage.Offset.Y);

			var overlap = HeightAdjustingUtil.GetOverlap(prevImage, nextImage);
			
			// prev and next are the overlap's top-left corner in each image's own pixels. Example:
			// prev at (0,0) and next at (30,10) give diff (30,10), so the overlap starts at
			// (30,10) in prev and at (0,0) in next.
			Point prev = new Point(Math.Max(0, diff.Width), Math.Max(0, diff.Height));
			Point next = new Point(Math.Max(0, -diff.Width), Math.Max(0, -diff.Height));


			// 直接メモリ上をアクセスするので間違うと危険だけど結構早い
			IImageChecker prevChecker = null, nextChecker = null;
			if (multiThread) {
				var evt1 = new AutoResetEvent(false);
				ThreadPool.QueueUserWorkItem(obj => {
					// ここ時間かかる
					prevChecker = this.CreateImageChecker(prevImage, new Rectangle(prev, overlap.Size));
					evt1.Set();
				});
				var evt2 = new AutoResetEvent(false);
				ThreadPool.QueueUserWorkItem(obj => {
					// ここも。
					nextChecker = this.CreateImageChecker(nextImage, new Rectangle(next, overlap.Size));
					evt2.Set();
				});
				evt1.WaitOne();
				evt2.WaitOne();
			} else {
				// ここ時間かかる
				prevChecker = this.CreateImageChecker(prevImage, new Rectangle(prev, overlap.Size));

				// ここも。
				nextChecker = this.CreateImageChecker(nextImage, new Rectangle(next, overlap.Size));
			}
			// Height data is loaded from the file named in each image's info inside the temporary
			// folder, and it is freed in the finally block.
			IntPtr pPrev = JaldanixCommon.JaldanixLoadImageDataFromVim(
				System.IO.Path.Combine(TemporaryFolder.Path, prevInfo.FileName));
			ImageData prevData = Utility.MarshalPtrToImageData(pPrev);
			IntPtr pNext = JaldanixCommon.JaldanixLoadImageDataFromVim(
				System.IO.Path.Combine(TemporaryFolder.Path, nextInfo.FileName));
			ImageData nextData = Utility.MarshalPtrToImageData(pNext);
			try {
				ushort* pPrevScan0 = (ushort*)(byte*)prevData.Scan0;
				ushort* pNextScan0 = (ushort*)(byte*)nextData.Scan0;

				int count = 0;
				double averagePrev = 0;
				double averageNext = 0;
				for (int j = 0; j < overlap.Height; j++) {
					// Rows are stored bottom-up and Stride is in bytes, so the row is flipped and
					// halved into 16-bit units. Example: Height 100, prev.Y 10 and j 0 read stored
					// row 89.
					long rowPrev = ((long)(prevData.Height - 1) - prev.Y - j) * prevData.Stride / 2;
					long rowNext = ((long)(nextData.Height - 1) - next.Y - j) * nextData.Stride / 2;
					for (int i = 0; i < overlap.Width; i++) {
						if (prevChecker.CheckPoint(i + prev.X, j + prev.Y) && 
							nextChecker.CheckPoint(i + next.X, j + next.Y)) {

							ushort prevGray = *(ushort*)((byte*)pPrevScan0 + ((prev.X + i + rowPrev) * 2));
							var heightPrev = prevInfo.GrayToHeight(prevGray);
							averagePrev += heightPrev;

							var nextGray = *(ushort*)((byte*)pNextScan0 + ((next.X + i + rowNext) * 2));
							var heightNext = nextInfo.GrayToHeight(nextGray);
							averageNext += heightNext;
							count++;
						}
					}
				}

				// With countThreshold at 0, an overlap with no passing pixels still succeeds with
				// shift 0, because Math.Max keeps the divisor at 1.
				if (count >= countThreshold) {
					var accuracy = (double)count / (overlap.Width * overlap.Height);
					shift = (averageNext - averagePrev) / Math.Max(count, 1);
					Logging.TraceLog.WriteLine("補正実行 ({0} - {1}) count = {2} / {3} : shift = {4} accuracy = {5}", _prevIndex, _nextIndex, count,
						overlap.Size, shift, accuracy);
					return true;
				}
				shift = double.NaN;
			} finally {
				JaldanixCommon.JaldanixFreeImageData(pPrev);
				JaldanixCommon.JaldanixFreeImageData(pNext);
				prevChecker.Dispose();
				nextChecker.Dispose();
			}
			return false;
		}

		/// <summary>
		/// Returns the entries of _indicesDone, in their order, whose images overlap image _index
		/// by more than the configured ratio.
		/// </summary>
		private static int[] FindOverlapImages(
			int _index,
			List<int> _indicesDone,
			ThumbDibImage[] _images) {

			List<int> result = new List<int>();
			foreach (var i in _indicesDone) {
				if (HeightAdjustingUtil.IsOverlap(_images[_index], _images[i])) {
					result.Add(i);
				}
			}
			return result.ToArray();

		}

		class AsyncAdjustArgs {
			public double sum = 0;
			public int count = 0;
			public List<int> StartPosImages;
			public bool IsRounded;
			public List<int> overlapIndices = new List<int>();
			public ManualResetEvent Completed = new ManualResetEvent(false);
		}

		private class RoundAdjustmentData {
			public bool IsRounded;
			public List<int> StartPosImages;
		}
	}

	static class HeightAdjustingUtil {
			
		public static bool IsOverlap(ThumbDibImage _image1, ThumbDibImage _image2) {
			var overlap = GetOverlap(_image1, _image2);
			var area = Math.Min(
				_image1.Width * _image1.Height,
				_image2.Width * _image2.Height);

			// Two images overlap when the intersection area exceeds overlapRatio of the smaller
			// image's area. Example: 100x100 and 200x50 images at 0.05 need more than 500 shared
			// pixels; disjoint rectangles intersect as empty, which gives 0.
			return overlap.Size.Width * overlap.Size.Height > (int)(area * HeightAdjustingUtil.overlapRatio);
		}

		public static Rectangle GetOverlap(ThumbDibImage _image1, ThumbDibImage _image2) {
			var rect1 = new Rectangle(_image1.Offset, _image1.Size);
			var rect2 = new Rectangle(_image2.Offset, _image2.Size);

			return Rectangle.Intersect(rect1, rect2);
		}

		private static readonly double overlapRatio;
		/// <summary>
		/// Reads the ratio once per process from ProfileExport.ini in the app data folder, with
		/// 0.05 passed as the fallback.
		/// </summary>
		static HeightAdjustingUtil() {
			overlapRatio = 0.05;
			Ini ini = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileExport.ini"));
			overlapRatio = ini.GetValue("Export", "OverlapAreaThreshold", 0.05);
		}
	}
}
