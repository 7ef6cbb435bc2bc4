/*
 * Holds one image entry of a project file: its file name, placement offset and pixel size, as
 * plain settable values with no checks. ProjectImageDataList keeps these entries in order, and its
 * AdjustBlank changes OffsetX in place.
 */
namespace eTiling.ProjectFile
{
  /// <summary>Projectファイルで取り扱われる画像関連の情報を格納するクラス</summary>
  class ProjectImageData
  {
    /// <summary>画像ファイル名</summary>
    private string file;
    //出力位置
    private int offsetX;
    private int offsetY;
    //サイズ
    private int width;
    private int height;

    /// <summary>新しいインスタンスを初期化します。</summary>
    public ProjectImageData()
    {
    }

    /// <summary>画像ファイル名</summary>
    public string File
    {
      get { return file; }
      set { file = value; }
    }

    /// <summary>出力先X位置</summary>
    public int OffsetX
    {
      get { return offsetX; }
      set { offsetX = value; }
    }
    /// <summary>出力先Y位置</summary>
    public int OffsetY
    {
      get { return offsetY; }
      set { offsetY = value; }
    }
    /// <summary>画像幅</summary>
    public int Width
    {
      get { return width; }
      set { width = value; }
    }
    /// <summary>画像高さ</summary>
    public int Height
    {
      get { return height; }
      set { height = value; }
    }
  }
}
