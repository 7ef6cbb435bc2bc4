/*
 * Copies unmanaged ImageData, BlockImageData and palette structures into managed values with
 * Marshal.PtrToStructure; the ImageData variant is an IntPtr extension method.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging
{
	public static class Utility
	{
		public static ImageData MarshalPtrToImageData(this IntPtr pImageData)
		{
			return (ImageData)Marshal.PtrToStructure(pImageData, typeof(ImageData));
		}
		public static BlockImageData MarshalPtrToBlockImageData(IntPtr pBlockImageData)
		{
			return (BlockImageData)Marshal.PtrToStructure(pBlockImageData, typeof(BlockImageData));
		}
		public static JaldanixColorPalette MarshalPtrToJaldanixColorPalette(IntPtr pPalette)
		{
			return (JaldanixColorPalette)Marshal.PtrToStructure(pPalette, typeof(JaldanixColorPalette));
		}
	}
}
