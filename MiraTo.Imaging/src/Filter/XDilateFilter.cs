/*
 * Runs the native XDilate entry point on a region using an XDilateFilterParameter, and turns a
 * false native return into an exception.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
    public class XDilateFilter : VsFilterBase
    {
        [DllImport("VSImaging.dll", EntryPoint = "JaldanixFilterXDilate")]
        unsafe private static extern bool JaldanixFilterXDilate(
            IntPtr pSrcImage,
            IntPtr pDstImage,
            VsRect *pRoi,
            XDilateFilterParameter.JaldanixFilterXDilateParameter* pParameter,
            ref int rTime);

        public XDilateFilter()
        {
        }

        protected override unsafe void DoFilter(IntPtr pSrc, IntPtr pDest, VsRect* pRect, IVsFilterParameters parameter, bool parallelProc)
        {
            // A null parameter or one of any other type throws ArgumentException.
            if ((parameter == null) || !(parameter is XDilateFilterParameter))
            {
                throw new System.ArgumentException();
            }
            XDilateFilterParameter xParam = (XDilateFilterParameter)parameter;

            // Pins the parameter struct so its address stays valid during the native call.
            fixed (XDilateFilterParameter.JaldanixFilterXDilateParameter* p = &xParam.parameter)
            {
                // The pass counter starts at 0 on each call.
                int numberOfTimes = 0;
                if (!JaldanixFilterXDilate(pSrc, pDest, pRect, p, ref numberOfTimes))
                {
                    // A false native result becomes a JaldanixException with the generic failure
                    // code.
                    throw new JaldanixException(JaldanixException.Errors.IDS_E_FAIL);
                }
            }
        }
    }

}
