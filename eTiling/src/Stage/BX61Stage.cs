/*
 * Drives a single Z axis through the StageCtrl native API while presenting the three-axis
 * IStageController interface. The constructor allocates unmanaged buffers for the serial
 * parameters and the init struct. SendStageCtrl starts the library with the parent window, and
 * SendSetCommunicationParams fills the managed serial settings. SendOpenComPort then copies both
 * structs into their buffers, registers the device, initializes it and enables remote control.
 * Dispose disables remote control, terminates the library and frees the buffers. The X argument of
 * the move calls and the iXpos output carry the Z value, and many interface calls only report
 * SUCCESS or NOT_CORRESPOND.
 */
using System;
using System.Runtime.InteropServices;

namespace eTiling.Stage
{
	class BX61Stage : IStageController
	{
		#region Fields

		const string DllName = "BX61ZStage.dll";

		readonly System.Windows.Forms.Form parentForm;
		StageCtrl.StgcConnectDeviceInfo deviceInfo;
		StageCtrl.SerialCommunicationParameter comParams;
		IntPtr pComParams;
		/// <summary>
		/// Holding the struct in a field also keeps its MoveStage delegate reachable for as long as
		/// this object is. The native side holds only the function pointer, which does not keep the
		/// delegate alive.
		/// </summary>
		BX61Params.BX61ZStageInit initStruct;
		IntPtr pInitStruct;

		// 一押しの移動量
		int onepushLength = 100;

		#endregion

		#region Constructors

		public BX61Stage(System.Windows.Forms.Form _parentForm)
		{
			this.parentForm = _parentForm;

			deviceInfo = new StageCtrl.StgcConnectDeviceInfo();

			comParams = new StageCtrl.SerialCommunicationParameter();
			pComParams = Marshal.AllocHGlobal(Marshal.SizeOf(comParams));
			// The device info points at the unmanaged buffer, so the native side reads whatever
			// SendOpenComPort last copied into it, not comParams itself.
			deviceInfo.CommProperty = pComParams;

			initStruct = new BX61Params.BX61ZStageInit();
			initStruct.IniFileDirectory = System.Windows.Forms.Application.StartupPath;
			initStruct.MoveStage = Stage_MoveStage;
			// Unmanaged copy of initStruct; it is filled here, refreshed in SendOpenComPort and
			// freed in Dispose.
			pInitStruct = Marshal.AllocHGlobal(Marshal.SizeOf(initStruct));
			Marshal.StructureToPtr(initStruct, pInitStruct, false);
		}
		#endregion

		#region IDisposable 実装

		public void Dispose()
		{
			SendRemoteStage(0);

			StageCtrl.StgcTerm();
			
			if (pComParams != IntPtr.Zero) {
				Marshal.FreeHGlobal(pComParams);
				pComParams = IntPtr.Zero;
			}
			if (pInitStruct != IntPtr.Zero) {
				Marshal.FreeHGlobal(pInitStruct);
				pInitStruct = IntPtr.Zero;
			}
		}
		#endregion

		#region Properties

		public int OnepushLength
		{
			get { return onepushLength; }
			set { onepushLength = value; }
		}
		#endregion

		#region IStageController - Methods

		public void SendStageCtrl()
		{
			StageCtrl.StgcInitParam InitParam = new StageCtrl.StgcInitParam();
			InitParam.DeviceCtrlFolder = System.Windows.Forms.Application.StartupPath;
			InitParam.ParentWnd = parentForm.Handle;

			StageCtrl.StgcInit(ref InitParam);
		}

		public void SendSetUseStageName(string strStageName)
		{
		}

		public void SendSetUseMakerType(short sMaker)
		{
		}

		public int SendSetAxisSign(int nAxis, short sSign)
		{
			return (int)StageCtrl.Error.SUCCESS;
		}

		/// <summary>
		/// Only the COM port is kept, and the other settings are ignored. The value lands in the
		/// managed comParams and reaches the device only when SendOpenComPort marshals it, so this
		/// must be called before that.
		/// </summary>
		public int SendSetCommunicationParams(int nComPort,
											  int nSpeed,
											  int nParityBit,
											  int nBitLen,
											  int nStopBit,
											  int nFlow,
											  int nDelim)
		{
			comParams.ComNo = (StageCtrl.ENUM_COMPORT)nComPort;
			return (int)StageCtrl.Error.SUCCESS;
		}

		public int SendSetCommunicationParams(int nComPort,
											  int nSpeed,
											  int nParityBit,
											  int nBitLen,
											  int nStopBit,
											  int nFlow,
											  int nDelim,
											  int nTimeOut)
		{
			SendSetCommunicationParams(nComPort, nSpeed, nParityBit, nBitLen, nStopBit, nFlow, nDelim);
			comParams.Timeout = nTimeOut;
			return (int)StageCtrl.Error.SUCCESS;
		}

		public int SendOpenComPort()
		{
			deviceInfo.DllName = DllName;
			deviceInfo.Axis = StageCtrl.EnumAxis.EnmAxisZ;
			Marshal.StructureToPtr(comParams, pComParams, true);
			StageCtrl.StgcSetDevice(ref deviceInfo);

			// Passing true frees the string copy made by the earlier StructureToPtr before the new
			// one is written.
			Marshal.StructureToPtr(initStruct, pInitStruct, true);
			StageCtrl.StgcRunProcess(deviceInfo.DeviceID, (int)StageCtrl.EnumProcess.INITIALIZE_STAGE_EX, pInitStruct);

			SendRemoteStage(1);

			return (int)StageCtrl.Error.SUCCESS;
		}

		public int SendCloseComPort()
		{
			StageCtrl.StgcReleaseDevice(deviceInfo.DeviceID);
			return (int)StageCtrl.Error.SUCCESS;
		}

		/// <summary>
		/// The Z position is returned in iXpos, truncated to int; iYpos and iZpos are left
		/// unchanged.
		/// </summary>
		public int SendGetStagePosition(ref int iXpos, ref int iYpos, ref int iZpos)
		{
			double position;
			StageCtrl.StgcGetLocationZ(deviceInfo.DeviceID, out position);
			iXpos = (int)position;
			return (int)StageCtrl.Error.SUCCESS;
		}

		public int SendMoveABS(int lXpos, int lYpos, int lZpos)
		{
			StageCtrl.StgcMoveAbsZ(deviceInfo.DeviceID, lXpos);
			return (int)StageCtrl.Error.SUCCESS;
		}

		public int SendMoveREL(int lXpos, int lYpos, int lZpos)
		{
			StageCtrl.StgcMoveRelZ(deviceInfo.DeviceID, lXpos);
			return (int)StageCtrl.Error.SUCCESS;
		}

		public int SendMoveJOG(short iDirectionX, short iDirectionY, short iDirectionZ)
		{
			return (int)StageCtrl.Error.NOT_CORRESPOND;
		}

		public int SendMoveOriginPosition()
		{
			StageCtrl.StgcMoveOrgZ(deviceInfo.DeviceID);
			return (int)StageCtrl.Error.SUCCESS;
		}

		public int SendIsStageRunning()
		{
			return 0;
		}

		public int SendIsStageRunningEx()
		{
			return 0;
		}

		public int SetStageDirection(int iAxis,
									 int iDirection)
		{
			return (int)StageCtrl.Error.SUCCESS;
		}

		public int SendSetMoveSpeeds(short sAxis,
									 int lFirstSpeed,
									 int lSpeed,
									 int lUpDown)
		{
			return (int)StageCtrl.Error.SUCCESS;
		}

		public int SendRemoteStage(int bRemote)
		{
			if (bRemote != 0) {
				StageCtrl.StgcRunProcess(deviceInfo.DeviceID, (int)StageCtrl.EnumProcess.ENABLE_REMOCON, IntPtr.Zero);
			} else {
				StageCtrl.StgcRunProcess(deviceInfo.DeviceID, (int)StageCtrl.EnumProcess.DISABLE_REMOCON, IntPtr.Zero);
			}
			return (int)StageCtrl.Error.SUCCESS;
		}

		public int SendInitialize()
		{
			return (int)StageCtrl.Error.SUCCESS;
		}

		/// <summary>
		/// Reports 1 for AxisX and AxisY. For any other id, value is left as passed in and
		/// NOT_CORRESPOND is returned.
		/// </summary>
		public int SendGetStageFunctionProperty(StageFunctionPropertyId id, ref int value)
		{
			switch (id) {
				case StageFunctionPropertyId.AxisX:
				case StageFunctionPropertyId.AxisY:
					value = 1;
					return (int)StageCtrl.Error.SUCCESS;

				default:
					return (int)StageCtrl.Error.NOT_CORRESPOND;
			}
		}

		public int SendData(string strData)
		{
			return (int)StageCtrl.Error.NOT_CORRESPOND;
		}

		public int ReceiveData(ref string strData, ref int iStatus)
		{
			return (int)StageCtrl.Error.NOT_CORRESPOND;
		}

		public int SetStagePosition(int lXpos, int lYpos, int lZpos)
		{
			return (int)StageCtrl.Error.NOT_CORRESPOND;
		}
		#endregion

		/// <summary>
		/// Callback the native library reaches through initStruct.MoveStage. Any positive value
		/// moves Z by +onepushLength, and zero or a negative value moves it by -onepushLength; for
		/// example, with the default 100 and value -1, it moves -100.
		/// </summary>
		private void Stage_MoveStage(IntPtr pArgs, int value)
		{
			System.Console.WriteLine("Stage_MoveStage {0}", value);

			if (value > 0) {
				StageCtrl.StgcMoveRelZ(deviceInfo.DeviceID, onepushLength);
			} else {
				StageCtrl.StgcMoveRelZ(deviceInfo.DeviceID, -onepushLength);
			}
		}

	}
}
