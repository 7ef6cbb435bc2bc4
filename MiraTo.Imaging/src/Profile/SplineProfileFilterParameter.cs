/*
 * Holds the cutoff for a spline profile filter in a packed struct that native code receives. The
 * parameterless constructor leaves the cutoff at 0.0.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Profile
{
	public class SplineProfileFilterParameter : IProfileFilterParameter
	{
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct JaldanixFilterProfileSplineParameter
		{
			public double Cutoff;
		}

		internal JaldanixFilterProfileSplineParameter parameter;

		public SplineProfileFilterParameter() {
		}

		public SplineProfileFilterParameter(double cutoff) {
			this.Cutoff = cutoff;
		}
		public double Cutoff {
			get { return parameter.Cutoff; }
			set { parameter.Cutoff = value; }
		}
	}
}
