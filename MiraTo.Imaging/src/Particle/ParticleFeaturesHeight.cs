using System.Runtime.InteropServices;

using MiraTo.D2Figure;

namespace MiraTo.Imaging.Particle {
	/// <summary>
	/// pNZ̐NX
	/// </summary>
	public class ParticleFeaturesHeight {

		/// <summary>
		/// pNZ
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixParticleFeaturesHeight {
			/// <summary>
			/// Sequential layout with Pack = 1 must match the native height result that fills this
			/// struct.
			/// </summary>
			public double Value;
			public VsPoint Pos;
		}

		internal JaldanixParticleFeaturesHeight value = new JaldanixParticleFeaturesHeight();

		/// <summary>
		/// RXgN^
		/// </summary>
		public ParticleFeaturesHeight() { }

		/// <summary>
		/// ޔ̍
		/// </summary>
		public double Value {
			get { return value.Value; }
		}

		/// <summary>
		/// ޔ̍
		/// </summary>
		public D2Point Pos {
			// Builds a new D2Point on every get, so changing the result does not affect the stored
			// value.
			get { return new D2Point(value.Pos); }
		}
	}
}
