using System;
using eTiling.OperationDevice;

namespace eTiling.Stage.OperationDevice
{
	/// <summary>
	/// ステージ状態の軸情報
	/// </summary>
	class StageAxisStatus
	{
		/// <summary>
		/// モデル
		/// </summary>
		readonly ModelOfStage model;

		/// <summary>
		/// 軸番号
		/// </summary>
		readonly short axisNumber;

		/// <summary>
		/// 無効フラグ
		/// </summary>
		readonly bool disabled;

		/// <summary>
		/// 運用時のスピードとモーション係数
		/// </summary>
		readonly StageSpeed defaultSpeed;

		/// <summary>
		/// 移動方向
		/// </summary>
		short moveDirection = 0;

		/// <summary>
		/// 移動速度
		/// </summary>
		StageOperationDeviceParameter.Speed speed = null;

		/// <summary>
		/// 停止時刻
		/// </summary>
		int stopTime = 0;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="axisNumber">軸番号</param>
		/// <param name="model">モデル</param>
		/// <param name="disabled">ディセーブルフラグ</param>
		/// <param name="defaultSpeed">運用時のスピードとモーション係数</param>
		public StageAxisStatus( short axisNumber, ModelOfStage model, bool disabled, StageSpeed defaultSpeed )
		{
			this.axisNumber = axisNumber;
			this.model = model;
			this.disabled = disabled;
			this.defaultSpeed = defaultSpeed;
		}

		/// <summary>
		/// 軸番号
		/// </summary>
		public short AxisNumber
		{
			get { return axisNumber; }
		}

		/// <summary>
		/// モデル
		/// </summary>
		public ModelOfStage Model
		{
			get { return model; }
		}

		/// <summary>
		/// 無効フラグ
		/// </summary>
		public bool Disabled
		{
			get { return disabled; }
		}

		/// <summary>
		/// 運用時のスピードとモーション係数
		/// </summary>
		public StageSpeed DefaultSpeed
		{
			get { return defaultSpeed; }
		}

		/// <summary>
		/// 移動方向
		/// </summary>
		public short MoveDirection
		{
			get { return moveDirection; }
			set
			{
				if( moveDirection != value ) {
					// The stop time is recorded only on a change from moving to stopped. Setting 0
					// again keeps the earlier timestamp.
					if( value == 0 ) {
						// Environment.TickCount wraps about every 24.9 days and can be negative.
						// Callers compare it by subtraction.
						stopTime = Environment.TickCount;
					}

					moveDirection = value;
				}
			}
		}

		/// <summary>
		/// 移動速度
		/// </summary>
		public StageOperationDeviceParameter.Speed Speed
		{
			get { return speed; }
			set
			{
				if( value != null ) {
					// A clone is stored so that later edits to the caller's Speed object do not
					// change the recorded axis speed.
					speed = (StageOperationDeviceParameter.Speed)value.Clone();
				}
				else {
					speed = null;
				}
			}
		}

		/// <summary>
		/// 停止時刻
		/// </summary>
		public int StopTime
		{
			get { return stopTime; }
		}
	} // End of Class

	/// <summary>
	/// ステージ状態
	/// </summary>
	class StageStatus
	{
		/// <summary>
		/// X軸
		/// </summary>
		StageAxisStatus xAxis = null;

		/// <summary>
		/// Y軸
		/// </summary>
		StageAxisStatus yAxis = null;

		/// <summary>
		/// Z軸
		/// </summary>
		StageAxisStatus zAxis = null;

		/// <summary>
		/// 軸
		/// </summary>
		StageAxisStatus[] axes = null;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="stageAxes">ステージ制御軸数</param>
		/// <param name="xyStageModel">XYステージ モデル</param>
		/// <param name="zStageModel">Zステージ モデル</param>
		/// <param name="yAxisDisabled">Y軸が無い XYステージ</param>
		/// <param name="xyStageSpeed">XYステージの運用時のスピードとモーション係数</param>
		/// <param name="zStageSpeed">Zステージの運用時のスピードとモーション係数</param>
		public StageStatus( int stageAxes, ModelOfStage xyStageModel, ModelOfStage zStageModel, bool yAxisDisabled,
						StageSpeed xyStageSpeed, StageSpeed zStageSpeed )
		{
			this.xAxis = new StageAxisStatus( (short)0, xyStageModel, xyStageModel == ModelOfStage.None, xyStageSpeed );
			this.yAxis = new StageAxisStatus( (short)1, xyStageModel, xyStageModel == ModelOfStage.None || yAxisDisabled, xyStageSpeed );
			// With three or more axes and no separate Z model, Z is treated as part of the XY
			// stage: it takes the XY model and is disabled only when the XY model is None.
			if( stageAxes >= 3 && zStageModel == ModelOfStage.None ) {
				this.zAxis = new StageAxisStatus( (short)2, xyStageModel, xyStageModel == ModelOfStage.None, zStageSpeed );
			}
			else {
				this.zAxis = new StageAxisStatus( (short)2, zStageModel, zStageModel == ModelOfStage.None, zStageSpeed );
			}
			// The array order X, Y, Z must match axis numbers 0, 1 and 2, because commands index
			// Axes and the direction arrays in parallel.
			this.axes = new StageAxisStatus[] { this.xAxis, this.yAxis, this.zAxis };
		}

		/// <summary>
		/// X軸
		/// </summary>
		public StageAxisStatus XAxis
		{
			get { return xAxis; }
		}

		/// <summary>
		/// Y軸
		/// </summary>
		public StageAxisStatus YAxis
		{
			get { return yAxis; }
		}

		/// <summary>
		/// Z軸
		/// </summary>
		public StageAxisStatus ZAxis
		{
			get { return zAxis; }
		}

		/// <summary>
		/// 軸
		/// </summary>
		public StageAxisStatus[] Axes
		{
			get { return axes; }
		}
	} // End of Class
}
