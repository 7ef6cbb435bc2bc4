namespace eTiling.XD {
  /// <summary>
  /// シフト方向.
  /// </summary>
  public enum ShiftDirection {
    /// <summary>
    /// None means no shift; the other values name the direction the image moves.
    /// </summary>
    None,
    Left,// シフト方向 左
    Right,// シフト方向 右
    Up,// シフト方向 上
    Down,// シフト方向 下
  }
}
