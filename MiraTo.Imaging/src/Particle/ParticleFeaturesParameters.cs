/*
 * Collects the settings for native particle feature measurement: a mask image pointer, the
 * connectivity and per-axis calibration factors, kept in a one-byte-packed struct. The defaults
 * are no mask, eight-connectivity and factors of 1.0; MaskImage and SetCalibration fill the struct
 * from higher-level objects.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Particle {
	/// <summary>
	/// p[eBNo^܂Ԃ|C^
	/// </summary>
	public class ParticleFeaturesParameters : ICloneable {
		/// <summary>
		/// p[eBNo
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixParticleFeaturesParameters {
			/// <summary>
			/// p[eBNoĂȂ摜f[^
			/// </summary>
			public IntPtr MaskImage;

			/// <summary>
			/// ̂oC^	o䋫
			/// </summary>
			public JaldanixConnection Connection;

			/// <summary>
			/// x΍UoӏGCAX
			/// </summary>
			public double XCalibration;

			/// <summary>
			/// x΍UoӏGCAX
			/// </summary>
			public double YCalibration;
		}

		internal JaldanixParticleFeaturesParameters parameter = new JaldanixParticleFeaturesParameters();

		/// <summary>
		/// RXgN^
		/// </summary>
		public ParticleFeaturesParameters() {
			parameter.MaskImage = IntPtr.Zero;
			parameter.Connection = JaldanixConnection.Eight;
			parameter.XCalibration = 1.0;
			parameter.YCalibration = 1.0;
		}

		/// <summary>
		/// RXgN^
		/// </summary>
		/// <param name="connection">̂oC^	o䋫</param>
		/// <param name="xClb">XZɐݒx΍U</param>
		/// <param name="yClb">YZɐݒx΍U</param>
		public ParticleFeaturesParameters(JaldanixConnection connection, double xClb, double yClb) {
			// MaskImage keeps the IntPtr.Zero from the field initializer, so this constructor
			// always starts without a mask.
			parameter.Connection = connection;
			parameter.XCalibration = xClb;
			parameter.YCalibration = yClb;
		}

		/// <summary>
		/// base>Clone
		/// </summary>
		public object Clone() {
			ParticleFeaturesParameters p = new ParticleFeaturesParameters();
			p.parameter.Connection = this.parameter.Connection;
			// Only the pointer is copied, so the clone and the original refer to the same native
			// mask image.
			p.parameter.MaskImage = this.parameter.MaskImage;
			p.parameter.XCalibration = this.parameter.XCalibration;
			p.parameter.YCalibration = this.parameter.YCalibration;
			return p;
		}

		/// <summary>
		/// p[eBNoĂȂ摜f[^
		/// </summary>
		public IJaldanixImage MaskImage {
			set {
				// An image with no native pointer throws NotSupportedException before its format
				// is looked at, and a rejected image leaves the earlier mask in place. Only Gray8
				// and Bgr24 masks are accepted.
				IntPtr maskImage = ImageDataUtil.GetJaldanixImageData(value);
				if (maskImage == IntPtr.Zero) {
					throw new NotSupportedException();
				}
				if ((value.PixelFormat != JaldanixPixelFormat.Gray8)
					&& (value.PixelFormat != JaldanixPixelFormat.Bgr24)) {
					throw new JaldanixException(JaldanixException.Errors.IncongruentObjectType);
				}
				parameter.MaskImage = maskImage;
			}
		}

		/// <summary>
		/// ̂oC^	o䋫
		/// </summary>
		public JaldanixConnection Connection {
			get { return parameter.Connection; }
			set { parameter.Connection = value; }
		}

		/// <summary>
		/// GC{ݒ肷
		/// </summary>
		/// <param name="xClb">XZɐݒx΍UGC</param>
		/// <param name="yClb">YZɐݒx΍UGC</param>
		public void SetCalibration(Calibration xClb, Calibration yClb) {
			// Both factors come from CoefficientB. When the units differ, the Y factor is
			// converted into the X unit so that both axes are stated in one unit.
			if (xClb.Unit == yClb.Unit) {
				parameter.XCalibration = xClb.CoefficientB;
				parameter.YCalibration = yClb.CoefficientB;
			} else {
				parameter.XCalibration = xClb.CoefficientB;
				parameter.YCalibration = Calibration.ConvertUnit(yClb.CoefficientB, yClb.Unit, xClb.Unit);
			}
		}
	}
}
