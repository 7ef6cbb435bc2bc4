namespace eTiling.FileIO
{
	/// <summary>
	/// The straight line through two points (x1, y1) and (x2, y2).
	/// </summary>
	internal class LinearFunctionD
	{
		private readonly double slope;
		private readonly double intercept;

		public LinearFunctionD(int x1, double y1, int x2, double y2)
		{
			slope = (y2 - y1) / (x2 - x1);
			intercept = y1 - slope * x1;
		}

		public double Calc(int x)
		{
			return slope * x + intercept;
		}
	}
}
