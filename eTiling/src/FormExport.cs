/*
 * Builds one tiled image out of the loaded thumbnail images and saves it as a single 2D file, as a
 * set of fixed-size block files, or as a height file with its texture, or hands the tiled result
 * to the bridge object. Each output path reads the dialog's controls first (scale, blending,
 * background colour, overlap options), then runs the tiling and writing inside Run, which shows a
 * progress dialog and reports failure. The tiled images are native buffers held as IntPtr, and
 * each path either frees them, gives them to an ETImageData or the bridge, or zeroes its copy once
 * it has handed them on. Height data is loaded by ReadHeightMaps and must cover every image before
 * 3D output is enabled. Settings such as the height range and light threshold are read from and
 * written to the export ini profile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using MiraTo;
using MiraTo.Imaging;
using MiraTo.Profile;
using eTiling.Core;
using eTiling.Core.FileExport;
using eTiling.Core.HeightAdjusting;
using eTiling.Core.ImageProvider;
using eTiling.Imaging;

namespace eTiling
{
    /// <summary>
    /// Export dialog: tiles the images of the main window and writes the result as a 2D image
    /// (whole or in blocks) or as 3D data (TDV, TDR, FRN height, VK4, LEXT, OLS).
    /// Export settings (TableHi, LightThreshold, HeightLo/Hi, M3DPath) are kept in ProfileExport.ini.
    /// </summary>
    internal partial class FormExport : Form
    {
        #region Fields

        /// <summary>The block sizes of the divide choices (0: one file).</summary>
        private static readonly int[] DivideSizes = { 0, 1024, 2048, 4096 };
        /// <summary>
        /// The export ini profile; the dialog reads TableHi, LightThreshold, HeightLo and HeightHi
        /// from its Export section and writes HeightLo and HeightHi back from the correction
        /// setting dialog.
        /// </summary>
        private readonly Ini profile = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileExport.ini"));
        /// <summary>
        /// Starts as an empty array so the Length checks in ShowPreview and buttonOK_Click return
        /// early when Initialize was never called.
        /// </summary>
        private ThumbDibImage[] images = new ThumbDibImage[0];
        /// <summary>
        /// Keyed by each image's SourceFilePath, as Output3DFile looks providers up by that path.
        /// </summary>
        private Dictionary<string, IImageProvider> additionalProviders = new Dictionary<string, IImageProvider>();
        private ScaleAppearance scaleAppear;
        private string calibrationName;
        private double sourceImageCalibration = 1.0;
        private string calibrationUnit = "pixel";
        /// <summary>
        /// Stays null until ReadHeightMaps finds height data for every image; null keeps the 3D
        /// radio button disabled.
        /// </summary>
        private HeightMapImageInfoTable heightMaps;
        private VsRange displayRange = CommonProperties.DisplayRange;
        /// <summary>
        /// Background colour for areas no tile covers; it goes to every TilingCore and to the LEXT,
        /// VK4 and OLS exporters.
        /// </summary>
        private Color backColor = Color.Black;
        /// <summary>
        /// Owned by the form: replaced and disposed in ShowPreview, and disposed in Dispose.
        /// </summary>
        private ETImageData preview;
        /// <summary>
        /// Null unless the WinROOFBridge property is set, in which case the Send to button is
        /// shown.
        /// </summary>
        private WinROOFBridge wrBridge;

        #endregion

        #region Constructor

        /// <summary>
        /// Used by the designer and as the base of the other constructor; the icon is changed only
        /// when a configured one exists.
        /// </summary>
        public FormExport()
        {
            InitializeComponent();
            if (TilingConfig.ApplicationIcon != null)
            {
                this.Icon = TilingConfig.ApplicationIcon;
            }
        }

        /// <summary>
        /// Index 0 of comboDivide maps to DivideSizes[0], so a new dialog starts with single-file
        /// output.
        /// </summary>
        public FormExport(ArrayList images, Dictionary<string, IImageProvider> additionalProviders, ScaleAppearance scaleAppear,
            string calibrationName, double sourceImageCalibration, string calibrationUnit)
            : this()
        {
            this.Initialize(images, additionalProviders, scaleAppear, calibrationName, sourceImageCalibration, calibrationUnit);
            this.comboDivide.SelectedIndex = 0;
        }

        /// <summary>
        /// Takes the images (ThumbDibImage) to tile. Their height data, when the loaded files had
        /// any, is read back from HeightMapImageInfoList.xml in the temporary folder.
        /// </summary>
        protected void Initialize(ArrayList images, Dictionary<string, IImageProvider> additionalProviders, ScaleAppearance scaleAppear,
            string calibrationName, double sourceImageCalibration, string calibrationUnit)
        {
            // The ArrayList must hold only ThumbDibImage objects, or ToArray throws an
            // InvalidCastException.
            this.images = (ThumbDibImage[])images.ToArray(typeof(ThumbDibImage));
            // A null provider map is replaced by an empty one so the CheckProvideType calls never
            // receive null.
            this.additionalProviders = additionalProviders ?? new Dictionary<string, IImageProvider>();
            this.scaleAppear = scaleAppear;
            this.calibrationName = calibrationName;
            this.sourceImageCalibration = sourceImageCalibration;
            this.calibrationUnit = calibrationUnit;
            this.ReadHeightMaps();
            // 3D output can be chosen only when every image has height data, which is the case
            // exactly when ReadHeightMaps set the table.
            this.radOutput3D.Enabled = this.heightMaps != null;
        }

        /// <summary>
        /// Reads the height data of the images back from HeightMapImageInfoList.xml in the
        /// temporary folder; each export reads it again, as the height adjustment changes it.
        /// </summary>
        private void ReadHeightMaps()
        {
            // When the list file is missing, heightMaps keeps its current value.
            string list = Path.Combine(TemporaryFolder.Path, "HeightMapImageInfoList.xml");
            if (File.Exists(list))
            {
                ArrayList infos;
                using (FileStream fs = new FileStream(list, FileMode.Open, FileAccess.Read))
                {
                    // The extra type lets XmlSerializer read HeightMapImageInfo entries held in an
                    // untyped ArrayList.
                    infos = (ArrayList)new XmlSerializer(typeof(ArrayList), new Type[] { typeof(HeightMapImageInfo) }).Deserialize(fs);
                }
                HeightMapImageInfoTable table = new HeightMapImageInfoTable();
                foreach (ThumbDibImage image in this.images)
                {
                    foreach (HeightMapImageInfo info in infos)
                    {
                        // Matching uses the texture file name only, without its folder, so two
                        // textures with the same name in different folders match the same entry.
                        if (info.TextureFileName == Path.GetFileName(image.ImageFileData.TextureFilePath))
                        {
                            table[image] = info;
                        }
                    }
                }
                // The table is adopted only when all images matched; with three images and two
                // matches, heightMaps is left unchanged.
                if (table.Count == this.images.Length && table.Count > 0)
                {
                    this.heightMaps = table;
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The WinROOF session that started the program; the "Send to" button hands it the result.
        /// </summary>
        public WinROOFBridge WinROOFBridge
        {
            set
            {
                this.wrBridge = value;
                // A null bridge hides the Send to button, so buttonSendTo_Click runs only with a
                // bridge set.
                this.buttonSendTo.Visible = value != null;
            }
        }

        /// <summary>No intensity or height correction (the Correct box cleared).</summary>
        public bool NotCorrect
        {
            // Inverted view of the Correct box, which the designer checks by default, so
            // NotCorrect starts false.
            get { return !this.chkCorrect.Checked; }
            set { this.chkCorrect.Checked = !value; }
        }

        /// <summary>The four level-correction reference points (full-size coordinates), or null.</summary>
        public Point[] LevelCorrectionPoints { get; set; }

        /// <summary>The scale of the chosen resolution.</summary>
        private double ResizeScale
        {
            get
            {
                // Radio buttons are tested in order and full pixel size is the fallback, e.g. half
                // gives 0.5 and an optional size of 150 gives 1.5.
                if (this.radioHalf.Checked)
                {
                    return 0.5;
                }
                if (this.radioQuarter.Checked)
                {
                    return 0.25;
                }
                if (this.radioOptionalSize.Checked)
                {
                    // The up-down value is a percentage with a minimum of 1, so the smallest
                    // optional scale is 0.01.
                    return (double)this.numericOptionalSize.Value / 100.0;
                }
                return 1.0;
            }
        }

        /// <summary>TableHi of ProfileExport.ini (255 when not set), handed to the tiling.</summary>
        private int TableHi
        {
            // Read from the profile on every access, so a changed ini takes effect on the next
            // export.
            get { return this.profile.GetValue("Export", "TableHi", 255); }
        }

        #endregion

        #region Private Methods

        /// <summary>The size of the tiled image at the scale.</summary>
        private Size GetExportSize(double scale)
        {
            // The full-size extent of the tiled layout comes from ThumbDibAnalyze and is then
            // resized, e.g. 4000 x 2000 at 0.5 gives the resized size for 2000 x 1000 as computed
            // by CalculateResizeImageSize.
            Size size = new ThumbDibAnalyze(this.images).Size;
            return TilingUtility.CalculateResizeImageSize(size.Width, size.Height, scale);
        }

        /// <summary>The overlap filling and border drawing that the check boxes choose.</summary>
        private OverlapRegionInvalidator CreateComplementation()
        {
            OverlapRegionInvalidator complementation = new OverlapRegionInvalidator();
            complementation.FillOverapRegionEnabled = this.chkFillOverlapFixedValue.Checked;
            // Border width is 0 when the box is cleared, otherwise 1 to 20 from the up-down
            // limits.
            complementation.ImageBorderLineWidth = this.chkDrawBorderFixedValue.Checked ? (int)this.numericBorderWidth.Value : 0;
            return complementation;
        }

        private TilingCore CreateTilingCore(Size exportSize, double scale, DivideType divideType, int stripSize)
        {
            // The strip size is passed for both block width and height, so divided blocks are
            // square, e.g. 2048 x 2048.
            return new TilingCore(this.images, exportSize, scale, divideType, stripSize, stripSize, this.chkBrend.Checked, this.backColor);
        }

        /// <summary>
        /// Runs the work under a progress dialog; false when it failed (the error is shown) or was
        /// cancelled.
        /// </summary>
        private bool Run(string message, Action<BackgroundWorkerET> work)
        {
            using (BackgroundWorkerET bgw = new BackgroundWorkerET())
            {
                bgw.ProgressDialogMessageText = message;
                try
                {
                    // The work runs with the progress dialog shown; exceptions that escape DoWork
                    // are shown here and count as failure.
                    bgw.DoWork(args => work(bgw), null, true);
                }
                catch (Exception ex)
                {
                    ETMessageBox.Show(this, ex.Message, TilingConfig.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                // A Failuer result is shown with the worker's own message; a cancel is returned as
                // false without a message.
                if (bgw.Result == BackgroundWorkerResults.Failuer)
                {
                    ETMessageBox.Show(this, bgw.ErrorMessage, TilingConfig.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return !bgw.Canceled && bgw.Result != BackgroundWorkerResults.Failuer;
            }
        }

        /// <summary>Tiles the images as one 2D image, or returns IntPtr.Zero when cancelled.</summary>
        private IntPtr Tile2D(BackgroundWorkerET bgw, Size exportSize, double scale)
        {
            using (TilingCore core = this.CreateTilingCore(exportSize, scale, DivideType.Combined, 0))
            {
                // Memory is checked before tiling, so a layout too large to fit stops with
                // OutOfMemoryException instead of starting.
                if (!core.IsTileMemoryEnough(false))
                {
                    throw new OutOfMemoryException();
                }
                // The returned native image belongs to the caller, who must free it or hand it on;
                // the TilingCore is disposed on return.
                return core.TileD2Image(bgw, this.TableHi, this.CreateComplementation(), Environment.ProcessorCount);
            }
        }

        /// <summary>Tiles the images at the size of the preview box and shows them there.</summary>
        private void ShowPreview()
        {
            if (this.images.Length == 0)
            {
                return;
            }
            Size whole = this.GetExportSize(1.0);
            // The scale fits the whole layout inside the picture box without enlarging it, e.g. a
            // 400 x 300 box and a 4000 x 2000 layout give min(0.1, 0.15) = 0.1.
            double scale = Math.Min(1.0, Math.Min((double)this.picturePreview.Width / whole.Width,
                (double)this.picturePreview.Height / whole.Height));
            IntPtr tiled = IntPtr.Zero;
            // The lambda stores the pointer in tiled, so a buffer made before a cancel or failure
            // can still be freed below.
            if (this.Run("Preview", bgw => tiled = this.Tile2D(bgw, this.GetExportSize(scale), scale)) && tiled != IntPtr.Zero)
            {
                if (this.preview != null)
                {
                    this.preview.Dispose();
                }
                // The pointer is passed to ETImageData and not freed here.
                this.preview = new ETImageData(tiled);
                this.UpdatePreviewImage();
            }
            else if (tiled != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeImageData(tiled);
            }
        }

        /// <summary>Shows the preview in the display range.</summary>
        private void UpdatePreviewImage()
        {
            // The current display range is applied before each redraw, so range changes from
            // btnDisplayRange_Click show at once.
            this.preview.DisplayRange = this.displayRange;
            this.preview.UpdateImage();
            Image old = this.picturePreview.Image;
            this.picturePreview.Image = this.preview.GetDisplayBitmap();
            // The old bitmap is disposed only after the picture box holds the new one, so the box
            // never shows a disposed image.
            if (old != null)
            {
                old.Dispose();
            }
        }

        #endregion

        #region Event Handlers

        private void buttonBackColor_Click(object sender, EventArgs e)
        {
            using (ColorDialog dlg = new ColorDialog { Color = this.backColor })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // The colour is only stored; it takes effect at the next preview or export.
                    this.backColor = dlg.Color;
                }
            }
        }

        private void buttonPreview_Click(object sender, EventArgs e)
        {
            this.ShowPreview();
        }

        private void btnDisplayRange_Click(object sender, EventArgs e)
        {
            // The range dialog needs the preview's source image, so a preview is made first; if
            // that is cancelled, fails or there are no images, nothing opens.
            if (this.preview == null)
            {
                this.ShowPreview();
                if (this.preview == null)
                {
                    return;
                }
            }
            using (FormImageDisplayRange dlg = new FormImageDisplayRange(this.preview.SrcImage, this.displayRange))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    this.displayRange = dlg.DisplayRange;
                    this.UpdatePreviewImage();
                }
            }
        }

        /// <summary>Asks the height range that the height-image correction levels on.</summary>
        private void buttonCorrectSetting_Click(object sender, EventArgs e)
        {
            using (FormExportCorrectionSetting dlg = new FormExportCorrectionSetting())
            {
                // Defaults 0 and 1000 match the ones Output3DFile uses when the profile holds no
                // values.
                dlg.HeightLo = this.profile.GetValue("Export", "HeightLo", 0.0);
                dlg.HeightHi = this.profile.GetValue("Export", "HeightHi", 1000.0);
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // Values are saved only on OK, and Output3DFile reads them from the profile at
                    // export time.
                    this.profile.SetValue("Export", "HeightLo", dlg.HeightLo);
                    this.profile.SetValue("Export", "HeightHi", dlg.HeightHi);
                }
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (this.images.Length == 0)
            {
                return;
            }
            bool is3D = this.radOutput3D.Checked;
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                // 3D output uses the 3D filter; divided output allows only BMP, JPEG and VIM;
                // single 2D output uses the configured filter.
                dlg.Filter = is3D ? this.Get3DFilter()
                    : this.comboDivide.SelectedIndex > 0 ? "Bitmap Image|*.bmp|Jpeg Image|*.jpg|Vim Image|*.vim"
                    : TilingConfig.Instance.D2SaveFileDialogFilter;
                dlg.InitialDirectory = TilingConfig.Instance.D2SaveInitialDirectory;
                dlg.FileName = TilingConfig.Instance.D2SaveInitialFileName;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // The lowercased extension chooses the writer, so ".TDR" and ".tdr" take the same
                // path.
                string ext = Path.GetExtension(dlg.FileName).ToLower();
                if (is3D)
                {
                    this.Output3DFile(dlg.FileName, ext);
                }
                else if (this.comboDivide.SelectedIndex > 0)
                {
                    // ".vim" is mapped directly to ImageExportFormat.Vim; other extensions go
                    // through the converter.
                    this.OutputDividedFiles(dlg.FileName, ext == ".vim" ? ImageExportFormat.Vim : ImageExportFormatConverter.ConvertTo(ext));
                }
                else
                {
                    // Rectangle.Empty is passed as the clipping rectangle, and a calibration text
                    // file is written beside the image.
                    this.Output2DFile(dlg.FileName, ImageExportFormatConverter.ConvertTo(ext), Rectangle.Empty, true);
                }
            }
        }

        /// <summary>
        /// Tiles the images (with their heights when 3D data is chosen) and hands the result with
        /// its calibration to WinROOF, which receives it when the program ends.
        /// </summary>
        private void buttonSendTo_Click(object sender, EventArgs e)
        {
            // The calibration is per output pixel, so it grows as the scale shrinks, e.g. 1.0 per
            // pixel at quarter size becomes 4.0.
            double scale = this.ResizeScale;
            // Images from an earlier send are cleared before new calibration and images are set.
            this.wrBridge.ClearImages();
            this.wrBridge.XYCalibration = this.sourceImageCalibration / scale;
            this.wrBridge.XYCalibrationUnit = this.calibrationUnit;
            this.wrBridge.ZCalibrationUnit = "um";
            this.wrBridge.DispRange = this.displayRange;
            if (this.radOutput3D.Checked)
            {
                // A null path and extension make Output3DFile hand the tiled images to the bridge
                // instead of writing a file.
                this.Output3DFile(null, null);
            }
            else
            {
                // The tiled pointer is assigned to the bridge as it is returned, and this method
                // does not free it.
                this.Run("Export", bgw => this.wrBridge.LastTiling2DImage = this.Tile2D(bgw, this.GetExportSize(scale), scale));
            }
        }

        #endregion

        #region Export

        /// <summary>
        /// Tiles the images and saves them as one 2D file in the format of its extension, without
        /// the dialog (auto grid tiling).
        /// </summary>
        public void Export2DFile(string filePath)
        {
            // Uses the current state of the dialog's controls (scale, blending, colour, display
            // range), so callers set those before calling.
            this.Output2DFile(filePath, ImageExportFormatConverter.ConvertTo(Path.GetExtension(filePath).ToLower()), Rectangle.Empty, true);
        }

        /// <summary>
        /// Tiles the images and saves them as one 2D file, with a calibration text file beside it
        /// when outputCalibrationText is set.
        /// </summary>
        protected virtual void Output2DFile(string filePath, ImageExportFormat format, Rectangle clippingRect, bool outputCalibrationText)
        {
            // Scale and size are computed on the UI thread before the work runs.
            double scale = this.ResizeScale;
            Size exportSize = this.GetExportSize(scale);
            this.Run("Export", bgw =>
            {
                IntPtr tiled = this.Tile2D(bgw, exportSize, scale);
                if (tiled == IntPtr.Zero || bgw.Canceled)
                {
                    return;
                }
                // The tiled buffer is wrapped in ETImageData and not freed separately.
                using (ETImageData image = new ETImageData(tiled))
                {
                    image.DisplayRange = this.displayRange;
                    image.UpdateImage();
                    using (ImageFileExport export = new ImageFileExport(image, format, this.checkScale.Checked, this.scaleAppear,
                        this.sourceImageCalibration / scale, this.calibrationUnit, scale, new VsUFraction(), new VsUFraction(), 0))
                    {
                        export.Do(filePath, clippingRect);
                    }
                }
                // Reached only after a full image was written, as cancel and empty results return
                // above; the text records the per-pixel calibration and the export size.
                if (outputCalibrationText)
                {
                    new CalibrationText(this.calibrationName, this.sourceImageCalibration / scale, this.calibrationUnit)
                        .Save(CalibrationText.ImageFileToCalibFile(filePath), exportSize);
                }
            });
        }

        /// <summary>Tiles the images into blocks and saves each block as its own file.</summary>
        private void OutputDividedFiles(string filePath, ImageExportFormat format)
        {
            double scale = this.ResizeScale;
            Size exportSize = this.GetExportSize(scale);
            // The combo index picks the block edge, e.g. index 2 gives 2048 pixel blocks; index 0
            // never reaches here, as buttonOK_Click sends it to Output2DFile.
            int strip = DivideSizes[this.comboDivide.SelectedIndex];
            this.Run("Export", bgw =>
            {
                using (TilingCore core = this.CreateTilingCore(exportSize, scale, DivideType.Divided, strip))
                {
                    // Divided tiling returns a block image set, which must be freed with the block
                    // free function, not the single-image one.
                    IntPtr block = core.TileD2Image(bgw, this.TableHi, this.CreateComplementation(), Environment.ProcessorCount);
                    if (block == IntPtr.Zero)
                    {
                        return;
                    }
                    try
                    {
                        using (DividedImageFileExport export = new DividedImageFileExport(block, format, ImageFileExport.JpegQuality,
                            Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath)))
                        {
                            JaldanixPixelFormat outputFormat;
                            // Each block is written with the current display range; the returned
                            // pixel format is not used.
                            export.Do(bgw, filePath, Rectangle.Empty, this.displayRange, out outputFormat);
                        }
                    }
                    finally
                    {
                        // Runs even when writing throws, so the block set is freed on every path
                        // after it was made.
                        JaldanixCommon.JaldanixFreeBlockImageData(block);
                    }
                }
            });
        }

        /// <summary>The save-dialog filter of the 3D formats (VK4, LEXT and OLS when their images are loaded).</summary>
        private string Get3DFilter()
        {
            // The base three formats are always offered; the others are added, in order, only when
            // a provider of that type is loaded.
            string filter = "TDV File|*.tdv|TDR File|*.tdr|FRN Height Data|*.frn";
            if (ImageProviderUtil.CheckProvideType<Vk3ImageProvider>(this.additionalProviders))
            {
                filter += "|VK4 File|*.vk4";
            }
            if (ImageProviderUtil.CheckProvideType<LextImageProvider>(this.additionalProviders))
            {
                filter += "|LEXT File|*.lext";
            }
            if (ImageProviderUtil.CheckProvideType<OlsImageProvider>(this.additionalProviders))
            {
                filter += "|OLS File|*.ols";
            }
            return filter;
        }

        /// <summary>
        /// Levels the heights of overlapping images (when Correct is set), tiles the height and
        /// texture images and saves them in the format of the file extension, or hands them to
        /// WinROOF when there is no file (ext null).
        /// </summary>
        private void Output3DFile(string filePath, string ext)
        {
            // All control and profile values are read here on the UI thread before Run starts the
            // work.
            double scale = this.ResizeScale;
            Size exportSize = this.GetExportSize(scale);
            double xyCalib = this.sourceImageCalibration / scale;
            // The correction flag goes to the LEXT, VK4 and OLS exporters as 1 or 0.
            int correct = this.chkCorrect.Checked ? 1 : 0;
            // Background exclusion uses LightThreshold from the profile (16 when not set); a
            // threshold of 0 is passed when exclusion is disabled.
            int lightThreshold = this.radExcludeBGEnabled.Checked ? this.profile.GetValue("Export", "LightThreshold", 16) : 0;
            bool isVk = ImageProviderUtil.CheckProvideType<Vk3ImageProvider>(this.additionalProviders);
            // Heights are read again before each export, so the adjustment starts from the data on
            // disk.
            this.ReadHeightMaps();
            if (isVk)
            {
                // VK tiles take their heights from their providers, which the adjustment sets too.
                foreach (ThumbDibImage image in this.images)
                {
                    ((Vk3ImageProvider)this.additionalProviders[image.SourceFilePath]).LoadHeightMapImageInfo(this.heightMaps[image]);
                }
            }
            // Correction, tiling and writing run in one worker, so a cancel between steps stops
            // the rest.
            bool done = this.Run("Export", bgw =>
            {
                if (this.chkCorrect.Checked)
                {
                    // The adjuster depends on the providers: VK providers, then height image
                    // providers with the profile's HeightLo and HeightHi, then the default one on
                    // the height table alone.
                    IHeightAdjuster adjuster = isVk
                        ? HeightAdjuster.CreateInstanceForVk3(this.heightMaps, this.images, this.additionalProviders, lightThreshold)
                        : ImageProviderUtil.IsHeightImageProvides(this.additionalProviders)
                        ? HeightAdjuster.CreateInstanceForHeightImageProvier(this.heightMaps, this.images, this.additionalProviders,
                            this.profile.GetValue("Export", "HeightLo", 0.0), this.profile.GetValue("Export", "HeightHi", 1000.0))
                        : HeightAdjuster.CreateInstance(this.heightMaps, this.images);
                    adjuster.Do(bgw);
                }
                if (bgw.Canceled)
                {
                    return;
                }
                ITilingComplementation complementation = this.CreateComplementation();
                // The texture is tiled before the height image and is used by every 3D format, or
                // freed in the finally block.
                IntPtr texture = this.Tile2D(bgw, exportSize, scale);
                IntPtr height = IntPtr.Zero;
                try
                {
                    if (texture == IntPtr.Zero || bgw.Canceled)
                    {
                        return;
                    }
                    // VK4 and LEXT have their own exporters and return before the combined height
                    // tiling; the LEXT exporter does not take the tiled texture, which the finally
                    // block frees.
                    if (ext == ".vk4" || ext == ".lext")
                    {
                        using (MultiImageExportBase export = ext == ".lext"
                            ? (MultiImageExportBase)new LextFileExport(this.images, this.additionalProviders, xyCalib, this.calibrationUnit,
                                exportSize, this.backColor, scale, correct, this.TableHi, this.chkBrend.Checked)
                            : new Vk3FileExport(texture, this.images, this.additionalProviders, xyCalib, this.calibrationUnit, exportSize,
                                this.backColor, scale, correct, lightThreshold, this.TableHi, this.chkBrend.Checked, this.LevelCorrectionPoints))
                        {
                            export.Do(bgw, filePath, Rectangle.Empty, complementation, Environment.ProcessorCount);
                        }
                        return;
                    }
                    using (TilingCore core = this.CreateTilingCore(exportSize, scale, DivideType.Combined, 0))
                    {
                        // The height tiling uses the same layout, scale and overlap handling as
                        // the texture, so both images line up pixel for pixel.
                        height = core.TileHeightImage(bgw, this.heightMaps, this.chkCorrect.Checked, complementation, Environment.ProcessorCount);
                    }
                    if (height == IntPtr.Zero || bgw.Canceled)
                    {
                        return;
                    }
                    if (ext == null)
                    {
                        // The bridge takes both buffers, and the local copies are zeroed so the
                        // finally block does not free them.
                        this.wrBridge.LastTiling3DImage = height;
                        this.wrBridge.LastTiling2DImage = texture;
                        height = texture = IntPtr.Zero;
                        return;
                    }
                    if (ext == ".ols")
                    {
                        // The texture is saved as a BMP with the same base name beside the OLS
                        // file, and only that file name is passed to the exporter.
                        string textureFile = Path.ChangeExtension(filePath, ".bmp");
                        JaldanixCommon.JaldanixSaveImageDataToBmp(texture, textureFile);
                        using (OlsFileExport export = new OlsFileExport(height, xyCalib, this.calibrationUnit, Path.GetFileName(textureFile),
                            this.images, this.additionalProviders, exportSize, this.backColor, scale, correct, this.TableHi, this.chkBrend.Checked))
                        {
                            export.Do(bgw, filePath, Rectangle.Empty, complementation, Environment.ProcessorCount);
                        }
                        return;
                    }
                    // ".tdr" and ".frn" select their exporters, and any other extension is written
                    // as TDV; FRN writes height data only.
                    using (IFileExport export = ext == ".tdr" ? new TdrFileExport(height, texture, xyCalib, this.calibrationUnit, "um")
                        : ext == ".frn" ? (IFileExport)new FrnFileHeightDataExport(height, xyCalib, this.calibrationUnit)
                        : new TdvFileExport(height, texture, xyCalib, this.calibrationUnit, "um"))
                    {
                        export.Do(filePath, Rectangle.Empty);
                    }
                }
                finally
                {
                    // Frees whatever buffers were not handed on, whether the work ended normally,
                    // returned early or threw.
                    if (height != IntPtr.Zero)
                    {
                        JaldanixCommon.JaldanixFreeImageData(height);
                    }
                    if (texture != IntPtr.Zero)
                    {
                        JaldanixCommon.JaldanixFreeImageData(texture);
                    }
                }
            });
            // The M3D transfer runs only after a successful file export; a send to the bridge (ext
            // null) never transfers.
            if (done && this.chkTransferM3D.Checked && ext != null)
            {
                M3D m3d = new M3D(new ExportProfile().M3DPath, this.wrBridge);
                if (ext == ".tdv")
                {
                    // TDV files use their own transfer call; every other 3D file uses the generic
                    // one.
                    m3d.TransferTdvData(filePath);
                }
                else
                {
                    m3d.Transfer3DDataFile(filePath);
                }
            }
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The preview and the bitmap shown from it are separate objects, so both are
                // disposed.
                if (this.preview != null)
                {
                    this.preview.Dispose();
                }
                if (this.picturePreview.Image != null)
                {
                    this.picturePreview.Image.Dispose();
                }
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            // The base call disposes the child controls after the form's own resources.
            base.Dispose(disposing);
        }

        #endregion
    }
}
