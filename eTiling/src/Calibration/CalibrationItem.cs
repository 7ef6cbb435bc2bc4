/*
 * Holds one named calibration: X and Y scale factors plus a unit string, built either from numbers
 * or by parsing text. The text constructor also keeps the raw input strings. Display strings are
 * formatted from the numeric values on every read. Equality compares name, unit and both factors
 * within a small tolerance, and Clone carries the raw strings over as well.
 */
using System;
using System.Globalization;

namespace eTiling.Calibration
{
    /// <summary>
    /// Calibrationアイテム
    /// </summary>
    public class CalibrationItem
    {
        /// <summary>
        /// X軸のキャリブレーション値
        /// </summary>
        public double CalibrationValueX { get; } = 1.0;

        /// <summary>
        /// Y軸のキャリブレーション値
        /// </summary>
        public double CalibrationValueY { get; } = 1.0;

        /// <summary>
        /// イニシャライザ
        /// </summary>
        public CalibrationItem(string strCalibrationName, double calibrationValueX, double calibrationValueY, string strCalibrationUnit)
        {
            // Leaves SrcValueStringX and SrcValueStringY null; only the text constructor and Clone
            // set them.
            this.CalibrationName = strCalibrationName;
            this.CalibrationValueX = calibrationValueX;
            this.CalibrationValueY = calibrationValueY;
            this.CalibrationUnit = strCalibrationUnit;
        }

        /// <summary>
        /// イニシャライザ
        /// </summary>
        public CalibrationItem(string strCalibrationName, string strCalibrationValueX, string strCalibrationValueY, string strCalibrationUnit)
        {
            this.CalibrationName = strCalibrationName;
            this.CalibrationUnit = strCalibrationUnit;
            this.SrcValueStringX = strCalibrationValueX;
            this.SrcValueStringY = strCalibrationValueY;
            // Parsing uses the invariant culture, so a dot is the decimal separator on any
            // machine. For example "0.25" gives 0.25, while text such as "abc" fails and
            // CalibrationValueX keeps its initializer value of 1.0; the raw string is stored above
            // either way.
            if (double.TryParse(strCalibrationValueX,
                NumberStyles.Any,
                NumberFormatInfo.InvariantInfo,
                out var outVal))
            {
                this.CalibrationValueX = outVal;
            }
            // The same out variable is reused; when this parse fails, the Y value likewise stays
            // at 1.0.
            if (double.TryParse(strCalibrationValueY,
                NumberStyles.Any,
                NumberFormatInfo.InvariantInfo,
                out outVal))
            {
                this.CalibrationValueY = outVal;
            }
        }

        /// <summary>
        /// キャリブレーション名
        /// </summary>
        public string CalibrationName { get; set; }

        /// <summary>
        /// キャリブレーション単位
        /// </summary>
        public string CalibrationUnit { get; }

        /// <summary>
        /// 与えられたキャリブレーションのX文字列
        /// </summary>
        public string SrcValueStringX { get; private set; }

        /// <summary>
        /// 与えられたキャリブレーションのY文字列
        /// </summary>
        public string SrcValueStringY { get; private set; }

        /// <summary>
        /// 表示用のキャリブレーションX文字列
        /// </summary>
        public string DisplayStringX
        {
            // Derived from the numeric value rather than SrcValueStringX, so input that failed to
            // parse shows as the 1.0 default.
            get { return CalibrationFormat.FormatToDisplayValue(this.CalibrationValueX); }
        }

        /// <summary>
        /// 表示用のキャリブレーションY文字列
        /// </summary>
        public string DisplayStringY
        {
            get { return CalibrationFormat.FormatToDisplayValue(this.CalibrationValueY); }
        }

        /// <summary>
        /// Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            var data = obj as CalibrationItem;
            if (data == null) { return false; }
            // Name and unit use ordinal string equality, where two nulls count as equal; the raw
            // source strings are not compared.
            if (this.CalibrationName != data.CalibrationName) { return false; }
            // Factors match when they differ by less than 1e-7; for example 1.00000005 equals 1.0
            // but 1.0000002 does not. The negated less-than test also makes a NaN factor unequal
            // to everything.
            if (!(Math.Abs(this.CalibrationValueX - data.CalibrationValueX) < 0.0000001)) { return false; }
            if (!(Math.Abs(this.CalibrationValueY - data.CalibrationValueY) < 0.0000001)) { return false; }
            if (this.CalibrationUnit != data.CalibrationUnit) { return false; }
            return true;
        }

        /// <summary>
        /// ハッシュコードを取得する
        /// </summary>
        public override int GetHashCode()
        {
            // The hash uses only name and unit, since X and Y are compared with a tolerance,
            // so two items that are Equal always hash the same in dictionaries and sets.
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + (this.CalibrationName?.GetHashCode() ?? 0);
                hash = hash * 31 + (this.CalibrationUnit?.GetHashCode() ?? 0);
                return hash;
            }
        }

        /// <summary>
        /// クローン
        /// </summary>
        public CalibrationItem Clone()
        {
            var ret = new CalibrationItem(this.CalibrationName, this.CalibrationValueX, this.CalibrationValueY, this.CalibrationUnit);
            // The private setters let the copy keep the raw strings that the numeric constructor
            // would otherwise leave null.
            ret.SrcValueStringX = this.SrcValueStringX;
            ret.SrcValueStringY = this.SrcValueStringY;
            return ret;
        }
    }
}
