/*
 * Wraps a packed native struct that holds the start and end values of a particle's bounding
 * rectangle. The constructor zeroes the struct, and each property returns a new
 * ParticleFeaturesValue2 built from the matching field.
 */
using System.Runtime.InteropServices;

using MiraTo.Win32;

namespace MiraTo.Imaging.Particle
{
	/// <summary>
	/// ParticleFeaturesOuterRectangle のラッパ。
	/// </summary>
	public class ParticleFeaturesOuterRectangle
	{
		/// <summary>
		/// The sequential, Pack = 1 layout must match the struct native code fills.
		/// </summary>
		[ StructLayout( LayoutKind.Sequential, Pack = 1 ) ]
		internal unsafe struct JaldanixParticleFeaturesOuterRectangle
		{
			public ParticleFeaturesValue2.JaldanixParticleFeaturesValue2 Start;
			public ParticleFeaturesValue2.JaldanixParticleFeaturesValue2 End;
		}

		internal JaldanixParticleFeaturesOuterRectangle value = new JaldanixParticleFeaturesOuterRectangle();


		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		public unsafe ParticleFeaturesOuterRectangle()
		{
			// fixed pins the field inside this heap object so that ZeroMemory can write through
			// the pointer; sizeof covers both fields.
			fixed( JaldanixParticleFeaturesOuterRectangle *p = &this.value ) {
				Kernel32.ZeroMemory( p, (uint)sizeof( JaldanixParticleFeaturesOuterRectangle ) );
			}
		}

		/// <summary>
		/// 外接長方形の始点を参照します。
		/// </summary>
		public ParticleFeaturesValue2 Start
		{
			// A new wrapper is built on each get.
			get { return new ParticleFeaturesValue2( value.Start ); }
		}

		/// <summary>
		/// 外接長方形の終点を参照します。
		/// </summary>
		public ParticleFeaturesValue2 End
		{
			get { return new ParticleFeaturesValue2( value.End ); }
		}
	}
}
