/*
 * Writes each block of a native block image to its own file in the target directory, using a Vim,
 * BMP or JPEG encoder chosen by the format given to the constructor. Do reads the block grid size,
 * then walks rows and columns, pulls one block's image data at a time, saves it, reports progress
 * through the background worker and returns early on cancellation. BMP and JPEG blocks are first
 * rendered through ETImageData with the caller's display range, while Vim blocks are saved as raw
 * image data. The out parameter reports the pixel format that was written.
 */
using System;
using System.Drawing;
using MiraTo;
using MiraTo.Imaging;
using Logging;
using eTiling.Imaging;

namespace eTiling.Core.FileExport
{
    /// <summary>
    /// ブロック画像を分割してファイル出力する
    /// </summary>
    internal class DividedImageFileExport : IDisposable
    {
        /// <summary>
        /// Native block image handle. Do reads the block grid from it and extracts each block from
        /// it, and this class never frees it.
        /// </summary>
        private readonly IntPtr image;
        private readonly ImageExportFormat format;
        /// <summary>
        /// Passed only to the JPEG encoder; Vim and BMP output ignore it.
        /// </summary>
        private readonly int quality;
        /// <summary>
        /// Joined with the project name and a backslash to build each block's file path.
        /// </summary>
        private readonly string directory;
        private readonly string projectName;

        // インスタンス
        
        /// <summary>
        /// インスタンス
        /// </summary>
        /// <param name="_image">出力するVimイメージ</param>
        public DividedImageFileExport(IntPtr _image, ImageExportFormat _format, int _quality, string _directory, string _projectName)
        {
            this.image = _image;
            this.format = _format;
            this.quality = _quality;
            this.directory = _directory;
            this.projectName = _projectName;
        }

        /// <summary>
        /// Releases nothing, because the class allocates no resources of its own; each block buffer
        /// is freed inside Do.
        /// </summary>
        public void Dispose()
        {
        }

        // メソッド
        
        /// <summary>
        /// 出力処理
        /// </summary>
        public void Do(IBackgroundWorker bgw, 
            string _fileName, 
            Rectangle _clippingRect,
            VsRange displayRange,
            out JaldanixPixelFormat outputPixelFormat)
        {
            // This local shadows the field: block counts come from the marshaled struct, while
            // native calls below still pass the this.image handle.
            BlockImageData image = Utility.MarshalPtrToBlockImageData(this.image);
            int blockR = image.BlockRow;
            int blockC = image.BlockCol;
            // Used only as the progress divisor. If either count is 0 the loops never run, so no
            // division by zero occurs.
            int maxBlock = blockR * blockC;
            // Sentinel meaning "not yet known". It stays -1 if no block is written or if the
            // format matches none of the cases.
            outputPixelFormat = (JaldanixPixelFormat)(-1);
            switch (this.format)
            {
                case ImageExportFormat.Vim:
                    {
                        for (int blockr = 0; blockr < blockR; blockr++)
                        {
                            // Pads both indices to the digit count of the row count. With 12 rows
                            // the format is "D2", so row 3 becomes "03"; with 5 rows and 12
                            // columns it is "D1", so column 11 prints as "11".
                            string fmt = "D" + blockR.ToString().Length.ToString();
                            for (int blockc = 0; blockc < blockC; blockc++)
                            {
                                // For project "p", this gives directory\p_03_07.vim for row 3,
                                // column 7.
                                string fileName = $"{this.directory}\\{this.projectName}_{blockr.ToString(fmt)}_{blockc.ToString(fmt)}.vim";
                                // A new native image is returned for each block; it is freed at
                                // the end of this iteration after saving.
                                IntPtr p = JaldanixCommon.JaldanixGetImageDataFromBlockImage(this.image, blockr, blockc);
                                JaldanixCommon.JaldanixSaveImageDataToVim(p, fileName);
                                // Only the first block's format is recorded, which assumes every
                                // block shares it.
                                if (outputPixelFormat == (JaldanixPixelFormat)(-1))
                                {
                                    // The format is read from the native data before
                                    // JaldanixFreeImageData releases it; reading it after the free
                                    // would touch released memory.
                                    ImageData img = Utility.MarshalPtrToImageData(p);
                                    outputPixelFormat = img.PixelFormat;
                                }
                                JaldanixCommon.JaldanixFreeImageData(p);

                                // The percentage counts blocks finished before this one. For a 2x2
                                // grid it reports 0, 25, 50 and 75, so 100 is never reported from
                                // here.
                                bgw.ReportProgress((blockr * blockC + blockc) * 100 / maxBlock);
                                // Checked after each block, so cancelling leaves every file
                                // already written in place and outputPixelFormat as last set.
                                if (bgw.Canceled)
                                {
                                    return;
                                }
                            }
                        }
                        break;
                    }

                case ImageExportFormat.Bmp:
                    {
                        for (int blockr = 0; blockr < blockR; blockr++)
                        {
                            string fmt = "D" + blockR.ToString().Length.ToString();
                            for (int blockc = 0; blockc < blockC; blockc++)
                            {
                                string fileName = $"{this.directory}\\{this.projectName}_{blockr.ToString(fmt)}_{blockc.ToString(fmt)}.bmp";
                                using (ETImageData img = new ETImageData(
                                    JaldanixCommon.JaldanixGetImageDataFromBlockImage(this.image, blockr, blockc)))
                                {
                                    // The display range must be set before UpdateImage so that the
                                    // rendered display image uses it.
                                    img.DisplayRange = displayRange;
                                    img.UpdateImage();
                                    // Palette8 sources are saved unrendered with their palette;
                                    // every other format is saved as the rendered display image.
                                    // outputPixelFormat is overwritten per block, so it ends as
                                    // the last block's format.
                                    if (img.SrcImagePixelFormat == JaldanixPixelFormat.VisPixelFormatPalette8)
                                    {
                                        JaldanixCommon.JaldanixSaveImageDataToBmp(img.SrcImage, fileName);
                                        outputPixelFormat = img.SrcImagePixelFormat;
                                    }
                                    else
                                    {
                                        JaldanixCommon.JaldanixSaveImageDataToBmp(img.DisplayImage, fileName);
                                        outputPixelFormat = img.DisplayImagePixelFormat;
                                    }
                                }

                                bgw.ReportProgress((blockr * blockC + blockc) * 100 / maxBlock);
                                if (bgw.Canceled)
                                {
                                    return;
                                }
                            }
                        }
                        break;
                    }

                case ImageExportFormat.Jpeg:
                    {
                        for (int blockr = 0; blockr < blockR; blockr++)
                        {
                            string fmt = "D" + blockR.ToString().Length.ToString();
                            for (int blockc = 0; blockc < blockC; blockc++)
                            {
                                string fileName = $"{this.directory}\\{this.projectName}_{blockr.ToString(fmt)}_{blockc.ToString(fmt)}.jpg";
                                using (ETImageData img = new ETImageData(
                                    JaldanixCommon.JaldanixGetImageDataFromBlockImage(this.image, blockr, blockc)))
                                {
                                    img.DisplayRange = displayRange;
                                    img.UpdateImage();
                                    // JPEG output always comes from the rendered display image, at
                                    // the constructor's quality setting.
                                    JaldanixCommon.JaldanixSaveImageDataToJpeg(img.DisplayImage, fileName, this.quality);
                                    outputPixelFormat = img.DisplayImagePixelFormat;
                                }

                                bgw.ReportProgress((blockr * blockC + blockc) * 100 / maxBlock);
                                if (bgw.Canceled)
                                {
                                    return;
                                }
                            }
                        }
                        break;
                    }
            }
        }
    }
}
