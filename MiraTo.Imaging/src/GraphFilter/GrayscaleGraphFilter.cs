/*
 * Runs a grayscale conversion as a graph filter. The base holds a FilterGrayscale, and Do asks
 * that filter for a gray destination image matching the source, then filters the source into it
 * within the ROI.
 */
using MiraTo.Imaging.Filter;

namespace MiraTo.Imaging.GraphFilter
{
    /// <summary>
    /// グレースケールフィルタを定義します
    /// </summary>
    public class GrayscaleGraphFilter : VsGraphFilterBase
    {
        /// <summary>
        /// GrayscaleGraphFilterクラスの新しいインスタンスを初期化します
        /// </summary>
        public GrayscaleGraphFilter()
            : base(new FilterGrayscale())
        {
        }

        /// <summary>
        /// 現在のフィルタ処理を行います。
        /// </summary>
        /// <param name="image">原画像</param>
        /// <param name="roi">検査範囲</param>
        /// <returns>フィルタ処理された画像</returns>
        public override IJaldanixImage Do(IJaldanixImage image, IRoi roi)
        {
            // The cast holds because the constructor always hands the base a FilterGrayscale. The
            // filter then runs from image into dstImage with null parameters, and dstImage is what
            // the caller gets back.
            IJaldanixImage dstImage = ((FilterGrayscale)this.Filter).GetGrayImage(image);
            this.Filter.Do(image, dstImage, roi, null);
            return dstImage;
        }


    }
}
