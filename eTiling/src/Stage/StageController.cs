using System;

namespace eTiling.Stage
{
	/// <summary>
	/// This class is used when controlling the stage.
	/// </summary>
	public class StageController : IStageController, IDisposable
	{
		private int		_nDescript;
		private ModelOfStage	model;
		private	StageAxisSettings	axisSettings;

		internal StageController(ModelOfStage model, StageAxisSettings axisSettings)	{
			// Every call below passes _nDescript as the device handle. It stays 0 until
			// SendStageCtrl stores the handle from StageCtrl, so that must be called first.
			_nDescript = 0;
			this.model = model;
			this.axisSettings = axisSettings;
		}
		/// <summary>
		/// Dispose releases nothing and does not close the port; call SendCloseComPort yourself
		/// before dropping this object.
		/// </summary>
		public void Dispose()	{ }

		internal ModelOfStage Model	{ get { return this.model; } }
		internal StageAxisSettings AxisSettings { get { return axisSettings; } }

		/// <summary>
		/// Will get established in entirely new form of a stage controller object.
		/// </summary>
		public void SendStageCtrl(){
			// A second call overwrites the stored handle, and nothing here closes the port opened
			// through the previous one.
			_nDescript = MiraTo.Stage.StageControl.StageCtrl();
		}

		/// <summary>
		/// Set the stage to be used name.　<para>As for strStageName, assign the name sets to this.IsStageTable.Add method.</para>
		/// </summary>
		/// <param name="strStageName">depending on the model type to be used.　If nMaker is £0 strStageName's is ignored.</param>
		public void SendSetUseStageName(string strStageName){
			// The handle from SendStageCtrl must already be stored here, since this call goes out
			// with whatever value _nDescript holds at that moment.
			MiraTo.Stage.StageControl.SetUseStageName(_nDescript, strStageName);
		}
		/// <summary>
		/// Sets parameter specially for model.
		/// </summary>
		public void SendSetUseMakerType(short sMaker){
			MiraTo.Stage.StageControl.SetUseMakerType(_nDescript, sMaker);
		}

		/// <summary>
		/// Set the communication parameter.　<para>You must perform control after using the method where you establish serial communication conditions.</para>
		/// </summary>
		/// <param name="nComPort">Specify the port name COM1, COM2 送Etc.　Can be specified with a minimum of 1, and can specify up to 16. If the port doesn't exist, error상태が returned in return value.
		/// You can decide the port number you work on communication devices using the Windows Device Manager. Press the tab, the names of the ports used by communication devices from the Control Panel - System - Device Manager (to determine the communication port関する)device is located below the Comport Properties - em - can be checked through the Ports (COM and LPT.)　When two or more communication products are installed, the COM port may change when you add a new product.</param>
		/// <param name="nSpeed">Specify baud rate.　(9,600, 19,200, 38,400, 76,800, 115,200)</param>
		/// <param name="nParityBit">Specify whether to use parity.　0:The parity mode：None～255：Parity bit sequence: None, Even, Odd (0-2), Mark, Space (3 - 4) Each is (255 can show each bit by specifying that time.)</param>
		/// <param name="nBitLen">Specify the communication data length.　5～8</param>
		/// <param name="nStopBit">The number of stop bits is specified.　Shows stop bit mode. Stopbit-１ is 0, stopbit-2 is 2, stopbit-1.5 has been selected as 1.</param>
		/// <param name="nFlow">Specify the flow control communication.　0:Does not have flow control、Hardware flow control 1 off£SFlow control 1 off£F</param>
		/// <param name="nDelim">End Mark is specified. (to end if there ²EOT.)	0～256</param>
		/// <returns>If successful, returns '0'. If it is unable to support a port or a Windows Device time is already used, in Description returns an error status status at the time of error.</returns>
		public int SendSetCommunicationParams(int nComPort, int nSpeed, int nParityBit, int nBitLen, int nStopBit, int nFlow, int nDelim){
			// The values are passed to the device layer as int with no range check here, so any
			// limits are applied by SetCommunicationParams alone.
			return MiraTo.Stage.StageControl.SetCommunicationParams(_nDescript, nComPort, nSpeed, nParityBit, nBitLen, nStopBit, nFlow, nDelim);
		}
		/// <summary>
		/// Set the communication parameter.　<para>You must perform control after using the method where you establish serial communication conditions.</para>
		/// </summary>
		/// <param name="nComPort">Specify the port name COM1, COM2 送Etc.　Can be specified with a minimum of 1, and can specify up to 16. If the port doesn't exist, error상태が returned in return value.
		/// You can decide the port number you work on communication devices using the Windows Device Manager. Press the tab, the names of the ports used by communication devices from the Control Panel - System - Device Manager (to determine the communication port関する)device is located below the Comport Properties - em - can be checked through the Ports (COM and LPT.)　When two or more communication products are installed, the COM port may change when you add a new product.</param>
		/// <param name="nSpeed">Specify baud rate.　(9,600, 19,200, 38,400, 76,800, 115,200)</param>
		/// <param name="nParityBit">Specify whether to use parity.　0:The parity mode：None～255：Parity bit sequence: None, Even, Odd (0-2), Mark, Space (3 - 4) Each is (255 can show each bit by specifying that time.)</param>
		/// <param name="nBitLen">Specify the communication data length.　5～8</param>
		/// <param name="nStopBit">The number of stop bits is specified.　Shows stop bit mode. Stopbit-１ is 0, stopbit-2 is 2, stopbit-1.5 has been selected as 1.</param>
		/// <param name="nFlow">Specify the flow control communication.　0:Does not have flow control、Hardware flow control 1 off£SFlow control 1 off£F</param>
		/// <param name="nDelim">End Mark is specified. (to end if there ²EOT.)	0～256</param>
		/// <param name="nTimeout">Timeout value specification</param>
		/// <returns>If successful, returns '0'. If it is unable to support a port or a Windows Device time is already used, in Description returns an error status status at the time of error.</returns>
		public int SendSetCommunicationParams(int nComPort, int nSpeed, int nParityBit, int nBitLen, int nStopBit, int nFlow, int nDelim, int nTimeout){
			MiraTo.Stage.StageCommunicationParameter param=new MiraTo.Stage.StageCommunicationParameter();
			param.ComNo = (short)nComPort;
			// The int arguments are narrowed to short with an unchecked cast, so a value above
			// 32767 wraps; for example 76800 becomes 11264 and 115200 becomes -15872. The
			// seven-argument overload passes the int values through without this narrowing.
			param.BaudRate = (short)nSpeed;
			param.Parity = (short)nParityBit;
			param.BitLength = (short)nBitLen;
			param.Stopbit = (short)nStopBit;
			param.Flow = (short)nFlow;
			param.Delimit = (short)nDelim;
			// Timeout is the only field kept as int, so it is the one value here that is not
			// narrowed.
			param.Timeout = nTimeout;
			// The struct is passed by ref, so the call works on this local copy; the caller's
			// arguments are never changed by it.
			return MiraTo.Stage.StageControl.SetCommunicationParam(_nDescript, ref param);
		}
		/// <summary>
		/// Open up communication by serial communication conditions that were established.
		/// </summary>
		/// <returns>If successful, returns '0'. When it is unable to open a port, returned error yuryouご</returns>
		public int SendOpenComPort(){
			// Opening uses the parameters already set through SendSetCommunicationParams, so set
			// them first.
			return MiraTo.Stage.StageControl.OpenComPort(_nDescript);
		}
		/// <summary>
		/// Close a communication.
		/// </summary>
		/// <returns>If successful, returns '0'.　If it is unable to close the port, true is returned.</returns>
		public int SendCloseComPort(){
			return MiraTo.Stage.StageControl.CloseComPort(_nDescript);
		}
		/// <summary>
		/// Will search the current coordinates for 3 axes.
		/// </summary>
		/// <param name="iXpos">Coordinate of X shaft</param>
		/// <param name="iYpos">Coordinates of Y-axis</param>
		/// <param name="iZpos">Coordinate of the Z-axis</param>
		/// <returns>Returns '0' if normal. If no response during time-out period, 2 is returned. If the specified stage doesn't have, or errors during communication, 16 returned.</returns>
		public int SendGetStagePosition(ref int iXpos, ref int iYpos, ref int iZpos){
			return MiraTo.Stage.StageControl.GetStagePosition(_nDescript, ref iXpos, ref iYpos, ref iZpos);
		}
		/// <summary>
		/// Will move to the specified location of the absolute coordinates.
		/// </summary>
		/// <param name="lXpos">Coordinate of X shaft</param>
		/// <param name="lYpos">Coordinates of Y-axis</param>
		/// <param name="lZpos">Coordinate of the Z-axis</param>
		/// <returns>Returns '0' if normal.</returns>
		public int SendMoveABS(int lXpos, int lYpos, int lZpos){
			return MiraTo.Stage.StageControl.MoveABS(_nDescript, lXpos, lYpos, lZpos);
		}
		/// <summary>
		/// Will move for minute to the specified coordinate.
		/// </summary>
		/// <param name="lXpos">Coordinate of X shaft.　Specified in the range of (10000000 to 10000000).</param>
		/// <param name="lYpos">Coordinates of Y-axis.　Specified in the range of (10000000 to 10000000).</param>
		/// <param name="lZpos">Coordinate of the Z-axis.　Specified in the range of (10000000 to 10000000).</param>
		/// <returns>Returns '0' if normal.</returns>
		public int SendMoveREL(int lXpos, int lYpos, int lZpos){
			return MiraTo.Stage.StageControl.MoveREL(_nDescript, lXpos, lYpos, lZpos);
		}
		/// <summary>
		/// Move in the direction specified in each axis.
		/// </summary>
		/// <param name="iDirectionX">Move directions of the X axis.　-1 = lower left, 0 = move no 11 is lower right.</param>
		/// <param name="iDirectionY">Move direction of the Y axis.　-1 = up, 0 = move no 11 = downwards.</param>
		/// <param name="iDirectionZ">Move direction of the Z axis.　-1 = lowering், 0 = move no 11 = upward.</param>
		/// <returns>Returns '0' if normal.</returns>
		public int SendMoveJOG(short iDirectionX, short iDirectionY, short iDirectionZ){
			return MiraTo.Stage.StageControl.MoveJOG(_nDescript, iDirectionX, iDirectionY, iDirectionZ);
		}

		/// <summary>
		/// Moves to the origin position.
		/// </summary>
		/// <returns>Returns '0' if normal.</returns>
		public int SendMoveOriginPosition(){
			return MiraTo.Stage.StageControl.MoveOriginPosition(_nDescript);
		}
		/// <summary>
		/// Set the speed of each axis.
		/// </summary>
		/// <param name="sAxis">Specify the axis as soon as post-processing.　0:X-axis 送1: Y-axis 送2:Z-axis or applicable to all axes 送3</param>
		/// <param name="lFirstSpeed">Slow speed[PPS]-is specified.　Specified in the range from 200 to 100000.　If it is out of a range is assigned to the upper/lower limits of the range.</param>
		/// <param name="lSpeed">Move speed is specified.　Specified in the range from 200 to 100000.　If it is out of a range is assigned to the upper/lower limits of the range.</param>
		/// <param name="lUpDown">Speed change rate is specified.　Specify the rate from 2 to 20.　If it is out of a range is assigned to the upper/lower limits of the range.</param>
		/// <returns>Returns '0' if normal.</returns>
		public int SendSetMoveSpeeds(short sAxis, int lFirstSpeed, int lSpeed, int lUpDown){
			return MiraTo.Stage.StageControl.SetMoveSpeeds(_nDescript, sAxis, lFirstSpeed, lSpeed, lUpDown);
		}
		/// <summary>
		/// Control a joystick operation at the manipulator.
		/// </summary>
		/// <param name="bRemote">If 0, returns 22 to prohibit control.　If you specify a value other than 0, the joystick operation can be controlled.</param>
		/// <returns>Returns '0' if normal.</returns>
		/// <remarks>You can't control the joystick operation from the software side in this method.</remarks>
		public int SendRemoteStage(int bRemote){
			return MiraTo.Stage.StageControl.RemoteStage(_nDescript, bRemote);
		}
		/// <summary>
		/// Will query whether the stage device acts or it stops.
		/// </summary>
		/// <returns>If the stage is operating, returns '0'.  If ＋the current オペレーション value$0 orders that the working stage has stopped.  55 If the action time works, returns -55.</returns>
		public int SendIsStageRunning(){
			return MiraTo.Stage.StageControl.IsStageRunning(_nDescript);
		}
		/// <summary>
		/// Unlike SendIsStageRunning, this reports the state through getData and treats a return of
		/// 0 from IsStageRunningEx as failure, throwing StageException instead of returning a code.
		/// Callers must catch the exception rather than test the result.
		/// </summary>
		public int SendIsStageRunningEx(){
			int getData = 0;
			if ( MiraTo.Stage.StageControl.IsStageRunningEx( _nDescript, ref getData ) == 0 )
				throw new StageException("Stage Error.");
			// getData starts at 0, so this returns 0 if the call succeeds without writing to it.
			return getData;
		}
		/// <summary>
		/// Set the stage direction of the 3-axis stage.
		/// </summary>
		/// <param name="iAxis">axis type</param>
		/// <param name="iDirection">stage direction</param>
		/// <remarks>If it succeeds in setting, returns '0', If an error, returns '-1'.
		/// If z-axis, there's nothing set.
		/// Because z-axis isn't set。
		/// Depending on a sample owner because the direction where microscopes attach already differs.
		/// It is necessary to adjust +-setup at the time of installation.</remarks>
		public int SetStageDirection(int iAxis, int iDirection){
			// The return code comes back unchanged, so callers must check it themselves.
			return MiraTo.Stage.StageControl.StgSetStageDirection(_nDescript, iAxis, iDirection);
		}
		/// <summary>
		/// Will it initialize so that it can be used? whether a stage.
		/// </summary>
		public int SendInitialize(){
			return MiraTo.Stage.StageControl.InitializeStage(_nDescript);
		}
	
		/// <summary>
		/// Will you refer to this stage function property?
		/// </summary>
		/// <param name="id">Stage function property ID to do a reference</param>
		/// <param name="value">returned value</param>
		public int SendGetStageFunctionProperty(StageFunctionPropertyId id, ref int value){
			return MiraTo.Stage.StageControl.GetStageFunctionProperty(_nDescript, (int)id, ref value);
		}
	
		/// <summary>
		/// The three axis numbers go to the device layer unchanged; nothing here checks them for
		/// range or duplicates.
		/// </summary>
		public int SetAxisNum(short siAxisX, short siAxisY, short siAxisZ){
			return MiraTo.Stage.StageControl.SetAxisNum(_nDescript, siAxisX, siAxisY, siAxisZ);
		}

		/// <summary>
		/// This is static and takes no handle, so it can be called before SendStageCtrl to query a
		/// maker type and stage name.
		/// </summary>
		public static int SendGetDeviceFunctionProperty(short siMakerType, System.String lpszStageName, StageFunctionPropertyId id, ref int value){
			return MiraTo.Stage.StageControl.GetDeviceFunctionProperty(siMakerType, lpszStageName, (int)id, ref value);
		}
	
		public int SendData(string strData){
			return MiraTo.Stage.StageControl.SendStageData(_nDescript, strData);
		}
	
		public int ReceiveData(ref string strData, ref int iStatus){
			// The buffer holds 255 characters and the same limit is passed to ReceiveStageData, so
			// a longer reply cannot be returned whole in one call; the two numbers must change
			// together.
			System.Text.StringBuilder lpsReceiveData = new System.Text.StringBuilder(255);
			int result = MiraTo.Stage.StageControl.ReceiveStageData(_nDescript, lpsReceiveData, 255, ref iStatus);
			// strData is replaced on every call, even when result reports an error, so an empty or
			// partial string can come back alongside a failure code.
			strData = lpsReceiveData.ToString();
			return result;
		}
		/// <summary>
		/// The handle must be valid here too; this only forwards the three coordinates, and no
		/// check is made in this class.
		/// </summary>
		public int SetStagePosition(int lXpos, int lYpos, int lZpos){
			return MiraTo.Stage.StageControl.SetStagePosition(_nDescript, lXpos, lYpos, lZpos);
		}
	}
}
