/*
 * Two height references, BaseLevel (0) and Threshold (1), with Invalid set to -1.
 */
namespace MiraTo.Imaging.Particle
{
    public enum JaldanixBaseOfHeights
    {
        Invalid = -1,
        BaseLevel,
        Threshold
    }
}
