/*
	粒子特徴量計測用構造体
*/
using System.Runtime.InteropServices;
using MiraTo.D2Figure;

namespace MiraTo.Imaging.Particle
{
	/// <summary>
	/// グレー画像の重心値を表すクラスです。
	/// </summary>
	public class ParticleFeaturesGravityValue
	{
		/// <summary>
		/// Nests the plain value record by value, followed by a centre point, in Pack=1 sequential
		/// layout.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct JaldanixParticleFeaturesGravityValue
		{
			/// <summary>
			/// Embedded inline, so its layout must also match the native record.
			/// </summary>
			public ParticleFeaturesValue.JaldanixParticleFeaturesValue	Value;
			public VsPointD CenterOfGravity;
		}
		
		/// <summary>
		/// A struct field, so its fields start zeroed without an explicit call.
		/// </summary>
		internal JaldanixParticleFeaturesGravityValue value;
		
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public ParticleFeaturesGravityValue()
		{
		}

		/// <summary>
		/// 計測値を取得します
		/// </summary>
		public ParticleFeaturesValue Value
		{
			get
			{
				// Each call builds a new wrapper around the current nested value.
				return new ParticleFeaturesValue(value.Value);
			}
		}

		/// <summary>
		/// 重心値を取得します
		/// </summary>
		public D2PointD CenterOfGravity
		{
			get
			{
				// Each call builds a new D2PointD from the stored centre.
				return new D2PointD(value.CenterOfGravity);
			}
		}

	}
}
