/*
 * Holds the data needed to draw one preview thumbnail: a reduced bitmap, its drawing offset, a
 * placement number, and selection, moving and opacity state. Each property is a plain read/write
 * wrapper over its field with no validation.
 */
using System.Drawing;

namespace eTiling
{
    /// <summary>
    /// プレビューのサムネイルを描画するために、縮小画像データ・描画位置などを管理するクラス。
    /// </summary>
    public class ThumbImage
    {
        #region 定数

        /// <summary>
        /// This equals 5/16, so a 1600-pixel width times this scale gives 500 pixels.
        /// </summary>
        public const double RESIZE_SCALE = 0.3125;

        #endregion

        #region フィールド

        private Point _offset;
        /// <summary>
        /// The bitmap is held by reference, and this class never disposes it.
        /// </summary>
        private Bitmap _image;
        private int _number;
        private bool _selected;
        /// <summary>
        /// The constructor does not set this flag, so it starts as false.
        /// </summary>
        private bool _isMoving; //プレビューのオブジェクトが移動中かどうか
        private float _opacity=1.0f;    //不透明度（1：不透明 0:透明）

        #endregion

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="image">縮小画像データ</param>
        /// <param name="offset">表示時オフセット</param>
        /// <param name="number">画像配置番号</param>
        public ThumbImage(Bitmap image, Point offset, int number)
        {
            _image = image;
            _offset = offset;
            _number = number;
            // This repeats the field initializer, so new thumbnails always start fully opaque.
            _opacity = 1.0f;
            _selected = false;
        }

        #region プロパティ

        /// <summary>
        /// 表示時オフセットのプロパティ。
        /// </summary>
        public Point Offset
        {
            get { return _offset; }
            // Point is a struct, so callers must assign a whole new Point to move the thumbnail.
            set { _offset = value; }
        }

        /// <summary>
        /// 不透明度のプロパティ。
        /// </summary>
        public float Opacity
        {
            get { return _opacity; }
            // The value is not clamped, so numbers outside 0 to 1 are stored as given.
            set { _opacity = value; }
        }

        /// <summary>
        /// 縮小画像データのプロパティ。
        /// </summary>
        public Bitmap Image
        {
            get { return _image; }
            set { _image = value; }
        }

        /// <summary>
        /// 画像三次元配置時の位置を割り振った番号。
        /// </summary>
        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }

        /// <summary>
        /// このサムネイルが選択状態かどうかを表すプロパティ。
        /// このプロパティがtrueの場合、描画処理は選択状態で描画する。
        /// </summary>
        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; }
        } 

        /// <summary>
        ///  移動中判定用のプロパティ
        /// </summary>
        public bool IsMoving
        {
            get { return _isMoving; }
            set { _isMoving = value; }
        }
        #endregion
    }
}
