/*
 * Holds the lattice, connection, repeat count and mask value for the dilation and erosion filters
 * in a packed struct passed to native code. Validate checks each field in turn and stops at the
 * first failure. The mask value is the only check that depends on the image.
 */
using System.Runtime.InteropServices;
using MiraTo.Imaging.Persister;

namespace MiraTo.Imaging.Filter{
	/// <summary>
	/// JaldanixFilterDilationConst, JaldanixFilterDilationMax, JaldanixFilterDilationMaura,
	/// JaldanixFilterErosionConst, JaldanixFilterErosionMax, JaldanixFilterErosionMaura用のパラメータを表すクラスです。
	/// </summary>
	public class MorphFilterParameter2 : IVsFilterParameters {
		
		internal JaldanixFilterMorphParameter2 parameter;
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixFilterMorphParameter2 {
			public JaldanixLattice Lattice;
			public JaldanixConnection Connection;
			public int NumberOfTimes;
			public int MaskOnValue;
		}

		// DLL側と合わせておく
		private const int MinNumberOfTimes = 1;
		/// <summary>
		/// NumberOfTimes is accepted from 1 to 50 inclusive, so 0 or 51 fails Validate.
		/// </summary>
		private const int MaxNumberOfTimes = 50;
			
		/// <summary>
		/// MorphFilterParameter2のデフォルトコンストラクタです。
		/// </summary>
		public MorphFilterParameter2() {
			
			parameter.Lattice		= JaldanixLattice.Hexagon;
			parameter.Connection	= JaldanixConnection.Connec8;
			// The default 255 is valid only for images whose MaxValue is at least 255. On an image
			// with a lower MaxValue, Validate fails until this value is lowered.
			parameter.MaskOnValue	= 255;
			parameter.NumberOfTimes = 1;

			}

		/// <summary>
		/// JaldanixLattice型の値を取得または設定します。
		/// </summary>
		public JaldanixLattice Lattice {
			get { return parameter.Lattice; }
			set { parameter.Lattice = value; }
		}

		/// <summary>
		/// JaldanixConnection型の値を取得または設定します。
		/// </summary>
		public JaldanixConnection Connection {
			get { return parameter.Connection; }
			set { parameter.Connection = value; }
		}

		/// <summary>
		/// 実行回数を取得または設定します。
		/// </summary>
		public int NumberOfTimes {
			get { return parameter.NumberOfTimes; }
			set { parameter.NumberOfTimes = value; }
		}

		/// <summary>
		/// マスクのON値を取得または設定します。
		/// </summary>
		public int MaskOnValue {
			get { return parameter.MaskOnValue; }
			set { parameter.MaskOnValue = value; }
		}
		
		/// <summary>
		/// パラメータに対して、正当な値かを検証します。
		/// </summary>
		/// <param name="image">処理対象となる画像データ</param>
		/// <returns>パラメータが正当な値の場合はtrue</returns>
		public bool Validate(IJaldanixImage image) {
			// Lattice and connection checks are delegated to the shared Validator class.
			if(!Validator.ValidateLattice(parameter.Lattice)) return false;
			if(!Validator.ValidateConnection(parameter.Connection)) return false;
			if(!ValidateNumberOfTimes(parameter.NumberOfTimes)) return false;
			if(!ValidateMaskOnValue(image, parameter.MaskOnValue)) return false;

			return true;
		}

		private bool ValidateNumberOfTimes(int value) {
			if(value < MinNumberOfTimes) return false;
			if(value > MaxNumberOfTimes) return false;
			return true;
		}

		/// <summary>
		/// Accepts 0 through image.MaxValue inclusive. With a MaxValue of 255, for example, both
		/// 256 and -1 fail.
		/// </summary>
		private bool ValidateMaskOnValue(IJaldanixImage image, int value) {
			if(value < 0) return false;
			if(value > image.MaxValue) return false;
			
			return true;
		}
	}
}
