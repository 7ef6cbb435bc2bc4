/*
 * Holds the naming and image settings for saved microscope captures: file name prefix, index digit
 * count, file format mode, a quality level and whether the stage position is appended. JpegQuality
 * turns the quality level 0, 1 or 2 into a JPEG quality value. Clone makes an independent copy of
 * all five fields, and CheckPrefix tells whether the prefix avoids the characters Windows forbids
 * in file names.
 */
using System;

namespace eTiling
{
  [Serializable]
  public class CaptureFileNameProperties : ICloneable
  {
    /// <summary>
    /// JPEG quality used for level 0 and for any level other than 1 or 2.
    /// </summary>
    public const int JpegHighQuality = 98;
    
    // AE7設定を引き継ぐため名前を変更しない
    #region フィールド
    /// <summary>
    /// ファイル名の設定を表すために、顕微鏡撮像のための生成です。
    /// </summary>
    public CaptureFileNameProperties()
    {
      
    }
    /// <summary>
    /// 顕微鏡撮像のファイル名の接頭字設定です。
    /// </summary>
    private string _prefix;
    /// <summary>
    /// 顕微鏡撮像のファイル名の連番桁設定です。
    /// </summary>
    private int _indexDigit;
    /// <summary>
    /// 顕微鏡撮像のファイル形式の設定です。
    /// </summary>
    private int _formatMode;
    /// <summary>
    /// 顕微鏡撮像の画質の設定です。
    /// <para>0 または 1 または 2</para>
    /// </summary>
    private int _quality;

    /// <summary>
    /// ファイル名にステージ位置を付加するか
    /// </summary>
    private bool _appendCapturePosition;
    #endregion

    #region プロパティ　-　公開
    /// <summary>
    /// 機能：顕微鏡撮像のファイル名の接頭字を取得または設定してください。
    /// </summary>
    public string Prefix
      {
          get
          {
              return _prefix;
          }
          set
          {
              _prefix = value;
          }
      }

      /// <summary>
      /// 機能：顕微鏡撮像のファイル名の連番桁を取得または設定してください。
      /// </summary>
      public int IndexDigit
      {
          get
          {
              return _indexDigit;
          }
          set
          {
              _indexDigit = value;
          }
      }

      /// <summary>
      /// 機能：顕微鏡撮像のファイル形式の設定を取得または設定してください。
      /// </summary>
      public int FormatMode
      {
          get
          {
              return _formatMode;
          }
          set
          {
              _formatMode = value;
          }
      }

      /// <summary>
      /// 機能：顕微鏡撮像のファイル形式の画質の設定を取得または設定してください。
      /// <para>0 または 1 または 2</para>
      /// </summary>
      public int Quality
      {
          get
          {
              return _quality;
          }
          set
          {
              _quality = value;
          }
      }

      /// <summary>
      /// 画質の設定に対応する JPEG の品質値 (<see cref="CaptureFileNameProperties.JpegHighQuality"/> または 90 または 70) を取得します。
      /// </summary>
      public int JpegQuality
      {
          get
          {
              // Starts at the high value, so a level outside 0 to 2, such as 3 or -1, also gives
              // 98. Level 1 gives 90 and level 2 gives 70.
              int Quality = CaptureFileNameProperties.JpegHighQuality;

              if (this._quality == 0)
                Quality = CaptureFileNameProperties.JpegHighQuality;

              if (this._quality == 1)
                Quality = 90;

              if (this._quality == 2)
                Quality = 70;

              return Quality;
          }
      }

      // AE7設定を引き継ぐため名前を変更しない
      /// <summary>
      /// ファイル名にステージ位置を付加するかを取得または設定してください。
      /// </summary>
      public bool AppendCapturePosition
      {
          get
          {
              return _appendCapturePosition;
          }
          set
          {
              _appendCapturePosition = value;
          }
      }
  #endregion

    /// <summary>
    /// <see cref="CaptureFileNameProperties"/> の複製を返します。
    /// </summary>
    /// <returns> object </returns>
    public object Clone()
    {
        // Copies field by field. The prefix string is shared, which cannot link the copies because
        // strings are immutable.
        CaptureFileNameProperties result = new CaptureFileNameProperties();
        result._prefix = _prefix;
        result._indexDigit = _indexDigit;
        result._formatMode = _formatMode;
        result._quality = _quality;
        result._appendCapturePosition = _appendCapturePosition;
        return result;
    }

    /// <summary>
    /// 設定した先頭文字列が正しいかを示す値を返します。
    /// </summary>
    /// <returns>true を返したら、先頭文字列の入力文字列が指定パス内に保存できるフォーマットとしてOKな形式です。</returns>
    public bool CheckPrefix()
    {
        // Returns false if the prefix contains any of \ / : * ? < > | or a double quote. An empty
        // prefix passes, and a null prefix throws NullReferenceException.
        return !(this.Prefix.IndexOf('\\') != -1 || this.Prefix.IndexOf('/') != -1 ||
            this.Prefix.IndexOf(':') != -1 || this.Prefix.IndexOf('*') != -1 ||
            this.Prefix.IndexOf('?') != -1 || this.Prefix.IndexOf('<') != -1 ||
            this.Prefix.IndexOf('>') != -1 || this.Prefix.IndexOf('|') != -1 ||
            this.Prefix.IndexOf('"') != -1);
    }
  }
}
