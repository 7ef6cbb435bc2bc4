/*
 * Runs a native sort filter over a region from a source image to a destination image. The
 * parameter's struct is passed by reference straight from the SortFilterParameter object, so no
 * unmanaged copy is made.
 */
using System;
using System.Runtime.InteropServices;
using MiraTo;

namespace MiraTo.Imaging.Filter
{
	public class SortFilter : VsFilterBase
	{

		[DllImport("VSImaging.dll", EntryPoint = "JaldanixFilterSort")]
		private static extern unsafe void JaldanixFilterSort(IntPtr pSrcImage, IntPtr pDstImage, VsRect* pRoi, ref SortFilterParameter.JaldanixFilterSortParameter parameter, bool parallelProc);

		public SortFilter() {
		}

		protected override unsafe void DoFilter(IntPtr pSrc, IntPtr pDest, VsRect* pRect, IVsFilterParameters parameter, bool parallelProc) {
			// A null parameter or any type other than SortFilterParameter ends with a plain
			// ArgumentException before the cast.
			if (parameter == null || (parameter is SortFilterParameter) == false) {
				throw new System.ArgumentException();
			}
			SortFilterParameter p = (SortFilterParameter)parameter;
			JaldanixFilterSort(pSrc, pDest, pRect, ref p.parameter, parallelProc);
		}
	}
}
