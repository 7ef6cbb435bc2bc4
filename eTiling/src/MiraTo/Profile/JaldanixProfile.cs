/*
 * Declares the kinds of profile change and two handler delegate types, taking ProfileChangingArgs
 * and ProfileChangedArgs.
 */
namespace MiraTo.Profile
{
	public enum ProfileChangeType
	{
		Name,
		ReadOnly,
		SetValue,
		RemoveEntry,
		RemoveSection,
		Other
	}

	public delegate void ProfileChangingHandler(object sender, ProfileChangingArgs e);
	public delegate void ProfileChangedHandler(object sender, ProfileChangedArgs e);
}
