/*
 * Holds the connectivity for the native skeleton filter in a one-field packed struct. Validate
 * accepts every value, so no setting is rejected before the native call.
 */
using System.Runtime.InteropServices;
using MiraTo.Imaging.Persister;

namespace MiraTo.Imaging.Filter {
	/// <summary>
	/// JaldanixFilterSkeletonのパラメータを表すクラスです
	/// </summary>
	public class SkeletonFilterParameter : IVsFilterParameters {
		/// <summary>
		/// Passed to native code as a struct, so its layout must match the native side.
		/// </summary>
		internal JaldanixFilterSkeletonParameter parameter;
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixFilterSkeletonParameter {
			public JaldanixConnection Connection;
		}
	
		/// <summary>
		/// SkeletonFilterParameterのデフォルトコンストラクタです。
		/// </summary>
		public SkeletonFilterParameter() {
			// 8-connectivity is used unless Connection is set.
			parameter.Connection = JaldanixConnection.Connec8;
		}

		/// <summary>
		/// パラメータのメンバに対して、正当な値かを検証します
		/// </summary>
		/// <param name="image">処理対象となる画像</param>
		/// <returns>パラメータが正当な値の場合はtrue</returns>
		public bool Validate(IJaldanixImage image) {
			return true;
		}

		/// <summary>
		/// JaldanixConnection型の値を取得または設定します。
		/// </summary>
		public JaldanixConnection Connection {
			get { return parameter.Connection; }
			set { parameter.Connection = value; }
		}
	}
}
