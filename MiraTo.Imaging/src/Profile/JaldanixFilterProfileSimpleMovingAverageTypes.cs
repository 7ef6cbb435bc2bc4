/*
 * Two simple-moving-average variants, Before (0) and Center (1).
 */
namespace MiraTo.Imaging.Profile
{
    public enum JaldanixFilterProfileSimpleMovingAverageTypes
    {
        Before,
        Center
    }
}
