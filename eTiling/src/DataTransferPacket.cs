/*
 * Base for packets that pass a COPYDATASTRUCT to native code; Pointer marshals cds into pcds
 * before returning it.
 */
using System;
using eTiling;
using System.Runtime.InteropServices;

namespace eTiling
{
	internal abstract class DataTransferPacket : IDisposable
	{
		protected Win32API.USER32.COPYDATASTRUCT cds;
		protected IntPtr pcds;

		public virtual void Dispose()
		{
		}
		public IntPtr Pointer
		{
			get
			{
				Marshal.StructureToPtr( this.cds, this.pcds, true );
				return this.pcds;
			}
		}
	}
}
