// Licence stand-in for the network licence files: it never finds a WinROOF free licence.
namespace eTiling
{
    /// <summary>
    /// Licence stand-in for the network licence files: no WinROOF free licence is ever found.
    /// </summary>
    internal static class NetLicenseFile
    {
        public static bool WinROOFFreeLicenseFileExists
        {
            get { return false; }
        }
    }
}
