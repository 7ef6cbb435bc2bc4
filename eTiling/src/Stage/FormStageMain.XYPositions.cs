/*
 * Runs the XY-position editing mode of the stage form: entering it, adding the current stage
 * position with a captured thumbnail, deleting positions, turning the list into rectangle, X-line,
 * range or circle grids, group placement, picking a scan range on the map and moving the stage by
 * clicking the map. scanManager owns the positions. listViewPosXY shows them in the same order,
 * each row's Tag holding its StagePositionList, and map images are removed by the same index.
 * Entering the mode calls scanManager.Backup, OK commits with PopBackup and Cancel reverts with
 * RestoreBackup. Each conversion calls Backup again and then commits or reverts after a
 * confirmation box. edittingProject holds the project being edited until OK stores it in
 * _stageProject.
 */
using System;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using System.Xml.Serialization;
using eTiling.Imaging;
using eTiling.Microscope;
using eTiling.Stage.OperationDevice;
using MiraTo;
using MiraTo.D2Figure;
using MiraTo.Imaging;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Rectangle = System.Drawing.Rectangle;
using eTiling.Resources;

namespace eTiling.Stage
{
    public partial class FormStageMain : Form, IMicroscopeListener, IStageControlWindow
    {
        /// <summary>
        /// True when both Y-pulse calibration factors are zero, so Y-axis pulses move the image
        /// neither in X nor in Y and the stage is handled as a single X axis. Callers use it to
        /// label and run the X-line conversion instead of the rectangle one, to disable circle
        /// conversion, to turn off the Y count in the range dialog and to stretch the picked range
        /// over the full image height.
        /// </summary>
        private bool IsXLinearStage
        {
            get
            {
                // Y補正も含めてXYを検出するので、XとYのパルスを2軸ステージから取るとY折り返しでエラーになる
                return calibManager.PixelXPerPulseY == 0 &&
                    calibManager.PixelYPerPulseY == 0;
            }
        }

        /// <summary>
        /// リストボックスの項目追加ボタンクリック時の処理です。
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベント引数</param>
        private void ultraButtonAddPositionXY_Click(object sender, EventArgs e)
        {
            // The button shares the menu handler, so both run the same checks and setup.
            cmenuAddPosXY_Click(sender, e);
        }

        // メニューの「XY位置を追加」
        private void cmenuAddPosXY_Click(object sender, EventArgs e)
        {
            // Without a selected coordinate system the mode is not entered at all: the warning is
            // shown and no state is changed.
            if (this.comboCoordinates.SelectedIndex < 0)
            {
                ETMessageBox.Show(MessageResource.SelectCoordinates, MessageResource.AddXYPosition,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            ScanDataCanceled();

            // These enables are provisional; UpdateConvertButton and UpdateXYPositionControl
            // further down recompute them from scanManager.
            ultraButtonDeletePosXY.Enabled = true;
            ultraButtonAddPosXY.Enabled = true;
            ultraButtonConvertRect.Enabled = true;
            SetXYPositionListColumnHeader();
            SetLayoutAddPosXY();
            UpdateConvertButton();

            // Taken before any edit so Cancel can put the position list back as it was here; OK
            // drops it with PopBackup. Conversions call Backup again for their own undo during the
            // session.
            scanManager.Backup();

            // 編集中プロジェクトの設定
            edittingProject = _stageProject;

            // チェックボックス
            chkGroupRegist.CheckedChanged -= chkGroupRegist_CheckedChanged;
            // The handler is detached while the box is synced, because
            // chkGroupRegist_CheckedChanged calls DeleteAllPosXY and would wipe the list being
            // opened for edit; finally reattaches it even if the assignment throws.
            try
            {
                chkGroupRegist.Checked = scanManager.IsGroupRegist;
            }
            finally
            {
                chkGroupRegist.CheckedChanged += chkGroupRegist_CheckedChanged;
            }

            // リスト
            UpdateXYPositionList();

            // 編集開始直後のときの、現在のステージ位置と回転を元の情報として記録
            if (scanManager.IsOriginalInfoEmpty)
            {
                // Recorded only while nothing is stored, so an existing record is not overwritten
                // here.
                scanManager.MemoryOriginalInfo();
            }

            // 位置リストコントロール
            UpdateXYPositionControl();

            // ultraButtonConvertCircle_Click reads this label text to scale the circle offset, so
            // it has to carry the current calibration unit.
            labelCircleOffsetUnit.Text = calibManager.CurrentCalibrationItem.CalibrationUnit;
            // Stage.config 値を使用
            numericCircleOffset.Value = commonProps.StageProp.CircleOffset;

            // 撮影グリッド表示
            ShowMapGrid();

            // 再判定
            ApplyGridRanges();
        }

        /// <summary>
        /// Builds one row: the 1-based number, the group column only in group mode, then X and Y
        /// converted from pulses by XYMovementPerPulse and formatted with at least three integer
        /// and exactly three decimal digits. For example X = 1500 pulses at 0.1 per pulse gives 150
        /// and "150.000", while X = 25 gives 2.5 and "002.500". No Z subitem is added here.
        /// </summary>
        private ListViewItem ToListViewItemXYPosition(int no, StagePositionList spl)
        {
            // X[pls]をμm表記の文字列に変換
            double Xum = spl.X * calibManager.XYMovementPerPulse;
            string strX = Xum.ToString("000.000");

            // Y[pls]をμm表記の文字列に変換
            double Yum = spl.Y * calibManager.XYMovementPerPulse;
            string strY = Yum.ToString("000.000");

            ListViewItem lvi = new ListViewItem(no.ToString());
            if (scanManager.IsGroupRegist)
            {
                // GroupNo is zero-based and is shown 1-based, so group 0 appears as "1".
                lvi.SubItems.Add((spl.GroupNo + 1).ToString());
            }
            lvi.SubItems.Add(strX);
            lvi.SubItems.Add(strY);
            
            // The Tag carries the position object so deletion can hand the exact instance to
            // scanManager.Remove.
            lvi.Tag = spl;

            return lvi;
        }

        /// <summary>
        /// プルデータリストを作成します。
        /// </summary>
        private void UpdateXYPositionList()
        {
            // Rows are rebuilt from scratch in scanManager order, so row index i matches
            // Positions[i].
            listViewPosXY.Items.Clear();
            listViewPosXY.BeginUpdate();
            try
            {
                // Numbering starts at 1, matching the row numbers used when a position is
                // captured.
                int no = 1;
                foreach (StagePositionList spl in scanManager.Positions)
                {
                    ListViewItem lvi = ToListViewItemXYPosition(no, spl);

                    listViewPosXY.Items.Add(lvi);
                    no++;
                }
            }
            finally
            {
                listViewPosXY.EndUpdate();
            }

            // Column widths are fitted after EndUpdate so they reflect the new text.
            AutoAdjustListColumnWidth(listViewPosXY);
        }

        /// <summary>
        /// リストビューの状態をXY位置追加状態に
        /// </summary>
        private void SetLayoutAddPosXY()
        {
            // ステージ撮影領域ウィンドウのリストビュー左の追加ボタンや工程送りボタンを包むパネル
            panelOperation.Visible = false;
            // XY位置追加位置リスト編集状態のレイアウトとなるパネル
            panelAddPosXY.Visible = true;
            // ステージ撮影領域ウィンドウのリストビュー左のZ位置の追加ボタンボタンなどを包むパネル
            panelAddPosZ.Visible = false;

            this.chkAutoFocus.Enabled = true;
            this.panelAFAutoScan.Enabled = true;

            // The label follows the branch ultraButtonConvertRect_Click takes: a single X line on
            // an X-only stage, a rectangle otherwise.
            if (IsXLinearStage)
            {
                ultraButtonConvertRect.Text = MessageResource.ConvertPositionListLine;
            }
            else
            {
                ultraButtonConvertRect.Text = MessageResource.ConvertPositionListRectangle;
            }
        }

        /// <summary>
        /// XY位置追加OKボタンクリック時の処理です。
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベント引数</param>
        private void ultraButtonAddPosXYOK_Click(object sender, EventArgs e)
        {
            // The edit list is emptied and the main position list is rebuilt in the current
            // coordinate system between BeginUpdate and EndUpdate.
            listViewPosXY.Items.Clear();

            // XY位置リストを現座標系による表現に更新
            try
            {
                this.listViewPosition.BeginUpdate();
                SetPositionListColumnHeader();
                UpdatePositionList();
            }
            finally
            {
                this.listViewPosition.EndUpdate();
            }

            var list = scanManager.Positions;

            // 新規時のプロジェクトオブジェクトの生成
            if (edittingProject == null && list.Length > 0)
            {
                // A project is created only when no conversion has already built one and at least
                // one position exists; this free list passes -1 where conversions pass grid width,
                // height and overlap. With an empty list and no project, _stageProject ends up
                // null.
                edittingProject = new StageProject(captureFileNameCreator.Prefix,
                    -1, -1, list.Length, -1, 2, calibManager.SynthesizedCoordinates);
            }

            // 更新したプロジェクトを記憶
            _stageProject = edittingProject;
            // Cleared so the next session starts again from _stageProject in cmenuAddPosXY_Click.
            edittingProject = null;

            // Z positions entered by the user are discarded and zPositionConverted reset whenever
            // an XY edit is accepted.
            zPositionsByUser.Clear();

            zPositionConverted = false;

            // レイアウトを通常に戻す
            SetLayoutDefault();

            // Drops the backup taken when the mode was entered, making the edits final.
            scanManager.PopBackup();

            mapViewPanel.Roi = Rectangle.Empty;

            // Range picking is switched off and isPositionsRange reset, so a later mouse-up on the
            // map starts a new range instead of finishing one begun during the edit.
            this.chkEditPositionsRange.Checked = false;
            this.isPositionsRange = false;
            this.mapViewPanel.Invalidate();

            // 座標系コンボの選択を現在の座標系に合わせる
            if (this.comboCoordinates.SelectedIndex != calibManager.CurrentCoordinatesIndex)
            {
                // Syncing the combo with the handler detached keeps
                // comboCoordinates_SelectedIndexChanged from running for this programmatic change.
                this.comboCoordinates.SelectedIndexChanged -= this.comboCoordinates_SelectedIndexChanged;
                try
                {
                    this.comboCoordinates.SelectedIndex = calibManager.CurrentCoordinatesIndex;
                }
                finally
                {
                    this.comboCoordinates.SelectedIndexChanged += this.comboCoordinates_SelectedIndexChanged;
                }
            }

            // The circle offset is written back to the settings only here; Cancel leaves the
            // stored value unchanged.
            commonProps.StageProp.CircleOffset = numericCircleOffset.Value;
        }

        /// <summary>
        /// XY位置追加Cancelボタンクリック時の処理です。
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベント引数</param>
        private void ultraButtonAddPosXYCancel_Click(object sender, EventArgs e)
        {
            // 戻す
            scanManager.RestoreBackup();

            // With the positions restored from the entry backup, the range overlay and range
            // picking are cleared and the grid redrawn for the restored list.
            mapViewPanel.Roi = Rectangle.Empty;

            this.chkEditPositionsRange.Checked = false;
            this.isPositionsRange = false;
            this.mapViewPanel.Invalidate();
            ShowMapGrid();

            // リストクリア
            listViewPosXY.Items.Clear();

            // レイアウトを元に戻す
            SetLayoutDefault();
        }

        /// <summary>
        /// XY位置リストのカラムヘッダーを再作成します。
        /// </summary>
        private void SetXYPositionListColumnHeader()
        {
            // Columns are added in the order No, Group (group mode only), X, Y, Z, which is the
            // order both row builders add their subitems.
            try
            {
                this.listViewPosXY.BeginUpdate();

                // カラムヘッダ
                listViewPosXY.Columns.Clear();
                listViewPosXY.Columns.Add(chdXYPosListNo);
                if (scanManager.IsGroupRegist)
                {
                    listViewPosXY.Columns.Add(chdXYPosListGroup);
                }
                listViewPosXY.Columns.Add(chdXYPosListX);
                listViewPosXY.Columns.Add(chdXYPosListY);
                listViewPosXY.Columns.Add(chdXYPosListZ);
            }
            finally
            {
                this.listViewPosXY.EndUpdate();
            }
        }

        /// <summary>
        /// リストの項目をすべて削除します。
        /// </summary>
        private void DeleteAllPosXY()
        {
            // 編集中プロジェクトをクリア
            this.edittingProject = null;

            // WinForms
            listViewPosXY.Items.Clear();
            // Map thumbnails, the edit list and scanManager's positions are cleared together so
            // their indices stay aligned.
            mapViewPanel.RemoveMapImageAll();

            // Core
            scanManager.Clear();

            // The capture counter restarts, so the next temporary file names begin again at 0000.
            this._iCaptureCount = 0;

            // As in cmenuAddPosXY_Click, UpdateXYPositionControl below overrides these from
            // scanManager state.
            ultraButtonDeletePosXY.Enabled = true;
            ultraButtonAddPosXY.Enabled = true;
            ultraButtonConvertRect.Enabled = true;

            UpdateConvertButton();
            UpdateXYPositionControl();
            ShowMapGrid();
        }

        /// <summary>
        /// Switching group registration changes the column set and row format, so the whole list is
        /// deleted without asking and the header rebuilt for the new mode.
        /// </summary>
        private void chkGroupRegist_CheckedChanged(object sender, EventArgs e)
        {
            // リストを一旦クリア
            // → フィクスチャの切り替えと同時に実行すると不正な位置リストになってしまう可能性がある
            scanManager.IsGroupRegist = chkGroupRegist.Checked;
            DeleteAllPosXY();

            SetXYPositionListColumnHeader();
            UpdateXYPositionControl();
            ShowMapGrid();
        }

        /// <summary>
        /// 現在位置をリストビューに追加
        /// </summary>
        private void ultraButtonAddPosXYCurrent_Click(object sender, EventArgs e)
        {
            // The stage-position timer and live view are paused for the capture; finally restarts
            // both on every path, including the early return after a failed shot.
            _timerStagePos.Stop();
            StopLive();

            try
            {
                int currentX = 0;
                int currentY = 0;
                int currentZ = 0;
                // The stage reports X, Y and Z in pulses through the ref arguments.
                _activeStageCtrler.SendGetStagePosition(ref currentX, ref currentY, ref currentZ);

                int iCaptureX = currentX;
                int iCaptureY = currentY;
                int iCaptureZ = currentZ;

                int iWidth;
                int iHeight;
                int iBitsPerPixel;
                JaldanixPixelFormat eJaldanixPixelFormat;
                // If the camera's one-shot width, height or pixel format no longer matches the
                // allocated buffer, the user is warned and the buffers are reallocated before
                // capturing.
                _vcamHelper.CamGetOneShotSize(out iWidth, out iHeight, out iBitsPerPixel, out eJaldanixPixelFormat);
                if (iWidth != _oneShotImage.ImageWidth ||
                    iHeight != _oneShotImage.ImageHeight ||
                    eJaldanixPixelFormat != _oneShotImage.SrcImagePixelFormat)
                {
                    //ガンマ・色反転によりカメラからの画像の取得方法が変わる場合
                    ETMessageBox.Show(MessageResource.ConfirmReset, MessageResource.ConfirmResetCaption,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    FreeImageData();
                    AllocImageData();
                }

                // A return value of 0 means the shot failed; returning here still runs the finally
                // block.
                if (_vcamHelper.CamCaptureOneShot(_oneShotImage.SrcImage) == 0)
                {
                    ETMessageBox.Show("Failed Capture .", MessageResource.Error,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                _oneShotImage.UpdateImage();

                // キャプチャ画像のサムネイルを作成
                ImageData captureImageData = MiraTo.Imaging.Utility.MarshalPtrToImageData(_oneShotImage.DisplayImage);

                // 出力サイズ計算
                Size thumbSize = CalculateThumbImageSize(_oneShotImage.ImageSize);

                // The thumbnail buffer takes the pixel format of the displayed capture so the
                // resize below works with the same bytes per pixel on both sides.
                _pThumbImage.AllocMemory(thumbSize.Width, thumbSize.Height, captureImageData.PixelFormat, null);

                ImageData thumbImageData = _pThumbImage.SrcImageData;
                // Scales the full capture into the thumbnail buffer with a Hermite filter; strides
                // are passed as unsigned values.
                ResizeFilter.JaldanixResizeDib(
                    captureImageData.Scan0, captureImageData.Width, captureImageData.Height, (uint)captureImageData.Stride,
                    thumbImageData.Scan0, thumbImageData.Width, thumbImageData.Height, (uint)thumbImageData.Stride,
                    (uint)thumbImageData.BytesPerPixel,
                    ResizeFilter.ResizeFilterMethod.Hermite);

                // キャプチャ済のインデックスを加算してファイル名を決定する
                int iIndex = _iCaptureCount;
                // The file index is read before the counter advances, so the first capture after
                // DeleteAllPosXY uses index 0.
                _iCaptureCount += 1;

                // D4 pads the index to four digits: index 7 gives TmpAddPosImage0007.bmp and
                // TmpAddPosThumb0007.bmp in the temporary capture folder.
                string strCaptureFileName = "TmpAddPosImage" + iIndex.ToString("D4") + ".bmp";
                string strThumbFileName = "TmpAddPosThumb" + iIndex.ToString("D4") + ".bmp";
                string strCapturePath = _strTempCaptureFolderPath + "\\" + strCaptureFileName;
                string strThumbPath = _strTempCaptureFolderPath + "\\" + strThumbFileName;

                // Only the thumbnail is written to disk here; the capture path is kept with the
                // map image.
                JaldanixCommon.JaldanixSaveImageDataToBmp(_pThumbImage.SrcImagePtr, strThumbPath);

                // The stored position gets the captured X and Y and 0 as its third argument; Z
                // appears only in the list row.
                StagePositionList spl = new StagePositionList(iCaptureX, iCaptureY, 0);

                scanManager.Add(spl);

                // X[pls]をμm表記の文字列に変換
                double Xum = iCaptureX * calibManager.XYMovementPerPulse;
                string strX = Xum.ToString("000.000");

                // Y[pls]をμm表記の文字列に変換
                double Yum = iCaptureY * calibManager.XYMovementPerPulse;
                string strY = Yum.ToString("000.000");

                // Z[pls]をμm表記の文字列に変換
                double Zum = iCaptureZ * calibManager.ZMovementPerPulse;
                string strZ = Zum.ToString("000.000");

                // The row number follows the existing rows, continuing the 1-based numbering.
                int nRow = listViewPosXY.Items.Count + 1;
                ListViewItem lvi = new ListViewItem(nRow.ToString());
                if (scanManager.IsGroupRegist)
                {
                    // A new capture has no group number shown, so the group cell is left blank in
                    // group mode to keep the X, Y and Z cells under their headers.
                    string group = "";
                    lvi.SubItems.Add(group);
                }
                lvi.SubItems.Add(strX);
                lvi.SubItems.Add(strY);
                lvi.SubItems.Add(strZ);

                lvi.Tag = spl;

                listViewPosXY.Items.Add(lvi);

                AutoAdjustListColumnWidth(listViewPosXY);

                // for mapViewPanel

                // 実際のディスプレイの情報を基に、画像の表示位置を決定する
                Point posTopLeft = CalculateImageTopLeft(
                    calibManager.StagePosToImagePos(new Point(iCaptureX, iCaptureY)),
                    _oneShotImage.ImageSize);

                // The map position comes from converting the stage pulses to image coordinates;
                // the thumbnail bounds are derived from the full-size rectangle placed there.
                Rectangle thumbBounds = CalculateThumbImageBounds(new Rectangle(posTopLeft, _oneShotImage.ImageSize));
                Point pntThumbTopLeft = thumbBounds.Location;
                // The map image ties together the thumbnail file, the full capture path and size,
                // and the same StagePositionList held in the row's Tag.
                MapImage mapImage = new MapImage(
                    new ThumbDibImage(new FileMapDIB(strThumbPath), pntThumbTopLeft, iIndex,
                    new ImageFileData(strCapturePath, _oneShotImage.ImageSize)),
                    spl, new Rectangle(posTopLeft, _oneShotImage.ImageSize));
                mapViewPanel.AddMapImage(mapImage, true, calibManager.SynthesizedCoordinates);


                // キャリブレーション確定ボタンの有効状態
                this.capturedCalibration = calibManager.CurrentCalibration;

                _iCaptureCount += 1;
                // Convert buttons, map and grid are refreshed for the grown list.
                UpdateConvertButton();
                mapViewPanel.Invalidate();
                ShowMapGrid();
            }
            catch (Exception ex)
            {
                // Any exception during the capture shows the same generic message as a failed shot
                // and is logged.
                ETMessageBox.Show("Failed Capture .", MessageResource.Error,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                Logging.TraceLog.WriteExceptionInfo(ex);
            }
            finally
            {
                StartLive();
                _timerStagePos.Start();
                // Add and delete availability is recomputed on every path.
                UpdateXYPositionControl();
            }
        }

        /// <summary>
        /// リストボックスの項目削除ボタンクリック時の処理です。
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベント引数</param>
        private void ultraButtonDeletePosXY_Click(object sender, System.EventArgs e)
        {
            // Nothing happens without a selection; only the first selected row is deleted.
            if (listViewPosXY.SelectedItems.Count <= 0)
            {
                return;
            }

            int nIndex = listViewPosXY.SelectedIndices[0];

            if (ETMessageBox.Show(MessageResource.DeletePosition,
                MessageResource.DeletePositionCaption,
                MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                // The position is found through the row's Tag, not by index, and then removed from
                // scanManager.
                StagePositionList spl = listViewPosXY.Items[nIndex].Tag as StagePositionList;

                scanManager.Remove(spl);

                listViewPosXY.Items.RemoveAt(nIndex);

                UpdateConvertButton();

                // The map image is removed at the row's index, which relies on map images being
                // held in the same order as the rows.
                mapViewPanel.RemoveMapImageAt(nIndex);
                mapViewPanel.UpdateFrame();
                ShowMapGrid();
            }

            // Recomputed whether or not the deletion was confirmed.
            UpdateXYPositionControl();
        }

        /// <summary>
        /// 全部削除ボタンクリック時の処理
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベント引数</param>
        private void ultraButtonDeleteAllPosXY_Click(object sender, System.EventArgs e)
        {
            // Confirmation is asked here, while chkGroupRegist_CheckedChanged calls DeleteAllPosXY
            // without asking.
            if (ETMessageBox.Show(MessageResource.ClearAllPositionList,
                MessageResource.ClearAll, MessageBoxButtons.OKCancel, MessageBoxIcon.Question)
                == DialogResult.OK)
            {
                DeleteAllPosXY();
            }
        }

        /// <summary>
        /// Sets edit buttons from scanManager state. A modified calibration disables add, delete
        /// and delete-all. Outside group mode the range controls are enabled and both group buttons
        /// are off. In group mode with only group 0 positions, add and delete keep their state,
        /// fixing the standard group is allowed and changing groups is not; once any position has
        /// another group number, add, delete and fixing are disabled and changing groups is
        /// enabled. With an empty list in group mode both group buttons stay off.
        /// </summary>
        private void UpdateXYPositionControl()
        {
            // キャリブレーション実行後は「追加」「削除」「全削除」を押せないようにする
            // → キャリブレーション実行後の位置リストはどうせ使いものにならないので

            if (scanManager.CalibrationModified)
            {
                ultraButtonAddPosXY.Enabled = false;
                ultraButtonDeletePosXY.Enabled = false;
                ultraButtonDeleteAllPosXY.Enabled = false;
            }
            else
            {
                ultraButtonAddPosXY.Enabled = true;
                ultraButtonDeletePosXY.Enabled = true;
                ultraButtonDeleteAllPosXY.Enabled = true;
            }

            chkEditPositionsRange.Enabled = !scanManager.IsGroupRegist;
            btnClearPositionsRange.Enabled = !scanManager.IsGroupRegist;

            // Restoring the calibration is offered only outside group mode and only after the
            // calibration was modified.
            btnRestoreCalibration.Enabled = !scanManager.IsGroupRegist && scanManager.CalibrationModified;
            // These two are provisional; the group checks below overwrite them.
            btnFixStandardGroup.Enabled = scanManager.IsGroupRegist;
            btnGroupChange.Enabled = scanManager.IsGroupRegist; 

            // Add / Delete / Delete All ボタン
            bool canAdd = ultraButtonAddPosXY.Enabled;
            // Starting from the enable states set above means a modified calibration keeps add and
            // delete off in group mode as well.
            bool canDelete = ultraButtonDeletePosXY.Enabled;

            // 標準グループ固定 / グループ配置 変更 ボタン
            bool canFixGroup = false;
            bool canCustomizeGroup = false;

            // グループ登録モード時は、標準グループ（0群のみ）の場合、追加と削除を無効とする
            if (scanManager.IsGroupRegist)
            {
                var list = scanManager.Positions;
                if (list.Length > 0)
                {
                    canFixGroup = true;

                    // Any position outside group 0 means groups have been laid out.
                    if (list.Any(pos => pos.GroupNo != 0))
                    {
                        // 0群（標準グループ）以外が存在する場合は追加と削除を無効とする
                        canAdd = false;
                        canDelete = false;
                        canFixGroup = false;
                        canCustomizeGroup = true;
                    }
                }
            }

            ultraButtonAddPosXY.Enabled = canAdd;
            ultraButtonDeletePosXY.Enabled = canDelete;
            btnFixStandardGroup.Enabled = canFixGroup;
            btnGroupChange.Enabled = canCustomizeGroup;
        }

        /// <summary>
        /// Rectangle and range conversion follow scanManager's flags; circle conversion also
        /// requires a two-axis stage. The whole convert group is disabled in group mode once any
        /// position belongs to a group other than 0.
        /// </summary>
        private void UpdateConvertButton()
        {
            ultraButtonConvertRect.Enabled = scanManager.EnabledConvertRectangle;
            ultraButtonConvertRange.Enabled = scanManager.EnabledConvertRange;
            ultraButtonConvertCircle.Enabled = !IsXLinearStage &&
                scanManager.EnabledConvertCircle;

            // グループ登録で、グループ追加した場合は、Rect 変換と Circle 変換を無効にする
            bool hasGroup = false;
            if (scanManager.IsGroupRegist)
            {
                var list = scanManager.Positions;
                if (list.Length > 0)
                {
                    if (list.Any(pos => pos.GroupNo != 0))
                    {
                        // 0群（標準グループ）以外がある
                        hasGroup = true;
                    }
                }
            }
            groupConvert.Enabled = !hasGroup;
        }

        /// <summary>
        /// 幅・高さ変換ボタンクリック時の処理
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベント引数</param>
        private void ultraButtonConvertRect_Click(object sender, EventArgs e)
        {
            // true の場合は自動補正OK
            bool autoOvlap = radioOverlapFix.Checked;

            // The wait cursor is reset in finally even if the conversion throws.
            Cursor.Current = Cursors.WaitCursor;
            Size size;
            try
            {
                // Backup before converting so Cancel in the confirmation can restore the previous
                // list.
                scanManager.Backup();

                if (!IsXLinearStage)
                {
                    // Returns the grid as a Size whose Width is the column count and Height the
                    // row count; the message below takes Height first, then Width.
                    size = scanManager.ConvertToRectangle(autoOvlap,
                        (int)nudOverlap.Value, this._oneShotImage.ImageSize);
                }
                else
                {
                    // An X-only stage gets one row: 5 positions along X give a 5 x 1 size.
                    int xCount = scanManager.ConvertToXLine(autoOvlap,
                        (int)nudOverlap.Value, this._oneShotImage.ImageSize);

                    // 取り扱いを統一するため Y 縦 1 行の矩形として扱う
                    size = new Size(xCount, 1);
                }

                // The converted grid is drawn before the question, so the user sees the result
                // being confirmed.
                ShowMapGrid();
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            // ダイアログを明示的に出して選択
            DialogResult dr = ETMessageBox.Show(
                string.Format(MessageResource.UpdatePositionListRect, size.Height, size.Width),
                MessageResource.ConvertGrid, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (dr == DialogResult.OK)
            {
                // OK drops the conversion backup, keeping the converted positions.
                scanManager.PopBackup();

                // XY位置リストビュー ここから
                StagePositionList[] positions = scanManager.Positions;
                listViewPosXY.Items.Clear();
                // The list is rebuilt from the converted positions, numbered from 1.
                for (int i = 0; i < positions.Length; i++)
                {
                    ListViewItem lvi = ToListViewItemXYPosition(i + 1, positions[i]);
                    listViewPosXY.Items.Add(lvi);
                }
                // XY位置リストビュー ここまで

                edittingProject = new StageProject(captureFileNameCreator.Prefix,
                    size.Width, size.Height, positions.Length, (int)nudOverlap.Value,
                    0, calibManager.SynthesizedCoordinates);

                UpdateXYPositionControl();
            }
            else
            {
                // 戻す
                scanManager.RestoreBackup();
                // Cancel restores the pre-conversion positions and redraws map and grid.
                ShowMapGrid();
                mapViewPanel.Invalidate();
            }

            AutoAdjustListColumnWidth(listViewPosXY);
        }

        /// <summary>
        /// 矩形範囲ボタンクリック時の処理
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベント引数</param>
        private void ultraButtonConvertRange_Click(object sender, EventArgs e)
        {
            // 設定ダイアログを出す
            var memento = commonProps.StageProp.PositionListCaptureRangeSetting;
            // The unit and the suggested center are handed to the dialog, the center converted
            // from pulses with XYMovementPerPulse.
            string units = calibManager.CurrentCalibrationItem.CalibrationUnit;
            var xyOfCenterPos = this.scanManager.GetCenterPosWhenConvertToRange();
            var x = xyOfCenterPos.X * calibManager.XYMovementPerPulse;
            var y = xyOfCenterPos.Y * calibManager.XYMovementPerPulse;
            // Y input is offered only when Y is not disabled in the settings and the stage has two
            // axes.
            bool enabledY = !this.commonProps.StageProp.YAxisDisabled && !this.IsXLinearStage;
            Size size;
            using (var form = new FormPositionListCaptureRangeSetting(memento, enabledY, units, x, y))
            {
                // Closing the dialog with anything but OK returns before Backup, leaving the list
                // untouched; the chosen values are read back from memento afterwards.
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
            }

            // ダイアログの設定値を元に、範囲を変換する
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                scanManager.Backup();

                // The fixed-overlap radio button selects automatic overlap, as in the other
                // conversions.
                var autoOverlap = radioOverlapFix.Checked;

                // Size mode turns the requested size into a count per axis by dividing by the
                // calibration value and rounding up: SizeX 1000 with CalibrationValueX 300 gives
                // 3.33 and so 4.
                if (memento.Mode == PositionListCaptureRangeSettingMode.Size)
                {
                    // サイズ指定
                    var fx = (double)memento.SizeX / calibManager.CurrentCalibrationItem.CalibrationValueX;
                    var fy = (double)memento.SizeY / calibManager.CurrentCalibrationItem.CalibrationValueY;

                    size = this.scanManager.ConvertToRangeBySize(
                        (int)Math.Ceiling(fx), (int)Math.Ceiling(fy), autoOverlap, (int)nudOverlap.Value,
                        this._oneShotImage.ImageSize, enabledY);
                }
                else
                {
                    // 枚数指定
                    var yCount = enabledY ? memento.CountY : 1;

                    // Count mode forces a single row when Y is disabled.
                    size = this.scanManager.ConvertToRangeByCount(
                        memento.CountX, yCount,
                        autoOverlap, (int)nudOverlap.Value,
                        this._oneShotImage.ImageSize);
                }
                ShowMapGrid();
            }
            catch (Exception ex)
            {
                // On failure the exception text is shown, the backup restored and the map redrawn;
                // returning here skips the confirmation.
                ETMessageBox.Show(this, ex.Message, MessageResource.Error);
                scanManager.RestoreBackup();
                ShowMapGrid();
                mapViewPanel.Invalidate();
                return;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            // ダイアログを明示的に出して選択
            DialogResult dr = ETMessageBox.Show(
                string.Format(MessageResource.UpdatePositionListRect, size.Height, size.Width),
                MessageResource.ConvertGrid, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (dr == DialogResult.OK)
            {
                // Same commit and list rebuild as the rectangle conversion.
                scanManager.PopBackup();

                // XY位置リストビュー ここから
                StagePositionList[] positions = scanManager.Positions;
                listViewPosXY.Items.Clear();
                for (int i = 0; i < positions.Length; i++)
                {
                    ListViewItem lvi = ToListViewItemXYPosition(i + 1, positions[i]);
                    listViewPosXY.Items.Add(lvi);
                }
                // XY位置リストビュー ここまで

                edittingProject = new StageProject(captureFileNameCreator.Prefix,
                    size.Width, size.Height, positions.Length, (int)nudOverlap.Value,
                    0, calibManager.SynthesizedCoordinates);

                UpdateXYPositionControl();
            }
            else
            {
                // 戻す
                scanManager.RestoreBackup();
                ShowMapGrid();
                mapViewPanel.Invalidate();
            }

            AutoAdjustListColumnWidth(listViewPosXY);
        }

        /// <summary>
        /// 円形変換ボタンクリック時の処理
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベント引数</param>
        private void ultraButtonConvertCircle_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Backup first so a throwing conversion or a Cancel restores the list.
                scanManager.Backup();

                // An offset of zero or less leaves the grid offset at 0 pulses.
                int gridOffsetPulse = 0;
                if (numericCircleOffset.Value > 0)
                {
                    double numericCircleOffsetValue = (double)numericCircleOffset.Value;
                    // Brings the offset into micrometres: nm x 0.001, mm x 1000, cm x 10000, m x
                    // 1000000, km x 1000000000, inch x 25400, mil x 25.4; any other unit text is
                    // used unchanged.
                    if (labelCircleOffsetUnit.Text == "nm")
                    {
                        numericCircleOffsetValue *= 0.001;
                    }
                    else if (labelCircleOffsetUnit.Text == "mm")
                    {
                        numericCircleOffsetValue *= 1000;
                    }
                    else if (labelCircleOffsetUnit.Text == "cm")
                    {
                        numericCircleOffsetValue *= 10000;
                    }
                    else if (labelCircleOffsetUnit.Text == "m")
                    {
                        numericCircleOffsetValue *= 1000000;
                    }
                    else if (labelCircleOffsetUnit.Text == "km")
                    {
                        numericCircleOffsetValue *= 1000000000;
                    }
                    else if (labelCircleOffsetUnit.Text == "inch")
                    {
                        numericCircleOffsetValue *= 25400;
                    }
                    else if (labelCircleOffsetUnit.Text == "mil")
                    {
                        numericCircleOffsetValue *= 25.4;
                    }

                    // Micrometres are divided by XYMovementPerPulse and rounded to whole pulses:
                    // 0.5 mm is 500, which at 0.1 per pulse gives 5000 pulses. Math.Round rounds
                    // halves to even, so 2.5 becomes 2.
                    gridOffsetPulse = (int)Math.Round(numericCircleOffsetValue / calibManager.XYMovementPerPulse);
                }

                // true の場合は自動補正OK
                bool autoOvlap = radioOverlapFix.Checked;

                // Uses the same overlap inputs as the other conversions.
                scanManager.ConvertToCircle(gridOffsetPulse,
                    autoOvlap, (int)nudOverlap.Value, this._oneShotImage.ImageSize);
                ShowMapGrid();
            }
            catch (Exception ex)
            {
                ETMessageBox.Show(this, ex.Message, MessageResource.Error);
                scanManager.RestoreBackup();
                ShowMapGrid();
                mapViewPanel.Invalidate();
                return;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            // ダイアログを明示的に出して選択
            DialogResult dr = ETMessageBox.Show(
                MessageResource.UpdatePositionList,
                MessageResource.ConvertGrid, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (dr == DialogResult.OK)
            {
                // Committed like the other conversions; the project built below gets 0 columns and
                // 0 rows since a circle has no grid size.
                scanManager.PopBackup();

                // XY位置リストビュー ここから
                var positions = scanManager.Positions;
                listViewPosXY.Items.Clear();
                for (int i = 0; i < positions.Length; i++)
                {
                    ListViewItem lvi = ToListViewItemXYPosition(i + 1, positions[i]);
                    listViewPosXY.Items.Add(lvi);
                }
                // XY位置リストビュー ここまで
                edittingProject = new StageProject(captureFileNameCreator.Prefix,
                    0, 0, positions.Length, (int)nudOverlap.Value,
                    0, calibManager.SynthesizedCoordinates);

                UpdateXYPositionControl();
            }
            else
            {
                // 戻す
                scanManager.RestoreBackup();
                ShowMapGrid();
                mapViewPanel.Invalidate();
            }

            AutoAdjustListColumnWidth(listViewPosXY);
        }

        /// <summary>
        /// Returns to the coordinate system and synthesized calibration recorded as the original.
        /// The coordinate system is selected by name and the combo refreshed without firing its
        /// handler. Then the calibration is selected by the name ContainsSynthCoordinates returns,
        /// or added when it returns null. The list is finally redisplayed with the restored
        /// conversion.
        /// </summary>
        private void btnRestoreCalibration_Click(object sender, EventArgs e)
        {
            calibManager.SelectCoordinates(scanManager.OriginalCoordinates.CalibrationName);

            this.comboCoordinates.SelectedIndexChanged -= this.comboCoordinates_SelectedIndexChanged;
            try
            {
                UpdateCoordinatesCombo();
            }
            finally
            {
                this.comboCoordinates.SelectedIndexChanged += this.comboCoordinates_SelectedIndexChanged;
            }

            // 撮影時のキャリを適用する。
            var originalCoordinatesName = calibManager.ContainsSynthCoordinates(
                scanManager.OriginalSynthCoordinates);
            if (originalCoordinatesName != null)
            {
                calibManager.SelectCalibration(originalCoordinatesName);
            }
            else
            {
                calibManager.AddCalibration(scanManager.OriginalSynthCoordinates, true);
            }

            UpdateXYPositionList();
            UpdateXYPositionControl();
        }

        /// <summary>
        /// Opens the group setting dialog pre-filled from scanManager.GroupPlacement, and does
        /// nothing outside group mode or with an empty list. On OK the mode is copied along with
        /// only that mode's fields: pitch and group counts for Pitch, the relative positions for
        /// RelativePosition. scanManager then recomputes the stage positions using
        /// XYMovementPerPulse, and the list, buttons and grid are refreshed. Both group buttons
        /// share this path.
        /// </summary>
        private void MakeGroupPlacement()
        {
            if (!scanManager.IsGroupRegist)
            {
                return;
            }

            if (scanManager.Positions.Length == 0)
            {
                return;
            }

            using (var dialog = new FormStageGroupSetting())
            {
                dialog.Mode = scanManager.GroupPlacement.Mode;
                dialog.PitchX = scanManager.GroupPlacement.PitchX;
                dialog.PitchY = scanManager.GroupPlacement.PitchY;
                dialog.NoXDirectionGroups = scanManager.GroupPlacement.NoXDirectionGroups;
                dialog.NoYDirectionGroups = scanManager.GroupPlacement.NoYDirectionGroups;
                dialog.RelativePositions = scanManager.GroupPlacement.RelativePositions;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    scanManager.GroupPlacement.Mode = dialog.Mode;
                    switch (scanManager.GroupPlacement.Mode)
                    {
                        case GroupPlacement.Modes.Pitch:
                            scanManager.GroupPlacement.PitchX = dialog.PitchX;
                            scanManager.GroupPlacement.PitchY = dialog.PitchY;
                            scanManager.GroupPlacement.NoXDirectionGroups = dialog.NoXDirectionGroups;
                            scanManager.GroupPlacement.NoYDirectionGroups = dialog.NoYDirectionGroups;
                            break;
                        case GroupPlacement.Modes.RelativePosition:
                            scanManager.GroupPlacement.RelativePositions = dialog.RelativePositions;
                            break;
                        default:
                            break;
                    }

                    scanManager.UpdateStagePositionBasedOnGroupPlacement(calibManager.XYMovementPerPulse);

                    UpdateXYPositionList();
                    UpdateXYPositionControl();
                    UpdateConvertButton();
                    ShowMapGrid();
                }
            }
        }

        private void btnFixStandardGroup_Click(object sender, EventArgs e)
        {
            MakeGroupPlacement();
        }

        private void btnGroupChange_Click(object sender, EventArgs e)
        {
            MakeGroupPlacement();
        }

        /// <summary>
        /// Checking starts range picking: it is refused with an empty list; otherwise the map's own
        /// mouse-up handling is turned off, the range handlers are attached and the edit and
        /// rectangle buttons disabled. Unchecking detaches them and recomputes buttons from
        /// scanManager; removing a handler that is not attached does nothing.
        /// </summary>
        private void chkEditPositionsRange_CheckedChanged(object sender, EventArgs e)
        {
            if (chkEditPositionsRange.Checked)
            {
                if (scanManager.Positions.Length == 0)
                {
                    chkEditPositionsRange.Checked = false;
                    return;
                }
                // MapViewPanelのマウスアップ時の処理を無効化
                mapViewPanel.EnableMouseUp = false;
                mapViewPanel.MouseUp += xyPositionRange_MouseUp;
                mapViewPanel.MouseMove += xyPositionRange_MouseMove;

                ultraButtonAddPosXY.Enabled = false;
                ultraButtonDeletePosXY.Enabled = false;
                ultraButtonDeleteAllPosXY.Enabled = false;

                ultraButtonConvertRect.Enabled = false;
            }
            else
            {
                // MapViewPanelのマウスアップ時の処理を有効化
                mapViewPanel.EnableMouseUp = true;
                mapViewPanel.MouseUp -= xyPositionRange_MouseUp;
                mapViewPanel.MouseMove -= xyPositionRange_MouseMove;

                UpdateXYPositionControl();
                UpdateConvertButton();
            }
        }

        private void btnClearPositionsRange_Click(object sender, EventArgs e)
        {
            // The range is cleared both in scanManager and on the map, then every grid is
            // re-flagged against the empty range.
            scanManager.Range = Rectangle.Empty;
            mapViewPanel.Roi = Rectangle.Empty;
            chkEditPositionsRange.Checked = false;
            ApplyGridRanges();
        }

        /// <summary>
        /// Range picking is click, move, click: the first left mouse-up stores rangeStart and sets
        /// isPositionsRange, each move then redraws the rectangle and updates scanManager.Range,
        /// and the second mouse-up ends it.
        /// </summary>
        private void xyPositionRange_MouseMove(object sender, MouseEventArgs e)
        {
            if (isPositionsRange)
            {
                // Both corners are taken in map image coordinates from the screen positions.
                var start = mapViewPanel.ScreenPosToImagePos(rangeStart);
                var end = mapViewPanel.ScreenPosToImagePos(e.Location);
                if (this.IsXLinearStage)
                {
                    // 1軸ステージは縦方向（Y軸方向）に視野が長いので、X範囲だけドラッグで調整しにくい。
                    // Y方向は画像全体に拡げるUIとする。
                    this.mapViewPanel.Roi = new Rectangle(
                        Math.Min(start.X, end.X), this.mapViewPanel.ImagesBounds.Top,
                        Math.Abs(start.X - end.X), this.mapViewPanel.ImagesBounds.Height);
                }
                else
                {
                    // Min and Abs normalise the rectangle so moving up or left of the start still
                    // gives a positive width and height.
                    this.mapViewPanel.Roi = new Rectangle(
                        Math.Min(start.X, end.X), Math.Min(start.Y, end.Y),
                        Math.Abs(start.X - end.X), Math.Abs(start.Y - end.Y));
                }

                // The map's own coordinates are used when set; otherwise the synthesized
                // calibration.
                StageCalibration coordinates;
                if (mapViewPanel.ImageCoordinates != null)
                {
                    coordinates = mapViewPanel.ImageCoordinates;
                }
                else
                {
                    // Virtual Coordinates なし
                    coordinates = calibManager.SynthesizedCoordinates;
                }

                // Note:Y方向修正後のValueYは負値なので座標はマイナスになって返る
                var pntImagePosStart = new Point((int)(start.X / this.ResizeScale), (int)(start.Y / this.ResizeScale));
                // Map image positions are divided by ResizeScale back to full image pixels before
                // converting to stage pulses: at 0.25 a map point at 100 becomes 400.
                var stagePosStart = coordinates.ImagePosToStagePos(pntImagePosStart, this.calibManager.YDirection);

                var pntImagePosEnd = new Point((int)(end.X / this.ResizeScale), (int)(end.Y / this.ResizeScale));
                var stagePosEnd = coordinates.ImagePosToStagePos(pntImagePosEnd, this.calibManager.YDirection);

                // The stage range is normalised with Min and Abs because the conversion can flip
                // Y's sign; it is built from both mouse points even when the map rectangle spans
                // the full height.
                this.scanManager.Range = new Rectangle(
                    Math.Min(stagePosStart.X, stagePosEnd.X), Math.Min(stagePosStart.Y, stagePosEnd.Y),
                    Math.Abs(stagePosStart.X - stagePosEnd.X), Math.Abs(stagePosStart.Y - stagePosEnd.Y));
                // Grids are re-flagged on every move so the in-range preview follows the pointer.
                ApplyGridRanges();
            }
        }

        private void xyPositionRange_MouseUp(object sender, MouseEventArgs e)
        {
            // Only the left button starts or ends a range.
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            if (isPositionsRange)
            {
                // The checkbox is cleared through BeginInvoke, so that change runs after this
                // MouseUp handler has returned rather than inside it.
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    this.chkEditPositionsRange.Checked = false;
                }));

                // Only the on-map rectangle is cleared; scanManager.Range keeps the picked range
                // and the grids are re-flagged against it.
                mapViewPanel.Roi = Rectangle.Empty;
                ApplyGridRanges();
                isPositionsRange = false;
            }
            else
            {
                // First click: the screen point is stored as the corner the moves measure from.
                rangeStart = e.Location;
                isPositionsRange = true;
            }
        }

        /// <summary>
        /// Marks each map grid as in or out of scanManager's range using the one-shot image size;
        /// before the image buffer exists it does nothing.
        /// </summary>
        private void ApplyGridRanges()
        {
            if (_oneShotImage == null)
            {
                return;
            }

            var imageSize = _oneShotImage.ImageSize;
            foreach (var grid in mapViewPanel.Grids)
            {
                var stagePos = grid.StagePosition;
                grid.InRange = scanManager.IsInRange(stagePos, imageSize);
            }
            mapViewPanel.Invalidate();
        }

        /// <summary>
        /// Only a single selection moves the stage. The map's floating image follows the row only
        /// when the map holds one image per row, and a row without a matching position is ignored.
        /// </summary>
        private void listViewPositionXY_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listViewPosXY.SelectedIndices.Count != 1)
            {
                return;
            }

            int index = listViewPosXY.SelectedIndices[0];
            if (mapViewPanel.Count == listViewPosXY.Items.Count)
            {
                mapViewPanel.FloatingImageIndex = index;
            }
            // Bug ファイル読み込み時に表示行数が足りない。
            // 後フォローと、引数チェック
            if (scanManager.Positions.Length <= index)
            {
                return;
            }

            StagePositionList spl = scanManager.Positions[index];

            if (spl != null)
            {
                MoveStageTo(new Point(spl.X, spl.Y));
            }
        }

        /// <summary>
        /// A mouse-down stores the start point and clears the drag flag; while a range is being
        /// picked it is ignored.
        /// </summary>
        private void mapViewPanel_OnImageMouseDown(object sender, EventArgs e)
        {
            if (this.chkEditPositionsRange.Checked)
            {
                // 範囲指定中は無効
                return;
            }
            isThumbnailMove = false;
            moveStart = (e as MouseEventArgs).Location;
            mapViewPanel.Invalidate();
        }

        private void mapViewPanel_OnImageMouseMove(object sender, EventArgs e)
        {
            if (this.chkEditPositionsRange.Checked)
            {
                // 範囲指定中は無効
                return;
            }
            // Any move away from the start point, even by one pixel, counts as a drag and stops
            // the click from moving the stage.
            if (moveStart != (e as MouseEventArgs).Location)
            {
                isThumbnailMove = true;
            }
        }

        /// <summary>
        /// A left click on the map moves the stage to the clicked point; a drag is left to the
        /// panel, which moves the thumbnails.
        /// </summary>
        private void mapViewPanel_OnImageMouseUpAfter(object sender, EventArgs e)
        {
            // The map's own coordinates are preferred over the synthesized calibration; if neither
            // exists the click is ignored.
            StageCalibration coordinates = this.mapViewPanel.ImageCoordinates ?? this.calibManager.SynthesizedCoordinates;
            if (this.chkEditPositionsRange.Checked || this.isThumbnailMove || coordinates == null
                || (e as MouseEventArgs).Button != MouseButtons.Left)
            {
                return;
            }
            // The press point, not the release point, is converted and scaled back by ResizeScale,
            // so the stage goes where the button went down.
            Point imagePos = this.mapViewPanel.ScreenPosToImagePos(this.moveStart);
            Point imagePosFull = new Point((int)(imagePos.X / this.ResizeScale), (int)(imagePos.Y / this.ResizeScale));
            this.MoveStageTo(coordinates.ImagePosToStagePos(imagePosFull, this.calibManager.YDirection));
        }
    }
}
