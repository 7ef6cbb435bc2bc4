/*
 * Helpers shared by the filters. They fetch native image pointers, throwing NotSupportedException
 * when an image has none, and check that two images have the same size. They also put source
 * pixels back into the destination outside an ROI mask. ReflectInRoi works in place on dest row by
 * row. Its caller must give it images of the same format and size, because every row of src, dest
 * and the mask is read at the same offsets.
 */
using System;
using System.Linq;
using MiraTo.Win32;

namespace MiraTo.Imaging.Filter {
   internal static class FilterUtil {
      #region Methods
      /// <summary>
      /// Both pointers are assigned before the check, so on an exception the ref arguments may
      /// still hold one valid pointer.
      /// </summary>
      public static void GetImageDatas(IJaldanixImage src, IJaldanixImage dest, ref IntPtr pSrc,ref IntPtr pDest){
         pSrc = ImageDataUtil.GetJaldanixImageData(src);
         pDest = ImageDataUtil.GetJaldanixImageData(dest);
         if((pSrc == IntPtr.Zero) || (pDest == IntPtr.Zero))throw new NotSupportedException();

      }
      public static void GetImageData(IJaldanixImage src, ref IntPtr pSrc) {
         pSrc = ImageDataUtil.GetJaldanixImageData(src);
         if (pSrc == IntPtr.Zero) throw new NotSupportedException();

      }
      public static void CheckSameSizeImage(IntPtr pSrc, IntPtr pDest) {

         if (!VSImaginDLL.JaldanixIsSameSize(pSrc, pDest))
            throw new ArgumentException();
      }
      #region Methods
      /// <summary>
      /// Copies source pixels into dest wherever the ROI mask is zero. Only pixels with a nonzero
      /// mask keep the value the filter wrote.
      /// </summary>
      public static void ReflectInRoi(IntPtr src, IntPtr dest, IRoi roi) {
         if (roi == null)
            return;

         // A null ROI or a non-reversed RectangleRoi returns without touching dest. Every other
         // ROI, including a reversed rectangle, goes through the mask pass.
         if ((roi is RectangleRoi) && !roi.IsReverse)
            return;

         ImageData srcData = ImageDataUtil.PtrToStruct(src);
         ImageData destData = ImageDataUtil.PtrToStruct(dest);
         MaskImage mask = roi.GetMask(srcData.Width, srcData.Height);
         D2Figure.D2Rectangle r = roi.GetOuterRectangle(srcData.Width, srcData.Height);
         int top = r.Top;
         int bottom = r.Bottom;
         int left = r.Left;
         int right = r.Right;
         // The bounds are inclusive, so left 10 and right 19 give a row length of 10.
         uint length = (uint)(right - left + 1);
         int[] maskData = new int[length];
         // Non-BGR images are handled as one Index channel per pixel. BGR images are read and
         // written as three separate channels.
         if (!VSImaginDLL.JaldanixIsFormatBgr(srcData.PixelFormat)) {
            int[] sorceData = new int[length];
            int[] destData1c = new int[length];
            for (int y = top; y <= bottom; y++) {
               VSImaginDLL.JaldanixGetLinePixel(mask.ImageDataPointer, left, y, JaldanixChannel.Index, maskData, length);
               VSImaginDLL.JaldanixGetLinePixel(src, left, y, JaldanixChannel.Index, sorceData, length);
               VSImaginDLL.JaldanixGetLinePixel(dest, left, y, JaldanixChannel.Index, destData1c, length);
               for (int x = 0; x < length; x++) {
                  // Mask value 0 marks a pixel outside the ROI, so the unfiltered source value is
                  // restored there.
                  if (maskData[x] == 0) destData1c[x] = sorceData[x];
               }
               VSImaginDLL.JaldanixSetLinePixel(dest, left, y, JaldanixChannel.Index, destData1c, length);
            }
         } else {
            int[] sorceData1c = new int[length];
            int[] sorceData2c = new int[length];
            int[] sorceData3c = new int[length];
            int[] destData1c = new int[length];
            int[] destData2c = new int[length];
            int[] destData3c = new int[length];
            for (int y = top; y <= bottom; y++) {
               // The mask is always read through the Index channel, even when the images are BGR.
               VSImaginDLL.JaldanixGetLinePixel(mask.ImageDataPointer, left, y, JaldanixChannel.Index, maskData, length);
               VSImaginDLL.JaldanixGetLinePixel(src, left, y, JaldanixChannel.Blue, sorceData1c, length);
               VSImaginDLL.JaldanixGetLinePixel(src, left, y, JaldanixChannel.Green, sorceData2c, length);
               VSImaginDLL.JaldanixGetLinePixel(src, left, y, JaldanixChannel.Red, sorceData3c, length);
               VSImaginDLL.JaldanixGetLinePixel(dest, left, y, JaldanixChannel.Blue, destData1c, length);
               VSImaginDLL.JaldanixGetLinePixel(dest, left, y, JaldanixChannel.Green, destData2c, length);
               VSImaginDLL.JaldanixGetLinePixel(dest, left, y, JaldanixChannel.Red, destData3c, length);
               for (int x = 0; x < length; x++) {
                  if (maskData[x] == 0) {
                     destData1c[x] = sorceData1c[x];
                     destData2c[x] = sorceData2c[x];
                     destData3c[x] = sorceData3c[x];
                  }
               }
               // All three channels are written back after the row loop, so a row is updated only
               // once it has been fully merged.
               VSImaginDLL.JaldanixSetLinePixel(dest, left, y, JaldanixChannel.Blue, destData1c, length);
               VSImaginDLL.JaldanixSetLinePixel(dest, left, y, JaldanixChannel.Green, destData2c, length);
               VSImaginDLL.JaldanixSetLinePixel(dest, left, y, JaldanixChannel.Red, destData3c, length);
            }
         }

      }
      #endregion
      #endregion




   }
}
