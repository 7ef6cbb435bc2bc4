/*
 * A sign-coded kind: Mount is +1, Valley is -1 and Invalid is 0.
 */
namespace MiraTo.Imaging.Particle
{
    public enum JaldanixParticleFeaturesMountOrValley
    {
        Mount = 1,
        Valley = -1,
        Invalid = 0,
    }
}
