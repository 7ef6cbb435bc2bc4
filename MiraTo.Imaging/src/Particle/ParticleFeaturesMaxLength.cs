/*
 * Holds, in an internal field, a native struct packed to one byte with a single double for the
 * maximum length; the public constructor leaves it zero.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Particle
{
	/// <summary>
	/// 粒子の最大長を表すクラスです。
	/// </summary>
	public class ParticleFeaturesMaxLength
	{
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixParticleFeaturesMaxLength
		{
			public double Value;
		}

		internal JaldanixParticleFeaturesMaxLength value;

		public ParticleFeaturesMaxLength()
		{
		}
	}
}
