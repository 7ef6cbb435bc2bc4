/*
 * Holds two enum choices in a one-byte-packed struct that is passed to native code, and checks
 * them before use. The constructor sets both to High, the two properties read and write the struct
 * field directly, and Validate accepts a pair only when each value is one of its enum's named
 * members.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter {
	/// <summary>
	/// rbgݔϊp[^
	/// </summary>
	public class FilterBitsParameters : IVsFilterParameters {
		/// <summary>
		/// tIxirbgʒ
		/// </summary>
		public enum JaldanixTransformBitsLarge {
			///<summary>̂</summary>
			High,

			///<summary></summary>
			Low
		}

		/// <summary>
		/// tIxirbgʒ
		/// </summary>
		public enum JaldanixTransformBitsSmall {
			///<summary>̂</summary>
			High,

			///<summary>l܂J[𔒂</summary>
			Max,

			/// <summary>ԂAFPTbol̒ԒlF܂J[𔒂B</summary>
			Between
		}

		/// <summary>
		/// 󋵑JngmF̏\
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixTransformBitsParameter {
			//̑
			public JaldanixTransformBitsLarge TransformBitsLarge;
			public JaldanixTransformBitsSmall TransformBitsSmall;
		}

		/// <summary>
		/// This is a value-type field, and the properties change it in place, so a caller that
		/// takes it by ref sees the latest settings.
		/// </summary>
		internal JaldanixTransformBitsParameter parameter = new JaldanixTransformBitsParameter();

		/// <summary>
		/// rbgݔϊp[^
		/// </summary>
		public FilterBitsParameters() {
			parameter.TransformBitsLarge = JaldanixTransformBitsLarge.High;
			parameter.TransformBitsSmall = JaldanixTransformBitsSmall.High;
		}

		/// <summary>
		/// ݒO
		/// </summary>
		public bool Validate(IJaldanixImage image) {
			// Validate never reads image. A value cast from an integer outside the named members,
			// such as (JaldanixTransformBitsSmall)7, falls to a default branch and returns false.
			switch (parameter.TransformBitsLarge) {
				case FilterBitsParameters.JaldanixTransformBitsLarge.High:
				case FilterBitsParameters.JaldanixTransformBitsLarge.Low:
					switch (parameter.TransformBitsSmall) {
						case FilterBitsParameters.JaldanixTransformBitsSmall.High:
						case FilterBitsParameters.JaldanixTransformBitsSmall.Max:
						case FilterBitsParameters.JaldanixTransformBitsSmall.Between:
							return true;
						default:
							return false;
					}
				default:
					return false;
			}
		}

		/// <summary>
		/// tIxirbgʒ
		/// </summary>
		public JaldanixTransformBitsLarge TransformBitsLarge {
			get { return parameter.TransformBitsLarge; }
			set { parameter.TransformBitsLarge = value; }
		}

		/// <summary>
		/// tIxirbgʒ
		/// </summary>
		public JaldanixTransformBitsSmall TransformBitsSmall {
			get { return parameter.TransformBitsSmall; }
			set { parameter.TransformBitsSmall = value; }
		}
	}
}
