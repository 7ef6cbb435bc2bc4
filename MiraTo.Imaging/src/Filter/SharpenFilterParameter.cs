using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
	/// <summary>
	/// SharpenFilter のパラメータです。
	/// </summary>
	public class SharpenFilterParameter : IVsFilterParameters
	{
		/// <summary>
		/// ネイティブへ参照渡しされる構造体です。設定する項目はありません。
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixFilterSharpenParameter
		{
		}

		internal JaldanixFilterSharpenParameter parameter;

		public bool Validate(IJaldanixImage image)
		{
			return true;
		}
	}
}
