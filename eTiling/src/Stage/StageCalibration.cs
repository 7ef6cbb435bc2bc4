/*
 * Holds a linear mapping between stage positions in pulses and image positions in pixels as four
 * pixel-per-pulse factors. StagePosToImagePos negates the stage coordinates and applies the
 * factors as a 2x2 matrix, and ImagePosToStagePos solves that system back. Equality compares only
 * the four factors, through TilingUtility.Equals.
 */
using System;
using System.Drawing;


namespace eTiling.Stage
{
    [Serializable]
    public class StageCalibration
    {
        /// <summary>
        /// Label only; Equals does not compare it.
        /// </summary>
        public string CalibrationName;
        public double PixelXPerPulseX;
        public double PixelYPerPulseX;
        public double PixelXPerPulseY;
        public double PixelYPerPulseY;

		public StageCalibration() 
        { }

        public StageCalibration(string calibrationName, double pixelXPerPulseX, double pixelYPerPulseX, double pixelXPerPulseY, double pixelYPerPulseY)
        {
            this.CalibrationName = calibrationName;
            this.PixelXPerPulseX = pixelXPerPulseX;
            this.PixelYPerPulseX = pixelYPerPulseX;
            this.PixelXPerPulseY = pixelXPerPulseY;
            this.PixelYPerPulseY = pixelYPerPulseY;
        }

        /// <summary>
        /// Uses only the X-pulse column: its pixel length is the distance moved per X pulse.
        /// Example: factors 3 and 4 give 5 pixels per pulse, and an input of 10 returns 2.
        /// </summary>
        public double GetCalibration(double _xyMovementPerPulse)
        {
            double distancePerPulse = Math.Sqrt(Math.Pow(PixelXPerPulseX, 2) + Math.Pow(PixelYPerPulseX, 2));
            return _xyMovementPerPulse / distancePerPulse;// un : pixel / xyMovemnetPerPulse
        }

        public Point StagePosToImagePos(Point _stagePos, int _yDirection)
        {
            int x = -_stagePos.X;
            int y = -_stagePos.Y;
            // A nonzero _yDirection flips the sign of both cross terms. Results are truncated
            // toward zero by the int cast. Example: factors (2,0,0,3) and stage (5,-4) give x=-5,
            // y=4, then (-10,12).
            if (_yDirection == 0)
            {
                return new Point(
                    (int)((x * PixelXPerPulseX) + (y * PixelXPerPulseY)),
                    (int)((x * PixelYPerPulseX) + (y * PixelYPerPulseY)));
            }
            else
            {
                return new Point(
                    (int)((x * PixelXPerPulseX) + (y * -PixelXPerPulseY)),
                    (int)((x * -PixelYPerPulseX) + (y * PixelYPerPulseY)));
            }
        }

        public Point ImagePosToStagePos(Point _imagePos, int _yDirection)
        {
            double XxPulsePerPixel = PixelXPerPulseX;
            double XyPulsePerPixel = PixelXPerPulseY;
            double XPos = _imagePos.X;
            double YxPulsePerPixel = PixelYPerPulseX;
            double YyPulsePerPixel = PixelYPerPulseY;
            double YPos = _imagePos.Y;
            if (_yDirection != 0)
            {
                XyPulsePerPixel *= -1d;
                YxPulsePerPixel *= -1d;
            }

            // Cramer's rule for the y unknown. When both Y factors are zero it uses 0. Example:
            // image (-10,12) with factors (2,0,0,3) gives (2*12-0)/(2*3-0)=4.
            double ypos = (PixelXPerPulseY == 0 && PixelYPerPulseY == 0) ? 0 : ((XxPulsePerPixel * YPos) - (XPos * YxPulsePerPixel)) / ((XxPulsePerPixel * YyPulsePerPixel) - (XyPulsePerPixel * YxPulsePerPixel));
            // Back-substitutes for x and negates both to undo the forward negation. The example
            // gives (5,-4), the round trip of StagePosToImagePos.
            return new Point((int)(-((XPos - (XyPulsePerPixel * ypos)) / XxPulsePerPixel)), (int)(-ypos));
        }

        public override bool Equals(object obj)
        {
            StageCalibration sc = obj as StageCalibration;
            if (sc == null)
                return false;
            return TilingUtility.Equals(PixelXPerPulseX, sc.PixelXPerPulseX)
                && TilingUtility.Equals(PixelYPerPulseX, sc.PixelYPerPulseX)
                && TilingUtility.Equals(PixelXPerPulseY, sc.PixelXPerPulseY)
                && TilingUtility.Equals(PixelYPerPulseY, sc.PixelYPerPulseY);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("StageCalibration name={0}", CalibrationName);
        }

    }
}
