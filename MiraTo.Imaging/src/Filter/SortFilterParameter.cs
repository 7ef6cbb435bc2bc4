using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
	/// <summary>
	/// SortFilter のパラメータです。
	/// </summary>
	public class SortFilterParameter : IVsFilterParameters
	{
		/// <summary>
		/// ネイティブへ参照渡しされる構造体です。設定する項目はありません。
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixFilterSortParameter
		{
		}

		internal JaldanixFilterSortParameter parameter;

		public bool Validate(IJaldanixImage image)
		{
			return true;
		}
	}
}
