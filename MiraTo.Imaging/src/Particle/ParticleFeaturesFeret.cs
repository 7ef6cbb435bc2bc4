/*
 * Holds, in an internal field, a native struct packed to one byte with a single double for the
 * Feret diameter; the public constructor leaves it zero.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Particle
{
	/// <summary>
	/// フェレ径を表すクラスです。
	/// </summary>
	public class ParticleFeaturesFeret
	{
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixParticleFeaturesFeret
		{
			public double Value;
		}

		internal JaldanixParticleFeaturesFeret value;

		public ParticleFeaturesFeret()
		{
		}
	}
}
