/*
 * Holds the connectivity and repeat count for the native X-dilate filter in a one-byte-packed
 * struct, and checks them in Validate. The constructor starts at eight-connectivity and one
 * repeat.
 */
using System.Runtime.InteropServices;

using MiraTo.Imaging;

namespace MiraTo.Imaging.Filter {
	/// <summary>
	/// IL@t^܂Ԃ|C^
	/// </summary>
	public class XDilateFilterParameter : IVsFilterParameters {
		/// <summary>
		/// IL@t^Ԃ\
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixFilterXDilateParameter {
			public JaldanixConnection Connection;
			/// <summary>
			/// NumberOfTimes and MaskOnValue both read and write this one field.
			/// </summary>
			public int NumberOfTimes;
		}

		internal JaldanixFilterXDilateParameter parameter;

		// ILȐŏl
		private const int MinNumberOfTimes = 1;

		// ILȐő
		private const int MaxNumberOfTimes = 50;

		/// <summary>
		/// RXgN^
		/// </summary>
		public XDilateFilterParameter() {
			parameter.Connection = JaldanixConnection.Eight;
			parameter.NumberOfTimes = MinNumberOfTimes;
		}

		/// <summary>
		/// IL@ɓnp[^Ӑ`FbN
		/// </summary>
		/// <param name="image">XnJ[͉摜f[^</param>
		/// <returns>An[fBO</returns>
		public bool Validate(IJaldanixImage image) {
			if (!Validator.ValidateConnection(parameter.Connection)) {
				return false;
			}
			// The count must lie in 1..50 inclusive: 0 and 51 fail, while 1 and 50 pass. Validate
			// does not read image.
			if (!ValidateNumberOfTimes(parameter.NumberOfTimes)) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// ̂oC^	o䋫
		/// </summary>
		public JaldanixConnection Connection {
			get { return parameter.Connection; }
			set { parameter.Connection = value; }
		}

		/// <summary>
		/// }XNȏl
		/// </summary>
		public int MaskOnValue {
			get { return parameter.NumberOfTimes; }
			set { parameter.NumberOfTimes = value; }
		}

		/// <summary>
		/// sNZ̊It
		/// </summary>
		public int NumberOfTimes {
			get {return parameter.NumberOfTimes; }
			set { parameter.NumberOfTimes = value; }
		}

		private bool ValidateNumberOfTimes(int value) {
			if (value < MinNumberOfTimes) {
				return false;
			}
			if (value > MaxNumberOfTimes) {
				return false;
			}
			return true;
		}
	}
}
