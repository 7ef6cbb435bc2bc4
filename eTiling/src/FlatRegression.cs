using eTiling.Stage;

namespace eTiling
{
	/// <summary>
	/// 平面補正の面 z = a·x + b·y + c を最小二乗で求めるクラス
	/// </summary>
	class FlatRegression : RegressionBase
	{
		/// <summary>
		/// 重回帰分析を行う。3 点未満や一直線上の点では gauss が例外を投げる。
		/// </summary>
		public FlatRegression(Point3[] _points)
		{
			double[,] matrix = new double[3, 3];
			double[] answer = new double[3];
			sol = new double[3];

			foreach (Point3 p in _points) {
				double[] t = { p.X, p.Y, 1 };
				for (int i = 0; i < 3; i++) {
					for (int j = 0; j < 3; j++) {
						matrix[i, j] += t[i] * t[j];
					}
					answer[i] += t[i] * p.Z;
				}
			}
			gauss(3, matrix, answer);
		}

		public override double GetValue(double x, double y)
		{
			return sol[0] * x + sol[1] * y + sol[2];
		}
	}
}
