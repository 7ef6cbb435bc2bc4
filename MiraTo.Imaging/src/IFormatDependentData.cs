namespace MiraTo.Imaging
{
	/// <summary>
	/// ファイル形式ごとの依存情報を表すインターフェースです。
	/// </summary>
	public interface IFormatDependentData
	{
	}
}
