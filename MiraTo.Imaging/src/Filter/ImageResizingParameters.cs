/*
 * Carries the target width, height and resampling type for a resize in a packed struct for native
 * code. Validate rejects settings that cannot be used.
 */
using System.Runtime.InteropServices;
using MiraTo.Imaging.Persister;

namespace MiraTo.Imaging.Filter {
	/// <summary>
	/// JaldanixFilterResizingのパラメータを表すクラスです。
	/// </summary>
	public class ImageResizingParameters : IVsFilterParameters {
		/// <summary>
		/// Field order and Pack = 1 fix the byte layout that native code reads, so the three fields
		/// must stay in this order.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixResizingParameter {
			public int Width;
			public int Height;
			public JaldanixResampleType ResampleType;
		}
		internal JaldanixResizingParameter parameter = new JaldanixResizingParameter();

		/// <summary>
		/// ImageResizingParametersクラスの新しいインスタンスを初期化します。
		/// </summary>
		public ImageResizingParameters() {
			// Width and height start at zero, so Validate fails until both are set. ResampleType
			// starts at Lanczos.
			parameter.Width = 0;
			parameter.Height = 0;
			parameter.ResampleType = JaldanixResampleType.Lanczos;
		}

		#region IVsFilterParameters メンバ
		/// <summary>
		/// パラメータのメンバに対して、正当な値かを検証します。
		/// </summary>
		/// <param name="image">処理対象となる画像データ</param>
		/// <returns>パラメータが正当な値の場合はtrue</returns>
		public bool Validate(IJaldanixImage image) {
			// Both sizes must be positive and the resampling type must be Lanczos or Hermite. For
			// example, a size of 640 by 0 is rejected.
			return (parameter.Width > 0 && parameter.Height > 0 && (parameter.ResampleType == JaldanixResampleType.Lanczos || parameter.ResampleType == JaldanixResampleType.Hermite));
		}
		#endregion
		/// <summary>
		/// Widthを取得または設定します。
		/// </summary>
		public int Width {
			get { return parameter.Width; }
			set { parameter.Width = value; }
		}
		
		/// <summary>
		/// Heightを取得または設定します。。
		/// </summary>
		public int Height {
			get { return parameter.Height; }
			set { parameter.Height = value; }
		}

		/// <summary>
		/// リサンプリングタイプを取得または設定します。
		/// </summary>
		public JaldanixResampleType ResampleType {
			get { return parameter.ResampleType; }
			set { parameter.ResampleType = value; }
		}
	}
}
