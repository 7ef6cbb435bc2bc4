/*
 * Tests stage scan planning and z-stack positions. A helper builds a ScanningManager over an
 * identity calibration and seeds it with stage positions. The first test turns those seeds into
 * rectangle, count-based and circle tile grids, then checks step sizes, tile count and coverage
 * against an 800 x 600 image. The second fits a plane through four registered tops and checks the
 * z positions stacked below the fitted top.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using eTiling.Stage;

namespace eTiling.Tests
{
    [TestFixture]
    public class StageTests
    {
        static readonly Size ImageSize = new Size(800, 600);

        // Identity coordinates: one pulse is one image pixel on each axis.
        static ScanningManager NewScanningManager(params Point[] positions)
        {
            var calibration = new StageCalibrationManager(Path.Combine(Path.GetTempPath(), "StageTestsCalibration.xml"));
            // Matrix 1, 0, 0, 1 maps pulses to pixels unchanged, so steps come out directly in
            // image pixels.
            calibration.AddCoordinates("identity", 1, 0, 0, 1);
            calibration.SelectCoordinates("identity");
            var manager = ScanningManager.Load(Path.Combine(Path.GetTempPath(), "no such position list.xml"), calibration);
            foreach (Point p in positions)
                manager.Add(new StagePositionList(p.X, p.Y, 0));
            return manager;
        }

        [Test]
        public void ScanPlanCoversRectangleRangeAndCircleWithOverlap()
        {
            // Corners 2000 x 1000 apart with a fixed 10 % overlap: steps of 720 x 540 pulses.
            var rectangle = NewScanningManager(new Point(0, 0), new Point(2000, 1000));
            Size grid = rectangle.ConvertToRectangle(true, 10, ImageSize);
            var xs = rectangle.Positions.Select(p => p.X).Distinct().OrderBy(x => x).ToArray();
            Assert.AreEqual(grid.Width * grid.Height, rectangle.Positions.Length);
            // 10 % overlap leaves 90 % of the tile width per step: 800 x 0.9 = 720.
            Assert.AreEqual(720, xs[1] - xs[0]);
            // Reduces to first column centre <= 0; with the next assert, the columns span both
            // corners 0 and 2000.
            Assert.That(xs.First() - ImageSize.Width / 2, Is.LessThanOrEqualTo(-ImageSize.Width / 2));
            Assert.That(xs.Last() + ImageSize.Width / 2, Is.GreaterThanOrEqualTo(2000 + ImageSize.Width / 2));

            var range = NewScanningManager(new Point(5000, 5000));
            Assert.AreEqual(new Size(3, 2), range.ConvertToRangeByCount(3, 2, true, 10, ImageSize));
            Assert.AreEqual(6, range.Positions.Length);
            // Second distinct row minus the lowest row is one vertical step: 600 x 0.9 = 540.
            Assert.AreEqual(540, range.Positions.Select(p => p.Y).Distinct().OrderBy(y => y).Skip(1).First() - range.Positions.Min(p => p.Y));

            // Three points on a circle of radius 3000 around (0, 0): the tiles cover them and
            // stay within a tile's diagonal (1000) of the circle.
            var points = new[] { new Point(3000, 0), new Point(0, 3000), new Point(-3000, 0) };
            var circle = NewScanningManager(points);
            circle.ConvertToCircle(0, true, 10, ImageSize);
            // Each tile is an image-sized rectangle centred on its position.
            var tiles = circle.Positions.Select(p => new Rectangle(p.X - 400, p.Y - 300, 800, 600)).ToArray();
            Assert.That(points.All(p => tiles.Any(t => t.Contains(p))));
            // Radius 4000 is the circle's 3000 plus the tile diagonal, sqrt(800² + 600²) = 1000.
            var region = new MyRegion(new Circle(0, 0, 4000));
            Assert.That(tiles.All(t => region.IntersectsWith(t)));
        }

        [Test]
        public void ZPositionsFollowPlaneFit()
        {
            // Registered tops on the plane z = 100 + x / 10 + y / 20; each stack reaches 40 below.
            Func<int, int, int> up = (x, y) => 100 + x / 10 + y / 20;
            // The corner tops are 100, 200, 200 and 300, all exact under integer division.
            var fit = new FlatRegression(new[] { new Point3(0, 0, up(0, 0)), new Point3(1000, 0, up(1000, 0)), new Point3(0, 2000, up(0, 2000)), new Point3(1000, 2000, up(1000, 2000)) });
            var spl = new StagePositionList { X = 500, Y = 1000 };
            // At (500, 1000) the plane gives 100 + 50 + 50 = 200.
            spl.Up = (int)Math.Round(fit.GetValue(spl.X, spl.Y));
            spl.Low = spl.Up - 40;
            spl.Pitch = 15;
            Assert.AreEqual(200, spl.Up);
            // From Low 160 in steps of 15: 160, 175, 190; 205 would pass Up, so the stack ends at
            // 200.
            CollectionAssert.AreEqual(new[] { 160, 175, 190, 200 }, spl.ZPositions);
        }
    }
}
