namespace eTiling.XD {
  /// <summary>
  /// クラス定数.
  /// </summary>
  internal static class DetectingParameter {
    #region Public Constants
    /// <summary>
    /// ターゲットライン検出数.
    /// </summary>
    public const int FindTargetLineCount = 100;

    /// <summary>
    /// Differential value threshold for target line detection.
    /// </summary>
    public const int FindTargetDifThreshold = 50;

    /// <summary>
    /// 最大シフト可能位置の割合.
    /// </summary>
    public const int ShiftLimitPercentage = 70;

    /// <summary>
    /// 平滑化画素数.
    /// </summary>
    public const int SmoothRange = 10;

    /// <summary>
    /// ライン検出ポイント数.
    /// </summary>
    public const int LinePoints = 1024;

    /// <summary>
    /// Threshold in judge direction.
    /// </summary>
    public const int DirectionFixThreshold = 50;

    /// <summary>
    /// Hysteresis judge in judge direction.
    /// </summary>
    public const int DirectionFixHysteresis = 40;

    /// <summary>
    /// ジャンプ防止閾値.
    /// </summary>
    public const double JumpControlThreshold = 200.0;
    #endregion
  }
}
