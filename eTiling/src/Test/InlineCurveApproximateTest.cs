/*
 * Feeds sets of measured (x, y) samples to InlineCurveApproximate and checks GetValue both at the
 * sample x positions and at positions between them. Test2 and Test4 drop some samples from the
 * sets in Test1 and Test3 but assert the same tables, so the curve must still reproduce the
 * dropped points. Every comparison goes through AssertDouble, which allows an error of up to 20%
 * of the expected value.
 */
using System;
using System.Drawing;
using NUnit.Framework;
using eTiling.Stage;

namespace eTiling.Test
{
	[TestFixture]
	public class InlineCurveApproximateTest
	{
		#region 実際測定値テスト

		[Test]
		public void Test1()
		{
			// The x values step down by 294 (581 to 287 to -7), except for the last step, which is
			// 147.
			Point[] pointSet = new Point[]{
				new Point(581, 1134),
				new Point(287, 432),
				new Point(-7, -36),
				new Point(-301, -345),
				new Point(-595, -497),
				new Point(-889, -487),
				new Point(-1036, -391)
				};

			InlineCurveApproximate o = new InlineCurveApproximate(pointSet);
			AssertDouble(1134, o.GetValue(581));
			// 434 is halfway between 581 and 287. A straight line between those samples would give
			// 783 there, while 767 is asserted, so the expected value does not have to be a linear
			// interpolation.
			AssertDouble(767, o.GetValue(434));
			AssertDouble(432, o.GetValue(287));
			AssertDouble(195, o.GetValue(140));
			AssertDouble(-36, o.GetValue(-7));
			AssertDouble(-345, o.GetValue(-301));
			AssertDouble(-404, o.GetValue(-448));
			AssertDouble(-497, o.GetValue(-595));
			AssertDouble(-523, o.GetValue(-742));
			AssertDouble(-487, o.GetValue(-889));
			AssertDouble(-391, o.GetValue(-1036));
		}

		[Test]
		public void Test2()
		{
			// This is the Test1 set without the (-595, -497) sample, yet the value -497 is still
			// expected at -595.
			Point[] pointSet = new Point[]{
				new Point(581, 1134),
				new Point(287, 432),
				new Point(-7, -36),
				new Point(-301, -345),
				new Point(-889, -487),
				new Point(-1036, -391)
				};

			InlineCurveApproximate o = new InlineCurveApproximate(pointSet);
			AssertDouble(1134, o.GetValue(581));
			AssertDouble(767, o.GetValue(434));
			AssertDouble(432, o.GetValue(287));
			AssertDouble(195, o.GetValue(140));
			AssertDouble(-36, o.GetValue(-7));
			AssertDouble(-345, o.GetValue(-301));
			AssertDouble(-404, o.GetValue(-448));
			AssertDouble(-497, o.GetValue(-595));
			AssertDouble(-523, o.GetValue(-742));
			AssertDouble(-487, o.GetValue(-889));
			AssertDouble(-391, o.GetValue(-1036));
		}

		[Test]
		public void Test3()
		{
			// Twelve samples spaced 147 apart in x.
			Point[] pointSet = new Point[]{
				new Point(581, 417),
				new Point(434, 150),
				new Point(287, -78),
				new Point(140, -415),
				new Point(-7, -524),
				new Point(-154, -581),
				new Point(-301, -765),
				new Point(-448, -771),
				new Point(-595, -828),
				new Point(-742, -935),
				new Point(-889, -818),
				new Point(-1036, -745)
				};

			InlineCurveApproximate o = new InlineCurveApproximate(pointSet);
			AssertDouble(417, o.GetValue(581));
			// The expected values here are not the raw samples: at 434 the sample is 150 but 134
			// is expected, so a smoothed fit is checked rather than a curve through every point.
			AssertDouble(134, o.GetValue(434));
			AssertDouble(-112, o.GetValue(287));
			AssertDouble(-323, o.GetValue(140));
			AssertDouble(-500, o.GetValue(-7));
			AssertDouble(-641, o.GetValue(-154));
			AssertDouble(-748, o.GetValue(-301));
			AssertDouble(-820, o.GetValue(-448));
			AssertDouble(-856, o.GetValue(-595));
			AssertDouble(-858, o.GetValue(-742));
			AssertDouble(-824, o.GetValue(-889));
			AssertDouble(-756, o.GetValue(-1036));
		}

		[Test]
		public void Test4()
		{
			// Keeps 6 of the 12 samples from Test3 and asserts the same table against them.
			Point[] pointSet = new Point[]{
				new Point(581, 417),
				new Point(434, 150),
				new Point(-7, -524),
				new Point(-301, -765),
				new Point(-742, -935),
				new Point(-1036, -745)
				};

			InlineCurveApproximate o = new InlineCurveApproximate(pointSet);
			AssertDouble(417, o.GetValue(581));
			AssertDouble(134, o.GetValue(434));
			AssertDouble(-112, o.GetValue(287));
			AssertDouble(-323, o.GetValue(140));
			AssertDouble(-500, o.GetValue(-7));
			AssertDouble(-641, o.GetValue(-154));
			AssertDouble(-748, o.GetValue(-301));
			AssertDouble(-820, o.GetValue(-448));
			AssertDouble(-856, o.GetValue(-595));
			AssertDouble(-858, o.GetValue(-742));
			AssertDouble(-824, o.GetValue(-889));
			AssertDouble(-756, o.GetValue(-1036));
		}
		#endregion

		void AssertDouble(double expected, double actual)
		{
			// The check is a strict |expected - actual| < |expected| / 5; for example, an expected
			// value of -36 allows an error under 7.2. An expected value of 0 would always fail,
			// because nothing is less than 0.
			Assert.IsTrue(Math.Abs(expected - actual) < Math.Abs(expected / 5), string.Format("expected {0}, actual {1}", expected, actual));
		}
	}
}
