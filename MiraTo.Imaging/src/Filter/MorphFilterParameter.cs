/*
 * Parameter block for morphology filters: a repeat count and a mask-on value in a packed struct
 * that native code reads. The setters store values without checks; Validate enforces the count
 * range and keeps the mask value within the image's maximum.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
    public class MorphFilterParameter : IVsFilterParameters
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct JaldanixFilterMorphParameter
        {
            public int NumberOfTimes;
            public int MaskOnValue;
        };

        /// <summary>
        /// A valid NumberOfTimes lies in 1 through 50 inclusive, and the constructor starts at the
        /// lower bound.
        /// </summary>
        private const int MinNumberOfTimes = 1;
        private const int MaxNumberOfTimes = 50;

        internal JaldanixFilterMorphParameter parameter;

        public MorphFilterParameter()
        {
            parameter.NumberOfTimes = MinNumberOfTimes;
            parameter.MaskOnValue = 255;
        }
        public int NumberOfTimes
        {
            get
            {
                return parameter.NumberOfTimes;
            }
            set
            {
                parameter.NumberOfTimes = value;
            }
        }
        public int MaskOnValue
        {
            get
            {
                return parameter.MaskOnValue;
            }
            set
            {
                parameter.MaskOnValue = value;
            }
        }

        /// <summary>
        /// The checks run in order and stop at the first failure, so an out-of-range count returns
        /// false without touching the image.
        /// </summary>
        public bool Validate(IJaldanixImage image)
        {
            if (!ValidateNumberOfTimes(parameter.NumberOfTimes))
            {
                return false;
            }
            if (!ValidateMaskOnValue(image, parameter.MaskOnValue))
            {
                return false;
            }
            return true;
        }

        private bool ValidateNumberOfTimes(int value)
        {
            return (value >= MinNumberOfTimes) && (value <= MaxNumberOfTimes);
        }

        /// <summary>
        /// Both bounds are inclusive: for an image whose MaxValue is 255, the value 255 passes and
        /// 256 or -1 fails.
        /// </summary>
        private bool ValidateMaskOnValue(IJaldanixImage image, int value)
        {
            return (value >= 0) && (value <= image.MaxValue);
        }
    }
}
