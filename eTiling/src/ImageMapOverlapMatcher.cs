/*
 * Places a set of tile images relative to one another by template matching on their overlaps,
 * changing each image's Offset in place and, when thumbnails are given, the thumbnail Offset
 * scaled by resizeScale. DoMatch runs rounds. Each round scores every overlapping pair by counting
 * thresholded Sobel edge pixels, accepts the richest pair whose correlation passes the threshold,
 * and then keeps attaching the floating image whose overlap with a fixed image has the most
 * features, optionally refining it against other fixed neighbours. Images no pair could place are
 * moved by the displacement of the placed neighbour they overlap most and are retried in the next
 * round. The previous/recent work buffers and matchingPare carry each pair into the matcher and
 * are overwritten for every pair.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MiraTo;
using MiraTo.Imaging;
using MiraTo.Profile;

namespace eTiling
{
    /// <summary>
    /// すべての合成ショット同士の位置関係を求めるクラスです。
    /// </summary>
    /// <remarks>
    /// 処理全体は
    ///   (1)1ペアだけ重ね合わせ位置を求めて
    ///   (2)その1ペアと重なる像が最も大きい画像を1ペア目と合わせ、
    ///   (3)以降、(2)を繰り返す
    /// というふうになっています。
    /// </remarks>
    internal class ImageMapOverlapMatcher : IDisposable
    {
        # region クラス用定数
        /// <summary>特徴量を計算する際の閾値(8bit画像の場合)。</summary>
        private const int CharacteristicThreshold8bit = 64;
        /// <summary>特徴量を計算する際の閾値(16bit画像の場合)。</summary>
        private const int CharacteristicThreshold16bit = 16384;
        # endregion

        # region クラス変数
        /// <summary>マッチング対象の画像配列。</summary>
        private readonly ThumbDibImage[] images;
        /// <summary>各マッチング対象の画像に対するサムネイルの配列。</summary>
        private readonly ThumbDibImage[] thumbnails;
        /// <summary>ソーベルフィルタ適用の結果Dibが失効する枚数。</summary>
        private readonly int sobelInvalidSize;
        /// <summary>ソーベルフィルタ適用の結果Dibの有効範囲。</summary>
        private readonly Rectangle sobelValidRect = Rectangle.Empty;
        /// <summary>Overlapマッチングで許可されている相関値の下限。</summary>
        private readonly double overlapMatchingCorrelationThreshold;
        /// <summary>微調整マッチングで、使用できる相関値の下限。</summary>
        private readonly double fineTuningCorrelationThreshold;
        /// <summary>微調整検索時の探索幅。</summary>
        private readonly int fineTuningFrameWidth;
        /// <summary>マッチング対象エリアのサイズ。</summary>
        private readonly int templateSize;
        /// <summary>マッチング検索範囲のサイズ。</summary>
        private readonly int searchWidth;
        /// <summary>マッチング対象画像に対するサムネイルの縦横比率。</summary>
        private readonly double resizeScale;
        /// <summary>画像マッチング用の特徴量を計算するエリアの大きさ。</summary>
        private readonly int quality;

        /// <summary>マッチングペアプロパティ。</summary>
        private readonly MatchingPare matchingPare;

        /// <summary>マッチング過程を表示する画像パネル。</summary>
        private readonly MultiImagePanel imagePanel;
        /// <summary>マッチング過程を表示するサムネイルパネル。</summary>
        private readonly MultiImagePanel thubnailPanel;

        /// <summary>
        /// overlap前(previous)のサムネイル作業用画像データ。
        /// </summary>
        /// <remarks>
        /// 外部から渡された場合は、ここにCopyImageDataするだけでよいので、
        /// 毎回Allocする必要はない。そのため、allocPrevious == false の場合、
        /// Dispose では解放しない。
        /// </remarks>
        private FlexibleResizeImageData previous;
        /// <summary>
        /// overlap前(previous)のサムネイル作業用画像データの内部データを解放するかどうか。
        /// </summary>
        private bool allocPrevious;
        /// <summary>
        /// overlap後(recent)のサムネイル作業用画像データ。
        /// </summary>
        /// <remarks>
        /// 外部から渡された場合は、ここにCopyImageDataするだけでよいので、
        /// 毎回Allocする必要はない。そのため、allocRecent == false の場合、
        /// Dispose では解放しない。
        /// </remarks>
        private FlexibleResizeImageData recent;
        /// <summary>
        /// overlap後(recent)のサムネイル作業用画像データの内部データを解放するかどうか。
        /// </summary>
        private bool allocRecent;
        /// <summary>
        /// overlap後(recent)のサムネイル作業用画像データ用のDib。
        /// </summary>
        private IntPtr recentDib;
        # endregion

        # region コンストラクタ・Dispose
        /// <summary>新しいインスタンスを初期化します。</summary>
        /// <remarks>このコンストラクタでは内部で
        /// previous と recent に new したものが作られるので、
        /// Disposeで確実に Dispose を呼ぶ必要がある。</remarks>
        /// <param name="_images">マッチング対象の画像配列です。</param>
        /// <param name="_matchingPare">マッチングペアプロパティです。</param>
        public ImageMapOverlapMatcher(ThumbDibImage[] _images, MatchingPare _matchingPare)
            : this(_images, null, null, null, double.NaN, _matchingPare, null, null)
        {
            var pixelFormat = _images[0].PixelFormat;
            // This constructor chains with no thumbnails, panels or scale, then allocates its own
            // work buffers; the alloc flags make Dispose free them, so instances built this way
            // must be disposed. The array must not be empty, because the line above reads
            // _images[0].
            previous = new FlexibleResizeDib();
            allocPrevious = true;
            recent = new FlexibleResizeDib();
            allocRecent = true;
        }

        /// <summary>新しいインスタンスを初期化します。</summary>
        /// <param name="_images">マッチング対象の画像配列です。</param>
        /// <param name="_thumbnails">画像配列に対応するサムネイルの配列です。</param>
        /// <param name="_previousImage">マッチング処理に使用する、ワーク用の第1画像用FlexibleResizeDibです。</param>
        /// <param name="_recentImage">マッチング処理に使用する、ワーク用の第2画像用FlexibleResizeDibです。</param>
        /// <param name="_resizeScale">サムネイルの倍率です。</param>
        /// <param name="_matchingPare">マッチングペアプロパティです。</param>
        /// <param name="_imagePanel">マッチング過程を表示するために使用する画像パネルです。</param>
        /// <param name="_thubnailPanel">マッチング過程を表示するために使用するサムネイルパネルです。</param>
        public ImageMapOverlapMatcher(ThumbDibImage[] _images, ThumbDibImage[] _thumbnails,
            FlexibleResizeDib _previousImage, FlexibleResizeDib _recentImage,
            double _resizeScale, MatchingPare _matchingPare, MultiImagePanel _imagePanel, MultiImagePanel _thubnailPanel)
        {
            // Matching thresholds come from ProfileCommon.ini in the application data folder;
            // LoadSetting falls back to the default given here when a key is missing or cannot be
            // parsed, e.g. 0.7 for the correlation threshold.
            Ini profile = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileCommon.ini"));

            // Load Parameter
            overlapMatchingCorrelationThreshold = LoadSetting(profile, "Matching", "CorrelationThreshold", 0.7);
            fineTuningCorrelationThreshold = LoadSetting(profile, "Matching", "FineTuningCorrThreshold", 0.6);
            // The frame width is read as a double and truncated by the cast: a stored 2.9 gives 2,
            // and the default gives 1.
            fineTuningFrameWidth = (int)LoadSetting(profile, "Matching", "FineTuningFrameWidth", 1.0);

            // Template size, search width and quality are taken from the MatchingPare settings,
            // not the profile, so they are fixed at whatever that object holds when this instance
            // is built.
            searchWidth = _matchingPare.SearchWidth;
            templateSize = _matchingPare.TemplateSize;
            quality = _matchingPare.Quality;

            // sobelValidRect is the whole frame minus a border of sobelInvalidSize on every side,
            // the area the Sobel result is counted in. It is sized from the first image, so every
            // image is taken to share that size; with a border of n, a 1000×800 image gives (n, n,
            // 1000−2n, 800−2n). With no images it stays empty, and every Intersect with it is then
            // empty too.
            if (_images.Length > 0)
            {
                sobelInvalidSize = JaldanixProcessing.JaldanixGetFilteringSobleInvalidSize();
                sobelValidRect = new Rectangle(sobelInvalidSize, sobelInvalidSize,
                    _images[0].Width - sobelInvalidSize * 2, _images[0].Height - sobelInvalidSize * 2);
            }
            else
            {
                sobelValidRect = Rectangle.Empty;
            }

            // Buffers passed in belong to the caller, so the alloc flags are cleared and Dispose
            // leaves them alone. thumbnails, the panels and resizeScale may be null or NaN; every
            // use of them first checks thumbnails or the panel for null.
            images = _images;
            thumbnails = _thumbnails;
            previous = _previousImage;
            allocPrevious = false;
            recent = _recentImage;
            allocRecent = false;
            resizeScale = _resizeScale;
            matchingPare = _matchingPare;
            imagePanel = _imagePanel;
            thubnailPanel = _thubnailPanel;
            recentDib = IntPtr.Zero;
        }

        /// <summary>管理リソースを解放する。</summary>
        public void Dispose()
        {
            // Only buffers this object allocated are disposed, and the fields are set to null so
            // that a second Dispose call does nothing.
            if (allocPrevious)
            {
                if (previous != null)
                {
                    previous.Dispose();
                    previous = null;
                }
            }

            if (allocRecent)
            {
                if (recent != null)
                {
                    recent.Dispose();
                    recent = null;
                }
            }
        }
        #endregion

        # region Execute
        /// <summary>マッチングを実行する。</summary>
        /// <param name="bgw">プログレス用のBackgroundWorker</param>
        /// <returns>すべての処理を完了した場合はtrue、キャンセルされた場合はfalse。</returns>
        public bool DoMatch(BackgroundWorkerET bgw)
        {
            // Each pass of the loop below is one round. DoOverlapImageMatching removes the images
            // it places from floatingImages and adds them to a fresh fixedImages list. Images it
            // could only carry along with a neighbour stay in floatingImages and are matched among
            // themselves in the next round, starting from their shifted positions.
            bgw.ReportProgress(0);

            List<int> floatingImages = new List<int>(images.Length);  //まだ位置が確定していない画像。
            // DoOverlapImageMatching では、引数の値を変更するため、引数の値はコレクションにして渡す。
            for (int i = 0; i < images.Length; i++) floatingImages.Add(i);

            // The loop stops when every image is placed or when a round places none. For example,
            // a single leftover image has no partner, so SearchBasePare finds nothing, fixedImages
            // stays empty and the break ends the loop.
            while (floatingImages.Count > 0)
            {
                // A cancel seen inside a round makes that round return early; this check turns it
                // into a false result.
                if (bgw.Canceled) return false;
                List<int> fixedImages = new List<int>(images.Length);  //位置が確定している画像
                DoOverlapImageMatching(bgw, floatingImages, fixedImages, true);
                if (fixedImages.Count <= 0) break;
            }

            bgw.ReportProgress(100);  // completed all matching processes...
            // Returns false if cancellation arrived during the last round, even though 100 has
            // just been reported as progress.
            return !bgw.Canceled; //キャンセル確認
        }

        /// <summary>重なり合う画像同士を整合する。</summary>
        /// <param name="bgw">プログレスバーをサポートしているBackgroundWorker</param>
        /// <param name="floatingImages">マッチングを行う画像リストへのインデクス。</param>
        /// <param name="fixedImages">マッチングを行った画像リストへのインデクス。</param>
        /// <param name="doFineTuning">微調整マッチングを行うか否か</param>
        private void DoOverlapImageMatching(BackgroundWorkerET bgw, List<int> floatingImages, List<int> fixedImages, bool doFineTuning)
        {
            // 対象となる画像がない場合は何もしない。
            if (floatingImages.Count < 1) return;

            // 各画像のoverlap情報を作る。
            var matchingImageDatas = CreateMatchingImageData(bgw, floatingImages.ToArray());

            // CreateMatchingImageData stops early on cancel and leaves a partial dictionary, so
            // nothing more is done with it once cancellation is seen.
            if (bgw.Canceled) // 中断要求があったら中止
            {
                return;
            }

            // Two views of the same state are kept: these lists hold MatchingImageData records,
            // while floatingImages and fixedImages hold the indexes the caller sees. Both views
            // are updated together whenever an image becomes fixed.
            List<MatchingImageData> floatingImageDatas = new List<MatchingImageData>();
            List<MatchingImageData> fixedImageDatas = new List<MatchingImageData>();

            foreach (MatchingImageData data in matchingImageDatas.Values)
            {
                floatingImageDatas.Add(data);
            }

            // 隣接する画像の位置合わせ。
            {
                // SearchBasePare stores a result on every pair it tries and returns only a pair
                // that passed the correlation threshold; null means no overlapping pair could be
                // matched in this round.
                ImageMapMatchingResult basePareMatchingResult
                    = SearchBasePare(bgw, matchingImageDatas, floatingImageDatas.ToArray(), templateSize, quality);

                // マッチングペアを見つけられなかった場合は何もしない。
                if (basePareMatchingResult == null) return;
                int baseImage = basePareMatchingResult.BaseImage;
                // The result's Offset is applied only to the pair image; the base image keeps its
                // position and anchors the whole round.
                int overlapImage = basePareMatchingResult.PareImage;

                // マッチングの中心位置への移動
                ShiftImage(overlapImage, basePareMatchingResult.Offset);
                // UpdateControl works on the panels, so it runs through bgw.Invoke; baseImage and
                // overlapImage are locals, so the delegate sees this pair's indexes.
                bgw.Invoke(new MethodInvoker(() => UpdateControl(baseImage, overlapImage)));
                // Base及びペアの Overlap情報の削除。
                matchingImageDatas[baseImage].RemoveOverlapData(overlapImage);
                matchingImageDatas[overlapImage].RemoveOverlapData(baseImage);

                // 入れ替え
                floatingImageDatas.Remove(matchingImageDatas[baseImage]);
                floatingImageDatas.Remove(matchingImageDatas[overlapImage]);
                fixedImageDatas.Add(matchingImageDatas[baseImage]);
                fixedImageDatas.Add(matchingImageDatas[overlapImage]);

                // 整合済みに移動させる
                floatingImages.Remove(baseImage);
                floatingImages.Remove(overlapImage);
                fixedImages.Add(baseImage);
                fixedImages.Add(overlapImage);
            }

            // 進捗レポート
            bgw.ReportProgress((int)((double)(images.Length - floatingImages.Count) / images.Length * 100));

            // Each successful pass attaches one floating image to the fixed set. A failed pair
            // keeps its MatchingResult, so SearchMaxCharacteristicsData skips it next time and a
            // different pair is tried, possibly for the same floating image. The loop ends when
            // all images are fixed or no untried pair from a fixed image is left.
            while (floatingImageDatas.Count > 0)
            {
                if (bgw.Canceled)
                {
                    return;
                }

                // 1. 整合済み画像から、特徴量が最大になるoverlap情報を選択する。
                OverlapData fixedOverlapData = SearchMaxCharacteristicsData(fixedImageDatas.ToArray());
                // null means every remaining pair from a fixed image has been tried; the floating
                // images left over are handled by the carry-along loop below.
                if (fixedOverlapData == null) break;

                // 2. 当該画像へは、現在存在する場所から位置を決定する。
                OverlapData floatOverlapData = matchingImageDatas[fixedOverlapData.OverlapImage].GetOverlapDataByImage(fixedOverlapData.BaseImage);

                // The image with more edge features in the overlap supplies the template, and on a
                // tie the fixed image is used. On fixedOverlapData, Characteristics is the fixed
                // image's count and OverlapImagesCharacteristics the floating image's count for
                // the same overlap.
                bool isFixedImageBase = fixedOverlapData.Characteristics >= fixedOverlapData.OverlapImagesCharacteristics;

                // Before matching, the floating image is moved by the same displacement its fixed
                // partner has had since the round began, so the search starts near the final
                // position. E.g. a partner recorded at (1000, 0) and now at (1012, −3) shifts the
                // floating image by (12, −3).
                Point orgOffset = matchingImageDatas[fixedOverlapData.BaseImage].OrgOffset;
                Point currentOffset = new Point(images[fixedOverlapData.BaseImage].Offset.X - orgOffset.X, images[fixedOverlapData.BaseImage].Offset.Y - orgOffset.Y);

                ShiftImage(floatOverlapData.BaseImage, currentOffset);

                // data is the record seen from the richer image, so its BaseImage gives the Sobel
                // template and its OverlapRect is already in that image's own coordinates.
                OverlapData data = isFixedImageBase ? fixedOverlapData : floatOverlapData;
                IntPtr pBaseSobelDib = GetSobelImage(data.BaseImage, data.OverlapRect);
                ImageMapMatchingResult matchingResult;
                try
                {
                    Point templateAreaOffset;
                    if (ImageMatchingTemplateAreaDecider.Decide(pBaseSobelDib, data.OverlapRect, templateSize, quality, out templateAreaOffset) == 0)
                    {
                        // No usable template area: this pair is recorded as a failed match, so it
                        // is not picked again and the floating image returns to its start.
                        matchingResult = new ImageMapMatchingResult(data.BaseImage, data.OverlapImage);
                    }
                    else
                    {
                        // ここでテンプレートマッチング
                        matchingResult = DoMatching(bgw, data.BaseImage, data.OverlapImage, templateAreaOffset, searchWidth);
                    }
                }
                finally
                {
                    // The Sobel buffer is freed in finally, so an exception from Decide or
                    // DoMatching does not leave the native buffer allocated.
                    FreeSobelImage(data.BaseImage, pBaseSobelDib);
                }
                // The same result object is stored on both directions of the pair, which keeps
                // SearchMaxCharacteristicsData from choosing this pair again from either side.
                fixedOverlapData.MatchingResult = matchingResult;
                floatOverlapData.MatchingResult = matchingResult;

                // A NaN correlation and a correlation below the threshold both put the floating
                // image back at its round-start position, undoing the shift applied before
                // matching. The image stays floating and can still be reached through another
                // fixed neighbour.
                if (double.IsNaN(matchingResult.Correlation))
                {
                    images[floatOverlapData.BaseImage].Offset = matchingImageDatas[floatOverlapData.BaseImage].OrgOffset;
                    if (thumbnails != null) thumbnails[floatOverlapData.BaseImage].Offset = matchingImageDatas[floatOverlapData.BaseImage].OrgThumbnailOffset;
                }
                else if (matchingResult.Correlation < overlapMatchingCorrelationThreshold)
                {
                    images[floatOverlapData.BaseImage].Offset = matchingImageDatas[floatOverlapData.BaseImage].OrgOffset;
                    if (thumbnails != null) thumbnails[floatOverlapData.BaseImage].Offset = matchingImageDatas[floatOverlapData.BaseImage].OrgThumbnailOffset;
                }
                else
                {
                    // The matched offset moves the pair image relative to the base. When the
                    // floating image was the base, the fixed image played the pair role, so the
                    // floating image is moved the opposite way: an offset of (5, −2) becomes (−5,
                    // 2).
                    Point offset = matchingResult.Offset;
                    if (!isFixedImageBase)
                    {
                        offset.X *= -1;
                        offset.Y *= -1;
                    }
                    ShiftImage(floatOverlapData.BaseImage, offset);

                    // ---------------
                    // 微調整マッチング
                    // ---------------
                    if (doFineTuning)
                    {
                        // Fine tuning starts from the coarse-matched position and, if other fixed
                        // neighbours agree on a small correction, nudges the floating image by it;
                        // null keeps the coarse result. It has to run before the records below are
                        // removed, because it finds those neighbours through the floating image's
                        // records to fixed images.
                        ImageMapMatchingResult fineTuningResult = DoFineTuning(bgw, matchingImageDatas[floatOverlapData.BaseImage], matchingResult, fixedImages.ToArray());
                        if (fineTuningResult != null)
                            ShiftImage(fixedOverlapData.OverlapImage, fineTuningResult.Offset);
                    }

                    // fixedOverlapData is declared inside this loop pass, so the delegate refers
                    // to this pass's pair.
                    bgw.Invoke(new MethodInvoker(() => UpdateControl(fixedOverlapData.BaseImage, fixedOverlapData.OverlapImage)));

                    // Each fixed image drops its record to the newly fixed image, and the new
                    // image drops its records to images already fixed, which keeps fixed records
                    // pointing only at floating images.
                    foreach (MatchingImageData data2 in fixedImageDatas)
                    {
                        data2.RemoveOverlapData(fixedOverlapData.OverlapImage);
                    }
                    matchingImageDatas[floatOverlapData.BaseImage].RemoveOverlapDatas(fixedImages.ToArray());

                    floatingImageDatas.Remove(matchingImageDatas[floatOverlapData.BaseImage]);
                    fixedImageDatas.Add(matchingImageDatas[floatOverlapData.BaseImage]);

                    // floatingImages is the caller's list; removing the index here is what tells
                    // DoMatch that this image has been placed.
                    floatingImages.Remove(floatOverlapData.BaseImage);
                    fixedImages.Add(floatOverlapData.BaseImage);

                    // 進捗レポート
                    bgw.ReportProgress((int)((double)(images.Length - floatingImages.Count) / images.Length * 100));
                }
            }
            // Images still floating could not be matched. Each is moved by the displacement of the
            // placed image it overlaps most, so the group keeps its layout relative to the matched
            // part. Because the record comes from the floating side, baseImageIndex is the
            // floating image and floatingImageIndex is its placed neighbour. Carried images join
            // overlapedBaseImages so their own neighbours can follow them, but they stay in
            // floatingImages for the next round.
            List<int> overlapedBaseImages = new List<int>(fixedImages);
            while (floatingImageDatas.Count > 0)
            {
                OverlapData overlapData = SearchMaxOverlapSizeData(overlapedBaseImages.ToArray(), floatingImageDatas.ToArray());
                // null means no remaining floating image overlaps any placed or carried image;
                // those images keep their positions.
                if (overlapData == null) break;

                int baseImageIndex = overlapData.BaseImage;
                int floatingImageIndex = overlapData.OverlapImage;

                // E.g. a neighbour that started the round at (0, 500) and now sits at (4, 497)
                // moves the floating image by (4, −3).
                Point orgOffset = matchingImageDatas[floatingImageIndex].OrgOffset;
                Point currentOffset = new Point(images[floatingImageIndex].Offset.X - orgOffset.X, images[floatingImageIndex].Offset.Y - orgOffset.Y);
                ShiftImage(baseImageIndex, currentOffset);

                overlapedBaseImages.Add(baseImageIndex);
                // Each pass removes one record or breaks, so this loop always ends.
                floatingImageDatas.Remove(matchingImageDatas[baseImageIndex]);
            }

            // 進捗レポート
            bgw.ReportProgress((int)((double)(images.Length - floatingImages.Count) / images.Length * 100));
        }

        /// <summary>最初に整合する画像ペアを探して、マッチングを行う。</summary>
        /// <param name="bgw">プログレスバーをサポートしているBackgroundWorker</param>
        /// <param name="matchingImageDatas">既知画像１つに対して相手画像のペアを持つ、マッチング画像データのリスト</param>
        /// <param name="floatingImageDatas">マッチング処理が終了していない画像</param>
        /// <param name="templateSize">テンプレートサイズ</param>
        /// <param name="matchingQuality">マッチング算出の質</param>
        /// <returns>ベースになった画像のマッチングの結果。見つからない場合はnull。</returns>
        private ImageMapMatchingResult SearchBasePare(BackgroundWorkerET bgw, SortedDictionary<int, MatchingImageData> matchingImageDatas,
            MatchingImageData[] floatingImageDatas, int templateSize, int matchingQuality)
        {
            // Tries pairs from the highest feature count downward until one matches well enough.
            // Every attempt stores its result on both records, so the next
            // SearchMaxCharacteristicsData call skips it. The loop ends when an acceptable pair is
            // found, when every pair has been tried, or on cancel.
            while (true)
            {
                if (bgw.Canceled) break;

                // 存在するOverlap情報のなかで、特徴量が最も大きいものを探し、
                // 特徴量が大きい方の画像を基準画像とする。
                OverlapData overlapData = SearchMaxCharacteristicsData(floatingImageDatas);
                if (overlapData == null) break;
                // Switches to the partner's record when the partner has more features, so the
                // image with more edges becomes the base and supplies the template; a tie keeps
                // the record that was found.
                if (overlapData.OverlapImagesCharacteristics > overlapData.Characteristics)
                {
                    overlapData = matchingImageDatas[overlapData.OverlapImage].GetOverlapDataByImage(overlapData.BaseImage);
                }
                int baseImageIndex = overlapData.BaseImage;
                int floatingImageIndex = overlapData.OverlapImage;

                // ---------------------------------------------
                // 見つけた画像ペアのマッチング計算
                // ---------------------------------------------

                IntPtr pBaseSobelDib = GetSobelImage(overlapData.BaseImage, overlapData.OverlapRect);
                ImageMapMatchingResult matchingResult2;
                try
                {
                    Point templateAreaOffset;
                    if (ImageMatchingTemplateAreaDecider.Decide(pBaseSobelDib, overlapData.OverlapRect, templateSize, matchingQuality, out templateAreaOffset) == 0)
                    {
                        // A pair with no template area is recorded as a failed match, so the
                        // search does not pick it again.
                        matchingResult2 = new ImageMapMatchingResult(overlapData.BaseImage, overlapData.OverlapImage);
                    }
                    else
                    {
                        // ここでテンプレートマッチング
                        matchingResult2 = DoMatching(bgw, overlapData.BaseImage, overlapData.OverlapImage, templateAreaOffset, searchWidth);
                    }
                }
                finally
                {
                    FreeSobelImage(overlapData.BaseImage, pBaseSobelDib);
                }

                overlapData.MatchingResult = matchingResult2;
                // The reverse record always exists, because CreateMatchingImageData creates both
                // directions of a pair together.
                matchingImageDatas[floatingImageIndex].GetOverlapDataByImage(baseImageIndex).MatchingResult = matchingResult2;

                // 相関値が有効でOverlapMatchingの閾値以上なら、このペアを採用する。
                // 閾値未満の場合は次の画像ペアを探す。
                if (!double.IsNaN(matchingResult2.Correlation) && !(matchingResult2.Correlation < overlapMatchingCorrelationThreshold))
                {
                    return matchingResult2;
                }
            }
            // Reached on cancel or when no untried pair remains.
            return null;
        }

        /// <summary>指定された2枚の画像同士でテンプレートマッチングを行う。</summary>
        /// <param name="bgw">プログレスバーをサポートしているBackgroundWorker</param>
        /// <param name="baseImageIndex">基準画像のインデックス</param>
        /// <param name="floatImageIndex">マッチング対象画像のインデックス</param>
        /// <param name="basePoint">テンプレートマッチングを行う位置。</param>
        /// <param name="searchWidth">検索幅</param>
        /// <returns>マッチング結果。</returns>
        private ImageMapMatchingResult DoMatching(BackgroundWorkerET bgw, int baseImageIndex, int floatImageIndex, Point basePoint, int searchWidth)
        {
            // Positions are read now, so the overlap is computed from where the images currently
            // sit, including any shift applied for this attempt.
            ThumbDibImage baseImage = images[baseImageIndex];
            ThumbDibImage floatImage = images[floatImageIndex];
            Point baseOffset = new Point(baseImage.Offset.X, baseImage.Offset.Y);
            Point floatOffset = new Point(floatImage.Offset.X, floatImage.Offset.Y);

            // Both images' pixel data are copied into the previous/recent work buffers and
            // released at once in finally. The buffers keep the copy for the matcher, so each call
            // overwrites them and they hold only the latest pair.
            IntPtr previousDib = IntPtr.Zero;
            IntPtr recentDib = IntPtr.Zero;
            try
            {
                previousDib = baseImage.GetImageData();
                recentDib = floatImage.GetImageData();
                previous.CopyImageData(previousDib);
                recent.CopyImageData(recentDib);
            }
            finally
            {
                baseImage.ReleaseImageData(previousDib);
                floatImage.ReleaseImageData(recentDib);
            }

            // The overlap is computed from TextureImageSize rectangles, then moved into each
            // image's coordinates by subtracting that image's offset. E.g. base at (100, 0),
            // floating at (900, 20) and an overlap returned at (900, 20, 200, 780) give
            // previousOverlap (800, 20, 200, 780) and recentOverlap (0, 0, 200, 780).
            Rectangle previousRect = new Rectangle(baseOffset, baseImage.ImageFileData.TextureImageSize);
            Rectangle recentRect = new Rectangle(floatOffset, floatImage.ImageFileData.TextureImageSize);
            Rectangle overlapRect = new Rectangle(0, 0, 0, 0);
            JaldanixProcessing.JaldanixGetOverlapRect(previousRect, recentRect, out overlapRect);
            Rectangle previousOverlap = new Rectangle(overlapRect.X - previousRect.X, overlapRect.Y - previousRect.Y,
                overlapRect.Width, overlapRect.Height);
            Rectangle recentOverlap = new Rectangle(overlapRect.X - recentRect.X, overlapRect.Y - recentRect.Y,
                overlapRect.Width, overlapRect.Height);
            // matchingPare's inputs are set through bgw.Invoke, the same way UpdateControl is run,
            // and then DetailMatching is called here with basePoint as the template position.
            bgw.Invoke(new MethodInvoker(() =>
            {
                // マッチング対象画像と重なり範囲の設定
                matchingPare.RecentImage = recent;
                matchingPare.PreviousImage = previous;
                matchingPare.PreviousOverlap = previousOverlap;
                matchingPare.RecentOverlap = recentOverlap;
            }));
            ImageMapMatchingResult matchingResult = matchingPare.DetailMatching(basePoint, searchWidth);

            // A null from DetailMatching becomes a result holding only the two indexes, which
            // callers handle as a failed match.
            if (matchingResult == null)
            {
                // マッチング過程で条件を満たせなかった場合はマッチング失敗とする。
                ImageMapMatchingResult failedResult = new ImageMapMatchingResult(baseImageIndex, floatImageIndex);
                return failedResult;
            }
            else
            {
                // DetailMatching is given no image indexes, so they are set on its result here;
                // callers use them to tell which image the Offset moves.
                matchingResult.BaseImage = baseImageIndex;
                matchingResult.PareImage = floatImageIndex;
                return matchingResult;
            }
        }

        /// <summary>判断の総合情報を作る。</summary>
        /// <param name="bgw">プログレスバーをサポートしているBackgroundWorker</param>
        /// <param name="targetImageIndexes">判断の母集団とする、マッチング対象の画像リスト。</param>
        /// <returns>判断の総合情報のリスト。</returns>
        private SortedDictionary<int, MatchingImageData> CreateMatchingImageData(BackgroundWorkerET bgw, int[] targetImageIndexes)
        {
            // The first pass records each image's position at the start of the round. Later steps
            // use it to undo failed shifts and to measure how far an image has moved. Without
            // thumbnails, Point.Empty is stored, and it is never applied because every use checks
            // thumbnails first.
            SortedDictionary<int, MatchingImageData> matchingImageDatas = new SortedDictionary<int, MatchingImageData>();
            foreach (int i in targetImageIndexes)
            {
                if (bgw.Canceled)
                {
                    break;  // 中断要求があったら中止
                }

                if (thumbnails != null)
                {
                    matchingImageDatas.Add(i, new MatchingImageData(i, images[i].Offset, thumbnails[i].Offset));
                }
                else
                {
                    matchingImageDatas.Add(i, new MatchingImageData(i, images[i].Offset, Point.Empty));
                }
            }

            // The second pass scores every ordered pair. For base A and neighbour B, A's edge
            // count inside their overlap goes into record (A, B) as Characteristics and into
            // record (B, A) as OverlapImagesCharacteristics; when B's turn comes the roles swap,
            // so each record ends up with both counts. Both records are created together, each
            // holding the overlap in its own image's coordinates.
            foreach (int baseImageIndex in targetImageIndexes)
            {
                if (bgw.Canceled)
                {
                    break;  // 中断要求があったら中止
                }

                MatchingImageData baseMatchingImageData = matchingImageDatas[baseImageIndex];
                ThumbDibImage baseImage = images[baseImageIndex];
                Rectangle baseRect = new Rectangle(baseImage.Offset, baseImage.Size);
                // Neighbours come in order of decreasing overlap area, so records are added
                // largest overlap first.
                foreach (int overlapImageIndex in SearchAllOverlapImages(baseImageIndex, targetImageIndexes))
                {
                    if (bgw.Canceled)
                    {
                        break;  // 中断要求があったら中止
                    }

                    IntPtr pCharacteristicImage = IntPtr.Zero;
                    try
                    {
                        ThumbDibImage overlapImage = images[overlapImageIndex];
                        Rectangle overlapRect = new Rectangle(overlapImage.Offset, overlapImage.Size);
                        Rectangle totalOverlapRect = new Rectangle(0, 0, 0, 0);
                        // Pairs with no overlap are skipped; the continue still runs the finally,
                        // which finds nothing to free.
                        if (JaldanixProcessing.JaldanixGetOverlapRect(baseRect, overlapRect, out totalOverlapRect) == 0)
                        {
                            continue;
                        }
                        // localOverlapRect is the overlap in A's coordinates: a global overlap at
                        // (900, 20) with A at (100, 0) becomes (800, 20).
                        Rectangle localOverlapRect = new Rectangle(totalOverlapRect.Location, totalOverlapRect.Size);
                        localOverlapRect.Offset(baseImage.Offset.X * -1, baseImage.Offset.Y * -1);
                        pCharacteristicImage = GetCharacteristicImage(baseImageIndex, localOverlapRect);

                        uint characteristics;
                        // Edge pixels are counted only where the overlap meets sobelValidRect,
                        // which leaves out the border. A zero return skips this side. If the
                        // partner's count succeeds on its turn, both records are still created,
                        // and this side's count stays 0.
                        if (JaldanixProcessing.JaldanixGetCharacteristics(pCharacteristicImage,
                            Rectangle.Intersect(localOverlapRect, sobelValidRect), out characteristics) == 0)
                        {
                            continue;
                        }

                        // Looked up first, because the partner's earlier turn may already have
                        // created this record.
                        OverlapData overlapData = baseMatchingImageData.GetOverlapDataByImage(overlapImageIndex);
                        if (overlapData == null)
                        {
                            overlapData = new OverlapData(baseImageIndex, overlapImageIndex, localOverlapRect);
                            baseMatchingImageData.AddOverlapData(overlapData);
                        }
                        overlapData.Characteristics = characteristics;

                        MatchingImageData overlapMatchingImageData = matchingImageDatas[overlapImageIndex];
                        OverlapData overlapImageOverlapData = overlapMatchingImageData.GetOverlapDataByImage(baseImageIndex);
                        if (overlapImageOverlapData == null)
                        {
                            Rectangle localOverlapRect2 = new Rectangle(totalOverlapRect.Location, totalOverlapRect.Size);
                            localOverlapRect2.Offset(overlapImage.Offset.X * -1, overlapImage.Offset.Y * -1);
                            overlapImageOverlapData = new OverlapData(overlapImageIndex, baseImageIndex, localOverlapRect2);
                            overlapMatchingImageData.AddOverlapData(overlapImageOverlapData);
                        }
                        overlapImageOverlapData.OverlapImagesCharacteristics = characteristics;
                    }
                    finally
                    {
                        // The thresholded image is freed on every path, including the continue
                        // after a failed count.
                        if (pCharacteristicImage != IntPtr.Zero)
                        {
                            FreeCharacteristicImage(baseImageIndex, pCharacteristicImage);
                        }
                    }
                }
            }
            return matchingImageDatas;
        }

        /// <summary>２枚の画像の重なる部分の領域を求める。</summary>
        /// <param name="image1">比較する画像</param>
        /// <param name="image2">比較する画像</param>
        /// <param name="outRect1">画像1の重なる部分の領域</param>
        /// <param name="outRect2">画像2の重なる部分の領域</param>
        /// <returns>重なる領域がある場合はtrue; ない場合はfalse</returns>
        private static bool GetOverlapRect(ThumbDibImage image1, ThumbDibImage image2, out Rectangle outRect1, out Rectangle outRect2)
        {
            // Uses the same conversion as CreateMatchingImageData and returns the overlap in both
            // images' own coordinates; both outputs are Rectangle.Empty and the result is false
            // when the images do not overlap.
            Rectangle rect1 = new Rectangle(image1.Offset, image1.Size);
            Rectangle rect2 = new Rectangle(image2.Offset, image2.Size);
            Rectangle overlap = new Rectangle(0, 0, 0, 0);
            if (JaldanixProcessing.JaldanixGetOverlapRect(rect1, rect2, out overlap) == 0)
            {
                outRect1 = Rectangle.Empty;
                outRect2 = Rectangle.Empty;
                return false;
            }
            outRect1 = new Rectangle(overlap.Location, overlap.Size);
            outRect1.Offset(image1.Offset.X * -1, image1.Offset.Y * -1);

            outRect2 = new Rectangle(overlap.Location, overlap.Size);
            outRect2.Offset(image2.Offset.X * -1, image2.Offset.Y * -1);

            return true;
        }

        /// <summary>
        /// 途中経過を表示するパネルを更新する。
        /// </summary>
        /// <param name="baseImageIndex">Main画像表示に使用するBase画像の索引</param>
        /// <param name="floatingImageIndex">Main画像表示に使用するFloating画像の索引。</param>
        private void UpdateControl(int baseImageIndex, int floatingImageIndex)
        {
            // Runs through bgw.Invoke. Each panel that is not null gets the base and floating
            // indexes, is rebuilt with UpdateFrame, and is then asked to Update; with the short
            // constructor both panels are null and only matchingPare is invalidated.
            matchingPare.Invalidate(true);
            if (imagePanel != null)
            {
                imagePanel.BaseImageIndex = baseImageIndex;
                imagePanel.FloatingImageIndex = floatingImageIndex;
                imagePanel.UpdateFrame();
            }
            if (thubnailPanel != null)
            {
                thubnailPanel.BaseImageIndex = baseImageIndex;
                thubnailPanel.FloatingImageIndex = floatingImageIndex;
                thubnailPanel.UpdateFrame();
            }
            if (imagePanel != null)
            {
                imagePanel.Update();
            }
            if (thubnailPanel != null)
            {
                thubnailPanel.Update();
            }
        }

        # region 画像への操作

        /// <summary>指定画像位置を移動させる。</summary>
        /// <remarks>
        /// Ⅰ.画像の原点を移動。Ⅱ.サムネイルの原点を移動。
        /// によって、実画像とサムネイル画像を整合。
        /// </remarks>
        /// <param name="shiftImageIndex">ずらす画像の索引の位置。</param>
        /// <param name="offset">ずれている位置。</param>
        private void ShiftImage(int shiftImageIndex, Point offset)
        {
            // 画像の位置を移動する。
            images[shiftImageIndex].Offset
                = new Point(images[shiftImageIndex].Offset.X + offset.X, images[shiftImageIndex].Offset.Y + offset.Y);
            // サムネイルの位置を移動する。
            if (thumbnails != null)
            {
                // The thumbnail shift is the image shift times resizeScale, truncated toward zero:
                // (−15, 7) at 0.1 gives (−1, 0). Truncation happens on each call, so ten shifts of
                // 5 at 0.1 move the image 50 but the thumbnail 0.
                thumbnails[shiftImageIndex].Offset
                    = new Point(thumbnails[shiftImageIndex].Offset.X + (int)(offset.X * resizeScale),
                                thumbnails[shiftImageIndex].Offset.Y + (int)(offset.Y * resizeScale));
            }
        }
        # endregion

        # region SobelフィルタDIBメモリの管理

        /// <summary>
        /// 指定画像の指定矩形に対してソーベルフィルタを掛けた結果を入手する。
        /// </summary>
        /// <remarks>
        /// rect が画像エリアからはみ出している場合、
        /// はみ出している部分は正しく処理されません。
        /// </remarks>
        /// <param name="imageNo">インデックス</param>
        /// <param name="rect">処理対象の矩形。</param>
        /// <returns>ソーベルフィルタを掛けた画像データへのポインタ。</returns>
        public IntPtr GetSobelImage(int imageNo, Rectangle rect)
        {
            // Returns a buffer of full image size that must be freed with FreeSobelImage; only the
            // widened rectangle inside it is filtered.
            ThumbDibImage image = images[imageNo];
            IntPtr pImageData = image.GetImageData();
            IntPtr pSobelDib = IntPtr.Zero;

            try
            {
                // 入力矩形ではなく、その周囲もソーベル結果の算出に必要。
                // 元画像の取得矩形を作る。
                JaldanixPixelFormat sobelFormat;
                // 16-bit gray and 48-bit colour sources give a 16-bit gray Sobel result; every
                // other format gives 8-bit gray.
                JaldanixPixelFormat pixelFormat = image.PixelFormat;

                // ソーベルフィルタを付与した結果の形式
                if (pixelFormat == JaldanixPixelFormat.JALDANIX_PIXEL_FORMAT_16BIT_GRAY ||
                    pixelFormat == JaldanixPixelFormat.JALDANIX_PIXEL_FORMAT_48BIT_COLOR)
                {
                    sobelFormat = JaldanixPixelFormat.JALDANIX_PIXEL_FORMAT_16BIT_GRAY;
                }
                else
                {
                    sobelFormat = JaldanixPixelFormat.JALDANIX_PIXEL_FORMAT_8BIT_GRAY;
                }

                pSobelDib = JaldanixCommon.JaldanixAllocImageData(image.Width, image.Height, sobelFormat);
                // The requested rectangle is widened by sobelInvalidSize on each side and clamped
                // to the image, so the pixels in rect have the neighbours the filter reads. With a
                // border of 2, rect (0, 10, 50, 50) on a 1000×800 image becomes (0, 8, 52, 54).
                int xsx = Math.Max(0, rect.Left - sobelInvalidSize);
                int xdx = Math.Min(image.Width, rect.Right + sobelInvalidSize);
                int ysy = Math.Max(0, rect.Top - sobelInvalidSize);
                int ydy = Math.Min(image.Height, rect.Bottom + sobelInvalidSize);
                Rectangle sobelRect = new Rectangle(xsx, ysy, xdx - xsx, ydy - ysy);
                // GrayScaleElement.Max uses the plain filter; any other setting passes the chosen
                // grayscale element to the extended filter.
                if (matchingPare.GrayScaleElement == GrayScaleElement.Max)
                {
                    JaldanixProcessing.JaldanixFilteringSobel(pImageData, pSobelDib, sobelRect);
                }
                else
                {
                    // グレースケール化の要素を指定してソーベルフィルタを行う
                    JaldanixProcessing.JaldanixFilteringSobelEx(pImageData, pSobelDib, sobelRect, matchingPare.JaldanixGrayScaleElement);
                }
            }
            finally
            {
                // The source pixel data is released whether or not filtering succeeded.
                image.ReleaseImageData(pImageData);
            }

            return pSobelDib;
        }

        /// <summary>GetSobelImage で取得したポインタを解放する</summary>
        /// <param name="imageNo">画像の番号</param>
        /// <param name="pImage">Sobelフィルタの処理結果の画像データ</param>
        private void FreeSobelImage(int imageNo, IntPtr pImage)
        {
            // A zero pointer is ignored, so finally blocks can call this without checking first.
            if (pImage != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeImageData(pImage);
            }
        }
        # endregion

        # region 特徴量計算用解像度変換
        /// <summary>
        /// 指定画像の指定矩形について特徴量計算用画像を作成する。
        /// </summary>
        /// <param name="imageNo">インデックス</param>
        /// <param name="rect">処理対象の矩形。</param>
        /// <returns>特徴量計算用の2値化画像データのIntPtr。</returns>
        private IntPtr GetCharacteristicImage(int imageNo, Rectangle rect)
        {
            // Delegates to the three-argument overload with no source buffer.
            return GetCharacteristicImage(imageNo, rect, IntPtr.Zero);
        }

        /// <summary>指定画像の指定矩形について特徴量計算用画像を作成する。</summary>
        /// <param name="imageNo">インデックス</param>
        /// <param name="rect">処理対象の矩形。</param>
        /// <param name="pSrcDib">未使用。</param>
        /// <returns>特徴量計算用の2値化画像データのIntPtr。</returns>
        private IntPtr GetCharacteristicImage(int imageNo, Rectangle rect, IntPtr pSrcDib)
        {
            ThumbDibImage image = images[imageNo];
            IntPtr pWorkDib = IntPtr.Zero;
            IntPtr pCharacteristicImage = IntPtr.Zero;

            try
            {
                // 元データの矩形処理は GetSobelImage に任せる。
                pCharacteristicImage = GetSobelImage(imageNo, rect);

                pWorkDib = JaldanixCommon.JaldanixAllocImageData(image.Width, image.Height, JaldanixPixelFormat.JALDANIX_PIXEL_FORMAT_8BIT_GRAY);
                // The format is read back from the Sobel result, so 48-bit colour sources take the
                // 16-bit branch as well.
                JaldanixPixelFormat pixelFormat = Utility.MarshalPtrToImageData(pCharacteristicImage).PixelFormat;
                // Thresholding is limited to rect within sobelValidRect, so border pixels outside
                // the valid area are not thresholded.
                Rectangle validRect = Rectangle.Intersect(rect, sobelValidRect);
                // Both thresholds are a quarter of the format's full range: 16384 of 65536 and 64
                // of 256.
                if (pixelFormat == JaldanixPixelFormat.JALDANIX_PIXEL_FORMAT_16BIT_GRAY)
                {
                    JaldanixProcessing.JaldanixThresholding(pCharacteristicImage, pWorkDib, CharacteristicThreshold16bit, 65535, validRect);
                }
                else
                {
                    JaldanixProcessing.JaldanixThresholding(pCharacteristicImage, pWorkDib, CharacteristicThreshold8bit, 255, validRect);
                }
            }
            finally
            {
                if (pCharacteristicImage != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeImageData(pCharacteristicImage);
                }
            }
            return pWorkDib;
        }

        /// <summary>GetCharacteristicImage で取得したポインタを解放する。</summary>
        /// <param name="imageNo">画像番号</param>
        /// <param name="pImage">特徴量計算用の画像データ</param>
        private void FreeCharacteristicImage(int imageNo, IntPtr pImage)
        {
            // A zero pointer is ignored, which lets finally blocks call this unconditionally.
            if (pImage != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeImageData(pImage);
            }
        }
        # endregion

        # region 与えられた画像と重なる画像を探す

        /// <summary>指定された画像とオーバーラップの可能性がある全画像を抽出する。</summary>
        /// <param name="imageIndex">画像の索引。</param>
        /// <param name="checkImageIndexes">チェック対象の画像。</param>
        /// <returns>重なり面積の大きい順に並べた画像の索引。</returns>
        private int[] SearchAllOverlapImages(int imageIndex, int[] checkImageIndexes)
        {
            // Array.Sort reorders the caller's array in place. It also means entries with equal
            // overlap area end up in ascending index order.
            Array.Sort(checkImageIndexes);
            List<int> overlapImageIndexes = new List<int>(checkImageIndexes.Length);
            List<long> overlapImageSizes = new List<long>(checkImageIndexes.Length);
            ThumbDibImage image = images[imageIndex];

            Rectangle rect1 = new Rectangle(image.Offset, image.Size);
            foreach (int checkImageIndex in checkImageIndexes)
            {
                if (imageIndex != checkImageIndex)
                {
                    ThumbDibImage image2 = images[checkImageIndex];
                    Rectangle rect2 = new Rectangle(image2.Offset, image2.Size);
                    Rectangle overlapRect = new Rectangle(0, 0, 0, 0);
                    if (JaldanixProcessing.JaldanixGetOverlapRect(rect1, rect2, out overlapRect) != 0)
                    {
                        // Overlap情報がある場合は、overlap情報を大きい順にならんでいる配列に挿入。
                        long size = overlapRect.Width * overlapRect.Height;
                        // The list is kept in decreasing area: the new entry is appended, then
                        // moved in front of the first smaller entry. E.g. areas [500, 300] plus
                        // 400 give [500, 400, 300], and a new 500 goes after the existing 500.
                        overlapImageSizes.Add(size);
                        overlapImageIndexes.Add(checkImageIndex);
                        for (int i = 0; i < overlapImageSizes.Count - 1; i++)
                        {
                            if (size > overlapImageSizes[i])
                            {
                                overlapImageSizes.RemoveAt(overlapImageSizes.Count - 1);
                                overlapImageIndexes.RemoveAt(overlapImageIndexes.Count - 1);
                                overlapImageSizes.Insert(i, size);
                                overlapImageIndexes.Insert(i, checkImageIndex);
                                break;
                            }
                        }
                    }
                }
            }

            return overlapImageIndexes.ToArray();
        }


        /// <summary>未整合画像のOverlap情報のうち、相手が整合済み画像であり、重なり面積が最大のものを探す。</summary>
        /// <param name="fixedImages">整合済み画像のindexの配列。</param>
        /// <param name="floatingImages">未整合画像の情報。</param>
        /// <returns>重なり面積が最大のOverlap情報。見つからない場合はnull。</returns>
        private static OverlapData SearchMaxOverlapSizeData(int[] fixedImages, MatchingImageData[] floatingImages)
        {
            // Only records whose partner is in fixedImages count. Among them the largest overlap
            // area wins, and the first one found keeps a tie. The record comes from the floating
            // side, so its BaseImage is the floating image.
            OverlapData maxOverlapData = null;
            foreach (MatchingImageData data in floatingImages)
            {
                for (int i = 0; i < data.OverlapDataCount; i++)
                {
                    OverlapData overlapData = data.GetOverlapData(i);
                    if (Array.IndexOf(fixedImages, overlapData.OverlapImage) >= 0)
                    {
                        if (maxOverlapData == null)
                        {
                            maxOverlapData = overlapData;
                        }
                        else if (overlapData.OverlapRect.Width * overlapData.OverlapRect.Height
                            > maxOverlapData.OverlapRect.Width * maxOverlapData.OverlapRect.Height)
                        {
                            maxOverlapData = overlapData;
                        }
                    }
                }
            }
            return maxOverlapData;
        }

        /// <summary>未マッチングのoverlap情報から、特徴量が最大になるペア（overlap情報）を返す。</summary>
        /// <remarks>
        /// 特徴量が最大になるペアが複数ある場合、最初に見つかったものを返す。
        /// </remarks>
        /// <param name="datas">判断の総合情報の配列。</param>
        /// <returns>特徴量が最大のoverlap情報。見つからない場合はnull。</returns>
        private static OverlapData SearchMaxCharacteristicsData(MatchingImageData[] datas)
        {
            // A pair's score is the larger of its two counts, so a pair ranks by its richer side.
            // Records that already hold a MatchingResult are skipped. The first untried record is
            // taken even with a score of 0, so null means there is no untried pair at all.
            OverlapData maxOverlapData = null;
            uint maxCharacteristics = 0;

            foreach (MatchingImageData data in datas)
            {
                if (data.OverlapDataCount > 0)
                {
                    for (int i = 0; i < data.OverlapDataCount; i++)
                    {
                        OverlapData overlapData = data.GetOverlapData(i);
                        // 既にマッチング済みならスキップ
                        if (overlapData.MatchingResult != null) continue;

                        if (maxOverlapData == null)
                        {
                            maxOverlapData = overlapData;
                            maxCharacteristics = Math.Max(maxOverlapData.Characteristics, maxOverlapData.OverlapImagesCharacteristics);
                        }
                        else
                        {
                            uint characteristics = Math.Max(overlapData.Characteristics, overlapData.OverlapImagesCharacteristics);
                            if (characteristics > maxCharacteristics)
                            {
                                maxOverlapData = overlapData;
                                maxCharacteristics = characteristics;
                            }
                        }
                    }
                }
            }
            return maxOverlapData;
        }
        # endregion
        # endregion

        /// <summary>
        /// 引数に指定したプロファイルから設定を読み込む。
        /// </summary>
        /// <annotation>
        /// 設定が見つからない場合は、プロファイルに空の値を書き込んで、
        /// 省略時のパラメータを返します。
        /// </annotation>
        /// <param name="profile">プロファイルクラス</param>
        /// <param name="section">プロファイルのセクション名</param>
        /// <param name="key">プロファイルのキー名</param>
        /// <param name="defaultValue">省略時の値</param>
        /// <returns>設定した値</returns>
        private static double LoadSetting(Profile profile, string section, string key, double defaultValue)
        {
            // A missing key is written back as an empty string and the default is returned. A
            // present but unparsable value, including that empty string on later runs, also gives
            // the default. Parsing uses the current culture.
            double readValue = defaultValue;
            string str = profile.GetValue(section, key, null);
            if (str == null)
            {
                // プロファイルに該当するキーがないので空の値を書き込む。
                profile.SetValue(section, key, "");
            }
            else
            {
                if (!double.TryParse(str, out readValue))
                {
                    readValue = defaultValue;
                }
            }
            return readValue;
        }

        # region MatchingImageData/OverlapData クラスの定義
        /// <summary>判断の総合情報。</summary>
        private class MatchingImageData
        {
            /// <summary>判断の主役とする画像。</summary>
            public readonly int BaseImage;
            /// <summary>基準画像の元の位置</summary>
            public readonly Point OrgOffset;
            /// <summary>基準画像のサムネイルの元の位置</summary>
            public readonly Point OrgThumbnailOffset;
            /// <summary>判断可能なデータ群。</summary>
            private List<OverlapData> overlaps = new List<OverlapData>();

            /// <summary>保持しているoverlap情報の数を返す。</summary>
            public int OverlapDataCount
            {
                get { return overlaps.Count; }
            }

            /// <summary>新しいインスタンスを初期化する。</summary>
            /// <param name="baseImage">判断の主役とする画像。</param>
            /// <param name="orgOffset">基準画像の元の位置。</param>
            /// <param name="orgThumbnailOffset">基準画像のサムネイルの元の位置。</param>
            public MatchingImageData(int baseImage, Point orgOffset, Point orgThumbnailOffset)
            {
                // These origins are set once at the start of the round and never changed, so they
                // always mean the position before this round's shifts.
                BaseImage = baseImage;
                OrgOffset = orgOffset;
                OrgThumbnailOffset = orgThumbnailOffset;
            }

            /// <summary>判断可能な画像データを追加する。</summary>
            /// <param name="data">判断可能な画像データ。</param>
            public void AddOverlapData(OverlapData data)
            {
                // Callers call GetOverlapDataByImage before adding, so there is at most one record
                // per partner.
                overlaps.Add(data);
            }

            /// <summary>相手画像の情報を削除する。</summary>
            /// <param name="overlapImage">相手画像のindex。</param>
            public void RemoveOverlapData(int overlapImage)
            {
                // Only the first matching record is removed. The break is also needed because
                // changing the list while foreach is still enumerating it would throw on the next
                // step.
                foreach (OverlapData data in overlaps)
                {
                    if (data.OverlapImage == overlapImage)
                    {
                        overlaps.Remove(data);
                        break;
                    }
                }
            }

            /// <summary>複数の相手画像の情報をまとめて削除する。</summary>
            /// <param name="overlapImages">相手画像のindexの配列。</param>
            public void RemoveOverlapDatas(int[] overlapImages)
            {
                foreach (int overlapImage in overlapImages)
                {
                    RemoveOverlapData(overlapImage);
                }
            }

            /// <summary>指定の相手画像indexを持つ情報を取り出す。</summary>
            /// <param name="overlapImage">相手画像のindex。</param>
            /// <returns>判断可能な画像情報。見つからない場合はnull。</returns>
            public OverlapData GetOverlapDataByImage(int overlapImage)
            {
                // A linear search that returns the first record for that partner, or null.
                foreach (OverlapData data in overlaps)
                {
                    if (data.OverlapImage == overlapImage)
                    {
                        return data;
                    }
                }
                return null;
            }

            /// <summary>指定されたインデックスの情報を返す。</summary>
            /// <param name="index">インデックス。</param>
            /// <returns>判断可能な画像情報。</returns>
            public OverlapData GetOverlapData(int index)
            {
                // An index past the end gives null instead of throwing; a negative index still
                // throws from the list.
                if (index >= OverlapDataCount)
                {
                    return null;
                }
                else
                {
                    return overlaps[index];
                }
            }
        }

        /// <summary>重なり情報。</summary>
        private class OverlapData
        {
            /// <summary>基準画像のindex。</summary>
            public readonly int BaseImage;
            /// <summary>相手画像のindex。</summary>
            public readonly int OverlapImage;
            /// <summary>オーバーラップ部分の矩形。</summary>
            public readonly Rectangle OverlapRect;
            /// <summary>基準画像の特徴量計算値。</summary>
            public uint Characteristics;
            /// <summary>相手画像の特徴量計算値。</summary>
            public uint OverlapImagesCharacteristics;
            /// <summary>マッチング結果。</summary>
            public ImageMapMatchingResult MatchingResult;

            /// <summary>新しいインスタンスを初期化する。</summary>
            /// <param name="baseImage">基準画像のindex。</param>
            /// <param name="overlapImage">相手画像のindex。</param>
            /// <param name="overlapRect">オーバーラップ部分の矩形。</param>
            public OverlapData(int baseImage, int overlapImage, Rectangle overlapRect)
            {
                // OverlapRect is in BaseImage's own coordinates, taken at the round's start, and
                // stays the same after the images are shifted.
                BaseImage = baseImage;
                OverlapImage = overlapImage;
                OverlapRect = overlapRect;
            }
        }
        #endregion

        /// <summary>整合済みの隣接画像を使って微調整マッチングを行う。</summary>
        /// <param name="bgw">プログレスバーをサポートしているBackgroundWorker</param>
        /// <param name="matchingImageData">整合する画像の判断の総合情報</param>
        /// <param name="matchingResult">マッチング結果。</param>
        /// <param name="fixedImages">整合済の画像indexの配列。</param>
        /// <returns>微調整のマッチング結果。調整しない場合はnull。</returns>
        private ImageMapMatchingResult DoFineTuning(BackgroundWorkerET bgw, MatchingImageData matchingImageData,
            ImageMapMatchingResult matchingResult, int[] fixedImages)
        {
            // floatingImage is the image that was just coarse-matched; fixedImage is whichever
            // side of matchingResult is not that image.
            int floatingImage = matchingImageData.BaseImage;
            int fixedImage = (matchingImageData.BaseImage == matchingResult.BaseImage) ? matchingResult.PareImage : matchingResult.BaseImage;

            // 整合済みの隣画像を取得
            List<int> fixedImagesData = new List<int>();
            // Other fixed neighbours are found in the floating image's overlap records, which
            // still include its records to fixed images because the caller removes them only after
            // this method returns.
            for (int i = 0; i < matchingImageData.OverlapDataCount; i++)
            {
                OverlapData data = matchingImageData.GetOverlapData(i);
                int fixedImageCandidate = data.OverlapImage;
                if (fixedImageCandidate != fixedImage && (Array.IndexOf(fixedImages, fixedImageCandidate) >= 0))
                {
                    fixedImagesData.Add(fixedImageCandidate);
                }
            }

            // 見つからなければ終了
            if (fixedImagesData.Count <= 0)
            {
                // With no second fixed neighbour there is nothing to cross-check, so no correction
                // is made.
                return null;
            }

            // 狭い探索幅でのマッチング
            List<ImageMapMatchingResult> results = new List<ImageMapMatchingResult>();

            // The first result re-matches the floating image against its coarse partner within
            // fineTuningFrameWidth, and baseCharacteristics keeps the partner's edge count in that
            // overlap to compare with the other neighbours.
            uint baseCharacteristics = 0;
            {
                Rectangle overlapRect;
                Rectangle overlapRect2;
                // overlapRect is in fixedImage's coordinates, matching the Sobel and feature
                // images built from fixedImage.
                GetOverlapRect(images[fixedImage], images[floatingImage], out overlapRect, out overlapRect2);
                IntPtr pSobelDib = GetSobelImage(fixedImage, overlapRect);
                try
                {
                    Point templateAreaOffset;
                    ImageMatchingTemplateAreaDecider.Decide(pSobelDib, overlapRect, templateSize, quality, out templateAreaOffset);
                    ImageMapMatchingResult result
                        = DoMatching(bgw, fixedImage, floatingImage, templateAreaOffset, fineTuningFrameWidth);
                    results.Add(result);
                }
                finally
                {
                    if (pSobelDib != IntPtr.Zero)
                    {
                        FreeSobelImage(fixedImage, pSobelDib);
                        pSobelDib = IntPtr.Zero;
                    }
                }

                IntPtr pCharacteristicsImage = GetCharacteristicImage(fixedImage, overlapRect);
                try
                {
                    Rectangle validRect = Rectangle.Intersect(overlapRect, sobelValidRect);
                    uint characteristics;
                    if (JaldanixProcessing.JaldanixGetCharacteristics(pCharacteristicsImage, validRect, out characteristics) != 0)
                    {
                        // If the count fails, baseCharacteristics stays 0 and every neighbour
                        // passes the half-count test below.
                        baseCharacteristics = characteristics;
                    }
                }
                finally
                {
                    if (pCharacteristicsImage != IntPtr.Zero)
                    {
                        FreeCharacteristicImage(fixedImage, pCharacteristicsImage);
                        pCharacteristicsImage = IntPtr.Zero;
                    }
                }
            }

            // 整合済みの画像を使ってそれぞれのマッチングを取る。
            foreach (int imageIndex2 in fixedImagesData)
            {
                IntPtr pCharacteristicsImage = IntPtr.Zero;
                try
                {
                    uint imageCharacteristics = 0;

                    ImageMapMatchingResult fineResult;
                    Rectangle overlapRect;
                    Rectangle overlapRect2;
                    // A neighbour taken from the round-start records may no longer overlap after
                    // the shifts; such a neighbour is skipped.
                    if (!GetOverlapRect(images[imageIndex2], images[floatingImage], out overlapRect, out overlapRect2))
                    {
                        continue;
                    }
                    pCharacteristicsImage = GetCharacteristicImage(imageIndex2, overlapRect);
                    Rectangle validRect = Rectangle.Intersect(overlapRect, sobelValidRect);
                    // A failed count is treated as 0 features.
                    if (JaldanixProcessing.JaldanixGetCharacteristics(pCharacteristicsImage, validRect, out imageCharacteristics) == 0)
                    {
                        imageCharacteristics = 0;
                    }
                    // Neighbours with fewer than half the partner's edge count are left out. The
                    // half uses integer division, so with 301 a count of 150 passes and 149 does
                    // not.
                    if (imageCharacteristics < (baseCharacteristics / 2))
                    {
                        continue;
                    }
                    fineResult = null;
                    IntPtr pSobelDib = GetSobelImage(imageIndex2, overlapRect);
                    try
                    {
                        Point templateAreaOffset;
                        if (ImageMatchingTemplateAreaDecider.Decide(pSobelDib, overlapRect, templateSize, quality, out templateAreaOffset) != 0)
                        {
                            fineResult
                                = DoMatching(bgw, imageIndex2, floatingImage, templateAreaOffset, fineTuningFrameWidth);
                        }
                    }
                    finally
                    {
                        if (pSobelDib != IntPtr.Zero)
                        {
                            FreeSobelImage(imageIndex2, pSobelDib);
                            pSobelDib = IntPtr.Zero;
                        }
                    }

                    // fineResult stays null when Decide finds no template area, and NaN
                    // correlations are left out as well, so only real correlation maps join the
                    // comparison.
                    if (fineResult != null && !double.IsNaN(fineResult.Correlation))
                    {
                        results.Add(fineResult);
                    }
                }
                finally
                {
                    if (pCharacteristicsImage != IntPtr.Zero)
                    {
                        FreeCharacteristicImage(imageIndex2, pCharacteristicsImage);
                        pCharacteristicsImage = IntPtr.Zero;
                    }
                }
            }

            // At least two results are needed; with only the partner's own map there is nothing to
            // compare, so the coarse position stands.
            if (results.Count <= 1)
            {
                return null;
            }

            // The maps are scanned cell by cell, taking the highest and lowest value across all
            // results at each cell. best1 is the cell whose highest value is largest; best2 is the
            // cell whose lowest value is largest, the position the results agree on best. Every
            // map is indexed with the dimensions of results[0].
            int bestIndex = -1;
            double bestCorr1 = double.MinValue;
            Point best1 = Point.Empty;

            int bestIndex2 = -1;
            double bestCorr2 = double.MinValue;
            Point best2 = Point.Empty;

            for (int y = 0; y < results[0].CorrelationMap.GetLength(0); y++)
            {
                for (int x = 0; x < results[0].CorrelationMap.GetLength(1); x++)
                {
                    double specifiedXYValue1 = double.NaN;
                    double specifiedXYValue2 = double.NaN;
                    int bestIndex1Candidate = 0;
                    int bestIndex2Candidate = 0;

                    for (int j = 0; j < results.Count; j++)
                    {
                        double result = results[j].CorrelationMap[y, x];
                        if (double.IsNaN(specifiedXYValue1) || result > specifiedXYValue1)
                        {
                            specifiedXYValue1 = result;
                            bestIndex1Candidate = j;
                        }
                        if (double.IsNaN(specifiedXYValue2) || result < specifiedXYValue2)
                        {
                            specifiedXYValue2 = result;
                            bestIndex2Candidate = j;
                        }
                    }

                    // 各位置での最大相関値が最大となる点と、最小相関値が最大となる点を求める。
                    if (!double.IsNaN(specifiedXYValue1) && specifiedXYValue1 > bestCorr1)
                    {
                        bestCorr1 = specifiedXYValue1;
                        bestIndex = bestIndex1Candidate;
                        // Map cell (x, y) stands for the shift (fineTuningFrameWidth − x,
                        // fineTuningFrameWidth − y); with a width of 1, x = 0, 1, 2 give shifts of
                        // 1, 0 and −1.
                        best1 = new Point(fineTuningFrameWidth - x, fineTuningFrameWidth - y);
                    }
                    if (!double.IsNaN(specifiedXYValue2) && specifiedXYValue2 > bestCorr2)
                    {
                        bestCorr2 = specifiedXYValue2;
                        bestIndex2 = bestIndex2Candidate;
                        best2 = new Point(fineTuningFrameWidth - x, fineTuningFrameWidth - y);
                    }
                }
            }

            if (bestIndex >= 0)
            {
                bool findBestResult = true;

                // The cell is recovered from best1 with the same formula in reverse. best1 is
                // accepted only if every result reaches the overlap correlation threshold at that
                // cell.
                int bestX = fineTuningFrameWidth - best1.X;
                int bestY = fineTuningFrameWidth - best1.Y;
                for (int i = 0; i < results.Count; i++)
                {
                    if (results[i].CorrelationMap[bestY, bestX] < overlapMatchingCorrelationThreshold)
                    {
                        findBestResult = false;
                        break;
                    }
                }

                if (findBestResult)
                {
                    // An empty best1 is the zero shift, so no correction is returned, and this
                    // exits without trying best2.
                    if (best1.IsEmpty) return null;
                    ImageMapMatchingResult m = results[bestIndex];
                    return new ImageMapMatchingResult(m.BaseImage, m.PareImage) { Correlation = bestCorr1, Offset = best1 };
                }
            }

            // Otherwise best2 is used if it is a non-zero shift and its lowest correlation reaches
            // fineTuningCorrelationThreshold, 0.6 by default.
            if (bestIndex2 >= 0)
            {
                // 適切な相関値が見つからなかった場合は見つからなかったことにする。
                if (best2.IsEmpty) return null;

                if (bestCorr2 < fineTuningCorrelationThreshold) return null;

                ImageMapMatchingResult m = results[bestIndex2];
                // The indexes come from the result that held the winning value, but the caller
                // uses only Offset and applies it to the floating image.
                return new ImageMapMatchingResult(m.BaseImage, m.PareImage) { Correlation = bestCorr2, Offset = best2 };
            }

            return null;
        }
    }
}
