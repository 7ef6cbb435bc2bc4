namespace eTiling.Stage {
	/// <summary>
	/// 軸の設定
	/// </summary>
	/// <remarks>
	/// <para><see cref="ModelOfStage"/> で列挙されているステージは、このクラスの使用を推奨します。</para>
	/// </remarks>
	internal class StageAxisSettings {
		#region コンストラクタ/デストラクタ
		/// <summary>
		/// 各インスタンスを初期化
		/// </summary>
		public StageAxisSettings() : this(0, 1, 2) {
			
		}

		/// <summary>
		/// 各インスタンスを初期化
		/// </summary>
		/// <param name="axisX">X 軸の設定</param>
		/// <param name="axisY">Y 軸の設定</param>
		/// <param name="axisZ">Z 軸の設定</param>
		/// <remarks>
		/// <note>コンストラクタは非公開です</note>
		/// </remarks>
		private StageAxisSettings(short axisX, short axisY, short axisZ) {
			this.axisX = axisX;
			this.axisY = axisY;
			this.axisZ = axisZ;
		}
		#endregion

		#region メンバ
		/// <summary>
		/// An axis number of -1 means the axis is not used. By default the axes are 0, 1 and 2 for
		/// X, Y and Z.
		/// </summary>
		readonly short axisX, axisY, axisZ;
		#endregion

		#region プロパティ

		/// <summary>
		/// X 軸の設定
		/// </summary>
		public short AxisX {
			get { return axisX; }
		}

		/// <summary>
		/// Y 軸の設定
		/// </summary>
		public short AxisY {
			get { return axisY; }
		}

		/// <summary>
		/// Z 軸の設定
		/// </summary>
		public short AxisZ {
			get { return axisZ; }
		}

		#endregion

		#region 静的メソッド

		/// <summary>
		/// XYZ ステージとして取得
		/// </summary>
		/// <param name="model">ステージモデル</param>
		/// <param name="yAxisDisabled">Y 軸の通信が不能である必要がある</param>
		/// <returns>XYZ ステージ設定。非対応の場合は null</returns>
		public static StageAxisSettings GetUseAsXYZStage(ModelOfStage model, bool yAxisDisabled) {
			// Only the listed models can be used as an XYZ stage, and only when the Y axis is
			// disabled. In that case Y is -1 while X and Z keep axes 0 and 2.
			switch(model) {
			case ModelOfStage.CHUO_QT_ADM3:
			case ModelOfStage.Dummy:
				if(yAxisDisabled) { return new StageAxisSettings(0, -1, 2); }
				break;
			}
			return null;
		}
		/// <summary>
		/// XY ステージとして取得
		/// </summary>
		/// <param name="model">ステージモデル</param>
		/// <param name="yAxisDisabled">Y 軸の通信が不能である必要がある</param>
		/// <returns>XY ステージ設定。非対応の場合は null</returns>
		public static StageAxisSettings GetUseAsXYStage(ModelOfStage model, bool yAxisDisabled) {
			switch(model) {
			case ModelOfStage.CHUO_QT_ADM3:
			case ModelOfStage.Dummy:
				// For these models, Y uses axis 1 only when it is enabled; otherwise it is -1. Z
				// is always unused.
				return new StageAxisSettings(0, (short)((yAxisDisabled) ? -1 : 1), -1);
			// The CM2 model qualifies as an XY stage only when Y is disabled, which leaves X on
			// axis 0 alone.
			case ModelOfStage.CHUO_QT_CM2:
				if(yAxisDisabled) { return new StageAxisSettings(0, -1, -1); }
				break;
			}
			return null;
		}

		/// <summary>
		/// Z ステージとして取得
		/// </summary>
		/// <param name="model">ステージモデル</param>
		/// <returns>Z ステージ設定。非対応の場合は null</returns>
		public static StageAxisSettings GetUseAsZStage(ModelOfStage model) {
			// The Z role is assigned to the AxisX slot; for example, ADM3 maps its axis 2 into
			// that slot.
			switch(model) {
			case ModelOfStage.CHUO_QT_ADM3:
			case ModelOfStage.Dummy:
				return new StageAxisSettings(2, -1, -1);
			case ModelOfStage.CHUO_QT_CM2:
				return new StageAxisSettings(0, -1, -1);
			}
			return null;
		}

		#endregion
	}
}
