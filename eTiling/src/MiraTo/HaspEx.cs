// Licence stand-in for the HASP dongle and network licence: it always refuses.
using System;
using System.IO;

namespace MiraTo
{
    /// <summary>
    /// Where HaspEx looks for a licence: the USB dongle, the network licence, or both.
    /// </summary>
    public enum JaldanixHaspTypes
    {
        All,
        UsbOnly,
        NetworkOnly,
    }

    /// <summary>
    /// The dongle and network licence cannot be had here: no key file, setting, date or type
    /// makes this grant an application or an option.
    /// </summary>
    public class HaspEx : IDisposable
    {
        public enum Result
        {
            OK,
            NoLicense,
        }

        public string LicenseFile1 { get; set; }
        public string LicenseFile2 { get; set; }
        public string LicenseFile3 { get; set; }
        public JaldanixHaspTypes HaspType { get; set; }
        public string Folder { get; set; }

        public static string GetNetLicenceFilePath(string fileName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), fileName);
        }

        public static string GetNetLicenceFilePathForCloudVersion(string fileName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Cloud", fileName);
        }

        public void Initialize()
        {
        }

        public Result IsEnableAppType(int appType)
        {
            return Result.NoLicense;
        }

        public bool Check(int option)
        {
            return false;
        }

        public void Dispose()
        {
        }
    }
}
