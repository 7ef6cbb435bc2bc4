/*
 * Runs a native minimum filter from source to destination image over a region, passing a
 * FilterParameters struct by reference together with the parallel flag.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
    public class MinFilter : VsFilterBase
    {
        [DllImport("VSImaging.dll")]
        private static extern unsafe void JaldanixFilterMin(IntPtr pSrcImage, IntPtr pDstImage, VsRect* pRoi, ref FilterParameters.JaldanixFilterParameter parameter, bool parallelProc);

        public MinFilter()
        {
        }

        protected override unsafe void DoFilter(IntPtr pSrc, IntPtr pDest, VsRect* pRect, IVsFilterParameters parameter, bool parallelProc)
        {
            // Null or any other parameter type throws before native code can receive a struct of
            // the wrong layout.
            if (parameter == null || !(parameter is FilterParameters))
            {
                throw new ArgumentException();
            }
            FilterParameters param = parameter as FilterParameters;
            JaldanixFilterMin(pSrc, pDest, pRect, ref param.parameter, parallelProc);
        }
    }
}
