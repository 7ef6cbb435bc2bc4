using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Iac
{
	/// <summary>
	/// 画像データを他のアプリケーションへ転送するときのデータです。
	/// </summary>
	public class Img2TransferApplicationData
	{
		/// <summary>
		/// ネイティブへ参照渡しされる構造体です。設定する項目はありません。
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixImg2TransferApplicationData
		{
		}

		internal JaldanixImg2TransferApplicationData data = new JaldanixImg2TransferApplicationData();
	}
}
