/*
 * Contract for filter parameter objects that check themselves against the image they will be
 * applied to.
 */
namespace MiraTo.Imaging.Filter {
	public interface IVsFilterParameters {
		bool Validate(IJaldanixImage image);
	}
}
