using eTiling.OperationDevice;

namespace eTiling.Stage.OperationDevice
{
	/// <summary>
	/// ステージ操作デバイス(ステージ操作コマンド基本)
	/// </summary>
	abstract class StageCommandBase : IStageCommand
	{
		/// <summary>
		/// 状態
		/// </summary>
		StageCommandStatus status;

		/// <summary>
		/// 状態
		/// </summary>
		public StageCommandStatus Status
		{
			get { return status; }
			set { status = value; }
		}

		/// <summary>
		/// Subclasses are expected to set Status before returning, because the invoker sets it to
		/// Wait first and callers read it afterwards.
		/// </summary>
		public abstract void Execute(IStageController stage, StageStatus stageStatus);
	}
}
