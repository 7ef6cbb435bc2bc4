/*
 * Sends one all-axis jog stop when any axis is recorded as moving, then zeroes every recorded
 * direction, which stamps StopTime on each axis whose direction changed. When all are already
 * zero, it sends nothing and marks itself Deleted.
 */
using eTiling.OperationDevice;

namespace eTiling.Stage.OperationDevice.StageCommand
{
	/// <summary>
	/// ステージJOG移動停止コマンド
	/// </summary>
	class StopJogCommand : StageCommandBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public StopJogCommand()
		{
		}

		public override void Execute( IStageController stage, StageStatus stageStatus )
		{
			//停止できるかどうかチェックする
			if( stageStatus.XAxis.MoveDirection == 0 &&
				stageStatus.YAxis.MoveDirection == 0 &&
				stageStatus.ZAxis.MoveDirection == 0 ) {
				Status = StageCommandStatus.Deleted;
				return;
			}

			//停止
			stage.SendMoveJOG( 0, 0, 0 );

			//移動方向をリセットしておく
			stageStatus.XAxis.MoveDirection = 0;
			stageStatus.YAxis.MoveDirection = 0;
			stageStatus.ZAxis.MoveDirection = 0;

			Status = StageCommandStatus.Executed;
		}
	}
}
