/*
 * Holds the settings of a two-operand filter in a packed struct that is handed to native code as
 * is. The properties read and write the struct fields directly. Validate checks the constant and
 * both bit operation types and does not use the image argument.
 */
using System;
using System.Runtime.InteropServices;
using MiraTo.Imaging.Persister;

namespace MiraTo.Imaging.Filter {
	/// <summary>
	/// 二項演算フィルタ用のパラメータを表すクラスです。
	/// </summary>
	public class FilterBinaryOperationParameter : IVsFilterParameters {
		/// <summary>
		/// The layout is sequential with Pack = 1, so field order and types must match the native
		/// declaration. Reordering fields changes what native code reads.
		/// </summary>
		internal JaldanixFilterBinaryOperationParameter parameter;

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixFilterBinaryOperationParameter {
			/// <summary>
			/// A zero pointer means no operand image. In that case BinaryOperationFilterBase checks
			/// the ROI size against the source image instead.
			/// </summary>
			public IntPtr ImageData;
			public int Constant;
			public JaldanixFilterBitsOperationType SmallBitsOperationType;
			public JaldanixFilterBitsOperationType LargeBitsOperationType;
		}
		// 定数の範囲はビットシフト値を表すのでDLL側と合わせておく
		private const int MinConstant = 0;
		private const int MaxConstant = 1000000;
			
		/// <summary>
		/// FilterBinaryOperationParameterのデフォルトコンストラクタです。
		/// </summary>
		public FilterBinaryOperationParameter() {
			
			// デフォルト値はポップアップモデルの初期値（エディタが開いた時の初期値）に合わせます。
			parameter.ImageData				= IntPtr.Zero;
			parameter.Constant				= 0;	
			parameter.SmallBitsOperationType= JaldanixFilterBitsOperationType.High;
			parameter.LargeBitsOperationType= JaldanixFilterBitsOperationType.High;

			}

		/// <summary>
		/// 画像データを設定します。
		/// </summary>
		public JaldanixImageData ImageData {
			// Setter only: just the image's native pointer is stored, and there is no getter to
			// read it back.
			set {
				parameter.ImageData = value.ImageDataPointer;
			}
		}

		/// <summary>
		/// 定数を取得または設定します。
		/// </summary>
		public int Constant {
			get { return parameter.Constant; }
			set { parameter.Constant = value; }
		}

		/// <summary>
		/// 小さい側のビット演算タイプを取得または設定します。
		/// </summary>
		public JaldanixFilterBitsOperationType SmallBitsOperationType {
			get { return parameter.SmallBitsOperationType; }
			set { parameter.SmallBitsOperationType = value; }
		}
		
		/// <summary>
		/// 大きい側のビット演算タイプを取得または設定します。
		/// </summary>
		public JaldanixFilterBitsOperationType LargeBitsOperationType {
			get { return parameter.LargeBitsOperationType; }
			set { parameter.LargeBitsOperationType = value; }
		}
		
		/// <summary>
		/// パラメータが正当な値かを検証します。
		/// </summary>
		/// <param name="image">処理対象の画像データ</param>
		/// <returns>パラメータが正当な値の場合はTrue</returns>
		public bool Validate(IJaldanixImage image) {
			if(!ValidateConstant(parameter.Constant)) return false;
			if(!ValidateFilterBitsOperationType(parameter.SmallBitsOperationType)) return false;
			if(!ValidateFilterBitsOperationType(parameter.LargeBitsOperationType)) return false;
			
			return true;
		}

		private bool ValidateConstant(int value) {
			if(value < MinConstant) return false;
			if(value > MaxConstant) return false;
			
			return true;
		}

		private bool ValidateFilterBitsOperationType(JaldanixFilterBitsOperationType value) {
			// Only the values 0 and 1 pass. Any other cast integer, for example
			// (JaldanixFilterBitsOperationType)2, is rejected.
			if((int)value < 0) return false;
			if((int)value > 1) return false;
			
			return true;
		}
	}
}
