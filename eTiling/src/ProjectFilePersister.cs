/*
 * Reads a project XML file with one forward-only reader in two phases. The first phase reads
 * header elements up to the end of ProjectInformation, and the project, scale-bar and 3D-format
 * results are published before any image is handled. The second phase treats each Image element as
 * one image: it resolves the path and, for each file that exists, raises FindImageFile so the
 * handler can load it, report its size and request cancellation. BeginToReadImageFile fires once
 * between the two phases. The static helpers load the whole file into an XmlDocument to check only
 * the image count or the first image's extension, and they return a fallback value on any error.
 */
using System;
using System.Xml;
using System.Drawing;
using System.IO;

using MiraTo.Imaging;

namespace eTiling
{
	/// <summary>
	/// プロジェクトファイルをロード／セーブする
	/// </summary>
	internal class ProjectFilePersister
	{
		#region event
		//プロジェクトファイル中に記述された画像ファイルを読み込む前に呼び出される
		public event EventHandler<ProjectFilePersisterEventArgs> BeginToReadImageFile;
		//プロジェクトファイル中に記述された画像ファイルを読み込んだ後に呼び出される
		public event EventHandler<ProjectFilePersisterEventArgs> FindImageFile;
		#endregion

		#region property
		//プロジェクト情報
		private ProjectInformation projectInformation;
		public ProjectInformation ProjectInformation {
			get {
				return this.projectInformation;
			}
		}
		//スケールバーの外観情報
		private ScaleAppearance scaleAppearance;
		public ScaleAppearance ScaleAppearance {
			get {
				return this.scaleAppearance;
			}
		}
		//プロジェクトファイルにスケールバー情報が含まれているかどうか
		private bool isFoundScaleAppearance;
		public bool IsFoundScaleAppearance {
			get {
				return this.isFoundScaleAppearance;
			}
		}
		//作成時にスケールバーが表示状態だったかどうか
		private bool isVisibleSclae;
		public bool IsVisibleSclae {
			get {
				return this.isVisibleSclae;
			}
		}
		//使用した3Dカメラのフォーマット
		private string format3D;
		public string Format3D {
			get {
				return this.format3D;
			}
		}
		//ロードした画像の数
		private int numOfLoadingImage;
		public int NumOfLoadingImage {
			get {
				return this.numOfLoadingImage;
			}
		}
		//キャンセルされたかどうかのフラグ
		private bool canceled;
		public bool Canceled {
			get {
				return this.canceled;
			}
		}
		#endregion

		#region method
		//プロジェクトファイルを開く
		public void Open(string strProjectFilePath, object userArgs, ProjectFileOpenOption option)
		{
			//メンバを初期化（すでにデータがあれば消える）
			if (option == null) {
				// A null option is replaced by one with blank adjustment off, so later reads of
				// option need no null check.
				option = new ProjectFileOpenOption();
				option.BlankAdjustment = false;
			}

			ProjectInformation projectInformation = new ProjectInformation();
			projectInformation.ProjectPath = strProjectFilePath;
			// currentPath keeps everything up to and including the last backslash, for example
			// "C:\p\a.xml" gives "C:\p\". With no backslash, LastIndexOf gives -1 and currentPath
			// is empty, so relative image paths resolve against the process's current directory.
			int index = projectInformation.ProjectPath.LastIndexOf('\\');
			string currentPath = projectInformation.ProjectPath.Substring(0, index + 1);

			//おまけ情報の初期化
			ScaleAppearance scaleAppearance = new ScaleAppearance(0);
			bool isFoundScaleAppearance = false;
			bool isVisibleSclae = false;
			string loadFormat = string.Empty;

			//ロードした画像の数をカウントする
			int loadImageCount = 0;

			using (XmlTextReader reader = new XmlTextReader(strProjectFilePath)) {
				// With no resolver, the reader does not fetch external resources such as DTDs that
				// the file refers to.
				reader.XmlResolver = null;
				//画像読み込みのためのメモリスキャンＸ幅を記憶しておく（最初の画像のサイズをとっておく)
				int? imageWidth = null;
				// These values carry the right edge and row of the last image handed to the
				// handler. blankAdjustingSum is the total left shift applied so far across the
				// whole file; it is never reset per row.
				int previousImageOffsetX = 0;
				int previousImageOffsetY = 0;
				int blankAdjustingSum = 0;

				// The loop stops at the ProjectInformation end tag, so the image loop below
				// continues reading from that position in the same reader.
				while (reader.Read()) {
					if (reader.NodeType == XmlNodeType.Element) {
						if (reader.LocalName.Equals("ProjectName")) {
							projectInformation.ProjectName = reader.ReadString();
						}
						else if (reader.LocalName.Equals("FormatVersion")) {
						}
						else if (reader.LocalName.Equals("ProjectType")) {
							try {
								// The parse is case-sensitive. An unknown or empty name throws and
								// is ignored, which leaves the default project type.
								ProjectTypes projectType = (ProjectTypes)ProjectTypes.Parse(typeof(ProjectTypes), reader.ReadString(), false);
								projectInformation.ProjectType = projectType;
							}
							catch {
								//なんとなく握りつぶす
							}
						}
						else if (reader.LocalName.Equals("ImageNum")) {
							projectInformation.ImageNum = Convert.ToInt32(reader.ReadString());
						}
						else if (reader.LocalName.Equals("CalibrationX")) {
							projectInformation.CalibrationX = Convert.ToDouble(reader.ReadString());
						}
						else if (reader.LocalName.Equals("CalibrationY")) {
							projectInformation.CalibrationY = Convert.ToDouble(reader.ReadString());
						}
						else if (reader.LocalName.Equals("ArrangementType")) {
							projectInformation.ArrangementType = reader.ReadString();
						}
						else if (reader.LocalName.Equals("Row")) {
							projectInformation.Row = Convert.ToInt32(reader.ReadString());
						}
						else if (reader.LocalName.Equals("Col")) {
							projectInformation.Col = Convert.ToInt32(reader.ReadString());
						}
						else if (reader.LocalName.Equals("IndexList")) {
							string strIndexList = reader.ReadString();
							// Split keeps empty entries, so "1,,2" adds three entries, one of them
							// an empty string.
							string[] indexes = strIndexList.Split(',');
							for (int i = 0; i < indexes.Length; i++) {
								projectInformation.IndexList.Add(indexes[i]);
							}
						}
						else if (reader.LocalName.Equals("FileFormat3D")) {
							loadFormat = reader.ReadString();
						}
						else if (reader.LocalName.Equals("ScaleAppearance")) {
							isFoundScaleAppearance = true;
							string visible = reader.GetAttribute("Visible");
							// Any Visible value other than "0" marks the scale bar as visible.
							isVisibleSclae = !visible.Equals("0");
						}
						else if (reader.LocalName.Equals("ScaleLength")) {
							scaleAppearance.ScaleLength = double.Parse(reader.ReadString());
						}
						else if (reader.LocalName.Equals("ScaleColor")) {
							scaleAppearance.ScaleColor = ReadColor(reader, Color.Orange);
						}
						else if (reader.LocalName.Equals("ScaleFontColor")) {
							scaleAppearance.ScaleFontColor = ReadColor(reader, Color.GreenYellow);
						}
						else if (reader.LocalName.Equals("ScalePositionIndexX")) {
							scaleAppearance.ScalePositionIndexX = int.Parse(reader.ReadString());
						}
						else if (reader.LocalName.Equals("ScalePositionIndexY")) {
							scaleAppearance.ScalePositionIndexY = int.Parse(reader.ReadString());
						}
						else if (reader.LocalName.Equals("ScaleUnit")) {
							scaleAppearance.ScaleUnit = reader.ReadString();
						}
						else if (reader.LocalName.Equals("ScaleFont")) {
							scaleAppearance.ScaleFont = ReadFont(reader);
						}
						else if (reader.LocalName.Equals("ScaleWidth")) {
							scaleAppearance.ScaleWidth = int.Parse(reader.ReadString());
						}
						else if (reader.LocalName.Equals("ScaleTypeIndex")) {
							scaleAppearance.ScaleTypeIndex = int.Parse(reader.ReadString());
						}
						else if (reader.LocalName.Equals("ScaleOffset")) {
							scaleAppearance.ScaleOffset = ReadPoint(reader);
						}
						else if (reader.LocalName.Equals("ScaleTextOffset")) {
							scaleAppearance.ScaleTextOffset = ReadPoint(reader);
						}
						else if (reader.LocalName.Equals("ScaleSubLine")) {
							scaleAppearance.ScaleSubLine = int.Parse(reader.ReadString());
						}
					}
					else if (reader.NodeType == XmlNodeType.EndElement) {
						if (reader.LocalName.Equals("ProjectInformation")) {
							break;
						}
					}
					
				}
				//先出しする
				this.projectInformation = projectInformation;
				this.scaleAppearance = scaleAppearance;
				this.isFoundScaleAppearance = isFoundScaleAppearance;
				this.isVisibleSclae = isVisibleSclae;
				this.format3D = loadFormat;
				this.canceled = false;

				//ここから先が画像情報の読み込み

				string strImagePath = string.Empty;
				// These values are not reset per Image, so an Image without FilePath, OffsetX or
				// OffsetY reuses the previous image's values.
				int offsetX = 0;
				int offsetY = 0;

				// This event fires once, even when no Image elements follow.
				if (this.BeginToReadImageFile != null) {
					this.BeginToReadImageFile(
					this,
					new ProjectFilePersisterEventArgs(userArgs));
				}
				while (reader.Read()) { 
					if (reader.NodeType == XmlNodeType.Element) {
						// The Image start tag carries no data itself; its child values are
						// gathered first and acted on at its end tag.
						if (reader.LocalName.Equals("Image")) {

						}
						else if (reader.LocalName.Equals("FilePath")) {
							strImagePath = reader.ReadString();
						}
						else if (reader.LocalName.Equals("OffsetX")) {
							offsetX = Convert.ToInt32(reader.ReadString());
						}
						else if (reader.LocalName.Equals("OffsetY")) {
							offsetY = Convert.ToInt32(reader.ReadString());
						}
					}
					else if (reader.NodeType == XmlNodeType.EndElement) {
						if (reader.LocalName.Equals("Image")) {
							string strWholePath = string.Empty;
							// A path with no backslash is taken as relative to the project folder,
							// for example "t1.bmp" with "C:\p\a.xml" becomes "C:\p\t1.bmp".
							if (strImagePath.IndexOf('\\') == -1) {
								strWholePath = currentPath + strImagePath;
							}
							else {
								strWholePath = strImagePath;
							}
							// Missing files are skipped without notice and are not counted. With
							// no FindImageFile handler attached, no image is counted either.
							if (File.Exists(strWholePath)) {
								if (this.FindImageFile != null) {
									ProjectFilePersisterEventArgs args;
									// Adjustment starts with the second image, once the first
									// image's width is known. Example with width 100: the first
									// image at X 0 leaves its right edge at 100. A next image in
									// the same row at X 250 has a gap of 150, which is more than
									// 100, so it moves to 200 and the sum becomes 50. Every later
									// image is then shifted left by 50 before its own check. Gaps
									// no wider than one image are kept, and Y is never changed.
									if (option.BlankAdjustment && imageWidth != null) {
										offsetX -= blankAdjustingSum;
										if (offsetY == previousImageOffsetY) {
											int width = offsetX - previousImageOffsetX;
											if (width > imageWidth && imageWidth != null) {
												int newOffsetX = previousImageOffsetX + (int)imageWidth;
												blankAdjustingSum += offsetX - newOffsetX;
												offsetX = newOffsetX;
											}
										}
									}
									args = new ProjectFilePersisterEventArgs(
									userArgs,
									strWholePath,
									offsetX,
									offsetY,
									loadImageCount++);

									this.FindImageFile(
									this,
									args);

									// args.ImageSize must be filled in by the handler. Only the
									// first image sets imageWidth, but every image updates the
									// previous right edge and row.
									if (option.BlankAdjustment) {
										if (imageWidth == null) {
											Size imageSize = args.ImageSize;
											imageWidth = imageSize.Width;
										}
										previousImageOffsetX = offsetX + args.ImageSize.Width;
										previousImageOffsetY = offsetY;

									}

									// A cancel request stops reading after the current image, and
									// that image is already counted.
									if (args.Cancel) {
										this.canceled = true;
										break;
									}
								}
							}
							
						}
					}
				}
				reader.Close();
			}
			// The count covers every image passed to the handler, including one that cancelled the
			// load.
			this.numOfLoadingImage = loadImageCount;

		}

		/// <summary>
		/// Only the first FilePath under the first Image element is checked. The extension passed
		/// on includes its leading dot, and any load or parse error gives false.
		/// </summary>
		public static bool IsFileFormat3D(string projectFilePath)
		{
			try {
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.XmlResolver = null;
				xmlDocument.Load(projectFilePath);
				XmlNodeList nodeList = xmlDocument.GetElementsByTagName("Image");
				if (nodeList.Count > 0) {
					XmlElement element = nodeList[0] as XmlElement;
					nodeList = element.GetElementsByTagName("FilePath");
					if (nodeList.Count > 0) {
						element = nodeList[0] as XmlElement;
						string extention = System.IO.Path.GetExtension(element.InnerText);
						return FileUtility.IsD3DataFile(extention);
					}
					else {
						return false;
					}
				}
				else {
					return false;
				}
			}
			catch {
				return false;
			}
		}

		/// <summary>
		/// This does the same lookup as IsFileFormat3D but returns the raw extension, for example
		/// ".bmp". It returns empty when the element is missing or an error occurs.
		/// </summary>
		public static string GetFileExtention(string projectFilePath)
		{
			try {
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.XmlResolver = null;
				xmlDocument.Load(projectFilePath);
				XmlNodeList nodeList = xmlDocument.GetElementsByTagName("Image");
				if (nodeList.Count > 0) {
					XmlElement element = nodeList[0] as XmlElement;
					nodeList = element.GetElementsByTagName("FilePath");
					if (nodeList.Count > 0) {
						element = nodeList[0] as XmlElement;
						string extention = System.IO.Path.GetExtension(element.InnerText);
						return extention;
					}
					else {
						return string.Empty;
					}
				}
				else {
					return string.Empty;
				}
			}
			catch {
				return string.Empty;
			}
		}

		/// <summary>
		/// Counts every Image element in the file, whether or not its file exists, so the result
		/// can differ from NumOfLoadingImage. It returns 0 if the file cannot be loaded.
		/// </summary>
		public static int GetImageCount(string projectFilePath)
		{
			int imageCount = 0;
			try {
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.XmlResolver = null;
				xmlDocument.Load(projectFilePath);
				XmlNodeList nodeList = xmlDocument.GetElementsByTagName("Image");
				imageCount = nodeList.Count;
			}
			catch {
				//握りつぶす
			}
			return imageCount;
		}

		/// <summary>
		/// R, G and B are parsed as decimal integers. A missing attribute makes int.Parse throw,
		/// and Color.FromArgb throws for values outside 0 to 255; alpha is always fully opaque.
		/// </summary>
		private Color ReadColor(XmlTextReader reader, Color init)
		{
			int r = (int.Parse(reader.GetAttribute("R")));
			int g = (int.Parse(reader.GetAttribute("G")));
			int b = (int.Parse(reader.GetAttribute("B")));
			return Color.FromArgb(r, g, b);
		}

		private Font ReadFont(XmlTextReader reader)
		{
			string name = reader.GetAttribute("Name");
			string size = reader.GetAttribute("Size");
			// The size is parsed with the current culture, so a decimal separator that does not
			// match that culture causes float.Parse to throw or misread the value.
			return new Font(name, float.Parse(size));
		}

		private Point ReadPoint(XmlTextReader reader)
		{
			string x = reader.GetAttribute("X");
			string y = reader.GetAttribute("Y");
			// A missing X or Y attribute makes int.Parse throw.
			return new Point(int.Parse(x), int.Parse(y));
		}

		#endregion
	}
}
