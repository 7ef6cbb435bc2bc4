/*
	粒子特徴量計測用構造体
*/
using System.Runtime.InteropServices;
using MiraTo.Win32;

namespace MiraTo.Imaging.Particle
{
	/// <summary>
	/// 方向値(角度)を表すクラスです。
	/// </summary>
	public class ParticleFeaturesDirection
	{
		/// <summary>
		/// Pack=1 sequential layout of one double followed by three VsPointD values must match the
		/// native record.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct JaldanixParticleFeaturesDirection
		{
			public double		Value;
			public VsPointD	CenterOfGravity;
			public VsPointD	Bounds1;
			public VsPointD	Bounds2;
		}
		
		/// <summary>
		/// The native measurement fills this struct, and the class exposes only its Value field.
		/// </summary>
		internal JaldanixParticleFeaturesDirection value;
		
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public unsafe ParticleFeaturesDirection()
		{
			// Pins the field so its address stays fixed while it is zeroed.
			fixed (JaldanixParticleFeaturesDirection* pValue=&value)
			{
				Kernel32.ZeroMemory( pValue,(uint)sizeof(JaldanixParticleFeaturesDirection));
			}
		}

		/// <summary>
		/// 計測値を取得します
		/// </summary>
		public double Value
		{
			get
			{
				// Returns the stored angle value, which stays zero until the native measurement
				// fills it.
				return value.Value;
			}
		}
	}
}
