using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling.Imaging
{
	/// <summary>
	/// LEXT file
	/// </summary>
	internal class Lext : IDisposable
	{
		/// <summary>
		/// Light X calibration path
		/// </summary>
		private const string LightXCalibPath = "//IntensityDataPerPixelX";

		/// <summary>
		/// Light Y calibration path
		/// </summary>
		private const string LightYCalibPath = "//IntensityDataPerPixelY";

		/// <summary>
		/// Height X calibration path
		/// </summary>
		private const string HeightXCalibPath = "//HeightDataPerPixelX";

		/// <summary>
		/// Height Y calibration path
		/// </summary>
		private const string HeightYCalibPath = "//HeightDataPerPixelY";

		/// <summary>
		/// Height Z calibration path
		/// </summary>
		private const string HeightZCalibPath = "//HeightDataPerPixelZ";

		/// <summary>
		/// calibration unit (fixed)
		/// </summary>
		private const string CalibUnit = "um";

		/// <summary>
		/// z calibration unit (fixed)
		/// </summary>
		private const string ZCalibUnit = "um";

		/// <summary>
		/// calibration ratio
		/// </summary>
		private const double CalibrationRatio = 1000000.0;

		/// <summary>
		/// FileName
		/// </summary>
		private readonly string fileName;

		/// <summary>
		/// ImageCount
		/// </summary>
		private readonly int imageCount;

		/// <summary>
		/// Size
		/// </summary>
		private readonly Size size;

		/// <summary>
		/// Image Description
		/// </summary>
		private readonly string imageDesc;

		/// <summary>
		/// X Calibration
		/// </summary>
		private readonly double xCalib;

		/// <summary>
		/// Y Calibration
		/// </summary>
		private readonly double yCalib;

		/// <summary>
		/// Z Calibration
		/// </summary>
		private readonly double zCalib;

		/// <summary>
		/// Initializes a new instance of the <see cref="Lext" /> class.
		/// </summary>
		/// <param name="_fileName">The file name.</param>
		public Lext(string _fileName)
		{
			// Any failure below is logged and swallowed, and fields not yet set keep their
			// defaults: count 0, empty size, null description, calibration 0. With count 0, Type
			// reports LightHeight.
			this.fileName = _fileName;
			try
			{
				// get LEXT file info
				int width;
				int height;
				// The capacity sets the size of the buffer offered to the native call for the
				// description text.
				StringBuilder imageDesc = new StringBuilder(10000);
				JaldanixCommon.JaldanixGetLextProperties(this.fileName, out this.imageCount, out width, out height, imageDesc);
				this.size = new Size(width, height);
				this.imageDesc = imageDesc.ToString();

				// Calibration
				this.xCalib = this.GetXmlDouble(LightXCalibPath);
				this.yCalib = this.GetXmlDouble(LightYCalibPath);
				this.zCalib = this.GetXmlDouble(HeightZCalibPath);
			}
			catch(Exception err)
			{
				Logging.TraceLog.WriteExceptionInfo(err);
			}
		}

		/// <summary>
		/// Releases resources of the <see cref="Lext"/> class.
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>
		/// File path of the LEXT file.
		/// </summary>
		public string FileName => this.fileName;

		/// <summary>
		/// Image count.
		/// </summary>
		public int ImageCount => this.imageCount;

		/// <summary>
		/// Type of the LEXT file.
		/// </summary>
		public LextType Type => this.ImageCount == 5 ? LextType.ColorLightHeight : LextType.LightHeight;

		/// <summary>
		/// Image size.
		/// </summary>
		public Size Size => this.size;

		/// <summary>
		/// Image description of the LEXT file.
		/// </summary>
		public string ImageDescription => this.imageDesc;

		/// <summary>
		/// X calibration.
		/// </summary>
		public double XCalibration => this.xCalib / CalibrationRatio;

		/// <summary>
		/// Y calibration.
		/// </summary>
		public double YCalibration => this.yCalib / CalibrationRatio;

		/// <summary>
		/// Calibration unit.
		/// </summary>
		public string CalibrationUnit => CalibUnit;

		/// <summary>
		/// Z calibration.
		/// </summary>
		public double ZCalibration => this.zCalib / CalibrationRatio;

		/// <summary>
		/// Z calibration unit.
		/// </summary>
		public string ZCalibrationUnit => ZCalibUnit;

		/// <summary>
		/// Read color image.
		/// </summary>
		/// <returns>Returns pointer to LEXT's color image.</returns>
		public IntPtr ReadColorImage()
		{
			// Returns IntPtr.Zero when there is no color image. Save treats a zero color pointer
			// as the 4-image layout.
			IntPtr ptr = IntPtr.Zero;
			if(this.Type == LextType.ColorLightHeight)
			{
				ptr = this.GetImage(0);
			}
			return ptr;
		}

		/// <summary>
		/// Read light image.
		/// </summary>
		/// <returns>Returns pointer to LEXT's light image.</returns>
		public IntPtr ReadLightImage()
		{
			IntPtr ptr;
			// Image layout: with 5 images it is 0 color, 1 thumbnail, 2 light, 3 height, 4 1bit.
			// Otherwise it is 0 light, 1 thumbnail, 2 height, 3 1bit. Save writes in the same
			// order.
			if(this.Type == LextType.ColorLightHeight)
			{
				ptr = this.GetImage(2);
			}
			else
			{
				ptr = this.GetImage(0);
			}
			return ptr;
		}

		/// <summary>
		/// Read height image.
		/// </summary>
		/// <returns>Returns pointer to LEXT's height image.</returns>
		public IntPtr ReadHeightImage()
		{
			IntPtr ptr;
			if(this.Type == LextType.ColorLightHeight)
			{
				ptr = this.GetImage(3);
			}
			else
			{
				ptr = this.GetImage(2);
			}
			return ptr;
		}

		/// <summary>
		/// Read thumbnail image.
		/// </summary>
		/// <returns>Returns pointer to LEXT's thumbnail image.</returns>
		public IntPtr ReadThumbnailImage()
		{
			IntPtr ptr = this.GetImage(1);
			return ptr;
		}

		/// <summary>
		/// Read 1bit image.
		/// </summary>
		/// <returns>Returns pointer to LEXT's 1bit image.</returns>
		public IntPtr Read1bitImage()
		{
			IntPtr ptr;
			if(this.Type == LextType.ColorLightHeight)
			{
				ptr = this.GetImage(4);
			}
			else
			{
				ptr = this.GetImage(3);
			}
			return ptr;
		}

		/// <summary>
		/// save to file after order.
		/// </summary>
		/// <param name="_fileName">The file name.</param>
		/// <param name="_colorImage">The color image.</param>
		/// <param name="_heightImage">The height image.</param>
		/// <param name="_lightImage">The light image.</param>
		/// <param name="_thumbnailImage">The thumbnail image.</param>
		/// <param name="_1bitImage">The bit image.</param>
		/// <param name="_baseLext">The base lext.</param>
		/// <param name="_calibration">The calibration.</param>
		/// <param name="_zCalibration">The z calibration.</param>
		/// <param name="_resizeScale">The resize scale.</param>
		/// <param name="_calibUnit">The calibration unit.</param>
		public static void Save(string _fileName, IntPtr _colorImage, IntPtr _heightImage, IntPtr _lightImage, IntPtr _thumbnailImage, IntPtr _1bitImage, Lext _baseLext, double _calibration,
			double _zCalibration, double _resizeScale, string _calibUnit)
		{
			// The stored unit is fixed at um, so the calibration is converted to um. Example: "mm"
			// 0.005 becomes 5, and "nm" 500 becomes 0.5. "um" and unlisted units pass unchanged.
			switch (_calibUnit)
			{
				case "nm":
					_calibration *= 0.001;

					break;
				case "mm":
					_calibration *= 1000;

					break;
				case "cm":
					_calibration *= 10000;

					break;
				case "m":
					_calibration *= 1000000;

					break;
				case "km":
					_calibration *= 1000000000;

					break;
				case "mil":
					_calibration *= 25.400050800101603;

					break;
				case "inch":
					_calibration *= 25400.050800101602;

					break;
			}

			// The converted buffer is allocated before the try and freed in the finally. Only this
			// buffer is freed here; the caller keeps ownership of the other pointers.
			IntPtr pSave1bitImage = Convert8bitTo1bit(_1bitImage);

			try
			{
				IntPtr[] images;

				// The order must match the layout the Read* methods use, with the color image
				// first when present.
				if(_colorImage != IntPtr.Zero)
				{
					images = new[] {_colorImage, _thumbnailImage, _lightImage, _heightImage, pSave1bitImage};
				}
				else
				{
					images = new[] {_lightImage, _thumbnailImage, _heightImage, pSave1bitImage};
				}

				XmlDocument doc = new XmlDocument();
				// The base file's description is the template. All five nodes must exist, since
				// SelectSingleNode returns null for a missing one.
				doc.LoadXml(_baseLext.ImageDescription);
				doc.SelectSingleNode(LightXCalibPath).InnerText = $"{_calibration * CalibrationRatio}";
				doc.SelectSingleNode(LightYCalibPath).InnerText = $"{_calibration * CalibrationRatio}";
				doc.SelectSingleNode(HeightXCalibPath).InnerText = $"{_calibration * CalibrationRatio}";
				doc.SelectSingleNode(HeightYCalibPath).InnerText = $"{_calibration * CalibrationRatio}";
				doc.SelectSingleNode(HeightZCalibPath).InnerText = $"{_zCalibration * CalibrationRatio}";
				string xmlImageDesc;
				{
					MemoryStream memoryStream = new MemoryStream();
					doc.Save(memoryStream);
					StreamReader stream = new StreamReader(memoryStream);
					// Rewind before reading, otherwise ReadToEnd returns nothing.
					memoryStream.Seek(0, SeekOrigin.Begin);
					xmlImageDesc = stream.ReadToEnd();
				}
				JaldanixCommon.JaldanixSaveLext2(images, images.Length, _baseLext.FileName, xmlImageDesc, _fileName);
			}
			finally
			{
				JaldanixCommon.JaldanixFreeImageData(pSave1bitImage);
			}
		}

		/// <summary>
		/// Get image of this LEXT.
		/// </summary>
		/// <param name="_index">Index of inner image.</param>
		/// <returns>Returns pointer to specified image.</returns>
		private IntPtr GetImage(int _index)
		{
			IntPtr hImage = JaldanixCommon.JaldanixLoadLextImage(this.FileName, _index);
			return hImage;
		}

		/// <summary>
		/// Get specified XML node.
		/// </summary>
		/// <param name="_path">Target node's XML path.</param>
		/// <returns>Node value in string format.</returns>
		/// <exception cref="System.IO.InvalidDataException">Not found the specified XML node.</exception>
		private string GetXmlText(string _path)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(this.imageDesc);
			XmlNode node = doc.SelectSingleNode(_path);
			if(node != null)
			{
				return node.InnerText;
			}

			// Callers rely on this exception for a missing node. The constructor catches it.
			throw new InvalidDataException();
		}

		/// <summary>
		/// Get specified XML node.
		/// </summary>
		/// <param name="_path">Target node's XML path.</param>
		/// <returns>Node value in double format.</returns>
		/// <exception cref="System.IO.InvalidDataException">Not found the specified XML node.</exception>
		private double GetXmlDouble(string _path)
		{
			return Convert.ToDouble(this.GetXmlText(_path));
		}

		/// <summary>
		/// convert 8 bit image to 1 bit image
		/// </summary>
		/// <param name="_pSrcImage">8bit image</param>
		/// <returns>1bit image</returns>
		private static IntPtr Convert8bitTo1bit(IntPtr _pSrcImage)
		{
			// The source is read as one byte per pixel, and any nonzero byte becomes a set bit.
			// The returned buffer must be released with JaldanixFreeImageData, which Save does.
			ImageData srcData = Utility.MarshalPtrToImageData(_pSrcImage);
			IntPtr pDstImage = JaldanixCommon.JaldanixAllocImageData((int) srcData.Width, (int) srcData.Height, JaldanixPixelFormat.Format1bpp);
			ImageData dstData = Utility.MarshalPtrToImageData(pDstImage);

			// When Origin is 1, source rows are read top-down. Otherwise they are read bottom-up,
			// so the output rows are always written from row 0 in top-down order.
			if(1 == (int)srcData.Origin)
			{
				for(uint row = 0; row < srcData.Height; row++)
				{
					for(uint col = 0; col < srcData.Width; col++)
					{
						int srcIndex = (int) (col + row * srcData.Stride);
						bool bit = 0 != Marshal.ReadByte(srcData.Scan0, srcIndex);

						// Eight pixels share one byte. Example: col 13 goes to byte 1 of the row
						// with bit index 5.
						int dstIndex = (int) (col / 8 + row * dstData.Stride);
						int dstBit = (int) (col % 8);
						byte dstByte = Marshal.ReadByte(dstData.Scan0, dstIndex);
						Marshal.WriteByte(dstData.Scan0, dstIndex, BitHelper.SetBit(dstByte, dstBit, bit));
					}
				}
			}
			else
			{
				for(uint row = 0; row < srcData.Height; row++)
				{
					for(uint col = 0; col < srcData.Width; col++)
					{
						int srcIndex = (int) (col + (srcData.Height - 1 - row) * srcData.Stride);
						bool bit = 0 != Marshal.ReadByte(srcData.Scan0, srcIndex);

						int dstIndex = (int) (col / 8 + row * dstData.Stride);
						int dstBit = (int) (col % 8);
						byte dstByte = Marshal.ReadByte(dstData.Scan0, dstIndex);
						Marshal.WriteByte(dstData.Scan0, dstIndex, BitHelper.SetBit(dstByte, dstBit, bit));
					}
				}
			}

			return pDstImage;
		}
	}

}
