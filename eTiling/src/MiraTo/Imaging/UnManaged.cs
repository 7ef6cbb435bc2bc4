/*
 * Declares sequential-layout interop structures: file-mapping handles and a calibration record
 * with an equation type, coefficients, unit, minus flag and axis name.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging {
	/// <summary>ファイルマップ定義構造体です。</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct FileMapData {
		/// <summary>ファイルハンドル。</summary>
		public IntPtr hFile;

		/// <summary>ファイルマップハンドル。</summary>
		public IntPtr hFileMap;

		/// <summary>データハンドル。</summary>
		public IntPtr pData;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
	public struct JaldanixCalibrationET {
		internal JaldanixEquationTypes Type;
		public VsmCoefficient Coefficient;
		public JaldanixCalibrationUnit Unit;
		public bool IsEnableMinus;

		/// <summary>
		/// Marshalled inline as a fixed 64-byte field, not as a pointer.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public byte[] YAxisName;
	};
}
