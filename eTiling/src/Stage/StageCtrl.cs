using System;
using System.Runtime.InteropServices;

namespace eTiling.Stage
{

	/// <summary>
	///		StageCtrl.dll P/Invoke Interface
	/// </summary>
	class StageCtrl
	{
		/// <summary>
		///		serial communication parameter
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct					SerialCommunicationParameter
		{
			/// <summary>
			/// Field order and types must match the native struct, since LayoutKind.Sequential
			/// marshals them in declaration order.
			/// </summary>
			public ENUM_COMPORT			ComNo;					// port number
			public ENUM_BAUDRATE		BaudRate;				// baud-rate
			public ENUM_PARITY			Parity;					// parity
			public ENUM_BITLENGTH		BitLength;				// bit length
			public ENUM_STOPBIT			Stopbit;				// stop bit
			public ENUM_FLOW			Flow;					// flow control
			public ENUM_DELIMIT			Delimit;				// delimiter
			public int					Timeout;				// time out
		}

		/// <summary>
		///		connect device information
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct					StgcConnectDeviceInfo
		{
			/// <summary>
			/// Marshalled inline as a fixed buffer of MAX_PATH characters; longer paths are
			/// truncated.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
			public string				DllName;				// stage device DLL file(with absolute path)
			public EnumAxis				Axis;					// control axis
			/// <summary>
			/// Pointer to a SerialCommunicationParameter the caller allocates and keeps alive while
			/// the native call runs.
			/// </summary>
			public IntPtr				CommProperty;			// serial communication property
			public int					DeviceID;				// device ID
		}

		/// <summary>
		///		initialize parameter
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct					StgcInitParam
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
			public string				DeviceCtrlFolder;		// folder to contains device DLL files
			public IntPtr				ParentWnd;				// parent window handler
		}


		//
		//	initialize function
		//
		[DllImport("StageCtrl.dll")]
		public static extern bool		StgcInit(ref StgcInitParam param);
		[DllImport("StageCtrl.dll")]
		public static extern bool		StgcTerm();
		
		//
		//	device function
		//
		[DllImport("StageCtrl.dll")]
		public static extern bool		StgcSetDevice(ref StgcConnectDeviceInfo info);
		[DllImport("StageCtrl.dll")]
		public static extern bool		StgcRunProcess(int deviceID, int iProcessID, IntPtr arg);
		[DllImport("StageCtrl.dll")]
		public static extern bool		StgcReleaseDevice(int deviceID);

		//
		//	common function
		//
		[DllImport("StageCtrl.dll")]
		public static extern bool		StgcMoveAbsZ(int deviceID, double z);
		[DllImport("StageCtrl.dll")]
		public static extern bool		StgcMoveRelZ(int deviceID, double z);
		[DllImport("StageCtrl.dll")]
		public static extern bool		StgcMoveOrgZ(int deviceID);
		[DllImport("StageCtrl.dll")]
		public static extern bool		StgcGetLocationZ(int deviceID, out double z);
		/// <summary>
		/// The move calls are checked through this; the shown code gives no blocking guarantee.
		/// </summary>
		[DllImport("StageCtrl.dll")]
		public static extern bool		StgcIsRunning(int deviceID, out bool bRunning);

		/// <summary>
		///		COMポートナンバー
		/// </summary>
		public enum ENUM_COMPORT
		{
			/// <summary>
			/// The -1 entries mark an invalid setting; the rest count up from 0, so the numeric
			/// value is the position in the list, not the port or rate itself.
			/// </summary>
			EN_COM_INVALID = -1,
			EN_COM_1,
			EN_COM_2,
			EN_COM_3,
			EN_COM_4,
			EN_COM_5,
			EN_COM_6,
			EN_COM_7,
			EN_COM_8,
			EN_COM_9,
			EN_COM_10
		}

		/// <summary>
		///		ボーレート
		/// </summary>
		public enum ENUM_BAUDRATE
		{
			EN_BAUD_INVALID = -1,
			EN_BAUD_110,
			EN_BAUD_300,
			EN_BAUD_600,
			EN_BAUD_1200,
			EN_BAUD_2400,
			EN_BAUD_4800,
			EN_BAUD_9600,
			EN_BAUD_14400,
			EN_BAUD_19200,
			EN_BAUD_38400,
			EN_BAUD_56000,
			EN_BAUD_57600,
			EN_BAUD_115200,
			EN_BAUD_128000,
			EN_BAUD_256000,
		}

		/// <summary>
		///		パリティ
		/// </summary>
		public enum ENUM_PARITY
		{
			EN_PARITY_INVALID = -1,
			EN_PARITY_NONE,
			EN_PARITY_EVEN,
			EN_PARITY_ODD,
			EN_PARITY_MARK,
			EN_PARITY_SPACE
		}

		/// <summary>
		///		ビット長
		/// </summary>
		public enum ENUM_BITLENGTH
		{
			EN_LEN_INVALID = -1,
			EN_LEN_7BIT,
			EN_LEN_8BIT
		}

		/// <summary>
		///		ストップビット
		/// </summary>
		public enum ENUM_STOPBIT
		{
			EN_STOP_INVALID = -1,
			EN_STOP_1BIT,
			EN_STOP_15BIT,
			EN_STOP_2BIT
		}

		/// <summary>
		///		フロー制御
		/// </summary>
		public enum ENUM_FLOW
		{
			EN_FLOW_INVALID = -1,
			EN_FLOW_NONE,
			EN_FLOW_XONOFF,
			EN_FLOW_HARD,
			EN_FLOW_RSCS
		}

		/// <summary>
		///		行末（/n/r)未処理の論理処理
		/// </summary>
		public enum ENUM_DELIMIT
		{
			EN_DELIMIT_INVALID = -1,
			EN_DELIMIT_CRLF,			// CR + LF
			EN_DELIMIT_CR,				// only CR
			EN_DELIMIT_LF,				// only LF
		}

		/// <summary>
		///		control axis(use combination of those(ex: EnmAxisX | EnmAxisY))
		/// </summary>
		public enum EnumAxis
		{
			/// <summary>
			/// Single-bit flags so axes can be combined with OR.
			/// </summary>
			EnmAxisX	= 0x0001,
			EnmAxisY	= 0x0002,
			EnmAxisZ	= 0x0004,
			EnmAxisT	= 0x0008,
			EnmAxisO1	= 0x0010,
			EnmAxisO2	= 0x0020,
			EnmAxisO3	= 0x0040,
			EnmAxisO4	= 0x0080,
			EnmAxisO5	= 0x0100,
			EnmAxisO6	= 0x0200,
			EnmAxisO7	= 0x0400,
			EnmAxisO8	= 0x0800,
			EnmAxisO9	= 0x1000,
			EnmAxis10	= 0x2000,
			EnmAxis11	= 0x4000,
			EnmAxis12	= 0x8000,
			EnmAxisXY	= EnmAxisX | EnmAxisY,
			EnmAxisXYZ	= EnmAxisX | EnmAxisY | EnmAxisZ,
			EnmAxisAll	= EnmAxisXYZ | 
							EnmAxisT |
							EnmAxisO1 | EnmAxisO2 | EnmAxisO3 | EnmAxisO4 | EnmAxisO5 | EnmAxisO6 |
							EnmAxisO7 | EnmAxisO8 | EnmAxisO9 | EnmAxis10 | EnmAxis11 | EnmAxis12,
			/// <summary>
			/// Sits outside EnmAxisAll so it cannot be confused with any axis combination.
			/// </summary>
			EnmAxisInvalid = 0x10000
		}

		// Results of the stage controllers: success is positive (ReturnToOriginOperator treats <= 0 as an error).
		public enum Error
		{
			NOT_CORRESPOND = -1,		// not supported by this controller
			SUCCESS = 1,
		}

		// Process ids for StgcRunProcess: the BX61 Z stage driver's run commands.
		public enum EnumProcess
		{
			INITIALIZE_STAGE_EX = BX61Params.BX61_RUN_INIT,
			ENABLE_REMOCON = BX61Params.BX61_RUN_REMOTE_ON,
			DISABLE_REMOCON = BX61Params.BX61_RUN_REMOTE_OFF,
		}

		private const int				MAX_PATH				= 260;
	}
}
