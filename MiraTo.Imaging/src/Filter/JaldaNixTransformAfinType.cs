/*
 * Three resampling modes, valued 0 (Linear), 1 (Bicubic) and 2 (Nearest).
 */
namespace MiraTo.Imaging.Filter
{
    public enum JaldanixTransformAfinType
    {
        Linear,
        Bicubic,
        Nearest
    }
}
