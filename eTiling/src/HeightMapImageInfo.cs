/*
 * Serializable record of one height-map image: image and texture file names, pixel size, value
 * ranges, per-axis calibration factors and unit labels. The full constructor copies every argument
 * into private backing fields exposed through plain get/set properties, while the parameterless
 * one leaves strings null and numbers zero. GrayToHeight turns a gray level into a height using
 * only CalibZ and RealLowPos.
 */
using System;

namespace eTiling
{
	/// <summary>
	/// HeightMapImageInfo の概要の説明です。
	/// </summary>
	[Serializable()]
	public class HeightMapImageInfo
	{
		public HeightMapImageInfo()
		{
		}

		public HeightMapImageInfo(
			string strFileName ,
			string strTextureFileName ,
			int iImageWidth ,
			int iImageHeight ,
			int iHeightmapMin ,
			int iHeightmapMax ,
			int iTextureMin ,
			int iTextureMax ,
			double dRealLowPos ,
			double dCalibX ,
			double dCalibY ,
			double dCalibZ ,
			string strUnitX ,
			string strUnitY ,
			string strUnitZ
		)
		{
			this.FileName = strFileName;
			this.TextureFileName = strTextureFileName;
			this.ImageWidth	= iImageWidth;
			this.ImageHeight = iImageHeight;
			this.HeightmapMin = iHeightmapMin;
			this.HeightmapMax = iHeightmapMax;
			this.TextureMin = iTextureMin;
			this.TextureMax = iTextureMax;
			this.RealLowPos = dRealLowPos;
			this.CalibX	= dCalibX;
			this.CalibY	= dCalibY;
			this.CalibZ	= dCalibZ;
			this.UnitX = strUnitX;
			this.UnitY = strUnitY;
			this.UnitZ = strUnitZ;
		}

		private string fileName;
		public string FileName
		{
			set{ this.fileName = value; }
			get{ return this.fileName; }
		}

		private int imageWidth;
		public int ImageWidth
		{
			set{ this.imageWidth = value; }
			get{ return this.imageWidth; }
		}

		private int imageHeight;
		public int ImageHeight
		{
			set{ this.imageHeight = value; }
			get{ return this.imageHeight; }
		}

		private int heightmapMin;
		/// <summary>
		/// These four range properties are private, so outside code can set them only through the
		/// full constructor and cannot read them back.
		/// </summary>
		private int HeightmapMin
		{
			set{ this.heightmapMin = value; }
			get{ return this.heightmapMin; }
		}

		private int heightmapMax;
		private int HeightmapMax
		{
			set{ this.heightmapMax = value; }
			get{ return this.heightmapMax; }
		}

		private int textureMin;
		private int TextureMin
		{
			set{ this.textureMin = value; }
			get{ return this.textureMin; }
		}

		private int textureMax;
		private int TextureMax
		{
			set{ this.textureMax = value; }
			get{ return this.textureMax; }
		}

		/// <summary>
		/// Offset that GrayToHeight adds, so it is the height returned for gray level 0.
		/// </summary>
		private double realLowPos;
		public double RealLowPos
		{
			set{ this.realLowPos = value; }
			get{ return this.realLowPos; }
		}

		private double calibX;
		public double CalibX
		{
			set{ this.calibX = value; }
			get{ return this.calibX; }
		}

		private double calibY;
		public double CalibY
		{
			set{ this.calibY = value; }
			get{ return this.calibY; }
		}

		private double calibZ;
		public double CalibZ
		{
			set{ this.calibZ = value; }
			get{ return this.calibZ; }
		}

		private string unitX;
		public string UnitX
		{
			set{ this.unitX = value; }
			get{ return this.unitX; }
		}

		private string unitY;
		public string UnitY
		{
			set{ this.unitY = value; }
			get{ return this.unitY; }
		}

		private string unitZ;
		public string UnitZ
		{
			set{ this.unitZ = value; }
			get{ return this.unitZ; }
		}

		private string textureFileName;
		public string TextureFileName
		{
			set{ this.textureFileName = value; }
			get{ return this.textureFileName; }
		}

		/// <summary>
		/// Linear map: height = gray × CalibZ + RealLowPos. For example, gray 100 with CalibZ 0.5
		/// and RealLowPos -10 gives 40. The gray value is not range-checked and is widened to
		/// double before multiplying, so no int overflow occurs. On a default-constructed instance
		/// the result is always 0.
		/// </summary>
		public double GrayToHeight( int _gray )
		{
			return ( double )_gray * CalibZ + RealLowPos;
		}
	}
}
