using System.IO;

namespace eTiling
{
    /// <summary>
    /// The file type of an image file, told by its extension.
    /// </summary>
    public static class FileUtility
    {
        /// <summary>
        /// fileName may be a path or an extension alone (".tif"); case does not matter.
        /// Unknown extensions give FileTypes.Undefine.
        /// </summary>
        public static FileTypes GetFileType(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLower())
            {
                case ".jpg":
                case ".jpeg": return FileTypes.Jpeg;
                case ".tif":
                case ".tiff": return FileTypes.Tiff;
                case ".bmp": return FileTypes.Bitmap;
                case ".tdv": return FileTypes.Tdv;
                case ".tdr": return FileTypes.Tdr;
                case ".ols": return FileTypes.Ols;
                case ".lext": return FileTypes.Lext;
                case ".vk1": return FileTypes.Vk1;
                case ".vk3": return FileTypes.Vk3;
                case ".vk4": return FileTypes.Vk4;
                case ".vk6": return FileTypes.Vk6;
                case ".vk7": return FileTypes.Vk7;
                case ".frn": return FileTypes.Frn;
                case ".zrp": return FileTypes.Zrp;
                case ".zon": return FileTypes.Zon;
                default: return FileTypes.Undefine;
            }
        }
    }
}
