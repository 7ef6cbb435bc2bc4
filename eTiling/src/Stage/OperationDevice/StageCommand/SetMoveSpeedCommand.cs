using eTiling.OperationDevice;

namespace eTiling.Stage.OperationDevice.StageCommand
{
	/// <summary>
	/// ステージ速度変更コマンド
	/// </summary>
	class SetMoveSpeedCommand : StageCommandBase
	{
		/// <summary>
		/// 対象軸
		/// </summary>
		short axis;

		/// <summary>
		/// 低速値
		/// </summary>
		int low;

		/// <summary>
		/// 高速値
		/// </summary>
		int high;

		/// <summary>
		/// 加速値
		/// </summary>
		int accel;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="axis">対象軸</param>
		/// <param name="low">低速値</param>
		/// <param name="high">高速値</param>
		/// <param name="accel">加速値</param>
		public SetMoveSpeedCommand( short axis, int low, int high, int accel )
		{
			this.axis = axis;
			this.low = low;
			this.high = high;
			this.accel = accel;
		}

		public override void Execute( IStageController stage, StageStatus stageStatus )
		{
			StageAxisStatus axisStatus = null;

			//引数軸の軸情報
			switch( axis ) {
				case 0:
					axisStatus = stageStatus.XAxis;
					break;
				case 1:
					axisStatus = stageStatus.YAxis;
					break;
				case 2:
					axisStatus = stageStatus.ZAxis;
					break;
			}

			//軸無効
			if( axisStatus.Disabled ) {
				this.Status = StageCommandStatus.Deleted;
				return;
			}

			//プリアバ無視
			if( axisStatus.Model == ModelOfStage.Prior_PROSCAN ) {
				this.Status = StageCommandStatus.Deleted;
				return;
			}

			//新スピード情報
			StageOperationDeviceParameter.Speed speed = new StageOperationDeviceParameter.Speed();
			// Assigning through the Speed setters rejects values that are zero or below before
			// anything is sent to the stage.
			speed.Low = low;
			speed.High = high;
			speed.Accel = accel;

			//スピード変更
			stage.SendSetMoveSpeeds( axis, low, high, accel );
			axisStatus.Speed = speed;

			this.Status = StageCommandStatus.Executed;
		}
	}
}
