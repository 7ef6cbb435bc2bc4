/*
 * Round-trip test: converting an image position to a stage position and back must land within 1
 * unit on each axis. It checks one fixed point and 100 random points for each of the y-direction
 * values 0 and 1.
 */
using System;
using System.Drawing;
using NUnit.Framework;
using eTiling.Stage;

namespace eTiling.Test
{
	/// <summary>
	/// ステージキャリブレーションクラスのテスト
	/// </summary>
	[TestFixture]
	public class StageCalibrationTest
	{
		/// <summary>
		/// 変換テスト
		/// </summary>
		[Test]
		public void TestConvert()
		{
			StageCalibration calib = new StageCalibration("", 9.5588476825542811E-03, -1.7738067864533718E-03, 8.6781183797442512E-04, 6.2405880701396155E-03);

			AssertImageToImage(new Point(235, 251), 0, calib);

			// The seed comes from TickCount, so each run uses different points and a failure may
			// not repeat.
			Random rand = new Random(Environment.TickCount);
			for (int i = 0; i < 100; i++)
			{
				// rand.Next(10000) - 5000 gives coordinates from -5000 to 4999.
				AssertImageToImage(new Point(rand.Next(10000) - 5000, rand.Next(10000) - 5000), 0, calib);
				AssertImageToImage(new Point(rand.Next(10000) - 5000, rand.Next(10000) - 5000), 1, calib);
			} //i//
		}

		/// <summary>
		/// イメージ座標系で変換する
		/// </summary>
		/// <param name="_imagePos"></param>
		/// <param name="_yDirection"></param>
		/// <param name="_calib"></param>
		private void AssertImageToImage(Point _imagePos, int _yDirection, StageCalibration _calib)
		{
			Point stagePos = _calib.ImagePosToStagePos(_imagePos, _yDirection);
			Point actual = _calib.StagePosToImagePos(stagePos, _yDirection);
			string msg = string.Format("{0} {1} ({2})", _imagePos, actual, _yDirection);
			// Point holds integers, so each conversion step may round; a difference of 1 per axis
			// is accepted.
			Assert.LessOrEqual(System.Math.Abs(_imagePos.X - actual.X), 1, msg);
			Assert.LessOrEqual(System.Math.Abs(_imagePos.Y - actual.Y), 1, msg);
		}
	}
}
