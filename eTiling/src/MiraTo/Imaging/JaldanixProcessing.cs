/*
 * Declares static P/Invoke entry points into the native VSImagingET.dll for edge search, colour
 * filling, blending of overlapping images, float-to-integer image conversion, filtering, pattern
 * matching and overlap detection. Images cross the boundary only as IntPtr values, which the
 * garbage collector does not track, so the caller must keep the memory they point to alive and
 * fixed for each call. Many blend calls come in pairs: one takes an int distanceMapDirection, and
 * its S twin takes an IntPtr distance image in its place. Every entry point uses StdCall except
 * JaldanixGetOverlapRect, which is Cdecl.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging
{
    /// <summary>
    /// Holds no state, since every member is a static extern. A missing DLL or entry point
    /// therefore surfaces as DllNotFoundException or EntryPointNotFoundException on the first call
    /// to that member.
    /// </summary>
    public class JaldanixProcessing
    {
        /// <summary>
        /// The ref JaldanixPoint is passed as a pointer, so the native side may write back to ptSearch.
        /// bUseSubPixel is an int flag, not a bool, so it goes across as a plain 4-byte value.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixSearchEdgePointInclination(IntPtr pSrcImage, ref JaldanixPoint ptSearch, int radius, int sobel, out JaldanixPointF ptfFind, out double dInclination, int bUseSubPixel);
        /// <summary>
        /// The colour goes across as three separate ints rather than a Color. The roi is a
        /// System.Drawing.Rectangle copied by value as four ints, X, Y, Width and Height, so the
        /// region arrives as an origin plus a size.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixFillColor(IntPtr pSrcImage, int r, int g, int b, Rectangle roi);
        /// <summary>
        /// Takes the same colour and roi parameters as JaldanixFillColor, but targets a block image
        /// pointer. JaldanixFillColorAllBlockImage below drops the roi.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixFillColorBlockImage(IntPtr pBlockImage, int r, int g, int b, Rectangle roi);
        /// <summary>
        /// pOverlapBounds is a raw pointer paired with overlapBoundsCount. The caller must
        /// therefore copy the bounds into unmanaged memory first, and the count must not exceed the
        /// elements written there. It returns an IntPtr, the same type the S blend variants accept
        /// as pDistanceImage.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr JaldanixCreateBlendDistanceImage(int overlapImageWidth, int overlapImageHeight, IntPtr pOverlapBounds, int overlapBoundsCount, int distanceMapDirection);
        /// <summary>
        /// With no MarshalAs attribute, doBlending crosses as a 4-byte Win32 BOOL, while
        /// bCorrectIntensity is already an int. The offset is a Point copied by value as two ints.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixBlendDistanceImage(IntPtr pBackGroundImage, IntPtr pMaskImage, IntPtr pOverlapImage, Point offset, int distanceMapDirection, int bCorrectIntensity, int tableHi, bool doBlending);
        /// <summary>
        /// Same parameters as JaldanixBlendDistanceImage, except that a prepared distance image replaces
        /// distanceMapDirection.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixBlendDistanceImageS(IntPtr pBackGroundImage, IntPtr pMaskImage, IntPtr pOverlapImage, Point offset, IntPtr pDistanceImage, int bCorrectIntensity, int tableHi, bool doBlending);
        /// <summary>
        /// Adds four doubles before doBlending. dCalib and dMin share their names with outputs of
        /// JaldanixConvertImageDataFloatTo16bit, and dTotalCalib and dTotalMin form a second pair
        /// of the same kind.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixBlendDistanceImage16bit(IntPtr pBackGroundImage, IntPtr pMaskImage, IntPtr pOverlapImage, Point offset, int distanceMapDirection, int bCorrectIntensity, int tableHi, double dCalib, double dMin, double dTotalCalib, double dTotalMin, bool doBlending);
        /// <summary>
        /// Takes the same parameters, in the same order, as JaldanixBlendDistanceImage16bit, with a
        /// prepared distance image in place of distanceMapDirection.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixBlendDistanceImage16bitS(IntPtr pBackGroundImage, IntPtr pMaskImage, IntPtr pOverlapImage, Point offset, IntPtr pDistanceImage, int bCorrectIntensity, int tableHi, double dCalib, double dMin, double dTotalCalib, double dTotalMin, bool doBlending);
        /// <summary>
        /// Its signature is identical to JaldanixBlendDistanceImage and only the entry point name
        /// differs. Swapping one call for the other compiles unchanged, and any difference lies in
        /// the native code.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixBlendDistanceImageEx(IntPtr pBackGroundImage, IntPtr pMaskImage, IntPtr pOverlapImage, Point offset, int distanceMapDirection, int bCorrectIntensity, int tableHi, bool doBlending);
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixBlendDistanceImageExS(IntPtr pBackGroundImage, IntPtr pMaskImage, IntPtr pOverlapImage, Point offset, IntPtr pDistanceImage, int bCorrectIntensity, int tableHi, bool doBlending);
        /// <summary>
        /// Takes one dCalib and dMin pair ahead of doBlending, where the 16-bit form takes two
        /// pairs.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixBlendDistanceImageFloat(IntPtr pBackGroundImage, IntPtr pMaskImage, IntPtr pOverlapImage, Point offset, int distanceMapDirection, int bCorrectIntensity, int tableHi, double dCalib, double dMin, bool doBlending);
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixBlendDistanceImageFloatS(IntPtr pBackGroundImage, IntPtr pMaskImage, IntPtr pOverlapImage, Point offset, IntPtr pDistanceImage, int bCorrectIntensity, int tableHi, double dCalib, double dMin, bool doBlending);
        /// <summary>
        /// Its parameter list matches JaldanixBlendDistanceImageFloat, and only the entry point
        /// differs.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixBlendDistanceImage32bitFloat(IntPtr pBackGroundImage, IntPtr pMaskImage, IntPtr pOverlapImage, Point offset, int distanceMapDirection, int bCorrectIntensity, int tableHi, double dCalib, double dMin, bool doBlending);
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixBlendDistanceImage32bitFloatS(IntPtr pBackGroundImage, IntPtr pMaskImage, IntPtr pOverlapImage, Point offset, IntPtr pDistanceImage, int bCorrectIntensity, int tableHi, double dCalib, double dMin, bool doBlending);
        /// <summary>
        /// Adds a light image and an int threshold ahead of offset. Otherwise this matches
        /// JaldanixBlendDistanceImage32bitFloat.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixBlendDistanceImage32bitFloatWithMask(IntPtr pBackGroundImage, IntPtr pMaskImage, IntPtr pOverlapImage, IntPtr pLightImage, int lightThreshold, Point offset, int distanceMapDirection, int bCorrectIntensity, int tableHi, double dCalib, double dMin, bool doBlending);
        /// <summary>
        /// Combines the light image and lightThreshold of the WithMask form with a prepared
        /// distance image in place of distanceMapDirection.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixBlendDistanceImage32bitFloatWithMaskS(IntPtr pBackGroundImage, IntPtr pMaskImage, IntPtr pOverlapImage, IntPtr pLightImage, int lightThreshold, Point offset, IntPtr pDistanceImage, int bCorrectIntensity, int tableHi, double dCalib, double dMin, bool doBlending);
        /// <summary>
        /// dMin, dMax and dCalib are written through out parameters and are valid only after the
        /// call returns. Both image arguments are caller-supplied pointers, so the 16bpp buffer
        /// must exist before the call.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixConvertImageDataFloatTo16bit(IntPtr pImageFloat, IntPtr pImage16bpp, int iRangeMode, out double dMin, out double dMax, out double dCalib);
        /// <summary>
        /// Its signature is identical to JaldanixConvertImageDataFloatTo16bit.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixConvertImageDataFloatTo16bit2(IntPtr pImageFloat, IntPtr pImage16bpp, int iRangeMode, out double dMin, out double dMax, out double dCalib);
        /// <summary>
        /// Here dCalib is an input rather than an output, and no minimum or maximum comes back.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixConvertImageDataFloatTo32bit(IntPtr pImageFloat, IntPtr pImage32bpp, double dCalib);
        /// <summary>
        /// fInitialValue crosses as a 4-byte single, not the double used for calibration values
        /// elsewhere in this class.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixInitFloatImage(IntPtr pImageFloat, float fInitialValue);
        /// <summary>
        /// The bool return has no MarshalAs, so it is read as a 4-byte Win32 BOOL and any nonzero
        /// native result becomes true. Each image comes as a separate bits pointer and info
        /// pointer, and the placement is given as two ints rather than a Point.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool JaldanixSimpleBlendDistanceImage(IntPtr pTiledDibBits, IntPtr pTiledDibBitsInfo, IntPtr pImageDibBits, IntPtr pImageDibBitsInfo, IntPtr pMask, int x, int y);
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixBackRemove(IntPtr pSrcImage, IntPtr pDstImage, int objectSize, int Type, Rectangle roi);
        /// <summary>
        /// Takes three image pointers, for source, background and destination, with a single roi
        /// argument.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixBackGroundSubtraction(IntPtr pSrcImage, IntPtr pBackGroundImage, IntPtr pDstImage, Rectangle roi);
        /// <summary>
        /// The cutoffs are separate ints for X and Y, and nBandType is a plain int code.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixSpline(IntPtr pSrcImage, IntPtr pDstImage, int nBandType, int nCutoffX, int nCutoffY, Rectangle roi);
        /// <summary>
        /// interOffset comes back as a Point. correlationMap is an out IntPtr, so the managed side
        /// receives only an address, whose extent and lifetime are set by the native library.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixPatternMatching(IntPtr pSrcImageData1, IntPtr pSrcImageData2, Rectangle srcRect1, Rectangle srcRect2, int searchWidth, int skip, out Point interOffset, out IntPtr correlationMap);
        /// <summary>
        /// Matches JaldanixPatternMatching, plus an out double correlation after correlationMap.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixPatternMatchingNCM(IntPtr pSrcImageData1, IntPtr pSrcImageData2, Rectangle srcRect1, Rectangle srcRect2, int searchWidth, int skip, out Point interOffset, out IntPtr correlationMap, out double correlation);
        /// <summary>
        /// Adds to the NCM form the same trailing JaldanixGrayScaleComponent argument that
        /// JaldanixTransformRGBtoGrayEx and JaldanixFilteringSobelEx append.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixPatternMatchingNCMEx(IntPtr pSrcImageData1, IntPtr pSrcImageData2, Rectangle srcRect1, Rectangle srcRect2, int searchWidth, int skip, out Point interOffset, out IntPtr correlationMap, out double correlation, JaldanixGrayScaleComponent grayScaleComponent);
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixTransformRGBtoGray(IntPtr pSrcImage, IntPtr pDstImage);
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixTransformRGBtoGrayEx(IntPtr pSrcImage, IntPtr pDstImage, JaldanixGrayScaleComponent grayScaleComponent);
        /// <summary>
        /// The focus value comes back through an out double, separate from the int return.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixGetFocusValue(IntPtr pSrcImage, Rectangle rect, out double focusValue);
        /// <summary>
        /// The three channel averages come back as out ints. The HLS variant below has the same
        /// shape.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixGetAverageValueRGB(IntPtr pSrcImage, Rectangle rect, out int r, out int g, out int b);
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixGetAverageValueHLS(IntPtr pSrcImage, Rectangle rect, out int h, out int l, out int s);
        /// <summary>
        /// Takes no arguments, so its int result depends only on the native library.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixGetFilteringSobleInvalidSize();
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixFilteringSobel(IntPtr pSrcImage, IntPtr pDstImage, Rectangle rect);
        /// <summary>
        /// Matches JaldanixFilteringSobel, plus a trailing JaldanixGrayScaleComponent.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixFilteringSobelEx(IntPtr pSrcImage, IntPtr pDstImage, Rectangle rect, JaldanixGrayScaleComponent grayScaleComponent);
        /// <summary>
        /// templateSize is given as a full size, whereas JaldanixSearchTemplateAreaAgenValue takes
        /// halfTemplateSize.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixSearchTemplateArea(IntPtr pSrcImage, Rectangle roi, int templateSize, out Point maxPoint);
        /// <summary>
        /// featureList comes back as an out IntPtr next to the featureNum input. Reading it
        /// requires knowing the element layout and count that the native side wrote.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixSearchTemplateAreaAgenValue(IntPtr pSrcImage, Rectangle roi, int halfTemplateSize, int featureNum, out IntPtr featureList);
        /// <summary>
        /// Declared Cdecl, unlike the rest of this class. On 32-bit x86 the caller then cleans the
        /// stack, and a mismatch with the native export corrupts it. On x64 there is one convention
        /// and the setting has no effect.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int JaldanixGetOverlapRect(Rectangle rect1, Rectangle rect2, out Rectangle overlapRect);
        /// <summary>
        /// topOnBottom is an input Point and topOffset the output Point. minimumOverlap is a double
        /// and sobelThreshold an int.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixAutoOverlapDetectNCM(IntPtr pBottomImageData, IntPtr pTopImageData, Point topOnBottom, int frameWidth, int frameHeight, double minimumOverlap, int sobelThreshold, out Point topOffset, out IntPtr correlationMap);
        /// <summary>
        /// Takes two DIB handles and an int direction, and returns only an offset.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixRealTimeDetectOverlap(IntPtr hPreviousDIB, IntPtr hLiveDIB, int direction, out Point offset);
        /// <summary>
        /// The image-data form adds a movePixel input before direction and an out double score
        /// after offset.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixRealTimeDetectOverlapImageData(IntPtr pPreviousImage, IntPtr pLiveImage, int movePixel, int direction, out Point offset, out double score);
        /// <summary>
        /// Uses JaldanixRect and JaldanixPoint rather than the Rectangle and Point used by
        /// JaldanixSearchTemplateArea. The two layouts are not interchangeable unless their fields line
        /// up exactly.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixRealTimeSearchTemplateArea(IntPtr pSrcImage, JaldanixRect roi, int templateSize, out JaldanixPoint maxPoint);
        /// <summary>
        /// Has no roi, unlike JaldanixFillColorBlockImage.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixFillColorAllBlockImage(IntPtr pBlockImage, int r, int g, int b);
        /// <summary>
        /// characteristics comes back as an unsigned 32-bit value, so a bit pattern with the top
        /// bit set stays positive on the managed side.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixGetCharacteristics(IntPtr pSrcImage, Rectangle roi, out uint characteristics);
        /// <summary>
        /// tl and th are two int arguments passed before rect.
        /// </summary>
        [DllImport("VSImagingET.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int JaldanixThresholding(IntPtr pSrcImage, IntPtr pDstImage, int tl, int th, Rectangle rect);
    }
}
