/*
 * Refines where one image sits relative to a base image by matching them over their overlap. It
 * intersects the two global bounds and converts the overlap into each image's local coordinates.
 * It then runs the template search followed by the detail match, and turns the match point into a
 * global position by adding the base image's origin.
 */
using System.Drawing;

namespace eTiling.XD
{
    /// <summary>
    /// ׍x  @ύXhCO
    /// </summary>
    static class DetailMatching
    {
        /// <summary>
        /// ׍
        /// </summary>
        /// <param name="_baseImageData">i }XNj</param>
        /// <param name="_baseBounds">i }XNj̔̈</param>
        /// <param name="_imageData">i}Xkćj_C[OI</param>
        /// <param name="_imageBounds">i}Xkćj̔̈</param>
        /// <param name="_tilingProps">TilingProperty</param>
        /// <returns>ׂ̓_jq l</returns>
        public static System.Drawing.Point DoMatch(
             FlexibleResizeImageData _baseImageData,
            System.Drawing.Rectangle _baseBounds,
            FlexibleResizeImageData _imageData,
            System.Drawing.Rectangle _imageBounds,
            TilingProperty _tilingProps)
        {
            //ڂ͈̔͂v
            System.Drawing.Rectangle rect0 = Rectangle.Intersect(_imageBounds, _baseBounds);

            Logging.TraceLog.WriteLine("ベース画像 : {0}", _baseBounds);
            Logging.TraceLog.WriteLine("マッチング画像 : {0}", _imageBounds);
            Logging.TraceLog.WriteLine("交差部分 : {0}", rect0);

            // Example: base at (0,0,1000,800) and image at (900,100,1000,800) give an overlap of
            // (900,100,100,700). That is a previous overlap at (900,100) and a recent overlap at
            // (0,0). Images that do not overlap give Rectangle.Empty, so both overlaps have zero
            // size.
            using (MatchingPare matchPare = new MatchingPare())
            {
                // TilingProperty
                matchPare.TilingProp = _tilingProps;

                // O摜}bս̈
                matchPare.PreviousImage = _baseImageData;

                // ߍ̉摜}bս̈
                matchPare.RecentImage = _imageData;

                // ȂďꍇAOƍ̉摜ɕ๦@PIcd
                matchPare.PreviousOverlap = new Rectangle(
                    new Point(rect0.X - _baseBounds.X, rect0.Y - _baseBounds.Y),
                    rect0.Size);

                matchPare.RecentOverlap = new Rectangle(
                    new Point(rect0.X - _imageBounds.X, rect0.Y - _imageBounds.Y),
                    rect0.Size);

                // ꎚ̌}bsgƗʂ\
                matchPare.SearchTemplateArea();

                // }b
                matchPare.DetailMatching();

                Logging.TraceLog.WriteLine("DetailMatchingPoint = {0}", matchPare.DetailMatchingPoint);
                Logging.TraceLog.WriteLine("PreviousOverlap = {0} ■after", matchPare.PreviousOverlap);
                Logging.TraceLog.WriteLine("RecentOverlap = {0} ■after", matchPare.RecentOverlap);

                // OƍŁA_C𓮂
                System.Drawing.Point location = new Point(_baseBounds.X + matchPare.DetailMatchingPoint.X,
                                                                _baseBounds.Y + matchPare.DetailMatchingPoint.Y);
                // DetailMatchingPoint is relative to the base image, which is why the base origin
                // is added to it.
                return location;
            }
        }

    }
}
