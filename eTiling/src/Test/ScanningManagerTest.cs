/*
 * Smoke tests for ScanningManager.MakePositionList, one over a rectangular region and one over a
 * circular region. Each test clears the calibration and registers one coordinate entry named
 * "test" with values 1, 0, 0, 1. It then asks for stage positions covering the region with a
 * 800x600 field size. The only assertion is that a list comes back. Each position is printed as an
 * <Image> fragment with a fixed file name, for inspection by eye.
 */
using System;
using NUnit.Framework;
using eTiling.Stage;
using System.Drawing;

namespace eTiling.Test
{
    [TestFixture]
    public class ScanningManagerTest
    {
        [Test]
        public void TestRectToRect()
        {
            // Deleting first means the manager built below starts without any earlier calibration,
            // so only the "test" entry feeds SynthesizedCoordinates.
            StageCalibrationManager.DeleteCalibration();
            StageCalibrationManager calibMan = new StageCalibrationManager();
            calibMan.AddCoordinates("test", 1, 0, 0, 1);
            // RectangleF takes x, y, width and height, so the region spans 100 to 3100 across and
            // 100 to 2100 down.
            MyRegion ret = new MyRegion(new RectangleF(100, 100, 3000, 2000));
            Size size;

            StagePositionList[] positionList = ScanningManager.MakePositionList(
                ret, false, 10, new Size(800, 600), calibMan.SynthesizedCoordinates, out size);
            
            Assert.IsNotNull(positionList);
            // The count and the offsets are printed, not asserted. A wrong grid fails only if the
            // result is null.
            Console.WriteLine(positionList.Length);
            foreach (StagePositionList position in positionList)
            {
                Console.WriteLine("<Image>");
                Console.WriteLine("<FilePath>01.bmp</FilePath>");
                Console.WriteLine("<OffsetX>{0}</OffsetX>", position.X);
                Console.WriteLine("<OffsetY>{0}</OffsetY>", position.Y);
                Console.WriteLine("</Image>");
            }
        }


        [Test]
        public void TestEllipseToRect()
        {
            StageCalibrationManager.DeleteCalibration();
            StageCalibrationManager calibMan = new StageCalibrationManager();
            calibMan.AddCoordinates("test", 1, 0, 0, 1);
            // Same pipeline as TestRectToRect, with only the region shape changed, so the two
            // outputs can be compared side by side.
            MyRegion ret = new MyRegion(new Circle(1200, 1800, 20000));
            Size size;

            StagePositionList[] positionList = ScanningManager.MakePositionList(
                ret, false, 10, new Size(800, 600), calibMan.SynthesizedCoordinates, out size);

            Assert.IsNotNull(positionList);
            Console.WriteLine(positionList.Length);
            foreach (StagePositionList position in positionList)
            {
                Console.WriteLine("<Image>");
                Console.WriteLine("<FilePath>01.bmp</FilePath>");
                Console.WriteLine("<OffsetX>{0}</OffsetX>", position.X);
                Console.WriteLine("<OffsetY>{0}</OffsetY>", position.Y);
                Console.WriteLine("</Image>");
            }
        }

    }
}
