/*
 * Two threshold sides used for removal, Above (0) and Below (1).
 */
namespace MiraTo.Imaging.Particle
{
    public enum JaldanixParticleRemoveThresholdConditions
    {
        Above,
        Below
    }
}
