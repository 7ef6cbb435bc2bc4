/*
 * Reads the startup arguments and an XML command file once, in the constructor. It keeps the
 * command mode, the camera file, the calibration values and the ordered image-file list for the
 * tiling code to read. The tiling code passes its native result images back through the
 * LastTiling* setters, together with the calibration, units and display range.
 * TransferLastTilingImage writes the result as a .tdv or .frn file next to the command file and
 * sends that path to WinROOF. TilingMode must be set before a result image is stored, because each
 * non-zero store copies it into LastTilingMode. ClearImages frees any result handles that are
 * still held.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using MiraTo;
using MiraTo.Imaging;
using MiraTo.Imaging.Persister;

namespace eTiling
{
    /// <summary>
    /// WinROOFƂ̘AvP[V̍쐬vÎ߂̃NX 
    /// </summary>
    public class WinROOFBridge
    {
        /// <summary>
        /// WinROOF̃R}hQ 
        /// </summary>
        public enum CommandModes
        {
            /// <summary>
            /// XebWB
            /// </summary>
            Stage = 1,
            /// <summary>
            /// JB
            /// </summary>
            Camera = 2,
            /// <summary>
            /// tt@CB
            /// </summary>
            File = 3
        }

        /// <summary>
        /// G^OѕBKV^Cbv
        /// </summary>
        public enum TilingModes
        {
            /// <summary>
            /// G^ONbVłȂ
            /// </summary>
            Undefine = 0,
            /// <summary>
            /// tG^OSpB
            /// </summary>
            Free = 1,
            /// <summary>
            /// OitԂLpj
            /// </summary>
            Grid = 2,
            /// <summary>
            /// StEbvUgSpB
            /// </summary>
            Step = 3,
        }

        /// <summary>
        /// 摜t@C̗vf̐ړ
        /// </summary>
        private const string ImageElement = "Image";

        /// <summary>
        /// R}hQimf܂́j
        /// </summary>
        private CommandModes cmdMode = CommandModes.Stage;

        /// <summary>
        /// Tiling2DŌɋNGʂ摜
        /// </summary>
        private nint lastTiling2DImage = IntPtr.Zero;

        /// <summary>
        /// Tiling2DDiv̍ŌɋNGʂ摜
        /// </summary>
        private nint lastTiling2DDivImage = IntPtr.Zero;

        /// <summary>
        /// Tiling3DŌɋNGʂ摜
        /// </summary>
        private nint lastTiling3DImage = IntPtr.Zero;

        /// <summary>
        /// V摜̓fBAf͔̉
        /// </summary>
        private bool isDemo = false;

        /// <summary>
        /// RĚ̃tH_p
        /// </summary>
        private string commandFileFolder;

        /// <summary>
        /// fBAf[^
        /// </summary>
        private List<string> imageFiles;

        /// <summary>
        /// \L͈
        /// </summary>
        private VsRange dispRange;

        /// <summary>
        /// LbVRTCY@;{Ŝ
        /// </summary>
        private double xyClb = 1.0;

        /// <summary>
        /// XeʂŎgp^Cg
        /// </summary>
        private string applicationTitle;

        #region UJ̏

        /// <summary>
        /// JoRĂ
        /// </summary>
        private bool hasCamera = false;

        /// <summary>
        /// JCUVLhlp[^̃C[W
        /// </summary>
        private string cameraFilePath = string.Empty;

        #endregion

        #region WCU

        /// <summary>
        /// CUoRĂ
        /// </summary>
        private bool hasCalibration = false;

        /// <summary>
        /// CU
        /// </summary>
        private string calibrationName = string.Empty;

        /// <summary>
        /// wWZ
        /// </summary>
        private double calibrationValueX = 0.0f;

        /// <summary>
        /// xWZ
        /// </summary>
        private double calibrationValueY = 0.0f;

        /// <summary>
        /// CU
        /// </summary>
        private string calibrationUnit = string.Empty;

        #endregion

        #region Cg

        /// <summary>
        /// 2DimrẴCgLxNgW̒P
        /// </summary>
        private string xyClbUnit = string.Empty;
        #endregion

        #region _C

        /// <summary>
        /// 3DimrẴ_CLxNgW̒P
        /// </summary>
        private string zClbUnit = string.Empty;

        /// <summary>
        /// _CI@tO
        /// </summary>
        private int exitCode = 0;
        #endregion

        /// <summary>
        /// Holds -1 unless the language argument is present and parses; the value is passed on
        /// unchanged in CommandArgsTo3DMeasurement.
        /// </summary>
        private int languageType = -1;

        /// <summary>
        /// XecԂ̃NXB
        /// </summary>
        public WinROOFBridge()
        {
            // R}hCGgĂ݂
            int cmdOpt = 0;
            // Element 0 is the program path, so the real arguments start at index 1. Example:
            // "app.exe -WinROOF -Demo cmd.xml Title 1 150" gives cmdOpt 1, the command file at
            // index 3, the title at 4, the language at 5 and the scale at 6.
            string[] cmdLine = Environment.GetCommandLineArgs();
            // At least the program path, -WinROOF and a command file are required, so fewer than 3
            // elements is rejected.
            if (cmdLine == null || cmdLine.Length < 3)
            {
                throw new Exception();
            }
            // The comparison is exact and case-sensitive.
            if (!cmdLine[1].Equals("-WinROOF"))
            {
                throw new Exception();
            }
            if (cmdLine[2].Equals("-Demo"))
            {
                // -Demo shifts every later argument one place to the right, so the command file
                // then needs a fourth element.
                if (cmdLine.Length < 4)
                {
                    // C댈 (t@CpX肩ᔼ) 
                    throw new Exception();
                }
                ++cmdOpt;
                isDemo = true;
            }

            // XenߎŎŁAtH_pɂ͉摜Cv
            // ̃t@C̓pXt@Crt@CƂtH_͓Cɑ
            string filePath = cmdLine[2 + cmdOpt];
            // Load throws on a missing file or malformed XML, and the exception leaves the
            // constructor.
            XmlDocument doc = new XmlDocument();
            doc.Load(filePath);
            if (doc.DocumentElement.Name != "WinROOFCommand")
            {
                throw new Exception();
            }

            XmlAttribute cmdModeElem = doc.DocumentElement.GetAttributeNode("command");
            if (cmdModeElem == null)
            {
                throw new Exception();
            }
            // Int32.Parse throws FormatException for non-numeric text; a number outside 1 to 3 is
            // rejected just below.
            int cmdModeValue = Int32.Parse(cmdModeElem.Value);
            if (cmdModeValue < 1 || cmdModeValue > 3)
            {
                throw new Exception();
            }
            cmdMode = (CommandModes)cmdModeValue;

            // The result files are written into this same folder by TransferLastTilingImage.
            commandFileFolder = new FileInfo(filePath).DirectoryName;

            // ʃ^Cg̎擾(WinROOFEBhE̖Oɂg)
            if (cmdLine.Length >= 4 + cmdOpt)
            {
                // Without a title argument, applicationTitle stays null.
                applicationTitle = cmdLine[3 + cmdOpt];
            }

            // ĕێf[^Ƃ̊W
            if (cmdLine.Length >= 5 + cmdOpt)
            {
                try
                {
                    // A non-numeric language argument is ignored, and languageType keeps -1.
                    languageType = Int32.Parse(cmdLine[4 + cmdOpt]);
                }
                catch
                {
                    // do nothing 
                }
            }

            //  _C̃`yC[W
            if (cmdLine.Length >= 6 + cmdOpt)
            {
                // The scale is a get-only property that can be assigned only in the constructor.
                // If the argument is present but not an integer, the scale stays null and is then
                // left out of CommandArgsTo3DMeasurement. If the argument is absent, the scale
                // defaults to 100.
                if (int.TryParse(cmdLine[5 + cmdOpt], out int sc))
                {
                    ApplicationScale = sc;
                }
            }
            else
            {
                ApplicationScale = 100;
            }

            // RĂR}hɉ
            if (cmdMode == CommandModes.Stage)
            {
                // Stage mode loads only the camera, so hasCalibration stays false.
                XmlElement elmRoot = doc.DocumentElement;

                // ĂȂƂɏJǂo
                LoadCamera(elmRoot);
            }
            else if (cmdMode == CommandModes.Camera)
            {

                XmlElement elmRoot = doc.DocumentElement;

                // ĂȂƂɏJǂo
                LoadCamera(elmRoot);

                // WCU
                LoadCalibration(elmRoot);
            }
            else if (cmdMode == CommandModes.File)
            {
                // GetElementsByTagName searches every depth, so exactly one ImageFiles element
                // must exist anywhere in the document.
                XmlNodeList imgFilesElems = doc.DocumentElement.GetElementsByTagName("ImageFiles");
                if (imgFilesElems.Count != 1)
                {
                    throw new Exception();
                }
                Dictionary<int, string> dicImgFiles = new Dictionary<int, string>();
                foreach (XmlNode node in (imgFilesElems[0] as XmlElement).ChildNodes)
                {
                    if (!(node is XmlElement)) continue;
                    XmlElement elm = (XmlElement)node;
                    string key = elm.Name;
                    // Only child elements named Image followed by an index are used. A bare
                    // "Image", or a suffix that is not an integer such as "ImageA", throws below.
                    if (!key.StartsWith(ImageElement)) continue;

                    int idx = -1;
                    if (!Int32.TryParse(key.Substring(ImageElement.Length), out idx))
                    {
                        throw new Exception(); // i1͎gp͂Ȃj
                    }
                    // Each index may appear only once.
                    if (dicImgFiles.ContainsKey(idx))
                    {
                        throw new Exception();
                    }
                    dicImgFiles.Add(idx, elm.InnerText);
                }
                List<string> lstImgFiles = new List<string>();
                // The indices must run contiguously from 0 to count-1. For example, Image0 and
                // Image2 give a count of 2, index 1 is missing, and the constructor throws.
                for (int i = 0; i < dicImgFiles.Count; ++i)
                {
                    if (!dicImgFiles.ContainsKey(i))
                    {
                        throw new Exception(); // i1͎gp͂Ȃj
                    }
                    lstImgFiles.Add(dicImgFiles[i]);
                }
                // The list is ordered by index; in Stage and Camera mode imageFiles stays null.
                imageFiles = lstImgFiles;

                // The calibration the tiled result is to carry, as in a camera command.
                LoadCalibration(doc.DocumentElement);
            }
        }

        /// <summary>
        /// StR}hbǂB
        /// </summary>
        private XmlElement GetElementByTagName(XmlElement elm, string tagName)
        {
            // Returns the first matching element at any depth in document order, or null when
            // there is none.
            XmlNodeList nodes = elm.GetElementsByTagName(tagName);
            if (nodes.Count < 1) return null;
            return nodes[0] as XmlElement;
        }

        /// <summary>
        /// EBhEXebWɎgp邲ƂǂݍޏJf[^̃Ndš
        /// </summary>
        /// <param name="elmRoot">oCĠ[G</param>
        private void LoadCamera(XmlElement elmRoot)
        {
            // Reset first, so an absent element or a file that does not exist leaves hasCamera
            // false.
            hasCamera = false;
            XmlElement elmCamera = GetElementByTagName(elmRoot, "Camera");
            if (elmCamera != null)
            {
                XmlElement elmFilePath = GetElementByTagName(elmCamera, "FilePath");
                if (elmFilePath != null)
                {
                    string filePath = elmFilePath.InnerText;
                    // The path is accepted only if the file exists at construction time; a
                    // relative path is resolved against the current directory.
                    if (File.Exists(filePath))
                    {
                        cameraFilePath = filePath;
                        hasCamera = true;
                    }
                }
            }
        }
        /// <summary>
        /// EBhEXebWɎgp邲Ƃǂݍޏݒf[^̃Ndš
        /// </summary>
        /// <param name="elmRoot">oCĠ[G</param>
        private void LoadCalibration(XmlElement elmRoot)
        {
            // Every field is assigned only once all five parts are valid. Otherwise every field
            // keeps its default and hasCalibration stays false.
            hasCalibration = false;

            XmlElement elmCalibration = GetElementByTagName(elmRoot, "Calibration");
            if (elmCalibration != null)
            {
                XmlElement elmName = GetElementByTagName(elmCalibration, "Name");
                if (elmName != null && elmName.InnerText != "")
                {
                    XmlElement elmValueX = GetElementByTagName(elmCalibration, "ValueX");
                    if (elmValueX != null)
                    {
                        double valueX;
                        // The invariant culture makes '.' the decimal separator whatever the
                        // system locale is; NumberStyles.Any also accepts signs, exponents and
                        // group separators.
                        if (Double.TryParse(elmValueX.InnerText, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out valueX))
                        {
                            XmlElement elmValueY = GetElementByTagName(elmCalibration, "ValueY");
                            if (elmValueY != null)
                            {
                                double valueY;
                                if (Double.TryParse(elmValueY.InnerText, System.Globalization.NumberStyles.Any,
                                    System.Globalization.NumberFormatInfo.InvariantInfo, out valueY))
                                {
                                    XmlElement elmUnit = GetElementByTagName(elmCalibration, "Unit");
                                    if (elmUnit != null && elmUnit.InnerText != "")
                                    {
                                        this.calibrationName = elmName.InnerText;

                                        this.calibrationValueX = valueX;
                                        // Y is set from the parsed ValueY.
                                        this.calibrationValueY = valueY;
                                        this.calibrationUnit = elmUnit.InnerText;

                                        hasCalibration = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// WinROOF̃fBArpX[h̃RĚɎg摜tH_w
        /// </summary>
        public bool IsDemo
        {
            get { return isDemo; }
        }

        /// <summary>
        /// WinROOFR}hQ(x)
        /// </summary>
        public CommandModes CommandMode
        {
            get { return cmdMode; }
        }

        /// <summary>
        /// WinROOFg摜tH_̎pXꗗ
        /// </summary>
        public List<string> ImageFiles
        {
            get { return imageFiles; }
        }

        /// <summary>
        /// ŌɋNGʂ2D摜(Tiling2Ď)Zbg
        /// </summary>
        public nint LastTiling2DImage
        {
            set
            {
                lastTiling2DImage = value;
                // A non-zero image records the current TilingMode as LastTilingMode, while
                // clearing the handle to zero leaves LastTilingMode unchanged.
                if (value != IntPtr.Zero)
                {
                    LastTilingMode = TilingMode;
                }
            }
        }

        /// <summary>
        /// ŌɋNGʂ2D摜(Tiling2DDiv̌)Zbg
        /// </summary>
        public nint LastTiling2DDivImage
        {
            set
            {
                lastTiling2DDivImage = value;
                if (value != IntPtr.Zero)
                {
                    LastTilingMode = TilingMode;
                }
            }
        }

        /// <summary>
        /// dispRangeZbg(Tiling2Ď)
        /// </summary>
        public VsRange DispRange
        {
            set
            {
                // The display range is used only when the result is saved as an .frn file.
                dispRange = value;
            }
        }

        /// <summary>
        /// ŌɋNGʂ3D摜(Tiling3Ď)Zbg
        /// </summary>
        public nint LastTiling3DImage
        {
            set
            {
                lastTiling3DImage = value;
                if (value != IntPtr.Zero)
                {
                    LastTilingMode = TilingMode;
                }
            }
        }

        /// <summary>
        /// xyClbZbg(Tiling2D)
        /// </summary>
        public double XYCalibration
        {
            set
            {
                // The default of 1.0 stays in effect unless the tiling code sets a value; it goes
                // into both the .tdv and the .frn output.
                xyClb = value;
            }
        }

        /// <summary>
        /// TilingɎgp2D imr̃LxNgW̒PZbg
        /// </summary>
        public string XYCalibrationUnit
        {
            set
            {
                xyClbUnit = value;
            }
        }

        /// <summary>
        /// TilingɎgp3D imr̃_Cf[^̃LxNgW̒PZbg
        /// </summary>
        public string ZCalibrationUnit
        {
            set
            {
                zClbUnit = value;
            }
        }

        /// <summary>
        /// WŽgp^Cg
        /// </summary>
        public string ApplicationTitle
        {
            get { return applicationTitle; }
        }

        /// <summary>
        /// XebWɎgp邲ƂǂݍޏJ@Kugvl@RĂ
        /// </summary>
        public bool HasCamera
        {
            get { return hasCamera; }
        }

        /// <summary>
        /// JCUVLhlp[^̃t@CpX
        /// </summary>
        public string CameraFilePath
        {
            get { return cameraFilePath; }
        }

        /// <summary>
        /// CUKv
        /// </summary>
        public bool HasCalibration
        {
            get { return hasCalibration; }
        }

        /// <summary>
        /// XebWɎgp邲ƂǂݍޏJ̃LuWNV
        /// </summary>
        public string CalibrationName
        {
            get { return calibrationName; }
        }

        /// <summary>
        /// wWZ   
        /// </summary>
        public double CalibrationValueX
        {
            get { return calibrationValueX; }
        }

        /// <summary>
        /// xWZ
        /// </summary>
        public double CalibrationValueY
        {
            get { return calibrationValueY; }
        }

        /// <summary>
        /// CUP
        /// </summary>
        public string CalibrationUnit
        {
            get { return calibrationUnit; }
        }

        /// <summary>
        /// WinROOFLangTypew
        /// </summary>
        public int LunguageType
        {
            get { return languageType; }
        }

        /// <summary>
        /// rĆWinROOFLNXLK `Kv
        /// </summary>
        public int? ApplicationScale { get; }



        /// <summary>
        /// WinROOFɂ}imj|Ђ̃hLgɓǂݍ݂͂܂Ԃĕ
        /// EBhEɂĉĂ
        /// </summary>
        public string CommandArgsTo3DMeasurement
        {
            get
            {
                System.Text.StringBuilder args = new System.Text.StringBuilder();

                // Example result: -WinROOF -Demo disp "Title"  1 150. There are two spaces before
                // the language, and the quotes are empty when no title was given.
                args.Append("-WinROOF");
                if (IsDemo) args.Append(" -Demo");
                args.Append(" disp");
                args.Append(" ");
                args.Append("\"");
                args.Append(this.ApplicationTitle);
                args.Append("\"");
                args.Append(" ");
                args.Append(" ");
                args.Append(this.languageType.ToString());

                if (this.ApplicationScale!=null)
                {
                    args.Append(" ");
                    args.Append(this.ApplicationScale.Value.ToString());
                }

                return args.ToString();
            }
        }

        /// <summary>
        /// WINROOFI
        /// </summary>
        public int ExitCode
        {
            get { return exitCode; }
        }

        /// <summary>
        /// CȂ_C_C摜W܂< 
        /// </summary>
        public void ClearImages()
        {
            // 2D摜Χ
            if (lastTiling2DImage != IntPtr.Zero)
            {
                // The 2D block image is freed with the block-specific call, and every other handle
                // with the plain call. Each field is zeroed so a second call frees nothing.
                JaldanixCommon.JaldanixFreeImageData(lastTiling2DImage);
                lastTiling2DImage = IntPtr.Zero;
            }

            // 2D摜͂̕Χ
            if (lastTiling2DDivImage != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeBlockImageData(lastTiling2DDivImage);
                lastTiling2DDivImage = IntPtr.Zero;
            }

            // 3D摜Χ
            if (lastTiling3DImage != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeImageData(lastTiling3DImage);
                lastTiling3DImage = IntPtr.Zero;
            }
        }

        /// <summary>
        /// NGʂ̃tG^OIWinROOFɌʂ𑗐M
        /// </summary>
        public bool TransferLastTilingImage()
        {
            string tempTileName = null;

            // A 3D result takes priority over every 2D result, and the 2D image, which may be
            // zero, is passed along with it.
            if (lastTiling3DImage != IntPtr.Zero)
            {
                // The result file has a fixed name and overwrites any earlier result in the
                // command-file folder.
                tempTileName = System.IO.Path.Combine(commandFileFolder, "result.tdv");
                eTiling.Core.FileExport.TdvFileExport tdvExport = new eTiling.Core.FileExport.TdvFileExport(lastTiling3DImage, lastTiling2DImage, xyClb, xyClbUnit, zClbUnit);
                tdvExport.Do(tempTileName, System.Drawing.Rectangle.Empty);
            }
            else
            {
                nint xyClbImage = IntPtr.Zero;
                if (lastTiling2DDivImage != IntPtr.Zero)
                {
                    // A block (Div) result is converted to plain image data and takes priority
                    // over the plain 2D image.
                    xyClbImage = JaldanixCommon.JaldanixBlockImageDataToImageData(lastTiling2DDivImage);
                }
                else if (lastTiling2DImage != IntPtr.Zero)
                {
                    xyClbImage = lastTiling2DImage;
                }

                if (xyClbImage != IntPtr.Zero)
                {
                    // 摜쐬
                    using (JaldanixImageData imageData = new JaldanixImageData(xyClbImage))
                    {

                        // w̼t@C
                        tempTileName = System.IO.Path.Combine(commandFileFolder, "result.frn");

                        // t@C؂𖾎
                        if (lastTiling2DImage != IntPtr.Zero)
                        {
                            // Clearing the field means a later ClearImages call no longer frees
                            // this handle; the using block's imageData wraps the image from here
                            // on.
                            lastTiling2DImage = IntPtr.Zero;
                        }

                        // t@C񏊓\
                        FrnOldFileDependentData formatDependentData = new FrnOldFileDependentData();
                        formatDependentData.CalibrationValue = xyClb;
                        formatDependentData.CalibrationUnitString = xyClbUnit;
                        formatDependentData.DispRange = dispRange;

                        // t@Cۑ
                        FrnFilePersister frnPersister = new FrnFilePersister();
                        frnPersister.Save(tempTileName, imageData, (IFormatDependentData)formatDependentData);
                    }
                }
            }

            // A null name means no result image was stored. The method then returns false, and
            // exitCode and LastTilingImageTransferred stay unchanged.
            if (tempTileName != null)
            {
                WinRoof winRoof = new WinRoof();
                // SendImage swallows its own exceptions, so exitCode becomes 1 and the transfer is
                // flagged as done once the file is written, whatever the send did.
                winRoof.SendImage(tempTileName);
                exitCode = 1;
                LastTilingImageTransferred = true;

                return true;
            }
            return false;
        }

        /// <summary>
        /// ŌɋNGʂGO[h^Cv
        /// </summary>
        public TilingModes TilingMode { get; set; }

        /// <summary>
        /// ŌɋNGʂGO[h^Cv
        /// </summary>
        public TilingModes LastTilingMode { get; private set; }

        /// <summary>
        /// ŌɋNGʂ܂WinROOF܂͂̑摜ɑM̂ǂ肩B
        /// ȂZXgĂȂꍇG[摜OɑɂB
        /// </summary>
        public bool LastTilingImageTransferred { get; private set; }
    }
}
