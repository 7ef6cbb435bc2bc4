namespace MiraTo.Imaging.Profile
{
	/// <summary>
	/// プロファイルフィルタのパラメータを表すインターフェースです。
	/// </summary>
	public interface IProfileFilterParameter
	{
	}
}
