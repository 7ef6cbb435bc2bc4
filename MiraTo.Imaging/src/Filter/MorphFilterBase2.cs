/*
 * Base for morphology filters that take a MorphFilterParameter2. DoFilter checks the parameter,
 * then hands off to the subclass's DoFilterMorph together with a pass counter kept on the
 * instance.
 */
using System;

namespace MiraTo.Imaging.Filter
{
    public abstract class MorphFilterBase2 : VsFilterBase
    {
        /// <summary>
        /// Passed by reference on every call and not reset here, so it keeps whatever native code
        /// last wrote across calls on the same filter.
        /// </summary>
        private int numberOfTimes;

        protected abstract unsafe void DoFilterMorph(IntPtr pSrc, IntPtr pDest, VsRect* pRect, MorphFilterParameter2 parameter, ref int numberOfTimes, bool parallelProc);

        public MorphFilterBase2()
        {
        }

        protected override unsafe void DoFilter(IntPtr pSrc, IntPtr pDest, VsRect* pRect, IVsFilterParameters parameter, bool parallelProc)
        {
            // A null parameter throws ArgumentNullException, and a parameter of any other type
            // throws ArgumentException.
            if (parameter == null)
            {
                throw new System.ArgumentNullException();
            }
            if (!(parameter is MorphFilterParameter2))
            {
                throw new System.ArgumentException();
            }
            MorphFilterParameter2 morphParameter = (MorphFilterParameter2)parameter;
            DoFilterMorph(pSrc, pDest, pRect, morphParameter, ref numberOfTimes, parallelProc);
        }
    }
}
