/*
 * Covers three parts of the stage window: changing the display range and re-rendering map
 * thumbnails, homing the stage axes, and highlighting map grids on hover. The display-range
 * handler pauses live view and grabs one frame for the range dialog. It applies the chosen range
 * to the live and one-shot images. It then re-renders thumbnails of 16-bit gray TIFF map images on
 * a background worker, writing each BMP through the worker's Invoke. Homing runs XY first and Z
 * second in one worker, sharing one progress bar. CreateReturnToOriginOperation picks the operator
 * for each controller.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using eTiling.Calibration;
using eTiling.CaptureFileNames;
using eTiling.Imaging;
using eTiling.Microscope;
using eTiling.Resources;
using eTiling.Stage.Operation;
using MiraTo.Imaging;
using eTiling;
using Logging;
using MiraTo;
using MiraTo.Camera;
using MiraTo.Imaging.Persister;

namespace eTiling.Stage
{
    public partial class FormStageMain : Form, IMicroscopeListener, eTiling.Stage.OperationDevice.IStageControlWindow
    {
        #region 定数
        private static readonly Point DefaultLocation = new Point(10, 10);
        #endregion 定数

        /// <summary>
        /// Pairs the project file path with the worker that loads it, so both can be passed as one
        /// argument.
        /// </summary>
        private class AsyncLoadProjectFileArgs
        {
            public string ProjectFilePath;
            public BackgroundWorkerET BackgroundWorker;
        }

        private void btnDisplayRange_Click(object sender, EventArgs e)
        {
            // The live state is saved so the outer finally restarts the timer on every exit,
            // including a cancelled dialog or a missing project folder.
            bool live = _timerLive.Enabled;
            if (live)
            {
                _timerLive.Stop();
            }
            try
            {
                // A fresh frame is captured so the dialog works on the current image rather than a
                // stale buffer.
                _vcamHelper.CamCaptureOneShot(_oneShotImage.SrcImage);
                using (FormImageDisplayRange frm =
                    new FormImageDisplayRange(_oneShotImage.SrcImage, CommonProperties.DisplayRange))
                {
                    // Cancelling leaves CommonProperties.DisplayRange and all images untouched;
                    // the outer finally still restarts live view.
                    if (frm.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    CommonProperties.DisplayRange = frm.DisplayRange;
                }
                _liveImage.DisplayRange = CommonProperties.DisplayRange;
                this.stagePanel.UpdateImage();
                // When live and one-shot are the same object, the assignment above already updated
                // it.
                if (_liveImage != _oneShotImage)
                {
                    _oneShotImage.DisplayRange = CommonProperties.DisplayRange;
                }

                // Without a project folder there are no saved map thumbnails to regenerate, so
                // only the live display changes.
                if (string.IsNullOrEmpty(this._strProjectFolderPath))
                {
                    return;
                }

                string thumbnailFolder = Path.Combine(this._strProjectFolderPath, ThumbnailFolderNameForRestore);
                MiraTo.Imaging.Utility.MarshalPtrToImageData(this._oneShotImage.SrcImage);

                //画像再変換
                ETImageData imageData = null;
                // imageData is one conversion buffer reused across map images, and the inner
                // finally disposes it. It is declared outside the worker lambda so that finally
                // can reach it.
                try
                {
                    BackgroundWorkerET bgw = new BackgroundWorkerET();
                    bgw.ProgressDialogMessageText = "Update preview";
                    bgw.DoWork(
                        (args) =>
                        {
                            // Runs on the worker thread; only the file save and DIB swap are
                            // pushed through bgw.Invoke.
                            foreach (MapImage mapImg in this.mapViewPanel.MapImages)
                            {
                                ThumbDibImage thumbDib = mapImg.Image;
                                ImageFileData imageFileData = thumbDib.ImageFileData;
                                JaldanixImageFileType imageType = JaldanixImagePersister.GetFileTypeFromFileName(imageFileData.TextureFilePath);
                                if (imageType == JaldanixImageFileType.TIFF)
                                {
                                    using (TiffImageData tiffImageData = new TiffImageData(imageFileData.TextureFilePath))
                                    {
                                        // Only 16bpp gray TIFFs are re-rendered. This continue
                                        // also skips the thumbnail copy below, as does any
                                        // non-TIFF file.
                                        if (tiffImageData.ImagePixelFormat != JaldanixPixelFormat.F16bppGray)
                                            continue;
                                        tiffImageData.LoadImageData();
                                        if (imageData != null)
                                        {
                                            // The buffer is recreated when size or pixel format
                                            // changes. For example, a 2048x2048 image followed by
                                            // a 1024x1024 one disposes and rebuilds it; two
                                            // 2048x2048 images in a row reuse it.
                                            if (imageData.ImageWidth != tiffImageData.ImageWidth ||
                                                imageData.ImageHeight != tiffImageData.ImageHeight ||
                                                imageData.SrcImagePixelFormat != tiffImageData.ImagePixelFormat)
                                            {
                                                imageData.Dispose();
                                                imageData = null;
                                            }
                                        }
                                        if (imageData == null)
                                        {
                                            // The display range is set only when the buffer is
                                            // created; on reuse the range from creation stays,
                                            // which is the same CommonProperties value during this
                                            // loop.
                                            imageData = new ETImageData(tiffImageData.ImageData, false);
                                            imageData.DisplayRange = CommonProperties.DisplayRange;
                                        }
                                        else
                                        {
                                            imageData.SrcImage = tiffImageData.ImageData;
                                        }
                                        // Recomputes DisplayImage from the new source, so the
                                        // thumbnail reflects the newly chosen range.
                                        imageData.UpdateImage();
                                        ImageData displayImageData = MiraTo.Imaging.Utility.MarshalPtrToImageData(imageData.DisplayImage);
                                        // The shared _pThumbImage buffer is reallocated for every
                                        // image, sized by CalculateThumbImageSize and taking the
                                        // display image's pixel format.
                                        Size sizeNew = CalculateThumbImageSize(imageData.ImageSize);
                                        _pThumbImage.AllocMemory(sizeNew.Width, sizeNew.Height, displayImageData.PixelFormat, null);
                                        ImageData newImageData = _pThumbImage.SrcImageData;
                                        // Both strides are passed so row padding in either buffer
                                        // is respected while Hermite-resampling down to thumbnail
                                        // size.
                                        ResizeFilter.JaldanixResizeDib(displayImageData.Scan0,
                                                displayImageData.Width,
                                                displayImageData.Height,
                                                (uint)displayImageData.Stride,
                                                newImageData.Scan0,
                                                newImageData.Width,
                                                newImageData.Height,
                                                (uint)newImageData.Stride,
                                                (uint)newImageData.BytesPerPixel,
                                                ResizeFilter.ResizeFilterMethod.Hermite);

                                        // TIFF pixel data is freed as soon as the thumbnail is
                                        // resized, before the file work, to keep memory low across
                                        // many images.
                                        tiffImageData.ReleaseImageData();
                                        string thumbImageFilePath = thumbDib.FileMapDIB.FilePath;
                                        // Detaching the mapped DIB first releases the old mapping
                                        // before the BMP at the same path is overwritten; the new
                                        // file is then mapped and attached.
                                        bgw.Invoke(new MethodInvoker(() =>
                                        {
                                            thumbDib.ReplaceFMDib(null);
                                            JaldanixCommon.JaldanixSaveImageDataToBmp(_pThumbImage.SrcImagePtr, thumbImageFilePath);
                                            FileMapDIB thumbDibNew = new FileMapDIB(thumbImageFilePath);
                                            thumbDib.ReplaceFMDib(thumbDibNew);
                                        }));
                                    }

                                    //作成したプレビュー画像コピー保存。
                                    string thumbnailFilename = Path.Combine(thumbnailFolder, Path.GetFileName(thumbDib.FileMapDIB.FilePath));
                                    // The restore copy only overwrites a thumbnail that already
                                    // exists there; it never adds new files to that folder.
                                    if (File.Exists(thumbnailFilename))
                                    {
                                        File.Copy(thumbDib.FileMapDIB.FilePath, thumbnailFilename, true);
                                    }
                                }// if
                            }// foreach
                        }, null, false);

                }
                finally
                {
                    // Runs even if the worker throws, so the conversion buffer is freed and the
                    // map is redrawn with whatever thumbnails were replaced.
                    if (imageData != null)
                    {
                        imageData.Dispose();
                        imageData = null;
                    }
                    this.mapViewPanel.UpdateFrame();
                }
            }
            finally
            {
                if (live)
                {
                    _timerLive.Start();
                }
            }
        }


        /// <summary>
        /// Homing runs once; a failure is reported and not retried.
        /// </summary>
        private void btnReturnOrigin_Click(object sender, EventArgs e)
        {
            // [!] リトライなく 原点復帰実行
            this.ReturnToOrigin();
        }


        /// <summary>
        /// Homes the XY stage, then the Z stage, in one background job and shows any failure
        /// afterwards. bg.Result is read straight after DoWork returns, so the failure dialog sees
        /// the finished job. The wait cursor is restored in finally whatever happens.
        /// </summary>
        private void ReturnToOrigin()
        {
            Cursor oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // 原点復帰ワーカー作成.
                BackgroundWorkerET bg = new BackgroundWorkerET();

                // プログレス通知クラス作成.
                BackgroundWorkerPercentProgress progress = new BackgroundWorkerPercentProgress(bg);

                bg.ProgressDialogMessageText = "Return to origin";

                // スレッド開始
                bg.DoWork(
                    (args) =>
                    {
                        // XYステージの原点復帰.
                        if (_stageCtrler != null)
                        {
                            BackgroundWorkerPercentProgress xyProgress;
                            // Progress is split across axes when a Z controller is present. With
                            // XYZ, XY takes 66 and Z 33 (99 of 100); with Y disabled, X takes 50
                            // and Z 50. Without Z, XY uses the whole bar.
                            if (this.IsUseZStageController)
                            {
                                if (this.commonProps.StageProp.YAxisDisabled)
                                {
                                    // Xステージのみ
                                    xyProgress = progress.AddNewChild(50);
                                }
                                else
                                {
                                    // XYステージ
                                    xyProgress = progress.AddNewChild(66);
                                }
                            }
                            else
                            {
                                // プログレスは100%全部使う
                                xyProgress = progress;
                            }
                            // A Cancel from XY ends the job without a failure. Timeout fails with
                            // the timeout text; any other non-success result fails with an empty
                            // message, so only the generic text is shown.
                            var result = CreateReturnToOriginOperation(_stageCtrler).Execute(xyProgress);

                            switch (result)
                            {
                                case ReturnToOriginOperatorResult.Success:
                                    // 処理継続
                                    break;
                                case ReturnToOriginOperatorResult.Cancel:
                                    return;
                                case ReturnToOriginOperatorResult.Timeout:
                                    bg.Failed(MessageResource.TimeoutError);
                                    return;
                                default:
                                    bg.Failed(string.Empty);
                                    return;
                            }
                        }

                        // キャンセルされていたら戻る
                        if (bg.Canceled)
                        {
                            return;
                        }

                        // Zステージの原点復帰.
                        if (this.IsUseZStageController)
                        {
                            // プログレス計算
                            BackgroundWorkerPercentProgress zProgress;
                            // With Z only, Z homing gets the whole progress bar.
                            if (_stageCtrler == null)
                            {
                                // プログレスは100%全部使う
                                zProgress = progress;
                            }
                            else
                            {
                                if (commonProps.StageProp.YAxisDisabled)
                                {
                                    // XZ
                                    zProgress = progress.AddNewChild(50);
                                }
                                else
                                {
                                    // XYZ
                                    zProgress = progress.AddNewChild(33);
                                }
                            }

                            // 原点復帰実行
                            var result = CreateReturnToOriginOperation(_stageCtrlerZ).Execute(zProgress);

                            // Unlike the XY phase, a Z Cancel counts as success. Any unlisted
                            // result ends the job without marking it failed.
                            switch (result)
                            {
                                case ReturnToOriginOperatorResult.Success:
                                case ReturnToOriginOperatorResult.Cancel:
                                    // 処理継続
                                    break;
                                case ReturnToOriginOperatorResult.Error:
                                    bg.Failed(string.Empty);
                                    return;
                                case ReturnToOriginOperatorResult.Timeout:
                                    bg.Failed(MessageResource.TimeoutError);
                                    return;
                                default:
                                    return;
                            }
                        }
                    },
                    null,
                    allowCancel: true);

                // 終了警告.
                if (bg.Result == BackgroundWorkerResults.Failuer)
                {
                    StringBuilder errorMessage = new StringBuilder();
                    errorMessage.Append(MessageResource.ProcessingFailed);
                    if (!string.IsNullOrEmpty(bg.ErrorMessage))
                    {
                        errorMessage.Append(" : ");
                        errorMessage.Append(bg.ErrorMessage);
                    }

                    ETMessageBox.Show(errorMessage.ToString(), MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            finally
            {
                Cursor.Current = oldCursor;
            }
        }


        /// <summary>
        /// Picks the homing operator for a controller. With a dummy controller, the pushing-force
        /// setting alone chooses the force operator. A real StageController gets the force operator
        /// only when the setting is on and the model is CHUO_QT_ADM3. Every other case gets the
        /// plain ReturnToOriginOperator. Missing axis settings are replaced by a default
        /// StageAxisSettings.
        /// </summary>
        private eTiling.Stage.Operation.IReturnToOriginOperator CreateReturnToOriginOperation(IStageController stageCtrler)
        {
            if (stageCtrler is DummyStageController)
            {
                DummyStageController dummyCtrl = (DummyStageController)stageCtrler;
                if (this.commonProps.StageProp.ReturnOrgByPushingForce)
                {
                    return new eTiling.Stage.Operation.QTReturnToOriginByPushingForceOperator(
                        stageCtrler,
                        dummyCtrl.AxisSettings == null ? new StageAxisSettings() : dummyCtrl.AxisSettings,
                        this.commonProps.StageProp);
                }
                else
                {
                    return new eTiling.Stage.Operation.ReturnToOriginOperator(stageCtrler, this.commonProps.StageProp);
                }
            }
            else if (this.commonProps.StageProp.ReturnOrgByPushingForce && stageCtrler is StageController)
            {
                var forceCtrler = (StageController)stageCtrler;
                ModelOfStage model = forceCtrler.Model;
                if (model == ModelOfStage.CHUO_QT_ADM3)
                {
                    return new eTiling.Stage.Operation.QTReturnToOriginByPushingForceOperator(
                      forceCtrler,
                      forceCtrler.AxisSettings == null ? new StageAxisSettings() : forceCtrler.AxisSettings,
                      this.commonProps.StageProp);
                }
                else
                {
                    return new eTiling.Stage.Operation.ReturnToOriginOperator(forceCtrler, this.commonProps.StageProp);
                }
            }
            else
            {
                return new eTiling.Stage.Operation.ReturnToOriginOperator(stageCtrler, this.commonProps.StageProp);
            }
        }
        /// <summary>
        /// All hover flags are cleared first, so at most one grid stays highlighted.
        /// </summary>
        private void mapViewPanel_MouseMove(object sender, MouseEventArgs e)
        {
            foreach (MapGrid grid in this.mapViewPanel.Grids)
            {
                grid.Hover = false;
            }

            foreach (MapGrid grid in this.mapViewPanel.Grids)
            {
                // Grid bounds are in image coordinates and are converted to screen space before
                // the hit test. The break means the first matching grid wins where grids overlap.
                if (this.mapViewPanel.ImagePosToScreenPos(grid.Bounds).Contains(e.Location))
                {
                    grid.Hover = true;
                    break;
                }
            }
            // Repaints so the hover change shows at once.
            this.mapViewPanel.Invalidate();
        }

        /// <summary>
        /// Clears every map grid's hover flag and repaints, so no highlight lingers after the
        /// pointer leaves.
        /// </summary>
        private void stagePanel_MouseLeave(object sender, EventArgs e)
        {
            foreach (MapGrid grid in this.mapViewPanel.Grids)
            {
                grid.Hover = false;
            }
            this.mapViewPanel.Invalidate();
        }
    }
}
