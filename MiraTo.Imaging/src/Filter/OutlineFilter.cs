/*
 * Outline filter that forwards the source and destination image pointers, region, outline
 * parameter block and parallel flag to the native outline entry point.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
    public class OutlineFilter : VsFilterBase
    {
        [DllImport("VSImaging.dll", EntryPoint = "JaldanixFilterOutline")]
        unsafe private static extern void JaldanixFilterOutline(
            IntPtr pSrcImage, IntPtr pDstImage,
            VsRect* pRoi,
            ref OutlineFilterParameter.JaldanixFilterOutlineParameter pParameter,
            bool parallelProc);

        public OutlineFilter()
        {
        }

        protected override unsafe void DoFilter(IntPtr pSrc, IntPtr pDest, VsRect* pRect, IVsFilterParameters parameter, bool parallelProc)
        {
            // Unlike the morphology base, a null parameter and a parameter of the wrong type both
            // throw ArgumentException here.
            if ((parameter == null) || !(parameter is OutlineFilterParameter))
            {
                throw new System.ArgumentException();
            }
            OutlineFilterParameter oParameter = (OutlineFilterParameter)parameter;
            // The parameter struct is passed by reference from the parameter object's own field.
            JaldanixFilterOutline(pSrc, pDest, pRect, ref oParameter.parameter, parallelProc);
        }

    }
}
