/*
 * Runs a complete automatic stage scan from the UI thread. It checks the inputs, prepares a
 * project folder (or a demo folder) and checks free disk space. It then places placeholder
 * thumbnails in the map view and captures every position on a BackgroundWorkerET through
 * PositionScanVector. After capture, DoFocusComposite can merge the Z slices of each position, and
 * DetailMatch can refine image offsets group by group. The final bounds are then written to the
 * project folder as tiling project files, position lists, restore thumbnails, scan state and
 * calibration files. DoShading is a separate static helper that returns a new shaded image
 * pointer, or IntPtr.Zero when it produces nothing.
 */
using Logging;
using eTiling.AutoFocus;
using eTiling.CaptureFileNames;
using eTiling.CustomControls;
using eTiling.FocusComposite;
using eTiling.Imaging;
using eTiling.Microscope;
using eTiling.Resources;
using eTiling.Stage;
using eTiling.Stage.OperationDevice;
using MiraTo;
using MiraTo.Camera;
using MiraTo.Imaging;
using MiraTo.Imaging.Persister;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace eTiling.Stage
{
    public partial class FormStageMain : Form, IMicroscopeListener, IStageControlWindow
    {
        #region scanWoker
        /// <summary>
        /// スキャン開始
        /// </summary>
        /// <returns>処理の成功,失敗</returns>
        private bool ScanWorkerImpl()
        {
            // GetPositionsToScan is called again later with the same image size to get the list
            // that is actually scanned; here an empty list stops the scan before any dialog,
            // folder or map view change.
            if (scanManager.GetPositionsToScan(_oneShotImage.ImageSize).Length == 0)
            {
                ETMessageBox.Show(MessageResource.RegisterPositionList, MessageResource.ConfirmPositionList, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // SelectedIndex is -1 when no coordinate system is chosen, and the scan refuses to
            // start in that case.
            if (comboCoordinates.SelectedIndex < 0)
            {
                ETMessageBox.Show(MessageResource.SelectCoordinates, MessageResource.ConfirmCoordinates, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // 計算準備

            bool doAutoFocus  = _autoFocusUnitOperator.IsConnecting && chkAutoFocus.Checked;
            
            // Z is treated as a recorded axis when the Z stage is used and XY-only is off, or
            // whenever auto-focus will run, because auto-focus works on Z at each position even
            // when the Z stage option is off.
            bool zPosValid = (IsUseZStage && !checkUseXYOnly.Checked) || doAutoFocus;

            // Y is recorded unless the stage property disables the Y axis; yPosValid and zPosValid
            // also go to AutoScanResultPositionList and PositionScanVector.
            bool yPosValid = !commonProps.StageProp.YAxisDisabled;
            // Stays null in demo mode and whenever the subdirectory setting is not TimeFolder; it
            // is only tested later to decide whether Z-slice space is reserved in the project
            // folder.
            string zSliceImageSaveFolderPath = null;

            // Only the last registered entry is inspected, e.g. group numbers 0,0,1 make this
            // true, while a list where every GroupNo is 0 leaves it false.
            bool isGrupTiling = false;
            if (scanManager.IsGroupRegist)
            {
                StagePositionList[] posList = scanManager.Positions;
                if (posList.Length > 0)
                    isGrupTiling = posList[posList.Length - 1].GroupNo != 0;
            }
            
            //Sample file from prefix
            captureFileNameCreator.IsGroupMode = isGrupTiling;
            // The name creator flags are set before FormCreateProject receives the creator, so the
            // sample file name shown in that dialog already reflects group mode and the Y/Z
            // choice.
            captureFileNameCreator.UseCapturePositionY = yPosValid;
            captureFileNameCreator.UseCapturePositionZ = zPosValid;
            // Outside demo mode the user must confirm the project dialog, and capture properties
            // are loaded only after it closes with OK, so the name creator and _jpegQuality take
            // whatever LoadParameter returns at that point.
            if (commonProps.StageProp.DemoMode == DemoModes.None)
            {
                #region [Create Project]
                // Cancelling the dialog returns false before any folder is created or the map view
                // is cleared.
                using (var form = new FormCreateProject())
                {
                    // The tiling file option in the dialog is enabled only for group tiling.
                    form.EnabledTilingFile = isGrupTiling;
                    form.SetSampleFileNameCreator(captureFileNameCreator);
                    if (form.ShowDialog() != DialogResult.OK)
                        return false;
                }
                CaptureProperties cp = new CaptureProperties();
                cp.LoadParameter();
                captureFileNameCreator.SetProperties(cp.CaptureFileNameProperties);
                // _jpegQuality is a field later passed to each PositionScanVector call; in demo
                // mode it is not reloaded and keeps its previous value.
                _jpegQuality = cp.CaptureFileNameProperties.JpegQuality;

                //Directory名生成
                string dateFolder = cp.CreateFolderPath(DateTime.Now);
                // Only with TimeFolder subdirectories does the dated folder also become the
                // Z-slice save path, which enables the extra Z-slice space reservation below.
                if (cp.SubDirectories == CaptureSubDirectories.TimeFolder)
                {
#pragma warning disable CA1307 // 明確に文字列の比較の種類を指定 (オブジェクトも対象)
                    zSliceImageSaveFolderPath = dateFolder.ToString();
#pragma warning restore CA1307 // 明確に文字列の比較の種類を指定 (オブジェクトも対象)
                }
                // The project folder is the path CreateFolderPath builds from the current time;
                // every save step at the end of the scan combines file names with it.
                _strProjectFolderPath = dateFolder;
                #endregion

                // An existing folder is reused as is; a creation error is shown and aborts the
                // scan with false.
                if (!string.IsNullOrEmpty(_strProjectFolderPath) && !Directory.Exists(_strProjectFolderPath))
                {
                    try
                    {
                        FileIOUtility.CreateDirectory(_strProjectFolderPath);
                    }
                    catch (Exception err)
                    {
                        ETMessageBox.Show(err.Message, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                }
                // The stage project, when present, takes the file name prefix as its name.
                if (_stageProject != null)
                    _stageProject.StageProjectName = captureFileNameCreator.Prefix;
            }
            else
            {
                // Demo modes skip the dialog and capture properties and write into a fixed
                // StageDemo folder under the temporary folder, creating it if needed.
                string dateFolder = Path.Combine(TemporaryFolder.Path, "StageDemo");
                _strProjectFolderPath = dateFolder;

                if (!string.IsNullOrEmpty(_strProjectFolderPath) && !Directory.Exists(_strProjectFolderPath))
                    Directory.CreateDirectory(_strProjectFolderPath);
            }
            // スキャン開始

            StagePositionList[] positions = scanManager.GetPositionsToScan(_oneShotImage.ImageSize);
            // Z slices are captured only when the Z stage is used, XY-only is off and auto-focus
            // is off; with auto-focus, Z is handled per position instead of by stacking.
            bool captureZSlice = IsUseZStage && !checkUseXYOnly.Checked && !doAutoFocus;

            // Zスタックしない設定でもスタックが必要な場合は撮像する
            if (captureZSlice)
            {
                // If every position has at most one Z position there is nothing to stack, so
                // Z-slice capture is turned off even though the settings allow it.
                bool exists = false;
               
                foreach (StagePositionList position in positions)
                {
                    if (position.ZPositions.Length > 1)
                    {
                        exists = true;
                        break;
                    }
                }
                if (!exists)
                    captureZSlice = false;
                
            }

            // bExport3DData is a field set for this scan: true only when Z slices are captured and
            // the 2D-only box is unchecked.
            bExport3DData = captureZSlice && !chkD2Only.Checked;

            // 必要空き領域計算
            List<Tuple<string, long>> pathAndBytesList = new List<Tuple<string, long>>();

            int positionCount = positions.Length;
            // Total slice count over all positions, e.g. three positions with 5, 5 and 1 Z
            // positions give 11; it sizes the Z-slice reservations below.
            int zSliceSum = (from p in positions select p.ZPositions.Length).Sum();
            
            // 撮像画像ファイル
            JaldanixPixelFormat pixelFormat = _oneShotImage.SrcImagePixelFormat;
            int oneImageWidth = _oneShotImage.ImageSize.Width;
            int oneImageHeight = _oneShotImage.ImageSize.Height;
            // Estimated bytes of one captured 2D image from pixel format and dimensions; the
            // reservations below multiply it by position or slice counts.
            long oneImageD2Bytes = FileSize.GetD2ImageSize(pixelFormat, oneImageWidth, oneImageHeight);
            
            // サムネイル画像ファイルサイズ
            Size oneThumbImageSize = CalculateThumbImageSize(_oneShotImage.ImageSize);
            long oneThumbImageD2Bytes = FileSize.GetD2ImageSize(pixelFormat,  oneThumbImageSize.Width, oneThumbImageSize.Height);
            
            // プロジェクトフォルダ内にはサムネイル画像と撮像画像が必要
            pathAndBytesList.Add(new Tuple<string, long>(_strProjectFolderPath, oneImageD2Bytes * positionCount));
            pathAndBytesList.Add(new Tuple<string, long>(_strProjectFolderPath, oneThumbImageD2Bytes * positionCount));

            // zスライスを輸出する場合はプロジェクトフォルダ内に撮像画像が必要
            if (captureZSlice && !string.IsNullOrEmpty(zSliceImageSaveFolderPath) )
                pathAndBytesList.Add(new Tuple<string, long>(_strProjectFolderPath, oneImageD2Bytes * zSliceSum));
            
            // 3D画像を輸出する場合はプロジェクトフォルダ内に3D画像が必要
            if (bExport3DData)
            {
                long oneImageD3Bytes = FileSize.GetD3ImageSize(pixelFormat, oneImageWidth, oneImageHeight);
                // 3D output is reserved at one D3 image per position, using GetD3ImageSize instead
                // of the 2D size.
                pathAndBytesList.Add(new Tuple<string, long>(_strProjectFolderPath, oneImageD3Bytes * positionCount));
            }

            // キャプチャフォルダ内にはサムネイル画像が必要
            pathAndBytesList.Add(new Tuple<string, long>(_strTempCaptureFolderPath, oneThumbImageD2Bytes * positionCount));
            
            // Zスライスを撮像する場合は撮像フォルダ内にZスライス画像が必要
            if (captureZSlice)
            {
                // Captured Z slices go into the temporary capture folder, one 2D-sized file per
                // slice over all positions.
                pathAndBytesList.Add(new Tuple<string, long>(_strTempCaptureFolderPath, oneImageD2Bytes * zSliceSum));
                
                // Zスライスを撮像する場合は撮像フォルダ内にフォーカス合成の一時ファイルが必要
                if (focusComposition.IsCreatedTempFile)
                {
                    // Focus composition temp space is sized by the deepest stack, not the sum,
                    // e.g. stacks of 5, 8 and 3 reserve room for 8 temp files in
                    // focusComposition.TempFolder.
                    int maxZSliceCount = (from p in positions
                                          select p.ZPositions.Length).Max();
                    long focusCompTempFileSize = focusComposition.GetTempFileSize(pixelFormat, oneImageWidth, oneImageHeight);
                    pathAndBytesList.Add(new Tuple<string, long>(focusComposition.TempFolder, focusCompTempFileSize * maxZSliceCount));
                }
            }
            // マッチングを実行する場合はタイリング処理用の画像が必要
            if (commonProps.TilingProperty.MatchAfterScan)
                pathAndBytesList.Add(new Tuple<string, long>(_strTempMatchingImageFolderPath, oneImageD2Bytes * positionCount));

            // 空き容量チェック
            try
            {
                // A shortage is reported by DiskFreeSpaceException; its message is shown and the
                // scan aborts, although the project folder may already have been created.
                DiskFreeSpaceChecker.Check(pathAndBytesList);
            }
            catch (DiskFreeSpaceException err)
            {
                ETMessageBox.Show((IWin32Window)this, err.Message, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }

            // The preview choice is copied to a local variable, so answering Yes below turns
            // preview off for this scan only and leaves the stored setting unchanged.
            bool scanningPreview = commonProps.StageProp.ScanningPreview;
            // The question is asked only when there are more positions than STAGE_CHECK_WAITE and
            // preview is enabled.
            if (positions.Length > STAGE_CHECK_WAITE && scanningPreview)
            {
                if (ETMessageBox.Show(MessageResource.ConfirmScanningPreview, TilingConfig.ApplicationTitle, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    scanningPreview = false;
                }
            }

            // "Ready" is stopped once the map view is prepared; "AutoStage ScanWorker" is stopped
            // in the finally block, so it closes on every exit after this point.
            TimeMeasurer.Start("AutoStage ScanWorker");
            TimeMeasurer.WriteComment("Preview=" + scanningPreview);
            TimeMeasurer.Start("Ready");
                        
            // 画像関係リストのクリア
            _iCaptureCount = 0;
            // The previous scan's ROI, map images and imported scan state are cleared before
            // placeholders for the new scan are added.
            mapViewPanel.Roi = Rectangle.Empty;
            mapViewPanel.RemoveMapImageAll();
            importAutoScanState = null;

            List<Rectangle> imageBoundsList = new List<Rectangle>();

            mapViewPanel.VisibleImageGrid = false;
            mapViewPanel.ClearGrids();
            
            // マップビューにサムネイル画像を登録
            mapViewPanel.ImagesVisible = true;
            // One placeholder per position, in position order: a dummy thumbnail with an empty
            // source path, hidden image and standard fixed frame; the finally block later removes
            // trailing placeholders whose SrcFilePath is still empty.
            MapImage[] mapImages = new MapImage[positions.Length];
            for (int i = 0; i < positions.Length; i++)
            {
                StagePositionList p = positions[i];

                Size oneImageSize = _oneShotImage.ImageSize;
                Size thumbImageSize = CalculateThumbImageSize(oneImageSize);
                // Stage XY is converted to image coordinates by the calibration, and the image
                // top-left is derived from that point and the image size; index i in
                // imageBoundsList, mapImages and positions refers to the same position.
                Point imageTopLeft = CalculateImageTopLeft(calibManager.StagePosToImagePos(p.XYPosition), oneImageSize);
                Rectangle imageBounds = new Rectangle(imageTopLeft, oneImageSize);
                imageBoundsList.Add(imageBounds);

                Rectangle thumbImageBounds = CalculateThumbImageBounds(imageBounds);
                
                FileMapDIBDummy dummyFileMapDIB = new FileMapDIBDummy(thumbImageSize.Width, thumbImageSize.Height);
                ImageFileData imageFileData = new ImageFileData("", oneImageSize);
                MapImage mapImage = new MapImage(new ThumbDibImage(dummyFileMapDIB, thumbImageBounds.Location, i, imageFileData) { VisibleImage = false, VisibleFixedFrame = true, FixedFrameColor = MapGrid.StandardColor }, p, imageBounds);
                mapImages[i] = mapImage;
            }

            // All placeholders are added in a single call using the synthesized coordinates of the
            // current calibration.
            mapViewPanel.AddRangeMapImage(mapImages, false, calibManager.SynthesizedCoordinates);

            mapViewPanel.ScaleZoom = ResizeScale;
            mapViewPanel.UpdateFrame();
            // Zoom-to-fit is recalculated only when its toolbar button is checked, after the frame
            // has been updated for the new images.
            if (buttonZoomFit.Checked)
                UpdateMagnification();

            // 1st ポジションをスクロールで可視領域内に入れる
            if (positions.Length > 0)
            {
                // When the map is scrollable, the first position's thumbnail is centered so the
                // start of the scan is visible.
                if (mapViewPanel.HorizontalScrollBarVisible || mapViewPanel.VerticalScrollBarVisible)
                {
                    ThumbDibImage img = mapViewPanel[0];
                    
                    Rectangle rc = mapViewPanel.ImagePosToScreenPos(img.Offset, img.Size);
                    mapViewPanel.ScrollToCenter(rc);
                }
            }
            // Without preview, a snapshot of the map is taken as background and every thumbnail
            // and frame is hidden, so only the highlight grid is drawn during capture; the finally
            // block reverses all of these settings.
            if (scanningPreview == false)
            {
                mapViewPanel.MakeSnapshotBackgroundImage();
                for (int i = 0; i < mapViewPanel.Count; i++)
                {
                    ThumbDibImage mi = mapViewPanel[i];
                    mi.Visible = false;
                    mi.VisibleFixedFrame = false;
                }
                mapViewPanel.VisibleHighlightGridOnly = true;
            }
            TimeMeasurer.Stop("Ready");

            PeekPaintMessage();

            // Live view stops and earlier scan data is cancelled before capture; the stage
            // position timer is stopped next, and both live view and timer restart in the finally
            // block.
            StopLive();
            ScanDataCanceled();

            // キャプチャを開始します
            _timerStagePos.Stop();

            // スキャン前の待ち時間をカスタマイズできる
            Thread.Sleep(commonProps.StageProp.WaitForCapture);

            // The configured WaitForCapture sleep runs on the UI thread just before this call.
            PeekPaintMessage();

            // One result list covers the whole scan; the per-group dictionary exists only for
            // group tiling and is null otherwise, and both are filled through PositionScanVector.
            AutoScanResultPositionList autoScanResultPositionList = new AutoScanResultPositionList(yPosValid, zPosValid);
            Dictionary<int, AutoScanResultPositionList> groupAutoScanResultPositionList = null;
            if (isGrupTiling)
                groupAutoScanResultPositionList = new Dictionary<int, AutoScanResultPositionList>();

            // バックグラウンド ワーカー開始
            try
            {
                // スキャン開始時のXYZ位置を保存
                int iStartX = 0;
                int iStartY = 0;
                int iStartZ = 0;

                // Failing to read the starting stage position aborts the scan, but because this is
                // inside the try, the finally block still restores the map view, live view and
                // timer.
                if (!GetStagePos(ref iStartX, ref iStartY, ref iStartZ))
                {
                    ETMessageBox.Show("Get Stage Position Failed.", MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return false;
                }

                //Dispose は　このメソッド処理が終わってからです。
                stagePanel.pImageData = _oneShotImage.DisplayImage;
                // The stage panel shows the one-shot display image while scanning.
                stagePanel.UpdateImage();

                BackgroundWorkerET bgw = new BackgroundWorkerET();
                bgw.ProgressDialogMessageText = "Scanning image files";
                bgw.ProgressDialogSubMessageText = MessageResource.ScanRemainMessage;
                bgw.ViewRemainTime = true;

                // TickCount is taken here and the elapsed whole seconds are written to the console
                // once all saves have finished.
                int tc = Environment.TickCount;
                TraceLog.WriteLine("■スキャン開始");

                bool autoFocusFailed = false;
                int captureCount = 0;
                List<string> thumbFileList = new List<string>();
                List<string> matchingImageFiles = new List<string>();
                List<List<string>> focusImageFiles = new List<List<string>>();
                // Starts as an out-of-range pixel format value and is passed by ref to
                // PositionScanVector; whatever value it holds after the loop is what
                // DoFocusComposite receives.
                JaldanixPixelFormat focusImagePixelFormat = (JaldanixPixelFormat)(-1);

                // The anonymous method runs on the worker and captures these locals, so ref
                // arguments such as captureCount and autoFocusFailed write back to the same
                // variables the rest of this method reads. Positions are processed in order, and
                // cancellation is only checked after a position's call returns.
                Action<object> action = delegate (object args)
                {
                    Size oneImageSize = _oneShotImage.ImageSize;
                    for (int i = 0; i < positions.Length; i++)
                    {
                        StagePositionList p = positions[i];

                        PositionScanVector(bgw, i, p, matchingImageFiles, focusImageFiles, ref autoFocusFailed, groupAutoScanResultPositionList, autoScanResultPositionList, yPosValid, zPosValid, ref captureCount, thumbFileList, ref focusImagePixelFormat, oneImageSize, oneThumbImageSize, _jpegQuality);

                        if (bgw.Canceled)
                            return;
                    }
                };

                // Disposing bgw ends the progress dialog; a Canceled or Failuer result returns
                // false, and composition, matching and all saves are skipped.
                using (bgw)
                {
                    TimeMeasurer.Start("Scanning");
                    bgw.DoWork(action, null, true);
                    TimeMeasurer.Stop("Scanning");

                    BackgroundWorkerResults scanResult = bgw.Result;
                    if (scanResult == BackgroundWorkerResults.Canceled || scanResult == BackgroundWorkerResults.Failuer)
                    {
                        //キャンセル
                        return false;
                    }
                }

                // クローラリリース
                if (commonProps.StageProp.DemoMode == DemoModes.CrawlerRelease)
                {
                    // In CrawlerRelease demo mode, DisposeCrawler is queued to the UI thread and
                    // the method returns false right after capture, so no composition, matching or
                    // export happens.
                    this.BeginInvoke(new MethodInvoker(this.DisposeCrawler));
                    return false;
                }

                if (captureZSlice)
                {
                    try
                    {
                        MiraTo.Imaging.Utility.MarshalPtrToImageData(_oneShotImage.SrcImage);

                        TimeMeasurer.Start("Focus Composite");

                        // DoFocusComposite fills one composite rectangle per position; on success
                        // these replace imageBoundsList, so matching and export use the composite
                        // bounds instead of the capture bounds.
                        Rectangle[] focusCompImageSize = new Rectangle[positions.Length];
                        // matchingImageFiles is passed as an array; if no matching files were
                        // collected it is empty, and DoFocusComposite then passes null for each
                        // position.
                        bool ret = DoFocusComposite(positions, focusImageFiles, imageBoundsList.ToArray(), focusImagePixelFormat, matchingImageFiles.ToArray(), focusCompImageSize, scanningPreview);

                        TimeMeasurer.Stop("Focus Composite");
                        if (!ret)
                            return false;

                        imageBoundsList.Clear();
                        imageBoundsList.AddRange(focusCompImageSize);
                    }
                    finally
                    {
                        // Whether composition succeeds or not, the highlighted image is cleared:
                        // in preview mode it is the first thumbnail with a floating frame,
                        // otherwise it is the highlight grid's image, and the grid is set to null.
                        ThumbDibImage highlightGridImage = null;
                        if (scanningPreview)
                        {
                            for (int i = 0; i < mapViewPanel.Count; i++)
                            {
                                ThumbDibImage image = mapViewPanel[i];
                                if (image.VisibleFloatingFrame)
                                {
                                    highlightGridImage = image;
                                    highlightGridImage.VisibleFloatingFrame = false;
                                    break;
                                }
                            }
                        } 
                        else if (mapViewPanel.HighlightGrid != null)
                        {
                            highlightGridImage = mapViewPanel.HighlightGrid.Image;
                            mapViewPanel.HighlightGrid = null;
                        }

                        if (highlightGridImage != null)
                        {
                            // Only the screen rectangle of that one image is invalidated and
                            // repainted immediately.
                            Rectangle rect = mapViewPanel.ImagePosToScreenPos(highlightGridImage.Offset, highlightGridImage.Size);
                            mapViewPanel.Invalidate(rect);
                            mapViewPanel.Update();
                        }
                    }
                }

                // スキャン完了後マッチング処理
                if (commonProps.TilingProperty.MatchAfterScan)
                {
                    TimeMeasurer.Start("Matching");

                    // Without group tiling every position is treated as group 0; with it the count
                    // is the last GroupNo plus one, e.g. a last group number of 2 gives 3 groups.
                    int groupCount = 1;
                    if (isGrupTiling)
                        groupCount = positions[positions.Length - 1].GroupNo + 1;
                    
                    // Holds the last index of the group just processed; starting at -1 makes the
                    // first group begin at index 0.
                    int _descStartCaptureIndex = -1;

                    for (int groupIndex = 0; groupIndex < groupCount; groupIndex++)
                    {
                        int ascCaptureStartIndex;
                        ascCaptureStartIndex = _descStartCaptureIndex + 1;

                        // Walks forward while GroupNo matches the current group, e.g. GroupNo
                        // 0,0,1,1,1 gives group 0 indices 0..1 and group 1 indices 2..4; if no
                        // position carries a group number, the range for that group is empty.
                        for (int i = ascCaptureStartIndex; i < positions.Length; i++)
                        {
                            if (positions[i].GroupNo != groupIndex)
                                break;

                            _descStartCaptureIndex = i;
                        }
                        List<string> matchingImageGroupFiles = new List<string>();
                        List<Rectangle> matchingImageGroupBounds = new List<Rectangle>();
                        // Collects this group's matching files and current bounds, using the same
                        // indices as positions.
                        for (int i = ascCaptureStartIndex; i <= _descStartCaptureIndex; i++)
                        {
                            matchingImageGroupFiles.Add(matchingImageFiles[i]);
                            matchingImageGroupBounds.Add(imageBoundsList[i]);
                        }
                        string dialogText = null;
                        // The group counter text is added only when there is more than one group;
                        // with null, DetailMatch falls back to the default matching message.
                        if (groupCount > 1)
                        {
                            dialogText = string.Format("Group tiling ({0}/{1})\n\n", groupIndex + 1, groupCount);
                            dialogText += MessageResource.MatchingRemainMessage;
                        }
                        Point[] imageOffsetList = DetailMatch(matchingImageGroupFiles.ToArray(), matchingImageGroupBounds.ToArray(), dialogText);
                        // A null result means matching was cancelled or did not finish; the scan
                        // returns false and nothing is exported.
                        if (imageOffsetList == null)
                            return false;

                        // Matching changes only the location of each bound, not its size, and the
                        // new location is written to both the group list and the overall list at
                        // ascCaptureStartIndex + i.
                        for (int i = 0; i < imageOffsetList.Length; i++)
                        {
                            Rectangle imageBounds = matchingImageGroupBounds[i];
                            imageBounds.Location = imageOffsetList[i];

                            matchingImageGroupBounds[i] = imageBounds;
                            imageBoundsList[ascCaptureStartIndex + i] = imageBounds;
                        }

                        //保存の必要はないので、表示のみ。
                        for (int i = 0; i < matchingImageGroupBounds.Count; i++)
                        {
                            // Thumbnail offsets are moved to the matched positions for display,
                            // and each one is assigned only when it actually differs.
                            Rectangle itemImageBounds = CalculateThumbImageBounds(matchingImageGroupBounds[i]);
                            ThumbDibImage itemMapImage = mapViewPanel[ascCaptureStartIndex + i];
                            if (itemMapImage.Offset != itemImageBounds.Location)
                                itemMapImage.Offset = itemImageBounds.Location;
                        }
                    }

                    // タイリング画像の削除
                    DeleteMatchingImageFiles();

                    TimeMeasurer.Stop("Matching");
                }

                // 輸出処理
                if (isGrupTiling)
                {
                    // Export always writes the tiling project from the final bounds; with group
                    // tiling, the group project file is written from positions and the same bounds
                    // as well.
                    ExportTilingProjectFile(imageBoundsList.ToArray());
                    ExportGroupTilingProjectFile(positions, imageBoundsList.ToArray());
                }
                else
                {
                    ExportTilingProjectFile(imageBoundsList.ToArray());
                }

                // The overall result list is saved first; for group tiling, each group's list is
                // then saved under a file name formatted with its group number.
                autoScanResultPositionList.Save(Path.Combine(_strProjectFolderPath, AutoScanResultPosListFileName));
                if (isGrupTiling)
                {
                    foreach (KeyValuePair<int, AutoScanResultPositionList> p in groupAutoScanResultPositionList)
                    {
                        int groupNo = p.Key;
                        string fileName = string.Format(GroupAutoScanResultPosListFileName, groupNo);
                        p.Value.Save(Path.Combine(_strProjectFolderPath, fileName));
                    }
                }

                string scanDataPath = Path.Combine(_strProjectFolderPath, PositionListNameForRestore);
                // The scanned position list is saved to the project folder for restoring later.
                scanManager.Save(scanDataPath);

                string slectedPath = Path.Combine(_strProjectFolderPath, ThumbnailFolderNameForRestore);
                if (Directory.Exists(slectedPath))
                {
                    // The thumbnail restore folder is deleted recursively and recreated, so it
                    // contains only the thumbnails collected during this scan.
                    Directory.Delete(slectedPath, true);
                }

                Directory.CreateDirectory(slectedPath);
                foreach (string existsFile in thumbFileList)
                {
                    string destFile = Path.Combine(slectedPath, Path.GetFileName(existsFile));
                    // Each thumbnail keeps its file name; File.Copy does not overwrite, which is
                    // why the folder is emptied first.
                    File.Copy(existsFile, destFile);
                }

                AutoScanState autoScanState = new AutoScanState();
                Point[] imagePosList = new Point[imageBoundsList.Count];
                // The stored scan state records, for each final bound, its center point converted
                // back to stage coordinates through the calibration, so positions reflect
                // composition and matching results.
                for (int i = 0; i < imageBoundsList.Count; i++)
                {
                    Point imageCenterPos = CalculateImageCenterPos(imageBoundsList[i]);
                    Point stagePos = calibManager.ImagePosToStagePos(imageCenterPos);
                    imagePosList[i] = stagePos;
                }
                autoScanState.SetPosition(imagePosList);
                // Index digit, coordinate and calibration names, and capture size are stored with
                // the positions so a restored scan can be matched to its settings.
                autoScanState.CaptureIndexDigit = captureFileNameCreator.IndexDigit;
                autoScanState.CoordinatesName = calibManager.CurrentCoordinates.CalibrationName;
                autoScanState.CalibrationName = calibManager.CurrentCalibrationName;
                autoScanState.CaptureImageSize = _oneShotImage.ImageSize;
                string autoScanFilePath = Path.Combine(_strProjectFolderPath, AutoScanFileName);
                autoScanState.Save(autoScanFilePath);

                // Both the stage calibration lists and the calibrations are saved into the project
                // folder.
                calibManager.Save(Path.Combine(_strProjectFolderPath, "StageCalibrationLists.xml"));
                calibManager.SaveCalbration(Path.Combine(_strProjectFolderPath, "CalibrationLists.xml"));

                // ScanDataCompleted is reached only on the fully successful path; every earlier
                // return skips it.
                ScanDataCompleted();

                // Integer division truncates, e.g. 125400 ms is printed as 125 seconds.
                Console.WriteLine("スキャン時間 {0}秒", (Environment.TickCount - tc) / 1000);
            }
            finally
            {
                // 撮像されなかったサムネイルの削除
                bool changed = false;
                // Placeholders are removed from the end while their source path is still empty,
                // stopping at the first image with a path, e.g. cancelling after 3 of 10 positions
                // removes the last 7 if the captured ones have paths.
                while (mapViewPanel.Count > 0)
                {
                    int index = mapViewPanel.Count - 1;
#pragma warning disable CA1307 // 明確に文字列の比較の種類を指定 (オブジェクトも対象)
                    if (!string.IsNullOrEmpty(mapViewPanel[index].ImageFileData.SrcFilePath))
#pragma warning restore CA1307 // 明確に文字列の比較の種類を指定 (オブジェクトも対象)
                        break;

                    mapViewPanel.RemoveMapImageAt(index);
                    changed = true;
                }

                //フレーム消す。
                for (int i = 0; i < mapViewPanel.Count; i++)
                {
                    // Every remaining thumbnail is made visible with its frames turned off,
                    // undoing both the placeholder frames and the non-preview hiding.
                    ThumbDibImage mi = mapViewPanel[i];
                    mi.VisibleFixedFrame = false;
                    mi.VisibleFloatingFrame = false;
                    mi.VisibleImage = true;
                    mi.Visible = true;
                }
                // The background snapshot from MakeSnapshotBackgroundImage is released and
                // highlight-only drawing is turned off.
                mapViewPanel.ReleaseBackgroundImage();
                mapViewPanel.VisibleHighlightGridOnly = false;
                mapViewPanel.HighlightGrid = null;
                
                // Frame and zoom are recalculated only when placeholders were removed, since the
                // image set changed.
                if (changed)
                {
                    mapViewPanel.UpdateFrame();
                    if (buttonZoomFit.Checked)
                        UpdateMagnification();
                }

                //残ってるか分からないので、全体更新
                Cursor.Current = Cursors.WaitCursor;
                // The wait cursor is shown only during the full repaint and is restored even if
                // the repaint throws.
                try
                {
                    // マップビュー最新化
                    // 特にスキャンを最後まで完了しなかった場合の、画面の拡大外を残しておくため。
                    mapViewPanel.Invalidate();
                    mapViewPanel.Update();
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
                
                // Live view and the stage position timer restart on every exit path after the try
                // was entered, including cancellation and errors.
                StartLive();

                _timerStagePos.Start();

                TimeMeasurer.Stop("AutoStage ScanWorker");
            }
            // Reached only when the try block completes; every early return false inside the try
            // still runs the finally block first.
            return true;
        }
        #endregion

        #region the Match
        /// <summary>
        /// 画像の詳細マッチング
        /// </summary>
        /// <param name="matchingImageFiles">マッチングする画像ファイル</param>
        /// <param name="imageBoundsList">画像の位置とサイズ</param>
        /// <param name="progressDialogMessage">進捗ダイアログのメッセージ</param>
        /// <returns>マッチング後の画像位置。キャンセル時はnull</returns>
        private Point[] DetailMatch(string[] matchingImageFiles, Rectangle[] imageBoundsList, string progressDialogMessage)
        {
            // Matching uses its own progress worker and returns one matched top-left point per
            // input file, in input order, or null when the worker was cancelled.
            BackgroundWorkerET bgw = new BackgroundWorkerET();
            bgw.ViewRemainTime = true;
            bgw.ProgressDialogMessageText = string.IsNullOrEmpty(progressDialogMessage) ? MessageResource.MatchingRemainMessage : progressDialogMessage;
            bgw.ProgressDialogSubMessageText = MessageResource.RemainTime;

            Point[] result = null;

            Action<object> action = delegate (object args)
            {
                // Each file is opened as a ThumbDibImage at its current bounds; files whose name
                // maps to the TIFF type use FileMapDIBTiff, and all others use FileMapDIB.
                ThumbDibImage[] images = new ThumbDibImage[matchingImageFiles.Length];
                try
                {
                    for (int i = 0; i < matchingImageFiles.Length; i++)
                    {
                        Point offset = imageBoundsList[i].Location;
                        Size size = imageBoundsList[i].Size;
                        string path = matchingImageFiles[i];
                        ImageFileData imageFileData = new ImageFileData(path, size);
                        IFileMapDIB fileMapDib = null;
                        if (JaldanixImagePersister.GetFileTypeFromFileName(path) == JaldanixImageFileType.Tiff)
                            fileMapDib = new FileMapDIBTiff(path);
                        else
                            fileMapDib = new FileMapDIB(path);
                        images[i] = new ThumbDibImage(fileMapDib, offset, i, imageFileData);
                    }

                    int tc = Environment.TickCount;
                    // The matcher receives the tiling properties and the worker; when DoMatch
                    // returns false, the method leaves without setting result, so the caller also
                    // gets null.
                    using (var mp = new MatchingPare() { 
                        TilingProp = commonProps.TilingProperty,
                    })
                    using (ImageMapOverlapMatcher matcher = new ImageMapOverlapMatcher(images, mp))
                    {
                        if (!matcher.DoMatch(bgw))
                            return;
                    }

                    // Matched positions are read back from each image's Offset, which the matcher
                    // has updated.
                    result = new Point[images.Length];
                    for (int i = 0; i < images.Length; i++)
                    {
                        result[i] = images[i].Offset;
                    }
                }
                finally
                {
                    // Images are disposed whether or not matching succeeds; entries left null
                    // because a constructor threw partway through are skipped.
                    for (int i = 0; i < images.Length; i++)
                    {
                        if (images[i] != null)
                            images[i].Dispose();
                    }
                }
            };
            
            using (bgw)
            {
                bgw.DoWork(action, null, true);

                // Cancellation returns null even if a result was set; otherwise result is
                // returned, and it is null when DoMatch returned false.
                if (bgw.Canceled)
                    return null;

                return result;
            }
        }
        #endregion

        #region the Shading
        /// <summary>
        /// シェーディングを実行する
        /// </summary>
        /// <param name="commonProps">シェーディングの設定</param>
        /// <param name="_image">処理する画像</param>
        /// <returns>シェーディング結果の画像。処理しない場合はIntPtr.Zero</returns>
        internal static IntPtr DoShading(CommonProperties commonProps, IntPtr _image)
        {
            // Shading off returns IntPtr.Zero, and every other early exit below also returns
            // IntPtr.Zero, so callers must treat zero as "no shaded image".
            if (!commonProps.TilingProperty.ShadingOption)
                return IntPtr.Zero;

            // The header is read only to compare width, height and pixel format with the
            // background image; UseBackGroundImage equal to 1 selects background shading, and any
            // other value selects high-pass shading.
            ImageData imageData = MiraTo.Imaging.Utility.MarshalPtrToImageData(_image);

            //背景画像シェーディング
            if (commonProps.UseBackGroundImage == 1)
            {
                //背景画像パスファイル名の存在チェック
                if (!File.Exists(commonProps.BackGroundImagePath))
                    return IntPtr.Zero;

                // Bgr24 images load the background through the persister by file extension; other
                // formats load it as a bitmap handle converted to image data.
                if (imageData.PixelFormat == JaldanixPixelFormat.Bgr24)
                {
                    IJaldanixImage bgImage = null;
                    try
                    {
                        JaldanixImageData bgImageData;
                        try
                        {
                            // A load error or a failed cast to JaldanixImageData is logged and
                            // treated as "no shading", not rethrown.
                            bgImage = new JaldanixImagePersister().LoadbyExt(commonProps.BackGroundImagePath);
                            bgImageData = (JaldanixImageData)bgImage;
                        }
                        catch (Exception ex)
                        {
                            //ファイルが存在しているのに、ロードで失敗する場合は、無視
                            TraceLog.WriteExceptionInfo(ex);
                            return IntPtr.Zero;
                        }

                        // A background that differs in width, height or pixel format from the
                        // captured image is ignored.
                        if (bgImageData.Width != imageData.Width || bgImageData.Height != imageData.Height || bgImageData.PixelFormat != imageData.PixelFormat)
                            //取り込み画像とサイズが異なる場合は、処理しない
                            return IntPtr.Zero;

                        // バックグラウンドシェーディングを実行する
                        IntPtr pImageData = IntPtr.Zero;
                        // DoBacugroundShading writes a new image pointer into pImageData, and that
                        // pointer is returned to the caller.
                        ImageShading.DoBacugroundShading(_image,
                                                    bgImageData.ImageDataPointer,                            // 背景画像
                                                    ref pImageData);
                        return pImageData;
                    }
                    finally
                    {
                        // The loaded background image is disposed after shading and on every early
                        // return inside the try.
                        if (bgImage != null)
                            bgImage.Dispose();
                    }
                }
                else
                {
                    IntPtr handle = IntPtr.Zero;
                    IntPtr imageDataPtr = IntPtr.Zero;

                    try
                    {
                        // A zero handle means the bitmap could not be loaded, and no shading is
                        // done.
                        handle = TilingUtility.LoadBitmapHandle(commonProps.BackGroundImagePath);
                        if (handle == IntPtr.Zero)
                            return IntPtr.Zero;

                        // The image data header built from the DIB is freed first in the finally
                        // block, then the DIB handle; each is freed only if it was created.
                        imageDataPtr = TilingUtility.JaldanixDibToImageData(handle);

                        ImageData backgroundData = MiraTo.Imaging.Utility.MarshalPtrToImageData(imageDataPtr);
                        if (backgroundData.Width != imageData.Width || backgroundData.Height != imageData.Height || backgroundData.PixelFormat != imageData.PixelFormat)
                            //取り込み画像とサイズが異なる場合は、処理しない
                            return IntPtr.Zero;

                        // バックグラウンドシェーディングを実行する
                        IntPtr pImageData = IntPtr.Zero;
                        ImageShading.DoBacugroundShading(_image,
                                                    imageDataPtr,                            // 背景画像
                                                    ref pImageData);
                        return pImageData;
                    }
                    finally
                    {
                        //背景画像のヘッダのメモリを開放
                        if (imageDataPtr != IntPtr.Zero)
                            JaldanixCommon.JaldanixFreeImageDataHeader(imageDataPtr);
                        //BITMAPのメモリを開放
                        if (handle != IntPtr.Zero)
                            JaldanixCommon.JaldanixFreeDIB(handle);
                    }
                }
            }
            else
            {

                IntPtr pImageData = IntPtr.Zero;    // 結果画像
                // High-pass shading uses the object size and color type from the background
                // removal parameters and returns its new image through pImageData.
                ImageShading.DoHipassShading(_image,
                                             commonProps.ParamBackRemove.ObjectSize,
                                             commonProps.ParamBackRemove.ColorType,
                                             ref pImageData);
                return pImageData;
            }
        }
        #endregion

        #region the Focus Composite
        /// <summary>
        /// フォーカス合成を行う
        /// </summary>
        /// <param name="positions">撮像位置</param>
        /// <param name="imageFiles">位置ごとのZスライス画像ファイル</param>
        /// <param name="imageBoundsList">画像の位置とサイズ</param>
        /// <param name="pixelFormat">画像のピクセルフォーマット</param>
        /// <param name="matchingImageFiles">マッチング用画像ファイル</param>
        /// <param name="focusCompImageSizeList">合成後の画像範囲</param>
        /// <param name="scanningPreview">プレビュー表示するか否か</param>
        /// <returns>処理の成功,失敗</returns>
        private bool DoFocusComposite(StagePositionList[] positions, List<List<string>> imageFiles, Rectangle[] imageBoundsList, JaldanixPixelFormat pixelFormat, string[] matchingImageFiles, Rectangle[] focusCompImageSizeList, bool scanningPreview)
        {
            BackgroundWorkerET bgw = new BackgroundWorkerET();// ※どちらも継承しているBackgroundWorkerETから呼ばれるので影響はない。
            bgw.ProgressDialogMessageText = "Focus Composing";
            bgw.ProgressDialogSubMessageText = MessageResource.RemainTime;
            bgw.ViewRemainTime = true;

            // Width and height are read from the first bound only, so at least one position is
            // required.
            int oneImageWidth = imageBoundsList[0].Width;
            int oneImageHeight = imageBoundsList[0].Height;

            // A single FlexibleResizeImageData is shared by every position on the worker and
            // disposed in the finally block after the worker ends.
            FlexibleResizeImageData pFocusImage = new FlexibleResizeImageData();

            pFocusImage.DisplayRange = CommonProperties.DisplayRange;

            // In preview mode every thumbnail's standard fixed frame is shown and repainted before
            // composition starts.
            if (scanningPreview)
            {
                for (int i = 0; i < mapViewPanel.Count; i++)
                {
                    ThumbDibImage m = mapViewPanel[i];
                    m.VisibleFixedFrame = true;
                    m.FixedFrameColor = MapGrid.StandardColor;
                }
                mapViewPanel.Invalidate();
                mapViewPanel.Update();
            }

            Action<object> action = delegate (object args)
            {
                // Both estimates depend only on the position count.
                double loadFileEstimatedTime = Progress.GetLoadFileEstimatedTime(positions.Length);
                double scanFinalizeEstimatedTime = Progress.GetScanFinalizeEstimatedTime(positions.Length);

                for (int i = 0; i < positions.Length; i++)
                {
                    StagePositionList p = positions[i];

                    // In preview mode the image highlighted beside position i is the previous map
                    // image (none for the first); otherwise it is the map's highlight grid.
                    MapImage highlightMapImage = null;
                    if (scanningPreview)
                        highlightMapImage = i > 0 ? mapViewPanel.GetMapImage(i - 1) : null; // スキャン済み最終画像
                    else
                        highlightMapImage = mapViewPanel.HighlightGrid;


                    Rectangle focusCompImageSize;
                    // Each position is composited from its own Z-slice file list, and its matching
                    // file is passed only when matching files exist; the composite rectangle comes
                    // back through the out parameter.
                    bool ret = DoSpotFocusComposite(mapViewPanel.GetMapImage(i),
                                                    imageBoundsList[i],
                                                    p,
                                                    imageFiles[i],
                                                    pixelFormat,
                                                    matchingImageFiles.Length != 0 ? matchingImageFiles[i] : null,
                                                    pFocusImage,
                                                    highlightMapImage,
                                                    scanningPreview,
                                                    bgw,
                                                    out focusCompImageSize);

                    // The rectangle is stored even when that position's composition fails.
                    focusCompImageSizeList[i] = focusCompImageSize;

                    // A failed position shows an error on the UI thread through bgw.Invoke, but
                    // the loop continues; only cancellation stops it early.
                    if (!ret)
                    {
                        bgw.Invoke(new MethodInvoker(() =>
                        {
                            ETMessageBox.Show(MessageResource.FocusCompositeFail, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        }));
                    }

                    if (bgw.Canceled)
                        return;

                    // Progress is an integer percentage, e.g. the third of 8 positions reports
                    // 3*100/8 = 37.
                    bgw.ReportProgress((i + 1) * 100 / positions.Length);
                }
                // Succeed is set only after every position has been processed; a cancelled loop
                // returns before this, so Result is not Succeed.
                bgw.Succeed();
            };

            try
            {
                int t = Environment.TickCount;
                using (bgw)
                {
                    bgw.DoWork(action, null, true);
                    // True only when the worker ended with Succeed, even if some positions failed
                    // and showed an error.
                    return bgw.Result == BackgroundWorkerResults.Succeed;
                }
            }
            finally
            {
                if (pFocusImage != null)
                    pFocusImage.Dispose();
            }
        }
        #endregion
    }
}
