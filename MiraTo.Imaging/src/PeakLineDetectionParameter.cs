/*
 * Packs a slice level and a target kind into a struct for native peak line detection. The defaults
 * are level 50 and bright targets, and the properties write the struct without range checks.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging {
	/// <summary>
	/// s[NC^܂Ԃ|C^
	/// </summary>
	public class PeakLineDetectionParameter {
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixPeakDetectionParameter {
			/// <summary>
			/// x
			/// </summary>
			public int SliceLevel;

			/// <summary>
			/// Ώۂʁi܂Ԗڈ蕪ɕl݂͈̉́j
			/// </summary>
			public JaldanixTargetObjects Target;
		}

		/// <summary>
		/// This is a value type, so the property setters change this instance's struct in place.
		/// </summary>
		internal JaldanixPeakDetectionParameter parameter = new JaldanixPeakDetectionParameter();

		/// <summary>
		/// RXgN^
		/// </summary>
		public PeakLineDetectionParameter() {
			parameter.SliceLevel = 50;
			parameter.Target = JaldanixTargetObjects.Bright;
		}

		/// <summary>
		/// x
		/// </summary>
		public int SliceLevel {
			get { return parameter.SliceLevel; }
			set { parameter.SliceLevel = value; }
		}

		/// <summary>
		/// Ώۂʁi܂Ԗڈ蕪ɕl݂͈̉́j
		/// </summary>
		public JaldanixTargetObjects Target {
			get { return parameter.Target; }
			set { parameter.Target = value; }
		}
	}
}
