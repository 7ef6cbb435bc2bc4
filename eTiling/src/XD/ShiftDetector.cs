/*
 * Finds how far a live image has moved against a base image by template matching through the
 * PatternMatching native calls. The static constructor reads the template ratio, match threshold
 * and pyramid level from ProfileXd.ini once per process. The constructor copies the base bitmap
 * into unmanaged memory and registers a centred template cut from it. Each Detect copies the live
 * bitmap the same way and searches only the area the previous shift allows. It then records the
 * new shift for the next call. Dispose frees the base copy.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Logging;
using MiraTo.Imaging;
using MiraTo.Profile;
using Win32API;
using Environment = System.Environment;

namespace eTiling.XD
{
    /// <summary>
    /// シフト量の検出
    /// </summary>
    public class ShiftDetector:IDisposable
    {
        /// <summary>
        /// Fraction of each dimension used for the template, 0.2 by default.
        /// </summary>
        private static double templateSizeRatio;
        private static double matchThreshold;
        static ShiftDetector()
        {
            Ini ini = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileXd.ini"));
            templateSizeRatio = ini.GetValue("Detect", "TemplateSizeRatio", 0.2);
            matchThreshold = ini.GetValue("Detect", "MatchThreshold", 0.85);

            // The pyramid level is set once for the whole process, not for each detector.
            int pyramid = ini.GetValue("Detect", "Pyramid", 4);
            PatternMatching.PMSetPyramid(pyramid);
        }

        private readonly System.IntPtr hBase = System.IntPtr.Zero;
        private readonly int templateX;
        private readonly int templateY;
        private readonly int width;
        private readonly int height;
        private readonly int stride;
        /// <summary>
        /// Last detected shift, which narrows the next search. It starts at zero, so the first
        /// search covers the whole image.
        /// </summary>
        private Size oldShift = new Size(0, 0);
        
        public ShiftDetector(IntPtr _baseDibBitsInfo, IntPtr _baseDibBits)
        {
            DibProperty baseDibProperty = new DibProperty(_baseDibBitsInfo);
            width = baseDibProperty.Width;
            height = baseDibProperty.Height;
            stride = baseDibProperty.Stride;

            TraceLog.WriteLine("ShiftDetector width={0}, height={1}", width, height);

            int dataSize = stride * height;
            // One block holds the 40-byte header (the size of a BITMAPINFOHEADER) followed
            // directly by the pixel rows, and is passed to the native side as a single pointer.
            hBase = Marshal.AllocHGlobal(dataSize + 40);
            Kernel32.CopyMemory(hBase, _baseDibBitsInfo, 40);
            Kernel32.CopyMemory(hBase + 40, _baseDibBits, dataSize);

            // For a 1000x800 image at ratio 0.2, the template is 200x160, placed at (400, 320).
            int templateWidth = (int) (width*templateSizeRatio);
            int templateHeight = (int) (height*templateSizeRatio);
            templateX = (width - templateWidth)/2;
            templateY = (height - templateHeight)/2;
            PatternMatching.PMSetTemplate(
              hBase,
              templateY, templateY + templateHeight,
              templateX, templateX + templateWidth);

            TraceLog.WriteLine("\tテンプレート検索 位置 : {0}, {1} サイズ : {2}, {3}",
                               templateX, templateY, templateWidth, templateHeight);
        }

      #region  IDisposable メンバ

        public void Dispose()
        {
            if (hBase != IntPtr.Zero)
                Marshal.FreeHGlobal(hBase);
        }

        #endregion

        /// <summary>
        /// 前回算出したシフト量に対して変位を加味した検出範囲を返す
        /// </summary>
        public Rectangle SearchBounds
        {
            get
            {
                // The area shrinks by the previous shift and moves away from the side it points
                // to. For example, oldShift (-30, 20) on 1000x800 gives X 30, Y 0, width 970 and
                // height 780.
                Rectangle bounds = new Rectangle(
                  0, 0,
                  width - Math.Abs(oldShift.Width),
                  height - Math.Abs(oldShift.Height));
                if(oldShift.Width < 0)
                    bounds.X = -oldShift.Width;
                if(oldShift.Height < 0)
                    bounds.Y = -oldShift.Height;

                return bounds;
            }
        }

        /// <summary>
        /// シフト量の検出
        /// </summary>
        /// <returns></returns>
        public ShiftResult Detect(IntPtr _liveBitsInfo, IntPtr _liveBits)
        {
            // The live image is copied with the base image's stride and height, so it must match
            // the base dimensions.
            int dataSize = stride * height;
            IntPtr liveImageData = Marshal.AllocHGlobal(dataSize + 40);
            Kernel32.CopyMemory(liveImageData, _liveBitsInfo, 40);
            Kernel32.CopyMemory(liveImageData + 40, _liveBits, dataSize);

            try
            {
                Rectangle searchBounds = SearchBounds;

                // Bottom and Right are exclusive, so subtracting 1 passes the last row and column
                // included in the search.
                PatternMatching.PMSetSrcImg(
                  liveImageData,
                  searchBounds.Top, searchBounds.Bottom - 1,
                  searchBounds.Left, searchBounds.Right - 1);

                double match;
                int matchX;
                int matchY;

                // On failure the result has zero shift and match 0, so IsMatch is false, and
                // oldShift keeps its last value.
                if (!PatternMatching.PMMatchingExecute(out match, out matchX, out matchY))
                    return new ShiftResult(new Size(0, 0), 0.0, matchThreshold);

                // Shift is the template position minus the found position. A template at x 400
                // found at 430 gives a width of -30.
                oldShift = new Size(templateX - matchX, templateY - matchY);

                return new ShiftResult(oldShift, match, matchThreshold);
            }
            catch (Exception _e)
            {
                Console.WriteLine(_e);
                throw;
            }
            finally
            {
                // The live copy is freed on success, on the early return and on an exception.
                Marshal.FreeHGlobal(liveImageData);
            }
        }
    }
}
