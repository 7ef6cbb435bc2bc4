/*
 * Twelve odd square sizes from 3x3 to 25x25, valued 0 to 11, so the side is 2*value+3 (Size9_9 is
 * 3).
 */
namespace MiraTo.Imaging.Particle
{
    public enum JaldanixCenterOfGravitySizes
    {
        Size3_3,
        Size5_5,
        Size7_7,
        Size9_9,
        Size11_11,
        Size13_13,
        Size15_15,
        Size17_17,
        Size19_19,
        Size21_21,
        Size23_23,
        Size25_25
    }
}
