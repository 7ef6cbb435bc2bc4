/*
 * Fits two surfaces from sample points, one with CurveRegression and one with FlatRegression, and
 * prints the fitted value at every integer point of a 41×41 grid as "x,y,value". Neither test
 * asserts anything, so each passes unless construction or GetValue throws.
 */
using System;
using NUnit.Framework;
using eTiling.Stage;

namespace eTiling.Test
{
	[TestFixture]
	public class RegressionTest
	{
		[Test]
		public void TestCurve()
		{
			// The 15 points form a 5×3 grid that is symmetric about x=20 and y=20, with its lowest
			// point at the centre, (20,20,10).
			Point3[] points = new Point3[]{
				new Point3(0, 0, 27),
				new Point3(10, 0, 25),
				new Point3(20, 0, 20),
				new Point3(30, 0, 25),
				new Point3(40, 0, 27),
				new Point3(0, 20, 20),
				new Point3(10, 20, 13),
				new Point3(20, 20, 10),
				new Point3(30, 20, 13),
				new Point3(40, 20, 20),
				new Point3(0, 40, 27),
				new Point3(10, 40, 25),
				new Point3(20, 40, 20),
				new Point3(30, 40, 25),
				new Point3(40, 40, 27) 
			};
			CurveRegression cr = new CurveRegression(points);
			double min = cr.GetValue(0, 0);
			// min and max are tracked over the grid but never checked.
			double max = cr.GetValue(0, 0);

			for (int y = 0; y <= 40; y++){
				for (int x = 0; x <= 40; x++){
					double value = cr.GetValue(x, y);
					Console.WriteLine("{0},{1},{2}", x, y, value);
					min = Math.Min(min, value);
					max = Math.Max(max, value);
				}
			}
		}

		[Test]
		public void TestFlat()
		{
			// All eight points lie exactly on z = 0.5x + 1.5y; for example, (10,20) gives 5+30 =
			// 35.
			Point3[] points = new Point3[]{
				new Point3(0, 0, 0),
				new Point3(20, 0, 10),
				new Point3(40, 0, 20),
				new Point3(10, 20, 35),
				new Point3(20, 20, 40),
				new Point3(30, 20, 45),
				new Point3(0, 40, 60),
				new Point3(20, 40, 70),
			};
			FlatRegression fr = new FlatRegression(points);
			for (int y = 0; y <= 40; y++) {
				for (int x = 0; x <= 40; x++) {
					double value = fr.GetValue(x, y);
					Console.WriteLine("{0},{1},{2}", x, y, value);
				}
			}
		}

	}
}
