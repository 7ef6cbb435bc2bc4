using System;
using eTiling.Resources;

namespace eTiling.Stage.OperationDevice
{
	/// <summary>
	/// ステージ操作デバイス パラメータ
	/// </summary>
	public class StageOperationDeviceParameter : ICloneable
	{
		/// <summary>
		/// ステージの移動方向
		/// </summary>
		public enum StageMoveDirection
		{
			/// <summary>
			/// 正方向
			/// </summary>
			Plus = 1,

			/// <summary>
			/// 負方向
			/// </summary>
			Minus = -1
		}

		/// <summary>
		/// ステージの移動速度
		/// </summary>
		public enum StageMoveSpeed
		{
			/// <summary>
			/// 高速
			/// </summary>
			High = 0,

			/// <summary>
			/// 中速
			/// </summary>
			Middle = 1,

			/// <summary>
			/// 低速
			/// </summary>
			Low = 2
		}

		/// <summary>
		/// ステージスピード情報
		/// </summary>
		public class Speed : ICloneable
		{
			/// <summary>
			/// 低速値
			/// </summary>
			int low = 1000;

			/// <summary>
			/// 高速値
			/// </summary>
			int high = 5000;

			/// <summary>
			/// 加速値
			/// </summary>
			int accel = 100;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public Speed()
			{
			}

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="src">コピー元</param>
			public Speed( Speed src )
			{
				Copy( src );
			}

			/// <summary>
			/// 低速値
			/// </summary>
			public int Low
			{
				get { return low; }
				set
				{
					// Zero and negative values are rejected, so every Speed always holds positive
					// Low, High and Accel.
					if( value <= 0 ) {
						throw new Exception( MessageResource.InvalidStageSpeed );
					}
					low = value;
				}
			}

			/// <summary>
			/// 高速値
			/// </summary>
			public int High
			{
				get { return high; }
				set
				{
					if( value <= 0 ) {
						throw new Exception( MessageResource.InvalidStageSpeed );
					}
					high = value;
				}
			}

			/// <summary>
			/// 加速値
			/// </summary>
			public int Accel
			{
				get { return accel; }
				set
				{
					if( value <= 0 ) {
						throw new Exception( MessageResource.InvalidStageSpeed );
					}
					accel = value;
				}
			}

			/// <summary>
			/// クローン
			/// </summary>
			/// <returns>
			/// クローンを返します
			/// </returns>
			public object Clone()
			{
				return new Speed( this );
			}

			/// <summary>
			/// 等価比較
			/// </summary>
			/// <param name="speed">比較先</param>
			/// <returns>
			/// 等しい場合はtrueを返します
			/// </returns>
			public bool Equals( Speed speed )
			{
				if( speed == null )
					return false;

				// Two speeds are equal only when all three fields match. For example, {3000, 3000,
				// 100} and {750, 3000, 100} are not equal.
				if( Low != speed.Low || High != speed.High || Accel != speed.Accel )
					return false;

				return true;
			}

			/// <summary>
			/// コピー
			/// </summary>
			/// <param name="src">コピー元</param>
			public void Copy( Speed src )
			{
				// This goes through the validating setters, so a src holding an invalid value
				// would throw partway through and leave this object partly copied. A null src
				// throws.
				Low = src.Low;
				High = src.High;
				Accel = src.Accel;
			}
		}

		/// <summary>
		/// X軸の移動方向
		/// </summary>
		StageMoveDirection xMoveDirection = StageMoveDirection.Plus;

		/// <summary>
		/// Y軸の移動方向
		/// </summary>
		StageMoveDirection yMoveDirection = StageMoveDirection.Plus;

		/// <summary>
		/// Z軸の移動方向
		/// </summary>
		StageMoveDirection zMoveDirection = StageMoveDirection.Plus;

		/// <summary>
		/// XY軸の移動速度
		/// </summary>
		StageMoveSpeed xySelectedSpeed = StageMoveSpeed.Middle;

		/// <summary>
		/// XY軸の移動時のスピードテーブル
		/// </summary>
		Speed[] xySpeedTable = new Speed[3];

		/// <summary>
		/// Z軸の移動速度
		/// </summary>
		StageMoveSpeed zSelectedSpeed = StageMoveSpeed.Middle;

		/// <summary>
		/// Z軸の移動時のスピードテーブル
		/// </summary>
		Speed[] zSpeedTable = new Speed[3];

		/// <summary>
		/// XYSelectedSpeedプロパティが更新されたイベント
		/// </summary>
		public event EventHandler XYSelectedSpeedChanged;

		/// <summary>
		/// ZSelectedSpeedプロパティが更新されたイベント
		/// </summary>
		public event EventHandler ZSelectedSpeedChanged;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public StageOperationDeviceParameter()
		{
			// Both tables must be filled before the preset setters below run, because XYLowSpeed
			// and the other preset properties index into these arrays.
			for( int i = 0; i < xySpeedTable.Length; i++ ) {
				xySpeedTable[i] = new Speed();
			}
			for( int i = 0; i < zSpeedTable.Length; i++ ) {
				zSpeedTable[i] = new Speed();
			}

			// Each preset sets Low equal to High, so the stage does not ramp between two speeds
			// while it jogs.
			XYLowSpeed.Low = 3000;
			XYLowSpeed.High = 3000;
			XYLowSpeed.Accel = 100;

			XYMiddleSpeed.Low = 5000;
			XYMiddleSpeed.High = 5000;
			XYMiddleSpeed.Accel = 100;

			XYHighSpeed.Low = 8000;
			XYHighSpeed.High = 8000;
			XYHighSpeed.Accel = 100;

			ZLowSpeed.Low = 3000;
			ZLowSpeed.High = 3000;
			ZLowSpeed.Accel = 100;

			ZMiddleSpeed.Low = 5000;
			ZMiddleSpeed.High = 5000;
			ZMiddleSpeed.Accel = 100;

			ZHighSpeed.Low = 8000;
			ZHighSpeed.High = 8000;
			ZHighSpeed.Accel = 100;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="src">コピー元</param>
		public StageOperationDeviceParameter( StageOperationDeviceParameter src )
			: this()
		{
			Copy( src );
		}

		/// <summary>
		/// X軸の移動方向
		/// </summary>
		public StageMoveDirection XMoveDirection
		{
			get { return xMoveDirection; }
			set { xMoveDirection = value; }
		}

		/// <summary>
		/// Y軸の移動方向
		/// </summary>
		public StageMoveDirection YMoveDirection
		{
			get { return yMoveDirection; }
			set { yMoveDirection = value; }
		}

		/// <summary>
		/// XY軸の移動速度
		/// </summary>
		public StageMoveSpeed XYSelectedSpeed
		{
			get { return xySelectedSpeed; }
			set
			{
				// The change event fires only when the value actually changes, so setting the same
				// speed again raises nothing.
				if( xySelectedSpeed != value ) {
					xySelectedSpeed = value;
					if( XYSelectedSpeedChanged != null ) {
						XYSelectedSpeedChanged.Invoke( this, EventArgs.Empty );
					}
				}
			}
		}

		/// <summary>
		/// XY軸の現在の移動時のスピード
		/// </summary>
		public Speed XYMoveSpeed
		{
			// The table is indexed by the enum's integer value, so High=0, Middle=1 and Low=2 must
			// stay in step with XYHighSpeed, XYMiddleSpeed and XYLowSpeed.
			get { return xySpeedTable[(int)XYSelectedSpeed]; }
		}

		/// <summary>
		/// XY軸の移動時のスピードテーブル
		/// </summary>
		public Speed[] XYSpeedTable
		{
			// This returns the live array, not a copy, so edits made by callers change the
			// parameter itself.
			get { return xySpeedTable; }
		}

		/// <summary>
		/// XY軸の高速時のスピード
		/// </summary>
		public Speed XYHighSpeed
		{
			get { return XYSpeedTable[0]; }
		}

		/// <summary>
		/// XY軸の中速時のスピード
		/// </summary>
		public Speed XYMiddleSpeed
		{
			get { return XYSpeedTable[1]; }
		}

		/// <summary>
		/// XY軸の低速時のスピード
		/// </summary>
		public Speed XYLowSpeed
		{
			get { return XYSpeedTable[2]; }
		}

		/// <summary>
		/// Z軸の移動方向
		/// </summary>
		public StageMoveDirection ZMoveDirection
		{
			get { return zMoveDirection; }
			set { zMoveDirection = value; }
		}

		/// <summary>
		/// Z軸の高速時のスピード
		/// </summary>
		public Speed ZHighSpeed
		{
			get { return ZSpeedTable[0]; }
		}

		/// <summary>
		/// Z軸の中速時のスピード
		/// </summary>
		public Speed ZMiddleSpeed
		{
			get { return ZSpeedTable[1]; }
		}

		/// <summary>
		/// Z軸の低速時のスピード
		/// </summary>
		public Speed ZLowSpeed
		{
			get { return ZSpeedTable[2]; }
		}

		/// <summary>
		/// Z軸の移動速度
		/// </summary>
		public StageMoveSpeed ZSelectedSpeed
		{
			get { return zSelectedSpeed; }
			set
			{
				if( zSelectedSpeed != value ) {
					zSelectedSpeed = value;
					if( ZSelectedSpeedChanged != null ) {
						ZSelectedSpeedChanged.Invoke( this, EventArgs.Empty );
					}
				}
			}
		}

		/// <summary>
		/// Z軸の現在の移動時のスピード
		/// </summary>
		public Speed ZMoveSpeed
		{
			// This relies on the same enum-to-index mapping as XYMoveSpeed.
			get { return zSpeedTable[(int)ZSelectedSpeed]; }
		}

		/// <summary>
		/// Z軸の移動時のスピードテーブル
		/// </summary>
		public Speed[] ZSpeedTable
		{
			get { return zSpeedTable; }
		}

		/// <summary>
		/// クローン
		/// </summary>
		/// <returns>
		/// クローンを返します
		/// </returns>
		public object Clone()
		{
			return new StageOperationDeviceParameter( this );
		}

		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="src">コピー元</param>
		public void Copy( StageOperationDeviceParameter src )
		{
			xMoveDirection = src.xMoveDirection;
			yMoveDirection = src.yMoveDirection;
			zMoveDirection = src.zMoveDirection;
			xySelectedSpeed = src.xySelectedSpeed;
			zSelectedSpeed = src.zSelectedSpeed;
			// The elements are copied into the existing Speed objects, so references held by
			// others stay valid and see the new values.
			for( int i = 0; i < xySpeedTable.Length; i++ ) {
				xySpeedTable[i].Copy( src.xySpeedTable[i] );
			}
			for( int i = 0; i < zSpeedTable.Length; i++ ) {
				zSpeedTable[i].Copy( src.zSpeedTable[i] );
			}
		}


		/// <summary>
		/// XYの速度を変更する
		/// </summary>
		public void ChangeXYSpeed()
		{
			// Enum.GetValues returns the values in ascending order, so the cycle goes High,
			// Middle, Low and then back to High.
			StageMoveSpeed[] tab = (StageMoveSpeed[])Enum.GetValues( typeof( StageMoveSpeed ) );
			int index = Array.IndexOf( tab, XYSelectedSpeed );
			index++;
			// This wraps back to the first preset. For example, from Low the index goes 2 → 3 → 0,
			// which is High.
			if( index >= tab.Length ) {
				index = 0;
			}
			XYSelectedSpeed = tab[index];
		}

		/// <summary>
		/// Zの速度を変更する
		/// </summary>
		public void ChangeZSpeed()
		{
			StageMoveSpeed[] tab = (StageMoveSpeed[])Enum.GetValues( typeof( StageMoveSpeed ) );
			int index = Array.IndexOf( tab, ZSelectedSpeed );
			index++;
			if( index >= tab.Length ) {
				index = 0;
			}
			ZSelectedSpeed = tab[index];
		}

	} // End of Class
}
