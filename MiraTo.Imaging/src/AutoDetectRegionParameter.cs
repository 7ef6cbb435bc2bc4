/*
 * Holds the settings for automatic region detection. The start point, range, connectivity and
 * feature flag live in a packed native struct that internal code passes on, and the public
 * properties read and write straight through to it. The X and Y calibration factors and the origin
 * setting are plain managed fields kept outside that struct. Point is converted between D2Point
 * and VsPoint on every get and set.
 */
using System;
using System.Runtime.InteropServices;

using MiraTo.D2Figure;

namespace MiraTo.Imaging
{
	public class AutoDetectRegionParameter
	{
		/// <summary>
		/// Backing store for Point, Range, Connection and ParticleFeatures; each of those
		/// properties reads or writes this struct directly.
		/// </summary>
		internal JaldanixAutoDetectRegionParameter parameter = new JaldanixAutoDetectRegionParameter();

		/// <summary>
		/// 自動検出の開始点を参照/指定します。
		/// </summary>
		public D2Point Point
		{
			// Each get builds a new D2Point, so changing the returned point does not change the
			// stored value; assign Point again instead.
			get { return new D2Point( parameter.Point ); }
			set { parameter.Point = value.VsPoint; }
		}
		/// <summary>
		/// 粒子検出の敏感度を参照/指定します。
		/// </summary>
		public int Range
		{
			get { return parameter.Range; }
			set { parameter.Range = value; }
		}

		/// <summary>
		/// 自動検出の連結性を参照/指定します。
		/// </summary>
		public JaldanixConnection Connection
		{
			get { return parameter.Connection; }
			set { parameter.Connection = value; }
		}
		/// <summary>
		/// 粒子の特徴量情報を取得するかどうかを参照/指定します。
		/// </summary>
		public bool ParticleFeatures
		{
			get { return parameter.ParticleFeatures; }
			set { parameter.ParticleFeatures = value; }
		}

		/// <summary>
		/// Defaults to 1.0 and is not part of the native struct.
		/// </summary>
		private double xClb = 1.0;
		/// <summary>
		/// 結果のキャリブレーションを指定します。
		/// Calibraion = 1 / XCalibrationとなります。
		/// </summary>
		public double XCalibration
		{
			set { xClb = value; }
			get { return xClb; }
		}
		private double yClb = 1.0;
		/// <summary>
		/// 結果のキャリブレーションを指定します。
		/// Calibraion = 1 / YCalibrationとなります。
		/// </summary>
		public double YCalibration
		{
			set { yClb = value; }
			get { return yClb; }
		}

		internal JaldanixFrnOriginSetting originSetting = new JaldanixFrnOriginSetting();

		/// <summary>
		/// 位置情報を取得する際の基準を設定します。
		/// </summary>
		public JaldanixFrnOriginSetting OriginSetting
		{
			get { return originSetting; }
			set { originSetting = value; }
		}

		/// <summary>
		/// Sequential with Pack = 1, so field order and types decide the native layout; reordering
		/// or retyping a field changes what native code reads.
		/// </summary>
		[ StructLayout( LayoutKind.Sequential, Pack = 1) ]
		internal struct JaldanixAutoDetectRegionParameter
		{
			public VsPoint Point;
			public int Range;
			public JaldanixConnection Connection;
			public bool ParticleFeatures;
		}
	}
}
