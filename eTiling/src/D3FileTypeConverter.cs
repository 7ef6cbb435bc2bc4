/*
 * Maps a file extension to the D3FileType member of the same name by first classifying it with
 * eTiling.FileUtility.GetFileType. Any classification outside the nine listed cases raises
 * ArgumentException.
 */
using System;
using eTiling.Resources;
using MiraTo.Imaging;

namespace eTiling
{
    internal static class D3FileTypeConverter
    {
        /// <summary>
        /// 拡張子から変換
        /// </summary>
        /// <param name="fileExtention">変換対象の拡張子</param>
        /// <returns>D3ファイルタイプ</returns>
        public static D3FileType ConvertTo(string fileExtention)
        {
            switch (eTiling.FileUtility.GetFileType(fileExtention))
            {
            case FileTypes.Tdv:
                return D3FileType.Tdv;
            case FileTypes.Tdr:
                return D3FileType.Tdr;
            case FileTypes.Ols:
                return D3FileType.Ols;
            case FileTypes.Lext:
                return D3FileType.Lext;
            case FileTypes.Vk3:
                return D3FileType.Vk3;
            case FileTypes.Vk4:
                return D3FileType.Vk4;
            case FileTypes.Frn:
                return D3FileType.Frn;
            case FileTypes.Zrp:
                return D3FileType.Zrp;
            case FileTypes.Zon:
                return D3FileType.Zon;
            default:
                // Any classification not listed above ends here, so callers must handle
                // ArgumentException carrying the parameter name.
                throw new ArgumentException("fileExtention");
            }
        }
    }
}
