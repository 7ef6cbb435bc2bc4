using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Iac
{
	/// <summary>
	/// TDV データを他のアプリケーションへ転送するときのデータです。
	/// </summary>
	public class TdvTransferApplicationData
	{
		/// <summary>
		/// ネイティブへ参照渡しされる構造体です。設定する項目はありません。
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixTdvTransferApplicationData
		{
		}

		internal JaldanixTdvTransferApplicationData data = new JaldanixTdvTransferApplicationData();
	}
}
