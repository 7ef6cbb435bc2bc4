/*
 * Carries Begin, End and BaseProfileIndex into a one-byte-packed struct for a native profile
 * filter. Nothing is checked here.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Profile {
	/// <summary>
	/// ΃vt@Ct̓求B
	/// </summary>
	public class InclinationRangeProfileFilterParameter : IProfileFilterParameter {
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixFilterProfileInclinationRangeParameter {
			public int Begin;
			public int End;
			public int BaseProfileIndex;
		}

		/// <summary>
		/// This field is never assigned as a whole, so all three values start at zero.
		/// </summary>
		internal JaldanixFilterProfileInclinationRangeParameter parameter;

		public InclinationRangeProfileFilterParameter(){}

		/// <summary>
		/// sClXָ̎CfbNX
		/// </summary>
		public int Begin {
			get { return parameter.Begin; }
			set { parameter.Begin = value; }
		}
		
		/// <summary>
		/// sClXꎟ̎Cfbvꏊ̃Cfbvl
		/// </summary>
		public int End {
			get { return parameter.End; }
			set { parameter.End = value; }
		}

		/// <summary>
		/// ɍ݂͈͂ԍ
		/// </summary>
		public int BaseProfileIndex {
			get { return parameter.BaseProfileIndex; }
			set { parameter.BaseProfileIndex = value; }
		}
	}
}
