/*
 * Maps a numeric file format code to a file extension, returning ".jpg" for code 0 and any
 * unrecognised code.
 */
namespace eTiling.CaptureFileNames
{
	/// <summary>
	/// 撮像データのファイル名に関するユーティリティ
	/// </summary>
	internal static class CaptureFileNameUtil
	{
		public static string GetExtension(int formatMode)
		{
			switch (formatMode)
			{
				case 0:
					return ".jpg";
				case 1:
					return ".bmp";
				case 2:
					return ".tif";
				case 10:
					return ".tdr";
				case 11:
					return ".tdv";
				default:
					return ".jpg";
			}
		}
	}
}
