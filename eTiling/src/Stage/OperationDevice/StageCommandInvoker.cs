using System;
using eTiling.OperationDevice;

namespace eTiling.Stage.OperationDevice
{
	/// <summary>
	/// ステージ操作コマンド実行
	/// </summary>
	class StageCommandInvoker : IDisposable
	{
		/// <summary>
		/// ステージ
		/// </summary>
		IStageController stage;

		/// <summary>
		/// ステージ状態
		/// </summary>
		StageStatus stageStatus;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="stage">ステージ</param>
		/// <param name="stageAxes">ステージ制御軸数</param>
		/// <param name="xyStageModel">XYステージ モデル</param>
		/// <param name="zStageModel">Zステージ モデル</param>
		/// <param name="yAxisDisabled">Y軸が無い XYステージ</param>
		/// <param name="xyStageSpeed">XYステージの運用時のスピードとモーション係数</param>
		/// <param name="zStageSpeed">Zステージの運用時のスピードとモーション係数</param>
		public StageCommandInvoker( IStageController stage,
					int stageAxes, ModelOfStage xyStageModel, ModelOfStage zStageModel, bool yAxisDisabled,
					StageSpeed xyStageSpeed, StageSpeed zStageSpeed )
		{
			this.stage = stage;
			this.stageStatus = new StageStatus( stageAxes, xyStageModel, zStageModel, yAxisDisabled, xyStageSpeed, zStageSpeed );
		}

		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose()
		{
			Terminate();
		}

		/// <summary>
		/// ステージ状態
		/// </summary>
		public StageStatus StageStatus
		{
			get { return stageStatus; }
		}

		public void Begin()
		{
		}

		public void Terminate()
		{
		}

		/// <summary>
		/// ステージ操作コマンド実行
		/// </summary>
		/// <param name="command">ステージ操作コマンド</param>
		public void Invoke( IStageCommand command )
		{
			// Wait is set before Execute, so a command that sets no status of its own still shows
			// Wait afterwards.
			command.Status = StageCommandStatus.Wait;
			command.Execute( stage, stageStatus );
		}
	}
}
