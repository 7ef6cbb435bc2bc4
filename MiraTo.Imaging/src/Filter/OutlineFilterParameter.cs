/*
 * Holds outline-filter settings in a packed struct that native code reads as-is, with properties
 * forwarding to its fields. New instances default to eight-connectivity and a mask-on value of
 * 255, and Validate accepts every image.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
	public class OutlineFilterParameter : IVsFilterParameters
	{

		/// <summary>
		/// Sequential layout with Pack = 1 keeps the fields in declared order with no padding, so
		/// the struct matches the native layout byte for byte.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixFilterOutlineParameter
		{
			public JaldanixConnection Connection;
			public int MaskOnValue;
		}

		internal JaldanixFilterOutlineParameter parameter;

		public OutlineFilterParameter() {
			parameter.Connection = JaldanixConnection.EightConnection;
			parameter.MaskOnValue = 255;
		}
		public bool Validate(IJaldanixImage image) {
			return true;
		}

		public JaldanixConnection Connection {
			get { return parameter.Connection; }
			set { parameter.Connection = value; }
		}
		public int MaskOnValue {
			get { return parameter.MaskOnValue; }
			set { parameter.MaskOnValue = value; }
		}
	}
}
