using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using eTiling.AutoGridTiling;
using eTiling.Camera;
using eTiling.CircuitAnalysisSystem;
using eTiling.D2DrawFigure;
using eTiling.GridAlignment;
using eTiling.Imaging;
using eTiling.Microscope;
using eTiling.Resources;
using eTiling.Stage;
using MiraTo;
using MiraTo.Camera;
using MiraTo.D2Figure;
using MiraTo.Imaging;
using MiraTo.Profile;

namespace eTiling
{
    /// <summary>
    /// The handlers the Designer wires to the main window's controls.
    /// </summary>
    public partial class FormMain
    {
        #region Form
        private void FormMain_Load(object sender, EventArgs e)
        {
            cmbCalibrationList.SelectedIndexChanged += (s, args) => SelectCalibration(cmbCalibrationList.Text);
            bool product = !ApplicationProductLevel.IsNonProduct;
            cameraModeMenuItem.Enabled = product && (ProtectCheck.ProtectChecker.HasWinROOFLicense || ProtectCheck.ProtectChecker.HasLiveOption);
            liveWideVisionModeMenuItem.Enabled = product;
            autoStageModeMenuItem.Enabled = product && ProtectCheck.ProtectChecker.HasAutoOption;
            UpdateControls();
        }

        /// <summary>
        /// Opens the start-up project, or the files WinROOF handed over, or those of a
        /// circuit-analysis session laid out on its grid (its saved result when there is one).
        /// </summary>
        private void FormMain_Shown(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(startupProjectFile))
            {
                string path = startupProjectFile;
                startupProjectFile = null;
                OpenProject(path, false);
            }
            else if (wrBridge != null && wrBridge.CommandMode == WinROOFBridge.CommandModes.File && wrBridge.ImageFiles.Count > 0)
            {
                LoadFileList(new List<string>(wrBridge.ImageFiles));
            }
            else if (CircuitAnalysisSystemBridge.Instance != null)
            {
                CircuitAnalysisSystemBridge cas = CircuitAnalysisSystemBridge.Instance;
                if (cas.ResultExists)
                {
                    OpenProject(cas.ProjectFileName, false);
                }
                else if (LoadFileList(new List<string>(cas.Files)))
                {
                    GridAlignTrayImages(false);
                }
            }
        }

        private void FormMain_VisibleChanged(object sender, EventArgs e)
        {
            if (!Visible)
            {
                StopLive();
            }
        }

        private void FormMain_Closed(object sender, EventArgs e)
        {
            if (_profile != null)
            {
                var bounds = new FormBoundsSetting();
                bounds.SetValueBy(this);
                bounds.WriteProfile(_profile);
            }
            if (currentViewingMode == ViewingMode.LiveWideVision)
            {
                EndLiveWideVisionMode();
            }
            QuitCamera();
            // The start menu is the program's main form: closing it ends the program.
            startMenu?.Close();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            if (ExitRequest != null)
                ExitRequest(this, EventArgs.Empty);
            else
                Close();
        }

        private void quitMenuItem_Click(object sender, EventArgs e) => btnExit_Click(sender, e);
        #endregion

        #region File menu
        private void openFileMenuItem_Click(object sender, EventArgs e) => OpenFile();

        private void ultraButtonFile_Click(object sender, EventArgs e) => OpenFile();

        /// <summary>
        /// Opens files onto the image tray and asks how to tile them: free (all matched one after
        /// another), grid (laid out in the grid dialog) or manual (left on the tray).
        /// </summary>
        public void OpenFile()
        {
            List<string> files = SelectFiles();
            if (files == null || !LoadFileList(files))
            {
                return;
            }
            int mode;
            do
            {
                using (var form = new FormTilingModeSelection(false))
                {
                    form.ShowDialog(this);
                    mode = form.TilingMode;
                }
                if (mode == 5)
                {
                    ConfigureProperties();
                }
            } while (mode == 5);
            if (wrBridge != null && mode >= 1 && mode <= 3)
            {
                wrBridge.TilingMode = (WinROOFBridge.TilingModes)mode;
            }
            if (mode == 1)
            {
                ultraButtonDoAll_Click(this, EventArgs.Empty);
            }
            else if (mode == 2)
            {
                GridAlignTrayImages(false);
            }
        }

        /// <summary>
        /// Auto grid tiling (ProfileAutoGridTiling.ini): the files, split into TilingFileCount sets,
        /// are laid out set by set on the grid saved last, without asking, and each tiled 2D image
        /// is written to the output file asked first (numbered _1, _2, ... for more than one set).
        /// </summary>
        private void openFileAutoGridTilingMenuItem_Click(object sender, EventArgs e)
        {
            var settings = new AutoGridTilingSettings();
            int count = settings.Output2DFile ? Math.Max(settings.TilingFileCount, 1) : 1;
            List<string> files = SelectFiles();
            if (files == null || files.Count < count)
            {
                return;
            }
            string format = null;
            if (settings.Output2DFile)
            {
                string ext = settings.Output2DFileExtension;
                saveAutoGridTilingFileDialog.Filter = string.Format("*{0}|*{0}", ext);
                if (saveAutoGridTilingFileDialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                string path = Path.ChangeExtension(saveAutoGridTilingFileDialog.FileName, ext);
                format = count == 1 ? path : Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + "_{0}" + ext);
                if (!new AutoGridTilingSaveAsChecker().Check(count, format))
                {
                    return;
                }
            }
            for (int i = 0; i < count; i++)
            {
                if (i > 0)
                {
                    CloseProject();
                }
                if (!LoadFileList(files.Skip(i * files.Count / count).Take((i + 1) * files.Count / count - i * files.Count / count).ToList()))
                {
                    return;
                }
                GridAlignTrayImages(true);
                if (format != null && multiImageStandard.Count > 0)
                {
                    using (FormExport form = TilingFactory.Instance.CreateFormExport(new ArrayList(multiImageStandard.Images.ToArray()), additionalProviders,
                        multiImageStandard.ScaleAppear, currentCalibration.CalibrationName, currentCalibration.CalibrationValueX, currentCalibration.CalibrationUnit))
                    {
                        form.Export2DFile(string.Format(format, i + 1));
                    }
                }
            }
        }

        /// <summary>
        /// Lays the tray images out in the grid dialog (confirmed at once when auto), on the grid
        /// of a circuit-analysis session when there is one, and opens the project it writes.
        /// </summary>
        private void GridAlignTrayImages(bool auto)
        {
            var imageFiles = new List<ImageFileData>();
            for (int i = 0; i < imageTray.ThumbImageCount; i++)
            {
                ImageFileData imageFile = imageTray[i].SrcImageFileData;
                var info = imageFile.Tag as FileModeImageLoadingInfo ?? new FileModeImageLoadingInfo(Rectangle.Empty);
                IFileMapDIB standard, thumbnail;
                CreateFileMapDibs(imageFile, out standard, out thumbnail);
                info.StandardMultiImagePanelDIB = standard;
                info.ThumbMultiImagePanelDIB = thumbnail;
                imageFile.Tag = info;
                imageFiles.Add(imageFile);
            }
            string projectPath;
            CircuitAnalysisSystemBridge cas = CircuitAnalysisSystemBridge.Instance;
            using (var form = cas == null ? new FormGridAlignment(imageFiles, _resizeScale, 0, 0, auto)
                : new FormGridAlignment(imageFiles, _resizeScale, cas.GridRow, cas.GridCol, cas.OverlapX, cas.OverlapY, -1, false, auto))
            {
                if (form.ShowDialog(this) != DialogResult.OK || form.ProjectPath == null)
                {
                    return;
                }
                projectPath = form.ProjectPath;
            }
            CloseProject();
            OpenProject(projectPath, commonProps.TilingProperty.MatchAfterGrid);
        }

        private void openProjectMenuItem_Click(object sender, EventArgs e) => OpenProjectFromDialog(false);

        /// <summary>Opens a project and matches its images again.</summary>
        private void openProjectAutoMenuItem_Click(object sender, EventArgs e) => OpenProjectFromDialog(true);

        private void OpenProjectFromDialog(bool match)
        {
            string path;
            using (OpenFileDialog dialog = FileDialogFactory.OpenProject)
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                path = dialog.FileName;
            }
            OpenProject(path, match);
        }

        /// <summary>Opens the project a capture folder holds and matches its images.</summary>
        private void openProjectCaptomatorMenuItem_Click(object sender, EventArgs e)
        {
            if (captomatorFolderBrowserDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            string project = Directory.GetFiles(captomatorFolderBrowserDialog.SelectedPath, "*.eproj").OrderBy(f => f).FirstOrDefault();
            if (project == null)
            {
                ETMessageBox.Show(this, MessageResource.DataNotExists, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            OpenProject(project, true);
        }

        private void saveProjectMenuItem_Click(object sender, EventArgs e) => SaveProject(false);

        private void saveProjectAsMenuItem_Click(object sender, EventArgs e) => SaveProject(true);

        private void saveFileMenuItem_Click(object sender, EventArgs e) => ExportImages();

        private void ultraButtonExport_Click(object sender, EventArgs e) => ExportImages();

        /// <summary>Back to the start menu; the images are discarded and the camera closed.</summary>
        private void startMenuMenuItem_Click(object sender, EventArgs e)
        {
            if (multiImageStandard.Count > 0 &&
                ETMessageBox.Show(this, MessageResource.ClearAllImages, MessageResource.ClearCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
            {
                return;
            }
            if (currentViewingMode == ViewingMode.LiveWideVision)
            {
                EndLiveWideVisionMode();
            }
            QuitCamera();
            CloseProject();
            MicroscopeManager.TerminateControl();
            startMenu?.ShowForm();
            Hide();
        }

        private void closeProjectMenuItem_Click(object sender, EventArgs e)
        {
            if ((multiImageStandard.Count > 0 || imageTray.ThumbImageCount > 0) &&
                ETMessageBox.Show(this, MessageResource.ClearAllImages, MessageResource.ClearCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
            {
                return;
            }
            CloseProject();
        }
        #endregion

        #region Edit and view menus
        private void deleteMenuItem_Click(object sender, EventArgs e) => DeleteSelectedImage();

        /// <summary>Chooses the 3D viewer the export sends 3D results to.</summary>
        private void transferSettingMenuItem_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "*.exe|*.exe", FileName = new ExportProfile().M3DPath })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    new Ini(ApplicationSetting.CombineAppDataFolder("ProfileExport.ini")).SetValue("Export", "M3DPath", dialog.FileName);
                }
            }
        }

        private void fileModeMenuItem_Click(object sender, EventArgs e) => ChangeModeFile();

        private void liveWideVisionModeMenuItem_Click(object sender, EventArgs e)
        {
            if (currentViewingMode != ViewingMode.LiveWideVision && ChangeModeLiveWideVision())
            {
                Refresh();
                BeginLiveWideVisionMode();
            }
        }

        private void cameraModeMenuItem_Click(object sender, EventArgs e)
        {
            if (currentViewingMode != ViewingMode.Camera && ChangeModeInputCamera())
            {
                InitMicroscope();
                Refresh();
                BeginCameraMode(true);
            }
        }

        /// <summary>Hands over to the stage window; this window leaves camera use and hides.</summary>
        private void autoStageModeMenuItem_Click(object sender, EventArgs e)
        {
            if (startMenu != null && ChangeModeFile())
            {
                startMenu.ShowAutoStageMode();
                Hide();
            }
        }

        private void calibrationToolBarMenuItem_Click(object sender, EventArgs e)
        {
            bool visible = calibrationToolBarMenuItem.Checked = !calibrationToolBarMenuItem.Checked;
            cmbCalibrationList.Visible = setCalibrationTool.Visible = calibrationManagerTool.Visible = visible;
        }

        private void imageOperateToolBarMenuItem_Click(object sender, EventArgs e)
        {
            bool visible = imageOperateToolBarMenuItem.Checked = !imageOperateToolBarMenuItem.Checked;
            scaleStatusTool.Visible = scaleSettingTool.Visible = backImageToImageTrayTool.Visible = visible;
            backAllImagesToImageTrayTool.Visible = setToBaseImageTool.Visible = deleteTool.Visible = visible;
        }

        private void imageTrayMenuItem_Click(object sender, EventArgs e)
        {
            imageTrayMenuItem.Checked = !imageTrayMenuItem.Checked;
            pnlFileMode.Panel1Collapsed = !imageTrayMenuItem.Checked;
        }

        /// <summary>Shows or hides the view of the matched pair above the preview.</summary>
        private void matchingMenuItem_Click(object sender, EventArgs e)
        {
            matchingMenuItem.Checked = !matchingMenuItem.Checked;
            if (currentViewingMode == ViewingMode.File)
            {
                pnlView.Panel1Collapsed = !matchingMenuItem.Checked;
            }
        }

        private void scaleStatusMenuItem_Click(object sender, EventArgs e)
        {
            bool visible = scaleStatusMenuItem.Checked = !scaleStatusMenuItem.Checked;
            scaleStatusTool.Checked = visible;
            multiImageStandard.VisibleScale = multiImageThumbnail.VisibleScale = capturePanel.VisibleScale = visible;
            multiImageStandard.Invalidate();
            multiImageThumbnail.Invalidate();
        }

        private void scaleSettingMenuItem_Click(object sender, EventArgs e)
        {
            using (var form = new FormScaleSetting(multiImageStandard, multiImageThumbnail))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    multiImageStandard.ScaleAppear = multiImageThumbnail.ScaleAppear = capturePanel.ScaleAppear = form.ScaleAppear;
                    multiImageStandard.Invalidate();
                    multiImageThumbnail.Invalidate();
                }
            }
        }

        private void englishMenuItem_Click(object sender, EventArgs e) => ChangeLanguage(LanguageTypes.English);

        private void japaneseMenuItem_Click(object sender, EventArgs e) => ChangeLanguage(LanguageTypes.Japanese);

        /// <summary>The start menu restarts the program in the language once this window closes.</summary>
        private void ChangeLanguage(LanguageTypes language)
        {
            if (language != LanguageSwitcher.CurrentLanguage)
            {
                changeLanguageType = language;
                Close();
            }
        }

        /// <summary>Chooses the window scale; the program restarts with it.</summary>
        private void windowScaleMenuItem_Click(object sender, EventArgs e)
        {
            var menu = new ContextMenuStrip();
            using (var setting = new ApplicationScaleSetting())
            {
                setting.Reload();
                foreach (int scale in new[] { 100, 150, 200 })
                {
                    var item = (ToolStripMenuItem)menu.Items.Add(scale + "%");
                    item.Checked = setting.ApplicationScale == scale;
                    item.Click += (s, args) =>
                    {
                        using (var changed = new ApplicationScaleSetting())
                        {
                            changed.Reload();
                            if (changed.ApplicationScale == scale)
                                return;
                            changed.ApplicationScale = scale;
                            changed.Save();
                        }
                        isChangeScale = true;
                        Close();
                    };
                }
            }
            menu.Show(Cursor.Position);
        }

        private void showHelpMenuItem_Click(object sender, EventArgs e)
        {
            string help = Directory.GetFiles(Application.StartupPath, "*.pdf").FirstOrDefault();
            if (help != null)
            {
                Process.Start(help);
            }
        }

        private void aboutMenuItem_Click(object sender, EventArgs e)
        {
            using (var form = new FormVersion())
            {
                form.ShowDialog(this);
            }
        }
        #endregion

        #region Calibration
        /// <summary>
        /// Measures a calibration on the selected image (the live image in camera modes) and
        /// adds it in the calibration manager.
        /// </summary>
        private void setCalibrationMenuItem_Click(object sender, EventArgs e)
        {
            ThumbDibImage image = SelectedImage;
            IntPtr data = image != null ? image.GetImageData() : _pLiveImage != null ? _pLiveImage.SrcImagePtr : IntPtr.Zero;
            if (data == IntPtr.Zero)
            {
                return;
            }
            try
            {
                using (var form = new FormCalibration(data, currentCalibration.CalibrationName, calibrations.Select(c => c.CalibrationName).ToArray()))
                {
                    if (form.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                    using (var manager = new FormCalibrationManager())
                    {
                        manager.AddCalibrationValue(form.CalibrationName, form.CalibrationValue, form.CalibrationValue, form.CalibrationUnitIndex);
                        if (manager.ShowDialog(this) == DialogResult.OK)
                        {
                            LoadCalibrations();
                        }
                    }
                }
            }
            finally
            {
                image?.ReleaseImageData(data);
            }
        }

        private void calibrationManagerMenuItem_Click(object sender, EventArgs e)
        {
            using (var manager = new FormCalibrationManager())
            {
                if (manager.ShowDialog(this) == DialogResult.OK)
                {
                    LoadCalibrations();
                }
            }
        }

        /// <summary>Reads the list again, as the manager or the stage window may have changed it.</summary>
        private void cmbCalibrationList_Click(object sender, EventArgs e) => LoadCalibrations();
        #endregion

        #region Image operations
        private void backImageToImageTrayTool_Click(object sender, EventArgs e) => DeleteSelectedImage(true);

        private void menuContextBack_Click(object sender, EventArgs e) => DeleteSelectedImage(true);

        private void backAllImagesToImageTrayTool_Click(object sender, EventArgs e) => ClearAllCaptureImages(false);

        private void menuContextBackAll_Click(object sender, EventArgs e) => ClearAllCaptureImages(false);

        private void setToBaseImageTool_Click(object sender, EventArgs e)
        {
            int index = multiImageStandard.FloatingImageIndex;
            if (index >= 0 && index < multiImageStandard.Count)
            {
                multiImageStandard.BaseImageIndex = multiImageThumbnail.BaseImageIndex = index;
                UpdateMultiImageFrame();
            }
        }

        private void menuContextBase_Click(object sender, EventArgs e) => setToBaseImageTool_Click(sender, e);

        private void menuContextDelete_Click(object sender, EventArgs e) => DeleteSelectedImage();

        /// <summary>Shows the selected image's source file in a window of its own.</summary>
        private void menuContextPreview_Click(object sender, EventArgs e)
        {
            ThumbDibImage image = SelectedImage;
            if (image == null)
            {
                return;
            }
            using (Bitmap bitmap = TilingUtility.LoadBitmap(image.ImageFileData.TextureFilePath ?? image.SourceFilePath))
            using (var form = new Form { Text = Path.GetFileName(image.SourceFilePath), ClientSize = new Size(640, 480), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false })
            {
                form.Controls.Add(new PictureBox { Dock = DockStyle.Fill, Image = bitmap, SizeMode = PictureBoxSizeMode.Zoom });
                form.ShowDialog(this);
            }
        }

        /// <summary>Puts the selected (or first) tray image next to the last one and matches it.</summary>
        private void ultraButtonDoStep_Click(object sender, EventArgs e)
        {
            if (imageTray.ThumbImageCount == 0)
            {
                return;
            }
            PlaceTrayImage(Math.Max(imageTray.SelectedIndex, 0), null);
            int last = multiImageStandard.Count - 1;
            if (last > 0)
            {
                MatchImages(last - 1, last);
            }
            if (imageTray.ThumbImageCount > 0)
            {
                imageTray.SelectImage(0);
            }
            UpdateControls();
        }

        /// <summary>Puts all tray images one after another and matches each to the one before.</summary>
        private void ultraButtonDoAll_Click(object sender, EventArgs e)
        {
            int first = Math.Max(multiImageStandard.Count - 1, 0);
            while (imageTray.ThumbImageCount > 0)
            {
                PlaceTrayImage(0, null);
            }
            int count = multiImageStandard.Count - first;
            if (count > 1)
            {
                var images = multiImageStandard.Images.ToArray().Skip(first).ToArray();
                var thumbs = multiImageThumbnail.Images.ToArray().Skip(first).ToArray();
                RunMatching(bgw => new ImageMapMatcher(images, thumbs, _pPreviousImage, _pRecentImage, _resizeScale, matchingPare, multiImageStandard, multiImageThumbnail).FreeMatch(bgw));
                SetMatchedImages(multiImageStandard.Count - 2, multiImageStandard.Count - 1);
            }
            UpdateMagnification();
            UpdateControls();
        }

        /// <summary>The selected tray image is placed next (double-click places it at once).</summary>
        private void imageTray_OnSelectImage(object sender, MouseEventArgs e)
        {
            if (e != null && e.Clicks >= 2 && e.Button == MouseButtons.Left && imageTray.SelectedIndex >= 0)
            {
                ultraButtonDoStep_Click(sender, e);
            }
        }

        private void trackImageTraySize_Scroll(object sender, EventArgs e) => imageTray.ThumbnailSize = trackImageTraySize.Value;

        /// <summary>
        /// Matches the floating image to the base image by templates from their overlap.
        /// </summary>
        private void ultraButtonPointMatching_Click(object sender, EventArgs e)
        {
            int baseIndex = multiImageStandard.BaseImageIndex, floating = multiImageStandard.FloatingImageIndex;
            if (baseIndex < 0 || floating < 0 || baseIndex == floating || floating >= multiImageStandard.Count)
            {
                return;
            }
            ThumbDibImage baseImage = multiImageStandard[baseIndex], floatImage = multiImageStandard[floating];
            CopyImageData(baseImage, _pPreviousImage);
            CopyImageData(floatImage, _pRecentImage);
            Rectangle overlap;
            JaldanixProcessing.JaldanixGetOverlapRect(baseImage.Bounds, floatImage.Bounds, out overlap);
            if (overlap.Width <= 0 || overlap.Height <= 0)
            {
                return;
            }
            matchingPare.PreviousImage = _pPreviousImage;
            matchingPare.RecentImage = _pRecentImage;
            matchingPare.PreviousOverlap = new Rectangle(overlap.X - baseImage.Offset.X, overlap.Y - baseImage.Offset.Y, overlap.Width, overlap.Height);
            matchingPare.RecentOverlap = new Rectangle(overlap.X - floatImage.Offset.X, overlap.Y - floatImage.Offset.Y, overlap.Width, overlap.Height);
            matchingPare.SearchTemplateArea();
            if (matchingPare.DetailMatching() != -1)
            {
                floatImage.Offset = new Point(baseImage.Offset.X + matchingPare.DetailMatchingPoint.X, baseImage.Offset.Y + matchingPare.DetailMatchingPoint.Y);
                SyncThumbnailOffsets();
            }
            matchingPare.VisibleOverlay = true;
            matchingPare.Invalidate(true);
            UpdateMultiImageFrame();
        }

        private static void CopyImageData(ThumbDibImage image, FlexibleResizeImageData destination)
        {
            IntPtr data = image.GetImageData();
            try
            {
                destination.CopyImageData(data);
            }
            finally
            {
                image.ReleaseImageData(data);
            }
        }

        /// <summary>Images can be moved by hand (mouse and cursor keys) while checked.</summary>
        private void checkEnableAjust_CheckedChanged(object sender, EventArgs e) => multiImageStandard.EnableMouseMove = multiImageThumbnail.EnableMouseMove = checkEnableAjust.Checked;

        private void ultraButtonReConstract_Click(object sender, EventArgs e) => MatchAllImages();

        private void ultraButtonMatchingProperty_Click(object sender, EventArgs e) => ConfigureProperties();

        private void menuItemMainProperty_Click(object sender, EventArgs e) => ConfigureProperties();

        /// <summary>The common settings dialog; the matching takes the new tiling settings.</summary>
        private void ConfigureProperties()
        {
            ThumbDibImage image = SelectedImage;
            commonProps.Configure(image?.SourceFilePath, currentCalibration.CalibrationValueX, currentCalibration.CalibrationUnit);
            matchingPare.TilingProp = commonProps.TilingProperty;
            multiImageStandard.TransparentOverlap = multiImageThumbnail.TransparentOverlap = commonProps.TilingProperty.PreviewTransparent;
            checkBackRemove.Checked = commonProps.TilingProperty.ShadingOption;
            SetLiveWideVisionTilingProperty();
            UpdateMultiImageFrame();
        }

        /// <summary>
        /// Background removal (the shading of the settings) of the images tiled from now on and of
        /// camera captures.
        /// </summary>
        private void checkBackRemove_CheckedChanged(object sender, EventArgs e)
        {
            commonProps.TilingProperty.ShadingOption = checkBackRemove.Checked;
        }

        /// <summary>The shading (background removal) settings, tried on the selected image.</summary>
        private void ultraButtonShedingProperty_Click(object sender, EventArgs e)
        {
            ThumbDibImage image = SelectedImage;
            IntPtr data = image?.GetImageData() ?? IntPtr.Zero;
            try
            {
                using (var form = new FormBackRemove(data == IntPtr.Zero ? null : new ETImageData(data, false), commonProps.ParamBackRemove, currentCalibration.CalibrationValueX, currentCalibration.CalibrationUnit))
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        commonProps.ParamBackRemove = form.Property;
                    }
                }
            }
            finally
            {
                image?.ReleaseImageData(data);
            }
        }

        /// <summary>The display range of 16-bit images (of the live image in camera modes).</summary>
        private void btnDisplayRange_Click(object sender, EventArgs e)
        {
            if (currentViewingMode != ViewingMode.File && _vcamHelper != null)
            {
                btnDisplayRange_ClickOnCameraMode();
                return;
            }
            ThumbDibImage image = SelectedImage;
            if (image == null)
            {
                return;
            }
            IntPtr data = image.GetImageData();
            try
            {
                using (var form = new FormImageDisplayRange(data, CommonProperties.DisplayRange))
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        CommonProperties.DisplayRange = form.DisplayRange;
                    }
                }
            }
            finally
            {
                image.ReleaseImageData(data);
            }
        }
        #endregion

        #region Level correction
        private void chkLevelCorrection_CheckedChanged(object sender, EventArgs e)
        {
            if (!chkLevelCorrection.Checked)
            {
                btnLevelCorrectionClear_Click(sender, e);
            }
            UpdateControls();
        }

        /// <summary>The next four clicks on the images give the reference points.</summary>
        private void btnLevelCorrectionSpecify_Click(object sender, EventArgs e)
        {
            btnLevelCorrectionClear_Click(sender, e);
            levelCorrectionSpecifying = true;
        }

        private void btnLevelCorrectionCancel_Click(object sender, EventArgs e) => levelCorrectionSpecifying = false;

        private void btnLevelCorrectionClear_Click(object sender, EventArgs e)
        {
            levelCorrectionSpecifying = false;
            levelCorrectionPoints.Clear();
            multiImageStandard.D2Figures.Clear();
            multiImageThumbnail.D2Figures.Clear();
            UpdateMultiImageFrame();
        }

        /// <summary>Adds a reference point (full-size coordinates) and checks the four.</summary>
        private void AddLevelCorrectionPoint(Point point)
        {
            levelCorrectionPoints.Add(point);
            multiImageStandard.D2Figures.Add(new D2DrawPlus { Location = point, Color = Color.Red });
            multiImageThumbnail.D2Figures.Add(new D2DrawPlus { Location = ToThumbnail(point), Color = Color.Red });
            UpdateMultiImageFrame();
            if (levelCorrectionPoints.Count < 4)
            {
                return;
            }
            levelCorrectionSpecifying = false;
            try
            {
                Core.LevelCorrectionPointsChecker.Check(multiImageStandard.Images.ToArray(), levelCorrectionPoints.ToArray());
            }
            catch (Core.LevelCorrectionException ex)
            {
                ETMessageBox.Show(this, ex.Message, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                btnLevelCorrectionClear_Click(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Preview panels
        private void multiImageStandard_OnImageMouseDown(object sender, EventArgs e) => ImageMouseDown(multiImageStandard, multiImageThumbnail, (int)sender, e as MouseEventArgs, 1.0);

        private void thumbImage_OnImageMouseDown(object sender, EventArgs e) => ImageMouseDown(multiImageThumbnail, multiImageStandard, (int)sender, e as MouseEventArgs, _resizeScale);

        /// <summary>
        /// A click selects the image in both panels, gives a level-correction point while those
        /// are asked for, and opens the image or background menu with the right button.
        /// </summary>
        private void ImageMouseDown(MultiImagePanel panel, MultiImagePanel other, int index, MouseEventArgs e, double scale)
        {
            if (e == null)
            {
                return;
            }
            if (levelCorrectionSpecifying && e.Button == MouseButtons.Left)
            {
                Point p = panel.ScreenPosToImagePos(e.Location);
                AddLevelCorrectionPoint(new Point((int)(p.X / scale), (int)(p.Y / scale)));
                return;
            }
            if (index >= 0 && index < other.Count)
            {
                other.SelectOneImage(index);
                panel.FloatingImageIndex = other.FloatingImageIndex = index;
            }
            if (e.Button == MouseButtons.Right && currentViewingMode != ViewingMode.LiveWideVision)
            {
                (index >= 0 ? contextImage : contextBG).Show(panel, e.Location);
            }
        }

        private void multiImageStandard_OnImageMouseUp(object sender, EventArgs e) => ImageMouseUp(multiImageStandard, (MultiImagePanel.MultiImageSender)sender);

        private void multiImageThumbnail_OnImageMouseUp(object sender, EventArgs e) => ImageMouseUp(multiImageThumbnail, (MultiImagePanel.MultiImageSender)sender);

        /// <summary>
        /// After images were dragged the other panel follows; with snap the moved image is
        /// matched to the base image.
        /// </summary>
        private void ImageMouseUp(MultiImagePanel panel, MultiImagePanel.MultiImageSender s)
        {
            if (!panel.IsDragged)
            {
                return;
            }
            panel.IsDragged = false;
            if (panel == multiImageThumbnail)
            {
                for (int i = 0; i < multiImageStandard.Count && i < multiImageThumbnail.Count; i++)
                {
                    Point p = multiImageThumbnail[i].Offset;
                    multiImageStandard[i].Offset = new Point((int)(p.X / _resizeScale), (int)(p.Y / _resizeScale));
                }
            }
            SyncThumbnailOffsets();
            if (checkSnap.Checked && s.selectedIndex >= 0)
            {
                MatchImages(multiImageStandard.BaseImageIndex, s.selectedIndex);
            }
            if (_projectInfomation != null)
            {
                _projectInfomation.ModifiedLocation = true;
            }
            UpdateMultiImageFrame();
        }

        private void multiImageStandard_OnImageCursorKeyPress(object sender, EventArgs e) => MoveFloatingImage((Keys)sender, 1);

        private void multiImageThumbnail_OnImageCursorKeyPress(object sender, EventArgs e) => MoveFloatingImage((Keys)sender, Math.Max((int)(1 / _resizeScale), 1));

        /// <summary>Moves the floating image by step pixels while hand adjustment is on.</summary>
        private void MoveFloatingImage(Keys key, int step)
        {
            int index = multiImageStandard.FloatingImageIndex;
            if (!checkEnableAjust.Checked || index < 0 || index >= multiImageStandard.Count)
            {
                return;
            }
            Point p = multiImageStandard[index].Offset;
            switch (key & Keys.KeyCode)
            {
                case Keys.Left: p.X -= step; break;
                case Keys.Right: p.X += step; break;
                case Keys.Up: p.Y -= step; break;
                case Keys.Down: p.Y += step; break;
            }
            multiImageStandard[index].Offset = p;
            SyncThumbnailOffsets();
            UpdateMultiImageFrame();
        }

        private void multiImage_DragEnter(object sender, DragEventArgs e) => e.Effect = currentViewingMode == ViewingMode.File && e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;

        private void multiImage_DragOver(object sender, DragEventArgs e) => multiImage_DragEnter(sender, e);

        private void multiImage_DragLeave(object sender, EventArgs e)
        {
        }

        /// <summary>Dropped files are opened like the files of the file dialog.</summary>
        private void multiImage_DragDrop(object sender, DragEventArgs e)
        {
            var files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (currentViewingMode == ViewingMode.File && files != null)
            {
                LoadFileList(files.ToList());
            }
        }
        #endregion

        #region Camera mode
        private void checkInputModeLive_CheckedChanged(object sender, EventArgs e)
        {
            if (checkInputModeLive.Checked)
                StartLive();
            else
                StopLive();
        }

        private void ultraButtonInputLive_Click(object sender, EventArgs e) => checkInputModeLive.Checked = true;

        private void ultraButtonInputFreeze_Click(object sender, EventArgs e) => checkInputModeLive.Checked = false;

        private void timerLive_Tick(object sender, EventArgs e)
        {
            if (_vcamHelper != null && _pLiveImage != null && _vcamHelper.CamCapture(_pLiveImage.SrcImagePtr) == 1)
            {
                _pLiveImage.UpdateImage();
                capturePanel.UpdateImage();
            }
        }

        private void ultraButtonInputCameraCapture_Click(object sender, EventArgs e)
        {
            if (CaptureOneShot())
            {
                AddCameraImage(_pCameraCaptureImage, null);
            }
        }

        /// <summary>Reverses the direction the next image is taken in (the turn at a row's end).</summary>
        private void ultraButtonInputTurn_Click(object sender, EventArgs e)
        {
            if (radioOverlapRight.Checked) radioOverlapLeft.Checked = true;
            else if (radioOverlapLeft.Checked) radioOverlapRight.Checked = true;
            else if (radioOverlapBottom.Checked) radioOverlapTop.Checked = true;
            else radioOverlapBottom.Checked = true;
            UpdateOverlapDirection();
        }

        private void radioOverlapRight_MouseDown(object sender, MouseEventArgs e)
        {
            radioOverlapRight.Checked = true;
            UpdateOverlapDirection();
        }

        private void radioOverlapLeft_MouseDown(object sender, MouseEventArgs e)
        {
            radioOverlapLeft.Checked = true;
            UpdateOverlapDirection();
        }

        private void radioOverlapBottom_MouseDown(object sender, MouseEventArgs e)
        {
            radioOverlapBottom.Checked = true;
            UpdateOverlapDirection();
        }

        private void radioOverlapTop_MouseDown(object sender, MouseEventArgs e)
        {
            radioOverlapTop.Checked = true;
            UpdateOverlapDirection();
        }

        private void checkOverlap_CheckedChanged(object sender, EventArgs e) => UpdateOverlapDirection();

        private void trackOverlap_ValueChanged(object sender, EventArgs e) => UpdateOverlapDirection();

        private void numericOverlap_ValueChanged(object sender, EventArgs e) => UpdateOverlapDirection();

        private void buttonLiveZoomPixel_Click(object sender, EventArgs e)
        {
            capturePanel.AutoZoom = ZoomMode.None;
            capturePanel.SetZoom(1.0, true);
        }

        private void buttonLiveZoomFit_Click(object sender, EventArgs e) => capturePanel.AutoZoom = ZoomMode.Fit;

        private void buttonLiveZoomIn_Click(object sender, EventArgs e)
        {
            capturePanel.AutoZoom = ZoomMode.None;
            capturePanel.SetZoom(capturePanel.Zoom * 1.25, true);
        }

        private void buttonLiveZoomOut_Click(object sender, EventArgs e)
        {
            capturePanel.AutoZoom = ZoomMode.None;
            capturePanel.SetZoom(capturePanel.Zoom / 1.25, true);
        }

        private void ultraButtonCaptureClearOne_Click(object sender, EventArgs e)
        {
            multiImageStandard.FloatingImageIndex = multiImageThumbnail.FloatingImageIndex = multiImageStandard.Count - 1;
            DeleteSelectedImage();
        }

        private void ultraButtonCaptureClearAll_Click(object sender, EventArgs e) => ClearAllCaptureImages(false);

        /// <summary>Saves a background image for the shading correction from the camera.</summary>
        private void ultraButtonSaveBackImage_Click(object sender, EventArgs e)
        {
            if (_vcamHelper != null && _pLiveImage != null)
            {
                RunWithLivePaused(() => BackgroundImageUtil.Setup(_pLiveImage.SrcImagePtr, _vcamHelper, commonProps, this, false));
            }
        }

        /// <summary>Takes a focus-composed image with the camera and adds it like a capture.</summary>
        private void ultraButtonFocus_Click(object sender, EventArgs e)
        {
            if (_vcamHelper == null)
            {
                return;
            }
            RunWithLivePaused(() =>
            {
                using (var form = TilingFactory.Instance.CreateFormFocusComposite(_vcamHelper))
                {
                    form.DisplayRange = CommonProperties.DisplayRange;
                    if (form.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                    int width, height, stride;
                    JaldanixPixelFormat format;
                    _vcamHelper.CamGetOneShotSize(out width, out height, out stride, out format);
                    using (var image = new FlexibleResizeImageData())
                    {
                        image.AllocMemory(form.FocusImageSize.Width, form.FocusImageSize.Height, format, null);
                        form.GetFocusImage(image.SrcImagePtr);
                        image.DisplayRange = CommonProperties.DisplayRange;
                        image.UpdateImage();
                        AddCameraImage(image, null);
                    }
                }
            });
        }

        private void chkMicroscopeControl_CheckedChanged(object sender, EventArgs e)
        {
            if (chkMicroscopeControl.Checked)
                MicroscopeManager.ShowControlForm();
            else
                MicroscopeManager.HideControlForm();
        }

        private void ultraButtonCameraSetting_Click(object sender, EventArgs e)
        {
            var button = (Control)sender;
            contextCamera.Show(button, new Point(0, button.Height));
        }

        /// <summary>Chooses the microscope the microscope control drives.</summary>
        private void menuItemDeviceSetting_Click(object sender, EventArgs e)
        {
            var menu = new ContextMenuStrip();
            foreach (MicroscopeType type in MicroscopeManager.MicroscopeTypes)
            {
                var item = (ToolStripMenuItem)menu.Items.Add(type.GetName() ?? type.ToString());
                item.Checked = type == MicroscopeManager.MicroscopeType;
                MicroscopeType chosen = type;
                item.Click += (s, args) =>
                {
                    MicroscopeManager.StartControl(chosen, this, null);
                    chkMicroscopeControl.Checked = MicroscopeManager.ControlFormVisible;
                };
            }
            menu.Show(Cursor.Position);
        }

        private void menuItemCameraSelect_Click(object sender, EventArgs e)
        {
            CameraList.ShowSelectionMenu(_strVcamFileName, SelectCamera);
        }

        /// <summary>Opens the chosen camera; Live Wide Vision keeps its tiles while the frame fits.</summary>
        private void SelectCamera(string file)
        {
            _strVcamFileName = file;
            _profile.SetValue("Camera", "VcamFile", file);
            if (currentViewingMode == ViewingMode.LiveWideVision)
            {
                EndLiveWideVisionMode();
                BeginLiveWideVisionMode();
            }
            else
            {
                BeginCameraMode(true);
            }
        }

        private void menuItemCameraControl_Click(object sender, EventArgs e) => ShowCameraProperty("Setting");

        private void menuItemCameraResolution_Click(object sender, EventArgs e) => ShowCameraProperty("Resolution");

        private void menuItemCameraBrightness_Click(object sender, EventArgs e)
        {
            IntPtr live = _pLiveImage != null ? _pLiveImage.SrcImagePtr : _liveWideVisionImage != null ? _liveWideVisionImage.SrcImageData : IntPtr.Zero;
            if (_vcamHelper == null || live == IntPtr.Zero)
            {
                return;
            }
            RunWithLivePaused(() =>
            {
                using (var form = new FormAdjustBrightness())
                {
                    form.Initialize(_vcamHelper, live, new Ini(ApplicationSetting.CombineAppDataFolder("ProfileCommon.ini")));
                    form.ShowDialog(this);
                }
            });
        }
        #endregion

        #region Live Wide Vision
        private void trackLiveOpacity_ValueChanged(object sender, EventArgs e)
        {
            if (_liveWideVisionImage != null && _liveWideVisionImageThumb != null)
            {
                SetLiveWideVisionOpacity();
                InvalidateLiveWideVisionView();
            }
        }

        /// <summary>The next rectangle dragged on the live image becomes the indicator's area.</summary>
        private void ultraButtonSetIndicatorRect_Click(object sender, EventArgs e)
        {
            if (_liveWideVisionImage != null)
            {
                indicatorAreaFigure = new D2DrawRectangle();
                multiImageStandard.EnableMouseMove = multiImageThumbnail.EnableMouseMove = false;
                multiImageStandard.Cursor = multiImageThumbnail.Cursor = Cursors.Cross;
            }
        }

        private void multiImage_MouseDown(object sender, MouseEventArgs e)
        {
            var panel = (MultiImagePanel)sender;
            if (indicatorAreaFigure != null && _liveWideVisionImage != null)
            {
                indicatorAreaStart = panel.ScreenPosToImagePos(e.Location);
                panel.D2Figures.Add(indicatorAreaFigure);
            }
        }

        private void multiImage_MouseMove(object sender, MouseEventArgs e)
        {
            var panel = (MultiImagePanel)sender;
            if (indicatorAreaFigure != null && panel.D2Figures.Contains(indicatorAreaFigure))
            {
                Point p = panel.ScreenPosToImagePos(e.Location);
                indicatorAreaFigure.Figure.Figure = new D2Rectangle(indicatorAreaStart.X, indicatorAreaStart.Y, p.X, p.Y);
                panel.Invalidate();
            }
        }

        /// <summary>The rectangle drawn, in pixels of the live image, is measured from now on.</summary>
        private void multiImage_MouseUp(object sender, MouseEventArgs e)
        {
            var panel = (MultiImagePanel)sender;
            if (indicatorAreaFigure == null)
            {
                return;
            }
            if (panel.D2Figures.Remove(indicatorAreaFigure))
            {
                double scale = panel == multiImageStandard ? 1 : _resizeScale;
                Rectangle r = indicatorAreaFigure.Figure.Figure?.Rectangle ?? Rectangle.Empty;
                r = new Rectangle((int)((r.X - panel.ForeDibImage.Offset.X) / scale), (int)((r.Y - panel.ForeDibImage.Offset.Y) / scale),
                                  (int)(r.Width / scale), (int)(r.Height / scale));
                r.Intersect(new Rectangle(Point.Empty, _liveWideVisionImage.Size));
                if (!r.IsEmpty)
                {
                    liveWideVisionIndicatorArea = r;
                    ultraButtonFocusReset_Click(sender, e);
                }
                panel.Invalidate();
            }
            indicatorAreaFigure = null;
            multiImageStandard.EnableMouseMove = multiImageThumbnail.EnableMouseMove = true;
            multiImageStandard.Cursor = multiImageThumbnail.Cursor = Cursors.Default;
        }

        private void radioPixelValue_CheckedChanged(object sender, EventArgs e)
        {
            bool rgb = radioPixelValueRGB.Checked;
            labelPixelValue1.Text = rgb ? "R" : "H";
            labelPixelValue2.Text = rgb ? "G" : "L";
            labelPixelValue3.Text = rgb ? "B" : "S";
            textPixelValue1.Text = textPixelValue2.Text = textPixelValue3.Text = "";
        }

        private void ultraButtonFocusReset_Click(object sender, EventArgs e)
        {
            maxFocusValue = 0;
            textMaxFocus.Text = "";
            ultraProgressFocus.Value = 0;
        }
        #endregion
    }
}
