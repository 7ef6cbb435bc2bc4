/*
 * Splits the thumbnail images into overlapping groups and gives each group of two or more images
 * its own adjuster. There are three factories: focus-based, Vk3-based, and height-image-based. The
 * composite's Do runs the group adjusters one after another on the caller's worker. It checks for
 * cancellation before each group. It rescales each group's own 0–100 progress into that group's
 * share of the overall bar, weighted by image count. ChildBgw is the wrapper that does this
 * rescaling and forwards everything else to the parent worker.
 */
using System;
using System.Collections.Generic;
using MiraTo.Imaging;
using eTiling.Core.ImageProvider;
using System.Windows.Forms;

namespace eTiling.Core.HeightAdjusting
{
    class HeightAdjuster : IHeightAdjuster
    {
        private readonly IHeightAdjuster[] adjusters;

        /// <summary>
        /// Images that share no overlap with another image form one-element groups and are skipped,
        /// so they get no adjuster and are not counted in ImageCount.
        /// </summary>
        public static IHeightAdjuster CreateInstance(HeightMapImageInfoTable _hmii, ThumbDibImage[] _images)
        {
            ThumbDibImage[][] ary = OverlapingImage.DoGrouping(_images);
            List<IHeightAdjuster> adjusters = new List<IHeightAdjuster>();

            foreach (ThumbDibImage[] images in ary)
            {
                if (images.Length >= 2)
                {
                    adjusters.Add(new FocusHeightAdjuster(_hmii, images));
                }
            }

            return new HeightAdjuster(adjusters.ToArray());
        }

        /// <summary>
        /// Same grouping as CreateInstance, but each group gets a Vk3HeightAdjuster that shares the
        /// same provider dictionary and light threshold.
        /// </summary>
        public static IHeightAdjuster CreateInstanceForVk3(HeightMapImageInfoTable _hmii, ThumbDibImage[] _images, Dictionary<string, IImageProvider> _additionalProviders, int _lightThreshold)
        {
            ThumbDibImage[][] ary = OverlapingImage.DoGrouping(_images);
            List<IHeightAdjuster> adjusters = new List<IHeightAdjuster>();

            foreach (ThumbDibImage[] images in ary)
            {
                if (images.Length >= 2)
                {
                    adjusters.Add(new Vk3HeightAdjuster(_hmii, images, _additionalProviders, _lightThreshold));
                }
            }

            return new HeightAdjuster(adjusters.ToArray());

        }

        /// <summary>
        /// Same grouping again; each group of two or more gets a HeightImageAdjuster with the given
        /// lower and upper height bounds.
        /// </summary>
        public static IHeightAdjuster CreateInstanceForHeightImageProvier(HeightMapImageInfoTable _hmii, ThumbDibImage[] _images, Dictionary<string, IImageProvider> _additionalProviders, double heightLo, double heightHi)
        {
            ThumbDibImage[][] ary = OverlapingImage.DoGrouping(_images);
            List<IHeightAdjuster> adjusters = new List<IHeightAdjuster>();

            foreach (ThumbDibImage[] images in ary)
            {
                if (images.Length >= 2)
                {                    
                    adjusters.Add(new HeightImageAdjuster(_hmii, images, _additionalProviders, heightLo, heightHi));
                }
            }

            return new HeightAdjuster(adjusters.ToArray());
        }


        /// <summary>
        /// HeightAdjuster型のインスタンスを初期化する
        /// </summary>
        /// <param name="_adjusters">イメージ画像毎の高さ補正を行うインスタンス</param>
        private HeightAdjuster(IHeightAdjuster[] _adjusters)
        {
            this.adjusters = _adjusters;
        }

        /// <summary>
        /// The sum over groups; used by Do as the denominator for each group's share of progress.
        /// </summary>
        public int ImageCount
        {
            get
            {
                int count = 0;
                foreach (IHeightAdjuster adju in this.adjusters)
                {
                    count += adju.ImageCount;
                }
                return count;
            }
        }

        /// <summary>
        /// With no groups the loop does not run, so the zero total is never divided by.
        /// </summary>
        public void Do(IBackgroundWorker bgw)
        {
            int tickCount = Environment.TickCount;

            int totalImageCount = this.ImageCount;
            int tilingProgressPercentage = 0;

            foreach (IHeightAdjuster adjuster in this.adjusters)
            {
                // Cancellation returns at once, before the next group starts and without writing
                // the timing log.
                if (bgw.Canceled)
                {
                    return;
                }

                // Maps the child's percentage onto the overall bar. Example: groups of 4 and 6
                // images (total 10). The first group at 50% reports 0 + round(50 × 0.4) = 20.
                // After it finishes the base becomes 40, so the second group at 100% reports 40 +
                // round(100 × 0.6) = 100.
                ChildBgw narrowBgw = new ChildBgw(bgw, delegate(int corePercentage)
                {
                    int percentProgress = tilingProgressPercentage
                            + (int)Math.Round(
                                corePercentage * ((double)adjuster.ImageCount / totalImageCount));

                    bgw.ReportProgress(percentProgress);
                });

                adjuster.Do(narrowBgw);

                // Adds this group's rounded share to the base only after its Do returns, so the
                // next group's reports start where this one ended.
                tilingProgressPercentage += (int)Math.Round((double)adjuster.ImageCount / totalImageCount * 100.0); ;
            }

            Logging.TraceLog.WriteLine("高さ補正完了[all] {0} ms", Environment.TickCount - tickCount);
        }


        /// <summary>
        /// Gives an adjuster a worker whose ReportProgress goes through the rescaling callback.
        /// Cancel state and UI-thread invokes pass straight to the parent.
        /// </summary>
        private class ChildBgw : IBackgroundWorker
        {
            private IBackgroundWorker parent;
            private Action<int> reportProgressProc;

            public ChildBgw(IBackgroundWorker parent, Action<int> reportProgressProc)
            {
                this.parent = parent;
                this.reportProgressProc = reportProgressProc;
            }


            #region IBackgroundWorker メンバ


            public bool Canceled
            {
                get { return this.parent.Canceled; }
            }

            public void ReportProgress(int percentProgress)
            {
                this.reportProgressProc(percentProgress);
            }

            public void BeginInvoke(Action<object> workProc, object args)
            {
                this.parent.BeginInvoke(workProc, args);
            }

            public void BeginInvoke(MethodInvoker workProc)
            {
                this.parent.BeginInvoke(workProc);
            }

            public void Invoke(Action<object> workProc, object args)
            {
                this.parent.Invoke(workProc, args);
            }

            public void Invoke(MethodInvoker workProc)
            {
                this.parent.Invoke(workProc);
            }

            #endregion
        }
    }
}
