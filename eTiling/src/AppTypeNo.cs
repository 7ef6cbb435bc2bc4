namespace eTiling
{
    /// <summary>
    /// Application types asked of the dongle by ApplicationHasp; the numbers are those of
    /// ProtectChecker.
    /// </summary>
    internal enum AppTypeNo
    {
        MIRATO = 0x21,
        WINROOF = 0x30,
        WINROOF3D = 0x32,
        WINROOF3DPRE = 0x3F,
        INSPECTION_IS3_NIKON = 32,
    }

    /// <summary>
    /// Options asked of the dongle by ApplicationHasp; the numbers are those of ProtectChecker.
    /// </summary>
    internal enum OptionNo
    {
        LIVE = 30,
        FOCUS = 31,
        EXTERIOR = 35,
        MEASURE_FUNCTION = 13,
        INSPECTION_IS3_NIKON = 32,
    }
}
