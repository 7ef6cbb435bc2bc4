/*
 * Maps a file extension to an ImageExportFormat through the file type from
 * FileUtility.GetFileType, covering JPEG, TIFF, bitmap and FRN. Any other type throws
 * ArgumentException whose message is the parameter name.
 */
using System;

namespace eTiling.Core.FileExport
{
    static class ImageExportFormatConverter
    {
        public static ImageExportFormat ConvertTo(string fileExtention)
        {
            switch (FileUtility.GetFileType(fileExtention))
            {
                case FileTypes.Jpeg:
                    return ImageExportFormat.Jpeg;
                case FileTypes.Tiff:
                    return ImageExportFormat.Tiff;
                case FileTypes.Bitmap:
                    return ImageExportFormat.Bmp;
                case FileTypes.Frn:
                    return ImageExportFormat.Frn;
                default:
                    throw new ArgumentException("fileExtention");
            }
        }
    }
}
