/*
 * Holds, in an internal field, a native struct packed to one byte with a single double for the
 * particle breadth; the public constructor leaves it zero.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Particle
{
	/// <summary>
	/// 粒子の幅を表すクラスです。
	/// </summary>
	public class ParticleFeaturesBreadth
	{
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixParticleFeaturesBreadth
		{
			public double Value;
		}

		internal JaldanixParticleFeaturesBreadth value;

		public ParticleFeaturesBreadth()
		{
		}
	}
}
