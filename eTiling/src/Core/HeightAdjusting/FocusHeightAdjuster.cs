/*
 * Adjusts heights for one group of overlapping thumbnail images by passing the base class fixed
 * sorting-progress, sorting and rounding thresholds and an image-count limit. It supplies the
 * per-image checker as a SimpleFocusImageChecker. The focus range and focus threshold that checker
 * uses are read once per process from ProfileExport.ini in the application data folder. They fall
 * back to 100 and 30 when the Export section does not give them.
 */
using MiraTo.Imaging;
using MiraTo.Profile;

namespace eTiling.Core.HeightAdjusting
{
    class FocusHeightAdjuster:HeightAdjustingCore
    {
        /// <summary>
        /// ソート処理のプログレスバー上での重み
        /// </summary>
        const int SortingProgressWeight = 70;

        /// <summary>
        /// ビットマップ画像をフォーカスありと判定するためのフォーカス値の範囲
        /// </summary>
        private static readonly int FocusRange;

        /// <summary>
        /// ビットマップ画像をフォーカスありと判定するためのフォーカス値の閾値
        /// </summary>
        private static readonly int FocusThreshold;

        /// <summary>
        /// ソートに進むかを判定する閾値
        /// 0.5 で半分をフォーカスありを判定出来れば最終処理へ進む
        /// </summary>
        const double SortingThreshold = 0.5;

        /// <summary>
        /// 丸める処理を行うかを判定する閾値
        /// </summary>
        const double RoundThreshold = 0.9;

        /// <summary>
        /// III画像と判定する画像枚数の閾値。LargeObjectHeap の容量に影響を受ける
        /// </summary>
        private const int DefaultCountThreshold = 2001;

        /// <summary>
        /// A static constructor runs once, before the first use of the type, so every instance and
        /// every checker shares the same two values read from the ini file.
        /// </summary>
        static FocusHeightAdjuster()
        {
            Ini ini = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileExport.ini"));
            FocusRange = ini.GetValue<int>("Export", "FocusRange", 100);
            FocusThreshold = ini.GetValue<int>("Export", "FocusThreshold", 30);
        }

        /// <summary>
        /// Only the image group and the table are caller-supplied; the weight and thresholds are
        /// always this class's constants.
        /// </summary>
        public FocusHeightAdjuster(HeightMapImageInfoTable _hmii, ThumbDibImage[] _images)
            : base(_hmii, _images, SortingProgressWeight, SortingThreshold, RoundThreshold, FocusHeightAdjuster.DefaultCountThreshold)
        {

        }

        /// <summary>
        /// Called by the base class for each image and region it wants judged; the checker gets the
        /// ini-derived range and threshold read in the static constructor.
        /// </summary>
        protected override IImageChecker CreateImageChecker(ThumbDibImage image, System.Drawing.Rectangle bounds)
        {
            return new SimpleFocusImageChecker(image, bounds, FocusRange, FocusThreshold);
        }
    }
}
