/*
	粒子解析3D用パラメータクラス
*/
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Particle
{
	/// <summary>
	/// 粒子解析3Dパラメータです。
	/// </summary>
	public class D3ParticleFeaturesParameters : IDisposable
	{
		/// <summary>
		/// Pack=1 sequential layout must match the native 3D particle parameter record, including
		/// field order.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct Jaldanix3DParticleFeaturesParameters
		{
			/// <summary>
			/// Holds the pointer from ImageDataUtil for the height image, not a copy of the image.
			/// </summary>
			public IntPtr							HeightData;					// 画像
			public JaldanixChannel						Channel;					// 画像のチャネル
			/// <summary>
			/// Native buffer of doubles that this object allocates; it is freed by the
			/// GCalibrationTable setter on reassignment and by Dispose.
			/// </summary>
			public IntPtr							GCalibrationTable;			// Ｚ校正テーブル
			public JaldanixBaseOfHeights					BaseOfHeights;				// 高さの基準
			public int								BaseCorrectValue;			// 基準補正値
			public VsRange Threshold;				// スレッショルド
			public JaldanixParticleFeaturesMountOrValley	MountOrValley;				// 山谷区別
		}
		
		/// <summary>
		/// Every public property writes into this struct, and all of them are write-only.
		/// </summary>
		internal Jaldanix3DParticleFeaturesParameters parameter;
		
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public D3ParticleFeaturesParameters()
		{
			// Channel and MountOrValley are not set here and keep their zero defaults.
			parameter.HeightData=IntPtr.Zero;
			parameter.GCalibrationTable=IntPtr.Zero;
			parameter.BaseOfHeights=JaldanixBaseOfHeights.Invalid;
			parameter.BaseCorrectValue=0;
			parameter.Threshold.Lo=0;
			parameter.Threshold.Hi=0;
		}
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="imageData">高さ画像</param>
		/// <param name="channel">チャンネル</param>
		/// <param name="gClb">Z校正</param>
		/// <param name="baseOfHeights">ベース位置タイプ</param>
		/// <param name="baseCorrectValue">ベース補正値</param>
		/// <param name="th">閾値</param>
		public D3ParticleFeaturesParameters(JaldanixImageData imageData,JaldanixChannel channel,Calibration gClb,
			JaldanixBaseOfHeights baseOfHeights,int baseCorrectValue,VsRange th)
			: this(imageData,channel,gClb,baseOfHeights,baseCorrectValue,th,JaldanixParticleFeaturesMountOrValley.Invalid)
		{
		}
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="imageData">高さ画像</param>
		/// <param name="channel">チャンネル</param>
		/// <param name="gClb">Z校正</param>
		/// <param name="baseOfHeights">ベース位置タイプ</param>
		/// <param name="baseCorrectValue">ベース補正値</param>
		/// <param name="th">閾値</param>
		/// <param name="morv">山谷区別</param>
		public D3ParticleFeaturesParameters(JaldanixImageData imageData,JaldanixChannel channel,Calibration gClb,
			JaldanixBaseOfHeights baseOfHeights,int baseCorrectValue,VsRange th,JaldanixParticleFeaturesMountOrValley morv)
		{
			// Sets the image pointer through the property, which resolves the native image data.
			HeightData=imageData;
			parameter.Channel=channel;
			// One calibration entry per depth level; for example, a depth of 256 gives 256
			// doubles.
			double[] gClbTable=new double[ imageData.Depth ];
			// Fills the table from index 0 across its full length.
			gClb.CreateCalibrationTable( gClbTable,0,gClbTable.Length);
			// The setter copies the managed array into a new native buffer; for example, 256
			// entries take 2048 bytes.
			GCalibrationTable=gClbTable;
			BaseOfHeights=baseOfHeights;
			BaseCorrectValue=baseCorrectValue;
			Threshold=th;
			MountOrValley=morv;
		}

		/// <summary>
		/// リソースを解放します
		/// </summary>
		public void Dispose()
		{
			// Frees the native calibration table only when one was allocated.
			if(parameter.GCalibrationTable!=IntPtr.Zero)
				Marshal.FreeHGlobal(parameter.GCalibrationTable);
		}

		/// <summary>
		/// 高さ画像を設定します
		/// </summary>
		public JaldanixImageData HeightData
		{
			set
			{
				// Stores only the native data pointer taken from the image.
				parameter.HeightData=ImageDataUtil.GetJaldanixImageData( value );
			}
		}
		/// <summary>
		/// Ｚ校正テーブルを設定します
		/// </summary>
		public double[] GCalibrationTable
		{
			set
			{
				// Frees any earlier buffer before allocating a new one, so repeated assignments do
				// not keep old native tables.
				if(parameter.GCalibrationTable!=IntPtr.Zero)
				{
					Marshal.FreeHGlobal(parameter.GCalibrationTable);
					parameter.GCalibrationTable=IntPtr.Zero;
				}
				// Allocates 8 bytes per double; for example, 10 entries need 80 bytes.
				parameter.GCalibrationTable=Marshal.AllocHGlobal( value.Length*8 );
				// Copies every element of the array into the native buffer.
				Marshal.Copy( value,0,parameter.GCalibrationTable,value.Length );
			}
		}
		/// <summary>
		/// ベースの位置を設定します
		/// </summary>
		public JaldanixBaseOfHeights BaseOfHeights
		{
			set
			{
				// Stored as is, with no range check.
				parameter.BaseOfHeights=value;
			}
		}
		/// <summary>
		/// ベース補正値を設定します
		/// </summary>
		public int BaseCorrectValue
		{
			set
			{
				// Stored unchanged for the native call.
				parameter.BaseCorrectValue=value;
			}
		}
		/// <summary>
		/// 閾値を設定します
		/// </summary>
		public VsRange Threshold
		{
			set
			{
				// Replaces both Lo and Hi together.
				parameter.Threshold=value;
			}
		}
		/// <summary>
		/// 山と谷の区別情報
		/// </summary>
		public JaldanixParticleFeaturesMountOrValley MountOrValley
		{
			set
			{
				// The five-argument constructor path sets this to Invalid.
				parameter.MountOrValley=value;
			}
		}
	}
}
