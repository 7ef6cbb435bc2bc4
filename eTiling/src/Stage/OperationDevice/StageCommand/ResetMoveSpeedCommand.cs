/*
 * Stops any jog, then waits until at least 500 ms have passed since the latest stop time among the
 * enabled axes. It then sends each enabled axis that is not Prior_PROSCAN its default selected
 * Low, High and Accel, and reports Executed only if at least one speed was sent.
 */
using System;
using System.Threading;
using eTiling.OperationDevice;

namespace eTiling.Stage.OperationDevice.StageCommand
{
	/// <summary>
	/// ステージ速度リセットコマンド
	/// </summary>
	class ResetMoveSpeedCommand : StageCommandBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ResetMoveSpeedCommand()
		{
		}

		public override void Execute( IStageController stage, StageStatus stageStatus )
		{
			//ステージが移動中なら止める。JOG移動のコマンド発行と本処理の実行の整合性は保証しない
			new StopJogCommand().Execute( stage, stageStatus );

			//X,Y,Z軸移動停止時刻を取得
			//　→その時刻（なければリセットを実行したとき）を基準に一定時間待つ
			//　→移動した直後に低速にするステージに対応
			int stopTime = -1;
			foreach( StageAxisStatus axisStatus in stageStatus.Axes ) {
				if( !axisStatus.Disabled ) {
					stopTime = Math.Max( stopTime, axisStatus.StopTime );
				}
			}
			// stopTime stays -1 only when every axis is disabled, and then there is no wait.
			if( stopTime >= 0 ) {
				// For example, a last stop 120 ms ago gives 500 - 120 = 380 ms of sleep on the
				// calling thread; if 500 ms or more have passed, there is no wait.
				int waitTime = 500 - ( Environment.TickCount - stopTime );
				if( waitTime > 0 ) {
					Thread.Sleep( waitTime );
				}
			}

			//スピードリセット
			bool exec = false;
			foreach( StageAxisStatus axisStatus in stageStatus.Axes ) {
				if( !axisStatus.Disabled && axisStatus.Model != ModelOfStage.Prior_PROSCAN ) {
					stage.SendSetMoveSpeeds( axisStatus.AxisNumber,
							axisStatus.DefaultSpeed.SelectedSpeed.Low,
							axisStatus.DefaultSpeed.SelectedSpeed.High,
							axisStatus.DefaultSpeed.SelectedSpeed.Accel );
					exec = true;
				}
			}

			//戻り値を設定
			Status = exec ? StageCommandStatus.Executed : StageCommandStatus.Deleted;
		}
	}
}
