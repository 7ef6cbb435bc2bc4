using System;
using System.Runtime.InteropServices;

namespace eTiling
{
	/// <summary>
	/// A WM_COPYDATA packet that carries a file path (UTF-16, NUL-terminated) to the 3D
	/// measurement application; dwData tells what the receiver does with the file.
	/// </summary>
	internal class FilePathPacket : DataTransferPacket
	{
		protected FilePathPacket(int command, string filePath)
		{
			this.cds.dwData = (IntPtr)command;
			this.cds.lpData = Marshal.StringToHGlobalUni(filePath);
			this.cds.cbData = (filePath.Length + 1) * 2;
			this.pcds = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Win32API.USER32.COPYDATASTRUCT)));
		}

		public override void Dispose()
		{
			Marshal.FreeHGlobal(this.cds.lpData);
			Marshal.FreeHGlobal(this.pcds);
		}
	}

	/// <summary>Asks the receiver to open a 3D data file (command 1).</summary>
	internal class FileOpenPacket : FilePathPacket
	{
		public FileOpenPacket(string filePath) : base(1, filePath) { }
	}

	/// <summary>Hands the receiver a TDV file to take over (command 2).</summary>
	internal class TdvTransferPacket : FilePathPacket
	{
		public TdvTransferPacket(string filePath) : base(2, filePath) { }
	}
}
