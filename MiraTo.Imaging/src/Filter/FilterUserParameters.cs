/*
 * Holds a user-defined filter kernel with its size, gain and bias in a packed struct that
 * UserFilter passes to native code by ref. The matrix is a fixed block of 81 ints marshaled
 * inline. Validate accepts any values.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using MiraTo.Imaging.Persister;

namespace MiraTo.Imaging.Filter {
	/// <summary>
	/// FilterUserParametersの処理を実行するためのパラメータクラスです。
	/// </summary>
	public class FilterUserParameters : IVsFilterParameters {
		internal JaldanixFilterUserParameter parameter = new JaldanixFilterUserParameter();
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixFilterUserParameter {
			public JaldanixFilterSize FilterSize;
			/// <summary>
			/// SizeConst = 81 makes the marshaler copy 81 ints inline into the struct. The array
			/// created in the constructor has exactly that length.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 81)]
			public int[] Matrix;
			public int Gain;
			public int Bias;
		}
		/// <summary>
		/// 初期化します。
		/// </summary>
		public FilterUserParameters() {
			parameter.FilterSize			= JaldanixFilterSize.Size3_3;
			parameter.Matrix				= new int[81];
			Array.Clear(parameter.Matrix,0,parameter.Matrix.Length);
			parameter.Gain					= 0;
			parameter.Bias					= 0;
		}

		#region IVsFilterParameters メンバ
		/// <summary>
		/// 設定値の検査を行います
		/// </summary>
		/// <param name="image">対象とする画像</param>
		/// <returns>成否</returns>
		public bool Validate(IJaldanixImage image) {
			// 検査するものがありません
			return true;
		}
		#endregion
		#region ユーザ用公開プロパティ
		/// <summary>
		/// フィルタサイズを設定、取得します。
		/// </summary>
		public JaldanixFilterSize Size {
			get { return parameter.FilterSize; }
			set { parameter.FilterSize = value; }
		}

		/// <summary>
		/// ゲインを設定,取得します。
		/// </summary>
		public int Gain {
			get { return parameter.Gain; }
			set { parameter.Gain = value; }
		}
		
		/// <summary>
		/// バイアスを設定、取得します。
		/// </summary>
		public int Bias {
			get { return parameter.Bias; }
			set { parameter.Bias = value; }
		}

		/// <summary>
		/// 行列を設定、取得します。
		/// </summary>
		/// <param name="index">行列の設定インデックス（必ず、0から始めること）</param>
		/// <returns>行列</returns>
		public int GetMaxtrix(int index) {
			// index is a flat position from 0 to 80. Values outside that range throw
			// IndexOutOfRangeException, and the chosen filter size does not limit the index.
			return parameter.Matrix[index];
		}
		public void SetMatrix(int index,int m) {
			parameter.Matrix[index] = m;
		}
		#endregion
	}
}
