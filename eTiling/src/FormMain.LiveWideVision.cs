/*
 * Runs a live camera view laid over previously captured tiles and stitches new tiles into a
 * growing mosaic. BeginLiveWideVisionMode opens the camera. The visibility check box starts and
 * stops the live view. A timer then pulls one frame per tick through LiveWideVisionLiveCapture,
 * which matches the frame against the last captured tile, moves the live image to the matched
 * position, and calls LiveWideVisionCapture once the move is large enough. The full-size image and
 * the thumbnail image, the two matchers and the cached capture pixel format are shared by all
 * these steps. LiveWideVisionInitLive must run before any capture, because it creates the images
 * and matchers that the capture steps use.
 */
using eTiling.CaptureFileNames;
using eTiling.Resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling
{
    /// <summary>
    /// メインウィンドウのクラスです。
    /// </summary>
    public partial class FormMain
    {

        /// <summary> カメラモードでのハーフトーン表示範囲を表示します。 </summary>
        private void btnDisplayRange_ClickOnCameraMode()
        {
            // The capture buffer is created on first use only, but it is reallocated on every call
            // with the camera's current one-shot size, so a change of resolution between calls is
            // picked up.
            if (_pCameraCaptureImage == null)
                _pCameraCaptureImage = new FlexibleResizeImageData();

            int w, h, size;
            JaldanixPixelFormat format;
            _vcamHelper.CamGetOneShotSize(out w, out h, out size, out format);
            _pCameraCaptureImage.AllocMemory(w, h, format, null);

            // ライブを止めて
            if (checkInputModeLive.Checked)
                StopLive();
            // The finally block restarts live even when the dialog is cancelled, because the
            // return inside the try still passes through it. The check box state is read again
            // there, so live resumes only if it was running before.
            try
            {
                // 画像キャプチャー
                _vcamHelper.CamCaptureOneShot(_pCameraCaptureImage.SrcImagePtr);

                // ハーフトーン設定
                using (FormImageDisplayRange dlg = new FormImageDisplayRange(_pCameraCaptureImage.SrcImagePtr, CommonProperties.DisplayRange))
                {
                    if (dlg.ShowDialog() != DialogResult.OK)
                        return;

                    CommonProperties.DisplayRange = dlg.DisplayRange;
                }
                // The new range is copied to the capture buffer and to any live images, so every
                // view renders with the same halftone range the dialog chose.
                _pCameraCaptureImage.DisplayRange = CommonProperties.DisplayRange;

                if (_pLiveImage != null)
                {
                    _pLiveImage.DisplayRange = CommonProperties.DisplayRange;
                    _pLiveImage.UpdateImage();
                }
                if (_pLiveOverlapImage != null)
                {
                    _pLiveOverlapImage.DisplayRange = CommonProperties.DisplayRange;
                    _pLiveOverlapImage.UpdateImage();
                }
                // Only the panel that is showing is repainted. Invalidate followed by Update
                // forces the repaint to happen now instead of waiting for the next paint message.
                if (multiImageStandard.Visible)
                {
                    multiImageStandard.Invalidate();
                    multiImageStandard.Update();
                }
                else
                {
                    multiImageThumbnail.Invalidate();
                    multiImageThumbnail.Update();
                }
            }
            finally
            {
                // ライブ状態を元へ戻して
                if (checkInputModeLive.Checked)
                    StartLive();
            }
        }

        #region　←← Live Wide Vision mode

        /// <summary>
        /// Live Wide Visionモードを開始します。
        /// </summary>
        public void BeginLiveWideVisionMode()
        {
            // A failed camera init still subscribes the panel handlers below, so
            // EndLiveWideVisionMode can unsubscribe them in either case.
            bool retval = InitCamera(_strVcamFileName);

            if (retval == false)
            {
                ETMessageBox.Show("Camera Init Failed.");
                btnDisplayRange.Enabled = false;
            }
            else
            {
                int nWidth, nHeight, nSize;
                JaldanixPixelFormat format;
                _vcamHelper.CamGetFrameSize(out nWidth, out nHeight, out nSize, out format);
                // The display range dialog is offered only for 24bpp RGB frames. Every other
                // camera format leaves the button disabled.
                if (format == JaldanixPixelFormat.Format24bppRgb)
                {
                    btnDisplayRange.Enabled = true;
                }
                else
                {
                    btnDisplayRange.Enabled = false;
                }

            }

            // These handlers are removed in EndLiveWideVisionMode with new delegate instances.
            // That works because delegates compare equal when they have the same target and
            // method.
            multiImageStandard.Images.ItemRemoved += new EventHandler<ImageCollectionChangedEventArgs>(LiveWideVisionMultiImagePanelImageRemoved);
            multiImageThumbnail.Images.ItemRemoved += new EventHandler<ImageCollectionChangedEventArgs>(LiveWideVisionMultiImagePanelImageRemoved);
            // Checking the box raises CheckedChanged, which runs LiveWideVisionStartLive, and that
            // method ends by refreshing the controls. If the box was already checked, no event
            // fires and live is not started from here. On failure the controls are refreshed
            // directly.
            if (retval)
                ultraCheckLiveWideVisionVisible.Checked = true;
            else
                UpdateLiveWideVisionControls();
            this.UpdateControls();
        }


        /// <summary>
        /// Live Wide Visionモードを終了します。
        /// </summary>
        private void EndLiveWideVisionMode()
        {
            multiImageStandard.Images.ItemRemoved -= new EventHandler<ImageCollectionChangedEventArgs>(LiveWideVisionMultiImagePanelImageRemoved);
            multiImageThumbnail.Images.ItemRemoved -= new EventHandler<ImageCollectionChangedEventArgs>(LiveWideVisionMultiImagePanelImageRemoved);
            // Tiling is stopped and live is unchecked before the camera quits, so no tick reaches
            // a closed camera. The images stay for the tiles until the mode changes.
            LiveWideVisionStopTiling();
            if (ultraCheckLiveWideVisionVisible.Checked)
                ultraCheckLiveWideVisionVisible.Checked = false;
            // The camera is released last, after the tiling flag is cleared and live is stopped
            // through the check box handler.
            QuitCamera();
        }


        /// <summary>
        /// Live Wide Visionモードで使用する画像を解放します。
        /// </summary>
        private void DisposeLiveWideVisionImages()
        {
            // Each field is set to null after Dispose, so a second call, or a call made before any
            // image exists, does nothing.
            if (_liveWideVisionImage != null)
            {
                _liveWideVisionImage.Dispose();
                _liveWideVisionImage = null;
            }
            if (_liveWideVisionImageThumb != null)
            {
                _liveWideVisionImageThumb.Dispose();
                _liveWideVisionImageThumb = null;
            }
            if (liveWideVisionLiveMatching != null)
            {
                liveWideVisionLiveMatching.Dispose();
                liveWideVisionLiveMatching = null;
            }
            if (liveWideVisionCaptureMathching != null)
            {
                liveWideVisionCaptureMathching.Dispose();
                liveWideVisionCaptureMathching = null;
            }
        }


        /// <summary>
        /// Live Wide Visionモードでのライブを開始します。
        /// </summary>
        private bool LiveWideVisionStartLive()
        {
            int width, height, size;
            JaldanixPixelFormat format;
            _vcamHelper.CamGetFrameSize(out width, out height, out size, out format);

            // MEMO カメラモードの時はマッチングは常に行うため、キャプチャー２値化チェックのOFF/ONじゃなく、実際の画像フォーマットで見る
            JaldanixPixelFormat captureFormat = format;
            // When the camera delivers 24bpp RGB and FormatMode is anything other than 2, captures
            // are treated as 8bpp indexed. Matching and storage then use the converted display
            // image instead of the raw RGB data.
            if ((format == JaldanixPixelFormat.Format24bppRgb) && (commonProps.CaptureProp.CaptureFileNameProperties.FormatMode != 2))
            {
                captureFormat = JaldanixPixelFormat.Format8bppIndexed;
            }
            // Existing tiles are checked only when some exist. In that case _liveWideVisionImage
            // was already created by an earlier init, so reading its size here is valid.
            if (multiImageStandard.Count > 0)
            {
                if (_liveWideVisionImage.Width != width ||
                    _liveWideVisionImage.Height != height ||
                    _liveWideVisionImage.PixelFormat != format || 
                    liveWideVisionPixelFormat != captureFormat)    // 上記の理由で比較対象にライブ/キャプチャー２値化チェックのチェック状態をキャッシュしている
                {
                    // Mixing tiles of different sizes or formats is refused. The user either
                    // discards all tiles or stays out of live. Choosing No unchecks the box, which
                    // runs LiveWideVisionStopLive through the check box handler.
                    if (ETMessageBox.Show(this, MessageResource.LiveImageResolutionChanged, Text,
                                              MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                                              MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                    {
                        ultraCheckLiveWideVisionVisible.Checked = false;
                        return false;
                    }
                    ClearAllCaptureImages(true);
                }
            }

            // The cached format is updated before init, so later ticks compare against the format
            // that is current now.
            liveWideVisionPixelFormat = captureFormat;  // 次回の比較用にライブ/キャプチャー２値化チェックのチェック状態を更新
            // Init must come before the wait loop below, because it creates or replaces the
            // full-size and thumbnail images that the loop writes into.
            LiveWideVisionInitLive(width, height, format);

            // 取得開始直後数回はフレームバッファから取得できないので、
            // 取得できるまでビジーループする。
            int msBegin, msNow;
            msBegin = Environment.TickCount;
            while (true)
            {
                msNow = Environment.TickCount;
                // The wait is capped at about 1000 ms. If no frame arrives in that time, live
                // still starts and the images keep whatever content they held.
                if (Math.Abs(msNow - msBegin) >= 1000)
                    break;

                // Only a return value of 1 is treated as a delivered frame. Any other value sleeps
                // for the timer's initial interval and tries again.
                int result = _vcamHelper.CamCapture(_liveWideVisionImage.SrcImageData);
                if (result == 1)
                {
                    _liveWideVisionImage.UpdateImageData();

                    ImageData liveImage = Utility.MarshalPtrToImageData(_liveWideVisionImage.SrcImageData);
                    ImageData liveImageThumb = Utility.MarshalPtrToImageData(_liveWideVisionImageThumb.SrcImageData);
                    // The full frame is downscaled into the thumbnail buffer with a Hermite
                    // filter, so both panels show the same frame at their own scales.
                    ResizeFilter.JaldanixResizeDib(liveImage.Scan0, liveImage.Width, liveImage.Height, (uint)liveImage.Stride,
                                              liveImageThumb.Scan0, liveImageThumb.Width, liveImageThumb.Height, (uint)liveImageThumb.Stride,
                                              (uint)liveImageThumb.BytesPerPixel, ResizeFilter.ResizeFilterMethod.Hermite);
                    _liveWideVisionImageThumb.UpdateImageData();
                    break;
                }
                System.Threading.Thread.Sleep(LiveWideVisionTimerInitInterval);
            }

            matchingPare.VisibleOverlay = false;
            _liveWideVisionImage.Visible = true;
            _liveWideVisionImageThumb.Visible = true;
            // Drag handlers are attached here and detached in LiveWideVisionStopLive. Start and
            // stop must alternate, or a handler would be attached twice.
            _liveWideVisionImage.Dragged += standardLiveImageDragged;
            _liveWideVisionImageThumb.Dragged += thumbnailLiveImageDragged;
            SetLiveWideVisionOpacity();

            _liveWideVisionImage.Visible = true;
            _liveWideVisionImageThumb.Visible = true;
            // The zoom is refitted when there are no tiles yet, so the first live frame fills the
            // view, or when zoom-to-fit is on.
            if ((multiImageStandard.Count <= 0) ||
                 imageZoomControl.ButtonZoomFit.Checked)
            {
                UpdateMagnification();
            }
            if (multiImageStandard.Visible)
            {
                multiImageStandard.UpdateFrame();
            }
            else
            {
                multiImageThumbnail.UpdateFrame();
            }
            // The camera is switched to live before the timer starts, so the first tick finds
            // frames flowing. The interval is reset because earlier ticks may have changed it.
            timerLiveWideVisionLive.Interval = LiveWideVisionTimerInitInterval;
            _vcamHelper.StartLive();
            timerLiveWideVisionLive.Start();
            UpdateLiveWideVisionControls();
            return true;
        }


        /// <summary>
        /// Live Wide Visionモードでのライブを停止します。
        /// </summary>
        private void LiveWideVisionStopLive()
        {
            // The timer is stopped first, so no tick runs against a camera that is stopping. The
            // image fields are used without a null check, so this method must only follow a
            // successful LiveWideVisionInitLive.
            timerLiveWideVisionLive.Stop();
            if (_vcamHelper != null)
            {
                _vcamHelper.StopLive();
            }
            _liveWideVisionImage.Dragged -= standardLiveImageDragged;
            _liveWideVisionImageThumb.Dragged -= thumbnailLiveImageDragged;
            _liveWideVisionImage.Visible = false;
            _liveWideVisionImageThumb.Visible = false;
            UpdateMultiImageFrame();
            UpdateLiveWideVisionControls();
        }


        /// <summary>
        /// Live Wide Visionモードでのライブを一時的に停止します。
        /// </summary>
        private void LiveWideVisionSuspendLive()
        {
            // Unlike LiveWideVisionStopLive, this keeps the live images visible and their drag
            // handlers attached. Only LiveWideVisionResumeLive should follow it.
            timerLiveWideVisionLive.Stop();
            _vcamHelper.StopLive();
            buttonStartLiveWideVision.Enabled = false;
            buttonStopLiveWideVision.Enabled = false;
            SetLiveWideVisionVisibleEnable(false);
        }


        /// <summary>
        /// Live Wide Visionモードでのライブを再開します。
        /// </summary>
        private void LiveWideVisionResumeLive()
        {
            int width, height, size;
            JaldanixPixelFormat format;
            _vcamHelper.CamGetFrameSize(out width, out height, out size, out format);
            // If the frame geometry changed while suspended, a full stop and start is done, which
            // may ask the user to discard tiles. Otherwise the camera and timer simply restart.
            // The final control update enables the visibility box again because _vcamHelper is
            // set.
            if (_liveWideVisionImage.Width != width ||
                _liveWideVisionImage.Height != height ||
                _liveWideVisionImage.PixelFormat != format)
            {
                LiveWideVisionStopLive();
                LiveWideVisionStartLive();
            }
            else
            {
                _vcamHelper.StartLive();
                timerLiveWideVisionLive.Start();
            }
            UpdateLiveWideVisionControls();
        }


        /// <summary>
        /// キャプチャータイミング用マッチング画像
        /// </summary>
        private LiveWideVisionDibImage LiveWideVisionCaptureMatchingImage
        {
            get
            {
                // Capture-timing matching always works on the full-size image, whichever matching
                // method is configured.
                return _liveWideVisionImage;
            }
        }


        /// <summary>
        /// キャプチャータイミング用マッチングに使う画像を保持しているMultiImagePanel
        /// </summary>
        private MultiImagePanel LiveWideVisionCaptureMatchingImagePanel
        {
            get
            {
                // Because the capture matching image getter returns _liveWideVisionImage, this
                // comparison holds and the standard panel is returned.
                if (LiveWideVisionCaptureMatchingImage == _liveWideVisionImage)
                {
                    return multiImageStandard;
                }
                else
                {
                    return multiImageThumbnail;
                }
            }
        }


        /// <summary>
        /// 位置算出用マッチング画像
        /// </summary>
        private LiveWideVisionDibImage LiveWideVisionLiveMathingImage
        {
            get
            {
                // The Standard method matches on the full-size frame. Any other method matches on
                // the downscaled thumbnail, which is smaller and so cheaper to compare.
                LiveWideVisionMatchingMethod matchingMethod = LiveWideVisionConfig.MatchingMethod;
                if (matchingMethod == LiveWideVisionMatchingMethod.Standard)
                {
                    return _liveWideVisionImage;
                }
                else
                {
                    return _liveWideVisionImageThumb;
                }
            }
        }


        /// <summary>
        /// 位置算出用マッチングに使う画像を保持しているMultiImagePanel
        /// </summary>
        private MultiImagePanel LiveWideVisionLiveMatchingImagePanel
        {
            get
            {
                // The live-matching panel follows the choice of live matching image, so the
                // thumbnail panel is used for any method other than Standard.
                if (LiveWideVisionLiveMathingImage == _liveWideVisionImage)
                {
                    return multiImageStandard;
                }
                else
                {
                    return multiImageThumbnail;
                }
            }
        }


        /// <summary>
        /// 指定サイズでのLive Wide Visionモードでのライブを表示するための初期化を行います。
        /// </summary>
        /// <param name="width">フレームのサイズ</param>
        /// <param name="height">フレームのサイズ</param>
        /// <param name="pixelFormat">キャプチャー画像形式</param>
        private void LiveWideVisionInitLive(int width, int height, JaldanixPixelFormat pixelFormat)
        {
            // SetImageSize receives the computed scale before the thumbnail size is derived below
            // from _resizeScale.
            double scaledW = CalculateResizeScale(width, height);
            SetImageSize(width, height, pixelFormat, scaledW, null);
            if (_liveWideVisionImage != null)
            {
                // A change of size or format disposes the images and the live matcher together and
                // clears the indicator area. The next live capture then restores the indicator's
                // default area. The capture matcher is kept and only reconfigured below.
                if (_liveWideVisionImage.Width != width ||
                    _liveWideVisionImage.Height != height ||
                    _liveWideVisionImage.PixelFormat != pixelFormat)
                {
                    _liveWideVisionImage.Dispose();
                    _liveWideVisionImage = null;
                    _liveWideVisionImageThumb.Dispose();
                    _liveWideVisionImageThumb = null;
                    liveWideVisionLiveMatching.Dispose();
                    liveWideVisionLiveMatching = null;
                    liveWideVisionIndicatorArea = Rectangle.Empty;
                }
            }
            if (_liveWideVisionImage == null)
            {
                _liveWideVisionImage = new LiveWideVisionDibImage(width, height, pixelFormat);
                _liveWideVisionImage.DisplayRange = CommonProperties.DisplayRange;

                // The thumbnail size is the frame size times _resizeScale, clamped to at least 1
                // pixel. For example, 1600x1200 at scale 0.25 gives 400x300, and a very small
                // scale still yields a 1x1 image.
                int thumbWidth = Math.Max((int)(width * _resizeScale), 1);
                int thumbHeight = Math.Max((int)(height * _resizeScale), 1);
                _liveWideVisionImageThumb = new LiveWideVisionDibImage(thumbWidth, thumbHeight, pixelFormat);
                _liveWideVisionImageThumb.DisplayRange = CommonProperties.DisplayRange;
            }
            if (liveWideVisionLiveMatching == null)
            {
                liveWideVisionLiveMatching = new LiveWideVisionLiveMatching();
            }
            // Both matchers get the current tiling properties on every init, even when they are
            // reused, so settings changed since the last init take effect.
            liveWideVisionLiveMatching.SetTilingProperty(commonProps.TilingProperty);
            liveWideVisionLiveMatching.SetCaptureImageSize(LiveWideVisionCaptureMatchingImage.Size);

            if (liveWideVisionCaptureMathching == null)
            {
                liveWideVisionCaptureMathching = new LiveWideVisionCaptureMatching();
            }
            liveWideVisionCaptureMathching.SetTilingProperty(commonProps.TilingProperty);

            // New images start hidden. LiveWideVisionStartLive makes them visible once a frame is
            // loaded, and they become each panel's foreground image that
            // InvalidateLiveWideVisionView repaints.
            _liveWideVisionImage.Visible = false;
            _liveWideVisionImageThumb.Visible = false;
            multiImageStandard.ForeDibImage = _liveWideVisionImage;
            multiImageThumbnail.ForeDibImage = _liveWideVisionImageThumb;
        }


        /// <summary>
        /// Live Wide Visionモードでのライブ画像を１枚取得します。
        /// </summary>
        /// <param name="time">次フレームを取得するまでの時間[ms]</param>
        private void LiveWideVisionLiveCapture(out int time)
        {
            // The frame time is set to 0 on every path of this method, so the tick handler falls
            // back to its initial interval.
            time = 0;

            // データ取得
            if (_vcamHelper.CamCapture(_liveWideVisionImage.SrcImageData) != 1)
                return;
            _liveWideVisionImage.UpdateImageData();

            ImageData liveImage = Utility.MarshalPtrToImageData(_liveWideVisionImage.SrcImageData);
            ImageData liveImageThumb = Utility.MarshalPtrToImageData(_liveWideVisionImageThumb.SrcImageData);
            ResizeFilter.JaldanixResizeDib(liveImage.Scan0, liveImage.Width, liveImage.Height, (uint)liveImage.Stride,
                                      liveImageThumb.Scan0, liveImageThumb.Width, liveImageThumb.Height, (uint)liveImageThumb.Stride,
                                      (uint)liveImageThumb.BytesPerPixel, ResizeFilter.ResizeFilterMethod.Hermite);
            // The thumbnail is refreshed from the same frame before any matching, so both panels
            // stay in step.
            _liveWideVisionImageThumb.UpdateImageData();

            _liveWideVisionImage.Visible = true;
            _liveWideVisionImageThumb.Visible = true;

            // ドラッグ中は中止
            bool IsDragging = _liveWideVisionImage.IsDragging || _liveWideVisionImageThumb.IsDragging;
            // While the user drags either live image, only a repaint is done. Matching would
            // otherwise overwrite the position the user is dragging to.
            if (IsDragging)
            {
                InvalidateLiveWideVisionView();
                return;
            }

            SetLiveWideVisionOpacity();
            // An empty indicator area, as left by a fresh init, is replaced with the default area
            // before the indicator is updated from the new frame.
            if (liveWideVisionIndicatorArea.IsEmpty)
            {
                liveWideVisionIndicatorArea = LiveWideVisionIndicatorDefaultArea;
            }
            LiveWideVisionUpdateIndicator(_liveWideVisionImage.SrcImageData);

            // Without tiles or without tiling, no position matching is done and any error marker
            // is cleared. When tiling starts with no tiles, the first frame is captured right away
            // at its current position.
            if ((LiveWideVisionCaptureMatchingImagePanel.Count <= 0) ||
                !isLiveWideVisionTiling)
            {
                _liveWideVisionImage.MatchingError = false;
                _liveWideVisionImageThumb.MatchingError = false;
                if (!isLiveWideVisionTiling)
                {
                    InvalidateLiveWideVisionView();
                    return;
                }

                UpdateLiveWideVisionLiveMatchingLiveImage(LiveWideVisionLiveMathingImage);
                if (!LiveWideVisionCapture())
                {
                    // A failed first capture presses the Stop button, which ends tiling through
                    // its click handler.
                    buttonStopLiveWideVision.PerformClick();
                }
                return;
            }

            // マッチング
            Point matchingOffset = new Point(0, 0);
            LiveWideVisionDibImage liveMatchingImage = LiveWideVisionCaptureMatchingImage;

            bool bMatchingError = false;

            var standardFrame = LiveWideVisionLiveMathingImage;

            UpdateLiveWideVisionLiveMatchingLiveImage(standardFrame);
            // A false return is a hard failure: both images are marked in error and the live image
            // is not moved. A true return can still report a poor match through bMatchingError.
            if (!liveWideVisionLiveMatching.DoMatching(out matchingOffset, out bMatchingError))
            {
                _liveWideVisionImage.MatchingError = true;
                _liveWideVisionImageThumb.MatchingError = true;
                InvalidateLiveWideVisionView();
                return;
            }
            else
            {
                // The panel is redrawn immediately only when the error state flips, which avoids a
                // forced repaint on every tick.
                bool bPreErrorState = liveMatchingImage.MatchingError;
                _liveWideVisionImage.MatchingError = bMatchingError;
                _liveWideVisionImageThumb.MatchingError = bMatchingError;
                if (bPreErrorState != liveMatchingImage.MatchingError)
                {
                    InvalidateLiveWideVisionView();
                    if (multiImageStandard.Visible)
                        multiImageStandard.Update();
                    else
                        multiImageThumbnail.Update();
                }
            }

            // ベース画像の再選択
            // マッチングに失敗した場合
            if (bMatchingError && LiveWideVisionCaptureMatchingImagePanel.Count > 1)
            {
                // 編集中画像のキャプチャー画像上のインデックス
                int currentDibIndex = LiveWideVisionCaptureMatchingImagePanel.Images.IndexOf(_liveWideVisionPrevCaptureDib);

                // キャプチャー画像の参照用リストを作成
                List<ThumbDibImage> dibImages = new List<ThumbDibImage>();
                // The index found in the capture-matching panel is applied to the live-matching
                // panel's list, so both panels are expected to hold their tiles in the same order.
                dibImages.AddRange(LiveWideVisionLiveMatchingImagePanel.Images.ToArray());
                ThumbDibImage lastBaseImage = dibImages[currentDibIndex];
                // The current base is removed so it is not tried again. Its offset stays available
                // in lastBaseImage as the centre for the distance sort.
                dibImages.RemoveAt(currentDibIndex);

                // 現在画像から近い順に並び替え
                dibImages.Sort((ThumbDibImage dibX, ThumbDibImage dibY) =>
                {
                    int ax = dibX.Offset.X - lastBaseImage.Offset.X;
                    int ay = dibX.Offset.Y - lastBaseImage.Offset.Y;
                    int bx = dibY.Offset.X - lastBaseImage.Offset.X;
                    int by = dibY.Offset.Y - lastBaseImage.Offset.Y;
                    double distA = Math.Sqrt(ax * ax + ay * ay);
                    double distB = Math.Sqrt(bx * bx + by * by);
                    if (distA == distB)
                    {
                        int idxA = dibImages.IndexOf(dibX);
                        int idxB = dibImages.IndexOf(dibY);
                        return idxA.CompareTo(idxB);
                    }
                    else
                    {
                        return distA.CompareTo(distB);
                    }
                });

                // 新たにベース画像選択　＆　マッチング
                ThumbDibImage newBaseImage = null;
                // A separate matcher is used for the search, so the main matcher's base image is
                // not changed until a new base is actually found.
                using (LiveWideVisionLiveMatching matching = new LiveWideVisionLiveMatching())
                using (MatchingImageData float_image = new MatchingImageData())
                {
                    matching.SetTilingProperty(commonProps.TilingProperty);
                    matching.SetCaptureImageSize(LiveWideVisionCaptureMatchingImage.Size);

                    // 現在マッチング枠表示画像を保存しておいて
                    MatchingImageData liveImageData = liveWideVisionLiveMatching.ExtractFloatingImage();
                    try
                    {
                        // リストからベース画像が決まるまで最近傍から順に比較していく
                        matching.SetBaseImage(liveImageData);
                        foreach (ThumbDibImage dibImage in dibImages)
                        {
                            IntPtr pDibBits = IntPtr.Zero;
                            try
                            {
                                pDibBits = dibImage.GetImageData();
                                matching.UpdateLiveImage(pDibBits);
                                Point offset;
                                // Hard failures skip to the next candidate. The first candidate
                                // that matches without an error becomes the new base.
                                if (!matching.DoMatching(out offset, out bMatchingError))
                                    continue;
                                if (!bMatchingError)
                                {
                                    // ベース画像を新しいものに切り替える
                                    newBaseImage = dibImage;
                                    break;
                                }
                            }
                            finally
                            {
                                // Tile pixel data is released in the finally block, so it is freed
                                // even when the match throws or the loop breaks.
                                if (pDibBits != IntPtr.Zero)
                                    dibImage.ReleaseImageData(pDibBits);
                            }
                        }
                    }
                    finally
                    {
                        // 現在マッチング枠表示画像を元へ戻す
                        matching.SetBaseImage((MatchingImageData)null);
                        liveWideVisionLiveMatching.SetFloatingImage(liveImageData);
                    }
                }

                // ベース画像が見つかったら
                if (newBaseImage != null)
                {
                    // キャプチャータイミング用マッチングのベース画像をセット
                    int indexBase = LiveWideVisionLiveMatchingImagePanel.Images.IndexOf(newBaseImage);
                    LiveWideVisionChangeBaseImage(indexBase);

                    // 再度、マッチング
                    if (!liveWideVisionLiveMatching.DoMatching(out matchingOffset, out bMatchingError))
                    {
                        _liveWideVisionImage.MatchingError = true;
                        _liveWideVisionImageThumb.MatchingError = true;
                        InvalidateLiveWideVisionView();
                        return;
                    }
                }

                // 再度マッチング結果をセット
                bool bPreErrorState = liveMatchingImage.MatchingError;
                _liveWideVisionImage.MatchingError = bMatchingError;
                _liveWideVisionImageThumb.MatchingError = bMatchingError;
                if (bPreErrorState != liveMatchingImage.MatchingError)
                {
                    InvalidateLiveWideVisionView();
                }
            }
            // ベース画像の再選択、ここまで

            Point newOffset = _liveWideVisionPrevCaptureDib.Offset;
            newOffset.Offset(matchingOffset);
            if (liveMatchingImage.Offset != newOffset)
            {
                // 画像の移動
                liveMatchingImage.Offset = newOffset;
                if (liveMatchingImage == _liveWideVisionImage)
                {
                    // Offsets are converted between panels by the resize scale and truncated. With
                    // scale 0.25, a full-size offset of (810,403) becomes (202,100) in the
                    // thumbnail, and a division converts back the other way.
                    int newX = (int)(_resizeScale * newOffset.X);
                    int newY = (int)(_resizeScale * newOffset.Y);
                    _liveWideVisionImageThumb.Offset = new Point(newX, newY);
                }
                else
                {
                    int newX = (int)(newOffset.X / _resizeScale);
                    int newY = (int)(newOffset.Y / _resizeScale);
                    _liveWideVisionImage.Offset = new Point(newX, newY);
                }

                multiImageStandard.UpdateFrame();
                multiImageThumbnail.UpdateFrame();

                // 画像の表示位置スクロール
                if (imageZoomControl.ButtonZoomFit.Checked)
                {
                    UpdateMagnification();

                    if (multiImageStandard.Visible)
                        multiImageStandard.UpdateFrame();
                    else
                        multiImageThumbnail.UpdateFrame();
                }
                else
                {
                    // Without zoom-to-fit, each panel scrolls to centre the overlap between the
                    // newest tile and the live image.
                    Rectangle updateRect = Rectangle.Intersect(multiImageStandard[multiImageStandard.Count - 1].Bounds, _liveWideVisionImage.Bounds);
                    multiImageStandard.ScrollToCenter(updateRect);
                    updateRect = Rectangle.Intersect(multiImageThumbnail[multiImageThumbnail.Count - 1].Bounds, _liveWideVisionImageThumb.Bounds);
                    multiImageThumbnail.ScrollToCenter(updateRect);
                }

                // 移動距離判定して、一定以上ならキャプチャーを行う
                if (isLiveWideVisionTiling && !bMatchingError)
                {
                    int moveX = Math.Abs(matchingOffset.X);
                    int moveY = Math.Abs(matchingOffset.Y);
                    int captureSizeX = (int)(liveMatchingImage.Width * LiveWideVisionConfig.CaptureOverlapSizeLow);
                    if (captureSizeX < commonProps.TilingProperty.TemplateSize)
                    {
                        captureSizeX = commonProps.TilingProperty.TemplateSize;
                    }
                    int captureSizeY = (int)(liveMatchingImage.Height * LiveWideVisionConfig.CaptureOverlapSizeLow);
                    if (captureSizeY < commonProps.TilingProperty.TemplateSize)
                    {
                        captureSizeY = commonProps.TilingProperty.TemplateSize;
                    }
                    if ((moveX >= captureSizeX) || (moveY >= captureSizeY))
                    {
                        LiveWideVisionCapture();
                    }
                }
            }
        }


        /// <summary>
        /// Live Wide VisionでのLive用タイマーの時間経過を処理します。
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">状態</param>
        private void timerLiveWideVisionLive_Tick(object sender, EventArgs e)
        {
            // The timer is held while a tick runs, so a slow frame or a modal prompt cannot start
            // a second tick. A frame-size read that does not return 1 restarts the timer and skips
            // this tick.
            timerLiveWideVisionLive.Stop();
            int width, height, size;
            JaldanixPixelFormat format;
            if (_vcamHelper.CamGetFrameSize(out width, out height, out size, out format) != 1)
            {
                timerLiveWideVisionLive.Start();
                return;
            }
            // MEMO カメラモードの時はマッチングは常に行うため、キャプチャー２値化チェックのOFF/ONじゃなく、実際の画像フォーマットで見る
            JaldanixPixelFormat captureFormat = format;
            if ((format == JaldanixPixelFormat.Format24bppRgb) && (commonProps.CaptureProp.CaptureFileNameProperties.FormatMode != 2))
            {
                captureFormat = JaldanixPixelFormat.Format8bppIndexed;
            }
            // The same size and format check as at start. A change here, for example a camera
            // resolution change or a switch of the format setting, reinitialises the live images.
            if (_liveWideVisionImage.Width != width ||
                _liveWideVisionImage.Height != height ||
                _liveWideVisionImage.PixelFormat != format ||
                liveWideVisionPixelFormat != captureFormat)    // 上記の理由で比較対象にキャプチャー２値化チェックのチェック状態をキャッシュしている
            {
                if (LiveWideVisionCaptureMatchingImagePanel.Count > 0)
                {
                    if (ETMessageBox.Show(this, MessageResource.LiveImageResolutionChanged, Text,
                                              MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                                              MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                    {
                        // Declining unchecks the box, which stops live, and returns before the try
                        // block. The timer is therefore left stopped.
                        ultraCheckLiveWideVisionVisible.Checked = false;
                        ETMessageBox.Show(this, MessageResource.LiveWideVisionLiveSopped, Text);
                        return;
                    }
                    ClearAllCaptureImages(true);
                }
                liveWideVisionPixelFormat = captureFormat;  // 次回の比較用にキャプチャー２値化チェックのチェック状態を更新
                LiveWideVisionInitLive(width, height, format);
            }
            try
            {
                int nextFrameTime;
                LiveWideVisionLiveCapture(out nextFrameTime);
                // The next interval is the larger of the initial interval and the time reported by
                // the capture.
                if (LiveWideVisionTimerInitInterval < nextFrameTime)
                {
                    timerLiveWideVisionLive.Interval = nextFrameTime;
                }
                else
                {
                    timerLiveWideVisionLive.Interval = LiveWideVisionTimerInitInterval;
                }
            }
            finally
            {
                timerLiveWideVisionLive.Start();
            }
        }


        /// <summary>
        /// Live Wide Visionモードで現在のライブ位置に画像をキャプチャーします。
        /// </summary>
        /// <returns>正常終了ならtrue</returns>
        private bool LiveWideVisionCapture()
        {
            // The time of the first tile is recorded when the panel is still empty.
            if (LiveWideVisionCaptureMatchingImagePanel.Count <= 0)
            {
                _firstCaptureDate = DateTime.Now;
            }

            // マッチング
            LiveWideVisionDibImage liveWideVisionCaptureMatchingImage = LiveWideVisionCaptureMatchingImage;
            // The source data is matched when it already has the cached capture format. Otherwise
            // the converted display image is used, so tiles and live frames are compared in the
            // same format.
            if (liveWideVisionPixelFormat == liveWideVisionCaptureMatchingImage.PixelFormat)
            {
                liveWideVisionCaptureMathching.SetFloatingImage(liveWideVisionCaptureMatchingImage.SrcImageData);
            }
            else
            {
                liveWideVisionCaptureMathching.SetFloatingImage(liveWideVisionCaptureMatchingImage.ImageData.DisplayImage);
            }
            // When tiles exist, the position estimate relative to the last tile is refined by the
            // capture matcher. For example, a base at (1000,0) and a live image at (1320,5) give
            // relative (320,5). A refined result of (318,4) then places the image at (1318,4), and
            // the other panel's image is scaled to match.
            if (LiveWideVisionCaptureMatchingImagePanel.Count > 0)
            {
                Point baseOffset = _liveWideVisionPrevCaptureDib.Offset;
                Point offset = liveWideVisionCaptureMatchingImage.Offset;
                Point relative = new Point(offset.X - baseOffset.X, offset.Y - baseOffset.Y);
                Point matchingOffset;
                liveWideVisionCaptureMathching.DoMatching(relative, out matchingOffset);
                offset = baseOffset;
                offset.Offset(matchingOffset);
                liveWideVisionCaptureMatchingImage.Offset = offset;
                if (liveWideVisionCaptureMatchingImage == _liveWideVisionImage)
                {
                    _liveWideVisionImageThumb.Offset = new Point((int)(offset.X * _resizeScale), (int)(offset.Y * _resizeScale));
                }
                else
                {
                    _liveWideVisionImage.Offset = new Point((int)(offset.X / _resizeScale), (int)(offset.Y / _resizeScale));
                }
            }

            // マッチングに使ったライブ画像を保存しておいて
            liveWideVisionLiveMatching.Capture();

            liveWideVisionCaptureMathching.Capture();

            // The image passed is whichever of display or source has the cached capture format,
            // for both the full-size and thumbnail versions, placed at the full-size offset. A
            // false return leaves the base tile unchanged.
            if (!AddCaptureImage(liveWideVisionCaptureMatchingImage.ImageData.DisplayImagePixelFormat == liveWideVisionPixelFormat ? liveWideVisionCaptureMatchingImage.ImageData.DisplayImage : liveWideVisionCaptureMatchingImage.ImageData.SrcImage,
                                 _liveWideVisionImageThumb.ImageData.DisplayImagePixelFormat == liveWideVisionPixelFormat ? _liveWideVisionImageThumb.ImageData.DisplayImage : _liveWideVisionImageThumb.ImageData.SrcImage, _liveWideVisionImage.Offset))
            {
                return false;
            }

            // 追加した画像を次のベース画像にする
            LiveWideVisionSetLastCaptureImageFrame();
            // The new tile becomes the base for later matching. Both live images snap to the new
            // tile's offset, so the next matching offset starts from zero movement.
            _liveWideVisionPrevCaptureDib = LiveWideVisionCaptureMatchingImagePanel[LiveWideVisionCaptureMatchingImagePanel.Count - 1];
            _liveWideVisionImage.Offset = multiImageStandard[multiImageStandard.Count - 1].Offset;
            _liveWideVisionImageThumb.Offset = multiImageThumbnail[multiImageThumbnail.Count - 1].Offset;
            if (imageZoomControl.ButtonZoomFit.Checked)
            {
                UpdateMagnification();
            }
            else
            {
                multiImageStandard.ScrollToCenter(_liveWideVisionImage.Bounds);
                multiImageThumbnail.ScrollToCenter(_liveWideVisionImageThumb.Bounds);
            }
            // The newest tile is marked as the base in both panels, and the pair view is
            // invalidated so it redraws the new pairing.
            multiImageStandard.BaseImageIndex = multiImageStandard.Count - 1;
            multiImageThumbnail.BaseImageIndex = multiImageThumbnail.Count - 1;
            matchingPare.Invalidate(true);
            UpdateLiveWideVisionControls();
            return true;
        }


        /// <summary>
        /// Live Wide Visionモードでキャプチャー開始します。
        /// </summary>
        private void LiveWideVisionStartTiling()
        {
            isLiveWideVisionTiling = true;
            // The file naming settings and JPEG quality are taken only when no tiles exist. A set
            // already in progress keeps the settings it started with.
            if (multiImageStandard.Images.Count <= 0)
            {
                captureFileNameCreator.SetProperties(commonProps.CaptureProp.CaptureFileNameProperties);
                captureJpegFileQuality = commonProps.CaptureProp.CaptureFileNameProperties.JpegQuality;
            }
            UpdateLiveWideVisionControls();
        }


        /// <summary>
        /// Live Wide Visionモードでキャプチャー停止します。
        /// </summary>
        private void LiveWideVisionStopTiling()
        {
            // Only the flag changes, and live keeps running. Ticks then skip matching and
            // capturing until tiling restarts.
            isLiveWideVisionTiling = false;
            UpdateLiveWideVisionControls();
        }


        /// <summary>
        /// Live Wide Visionモードでのタイリングプロパティを設定します。
        /// </summary>
        private void SetLiveWideVisionTilingProperty()
        {
            // Each matcher is updated only if it exists. A matcher created later receives the
            // properties in LiveWideVisionInitLive.
            if (liveWideVisionLiveMatching != null)
            {
                liveWideVisionLiveMatching.SetTilingProperty(commonProps.TilingProperty);
            }
            if (liveWideVisionCaptureMathching != null)
            {
                liveWideVisionCaptureMathching.SetTilingProperty(commonProps.TilingProperty);
            }
        }


        /// <summary>
        /// 表示部の再描画を行います。
        /// </summary>
        private void InvalidateLiveWideVisionView()
        {
            // Only the visible panel is invalidated, and only over the screen area of its
            // foreground live image, which keeps per-frame repaints small.
            var listLocal = multiImageStandard.Visible ? multiImageStandard : multiImageThumbnail;
            Rectangle r = listLocal.ImagePosToScreenPos(listLocal.ForeDibImage.Bounds);
            listLocal.Invalidate(r);
        }


        /// <summary>
        /// Live表示不透明度を設定します
        /// </summary>
        private void SetLiveWideVisionOpacity()
        {
            // The track value is taken as a percentage and mapped to 0-255, then truncated. A
            // value of 50 gives 127.5, which becomes 127.
            byte nOpacity = (byte)(trackLiveOpacity.Value / 100f * 255f);
            _liveWideVisionImage.Opacity = nOpacity;
            _liveWideVisionImageThumb.Opacity = nOpacity;
        }


        /// <summary>
        /// Live Wide Visionモードのコントロールの状態を更新します。
        /// </summary>
        private void UpdateLiveWideVisionControls()
        {
            // Without a camera helper every live control is disabled. With one, start, stop,
            // capture, opacity and focus indicator depend on the visibility box and the tiling
            // flag.
            if (_vcamHelper == null)
            {
                buttonStartLiveWideVision.Enabled = false;
                buttonStopLiveWideVision.Enabled = false;
                buttonLiveWideVisionCapture.Enabled = false;
                SetLiveWideVisionVisibleEnable(false);
                trackLiveOpacity.Enabled = false;
                pnlFocusIndicator.Enabled = false;
            }
            else
            {
                SetLiveWideVisionVisibleEnable(true);
                if (ultraCheckLiveWideVisionVisible.Checked)
                {
                    buttonStartLiveWideVision.Enabled = !isLiveWideVisionTiling;
                    buttonStopLiveWideVision.Enabled = isLiveWideVisionTiling;
                    buttonLiveWideVisionCapture.Enabled = isLiveWideVisionTiling;
                    trackLiveOpacity.Enabled = true;
                    pnlFocusIndicator.Enabled = true;
                }
                else
                {
                    buttonStartLiveWideVision.Enabled = false;
                    buttonStopLiveWideVision.Enabled = false;
                    buttonLiveWideVisionCapture.Enabled = false;
                    trackLiveOpacity.Enabled = false;
                    pnlFocusIndicator.Enabled = false;
                }
            }
            ultraButtonLiveWideVisionClearAll.Enabled = (LiveWideVisionCaptureMatchingImagePanel.Count > 0);
            // Removing a single tile is allowed only when tiles exist and tiling is stopped, so
            // the base tile cannot vanish during automatic capture.
            ultraButtonLiveWideVisionClearOne.Enabled = (LiveWideVisionCaptureMatchingImagePanel.Count > 0) ? !isLiveWideVisionTiling : false;
        }


        /// <summary>
        /// Live Wide Visionモードで使われるコントロールのVisibleのEnble状態を変更します。
        /// </summary>
        /// <param name="enable">Enable状態</param>
        private void SetLiveWideVisionVisibleEnable(bool enable)
        {
            // Nothing is done when the enabled state already matches, so the handler is not
            // detached and reattached needlessly.
            if (ultraCheckLiveWideVisionVisible.Enabled == enable)
            {
                return;
            }

            bool check = ultraCheckLiveWideVisionVisible.Checked;
            // The handler is detached while the enabled state changes and the saved check state is
            // re-applied. Any change to Checked here therefore cannot start or stop live.
            ultraCheckLiveWideVisionVisible.CheckedChanged -= new EventHandler(ultraCheckLiveWideVisionVisible_CheckedChanged);
            try
            {
                ultraCheckLiveWideVisionVisible.Enabled = enable;
                ultraCheckLiveWideVisionVisible.Checked = check;
            }
            finally
            {
                ultraCheckLiveWideVisionVisible.CheckedChanged += new EventHandler(ultraCheckLiveWideVisionVisible_CheckedChanged);
            }
        }


        /// <summary>
        /// 指定した画像をLive Wide Vision Matching Live画像に設定します。
        /// </summary>
        /// <param name="image">LiveMatchingに設定する画像</param>
        private void UpdateLiveWideVisionLiveMatchingLiveImage(LiveWideVisionDibImage image)
        {
            // The same format rule as in LiveWideVisionCapture, so the live matcher compares
            // frames in the format tiles are stored in.
            if (liveWideVisionPixelFormat == image.PixelFormat)
            {
                liveWideVisionLiveMatching.UpdateLiveImage(image.SrcImageData);
            }
            else
            {
                liveWideVisionLiveMatching.UpdateLiveImage(image.ImageData.DisplayImage);
            }
        }

        #endregion


        #region Event Handlers

        /// <summary>
        /// Live WideVisionのチェック状態を変更する際の処理
        /// </summary>
        /// <param name="sender">イベント起因オブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void ultraCheckLiveWideVisionVisible_CheckedChanged(object sender, EventArgs e)
        {
            if (ultraCheckLiveWideVisionVisible.Checked)
            {
                // When start fails or the user declines, the box is unchecked again. Setting an
                // already unchecked box raises no second event.
                if (!LiveWideVisionStartLive())
                {
                    ultraCheckLiveWideVisionVisible.Checked = false;
                    return;
                }
            }
            else
            {
                LiveWideVisionStopLive();
            }
        }


        /// <summary>
        /// Live WideVisionのAuto Startボタンを押したときの処理
        /// </summary>
        /// <param name="sender">イベント起因オブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void buttonStartLiveWideVision_Click(object sender, EventArgs e)
        {
            LiveWideVisionStartTiling();
        }


        /// <summary>
        /// Live WideVisionのAuto Stopボタンを押したときの処理
        /// </summary>
        /// <param name="sender">イベント起因オブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void buttonStopLiveWideVision_Click(object sender, EventArgs e)
        {
            LiveWideVisionStopTiling();
        }


        /// <summary>
        /// Live WideVisionのCaptureボタンを押したときの処理
        /// </summary>
        /// <param name="sender">イベント起因オブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void buttonLiveWideVisionCapture_Click(object sender, EventArgs e)
        {
            // The timer is held so a tick cannot interleave with a manual capture. It restarts
            // only if live is still shown.
            timerLiveWideVisionLive.Stop();
            try
            {
                UpdateLiveWideVisionLiveMatchingLiveImage(LiveWideVisionLiveMathingImage);
                LiveWideVisionCapture();
            }
            finally
            {
                if (ultraCheckLiveWideVisionVisible.Checked)
                {
                    timerLiveWideVisionLive.Start();
                }
            }
        }


        /// <summary>
        /// Live WideVisionのClearAllボタンを押したときの処理
        /// </summary>
        /// <param name="sender">イベント起因オブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void ultraButtonLiveWideVisionClearAll_Click(object sender, EventArgs e)
        {
            ClearAllCaptureImages(false);

            // The zoom is refitted only when tiling is off. During tiling the next captured frame
            // drives the view.
            if (!isLiveWideVisionTiling)
            {
                multiImageZoomController.UpdateMagnification(null, null, false);
            }
        }


        /// <summary>
        /// Live WideVisionのOnceボタンを押したときの処理
        /// </summary>
        /// <param name="sender">イベント起因オブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void ultraButtonLiveWideVisionClearOne_Click(object sender, EventArgs e)
        {
            // Pointing both panels' floating index at their last image makes DeleteSelectedImage
            // act on the newest tile in each panel.
            multiImageThumbnail.FloatingImageIndex = multiImageThumbnail.Images.Count - 1;
            multiImageStandard.FloatingImageIndex = multiImageStandard.Images.Count - 1;
            DeleteSelectedImage();
        }

        #endregion
    }
}
