/*
 * Applies a native binary-operation routine to a source image, writing into a destination image
 * within a region. DoFilter overrides the base-class hook. It copies the managed parameter struct
 * into a fresh unmanaged block and passes a pointer to that block to the native call. The mask and
 * parallel flags go through unchanged.
 */
using System;
using System.Runtime.InteropServices;

using MiraTo.Imaging;


namespace MiraTo.Imaging.Filter
{
	public class BinaryOperationMaxFilter : BinaryOperationFilterBase
	{
		[DllImport("VSImaging.dll",EntryPoint="JaldanixFilterBinaryOperationMax")]
		private static extern unsafe void JaldanixFilterBinaryOperationMax(IntPtr pSrcImage, IntPtr pDstImage, VsRect* pRoi, FilterBinaryOperationParameter.JaldanixFilterBinaryOperationParameter* pParameter, bool bMaskImage, bool parallelProc);

		public BinaryOperationMaxFilter() {
		}

		internal override unsafe void DoFilter(IntPtr pSrc, IntPtr pDest, VsRect* pRect, FilterBinaryOperationParameter parameter, bool bMaskImage, bool parallelProc)
		{
			// The block is sized to the packed struct. fDeleteOld is false because the block is
			// new and holds nothing to release.
			FilterBinaryOperationParameter.JaldanixFilterBinaryOperationParameter* p = (FilterBinaryOperationParameter.JaldanixFilterBinaryOperationParameter*)Marshal.AllocHGlobal(sizeof(FilterBinaryOperationParameter.JaldanixFilterBinaryOperationParameter));
			Marshal.StructureToPtr(parameter.parameter, (IntPtr)p, false);
			JaldanixFilterBinaryOperationMax(pSrc, pDest, pRect, p, bMaskImage, parallelProc);
			// The unmanaged copy is only needed for the duration of the native call.
			Marshal.FreeHGlobal((IntPtr)p);
		}
	}
}
