/*
 * Wraps a native struct packed to one byte that holds one double feature value; the internal
 * constructor stores a struct received from native code, and the public one leaves it zero.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Particle
{
	/// <summary>
	/// 粒子の特徴量を表すクラスです。
	/// </summary>
	public class ParticleFeaturesValue
	{
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixParticleFeaturesValue
		{
			public double Value;
		}

		internal JaldanixParticleFeaturesValue value;

		public ParticleFeaturesValue()
		{
		}

		internal ParticleFeaturesValue(JaldanixParticleFeaturesValue v)
		{
			value = v;
		}
	}
}
