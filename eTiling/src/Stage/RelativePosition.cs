using System;
using System.Runtime.Serialization;

namespace eTiling.Stage {
	/// <summary>
	/// Defines a relative position
	/// </summary>
	[Serializable]
	public struct RelativePosition {
		/// <summary>
		/// X and Y are relative offsets in micrometres.
		/// </summary>
		private double x;
		private double y;
		/// <since>Name property is added to the definition on PUT ver.2.
		/// serialized version is already incremented, so we must add the OptionalField attribute.</since>
		[OptionalField(VersionAdded=2)]
		private string name;

		/// <summary>
		/// Creates a new instance and initializes it with the specified values.
		/// </summary>
		/// <param name="x">position along the x-axis in micrometer.</param>
		/// <param name="y">position along the y-axis in micrometer.</param>
		/// <param name="name">position name</param>
		public RelativePosition(double x, double y, string name) {
			this.x = x;
			this.y = y;
			this.name = name;
		}
		/// <summary>
		/// position along the x-axis in micrometer
		/// </summary>
		public double X {
			get { return x; }
			set { x = value; }
		}

		/// <summary>
		/// position along the y-axis in micrometer
		/// </summary>
		public double Y {
			get { return y; }
			set { y = value; }
		}

		/// <summary>
		/// position name
		/// </summary>
		public string Name {
			get { return name; }
			set { name = value; }
		}
	}
}
