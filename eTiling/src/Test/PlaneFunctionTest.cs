/*
 * Checks that a PlaneFunction built from three 3D points returns each point's z value at that
 * point's x and y. The loop prints values along y = 0 only for inspection.
 */
using System;
using NUnit.Framework;
using eTiling.Stage;

namespace eTiling.Test
{
	[TestFixture]
	public class PlaneFunctionTest
	{
		[Test]
		public void Test3Points()
		{
			PlaneFunction func = new PlaneFunction(
				new Point3(0, 0, 100),
				new Point3(0, 100, 100),
				new Point3(100, 100, 300));
			for (int i = 0; i < 100; i += 10)
			System.Console.WriteLine("{0} - {1}", i, func.Calc(i, 0));
			
			Assert.AreEqual(100, func.Calc(0, 0), "0, 0");
			Assert.AreEqual(100, func.Calc(0, 100), "0, 100");
			Assert.AreEqual(300, func.Calc(100, 100), "100, 100");
		}
	}
}
