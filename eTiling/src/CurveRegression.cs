/*
 * Fits z = a·x² + b·xy + c·y² + d·x + e·y + f to a set of points by least squares and evaluates
 * that surface. The constructor sums monomial products over all points and arranges them as the
 * 6×6 normal equations, with columns in the order x², xy, y², x, y, 1, then hands them to gauss.
 * GetValue reads the six coefficients from sol in that same order.
 */
using eTiling.Stage;

namespace eTiling
{
	/// <summary>
	/// 曲が節線補正のカーブを計算するクラス
	/// </summary>
	class CurveRegression : RegressionBase
	{
		/// <summary>
		/// 重回帰分析を行う
		/// </summary>
		public CurveRegression(Point3[] _points)
		{
			double X2Z, XYZ, Y2Z, XZ, YZ, Z;
			double X0Y0, X1Y0, X2Y0, X1Y1, X0Y1, X0Y2;
			double X3Y0, X2Y1, X1Y2, X0Y3, X4Y0, X3Y1, X2Y2, X1Y3, X0Y4;
			X2Z = XYZ = Y2Z = XZ = YZ = Z = 0;
			X0Y0 = X1Y0 = X2Y0 = X1Y1 = X0Y1 = X0Y2 = 0;
			X3Y0 = X2Y1 = X1Y2 = X0Y3 = X4Y0 = X3Y1 = X2Y2 = X1Y3 = X0Y4 = 0;
			double z;

			int dimension = 6;
			double[,] matrix = new double[dimension, dimension];
			double[] answer = new double[dimension];
			sol = new double[dimension];

			foreach (Point3 p in _points) {
				int x = p.X;
				int y = p.Y;
				z = p.Z;
				X2Z += z * x * x;
				XYZ += z * x * y;
				Y2Z += z * y * y;
				XZ += z * x;
				YZ += z * y;
				Z += z;
				// Casting to double before multiplying keeps products of int coordinates from
				// overflowing. For example, x = 50000 already gives x*x = 2.5e9, beyond the int
				// range.
				X3Y1 += (double)x * (double)x * x * y;
				X1Y3 += (double)x * (double)y * y * y;
				X2Y2 += (double)x * (double)x * y * y;
				X2Y1 += (double)x * (double)x * y;
				X1Y2 += (double)x * (double)y * y;
				X1Y1 += (double)x * (double)y;
				X4Y0 += (double)x * (double)x * x * x;
				X0Y4 += (double)y * (double)y * y * y;
				X3Y0 += (double)x * (double)x * x;
				X0Y3 += (double)y * (double)y * y;
				X2Y0 += (double)x * (double)x;
				X0Y2 += (double)y * (double)y;
				X1Y0 += x;
				X0Y1 += y;
				X0Y0 += 1;
			}
			/*行列の左辺*/
			matrix[0, 0] = X4Y0;
			matrix[0, 1] = X3Y1;
			matrix[0, 2] = X2Y2;
			matrix[0, 3] = X3Y0;
			matrix[0, 4] = X2Y1;
			matrix[0, 5] = X2Y0;
			matrix[1, 0] = X3Y1;
			matrix[1, 1] = X2Y2;
			matrix[1, 2] = X1Y3;
			matrix[1, 3] = X2Y1;
			matrix[1, 4] = X1Y2;
			matrix[1, 5] = X1Y1;
			matrix[2, 0] = X2Y2;
			matrix[2, 1] = X1Y3;
			matrix[2, 2] = X0Y4;
			matrix[2, 3] = X1Y2;
			matrix[2, 4] = X0Y3;
			matrix[2, 5] = X0Y2;
			matrix[3, 0] = X3Y0;
			matrix[3, 1] = X2Y1;
			matrix[3, 2] = X1Y2;
			matrix[3, 3] = X2Y0;
			matrix[3, 4] = X1Y1;
			matrix[3, 5] = X1Y0;
			matrix[4, 0] = X2Y1;
			matrix[4, 1] = X1Y2;
			matrix[4, 2] = X0Y3;
			matrix[4, 3] = X1Y1;
			matrix[4, 4] = X0Y2;
			matrix[4, 5] = X0Y1;
			matrix[5, 0] = X2Y0;
			matrix[5, 1] = X1Y1;
			matrix[5, 2] = X0Y2;
			matrix[5, 3] = X1Y0;
			matrix[5, 4] = X0Y1;
			matrix[5, 5] = X0Y0;
			/*行列の右辺*/
			answer[0] = X2Z;
			answer[1] = XYZ;
			answer[2] = Y2Z;
			answer[3] = XZ;
			answer[4] = YZ;
			answer[5] = Z;


			// Entry (i, j) of the matrix is the sum over all points of monomial i times monomial
			// j, so the matrix is symmetric. With fewer than six points in general position, the
			// system has no unique solution.
			gauss(dimension, matrix, answer);
		}

		/// <summary>
		/// 重回帰分析で得られた係数より曲がり補正の値を求める。
		/// </summary>
		public override double GetValue(double x, double y)
		{
			// Example: with sol = {1, 0, 0, 0, 0, 2} at x = 3, y = 4, this gives 9 + 2 = 11.
			return (sol[0] * x * x + sol[1] * x * y + sol[2] * y * y + sol[3] * x + sol[4] * y + sol[5]);
		}
	}
}
