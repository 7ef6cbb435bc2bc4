/*
 * Reads a project XML file in one forward pass with two phases. The first phase gathers
 * project-level elements such as name, calibration, layout, size limits and scale appearance into
 * locals until </ProjectInformation>, then copies them into the fields. The second phase walks
 * <Image> blocks, resolves each FilePath, and for each file that exists adds an entry to the
 * optional ProjectImageDataList and raises FindImageFile, whose handler can cancel further
 * reading. Static helpers load the whole document separately to get the first image path or the
 * image count.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.IO;

namespace eTiling.ProjectFile
{
    class ProjectFileReader
    {
        /// <summary>
        /// Set by Open at the end of the first phase; null before Open runs.
        /// </summary>
        private ProjectInformation projectInformation;
        private MiraTo.Imaging.ScaleAppearance scaleAppearance;
        private bool isFoundScaleAppearance;
        private bool isVisibleSclae;
        private string format3D;
        private int numOfLoadingImage;
        /// <summary>
        /// True when a FindImageFile handler cancelled; Open resets it to false before reading
        /// images.
        /// </summary>
        private bool canceled;

        public ProjectInformation ProjectInformation
        {
            get { return this.projectInformation; }
        }

        public MiraTo.Imaging.ScaleAppearance ScaleAppearance
        {
            get { return this.scaleAppearance; }
        }

        public bool IsFoundScaleAppearance
        {
            get { return this.isFoundScaleAppearance; }
        }

        /// <summary>
        /// Meaningful only when IsFoundScaleAppearance is true; otherwise it stays false.
        /// </summary>
        public bool IsVisibleScale
        {
            get { return this.isVisibleSclae; }
        }

        /// <summary>
        /// Empty string when the file has no FileFormat3D element.
        /// </summary>
        public string Format3D
        {
            get { return this.format3D; }
        }

        public int NumOfLoadingImage
        {
            get { return this.numOfLoadingImage; }
        }

        public bool Canceled
        {
            get { return this.canceled; }
        }

        /// <summary>
        /// Reads without flipping Y offsets and without collecting image data.
        /// </summary>
        public void Open(string strProjectFilePath, object userArgs)
        {
            this.Open(strProjectFilePath, userArgs, false, null);
        }

        public void Open(string strProjectFilePath, object userArgs, bool invertY, ProjectImageDataList imageDataList)
        {
            // Results are built in locals and copied into the fields only after the first phase
            // ends, so an exception there, for example from Convert.ToInt32 on non-numeric
            // ImageNum, Row or Col text, leaves the fields of an earlier Open unchanged and ends
            // this call.
            ProjectInformation projectInformation = new ProjectInformation();

            // プロジェクトファイルパス情報を格納
            projectInformation.ProjectPath = strProjectFilePath;

            // 画像パスの解決のためのパス文字列を作成
            int nFilePathLength = projectInformation.ProjectPath.Length;
            // LastIndexOfAny returns -1 when the path has no separator, so Substring(0, 0) gives an
            // empty base folder and bare image names then resolve against the current directory.
            int nLastYenPosInFilePath = projectInformation.ProjectPath.LastIndexOfAny(new[] { '\\', '/' });
            // For C:\data\p.xml the base folder is C:\data\ with its trailing separator, so a file
            // name can be appended to it directly.
            string strFilePathSource = projectInformation.ProjectPath.Substring(0, nLastYenPosInFilePath + 1);

            // Scale values start from a fresh ScaleAppearance(0) and are overwritten only by the
            // elements present in the file.
            MiraTo.Imaging.ScaleAppearance scaleAppearance = new MiraTo.Imaging.ScaleAppearance(0);
            bool isFoundScaleAppearance = false;
            bool isVisibleSclae = false;
            string format3D = string.Empty;
            int numOfLoadingImage = 0;
            
            // プロジェクトファイルを順次解析
            using (XmlTextReader reader = new XmlTextReader(strProjectFilePath))
            {
                // With no resolver, external resources referenced by the document, such as a DTD,
                // are not fetched.
                reader.XmlResolver = null;

                // プロジェクトごとの情報
                while (reader.Read())
                {
                    // Elements are matched by local name only, wherever they sit before
                    // </ProjectInformation>; their nesting is not checked.
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.LocalName.Equals("ProjectName"))
                        {
                            // プロジェクト名を取得
                            projectInformation.ProjectName = reader.ReadString();
                        }
                        else if (reader.LocalName.Equals("FormatVersion"))
                        {
                            // フォーマットのバージョン
                            projectInformation.Version = reader.ReadString();
                        }
                        else if (reader.LocalName.Equals("ProjectType"))
                        {
                            // プロジェクトのタイプ
                            try
                            {
                                // Parsing is case-sensitive; an unknown or empty name is swallowed
                                // and ProjectType keeps the value it already had.
                                ProjectTypes projectType = (ProjectTypes)Enum.Parse(typeof(ProjectTypes), reader.ReadString(), false);
                                projectInformation.ProjectType = projectType;
                            }
                            catch
                            {
                            }
                        }
                        else if (reader.LocalName.Equals("ImageNum"))
                        {
                            // モザイクの枚数
                            projectInformation.ImageNum = Convert.ToInt32(reader.ReadString());
                        }
                        else if (reader.LocalName.Equals("CalibrationX"))
                        {
                            // キャリブレーション
                            projectInformation.CalibrationX = Convert.ToDouble(reader.ReadString());
                        }
                        else if (reader.LocalName.Equals("CalibrationY"))
                        {
                            // キャリブレーション
                            projectInformation.CalibrationY = Convert.ToDouble(reader.ReadString());
                        }
                        else if (reader.LocalName.Equals("ArrangementType"))
                        {
                            //貼り付け形式
                            projectInformation.ArrangementType = reader.ReadString();
                        }
                        else if (reader.LocalName.Equals("Row"))
                        {
                            //貼り付け形式
                            projectInformation.Row = Convert.ToInt32(reader.ReadString());
                        }
                        else if (reader.LocalName.Equals("Col"))
                        {
                            //貼り付け形式
                            projectInformation.Col = Convert.ToInt32(reader.ReadString());
                        }
                        else if (reader.LocalName.Equals("IndexList"))
                        {
                            // Each comma-separated piece is added as text without trimming: "0, 1"
                            // adds "0" and " 1", and an empty element adds one empty string.
                            string[] strIndexes = reader.ReadString().Split(',');
                            for (int i = 0; i < strIndexes.Length; i++)
                            {
                                projectInformation.IndexList.Add(strIndexes[i]);
                            }
                        }
                        else if (reader.LocalName.Equals("FileFormat3D"))
                        {
                            //3Dフォーマット
                            format3D = reader.ReadString();
                        }
                        else if (reader.LocalName.Equals("ScaleAppearance"))
                        {
                            isFoundScaleAppearance = true;
                            // Only the value "0" hides the scale, and any other value shows it; a
                            // missing Visible attribute gives null from GetAttribute and the
                            // Equals call then throws.
                            isVisibleSclae = !reader.GetAttribute("Visible").Equals("0");
                        }
                        else if (reader.LocalName.Equals("ScaleLength"))
                        {
                            // double.Parse and the int.Parse calls below use the current culture,
                            // and bad text throws out of Open.
                            scaleAppearance.ScaleLength = double.Parse(reader.ReadString());
                        }
                        else if (reader.LocalName.Equals("ScaleColor"))
                        {
                            // The color comes from the R, G and B attributes and is fully opaque;
                            // a value outside 0 to 255 makes Color.FromArgb throw.
                            scaleAppearance.ScaleColor = this.ReadColor(reader, Color.Orange);
                        }
                        else if (reader.LocalName.Equals("ScaleFontColor"))
                        {
                            scaleAppearance.ScaleFontColor = this.ReadColor(reader, Color.GreenYellow);
                        }
                        else if (reader.LocalName.Equals("ScalePositionIndexX"))
                        {
                            scaleAppearance.ScalePositionIndexX = int.Parse(reader.ReadString());
                        }
                        else if (reader.LocalName.Equals("ScalePositionIndexY"))
                        {
                            scaleAppearance.ScalePositionIndexY = int.Parse(reader.ReadString());
                        }
                        else if (reader.LocalName.Equals("ScaleUnit"))
                        {
                            scaleAppearance.ScaleUnit = reader.ReadString();
                        }
                        else if (reader.LocalName.Equals("ScaleFont"))
                        {
                            // The font is built from the Name and Size attributes, with Size in
                            // points.
                            scaleAppearance.ScaleFont = this.ReadFont(reader);
                        }
                        else if (reader.LocalName.Equals("ScaleWidth"))
                        {
                            scaleAppearance.ScaleWidth = int.Parse(reader.ReadString());
                        }
                        else if (reader.LocalName.Equals("ScaleTypeIndex"))
                        {
                            scaleAppearance.ScaleTypeIndex = int.Parse(reader.ReadString());
                        }
                        else if (reader.LocalName.Equals("ScaleOffset"))
                        {
                            scaleAppearance.ScaleOffset = this.ReadPoint(reader);
                        }
                        else if (reader.LocalName.Equals("ScaleTextOffset"))
                        {
                            scaleAppearance.ScaleTextOffset = this.ReadPoint(reader);
                        }
                        else if (reader.LocalName.Equals("ScaleSubLine"))
                        {
                            scaleAppearance.ScaleSubLine = int.Parse(reader.ReadString());
                        }
                        else if (reader.LocalName.Equals("MaxImageSize"))
                        {
                            try
                            {
                                // A missing or non-numeric W or H is swallowed and MaxImageSize
                                // keeps its previous value; MinImageSize and BaseImageOffset below
                                // behave the same way.
                                int w = int.Parse(reader.GetAttribute("W"));
                                int h = int.Parse(reader.GetAttribute("H"));
                                projectInformation.MaxImageSize = new Size(w, h);
                            }
                            catch
                            {
                            }
                        }
                        else if (reader.LocalName.Equals("MinImageSize"))
                        {
                            try
                            {
                                int w = int.Parse(reader.GetAttribute("W"));
                                int h = int.Parse(reader.GetAttribute("H"));
                                projectInformation.MinImageSize = new Size(w, h);
                            }
                            catch
                            {
                            }
                        }
                        else if (reader.LocalName.Equals("BaseImageOffset"))
                        {
                            //他の位置情報を取得できた場合はこれは使用しないが、
                            //記録はしておく（他の位置情報が取得できなかった場合に補助的に使う）
                            try
                            {
                                int x = int.Parse(reader.GetAttribute("X"));
                                int y = int.Parse(reader.GetAttribute("Y"));
                                projectInformation.BaseImageOffset = new Point(x, y);
                            }
                            catch
                            {
                            }
                        }
                        else if (reader.LocalName.Equals("Clipping"))
                        {
                            try
                            {
                                // All four attributes must parse, or Clipping is left unchanged.
                                int clipX = int.Parse(reader.GetAttribute("X"));
                                int clipY = int.Parse(reader.GetAttribute("Y"));
                                int clipW = int.Parse(reader.GetAttribute("W"));
                                int clipH = int.Parse(reader.GetAttribute("H"));
                                projectInformation.Clipping = new Rectangle(clipX, clipY, clipW, clipH);
                            }
                            catch
                            {
                            }
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        // The first phase stops at </ProjectInformation>; without that end tag it
                        // consumes the whole file, and the image loop below then reads nothing.
                        if (reader.LocalName.Equals("ProjectInformation"))
                        {
                            break;
                        }
                    }
                }

                // 高さ情報出力用リストのサイズを設定
                if (imageDataList != null)
                {
                    // The list is sized from the declared ImageNum before any image is read, not
                    // from the number of files actually found.
                    imageDataList.SetCapacity(projectInformation.ImageNum);
                }

                this.projectInformation = projectInformation;
                this.scaleAppearance = scaleAppearance;
                this.isFoundScaleAppearance = isFoundScaleAppearance;
                this.isVisibleSclae = isVisibleSclae;
                this.format3D = format3D;
                // Fields are set before any image event, so handlers of BeginToReadImageFile and
                // FindImageFile can already read ProjectInformation and the scale settings.
                this.canceled = false;

                // 画像情報を初期化
                // 各パラメータが、プロジェクトファイルに存在しない可能性があるので
                //  初期化しておく
                string filePath = string.Empty;
                // filePath and the offsets are not reset at each <Image>, so an image block
                // without <OffsetX> takes the previous image's value.
                int imageOffsetX = 0;
                int imageOffsetY = 0;
                Size imageSize = Size.Empty;

                // 画像ファイルの読み込み開始を通知する
                if (BeginToReadImageFile != null)
                {
                    // These event args carry only userArgs; the file name is null and the offsets,
                    // index and size are empty.
                    this.BeginToReadImageFile(this, new ProjectFileReadEventArgs(userArgs));
                }

                // 各ファイルの情報を取得
                while (reader.Read())
                {
                    // Project file内の<Image>以下の各情報を読み取る
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // ***
                        // *** <Image> ～ </Image>
                        // ***

                        if (reader.LocalName.Equals("Image"))
                        {
                            // 現在の要素は<Image>
                            // 画像情報を初期化

                            //再利用しているのでサイズゼロをセットする
                            imageSize = Size.Empty;
                        }
                        else if (reader.LocalName.Equals("FilePath"))
                        {
                            // ***
                            // *** <FilePath>
                            // ***

                            // 現在の要素は<FilePath>
                            // プロジェクトファイルと同一フォルダ内の相対パスであると仮定して、
                            //  ファイルの存在を確認する。
                            filePath = reader.ReadString();
                        }
                        else if (reader.LocalName.Equals("OffsetX"))
                        {
                            // ***
                            // *** <OffsetX>
                            // ***

                            // 現在の要素は<OffsetX>
                            // 画像の貼り込み位置を取得しておく
                            imageOffsetX = Convert.ToInt32(reader.ReadString());
                        }
                        else if (reader.LocalName.Equals("OffsetY"))
                        {
                            // ***
                            // *** <OffsetY>
                            // ***

                            // 現在の要素は<OffsetY>
                            // 画像の貼り込み位置を取得しておく
                            imageOffsetY = Convert.ToInt32(reader.ReadString());

                            //invertYがONなら符号を反転
                            if (invertY) imageOffsetY *= -1;
                        }
                        else if (reader.LocalName.Equals("Size"))
                        {
                            // ***
                            // *** <Size W H>
                            // ***

                            // 現在の要素は<Size W H>
                            // 画像のサイズを取得しておく
                            imageSize.Width = Convert.ToInt32(reader.GetAttribute("W"));
                            // Convert.ToInt32 turns a missing attribute (null) into 0, so a <Size>
                            // without H gives a height of 0.
                            imageSize.Height = Convert.ToInt32(reader.GetAttribute("H"));
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        // ***
                        // *** </Image>
                        // ***

                        // 現在の要素が</Image>の時はファイルの存在確認を行う。

                        if (reader.LocalName.Equals("Image"))
                        {
                            // With base folder C:\data\, "tile01.jpg" is checked as
                            // C:\data\tile01.jpg, while "sub\tile01.jpg" is checked as written,
                            // relative to the current directory.
                            string filePathRelative = string.Empty;

                            // A name with no path separator is taken as relative to the project folder.
                            // Any path containing a separator is used as written.
                            if (filePath.IndexOfAny(new[] { '\\', '/' }) == -1)
                            {
                                // プロジェクトファイルと同一フォルダの相対パスと仮定
                                filePathRelative = strFilePathSource + filePath;
                            }
                            else
                            {
                                // ファイル名から検索できない相対パスとして取得
                                filePathRelative = filePath;
                            }

                            // 上記意図で存在確認
                            if (File.Exists(filePathRelative))
                            {
                                // 画像データをリストに入れる
                                if (imageDataList != null)
                                {
                                    // Only files that exist get an entry, in document order, and
                                    // the entry is added before FindImageFile is raised, so an
                                    // image whose handler cancels is still in the list.
                                    ProjectImageData data = new ProjectImageData();
                                    data.File = filePathRelative;
                                    data.OffsetX = imageOffsetX;
                                    // OffsetY has already been sign-flipped when invertY is set: a
                                    // stored 120 arrives here as -120.
                                    data.OffsetY = imageOffsetY;
                                    data.Width = imageSize.Width;
                                    data.Height = imageSize.Height;
                                    imageDataList.AddImageData(data);
                                }

                                // 存在確認が出来たので、イベントを発生させる。
                                if (FindImageFile != null)
                                {
                                    // LoadingImageIndex is the count before this image: the first
                                    // existing file gets 0 and the second 1, and files that do not
                                    // exist leave no gap.
                                    ProjectFileReadEventArgs e = new ProjectFileReadEventArgs(userArgs,
                                        filePathRelative, imageOffsetX, imageOffsetY, numOfLoadingImage, imageSize);

                                    numOfLoadingImage++;
                                    this.FindImageFile(this, e);
                                    
                                    // Cancelling stops reading further images, and
                                    // NumOfLoadingImage still includes the cancelled image.
                                    if (e.Cancel)
                                    {
                                        this.canceled = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    // イベントを登録されて無いときはスルー
                                    numOfLoadingImage++;
                                }
                            }
                        }
                    }
                }
                reader.Close();
            }

            // Assigned after the using block, so if reading throws midway, the count from an
            // earlier Open remains.
            this.numOfLoadingImage = numOfLoadingImage;
        }

        /// <summary>
        /// Takes the first FilePath inside the first Image element in document order; a path with
        /// no folder part is combined with the project file's folder, so a.jpg next to C:\p\x.xml
        /// becomes C:\p\a.jpg. Any failure, such as a missing file or malformed XML, yields an
        /// empty string.
        /// </summary>
        public static string GetFirstFilePath(string projectFilePath)
        {
            try
            {
                XmlDocument doc = new System.Xml.XmlDocument();
                doc.Load(projectFilePath);

                XmlNodeList nodeList = doc.GetElementsByTagName("Image");
                if (nodeList.Count <= 0)
                {
                    //Imageが見つからない
                    return string.Empty;
                }

                nodeList = ((XmlElement)nodeList[0]).GetElementsByTagName("FilePath");
                if (nodeList.Count <= 0)
                {
                    //Imageが見つからない
                    return string.Empty;
                }

                string firstImagePath = ((XmlElement)nodeList[0]).InnerText;

                if (string.IsNullOrEmpty(Path.GetDirectoryName(firstImagePath)))
                {
                    return Path.Combine(Path.GetDirectoryName(projectFilePath), firstImagePath);
                }

                return firstImagePath;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Counts every element named Image anywhere in the document, whether or not its file
        /// exists, so the result can differ from NumOfLoadingImage; any load failure gives 0.
        /// </summary>
        public static int GetImageCount(string projectFilePath)
        {
            int count = 0;
            try
            {
                XmlDocument doc = new System.Xml.XmlDocument();
                doc.Load(projectFilePath);

                XmlNodeList nodeList = doc.GetElementsByTagName("Image");
                count = nodeList.Count;
            }
            catch
            {
            }

            return count;
        }

        /// <summary>
        /// R, G and B go through int.Parse, so a missing or non-numeric attribute throws out of
        /// Open.
        /// </summary>
        private Color ReadColor(XmlTextReader reader, Color init)
        {
            int r = int.Parse(reader.GetAttribute("R"));
            int g = int.Parse(reader.GetAttribute("G"));
            int b = int.Parse(reader.GetAttribute("B"));

            return Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// Size is parsed with the current culture and used as the em size in points.
        /// </summary>
        private Font ReadFont(XmlTextReader reader)
        {
            string name = reader.GetAttribute("Name");
            string size = reader.GetAttribute("Size");

            return new System.Drawing.Font(name, float.Parse(size));
        }

        /// <summary>
        /// X and Y must both be present integers; otherwise int.Parse throws and the exception
        /// leaves Open.
        /// </summary>
        private Point ReadPoint(XmlTextReader reader)
        {
            string x = reader.GetAttribute("X");
            string y = reader.GetAttribute("Y");

            return new Point(int.Parse(x), int.Parse(y));
        }

        // 画像ファイルの読み込みを開始する際に発生するイベント
        public event EventHandler<ProjectFileReadEventArgs> BeginToReadImageFile;
        // プロジェクトファイル読み込みの途中で、
        // 画像ファイルを見つけた際に発生するイベント
        public event EventHandler<ProjectFileReadEventArgs> FindImageFile;
    }


    /// <summary>
    /// Carries one image's resolved path, offsets, size and running index, together with the
    /// caller's userArgs, to FindImageFile handlers; Cancel is the only settable member, and Open
    /// reads it right after the handler returns.
    /// </summary>
    class ProjectFileReadEventArgs : EventArgs
    {
        private object userArgs;
        private string imageFileName;
        private int offsetX;
        private int offsetY;
        private int loadingImageIndex;
        private bool suspend;
        private Size imageSize = Size.Empty;

        public ProjectFileReadEventArgs(object args, string imageFileName,
            int offsetX, int offsetY, int index, Size imageSize)
        {
            this.userArgs = args;
            this.imageFileName = imageFileName;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.loadingImageIndex = index;
            this.imageSize = imageSize;
        }

        /// <summary>
        /// Used for BeginToReadImageFile, where no image is known yet.
        /// </summary>
        public ProjectFileReadEventArgs(object args)
            : this(args, null, 0, 0, 0, Size.Empty)
        {
        }
        
        public object UserArgs
        {
            get { return this.userArgs; }
        }

        public string ImageFileName
        {
            get { return this.imageFileName; }
        }

        public int OffsetX
        {
            get { return this.offsetX; }
        }

        public int OffsetY
        {
            get { return this.offsetY; }
        }

        public int LoadingImageIndex
        {
            get { return this.loadingImageIndex; }
        }

        public bool Cancel
        {
            get { return this.suspend; }
            set { this.suspend = value; }
        }

        public Size ImageSize
        {
            get { return this.imageSize; }
        }
    }


    /// <summary>
    /// Holds caller state for a read: a background worker, a list of height map infos and a table
    /// of named tags.
    /// </summary>
    class ProjectFileReadUserData
    {
        private BackgroundWorkerET bgw;
        private List<HeightMapImageInfo> heightInfos = new List<HeightMapImageInfo>();
        private Dictionary<string, object> tagTable = new Dictionary<string, object>();

        public ProjectFileReadUserData(BackgroundWorkerET bgw)
        {
            this.bgw = bgw;
        }

        public BackgroundWorkerET BackgroundWorker
        {
            get { return this.bgw; }
        }

        public List<HeightMapImageInfo> HeightInfos
        {
            get { return this.heightInfos; }
        }

        /// <summary>
        /// Setting an existing name replaces its tag instead of throwing.
        /// </summary>
        public void SetTag(string name, object tag)
        {
            if (tagTable.ContainsKey(name))
            {
                tagTable[name] = tag;
            }
            else
            {
                tagTable.Add(name, tag);
            }
        }

        /// <summary>
        /// Returns null for an unknown name, so a missing name and a name stored with null cannot
        /// be told apart.
        /// </summary>
        public object GetTag(string name)
        {
            if (tagTable.ContainsKey(name))
            {
                return tagTable[name];
            }
            else
            {
                return null;
            }
        }
    }
}
