/*
 * Computes density statistics (pixel count plus a statistics block) for a region of an image by
 * calling VSImaging.dll, and keeps the latest result in fields that the read-only properties
 * return. The two full overloads differ only in their input. One takes a JaldanixImageData, and
 * the other takes a raw image pointer whose header is read with ImageDataUtil.PtrToStruct. Both
 * build a full-image ROI when none is given, take its outer rectangle and mask, and optionally
 * build a calibration table sized by the image depth. They then call the native function and copy
 * the count and statistics out. A ROI created internally is disposed in a finally block.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging
{

    /// <summary>
    /// 濃度測定クラス
    /// </summary>
    public class JaldanixDensityFeatures
    {
        #region DLL関数定義

        /// <summary>
        /// The ROI rectangle is passed by address, which is why the declaration is unsafe. gclb may
        /// be null when no calibration table is built.
        /// </summary>
        [DllImport("VSImaging.dll")]
        private static unsafe extern bool JaldanixGetDensityFeatures(IntPtr pImageData, VsRect* pRoi, IntPtr pRoiImage, JaldanixChannel channel, double[] gclb, ref JaldanixDensityFeaturesResult pResult);

        [DllImport("VSImaging.dll")]
        private static unsafe extern bool JaldanixGetDensityFeaturesOnMask(IntPtr pImageData, VsRect* pRoi, IntPtr pRoiImage, IntPtr pMaskImage, JaldanixChannel channel, double[] gclb, ref JaldanixDensityFeaturesResult pResult);

        [DllImport("VSImaging.dll")]
        private static unsafe extern bool JaldanixGetDensityFeaturesHLS(IntPtr pImageData, VsRect* pRoi, IntPtr pRoiImage, int nb, double[] gclb, ref VsmStatisticsS pResultH, ref VsmStatisticsS pResultL, ref VsmStatisticsS pResultS, bool parallelProc);

        #endregion

        /// <summary>
        /// Byte-packed, sequential mirror of the native result: the pixel count followed
        /// immediately by the statistics block. Field order and types must match what the native
        /// function writes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct JaldanixDensityFeaturesResult
        {
            public int NumberOfPixels;

            public VsmStatisticsS._VsmStatistics Statistics;
        }

        #region フィールド・プロパティ・イベント

        /// <summary>
        /// numberOfPixels and stat are overwritten on each successful GetDensityFeatures call.
        /// Before the first call they are 0 and null.
        /// </summary>
        private int numberOfPixels;

        private VsmStatisticsS stat;

        private VsmStatisticsS statHue;

        private VsmStatisticsS statLightness;

        private VsmStatisticsS statSatulation;

        /// <summary>
        /// 合計画素数を取得する
        /// </summary>
        public int NumberOfPixels
        {
            get { return numberOfPixels; }
        }

        /// <summary>
        /// 濃度統計結果を取得する
        /// </summary>
        public VsmStatisticsS Statistics
        {
            get { return stat; }
        }

        /// <summary>
        /// HSL空間の色相の濃度特徴結果を取得する
        /// </summary>
        public VsmStatisticsS StatisticsHue
        {
            get { return statHue; }
        }

        /// <summary>
        /// HSL空間の輝度の濃度特徴結果を取得する
        /// </summary>
        public VsmStatisticsS StatisticsLightness
        {
            get { return statLightness; }
        }

        /// <summary>
        /// HSL空間の彩度の濃度特徴結果を取得する
        /// </summary>
        public VsmStatisticsS StatisticsSatulation
        {
            get { return statSatulation; }
        }

        #endregion

        #region メソッド

        # region 画像濃度特徴情報取得
        /// <summary>
        /// 画像濃度特徴情報を取得する
        /// </summary>
        /// <param name="image">入力画像</param>
		/// <param name="pRoi">処理範囲を指定するROI</param>
        /// <param name="channel">特徴量を求めるチャンネル</param>
		/// <param name="pGClb">濃度校正テーブル(Nullの場合には、グレイレベル値で記述)</param>
        public unsafe void GetDensityFeatures(IJaldanixImage image, IRoi pRoi, JaldanixChannel channel, Calibration pGClb)
        {
            // Only JaldanixImageData supplies the raw pointer and depth needed below, so any other
            // IJaldanixImage is rejected.
            if (!(image is JaldanixImageData))
            {
                throw new NotSupportedException();
            }
            // From here on the raw pointer, width, height and depth all come from this cast
            // object.
            JaldanixImageData data = (JaldanixImageData)image;

            IRoi roi = pRoi;
            RectangleRoi defaultRoi = null;

            try
            {
                // With no ROI, the whole image is used: a rectangle from (0,0) to (Width-1,
                // Height-1). For example, a 640x480 image gives (0,0)-(639,479).
                if (roi == null)
                {
                    defaultRoi = new RectangleRoi();
                    defaultRoi.Rectangle.SetPosition(0, 0, data.Width - 1, data.Height - 1);
                    roi = defaultRoi;
                }
                // &rect is taken below. rect is a local value on the stack, so its address can be
                // passed without pinning.
                VsRect rect = roi.GetOuterRectangle(data.Width, data.Height).VsRect;

                double[] gclb = null;
                if (pGClb != null)
                {
                    // The table gets one entry per value of data.Depth and is filled starting at
                    // index 0. For example, a Depth of 256 gives 256 entries.
                    int bitCount = data.Depth;
                    gclb = new double[bitCount];
                    pGClb.CreateCalibrationTable(gclb, 0, bitCount);
                }

                // The mask is built for the same image size as the rectangle. Both are handed to
                // the native call, so the measured area is the masked pixels inside the rectangle.
                MaskImage mask = roi.GetMask(data.Width, data.Height);
                JaldanixDensityFeaturesResult nativeResult = new JaldanixDensityFeaturesResult();
                JaldanixGetDensityFeatures(data.ImageDataPointer, &rect, mask.ImageDataPointer, channel, gclb, ref nativeResult);

                numberOfPixels = nativeResult.NumberOfPixels;
                // A new VsmStatisticsS is created on each call, so an object obtained earlier from
                // Statistics keeps its old values.
                stat = new VsmStatisticsS();
                stat.Statistics = nativeResult.Statistics;
            }
            finally
            {
                // Only the ROI this method created is disposed. A ROI supplied by the caller is
                // left alone.
                if (defaultRoi != null)
                {
                    defaultRoi.Dispose();
                }
            }
        }

        /// <summary>
        /// 画像濃度特徴情報を取得する
        /// </summary>
        /// <param name="image">入力画像</param>
		/// <param name="pRoi">処理範囲を指定するROI</param>
        /// <param name="channel">特徴量を求めるチャンネル</param>
		/// <param name="pGClb">濃度校正テーブル(Nullの場合には、グレイレベル値で記述)</param>
        public void GetDensityFeatures(IntPtr image)
        {
            // Measures the whole image, with channel Unknown and no calibration table.
            GetDensityFeatures(image, null, JaldanixChannel.Unknown, null);
        }

        public unsafe void GetDensityFeatures(IntPtr image, IRoi pRoi, JaldanixChannel channel, Calibration pGClb)
        {
            // Only the header (width, height, pixel format) is read from the pointer. The same
            // pointer is then passed unchanged to the native function as the image.
            ImageData data = ImageDataUtil.PtrToStruct(image);

            IRoi roi = pRoi;
            RectangleRoi defaultRoi = null;

            try
            {
                if (roi == null)
                {
                    defaultRoi = new RectangleRoi();
                    defaultRoi.Rectangle.SetPosition(0, 0, data.Width - 1, data.Height - 1);
                    roi = defaultRoi;
                }
                VsRect rect = roi.GetOuterRectangle(data.Width, data.Height).VsRect;

                double[] gclb = null;
                if (pGClb != null)
                {
                    // Depth here comes from the pixel format through JaldanixGetDepth, since a raw
                    // pointer has no Depth property.
                    int bitCount = (int)VSImaginDLL.JaldanixGetDepth(data.PixelFormat);
                    gclb = new double[bitCount];
                    pGClb.CreateCalibrationTable(gclb, 0, bitCount);
                }

                MaskImage mask = roi.GetMask(data.Width, data.Height);
                JaldanixDensityFeaturesResult nativeResult = new JaldanixDensityFeaturesResult();
                // The caller's pointer is passed directly, not a pointer taken from the copied
                // header.
                JaldanixGetDensityFeatures(image, &rect, mask.ImageDataPointer, channel, gclb, ref nativeResult);

                // The results are copied out in the same way as in the JaldanixImageData overload,
                // so both overloads fill the same fields.
                numberOfPixels = nativeResult.NumberOfPixels;
                stat = new VsmStatisticsS();
                stat.Statistics = nativeResult.Statistics;
            }
            finally
            {
                // As above, only the internally created full-image ROI is disposed.
                if (defaultRoi != null)
                {
                    defaultRoi.Dispose();
                }
            }
        }

        
        #endregion



        #endregion
    }
}
