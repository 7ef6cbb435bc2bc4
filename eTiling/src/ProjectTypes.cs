namespace eTiling
{
	/// <summary>
	/// 登録プロジェクトの種類
	/// </summary>
	public enum ProjectTypes
	{
		/// <summary>
		/// 通常
		/// </summary>
		Normal,

		/// <summary>
		/// 分割
		/// </summary>
		Division,
	};
}
