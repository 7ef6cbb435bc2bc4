/*
 * Validates and loads a set of tiling source files, then writes per-file texture and height data
 * into the file map folder. CheckFiles runs on a background worker and probes each file through
 * CheckFile. It requires the files to agree in type, OLS zoom and, for Vk files, in content, and
 * it decides whether 3D data and the color image are used, asking the user when both color and
 * light images exist. LoadFiles runs AsyncLoadFiles on a worker and sizes the display from the
 * first texture and the smallest resize scale, then resets the image tray and matching view. The
 * Save helpers write optionally clipped images into _strFileMapFolderPath, and
 * CheckDiskFreeSpaceForLoadFiles estimates the bytes this needs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using eTiling.Core;
using eTiling.Core.FileExport;
using eTiling.Core.FileImport;
using eTiling.Core.ImageProvider;
using eTiling.FileIO;
using eTiling.FileSelector;
using eTiling.Logging;
using eTiling.Microscope;
using eTiling.ProjectFile;
using eTiling.Resources;
using MiraTo;
using MiraTo.Imaging;
using MiraTo.Imaging.Persister;
using MiraTo.Win32;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace eTiling
{
    public partial class FormMain : Form, IMicroscopeCalibrationManager
    {
        #region "Load Files Helpers"
        /// <summary>
        /// Reports its outcome only through bgw: Failed, Succeed, or a bare return on cancel. The
        /// out values are meaningful only after Succeed, because early returns leave them at false.
        /// selectedFile must hold at least one path, and the first path is the reference every
        /// other file is compared against.
        /// </summary>
        private static void CheckFiles(
            BackgroundWorkerET bgw,
            List<string> selectedFile,
            bool textureImageSelectable,
            out string strBaseExtension,
            out bool bExist3DData,
            out bool useColorImage)
        {
            strBaseExtension = Path.GetExtension(selectedFile[0]).ToLower();
            bExist3DData = false;
            useColorImage = false;
            double olsZoomMag;

            var fileType = FileUtility.GetFileType(strBaseExtension);

            // For a Vk6 archive that is not loaded yet, the temp folder is checked with a required
            // size of 0 before CheckFile reads the extracted data; a shortage fails the worker at
            // once.
            if (Vk6FileData.IsVk6File(fileType) &&
                !Vk6FileDataManager.IsLoad(selectedFile[0]))
            {
                try
                {
                    var tempFolderPath = Vk6FileDataManager.TempFolderPath;
                    DiskFreeSpaceChecker.Check(tempFolderPath, 0L);
                }
                catch (DiskFreeSpaceException fsx)
                {
                    bgw.Failed(fsx);
                    return;
                }
            }

            CheckFile(selectedFile[0],
                out var isColor3D,
                out var isTextureImage,
                out var isLightImage,
                out var isLightImageOnTexture,
                out olsZoomMag);

            if (Vk6FileData.IsVk6File(fileType))
            {
                // The needed space is the first file's extracted size times the number of archives
                // not yet loaded. For example, with 3 files, 1 already loaded and a 200 MB
                // extraction, 400 MB is checked. Every archive is assumed to extract to the first
                // one's size.
                var extractedFileSize = new FileInfo(Vk6FileDataManager.GetFileData(selectedFile[0]).ExtractedFile).Length;
                var fileNumberForLoad = selectedFile.Count(f => !Vk6FileDataManager.IsLoad(f));
                var size = fileNumberForLoad * extractedFileSize;
                if (size > 0)
                {
                    try
                    {
                        var tempFolderPath = Vk6FileDataManager.TempFolderPath;
                        DiskFreeSpaceChecker.Check(tempFolderPath, size);
                    }
                    catch (DiskFreeSpaceException fsx)
                    {
                        bgw.Failed(fsx);
                        return;
                    }
                }
            }

            // When the first file carries 3D data, every other file must have the same file type,
            // or the worker fails with the same-format message.
            if (isColor3D)
            {
                for (int i = 1; i < selectedFile.Count; i++)
                {
                    var wrkExt = Path.GetExtension(selectedFile[i]);
                    if (fileType != FileUtility.GetFileType(wrkExt))
                    {
                        bgw.Failed(MessageResource.TilingSameFileFormat);
                        return;
                    }
                }
            }
            // The first file counts as already probed. With 4 files, progress is reported as 25
            // here.
            bgw.ReportProgress((int)((1d / selectedFile.Count) * 100));

            // These flags start from the first file and are ANDed with each later file below. A
            // flag ends up true only if every file has that content.
            var filesExistColorImage = isTextureImage;
            var filesExistColorLightImage = isLightImageOnTexture;
            var filesExistLightImage = isLightImage;
            var filesExist3DData = isColor3D;

            // The loop starts at 1 because the first file was probed above; cancellation is
            // checked before each file.
            for (int i = 1; i < selectedFile.Count; i++)
            {
                if (bgw.Canceled)
                {
                    return;
                }

                CheckFile(
                    selectedFile[i],
                    out var wrkExist3DData,
                    out var wrkExistTextureImage,
                    out var wrkExistLightImage,
                    out var wrkExistLightImageOnTexture,
                    out var wrkOlsZoomMag);

                // Zoom values match only if both are NaN (no OLS zoom) or both are equal numbers.
                // The IsNaN comparison is needed because NaN != NaN would otherwise reject two
                // non-OLS files. For example, 2.0 against NaN fails, and NaN against NaN passes.
                if ((double.IsNaN(olsZoomMag) != double.IsNaN(wrkOlsZoomMag)) ||
                    (!double.IsNaN(olsZoomMag) && olsZoomMag != wrkOlsZoomMag))
                {
                    bgw.Failed(MessageResource.OlsZoomDifferent);
                    return;
                }
                else if (FileTypesExtend.IsVk(fileType))
                {
                    if ((isTextureImage != wrkExistTextureImage) ||
                        (isLightImage != wrkExistLightImage) ||
                        (isLightImageOnTexture != wrkExistLightImageOnTexture) ||
                        (isColor3D != wrkExist3DData))
                    {
                        bgw.Failed(MessageResource.TilingSameFileFormat);
                        return;
                    }
                }

                if (!wrkExist3DData)
                {
                    filesExist3DData = false;
                }
                if (!wrkExistTextureImage)
                {
                    filesExistColorImage = false;
                }
                if (!wrkExistLightImage)
                {
                    filesExistLightImage = false;
                }
                if (!wrkExistLightImageOnTexture)
                {
                    filesExistColorLightImage = false;
                }

                // Progress after file i: with 4 files, i = 1 gives 50 and i = 3 gives 100.
                bgw.ReportProgress((int)(((double)(i + 1) / selectedFile.Count) * 100));
            }

            if (bgw.Canceled)
            {
                return;
            }

            // A choice is needed only when every file has a color or color-light image and every
            // file has a light image. The dialog runs on the UI thread through bgw.Invoke. Its
            // results come back through captured locals that are read after Invoke returns.
            if ((filesExistColorImage || filesExistColorLightImage) && filesExistLightImage)
            {
                var path = selectedFile[0];
                var useColor = false;
                bool show = false;
                Exception showException = null;
                bgw.Invoke((MethodInvoker)(() =>
                {
                    TimeMeasurer.Start("TextureImageSelecting");
                    using (var f = new TextureImageSelectingForm())
                    {
                        try
                        {
                            // A failure reading the first file is stored, not thrown, and turned
                            // into a load-failure result once Invoke returns.
                            f.SetDataFile(path);
                        }
                        catch (Exception ex)
                        {
                            showException = ex;
                            return;
                        }

                        if (f.ShowDialog() == DialogResult.OK)
                        {
                            useColor = f.UseColorImage;
                            show = true;
                        }
                        else
                        {
                            // Closing the dialog without OK cancels the worker, and the canceled
                            // check below then returns without setting useColorImage.
                            bgw.Cancel();
                        }
                    }
                    TimeMeasurer.Stop("TextureImageSelecting");
                }));

                if (showException != null)
                {
                    bgw.Failed(MessageResource.LoadImageFileFailed);
                    return;
                }
            
                if (bgw.Canceled)
                {
                    return;
                }
                else
                {
                    useColorImage = useColor;
                }
            }
            else
            {
                // With no choice offered, the color image is used exactly when every file has one.
                // A color-light image alone does not count here.
                useColorImage = filesExistColorImage;
            }

            // Set only on this success path, so a failed or canceled run reports false.
            bExist3DData = filesExist3DData;

            bgw.Succeed();
        }

        /// <summary>
        /// Probes one file for its content without loading it. Every output defaults to false, and
        /// olsZoomMag stays NaN for all but OLS files. A Vk6 archive is probed through its
        /// extracted file, so GetFileData must already be able to supply it.
        /// </summary>
        private static void CheckFile(
            string strFilePath,
            out bool bExist3DData,
            out bool bExistColorImage,
            out bool bExistLightImage,
            out bool bExistColorLightImage,
            out double olsZoomMag)
        {
            bExist3DData = false;
            bExistColorImage = false;
            bExistLightImage = false;
            bExistColorLightImage = false;
            olsZoomMag = double.NaN;

            var fileType = FileUtility.GetFileType(Path.GetExtension(strFilePath));

            if (Vk6FileData.IsVk6File(fileType))
            {
                CheckFile(Vk6FileDataManager.GetFileData(strFilePath).ExtractedFile,
                    out bExist3DData,
                    out bExistColorImage,
                    out bExistLightImage,
                    out bExistColorLightImage,
                    out olsZoomMag);
                return;
            }

            // Unlisted types fall to default and are treated as a color image only, with no 3D or
            // light data.
            switch (fileType)
            {
                case FileTypes.Tdv:
                case FileTypes.Tdr:
                case FileTypes.Zrp:
                case FileTypes.Zon:
                    bExist3DData = true;
                    bExistColorImage = true;
                    break;
                case FileTypes.Vk1:
                    bExist3DData = true;
                    bExistColorImage = true;
                    bExistLightImage = true;
                    break;
                // Vk3/Vk4 always report 3D data. Which images exist is asked of a provider opened
                // in 3D mode, since is2DImage is false.
                case FileTypes.Vk3:
                case FileTypes.Vk4:
                    bExist3DData = true;
                    const bool is2DImage = false;
                    var wrkImageProvider = new Vk3ImageProvider(strFilePath, is2DImage);
                    bExistColorImage = wrkImageProvider.CanProvideColorImage;
                    bExistLightImage = wrkImageProvider.CanProvideLightImage;
                    bExistColorLightImage = wrkImageProvider.CanProvideColorLightImage;
                    break;
                case FileTypes.Frn:
                    using (var frnFileImport = new FrnFileImport(strFilePath))
                    {
                        frnFileImport.LoadInfo();
                        // Only standard calibration with the JaldanixVeryFloat16 pixel format counts as
                        // height data; any other Frn file reports nothing.
                        if (frnFileImport.GCalibration.Type == JaldanixEquationTypes.JaldanixStandard &&
                            frnFileImport.ImageFormat == JaldanixPixelFormat.JaldanixVeryFloat16)
                        {
                            bExist3DData = true;
                        }
                    }
                    break;
                // The zoom is read from the OLS 3D info first. If a 2D color image is present, the
                // file is treated as a plain color image with no 3D data; otherwise it is 3D with
                // a light image and an optional color image.
                case FileTypes.Ols:
                    using (var fileData = new OlsFileData())
                    {
                        fileData.Load3DDataInfo(strFilePath);
                        olsZoomMag = fileData.Zoom;
                    }
                    if (ImageFileLoader.IsOLS2DColorExists(strFilePath))
                    {
                        bExist3DData = false;
                        bExistColorImage = true;
                        bExistLightImage = false;
                    }
                    else
                    {
                        bExist3DData = true;
                        bExistColorImage = ImageFileLoader.IsOlsColorImageExists(strFilePath);
                        bExistLightImage = true;
                    }
                    break;
                // LEXT files always report 3D data and a light image; only the color image is
                // looked up.
                case FileTypes.Lext:
                    bExist3DData = true;
                    bExistColorImage = ImageFileLoader.IsLextColorImageExists(strFilePath);
                    bExistLightImage = true;
                    break;
                default:
                    bExistColorImage = true;
                    break;
            }
        }

        /// <summary>
        /// Returns true only when the worker succeeded. A DiskFreeSpaceException is shown with its
        /// own message, and any other failure shows bgw.ErrorMessage. On success the image tray is
        /// filled and the view state is reset; on failure nothing in the form changes.
        /// </summary>
        private bool LoadFiles(List<string> selectedFile, string strBaseExtension, bool bExist3DData, bool useColorImage)
        {
            List<ImageFileData> imageFiles = null;
            bool succeeded = false;
            using (var bgw = new BackgroundWorkerET())
            {
                bgw.ProgressDialogMessageText = "Loading files.";
                bgw.DoWork((args) =>
                {
                    AsyncLoadFiles(bgw, selectedFile, strBaseExtension, bExist3DData, useColorImage, Rectangle.Empty, null,out imageFiles);
                },null,false);

                if (bgw.Result == BackgroundWorkerResults.Failuer)
                {
                    if (bgw.Error is DiskFreeSpaceException)
                    {
                        ETMessageBox.Show(bgw.Error.Message, MessageResource.Error, 
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        ETMessageBox.Show(bgw.ErrorMessage, MessageResource.Error, 
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return false;
                }
                else if (bgw.Result == BackgroundWorkerResults.Succeed && imageFiles.Count > 0)
                {
                    var path = imageFiles[0].TextureFilePath;
                    int width = 0;
                    int height = 0;
                    JaldanixPixelFormat format = (JaldanixPixelFormat)(-1);
                    ETColorPalette palette = null;

                    JaldanixImagePersister persister = new JaldanixImagePersister();
                    try
                    {
                        using (IJaldanixImage wrkBitmap = persister.LoadbyExt(path))
                        {
                            width = wrkBitmap.Width;
                            height = wrkBitmap.Height;
                            format = wrkBitmap.PixelFormat;
                            JaldanixImageData wrkBitmapData = (JaldanixImageData)wrkBitmap;
                            // Each palette entry copies only Blue, Red and Green into the Win32API
                            // RGBQUAD; any other field of the target keeps its default.
                            if (wrkBitmapData.Palette != null)
                            {
                                Win32API.GDI32.RGBQUAD[] colorArray = new Win32API.GDI32.RGBQUAD[wrkBitmapData.Palette.Count];
                                for (int i = 0; i < colorArray.Length; i++)
                                {
                                    MiraTo.Win32.Gdi32.RGBQUAD wrkRgbQuad = wrkBitmapData.Palette.GetColor(i);
                                    colorArray[i].Blue = wrkRgbQuad.Blue;
                                    colorArray[i].Red = wrkRgbQuad.Red;
                                    colorArray[i].Green = wrkRgbQuad.Green;
                                }
                                palette = new ETColorPalette(colorArray);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        TraceLog.WriteExceptionInfo(ex);
                        bgw.Failed(ex);
                        ETMessageBox.Show(MessageResource.LoadImageFileFailed, MessageResource.Error,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    // The smallest resize scale over all textures is used so that one scale fits
                    // every file. For example, scales of 0.5 and 0.25 give 0.25.
                    var minZoom = double.MaxValue;
                    foreach (var v in imageFiles)
                    {
                        var z = CalculateResizeScale(v.TextureImageSize.Width, v.TextureImageSize.Height);
                        if (z < minZoom)
                        {
                            minZoom = z;
                        }
                    }

                    SetImageSize(width, height, format, minZoom, palette);
                }

                // Read inside the using block because the worker's Result is not used after
                // disposal.
                succeeded = bgw.Result == BackgroundWorkerResults.Succeed;
            }

            if (succeeded)
            {
                imageTray.AddFileList(imageFiles.ToArray());
                _saveImageNum = 0;

                // The matching pair is cleared both before and after SelectImage(0). It ends up
                // empty with its overlay hidden once the first image is selected.
                matchingPare.RecentImage = null;
                matchingPare.PreviousImage = null;

                imageTray.SelectImage(0);

                matchingPare.RecentImage = null;
                matchingPare.PreviousImage = null;
                matchingPare.VisibleOverlay = false;

                // Clearing the project info leaves the newly loaded files unattached to any saved
                // project.
                _projectInfomation = null;

                multiImageStandard.VisibleRoi = true;
                multiImageThumbnail.VisibleRoi = true;
            }

            return succeeded;
        }

        /// <summary>
        /// The output name is the source's base name in _strFileMapFolderPath, so sources with the
        /// same base name map to the same output file. A TIFF source stays .tif unless it is 8-bit
        /// indexed, which goes to .bmp. Other sources go to .tif for VeryFloat16 or CmykLight data
        /// and to .bmp for everything else. Returns the written path.
        /// </summary>
        private string SaveTextureImageToFileMapFolder(string srcFileName, IntPtr pImageData, Rectangle clippingRect)
        {
            var outputFilePure = Path.GetFileNameWithoutExtension(srcFileName);
            var fileType = FileUtility.GetFileType(Path.GetExtension(srcFileName));
            JaldanixPixelFormat pixelformat = MiraTo.Imaging.Utility.MarshalPtrToImageData(pImageData).PixelFormat;
            FileTypes outputType = FileTypes.Undefine;

            string outputFile;
            if (fileType == FileTypes.Tiff)
            {
                if (pixelformat == JaldanixPixelFormat.JaldanixIndexed8)
                {
                    outputType = FileTypes.Bitmap;
                    outputFile = Path.Combine(_strFileMapFolderPath, outputFilePure + ".bmp");
                }
                else
                {
                    outputType = FileTypes.Tiff;
                    outputFile = Path.Combine(_strFileMapFolderPath, outputFilePure + ".tif");
                }
            }
            else if (pixelformat == JaldanixPixelFormat.JaldanixVeryFloat16 || pixelformat == JaldanixPixelFormat.JaldanixCmykLight)
            {
                outputType = FileTypes.Tiff;
                outputFile = Path.Combine(_strFileMapFolderPath, outputFilePure + ".tif");
            }
            else
            {
                outputType = FileTypes.Bitmap;
                outputFile = Path.Combine(_strFileMapFolderPath, outputFilePure + ".bmp");
            }

            // An empty rectangle means no clipping, so the caller's image data is saved directly
            // and stays owned by the caller.
            if (clippingRect.IsEmpty)
            {
                if (outputType == FileTypes.Tiff)
                {
                    JaldanixCommon.JaldanixSaveImageDataToTiff(pImageData, outputFile);
                }
                else
                {
                    JaldanixCommon.JaldanixSaveImageDataToBmp(pImageData, outputFile);
                }
            }
            else
            {
                // Clipping allocates a new image buffer. It is freed in finally even if the save
                // throws, while pImageData itself is never freed here.
                IntPtr wrkipClippingData = TilingUtility.ClipImageData(pImageData, clippingRect);
                try
                {
                    if (outputType == FileTypes.Tiff)
                    {
                        JaldanixCommon.JaldanixSaveImageDataToTiff(wrkipClippingData, outputFile);
                    }
                    else
                    {
                        JaldanixCommon.JaldanixSaveImageDataToBmp(wrkipClippingData, outputFile);
                    }
                }
                finally
                {
                    JaldanixCommon.JaldanixFreeImageData(wrkipClippingData);
                }
            }

            return outputFile;
        }

        /// <summary>
        /// Bitmap overload: the output is always .bmp, whatever the source format.
        /// </summary>
        private string SaveTextureImageToFileMapFolder(string srcFileName, Bitmap bmp, Rectangle clippingRect)
        {
            var outputFilePure = Path.GetFileNameWithoutExtension(srcFileName);
            string outputFile = Path.Combine(_strFileMapFolderPath, outputFilePure + ".bmp");
            if (clippingRect.IsEmpty)
            {
                bmp.Save(outputFile, ImageFormat.Bmp);
            }
            else
            {
                // The clip keeps the source's pixel format and palette and is copied 1:1 into a
                // new bitmap of the clip size.
                using (var wrkbtmp = bmp.Clone(clippingRect, bmp.PixelFormat))
                {
                    wrkbtmp.Save(outputFile, ImageFormat.Bmp);
                }
            }

            return outputFile;
        }

        /// <summary>
        /// Height data is always written as .vim under the source's base name. Clipping follows the
        /// same allocate, save and free-in-finally steps as the texture overload.
        /// </summary>
        private string SaveHeightDataToFileMapFolder(string srcFileName, IntPtr pHeightImageData, Rectangle clippingRect)
        {
            var outputFilePure = Path.GetFileNameWithoutExtension(srcFileName);
            string outputFile = Path.Combine(_strFileMapFolderPath, outputFilePure + ".vim");
            if (clippingRect.IsEmpty)
            {
                JaldanixCommon.JaldanixSaveImageDataToVim(pHeightImageData, outputFile);
            }
            else
            {
                IntPtr ipClippedImageData = TilingUtility.ClipImageData(pHeightImageData, clippingRect);
                try
                {
                    JaldanixCommon.JaldanixSaveImageDataToVim(ipClippedImageData, outputFile);
                }
                finally
                {
                    JaldanixCommon.JaldanixFreeImageData(ipClippedImageData);
                }
            }

            return outputFile;
        }

        /// <summary>
        /// Estimates the space needed per file and multiplies it by fileCount. The sum covers the
        /// full-size image, a full-color copy when the format is Indexed8, and the image at the
        /// CalculateResizeScale size. With 3D data it adds one more full-size image and the height
        /// data file. The total is then checked against _strFileMapFolderPath.
        /// </summary>
        private void CheckDiskFreeSpaceForLoadFiles(bool bExist3DData, JaldanixPixelFormat format, int imageWidth, int imageHeight, int fileCount)
        {
            long siz = 0;
            siz += FileSize.GetD2ImageSize(format, imageWidth, imageHeight) * fileCount;
            if (format == JaldanixPixelFormat.JaldanixIndexed8)
            {
                siz += FileSize.GetD2ImageSize(JaldanixPixelFormat.JaldanixFullColor, imageWidth, imageHeight) * fileCount;
            }

            // The same scale and resized size as the display scaling are used, so the estimate
            // covers the reduced copy written for each file.
            var scale = CalculateResizeScale(imageWidth, imageHeight);
            var resizeDibSize = CalculateResizeDibSize(new Size(imageWidth, imageHeight), scale);
            siz += FileSize.GetD2ImageSize(format, resizeDibSize.Width, resizeDibSize.Height) * fileCount;

            if (bExist3DData)
            {
                siz += FileSize.GetD2ImageSize(format, imageWidth, imageHeight) * fileCount;
                siz += FileSize.GetHeightDataFileSize(imageWidth, imageHeight) * fileCount;
            }

            DiskFreeSpaceChecker.Check(_strFileMapFolderPath, siz);
        }
        #endregion
    }
}
