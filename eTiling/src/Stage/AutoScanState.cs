/*
 * Keeps an ordered list of scan positions plus capture settings and round-trips them through an
 * XML file. Save writes a ScanPositionList root with one Pos element per point, then appends the
 * settings as further children of that same root, and Load reads that layout back. Load clears the
 * positions first, so a Pos with an unparsable coordinate throws and leaves only the points read
 * before it. Settings missing from the file keep their previous values, except the image size,
 * which resets to Size.Empty.
 */
using System.Collections.Generic;
using System.Text;

namespace eTiling.Stage
{
    using System.Xml;
    using System.Drawing;
    using System.IO;

    internal class AutoScanState
    {
        /// <summary>
        /// Public and mutable, so callers can edit it directly; SetPosition and Load replace its
        /// whole contents rather than appending.
        /// </summary>
        public List<Point> positions = new List<Point>();

        int captureIndexDigit;

        string coordinatesName; //インポートした座標ファイル名
        string calibrationName; //インポートしたキャリブレーションファイル名

        /// <summary>
        /// Size.Empty, width and height 0, marks that no capture size is known.
        /// </summary>
        Size captureImageSize = Size.Empty;

        public AutoScanState()
        {
        }

        public int CaptureIndexDigit
        {
            get
            {
                return captureIndexDigit;
            }
            set
            {
                captureIndexDigit = value;
            }
        }



        public string CoordinatesName
        {
            get
            {
                 return coordinatesName;
            }
            set
            {
                coordinatesName = value;
            }
        }

        public string CalibrationName
        {
            get
            {
                return calibrationName;
            }
            set
            {
                calibrationName = value;
            }
        }


        public Size CaptureImageSize
        {
            get
            {
                return captureImageSize;
            }
            set
            {
                captureImageSize = value;
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException unless index is from 0 to Count - 1.
        /// </summary>
        public Point GetPosition(int index)
        {
            return positions[index];
        }

        public void SetPosition(Point[] positionList)
        {
            // Clearing first means a null array empties the list before AddRange throws.
            positions.Clear();
            positions.AddRange(positionList);
        }

        public void Load(string filePath)
        {
            positions.Clear();
            XmlDocument xml = new XmlDocument();
            xml.Load(filePath);

            // Only Pos elements directly under the ScanPositionList root are read, in document
            // order. For example, a Pos with x 10 and y -5 becomes Point(10, -5), while a missing
            // attribute gives an empty string that int.Parse rejects.
            foreach (XmlElement xmlPos in xml.SelectNodes("ScanPositionList/Pos"))
            {
                int xValue = int.Parse(xmlPos.GetAttribute("x"));
                int yValue = int.Parse(xmlPos.GetAttribute("y"));
                Point pos = new Point(xValue, yValue);
                positions.Add(pos);
            }

            // The // path matches the element wherever it sits, including under the root where
            // Save puts it; text that fails TryParse leaves the old value in place.
            XmlNode captureIndexDigitNode = xml.SelectSingleNode("//CaptureIndexDigit");
            if ((captureIndexDigitNode != null) && (captureIndexDigitNode is XmlElement))
            {
                string strIndexDigit = captureIndexDigitNode.InnerText;
                int indexDigit = 0;
                if (int.TryParse(strIndexDigit, out indexDigit))
                {
                    this.captureIndexDigit = indexDigit;
                }
            }

            XmlNode coordinatesNameNode = xml.SelectSingleNode("//CoordinatesName");
            if ((coordinatesNameNode != null) && (coordinatesNameNode is XmlElement))
            {
                this.coordinatesName = coordinatesNameNode.InnerText;
            }

            XmlNode calibrationNameNode = xml.SelectSingleNode("//CalibrationName");
            if ((calibrationNameNode != null) && (calibrationNameNode is XmlElement))
            {
                this.calibrationName = calibrationNameNode.InnerText;
            }

            // Reset before reading so that a file without a usable size does not carry over the
            // size from an earlier load.
            this.captureImageSize = Size.Empty;
            XmlNode captureImageSizeNode = xml.SelectSingleNode("//CaptureImageSize");
            if ((captureImageSizeNode != null) && (captureImageSizeNode is XmlElement))
            {
                XmlElement captureImageSizeElm = (XmlElement)captureImageSizeNode;
                int width;
                int height;
                // Both attributes must parse: width 640 with height abc leaves the size at
                // Size.Empty.
                if (int.TryParse(captureImageSizeElm.GetAttribute("width"), out width) &&
                    int.TryParse(captureImageSizeElm.GetAttribute("height"), out height)
                    )
                {
                    this.captureImageSize.Width = width;
                    this.captureImageSize.Height = height;
                }
            }
        }

        /// <summary>
        /// Positionコレクションを XML ファイルにデータを保存
        /// </summary>
        /// <param name="filePath"></param>
        public void Save(string filePath)
        {
            XmlDocument xml = new XmlDocument();
            XmlElement scanPositionList = xml.CreateElement("ScanPositionList");

            // The root must be attached before AppendElement runs, because that method appends to
            // DocumentElement, which is null until then.
            xml.AppendChild(scanPositionList);

            foreach (Point pos in positions)
            {
                XmlElement posElm = xml.CreateElement("Pos");
                scanPositionList.AppendChild(posElm);

                posElm.SetAttribute("x", pos.X.ToString());
                posElm.SetAttribute("y", pos.Y.ToString());
            }

            this.AppendElement(xml, "CaptureIndexDigit", this.captureIndexDigit.ToString());

            this.AppendElement(xml, "CoordinatesName", this.coordinatesName);

            this.AppendElement(xml, "CalibrationName", this.calibrationName);

            //
            // CaptureImageSize の保存
            //
            XmlElement captureImageSizeElm = xml.CreateElement("CaptureImageSize");
            // Written even when the size is Empty, giving width 0 and height 0, which Load reads
            // back as Size.Empty.
            scanPositionList.AppendChild(captureImageSizeElm);

            captureImageSizeElm.SetAttribute("width", this.captureImageSize.Width.ToString());
            captureImageSizeElm.SetAttribute("height", this.captureImageSize.Height.ToString());

            // The false argument overwrites any existing file instead of appending, and
            // Encoding.UTF8 writes a byte order mark.
            using (StreamWriter sr = new StreamWriter(filePath, false, Encoding.UTF8))
            {
                xml.Save(sr);
            }
        }

        /// <summary>
        /// XMLにノードを追加
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="elmName"></param>
        /// <param name="innterText"></param>
        private void AppendElement(XmlDocument xml, string elmName, string innterText)
        {
            XmlElement elm = xml.CreateElement(elmName);
            elm.InnerText = innterText;
            xml.DocumentElement.AppendChild(elm);
        }
    }
}
