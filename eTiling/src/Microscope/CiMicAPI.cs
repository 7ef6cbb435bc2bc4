/*
 * Declares stdcall imports from a native microscope driver library: opening a real device or a
 * simulator, reading and writing device data and metadata, registering a callback, and sending
 * dedicated commands. ShowSimulationWindow builds a dedicated command whose data is two 32-bit
 * integers in unmanaged memory, passes it to the driver, and frees the buffer afterwards.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace eTiling.Microscope {
	// 弐式系の関数群
	static class CiMicAPI {
		/// <summary>
		/// Every import below loads this library on its first call and throws DllNotFoundException
		/// if it cannot be found.
		/// </summary>
		public const string DllName = "Ci_Mic_Driver.dll";

		[DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
		public static extern NikonMicResult MIC_GetDeviceList(
			ref uint uiDeviceCount,
			ref IntPtr ppiDeviceTypeList);

		[DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		public static extern NikonMicResult MIC_Open(
			int iDeviceIndex,
			ref ulong uiConnectedAccesoryMask,
			int uiErrMsgMaxSize, StringBuilder pwszErrMsg);

		[DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		public static extern NikonMicResult MIC_SimulatorOpen(
			int iDeviceType,
			ref ulong uiConnectedAccesoryMask,
			int uiErrMsgMaxSize, StringBuilder pwszErrMsg);

		[DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
		public static extern NikonMicResult MIC_Close();

		[DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
		public static extern NikonMicResult MIC_MetadataGet(
			ref MIC_MetaData sMetaData);

		/// <summary>
		/// The callback is passed as a raw pointer, so a delegate turned into one must stay
		/// referenced for as long as the driver may call it.
		/// </summary>
		[DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
		public static extern NikonMicResult MIC_GeneralCallbackSet(
			IntPtr fMIC_GeneralCallback);

		[DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
		public static extern NikonMicResult MIC_DataGet(
			ref MIC_Data sData);

		/// <summary>
		/// bCallbackRequired uses default bool marshalling, which sends it as a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
		public static extern NikonMicResult MIC_DataSet(
			ref MIC_Data sDataIn,
			ref MIC_Data sDataOut,
			bool bCallbackRequired);

		[DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
		public static extern NikonMicResult MIC_DedicatedCommand(
			ref MIC_Command sCommand,
			IntPtr pUserOutParam);

		public static NikonMicResult ShowSimulationWindow(bool show) {
			var command = new MIC_Command();

			command.wszCommandString = "SHOW_SIMULATION_WINDOW";
			var pData = IntPtr.Zero;
			try {
				// 2 * 4 bytes holds exactly the two 32-bit ints in testData.
				pData = Marshal.AllocHGlobal(2 * 4);
				int[] testData = {
				0, show ? 1 : 0
			  };

				Marshal.Copy(testData, 0, pData, testData.Length);

				// The buffer is freed in the finally block as soon as the call returns, so it is
				// valid only while MIC_DedicatedCommand runs.
				command.pCommandData = pData;

				return MIC_DedicatedCommand(
				ref command,
				IntPtr.Zero);
			} finally {
				// If AllocHGlobal throws, pData is still IntPtr.Zero and nothing is freed.
				if (pData != IntPtr.Zero) {
					Marshal.FreeHGlobal(pData);
				}
			}
		}
	}
}
