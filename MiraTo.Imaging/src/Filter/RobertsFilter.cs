/*
 * Runs the native Roberts filter over a region of the source into the destination. DoFilter
 * ignores its parameter argument, so any value, including null, is accepted.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
    public class RobertsFilter : VsFilterBase
    {
        [DllImport("VSImaging.dll")]
        private static extern unsafe void JaldanixFilterRoberts(IntPtr pSrcImage, IntPtr pDstImage, VsRect* pRoi, bool parallelProc);

        public RobertsFilter()
        {
        }
        protected override unsafe void DoFilter(IntPtr pSrc, IntPtr pDest, VsRect* pRect, IVsFilterParameters parameter, bool parallelProc)
        {
            JaldanixFilterRoberts(pSrc, pDest, pRect, parallelProc);
        }
    }
}
