using System.Runtime.InteropServices;

namespace eTiling.Interop {
	/// <summary>
	/// Every declaration here mirrors VsMath.dll. Layouts and enum values must match it exactly.
	/// </summary>
	internal static class VsMath {
		#region VsmCalcApproxEquation

		/// <summary>
		/// 方程式の種類
		/// </summary>
		public enum JaldanixEquationTypes {
			/// <summary>１次方程式</summary>
			JaldanixEquationTypeLinearFunction,

			/// <summary>２次方程式</summary>
			JaldanixEquationTypeQuadraticFunction,

			/// <summary>３次方程式</summary>
			JaldanixEquationTypeCubicFunction,

			/// <summary>４次方程式</summary>
			JaldanixEquationTypeBiquadraticFunction,

			/// <summary>べき乗を使った方程式</summary>
			JaldanixEquationTypePowerFunction,


			/// <summary>
			/// Values follow declaration order, so new types must be added at the end to keep the
			/// native numbering.
			/// </summary>
			JaldanixEquationTypeExponentFunction,
			JaldanixEquationTypeLogFunction,
		}


		/// <summary>
		/// 係数定義構造体です。
		/// </summary>
		public struct VsmCoefficient {
			/// <summary>係数ｎ。</summary>
			public double A;

			/// <summary>係数ｎ－１。</summary>
			public double B;

			/// <summary>係数ｎ－２。</summary>
			public double C;

			/// <summary>係数ｎ－３。</summary>
			public double D;

			/// <summary>係数ｎ－４。</summary>
			public double E;
		}
		#endregion

		#region CalcApproxEquation
		/// <summary>
		/// 端末座標定義構造体です。
		/// </summary>
		public struct VsPointD {
			/// <summary>x端末座標。</summary>
			public double X;

			/// <summary>y端末座標。</summary>
			public double Y;
		}
		
		/// <summary>
		/// 近似式を求める
		/// </summary>
		/// <param name="type">方程式の種類</param>
		/// <param name="pPoints">計算に使用する座置</param>
		/// <param name="count">計算に使用する座標の数</param>
		/// <param name="pCoefficient">出力パラメータ: 計算で求められた係数</param>
		/// <returns>処理の成否</returns>
		[DllImport("VsMath.dll")]
		public static extern bool VsmCalcApproxEquation(
			JaldanixEquationTypes type,
			VsPointD[] pPoints,
			int count,
			out VsmCoefficient pCoefficient);
		#endregion
	}
}
