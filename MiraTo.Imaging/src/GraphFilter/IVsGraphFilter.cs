/*
 * A filter step that can be switched off and turns an image plus region into an image.
 */
using MiraTo.Imaging.Filter;

namespace MiraTo.Imaging.GraphFilter
{
    public interface IVsGraphFilter
    {
        bool Enable { get; set; }
        IVsFilterParameters FilterParameters { get; }
        IJaldanixImage Do(IJaldanixImage image, IRoi roi);
    }
}
