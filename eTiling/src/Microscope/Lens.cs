/*
 * Holds one eyepiece lens: its number, name and magnification, fixed when it is built, plus a
 * calibration name and depth of focus that the lens setting form edits in place. A NaN
 * magnification marks the lens as unusable, and a NaN depth of focus means none is set.
 */
namespace eTiling.Microscope
{
    /// <summary>
    /// 接眼レンズの情報を保持するクラスです。
    /// </summary>
    internal class Lens
    {
        //--------------------------------------------------------------------------
        //  フィールド
        //--------------------------------------------------------------------------
        private int no = -1;
        /// <summary>
        /// Given at construction and never changed here.
        /// </summary>
        private string name;
        /// <summary>
        /// Null until assigned; the settings form matches it against calibration item names to find
        /// the lens's calibration.
        /// </summary>
        private string calibrationName;
        /// <summary>
        /// NaN means the lens cannot be used; see Enabled.
        /// </summary>
        private double magnification = double.NaN;
        /// <summary>
        /// NaN until a value is set; the settings form stores either NaN or a positive value.
        /// </summary>
        private double depthOfFocus = double.NaN;

        //--------------------------------------------------------------------------
        //  コンストラクタ
        //--------------------------------------------------------------------------
        
        /// <summary>
        /// Lens クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="_no">No.</param>
        /// <param name="_name">レンズ名称</param>
        /// <param name="_magnification">倍率</param>
        public Lens(int _no, string _name, double _magnification)
        {
            this.no = _no;
            this.name = _name;
            this.magnification = _magnification;
        }

        //--------------------------------------------------------------------------
        //  プロパティ
        //--------------------------------------------------------------------------
        
        /// <summary>
        /// レンズの識別番号を取得します。
        /// </summary>
        public int No
        {
            get { return this.no; }
        }

        /// <summary>
        /// レンズの名前を取得します。
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// レンズの倍率を取得します。
        /// </summary>
        public double Magnification
        {
            get { return this.magnification; }
        }

        /// <summary>
        /// レンズの校正情報名称を取得または設定します。
        /// </summary>
        public string CalibrationName
        {
            get { return this.calibrationName; }
            set { this.calibrationName = value; }
        }

        /// <summary>
        /// 使用可能かどうかを表すブール値を取得します。
        /// </summary>
        /// <returns>レンズの倍率が NaN 以外の場合は true、それ以外の場合は false</returns>
        public bool Enabled
        {
            // Only NaN counts as unusable: a magnification of 0 still gives true, and the form
            // then shows an empty magnification box.
            get { return !double.IsNaN(this.magnification); }
        }

        /// <summary>
        /// レンズの焦点深度を取得または設定します。
        /// </summary>
        public double DepthOfFocus
        {
            get { return this.depthOfFocus; }
            // No check is made here; range rules such as rejecting values of zero or less are
            // applied by the caller.
            set { this.depthOfFocus = value; }
        }
    }
}
