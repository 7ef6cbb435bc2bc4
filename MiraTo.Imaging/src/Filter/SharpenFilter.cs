/*
 * Runs the native sharpen filter over a region of the source into the destination. It passes the
 * internal struct of a SharpenFilterParameter by reference along with the parallel flag.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
    public class SharpenFilter : VsFilterBase
    {
        [DllImport("VSImaging.dll")]
        private static extern unsafe void JaldanixFilterSharpen(IntPtr pSrcImage, IntPtr pDstImage, VsRect* pRoi, ref SharpenFilterParameter.JaldanixFilterSharpenParameter parameter, bool parallelProc);

        public SharpenFilter()
        {
        }

        protected override unsafe void DoFilter(IntPtr pSrc, IntPtr pDest, VsRect* pRect, IVsFilterParameters parameter, bool parallelProc)
        {
            // Null or any other parameter type throws ArgumentException, because the native call
            // needs exactly that struct layout.
            if (parameter == null || !(parameter is SharpenFilterParameter))
            {
                throw new ArgumentException();
            }
            SharpenFilterParameter param = parameter as SharpenFilterParameter;
            JaldanixFilterSharpen(pSrc, pDest, pRect, ref param.parameter, parallelProc);
        }
    }
}
