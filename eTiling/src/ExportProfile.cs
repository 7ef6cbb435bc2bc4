using MiraTo.Profile;

namespace eTiling
{
    /// <summary>
    /// Export settings kept in ProfileExport.ini.
    /// </summary>
    internal class ExportProfile
    {
        private readonly Ini ini = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileExport.ini"));

        /// <summary>Path of the 3D viewer (3DMeasurement) that 3D results are sent to.</summary>
        public string M3DPath
        {
            get { return ini.GetValue("Export", "M3DPath", TransferApplicationFiles.Default3DMApplicationPath); }
        }
    }
}
