/*
 * Formats calibration values for display with at most six decimal places.
 */
namespace eTiling.Calibration
{
    /// <summary>
    /// キャリブレーションフォーマットを提供する。
    /// </summary>
    internal static class CalibrationFormat
    {
        /// <summary>
        /// 表示用の数値フォーマット
        /// </summary>
        private const string SINGLE_NUM_FOMAT = "0.######";

        /// <summary>
        /// 小数点桁数を取得する。
        /// </summary>
        public static int DecLength { get { return 6; } }

        /// <summary>
        /// 倍率を疑似的に変換する時のフォーマット
        /// </summary>
        public static string FormatToDisplayValue(double value)
        {
            // The pattern rounds to six decimals and drops trailing zeros, e.g. 0.1234567 gives
            // 0.123457 and 2.0 gives 2; the decimal separator follows the current culture.
            return value.ToString(SINGLE_NUM_FOMAT);
        }

        /// <summary>
        /// 倍率を疑似的に変換する時のフォーマット
        /// </summary>
        public static string FormatToDisplayValue(string value)
        {
            return string.Format(value, SINGLE_NUM_FOMAT);
        }
    }
}
