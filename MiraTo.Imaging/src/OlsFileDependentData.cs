/*
 * Holds the metadata of one OLS file and owns an optional native height image. The pointer is
 * freed in Dispose unless the second constructor was given destroyImage false, or
 * ExtractHeightImageDataPtr has handed the pointer to the caller. SetHeightImage takes width,
 * height and height format from the native image header. The persister fills the other fields from
 * the file header or sets them while saving.
 */
using System;

namespace MiraTo.Imaging
{
	/// <summary>
	/// OLS 形式ファイル (テクスチャ画像と高さ画像) の依存情報です。高さ画像はこのクラスが保持します。
	/// </summary>
	public class OlsFileDependentData : IFormatDependentData, IDisposable
	{
		/// <summary>
		/// Native height image; IntPtr.Zero when there is none, after ExtractHeightImageDataPtr and
		/// after Dispose.
		/// </summary>
		private IntPtr heightImage;

		// Dispose で高さ画像を解放するかどうか
		private bool destroyImage = true;

		/// <summary>
		/// Neither constructor sets this; OlsFilePersister.ReadHeader fills it from the file.
		/// </summary>
		internal JaldanixPixelFormat TexturePixelFormat;

		// 高さ画像のないファイルでは -1
		internal JaldanixPixelFormat HeightPixelFormat = (JaldanixPixelFormat)(-1);

		public OlsFileDependentData()
		{
			// The default Z calibration has coefficient B of 1 and unit Dummy, so one raw step is
			// one height unit and the data counts as uncalibrated.
			JaldanixCalibration c = new JaldanixCalibration();
			c.Coefficient.B = 1;
			c.Unit = JaldanixCalibrationUnit.Dummy;
			HeightImageGCalibration = c;
			Zoom = 100;
		}

		/// <summary>
		/// 保存用に高さ画像と画像説明を持つ依存情報を作ります。destroyImage が false なら高さ画像を解放しません。
		/// </summary>
		public OlsFileDependentData(IntPtr heightImage, string imageDescription, bool destroyImage)
			: this()
		{
			// this() has already set the defaults; SetHeightImage reads the native header, so
			// heightImage must point to valid image data.
			SetHeightImage(heightImage);
			ImageDescription = imageDescription;
			this.destroyImage = destroyImage;
		}

		/// <summary>
		/// Frees only an owned, non-zero pointer, then clears it, so a second call frees nothing.
		/// </summary>
		public void Dispose()
		{
			if (destroyImage && heightImage != IntPtr.Zero) {
				VSImaginDLL.JaldanixFreeImageData(heightImage);
			}
			heightImage = IntPtr.Zero;
		}

		internal void SetHeightImage(IntPtr image)
		{
			heightImage = image;
			// Width and height come from the height image and overwrite any values read from a
			// file header.
			ImageData d = ImageDataUtil.PtrToStruct(image);
			ImageWidth = d.Width;
			ImageHeight = d.Height;
			HeightPixelFormat = d.PixelFormat;
		}

		/// <summary>
		/// 高さ画像の所有を手放してポインタを返します。
		/// </summary>
		public IntPtr ExtractHeightImageDataPtr()
		{
			// After this the caller owns the image, and Dispose will not free it.
			IntPtr p = heightImage;
			heightImage = IntPtr.Zero;
			return p;
		}

		/// <summary>高さ画像 (16 ビットグレー) のポインタ。</summary>
		public IntPtr HeightImagePointer { get { return heightImage; } }

		public int ImageWidth { get; internal set; }

		public int ImageHeight { get; internal set; }

		/// <summary>カラー画像ファイル名。</summary>
		public string ColorImageFileName { get; set; }

		/// <summary>画像説明。</summary>
		public string ImageDescription { get; internal set; }

		/// <summary>高さ画像の画素値の範囲 (保存時に計算されます)。</summary>
		public VsRange HeightImageRange { get; internal set; }

		/// <summary>テクスチャ画像の画素値の範囲 (保存時に計算されます)。</summary>
		public VsRange IntensityRange { get; internal set; }

		/// <summary>高さ (Z) のキャリブレーション。A がオフセット、B が 1 段あたりの高さです。単位 Dummy は未校正です。</summary>
		public JaldanixCalibration HeightImageGCalibration { get; set; }

		/// <summary>XY (テクスチャ) のキャリブレーション。</summary>
		public JaldanixSimpleCalibration IntensityCalibration { get; set; }

		/// <summary>拡大表示の倍率 (%)。ファイルには保存されません。</summary>
		public double Zoom { get; set; }
	}
}
