/*
 * A callback that gets the extractor, one particle and a mask image, and answers with a bool.
 */
using MiraTo.D2Figure;

namespace MiraTo.Imaging.Particle
{
    public interface IExtractParticleHandler
    {
        bool Extracted(ExtractParticle sender, Particle particle, JaldanixImageData maskImage);
    }
}
