// Small helpers of the maker's base library.
using System;
using System.Text;

namespace MiraTo
{
	/// <summary>バイト配列の変換。</summary>
	public static class ByteUtil
	{
		/// <summary>ASCII のバイト列を最初の NUL までの文字列にします。</summary>
		public static string AsciiBytesToString(byte[] bytes)
		{
			return Terminate(Encoding.ASCII.GetString(bytes));
		}

		/// <summary>UTF-16 のバイト列を最初の NUL までの文字列にします。</summary>
		public static string UnicodeBytesToString(byte[] bytes)
		{
			return Terminate(Encoding.Unicode.GetString(bytes));
		}

		static string Terminate(string s)
		{
			int i = s.IndexOf('\0');
			return i < 0 ? s : s.Substring(0, i);
		}
	}

	/// <summary>ビット操作。</summary>
	public static class BitUtil
	{
		/// <summary>mask のビットが立っているか。</summary>
		public static bool GetBitValue(uint value, uint mask)
		{
			return (value & mask) != 0;
		}

		/// <summary>mask のビットを on にした (または落とした) 値を返します。</summary>
		public static uint SetBitValue(uint value, uint mask, bool on)
		{
			return on ? value | mask : value & ~mask;
		}
	}

	/// <summary>数値の丸め。</summary>
	public static class NumUtil
	{
		/// <summary>四捨五入 (0.5 は 0 から遠い方へ)。</summary>
		public static double HalfAdjust(double value)
		{
			return Math.Round(value, MidpointRounding.AwayFromZero);
		}
	}

	/// <summary>例外を伝えるイベントの引数。</summary>
	public class ExceptionEventArgs : EventArgs
	{
		public ExceptionEventArgs(Exception exception)
		{
			Exception = exception;
		}

		public Exception Exception { get; }
	}
}
