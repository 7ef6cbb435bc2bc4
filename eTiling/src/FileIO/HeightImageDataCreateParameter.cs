using MiraTo.Imaging;

namespace eTiling.FileIO
{
	/// <summary>
	/// 凹凸画像生成の際に指定するパラメータ
	/// </summary>
	class HeightImageDataCreateParameter
	{
		#region 手動設定項目

		#region 空処理

		/// <summary>
		/// 未接触領域の値設定法
		/// </summary>
		private HeightDataEmptyValueMethod emptyValueMethod;

		/// <summary>
		/// 未接触領域の値(手動設定)
		/// </summary>
		private double emptyManualValue;

		#endregion

		#endregion

		/// <summary>
		/// 未接触領域の値設定法
		/// </summary>
		public HeightDataEmptyValueMethod EmptyValueMethod
		{
			get { return emptyValueMethod; }
			set { emptyValueMethod = value; }
		}

		/// <summary>
		/// 未接触領域の値(手動設定)
		/// </summary>
		public double EmptyManualValue
		{
			get { return emptyManualValue;	}
			set { emptyManualValue = value; }
		}
	}
}
