/*
 * Resolves the path of the file that holds an image's source data. For a Vk6 file type whose path
 * extension maps to another type, the path is looked up through Vk6FileDataManager and its SrcFile
 * is returned; any other path comes back unchanged.
 */
using MiraTo.Imaging;

namespace eTiling.FileIO
{
	/// <summary>
	/// イメージファイルのI/Oユーティリティ関数群を定義します。
	/// </summary>
	internal static class ImageFileIOUtil
	{
		/// <summary>
		/// 引数のファイルがビットマップファイルであればそのままビットマップファイル名を返します。
		/// ビットマップファイルでなければビットマップファイルを拡張子変更して返します。
		/// </summary>
		/// <param name="file">画像ファイル</param>
		/// <param name="srcFileType">画像ファイルの種類</param>
		/// <returns>ビットマップファイル名</returns>
		public static string GetSourceFilePath(string file, FileTypes srcFileType)
		{
			var srcFilePath = file;
			if (Vk6FileData.IsVk6File(srcFileType) &&
			  (FileUtility.GetFileType(System.IO.Path.GetExtension(srcFilePath)) != srcFileType))
			{
				srcFilePath = Vk6FileDataManager.GetFileDataByExpectedFile(srcFilePath).SrcFile;
			}
			return srcFilePath;
		}
	}
}
