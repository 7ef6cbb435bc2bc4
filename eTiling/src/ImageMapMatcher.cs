/*
 * Aligns a sequence of images pair by pair, in order. For each adjacent pair it copies the two
 * images' pixels into shared buffers that are reused for every pair. On the worker object it hands
 * those buffers to matchingPare and gives it the pair's overlap rectangles. It then runs the
 * match, and on success shifts the floating image and every later image (and thumbnail) by the
 * correction found. After each pair it refreshes both panels, reports progress and stops early if
 * cancelled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using MiraTo.Imaging;

namespace eTiling {
    /// <summary>
    /// ImageMapMatcher.
    /// </summary>
    internal class ImageMapMatcher {
        /// <summary>
        /// Source images.
        /// </summary>
        private readonly ThumbDibImage[] images;
        /// <summary>
        /// Thumbnail images.
        /// </summary>
        private readonly ThumbDibImage[] thumbnails;
        /// <summary>
        /// For matching.
        /// </summary>
        private readonly FlexibleResizeDib previousImage;
        /// <summary>
        /// For matching.
        /// </summary>
        private readonly FlexibleResizeImageData recentImage;
        /// <summary>
        /// Converts full-size offsets into thumbnail offsets, e.g. a 40 px correction with a scale
        /// of 0.25 moves the thumbnail by 10 px.
        /// </summary>
        private readonly double resizeScale;
        private readonly MatchingPare matchingPare;
        private readonly MultiImagePanel imagePanel;
        private readonly MultiImagePanel thubnailPanel;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="_images"></param>
        /// <param name="_thumbnails"></param>
        /// <param name="_previousImage"></param>
        /// <param name="_recentImage"></param>
        /// <param name="_resizeScale"></param>
        /// <param name="_matchingPare"></param>
        /// <param name="_imagePanel"></param>
        /// <param name="_thubnailPanel"></param>
        public ImageMapMatcher(ThumbDibImage[] _images, ThumbDibImage[] _thumbnails, FlexibleResizeDib _previousImage,
            FlexibleResizeImageData _recentImage, double _resizeScale, MatchingPare _matchingPare
            , MultiImagePanel _imagePanel, MultiImagePanel _thubnailPanel) {
            // The arrays are kept by reference, so offsets written by MatchImpl land in the
            // caller's arrays; thumbnails needs at least as many entries as images.
            images = _images;
            thumbnails = _thumbnails;

            previousImage = _previousImage;
            recentImage = _recentImage;
            resizeScale = _resizeScale;
            matchingPare = _matchingPare;
            imagePanel = _imagePanel;
            thubnailPanel = _thubnailPanel;
        }

        /// <summary>
        /// 自由に合成
        /// </summary>
        /// <param name="bgw"></param>
        public void FreeMatch(BackgroundWorkerET bgw) {
            // Passing false selects rough matching from the current offsets instead of template
            // search plus detail matching.
            MatchImpl(bgw, false);
        }

        /// <summary>
        /// Match process.
        /// </summary>
        /// <param name="bgw"></param>
        /// <param name="_useOverlap"></param>
        private void MatchImpl(BackgroundWorkerET bgw, bool _useOverlap) {
            // N images give N-1 adjacent pairs; with zero or one image nothing runs.
            for (int i = 0; i < images.Length - 1; i++) {
                ThumbDibImage baseImage = images[i];
                ThumbDibImage floatingImage = images[i + 1];

                // Image i may already have been shifted by the previous pair's correction, so each
                // pair is compared in the already-corrected layout.
                Point baseOffset = new Point(images[i].Offset.X, images[i].Offset.Y);
                Size baseOriginalImageSize = images[i].ImageFileData.TextureImageSize;
                Point floatOffset = new Point(images[i + 1].Offset.X, images[i + 1].Offset.Y);
                Size floatOriginalImageSize = images[i + 1].ImageFileData.TextureImageSize;
                // Starting guess for rough matching, e.g. base at (100,0) and floating at (580,10)
                // give (480,10).
                Point initialOffset = new Point(floatOffset.X - baseOffset.X, floatOffset.Y - baseOffset.Y);

                // Handles start at IntPtr.Zero so the finally block has a defined value to release
                // even if a GetImageData call throws.
                IntPtr previousData = IntPtr.Zero;
                IntPtr recentData = IntPtr.Zero;
                try {
                    previousData = baseImage.GetImageData();
                    recentData = floatingImage.GetImageData();

                    // Pixels are copied into the reused buffers, which is what allows the source
                    // data to be released right after.
                    previousImage.CopyImageData(previousData);
                    recentImage.CopyImageData(recentData);
                } finally {
                    baseImage.ReleaseImageData(previousData);
                    floatingImage.ReleaseImageData(recentData);
                }

                bgw.Invoke(new MethodInvoker(() => {
                    matchingPare.RecentImage = recentImage;
                    matchingPare.PreviousImage = previousImage;

                    Rectangle baseImgRect = new Rectangle(baseOffset, baseOriginalImageSize);
                    Rectangle floatImgRect = new Rectangle(floatOffset, floatOriginalImageSize);
                    Rectangle rcOverlap = new Rectangle(0, 0, 0, 0);
                    // Overlap of the two images in shared layout coordinates.
                    JaldanixProcessing.JaldanixGetOverlapRect(baseImgRect, floatImgRect, out rcOverlap);

                    // Each overlap is shifted into its own image's coordinates, e.g. base at (0,0)
                    // 640x480 and floating at (480,10) overlap at (480,10,160,470), giving
                    // (480,10,…) for the base and (0,0,…) for the floating image.
                    matchingPare.PreviousOverlap = new Rectangle(rcOverlap.X - baseImgRect.X, rcOverlap.Y - baseImgRect.Y, rcOverlap.Width, rcOverlap.Height);
                    matchingPare.RecentOverlap = new Rectangle(rcOverlap.X - floatImgRect.X, rcOverlap.Y - floatImgRect.Y, rcOverlap.Width, rcOverlap.Height);
                }));

                int result;
                if (_useOverlap) {
                    matchingPare.SearchTemplateArea(bgw);
                    result = matchingPare.DetailMatching();
                } else {
                    result = matchingPare.RoughMatching(bgw, initialOffset);
                }

                // -1 means no match, and all offsets are left unchanged.
                if (result != -1) {
                    // DetailMatchingPoint is relative to the base image, e.g. base (100,0) plus
                    // point (470,12) gives (570,12); minus floating (580,10) gives a correction of
                    // (-10,2).
                    Point matchingPoint = new Point(baseOffset.X + matchingPare.DetailMatchingPoint.X, baseOffset.Y + matchingPare.DetailMatchingPoint.Y);
                    Point matchingOffset = new Point(matchingPoint.X - floatOffset.X, matchingPoint.Y - floatOffset.Y);
                    // Moving every later image by the same amount keeps their placement relative
                    // to the floating image; thumbnail shifts are scaled and truncated by the int
                    // cast.
                    for (int j = i + 1; j < images.Length; j++) {
                        images[j].Offset = new Point(images[j].Offset.X + matchingOffset.X, images[j].Offset.Y + matchingOffset.Y);
                        thumbnails[j].Offset = new Point(thumbnails[j].Offset.X + (int)(matchingOffset.X * resizeScale), thumbnails[j].Offset.Y + (int)(matchingOffset.Y * resizeScale));
                    }
                }

                bgw.Invoke(new MethodInvoker(() => {
                    matchingPare.Invalidate(true);

                    // Both panels are pointed at the pair just processed before they redraw.
                    imagePanel.BaseImageIndex = i;
                    imagePanel.FloatingImageIndex = i + 1;
                    imagePanel.UpdateFrame();

                    thubnailPanel.BaseImageIndex = i;
                    thubnailPanel.FloatingImageIndex = i + 1;
                    thubnailPanel.UpdateFrame();

                    imagePanel.Update();
                    thubnailPanel.Update();
                }));

                // With 5 images this reports 0, 20, 40, 60.
                bgw.ReportProgress(i * 100 / images.Length);
                // Cancellation is checked only after a pair has been matched and displayed.
                if (bgw.Canceled) {
                    break;
                }
            }
        }
    }
}
