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
        /// <summary>
        /// Wires the calibration box and enables the mode menus that the edition and the licence allow.
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e)
        {
            this.cmbCalibrationList.SelectedIndexChanged += new System.EventHandler(this.cmbCalibrationList_SelectedIndexChanged);
            bool product = !ApplicationProductLevel.IsNonProduct;
            this.cameraModeMenuItem.Enabled = product && (ProtectCheck.ProtectChecker.HasWinROOFLicense
                || ProtectCheck.ProtectChecker.HasLiveOption);
            this.liveWideVisionModeMenuItem.Enabled = product;
            this.autoStageModeMenuItem.Enabled = product && ProtectCheck.ProtectChecker.HasAutoOption;
            this.UpdateControls();
        }

        /// <summary>
        /// Opens the start-up project, or the files WinROOF handed over, or those of a
        /// circuit-analysis session laid out on its grid (its saved result when there is one).
        /// </summary>
        private void FormMain_Shown(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.startupProjectFile))
            {
                string path = this.startupProjectFile;
                this.startupProjectFile = null;
                this.OpenProject(path, false);
            }
            else if (this.wrBridge != null && this.wrBridge.CommandMode == WinROOFBridge.CommandModes.File
                && this.wrBridge.ImageFiles.Count > 0)
            {
                this.LoadFileList(new List<string>(this.wrBridge.ImageFiles));
            }
            else if (CircuitAnalysisSystemBridge.Instance != null)
            {
                CircuitAnalysisSystemBridge cas = CircuitAnalysisSystemBridge.Instance;
                if (cas.ResultExists)
                {
                    this.OpenProject(cas.ProjectFileName, false);
                }
                else if (this.LoadFileList(new List<string>(cas.Files)))
                {
                    this.GridAlignTrayImages(false);
                }
            }
        }

        /// <summary>
        /// Stops the camera's live view while the window is hidden.
        /// </summary>
        private void FormMain_VisibleChanged(object sender, EventArgs e)
        {
            if (!this.Visible)
            {
                this.StopLive();
            }
        }

        /// <summary>
        /// Keeps the window bounds, leaves Live Wide Vision, closes the camera and then the start menu.
        /// </summary>
        private void FormMain_Closed(object sender, EventArgs e)
        {
            if (this._profile != null)
            {
                var bounds = new FormBoundsSetting();
                bounds.SetValueBy(this);
                bounds.WriteProfile(this._profile);
            }
            if (this.currentViewingMode == ViewingMode.LiveWideVision)
            {
                this.EndLiveWideVisionMode();
            }
            this.QuitCamera();
            // The start menu is the program's main form: closing it ends the program.
            this.startMenu?.Close();
        }

        /// <summary>
        /// Asks the start menu to end the program, or closes the window when nothing listens.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {
            if (this.ExitRequest != null)
            {
                this.ExitRequest(this, EventArgs.Empty);
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// File menu Quit: as the exit button.
        /// </summary>
        private void quitMenuItem_Click(object sender, EventArgs e)
        {
            this.btnExit_Click(sender, e);
        }
        #endregion

        #region File menu
        /// <summary>
        /// File menu Open images.
        /// </summary>
        private void openFileMenuItem_Click(object sender, EventArgs e)
        {
            this.OpenFile();
        }

        /// <summary>
        /// The Open images button of file mode.
        /// </summary>
        private void ultraButtonFile_Click(object sender, EventArgs e)
        {
            this.OpenFile();
        }

        /// <summary>
        /// Opens files onto the image tray and asks how to tile them: free (all matched one after
        /// another), grid (laid out in the grid dialog) or manual (left on the tray).
        /// </summary>
        public void OpenFile()
        {
            List<string> files = this.SelectFiles();
            if (files == null || !this.LoadFileList(files))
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
                    this.ConfigureProperties();
                }
            } while (mode == 5);
            if (this.wrBridge != null && mode >= 1 && mode <= 3)
            {
                this.wrBridge.TilingMode = (WinROOFBridge.TilingModes)mode;
            }
            if (mode == 1)
            {
                this.ultraButtonDoAll_Click(this, EventArgs.Empty);
            }
            else if (mode == 2)
            {
                this.GridAlignTrayImages(false);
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
            List<string> files = this.SelectFiles();
            if (files == null || files.Count < count)
            {
                return;
            }
            string format = null;
            if (settings.Output2DFile)
            {
                string ext = settings.Output2DFileExtension;
                this.saveAutoGridTilingFileDialog.Filter = string.Format("*{0}|*{0}", ext);
                if (this.saveAutoGridTilingFileDialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                string path = Path.ChangeExtension(this.saveAutoGridTilingFileDialog.FileName, ext);
                format = count == 1 ? path
                    : Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + "_{0}" + ext);
                if (!new AutoGridTilingSaveAsChecker().Check(count, format))
                {
                    return;
                }
            }
            for (int i = 0; i < count; i++)
            {
                if (i > 0)
                {
                    this.CloseProject();
                }
                if (!this.LoadFileList(files.Skip(i * files.Count / count)
                    .Take((i + 1) * files.Count / count - i * files.Count / count).ToList()))
                {
                    return;
                }
                this.GridAlignTrayImages(true);
                if (format != null && this.multiImageStandard.Count > 0)
                {
                    using (FormExport form = this.CreateFormExport())
                    {
                        form.Export2DFile(string.Format(format, i + 1));
                    }
                }
            }
        }

        /// <summary>
        /// Lays the tray images out in the grid dialog (confirmed at once when auto), on the grid
        /// of a circuit-analysis session when there is one, and opens the project it writes as a new one.
        /// </summary>
        private void GridAlignTrayImages(bool auto)
        {
            var imageFiles = new List<ImageFileData>();
            for (int i = 0; i < this.imageTray.ThumbImageCount; i++)
            {
                ImageFileData imageFile = this.imageTray[i].SrcImageFileData;
                var info = imageFile.Tag as FileModeImageLoadingInfo ?? new FileModeImageLoadingInfo(Rectangle.Empty);
                IFileMapDIB standard, thumbnail;
                this.CreateFileMapDibs(imageFile, out standard, out thumbnail);
                info.StandardMultiImagePanelDIB = standard;
                info.ThumbMultiImagePanelDIB = thumbnail;
                imageFile.Tag = info;
                imageFiles.Add(imageFile);
            }
            string projectPath;
            CircuitAnalysisSystemBridge cas = CircuitAnalysisSystemBridge.Instance;
            using (var form = cas == null ? new FormGridAlignment(imageFiles, this._resizeScale, 0, 0, auto)
                : new FormGridAlignment(imageFiles, this._resizeScale, cas.GridRow, cas.GridCol,
                    cas.OverlapX, cas.OverlapY, -1, false, auto))
            {
                if (form.ShowDialog(this) != DialogResult.OK || form.ProjectPath == null)
                {
                    return;
                }
                projectPath = form.ProjectPath;
            }
            this.CloseProject();
            if (this.OpenProject(projectPath, this.commonProps.TilingProperty.MatchAfterGrid))
            {
                // The grid dialog's file is its own; the set is a new project, saved where the user says.
                this._projectInfomation.ProjectPath = this._projectInfomation.ProjectName = null;
            }
        }

        /// <summary>
        /// Opens a project chosen in the project dialog.
        /// </summary>
        private void openProjectMenuItem_Click(object sender, EventArgs e)
        {
            this.OpenProjectFromDialog(false);
        }

        /// <summary>
        /// Opens a project and matches its images again.
        /// </summary>
        private void openProjectAutoMenuItem_Click(object sender, EventArgs e)
        {
            this.OpenProjectFromDialog(true);
        }

        /// <summary>
        /// Opens the project chosen in the project dialog; match matches its images again.
        /// </summary>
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
            this.OpenProject(path, match);
        }

        /// <summary>
        /// Opens the project a capture folder holds and matches its images.
        /// </summary>
        private void openProjectCaptomatorMenuItem_Click(object sender, EventArgs e)
        {
            if (this.captomatorFolderBrowserDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            string project = Directory.GetFiles(this.captomatorFolderBrowserDialog.SelectedPath, "*.eproj")
                .OrderBy(f => f).FirstOrDefault();
            if (project == null)
            {
                ETMessageBox.Show(this, MessageResource.DataNotExists, MessageResource.Error,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            this.OpenProject(project, true);
        }

        /// <summary>
        /// Saves the project to its own file (to one chosen in the save dialog the first time).
        /// </summary>
        private void saveProjectMenuItem_Click(object sender, EventArgs e)
        {
            this.SaveProject(false);
        }

        /// <summary>
        /// Saves the project to a file chosen in the save dialog.
        /// </summary>
        private void saveProjectAsMenuItem_Click(object sender, EventArgs e)
        {
            this.SaveProject(true);
        }

        /// <summary>
        /// File menu Export: the export dialog for the images shown.
        /// </summary>
        private void saveFileMenuItem_Click(object sender, EventArgs e)
        {
            this.ExportImages();
        }

        /// <summary>
        /// The Export button: the export dialog for the images shown.
        /// </summary>
        private void ultraButtonExport_Click(object sender, EventArgs e)
        {
            this.ExportImages();
        }

        /// <summary>
        /// Back to the start menu; the images are discarded and the camera closed.
        /// </summary>
        private void startMenuMenuItem_Click(object sender, EventArgs e)
        {
            if (this.multiImageStandard.Count > 0 &&
                ETMessageBox.Show(this, MessageResource.ClearAllImages, MessageResource.ClearCaption,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
            {
                return;
            }
            if (this.currentViewingMode == ViewingMode.LiveWideVision)
            {
                this.EndLiveWideVisionMode();
            }
            this.QuitCamera();
            this.CloseProject();
            MicroscopeManager.TerminateControl();
            this.startMenu?.ShowForm();
            this.Hide();
        }

        /// <summary>
        /// Closes the project, after asking when images are shown or on the tray.
        /// </summary>
        private void closeProjectMenuItem_Click(object sender, EventArgs e)
        {
            if ((this.multiImageStandard.Count > 0 || this.imageTray.ThumbImageCount > 0) &&
                ETMessageBox.Show(this, MessageResource.ClearAllImages, MessageResource.ClearCaption,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
            {
                return;
            }
            this.CloseProject();
        }
        #endregion

        #region Edit and view menus
        /// <summary>
        /// Edit menu Delete: removes the selected image.
        /// </summary>
        private void deleteMenuItem_Click(object sender, EventArgs e)
        {
            this.DeleteSelectedImage();
        }

        /// <summary>
        /// Chooses the 3D viewer the export sends 3D results to.
        /// </summary>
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

        /// <summary>
        /// Switches to file mode.
        /// </summary>
        private void fileModeMenuItem_Click(object sender, EventArgs e)
        {
            this.ChangeModeFile();
        }

        /// <summary>
        /// Switches to Live Wide Vision mode and starts it.
        /// </summary>
        private void liveWideVisionModeMenuItem_Click(object sender, EventArgs e)
        {
            if (this.currentViewingMode != ViewingMode.LiveWideVision && this.ChangeModeLiveWideVision())
            {
                this.Refresh();
                this.BeginLiveWideVisionMode();
            }
        }

        /// <summary>
        /// Switches to camera mode and starts the microscope control and the camera.
        /// </summary>
        private void cameraModeMenuItem_Click(object sender, EventArgs e)
        {
            if (this.currentViewingMode != ViewingMode.Camera && this.ChangeModeInputCamera())
            {
                this.InitMicroscope();
                this.Refresh();
                this.BeginCameraMode(true);
            }
        }

        /// <summary>
        /// Hands over to the stage window; this window leaves camera use and hides.
        /// </summary>
        private void autoStageModeMenuItem_Click(object sender, EventArgs e)
        {
            if (this.startMenu != null && this.ChangeModeFile())
            {
                this.startMenu.ShowAutoStageMode();
                this.Hide();
            }
        }

        /// <summary>
        /// Shows or hides the calibration tools of the tool bar.
        /// </summary>
        private void calibrationToolBarMenuItem_Click(object sender, EventArgs e)
        {
            bool visible = this.calibrationToolBarMenuItem.Checked = !this.calibrationToolBarMenuItem.Checked;
            this.cmbCalibrationList.Visible = this.setCalibrationTool.Visible = this.calibrationManagerTool.Visible = visible;
        }

        /// <summary>
        /// Shows or hides the image tools of the tool bar.
        /// </summary>
        private void imageOperateToolBarMenuItem_Click(object sender, EventArgs e)
        {
            bool visible = this.imageOperateToolBarMenuItem.Checked = !this.imageOperateToolBarMenuItem.Checked;
            this.scaleStatusTool.Visible = this.scaleSettingTool.Visible = this.backImageToImageTrayTool.Visible = visible;
            this.backAllImagesToImageTrayTool.Visible = this.setToBaseImageTool.Visible = this.deleteTool.Visible = visible;
        }

        /// <summary>
        /// Shows or hides the image tray of file mode.
        /// </summary>
        private void imageTrayMenuItem_Click(object sender, EventArgs e)
        {
            this.imageTrayMenuItem.Checked = !this.imageTrayMenuItem.Checked;
            this.pnlFileMode.Panel1Collapsed = !this.imageTrayMenuItem.Checked;
        }

        /// <summary>
        /// Shows or hides the view of the matched pair above the preview.
        /// </summary>
        private void matchingMenuItem_Click(object sender, EventArgs e)
        {
            this.matchingMenuItem.Checked = !this.matchingMenuItem.Checked;
            if (this.currentViewingMode == ViewingMode.File)
            {
                this.pnlView.Panel1Collapsed = !this.matchingMenuItem.Checked;
            }
        }

        /// <summary>
        /// Shows or hides the scale bar on the panels and the live view.
        /// </summary>
        private void scaleStatusMenuItem_Click(object sender, EventArgs e)
        {
            bool visible = this.scaleStatusMenuItem.Checked = !this.scaleStatusMenuItem.Checked;
            this.scaleStatusTool.Checked = visible;
            this.multiImageStandard.VisibleScale = this.multiImageThumbnail.VisibleScale = this.capturePanel.VisibleScale = visible;
            this.multiImageStandard.Invalidate();
            this.multiImageThumbnail.Invalidate();
        }

        /// <summary>
        /// The scale bar settings, for the panels and the live view.
        /// </summary>
        private void scaleSettingMenuItem_Click(object sender, EventArgs e)
        {
            using (var form = new FormScaleSetting(this.multiImageStandard, this.multiImageThumbnail))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    this.multiImageStandard.ScaleAppear = this.multiImageThumbnail.ScaleAppear =
                        this.capturePanel.ScaleAppear = form.ScaleAppear;
                    this.multiImageStandard.Invalidate();
                    this.multiImageThumbnail.Invalidate();
                }
            }
        }

        /// <summary>
        /// Language menu English.
        /// </summary>
        private void englishMenuItem_Click(object sender, EventArgs e)
        {
            this.ChangeLanguage(LanguageTypes.English);
        }

        /// <summary>
        /// Language menu Japanese.
        /// </summary>
        private void japaneseMenuItem_Click(object sender, EventArgs e)
        {
            this.ChangeLanguage(LanguageTypes.Japanese);
        }

        /// <summary>
        /// The start menu restarts the program in the language once this window closes.
        /// </summary>
        private void ChangeLanguage(LanguageTypes language)
        {
            if (language != LanguageSwitcher.CurrentLanguage)
            {
                this.changeLanguageType = language;
                this.Close();
            }
        }

        /// <summary>
        /// Chooses the window scale; the program restarts with it.
        /// </summary>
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
                    item.Tag = scale;
                    item.Click += new System.EventHandler(this.windowScaleItem_Click);
                }
            }
            menu.Show(Cursor.Position);
        }

        /// <summary>
        /// Saves the scale of the item chosen and closes the window, unless it is the present one.
        /// </summary>
        private void windowScaleItem_Click(object sender, EventArgs e)
        {
            int scale = (int)((ToolStripItem)sender).Tag;
            using (var changed = new ApplicationScaleSetting())
            {
                changed.Reload();
                if (changed.ApplicationScale == scale)
                {
                    return;
                }
                changed.ApplicationScale = scale;
                changed.Save();
            }
            this.isChangeScale = true;
            this.Close();
        }

        /// <summary>
        /// Opens the help PDF beside the program, when there is one.
        /// </summary>
        private void showHelpMenuItem_Click(object sender, EventArgs e)
        {
            string help = Directory.GetFiles(Application.StartupPath, "*.pdf").FirstOrDefault();
            if (help != null)
            {
                Process.Start(help);
            }
        }

        /// <summary>
        /// The version dialog.
        /// </summary>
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
        /// Measures a calibration on the selected image (the live image in camera modes), shown as
        /// the display range shows it, and adds it in the calibration manager.
        /// </summary>
        private void setCalibrationMenuItem_Click(object sender, EventArgs e)
        {
            ThumbDibImage image = this.SelectedImage;
            IntPtr data = image != null ? image.GetImageData() : this._pLiveImage != null ? this._pLiveImage.SrcImagePtr : IntPtr.Zero;
            if (data == IntPtr.Zero)
            {
                return;
            }
            var display = new ETImageData(data, false);
            try
            {
                display.DisplayRange = CommonProperties.DisplayRange;
                display.UpdateImage();
                using (var form = new FormCalibration(display.DisplayImage, this.currentCalibration.CalibrationName,
                    this.calibrations.Select(c => c.CalibrationName).ToArray()))
                {
                    if (form.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                    using (var manager = new FormCalibrationManager())
                    {
                        manager.AddCalibrationValue(form.CalibrationName, form.CalibrationValue, form.CalibrationValue,
                            form.CalibrationUnitIndex);
                        if (manager.ShowDialog(this) == DialogResult.OK)
                        {
                            this.LoadCalibrations();
                        }
                    }
                }
            }
            finally
            {
                display.Dispose();
                image?.ReleaseImageData(data);
            }
        }

        /// <summary>
        /// The calibration manager; the list is read again when it is confirmed.
        /// </summary>
        private void calibrationManagerMenuItem_Click(object sender, EventArgs e)
        {
            using (var manager = new FormCalibrationManager())
            {
                if (manager.ShowDialog(this) == DialogResult.OK)
                {
                    this.LoadCalibrations();
                }
            }
        }

        /// <summary>
        /// Reads the list again, as the manager or the stage window may have changed it.
        /// </summary>
        private void cmbCalibrationList_Click(object sender, EventArgs e)
        {
            this.LoadCalibrations();
        }

        /// <summary>
        /// Selects the calibration chosen in the box.
        /// </summary>
        private void cmbCalibrationList_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SelectCalibration(this.cmbCalibrationList.Text);
        }
        #endregion

        #region Image operations
        /// <summary>
        /// Puts the selected image back on the tray.
        /// </summary>
        private void backImageToImageTrayTool_Click(object sender, EventArgs e)
        {
            this.DeleteSelectedImage(true);
        }

        /// <summary>
        /// Image menu: puts the image back on the tray.
        /// </summary>
        private void menuContextBack_Click(object sender, EventArgs e)
        {
            this.DeleteSelectedImage(true);
        }

        /// <summary>
        /// Puts all images back on the tray.
        /// </summary>
        private void backAllImagesToImageTrayTool_Click(object sender, EventArgs e)
        {
            this.ClearAllCaptureImages(false);
        }

        /// <summary>
        /// Image menu: puts all images back on the tray.
        /// </summary>
        private void menuContextBackAll_Click(object sender, EventArgs e)
        {
            this.ClearAllCaptureImages(false);
        }

        /// <summary>
        /// Makes the selected image the base image.
        /// </summary>
        private void setToBaseImageTool_Click(object sender, EventArgs e)
        {
            int index = this.multiImageStandard.FloatingImageIndex;
            if (index >= 0 && index < this.multiImageStandard.Count)
            {
                this.multiImageStandard.BaseImageIndex = this.multiImageThumbnail.BaseImageIndex = index;
                this.UpdateMultiImageFrame();
            }
        }

        /// <summary>
        /// Image menu: makes the image the base image.
        /// </summary>
        private void menuContextBase_Click(object sender, EventArgs e)
        {
            this.setToBaseImageTool_Click(sender, e);
        }

        /// <summary>
        /// Image menu: removes the image.
        /// </summary>
        private void menuContextDelete_Click(object sender, EventArgs e)
        {
            this.DeleteSelectedImage();
        }

        /// <summary>
        /// Shows the selected image's source file in a window of its own.
        /// </summary>
        private void menuContextPreview_Click(object sender, EventArgs e)
        {
            ThumbDibImage image = this.SelectedImage;
            if (image == null)
            {
                return;
            }
            using (Bitmap bitmap = TilingUtility.LoadBitmap(image.ImageFileData.TextureFilePath ?? image.SourceFilePath))
            using (var form = new Form { Text = Path.GetFileName(image.SourceFilePath), ClientSize = new Size(640, 480),
                StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false })
            {
                form.Controls.Add(new PictureBox { Dock = DockStyle.Fill, Image = bitmap, SizeMode = PictureBoxSizeMode.Zoom });
                form.ShowDialog(this);
            }
        }

        /// <summary>
        /// Puts the selected (or first) tray image next to the last one and matches it.
        /// </summary>
        private void ultraButtonDoStep_Click(object sender, EventArgs e)
        {
            if (this.imageTray.ThumbImageCount == 0)
            {
                return;
            }
            this.PlaceTrayImage(Math.Max(this.imageTray.SelectedIndex, 0), null);
            int last = this.multiImageStandard.Count - 1;
            if (last > 0)
            {
                this.MatchImages(last - 1, last);
            }
            if (this.imageTray.ThumbImageCount > 0)
            {
                this.imageTray.SelectImage(0);
            }
            this.UpdateControls();
        }

        /// <summary>
        /// Puts all tray images one after another and matches each to the one before.
        /// </summary>
        private void ultraButtonDoAll_Click(object sender, EventArgs e)
        {
            int first = Math.Max(this.multiImageStandard.Count - 1, 0);
            while (this.imageTray.ThumbImageCount > 0)
            {
                this.PlaceTrayImage(0, null);
            }
            int count = this.multiImageStandard.Count - first;
            if (count > 1)
            {
                var images = this.multiImageStandard.Images.ToArray().Skip(first).ToArray();
                var thumbs = this.multiImageThumbnail.Images.ToArray().Skip(first).ToArray();
                this.RunMatching(bgw => new ImageMapMatcher(images, thumbs, this._pPreviousImage, this._pRecentImage,
                    this._resizeScale, this.matchingPare, this.multiImageStandard, this.multiImageThumbnail).FreeMatch(bgw));
                this.SetMatchedImages(this.multiImageStandard.Count - 2, this.multiImageStandard.Count - 1);
            }
            this.UpdateMagnification();
            this.UpdateControls();
        }

        /// <summary>
        /// The selected tray image is placed next (double-click places it at once).
        /// </summary>
        private void imageTray_OnSelectImage(object sender, MouseEventArgs e)
        {
            if (e != null && e.Clicks >= 2 && e.Button == MouseButtons.Left && this.imageTray.SelectedIndex >= 0)
            {
                this.ultraButtonDoStep_Click(sender, e);
            }
        }

        /// <summary>
        /// Sets the size of the tray's thumbnails.
        /// </summary>
        private void trackImageTraySize_Scroll(object sender, EventArgs e)
        {
            this.imageTray.ThumbnailSize = this.trackImageTraySize.Value;
        }

        /// <summary>
        /// Matches the floating image to the base image by templates from their overlap.
        /// </summary>
        private void ultraButtonPointMatching_Click(object sender, EventArgs e)
        {
            int baseIndex = this.multiImageStandard.BaseImageIndex, floating = this.multiImageStandard.FloatingImageIndex;
            if (baseIndex < 0 || floating < 0 || baseIndex == floating || floating >= this.multiImageStandard.Count)
            {
                return;
            }
            ThumbDibImage baseImage = this.multiImageStandard[baseIndex], floatImage = this.multiImageStandard[floating];
            CopyImageData(baseImage, this._pPreviousImage);
            CopyImageData(floatImage, this._pRecentImage);
            Rectangle overlap;
            JaldanixProcessing.JaldanixGetOverlapRect(baseImage.Bounds, floatImage.Bounds, out overlap);
            if (overlap.Width <= 0 || overlap.Height <= 0)
            {
                return;
            }
            this.matchingPare.PreviousImage = this._pPreviousImage;
            this.matchingPare.RecentImage = this._pRecentImage;
            this.matchingPare.PreviousOverlap = new Rectangle(overlap.X - baseImage.Offset.X, overlap.Y - baseImage.Offset.Y,
                overlap.Width, overlap.Height);
            this.matchingPare.RecentOverlap = new Rectangle(overlap.X - floatImage.Offset.X, overlap.Y - floatImage.Offset.Y,
                overlap.Width, overlap.Height);
            this.matchingPare.SearchTemplateArea();
            if (this.matchingPare.DetailMatching() != -1)
            {
                floatImage.Offset = new Point(baseImage.Offset.X + this.matchingPare.DetailMatchingPoint.X,
                    baseImage.Offset.Y + this.matchingPare.DetailMatchingPoint.Y);
                this.SyncThumbnailOffsets();
            }
            this.matchingPare.VisibleOverlay = true;
            this.matchingPare.Invalidate(true);
            this.UpdateMultiImageFrame();
        }

        /// <summary>
        /// Copies the full-size pixels of image into destination.
        /// </summary>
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

        /// <summary>
        /// Images can be moved by hand (mouse and cursor keys) while checked.
        /// </summary>
        private void checkEnableAjust_CheckedChanged(object sender, EventArgs e)
        {
            this.multiImageStandard.EnableMouseMove = this.multiImageThumbnail.EnableMouseMove = this.checkEnableAjust.Checked;
        }

        /// <summary>
        /// Rebuild: matches all images again from their overlaps.
        /// </summary>
        private void ultraButtonReConstract_Click(object sender, EventArgs e)
        {
            this.MatchAllImages();
        }

        /// <summary>
        /// The Matching settings button: the common settings dialog.
        /// </summary>
        private void ultraButtonMatchingProperty_Click(object sender, EventArgs e)
        {
            this.ConfigureProperties();
        }

        /// <summary>
        /// Camera menu Properties: the common settings dialog.
        /// </summary>
        private void menuItemMainProperty_Click(object sender, EventArgs e)
        {
            this.ConfigureProperties();
        }

        /// <summary>
        /// The common settings dialog; the matching takes the new tiling settings.
        /// </summary>
        private void ConfigureProperties()
        {
            ThumbDibImage image = this.SelectedImage;
            this.commonProps.Configure(image?.SourceFilePath,
                this.currentCalibration.CalibrationValueX, this.currentCalibration.CalibrationUnit);
            this.matchingPare.TilingProp = this.commonProps.TilingProperty;
            this.multiImageStandard.TransparentOverlap = this.multiImageThumbnail.TransparentOverlap =
                this.commonProps.TilingProperty.PreviewTransparent;
            this.checkBackRemove.Checked = this.commonProps.TilingProperty.ShadingOption;
            this.SetLiveWideVisionTilingProperty();
            this.UpdateMultiImageFrame();
        }

        /// <summary>
        /// Background removal (the shading of the settings) of the images tiled from now on and of
        /// camera captures.
        /// </summary>
        private void checkBackRemove_CheckedChanged(object sender, EventArgs e)
        {
            this.commonProps.TilingProperty.ShadingOption = this.checkBackRemove.Checked;
        }

        /// <summary>
        /// The shading (background removal) settings, tried on the selected image.
        /// </summary>
        private void ultraButtonShedingProperty_Click(object sender, EventArgs e)
        {
            ThumbDibImage image = this.SelectedImage;
            IntPtr data = image?.GetImageData() ?? IntPtr.Zero;
            try
            {
                using (var form = new FormBackRemove(data == IntPtr.Zero ? null : new ETImageData(data, false),
                    this.commonProps.ParamBackRemove, this.currentCalibration.CalibrationValueX, this.currentCalibration.CalibrationUnit))
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        this.commonProps.ParamBackRemove = form.Property;
                    }
                }
            }
            finally
            {
                image?.ReleaseImageData(data);
            }
        }

        /// <summary>
        /// The display range of 16-bit images (of the live image in camera modes).
        /// </summary>
        private void btnDisplayRange_Click(object sender, EventArgs e)
        {
            if (this.currentViewingMode != ViewingMode.File && this._vcamHelper != null)
            {
                this.btnDisplayRange_ClickOnCameraMode();
                return;
            }
            ThumbDibImage image = this.SelectedImage;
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
        /// <summary>
        /// Level correction on or off; off clears the reference points.
        /// </summary>
        private void chkLevelCorrection_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.chkLevelCorrection.Checked)
            {
                this.btnLevelCorrectionClear_Click(sender, e);
            }
            this.UpdateControls();
        }

        /// <summary>
        /// The next four clicks on the images give the reference points.
        /// </summary>
        private void btnLevelCorrectionSpecify_Click(object sender, EventArgs e)
        {
            this.btnLevelCorrectionClear_Click(sender, e);
            this.levelCorrectionSpecifying = true;
        }

        /// <summary>
        /// Stops asking for reference points.
        /// </summary>
        private void btnLevelCorrectionCancel_Click(object sender, EventArgs e)
        {
            this.levelCorrectionSpecifying = false;
        }

        /// <summary>
        /// Clears the reference points and their markers.
        /// </summary>
        private void btnLevelCorrectionClear_Click(object sender, EventArgs e)
        {
            this.levelCorrectionSpecifying = false;
            this.levelCorrectionPoints.Clear();
            this.multiImageStandard.D2Figures.Clear();
            this.multiImageThumbnail.D2Figures.Clear();
            this.UpdateMultiImageFrame();
        }

        /// <summary>
        /// Adds a reference point (full-size coordinates) and checks the four.
        /// </summary>
        private void AddLevelCorrectionPoint(Point point)
        {
            this.levelCorrectionPoints.Add(point);
            this.multiImageStandard.D2Figures.Add(new D2DrawPlus { Location = point, Color = Color.Red });
            this.multiImageThumbnail.D2Figures.Add(new D2DrawPlus { Location = this.ToThumbnail(point), Color = Color.Red });
            this.UpdateMultiImageFrame();
            if (this.levelCorrectionPoints.Count < 4)
            {
                return;
            }
            this.levelCorrectionSpecifying = false;
            try
            {
                Core.LevelCorrectionPointsChecker.Check(this.multiImageStandard.Images.ToArray(), this.levelCorrectionPoints.ToArray());
            }
            catch (Core.LevelCorrectionException ex)
            {
                ETMessageBox.Show(this, ex.Message, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.btnLevelCorrectionClear_Click(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Preview panels
        /// <summary>
        /// A click on the full-size panel.
        /// </summary>
        private void multiImageStandard_OnImageMouseDown(object sender, EventArgs e)
        {
            this.ImageMouseDown(this.multiImageStandard, this.multiImageThumbnail, (int)sender, e as MouseEventArgs, 1.0);
        }

        /// <summary>
        /// A click on the thumbnail panel.
        /// </summary>
        private void thumbImage_OnImageMouseDown(object sender, EventArgs e)
        {
            this.ImageMouseDown(this.multiImageThumbnail, this.multiImageStandard, (int)sender, e as MouseEventArgs, this._resizeScale);
        }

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
            if (this.levelCorrectionSpecifying && e.Button == MouseButtons.Left)
            {
                Point p = panel.ScreenPosToImagePos(e.Location);
                this.AddLevelCorrectionPoint(new Point((int)(p.X / scale), (int)(p.Y / scale)));
                return;
            }
            if (index >= 0 && index < other.Count)
            {
                other.SelectOneImage(index);
                panel.FloatingImageIndex = other.FloatingImageIndex = index;
            }
            if (e.Button == MouseButtons.Right && this.currentViewingMode != ViewingMode.LiveWideVision)
            {
                (index >= 0 ? this.contextImage : this.contextBG).Show(panel, e.Location);
            }
        }

        /// <summary>
        /// The mouse is released on the full-size panel.
        /// </summary>
        private void multiImageStandard_OnImageMouseUp(object sender, EventArgs e)
        {
            this.ImageMouseUp(this.multiImageStandard, (MultiImagePanel.MultiImageSender)sender);
        }

        /// <summary>
        /// The mouse is released on the thumbnail panel.
        /// </summary>
        private void multiImageThumbnail_OnImageMouseUp(object sender, EventArgs e)
        {
            this.ImageMouseUp(this.multiImageThumbnail, (MultiImagePanel.MultiImageSender)sender);
        }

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
            if (panel == this.multiImageThumbnail)
            {
                for (int i = 0; i < this.multiImageStandard.Count && i < this.multiImageThumbnail.Count; i++)
                {
                    Point p = this.multiImageThumbnail[i].Offset;
                    this.multiImageStandard[i].Offset = new Point((int)(p.X / this._resizeScale), (int)(p.Y / this._resizeScale));
                }
            }
            this.SyncThumbnailOffsets();
            if (this.checkSnap.Checked && s.selectedIndex >= 0)
            {
                this.MatchImages(this.multiImageStandard.BaseImageIndex, s.selectedIndex);
            }
            if (this._projectInfomation != null)
            {
                this._projectInfomation.ModifiedLocation = true;
            }
            this.UpdateMultiImageFrame();
        }

        /// <summary>
        /// A cursor key on the full-size panel moves the floating image by one pixel.
        /// </summary>
        private void multiImageStandard_OnImageCursorKeyPress(object sender, EventArgs e)
        {
            this.MoveFloatingImage((Keys)sender, 1);
        }

        /// <summary>
        /// A cursor key on the thumbnail panel moves the floating image by one thumbnail pixel.
        /// </summary>
        private void multiImageThumbnail_OnImageCursorKeyPress(object sender, EventArgs e)
        {
            this.MoveFloatingImage((Keys)sender, Math.Max((int)(1 / this._resizeScale), 1));
        }

        /// <summary>
        /// Moves the floating image by step pixels while hand adjustment is on.
        /// </summary>
        private void MoveFloatingImage(Keys key, int step)
        {
            int index = this.multiImageStandard.FloatingImageIndex;
            if (!this.checkEnableAjust.Checked || index < 0 || index >= this.multiImageStandard.Count)
            {
                return;
            }
            Point p = this.multiImageStandard[index].Offset;
            switch (key & Keys.KeyCode)
            {
                case Keys.Left:
                    p.X -= step;
                    break;
                case Keys.Right:
                    p.X += step;
                    break;
                case Keys.Up:
                    p.Y -= step;
                    break;
                case Keys.Down:
                    p.Y += step;
                    break;
            }
            this.multiImageStandard[index].Offset = p;
            this.SyncThumbnailOffsets();
            this.UpdateMultiImageFrame();
        }

        /// <summary>
        /// Files dragged over the panels can be dropped in file mode.
        /// </summary>
        private void multiImage_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = this.currentViewingMode == ViewingMode.File && e.Data.GetDataPresent(DataFormats.FileDrop)
                ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Files dragged over the panels, as when they enter.
        /// </summary>
        private void multiImage_DragOver(object sender, DragEventArgs e)
        {
            this.multiImage_DragEnter(sender, e);
        }

        /// <summary>
        /// Files dragged out of the panels: nothing to do.
        /// </summary>
        private void multiImage_DragLeave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Dropped files are opened like the files of the file dialog.
        /// </summary>
        private void multiImage_DragDrop(object sender, DragEventArgs e)
        {
            var files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (this.currentViewingMode == ViewingMode.File && files != null)
            {
                this.LoadFileList(files.ToList());
            }
        }
        #endregion

        #region Camera mode
        /// <summary>
        /// Live display on or off.
        /// </summary>
        private void checkInputModeLive_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkInputModeLive.Checked)
            {
                this.StartLive();
            }
            else
            {
                this.StopLive();
            }
        }

        /// <summary>
        /// The Live button starts the live view.
        /// </summary>
        private void ultraButtonInputLive_Click(object sender, EventArgs e)
        {
            this.checkInputModeLive.Checked = true;
        }

        /// <summary>
        /// The Freeze button stops the live view.
        /// </summary>
        private void ultraButtonInputFreeze_Click(object sender, EventArgs e)
        {
            this.checkInputModeLive.Checked = false;
        }

        /// <summary>
        /// Shows the camera's next frame in the capture panel.
        /// </summary>
        private void timerLive_Tick(object sender, EventArgs e)
        {
            if (this._vcamHelper != null && this._pLiveImage != null && this._vcamHelper.CamCapture(this._pLiveImage.SrcImagePtr) == 1)
            {
                this._pLiveImage.UpdateImage();
                this.capturePanel.UpdateImage();
            }
        }

        /// <summary>
        /// Captures a frame and adds it, matched to the last image.
        /// </summary>
        private void ultraButtonInputCameraCapture_Click(object sender, EventArgs e)
        {
            if (this.CaptureOneShot())
            {
                this.AddCameraImage(this._pCameraCaptureImage, null);
            }
        }

        /// <summary>
        /// Reverses the direction the next image is taken in (the turn at a row's end).
        /// </summary>
        private void ultraButtonInputTurn_Click(object sender, EventArgs e)
        {
            if (this.radioOverlapRight.Checked)
            {
                this.radioOverlapLeft.Checked = true;
            }
            else if (this.radioOverlapLeft.Checked)
            {
                this.radioOverlapRight.Checked = true;
            }
            else if (this.radioOverlapBottom.Checked)
            {
                this.radioOverlapTop.Checked = true;
            }
            else
            {
                this.radioOverlapBottom.Checked = true;
            }
            this.UpdateOverlapDirection();
        }

        /// <summary>
        /// The next image overlaps with its right side.
        /// </summary>
        private void radioOverlapRight_MouseDown(object sender, MouseEventArgs e)
        {
            this.radioOverlapRight.Checked = true;
            this.UpdateOverlapDirection();
        }

        /// <summary>
        /// The next image overlaps with its left side.
        /// </summary>
        private void radioOverlapLeft_MouseDown(object sender, MouseEventArgs e)
        {
            this.radioOverlapLeft.Checked = true;
            this.UpdateOverlapDirection();
        }

        /// <summary>
        /// The next image overlaps with its bottom side.
        /// </summary>
        private void radioOverlapBottom_MouseDown(object sender, MouseEventArgs e)
        {
            this.radioOverlapBottom.Checked = true;
            this.UpdateOverlapDirection();
        }

        /// <summary>
        /// The next image overlaps with its top side.
        /// </summary>
        private void radioOverlapTop_MouseDown(object sender, MouseEventArgs e)
        {
            this.radioOverlapTop.Checked = true;
            this.UpdateOverlapDirection();
        }

        /// <summary>
        /// Shows or hides the overlap guide over the live view.
        /// </summary>
        private void checkOverlap_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateOverlapDirection();
        }

        /// <summary>
        /// The opacity of the overlap guide.
        /// </summary>
        private void trackOverlap_ValueChanged(object sender, EventArgs e)
        {
            this.UpdateOverlapDirection();
        }

        /// <summary>
        /// The overlap of the guide, in percent of the image.
        /// </summary>
        private void numericOverlap_ValueChanged(object sender, EventArgs e)
        {
            this.UpdateOverlapDirection();
        }

        /// <summary>
        /// Shows the live view at one screen pixel a pixel.
        /// </summary>
        private void buttonLiveZoomPixel_Click(object sender, EventArgs e)
        {
            this.capturePanel.AutoZoom = ZoomMode.None;
            this.capturePanel.SetZoom(1.0, true);
        }

        /// <summary>
        /// Fits the live view into its panel.
        /// </summary>
        private void buttonLiveZoomFit_Click(object sender, EventArgs e)
        {
            this.capturePanel.AutoZoom = ZoomMode.Fit;
        }

        /// <summary>
        /// Zooms the live view in (1.25 times).
        /// </summary>
        private void buttonLiveZoomIn_Click(object sender, EventArgs e)
        {
            this.capturePanel.AutoZoom = ZoomMode.None;
            this.capturePanel.SetZoom(this.capturePanel.Zoom * 1.25, true);
        }

        /// <summary>
        /// Zooms the live view out (1 / 1.25 times).
        /// </summary>
        private void buttonLiveZoomOut_Click(object sender, EventArgs e)
        {
            this.capturePanel.AutoZoom = ZoomMode.None;
            this.capturePanel.SetZoom(this.capturePanel.Zoom / 1.25, true);
        }

        /// <summary>
        /// Removes the last captured image.
        /// </summary>
        private void ultraButtonCaptureClearOne_Click(object sender, EventArgs e)
        {
            this.multiImageStandard.FloatingImageIndex = this.multiImageThumbnail.FloatingImageIndex = this.multiImageStandard.Count - 1;
            this.DeleteSelectedImage();
        }

        /// <summary>
        /// Removes all captured images, after asking.
        /// </summary>
        private void ultraButtonCaptureClearAll_Click(object sender, EventArgs e)
        {
            this.ClearAllCaptureImages(false);
        }

        /// <summary>
        /// Saves a background image for the shading correction from the camera.
        /// </summary>
        private void ultraButtonSaveBackImage_Click(object sender, EventArgs e)
        {
            if (this._vcamHelper != null && this._pLiveImage != null)
            {
                this.RunWithLivePaused(() => BackgroundImageUtil.Setup(this._pLiveImage.SrcImagePtr,
                    this._vcamHelper, this.commonProps, this, false));
            }
        }

        /// <summary>
        /// Takes a focus-composed image with the camera and adds it like a capture.
        /// </summary>
        private void ultraButtonFocus_Click(object sender, EventArgs e)
        {
            if (this._vcamHelper == null)
            {
                return;
            }
            this.RunWithLivePaused(() =>
            {
                using (var form = TilingFactory.Instance.CreateFormFocusComposite(this._vcamHelper))
                {
                    form.DisplayRange = CommonProperties.DisplayRange;
                    if (form.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                    int width, height, stride;
                    JaldanixPixelFormat format;
                    this._vcamHelper.CamGetOneShotSize(out width, out height, out stride, out format);
                    using (var image = new FlexibleResizeImageData())
                    {
                        image.AllocMemory(form.FocusImageSize.Width, form.FocusImageSize.Height, format, null);
                        form.GetFocusImage(image.SrcImagePtr);
                        image.DisplayRange = CommonProperties.DisplayRange;
                        image.UpdateImage();
                        this.AddCameraImage(image, null);
                    }
                }
            });
        }

        /// <summary>
        /// Shows or hides the microscope control window.
        /// </summary>
        private void chkMicroscopeControl_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkMicroscopeControl.Checked)
            {
                MicroscopeManager.ShowControlForm();
            }
            else
            {
                MicroscopeManager.HideControlForm();
            }
        }

        /// <summary>
        /// Opens the camera menu under the button.
        /// </summary>
        private void ultraButtonCameraSetting_Click(object sender, EventArgs e)
        {
            var button = (Control)sender;
            this.contextCamera.Show(button, new Point(0, button.Height));
        }

        /// <summary>
        /// Chooses the microscope the microscope control drives.
        /// </summary>
        private void menuItemDeviceSetting_Click(object sender, EventArgs e)
        {
            var menu = new ContextMenuStrip();
            foreach (MicroscopeType type in MicroscopeManager.MicroscopeTypes)
            {
                var item = (ToolStripMenuItem)menu.Items.Add(type.GetName() ?? type.ToString());
                item.Checked = type == MicroscopeManager.MicroscopeType;
                item.Tag = type;
                item.Click += new System.EventHandler(this.microscopeTypeItem_Click);
            }
            menu.Show(Cursor.Position);
        }

        /// <summary>
        /// Starts the microscope control on the microscope of the item chosen.
        /// </summary>
        private void microscopeTypeItem_Click(object sender, EventArgs e)
        {
            MicroscopeManager.StartControl((MicroscopeType)((ToolStripItem)sender).Tag, this, null);
            this.chkMicroscopeControl.Checked = MicroscopeManager.ControlFormVisible;
        }

        /// <summary>
        /// Lists the cameras to choose from.
        /// </summary>
        private void menuItemCameraSelect_Click(object sender, EventArgs e)
        {
            CameraList.ShowSelectionMenu(this._strVcamFileName, this.SelectCamera);
        }

        /// <summary>
        /// Opens the chosen camera; Live Wide Vision keeps its tiles while the frame fits.
        /// </summary>
        private void SelectCamera(string file)
        {
            this._strVcamFileName = file;
            this._profile.SetValue("Camera", "VcamFile", file);
            if (this.currentViewingMode == ViewingMode.LiveWideVision)
            {
                this.EndLiveWideVisionMode();
                this.BeginLiveWideVisionMode();
            }
            else
            {
                this.BeginCameraMode(true);
            }
        }

        /// <summary>
        /// The camera's control dialog.
        /// </summary>
        private void menuItemCameraControl_Click(object sender, EventArgs e)
        {
            this.ShowCameraProperty("Setting");
        }

        /// <summary>
        /// The camera's resolution dialog.
        /// </summary>
        private void menuItemCameraResolution_Click(object sender, EventArgs e)
        {
            this.ShowCameraProperty("Resolution");
        }

        /// <summary>
        /// Brightness adjustment on the live image, with the live view paused.
        /// </summary>
        private void menuItemCameraBrightness_Click(object sender, EventArgs e)
        {
            IntPtr live = this._pLiveImage != null ? this._pLiveImage.SrcImagePtr
                : this._liveWideVisionImage != null ? this._liveWideVisionImage.SrcImageData : IntPtr.Zero;
            if (this._vcamHelper == null || live == IntPtr.Zero)
            {
                return;
            }
            this.RunWithLivePaused(() =>
            {
                using (var form = new FormAdjustBrightness())
                {
                    form.Initialize(this._vcamHelper, live, new Ini(ApplicationSetting.CombineAppDataFolder("ProfileCommon.ini")));
                    form.ShowDialog(this);
                }
            });
        }
        #endregion

        #region Live Wide Vision
        /// <summary>
        /// The opacity of the live image over the tiles.
        /// </summary>
        private void trackLiveOpacity_ValueChanged(object sender, EventArgs e)
        {
            if (this._liveWideVisionImage != null && this._liveWideVisionImageThumb != null)
            {
                this.SetLiveWideVisionOpacity();
                this.InvalidateLiveWideVisionView();
            }
        }

        /// <summary>
        /// The next rectangle dragged on the live image becomes the indicator's area.
        /// </summary>
        private void ultraButtonSetIndicatorRect_Click(object sender, EventArgs e)
        {
            if (this._liveWideVisionImage != null)
            {
                this.indicatorAreaFigure = new D2DrawRectangle();
                this.multiImageStandard.EnableMouseMove = this.multiImageThumbnail.EnableMouseMove = false;
                this.multiImageStandard.Cursor = this.multiImageThumbnail.Cursor = Cursors.Cross;
            }
        }

        /// <summary>
        /// Starts the measuring-area rectangle where the mouse is pressed, while one is asked for.
        /// </summary>
        private void multiImage_MouseDown(object sender, MouseEventArgs e)
        {
            var panel = (MultiImagePanel)sender;
            if (this.indicatorAreaFigure != null && this._liveWideVisionImage != null)
            {
                this.indicatorAreaStart = panel.ScreenPosToImagePos(e.Location);
                panel.D2Figures.Add(this.indicatorAreaFigure);
            }
        }

        /// <summary>
        /// Stretches the measuring-area rectangle to the mouse.
        /// </summary>
        private void multiImage_MouseMove(object sender, MouseEventArgs e)
        {
            var panel = (MultiImagePanel)sender;
            if (this.indicatorAreaFigure != null && panel.D2Figures.Contains(this.indicatorAreaFigure))
            {
                Point p = panel.ScreenPosToImagePos(e.Location);
                this.indicatorAreaFigure.Figure.Figure = new D2Rectangle(this.indicatorAreaStart.X, this.indicatorAreaStart.Y, p.X, p.Y);
                panel.Invalidate();
            }
        }

        /// <summary>
        /// The rectangle drawn, in pixels of the live image, is measured from now on.
        /// </summary>
        private void multiImage_MouseUp(object sender, MouseEventArgs e)
        {
            var panel = (MultiImagePanel)sender;
            if (this.indicatorAreaFigure == null)
            {
                return;
            }
            if (panel.D2Figures.Remove(this.indicatorAreaFigure))
            {
                double scale = panel == this.multiImageStandard ? 1 : this._resizeScale;
                Rectangle r = this.indicatorAreaFigure.Figure.Figure?.Rectangle ?? Rectangle.Empty;
                r = new Rectangle((int)((r.X - panel.ForeDibImage.Offset.X) / scale), (int)((r.Y - panel.ForeDibImage.Offset.Y) / scale),
                                  (int)(r.Width / scale), (int)(r.Height / scale));
                r.Intersect(new Rectangle(Point.Empty, this._liveWideVisionImage.Size));
                if (!r.IsEmpty)
                {
                    this.liveWideVisionIndicatorArea = r;
                    this.ultraButtonFocusReset_Click(sender, e);
                }
                panel.Invalidate();
            }
            this.indicatorAreaFigure = null;
            this.multiImageStandard.EnableMouseMove = this.multiImageThumbnail.EnableMouseMove = true;
            this.multiImageStandard.Cursor = this.multiImageThumbnail.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Names the pixel value boxes R, G, B or H, L, S and empties them.
        /// </summary>
        private void radioPixelValue_CheckedChanged(object sender, EventArgs e)
        {
            bool rgb = this.radioPixelValueRGB.Checked;
            this.labelPixelValue1.Text = rgb ? "R" : "H";
            this.labelPixelValue2.Text = rgb ? "G" : "L";
            this.labelPixelValue3.Text = rgb ? "B" : "S";
            this.textPixelValue1.Text = this.textPixelValue2.Text = this.textPixelValue3.Text = "";
        }

        /// <summary>
        /// Resets the maximum focus value.
        /// </summary>
        private void ultraButtonFocusReset_Click(object sender, EventArgs e)
        {
            this.maxFocusValue = 0;
            this.textMaxFocus.Text = "";
            this.ultraProgressFocus.Value = 0;
        }
        #endregion
    }
}
