/*
 * Describes the init block handed to the native Z-stage library: an ANSI directory string and a
 * move callback, laid out sequentially with 4-byte packing.
 */
using System;
using System.Runtime.InteropServices;

namespace eTiling.Stage
{
	public class BX61Params
	{
		public delegate void BXCallbackMoveStage(IntPtr pArgs, int value);

		[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
		public struct BX61ZStageInit
		{
			[MarshalAs(UnmanagedType.LPStr)]
			public string IniFileDirectory;
			[MarshalAs(UnmanagedType.FunctionPtr)]
			public BXCallbackMoveStage MoveStage;
		}
	}
}
