namespace eTiling.Imaging
{
	/// <summary>
	/// Byteの操作を行う static クラスです。
	/// </summary>
    internal static class BitHelper
	{
		/// <summary>
		/// 指定ビットの値を取得する
		/// </summary>
		/// <param name="_byte">調査対象</param>
		/// <param name="_position">ビット位置</param>
		/// <returns>ビットの値</returns>
		public static bool GetBit(byte _byte, int _position)
		{
			// Position is expected in 0..7; higher positions shift the bit out and read as false.
			return (((_byte >> _position) & 1) != 0);
		}
		/// <summary>
		/// 指定したビットに値を設定する
		/// </summary>
		/// <param name="_byte">変更対象</param>
		/// <param name="_position">変更位置</param>
		/// <param name="_bit">設定値</param>
		/// <returns>変更後の値</returns>
		public static byte SetBit(byte _byte, int _position, bool _bit)
		{
			if (_bit)
			{
				// The shift is done on int and truncated to byte, so positions of 8 or more leave
				// the byte unchanged when setting.
				return (byte)(_byte | (1 << _position));
			}
			else
			{
				return (byte)(_byte & ~(1 << _position));
			}
		}
	}
}
