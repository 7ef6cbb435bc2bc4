/*
 * Reads and writes a binary measurement-image file made of fixed-layout structures that are
 * marshalled straight from and to the stream. The constructor reads the header, offset table,
 * condition blocks and combine block, plus the raw title and lens string bytes, and keeps them.
 * Each image accessor later reopens the file by name and seeks to an offset from the stored table.
 * Image reads return an unmanaged buffer holding a BITMAPINFOHEADER followed by bottom-up pixel
 * rows, which the caller frees with ReleaseDib. Save uses a loaded instance as a template,
 * computes a new offset table by summing block sizes, then writes the blocks in that same order so
 * the offsets match.
 */
using System;

using System.IO;
using System.Runtime.InteropServices;

using System.Drawing;

using MiraTo;
using MiraTo.Imaging;

using eTiling.Logging;

namespace eTiling.Imaging
{
	/// <summary>
	/// Vk3 File.
	/// </summary>
	unsafe class Vk3
	{
		/// <summary>
		/// Thumbnail portion.
		/// </summary>
		const int ThumbnailWidth = 196;
		const int ThumbnailHeight = 147;
		/// <summary>
		/// Byte size of one 24-bit thumbnail with no row padding: 196 * 147 * 3 = 86,436.
		/// </summary>
		public const int ThumbnailSize = 196 * 147 * 3;

		/// <summary>
		/// Header version at or above which a second condition block follows the first; the
		/// constructor and Save both test it, so the read and write layouts agree.
		/// </summary>
		const uint Gen2Version = 0x01010000;

		/// <summary>
		/// Kept so each accessor can reopen the file; no stream stays open after construction.
		/// </summary>
		readonly string fileName;

		Vk3Header header;
		Vk3OffsetTable offset;
		Vk3ConditionBlock condition;
		Vk3ConditionBlock2 condition2;
		Vk3CombineBlock combine;

		/// <summary>
		/// Raw string payloads of two bytes per counted unit, written back unchanged by Save.
		/// </summary>
		readonly byte[] titleBytes;
		readonly byte[] lensBytes;

		/// <summary>
		/// When set, an extra offset table follows the first one and an extra condition block
		/// follows the condition blocks, both on read and on write.
		/// </summary>
		bool isVK4;
		Vk4OffsetTable vk4Offset;
		Vk4ConditionBlock vk4Condition;

		public Vk3(string _fileName, bool _isVK4)
		{
			 fileName = _fileName;
			 isVK4 = _isVK4;

			var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read); // no using for reentrant
			var br = new BinaryReader(stream);
			try
			{
				// Structures are read one after another from offset 0, so this order must match
				// the file: header, offset table, optional VK4 offset table, condition block,
				// optional second block, optional VK4 block.
				this.header = ReadStructure<Vk3Header>(stream);
				offset = ReadStructure<Vk3OffsetTable>(stream);

				if (isVK4)
				{
					vk4Offset = ReadStructure<Vk4OffsetTable>(stream);
				}

				this.condition = ReadStructure<Vk3ConditionBlock>(stream);
				if (this.header.Version >= Gen2Version)
				{
					this.condition2 = ReadStructure<Vk3ConditionBlock2>(stream);
				}
				if (isVK4)
				{
					vk4Condition = ReadStructure<Vk4ConditionBlock>(stream);
				}

				// The combine block is found through the offset table rather than by reading on
				// from the condition blocks.
				stream.Seek(offset.PatchWorkOffset, SeekOrigin.Begin);
				combine = ReadStructure<Vk3CombineBlock>(stream);

				stream.Seek(offset.StringDataOffset, SeekOrigin.Begin);
				uint titleCount = br.ReadUInt32();
				// The count is checked against half the remaining bytes: with 100 bytes left at
				// most 50 units fit, and a larger count throws InvalidDataException before any
				// allocation.
				if (titleCount > (stream.Length - stream.Position) / 2)
				{
					throw new InvalidDataException();
				}
				titleBytes = new byte[titleCount * 2];
				stream.Read(titleBytes, 0, titleBytes.Length);
				// The lens count sits directly after the title bytes.
				uint lensCount = br.ReadUInt32();
				if (lensCount > (stream.Length - stream.Position) / 2)
				{
					throw new InvalidDataException();
				}
				lensBytes = new byte[lensCount * 2];
				stream.Read(lensBytes, 0, lensBytes.Length);
			}
			finally
			{
				// br wraps this same stream, so closing the stream also ends its use.
				stream.Close();
			}
		}

		public Vk3Header Header { get { return header; } }
		public Vk3OffsetTable OffsetTable { get { return offset; } }
		public Vk3ConditionBlock ConditionBlock { get { return condition; } }
		public Vk3ConditionBlock2 ConditionBlock2 { get { return condition2; } }
		public Vk3CombineBlock CombineBlock { get { return combine; } }

		/// <summary>
		/// Scales ZLengthPerDigit by unit code: code 0 divides by 1e9, code 2 by 1e3, any other
		/// code by 1e6; for example 5000 with code 1 gives 0.005.
		/// </summary>
		public double ZCalibration
		{
			get
			{
				switch (condition.ZLengthUnit)
				{
					case 0:
						return condition.ZLengthPerDigit / 1.0e9;
					case 2:
						return condition.ZLengthPerDigit / 1.0e3;

					default:
						return condition.ZLengthPerDigit / 1.0e6;
				}
			}
		}

		/// <summary>
		/// Label paired with ZCalibration's unit code: 0 gives "mm", 2 gives "nm", anything else
		/// "um".
		/// </summary>
		public string ZCalibrationUnit
		{
			get
			{
				switch (condition.ZLengthUnit)
				{
					case 0:
						return "mm";
					case 2:
						return "nm";

					default:
					return "um";
				}
			}
		}

		/// <summary>
		/// Same scheme applied to XLengthPerPixel and XYLengthUnit; YLengthPerPixel is not
		/// consulted.
		/// </summary>
		public double XYCalibration
		{
			get
			{
				switch (condition.XYLengthUnit)
				{
					case 0:
						return condition.XLengthPerPixel / 1.0e9;
					case 2:
						return condition.XLengthPerPixel / 1.0e3;

					default:
						return condition.XLengthPerPixel / 1.0e6;
				}
			}
		}

		public string XYCalibrationUnit
		{
			get
			{
				switch (condition.XYLengthUnit)
				{
					case 0:
						return "mm";
					case 2:
						return "nm";

					default:
						return "um";
				}
			}
		}

		/// <summary>
		/// Reopens the file and reads the palette image header at Light0Offset only to return its
		/// palette, or null when the offset is zero; Save calls this when writing light blocks.
		/// </summary>
		public Vk3Palette[] LightPalette
		{
			get
			{
				var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				try
				{
					if (this.offset.Light0Offset != 0)
					{
						stream.Seek(this.offset.Light0Offset, SeekOrigin.Begin);
						var header = ReadStructure<Vk3PaletteImageHeader>(stream);
						return header.Palette;
					}
					else
					{
						return null;
					}
				}
				finally
				{
					stream.Close();
				}
			}
		}

		/// <summary>
		/// Same as LightPalette, but for the block at Height0Offset.
		/// </summary>
		public Vk3Palette[] HeightPalette
		{
			get
			{
				var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				try
				{

					if (this.offset.Height0Offset != 0)
					{
						stream.Seek(this.offset.Height0Offset, SeekOrigin.Begin);
						var header = ReadStructure<Vk3PaletteImageHeader>(stream);
						return header.Palette;
					}
					else
					{
						return null;
					}

				}
				finally
				{
					stream.Close();
				}
			}
		}

		/// <summary>
		/// Returns IntPtr.Zero when the block is absent; otherwise the buffer from ReadDib, which
		/// the caller frees with ReleaseDib.
		/// </summary>
		public IntPtr ReadColorDib(Rectangle clippingRect)
		{
			var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
			try
			{
				if (this.offset.ColorPeakOffset != 0)
				{
					stream.Seek(this.offset.ColorPeakOffset, SeekOrigin.Begin);
					var header = ReadStructure<Vk3ImageHeader>(stream);

					return ReadDib(header.Width, header.Height, header.SizeByte, header.BitDepth, header.Compression, clippingRect, stream);
				}
				else
				{
					return IntPtr.Zero;
				}
			}
			finally
			{
				stream.Close();
			}
		}

		public IntPtr ReadColorLightDib(Rectangle clippingRect)
		{
			var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
			try
			{
				if (this.offset.ColorLightOffset != 0)
				{
					stream.Seek(this.offset.ColorLightOffset, SeekOrigin.Begin);
					var header = ReadStructure<Vk3ImageHeader>(stream);

					return ReadDib(header.Width, header.Height, header.SizeByte, header.BitDepth, header.Compression, clippingRect, stream);
				}
				else
				{
					return IntPtr.Zero;
				}
			}
			finally
			{
				stream.Close();
			}
		}

		/// <summary>
		/// Light and height blocks start with the palette header, so that type is read here; this
		/// leaves the stream at the first pixel byte for ReadDib.
		/// </summary>
		public IntPtr ReadLightDib(Rectangle clippingRect)
		{
			var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
			try
			{
				if (this.offset.Light0Offset != 0)
				{
					stream.Seek(this.offset.Light0Offset, SeekOrigin.Begin);
					var header = ReadStructure<Vk3PaletteImageHeader>(stream);

					return ReadDib(header.Width, header.Height, header.SizeByte, header.BitDepth, header.Compression, clippingRect, stream);
				}
				else
				{
					return IntPtr.Zero;
				}
			}
			finally
			{
				stream.Close();
			}
		}

		public IntPtr ReadHeightDib(Rectangle clippingRect)
		{
			var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
			try
			{
				if (this.offset.Height0Offset != 0)
				{
					stream.Seek(this.offset.Height0Offset, SeekOrigin.Begin);
					var header = ReadStructure<Vk3PaletteImageHeader>(stream);

					return ReadDib(header.Width, header.Height, header.SizeByte, header.BitDepth, header.Compression, clippingRect, stream);
				}
				else
				{
					return IntPtr.Zero;
				}
			}
			finally
			{
				stream.Close();
			}
		}

		/// <summary>
		/// Frees buffers returned by the Read*Dib methods, which CreateDib allocates with
		/// AllocHGlobal.
		/// </summary>
		public void ReleaseDib(IntPtr _hDib)
		{
			Marshal.FreeHGlobal(_hDib);
		}

		/// <summary>
		/// _baseVk3 supplies the header, condition, combine block, palettes and strings; only the
		/// XY calibration and the offsets are recomputed.
		/// </summary>
		public static void Save(string _fileName, ImageData? _colorImage, ImageData? _colorLightImage,
			ImageData? _heightImage, ImageData? _lightImage,
			Vk3 _baseVk3,
			double _xyCalib, string _xyCalibUnit)
		{
			var stream = new FileStream(_fileName, FileMode.Create, FileAccess.ReadWrite);
			var bw = new BinaryWriter(stream);

			try
			{
				var thumbnail = Utility.MarshalPtrToImageData(JaldanixCommon.JaldanixAllocImageData(ThumbnailWidth, ThumbnailHeight, JaldanixPixelFormat.JaldanixPixelFormatBGR24));

				var oofset = _baseVk3.OffsetTable;
				var condition = _baseVk3.ConditionBlock;

				// pos starts at the end of the fixed structures: header, offset table, optional
				// VK4 offset table and condition block, then the optional blocks below are added.
				uint pos = (uint)(Marshal.SizeOf(_baseVk3.Header) + Marshal.SizeOf(_baseVk3.OffsetTable) + Marshal.SizeOf(_baseVk3.ConditionBlock));
				if (_baseVk3.isVK4)
				{
					pos = (uint)(Marshal.SizeOf(_baseVk3.Header) + Marshal.SizeOf(_baseVk3.OffsetTable) + Marshal.SizeOf(_baseVk3.vk4Offset) + Marshal.SizeOf(_baseVk3.ConditionBlock));
				}
				
				if (_baseVk3.Header.Version >= Gen2Version)
				{
					pos += (uint)Marshal.SizeOf(_baseVk3.ConditionBlock2);
				}
				if (_baseVk3.isVK4)
				{
					pos += (uint)Marshal.SizeOf(_baseVk3.vk4Condition);
				}
				// The combine block is placed right after the condition blocks.
				oofset.PatchWorkOffset = pos;

				pos += (uint)Marshal.SizeOf(_baseVk3.CombineBlock);
				// Offsets are handed out in the order the images are written below: color,
				// color-light, light, height, then their thumbnails in the same order. Changing
				// one order without the other makes offsets point at the wrong blocks.
				if (_colorImage.HasValue)
				{
					oofset.ColorPeakOffset = pos;
					pos += GetImageBlockSize(_colorImage.Value);
				}
				if (_colorLightImage.HasValue)
				{
					oofset.ColorLightOffset = pos;
					pos += GetImageBlockSize(_colorLightImage.Value);
				}
				if (_lightImage.HasValue)
				{
					oofset.Light0Offset = pos;
					pos += GetImageBlockSize(_lightImage.Value);
				}
				if (_heightImage.HasValue)
				{
					oofset.Height0Offset = pos;
					pos += GetImageBlockSize(_heightImage.Value);
				}

				// Every thumbnail, palette-based ones included, is written as 196x147 BGR24, so
				// each one takes the block size of this thumbnail image.
				if (_colorImage.HasValue)
				{
					oofset.ColorPeakThumbnailOffset = pos;
					pos += GetImageBlockSize(thumbnail);
				}
				if (_colorLightImage.HasValue)
				{
					oofset.ColorThumbnailOffset = pos;
					pos += GetImageBlockSize(thumbnail);
				}
				if (_lightImage.HasValue)
				{
					oofset.LightThumbnailOffset = pos;
					pos += GetImageBlockSize(thumbnail);
				}
				if (_heightImage.HasValue)
				{
					oofset.HeightThumbnailOffset = pos;
					pos += GetImageBlockSize(thumbnail);
				}

				// The string area holds two uint counts plus both byte arrays.
				oofset.StringDataOffset = pos;
				pos += (uint)(Marshal.SizeOf(typeof(uint)) * 2 + _baseVk3.titleBytes.Length + _baseVk3.lensBytes.Length);

				// The line-measure and line-thickness offsets are set to zero because those blocks
				// are not written.
				oofset.LineMeasureOffset = 0;
				oofset.LineThicknessOffset = 0;

				TraceLog.WriteLine("tail end {0}", pos);

				condition = _baseVk3.ConditionBlock;
				var xyCalib = _xyCalib;
				// Code 1 is the reader's default case, which divides by 1e6.
				uint xyUnit = 1;
				// Example: 0.5 "um" per pixel becomes 500,000 with unit 1, and XYCalibration
				// divides it back to 0.5. An unknown unit string leaves the value unscaled.
				switch (_xyCalibUnit)
				{
					case "nm":
						xyCalib *= 1.0e3;
						xyUnit = 2;
						break;
					case "um":
					case "μm":
						xyCalib *= 1.0e6;
						xyUnit = 1;
						break;
					case "mm":
						xyCalib *= 1.0e9;
						xyUnit = 0;
						break;
					case "cm":
						xyCalib *= 1.0e10;
						break;
					case "m":
						xyCalib *= 1.0e12;
						break;
					case "km":
						xyCalib *= 1.0e15;
						break;
					case "mil":
						xyCalib *= 2.54000508001016e7;
						break;
					case "inch":
						xyCalib *= 2.54000508001016e10;
						break;
				}
				// If the scaled value does not fit in a uint, the unscaled input is stored with
				// unit 1 instead.
				if (xyCalib > 0xffffffff)
				{
					xyCalib = _xyCalib;
					xyUnit = 1;
				}
				// The cast truncates the fraction toward zero.
				condition.XLengthPerPixel = (uint)xyCalib;
				condition.YLengthPerPixel = (uint)xyCalib;
				condition.XYLengthUnit = xyUnit;

				// This write order must mirror both the reader's order and the size sum used to
				// compute pos above.
				WriteObject(_baseVk3.Header, stream);
				WriteObject(oofset, stream);
				if (_baseVk3.isVK4)
				{
					WriteObject(_baseVk3.vk4Offset, stream);
				}
				WriteObject(condition, stream);
				if (_baseVk3.Header.Version >= Gen2Version)
				{
					WriteObject(_baseVk3.ConditionBlock2, stream);
				}
				if (_baseVk3.isVK4)
				{
					WriteObject(_baseVk3.vk4Condition, stream);
				}
				WriteObject(_baseVk3.CombineBlock, stream);

				if (_colorImage.HasValue)
				{
					WriteImage(_colorImage.Value, stream);
				}
				if (_colorLightImage.HasValue)
				{
					WriteImage(_colorLightImage.Value, stream);
				}
				if (_lightImage.HasValue)
				{
					// Palettes come from the base file's light and height blocks; each access
					// reopens that file, so it must still exist at its path.
					WriteImage(_lightImage.Value, stream, _baseVk3.LightPalette);
				}
				if (_heightImage.HasValue)
				{
					WriteImage(_heightImage.Value, stream, _baseVk3.HeightPalette);
				}

				if (_colorImage.HasValue)
				{
					WriteThumbnail(_colorImage.Value, stream);
				}
				if (_colorLightImage.HasValue)
				{
					WriteThumbnail(_colorLightImage.Value, stream);
				}
				if (_lightImage.HasValue)
				{
					WriteThumbnail(_lightImage.Value, stream, _baseVk3.LightPalette);
				}
				if (_heightImage.HasValue)
				{
					WriteThumbnail(_heightImage.Value, stream, _baseVk3.HeightPalette);
				}

				// Counts are written in two-byte units, matching what the constructor reads.
				bw.Write((uint)_baseVk3.titleBytes.Length / 2);
				stream.Write(_baseVk3.titleBytes, 0, _baseVk3.titleBytes.Length);
				bw.Write((uint)_baseVk3.lensBytes.Length / 2);
				stream.Write(_baseVk3.lensBytes, 0, _baseVk3.lensBytes.Length);
			}
			finally
			{
				stream.Close();
			}
		}

		/// <summary>
		/// Writes a plain image header and then the rows. Size is Width*Height*BytesPerPixel and
		/// bit depth is BytesPerPixel*8; for example a 196x147 BGR24 thumbnail gives SizeByte
		/// 86,436 and BitDepth 24. Two- and four-byte pixels get fixed compression codes, and other
		/// depths get 0.
		/// </summary>
		static void WriteImage(ImageData _image, Stream _stream)
		{
			var hdr = new Vk3ImageHeader();

			hdr.Width = (int)_image.Width;
			hdr.Height = (int)_image.Height;
			hdr.SizeByte = (int)(_image.Width * _image.Height * _image.BytesPerPixel);
			hdr.BitDepth = (int)_image.BytesPerPixel * 8;
			if (_image.BytesPerPixel == 2)
			{
				hdr.Compression = 909198157;
			}
			else if (_image.BytesPerPixel == 4)
			{
				hdr.Compression = 842220365;
			}
			else
			{
				hdr.Compression = 0;
			}
			WriteObject(hdr, _stream);
			WriteDibBits(_image, _stream);
		}

		/// <summary>
		/// Scans every pixel of a 2- or 4-byte image as an unsigned value; for any other depth, min
		/// stays uint.MaxValue and max stays 0.
		/// </summary>
		static void FindMinMax(ImageData _image, out uint _min, out uint _max)
		{
			_min = uint.MaxValue;
			_max = 0;

			if (_image.BytesPerPixel == 2)
			{
				for (long y = 0; y < _image.Height; y++)
				{
					for (long x = 0; x < _image.Width; x++)
					{
						ushort v = (ushort)Marshal.ReadInt16(_image.Scan0, (int)(y * _image.Stride + x * 2));
						_min = Math.Min(_min, v);
						_max = Math.Max(_max, v);
					}
				}
			}
			else if (_image.BytesPerPixel == 4)
			{
				for (long y = 0; y < _image.Height; y++)
				{
					for (long x = 0; x < _image.Width; x++)
					{
						uint v = (uint)Marshal.ReadInt32(_image.Scan0, (int)(y * _image.Stride + x * 4));
						_min = Math.Min(_min, v);
						_max = Math.Max(_max, v);
					}
				}
			}
		}

		/// <summary>
		/// The palette header also stores the value range; an all-zero image is stored as 0..1, so
		/// the range is never empty.
		/// </summary>
		static void WriteImage(ImageData _image, Stream _stream, Vk3Palette[] _palette)
		{
			uint min;
			uint max;
			FindMinMax(_image, out min, out max);

			var hdr = new Vk3PaletteImageHeader();

			hdr.Width = (int)_image.Width;
			hdr.Height = (int)_image.Height;
			hdr.SizeByte = (int)(_image.Width * _image.Height * _image.BytesPerPixel);
			hdr.BitDepth = (int)_image.BytesPerPixel * 8;
			if (_image.BytesPerPixel == 2)
			{
				hdr.Compression = 909198157;
			}
			else if (_image.BytesPerPixel == 4)
			{
				hdr.Compression = 842220365;
			}
			else
			{
				hdr.Compression = 0;
			}

			if (min == 0 && max == 0)
			{
				hdr.PaletteRangeMin = 0;
				hdr.PaletteRangeMax = 1;
			}
			else
			{
				hdr.PaletteRangeMin = min;
				hdr.PaletteRangeMax = max;
			}
			hdr.Palette = _palette;
			WriteObject(hdr, _stream);
			WriteDibBits(_image, _stream);
		}

		/// <summary>
		/// Resizes a 3-channel image with the Hermite filter into a new 196x147 BGR24 buffer, which
		/// is freed after writing even if the write fails.
		/// </summary>
		static void WriteThumbnail(ImageData _image, Stream _stream)
		{
			var thumbnailUnk = JaldanixCommon.JaldanixAllocImageData(ThumbnailWidth, ThumbnailHeight, JaldanixPixelFormat.JaldanixPixelFormatBGR24);
			try
			{
				var thumbnail = Utility.MarshalPtrToImageData(thumbnailUnk);
				ResizeFilter.JaldanixResizeDib(_image.Scan0, _image.Width, _image.Height, (uint)_image.Stride,
					thumbnail.Scan0, thumbnail.Width, thumbnail.Height, (uint)thumbnail.Stride,
					3, ResizeFilter.ResizeFilterMethod.Hermite);

				WriteImage(thumbnail, _stream);
			}
			finally
			{
				JaldanixCommon.JaldanixFreeImageData(thumbnailUnk);
			}
		}

		/// <summary>
		/// min and max come from the full-size image, so the thumbnail's colours use the same range
		/// that WriteImage stores for the full block.
		/// </summary>
		static void WriteThumbnail(ImageData _image, Stream _stream, Vk3Palette[] _palette)
		{
			uint min;
			uint max;
			FindMinMax(_image, out min, out max);

			int bytePerPixel;
			// Only 16V and 32U inputs are handled; any other format throws ArgumentException.
			switch (_image.PixelFormat)
			{
				case JaldanixPixelFormat.JaldanixPixelFormat16V:
					bytePerPixel = 2;
					break;
				case JaldanixPixelFormat.JaldanixPixelFormat32U:
					bytePerPixel = 4;
					break;
				default:
					throw new ArgumentException();
			}

			var thumbnailUnk = JaldanixCommon.JaldanixAllocImageData(ThumbnailWidth, ThumbnailHeight, _image.PixelFormat);
			try
			{
				var thumbnail = Utility.MarshalPtrToImageData(thumbnailUnk);
				ResizeFilter.JaldanixResizeDib(_image.Scan0, _image.Width, _image.Height, (uint)_image.Stride,
					thumbnail.Scan0, thumbnail.Width, thumbnail.Height, (uint)thumbnail.Stride,
					(uint)bytePerPixel, ResizeFilter.ResizeFilterMethod.Hermite);

				// The colour image is a separate allocation freed in the inner finally; the outer
				// finally frees the resized thumbnail.
				var result = PaletteToRgb(thumbnail, _palette, min, max);
				try
				{
					WriteImage(Utility.MarshalPtrToImageData(result), _stream);
				}
				finally
				{
					JaldanixCommon.JaldanixFreeImageData(result);
				}
			}
			finally
			{
				JaldanixCommon.JaldanixFreeImageData(thumbnailUnk);
			}
		}

		/// <summary>
		/// Only 16V takes the 16-bit path; every other format goes to the 32-bit path.
		/// </summary>
		static IntPtr PaletteToRgb(ImageData _paletteImage, Vk3Palette[] _palette, uint _min, uint _max)
		{
			if (_paletteImage.PixelFormat == JaldanixPixelFormat.JaldanixPixelFormat16V)
			{
				return Palette16ToRgb(_paletteImage, _palette, _min, _max);
			}
			else
			{
				return Palette32ToRgb(_paletteImage, _palette, _min, _max);
			}
		}

		static IntPtr Palette16ToRgb(ImageData _paletteImage, Vk3Palette[] _palette, uint _min, uint _max)
		{
			var result = JaldanixCommon.JaldanixAllocImageData((int)_paletteImage.Width, (int)_paletteImage.Height, JaldanixPixelFormat.JaldanixPixelFormatBGR24);
			var image = Utility.MarshalPtrToImageData(result);

			var pal = (byte*)((IntPtr)_paletteImage.Scan0).ToPointer();
			var dst = (byte*)((IntPtr)image.Scan0).ToPointer();
			for (long y = 0; y < _paletteImage.Height; y++)
			{
				ushort* src = (ushort*)(pal + (y * _paletteImage.Stride));
				byte* pix = dst + (y * image.Stride);

				for (long x = 0; x < _paletteImage.Width; x++)
				{
					// Maps the value linearly onto 0..255 and then caps it at the palette's last
					// index; for example min 100, max 300 and value 200 give 100*255/200 = 127.
					// When min equals max the divisor is 1.
					int c = (int)(((src[x] - _min) * 255) / (_max != _min ? _max - _min : 1));
					c = Math.Min(c, _palette.Length - 1);

					*pix = _palette[c].B;
					pix[1] = _palette[c].G;
					pix[2] = _palette[c].R;

					// The output pointer moves 3 bytes per pixel, and each row restarts from its
					// stride, so row padding is skipped.
					pix += 3;
				}
			}
			return result;
		}

		static IntPtr Palette32ToRgb(ImageData _paletteImage, Vk3Palette[] _palette, uint _min, uint _max)
		{
			var result = JaldanixCommon.JaldanixAllocImageData((int)_paletteImage.Width, (int)_paletteImage.Height, JaldanixPixelFormat.JaldanixPixelFormatBGR24);
			var image = Utility.MarshalPtrToImageData(result);

			for (long y = 0; y < _paletteImage.Height; y++)
			{
				for (long x = 0; x < _paletteImage.Width; x++)
				{
					// Same mapping as Palette16ToRgb, reading and writing through Marshal at
					// computed byte offsets.
					uint v = (uint)Marshal.ReadInt32(_paletteImage.Scan0, (int)(y * _paletteImage.Stride + x * 4));
					int c = (int)(((v - _min) * 255) / (_max != _min ? _max - _min : 1));
					c = Math.Min(c, _palette.Length - 1);

					Marshal.WriteByte(image.Scan0, (int)(y * image.Stride + x * 3), _palette[c].B);
					Marshal.WriteByte(image.Scan0, (int)(y * image.Stride + x * 3 + 1), _palette[c].G);
					Marshal.WriteByte(image.Scan0, (int)(y * image.Stride + x * 3 + 2), _palette[c].R);
				}
			}
			return result;
		}

		/// <summary>
		/// Writes Width*BytesPerPixel bytes per row, leaving out stride padding. Origin 0 writes
		/// rows in memory order; any other origin writes them from last to first, flipping the
		/// image vertically.
		/// </summary>
		static void WriteDibBits(ImageData _image, Stream _stream)
		{
			if (_image.Origin == 0)
			{
				for (long y = 0; y < _image.Height; y++)
				{
					WriteBinary(_image.Scan0, (int)(_image.Stride * y), (int)(_image.Width * _image.BytesPerPixel), _stream);
				}
			}
			else
			{
				for (long y = 0; y < _image.Height; y++)
				{
					WriteBinary(_image.Scan0, (int)(_image.Stride * (_image.Height - 1 - y)), (int)(_image.Width * _image.BytesPerPixel), _stream);
				}
			}
		}

		/// <summary>
		/// Marshals a structure to its unmanaged layout and writes those bytes; the size comes from
		/// the object's type.
		/// </summary>
		static void WriteObject(object _obj, Stream _stream)
		{
			int size = Marshal.SizeOf(_obj.GetType());
			IntPtr ptr = Marshal.AllocHGlobal(size);
			try
			{
				Marshal.StructureToPtr(_obj, ptr, true);
				WriteBinary(ptr, 0, size, _stream);
			}
			finally
			{
				Marshal.FreeHGlobal(ptr);
			}
		}

		/// <summary>
		/// Copies _size bytes starting _offset bytes past _ptr into a managed array, then writes
		/// that array.
		/// </summary>
		static void WriteBinary(IntPtr _ptr, int _offset, int _size, Stream _stream)
		{
			var bytes = new byte[_size];
			Marshal.Copy(new IntPtr(_ptr.ToInt64() + _offset), bytes, 0, bytes.Length);
			_stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Three bytes per pixel is sized with the plain image header, any other depth with the
		/// palette header; this must agree with the header that WriteImage writes for the same
		/// image.
		/// </summary>
		static uint GetImageBlockSize(ImageData _image)
		{
			int headerSize;
			if (_image.BytesPerPixel == 3)
			{
				headerSize = Marshal.SizeOf(typeof(Vk3ImageHeader));
			}
			else
			{
				headerSize = Marshal.SizeOf(typeof(Vk3PaletteImageHeader));
			}
			return (uint)(headerSize + _image.Width * _image.Height * _image.BytesPerPixel);
		}

		/// <summary>
		/// First checks the dimensions against the bytes left after the header that was just read.
		/// </summary>
		IntPtr ReadDib(int _width, int _height, int _size, int _bitDepth, int _compression, Rectangle _clippingRect, Stream _stream)
		{
			long available = _stream.Length - _stream.Position;
			if (_width <= 0 || _height <= 0 || _bitDepth <= 0 || _size < 0 || _size > available)
			{
				throw new InvalidDataException();
			}
			// Example: width 1024, depth 24 and height 768 give 3072 bytes per row and 2,359,296
			// in total.
			long imageBytes = (long)_width * _bitDepth / 8 * _height;
			if (imageBytes > available || imageBytes > _size)
			{
				throw new InvalidDataException();
			}

			int size = _size;

			int width = _width;
			int height = _height;

			int left = 0;
			int top = 0;
			// An empty rectangle means the whole image is read.
			if (!_clippingRect.IsEmpty)
			{
				size = _clippingRect.Width * _clippingRect.Height * _bitDepth / 8;
				width = _clippingRect.Width;
				height = _clippingRect.Height;
				left = _clippingRect.X;
				top = _clippingRect.Y;
			}

			byte[] bytes = new byte[size];
			long pos = _stream.Position;
			int imageRowSize = _width * _bitDepth / 8;
			int rowSize = width * _bitDepth / 8;
			int xOffset = left * _bitDepth / 8;
			// Source rows are read top-down but stored from the end of the buffer, which gives
			// bottom-up DIB order; with height 3 and top 0, source row 0 lands in slot 2.
			for (int y = top; y < top + height; y++)
			{
				// Each row is sought separately because clipping leaves gaps; source rows are
				// taken as unpadded, width*depth/8 bytes each.
				long src = pos + y * imageRowSize + xOffset;
				_stream.Seek(src, SeekOrigin.Begin);
				_stream.Read(bytes, (height - 1 - (y - top)) * rowSize, rowSize);
			}

			return CreateDib(width, height, size, _bitDepth, _compression, bytes);
		}

		/// <summary>
		/// Allocates the header and the pixel bytes as one HGlobal block; the caller owns it and
		/// frees it with ReleaseDib.
		/// </summary>
		static IntPtr CreateDib(int _width, int _height, int _size, int _bitDepth, int _compression, byte[] _bytes)
		{
			BITMAPINFOHEADER	info = new BITMAPINFOHEADER();

			info.biSize = (uint)Marshal.SizeOf(typeof(BITMAPINFOHEADER));
			info.biWidth = _width;
			info.biHeight = _height;
			info.biPlanes = 0;
			info.biBitCount = (ushort)_bitDepth;
			info.biCompression = (uint)_compression;
			info.biSizeImage = (uint)_size;
			info.biXPelsPerMeter = 0;
			info.biYPelsPerMeter = 0;
			info.biClrUsed = 0;
			info.biClrImportant = 0;

			IntPtr ptr = Marshal.AllocHGlobal((int)(info.biSize + _size));
			Marshal.StructureToPtr(info, ptr, true);

			Marshal.Copy(_bytes, 0, new IntPtr(ptr.ToInt64() + info.biSize), _bytes.Length);

			return ptr;
		}

		/// <summary>
		/// Reads exactly the marshalled size of T from the current position, so consecutive calls
		/// walk through consecutive structures in the file.
		/// </summary>
		static T ReadStructure<T>(Stream _stream)
		{
			byte[] bytes = new byte[Marshal.SizeOf(typeof(T))];

			_stream.Read(bytes, 0, bytes.Length);
			IntPtr ptr = Marshal.AllocHGlobal(bytes.Length);
			try
			{
				Marshal.Copy(bytes, 0, ptr, bytes.Length);
				return (T)Marshal.PtrToStructure(ptr, typeof(T));
			}
			finally
			{
				Marshal.FreeHGlobal(ptr);
			}
		}
	}
}
