/*
 * Holds the bounds of an input range and an output range for a grayscale transformation. They are
 * kept in a packed, sequential struct so the byte layout stays fixed for native interop. Each
 * property reads and writes that struct's field directly. Validate rejects only inverted ranges
 * and never uses the image argument.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
    public class FilterGrayscaleTransformationParameters : IVsFilterParameters
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct JaldanixFilterGrayscaleTransformationParameter
        {
            public int FilterInputRangeLow;
            public int FilterInputRangeHigh;
            public int FilterOutputRangeLow;
            public int FilterOutputRangeHigh;
        }
        /// <summary>
        /// Internal so the filter wrapper can pass this struct by reference to native code.
        /// </summary>
        internal JaldanixFilterGrayscaleTransformationParameter parameter;

        public FilterGrayscaleTransformationParameters()
        {
        }

        public int FilterInputRangeLow
        {
            get { return parameter.FilterInputRangeLow; }
            set { parameter.FilterInputRangeLow = value; }
        }

        public int FilterInputRangeHigh
        {
            get { return parameter.FilterInputRangeHigh; }
            set { parameter.FilterInputRangeHigh = value; }
        }

        public int FilterOutputRangeLow
        {
            get { return parameter.FilterOutputRangeLow; }
            set { parameter.FilterOutputRangeLow = value; }
        }

        public int FilterOutputRangeHigh
        {
            get { return parameter.FilterOutputRangeHigh; }
            set { parameter.FilterOutputRangeHigh = value; }
        }

        public bool Validate(IJaldanixImage image)
        {
            // For example, input low 10 with high 5 fails, while 10 and 10 passes.
            if(FilterInputRangeHigh < FilterInputRangeLow)
            {
                return false;
            }
            if(FilterOutputRangeHigh < FilterOutputRangeLow)
            {
                return false;
            }
            return true;
        }
    }
}
