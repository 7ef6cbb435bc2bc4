/*
 * Turns measurement files with the extensions .ols, .lext, .tdv, .vk1, .vk3 and .vk4 into native
 * image-data handles and HeightMapImageInfo records. Three public dispatchers (texture, height and
 * height-map info) lowercase the file extension and hand off to a format-specific private routine,
 * throwing NotSupportedException for any other extension. Each loader returns an IntPtr allocated
 * through JaldanixCommon and does not free it, so the caller owns the result. Intermediate
 * buffers, OlsFileData and Lext objects and file streams are released inside the routine. An empty
 * Rectangle means the whole image; a non-empty one sets both the pixels read and the width and
 * height that are reported.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
using eTiling.Imaging;
using MiraTo;
using MiraTo.Imaging;
using eTiling.FileIO;

namespace eTiling
{
	#region ImageFileLoader
	/// <summary>
	/// Has no state: every method opens the file it is given, and each format keeps its own header
	/// query, allocation and free sequence.
	/// </summary>
	internal static class ImageFileLoader
	{
		/// <summary>
		/// Default VK1 image width. It is also the row length in the file used to compute seek
		/// positions, even when a narrower clip is read.
		/// </summary>
		public const  int   Vk1FixedWidth = 1024;
		/// <summary>
		/// Default VK1 image height when no clipping rectangle is given.
		/// </summary>
		public const  int   Vk1FixedHeight = 768;
		/// <summary>
		/// Byte position where LoadVk1ColorImage starts reading colour pixels. Each pixel there
		/// takes 4 bytes, laid out row-major at Vk1FixedWidth pixels per row.
		/// </summary>
		private const int	 Vk1ColorImageOffset = 0xC000;

		#region LoadTextureImage
		/// <summary>
		/// Chooses a texture source by extension. OLS tries an embedded BGR image, then a companion
		/// colour bitmap, then brightness. LEXT tries colour, then light. VK3/VK4 tries colour,
		/// brightness and colour peak, in that order.
		/// </summary>
		public static IntPtr LoadTextureImage( string _fileName )
		{
			// Lowercasing lets ".OLS" or ".Vk4" match. A name with no extension gives an empty
			// string, which falls to the default branch and throws.
			string extension = System.IO.Path.GetExtension(_fileName).ToLower();

			switch ( extension )
			{
				// OLS
				case ".ols":
					// The embedded-BGR check comes first, so a colour side file is looked for only
					// when the OLS image data is not in a BGR format.
					if ( IsOLS2DColorExists(_fileName) )
					{
						OlsFileData olsFileData = new OlsFileData();
						try
						{
							// Requests PIXEL8_BGR24 so the result has the same pixel format as the
							// TDV and VK1 colour paths.
							olsFileData.LoadTextureImage( _fileName, JaldanixPixelFormat.PIXEL8_BGR24 );
							return olsFileData.ExtractTextureImage();
						}
						finally
						{
							// Disposal runs in finally, so the OlsFileData is released even if the
							// load or the extraction throws.
							olsFileData.Dispose();
						}
					}
					else
					{
						// Returns IntPtr.Zero, not an exception, when the colour bitmap named in
						// the header cannot be loaded (see LoadOlsColorImage).
						return IsOlsColorImageExists(_fileName) ? LoadOlsColorImage(_fileName) : LoadOlsBrightnessImage(_fileName);
					}
				// LEXT
				case ".lext":
					// A LEXT file counts as colour only when its type is ColorLightHeight. Any
					// other type gets the 16-bit light image reduced to 8-bit gray.
					return IsLextColorImageExists(_fileName) ? LoadLextColorImage(_fileName) : LoadLextLightImage(_fileName);
				// TDV
				case ".tdv":
					return LoadTdvTextureImage(_fileName);
				// VK1
				case ".vk1":
					// VK1 has no existence check. The colour block is always read from the fixed
					// offset at full 1024x768 size.
					return LoadVk1ColorImage(_fileName, Rectangle.Empty);
				// VK3/VK4
				case ".vk3":
				// .vk3 and .vk4 share one path. Each probe queries the file header separately, so
				// the first image type present wins, and LoadVk3Image queries the header again.
				case ".vk4":
						// VK3
						if (IsVk3ColorImageExists(_fileName))
						{
							return LoadVk3Image(_fileName, VkImageType.ColorImage, Rectangle.Empty);
						}

						// VK4
						if (IsVk3BrightnessImageExists(_fileName))
						{
							return LoadVk3Image(_fileName, VkImageType.BrightnessImage, Rectangle.Empty);
						}

						if (IsVk3ColorPeakImageExists(_fileName))
						{
							return LoadVk3Image(_fileName, VkImageType.ColorPeakImage, Rectangle.Empty);
						}
						// Reached only when none of the three texture types is present. This gives
						// InvalidDataException, which is kept apart from the NotSupportedException
						// used for an unknown extension.
						throw new System.IO.InvalidDataException();

				// other
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// For an extracted VK4, tries the image types in the order TextureImageTypes lists them
		/// and loads the first one present. Otherwise the extracted file goes through the extension
		/// dispatcher, so its own extension picks the format.
		/// </summary>
		public static IntPtr LoadTextureImage( Vk6FileData vk6File )
		{
			string extractedFileName = vk6File.ExtractedFile;

			if ( vk6File.ExtractedFileIsVk4 )
			{
				foreach (VkImageType imageType in vk6File.TextureImageTypes)
				{
					if ( IsVk3ImageExists(extractedFileName, imageType) )
					{
						return LoadVk3Image(extractedFileName, imageType, Rectangle.Empty);
					}
				}

				// None of the listed types is present. This path throws NotSupportedException,
				// unlike the InvalidDataException on the direct .vk4 path.
				throw new NotSupportedException();
			}
			else
			{
				return LoadTextureImage( extractedFileName );
			}


		}
		#endregion

		#region LoadHeightImage
		/// <summary>
		/// Loads the full height image, with no clipping.
		/// </summary>
		public static IntPtr LoadHeightImage( string _fileName )
		{
			return LoadHeightImage( _fileName, Rectangle.Empty );
		}

		/// <summary>
		/// Dispatches the height load by extension and passes the clip unchanged. For VK3/VK4 this
		/// is the HeightImage entry of the shared VK3 loader.
		/// </summary>
		public static IntPtr LoadHeightImage( string _fileName, Rectangle _clipping )
		{
			string extension = System.IO.Path.GetExtension(_fileName).ToLower();

			switch ( extension )
			{
				// OLS
				case ".ols":
					return LoadOlsHeightImage( _fileName, _clipping );
				// LEXT
				case ".lext":
					return LoadLextHeightImage( _fileName, _clipping );
				// TDV
				case ".tdv":
					return LoadTdvHeightImage( _fileName, _clipping );
				// VK1
				case ".vk1":
					return LoadVk1HeightImage( _fileName, _clipping );
				// VK3
				case ".vk3":
				case ".vk4":
					return LoadVk3Image(_fileName, VkImageType.HeightImage, _clipping);
				// other
				default:
					throw new NotSupportedException();
			}
		}
		#endregion

		#region GetHeightMapImageInfo
		/// <summary>
		/// Builds info for the whole image, with no clipping.
		/// </summary>
		public static HeightMapImageInfo GetHeightMapImageInfo( string _fileName, string _vimFileName, string _textureFileName )
		{
			return GetHeightMapImageInfo( _fileName, _vimFileName, _textureFileName, Rectangle.Empty );
		}

		/// <summary>
		/// Dispatches by extension. Each handler stores only the file-name part of _vimFileName and
		/// _textureFileName, via Path.GetFileName, and reports the clip size in place of the full
		/// size when a clip is given.
		/// </summary>
		public static HeightMapImageInfo GetHeightMapImageInfo( string _fileName, string _vimFileName, string _textureFileName, Rectangle _clipping )
		{
			string extension = System.IO.Path.GetExtension(_fileName).ToLower();

			switch ( extension )
			{
				// OLS
				case ".ols":
					return GetOlsHeightMapImageInfo( _fileName, _vimFileName, _textureFileName, _clipping );
				// LEXT
				case ".lext":
					return GetLextHeightMapImageInfo( _fileName, _vimFileName, _textureFileName, _clipping );
				// TDV
				case ".tdv":
					return GetTdvHeightMapImageInfo( _fileName, _vimFileName, _textureFileName, _clipping );
				// VK1
				case ".vk1":
					return GetVk1HeightMapImageInfo( _fileName, _vimFileName, _textureFileName, _clipping );
				// VK3
				case ".vk3":
				case ".vk4":
					return GetVk3HeightMapImageInfo( _fileName, _vimFileName, _textureFileName, _clipping );
				// other
				default:
					throw new NotSupportedException();
			}
		}
		#endregion

		#region OLS_Color
		/// <summary>
		/// Reads only the OLS 3D header. It is true only when the header names a colour bitmap and
		/// that file exists at the path built by GetOlsColorFilePath.
		/// </summary>
		public static bool IsOlsColorImageExists( string _fileName )
		{
			OlsFileData  olsFileData = new OlsFileData();
			try
			{
				olsFileData.Load3DDataInfo( _fileName );

				string colorImageFileName = olsFileData.ColorImageFileName;
				// An empty name means the header lists no colour image, so the path is not built
				// at all.
				if ( colorImageFileName == "" )  return false;

				return File.Exists(TilingUtility.GetOlsColorFilePath(_fileName, colorImageFileName) );
			}
			finally
			{
				olsFileData.Dispose();
			}
		}

		/// <summary>
		/// True when JaldanixIsFormatBgr accepts the pixel format that LoadImageDataPixelFormat
		/// reports for the file's image data.
		/// </summary>
		public static bool IsOLS2DColorExists( string _fileName)
		{
			OlsFileData olsFileData = new OlsFileData();
			try
			{
				var bgr = VSImaginDLL.JaldanixIsFormatBgr(olsFileData.LoadImageDataPixelFormat(_fileName));

				return bgr;
			}
			finally
			{
				olsFileData.Dispose();
			}
		}
		/// <summary>
		/// Reads the header with Load3DDataInfo and returns its Zoom value, without loading any
		/// pixels.
		/// </summary>
		public static double GetOLSZoom(string _fileName)
		{
			OlsFileData olsFileData = new OlsFileData();
			try
			{
				olsFileData.Load3DDataInfo(_fileName);
				return olsFileData.Zoom;
			}
			finally
			{
				olsFileData.Dispose();
			}
		}
		/// <summary>
		/// Reads the image size and colour bitmap name from the OLS header, then loads that bitmap
		/// as a DIB. Its pixels are copied into a new buffer that has the header's width and height
		/// and the bitmap's pixel format. An empty name, a missing file or a failed bitmap load
		/// each return IntPtr.Zero.
		/// </summary>
		private static IntPtr LoadOlsColorImage(string _fileName)
		{
			//--- 画像情報を取得 ---
			int			width, height;
			string		namebmp;
			OlsFileData  olsFileData = new OlsFileData();
			try
			{
				olsFileData.Load3DDataInfo( _fileName );
				namebmp = olsFileData.ColorImageFileName;
				width  = olsFileData.ImageWidth;
				height = olsFileData.ImageHeight;
			}
			finally
			{
				olsFileData.Dispose();
			}
			// The header values were copied into locals before disposal, so they can still be used
			// once the OlsFileData is released.
			if ( namebmp == "" )  return IntPtr.Zero;

			//--- bmpファイルを捜す ---
			string path = TilingUtility.GetOlsColorFilePath(_fileName, namebmp);
			if ( !File.Exists(path) )  return IntPtr.Zero;


			//--- 画像データ取得 ---
			IntPtr bitmapHandle = TilingUtility.LoadBitmapHandle(path);
			if ( bitmapHandle == IntPtr.Zero )  return IntPtr.Zero;
			// The wrapper is freed with JaldanixFreeImageDataHeader and the DIB with
			// JaldanixFreeDIB, so only the copied buffer outlives this method.
			IntPtr tmpImageData = TilingUtility.JaldanixDibToImageData( bitmapHandle );
			try
			{
				ImageData tmpImageDataObject = MiraTo.Imaging.Utility.MarshalPtrToImageData( tmpImageData );
				// The size comes from the OLS header, not from the bitmap. The bitmap contributes
				// only the pixel format of the target buffer.
				IntPtr opeImageData = JaldanixCommon.JaldanixAllocImageData( width, height, tmpImageDataObject.PixelFormat );
				JaldanixCommon.JaldanixCopyImageData( tmpImageData, opeImageData );
				return opeImageData;
			}
			finally
			{
				JaldanixCommon.JaldanixFreeImageDataHeader( tmpImageData );
				JaldanixCommon.JaldanixFreeDIB( bitmapHandle );
			}
		}

		/// <summary>
		/// Brightness path for OLS files without colour: texture data is requested as
		/// single-channel PIXEL8_RAW.
		/// </summary>
		private static IntPtr LoadOlsBrightnessImage( string _fileName )
		{
			OlsFileData olsFileData = new OlsFileData();
			try
			{
				olsFileData.LoadTextureImage(_fileName, JaldanixPixelFormat.PIXEL8_RAW);
				return olsFileData.ExtractTextureImage();
			}
			finally
			{
				olsFileData.Dispose();
			}
		}
		#endregion

		#region OLS_Height
		/// <summary>
		/// Loads the full OLS file and extracts the height image. With a clip, the image is cut
		/// with ClipImageData and the full-size buffer is freed, so only one buffer is ever
		/// returned.
		/// </summary>
		private static IntPtr LoadOlsHeightImage( string _fileName, Rectangle _clipping )
		{
			IntPtr  opeImageData;

			OlsFileData olsFileData = new OlsFileData();
			olsFileData.Load( _fileName );
			try
			{
				IntPtr  tmpImageData = olsFileData.ExtractHeightImage();

				// With no clip, the extracted buffer is handed straight to the caller. The finally
				// block still disposes the OlsFileData.
				if( _clipping.IsEmpty )  return tmpImageData;

				IntPtr  clippedImageData = TilingUtility.ClipImageData( tmpImageData, _clipping );
				// The clipped image is returned in its place, so the full-size source is released
				// here.
				JaldanixCommon.JaldanixFreeImageData( tmpImageData );

				opeImageData = clippedImageData;
			}
			finally
			{
				olsFileData.Dispose();
			}
			return opeImageData;
		}

		/// <summary>
		/// Takes height and texture ranges, RealLowPos and the per-axis calibration with units from
		/// the loaded OLS file. Only the width and height change with the clip.
		/// </summary>
		private static HeightMapImageInfo GetOlsHeightMapImageInfo( string _fileName, string _vimFileName, string _textureFileName, Rectangle _clippingRect )
		{
			OlsFileData  olsFileData = new OlsFileData();
			olsFileData.Load( _fileName );
			try
			{
				int		imageWidth, imageHeight;
				if( _clippingRect.IsEmpty )
				{
					imageWidth  = olsFileData.ImageWidth;
					imageHeight = olsFileData.ImageHeight;
				}
				else
				{
					imageWidth  = _clippingRect.Width;
					imageHeight = _clippingRect.Height;
				}

				return new HeightMapImageInfo(
					System.IO.Path.GetFileName(_vimFileName),
					System.IO.Path.GetFileName(_textureFileName),
					imageWidth, imageHeight,
					olsFileData.HeightMin, olsFileData.HeightMax,
					olsFileData.TextureMin, olsFileData.TextureMax,
					olsFileData.RealLowPos,
					olsFileData.XCalib, olsFileData.YCalib, olsFileData.ZCalib,
					olsFileData.XCalibUnit, olsFileData.YCalibUnit, olsFileData.ZCalibUnit );
			}
			finally
			{
				olsFileData.Dispose();
			}
		}

		#endregion

		#region LEXT
		/// <summary>
		/// Opens the LEXT file and returns its colour image. The Lext object is disposed even if
		/// the read throws.
		/// </summary>
		private static unsafe IntPtr LoadLextColorImage(string _fileName)
		{
			Lext lext = new Lext(_fileName);
			try
			{
				return lext.ReadColorImage();
			}
			finally
			{
				lext.Dispose();
			}
		}

		/// <summary>
		/// Reads the 16-bit light image and builds an 8-bit gray copy of the same size. Each sample
		/// is scaled by 256/4096, so 0..4095 maps onto 0..255. The 16-bit source is freed
		/// afterwards.
		/// </summary>
		public static unsafe IntPtr LoadLextLightImage(string _fileName)
		{
			Lext lext = new Lext(_fileName);
			try
			{
				IntPtr backLight = lext.ReadLightImage();
				try
				{
					ImageData light = MiraTo.Imaging.Utility.MarshalPtrToImageData(backLight);
					IntPtr gray = JaldanixCommon.JaldanixAllocImageData((int) light.Width, (int) light.Height, JaldanixPixelFormat.PIXEL8_RAW);
					ImageData grayImage = MiraTo.Imaging.Utility.MarshalPtrToImageData(gray);

					for (uint y = 0; y < grayImage.Height; y++)
					{
						// Row starts use each image's own Stride rather than width times bytes per
						// pixel, since rows can be padded.
						int bytesByLine = (int) (light.Stride * y);
						int bytesByGrayLine = (int) (grayImage.Stride * y);

						for (uint x = 0; x < grayImage.Width; x++)
						{
							// The source has 2 bytes per pixel, so pixel x of a row begins at byte
							// x*2. The gray target has 1 byte per pixel.
							int index = (int) (x * 2 + bytesByLine);
							int grayIndex = (int) (x + bytesByGrayLine);

							// The ushort cast treats the sample as unsigned before scaling.
							// Example: 2048*256/4096 = 128, and 4095*256/4096 = 255 after integer
							// truncation.
							byte brightness = (byte) ((ushort) Marshal.ReadInt16(light.Scan0, index) * 256 / 4096);
							Marshal.WriteByte(grayImage.Scan0, grayIndex, brightness);
						}
					}
					return gray;
				}
				finally
				{
					// The light buffer is freed in finally whether or not the conversion finishes,
					// and the Zero check skips the free when no image came back.
					if (backLight != IntPtr.Zero)
						JaldanixCommon.JaldanixFreeImageData(backLight);
				}
			}
			finally
			{
				lext.Dispose();
			}
		}

		/// <summary>
		/// Same pattern as the OLS height loader: the full height image is returned, or a clipped
		/// copy with the full image freed.
		/// </summary>
		private static IntPtr LoadLextHeightImage( string _fileName, Rectangle _clippingRect )
		{
			IntPtr  opeImageData;

			Lext  lext = new Lext( _fileName );
			try
			{
				IntPtr  tmpImageData = lext.ReadHeightImage();
			
				if( _clippingRect.IsEmpty )  return tmpImageData;

				IntPtr  clippedImageData = TilingUtility.ClipImageData( tmpImageData, _clippingRect );
				JaldanixCommon.JaldanixFreeImageData( tmpImageData );

				opeImageData = clippedImageData;
			}
			finally
			{
				lext.Dispose();
			}
			return opeImageData;
		}

		/// <summary>
		/// LEXT info uses fixed ranges: height 0..0xFFFF, texture 0..255 and a zero low position. A
		/// single CalibrationUnit serves as both the X and the Y unit.
		/// </summary>
		private static HeightMapImageInfo GetLextHeightMapImageInfo( string _fileName, string _vimFileName, string _textureFileName, Rectangle _clippingRect )
		{
			Lext  lext = new Lext( _fileName );
			try
			{
				int		imageWidth  = lext.Size.Width;
				int		imageHeight = lext.Size.Height;
				if( _clippingRect.IsEmpty == false )
				{
					imageWidth  = _clippingRect.Width;
					imageHeight = _clippingRect.Height;
				}

				return new HeightMapImageInfo(
					System.IO.Path.GetFileName(_vimFileName),
					System.IO.Path.GetFileName(_textureFileName),
					imageWidth, imageHeight,
					0, 0xFFFF, 0, 255, 0,
					lext.XCalibration, lext.YCalibration, lext.ZCalibration,
					lext.CalibrationUnit, lext.CalibrationUnit, lext.ZCalibrationUnit );
			}
			finally
			{
				lext.Dispose();
			}
		}

		/// <summary>
		/// Only the ColorLightHeight type counts as having colour.
		/// </summary>
		public static bool IsLextColorImageExists( string _fileName )
		{
			Lext lext = new Lext(_fileName);
			try
			{
				return lext.Type == LextType.ColorLightHeight;
			}
			finally
			{
				lext.Dispose();
			}
		}
		#endregion

		#region TDV
		/// <summary>
		/// Queries the TDV header for size and both pixel formats, and allocates a height and a
		/// texture buffer. Both are filled in one load call, and the height buffer is freed at
		/// once. The texture is converted to BGR24 when it arrives in any other format.
		/// </summary>
		private static IntPtr LoadTdvTextureImage( string _fileName )
		{
			int			width, height, texturePixelFormat, heightPixelFormat;
			double		min, max, heightBase, xCalib, yCalib, zCalib;
			System.Text.StringBuilder	sbCalibUnitX, sbCalibUnitY, sbCalibUnitZ;

			//--- データの大きさを取得 ---
			sbCalibUnitX = new System.Text.StringBuilder( 255 );
			sbCalibUnitY = new System.Text.StringBuilder( 255 );
			sbCalibUnitZ = new System.Text.StringBuilder( 255 );
			// The three 255-capacity StringBuilders receive the unit strings from the header
			// query. This method does not read them.
			JaldanixCommon.JaldanixGet3DDataInfoTDV( _fileName, out width, out height, out texturePixelFormat, out heightPixelFormat,
				out min, out max, out heightBase, out xCalib, out yCalib, out zCalib,
				sbCalibUnitX, sbCalibUnitY, sbCalibUnitZ );

			//--- 領域をアロケート ---
			IntPtr  heightImageData  = JaldanixCommon.JaldanixAllocImageData( width, height, (JaldanixPixelFormat)heightPixelFormat );
			// Both buffers are allocated because JaldanixLoad3DDataTDV fills texture and height
			// together, even though only one is kept.
			IntPtr  textureImageData = JaldanixCommon.JaldanixAllocImageData( width, height, (JaldanixPixelFormat)texturePixelFormat );

			//--- 3Dデータ取得 ---
			JaldanixCommon.JaldanixLoad3DDataTDV( _fileName, textureImageData, heightImageData, out int lowPos, out int realLowPos, out int realHighPos, out int highPos );

			//--- 高さ画像は不要なので開放 ---
			JaldanixCommon.JaldanixFreeImageData( heightImageData );

			ImageData  textureImageObject = MiraTo.Imaging.Utility.MarshalPtrToImageData( textureImageData );
			// Conversion gives a new BGR24 buffer, and the original is freed right after, so the
			// caller gets a single buffer whatever format the file stored.
			if( textureImageObject.PixelFormat != JaldanixPixelFormat.PIXEL8_BGR24 )
			{
				IntPtr  oldImageData = textureImageData;
				textureImageData = TilingUtility.ConvertPixelFormat( textureImageObject, JaldanixPixelFormat.PIXEL8_BGR24 );
				JaldanixCommon.JaldanixFreeImageData( oldImageData );
			}

			return textureImageData;
		}

		/// <summary>
		/// Same header query and paired load as the texture path. Here the texture buffer is
		/// dropped and the height buffer is kept, then clipped if a clip is given.
		/// </summary>
		private static IntPtr LoadTdvHeightImage( string _fileName, Rectangle _clippingRect )
		{
			int			width, height, texturePixelFormat, heightPixelFormat;
			double		min, max, heightBase, xCalib, yCalib, zCalib;
			System.Text.StringBuilder	sbCalibUnitX, sbCalibUnitY, sbCalibUnitZ;

			//--- データの大きさを取得 ---
			sbCalibUnitX = new System.Text.StringBuilder( 255 );
			sbCalibUnitY = new System.Text.StringBuilder( 255 );
			sbCalibUnitZ = new System.Text.StringBuilder( 255 );
			JaldanixCommon.JaldanixGet3DDataInfoTDV(
				_fileName, out width, out height, out texturePixelFormat, out heightPixelFormat,
				out min, out max, out heightBase, out xCalib, out yCalib, out zCalib,
				sbCalibUnitX, sbCalibUnitY, sbCalibUnitZ );

			//--- 領域をアロケート ---
			IntPtr  heightImageData  = JaldanixCommon.JaldanixAllocImageData( width, height, (JaldanixPixelFormat)heightPixelFormat );
			IntPtr  textureImageData = JaldanixCommon.JaldanixAllocImageData( width, height, (JaldanixPixelFormat)texturePixelFormat );

			//--- 3Dデータ取得 ---
			JaldanixCommon.JaldanixLoad3DDataTDV( _fileName, textureImageData, heightImageData, out _, out _, out _, out _ );

			//--- テクスチャ画像は不要なので開放 ---
			JaldanixCommon.JaldanixFreeImageData( textureImageData );

			// The full-size height buffer is freed in finally, so it is released even if
			// ClipImageData throws. Only the clipped copy is returned.
			if( _clippingRect.IsEmpty == false )
			{
				IntPtr  clippedHeightImageData;

				IntPtr  tmpHeightImageData = heightImageData;
				try
				{
					clippedHeightImageData = TilingUtility.ClipImageData( tmpHeightImageData, _clippingRect );
				}
				finally
				{
					JaldanixCommon.JaldanixFreeImageData( tmpHeightImageData );
				}

				heightImageData = clippedHeightImageData;
			}

			return heightImageData;
		}

		/// <summary>
		/// Runs the full TDV load only to obtain the low and high positions, then frees both image
		/// buffers. The header supplies heightBase, the calibrations and the unit strings.
		/// </summary>
		private static HeightMapImageInfo GetTdvHeightMapImageInfo( string _fileName, string _vimFileName, string _textureFileName, Rectangle _clippingRect )
		{
			int			imageWidth, imageHeight, texturePixelFormat, heightPixelFormat;
			double		min, max, heightBase, xCalib, yCalib, zCalib;
			System.Text.StringBuilder	sbCalibUnitX, sbCalibUnitY, sbCalibUnitZ;

			//--- データの大きさを取得 ---
			sbCalibUnitX = new System.Text.StringBuilder( 255 );
			sbCalibUnitY = new System.Text.StringBuilder( 255 );
			sbCalibUnitZ = new System.Text.StringBuilder( 255 );
			JaldanixCommon.JaldanixGet3DDataInfoTDV(
				_fileName, out imageWidth, out imageHeight, out texturePixelFormat, out heightPixelFormat,
				out min, out max, out heightBase, out xCalib, out yCalib, out zCalib,
				sbCalibUnitX, sbCalibUnitY, sbCalibUnitZ );

			//--- 領域をアロケート ---
			IntPtr  heightImageData  = JaldanixCommon.JaldanixAllocImageData( imageWidth, imageHeight, (JaldanixPixelFormat)heightPixelFormat );
			IntPtr  textureImageData = JaldanixCommon.JaldanixAllocImageData( imageWidth, imageHeight, (JaldanixPixelFormat)texturePixelFormat );

			//--- 3Dデータ取得 ---
			JaldanixCommon.JaldanixLoad3DDataTDV( _fileName, textureImageData, heightImageData, out int lowPos, out int realLowPos, out int realHighPos, out int highPos );

			//--- 高さ画像は不要なので開放 ---
			JaldanixCommon.JaldanixFreeImageData( heightImageData );
			//--- テクスチャ画像は不要なので開放 ---
			JaldanixCommon.JaldanixFreeImageData( textureImageData );

			if( _clippingRect.IsEmpty == false )
			{
				imageWidth  = _clippingRect.Width;
				imageHeight = _clippingRect.Height;
			}

			// The four positions from the load fill the range arguments in the order shown, and
			// heightBase takes the slot that the OLS path fills with RealLowPos.
			return new HeightMapImageInfo(
				System.IO.Path.GetFileName(_vimFileName),
				System.IO.Path.GetFileName(_textureFileName),
				imageWidth, imageHeight,
				realHighPos, highPos, lowPos, realLowPos,
				heightBase, xCalib, yCalib, zCalib,
				sbCalibUnitX.ToString(), sbCalibUnitY.ToString(), sbCalibUnitZ.ToString() );
		}

		#endregion

		#region VK1

		/// <summary>
		/// Reads VK1 colour pixels straight from the file, one 4-byte pixel at a time, and writes
		/// them into a BGR24 buffer. The buffer's size is the clip size, or 1024x768 with no clip.
		/// </summary>
		private static unsafe IntPtr LoadVk1ColorImage( string _fileName, Rectangle _clippingRect )
		{
			// declare
			int  width;
			int  height;
			int  offsetX;
			int  offsetY;

			// どの位置からデータを取り出すか決定
			width   = Vk1FixedWidth;
			height  = Vk1FixedHeight;
			offsetX = 0;
			offsetY = 0;
			// A non-empty clip sets both the output size and the starting pixel in the file.
			if( _clippingRect.IsEmpty == false )
			{
				width   = _clippingRect.Width;
				height  = _clippingRect.Height;
				offsetX = _clippingRect.X;
				offsetY = _clippingRect.Y;
			}

			// ファイルストリームを開く
			FileStream  fStream = new FileStream( _fileName, FileMode.Open, FileAccess.Read );
			try
			{
				fStream.Seek( Vk1ColorImageOffset, SeekOrigin.Begin );

				// 抽出したカラー画像用のメモリを確保
				IntPtr		pColorImageData = JaldanixCommon.JaldanixAllocImageData( width, height, JaldanixPixelFormat.PIXEL8_BGR24 );
				ImageData	clorImageData   = MiraTo.Imaging.Utility.MarshalPtrToImageData( pColorImageData );
				byte[]		pixelBuff       = new byte[ 4 ];

				for( int y=0; y < clorImageData.Height; y++ )
				{
					// 抽出開始位置をセット
					int  seekPos = Vk1ColorImageOffset + ((y+offsetY)*Vk1FixedWidth + offsetX)*pixelBuff.Length;
					fStream.Seek( seekPos, SeekOrigin.Begin );

					// 1行を抽出
					int  lineOffset = y * clorImageData.Stride;
					byte*  scan0 = (byte*)clorImageData.Scan0.ToPointer();
					for( int x=0; x < clorImageData.Width; x++ )
					{
						// The target uses 3 bytes per pixel, so pixel x of the row starts at x*3
						// from the row's Stride offset.
						int	 colorPos = x*3 + lineOffset;

						// 1ピクセル抽出
						fStream.Read( pixelBuff, 0, pixelBuff.Length );

						// コピー
						scan0[colorPos]   = pixelBuff[2];
						scan0[colorPos+1] = pixelBuff[1];
						scan0[colorPos+2] = pixelBuff[0];
					}
				}

				return pColorImageData;
			}
			finally
			{
				// The stream is closed in finally, whether the read loop finishes or throws.
				fStream.Close();
			}
		}

		/// <summary>
		/// Returns the VK1 brightness image as PIXEL8_RAW, at full or clipped size, through the
		/// native VK1 loader.
		/// </summary>
		private static unsafe IntPtr LoadVk1BrightnessImage( string _fileName, Rectangle _clippingRect )
		{
			// A default (zero) JaldanixRect is passed when there is no clip. The loader fills both
			// buffers in one call, and the unwanted one is freed afterwards.
			JaldanixRect  clipping = new JaldanixRect();

			// どの位置からデータを取り出すか決定
			int  imageWidth   = Vk1FixedWidth;
			int  imageHeight  = Vk1FixedHeight;
			if( _clippingRect.IsEmpty == false )
			{
				imageWidth   = _clippingRect.Width;
				imageHeight  = _clippingRect.Height;
				clipping.X = _clippingRect.X;
				clipping.Y = _clippingRect.Y;
				clipping.Width  = (uint)_clippingRect.Width;
				clipping.Height = (uint)_clippingRect.Height;
			}

			// Both buffers take the clip size, since the loader writes only the clipped region.
			IntPtr  brightnessImageData = JaldanixCommon.JaldanixAllocImageData( imageWidth, imageHeight, JaldanixPixelFormat.PIXEL8_RAW );
			IntPtr  heightImageData     = JaldanixCommon.JaldanixAllocImageData( imageWidth, imageHeight, JaldanixPixelFormat.PIXEL16_RAW );

			JaldanixCommon.JaldanixLoad3DDataVK1( _fileName, brightnessImageData, heightImageData,
				out int textureMin, out int textureMax, out int heightMin, out int heightMax,
				out double realLowPos, out double xyCalib, out double zCalib, clipping );

			JaldanixCommon.JaldanixFreeImageData( heightImageData );

			return brightnessImageData;
		}

		/// <summary>
		/// Mirror of the brightness loader: the same clip handling and paired load, but the 16-bit
		/// height buffer is kept and the brightness buffer is freed.
		/// </summary>
		private static unsafe IntPtr LoadVk1HeightImage( string _fileName, Rectangle _clippingRect )
		{
			JaldanixRect  clipping = new JaldanixRect();

			// どの位置からデータを取り出すか決定
			int  imageWidth   = Vk1FixedWidth;
			int  imageHeight  = Vk1FixedHeight;
			if( _clippingRect.IsEmpty == false )
			{
				imageWidth   = _clippingRect.Width;
				imageHeight  = _clippingRect.Height;
				clipping.X = _clippingRect.X;
				clipping.Y = _clippingRect.Y;
				clipping.Width  = (uint)_clippingRect.Width;
				clipping.Height = (uint)_clippingRect.Height;
			}

			IntPtr  brightnessImageData = JaldanixCommon.JaldanixAllocImageData( imageWidth, imageHeight, JaldanixPixelFormat.PIXEL8_RAW );
			IntPtr  heightImageData     = JaldanixCommon.JaldanixAllocImageData( imageWidth, imageHeight, JaldanixPixelFormat.PIXEL16_RAW );

			// The range and calibration outputs are discarded; only the filled height buffer is
			// needed here.
			JaldanixCommon.JaldanixLoad3DDataVK1( _fileName, brightnessImageData, heightImageData,
				out _, out _, out _, out _, out _, out _, out _, clipping );

			JaldanixCommon.JaldanixFreeImageData( brightnessImageData );

			return heightImageData;
		}

		/// <summary>
		/// Runs the VK1 load to collect ranges and calibration, then frees both buffers. The single
		/// xyCalib value fills both the X and Y calibration, and all three units are fixed as "um".
		/// </summary>
		private static HeightMapImageInfo GetVk1HeightMapImageInfo( string _fileName, string _vimFileName, string _textureFileName, Rectangle _clippingRect )
		{
			JaldanixRect  clipping = new JaldanixRect();

			// どの位置からデータを取り出すか決定
			int  imageWidth   = Vk1FixedWidth;
			int  imageHeight  = Vk1FixedHeight;
			if( _clippingRect.IsEmpty == false )
			{
				imageWidth   = _clippingRect.Width;
				imageHeight  = _clippingRect.Height;
				clipping.X = _clippingRect.X;
				clipping.Y = _clippingRect.Y;
				clipping.Width  = (uint)_clippingRect.Width;
				clipping.Height = (uint)_clippingRect.Height;
			}

			IntPtr  brightnessImageData = JaldanixCommon.JaldanixAllocImageData( imageWidth, imageHeight, JaldanixPixelFormat.PIXEL8_RAW );
			IntPtr  heightImageData     = JaldanixCommon.JaldanixAllocImageData( imageWidth, imageHeight, JaldanixPixelFormat.PIXEL16_RAW );

			JaldanixCommon.JaldanixLoad3DDataVK1( _fileName, brightnessImageData, heightImageData,
				out int textureMin, out int textureMax, out int heightMin, out int heightMax,
				out double realLowPos, out double xyCalib, out double zCalib, clipping);

			JaldanixCommon.JaldanixFreeImageData( brightnessImageData );
			JaldanixCommon.JaldanixFreeImageData( heightImageData );

			HeightMapImageInfo	imageInfo = new HeightMapImageInfo(
				System.IO.Path.GetFileName(_vimFileName),
				System.IO.Path.GetFileName(_textureFileName),
				imageWidth, imageHeight,
				heightMin, heightMax, textureMin, textureMax, realLowPos, xyCalib, xyCalib, zCalib,
				 "um",  "um",  "um" );

			return imageInfo;
		}
		#endregion

		#region Vk3Fiel
		/// <summary>
		/// Present means the native header query returns nonzero for the image type, which is
		/// passed as its int value. Width, height and format are discarded.
		/// </summary>
		public static bool IsVk3ImageExists(string _fileName, VkImageType _imageType)
		{
			int width, height;
			JaldanixPixelFormat jaldanixPixelFormat;
			var result = JaldanixCommon.JaldanixGet3DDataInfoVK3(_fileName, (int)_imageType, out width, out height, out jaldanixPixelFormat);
			return result != 0;
		}
		public static bool IsVk3ColorImageExists(string _fileName)
		{
			return IsVk3ImageExists(_fileName, VkImageType.ColorImage);
		}
		public static bool IsVk3BrightnessImageExists(string _fileName)
		{
			return IsVk3ImageExists(_fileName, VkImageType.BrightnessImage);
		}
		public static bool IsVk3ColorPeakImageExists(string _fileName)
		{
			return IsVk3ImageExists(_fileName, VkImageType.ColorPeakImage);
		}
		public static bool IsVk3HeightImageExists(string _fileName)
		{
			return IsVk3ImageExists(_fileName, VkImageType.HeightImage);
		}

		/// <summary>
		/// Gets the full size and pixel format of the requested image type from the header. A clip
		/// replaces the size, then a buffer is allocated and filled. All calibration outputs of the
		/// load are discarded.
		/// </summary>
		private static IntPtr LoadVk3Image( string _fileName, VkImageType _imageType, Rectangle _clippingRect )
		{
			// get image info
			int width, height;
			JaldanixPixelFormat jaldanixPixelFormat;
			// The return value is not checked here; callers are expected to have probed the type
			// with IsVk3ImageExists.
			JaldanixCommon.JaldanixGet3DDataInfoVK3(_fileName, (int)_imageType, out width, out height, out jaldanixPixelFormat);

			JaldanixRect clipping = new JaldanixRect();

			// use clipping rect
			if (_clippingRect.IsEmpty == false )
			{
				width  = _clippingRect.Width;
				height = _clippingRect.Height;
				clipping.X = _clippingRect.X;
				clipping.Y = _clippingRect.Y;
				clipping.Width  = (uint)_clippingRect.Width;
				clipping.Height = (uint)_clippingRect.Height;
			}

			// alloc memory
			IntPtr pImageData = JaldanixCommon.JaldanixAllocImageData( width, height, jaldanixPixelFormat );
			// A zero handle from the allocation ends the load with InvalidDataException before the
			// file is read.
			if( pImageData == IntPtr.Zero )
			{
				throw new System.IO.InvalidDataException();
			}

			// load
			double min, max, low, high, calib;
			int calibNum;
			
			System.Text.StringBuilder sbUnitX = new System.Text.StringBuilder(255);
			System.Text.StringBuilder sbUnitY = new System.Text.StringBuilder(255);
			
			JaldanixCommon.JaldanixLoad3DDataVK3(_fileName, (int)_imageType, pImageData, 
				out min, out max, out low, out high, out calib, out calibNum, sbUnitX, sbUnitY, clipping);

			return pImageData;
		}

		/// <summary>
		/// Gathers VK3 info from two loads at the same size. The brightness load gives the XY
		/// calibration, the brightness maximum and the shared X/Y unit. The height load gives the
		/// height base, the Z calibration, the height maximum and the Z unit. Both minimums are
		/// reported as 0.
		/// </summary>
		public static HeightMapImageInfo GetVk3HeightMapImageInfo(string _fileName ,string _vimFileName,
			string _textureFileName, Rectangle _clippingRect)
		{
			// get imageinfo
			int width, height;
			JaldanixPixelFormat jaldanixPixelFormat;
			JaldanixCommon.JaldanixGet3DDataInfoVK3(_fileName, (int)VkImageType.HeightImage, out width, out height, out jaldanixPixelFormat);

			JaldanixRect clipping = new JaldanixRect();

			// use clipping rect
			if (_clippingRect.IsEmpty == false )
			{
				width  = _clippingRect.Width;
				height = _clippingRect.Height;
				clipping.X = _clippingRect.X;
				clipping.Y = _clippingRect.Y;
				clipping.Width  = (uint)_clippingRect.Width;
				clipping.Height = (uint)_clippingRect.Height;
			}

			int brightnessMax;
			System.Text.StringBuilder sbCalibUnit = new System.Text.StringBuilder(255);
			double xyCalib;
			int heightMax;
			double heightBase, zCalib;
			System.Text.StringBuilder sbCalibUnitZ;

			// The brightness image can have its own pixel format, so it is queried separately. Its
			// size outputs are discarded in favour of the height or clip size.
			JaldanixCommon.JaldanixGet3DDataInfoVK3(_fileName, (int)VkImageType.BrightnessImage, out _, out _, out var brightnessJaldanixPixelFormat );

			// Allocated at the height image's size, or the clip size, so the same JaldanixRect
			// applies to both loads.
			IntPtr pBrightnessImage = JaldanixCommon.JaldanixAllocImageData(width, height, brightnessJaldanixPixelFormat);

			try
			{ 
				System.Text.StringBuilder sbUnitY = new System.Text.StringBuilder(255);
				// The fourth out value of the brightness load is the XY calibration, and
				// its first unit buffer is reused for both the X and Y units.
				JaldanixCommon.JaldanixLoad3DDataVK3(_fileName, (int)VkImageType.BrightnessImage, pBrightnessImage, out _, out _, out _,
				out xyCalib, out _, out brightnessMax, sbCalibUnit, sbUnitY, clipping);
			}
			finally
			{
				// The brightness buffer is needed only to get the load's outputs, so it is freed
				// in finally as soon as the call returns.
				JaldanixCommon.JaldanixFreeImageData(pBrightnessImage);
			}

			sbCalibUnitZ = new System.Text.StringBuilder(255);
			// Allocated with the height image's pixel format from the first header query.
			IntPtr pImageData = JaldanixCommon.JaldanixAllocImageData(width, height, jaldanixPixelFormat);
			try
			{
				System.Text.StringBuilder sbUnitX = new System.Text.StringBuilder(255);
				// Keeps the third, fifth and sixth numeric outputs and the second unit buffer.
				// sbUnitX is filled but not read.
				JaldanixCommon.JaldanixLoad3DDataVK3(_fileName, (int)VkImageType.HeightImage, pImageData, 
				out _ ,out _ , out heightBase, out _, out zCalib, out heightMax, sbUnitX, sbCalibUnitZ, clipping);
			}
			finally
			{
				// The height buffer is freed in finally, so this method returns only the info
				// object and no image.
				JaldanixCommon.JaldanixFreeImageData(pImageData);
			}

            HeightMapImageInfo imageInfo = new HeightMapImageInfo(
				System.IO.Path.GetFileName(_vimFileName),
				System.IO.Path.GetFileName(_textureFileName),
				width, height, 0, heightMax, 0, brightnessMax,
				heightBase, xyCalib, xyCalib, zCalib,
				sbCalibUnit.ToString(), sbCalibUnit.ToString(), sbCalibUnitZ.ToString());

			return imageInfo;

		}

		#endregion


	}
	#endregion
}
