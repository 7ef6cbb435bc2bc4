using System;

namespace eTiling
{
    /// <summary>
    /// Estimates of a running job's progress.
    /// </summary>
    internal static class Progress
    {
        /// <summary>
        /// Time left when percentProgress (1 to 100) is done since startTickCount
        /// (Environment.TickCount), assuming the same rate for the rest.
        /// </summary>
        public static TimeSpan GetRemainTime(int startTickCount, int percentProgress)
        {
            long elapsed = unchecked(Environment.TickCount - startTickCount);
            return TimeSpan.FromMilliseconds(elapsed * (100 - percentProgress) / (double)percentProgress);
        }

        /// <summary>Expected seconds to load fileCount captured images into the map (0.5 s each).</summary>
        public static double GetLoadFileEstimatedTime(int fileCount)
        {
            return fileCount * 0.5;
        }

        /// <summary>Expected seconds to finish a scan of fileCount positions (0.2 s each).</summary>
        public static double GetScanFinalizeEstimatedTime(int fileCount)
        {
            return fileCount * 0.2;
        }
    }
}
