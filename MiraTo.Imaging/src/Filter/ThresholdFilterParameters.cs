/*
 * Holds a threshold range in a packed struct for native filters, with a default of 0 to 255.
 * Validate rejects an inverted range and any bound above the image's MaxValue.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
    public class ThresholdFilterParameters : IVsFilterParameters
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct JaldanixFilterThresholdParameter
        {
            public VsRange Threshold;
        }
        internal JaldanixFilterThresholdParameter parameter;

        public ThresholdFilterParameters()
        {
            parameter.Threshold.Lo = 0;
            parameter.Threshold.Hi = 255;
        }

        public VsRange Threshold
        {
            get { return parameter.Threshold; }
            set { parameter.Threshold = value; }
        }

        public bool Validate(IJaldanixImage image)
        {
            if (Threshold.Hi < Threshold.Lo)
            {
                return false;
            }
            // The cast throws if the image is not a JaldanixImageData.
            int maxValue = ((JaldanixImageData)image).MaxValue;
            // For example, with MaxValue 255 the range 0 to 300 fails and 0 to 255 passes.
            // Negative bounds are not checked here.
            if(Threshold.Lo > maxValue || Threshold.Hi > maxValue)
            {
                return false;
            }
            return true;
        }

    }
}
