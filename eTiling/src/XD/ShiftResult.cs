/*
 * Holds one shift with its match score and threshold, and derives from them whether it matched,
 * how long the shift is and which way it points.
 */
using System;
using System.Drawing;

namespace eTiling.XD
{
    /// <summary>
    /// ShiftDetectorによって検出されたシフトの結果
    /// </summary>
    public class ShiftResult
    {
        /// <summary>
        /// 許容誤差
        /// </summary>
        private const int PermissibleMarginError = 20;

        private Size shiftSize = Size.Empty;

        private double match;
        private double matchThreshold;

        [Obsolete]
        public ShiftResult(Size shiftSize, int brightnessDif)
        {
            this.shiftSize = shiftSize;
        }

        public ShiftResult(Size shiftSize, double match, double matchThreshold)
        {
            this.shiftSize = shiftSize;
            this.match = match;
            this.matchThreshold = matchThreshold;
        }

        public Size ShiftSize
        {
            get { return shiftSize; }
        }

        [Obsolete]
        public int BrightnessDif
        {
            get { return 0; }
        }

        /// <summary>
        /// マッチング度が閾値を超えているかどうか
        /// </summary>
        public bool IsMatch
        {
            get
            {
                // The comparison is strict, so a match of 0.85 against a threshold of 0.85 fails.
                return match > matchThreshold;
            }
        }

        /// <summary>
        /// 移動量
        /// </summary>
        public int ShiftLength
        {
            // The length is the larger absolute component, so (-30, 20) gives 30.
            get { return Math.Max(Math.Abs(shiftSize.Width), Math.Abs(shiftSize.Height)); }
        }

        /// <summary>
        /// mach度
        /// </summary>
        public double Match
        {
            get { return match; }
        }

        /// <summary>
        /// 向き
        /// </summary>
        public ShiftDirection Direction
        {
            get
            {
                // The horizontal component wins. For example, (-30, 20) reports Left, and a
                // vertical direction is reported only when the width is zero.
                if (shiftSize.Width < 0)
                    return ShiftDirection.Left;
                else if (shiftSize.Width > 0)
                    return ShiftDirection.Right;
                else if (shiftSize.Height < 0)
                    return ShiftDirection.Up;
                else if (shiftSize.Height > 0)
                    return ShiftDirection.Down;
                return ShiftDirection.None;
            }
        }

        public override string ToString()
        {
            return string.Format("Shift : {0} Match {1} ({2})", shiftSize, match, IsMatch);
        }
    }
}
