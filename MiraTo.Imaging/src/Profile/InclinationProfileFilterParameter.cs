/*
 * Carries, in an internal field, an empty native parameter struct packed to one byte; the class
 * has no settings and only implements the profile filter parameter interface.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Profile
{
	/// <summary>
	/// InclinationProfileFilter のパラメータです。
	/// </summary>
	public class InclinationProfileFilterParameter : IProfileFilterParameter
	{
		/// <summary>
		/// ネイティブへ参照渡しされる構造体です。設定する項目はありません。
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixFilterProfileInclinationParameter
		{
		}

		internal JaldanixFilterProfileInclinationParameter parameter;
	}
}
