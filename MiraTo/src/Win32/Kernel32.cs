// kernel32 memory helpers of the maker's wrapper library, done in managed code (no kernel32 here).
// Non-static with a protected constructor so that Win32API.Kernel32 can inherit its members.
using System;

namespace MiraTo.Win32
{
	public abstract class Kernel32
	{
		protected Kernel32() { }

		/// <summary>メモリをゼロで埋めます (RtlZeroMemory)。</summary>
		public static unsafe void ZeroMemory(void* destination, uint length)
		{
			byte* p = (byte*)destination;
			for (uint i = 0; i < length; i++)
			{
				p[i] = 0;
			}
		}

		/// <summary>メモリをゼロで埋めます (RtlZeroMemory)。</summary>
		public static unsafe void ZeroMemory(IntPtr destination, uint length)
		{
			ZeroMemory((void*)destination, length);
		}

		/// <summary>メモリをコピーします。重なっていてもよい (RtlMoveMemory)。</summary>
		public static unsafe void CopyMemory(IntPtr destination, IntPtr source, uint length)
		{
			Buffer.MemoryCopy((void*)source, (void*)destination, length, length);
		}
	}
}
