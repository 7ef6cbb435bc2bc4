namespace eTiling.XD {
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// パターンマッチングDll I/F.
  /// </summary>
  internal static class PatternMatching {
    /// <summary>
    /// ピラミッド処理設定.
    /// </summary>
    /// <param name="pyramid">ピラミッド数</param>
    /// <returns></returns>
    [DllImport( "PatternMatching.dll", EntryPoint = "PMSetPyramid" )]
    public static extern bool PMSetPyramid( int pyramid );

    /// <summary>
    /// 検査画像領域設定.
    /// </summary>
    /// <param name="hImage">検査画像ハンドル</param>
    /// <param name="top">上</param>
    /// <param name="bottom">下</param>
    /// <param name="left">左</param>
    /// <param name="right">右</param>
    /// <returns></returns>
    [DllImport( "PatternMatching.dll", EntryPoint = "PMSetSrcImg" )]
    public static extern bool PMSetSrcImg( IntPtr hImage, int top, int bottom, int left, int right );

    /// <summary>
    /// テンプレート領術設定.
    /// </summary>
    /// <param name="hImage">テンプレート画像ハンドル</param>
    /// <param name="top">上</param>
    /// <param name="bottom">下</param>
    /// <param name="left">左</param>
    /// <param name="right">右</param>
    /// <returns></returns>
    [DllImport( "PatternMatching.dll", EntryPoint = "PMSetTemplate" )]
    public static extern bool PMSetTemplate( IntPtr hImage, int top, int bottom, int left, int right );

    /// <summary>
    /// パターンマッチング実行.
    /// </summary>
    /// <param name="match">一致度</param>
    /// <param name="x">結果X</param>
    /// <param name="y">結果Y</param>
    /// <returns></returns>
    [DllImport( "PatternMatching.dll", EntryPoint = "PMMatchingExecute" )]
    public static extern bool PMMatchingExecute( out double match, out int x, out int y );

    /// <summary>
    /// テンプレート抽出.
    /// </summary>
    /// <param name="hImage">テンプレート画像ハンドル</param>
    /// <param name="top">上</param>
    /// <param name="bottom">下</param>
    /// <param name="left">左</param>
    /// <param name="right">右</param>
    /// <param name="width">テンプレート画像幅（横）</param>
    /// <param name="height">テンプレート画像高さ（縦）</param>
    /// <param name="x">結果X</param>
    /// <param name="y">結果Y</param>
    /// <returns></returns>
    [DllImport( "PatternMatching.dll", EntryPoint = "PMGetTemplateArea" )]
    public static extern bool PMGetTemplateArea( IntPtr hImage, int top, int bottom, int left, int right, int width, int height, out int x, out int y );
  }
}
