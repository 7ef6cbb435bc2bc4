
/*
 * Loads and saves images by file name, passing format-dependent data to each call.
 */
namespace MiraTo.Imaging.Persister
{
    public interface IJaldanixImagePersister
    {
        IJaldanixImage Load(string fileName, IFormatDependentData dependentData);
        void Save(string fileName, IJaldanixImage image, IFormatDependentData dependentData);
    }
}
