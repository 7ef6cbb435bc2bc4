/*
	OLS形式ファイルパーシスター
	The microscope's OLS layout is not known here. This persister reads and writes its own layout
	(little-endian, BinaryWriter): "eTilingOLS1", width, height, texture format, height format (-1 =
	none), XY calibration (double, unit), Z calibration (type, A..E, unit, minus flag), intensity
	range, height range (Lo, Hi), colour file name, description, then the texture rows and the
	height rows top row first, width * bytes per pixel bytes each.
*/
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Persister
{
	/// <summary>
	/// OLS形式ファイルの入出力を行います。
	/// </summary>
	public class OlsFilePersister : IJaldanixImagePersister
	{
		/// <summary>
		/// BinaryWriter.Write(string) writes a length prefix before the text, and ReadHeader reads
		/// it back with ReadString and compares the whole string.
		/// </summary>
		private const string Magic = "eTilingOLS1";

		/// <summary>
		/// 画像を読まずに依存情報だけを読み込みます。
		/// </summary>
		public OlsFileDependentData LoadDependentData(string fileName)
		{
			// Only the header is read; the pixel rows after it are never touched.
			OlsFileDependentData odd = new OlsFileDependentData();
			using (BinaryReader r = new BinaryReader(File.OpenRead(fileName))) {
				ReadHeader(r, odd);
			}
			return odd;
		}

		/// <summary>
		/// テクスチャ画像のピクセルフォーマットを取得します。
		/// </summary>
		public JaldanixPixelFormat LoadImageDataPixelFormat(string fileName)
		{
			// Reads and parses the whole header just to return this one field.
			return LoadDependentData(fileName).TexturePixelFormat;
		}

		/// <summary>
		/// テクスチャ画像と依存情報を読み込みます。高さ画像は読みません。
		/// </summary>
		public IJaldanixImage LoadImageData(string fileName, OlsFileDependentData dependentData)
		{
			// loadHeight is false, so height rows are skipped even when the file has them, and the
			// height pointer in dependentData is left as it was.
			return Load(fileName, dependentData, false);
		}

		/// <summary>
		/// テクスチャ画像を返し、高さ画像と依存情報を dependentData へ読み込みます。
		/// </summary>
		public IJaldanixImage Load(string fileName, IFormatDependentData dependentData)
		{
			OlsFileDependentData odd = (OlsFileDependentData)dependentData;
			// With a null argument a temporary object collects the header and the height image is
			// not loaded, because no caller would own it.
			return Load(fileName, odd ?? new OlsFileDependentData(), odd != null);
		}

		private IJaldanixImage Load(string fileName, OlsFileDependentData odd, bool loadHeight)
		{
			using (BinaryReader r = new BinaryReader(File.OpenRead(fileName))) {
				ReadHeader(r, odd);
				// Texture rows follow the header directly and height rows follow the texture rows,
				// so this read order must match Save.
				JaldanixImageData texture = ReadImage(r, odd.ImageWidth, odd.ImageHeight, odd.TexturePixelFormat);
				if (loadHeight && odd.HeightPixelFormat != (JaldanixPixelFormat)(-1)) {
					// The IntPtr returned by Release is stored in odd, and odd's Dispose frees it
					// by default. The height image is read at the texture's width and height.
					odd.SetHeightImage(ReadImage(r, odd.ImageWidth, odd.ImageHeight, odd.HeightPixelFormat).Release());
				}
				return texture;
			}
		}

		/// <summary>
		/// テクスチャ画像と dependentData の高さ画像を保存します。画素値の範囲はここで計算して dependentData にも入れます。
		/// </summary>
		public void Save(string fileName, IJaldanixImage image, IFormatDependentData dependentData)
		{
			JaldanixImageData texture = (JaldanixImageData)image;
			OlsFileDependentData odd = (OlsFileDependentData)dependentData;
			IntPtr height = odd.HeightImagePointer;
			// The ranges are computed before writing and kept in odd, so the caller sees the saved
			// values. Without a height image, HeightImageRange keeps its old value and is still
			// written.
			odd.IntensityRange = GetRange(texture.ImageDataPointer);
			if (height != IntPtr.Zero) {
				odd.HeightImageRange = GetRange(height);
			}
			using (BinaryWriter w = new BinaryWriter(File.Create(fileName))) {
				JaldanixCalibration c = odd.HeightImageGCalibration;
				w.Write(Magic);
				w.Write(texture.Width);
				w.Write(texture.Height);
				w.Write((int)texture.PixelFormat);
				// -1 marks a file without a height image; this matches the default
				// HeightPixelFormat and the check in Load.
				w.Write(height == IntPtr.Zero ? -1 : (int)ImageDataUtil.PtrToStruct(height).PixelFormat);
				w.Write(odd.IntensityCalibration.Coefficient);
				w.Write((int)odd.IntensityCalibration.Unit);
				w.Write((int)c.Type);
				// The coefficients are written in order A to E, and ReadHeader reads them in the
				// same order, so the two must change together.
				foreach (double v in new double[] { c.Coefficient.A, c.Coefficient.B, c.Coefficient.C, c.Coefficient.D, c.Coefficient.E }) {
					w.Write(v);
				}
				w.Write((int)c.Unit);
				w.Write(c.IsEnableMinus);
				foreach (VsRange v in new VsRange[] { odd.IntensityRange, odd.HeightImageRange }) {
					w.Write(v.Lo);
					w.Write(v.Hi);
				}
				// BinaryWriter.Write(string) rejects null, so null names are written as empty
				// strings and load back as "" rather than null.
				w.Write(odd.ColorImageFileName ?? "");
				w.Write(odd.ImageDescription ?? "");
				// Each image is written with its own header size, but Load reads both at the
				// texture size, so the height image must have the same width and height as the
				// texture.
				WriteImage(w, texture.ImageDataPointer);
				if (height != IntPtr.Zero) {
					WriteImage(w, height);
				}
			}
		}

		private static void ReadHeader(BinaryReader r, OlsFileDependentData odd)
		{
			// A wrong magic string throws the image format error before any other field is read.
			if (r.ReadString() != Magic) {
				throw new JaldanixException(JaldanixException.Errors.IDS_E_E_IMAGE_FROMAT_INVALID);
			}
			odd.ImageWidth = r.ReadInt32();
			odd.ImageHeight = r.ReadInt32();
			odd.TexturePixelFormat = (JaldanixPixelFormat)r.ReadInt32();
			odd.HeightPixelFormat = (JaldanixPixelFormat)r.ReadInt32();
			JaldanixSimpleCalibration s = new JaldanixSimpleCalibration();
			s.Coefficient = r.ReadDouble();
			s.Unit = (JaldanixCalibrationUnit)r.ReadInt32();
			odd.IntensityCalibration = s;
			JaldanixCalibration c = new JaldanixCalibration();
			c.Type = (JaldanixEquationTypes)r.ReadInt32();
			c.Coefficient.A = r.ReadDouble();
			c.Coefficient.B = r.ReadDouble();
			c.Coefficient.C = r.ReadDouble();
			c.Coefficient.D = r.ReadDouble();
			c.Coefficient.E = r.ReadDouble();
			c.Unit = (JaldanixCalibrationUnit)r.ReadInt32();
			c.IsEnableMinus = r.ReadBoolean();
			odd.HeightImageGCalibration = c;
			// The first constructor argument is Lo, matching the Lo-then-Hi order that Save
			// writes.
			odd.IntensityRange = new VsRange(r.ReadInt32(), r.ReadInt32());
			odd.HeightImageRange = new VsRange(r.ReadInt32(), r.ReadInt32());
			odd.ColorImageFileName = r.ReadString();
			odd.ImageDescription = r.ReadString();
		}

		private static JaldanixImageData ReadImage(BinaryReader r, int width, int height, JaldanixPixelFormat format)
		{
			// The row length comes from the native header's BytesPerPixel for this format, and row
			// padding (stride) is not stored in the file.
			JaldanixImageData image = new JaldanixImageData(width, height, format);
			ImageData d = ImageDataUtil.PtrToStruct(image.ImageDataPointer);
			for (int y = 0; y < height; y++) {
				// For example, width 640 at 2 bytes per pixel reads 1280 bytes per row. At end of
				// file ReadBytes returns fewer bytes, and only those are copied.
				byte[] line = r.ReadBytes(width * d.BytesPerPixel);
				Marshal.Copy(line, 0, Row(d, y), line.Length);
			}
			return image;
		}

		private static void WriteImage(BinaryWriter w, IntPtr image)
		{
			ImageData d = ImageDataUtil.PtrToStruct(image);
			// One buffer is reused for every row and holds only pixel bytes, without stride
			// padding.
			byte[] line = new byte[d.Width * d.BytesPerPixel];
			for (int y = 0; y < d.Height; y++) {
				Marshal.Copy(Row(d, y), line, 0, line.Length);
				w.Write(line);
			}
		}

		// y 行目 (上から) の先頭
		private static IntPtr Row(ImageData d, int y)
		{
			// The file always stores rows top first. With a BottomLeft image of height 480, file
			// row 0 maps to memory row 479; UpperLeft rows map one to one.
			return d.Scan0 + (d.Origin == JaldanixOrigin.BottomLeft ? d.Height - 1 - y : y) * d.Stride;
		}

		// 8/16 ビット整数画像の全チャンネルの最小値と最大値
		private static unsafe VsRange GetRange(IntPtr image)
		{
			ImageData d = ImageDataUtil.PtrToStruct(image);
			// A format whose maximum value is above 255 is read as 16-bit values.
			// JaldanixGetMaxVal returns 0 for an unknown format, so that format is scanned as
			// bytes. n counts channel values per row: width 100 BGR at 3 bytes gives 300, width
			// 100 16-bit gray gives 100.
			bool wide = VSImaginDLL.JaldanixGetMaxVal(d.PixelFormat) > 255;
			int n = d.Width * d.BytesPerPixel / (wide ? 2 : 1);
			// The range starts inverted so the first value sets both ends. An image with no pixels
			// returns (int.MaxValue, int.MinValue).
			VsRange range = new VsRange(int.MaxValue, int.MinValue);
			for (int y = 0; y < d.Height; y++) {
				byte* p = (byte*)Row(d, y);
				for (int i = 0; i < n; i++) {
					int v = wide ? ((ushort*)p)[i] : p[i];
					range.Lo = Math.Min(range.Lo, v);
					range.Hi = Math.Max(range.Hi, v);
				}
			}
			return range;
		}
	}
}
