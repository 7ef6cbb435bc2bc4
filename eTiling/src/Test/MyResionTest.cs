/*
 * NUnit fixture that pins down MyRegion, a region built from a RectangleF or a Circle and extended
 * with Union. GetBounds must return the exact axis-aligned box around everything added.
 * IntersectsWith must test each added shape separately, not the combined box. The fixture fixes
 * edge behaviour: rectangles that only touch do not intersect. For circles, touching counts on
 * some sides and not on others. It also checks that shapes placed at very large float coordinates,
 * where rounding is coarse, still intersect their own bounds.
 */
using System;
using System.Drawing;
using NUnit.Framework;

namespace eTiling.Test
{
    [TestFixture]
	public class MyResionTest
	{

		/// <summary>
		/// RECTをRECTで包含するかどうか
		/// </summary>
		[Test]
		public void TestRectToRect()
		{
			// A region built from one rectangle must report that rectangle unchanged as its
			// bounds.
			MyRegion m1 = new MyRegion(new RectangleF(0, 0, 1000.45f, 100.61f));
			Assert.AreEqual(new RectangleF(0, 0, 1000.45f, 100.61f), m1.GetBounds(), "Bounds");

			// Union grows the box to the outer extremes. Left becomes -10.5 and top becomes -20.4,
			// while right stays 1000.45 and bottom stays 100.61. That gives width 1010.95 and
			// height 121.01.
			m1.Union(new RectangleF(-10.5f, -20.4f, 50, 30.4f));
			Assert.AreEqual(new RectangleF(-10.5f, -20.4f, 1000.45f + 10.5f, 121.01f), m1.GetBounds(), "Union1");

			// The new bottom is -10.4 + 141 = 130.6, so the height becomes 130.6 + 20.4 = 151. The
			// top stays at -20.4 because -10.4 is lower.
			m1.Union(new RectangleF(-20.5f, -10.4f, 50, 141));
			Assert.AreEqual(new RectangleF(-20.5f, -20.4f, 20.5f + 1000.45f, 151f), m1.GetBounds(), "Union2");

			// The right edge moves to 500.5 + 600 = 1100.5 and the top to -50.4. Bottom 130.6
			// minus top -50.4 gives height 181.
			m1.Union(new RectangleF(500.5f, -50.4f, 600, 141));
			Assert.AreEqual(new RectangleF(-20.5f, -50.4f, 20.5f + 500.5f + 600f, 181f), m1.GetBounds(), "Union3");

			m1.Union(new RectangleF(600.5f, -10.4f, 600, 151));
			Assert.AreEqual(new RectangleF(-20.5f, -50.4f, 20.5f + 600.5f + 600f, 191f), m1.GetBounds(), "Union4");

			// This rectangle lies wholly inside the current box (right 1200.5, bottom 140.6), so
			// the bounds must not change.
			m1.Union(new RectangleF(-20.4f, -50.3f, 1220.9f, 190.9f));
			Assert.AreEqual(new RectangleF(-20.5f, -50.4f, 20.5f + 600.5f + 600f, 191f), m1.GetBounds(), "Union5");

			// The rectangle reaches 0.1 past the left and top edges and just meets the right and
			// bottom edges, so only the left, top, width and height grow by 0.1.
			m1.Union(new RectangleF(-20.6f, -50.5f, 1221.1f, 191.1f));
			Assert.AreEqual(new RectangleF(-20.6f, -50.5f, 20.5f + 600.5f + 600.1f, 191.1f), m1.GetBounds(), "Union6");

			// A small rectangle far up and to the left extends only the left and top. The right
			// edge (1200.5) and bottom edge (140.6) stay, giving 1300.5 by 290.6.
			m1.Union(new RectangleF(-100, -150, 10, 20));
			Assert.AreEqual(new RectangleF(-100, -150, 1300.5f, 290.6f), m1.GetBounds(), "Union7");

			// At these magnitudes float values are spaced far apart, so this checks that
			// constructing the region and reading its bounds round-trip the exact same floats.
			MyRegion m2 = new MyRegion(new RectangleF(-4.194314E+06f, -5000000f, 10.5f, 20.4f));
			Assert.AreEqual(new RectangleF(-4.194314E+06f, -5000000f, 10.5f, 20.4f), m2.GetBounds(), "Bounds2");

			MyRegion m3 = new MyRegion(new RectangleF(1.3421772E+08f, 2.3421773E+08f, 10.5f, 20.4f));
			Assert.AreEqual(new RectangleF(1.3421772E+08f, 2.3421773E+08f, 10.5f, 20.4f), m3.GetBounds(), "Bounds3");
		}

		/// <summary>
		/// RECTがRECTと交差するかどうか
		/// </summary>
		[Test]
		public void TestIntersectsWidthRectToRect()
		{
			// The region is two separate rectangles, (-10..90, -20..180) and (500..700, 600..900),
			// so gaps exist inside their combined bounding box.
			MyRegion m = new MyRegion(new RectangleF(-10, -20, 100, 200));
			m.Union(new RectangleF(500, 600, 200, 300));

			//-----------------
			//左に接触
			Assert.IsFalse(m.IntersectsWith(new RectangleF(-20, -20, 10, 10)), "intersects1");
			// A box ending exactly at x = -10 only touches the left edge and does not intersect.
			// Moving it 1 to the right gives a 1-unit overlap, which does.
			Assert.IsTrue(m.IntersectsWith(new RectangleF(-20 + 1, -20, 10, 10)), "intersects2");
			Assert.IsTrue(m.IntersectsWith(new RectangleF(-20 + 10, -20, 10, 10)), "intersects3");

			//右に接触
			Assert.IsFalse(m.IntersectsWith(new RectangleF(-10 + 100, -20, 10, 10)), "intersects4");
			Assert.IsTrue(m.IntersectsWith(new RectangleF(-10 + 100 - 1, -20, 10, 10)), "intersects5");

			//上に接触
			Assert.IsFalse(m.IntersectsWith(new RectangleF(-10, -20 - 30, 10, 30)), "intersects6");
			Assert.IsTrue(m.IntersectsWith(new RectangleF(-10, -20 - 30 + 1, 10, 30)), "intersects7");
			Assert.IsTrue(m.IntersectsWith(new RectangleF(-10, -20, 10, 30)), "intersects8");

			//下に接触
			Assert.IsFalse(m.IntersectsWith(new RectangleF(-10, -20 + 200, 10, 10)), "intersects9");
			Assert.IsTrue(m.IntersectsWith(new RectangleF(-10, -20 + 200 - 1, 10, 10)), "intersects10");

			//左 ２つめのRECT
			Assert.IsFalse(m.IntersectsWith(new RectangleF(500 - 100, 600, 100, 10)), "intersects11");
			// (400..500, 600..610) lies inside the combined bounding box but only touches the
			// second rectangle. The false result above therefore shows shapes are tested one by
			// one.
			Assert.IsTrue(m.IntersectsWith(new RectangleF(500 - 100 + 1, 600, 100, 10)), "intersects12");
			Assert.IsTrue(m.IntersectsWith(new RectangleF(500, 600, 10, 10)), "intersects13");

			//右 ２つめのRECT
			Assert.IsFalse(m.IntersectsWith(new RectangleF(500 + 200, 600, 10, 10)), "intersects14");
			Assert.IsTrue(m.IntersectsWith(new RectangleF(500 + 200 - 1, 600, 10, 10)), "intersects15");

			//上 ２つめのRECT
			Assert.IsFalse(m.IntersectsWith(new RectangleF(500, 600 - 100, 10, 100)), "intersects16");
			// The same rule holds vertically: ending at y = 600 is false, and overlapping by 1 is
			// true.
			Assert.IsTrue(m.IntersectsWith(new RectangleF(500, 600 - 100 + 1, 10, 100)), "intersects17");
			Assert.IsTrue(m.IntersectsWith(new RectangleF(500, 600, 10, 30)), "intersects18");

			//下 ２つめのRECT
			Assert.IsFalse(m.IntersectsWith(new RectangleF(500, 600 + 300, 10, 10)), "intersects19");
			Assert.IsTrue(m.IntersectsWith(new RectangleF(500, 600 + 300 - 1, 10, 10)), "intersects20");

			//しきい値テスト
			//X座標が-4.194314E+06の時は誤差が大きいためしきい値を使用
			RectangleF basePrev = new RectangleF(-4.194314E+06f, -4.194314E+06f, 10, 10);
			MyRegion m1 = new MyRegion(basePrev);
			// The assertions below require each region to intersect its own exact rectangle, even
			// where float rounding at large coordinates is coarse.
			Assert.IsTrue(m1.IntersectsWith(basePrev), "threshold1");
			RectangleF basePrev2 = new RectangleF(-4.195304E+06f, -4.195304E+06f, 100, 100);
			MyRegion m2 = new MyRegion(basePrev2);
			Assert.IsTrue(m2.IntersectsWith(basePrev2), "threshold2");

			//Y座標が1.342177E+08の時は誤差が大きいためしきい値を使用
			RectangleF basePrev3 = new RectangleF(1.3421772E+08f, 1.3421772E+08f, 10, 10);
			MyRegion m3 = new MyRegion(basePrev3);
			Assert.IsTrue(m3.IntersectsWith(basePrev3), "threshold3");
			RectangleF basePrev4 = new RectangleF(1.3421763E+08f, 1.3421763E+08f, 100, 100);
			MyRegion m4 = new MyRegion(basePrev4);
			Assert.IsTrue(m4.IntersectsWith(basePrev4), "threshold4");

		}

		/// <summary>
		/// 円をRECTで包含できるかどうか
		/// </summary>
		[Test]
		public void TestCircleToRect()
		{
			// Circle arguments are centre x, centre y and radius: the bounds are the centre minus
			// the radius, with width and height of twice the radius.
			MyRegion m1 = new MyRegion(new Circle(-50.45f, -20.32f, 30.5f));
			Assert.AreEqual(new RectangleF(-50.45f - 30.5f, -20.32f - 30.5f, 30.5f * 2, 30.5f * 2), m1.GetBounds(), "Bounds");

			m1.Union(new RectangleF(-81.20f, -51.10f, 10.1f, 10.1f));
			// The circle box is -80.95..-19.95 by -50.82..10.18. The union moves the left edge to
			// -81.20 and the top to -51.10, giving width 61.25 and height 61.28.
			Assert.AreEqual(new RectangleF(-81.20f, -51.10f, 61.25f, 61.28f), m1.GetBounds(), "Union1");

		}

		/// <summary>
		/// 円がRECTと交差するかどうか
		/// </summary>
		[Test]
		public void TestIntersectsWidthCircleToRect()
		{
			// The circle has centre (-50, -100) and radius 200, so it spans x -250..150 and y
			// -300..100.
			MyRegion m = new MyRegion(new Circle(-50, -100, 200));

			//-----------------
			//RECTが四角で包含できる場合（内部に円が存在）
			Assert.IsTrue(m.IntersectsWith(new RectangleF(-50 - 100, -100 - 200, 200 + 100 * 2, 400)), "intersects1");
			Assert.IsTrue(m.IntersectsWith(new RectangleF(-50 - 100, -100 - 200, 200, 200)), "intersects2");
			Assert.IsTrue(m.IntersectsWith(new RectangleF(-50 + 100, 50, 200, 200)), "intersects3");

			//-----------------
			//左に接触
			Assert.IsTrue(m.IntersectsWith(new RectangleF(-50 - 100, 100, 200, 100)), "intersects4");
			Assert.IsTrue(m.IntersectsWith(new RectangleF(-50 - 100, 100 - 1, 200, 100)), "intersects4-1");
			Assert.IsFalse(m.IntersectsWith(new RectangleF(-50 - 100, 100 + 1, 200, 100)), "intersects5");
			Assert.IsFalse(m.IntersectsWith(new RectangleF(-50 - 100, 100 + 2, 200, 100)), "intersects5-1");

			//上に接触
			Assert.IsFalse(m.IntersectsWith(new RectangleF(-100, -100 - 200 - 100, 101, 100)), "intersects6");
			Assert.IsFalse(m.IntersectsWith(new RectangleF(-100, -100 - 200 - 100, 101, 100 - 1)), "intersects6-1");
			Assert.IsTrue(m.IntersectsWith(new RectangleF(-100, -100 - 200 - 100, 101, 100 + 1)), "intersects7");
			Assert.IsTrue(m.IntersectsWith(new RectangleF(-100, -100 - 200 - 100, 101, 100 + 2)), "intersects7-1");

			//右に接触
			Assert.IsTrue(m.IntersectsWith(new RectangleF(-50 + 200, -100 - 100 - 100, 100, 400)), "intersects8");
			Assert.IsTrue(m.IntersectsWith(new RectangleF(-50 + 200 - 1, -100 - 100 - 100, 100, 400)), "intersects8-1");
			Assert.IsFalse(m.IntersectsWith(new RectangleF(-50 + 200 + 1, -100 - 100 - 100, 100, 400)), "intersects9");
			Assert.IsFalse(m.IntersectsWith(new RectangleF(-50 + 200 + 2, -100 - 100 - 100, 100, 400)), "intersects9-1");

			//下に接触
			Assert.IsFalse(m.IntersectsWith(new RectangleF(-400, -100 - 100 - 100, 150, 400)), "intersects10");
			Assert.IsFalse(m.IntersectsWith(new RectangleF(-400, -100 - 100 - 100, 150 - 1, 400)), "intersects10-1");
			Assert.IsTrue(m.IntersectsWith(new RectangleF(-400, -100 - 100 - 100, 150 + 1, 400)), "intersects11");
			Assert.IsTrue(m.IntersectsWith(new RectangleF(-400, -100 - 100 - 100, 150 + 2, 400)), "intersects11-1");

			//円の中心から対角線に存在する交点と四角の接触
			double lineLen = 200 / Math.Sqrt(2);

			//左上
			Assert.IsTrue(m.IntersectsWith(new RectangleF((float)(-50 + lineLen), (float)(-100 + lineLen), 100, 200)), "intersects12");
			Assert.IsTrue(m.IntersectsWith(new RectangleF((float)(-50 + lineLen - 0.0001), (float)(-100 + lineLen), 100, 200)), "intersects12-1");
			Assert.IsTrue(m.IntersectsWith(new RectangleF((float)(-50 + lineLen), (float)(-100 + lineLen - 0.0001), 100, 200)), "intersects12-2");
			Assert.IsFalse(m.IntersectsWith(new RectangleF((float)(-50 + lineLen + 0.0001), (float)(-100 + lineLen), 100, 200)), "intersects13");
			Assert.IsFalse(m.IntersectsWith(new RectangleF((float)(-50 + lineLen), (float)(-100 + lineLen + 0.0001), 100, 200)), "intersects13-1");
			Assert.IsFalse(m.IntersectsWith(new RectangleF((float)(-50 + lineLen + 0.0002), (float)(-100 + lineLen + 0.0002), 100, 200)), "intersects13-2");

			//右上
			Assert.IsTrue(m.IntersectsWith(new RectangleF((float)(-50 + lineLen), (float)(-100 - lineLen - 200), 100, 200)), "intersects14");
			Assert.IsTrue(m.IntersectsWith(new RectangleF((float)(-50 + lineLen - 0.0001), (float)(-100 - lineLen - 200), 100, 200)), "intersects14-1");
			Assert.IsTrue(m.IntersectsWith(new RectangleF((float)(-50 + lineLen), (float)(-100 - lineLen - 200 + 0.0001), 100, 200)), "intersects14-2");
			Assert.IsFalse(m.IntersectsWith(new RectangleF((float)(-50 + lineLen), (float)(-100 - lineLen - 200 - 0.0001), 100, 200)), "intersects15");
			Assert.IsFalse(m.IntersectsWith(new RectangleF((float)(-50 + lineLen + 0.0001), (float)(-100 - lineLen - 200), 100, 200)), "intersects15-1");
			Assert.IsFalse(m.IntersectsWith(new RectangleF((float)(-50 + lineLen + 0.0002), (float)(-100 - lineLen - 200 - 0.0002), 100, 200)), "intersects15-2");

			//左下
			Assert.IsTrue(m.IntersectsWith(new RectangleF((float)(-50 - lineLen - 100), (float)(-100 + lineLen), 100, 200)), "intersects16");
			Assert.IsTrue(m.IntersectsWith(new RectangleF((float)(-50 - lineLen - 100 + 0.0001), (float)(-100 + lineLen), 100, 200)), "intersects16-1");
			Assert.IsTrue(m.IntersectsWith(new RectangleF((float)(-50 - lineLen - 100), (float)(-100 + lineLen - 0.0001), 100, 200)), "intersects16-2");
			Assert.IsFalse(m.IntersectsWith(new RectangleF((float)(-50 - lineLen - 100 - 0.0001), (float)(-100 + lineLen), 100, 200)), "intersects17");
			Assert.IsFalse(m.IntersectsWith(new RectangleF((float)(-50 - lineLen - 100), (float)(-100 + lineLen + 0.0001), 100, 200)), "intersects17-1");
			Assert.IsFalse(m.IntersectsWith(new RectangleF((float)(-50 - lineLen - 100 - 0.0002), (float)(-100 + lineLen - 0.0002), 100, 200)), "intersects17-2");

			//右下
			Assert.IsTrue(m.IntersectsWith(new RectangleF((float)(-50 - lineLen - 100), (float)(-100 - lineLen - 200), 100, 200)), "intersects18");
			Assert.IsTrue(m.IntersectsWith(new RectangleF((float)(-50 - lineLen - 100 + 0.0001), (float)(-100 - lineLen - 200), 100, 200)), "intersects18-1");
			Assert.IsTrue(m.IntersectsWith(new RectangleF((float)(-50 - lineLen - 100), (float)(-100 - lineLen - 200 + 0.0001), 100, 200)), "intersects18-2");
			Assert.IsFalse(m.IntersectsWith(new RectangleF((float)(-50 - lineLen - 100 - 0.0001), (float)(-100 - lineLen - 200), 100, 200)), "intersects19");
			Assert.IsFalse(m.IntersectsWith(new RectangleF((float)(-50 - lineLen - 100), (float)(-100 - lineLen - 200 - 0.0001), 100, 200)), "intersects19-1");
			Assert.IsFalse(m.IntersectsWith(new RectangleF((float)(-50 - lineLen - 100 - 0.0002), (float)(-100 - lineLen - 200 - 0.0002), 100, 200)), "intersects19-2");

			//しきい値テスト
			//X座標が-4.194314E+06の時は誤差が大きいためしきい値を使用
			Circle basePrev = new Circle(-4.194314E+06f, -4.194314E+06f, 10);
			// Each circle is tested against its own bounding rectangle, which always touches the
			// circle at four points and must count as intersecting even at huge coordinates.
			RectangleF prev = new RectangleF(basePrev.Center.X - basePrev.Radius, basePrev.Center.Y - basePrev.Radius,
				basePrev.Radius * 2, basePrev.Radius * 2);
			MyRegion m1 = new MyRegion(basePrev);
			Assert.IsTrue(m1.IntersectsWith(prev), "threshold1");
			Circle basePrev2 = new Circle(-4.195304E+06f, -4.195304E+06f, 100);
			RectangleF prev2 = new RectangleF(basePrev2.Center.X - basePrev2.Radius, basePrev2.Center.Y - basePrev2.Radius,
				basePrev2.Radius * 2, basePrev2.Radius * 2);
			MyRegion m2 = new MyRegion(basePrev2);
			Assert.IsTrue(m2.IntersectsWith(prev2), "threshold2");

			//Y座標が1.342177E+08の時は誤差が大きいためしきい値を使用
			Circle basePrev3 = new Circle(1.3421772E+08f, 1.3421772E+08f, 10);
			RectangleF prev3 = new RectangleF(basePrev3.Center.X - basePrev3.Radius, basePrev3.Center.Y - basePrev3.Radius,
				basePrev3.Radius * 2, basePrev3.Radius * 2);
			MyRegion m3 = new MyRegion(basePrev3);
			Assert.IsTrue(m3.IntersectsWith(prev3), "threshold3");
			Circle basePrev4 = new Circle(1.3421763E+08f, 1.3421763E+08f, 100);
			RectangleF prev4 = new RectangleF(basePrev4.Center.X - basePrev4.Radius, basePrev4.Center.Y - basePrev4.Radius,
				basePrev4.Radius * 2, basePrev4.Radius * 2);
			MyRegion m4 = new MyRegion(basePrev4);
			Assert.IsTrue(m4.IntersectsWith(prev4), "threshold4");

		}

    }
}
