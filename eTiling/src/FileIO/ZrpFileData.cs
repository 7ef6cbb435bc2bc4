/*
 * Gives access to one zrp file by running an external loader that unpacks it into a folder holding
 * a height CSV, a texture bitmap and a calibration XML. That folder is then moved under the temp
 * folder. ExtractImageFiles must run first: GetTextureImage and GetTextureImageData call it on
 * demand, but Load does not. Load reads both calibrations and parses the CSV into an unmanaged
 * double array plus a byte mask of empty cells. CreateHeightImageData then scales that array into
 * a 16-bit grayscale image, filling empty cells by interpolation, a manual value or the minimum.
 * Extraction state is guarded by the instance lock and the height buffers by objLock; Dispose
 * takes both and deletes the folder and the buffers.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using MiraTo;
using MiraTo.Imaging;
using MiraTo.Imaging.Persister;

namespace eTiling.FileIO {
	using Calibration = MiraTo.Imaging.Calibration;
	/// <summary>
	///  zrpファイルの情報を扱います。
	///  JPEGを含んだzrpファイルはなく、高さデータとカラー画像であるビットマップは拡張子.binと.bmpに展開されるため、
	///  高さデータおよびカラー画像へのアクセスは展開されたフォルダからのアクセスとなる。
	/// </summary>
	class ZrpFileData : IDisposable {
		#region const
		/// <summary>
		/// 高さデータファイル名
		/// </summary>
		const string HeightDataFileName = "HeightData.csv";
		/// <summary>
		/// テクスチャ画像ファイル名
		/// </summary>
		const string TextureImageFileName = "TextureImage.bmp";
		/// <summary>
		/// キャリブレーション情報ファイル名
		/// </summary>
		const string CalibrationFileName = "Calibration.xml";
		#endregion

		#region フィールド
		/// <summary>
		/// zrpファイルパス
		/// </summary>
		readonly string filePath;
		/// <summary>
		/// 一時データフォルダパス
		/// </summary>
		readonly string tempFolder;
		/// <summary>
		/// zrpファイルから展開されたファイルを配置したフォルダ
		/// 値のある場合には展開済み。
		/// </summary>
		string fileDataFolder;
		/// <summary>
		/// zrpファイルから展開された画像ファイルのサイズ
		/// </summary>
		Size imageSize = Size.Empty;

		/// <summary>
		/// [XY]軸のキャリブレーション情報
		/// </summary>
		Calibration xyCalib;
		/// <summary>
		/// [Z]軸のキャリブレーション情報
		/// </summary>
		Calibration zCalib;

		/// <summary>
		/// 高さデータの最小値
		/// </summary>
		double heightMin;
		/// <summary>
		/// 高さデータの最大値
		/// </summary>
		double heightMax;
		/// <summary>
		/// 高さデータ用の配列のアドレス
		/// </summary>
		IntPtr heightData = IntPtr.Zero;
		/// <summary>
		/// 高さデータで空値とされた部分を格納した配列
		/// このフィールドに値がヌルの場合は空値を持つ場所はない。
		/// </summary>
		IntPtr maskData = IntPtr.Zero;
		/// <summary>
		/// 高さデータに空値の部分が存在するか
		/// </summary>
		bool hasEmptyPoint;

		/// <summary>
		/// Guards heightData, maskData and the values Load fills, separately from lock(this), which
		/// guards extraction and texture access. Dispose takes this first and then objLock, and any
		/// new code that needs both should keep that order.
		/// </summary>
		object objLock = new object();

		/// <summary>
		/// ファイルローダーのパス
		/// </summary>
		static string fileLoaderPath;
		#endregion

		#region コンストラクタ/デストラクタ
		/// <summary>
		/// ZrpFileData クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="filePath">zrpファイルパス</param>
		/// <param name="tempFolder">一時データフォルダパス</param>
		public ZrpFileData(string filePath, string tempFolder) {
			this.filePath = filePath;
			this.tempFolder = tempFolder;
		}

		/// <summary>
		/// このインスタンスが保持しているすべてのリソースを破棄します。
		/// </summary>
		public void Dispose() {
			// Both locks are taken, instance first, so disposal cannot run alongside either an
			// extraction or a height load.
			lock (this) {
				lock (objLock) {
					// 一時フォルダの削除
					if (!string.IsNullOrEmpty(fileDataFolder)) {
						if (Directory.Exists(fileDataFolder)) {
							// Deletes the moved folder recursively, including the three extracted
							// files.
							Directory.Delete(fileDataFolder, true);
						}
					}
					// 高さデータの削除
					if (heightData != IntPtr.Zero) {
						// The buffers come from Marshal.AllocHGlobal in Load, so they are freed
						// with FreeHGlobal and reset to zero, which also makes IsLoad false.
						Marshal.FreeHGlobal(heightData);
						heightData = IntPtr.Zero;
					}
					// マスクデータの削除
					if (maskData != IntPtr.Zero) {
						Marshal.FreeHGlobal(maskData);
						maskData = IntPtr.Zero;
					}
				}
			}
		}
		#endregion

		#region プロパティ
		/// <summary>
		/// ファイルローダー(ZrpToOls.exe)のパスを取得または設定します。
		/// </summary>
		public static string FileLoaderPath {
			get { return fileLoaderPath; }
			set { fileLoaderPath = value; }
		}
		/// <summary>
		/// ファイルのパスを返します。
		/// </summary>
		public string FilePath {
			get {
				return filePath;
			}
		}
		/// <summary>
		/// 画像ファイルのサイズを返します。
		/// </summary>
		public Size ImageSize {
			get {
				// Size.Empty means the size is not yet known. The first read extracts the file if
				// needed and opens the bitmap only to learn its size. Load and both texture
				// getters also set it.
				if (imageSize.IsEmpty) {
					using (Bitmap b = GetTextureImage()) {
						imageSize = b.Size;
					}
				}
				return imageSize;
			}
		}
		/// <summary>
		/// [X][Y]軸のキャリブレーション値を取得します。
		/// </summary>
		public double XYCalibration {
			// CoefficientB holds the micrometres per pixel built in Load, so this value is
			// meaningful only after Load.
			get { return xyCalib.CoefficientB; }
		}
		/// <summary>
		/// [X][Y]軸のキャリブレーション値の単位を取得します。
		/// </summary>
		public string XYCalibrationUnit {
			get { return xyCalib.UnitString; }
		}
		/// <summary>
		/// [Z]軸のキャリブレーション値を取得します。
		/// </summary>
		public double ZCalibration {
			get { return zCalib.CoefficientB; }
		}
		/// <summary>
		/// [Z]軸のキャリブレーション値の単位を取得します。
		/// </summary>
		public string ZCalibrationUnit {
			get { return zCalib.UnitString; }
		}
		/// <summary>
		/// [Z]軸キャリブレーション位置を取得します。
		/// </summary>
		public double ZLow {
			// After Load this is heightMin, written at the end of Load, not a value read from the
			// XML.
			get { return zCalib.CoefficientA; }
		}
		/// <summary>
		/// 高さデータに空値とされる部分があるか否かを返します。
		/// </summary>
		public bool HasEmptyPoint {
			get { return hasEmptyPoint; }
		}
		/// <summary>
		/// ファイルデータが展開済みであるか否かを返します。
		/// </summary>
		public bool IsImagesExtracted {
			get {
				lock (this) {
					return !string.IsNullOrEmpty(fileDataFolder);
				}
			}
		}
		/// <summary>
		/// 高さデータを読み込み済みであるか否かを返します。
		/// </summary>
		public bool IsLoad {
			get {
				lock (objLock) {
					return heightData != IntPtr.Zero;
				}
			}
		}

		/// <summary>
		/// テクスチャ画像ファイルのパスを取得します。
		/// </summary>
		string TextureImageFilePath {
			// fileDataFolder is null until ExtractImageFiles runs, and Path.Combine throws
			// ArgumentNullException for a null part, so these three paths need extraction first.
			get { return Path.Combine(fileDataFolder, TextureImageFileName); }
		}
		/// <summary>
		/// キャリブレーションファイルのパスを取得します。
		/// </summary>
		string CalibrationFilePath {
			get { return Path.Combine(fileDataFolder, CalibrationFileName); }
		}
		/// <summary>
		/// 高さデータファイルのパスを取得します。
		/// </summary>
		string HeightDataFilePath {
			get { return Path.Combine(fileDataFolder, HeightDataFileName); }
		}
		#endregion

		#region パブリックメソッド
		/// <summary>
		/// ファイルを一時データフォルダに展開します。
		/// </summary>
		public void ExtractImageFiles() {
			// The instance lock together with the IsImagesExtracted check makes extraction run
			// once per instance. IsImagesExtracted locks this again, which a Monitor allows on the
			// same thread.
			lock (this) {
				if (IsImagesExtracted) {
					return;
				}

				// ファイルローダーの存在を確認
				if (!File.Exists(fileLoaderPath)) {
					throw new FileNotFoundException(fileLoaderPath);
				}

				// ファイル展開
				ProcessStartInfo psi = new ProcessStartInfo();
				psi.FileName = fileLoaderPath;
				// The zrp path is quoted so that a path with spaces reaches the loader as one
				// argument. WaitForExit blocks until the loader ends; success is judged only by
				// the folder and file checks that follow.
				psi.Arguments = String.Format("\"{0}\"", filePath);
				psi.CreateNoWindow = true;
				psi.UseShellExecute = false;
				Process p = Process.Start(psi);
				p.WaitForExit();
				// 拡張子を除いた同名フォルダに展開されている
				string basePath = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath));
				// フォルダが存在しないならば失敗
				if (!Directory.Exists(basePath)) {
					throw new DirectoryNotFoundException(basePath);
				}
				// 高さデータファイルの存在確認
				string path = Path.Combine(basePath, HeightDataFileName);
				// All three files must exist. A missing one throws FileNotFoundException with its
				// path and leaves fileDataFolder unset, so a later call tries the whole extraction
				// again.
				if (!File.Exists(path)) {
					throw new FileNotFoundException(path);
				}
				// テクスチャファイルの存在確認
				path = Path.Combine(basePath, TextureImageFileName);
				if (!File.Exists(path)) {
					throw new FileNotFoundException(path);
				}
				// キャリブレーションファイルの存在確認
				path = Path.Combine(basePath, CalibrationFileName);
				if (!File.Exists(path)) {
					throw new FileNotFoundException(path);
				}
				// 一時データフォルダ作成
				if (!Directory.Exists(tempFolder)) {
					Directory.CreateDirectory(tempFolder);
				}
				// 一時データフォルダ配下に移動
				fileDataFolder = Path.Combine(tempFolder, new DirectoryInfo(basePath).Name);
				// 重複していた場合にはフォルダ名に数値を付け加えて一意の名前を付ける。
				if (Directory.Exists(fileDataFolder)) {
					// Numbered suffixes are tried from 1 upward. If tempFolder already has sample
					// and sample_1, the folder becomes sample_2.
					for (int i = 1; i <= Int32.MaxValue; i++) {
						string path2 = string.Format("{0}_{1}", fileDataFolder, i);
						if (!Directory.Exists(path2)) {
							fileDataFolder = path2;
							break;
						}
					}
				}
				// Everything read later comes from fileDataFolder, the destination of this move,
				// not from the folder beside the zrp file.
				FileIOUtility.MoveDirectory(basePath, fileDataFolder);
			}
		}
		/// <summary>
		/// テクスチャ画像ファイルパスの内容をほかの画像ファイルにコピーします。
		/// </summary>
		/// <param name="destFilePath">コピー先画像ファイルのパス</param>
		public void TextureImageFileCopyTo(string destFilePath) {
			lock (this) {
				// File.Copy without overwrite throws if destFilePath already exists. Extraction is
				// not triggered here, so ExtractImageFiles must have run.
				File.Copy(TextureImageFilePath, destFilePath);
			}
		}
		/// <summary>
		/// 展開したファイルからテクスチャ画像を取得します。
		/// </summary>
		/// <returns>テクスチャ画像</returns>
		public Bitmap GetTextureImage() {
			lock (this) {
				if (!IsImagesExtracted) {
					ExtractImageFiles();
				}
				// A Bitmap built from a path keeps that file open until the bitmap is disposed,
				// and the caller owns the returned bitmap. The size is cached as a side effect.
				Bitmap bmp = new Bitmap(TextureImageFilePath);
				imageSize = bmp.Size;
				return bmp;
			}
		}

		/// <summary>
		/// 展開したファイルからテクスチャ画像を取得します
		/// </summary>
		/// <returns>テクスチャ画像</returns>
		public JaldanixImageData GetTextureImageData() {
			lock (this) {
				if (!IsImagesExtracted) {
					ExtractImageFiles();
				}
				// The persister chooses the loader from the file extension, and the size is cached
				// as in GetTextureImage. The caller owns the returned image data.
				JaldanixImageData vid = (JaldanixImageData)new JaldanixImagePersister().LoadbyExt(TextureImageFilePath);
				imageSize = new Size(vid.Width, vid.Height);
				return vid;
			}
		}

		/// <summary>
		/// 高さデータ、キャリブレーション情報を読み込みます。
		/// </summary>
		public unsafe void Load() {
			// Only objLock is taken and extraction is not triggered. The calibration and texture
			// paths need fileDataFolder, so ExtractImageFiles (or the manager's GetFileData) must
			// come first. A second call returns at once while heightData is set.
			lock (objLock) {
				if (IsLoad) {
					return;
				}

				// X,Y軸のキャリブレーション読み込み
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.Load(CalibrationFilePath);
				// The XML gives metres per pixel and metres per height unit, and both are
				// converted to micrometres. For example, 1.5E-06 m per pixel gives an XY
				// coefficient of 1.5. double.Parse uses the current culture.
				double curXYCalib = double.Parse(xmlDoc.SelectSingleNode("//XYCalibration/MeterPerPixel").InnerText);
				curXYCalib = Calibration.ConvertUnit(curXYCalib, JaldanixCalibrationUnit.m, JaldanixCalibrationUnit.um);
				xyCalib = new Calibration(curXYCalib, JaldanixCalibrationUnit.um);
				// Z軸のキャリブレーション読み込み
				double curZCalib = double.Parse(xmlDoc.SelectSingleNode("//ZCalibration/MeterPerUnit").InnerText);
				curZCalib = Calibration.ConvertUnit(curZCalib, JaldanixCalibrationUnit.m, JaldanixCalibrationUnit.um);
				zCalib = new Calibration(curZCalib, JaldanixCalibrationUnit.um);

				// 画像のサイズを読み込む
				if (imageSize.IsEmpty) {
					using (Bitmap b = new Bitmap(TextureImageFilePath)) {
						imageSize = b.Size;
					}
				}

				// データの読み込み
				heightData = Marshal.AllocHGlobal(8 * imageSize.Width * imageSize.Height);
				maskData = Marshal.AllocHGlobal(imageSize.Width * imageSize.Height);
				// ZCalibration is the CoefficientB of the zCalib built just above, so the stored
				// heights come out in micrometres.
				ReadHeightData(HeightDataFilePath, ZCalibration, (double*)heightData.ToPointer(), (byte*)maskData.ToPointer(), imageSize.Width, imageSize.Height, out hasEmptyPoint, out heightMin, out heightMax);
				// 空値のマスクが無い場合はマスクデータを破棄
				if (!hasEmptyPoint) {
					// Without empty cells the mask is dropped. CreateHeightImageData branches on
					// hasEmptyPoint and then never reads maskData.
					Marshal.FreeHGlobal(maskData);
					maskData = IntPtr.Zero;
				}

				// キャリブの下限値設定
				zCalib.CoefficientA = heightMin;
			}
		}
		/// <summary>
		/// 高さデータに対して、Zの範囲を合わせた高さ画像データを作成します。
		/// </summary>
		/// <param name="zCalib">Zキャリブレーション係数</param>
		/// <returns>高さ画像（グレースケールの16bitデータ）</returns>
		public JaldanixImageData CreateHeightImageData(out Calibration zCalib) {
			return CreateHeightImageData(null, out zCalib);
		}

		/// <summary>
		/// ファイルの高さデータに対して、Zの範囲を合わせた高さ画像データを作成します。
		/// </summary>
		/// <param name="param">作成パラメータ</param>
		/// <param name="zCalib">出力 高さ画像に対応したZキャリブレーション値</param>
		/// <returns>高さ画像（グレースケールの16bitデータ）</returns>
		public unsafe JaldanixImageData CreateHeightImageData(HeightImageDataCreateParameter param, out Calibration zCalib) {
			// Null means default parameters; only EmptyValueMethod and EmptyManualValue are read
			// below.
			if(param == null) {
				param = new HeightImageDataCreateParameter();
			}

			//高さ画像を作成
			JaldanixImageData vid = new JaldanixImageData(imageSize.Width, imageSize.Height, JaldanixPixelFormat.Format16bppGrayScale);
			double* pSelfHeightData = (double*)heightData.ToPointer();
			byte* pOlsHeightData = (byte*)vid.Scan0.ToPointer();

			// 空値を含まないのならば通常の高さ画像データを作成
			if (!hasEmptyPoint) {
				// 高さデータを16bitグレースケールに変換して、高さ画像データを作成する
				double heightRange = (heightMax - heightMin) / ((1 << 16) - 1);
				for (int i = 0; i < imageSize.Height; i++) {
					ushort* hgp = (ushort*)(pOlsHeightData + vid.Stride * i);
					for (int j = 0; j < imageSize.Width; j++) {
						ushort hg = (ushort)((pSelfHeightData[i * imageSize.Width + j] - heightMin) / heightRange);
						hgp[j] = hg;
					}
				}
				// Returns the step and heightMin, so a gray value g corresponds to heightMin + g ×
				// step.
				zCalib = new Calibration(heightRange, JaldanixCalibrationUnit.um);
				zCalib.CoefficientA = heightMin;
			}
			// 空値を含む場合は空値の扱いに応じて作成する
			else {
				byte* pHeightMask = (byte*)maskData.ToPointer();
				// 線形補間
				if (param.EmptyValueMethod == HeightDataEmptyValueMethod.LinearInterpolation) {
					double heightRange = (heightMax - heightMin) / ((1 << 16) - 1);
					for (int i = 0; i < imageSize.Height; i++) {
						// Rows are walked from the bottom. Output row H-1-i uses data index
						// (H-1-i)*W + j, the same row mapping as the other branches. i is passed
						// as y so that the interpolation's own index formula lands on that same
						// cell.
						ushort* hgp = (ushort*)(pOlsHeightData + (imageSize.Height - 1 - i) * vid.Stride);
						for (int j = 0; j < imageSize.Width; j++) {
							int p = (imageSize.Height - 1 - i) * imageSize.Width + j;
							// Valid cells (mask 255) keep their height. Empty cells are
							// interpolated with a search reach of 16 and a side margin of 2 on
							// both axes.
							double h = (pHeightMask[p] == 255) ? pSelfHeightData[p] : DoLinearInterpolation(pSelfHeightData, pHeightMask, imageSize.Width, imageSize.Height, j, i, 16, 2, 16, 2);
							ushort hg = (ushort)((h - heightMin) / heightRange);
							hgp[j] = hg;
						}
					}
					zCalib = new Calibration(heightRange, JaldanixCalibrationUnit.um);
					zCalib.CoefficientA = heightMin;
				}
				// 固定値，もしくは下限値
				else {
					// The range widens to take in the manual value when it lies outside the
					// measured heights, so empty cells still get a gray inside 0..65535. For
					// example, heights of 0 to 100 with a manual value of -10 give lowValue -10
					// and a step of 110/65535, and empty cells then get 0.
					double lowValue = heightMin;
					double highValue = heightMax;
					if (param.EmptyValueMethod == HeightDataEmptyValueMethod.ManualValue) {
						if (param.EmptyManualValue < lowValue) {
							lowValue = param.EmptyManualValue;
						} else if (param.EmptyManualValue > highValue) {
							highValue = param.EmptyManualValue;
						}
					}
					double heightRange = (highValue - lowValue) / ((1 << 16) - 1);

					// 空値で使われるグレースケール値を特定する
					ushort emptyValue;
					if (param.EmptyValueMethod == HeightDataEmptyValueMethod.ManualValue) {
						// Example: with heights of 0 to 100 and a manual value of 50, the range
						// stays as it is with a step of 100/65535, so emptyValue = 50 / step =
						// 32767.5, truncated to 32767.
						emptyValue = (ushort)((param.EmptyManualValue - lowValue) / heightRange);
					} else {
						// 下限値を使う場合は0となる
						emptyValue = 0;
					}

					for (int i = 0; i < imageSize.Height; i++) {
						ushort* hgp = (ushort*)(pOlsHeightData + vid.Stride * i);
						for (int j = 0; j < imageSize.Width; j++) {
							int p = i * imageSize.Width + j;
							// Rows map directly here: output row i reads data index i*W + j, and
							// empty cells take the fixed gray.
							if (pHeightMask[p] == 255) {
								ushort hg = (ushort)((pSelfHeightData[p] - lowValue) / heightRange);
								hgp[j] = hg;
							} else {
								hgp[j] = emptyValue;
							}
						}
					}
					zCalib = new Calibration(heightRange, JaldanixCalibrationUnit.um);
					// CoefficientA is lowValue, which can lie below heightMin in ManualValue mode,
					// so gray 0 stands for that lower bound.
					zCalib.CoefficientA = lowValue;
				}
			}

			return vid;
		}
		#endregion

		#region プライベートメソッド
		/// <summary>
		/// 高さデータをファイルから読み込みます
		/// </summary>
		/// <param name="filePath">高さデータCSVファイルパス</param>
		/// <param name="zCalib">Zキャリブレーション値</param>
		/// <param name="heightData">高さデータ格納先</param>
		/// <param name="heightMask">高さデータマスク格納先</param>
		/// <param name="imageWidth">高さ画像の横幅</param>
		/// <param name="imageHeight">高さ画像の縦幅</param>
		/// <param name="hasEmptyPoint">空値を含む配置か</param>
		/// <param name="minValue">高さ最小値</param>
		/// <param name="maxValue">高さ最大値</param>
		private static unsafe void ReadHeightData(string filePath, double zCalib, double* heightData, byte* heightMask, int imageWidth, int imageHeight, out bool hasEmptyPoint, out double minValue, out double maxValue) {
			// The minimum and maximum start at the extreme doubles so that the first parsed value
			// sets both. If no cell parses, they stay at double.MaxValue and double.MinValue.
			hasEmptyPoint = false;
			minValue = double.MaxValue;
			maxValue = double.MinValue;
			using (StreamReader sr = new StreamReader(filePath)) {
				int si = 0;
				char[] splitWords = ",".ToCharArray();
				while (si < imageHeight) {
					string rowData = sr.ReadLine();
					if (rowData == null) {
						break;
					}
					// カンマで分割
					string[] rowValues = rowData.Split(splitWords);

					// すべてのカンマ区切りの値を走査
					for (int index = Math.Min(rowValues.Length, imageWidth), sj = 0; sj < index; sj++) {
						// Y軸方向だけ見て、読み込んだ順は下から上に並んでいるのでズレを補正する
						int p = ((imageHeight - si - 1) * imageWidth) + sj;
						// 文字列を実数に変換できたならば高さデータに設定
						// 文字列を実数に変換できない場合は空値
						double val;
						// Any text that TryParse rejects, including an empty field between commas,
						// marks the cell empty with mask 0 and sets hasEmptyPoint. Valid values
						// are scaled by zCalib before the minimum and maximum are tracked, so the
						// range is in calibrated units.
						if (double.TryParse(rowValues[sj], out val)) {
							val *= zCalib;	// キャリブレーション係数を適用して実数に変換
							heightData[p] = val;
							heightMask[p] = 255;
							minValue = Math.Min(minValue, val);
							maxValue = Math.Max(maxValue, val);
						} else {
							heightMask[p] = 0;
							hasEmptyPoint = true;
						}
					}
					si++;
				}
			}
		}
		/// <summary>
		/// 高さ画像座標 (x,y) に対し、xに最も近い高度値と yに最も近い高度値を求め、線形補完して高さ画像の値を求める。
		/// </summary>
		/// <param name="pData">高さデータ保持配列</param>
		/// <param name="pMask">高さデータ空値マスク保持配列</param>
		/// <param name="imageWidth">高さ画像の横幅</param>
		/// <param name="imageHeight">高さ画像の縦幅</param>
		/// <param name="x">現在のx位置</param>
		/// <param name="y">現在のy位置</param>
		/// <param name="searchLimitX">走査範囲の左右マージン</param>
		/// <param name="judgmentMarginY">上下対象範囲の左右マージン</param>
		/// <param name="searchLimitY">走査範囲の上下マージン</param>
		/// <param name="judgmentMarginX">左右対象範囲の上下マージン</param>
		/// <returns>補完した高さ値</returns>
		private static unsafe double DoLinearInterpolation(double* pData, byte* pMask, int imageWidth, int imageHeight, int x, int y, int searchLimitX, int judgmentMarginY, int searchLimitY, int judgmentMarginX) {

			#region 高度値を求める
			// x の左右の近傍の高さを取得 (xよりも左側の近傍位置をa=(a1,a2), xよりも右側の近傍位置を b=(b1,b2) として取得
			int xLeft = -1;
			// This first search walks from y toward row 0 (ny = y - i) for up to searchLimitY
			// steps. At each step it checks column x, then columns x-j and x+j up to
			// judgmentMarginX away. A hit's distance is i + j (just i on column x), nearLeft keeps
			// the smallest, and the search stops once i exceeds it. Example: a valid cell at (x+1,
			// y-2) is found at distance 3; step 3 still checks (x, y-3), which also has distance
			// 3, and takes it instead if it is valid.
			int yLeft = -1;
			double hLeft = double.NaN;
			int nearLeft = int.MaxValue;
			for (int i = 1; i <= searchLimitY; i++) {
				// 左右で一番近い位置にある空値以外のデータより遠ければ終了
				if (i > nearLeft) {
					break;
				}
				int ny = y - i;
				// 走査範囲から抜けたらそれ以上は走査できないので終わり
				if (ny < 0) {
					// The search stops at the image edge rather than wrapping.
					break;
				}
				int nx = x;
				int index = ((imageHeight - 1 - ny) * imageWidth) + nx;
				if (pMask[index] == 255) {
					xLeft = nx;
					yLeft = ny;
					hLeft = pData[index];
					nearLeft = i;
					// A hit on column x is the nearest possible at this step. The next step then
					// breaks because i + 1 > nearLeft.
					continue;
				}

				// Y軸に対し対象範囲を走査
				for (int j = 1; j <= judgmentMarginX; j++) {
					// Side cells farther than the best hit so far are skipped. The left side is
					// tried before the right, and the first valid cell at a given j wins.
					if (i + j > nearLeft) {
						break;
					}
					nx = x - j;
					if (nx >= 0) {
						index = ((imageHeight - 1 - ny) * imageWidth) + nx;
						if (pMask[index] == 255) {
							xLeft = nx;
							yLeft = ny;
							hLeft = pData[index];
							nearLeft = i + j;
							break;				// Y軸の走査ループを抜け出す
						}
					}
					nx = x + j;
					if (nx < imageWidth) {
						index = ((imageHeight - 1 - ny) * imageWidth) + nx;
						if (pMask[index] == 255) {
							xLeft = nx;
							yLeft = ny;
							hLeft = pData[index];
							nearLeft = i + j;
							break;               // Y軸の走査ループを抜け出す
						}
					}
				}
			}

			int xRight = -1;
			int yRight = -1;
			double hRight = double.NaN;
			int nearRight = int.MaxValue;
			// The same search toward larger rows (ny = y + i), stopping at imageHeight.
			for (int i = 1; i <= searchLimitY; i++) {
				if (i > nearRight) {
					break;
				}
				int ny = y + i;
				if (ny >= imageHeight) {
					break;
				}
				int nx = x;
				int index = ((imageHeight - 1 - ny) * imageWidth) + nx;
				if (pMask[index] == 255) {
					xRight = nx;
					yRight = ny;
					hRight = pData[index];
					nearRight = i;
					continue;
				}

				for (int j = 1; j <= judgmentMarginX; j++) {
					if (i + j > nearRight) {
						break;
					}
					nx = x - j;
					if (nx >= 0) {
						index = ((imageHeight - 1 - ny) * imageWidth) + nx;
						if (pMask[index] == 255) {
							xRight = nx;
							yRight = ny;
							hRight = pData[index];
							nearRight = i + j;
							break;				// Y軸の走査ループを抜け出す
						}
					}
					nx = x + j;
					if (nx < imageWidth) {
						index = ((imageHeight - 1 - ny) * imageWidth) + nx;
						if (pMask[index] == 255) {
							xRight = nx;
							yRight = ny;
							hRight = pData[index];
							nearRight = i + j;
							break;               // Y軸の走査ループを抜け出す
						}
					}
				}
			}
			// y の左右の近傍の高さを取得(yよりも上側の近傍位置を c=(c1,c2), yより下側の近傍位置を d=(d1,d2) として取得)
			int xUp = -1;
			double hUp = double.NaN;
			int nearUp = int.MaxValue;
			// The Up and Down searches run along the row instead: nx = x - i toward column 0 (and
			// x + i in the next loop), checking rows y-j and y+j up to judgmentMarginY. Only the
			// column and height are kept, because the estimate over x needs no row.
			for (int i = 1; i <= searchLimitX; i++) {
				if (i > nearUp) {
					break;
				}
				int nx = x - i;
				if (nx < 0) {
					break;
				}
				int ny = y;
				int index = ((imageHeight - 1 - ny) * imageWidth) + nx;
				if (pMask[index] == 255) {
					xUp = nx;
					hUp = pData[index];
					nearUp = i;
					continue;
				}

				for (int j = 1; j <= judgmentMarginY; j++) {
					if (j + i > nearUp) {
						break;
					}
					ny = y - j;
					if (ny >= 0) {
						index = ((imageHeight - 1 - ny) * imageWidth) + nx;
						if (pMask[index] == 255) {
							xUp = nx;
							hUp = pData[index];
							nearUp = j + i;
							break;				// X軸の走査ループを抜け出す
						}
					}
					ny = y + j;
					if (ny < imageHeight) {
						index = ((imageHeight - 1 - ny) * imageWidth) + nx;
						if (pMask[index] == 255) {
							xUp = nx;
							hUp = pData[index];
							nearUp = j + i;
							break;				// X軸の走査ループを抜け出す
						}
					}
				}
			}
			int xDown = -1;
			double hDown = double.NaN;
			int nearDown = int.MaxValue;
			// Mirror of the previous search, toward the last column.
			for (int i = 1; i <= searchLimitX; i++) {
				if (i > nearDown) {
					break;
				}
				int nx = x + i;
				if (nx >= imageWidth) {
					break;
				}
				int ny = y;
				int index = ((imageHeight - 1 - ny) * imageWidth) + nx;
				if (pMask[index] == 255) {
					xDown = nx;
					hDown = pData[index];
					nearDown = i;
					continue;
				}

				for (int j = 1; j <= judgmentMarginY; j++) {
					if (j + i > nearDown) {
						break;
					}
					ny = y - j;
					if (ny >= 0) {
						index = ((imageHeight - 1 - ny) * imageWidth) + nx;
						if (pMask[index] == 255) {
							xDown = nx;
							hDown = pData[index];
							nearDown = j + i;
							break;				// X軸の走査ループを抜け出す
						}
					}
					ny = y + j;
					if (ny < imageHeight) {
						index = ((imageHeight - 1 - ny) * imageWidth) + nx;
						if (pMask[index] == 255) {
							xDown = nx;
							hDown = pData[index];
							nearDown = j + i;
							break;				// X軸の走査ループを抜け出す
						}
					}
				}
			}
			#endregion

			#region 線形補完値を算出する

			double yHs = double.NaN;
			// The estimate along y needs both row-direction hits. LinearFunctionD is built from
			// (yLeft, hLeft) and (yRight, hRight) and evaluated at y; the estimate along x is
			// built the same way from the column hits.
			if (xLeft >= 0 && xRight >= 0) {
				LinearFunctionD lfy = new LinearFunctionD(yLeft, hLeft, yRight, hRight);
				yHs = lfy.Calc(y);
			}
			double xHs = double.NaN;
			if (xUp >= 0 && xDown >= 0) {
				LinearFunctionD lfx = new LinearFunctionD(xUp, hUp, xDown, hDown);
				xHs = lfx.Calc(x);
			}

			// If both estimates exist, their mean is returned; if only one exists, it is returned
			// alone.
			if (!double.IsNaN(yHs) && !double.IsNaN(xHs)) {
				return (xHs + yHs) / 2;
			} else if (!double.IsNaN(yHs)) {
				return yHs;
			} else if (!double.IsNaN(xHs)) {
				return xHs;
			} else {
				// With no complete pair, one hit from each axis is averaged: the Up hit or else
				// the Down hit, together with the Left hit or else the Right hit. For example, hUp
				// 12 and hRight 8 give 10. If either axis found nothing, the result is NaN.
				double slope = (xUp >= 0) ? hUp : ((xDown >= 0) ? hDown : double.NaN);
				double intercept = (xLeft >= 0) ? hLeft : ((xRight >= 0) ? hRight : double.NaN);
				if (!double.IsNaN(slope) && !double.IsNaN(intercept)) {
					return (slope + intercept) / 2;
				} else {
					return double.NaN;
				}
			}
			#endregion
		}
		#endregion
	}
}
