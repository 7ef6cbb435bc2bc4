/*
 * Dilation filter for the morphology base: DoFilterMorph calls the native dilate entry point and
 * passes the image pointers, region, parameter block, pass counter and parallel flag through
 * unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
    public class DilateFilter : MorphFilterBase2
    {
        [DllImport("VSImaging.dll", EntryPoint = "JaldanixFilterDilate")]
        unsafe private static extern void JaldanixFilterDilate(
            IntPtr pSrcImage,
            IntPtr pDstImage,
            VsRect* pRoi,
            MorphFilterParameter2.JaldanixFilterMorphParameter2* pParameter,
            ref int rTime,
            bool parallelProc);

        public DilateFilter()
        {
        }

        protected override unsafe void DoFilterMorph(IntPtr pSrc, IntPtr pDest, VsRect* pRect, MorphFilterParameter2 parameter, ref int numberOfTimes, bool parallelProc)
        {
            // Pins the parameter object's inner struct so the garbage collector cannot move it
            // while native code holds its address. The counter is passed by reference so native
            // code can write back into the base class field.
            fixed (MorphFilterParameter2.JaldanixFilterMorphParameter2* p = &parameter.parameter)
            {
                JaldanixFilterDilate(pSrc, pDest, pRect, p, ref numberOfTimes, parallelProc);
            }
        }
    }
}
