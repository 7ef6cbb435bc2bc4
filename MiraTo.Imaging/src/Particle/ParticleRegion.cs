/*
 * A Particle wraps an empty, packed native struct that managed code never reads. It is built
 * either from a struct value or by marshalling that struct from a native pointer, and it is passed
 * back unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Particle
{
	/// <summary>
	/// 粒子抽出で検出された 1 つの粒子です。
	/// </summary>
	public class Particle
	{
		/// <summary>
		/// ネイティブが返す粒子情報です。中身は読まれないので、ネイティブから受け取ったまま渡し返します。
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixParticle
		{
		}

		internal JaldanixParticle particle;

		internal Particle(JaldanixParticle particle)
		{
			this.particle = particle;
		}

		internal Particle(IntPtr region)
		{
			particle = (JaldanixParticle)Marshal.PtrToStructure(region, typeof(JaldanixParticle));
		}
	}
}
