/*
 * Filters a source profile into a destination profile, driven by a parameter object.
 */
namespace MiraTo.Imaging.Profile
{
    public interface IProfileFilter
    {
        void Do(Profile src, Profile dest, IProfileFilterParameter parameter);
    }
}
