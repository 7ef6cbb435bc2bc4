using NUnit.Framework;
using MiraTo.D2Figure;

namespace eTiling.Test
{
	[TestFixture]
	public class D2FigureTests
	{
		/// <summary>
		/// The display-range dialog's ROI: a D2Rectangle over the whole image. Hit tests use
		/// exclusive right/bottom edges and the distance to an edge segment; Move shifts it, and
		/// SetPosition with swapped corners resizes it and raises Changed once.
		/// </summary>
		[Test]
		public void RectangleRoiHitMoveResize()
		{
			D2Rectangle roi = new D2Rectangle(0, 0, 640, 480);
			Assert.IsTrue(roi.Contains(new D2Point(639, 479)));
			Assert.IsFalse(roi.Contains(new D2Point(640, 100)));
			Assert.AreEqual(3.0, roi.RightSegment.GetDistance(new D2Point(643, 200)), 1e-9);
			Assert.AreEqual(5.0, roi.RightSegment.GetDistance(new D2Point(643, 484)), 1e-9);

			int changed = 0;
			roi.Changed += (s, e) => changed++;
			roi.Move(10, 20);
			Assert.AreEqual(650, roi.VsRect.Right);
			Assert.AreEqual(500, roi.VsRect.Bottom);
			roi.SetPosition(300, 200, 100, 50);
			roi.SetPosition(100, 50, 300, 200);
			Assert.AreEqual(new System.Drawing.Rectangle(100, 50, 200, 150), roi.Rectangle);
			Assert.AreEqual(2, changed);
		}

		/// <summary>
		/// A segment's clone moves apart from it, and the distance to a point beyond an end is the
		/// distance to that end.
		/// </summary>
		[Test]
		public void SegmentCloneAndDistanceBeyondEnd()
		{
			D2SegmentD segment = new D2SegmentD(new D2PointD(0, 0), new D2PointD(10, 0));
			D2SegmentD clone = (D2SegmentD)segment.Clone();
			clone.MoveStartPos(0, 5);
			Assert.AreEqual(0.0, segment.Start.Y);
			Assert.AreEqual(5.0, segment.GetDistance(new D2PointD(13, 4)), 1e-9);
		}

		/// <summary>
		/// Least-squares line (orthogonal distances) through scattered points; a vertical set
		/// gives B = 0 exactly, the case D2LineD.Move and DeltaYX treat apart.
		/// </summary>
		[Test]
		public void ApproxLineFit()
		{
			D2LineD line = new D2LineD();
			line.CalcApproxLine(new[] { new D2PointD(0, 3.1), new D2PointD(2, 3.9), new D2PointD(4, 5.1), new D2PointD(6, 5.9) });
			Assert.AreEqual(0.4806, line.DeltaYX, 1e-4);
			D2PointD foot = line.GetPointPerpendicularIntersection(new D2PointD(10, 0));
			Assert.AreEqual(0, line.A * foot.X + line.B * foot.Y + line.C, 1e-9);

			line.CalcApproxLine(new[] { new D2PointD(5, 1), new D2PointD(5, 7), new D2PointD(5, 4) });
			Assert.AreEqual(0.0, line.B);
			Assert.IsNaN(line.DeltaYX);
		}
	}
}
