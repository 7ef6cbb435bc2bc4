/*
 * Reads application settings once from e-Tiling.ini in the executable's startup folder, in a
 * static constructor that runs before any property is first used. It exposes them as read-only
 * values, passing 0 or an empty string as defaults.
 */
using System;
using System.Windows.Forms;
using System.IO;
using MiraTo.Profile;

namespace eTiling
{
    static class eTilingIni
    {
        static readonly Ini ini;

        public static int LanguageType { get { return languageType; } }

        public static int EnableReadVk4 { get { return enableReadVk4; } }

        public static int EnableReadZRP { get { return enableReadZRP; } }

        public static string ZRPImageLoader { get { return zrpImageLoader; } }

        public static int EnableReadOlympus { get { return enableReadOlympus; } }        

        static readonly int languageType;
        static readonly int enableReadVk4;
        static readonly int enableReadZRP;
        static readonly string zrpImageLoader;
        static readonly int enableReadOlympus;

        static eTilingIni()
        {
            ini = new Ini(Path.Combine(Application.StartupPath, "e-Tiling.ini"));
            languageType = ini.GetValue("Language", "Type", 0);
            enableReadVk4 = ini.GetValue("Settings", "EnableReadVk4", 0);
            enableReadZRP = ini.GetValue("Settings", "EnableReadZRP", 0);
            zrpImageLoader = ini.GetValue("Settings", "ZRPImageLoader", "");
            // EnableReadOlympus is loaded from the key EnableReadLext, whose name differs from the
            // property's.
            enableReadOlympus = ini.GetValue("Settings", "EnableReadLext", 0);
        }
    }
}
