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
        private static readonly int[] DivideSizes = { 0, 1024, 2048, 4096 };
        private readonly Ini profile = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileExport.ini"));
        private ThumbDibImage[] images = new ThumbDibImage[0];
        private Dictionary<string, IImageProvider> additionalProviders = new Dictionary<string, IImageProvider>();
        private ScaleAppearance scaleAppear;
        private string calibrationName;
        private double sourceImageCalibration = 1.0;
        private string calibrationUnit = "pixel";
        private HeightMapImageInfoTable heightMaps;
        private VsRange displayRange = CommonProperties.DisplayRange;
        private Color backColor = Color.Black;
        private ETImageData preview;
        private WinROOFBridge wrBridge;

        public FormExport()
        {
            InitializeComponent();
            if (TilingConfig.ApplicationIcon != null)
            {
                this.Icon = TilingConfig.ApplicationIcon;
            }
        }

        public FormExport(ArrayList images, Dictionary<string, IImageProvider> additionalProviders, ScaleAppearance scaleAppear, string calibrationName, double sourceImageCalibration, string calibrationUnit)
            : this()
        {
            Initialize(images, additionalProviders, scaleAppear, calibrationName, sourceImageCalibration, calibrationUnit);
            comboDivide.SelectedIndex = 0;
        }

        /// <summary>
        /// The WinROOF session that started the program; the "Send to" button hands it the result.
        /// </summary>
        public WinROOFBridge WinROOFBridge
        {
            set
            {
                this.wrBridge = value;
                this.buttonSendTo.Visible = value != null;
            }
        }

        /// <summary>No intensity or height correction (the Correct box cleared).</summary>
        public bool NotCorrect
        {
            get { return !chkCorrect.Checked; }
            set { chkCorrect.Checked = !value; }
        }

        /// <summary>The four level-correction reference points (full-size coordinates), or null.</summary>
        public Point[] LevelCorrectionPoints { get; set; }

        /// <summary>
        /// Takes the images (ThumbDibImage) to tile. Their height data, when the loaded files had
        /// any, is read back from HeightMapImageInfoList.xml in the temporary folder.
        /// </summary>
        protected void Initialize(ArrayList images, Dictionary<string, IImageProvider> additionalProviders, ScaleAppearance scaleAppear, string calibrationName, double sourceImageCalibration, string calibrationUnit)
        {
            this.images = (ThumbDibImage[])images.ToArray(typeof(ThumbDibImage));
            this.additionalProviders = additionalProviders ?? new Dictionary<string, IImageProvider>();
            this.scaleAppear = scaleAppear;
            this.calibrationName = calibrationName;
            this.sourceImageCalibration = sourceImageCalibration;
            this.calibrationUnit = calibrationUnit;

            string list = Path.Combine(TemporaryFolder.Path, "HeightMapImageInfoList.xml");
            if (File.Exists(list))
            {
                ArrayList infos;
                using (FileStream fs = new FileStream(list, FileMode.Open, FileAccess.Read))
                {
                    infos = (ArrayList)new XmlSerializer(typeof(ArrayList), new Type[] { typeof(HeightMapImageInfo) }).Deserialize(fs);
                }
                HeightMapImageInfoTable table = new HeightMapImageInfoTable();
                foreach (ThumbDibImage image in this.images)
                {
                    foreach (HeightMapImageInfo info in infos)
                    {
                        if (info.TextureFileName == Path.GetFileName(image.ImageFileData.TextureFilePath))
                        {
                            table[image] = info;
                        }
                    }
                }
                if (table.Count == this.images.Length && table.Count > 0)
                {
                    heightMaps = table;
                }
            }
            radOutput3D.Enabled = heightMaps != null;
        }

        private double ResizeScale
        {
            get
            {
                if (radioHalf.Checked) return 0.5;
                if (radioQuarter.Checked) return 0.25;
                if (radioOptionalSize.Checked) return (double)numericOptionalSize.Value / 100.0;
                return 1.0;
            }
        }

        private Size GetExportSize(double scale)
        {
            Size size = new ThumbDibAnalyze(images).Size;
            return TilingUtility.CalculateResizeImageSize(size.Width, size.Height, scale);
        }

        private OverlapRegionInvalidator CreateComplementation()
        {
            OverlapRegionInvalidator complementation = new OverlapRegionInvalidator();
            complementation.FillOverapRegionEnabled = chkFillOverlapFixedValue.Checked;
            complementation.ImageBorderLineWidth = chkDrawBorderFixedValue.Checked ? (int)numericBorderWidth.Value : 0;
            return complementation;
        }

        private TilingCore CreateTilingCore(Size exportSize, double scale, DivideType divideType, int stripSize)
        {
            return new TilingCore(images, exportSize, scale, divideType, stripSize, stripSize, chkBrend.Checked, backColor);
        }

        private int TableHi { get { return profile.GetValue("Export", "TableHi", 255); } }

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
                    bgw.DoWork(args => work(bgw), null, true);
                }
                catch (Exception ex)
                {
                    ETMessageBox.Show(this, ex.Message, TilingConfig.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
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
            using (TilingCore core = CreateTilingCore(exportSize, scale, DivideType.Combined, 0))
            {
                if (!core.IsTileMemoryEnough(false))
                {
                    throw new OutOfMemoryException();
                }
                return core.TileD2Image(bgw, TableHi, CreateComplementation(), Environment.ProcessorCount);
            }
        }

        private void ShowPreview()
        {
            if (images.Length == 0)
            {
                return;
            }
            Size whole = GetExportSize(1.0);
            double scale = Math.Min(1.0, Math.Min((double)picturePreview.Width / whole.Width, (double)picturePreview.Height / whole.Height));
            IntPtr tiled = IntPtr.Zero;
            if (Run("Preview", bgw => tiled = Tile2D(bgw, GetExportSize(scale), scale)) && tiled != IntPtr.Zero)
            {
                if (preview != null)
                {
                    preview.Dispose();
                }
                preview = new ETImageData(tiled);
                UpdatePreviewImage();
            }
            else if (tiled != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeImageData(tiled);
            }
        }

        private void UpdatePreviewImage()
        {
            preview.DisplayRange = displayRange;
            preview.UpdateImage();
            Image old = picturePreview.Image;
            picturePreview.Image = preview.GetDisplayBitmap();
            if (old != null)
            {
                old.Dispose();
            }
        }

        private void buttonBackColor_Click(object sender, EventArgs e)
        {
            using (ColorDialog dlg = new ColorDialog { Color = backColor })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    backColor = dlg.Color;
                }
            }
        }

        private void buttonPreview_Click(object sender, EventArgs e)
        {
            ShowPreview();
        }

        private void btnDisplayRange_Click(object sender, EventArgs e)
        {
            if (preview == null)
            {
                ShowPreview();
                if (preview == null)
                {
                    return;
                }
            }
            using (FormImageDisplayRange dlg = new FormImageDisplayRange(preview.SrcImage, displayRange))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    displayRange = dlg.DisplayRange;
                    UpdatePreviewImage();
                }
            }
        }

        /// <summary>Asks the height range that the height-image correction levels on.</summary>
        private void buttonCorrectSetting_Click(object sender, EventArgs e)
        {
            using (FormExportCorrectionSetting dlg = new FormExportCorrectionSetting())
            {
                dlg.HeightLo = this.profile.GetValue("Export", "HeightLo", 0.0);
                dlg.HeightHi = this.profile.GetValue("Export", "HeightHi", 1000.0);
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    this.profile.SetValue("Export", "HeightLo", dlg.HeightLo);
                    this.profile.SetValue("Export", "HeightHi", dlg.HeightHi);
                }
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (images.Length == 0)
            {
                return;
            }
            bool is3D = radOutput3D.Checked;
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = is3D ? Get3DFilter() : comboDivide.SelectedIndex > 0 ? "Bitmap Image|*.bmp|Jpeg Image|*.jpg|Vim Image|*.vim" : TilingConfig.Instance.D2SaveFileDialogFilter;
                dlg.InitialDirectory = TilingConfig.Instance.D2SaveInitialDirectory;
                dlg.FileName = TilingConfig.Instance.D2SaveInitialFileName;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                string ext = Path.GetExtension(dlg.FileName).ToLower();
                if (is3D)
                {
                    Output3DFile(dlg.FileName, ext);
                }
                else if (comboDivide.SelectedIndex > 0)
                {
                    OutputDividedFiles(dlg.FileName, ext == ".vim" ? ImageExportFormat.Vim : ImageExportFormatConverter.ConvertTo(ext));
                }
                else
                {
                    Output2DFile(dlg.FileName, ImageExportFormatConverter.ConvertTo(ext), Rectangle.Empty, true);
                }
            }
        }

        /// <summary>
        /// Tiles the images (with their heights when 3D data is chosen) and hands the result with
        /// its calibration to WinROOF, which receives it when the program ends.
        /// </summary>
        private void buttonSendTo_Click(object sender, EventArgs e)
        {
            double scale = this.ResizeScale;
            this.wrBridge.ClearImages();
            this.wrBridge.XYCalibration = this.sourceImageCalibration / scale;
            this.wrBridge.XYCalibrationUnit = this.calibrationUnit;
            this.wrBridge.ZCalibrationUnit = "um";
            this.wrBridge.DispRange = this.displayRange;
            if (this.radOutput3D.Checked)
            {
                this.Output3DFile(null, null);
            }
            else
            {
                this.Run("Export", bgw => this.wrBridge.LastTiling2DImage = this.Tile2D(bgw, this.GetExportSize(scale), scale));
            }
        }

        /// <summary>
        /// Tiles the images and saves them as one 2D file in the format of its extension, without
        /// the dialog (auto grid tiling).
        /// </summary>
        public void Export2DFile(string filePath)
        {
            Output2DFile(filePath, ImageExportFormatConverter.ConvertTo(Path.GetExtension(filePath).ToLower()), Rectangle.Empty, true);
        }

        /// <summary>
        /// Tiles the images and saves them as one 2D file, with a calibration text file beside it
        /// when outputCalibrationText is set.
        /// </summary>
        protected virtual void Output2DFile(string filePath, ImageExportFormat format, Rectangle clippingRect, bool outputCalibrationText)
        {
            double scale = ResizeScale;
            Size exportSize = GetExportSize(scale);
            Run("Export", bgw =>
            {
                IntPtr tiled = Tile2D(bgw, exportSize, scale);
                if (tiled == IntPtr.Zero || bgw.Canceled)
                {
                    return;
                }
                using (ETImageData image = new ETImageData(tiled))
                {
                    image.DisplayRange = displayRange;
                    image.UpdateImage();
                    using (ImageFileExport export = new ImageFileExport(image, format, checkScale.Checked, scaleAppear, sourceImageCalibration / scale, calibrationUnit, scale, new VsUFraction(), new VsUFraction(), 0))
                    {
                        export.Do(filePath, clippingRect);
                    }
                }
                if (outputCalibrationText)
                {
                    new CalibrationText(calibrationName, sourceImageCalibration / scale, calibrationUnit).Save(CalibrationText.ImageFileToCalibFile(filePath), exportSize);
                }
            });
        }

        /// <summary>Tiles the images into blocks and saves each block as its own file.</summary>
        private void OutputDividedFiles(string filePath, ImageExportFormat format)
        {
            double scale = ResizeScale;
            Size exportSize = GetExportSize(scale);
            int strip = DivideSizes[comboDivide.SelectedIndex];
            Run("Export", bgw =>
            {
                using (TilingCore core = CreateTilingCore(exportSize, scale, DivideType.Divided, strip))
                {
                    IntPtr block = core.TileD2Image(bgw, TableHi, CreateComplementation(), Environment.ProcessorCount);
                    if (block == IntPtr.Zero)
                    {
                        return;
                    }
                    try
                    {
                        using (DividedImageFileExport export = new DividedImageFileExport(block, format, ImageFileExport.JpegQuality, Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath)))
                        {
                            JaldanixPixelFormat outputFormat;
                            export.Do(bgw, filePath, Rectangle.Empty, displayRange, out outputFormat);
                        }
                    }
                    finally
                    {
                        JaldanixCommon.JaldanixFreeBlockImageData(block);
                    }
                }
            });
        }

        private string Get3DFilter()
        {
            string filter = "TDV File|*.tdv|TDR File|*.tdr|FRN Height Data|*.frn";
            if (ImageProviderUtil.CheckProvideType<Vk3ImageProvider>(additionalProviders)) filter += "|VK4 File|*.vk4";
            if (ImageProviderUtil.CheckProvideType<LextImageProvider>(additionalProviders)) filter += "|LEXT File|*.lext";
            if (ImageProviderUtil.CheckProvideType<OlsImageProvider>(additionalProviders)) filter += "|OLS File|*.ols";
            return filter;
        }

        /// <summary>
        /// Levels the heights of overlapping images (when Correct is set), tiles the height and
        /// texture images and saves them in the format of the file extension, or hands them to
        /// WinROOF when there is no file (ext null).
        /// </summary>
        private void Output3DFile(string filePath, string ext)
        {
            double scale = ResizeScale;
            Size exportSize = GetExportSize(scale);
            double xyCalib = sourceImageCalibration / scale;
            int correct = chkCorrect.Checked ? 1 : 0;
            int lightThreshold = radExcludeBGEnabled.Checked ? profile.GetValue("Export", "LightThreshold", 16) : 0;
            bool isVk = ImageProviderUtil.CheckProvideType<Vk3ImageProvider>(additionalProviders);
            bool done = Run("Export", bgw =>
            {
                if (chkCorrect.Checked)
                {
                    IHeightAdjuster adjuster = isVk ? HeightAdjuster.CreateInstanceForVk3(heightMaps, images, additionalProviders, lightThreshold)
                        : ImageProviderUtil.IsHeightImageProvides(additionalProviders) ? HeightAdjuster.CreateInstanceForHeightImageProvier(heightMaps, images, additionalProviders, profile.GetValue("Export", "HeightLo", 0.0), profile.GetValue("Export", "HeightHi", 1000.0))
                        : HeightAdjuster.CreateInstance(heightMaps, images);
                    adjuster.Do(bgw);
                }
                if (bgw.Canceled)
                {
                    return;
                }
                ITilingComplementation complementation = CreateComplementation();
                IntPtr texture = Tile2D(bgw, exportSize, scale);
                IntPtr height = IntPtr.Zero;
                try
                {
                    if (texture == IntPtr.Zero || bgw.Canceled)
                    {
                        return;
                    }
                    if (ext == ".vk4" || ext == ".lext")
                    {
                        using (MultiImageExportBase export = ext == ".lext"
                            ? (MultiImageExportBase)new LextFileExport(images, additionalProviders, xyCalib, calibrationUnit, exportSize, backColor, scale, correct, TableHi, chkBrend.Checked)
                            : new Vk3FileExport(texture, images, additionalProviders, xyCalib, calibrationUnit, exportSize, backColor, scale, correct, lightThreshold, TableHi, chkBrend.Checked, LevelCorrectionPoints))
                        {
                            export.Do(bgw, filePath, Rectangle.Empty, complementation, Environment.ProcessorCount);
                        }
                        return;
                    }
                    using (TilingCore core = CreateTilingCore(exportSize, scale, DivideType.Combined, 0))
                    {
                        height = core.TileHeightImage(bgw, heightMaps, chkCorrect.Checked, complementation, Environment.ProcessorCount);
                    }
                    if (height == IntPtr.Zero || bgw.Canceled)
                    {
                        return;
                    }
                    if (ext == null)
                    {
                        this.wrBridge.LastTiling3DImage = height;
                        this.wrBridge.LastTiling2DImage = texture;
                        height = texture = IntPtr.Zero;
                        return;
                    }
                    if (ext == ".ols")
                    {
                        string textureFile = Path.ChangeExtension(filePath, ".bmp");
                        JaldanixCommon.JaldanixSaveImageDataToBmp(texture, textureFile);
                        using (OlsFileExport export = new OlsFileExport(height, xyCalib, calibrationUnit, Path.GetFileName(textureFile), images, additionalProviders, exportSize, backColor, scale, correct, TableHi, chkBrend.Checked))
                        {
                            export.Do(bgw, filePath, Rectangle.Empty, complementation, Environment.ProcessorCount);
                        }
                        return;
                    }
                    using (IFileExport export = ext == ".tdr" ? new TdrFileExport(height, texture, xyCalib, calibrationUnit, "um")
                        : ext == ".frn" ? (IFileExport)new FrnFileHeightDataExport(height, xyCalib, calibrationUnit)
                        : new TdvFileExport(height, texture, xyCalib, calibrationUnit, "um"))
                    {
                        export.Do(filePath, Rectangle.Empty);
                    }
                }
                finally
                {
                    if (height != IntPtr.Zero) JaldanixCommon.JaldanixFreeImageData(height);
                    if (texture != IntPtr.Zero) JaldanixCommon.JaldanixFreeImageData(texture);
                }
            });
            if (done && chkTransferM3D.Checked && ext != null)
            {
                M3D m3d = new M3D(new ExportProfile().M3DPath, this.wrBridge);
                if (ext == ".tdv")
                {
                    m3d.TransferTdvData(filePath);
                }
                else
                {
                    m3d.Transfer3DDataFile(filePath);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (preview != null)
                {
                    preview.Dispose();
                }
                if (picturePreview.Image != null)
                {
                    picturePreview.Image.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
