/*
 * Loads and saves a lens calibration kept as a text file beside an image: a name, a unit stored as
 * an index into a fixed table, and a scale value. Loading first tries the versioned UTF-8 layout
 * that Save writes. Otherwise it decodes the same bytes as UTF-8 or Shift-JIS and parses from the
 * first line. A missing or unparseable file leaves calibration at NaN, which Enabled reports as
 * false.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using eTiling.Logging;

namespace eTiling.Imaging
{
	/// <summary>
	/// 較正ファイル取扱い用クラスです。
	/// </summary>
	internal class CalibrationText
	{
        /// <summary>
        /// The file stores a unit as its position in this array, and ReadData maps it back, so the
        /// order matters; for example, 2 maps to um.
        /// </summary>
        readonly static string[] Units = {
            "pixel",
            "nm",
            "um",
            "mm",
            "cm",
            "m",
            "km",
            "inch",
            "mil",
            "μm",
        };

        public CalibrationText(string _name, double _calibration, string _unit)
        {
            this.name = _name;
            this.calibration = _calibration;
            // The spelling with a full-width m is mapped to the half-width entry, so that Save can
            // find it in Units.
            if (_unit == "μｍ")
            {
                this.calibrationUnit = "μm";
            }
            else
            {
                this.calibrationUnit = _unit;
            }
        }

        public static CalibrationText FromImage(string _imageFileName)
        {
            return new CalibrationText(ImageFileToCalibFile(_imageFileName));
        }
        /// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="_fileName">ファイル名</param>
        private CalibrationText(string _fileName)
		{
			// With no file, name and unit stay null and calibration stays NaN, so Enabled is
			// false.
			if (!File.Exists(_fileName))
			{
				return;
			}
            byte[] bytes;
            using (var stream = new FileStream(_fileName, FileMode.Open))
            {
                bytes = new byte[Math.Min(50 * 1024, stream.Length)];
                stream.Read(bytes, 0, bytes.Length);
            }

            // とりあえずバージョンチェック
            using (var ms = new MemoryStream(bytes))
            using (var reader = new StreamReader(ms, Encoding.UTF8))
            {
                // Files written by Save start with this line; reading continues after it with
                // name, unit and calibration.
                if(reader.ReadLine() == Version1)
                {
                    // V1処理
                    ReadData(reader);
                    return;
                }
            }

            // 文字コードチェック
            var encode = TextFileEncoding.GetCode(bytes);
            if (!encode.Equals(Encoding.UTF8))
			{
				// 出力UTF8以外はシフトJIS
				encode = Encoding.GetEncoding("Shift-JIS");
			}
            using (var ms = new MemoryStream(bytes))
            using (var reader = new StreamReader(ms, encode))
            {
                ReadData(reader);
            }
		}
        #region プロパティ
        /// <summary>
		/// 有効かどうかを判定する
		/// </summary>
		public bool Enabled
		{
			get { return !double.IsNaN(this.calibration); }
		}
		/// <summary>
		/// レンズ名
		/// </summary>
		public string Name
		{
			get { return this.name; }
		}
		/// <summary>
		/// 補正
		/// </summary>
		public double Calibration
		{
			get { return this.calibration; }
		}
		/// <summary>
		/// 補正単位
		/// </summary>
		public string CalibrationUnit
		{
			get { return this.calibrationUnit; }
		}
        #endregion

        /// <summary>
		/// 画像ファイル名から較正ファイル名を生成する
		/// </summary>
		/// <param name="_imageFileName">画像ファイル名</param>
		/// <returns>較正ファイル名</returns>
        public static string ImageFileToCalibFile(string _imageFileName)
		{
            string ext = Path.GetExtension(_imageFileName);
            // Example: C:\img\a.bmp gives the extension .bmp with its dot removed, so the result
            // is C:\img\abmp.txt.
            return string.Format("{0}\\{1}{2}.txt", Path.GetDirectoryName(_imageFileName), Path.GetFileNameWithoutExtension(_imageFileName), ext.Replace(".", ""));
		}

		/// <summary>
		/// 保存する。
		/// </summary>
		/// <param name="_fileName">保存ファイル名</param>
		/// <param name="_imageSize">画像サイズ</param>
		public void Save(string _fileName, Size _imageSize)
		{
			// 単位
			int index = Array.IndexOf(Units, calibrationUnit);
			// This throws before the file is opened, so an unknown unit leaves no partial file.
			if (index < 0)
			{
				throw new InvalidOperationException();
			}

			// 出力
			StreamWriter sw = null;
			try
			{
                // とりあえずUTF8で書いてしまう
                sw = new System.IO.StreamWriter(_fileName, false, new UTF8Encoding(true));
                sw.WriteLine(Version1);
                sw.WriteLine(name);
				sw.WriteLine(index);
				// The e15 format keeps full double precision, so 0.5 becomes
				// 5.000000000000000e-001; ReadData parses only the first of these two lines.
				sw.WriteLine(calibration.ToString("e15"));
				sw.WriteLine(calibration.ToString("e15"));
				sw.WriteLine(_imageSize.Width);
				sw.WriteLine(_imageSize.Height);
				sw.WriteLine("0");
			}
			catch (Exception e)
			{
                // I/O errors are logged and swallowed, and the caller receives no exception.
                TraceLog.WriteExceptionInfo(e);
            }
			finally
			{
				if (sw != null)
				{
					sw.Close();
				}
			}
		}

        private void ReadData(StreamReader reader)
        {
            try
            {
                name = reader.ReadLine();
                string unit = reader.ReadLine();
                if (unit != null)
                {
                    // The unit line holds an index into Units; a non-numeric or out-of-range value
                    // throws and falls to the catch.
                    calibrationUnit = Units[Convert.ToInt32(unit)];
                }
                string calib = reader.ReadLine();
                if (calib != null)
                {
                    calibration = Convert.ToDouble(calib);
                }
            }
            catch
            {
                // Any parse failure marks the whole calibration invalid; lines that are simply
                // missing leave earlier values untouched.
                this.calibration = double.NaN;
            }
        }

        private const string Version1 = "Version 1";

        private string name;
		private double calibration = double.NaN;
		private string calibrationUnit;
    }
}
