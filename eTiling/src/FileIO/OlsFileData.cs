/*
 * Wraps one OLS measurement: a texture image plus a dependent-data object (odd) that holds the
 * height image, the calibrations, the intensity and height ranges, the description and the zoom.
 * Data comes in either by loading a file through OlsFilePersister or by wrapping existing texture
 * and height buffers in the pointer constructor. A file can be loaded in full, texture-only, or as
 * dependent data only through Load3DDataInfo. Save writes the texture and odd back together. Every
 * Load variant first calls ClearData, so one instance can be reloaded, and destroyImage decides
 * whether ClearData detaches the buffers before disposing them. The calibration getters convert to
 * micrometres and fall back to 1 and "pixel" when the height calibration unit is Dummy.
 */
using System;
using MiraTo;
using MiraTo.Imaging;
using MiraTo.Imaging.Persister;
using System.Drawing;
using System.Drawing.Imaging;

namespace eTiling.FileIO {
	using Calibration = MiraTo.Imaging.Calibration;
	/// <summary>
	///  OLSファイルにアクセスします。
	/// </summary>
	internal class OlsFileData : IDisposable {
		#region フィールド
		/// <summary>
		/// ファイルデータアクセスクラス
		/// </summary>
		private OlsFileDependentData odd = null;
		/// <summary>
		/// テクスチャ画像情報
		/// </summary>
		private JaldanixImageData textureImage = null;
		/// <summary>
		/// Image size is cached at each load. It comes from the texture in the private Load, and
		/// from odd in the pointer constructor and in Load3DDataInfo. ImageWidth and ImageHeight
		/// return these cached values, and the format conversion sizes its new buffer with them.
		/// </summary>
		private int width;
		private int height;
		/// <summary>
		/// OlsFileDependentDataのDestroyImageのフラグがtrueならばtrue
		/// </summary>
		private bool destroyImage = true;
		#endregion

		#region コンストラクタ/デストラクタ
		/// <summary>
		/// OlsFileData クラスの新しいインスタンスを初期化します。
		/// </summary>
		public OlsFileData() {
		}
		/// <summary>
		/// OlsFileData クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="textureImage">テクスチャ</param>
		/// <param name="heightImage">Z軸情報(高さ画像)</param>
		/// <param name="imageDescription">画像説明</param>
		public OlsFileData(IntPtr textureImage, IntPtr heightImage, string imageDescription) {
			// With destroyImage false, ClearData calls Release and ExtractHeightImageDataPtr
			// before Dispose. That is the same hand-off the Extract methods perform, so the
			// wrappers built here are detached from the caller's buffers before they are disposed.
			destroyImage = false;
			// textureImageは外部でGlobalAllocした上でcacheに入れてそのままのアドレスで渡される保証がないので、
			// テクスチャ画像（8bitグレースケールでも3Byt/pixelでも位置大丈夫）、
			// 高さ画像（16bitグレースケール）でVsiImageDataを生成しなおす。
			// これらはOlsFileDependentDataやOlsFileDependentDataのデストラクタで解放する際にはGlobalFree(IntPtr)されない。
			JaldanixImageData textureImageData = new JaldanixImageData(textureImage, false);
			this.textureImage = textureImageData;

			// Width and height are taken from the height image only, so the caller must pass a
			// texture of the same size; nothing here compares the two.
			OlsFileDependentData oslFull = new OlsFileDependentData(heightImage, imageDescription, false);
			this.odd = oslFull;
			width = oslFull.ImageWidth;
			height = oslFull.ImageHeight;
		}

		/// <summary>
		/// このインスタンスが保持しているすべてのリソースを破棄します。
		/// </summary>
		public void Dispose() {
			ClearData();
		}

		/// <summary>
		/// Shared teardown for Dispose and for every Load variant. Each field is nulled after
		/// disposal, so a second call does nothing.
		/// </summary>
		private void ClearData() {
			if (this.textureImage != null) {
				if (!destroyImage) {
					textureImage.Release();
				}
				textureImage.Dispose();
				textureImage = null;
			}
			if (this.odd != null) {
				if (!destroyImage) {
					odd.ExtractHeightImageDataPtr();
				}
				odd.Dispose();
				odd = null;
			}
		}
		#endregion

		#region プロパティ
		/// <summary>
		/// テクスチャ画像データのアドレスを取得します。
		/// </summary>
		public IntPtr TextureImage {
			get {
				// Throws NullReferenceException when no texture is held, for example after
				// Load3DDataInfo or ExtractTextureImage.
				return textureImage.ImageDataPointer;
			}
		}

		public JaldanixPixelFormat TextureImagePixelFormat {
			get {
				return textureImage.PixelFormat;
			}
		}

		/// <summary>
		/// カラー画像ファイル名を取得または設定します。
		/// </summary>
		public string ColorImageFileName {
			get { return odd.ColorImageFileName; }
			set { odd.ColorImageFileName = value; }
		}

		/// <summary>
		/// 高さ画像データのアドレスを取得します。
		/// </summary>
		public IntPtr HeightImage {
			get {
				return odd.HeightImagePointer;
			}
		}
		/// <summary>
		/// 画像の横幅を取得します。
		/// </summary>
		public int ImageWidth {
			get {
				return width;
			}
		}
		/// <summary>
		/// 画像の縦幅を取得します。
		/// </summary>
		public int ImageHeight {
			get {
				return height;
			}
		}
		/// <summary>
		/// 高さ画像データの最小値を取得します。
		/// </summary>
		public int HeightMin {
			get { return odd.HeightImageRange.Lo; }
		}
		/// <summary>
		/// 高さ画像データの最大値を取得します。
		/// </summary>
		public int HeightMax {
			get { return odd.HeightImageRange.Hi; }
		}

		/// <summary>
		/// テクスチャデータの最小値を取得設定します。
		/// </summary>
		public int TextureMin {
			get { return odd.IntensityRange.Lo; }
		}
		/// <summary>
		/// テクスチャデータの最大値を取得設定します。
		/// </summary>
		public int TextureMax {
			get { return odd.IntensityRange.Hi; }
		}
		/// <summary>
		/// CTリアルデータの最小値を取得設定します。
		/// ロードしたOLS画像のiniファイルがHeightScanの形式出ない場合には値は変更されません。
		/// </summary>
		public double RealLowPos {
			get {
				// The Dummy unit means the height calibration carries no physical scale, and 1.0
				// is returned as ZCalib does. Otherwise coefficient A, the offset that
				// SetZCalibration writes, is converted to micrometres.
				if (odd.HeightImageGCalibration.Unit == JaldanixCalibrationUnit.Dummy) {
					return 1.0;
				} else {
					return Calibration.ConvertUnit(odd.HeightImageGCalibration.Coefficient.A, odd.HeightImageGCalibration.Unit, JaldanixCalibrationUnit.um);
				}
			}
			set {
				// The calibration is read, A is changed, and the calibration is assigned back, so
				// the update goes through odd's HeightImageGCalibration setter. The value is
				// stored as given, in the calibration's current unit, not converted from
				// micrometres.
				JaldanixCalibration c = odd.HeightImageGCalibration;
				c.Coefficient.A = value;
				odd.HeightImageGCalibration = c;
			}
		}
		/// <summary>
		/// X方向のキャリブレーション幅を取得設定します。[um] 単位
		/// </summary>
		public double XCalib {
			get {
				// Only the intensity calibration is used for XY. It is converted to micrometres
				// from whatever unit SetXYCalibration stored.
				return Calibration.ConvertUnit(odd.IntensityCalibration.Coefficient, odd.IntensityCalibration.Unit, JaldanixCalibrationUnit.um);
			}
		}
		/// <summary>
		/// Y方向のキャリブレーション幅を取得設定します。[um] 単位
		/// </summary>
		public double YCalib {
			get {
				return XCalib; // 現時点でXとYの幅は変更できないようにしているのでこれで良い
			}
		}
		/// <summary>
		/// Z方向のキャリブレーション幅を取得設定します。[um] 単位
		/// ロードしたOLS画像のiniファイルがHeightScanの形式出ない場合には単位はpixelとなり、
		/// 値も1となります。
		/// </summary>
		public double ZCalib {
			get {
				if (odd.HeightImageGCalibration.Unit == JaldanixCalibrationUnit.Dummy) {
					return 1.0;
				} else {
					return Calibration.ConvertUnit(odd.HeightImageGCalibration.Coefficient.B, odd.HeightImageGCalibration.Unit, JaldanixCalibrationUnit.um);
				}
			}
		}
		/// <summary>
		/// X方向のキャリブレーション単位を取得設定します。[um]or[pixcel]
		/// </summary>
		public string XCalibUnit {
			get {
				return "um";
			}
		}
		/// <summary>
		/// Y方向のキャリブレーション単位を取得設定します。[um]or[pixcel]
		/// </summary>
		public string YCalibUnit {
			get {
				return "um";
			}
		}
		/// <summary>
		/// Z方向のキャリブレーション単位を取得設定します。[um]or[pixcel]
		/// </summary>
		public string ZCalibUnit {
			get {
				// The label matches ZCalib: "pixel" goes with the Dummy unit and the value 1.0,
				// and "um" goes with the converted coefficient B.
				if (odd.HeightImageGCalibration.Unit == JaldanixCalibrationUnit.Dummy) {
					return "pixel";
				} else {
					return "um";
				}
			}
		}
		/// <summary>
		/// 拡大表示の倍率(%)
		/// このクラス自身の保持し、ファイルの保存時には加味されない。
		/// </summary>
		public double Zoom {
			get {
				return odd.Zoom;
			}
			set {
				odd.Zoom = value;
			}
		}
		/// <summary>
		/// 画像の説明。この文字列を格納に失敗した時には空文字となる。
		/// </summary>
		public string ImageDescription {
			get {
				return odd.ImageDescription;
			}
		}
		#endregion

		#region パブリックメソッド
		/// <summary>
		/// ファイルからデータを読み込みます
		/// </summary>
		/// <param name="file">ファイルへのパス</param>
		public void Load(string file) {
			Load(file, true);
		}
		/// <summary>
		/// ファイルからデータを読み込みます。
		/// </summary>
		/// <param name="file">ファイルのパス</param>
		/// <param name="textureFormat">テクスチャフォーマット</param>
		public void Load(string file, JaldanixPixelFormat textureFormat) {
			Load(file, textureFormat, true);
		}
		/// <summary>
		/// ファイルから高さデータを読み込まずにデータを読み込みます
		/// </summary>
		/// <param name="file">ファイルへのパス</param>
		/// <param name="textureFormat">テクスチャフォーマット</param>
		public void LoadTextureImage(string file, JaldanixPixelFormat textureFormat) {
			Load(file, textureFormat, false);
		}

		/// <summary>
		/// Loads only the dependent data (ranges, calibrations, size) through LoadDependentData.
		/// textureImage stays null after ClearData, so the texture members need a later Load.
		/// </summary>
		public void Load3DDataInfo(string file) {
			ClearData();
			OlsFilePersister op = new OlsFilePersister();
			odd = op.LoadDependentData(file);
			width = odd.ImageWidth;
			height = odd.ImageHeight;
		}

		/// <summary>
		/// ファイルから画像のピクセルフォーマットを取得します。
		/// </summary>
		/// <param name="file">ファイルへのパス</param>
		/// <returns>画像のピクセルフォーマット</returns>
		public JaldanixPixelFormat LoadImageDataPixelFormat(string file) {
			OlsFilePersister op = new OlsFilePersister();
			return op.LoadImageDataPixelFormat(file);
		}
		/// <summary>
		/// ファイルにデータを保存します。
		/// </summary>
		/// <param name="file">ファイルへのパス</param>
		public void Save(string file) {
			// Passes the texture wrapper and odd exactly as held; after ExtractTextureImage the
			// texture argument is null.
			new OlsFilePersister().Save(file, this.textureImage, odd);
		}

		/// <summary>
		/// 読み込んだOLSファイルに含まれるテクスチャ画像データを引渡をコードで新たなVsiImageDataへのポインタを作成して抜き出す。
		/// TextureImagePointerを参照するとnullになり、このクラスは画像データ用メモリの解放処理を行うと、二重に解放することになり、不具合を起こす。
		/// </summary>
		/// <returns></returns>
		public IntPtr ExtractTextureImage() {
			// Returns IntPtr.Zero when there is nothing to hand out, including on a second call.
			if (this.textureImage == null) {
				return System.IntPtr.Zero;
			}
			try {
				// Release yields the pointer. The finally block then disposes and nulls the
				// wrapper even if Release throws, so a later ClearData skips the texture.
				return this.textureImage.Release();
			} finally {
				this.textureImage.Dispose();
				this.textureImage = null;
			}
		}

		/// <summary>
		/// 読み込んだOLSファイルに含まれる高さ画像データを引渡をコードで新たなVsiImageDataへのポインタを作成して抜き出す。
		/// HeightImagePointerを参照するとnullになり、このクラスは画像データ用メモリの解放処理を行うと、二重に解放することになり、不具合を起こす。
		/// </summary>
		/// <returns></returns>
		public IntPtr ExtractHeightImage() {
			// Unlike ExtractTextureImage there is no null check, so odd must be loaded. odd itself
			// stays in place for the other properties.
			return this.odd.ExtractHeightImageDataPtr();
		}

		/// <summary>
		/// XY（テクスチャ）キャリブレーションを設定します。
		/// </summary>
		/// <param name="value">設定値</param>
		/// <param name="unit">単位</param>
		public void SetXYCalibration(double value, JaldanixCalibrationUnit unit) {
			JaldanixSimpleCalibration sc = new JaldanixSimpleCalibration();
			sc.Coefficient = value;
			sc.Unit = unit;
			this.odd.IntensityCalibration = sc;
		}

		/// <summary>
		/// Z（高さ）キャリブレーションを設定します。
		/// </summary>
		/// <param name="calib">設定値</param>
		/// <param name="offset">オフセット</param>
		/// <param name="unit">単位</param>
		public void SetZCalibration(double calib, double offset, JaldanixCalibrationUnit unit) {
			// 高さキャリブレーションを変える
			JaldanixCalibration c = new JaldanixCalibration();
			// B is the height per step and A is the offset. ZCalib reads B and RealLowPos reads A,
			// both converted to micrometres.
			c.Coefficient.B = calib;
			c.Coefficient.A = offset;
			c.Unit = unit;
			this.odd.HeightImageGCalibration = c;
		}
		#endregion

		#region プライベートメソッド
		private void Load(string file, bool loadHeightData) {
			ClearData();

			odd = new OlsFileDependentData();
			OlsFilePersister op = new OlsFilePersister();
			// loadHeightData chooses between the full Load (texture plus height data) and
			// LoadImageData (texture only). Both receive the fresh odd created just above.
			textureImage = (JaldanixImageData)(loadHeightData ? op.Load(file, odd) : op.LoadImageData(file, odd));
			width = textureImage.Width;
			height = textureImage.Height;
		}
// VPro5 3DモードのMapTrackerで使用 RGBカラー画像をグレースケールに変換して読み込ませるために使用
//           （RGB画像は圧迫感があること、Imageset-->Bitmap-->JaldanixImageDataへ変換する手間が道中で不要なため）
		private void Load(string file, JaldanixPixelFormat textureFormat, bool loadHeightData) {
			Load(file, loadHeightData);
			// When the texture is already in the requested format, it is kept as loaded.
			if (textureImage.PixelFormat == textureFormat) {
				return;
			}
			// Only a 16-bit grayscale texture can be converted. Any other mismatched format
			// throws, with the loaded data left in place.
			if (textureImage.PixelFormat != JaldanixPixelFormat.Format16bppGrayScale) {
				throw new InvalidOperationException(string.Format("textureImage is {0}", textureImage.PixelFormat));
			}
			switch (textureFormat) {
			case JaldanixPixelFormat.Format8bppGrayScale:
			case JaldanixPixelFormat.Format24bppRGB: {
					JaldanixImageData src = textureImage;
					// The source is taken out of the field and disposed in the finally block
					// whatever happens, so on success the field holds only the converted image.
					textureImage = null;
					try {
						// The buffer is allocated with the cached width and height in the target
						// format, and a zero pointer is reported as OutOfMemoryException.
						IntPtr pi = VSImaginDLL.JaldanixAllocImageData(width, height, textureFormat);
						if (pi == IntPtr.Zero) {
							throw new OutOfMemoryException();
						}
						try {
							textureImage = new JaldanixImageData(pi);
						} catch {
							VSImaginDLL.JaldanixFreeImageData(pi);
						}

						// Scaling uses the file's intensity range rather than the actual pixel
						// minimum and maximum. Each 16-bit value v becomes (v - lo) * 255 / range
						// with integer division. For example, lo 100, hi 1100 and v 600 give 500 *
						// 255 / 1000 = 127.
						int hi = this.odd.IntensityRange.Hi;
						int lo = this.odd.IntensityRange.Lo;
						// A range of 0, where Hi equals Lo, is treated as 1 so the integer
						// division below does not divide by zero.
						int range = hi - lo;
						if (range == 0) {
							range = 1;
						}
						unsafe {
							byte* ai0 = (byte*)textureImage.Scan0.ToPointer();
							byte* bi0 = (byte*)src.Scan0.ToPointer();
							if (textureFormat == JaldanixPixelFormat.Format8bppGrayScale) {
								for (int i = 0; i < src.Height; i++) {
									// Rows are addressed through each image's own Stride, because
									// the 8-bit and 16-bit rows can be padded differently. The
									// source row is read as ushort.
									byte* ai = ai0 + i * textureImage.Stride;
									ushort* bi = (ushort*)(bi0 + i * src.Stride);
									for (int j = 0; j < textureImage.Width; j++) {
										byte a = (byte)(((bi[j] - lo) * 255) / range);
										*ai = a;
										ai++;
									}
								}
							} else if (textureFormat == JaldanixPixelFormat.Format24bppRGB) {
								for (int i = 0; i < src.Height; i++) {
									byte* ai = ai0 + i * textureImage.Stride;
									ushort* bi = (ushort*)(bi0 + i * src.Stride);
									for (int j = 0; j < textureImage.Width; j++) {
										byte a = (byte)(((bi[j] - lo) * 255) / range);
										*ai = a;
										// The 24bpp output repeats the gray byte in all three
										// channels, giving a gray image in RGB layout.
										ai[1] = a;
										ai[2] = a;
										ai += 3;
									}
								}
							}
						}
					} finally {
						src.Dispose();
					}
					break;
				}
			default:
				// Requested formats other than 8bpp gray and 24bpp RGB are rejected, after the
				// file has already been loaded.
				throw new ArgumentException();
			}
		}
		#endregion
	}
}
