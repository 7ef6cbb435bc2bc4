/*
 * Keeps three detection and view options in memory and persists them in an ini file in the
 * application data folder. Load fills the fields from the Detect and View sections, and Save
 * writes the current values back. Callers change the options through the properties in between.
 */
using MiraTo.Profile;

namespace eTiling.XD
{
    public class XdProperties
    {
        /// <summary> .ini to hold these properties </summary>
        private static string FileName = "ProfileXd.ini";

        private const string Section_Detect = "Detect";
        private const string Key_AutoSnap = "AutoSnap";
        private const string Key_MatchAfterSnap = "MatchAfterSnap";

        private const string Section_View = "View";
        private const string Key_DualViewMode = "DualViewMode";
        private const string DualViewModeAuto = "Auto";
        private const string DualViewModeManual = "Manual";

        /// <summary>
        /// These are only the values before Load runs, and Load overwrites all three. When a key is
        /// missing, AutoSnap and MatchAfterSnap default to true and the view mode defaults to Auto,
        /// so even a missing file makes AutoSnap and IsDualViewModeAuto true.
        /// </summary>
        private bool autoSnap = false;
        private bool dualViewModeAuto = false;
        private bool matchAfterSnap = true;

        /// <summary>
        /// off : Operator need to click action button (ex. Snap/Teach) on GUI.
        /// on  : Action started when movement is detected (ex. Snap/Teach) automatically.
        /// </summary>
        public bool AutoSnap
        {
            get { return this.autoSnap; }
            set { this.autoSnap = value; }
        }

        public bool MatchAfterSnap
        {
            get { return this.matchAfterSnap; }
            set { this.matchAfterSnap = value; }
        }

        public bool IsDualViewModeAuto
        {
            get { return this.dualViewModeAuto; }
            set { this.dualViewModeAuto = value; }
        }

        public void Load()
        {
            Ini ini = new Ini(this.GetFileName());
            this.autoSnap = ini.GetValue(Section_Detect, Key_AutoSnap, true);
            this.matchAfterSnap = ini.GetValue(Section_Detect, Key_MatchAfterSnap, true);

            string viewMode = ini.GetValue(Section_View, Key_DualViewMode, DualViewModeAuto);
            // The comparison is exact and case-sensitive, so a stored "auto" or any unknown text
            // selects manual mode.
            this.dualViewModeAuto = (viewMode == DualViewModeAuto);
        }

        public void Save()
        {
            Ini ini = new Ini(this.GetFileName());
            ini.SetValue(Section_Detect, Key_AutoSnap, (object)this.autoSnap);
            ini.SetValue(Section_Detect, Key_MatchAfterSnap, (object)this.matchAfterSnap);

            // The mode is written as text rather than a bool so that Load's string comparison
            // reads it back.
            if (this.dualViewModeAuto)
            {
                ini.SetValue(Section_View, Key_DualViewMode, DualViewModeAuto);
            }
            else
            {
                ini.SetValue(Section_View, Key_DualViewMode, DualViewModeManual);
            }
        }

        private string GetFileName()
        {
            // Load and Save both resolve the same bare file name here, so they read and write one
            // file.
            return ApplicationSetting.CombineAppDataFolder(XdProperties.FileName);
        }
    }
}
