/*
 * Declares the operations a stage driver offers (communication setup, port open and close,
 * absolute, relative and jog moves, origin return, speeds, remote mode, raw send and receive) and
 * the enums for stage models, capture range modes and queryable function properties. Most
 * operations return an int status, and the position query and ReceiveData hand results back
 * through ref parameters.
 */
namespace eTiling.Stage {
  using System;


  /// <summary>
  /// IStageController.
  /// </summary>
  internal interface IStageController : IDisposable {
    void SendStageCtrl();
    void SendSetUseStageName( string strStageName );
    void SendSetUseMakerType( short sMaker );
    int SendSetCommunicationParams( int nComPort, int nSpeed, int nParityBit, int nBitLen, int nStopBit, int nFlow, int nDelim );
    /// <summary>
    /// The same as the overload above but with an extra timeout argument.
    /// </summary>
    int SendSetCommunicationParams( int nComPort, int nSpeed, int nParityBit, int nBitLen, int nStopBit, int nFlow, int nDelim, int nTimeout );

    int SendOpenComPort();
    int SendCloseComPort();

    /// <summary>
    /// The three coordinates are written back through the ref parameters; the int result is
    /// separate from them.
    /// </summary>
    int SendGetStagePosition( ref int iXpos, ref int iYpos, ref int iZpos );

    int SendMoveABS( int lXpos, int lYpos, int lZpos );
    /// <summary>
    /// Same signature as SendMoveABS, but the values are taken as offsets from the current
    /// position.
    /// </summary>
    int SendMoveREL( int lXpos, int lYpos, int lZpos );
    /// <summary>
    /// Takes one short per axis that selects a direction instead of a distance.
    /// </summary>
    int SendMoveJOG( short iDirectionX, short iDirectionY, short iDirectionZ );
    int SendMoveOriginPosition();

    int SendIsStageRunning();
    int SendIsStageRunningEx();

    int SetStageDirection( int iAxis, int iDirection );

    int SendSetMoveSpeeds( short sAxis, int lFirstSpeed, int lSpeed, int lUpDown );

    int SendRemoteStage( int bRemote );

    int SendInitialize();

    /// <summary>
    /// The id chooses which property from StageFunctionPropertyId is read, and the value comes back
    /// in iValue.
    /// </summary>
    int SendGetStageFunctionProperty( StageFunctionPropertyId iId, ref int iValue );

    int SendData( string strData );
    /// <summary>
    /// Both the received text and a status value are returned through ref parameters.
    /// </summary>
    int ReceiveData( ref string strData, ref int iStatus );

    int SetStagePosition( int lXpos, int lYpos, int lZpos );
  }


  /// <summary>
  /// Every value after COMS_XYZ is implicit, for example BX61 is 12 and COMS_CP700 is 15, so
  /// inserting a member in the middle shifts every later value.
  /// </summary>
  public enum ModelOfStage {
    None = -1,
    COMS_XYZ = 0,
    COMS_XY,
    COMS_CP500,
    CHUO_QT_CM2,
    CHUO_MSS_FC,
    CHUO_QT_ADM3,
    SIGMA_FC501A_1,
    SIGMA_FC101G_2,
    Prior_PROSCAN,
    HIROX_CT7_1,
    HIROX_CT7_2,
    HIROX_TH3,
    BX61,
    Dummy,
    _CHUO_QT_CM2_1,
    COMS_CP700,
  }


  public enum PositionListCaptureRangeSettingMode {
    Size,
    Count,
  }


  public enum StageFunctionPropertyId {
    IsDirectionEnable,
    IsAlwaysRemote,
    AxisX,
    AxisY,
  }
}
