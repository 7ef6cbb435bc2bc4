/*
 * Fits a curve to points through the native VsMath routine, requesting the biquadratic equation
 * type, then evaluates it as a quadratic using only coefficients A, B and C.
 */
using System;
using eTiling.Logging;


using System.Drawing;

namespace eTiling.Stage
{
	/// <summary>
	/// 近似式から方程式を計算する簡易クラスです。
	/// </summary>
	[Obsolete]
	class BiquadraticFunction
	{

		private readonly eTiling.Interop.VsMath.VsmCoefficient coef = new Interop.VsMath.VsmCoefficient();

		/// <summary>
		/// 2次方程式
		/// </summary>
		/// <param name="_points">座標</param>
		public BiquadraticFunction(PointF[] _points)
		{
			// Copies the float points into the double struct array the native call takes.
			eTiling.Interop.VsMath.VsPointD[] points = new Interop.VsMath.VsPointD[_points.Length];
			for (int i = 0; i < _points.Length; i++)
			{
				points[i] = new Interop.VsMath.VsPointD();
				points[i].X = _points[i].X;
				points[i].Y = _points[i].Y;
			}

			// 近似式はSquareとする
			bool b = eTiling.Interop.VsMath.VsmCalcApproxEquation(
				Interop.VsMath.JaldanixEquationTypes.JaldanixEquationTypeBiquadraticFunction,
				points,
				points.Length,
				out coef);

			// If the fit fails, an ArgumentException is thrown, so no instance exists without
			// coefficients.
			if (!b)
				throw new ArgumentException();

			TraceLog.WriteLine("BiquadraticFunction\ta\t{0}\tb\t{1}\tc\t{2}", coef.A, coef.B, coef.C);
		}

		/// <summary>
		/// x軸の値から、カメラの深度を計算します
		/// </summary>
		/// <param name="_x">x軸の値</param>
		/// <returns>カメラの深度の値</returns>
		public double GetValue(double _x)
		{
			// With A=1, B=2, C=3 and x=2: 3*4 + 2*2 + 1 = 17.
			return coef.C * _x * _x + coef.B * _x + coef.A;
		}

	}
}
