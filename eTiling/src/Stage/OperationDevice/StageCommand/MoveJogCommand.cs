/*
 * Turns per-axis jog requests into stage calls for X, Y and Z. Callers record a direction and
 * speed per axis with the Move and Stop methods, then Execute compares them with the shared
 * StageStatus. It sets speeds through SetMoveSpeedCommand, sends one combined jog call when any
 * enabled axis changes direction, and writes the resulting directions back into the status. A
 * reversal takes more than one call: the first stops the axis, and a later one starts it again.
 */
using System;
using eTiling.OperationDevice;

namespace eTiling.Stage.OperationDevice.StageCommand
{
	/// <summary>
	/// ステージJOG移動コマンド
	/// </summary>
	class MoveJogCommand : StageCommandBase
	{
		/// <summary>
		/// 停止から移動へ切り替わる際に設定するスピード(1/4)
		/// </summary>
		readonly StageOperationDeviceParameter.Speed[] firstSpeed;

		/// <summary>
		/// 移動方向
		/// </summary>
		readonly short[] direction;

		/// <summary>
		/// 移動速度
		/// </summary>
		readonly StageOperationDeviceParameter.Speed[] speed;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="xHighSpeed">X軸高速時の移動速度</param>
		/// <param name="yHighSpeed">Y軸高速時の移動速度</param>
		/// <param name="zHighSpeed">Z軸高速時の移動速度</param>
		public MoveJogCommand( StageOperationDeviceParameter.Speed xHighSpeed,
								StageOperationDeviceParameter.Speed yHighSpeed,
								StageOperationDeviceParameter.Speed zHighSpeed )
		{
			//停止から移動への遷移の時の最初のスピード値を算出
			firstSpeed = new StageOperationDeviceParameter.Speed[3];
			// A null high speed leaves that axis's first-move entry null, so starting that axis
			// from stop sets no speed.
			if( xHighSpeed != null ) {
				firstSpeed[0] = CalculateFirstSpeed( xHighSpeed );
			}
			if( yHighSpeed != null ) {
				firstSpeed[1] = CalculateFirstSpeed( yHighSpeed );
			}
			if( zHighSpeed != null ) {
				firstSpeed[2] = CalculateFirstSpeed( zHighSpeed );
			}

			//移動方向を初期化
			direction = new short[3];
			Array.Clear( this.direction, 0, direction.Length );

			//移動速度を初期化
			speed = new StageOperationDeviceParameter.Speed[3];
			Array.Clear( speed, 0, speed.Length );
		}

		/// <summary>
		/// X軸を移動するよう設定する
		/// </summary>
		/// <param name="direction">移動方向</param>
		/// <param name="speed">移動速度</param>
		public void MoveX( short direction, StageOperationDeviceParameter.Speed speed )
		{
			this.direction[0] = direction;
			this.speed[0] = speed;
		}

		/// <summary>
		/// X軸を停止させるように設定する
		/// </summary>
		public void StopX()
		{
			// Direction 0 with no speed means the next Execute stops this axis if it is moving.
			MoveX( 0, null );
		}

		/// <summary>
		/// Y軸を移動するよう設定する
		/// </summary>
		/// <param name="direction">移動方向</param>
		/// <param name="speed">移動速度</param>
		public void MoveY( short direction, StageOperationDeviceParameter.Speed speed )
		{
			this.direction[1] = direction;
			this.speed[1] = speed;
		}

		/// <summary>
		/// Y軸を停止させるように設定する
		/// </summary>
		public void StopY()
		{
			MoveY( 0, null );
		}

		/// <summary>
		/// Z軸を移動するよう設定する
		/// </summary>
		/// <param name="direction">移動方向</param>
		/// <param name="speed">移動速度</param>
		public void MoveZ( short direction, StageOperationDeviceParameter.Speed speed )
		{
			this.direction[2] = direction;
			this.speed[2] = speed;
		}

		/// <summary>
		/// Z軸を停止させるように設定する
		/// </summary>
		public void StopZ()
		{
			MoveZ( 0, null );
		}

		public override void Execute( IStageController stage, StageStatus stageStatus )
		{
			//ステージの軸
			StageAxisStatus[] axisStatus = stageStatus.Axes;

			//移動方向を示す配列のコピーを作成
			short[] exeDir = new short[direction.Length];
			// The work is done on a copy so that stops and deferrals below affect only this call;
			// the requested direction is kept and a later Execute applies it.
			Array.Copy( direction, exeDir, exeDir.Length );

			bool changedSpeed = false;
			for( int i = 0; i < axisStatus.Length; i++ ) {
				//処理対象軸かどうか
				if( axisStatus[i].Disabled || exeDir[i] == 0 ) {
					continue;
				}

				//Jog移動指令と移動方向に矛盾があったら変更しない
				if( axisStatus[i].MoveDirection != exeDir[i] ) {
					// When the axis is moving the other way, this call sends a stop instead of
					// reversing directly; once the axis is stopped, a later call may start the new
					// direction.
					if( axisStatus[i].MoveDirection != 0 ) {
						//(遷移先が停止指令以外のとき) Jog移動指示が一致しない場合 
						//→Jog移動の開始トリガー(最初の1回) or Jog移動の終了トリガー(最後の1回)
						exeDir[i] = 0;
						continue;
					}
					else {
						//非Jog移動状態からのJog移動開始
						if( Environment.TickCount - axisStatus[i].StopTime < 100 ) {
							//停止時刻から100ミリ秒以内は狙ったスピードが出ない
							//ほとんどの機械が即座に移動を始めるために急加速発生による機械的な負担 
							exeDir[i] = 0;
							continue;
						}
					}
				}

				//必要に応じて移動速度を変更する
				StageOperationDeviceParameter.Speed lowHigh = null;
				// A start from stop uses the first speed with its Low quartered.
				// SetMoveSpeedCommand stores that value as the axis Speed, so on the next call
				// while moving it differs from speed[i], and the full requested speed is set then.
				if( axisStatus[i].MoveDirection == 0 ) {
					//非Jog移動状態からのJog移動開始
					//加速の緩やかなスピード値を設定する
					lowHigh = firstSpeed[i];
				}
				else if( axisStatus[i].Speed == null || !axisStatus[i].Speed.Equals( speed[i] ) ) {
					//継続中のJog移動のスピードを変更する場合
					lowHigh = speed[i];
				}
				if( lowHigh != null ) {
					//移動中は Low と High を同じ値に設定する。
					//スピードを Low と High を同一値にすると、ステージ速度のゆらぎは無くなる。
					//Logを可変で指示すると、指示の度にスピードがゆらぐことが確認されている。このゆらぎはJog以外も抑止できる。
					//しかし、Logはスピード調整可能段数が小さく、調整した速度がカタログの値と違い わかりづらいので使用しない。
					SetMoveSpeedCommand command = new SetMoveSpeedCommand( axisStatus[i].AxisNumber,
										lowHigh.Low, lowHigh.High, lowHigh.Accel );
					// This runs at once rather than through the invoker; it reports Deleted for a
					// Prior_PROSCAN axis, and changedSpeed then stays false.
					command.Execute( stage, stageStatus );
					if( command.Status == StageCommandStatus.Executed )
						changedSpeed = true;
				}
			}

			//Jog移動
			bool executed = false;
			for( int i = 0; i < axisStatus.Length; i++ ) {
				if( !axisStatus[i].Disabled && axisStatus[i].MoveDirection != exeDir[i] ) {
					// One call carries all three directions, so it is sent once as soon as any
					// enabled axis differs from its recorded direction, including axes dropped to
					// 0 above.
					stage.SendMoveJOG( exeDir[0], exeDir[1], exeDir[2] );
					executed = true;
					break;
				}
			}

			for( int i = 0; i < axisStatus.Length; i++ ) {
				if( !axisStatus[i].Disabled ) {
					//Jog移動し終わったときのステージ状態を記録しておく
					//移動方向が固定で、ステージ速度リセットのコマンドを実行していないにも関わらずJog移動の方向を変更することはできない
					axisStatus[i].MoveDirection = exeDir[i];
				}
			}

			// Deleted means nothing was sent: no speed was set and no jog change was made.
			Status = changedSpeed || executed ? StageCommandStatus.Executed : StageCommandStatus.Deleted;
		}

		/// <summary>
		/// Jog移動コマンドを実行するかどうかチェックする
		/// </summary>
		/// <param name="stageStatus">ステージ状態</param>
		/// <returns>
		/// コマンドを実行する場合はtrueを返します
		/// </returns>
		bool CheckExecute( StageStatus stageStatus )
		{
			for( int i = 0; i < this.direction.Length; i++ ) {
				StageAxisStatus axis = stageStatus.Axes[i];
				if( axis.Disabled == false ) {
					//移動方向
					if( axis.MoveDirection != this.direction[i] ) {
						return true;
					}

					//移動方向が指定されていた場合は速度を比べる
					if( this.direction[i] != 0 && this.speed[i] != null ) {
						//ステージ側がnullなら比較できないのでコマンド実行
						if( axis.Speed == null ) {
							return true;
						}

						//速度比較
						if( !axis.Equals( this.speed[i] ) ) {
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// 停止から移動への遷移の時の最初のスピード値を算出
		/// </summary>
		/// <param name="srcSpeed">運用時のスピード</param>
		/// <returns>最初のスピード値を返します</returns>
		static StageOperationDeviceParameter.Speed CalculateFirstSpeed( StageOperationDeviceParameter.Speed srcSpeed )
		{
			StageOperationDeviceParameter.Speed firstSpeed = (StageOperationDeviceParameter.Speed)srcSpeed.Clone();
			// Only Low is quartered by integer division, and High and Accel are kept. For example,
			// 8000/8000/100 becomes 2000/8000/100. A Low below 4 divides to 0, and the Low setter
			// throws on that.
			firstSpeed.Low = firstSpeed.Low / 4;
			return firstSpeed;
		}
	}
}
