using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using eTiling.Logging;

namespace eTiling.Calibration
{
    /// <summary>
    /// キャリブレーションの読込、保存を行います。
    /// </summary>
    internal static class CalibrationListPersister
    {
        /// <summary>
        /// ファイル保存時に必要なディスク空き容量を取得、設定する。
        /// </summary>
        public static long RequiredFreeSpace { get; set; } = 100*1024*1024;

        /// <summary>
        /// 設定ファイルから、選択済みのキャリブレーション情報を取得します。
        /// </summary>
        /// <param name="file">キャリブレーションファイルのパス</param>
        /// <returns>選択済みのキャリブレーション情報</returns>
        public static CalibrationItem LoadSelectedItem(String file)
        {
            // A missing file gives null without logging.
            if (!File.Exists(file)) return null;

            XmlTextReader reader = null;
            try
            {
                reader = new XmlTextReader(file);
                // DTD processing is prohibited and no resolver is set, so a document with a DTD
                // throws, is logged and gives null, and no external resource is fetched.
                reader.DtdProcessing = DtdProcessing.Prohibit;
                reader.XmlResolver = null;
                // Only the selected block is read; the list after it is left unread.
                return LoadSelectedItem(reader);
            }
            catch(Exception ex)
            {
                TraceLog.WriteExceptionInfo(ex);
                return null;
            }
            finally
            {
                // The reader is closed on every path, including after an exception.
                if(reader != null) reader.Close();
            }
        }

        /// <summary>
        /// 設定ファイルから、キャリブレーション情報のリストを取得します。
        /// </summary>
        /// <param name="file">キャリブレーションファイルのパス</param>
        /// <param name="items">キャリブレーション情報を格納するアイテムリスト</param>
        /// <param name="selectedItem">選択済みのキャリブレーション情報</param>
        /// <returns>成否</returns>
        public static bool Load(String file, out CalibrationItem[] items, out CalibrationItem selectedItem)
        {
            // A missing file yields an empty array, a null selection and false, so items is never
            // null.
            if (!File.Exists(file))
            {
                items = new CalibrationItem[] { };
                selectedItem = null;
                return false;
            }

            XmlTextReader reader = null;
            try
            {
                reader = new XmlTextReader(file);
                reader.DtdProcessing = DtdProcessing.Prohibit;
                reader.XmlResolver = null;
                // This consumes the reader up to the end of SelectedCalibration and the loop below
                // continues from there; a selected block that fails to parse gives null here while
                // the list is still read.
                selectedItem = LoadSelectedItem(reader);

                List<CalibrationItem> itemList = new List<CalibrationItem>();
                // These four values collect the children of the current Calibration element and
                // become one item at its end tag.
                String tmpCalName = String.Empty;
                String tmpCalValueX = String.Empty;
                String tmpCalValueY = String.Empty;
                String tmpCalUnit = String.Empty;

                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (!reader.LocalName.Equals("Calibration"))
                        {
                            if (reader.LocalName.Equals("CalibrationName"))
                            {
                                tmpCalName = reader.ReadString();
                            }
                            else if (reader.LocalName.Equals("CalibrationValueX"))
                            {
                                tmpCalValueX = reader.ReadString();
                            }
                            else if (reader.LocalName.Equals("CalibrationValueY"))
                            {
                                tmpCalValueY = reader.ReadString();
                            }
                            else if (reader.LocalName.Equals("CalibrationUnit"))
                            {
                                tmpCalUnit = reader.ReadString();
                            }
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        // Reading stops at the end of the list, so anything after it is ignored.
                        if (reader.LocalName.Equals("CalibrationLists"))
                        {
                            break;
                        }
                        else if (reader.LocalName.Equals("Calibration"))
                        {
                            try
                            {
                                CalibrationItem item = new CalibrationItem(tmpCalName, Convert.ToDouble(tmpCalValueX), Convert.ToDouble(tmpCalValueY), tmpCalUnit);
                                itemList.Add(item);
                            }
                            catch(Exception ex)
                            {
                                TraceLog.WriteExceptionInfo(ex);
                            }
                        }
                    }
                }
                items = itemList.ToArray();
                // True even when the list is empty or absent, as long as no exception escaped.
                return true;
            }
            catch (Exception ex)
            {
                TraceLog.WriteExceptionInfo(ex);
                items = new CalibrationItem[] { };
                selectedItem = null;
                return false;
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }

        /// <summary>
        /// キャリブレーション情報のリストを設定ファイルに保存します。
        /// </summary>
        /// <param name="file">キャリブレーションファイルのパス</param>
        /// <param name="items">キャリブレーション情報を格納するアイテムリスト</param>
        /// <param name="selectedItem">選択済みのキャリブレーション情報</param>
        /// <returns>成否</returns>
        public static bool Save(String file, CalibrationItem[] items, CalibrationItem selectedItem)
        {
            const long clusterSize = 4096;
            // The size estimate allows 400 bytes per entry, rounded up to whole 4096-byte
            // clusters, e.g. 25 entries give 10000 bytes, which rounds to 3 clusters = 12288
            // bytes.
            long fileSize = items.Length * 400;
            fileSize = (long)Math.Ceiling((double)fileSize / clusterSize) * clusterSize;
            // The free-space check runs before the empty-list test, with RequiredFreeSpace
            // (100*1024*1024 = 104857600 bytes by default) passed alongside the estimate.
            DiskFreeSpaceChecker.Check(file, fileSize, RequiredFreeSpace);

            // An empty list writes nothing and returns false.
            if (items.Length == 0) return false;
            // Without a selection, the first entry is saved as the selected one.
            if (selectedItem == null) selectedItem = items[0];

            XmlTextWriter writer = null;
            try
            {
                // The writer creates or overwrites the file in UTF-8; the nested braces below
                // mirror the element nesting.
                writer = new XmlTextWriter(file, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                {
                    writer.WriteStartElement("CalibrationFile");
                    {
                        writer.WriteStartElement("SelectedCalibration");
                        {
                            writer.WriteElementString("SelectedCalibrationName", selectedItem.CalibrationName);
                            writer.WriteElementString("SelectedCalibrationValueX", selectedItem.DisplayStringX);
                            writer.WriteElementString("SelectedCalibrationValueY", selectedItem.DisplayStringY);
                            writer.WriteElementString("SelectedCalibrationUnit", selectedItem.CalibrationUnit);
                        }
                        writer.WriteEndElement();

                        // The list is written after the selected block, the order the single-pass
                        // reader in Load depends on.
                        writer.WriteStartElement("CalibrationLists");
                        {
                            for (int i = 0; i < items.Length; i++)
                            {
                                writer.WriteStartElement("Calibration");
                                {
                                    writer.WriteElementString("CalibrationName", items[i].CalibrationName);
                                    writer.WriteElementString("CalibrationValueX", items[i].DisplayStringX);
                                    writer.WriteElementString("CalibrationValueY", items[i].DisplayStringY);
                                    writer.WriteElementString("CalibrationUnit", items[i].CalibrationUnit);
                                }
                                writer.WriteEndElement();
                            }
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndDocument();
                return true;
            }
            catch(Exception ex)
            {
                TraceLog.WriteExceptionInfo(ex);
                return false;
            }
            finally
            {
                // Closing flushes the writer and releases the file even after a failure.
                if (writer != null) writer.Close();
            }
        }

        /// <summary>
        /// 選択済みのキャリブレーション情報を取得します。
        /// </summary>
        /// <param name="reader">XMLファイルのリーダー</param>
        /// <returns>選択済みのキャリブレーション情報</returns>
        private static CalibrationItem LoadSelectedItem(XmlTextReader reader)
        {
            // Reads forward until the SelectedCalibration end tag, keeping the text of each of its
            // four child elements.
            try
            {
                String tmpCalName = String.Empty;
                String tmpCalValueX = String.Empty;
                String tmpCalValueY = String.Empty;
                String tmpCalUnit = String.Empty;

                while (reader.Read())
                {
                    if(reader.NodeType == XmlNodeType.Element)
                    {
                        if(!reader.LocalName.Equals("CalibrationFile"))
                        {
                            if(reader.LocalName.Equals("SelectedCalibrationName"))
                            {
                                tmpCalName = reader.ReadString();
                            }
                            else if(reader.LocalName.Equals("SelectedCalibrationValueX"))
                            {
                                tmpCalValueX  = reader.ReadString();
                            }
                            else if(reader.LocalName.Equals("SelectedCalibrationValueY"))
                            {
                                tmpCalValueY = reader.ReadString();
                            }
                            else if(reader.LocalName.Equals("SelectedCalibrationUnit"))
                            {
                                tmpCalUnit = reader.ReadString();
                            }
                        }
                    }
                    else if(reader.NodeType == XmlNodeType.EndElement)
                    {
                        // If this end tag never appears, the reader runs to the end of the
                        // document, the values stay empty and parsing below fails.
                        if(reader.LocalName.Equals("SelectedCalibration"))
                        {
                            break;
                        }
                    }
                }

                return new CalibrationItem(tmpCalName, Convert.ToDouble(tmpCalValueX), Convert.ToDouble(tmpCalValueY), tmpCalUnit);
            }
            catch(Exception ex)
            {
                TraceLog.WriteExceptionInfo(ex);
                return null;
            }
        }
    }
}
