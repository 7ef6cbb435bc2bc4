/*
 * Internal contracts for stage control: commands that run against a stage controller and carry a
 * settable status, a window that raises message events, and an input device that is initialized
 * with a parameter object, exposes it and can be enabled and disabled.
 */
namespace eTiling.Stage.OperationDevice {
  using eTiling.Microscope;
  using eTiling.OperationDevice;
  using eTiling.OperationDevice.D3connexion;


  #region IStageCommand
  /// <summary>
  /// Status has a setter, so code outside the command can move it through the StageCommandStatus
  /// states; Execute receives the controller and the current stage status.
  /// </summary>
  internal interface IStageCommand {
    StageCommandStatus Status { get; set; }

    void Execute( IStageController stage, StageStatus stageStatus );
  }
  #endregion

  #region IStageControlWindow
  internal interface IStageControlWindow {
    event WndProcEventHandler WindowMessage;
  }
  #endregion

  #region IStageOperationDevice
  /// <summary>
  /// IsConnecting is read-only while Enable can be set; Initialize takes the parameter object and
  /// Uninitialize takes no arguments.
  /// </summary>
  internal interface IStageOperationDevice {
    bool IsConnecting { get; }
    bool Enable { get; set; }

    StageOperationDeviceParameter Parameter { get; }

    void Initialize( StageOperationDeviceParameter param );
    void Uninitialize();
  }
  #endregion

  #region StageCommandStatus
  /// <summary>
  /// Values run from 0 for Unexecuted to 3 for Deleted.
  /// </summary>
  internal enum StageCommandStatus {
    // The command has not executed yet.
    Unexecuted = 0,

    // The command is executing.
    Wait,

    // The command has executed.
    Executed,

    // The command was deleted.
    Deleted,
  }
  #endregion
}
