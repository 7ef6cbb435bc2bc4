/*
 * Two approximation kinds for separated figures: Polygon (0) and Circular (1).
 */
namespace MiraTo.Imaging.SeparateCircularFigure
{
    public enum JaldanixSeparateCircularFigureApproximation
    {
        Polygon,
        Circular
    }
}
