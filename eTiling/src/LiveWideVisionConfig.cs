/*
 * Fixes the live matching method at DetailMatchingMiddle and derives the lower and upper capture
 * overlap fractions from that method.
 */
namespace eTiling
{
    internal static class LiveWideVisionConfig
    {
        public readonly static LiveWideVisionMatchingMethod MatchingMethod = LiveWideVisionMatchingMethod.DetailMatchingMiddle;

        public static double CaptureOverlapSizeLow
        {
            get
            {
                // With the fixed method these give 1/2 for the lower bound and 4/5 for the upper;
                // DetailMatchingQuick would give 1/6 and 2/3. Any method not listed gets the
                // middle values.
                switch (LiveWideVisionConfig.MatchingMethod)
                {
                    case LiveWideVisionMatchingMethod.DetailMatchingQuick:
                        return 1.0 / 6.0;

                    default:
                    case LiveWideVisionMatchingMethod.DetailMatchingMiddle:
                        return 1.0 / 2.0;
                }
            }
        }

        public static double CaptureOverlapSizeUp
        {
            get
            {
                switch (LiveWideVisionConfig.MatchingMethod)
                {
                    case LiveWideVisionMatchingMethod.DetailMatchingQuick:
                        return 2.0 / 3.0;

                    default:
                    case LiveWideVisionMatchingMethod.DetailMatchingMiddle:
                        return 4.0 / 5.0;
                }
            }
        }

    }
}
