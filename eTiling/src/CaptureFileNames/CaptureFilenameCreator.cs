/*
 * Builds capture file names from a prefix, a zero-padded index, optional group and sub numbers, an
 * optional X/Y/Z position suffix and an extension chosen by format code. Each CreateFileName
 * overload appends the extension to the matching CreateFileNameWithoutExtension result, which
 * starts from the plain prefix-plus-index form. CreateSampleFileName works on a clone loaded with
 * the given properties, so a preview leaves this instance unchanged. GetImageNumberFromFileName
 * reverses only the plain prefix-plus-index form.
 */
using System;
using System.Text;

namespace eTiling.CaptureFileNames
{
    /// <summary>
    /// 撮像データのファイル名作成
    /// </summary>
    internal class CaptureFileNameCreator : ISampleFileNameCreator
    {
        public bool UseCapturePositionY { get; set; } = true;
        public bool UseCapturePositionZ { get; set; } = true;

        public string Prefix { get; set; } = "";
        public int IndexDigit { get; set; } = 3;

        public bool AppendCapturePosition { get; set; } = true;

        /// <summary>
        /// UseCapturePosition is fixed here and only decides which overload the sample name uses;
        /// whether the position suffix appears is controlled by AppendCapturePosition.
        /// </summary>
        public CaptureFileNameCreator(bool useCapturePosition = true)
        {
            this.UseCapturePosition = useCapturePosition;
        }

        /// <summary>
        /// ファイル名にX，Y，Z座標値を可変長で付加するか
        /// </summary>
        public bool UseCapturePosition { get; }

        public bool IsGroupMode { get; set; }

        public int FileFormat { get; set; }

        /// <summary>
        /// サンプルとして表示するためのファイル名を作成する。
        /// アプリケーションプロパティの値をもとに作成しデータの出力は行わない
        /// </summary>
        /// <returns>作成したファイル名</returns>
        public string CreateSampleFileName(CaptureFileNameProperties prop)
        {
            var nameCreator = this.Clone();
            nameCreator.SetProperties(prop);
            // With default flags, prefix "S" and three digits, the position overload gives
            // "S001_X000000_Y000000_Z000000" plus the extension, and group mode inserts
            // "_Group001" right after "S001".
            if (UseCapturePosition) { return nameCreator.CreateFileName(1, 1, 0, 0, 0); }
            else { return nameCreator.CreateFileName(1); }
        }

        public static int GetImageNumberFromFileName(string fileName, string prefix)
        {
            fileName = System.IO.Path.GetFileNameWithoutExtension(fileName);
            // Directory and extension are stripped first. Any name without the prefix, or whose
            // remainder is not a plain integer, gives -1. For example "img007.jpg" with prefix
            // "img" gives 7, but "img007_X000001.jpg" gives -1.
            if (!fileName.StartsWith(prefix)) { return -1; }
            if (int.TryParse(fileName.Substring(prefix.Length), out var num)) { return num; }
            return -1;
        }

        public CaptureFileNameCreator Clone()
        {
            return new CaptureFileNameCreator(this.UseCapturePosition)
            {
                UseCapturePositionY = this.UseCapturePositionY,
                UseCapturePositionZ = this.UseCapturePositionZ,
                IsGroupMode = this.IsGroupMode,
                Prefix = this.Prefix,
                IndexDigit = this.IndexDigit,
                FileFormat = this.FileFormat,
                AppendCapturePosition = this.AppendCapturePosition,
            };
        }

        /// <summary>
        /// AppPropertiesの各プロパティを取得し、動的メンバに反映する
        /// </summary>
        public void SetProperties(CaptureFileNameProperties props)
        {
            // Only prefix, digit count, format and the position flag come from the properties; the
            // Y/Z flags, group mode and UseCapturePosition keep their current values.
            this.Prefix = props.Prefix;
            this.IndexDigit = props.IndexDigit;
            this.FileFormat = props.FormatMode;
            this.AppendCapturePosition = props.AppendCapturePosition;
        }

        /// <summary>
        /// ファイル名（拡張子なし）を作成する
        /// </summary>
        public string CreateFileNameWithoutExtension(int fileNum)
        {
            return this.Prefix + GetNumberString(fileNum);
        }

        /// <summary>
        /// ファイル名（拡張子なし）を作成する
        /// </summary>
        public string CreateFileNameWithoutExtension(int fileNum, int groupNum, decimal x, decimal y, decimal z)
        {
            var ret = CreateFileNameWithoutExtension(fileNum);

            if (IsGroupMode) { ret += "_Group" + GetNumberString(groupNum); }

            if (AppendCapturePosition) { ret += GetCapturePositionString(x, y, z); }
            return ret;
        }

        public string CreateFileNameWithoutExtension(int fileNum, int groupNum, int subNum, decimal x, decimal y, decimal z)
        {
            var ret = CreateFileNameWithoutExtension(fileNum);

            if (IsGroupMode) { ret += "_Group" + GetNumberString(groupNum); }
            // The sub number is always added in this overload, after any group part and before the
            // position suffix, using the same digit count as the index.
            ret += "_" + GetNumberString(subNum);

            if (AppendCapturePosition) { ret += GetCapturePositionString(x, y, z); }
            return ret;
        }

        /// <summary>
        /// ファイル名を作成する
        /// </summary>
        public string CreateFileName(int fileNum)
        {
            return this.CreateFileNameWithoutExtension(fileNum) +
                CaptureFileNameUtil.GetExtension(this.FileFormat);
        }

        /// <summary>
        /// ファイル名を作成する
        /// </summary>
        public string CreateFileName(int fileNum, int groupNum, decimal x, decimal y, decimal z)
        {
            var ret = this.CreateFileNameWithoutExtension(fileNum, groupNum, x, y, z);
            ret += CaptureFileNameUtil.GetExtension(this.FileFormat);
            return ret;
        }

        public string CreateFileName(int fileNum, int groupNum, int subNum, decimal x, decimal y, decimal z)
        {
            var ret = this.CreateFileNameWithoutExtension(fileNum, groupNum, subNum, x, y, z);
            ret += CaptureFileNameUtil.GetExtension(this.FileFormat);
            return ret;
        }

        private string GetNumberString(int num)
        {
            // "D" pads with leading zeros to IndexDigit places but never truncates: with 3 digits,
            // 7 gives "007" and 1234 stays "1234".
            return num.ToString("D" + this.IndexDigit);
        }
        private string GetCapturePositionString(decimal x, decimal y, decimal z)
        {
            var str = new StringBuilder();
            // X is always included; Y and Z follow only when their flags are set.
            str.Append("_X" + PositionToString(x));
            if (this.UseCapturePositionY)
            {
                str.Append("_Y" + PositionToString(y));
            }
            if (this.UseCapturePositionZ)
            {
                str.Append("_Z" + PositionToString(z));
            }
            return str.ToString();
        }

        private static string PositionToString(decimal val)
        {
            // Pads the integer part to six digits and keeps up to six decimals without trailing
            // zeros, so 12.5 gives "000012.5" and 3 gives "000003".
            return val.ToString("000000.######");
        }
    }
}
