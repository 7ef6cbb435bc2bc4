/*
 * Stores the lens table as XML in the application data folder and reads it back. Load returns
 * empty settings when the file does not exist. Otherwise it turns every Lens element under
 * LensList into a Lens and sorts them by number. Save rebuilds the whole file from the current
 * settings. The writer omits null or NaN values and the reader maps missing or unparseable values
 * back to defaults, so settings survive a round trip apart from the cases noted below.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;


namespace eTiling.Microscope
{
    /// <summary>
    /// 顕微鏡設定永続化クラス
    /// </summary>
    internal static class MicroscopeSettingsPersister
    {
        /// <summary>
        /// ファイル名
        /// </summary>
        private const string FileName = "MicroscopeSettings.xml";

        #region 要素名
        /// <summary>
        /// ルート
        /// </summary>
        private const string ElementRoot = "Maicroscope";
        /// <summary>
        /// レンズ一覧
        /// </summary>
        private const string ElementLensList = "LensList";
        /// <summary>
        /// レンズ
        /// </summary>
        private const string ElemetLens = "Lens";
        /// <summary>
        /// レンズ番号
        /// </summary>
        private const string AttrLensNo = "no";
        /// <summary>
        /// レンズ名
        /// </summary>
        private const string AttrLensName = "name";
        /// <summary>
        /// レンズ倍率
        /// </summary>
        private const string AttrLensMagnification = "mag";
        /// <summary>
        /// レンズ補正
        /// </summary>
        private const string ElementLensCalib = "Calibration";
        /// <summary>
        /// 焦点深度
        /// </summary>
        private const string ElementDepthOfFocus = "Depth";
        #endregion

        /// <summary>
        /// 設定を読み込む
        /// </summary>
        /// <returns>読み込んだ設定</returns>
        public static MicroscopeSettings Load()
        {
            // When no file exists, Lenses stays null rather than an empty array.
            MicroscopeSettings settings = new MicroscopeSettings();
            string fileName = ApplicationSetting.CombineAppDataFolder(FileName);
            if (!File.Exists(fileName))
            {
                return settings;
            }

            XmlDocument document = new XmlDocument();
            document.Load(fileName);

            // The root element's name is not checked; only its LensList child is read.
            XmlElement root = document.DocumentElement;
            XmlElement lensList = (XmlElement)root.SelectSingleNode(ElementLensList);
            XmlNodeList lenses = lensList.SelectNodes(ElemetLens);
            List<Lens> loadLenses = new List<Lens>();
            foreach (XmlElement el in lenses)
            {
                Lens lens = GetLens(el);
                if (lens != null)
                {
                    loadLenses.Add(lens);
                }
            }

            // レンズデータ
            loadLenses.Sort(new LensComparer());
            // Lenses are ordered by number; for example, the numbers 3, missing and 1 load as -1,
            // 1, 3.
            settings.Lenses = loadLenses.ToArray();

            return settings;
        }

        public static void Save(MicroscopeSettings _settings)
        {
            // ドキュメント生成
            XmlDocument document = new XmlDocument();
            {
                document.CreateProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\" ");
                XmlElement root = document.CreateElement(ElementRoot);
                document.AppendChild(root);

                // レンズ
                XmlElement lensList = document.CreateElement(ElementLensList);
                root.AppendChild(lensList);
                // A null lens list writes an empty LensList, which loads back as an empty array
                // rather than null.
                if (_settings.Lenses != null)
                {
                    foreach (Lens lens in _settings.Lenses)
                    {
                        XmlElement element = CreateLensElement(document, lens);
                        lensList.AppendChild(element);
                    }
                }
            }

            // 保存実施
            string fileName = ApplicationSetting.CombineAppDataFolder(FileName);
            // This overwrites the file in place; XmlDocument.Save throws on I/O errors, and those
            // reach the caller.
            document.Save(fileName);
        }

        #region XML解析
        private static Lens GetLens(XmlElement _element)
        {
            // A missing or non-numeric number becomes -1, which sorts ahead of every non-negative
            // number.
            if (!int.TryParse(_element.GetAttribute(AttrLensNo), out int no))
            {
                no = -1;
            }
            // A missing attribute yields an empty string, so a lens saved with a null name loads
            // with an empty one.
            string name = _element.GetAttribute(AttrLensName);
            if (!double.TryParse(_element.GetAttribute(AttrLensMagnification), out double magnification))
            {
                // NaN marks a missing magnification, matching Save, which skips the attribute for
                // NaN.
                magnification = double.NaN;
            }
            Lens lens = new Lens(no, name, magnification);
            // Calibration
            XmlElement calibElement = (XmlElement)_element.SelectSingleNode(ElementLensCalib);
            if (calibElement == null)
            {
                lens.CalibrationName = null;
            }
            else
            {
                // An absent element gives null; an empty name is never written, so it also loads
                // as null.
                lens.CalibrationName = calibElement.InnerText;
            }
            // 焦点深度
            XmlElement depthElement = (XmlElement)_element.SelectSingleNode(ElementDepthOfFocus);
            if (depthElement != null)
            {
                // Save always writes Depth, leaving it empty for NaN; empty or unparseable text
                // fails here and leaves the value set by the Lens constructor.
                if (double.TryParse(depthElement.InnerText, out double depth))
                {
                    lens.DepthOfFocus = depth;
                }
            }

            return lens;
        }

        private static XmlElement CreateLensElement(XmlDocument _document, Lens _lens)
        {
            XmlElement lensElement = _document.CreateElement(ElemetLens);
            lensElement.SetAttribute(AttrLensNo, _lens.No.ToString());
            if (_lens.Name != null)
            {
                lensElement.SetAttribute(AttrLensName, _lens.Name);
            }
            if (!double.IsNaN(_lens.Magnification))
            {
                // The value is written with the default ToString and read back with
                // double.TryParse, and both use the current culture.
                lensElement.SetAttribute(AttrLensMagnification, _lens.Magnification.ToString());
            }
            // Without a calibration name no Calibration element is written; Depth is always written.
            if (!string.IsNullOrEmpty(_lens.CalibrationName))
            {
                // Calibration
                var calib = _document.CreateElement(ElementLensCalib);
                calib.InnerText = _lens.CalibrationName;
                lensElement.AppendChild(calib);
            }
            // Depth
            var depth = _document.CreateElement(ElementDepthOfFocus);
            if (!double.IsNaN(_lens.DepthOfFocus))
            {
                // The text is left empty when the value is NaN, so the element is present but
                // carries no value.
                depth.InnerText = _lens.DepthOfFocus.ToString();
            }
            lensElement.AppendChild(depth);
            return lensElement;
        }
        #endregion

        #region 内部クラス LensComparer
        /// <summary>
        /// レンズ比較
        /// </summary>
        private class LensComparer : IComparer<Lens>
        {
            /// <summary>
            /// レンズを比較する
            /// </summary>
            /// <param name="x">x</param>
            /// <param name="y">y</param>
            /// <returns>比較結果</returns>
            public int Compare(Lens x, Lens y)
            {
                // Lenses sort ascending by No; lenses with equal numbers compare equal, and
                // List.Sort does not keep their original order.
                return (x.No.CompareTo(y.No));
            }
        }
        #endregion
    }
}
