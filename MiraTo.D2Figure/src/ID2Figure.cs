namespace MiraTo.D2Figure
{
	/// <summary>
	/// ２Ｄ図形を表すインターフェースです。D2* の図形クラスが実装します。
	/// </summary>
	public interface ID2Figure
	{
	}
}
