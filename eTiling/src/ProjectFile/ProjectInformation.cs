/*
 * Holds the state of one project as settable properties: name and path, two modified flags,
 * calibration, arrangement and grid size, index list, type, format version, size range, base
 * offset and an optional clipping. The constructor and the field initializers set the defaults.
 * Name and path start empty, the arrangement is "Free", the index list is empty, the version is
 * "1.0.0", and the sizes and points are empty. ProjectFileWriter reads most of these values to
 * build the XML. It clears both modified flags after a save that was not cancelled.
 */
using System;
using System.Collections;
using System.Drawing;

namespace eTiling.ProjectFile
{
  /// <summary>プロジェクト情報を管理するクラス</summary>
  public class ProjectInformation
  {
    /// <summary>新しいインスタンスを初期化します。</summary>
    public ProjectInformation()
    {
      _bModifiedImage = false;
      _bModifiedLocation = false;
      _strProjectName = string.Empty;
      _strProjectPath = string.Empty;
      _imageNum = 0;
      _strArrangementType = "Free";
      _indexList = new ArrayList();
      _col = 0;
      _row = 0;
    }

    private bool _bModifiedImage;
    private bool _bModifiedLocation;
    private string _strProjectName;
    private string _strProjectPath;
    private int _imageNum;
    /// <summary>
    /// Nullable, so an unset value can be told apart from a set one. The getters give 1 when the
    /// value is unset, and HasCalibrationX tells whether X was set.
    /// </summary>
    private double? _calibrationX;
    private double? _calibrationY;
    private string _strArrangementType;
    private int _col;
    private int _row;
    private ArrayList _indexList;
    /// <summary>
    /// Not set in the constructor, so it starts at the zero value of ProjectTypes.
    /// </summary>
    private ProjectTypes _projectTypes;
    private string _version = "1.0.0";
    private Size _maxImageSize = Size.Empty;
    private Size _minImageSize = Size.Empty;
    private Point _baseImageOffset = Point.Empty;
    private Rectangle? _clipping = null;

    /** 画像編集（プロジェクトファイル作成）フラグ @li true:編集した @li false:編集していない */
    public bool ModifiedImage
    {
      get { return _bModifiedImage; }
      set { _bModifiedImage = value; }
    }

    /** ロケーション編集フラグ @li true:編集した @li false:編集していない */
    public bool ModifiedLocation
    {
      get { return _bModifiedLocation; }
      set { _bModifiedLocation = value; }
    }

    public string ProjectName
    {
      get { return _strProjectName; }
      set { _strProjectName = value; }
    }

    public string ProjectPath
    {
      get { return _strProjectPath; }
      set { _strProjectPath = value; }
    }

    public int ImageNum
    {
      get { return _imageNum; }
      set { _imageNum = value; }
    }

    /// <summary>位置校正の横方向ステージ分解能値を取得または設定します</summary>
    /// <remarks>未設定時は1を返します</remarks>
    public double CalibrationX
    {
      // A value that was never set reads as 1, and 0.5 reads as 0.5. Once a value is set, this
      // property cannot make it unset again.
      get { return _calibrationX ?? 1; }
      set { _calibrationX = value; }
    }
    public bool HasCalibrationX
    {
      get
      {
        return _calibrationX.HasValue;
      }
    }

    /// <summary>位置校正の縦方向ステージ分解能値を取得または設定します</summary>
    /// <remarks>未設定時は1を返します</remarks>
    public double CalibrationY
    {
      get { return _calibrationY ?? 1; }
      set { _calibrationY = value; }
    }

    /// <summary>配置タイプ</summary>
    public string ArrangementType
    {
      get { return _strArrangementType; }
      set { _strArrangementType = value; }
    }


    /** 行数 */
    public int Row
    {
      get { return _row; }
      set { _row = value; }
    }
    /** 列数 */
    public int Col
    {
      get { return _col; }
      set { _col = value; }
    }

    /** 生産レシピ対応画像番号リスト */
    public ArrayList IndexList
    {
      // ProjectFileWriter casts each entry to string and joins the entries with commas.
      get { return _indexList; }
      set { _indexList = value; }
    }

    /** プロジェクトタイプ */
    public ProjectTypes ProjectType
    {
      get { return _projectTypes; }
      set { _projectTypes = value; }
    }
    /// <summary>プロジェクトファイルフォーマットバージョン</summary>
    public string Version
    {
      // ProjectFileWriter may write 1.1.0 instead of 1.0.0 when image sizes differ, but it does
      // not change this value.
      get { return _version; }
      set { _version = value; }
    }
    /// <summary>最大画像サイズ</summary>
    public Size MaxImageSize
    {
      // ProjectFileWriter does not read this. It works out the size range from the images itself.
      get { return _maxImageSize; }
      set { _maxImageSize = value; }
    }
    /// <summary>最小画像サイズ</summary>
    public Size MinImageSize
    {
      get { return _minImageSize; }
      set { _minImageSize = value; }
    }
    /// <summary>ベース画像の配置位置</summary>
    public Point BaseImageOffset
    {
      get { return _baseImageOffset; }
      set { _baseImageOffset = value; }
    }
    public Rectangle? Clipping
    {
      // null means ProjectFileWriter writes no Clipping element.
      get { return _clipping; }
      set { _clipping = value; }
    }
  }
}
