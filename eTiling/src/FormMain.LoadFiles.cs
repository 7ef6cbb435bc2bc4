/*
 * Loads a batch of selected image files on a background worker and builds the ImageFileData list
 * the caller tiles, copying each file's texture and height data into the file-map folder. The work
 * is split by base extension. The 3D formats (.ols, .lext, .tdr, .tdv, .vk1, .vk3/.vk4/VK6,
 * .zrp/.zon) run only when the caller reports 3D data; after them come .frn, then multi-page and
 * single-page TIFF, then a generic loop for whatever still has no list. Every branch checks free
 * disk space once, reports progress, and lets a per-file callback stop the load. The 3D and .frn
 * branches also write HeightMapImageInfo records to HeightMapImageInfoList.xml. The form fields
 * fileCalibration, fileCalibrationUnit, _bExist3DData and additionalProviders are overwritten as
 * files load, dialogs and calibration updates go through bgw.Invoke, and only a run that reaches
 * the end calls bgw.Succeed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

using eTiling.Core.FileImport;
using eTiling.Core.ImageProvider;
using eTiling.FileIO;
using eTiling.Imaging;
using eTiling.Logging;
using eTiling.Microscope;
using MiraTo;
using MiraTo.Imaging;
using MiraTo.Imaging.Persister;

namespace eTiling
{
    public partial class FormMain : Form, IMicroscopeCalibrationManager
    {
        /// <summary>
        /// Needs at least one entry in selectedFile, because the first file is read before any
        /// loop. An empty clippingRect means whole images; otherwise its size becomes the displayed
        /// size and its position picks the region to copy. Early returns on cancellation, a
        /// disk-space failure or a false callback leave imageFiles null, write no XML and skip
        /// bgw.Succeed. oneFileLoadCallback may be null. When it is given, it receives each
        /// ImageFileData together with its height info, which is null for files without height
        /// data.
        /// </summary>
        private void AsyncLoadFiles(BackgroundWorkerET bgw, List<string> selectedFile, string strBaseExtension, bool bExist3DData, bool useColorImage, Rectangle clippingRect, OneFileLoadCallback oneFileLoadCallback, out List<ImageFileData> imageFiles)
        {
            // Null means "no branch produced a list". The generic loop near the end relies on that
            // to load any format not handled above, including 3D extensions when bExist3DData is
            // false.
            imageFiles = null;
            // Only the first file's extension is looked at. The rest of the method also branches
            // on strBaseExtension, not on each file's own extension.
            this.fileType = FileUtility.GetFileType(Path.GetExtension(selectedFile[0]));
            // The caller's flag is stored before branching. The VK3 branch can clear it and the
            // .frn branch can set it, and the final calibration registration and the VK3/.frn XML
            // saves read the stored value.
            this._bExist3DData = bExist3DData;

            // In product builds a calibration embedded in a raster image of the first file is
            // applied before loading. Other extensions and non-product builds skip this step.
            if (ApplicationProductLevel.IsProduct)
            {
                if (strBaseExtension == ".bmp" || strBaseExtension == ".jpg" || strBaseExtension == ".jpeg" || strBaseExtension == ".tif" || strBaseExtension == ".tiff")
                {
                    // Only selectedFile[0] is inspected. The whole batch takes that one file's
                    // calibration, if it carries one.
                    CalibrationText calibrationText = CalibrationText.FromImage(selectedFile[0]);
                    if (calibrationText.Enabled)
                    {
                        this.fileCalibrationName = calibrationText.Name;
                        this.fileCalibration = calibrationText.Calibration;
                        this.fileCalibrationUnit = calibrationText.CalibrationUnit;

                        // SelectCalibrationValueAddNew runs inside bgw.Invoke, the route this
                        // method uses for every dialog and calibration change made from the
                        // worker.
                        bgw.Invoke(new MethodInvoker(delegate()
                        {
                            var item = new eTiling.Calibration.CalibrationItem(this.fileCalibrationName, this.fileCalibration, this.fileCalibration, this.fileCalibrationUnit);
                            this.SelectCalibrationValueAddNew(item);
                            // The name is read back from the item after it has been added, so
                            // fileCalibrationName matches whatever name the item ends up holding.
                            this.fileCalibrationName = item.CalibrationName;
                        }));
                    }
                }
            }

            //Process for the 2.5D display.
            if (bExist3DData)
            {
                // Every 3D branch fills these two shared collections. al is an ArrayList because
                // the XmlSerializer below is built for ArrayList, with HeightMapImageInfo
                // registered as the extra element type.
                List<ImageFileData> imageFileList = new List<ImageFileData>();
                // Holds one HeightMapImageInfo per loaded file. The collection is cleared after it
                // is saved.
                ArrayList al = new ArrayList();

                if (strBaseExtension == ".ols")
                {
                    // Each .ols file is opened, its texture and height saved into the folder, and
                    // a matching provider registered, one file at a time.
                    for (int i = 0; i < selectedFile.Count; i++)
                    {
                        // Cancellation is checked only between files. A cancel here returns before
                        // imageFiles is assigned or the XML is written.
                        if (bgw.Canceled) return;

                        string strFileName = selectedFile[i];
                        int imageWidth, imageHeight, imageFileWidth, imageFileHeight;
                        int textureMin, textureMax, heightMin, heightMax;
                        double realLowPos, xCal, yCal, zCal;
                        StringBuilder strBldrXCalUnit = new StringBuilder(255);
                        StringBuilder strBldrYCalUnit = new StringBuilder(255);
                        StringBuilder strBldrZCalUnit = new StringBuilder(255);
                        StringBuilder strBldrColorName = new StringBuilder(255);
                        string strTexturePath, strHeightPath;
                        ImageFileData imageFileData;
                        HeightMapImageInfo heightMapImageInfo;
                        OlsImageProvider provider;

                        // The OlsFileData object is disposed at the end of this block. Its texture
                        // and height image pointers are therefore used only inside it, which is
                        // why both saves happen before the block closes.
                        using (var obj = new OlsFileData())
                        {
                            // The file is loaded with Gray16 requested. The disk check below uses
                            // the texture format the object reports, not this requested one.
                            obj.Load(strFileName, JaldanixPixelFormat.Gray16);

                            imageFileWidth = obj.ImageWidth;
                            imageFileHeight = obj.ImageHeight;

                            // With a clip of 200x150 on a 1280x960 file, imageWidth/imageHeight
                            // become 200/150 while imageFileWidth/imageFileHeight stay 1280/960.
                            // Both pairs are passed into ImageFileData below.
                            if (clippingRect.IsEmpty == true)
                            {
                                imageWidth = obj.ImageWidth;
                                imageHeight = obj.ImageHeight;
                            }
                            else
                            {
                                imageWidth = clippingRect.Width;
                                imageHeight = clippingRect.Height;
                            }

                            // The first file's format and clipped size stand for the whole batch:
                            // the check is given selectedFile.Count as the number of files. A
                            // DiskFreeSpaceException is turned into bgw.Failed and a return, so
                            // nothing else is loaded.
                            if (i == 0)
                            {
                                try
                                {
                                    this.CheckDiskFreeSpaceForLoadFiles(true, obj.TextureImagePixelFormat, imageWidth, imageHeight, selectedFile.Count);
                                }
                                catch (DiskFreeSpaceException ex)
                                {
                                    bgw.Failed(ex);
                                    return;
                                }
                            }

                            heightMin = obj.HeightMin;
                            heightMax = obj.HeightMax;
                            textureMin = obj.TextureMin;
                            textureMax = obj.TextureMax;
                            realLowPos = obj.RealLowPos;
                            xCal = obj.XCalib;
                            yCal = obj.YCalib;
                            zCal = obj.ZCalib;
                            strBldrXCalUnit.Append(obj.XCalibUnit);
                            strBldrYCalUnit.Append(obj.YCalibUnit);
                            strBldrZCalUnit.Append(obj.ZCalibUnit);
                            strBldrColorName.Append(obj.ColorImageFileName);

                            // colorImage is set only when a separate colour file is used.
                            // textureImage then points into its data, so it has to stay alive
                            // until the save below completes.
                            JaldanixImageData colorImage = null;
                            System.IntPtr textureImage = System.IntPtr.Zero;

                            try
                            {
                                string colorFilePath = TilingUtility.GetOlsColorFilePath(strFileName, strBldrColorName.ToString());
                                // The colour file is used only when it is requested and present on
                                // disk; otherwise the OLS file's own texture is used. The colour
                                // path comes from the colour image name stored in the OLS file.
                                if (useColorImage && TilingUtility.FileExists(colorFilePath))
                                {
                                    colorImage = (JaldanixImageData)new JaldanixImagePersister().LoadbyExt(colorFilePath);
                                    textureImage = colorImage.ImageDataPointer;
                                }
                                else
                                {
                                    textureImage = obj.TextureImage;
                                }

                                // The texture is written to the file-map folder, cut to
                                // clippingRect when one is given. The returned path goes into
                                // ImageFileData and, as a bare file name, into the height map
                                // info.
                                strTexturePath = this.SaveTextureImageToFileMapFolder(strFileName, textureImage, clippingRect);
                            }
                            finally
                            {
                                // The finally disposes the colour image only after the save has
                                // finished, or after the save has thrown, because textureImage
                                // borrows its pixel pointer.
                                if (colorImage != null)
                                    colorImage.Dispose();
                            }

                            // The height data is saved while obj is still open, since HeightImage
                            // belongs to it.
                            strHeightPath = this.SaveHeightDataToFileMapFolder(strFileName, obj.HeightImage, clippingRect);
                        }

                        // Two sizes are recorded: the full file size, and the clipped size that is
                        // actually displayed.
                        imageFileData = new ImageFileData(strFileName, new Size(imageFileWidth, imageFileHeight), strTexturePath, new Size(imageWidth, imageHeight));
                        // The clipping rectangle travels with each file in Tag, so later loading
                        // of that file can reapply the same region.
                        imageFileData.Tag = new FileModeImageLoadingInfo(clippingRect);
                        imageFileList.Add(imageFileData);

                        // Only file names are stored, without folders. The XML sits in the same
                        // file-map folder as the saved images, so the names are resolved relative
                        // to it. The min/max and calibration values are those read from the OLS
                        // file.
                        heightMapImageInfo = new HeightMapImageInfo(Path.GetFileName(strHeightPath), Path.GetFileName(strTexturePath), imageWidth, imageHeight,
                            heightMin, heightMax, textureMin, textureMax, realLowPos, xCal, yCal, zCal, strBldrXCalUnit.ToString(), strBldrYCalUnit.ToString(), strBldrZCalUnit.ToString());

                        al.Add(heightMapImageInfo);

                        //for print size
                        this.fileCalibration = xCal;
                        // These fields are overwritten for every file, so after the loop they hold
                        // the last file's X calibration.
                        this.fileCalibrationUnit = strBldrXCalUnit.ToString();

                        //for color overlap
                        provider = new OlsImageProvider(strFileName, clippingRect);
                        // Providers are keyed by source path. Assigning through the indexer
                        // replaces an earlier provider for a duplicate path instead of throwing.
                        this.additionalProviders[strFileName] = provider;

                        if (oneFileLoadCallback != null)
                        {
                            // A false return stops the whole load at once. imageFiles stays null,
                            // no XML is written and bgw.Succeed is not reached.
                            if (oneFileLoadCallback(imageFileData, heightMapImageInfo) == false)
                            {
                                return;
                            }
                        }
                        // Integer division gives, for 3 files, 33, 66 and 100, so the last file
                        // always reports 100.
                        bgw.ReportProgress((i + 1) * 100 / selectedFile.Count);
                    }
                    imageFiles = imageFileList;

                    // FileMode.Create overwrites an XML file left over from an earlier load. The
                    // list is serialized only after every file has succeeded.
                    var fs = new FileStream(this._strFileMapFolderPath + "\\HeightMapImageInfoList.xml", FileMode.Create);
                    var ser = new XmlSerializer(typeof(ArrayList), new Type[] { typeof(HeightMapImageInfo) });
                    ser.Serialize(fs, al);
                    fs.Close();

                    // The list is cleared only after it has been written out.
                    al.Clear();
                }
                else if (strBaseExtension == ".lext")
                {
                    for (int i = 0; i < selectedFile.Count; i++)
                    {
                        if (bgw.Canceled) return;

                        string strFileName = selectedFile[i];
                        string strTexturePath, strHeightPath;
                        ImageFileData imageFileData = null;
                        HeightMapImageInfo heightMapImageInfo;
                        LextImageProvider provider;

                        IntPtr textureData = IntPtr.Zero;
                        try
                        {
                            // useColorImage selects the LEXT texture image; otherwise the light
                            // image is used. Either way the result is a native buffer that the
                            // finally below frees.
                            if (useColorImage)
                                textureData = ImageFileLoader.LoadTextureImage(strFileName);
                            else
                                textureData = ImageFileLoader.LoadLextLightImage(strFileName);

                            if (i == 0)
                            {
                                // The buffer is marshaled only to read its size for the one-time
                                // disk check. That check is given Gray16 whatever format the
                                // texture actually has.
                                ImageData imageData = Utility.MarshalPtrToImageData(textureData);
                                try
                                {
                                    int imageWidth = clippingRect.IsEmpty ? (int)imageData.Width : clippingRect.Width;
                                    int imageHeight = clippingRect.IsEmpty ? (int)imageData.Height : clippingRect.Height;
                                    this.CheckDiskFreeSpaceForLoadFiles(true, JaldanixPixelFormat.Gray16, imageWidth, imageHeight, selectedFile.Count);
                                }
                                catch (DiskFreeSpaceException ex)
                                {
                                    bgw.Failed(ex);
                                    return;
                                }
                            }

                            // The native texture is converted to a Bitmap that lives only for this
                            // block. The ImageFileData is built inside the block because it needs
                            // the bitmap's size.
                            using (var texture = TilingUtility.ImageDataToBitmap(textureData))
                            {
                                strTexturePath = this.SaveTextureImageToFileMapFolder(strFileName, texture, clippingRect);

                                // The full size comes from the decoded texture here, not from file
                                // metadata. The displayed size is the clip size when there is one.
                                Size imageFileSize = clippingRect.IsEmpty ? texture.Size : clippingRect.Size;
                                imageFileData = new ImageFileData(strFileName, new Size(texture.Width, texture.Height), strTexturePath, imageFileSize);
                                imageFileData.Tag = new FileModeImageLoadingInfo(clippingRect);
                                imageFileList.Add(imageFileData);
                            }
                        }
                        finally
                        {
                            // The texture buffer is released before the height data is loaded, so
                            // only one native image from this file is held at a time.
                            if (textureData != IntPtr.Zero)
                                JaldanixCommon.JaldanixFreeImageData(textureData);
                        }

                        IntPtr heightData = IntPtr.Zero;
                        try
                        {
                            // The height image is loaded from the same file and saved with the
                            // same clip, so the texture and height files cover the same region.
                            heightData = ImageFileLoader.LoadHeightImage(strFileName);
                            strHeightPath = this.SaveHeightDataToFileMapFolder(strFileName, heightData, clippingRect);
                        }
                        finally
                        {
                            if (heightData != IntPtr.Zero)
                                JaldanixCommon.JaldanixFreeImageData(heightData);
                        }

                        // Unlike the .ols branch, the height map info is assembled by
                        // ImageFileLoader from the file and the two saved paths.
                        heightMapImageInfo = ImageFileLoader.GetHeightMapImageInfo(strFileName, strHeightPath, strTexturePath);
                        al.Add(heightMapImageInfo);

                        provider = new LextImageProvider(strFileName, clippingRect);
                        this.additionalProviders[strFileName] = provider;

                        // The using disposes the object returned by SourceLext as soon as the
                        // calibration has been read from it.
                        using (var lext = provider.SourceLext)
                        {
                            this.fileCalibration = lext.XCalibration;
                            this.fileCalibrationUnit = lext.CalibrationUnit;
                        }

                        if (oneFileLoadCallback != null)
                        {
                            if (oneFileLoadCallback(imageFileData, heightMapImageInfo) == false)
                            {
                                return;
                            }
                        }

                        bgw.ReportProgress((i + 1) * 100 / selectedFile.Count);
                    }
                    imageFiles = imageFileList;

                    string path = string.Format(@"{0}\HeightMapImageInfoList.xml", this._strFileMapFolderPath);
                    // The .lext list is written through the SaveHeigtMap helper rather than an
                    // inline XmlSerializer, to the same file name as the other branches.
                    this.SaveHeigtMap(al, path);
                    al.Clear();
                }
                else if (strBaseExtension == ".tdr")
                {
                    int imageWidth, imageHeight, imageFileWidth, imageFileHeight;
                    StringBuilder strBldrSizeUnit = new StringBuilder(255),
                        strBldrXCalUnit = new StringBuilder(255),
                        strBldrYCalUnit = new StringBuilder(255),
                        strBldrZCalUnit = new StringBuilder(255);
                    double xCal = 1, yCal = 1, zCal = 1;
                    // The running extremes start at opposite ends of the double range, so the
                    // first file's values always replace them.
                    double realLowPos = double.MaxValue;
                    double realHighPos = double.MinValue;
                    double rtrVal, highPos;
                    int iGp = 0;

                    // clippingRect에 따른 imageWidth, imageHeight 계산
                    Jaldanix3DDataFileInOut.Get3DDataSize(selectedFile[0], out imageFileWidth, out imageFileHeight, strBldrSizeUnit);
                    if (clippingRect.IsEmpty == true)
                    {
                        imageWidth = imageFileWidth;
                        imageHeight = imageFileHeight;
                    }
                    else
                    {
                        imageWidth = clippingRect.Width;
                        imageHeight = clippingRect.Height;
                    }

                    try
                    {
                        // Here the disk check runs once before any buffer is allocated, rather
                        // than inside the loop.
                        this.CheckDiskFreeSpaceForLoadFiles(true, JaldanixPixelFormat.Gray16, imageWidth, imageHeight, selectedFile.Count);
                    }
                    catch (DiskFreeSpaceException ex)
                    {
                        bgw.Failed(ex);
                        return;
                    }

                    // These Gray16 texture and Gray32 height buffers are freed in the finally
                    // below, including after an early return from inside the loop.
                    IntPtr ptrTextureImage = JaldanixCommon.JaldanixAllocImageData(imageFileWidth, imageFileHeight, JaldanixPixelFormat.Gray16);
                    IntPtr ptrHeightImage = JaldanixCommon.JaldanixAllocImageData(imageFileWidth, imageFileHeight, JaldanixPixelFormat.Gray32);

                    ImageData heightImageData = Utility.MarshalPtrToImageData(ptrHeightImage);

                    try
                    {
                        for (int i = 0; i < selectedFile.Count; i++)
                        {
                            if (bgw.Canceled) return;

                            string strFileName = selectedFile[i];

                            // Each call overwrites both shared buffers and all calibration
                            // outputs, so everything read from them has to be saved before the
                            // next iteration.
                            Jaldanix3DDataFileInOut.Read3DDataMinMax(strFileName, ptrTextureImage, ptrHeightImage, strBldrXCalUnit, strBldrYCalUnit,
                                strBldrZCalUnit, out xCal, out yCal, out zCal, out rtrVal, out highPos, out iGp);
                            // Across files with low positions 3.2, 1.5 and 2.0, realLowPos ends at
                            // 1.5. realHighPos takes the largest highPos in the same way.
                            if (rtrVal < realLowPos)
                                realLowPos = rtrVal;
                            if (realHighPos < highPos)
                                realHighPos = highPos;

                            string strTexturePath = this.SaveTextureImageToFileMapFolder(strFileName, ptrTextureImage, clippingRect);
                            string strHeightPath = this.SaveHeightDataToFileMapFolder(strFileName, ptrHeightImage, clippingRect);

                            var imageFileData = new ImageFileData(strFileName, new Size(imageFileWidth, imageFileHeight), strTexturePath, new Size(imageWidth, imageHeight));
                            imageFileData.Tag = new FileModeImageLoadingInfo(clippingRect);
                            imageFileList.Add(imageFileData);

                            // Each record gets that file's own rtrVal, not the running minimum.
                            // The height and texture ranges are fixed values rather than values
                            // read from the file.
                            HeightMapImageInfo hii = new HeightMapImageInfo(Path.GetFileName(strHeightPath), Path.GetFileName(strTexturePath),
                                imageWidth, imageHeight, 0, 65535, 0, 255, rtrVal, xCal, yCal, zCal,
                                strBldrXCalUnit.ToString(), strBldrYCalUnit.ToString(), strBldrZCalUnit.ToString());

                            al.Add(hii);

                            // As in the other branches, the last file's X calibration and unit
                            // remain in the fields after the loop.
                            this.fileCalibration = xCal;
                            this.fileCalibrationUnit = strBldrXCalUnit.ToString();

                            if (oneFileLoadCallback != null)
                            {
                                if (oneFileLoadCallback(imageFileData, hii) == false)
                                {
                                    return;
                                }
                            }

                            bgw.ReportProgress((i + 1) * 100 / selectedFile.Count);
                        }
                        imageFiles = imageFileList;
                    }
                    finally
                    {
                        JaldanixCommon.JaldanixFreeImageData(ptrHeightImage);
                        JaldanixCommon.JaldanixFreeImageData(ptrTextureImage);
                    }

                    // 높이맵 저장
                    FileStream fs = new FileStream(this._strFileMapFolderPath + "\\HeightMapImageInfoList.xml", FileMode.Create);
                    XmlSerializer ser = new XmlSerializer(typeof(ArrayList), new Type[] { typeof(HeightMapImageInfo) });
                    ser.Serialize(fs, al);
                    fs.Close();

                    al.Clear();
                }
                else if (strBaseExtension == ".tdv")
                {
                    for (int i = 0; i < selectedFile.Count; i++)
                    {
                        if (bgw.Canceled) return;

                        string strFileName = selectedFile[i];

                        int imageWidth, imageHeight, texturePixelFormat, heightPixelFormat;
                        double zLow, xCalibration, yCalibration, zCalibration, normalizeLow, normalizeHigh;
                        int textureMin, textureMax, heightMin, heightMax;
                        StringBuilder strBldrCalibrationUnit = new StringBuilder(255),
                            strBldrYCalibrationUnit = new StringBuilder(255),
                            strBldrZCalibrationUnit = new StringBuilder(255);
                        {
                            int imageFileWidth, imageFileHeight;

                            // This call reads only the header values: size, both pixel formats,
                            // calibrations, the normalize range and the unit strings. The buffers
                            // below are sized from it.
                            JaldanixCommon.JaldanixGet3DDataInfoTDV(strFileName, out imageFileWidth, out imageFileHeight, out texturePixelFormat, out heightPixelFormat,
                                out zLow, out xCalibration, out yCalibration, out zCalibration, out normalizeLow, out normalizeHigh,
                                strBldrCalibrationUnit, strBldrYCalibrationUnit, strBldrZCalibrationUnit);
                            
                            if (clippingRect.IsEmpty == true)
                            {
                                imageWidth = imageFileWidth;
                                imageHeight = imageFileHeight;
                            }
                            else
                            {
                                imageWidth = clippingRect.Width;
                                imageHeight = clippingRect.Height;
                            }

                            // The texture format code is checked before it is cast to
                            // JaldanixPixelFormat. An unknown value fails the worker with a
                            // message and stops the load.
                            if (!Enum.IsDefined(typeof(JaldanixPixelFormat), texturePixelFormat))
                            {
                                bgw.Failed("Pixel Format is invalid.");
                                return;
                            }

                            if (i == 0)
                            {
                                try
                                {
                                    this.CheckDiskFreeSpaceForLoadFiles(true, JaldanixPixelFormat.Gray16, imageWidth, imageHeight, selectedFile.Count);
                                }
                                catch (DiskFreeSpaceException ex)
                                {
                                    bgw.Failed(ex);
                                    return;
                                }
                            }

                            // Both buffers are allocated per file at the full file size, in the
                            // formats the header reports. They are freed at the end of the
                            // iteration once both saves are done.
                            IntPtr textureImage = JaldanixCommon.JaldanixAllocImageData(imageFileWidth, imageFileHeight, (JaldanixPixelFormat)texturePixelFormat);
                            IntPtr heightImage = JaldanixCommon.JaldanixAllocImageData(imageFileWidth, imageFileHeight, (JaldanixPixelFormat)heightPixelFormat);

                            JaldanixCommon.JaldanixLoad3DDataTDV(strFileName, textureImage, heightImage, out textureMin, out textureMax,
                                out heightMin, out heightMax);

                            ImageData tex = Utility.MarshalPtrToImageData(textureImage);
                            // Gray24 and Gray48 textures are converted to Gray32 and the original
                            // buffer is freed. normalizeHigh is divided by 256 to match, so 65280
                            // becomes 255.
                            if (tex.PixelFormat == JaldanixPixelFormat.Gray24 || tex.PixelFormat == JaldanixPixelFormat.Gray48)
                            {
                                IntPtr temp = textureImage;
                                textureImage = TilingUtility.ConvertPixelFormat(tex, JaldanixPixelFormat.Gray32);
                                JaldanixCommon.JaldanixFreeImageData(temp);
                                normalizeHigh /= 256;
                            }

                            ImageData hm = Utility.MarshalPtrToImageData(heightImage);
                            // Gray16, Gray32 and Gray64 height data is saved as it is. Any other
                            // format is converted to Gray16, and the original buffer is freed.
                            switch (hm.PixelFormat)
                            {
                                case JaldanixPixelFormat.Gray32:
                                case JaldanixPixelFormat.Gray64:
                                case JaldanixPixelFormat.Gray16:
                                    break;
                                default:
                                    {
                                        IntPtr temp = heightImage;
                                        heightImage = TilingUtility.ConvertPixelFormat(hm, JaldanixPixelFormat.Gray16);
                                        JaldanixCommon.JaldanixFreeImageData(temp);
                                    }
                                    break;
                            }

                            string strTexturePath = this.SaveTextureImageToFileMapFolder(strFileName, textureImage, clippingRect);
                            string strHeightPath = this.SaveHeightDataToFileMapFolder(strFileName, heightImage, clippingRect);

                            JaldanixCommon.JaldanixFreeImageData(textureImage);
                            JaldanixCommon.JaldanixFreeImageData(heightImage);

                            var imageFileData = new ImageFileData(strFileName, new Size(imageFileWidth, imageFileHeight), strTexturePath, new Size(imageWidth, imageHeight));
                            imageFileData.Tag = new FileModeImageLoadingInfo(clippingRect);
                            imageFileList.Add(imageFileData);

                            // This branch passes its own values for the ranges and calibrations:
                            // the file's min/max values, then yCalibration, zCalibration and the
                            // normalize bounds in the four double slots.
                            HeightMapImageInfo hii = new HeightMapImageInfo(Path.GetFileName(strHeightPath), Path.GetFileName(strTexturePath),
                                imageWidth, imageHeight, heightMin, heightMax, textureMin, textureMax,
                                yCalibration, zCalibration, normalizeLow, normalizeHigh,
                                strBldrCalibrationUnit.ToString(), strBldrYCalibrationUnit.ToString(), strBldrZCalibrationUnit.ToString());
                            al.Add(hii);

                            // For .tdv files the form fields take zCalibration and the first
                            // calibration unit read from the header.
                            this.fileCalibration = zCalibration;
                            this.fileCalibrationUnit = strBldrCalibrationUnit.ToString();

                            if (oneFileLoadCallback != null)
                            {
                                if (oneFileLoadCallback(imageFileData, hii) == false)
                                {
                                    return;
                                }
                            }

                            bgw.ReportProgress((i + 1) * 100 / selectedFile.Count);
                        }
                    }
                    imageFiles = imageFileList;

                    // 높이맵 저장
                    FileStream fs = new FileStream(this._strFileMapFolderPath + "\\HeightMapImageInfoList.xml", FileMode.Create);
                    XmlSerializer ser = new XmlSerializer(typeof(ArrayList), new Type[] { typeof(HeightMapImageInfo) });
                    ser.Serialize(fs, al);
                    fs.Close();

                    al.Clear();
                }
                else if (strBaseExtension == ".vk1")
                {
                    try
                    {
                        // The size used here is not read from any file. The check uses
                        // ResampledSizeMax by 768 for every .vk1 file, in Gray16.
                        this.CheckDiskFreeSpaceForLoadFiles(true, JaldanixPixelFormat.Gray16, ResampledSizeMax, 768, selectedFile.Count);
                    }
                    catch (DiskFreeSpaceException ex)
                    {
                        bgw.Failed(ex);
                        return;
                    }

                    // Both buffers have that fixed size and are reused for every file. The Gray32
                    // buffer receives the data that is later saved as the height file; the Gray24
                    // buffer receives the image that becomes the texture when colour is not
                    // wanted.
                    IntPtr textureImage = JaldanixCommon.JaldanixAllocImageData(ResampledSizeMax, 768, JaldanixPixelFormat.Gray32);
                    IntPtr colorImage = JaldanixCommon.JaldanixAllocImageData(ResampledSizeMax, 768, JaldanixPixelFormat.Gray24);

                    try
                    {
                        for (int i = 0; i < selectedFile.Count; i++)
                        {
                            if (bgw.Canceled) return;

                            string strFileName = selectedFile[i];

                            {
                                int textureMin, textureMax;
                                int heightImageHeightMin, heightImageHeightMax;
                                double zLow, xCalibration, yCalibration;

                                // The loader fills both shared buffers and returns the ranges, the
                                // low position and the X/Y calibration. No calibration unit is
                                // returned.
                                JaldanixCommon.JaldanixLoad3DDataVK1(strFileName, colorImage, textureImage, out textureMin, out textureMax,
                                    out heightImageHeightMin, out heightImageHeightMax, out zLow, out xCalibration, out yCalibration);

                                string strTexturePath;
                                if (useColorImage)
                                {
                                    // In colour mode the texture is decoded separately by
                                    // LoadVk1ColorImage and disposed after being saved. The Gray24
                                    // buffer is left unused for that file.
                                    using (var image = TextureImageSelectingForm.LoadVk1ColorImage(strFileName))
                                    {
                                        strTexturePath = this.SaveTextureImageToFileMapFolder(strFileName, image, clippingRect);
                                    }
                                }
                                else
                                {
                                    // Otherwise the Gray24 buffer is converted to a new Gray16
                                    // image, and the finally releases that copy whatever happens
                                    // during the save.
                                    var image = TilingUtility.ConvertPixelFormat(Utility.MarshalPtrToImageData(colorImage), JaldanixPixelFormat.Gray16);
                                    try
                                    {
                                        strTexturePath = this.SaveTextureImageToFileMapFolder(strFileName, image, clippingRect);
                                    }
                                    finally
                                    {
                                        JaldanixCommon.JaldanixFreeImageData(image);
                                    }
                                }

                                // The Gray32 buffer filled by the loader is what gets saved as the
                                // height data, clipped like the texture.
                                string strHeightPath = this.SaveHeightDataToFileMapFolder(strFileName, textureImage, clippingRect);

                                int imageWidth, imageHeight;
                                if (clippingRect.IsEmpty == true)
                                {
                                    imageWidth = ResampledSizeMax;
                                    imageHeight = 768;
                                }
                                else
                                {
                                    imageWidth = clippingRect.Width;
                                    imageHeight = clippingRect.Height;
                                }

                                // The full image size is recorded as the fixed ResampledSizeMax by
                                // 768, matching the buffers, while the displayed size follows the
                                // clip.
                                var imageFileData = new ImageFileData(strFileName, new Size(ResampledSizeMax, 768), strTexturePath, new Size(imageWidth, imageHeight));
                                imageFileData.Tag = new FileModeImageLoadingInfo(clippingRect);
                                imageFileList.Add(imageFileData);

                                // All three units are fixed to "um" because the loader returns no
                                // unit strings. xCalibration fills both the X and Y slots.
                                HeightMapImageInfo hii = new HeightMapImageInfo(Path.GetFileName(strHeightPath), Path.GetFileName(strTexturePath),
                                    imageWidth, imageHeight, heightImageHeightMin, heightImageHeightMax, textureMin, textureMax, zLow,
                                    xCalibration, xCalibration, yCalibration, "um", "um", "um");
                                al.Add(hii);

                                this.fileCalibration = xCalibration;
                                this.fileCalibrationUnit = "um";

                                if (oneFileLoadCallback != null)
                                {
                                    if (oneFileLoadCallback(imageFileData, hii) == false)
                                    {
                                        return;
                                    }
                                }

                                bgw.ReportProgress((i + 1) * 100 / selectedFile.Count);
                            }
                        }
                        imageFiles = imageFileList;
                    }
                    finally
                    {
                        JaldanixCommon.JaldanixFreeImageData(textureImage);
                        JaldanixCommon.JaldanixFreeImageData(colorImage);
                    }

                    // 높이맵 저장
                    FileStream fs = new FileStream(this._strFileMapFolderPath + "\\HeightMapImageInfoList.xml", FileMode.Create);
                    XmlSerializer ser = new XmlSerializer(typeof(ArrayList), new Type[] { typeof(HeightMapImageInfo) });
                    ser.Serialize(fs, al);
                    fs.Close();

                    al.Clear();
                }
                else if (strBaseExtension == ".vk3" || strBaseExtension == ".vk4" || Vk6FileData.IsVk6File(strBaseExtension))
                {
                    // This is the fallback when no probe below finds an image. One image type is
                    // then used for every file in the batch.
                    VkImageType selectedImageType = VkImageType.ColorImage;

                    // The image type is probed only once, on the first file, and that choice is
                    // then applied to every file.
                    if (Vk6FileData.IsVk6File(strBaseExtension))
                    {
                        // VK6 통합 처리
                        var vk6 = Vk6FileDataManager.GetFileData(selectedFile[0]);
                        // When colour is not wanted, BrightnessImage is moved to the front so it
                        // is probed first. For example, [Color, ColorPeak, Brightness] becomes
                        // [Brightness, Color, ColorPeak]. Insert adds it even if the file did not
                        // list it, and the existence probe below filters it out in that case.
                        var imageTypes = new List<VkImageType>(vk6.TextureImageTypes);
                        if (useColorImage == false)
                        {
                            imageTypes.Remove(VkImageType.BrightnessImage);
                            imageTypes.Insert(0, VkImageType.BrightnessImage);
                        }

                        // VK6 data is probed through its extracted file, which the VK3 routines
                        // read.
                        string file = vk6.ExtractedFile;
                        foreach (VkImageType fileType in imageTypes)
                        {
                            if (ImageFileLoader.IsVk3ImageExists(file, fileType))
                            {
                                selectedImageType = fileType;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // VK3 VK4 처리
                        var file = selectedFile[0];
                        // For VK3/VK4 the preference order is Color then ColorPeak when colour is
                        // wanted, and Brightness then Color then ColorPeak otherwise. If nothing
                        // matches, the default ColorImage stays selected.
                        if (useColorImage)
                        {
                            if (ImageFileLoader.IsVk3ColorImageExists(file))
                                selectedImageType = VkImageType.ColorImage;
                            else if (ImageFileLoader.IsVk3ColorPeakImageExists(file))
                                selectedImageType = VkImageType.ColorPeakImage;
                        }
                        else
                        {
                            if (ImageFileLoader.IsVk3BrightnessImageExists(file))
                                selectedImageType = VkImageType.BrightnessImage;
                            else if (ImageFileLoader.IsVk3ColorImageExists(file))
                                selectedImageType = VkImageType.ColorImage;
                            else if (ImageFileLoader.IsVk3ColorPeakImageExists(file))
                                selectedImageType = VkImageType.ColorPeakImage;
                        }
                    }

                    for (int i = 0; i < selectedFile.Count; i++)
                    {
                        if (bgw.Canceled) return;

                        string strFileName;
                        // For VK6 every load below uses the extracted file. The original selection
                        // is still used for the display name passed to ImageFileData.
                        if (Vk6FileData.IsVk6File(strBaseExtension))
                        {
                            // VK6 통합 처리
                            var vk6 = Vk6FileDataManager.GetFileData(selectedFile[i]);
                            strFileName = vk6.ExtractedFile;
                        }
                        else
                        {
                            // VK3 VK4 처리
                            strFileName = selectedFile[i];
                        }

                        int imageFileWidth, imageFileHeight;
                        JaldanixPixelFormat selectedTexturePixelFormat;
                        // A return of 0 means the chosen image type could not be read from this
                        // file. break is used rather than return, so execution continues after the
                        // loop and imageFiles receives the files loaded so far.
                        if (JaldanixCommon.JaldanixGet3DDataInfoVK3(strFileName, (int)selectedImageType, out imageFileWidth, out imageFileHeight, out selectedTexturePixelFormat) == 0)
                        {
                            bgw.Failed(Resources.MessageResource.DataNotExists);
                            break;
                        }

                        // A default rectangle is passed when there is no clip. With a clip, the
                        // rectangle is handed to the native loader, which returns only that
                        // region, so the buffer is allocated at the clipped size.
                        JaldanixRect rect = new JaldanixRect();
                        int imageWidth, imageHeight;
                        if (clippingRect.IsEmpty == true)
                        {
                            imageWidth = imageFileWidth;
                            imageHeight = imageFileHeight;
                        }
                        else
                        {
                            imageWidth = clippingRect.Width;
                            imageHeight = clippingRect.Height;
                            rect.X = clippingRect.X;
                            rect.Y = clippingRect.Y;
                            rect.Width = (uint)clippingRect.Width;
                            rect.Height = (uint)clippingRect.Height;
                        }

                        if (i == 0)
                        {
                            try
                            {
                                // This is the one disk check for the batch, using the selected
                                // texture type's pixel format and the first file's clipped size.
                                this.CheckDiskFreeSpaceForLoadFiles(true, selectedTexturePixelFormat, imageWidth, imageHeight, selectedFile.Count);
                            }
                            catch (DiskFreeSpaceException ex)
                            {
                                bgw.Failed(ex);
                                return;
                            }
                        }

                        StringBuilder strBldrCalibrationUnit = new StringBuilder(255),
                            strBldrYCalibrationUnit = new StringBuilder(255);
                        string strTexturePath;
                        double z_Low, z_High, normalizeLowPoint, xyCalibration, normalizeHighPoint;
                        int textureMax;

                        IntPtr textureImage = IntPtr.Zero;

                        try
                        {
                            // Allocated inside the try, so the finally frees it if loading or
                            // conversion throws. When conversion replaces the pointer, the finally
                            // frees the converted buffer instead.
                            textureImage = JaldanixCommon.JaldanixAllocImageData(imageWidth, imageHeight, selectedTexturePixelFormat);

                            // 텍스쳐
                            JaldanixCommon.JaldanixLoad3DDataVK3(strFileName, (int)selectedImageType, textureImage, out z_Low, out z_High,
                                out normalizeLowPoint, out xyCalibration, out normalizeHighPoint, out textureMax,
                                strBldrCalibrationUnit, strBldrYCalibrationUnit, rect);

                            // Textures that are not Gray16 are converted to Gray16 before saving,
                            // and the original buffer is freed straight away.
                            if (selectedTexturePixelFormat != JaldanixPixelFormat.Gray16)
                            {
                                IntPtr temp = textureImage;
                                textureImage = TilingUtility.ConvertPixelFormat(Utility.MarshalPtrToImageData(temp), JaldanixPixelFormat.Gray16);
                                JaldanixCommon.JaldanixFreeImageData(temp);
                            }

                            // Rectangle.Empty is passed because the loader has already applied the
                            // clip. Clipping again here would cut the region a second time.
                            strTexturePath = this.SaveTextureImageToFileMapFolder(strFileName, textureImage, Rectangle.Empty);
                        }
                        finally
                        {
                            if (textureImage != IntPtr.Zero)
                                JaldanixCommon.JaldanixFreeImageData(textureImage);
                        }

                        // The file name of the original selection becomes the display name, and
                        // strFileName, which may be a VK6 extracted file, is the source path.
                        var imageFileData = new ImageFileData(Path.GetFileName(selectedFile[i]), strFileName, new Size(imageFileWidth, imageFileHeight), 
                            strTexturePath, new Size(imageWidth, imageHeight));
                        imageFileData.Tag = new FileModeImageLoadingInfo(clippingRect);
                        imageFileList.Add(imageFileData);

                        // Height 이미지
                        HeightMapImageInfo hii = null;
                        // Height data is optional per file. A single file without it clears
                        // _bExist3DData, which suppresses the XML save and the final calibration
                        // registration for the whole batch.
                        if (ImageFileLoader.IsVk3HeightImageExists(strFileName))
                        {
                            JaldanixPixelFormat heightPixelFormat;
                            int hm_Type = (int)VkImageType.HeightImage;
                            // imageFileWidth/imageFileHeight are reused here for the height
                            // image's size. imageFileData has already been built, so it keeps the
                            // texture's size.
                            JaldanixCommon.JaldanixGet3DDataInfoVK3(strFileName, hm_Type, out imageFileWidth, out imageFileHeight, out heightPixelFormat);

                            rect = new JaldanixRect();
                            if (!clippingRect.IsEmpty)
                            {
                                imageWidth = clippingRect.Width;
                                imageHeight = clippingRect.Height;
                                rect.X = clippingRect.X;
                                rect.Y = clippingRect.Y;
                                rect.Width = (uint)clippingRect.Width;
                                rect.Height = (uint)clippingRect.Height;
                            }
                            else
                            {
                                imageWidth = imageFileWidth;
                                imageHeight = imageFileHeight;
                            }

                            // The height buffer is allocated at the clipped or full size in the
                            // height image's own pixel format. It is freed after the save below.
                            IntPtr heightImage = JaldanixCommon.JaldanixAllocImageData(imageWidth, imageHeight, heightPixelFormat);

                            double hm_rtrVal, hm_xCalibration, hm_zCalibration, hm_normalizeLowPoint, hm_normalizeHighPoint;
                            int hm_normalizeLow;
                            StringBuilder hm_strBldrCalibrationUnit = new StringBuilder(255),
                                hm_strBldrYCalibrationUnit = new StringBuilder(255);

                            JaldanixCommon.JaldanixLoad3DDataVK3(strFileName, hm_Type, heightImage, out hm_rtrVal, out hm_xCalibration, out hm_normalizeLowPoint,
                                out hm_normalizeHighPoint, out hm_zCalibration, out hm_normalizeLow,
                                hm_strBldrCalibrationUnit, hm_strBldrYCalibrationUnit, rect);

                            // Rectangle.Empty again, because the rect passed to the loader has
                            // already done the clipping.
                            string strHeightPath = this.SaveHeightDataToFileMapFolder(strFileName, heightImage, Rectangle.Empty);
                            // The record mixes values from the two loads: the X/Y calibration and
                            // unit come from the texture load, while the range bound, low point, Z
                            // calibration and Z unit come from the height load.
                            hii = new HeightMapImageInfo(Path.GetFileName(strHeightPath), Path.GetFileName(strTexturePath), imageWidth, imageHeight,
                                0, hm_normalizeLow, 0, textureMax,
                                hm_normalizeLowPoint, xyCalibration, xyCalibration, hm_zCalibration,
                                strBldrCalibrationUnit.ToString(), strBldrCalibrationUnit.ToString(), hm_strBldrYCalibrationUnit.ToString());
                            al.Add(hii);

                            JaldanixCommon.JaldanixFreeImageData(heightImage);
                        }
                        else
                        {
                            this._bExist3DData = false;
                        }

                        this.fileCalibration = xyCalibration;
                        this.fileCalibrationUnit = strBldrCalibrationUnit.ToString();

                        // A provider is registered for every file. It receives height info only
                        // when this file has a height image.
                        var provider = new Vk3ImageProvider(strFileName, useColorImage, clippingRect);
                        if (hii != null)
                            provider.LoadHeightMapImageInfo(hii);

                        this.additionalProviders[strFileName] = provider;

                        if (oneFileLoadCallback != null)
                        {
                            // For files without height data the callback receives a null height
                            // info.
                            if (oneFileLoadCallback(imageFileData, hii) == false)
                            {
                                return;
                            }
                        }

                        bgw.ReportProgress((i + 1) * 100 / selectedFile.Count);
                    }
                    imageFiles = imageFileList;

                    // The XML is written only when no file in the batch cleared the 3D flag in the
                    // loop above.
                    if (this._bExist3DData)
                    {
                        // 높이맵 저장 
                        FileStream fs = new FileStream(this._strFileMapFolderPath + "\\HeightMapImageInfoList.xml", FileMode.Create);
                        XmlSerializer ser = new XmlSerializer(typeof(ArrayList), new Type[] { typeof(HeightMapImageInfo) });
                        ser.Serialize(fs, al);
                        fs.Close();

                        al.Clear();
                    }
                }
                else if (strBaseExtension == ".zrp" || strBaseExtension == ".zon")
                {
                    // The height conversion parameter is requested at most once per batch and
                    // reused for every later file. It stays null while no file so far has empty
                    // points.
                    HeightImageDataCreateParameter param = null;

                    for (int i = 0; i < selectedFile.Count; i++)
                    {
                        if (bgw.Canceled) return;

                        string strFileName = selectedFile[i];
                        // The managed file data is released in the finally below for every file,
                        // including after returns from inside the try.
                        var zrp = ZrpFileDataManager.GetFileData(strFileName);

                        try
                        {
                            if (zrp.IsLoad == false)
                            {
                                zrp.Load();
                            }

                            // The dialog appears only for the first file that has empty points.
                            // The file's Z low value is shown as the starting level.
                            if (zrp.HasEmptyPoint && param == null)
                            {
                                bgw.Invoke(new MethodInvoker(delegate()
                                {
                                    using (var form = new FormHeightDataToImageParameter(this._profile, "ZRP"))
                                    {
                                        form.FileTypeName = "ZRP/ZON";
                                        form.LowLevel = zrp.ZLow;

                                        if (form.ShowDialog(this) == DialogResult.OK)
                                        {
                                            param = form.Parameter;
                                        }
                                        else
                                        {
                                            // Cancelling the dialog cancels the worker. The Result
                                            // check after Invoke then stops the load.
                                            bgw.Cancel();
                                        }
                                    }
                                }));

                                if (bgw.Result == BackgroundWorkerResults.Canceled)
                                    return;
                            }

                            string strTexturePath;
                            string strHeightPath;
                            MiraTo.Imaging.Calibration calib;

                            // The disk check uses the first file's image size, or the clip size,
                            // in Gray16.
                            if (i == 0)
                            {
                                try
                                {
                                    int imageWidth, imageHeight;
                                    if (clippingRect.IsEmpty == true)
                                    {
                                        Size s = zrp.ImageSize;
                                        imageWidth = s.Width;
                                        imageHeight = s.Height;
                                    }
                                    else
                                    {
                                        imageWidth = clippingRect.Width;
                                        imageHeight = clippingRect.Height;
                                    }
                                    this.CheckDiskFreeSpaceForLoadFiles(true, JaldanixPixelFormat.Gray16, imageWidth, imageHeight, selectedFile.Count);
                                }
                                catch (DiskFreeSpaceException ex)
                                {
                                    bgw.Failed(ex);
                                    return;
                                }
                            }

                            // Without a clip, the file's own texture image is copied as <name>.bmp
                            // instead of being decoded and re-encoded.
                            if (clippingRect.IsEmpty == true)
                            {
                                // 전체 이미지인 경우
                                strTexturePath = this._strFileMapFolderPath + @"\" + Path.GetFileNameWithoutExtension(strFileName) + ".bmp";
                                zrp.TextureImageFileCopyTo(strTexturePath);
                            }
                            else
                            {
                                // 클리핑 이미지인 경우
                                using (var vtData = zrp.GetTextureImageData())
                                {
                                    // With a clip, the texture is decoded and saved through the
                                    // shared helper, which cuts out the clipped region.
                                    strTexturePath = this.SaveTextureImageToFileMapFolder(strFileName, vtData.ImageDataPointer, clippingRect);
                                }
                            }

                            // The height image is built with the chosen parameter and returns the
                            // calibration that converts its values. That calibration feeds the
                            // record below, and the bitmap is disposed after it is saved.
                            using (var hBitmap = zrp.CreateHeightImageData(param, out calib))
                            {
                                strHeightPath = this.SaveHeightDataToFileMapFolder(strFileName, hBitmap.ImageDataPointer, clippingRect);
                            }

                            var size = clippingRect.IsEmpty ? zrp.ImageSize : clippingRect.Size;
                            var imageFileData = new ImageFileData(strFileName, zrp.ImageSize, strTexturePath, size);
                            imageFileData.Tag = new FileModeImageLoadingInfo(clippingRect);
                            imageFileList.Add(imageFileData);

                            // calib.CoefficientA fills the low-position slot and CoefficientB the
                            // Z calibration slot. The ranges are fixed and the X/Y values come
                            // from the file.
                            var hii = new HeightMapImageInfo(Path.GetFileName(strHeightPath), Path.GetFileName(strTexturePath),
                                size.Width, size.Height, 0, 65535, 0, 255, calib.CoefficientA, zrp.XYCalibration, zrp.XYCalibration, calib.CoefficientB,
                                zrp.XYCalibrationUnit, zrp.XYCalibrationUnit, calib.UnitString);
                            al.Add(hii);

                            //for print size
                            this.fileCalibration = zrp.XYCalibration;
                            this.fileCalibrationUnit = zrp.XYCalibrationUnit;

                            if (oneFileLoadCallback != null)
                            {
                                if (oneFileLoadCallback(imageFileData, hii) == false)
                                {
                                    return;
                                }
                            }

                            bgw.ReportProgress((i + 1) * 100 / selectedFile.Count);
                        }
                        finally
                        {
                            ZrpFileDataManager.ReleaseFileData(strFileName);
                        }
                    }
                    imageFiles = imageFileList;

                    FileStream fs = new FileStream(this._strFileMapFolderPath + "\\HeightMapImageInfoList.xml", FileMode.Create);
                    XmlSerializer ser = new XmlSerializer(typeof(ArrayList), new Type[] { typeof(HeightMapImageInfo) });
                    ser.Serialize(fs, al);
                    fs.Close();

                    al.Clear();
                }
            }

            // This branch sits outside the 3D block, so it runs whatever bExist3DData says. It
            // decides for itself whether height data exists.
            if (strBaseExtension == ".frn")
            {
                var imageFileList = new List<ImageFileData>();
                ArrayList al = new ArrayList();

                for (int i = 0; i < selectedFile.Count; i++)
                {
                    if (bgw.Canceled) return;

                    string strFileName = selectedFile[i];
                    string strTexturePath;
                    ImageFileData imageFileData = null;

                    // Each FrnFileImport is disposed once its file has been handled.
                    using (var import = new FrnFileImport(strFileName))
                    {
                        import.LoadInfo();

                        // A file counts as having height data only when its calibration is linear
                        // and its image is Gray32.
                        bool hasHeight = (import.GCalibration.Type == JaldanixEquationTypes.Linear && import.ImageFormat == JaldanixPixelFormat.Gray32);

                        if (i == 0)
                        {
                            try
                            {
                                int imageWidth, imageHeight;
                                if (clippingRect.IsEmpty == true)
                                {
                                    Size s = import.TextureImageSize;
                                    imageWidth = s.Width;
                                    imageHeight = s.Height;
                                }
                                else
                                {
                                    imageWidth = clippingRect.Width;
                                    imageHeight = clippingRect.Height;
                                }

                                // hasHeight tells the disk check whether height files will be
                                // written as well.
                                this.CheckDiskFreeSpaceForLoadFiles(hasHeight, import.ImageFormat, imageWidth, imageHeight, selectedFile.Count);
                            }
                            catch (DiskFreeSpaceException ex)
                            {
                                bgw.Failed(ex);
                                return;
                            }
                        }

                        // Gray32 and Gray64 files are loaded as texture images. All others are
                        // loaded as bitmaps over the range 0 to 65535.
                        if (import.ImageFormat == JaldanixPixelFormat.Gray32 || import.ImageFormat == JaldanixPixelFormat.Gray64)
                        {
                            // カラー
                            import.LoadTexture(true);

                            strTexturePath = this.SaveTextureImageToFileMapFolder(strFileName, import.TextureImage, clippingRect);

                            Size s = import.TextureImageSize;
                            Size imageFileSize = clippingRect.IsEmpty ? s : clippingRect.Size;
                            imageFileData = new ImageFileData(strFileName, s, strTexturePath, imageFileSize);
                            imageFileData.Tag = new FileModeImageLoadingInfo(clippingRect);
                            imageFileList.Add(imageFileData);
                        }
                        else
                        {
                            // 白黒
                            import.LoadTextureBitmap(true, new VsRange(0, 65535));
                            strTexturePath = this.SaveTextureImageToFileMapFolder(strFileName, import.TextureBitmap, clippingRect);

                            Size s = import.TextureBitmap.Size;
                            Size imageFileSize = clippingRect.IsEmpty ? s : clippingRect.Size;
                            imageFileData = new ImageFileData(strFileName, s, strTexturePath, imageFileSize);
                            imageFileData.Tag = new FileModeImageLoadingInfo(clippingRect);
                            imageFileList.Add(imageFileData);
                        }

                        HeightMapImageInfo hii = null;
                        if (hasHeight)
                        {
                            import.LoadHeightData(true);

                            // The import's own height record is updated with the saved file names
                            // and, when clipped, the clipped size. It then serves as this file's
                            // record.
                            string strHeightPath = this.SaveHeightDataToFileMapFolder(strFileName, import.HeightImage, clippingRect);
                            import.HeightData.FileName = Path.GetFileName(strHeightPath);
                            import.HeightData.TextureFileName = Path.GetFileName(strTexturePath);

                            if (!clippingRect.IsEmpty)
                            {
                                import.HeightData.ImageWidth = clippingRect.Width;
                                import.HeightData.ImageHeight = clippingRect.Height;
                            }

                            hii = import.HeightData;
                            al.Add(hii);

                            // Providers are registered only for files that have height data.
                            FrnImageProvider provider = new FrnImageProvider(strFileName);
                            this.additionalProviders[strFileName] = provider;
                        }

                        if (oneFileLoadCallback != null)
                        {
                            if (oneFileLoadCallback(imageFileData, hii) == false)
                            {
                                return;
                            }
                        }

                        bgw.ReportProgress((i + 1) * 100 / selectedFile.Count);
                    }
                }

                // Height data is used for all files or for none. With 5 files of which 3 have
                // height, the records are dropped and the whole providers dictionary is cleared,
                // including entries added before this call. With 5 of 5, the 3D flag is set.
                if (al.Count > 0)
                {
                    if (al.Count == selectedFile.Count)
                    {
                        this._bExist3DData = true;
                    }
                    else
                    {
                        //데이타가 모두 있는 게 아니라면 하이트 정보가 있는 일부 파일만 사용하면 이상하게 표시 될 수 있다.
                        //이 경우, 하이트 정보를 모두 폐기하도록 한다.
                        al.Clear();
                        this.additionalProviders.Clear();
                    }
                }
                // If the caller passed true but the records were dropped, SaveHeigtMap is still
                // called, with an empty list.
                if (this._bExist3DData)
                {
                    // 높이맵 저장
                    string path = this._strFileMapFolderPath + "\\HeightMapImageInfoList.xml";
                    this.SaveHeigtMap(al, path);
                    al.Clear();
                }

                //for PrintSize
                StringBuilder sb = new StringBuilder(100);
                int nWidth, nHeight;
                JaldanixPixelFormat imageFormat;
                JaldanixCommon.JaldanixFrnCalibration calibration = new JaldanixCommon.JaldanixFrnCalibration();
                calibration.YAxisName = new byte[ResampledSizeMin];
                // The calibration for printing is read again from the first file. The out argument
                // writes fileCalibration directly, and YAxisName is sized with ResampledSizeMin
                // bytes before the call.
                JaldanixCommon.JaldanixGetFrnData(selectedFile[0], out nWidth, out nHeight, out imageFormat, out this.fileCalibration, sb, out calibration);
                // The unit buffer is trimmed before it becomes the unit shown on both views.
                this.fileCalibrationUnit = sb.ToString().Trim();

                // Both the standard and thumbnail views take the first file's calibration and
                // unit.
                this.multiImageStandard.SourceImageCalibration = this.fileCalibration;
                this.multiImageStandard.ScaleAppear.ScaleUnit = this.fileCalibrationUnit;
                this.multiImageThumbnail.SourceImageCalibration = this.fileCalibration;
                this.multiImageThumbnail.ScaleAppear.ScaleUnit = this.fileCalibrationUnit;

                imageFiles = imageFileList;

                //そのまま保存すると、次回読み込んだ時にエラーが発生するかも
                JaldanixCalibrationText calibrationText = new JaldanixCalibrationText();
                JaldanixCalibrationET calib = new JaldanixCalibrationET
                {
                    Type = calibration.Type,
                    Coefficient = calibration.Coefficient,
                    Unit = calibration.Unit,
                    IsEnableMinus = calibration.IsEnableMinus,
                    YAxisName = new byte[64]
                };
                // Only as many bytes as both arrays hold are copied. A 32-byte source fills the
                // first 32 of the 64 bytes; a 128-byte source is cut to 64.
                Array.Copy(calibration.YAxisName, calib.YAxisName, Math.Min(calibration.YAxisName.Length, calib.YAxisName.Length));
                calibrationText.FileSave(calib);
            }
            else if (strBaseExtension == ".tif" || strBaseExtension == ".tiff")
            {
                //for FSX
                try
                {
                    bool isFsx;

                    // The first file is opened only to count its pages. More than one page selects
                    // the multi-page path.
                    using (var fr = new Fsx100(selectedFile[0]))
                        isFsx = (fr.ImageCount > 1);

                    if (isFsx)
                    {
                        //複数面付きTIFF ⇒ とりあえず全てのファイルから指定した面を表示する
                        int selectedIndex = 0;

                        // The first file stays open until its calibration has been read, because
                        // the page selection dialog is shown with it.
                        using (var firstFsx = new Fsx100(selectedFile[0]))
                        {
                            try
                            {
                                int imageWidth, imageHeight;
                                if (clippingRect.IsEmpty == true)
                                {
                                    // The disk check measures page 0 of the first file, or uses
                                    // the clip size. No height files are counted.
                                    using (Bitmap b = firstFsx.GetImage(0))
                                    {
                                        Size s = b.Size;
                                        imageWidth = s.Width;
                                        imageHeight = s.Height;
                                    }
                                }
                                else
                                {
                                    imageWidth = clippingRect.Width;
                                    imageHeight = clippingRect.Height;
                                }
                                this.CheckDiskFreeSpaceForLoadFiles(false, JaldanixPixelFormat.Gray16, imageWidth, imageHeight, selectedFile.Count);
                            }
                            catch (DiskFreeSpaceException ex)
                            {
                                bgw.Failed(ex);
                                return;
                            }

                            // A return inside the delegate exits only the delegate. The Canceled
                            // check after Invoke is what ends the load.
                            bgw.Invoke(new MethodInvoker(delegate()
                            {
                                using (var form = new FsxImageSelectingForm())
                                {
                                    form.SetFsx(firstFsx);
                                    if (form.ShowDialog(this) != DialogResult.OK)
                                    {
                                        bgw.Cancel();
                                        return;
                                    }

                                    // The chosen page index is used for every file in the batch.
                                    selectedIndex = form.SelectedIndex;
                                }
                            }));

                            if (bgw.Canceled)
                            {
                                return;
                            }

                            // The calibration comes from the first file and is pushed to both
                            // views.
                            this.fileCalibration = firstFsx.Calibration;
                            this.fileCalibrationUnit = firstFsx.CalibrationUnit;

                            this.multiImageStandard.SourceImageCalibration = this.fileCalibration;
                            this.multiImageStandard.ScaleAppear.ScaleUnit = this.fileCalibrationUnit;
                            this.multiImageThumbnail.SourceImageCalibration = this.fileCalibration;
                            this.multiImageThumbnail.ScaleAppear.ScaleUnit = this.fileCalibrationUnit;
                        }

                        List<ImageFileData> list = new List<ImageFileData>();
                        for (int i = 0; i < selectedFile.Count; i++)
                        {
                            if (bgw.Canceled) return;

                            string strFileName = selectedFile[i];

                            ImageFileData imageFileData = null;

                            using (var fsx = new Fsx100(strFileName))
                            {
                                // Files with too few pages are skipped. Nothing is added to the
                                // list, and the callback still runs, with a null ImageFileData.
                                if (fsx.ImageCount > selectedIndex)
                                {
                                    using (Bitmap image = fsx.GetImage(selectedIndex))
                                    {
                                        string strTexturePath = this.SaveTextureImageToFileMapFolder(strFileName, image, clippingRect);
                                        Size imageFileSize = clippingRect.IsEmpty ? image.Size : clippingRect.Size;
                                        imageFileData = new ImageFileData(strFileName, image.Size,
                                          strTexturePath, imageFileSize);
                                        imageFileData.Tag = new FileModeImageLoadingInfo(clippingRect);

                                        list.Add(imageFileData);
                                    }
                                }
                            }

                            if (oneFileLoadCallback != null)
                            {
                                if (oneFileLoadCallback(imageFileData, null) == false)
                                {
                                    return;
                                }
                            }

                            bgw.ReportProgress((i + 1) * 100 / selectedFile.Count);
                        }

                        // A failure recorded on the worker is rethrown here. The catch below logs
                        // it.
                        if (bgw.Result == BackgroundWorkerResults.Failuer && bgw.Error != null)
                            throw bgw.Error;

                        imageFiles = list;
                    }
                    else
                    {
                        //単一面TIFF ⇒ 通常_READと同様
                        var list = new List<ImageFileData>();
                        for (int i = 0; i < selectedFile.Count; i++)
                        {
                            if (bgw.Canceled) return;

                            ImageFileData imageFileData = null;

                            using (var info = new TiffImageData(selectedFile[i]))
                            {
                                Size imageFileSize = new Size(info.ImageWidth, info.ImageHeight);
                                Size s = clippingRect.IsEmpty ? imageFileSize : clippingRect.Size;

                                if (i == 0)
                                {
                                    try
                                    {
                                        this.CheckDiskFreeSpaceForLoadFiles(false, info.ImagePixelFormat, s.Width, s.Height, selectedFile.Count);
                                    }
                                    catch (DiskFreeSpaceException ex)
                                    {
                                        bgw.Failed(ex);
                                        return;
                                    }
                                }

                                // Gray48 images and clipped images are decoded and copied into the
                                // folder. Other images are left in place, and only their path and
                                // size are recorded.
                                if (info.ImagePixelFormat == JaldanixPixelFormat.Gray48 || !clippingRect.IsEmpty)
                                {
                                    //32bitカラー || 部分表示 ⇒ キャッシュして表示
                                    info.LoadImageData();

                                    string strTexturePath = this.SaveTextureImageToFileMapFolder(info.FilePath, info.ImageData, clippingRect);
                                    imageFileData = new ImageFileData(selectedFile[i], imageFileSize, strTexturePath, s);
                                    imageFileData.Tag = new FileModeImageLoadingInfo(clippingRect);
                                    list.Add(imageFileData);
                                    
                                }
                                else
                                {
                                    //アフィン変換が不要な場合はバックグラウンドキャッシュを利用し、メモリの消費を抑える
                                    imageFileData = new ImageFileData(selectedFile[i], imageFileSize);
                                    imageFileData.Tag = new FileModeImageLoadingInfo(clippingRect);
                                    list.Add(imageFileData);
                                }
                            }

                            if (oneFileLoadCallback != null)
                            {
                                if (oneFileLoadCallback(imageFileData, null) == false)
                                {
                                    return;
                                }
                            }

                            bgw.ReportProgress((i + 1) * 100 / selectedFile.Count);
                        }

                        imageFiles = list;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the TIFF branch is logged and swallowed. If imageFiles is
                    // still null at that point, the generic loop below loads the files instead.
                    TraceLog.WriteExceptionInfo(ex);
                }
            }

            // When the files have height data, the calibration their branch recorded becomes the
            // current one, as a calibration text's does, named after the format.
            if (this._bExist3DData && imageFiles != null && bgw.Result != BackgroundWorkerResults.Failuer)
            {
                // For example, ".lext" registers a calibration named "LEXT", with the stored
                // calibration passed for both values.
                bgw.Invoke(new MethodInvoker(delegate()
                {
                    this.SelectCalibrationValueAddNew(new eTiling.Calibration.CalibrationItem(strBaseExtension.TrimStart('.').ToUpper(),
                        this.fileCalibration, this.fileCalibration, this.fileCalibrationUnit));
                }));
            }

            // This loop handles any extension no branch produced a list for, including 3D
            // extensions loaded while bExist3DData is false.
            if (imageFiles == null)
            {
                // VK6 files are read through their extracted files, but the original path is kept
                // as the display name.
                bool isVk6File = Vk6FileData.IsVk6File(strBaseExtension);
                imageFiles = new List<ImageFileData>();
                for (int i = 0; i < selectedFile.Count; i++)
                {
                    if (bgw.Canceled) return;

                    string filePath;
                    if (isVk6File)
                        filePath = Vk6FileDataManager.GetFileData(selectedFile[i]).ExtractedFile;
                    else
                        filePath = selectedFile[i];

                    ImageFileData imageFileData;
                    // Without a clip, no copy is made: the source file itself serves as the
                    // texture path. Only the first file is fully decoded, for the disk check; the
                    // others have just their size read.
                    if (clippingRect.IsEmpty == true)
                    {
                        Size imageFileSize;
                        if (i == 0)
                        {
                            using (JaldanixImageData image = (JaldanixImageData)new JaldanixImagePersister().LoadbyExt(filePath))
                            {
                                try
                                {
                                    this.CheckDiskFreeSpaceForLoadFiles(false, image.PixelFormat, image.Width, image.Height, selectedFile.Count);
                                }
                                catch (DiskFreeSpaceException ex)
                                {
                                    bgw.Failed(ex);
                                    return;
                                }

                                imageFileSize = new Size(image.Width, image.Height);
                            }
                        }
                        else
                        {
                            imageFileSize = TilingUtility.GetImageSize(filePath);
                        }

                        imageFileData = new ImageFileData(selectedFile[i], imageFileSize, filePath, imageFileSize);
                    }
                    else
                    {
                        // With a clip, every file is decoded and its clipped region saved to the
                        // folder. The disk check uses the first file's full size, not the clip
                        // size.
                        using (JaldanixImageData orgImage = (JaldanixImageData)new JaldanixImagePersister().LoadbyExt(filePath))
                        {
                            if (i == 0)
                            {
                                try
                                {
                                    this.CheckDiskFreeSpaceForLoadFiles(false, orgImage.PixelFormat, orgImage.Width, orgImage.Height, selectedFile.Count);
                                }
                                catch (DiskFreeSpaceException ex)
                                {
                                    bgw.Failed(ex);
                                    return;
                                }
                            }

                            string strTexturePath = this.SaveTextureImageToFileMapFolder(filePath, orgImage.ImageDataPointer, clippingRect);
                            Size clippingSize = clippingRect.Size;

                            // The displayed size is the clip size, and the full size is the
                            // decoded image's.
                            imageFileData = new ImageFileData(selectedFile[i], new Size(orgImage.Width, orgImage.Height), strTexturePath, clippingSize);
                        }
                    }
                    imageFileData.Tag = new FileModeImageLoadingInfo(clippingRect);
                    imageFiles.Add(imageFileData);

                    if (oneFileLoadCallback != null)
                    {
                        if (oneFileLoadCallback(imageFileData, null) == false)
                        {
                            return;
                        }
                    }

                    bgw.ReportProgress((i + 1) * 100 / selectedFile.Count);
                }
            }

            // Success is reported only here. The early returns above skip it and leave the
            // worker's result to bgw.Failed, bgw.Cancel or its earlier state.
            bgw.Succeed();
        }
    }
}
