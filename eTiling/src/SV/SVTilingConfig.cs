using MiraTo.Profile;
using eTiling.ApplicationConfig;

namespace eTiling.SV
{
    /// <summary>
    /// Settings of the SV edition: the standard ones plus the footer text that the SV export form
    /// appends to 2D files ([SV] D2FileFooterText in the main profile).
    /// </summary>
    class SVTilingConfig : StandardTilingConfig
    {
        public static readonly SVTilingConfig Instance = new SVTilingConfig();

        public string D2FileFooterText
        {
            get { return new Ini(ProfileMainIniFilePath).GetValue("SV", "D2FileFooterText", ""); }
        }
    }
}
