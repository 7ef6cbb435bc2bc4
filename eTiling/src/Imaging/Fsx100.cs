/*
 * Opens a multi-frame TIFF with GDI+, numbers every frame across all frame dimensions into one
 * flat index, and reads an optional GarnetHead header stored as a binary-serialized TIFF property.
 * The header's zoom, objective lens and image size feed Calibration, which is 1.0 without a
 * header. GetImage selects a frame on the shared Bitmap and copies it out, so it must run before
 * Dispose releases that Bitmap.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Garnet.BusinessEntity.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace eTiling.Imaging
{
	/// <summary>
	/// FSX100 画像ファイルの読み書き処理を提供します。
	/// </summary>
	internal class Fsx100 : IDisposable
	{
		/// <summary>
		/// Garnet の記録する GarnetHead のタグ番号。
		/// </summary>
		private const int GARNET_HEAD_TAG = 34361;

		/// <summary>
		/// FSX100 の CCD の画素寸法 [um] 。
		/// </summary>
		private const double CellSize = 6.45;

		/// <summary>
		/// TIFF ファイルのハンドルです。
		/// </summary>
		private Bitmap tiff;

		/// <summary>
		/// 画像の記録ディメンション。
		/// </summary>
		private readonly Dictionary<int, TiffFrame> frames = new Dictionary<int, TiffFrame>();

		/// <summary>
		/// GarnetHead
		/// </summary>
		private readonly GarnetHead head;

		/// <summary>
		/// <see cref="Fsx100"/> クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="_fileName">ファイルのパスです。</param>
		public Fsx100(string _fileName)
		{
			this.tiff = new Bitmap(_fileName);

			// Running counter across dimensions: with dimensions of 3 and 2 frames, keys 0–2 map
			// to the first and 3–4 to the second, each keeping its index within its own dimension.
			int indexInFrame = 0;
			foreach(Guid guid in this.tiff.FrameDimensionsList)
			{
				FrameDimension frameDimension = new FrameDimension(guid);
				for(int i=0; i<this.tiff.GetFrameCount(frameDimension); ++i)
				{
					this.frames[indexInFrame] = new TiffFrame(frameDimension, i);
					indexInFrame++;
				}
			}

			try
			{
				// PropertyIdList and PropertyItems are read as parallel arrays, so the tag's
				// position picks the matching item; a missing tag leaves head null.
				int index = Array.IndexOf(this.tiff.PropertyIdList, GARNET_HEAD_TAG);
				if(0 <= index)
				{
					byte[] serializedHead = this.tiff.PropertyItems[index].Value;
					using (var stream = new MemoryStream())
					{
						try
						{
							BinaryFormatter formatter = new BinaryFormatter();
							// The binder limits which types the formatter may create; any other
							// type ends deserialization with an exception.
							formatter.Binder = new GarnetHeadBinder();
							stream.Write(serializedHead, 0, serializedHead.Length);
							stream.Seek(0, SeekOrigin.Begin);
							this.head = (GarnetHead)formatter.Deserialize(stream);

						}
						finally
						{
							stream.Close();
						}
					}
				}
			}
			catch(Exception err)
			{
				// Any failure here, including a rejected type, is only logged; construction still
				// succeeds with head left null.
				Logging.TraceLog.WriteExceptionInfo(err);
			}
		}

		/// <summary>
		/// GarnetHead の復元で、GarnetHead とそのメンバーの型だけを許すバインダーです。
		/// ほかの型は作らずに例外にします。
		/// </summary>
		private sealed class GarnetHeadBinder : SerializationBinder
		{
			/// <summary>
			/// 復元してよい型。
			/// </summary>
			private static readonly Type[] HeadTypes = { typeof(GarnetHead), typeof(ObjectiveLensData), typeof(GAMSObjective), typeof(GACAMImageSize) };

			/// <summary>
			/// Matches the full type name and only the simple assembly name, so a version or
			/// culture difference in the stored name still binds.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				foreach(Type type in HeadTypes)
				{
					if(type.FullName == typeName && type.Assembly.GetName().Name == new AssemblyName(assemblyName).Name)
					{
						return type;
					}
				}
				throw new SerializationException(typeName);
			}
		}

		/// <summary>
		/// オブジェクトを開放します。
		/// </summary>
		public void Dispose()
		{
			// Guarded and nulled so a second Dispose call does nothing.
			if(this.tiff != null)
			{
				this.tiff.Dispose();
				this.tiff = null;
			}
		}

		/// <summary>
		/// 画像枚数を取得します。
		/// </summary>
		public int ImageCount => this.frames.Count;

		/// <summary>
		/// calibration
		/// </summary>
		public double Calibration
		{
			get
			{
				if(this.head != null)
				{
					// Example: zoom 1.0 with an ofm2 lens gives magnification 40, so realsize is
					// 6.45 / 40 = 0.16125.
					double magnificaition = GetMagnification(this.head.ZoomValue, GetLensPower(this.head));
					double realsize = CellSize / magnificaition;

					int limitPixelCount;
					switch(this.head.ImageSize)
					{
						case GACAMImageSize.Standard:
							limitPixelCount = 340;
							break;

						case GACAMImageSize.SizeX0_5:
							limitPixelCount = 680;
							break;

						case GACAMImageSize.SizeX1_0:
							limitPixelCount = 680;
							break;

						case GACAMImageSize.SizeX2_0:
							limitPixelCount = 1360;
							break;

						case GACAMImageSize.SizeX3_0:
							limitPixelCount = 2040;
							break;

						case GACAMImageSize.SizeX6_0:
							limitPixelCount = 4080;
							break;

						default:
							limitPixelCount = 1360;
							break;
					}
					// Scales by 1360 over the size-specific count: SizeX2_0 (1360) keeps 0.16125,
					// Standard (340) gives 0.645, SizeX6_0 (4080) gives 0.05375; unlisted sizes
					// use 1360.
					return realsize * 1360.0 / limitPixelCount;
				}
				return 1.0;
			}
		}

		/// <summary>
		/// calibration unit
		/// </summary>
		public string CalibrationUnit => "um";

		/// <summary>
		/// 画像を取得します。Get image
		/// </summary>
		/// <param name="_index">index</param>
		/// <returns>画像 Image</returns>
		public Bitmap GetImage(int _index)
		{
			// Valid indices run from 0 to ImageCount - 1; any other key throws
			// KeyNotFoundException.
			TiffFrame info = this.frames[_index];
			// Changes the active frame of the shared Bitmap, so Width and Height below are those
			// of the chosen frame.
			this.tiff.SelectActiveFrame(info.FrameDimension, info.IndexInFrame);
			// The 24-bit RGB copy is a separate Bitmap owned by the caller and unaffected by later
			// frame changes or disposal of the source.
			var clonedBmp = new Bitmap(this.tiff.Width, this.tiff.Height, PixelFormat.Format24bppRgb);
			using(Graphics gr = Graphics.FromImage(clonedBmp))
			{
				gr.DrawImage(this.tiff, new Rectangle(0, 0, this.tiff.Width, this.tiff.Height));
			}
			return clonedBmp;
		}

		private static GAMSObjective GetLensPower(GarnetHead _garnetHeader)
		{
			GAMSObjective lensType = GAMSObjective.Non;

			// Takes the first objective flagged as observing; an empty array or no flagged entry
			// yields Non.
			if(_garnetHeader.ObjectiveLensDataValue.Length != 0)
			{
				for(int i = 0; i < _garnetHeader.ObjectiveLensDataValue.Length; i++)
				{
					if(_garnetHeader.ObjectiveLensDataValue[i].IsObservationFlag == true)
					{
						lensType = _garnetHeader.ObjectiveLensDataValue[i].ObjectiveLensType;
						break;
					}
				}
			}

			switch(lensType)
			{
				case GAMSObjective.ofm2:
					lensType = GAMSObjective.ofm2;
					break;
				case GAMSObjective.Peri:
					lensType = GAMSObjective.Peri;
					break;
			}

			return lensType;
		}

		private static double GetMagnification(double _zoomVal, GAMSObjective _lensPower)
		{
			// The base 40 also holds for Non, whose case leaves it unchanged; ofm3 uses 10,
			// Bashokan and Peri 60, and the result is zoom times this factor.
			double mmsure = 40;
			switch(_lensPower)
			{
				case GAMSObjective.ofm3:
					mmsure = 10;
					break;
				case GAMSObjective.ofm2:
				case GAMSObjective.Plane:
				case GAMSObjective.Fnan:
					mmsure = 40;
					break;
				case GAMSObjective.Bashokan:
				case GAMSObjective.Peri:
					mmsure = 60;
					break;
				case GAMSObjective.Non:
					break;
				default:
					mmsure = 40;
					break;
			}
			return _zoomVal * mmsure;
		}
	}

	/// <summary>
	/// image frame
	/// </summary>
	internal class TiffFrame
	{
		/// <summary>
		/// frame dimesion
		/// </summary>
		private readonly FrameDimension frameDimension;

		/// <summary>
		/// The index in frame.
		/// </summary>
		private readonly int indexInFrame;

		/// <summary>
		/// Initializes a new instance of the <see cref="TiffFrame"/> class.
		/// </summary>
		/// <param name="_frameDimension">The frame dimension.</param>
		/// <param name="_indexInFrame">The index in frame.</param>
		public TiffFrame(FrameDimension _frameDimension, int _indexInFrame)
		{
			// Pairs a GDI+ frame dimension with the frame's position inside it, the two arguments
			// SelectActiveFrame takes.
			this.frameDimension = _frameDimension;
			this.indexInFrame = _indexInFrame;
		}

		/// <summary>
		/// frame dimension
		/// </summary>
		public FrameDimension FrameDimension => this.frameDimension;

		/// <summary>
		/// The index in frame.
		/// </summary>
		public int IndexInFrame => this.indexInFrame;
	}
}
