using System.Drawing;
using System.IO;

namespace MiraTo.Imaging
{
	/// <summary>
	/// A loaded image file: its display name, the source file and its size, and the texture image
	/// (the one shown and matched) and its size. Tag holds the loader's own data.
	/// </summary>
	public class ImageFileData
	{
		public ImageFileData(string srcFilePath, Size srcImageSize)
			: this(srcFilePath, srcImageSize, srcFilePath, srcImageSize)
		{
		}

		public ImageFileData(string srcFilePath, Size srcImageSize, string textureFilePath, Size textureImageSize)
			: this(Path.GetFileName(srcFilePath), srcFilePath, srcImageSize, textureFilePath, textureImageSize)
		{
		}

		public ImageFileData(string name, string srcFilePath, Size srcImageSize, string textureFilePath, Size textureImageSize)
		{
			Name = name;
			SrcFilePath = srcFilePath;
			SrcImageSize = srcImageSize;
			TextureFilePath = textureFilePath;
			TextureImageSize = textureImageSize;
		}

		public string Name { get; private set; }
		public string SrcFilePath { get; private set; }
		public Size SrcImageSize { get; private set; }
		public string TextureFilePath { get; private set; }
		public Size TextureImageSize { get; private set; }
		public object Tag { get; set; }
	}
}
