/*
	フィルタパラメータ
*/
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
	/// <summary>
	/// メディアンフィルタのパラメータクラスです。
	/// </summary>
	public class FilterParameters : IVsFilterParameters
	{
		/// <summary>
		/// Pack=1 sequential layout must match the native parameter record, which MedianFilter
		/// passes by ref.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct JaldanixFilterParameter
		{
			// メディアンフィルタサイズ
			public JaldanixFilterSize FilterSize;
		}
		
		internal JaldanixFilterParameter parameter;
		
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public FilterParameters()
		{
			// New instances default to a 3×3 window.
			parameter.FilterSize=JaldanixFilterSize.Size3_3;
		}

		/// <summary>
		/// フィルタサイズを取得／設定します
		/// </summary>
		public JaldanixFilterSize Size
		{
			get
			{
				return parameter.FilterSize;
			}
			set
			{
				parameter.FilterSize=value;
			}
		}
		
		/// <summary>
		/// フィルタパラメータの整合性をチェックします
		/// </summary>
		/// <param name="image"></param>
		/// <returns></returns>
		public bool Validate(IJaldanixImage image)
		{
			// Only the numeric value of FilterSize decides the result: 1 through 4 inclusive pass,
			// and anything below 1 or above 4 fails.
			if((int)parameter.FilterSize<(int)1
				||(int)parameter.FilterSize>(int)4){
				return false;
			}
			return true;
		}
	}
}
