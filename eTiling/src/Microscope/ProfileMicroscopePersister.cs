/*
 * Reads and writes the microscope form's saved location and visibility in the MicroscopeForm
 * section of the common INI profile. Load turns the stored Top and Left strings into a Point, and
 * Save writes them back, so the two methods share one file, section and set of entry names.
 */
using System;
using System.Drawing;
using MiraTo.Profile;

namespace eTiling.Microscope
{
    internal static class ProfileMicroscopePersister
    {
        private const string FileName = "ProfileCommon.ini";
        private const string SectionForm = "MicroscopeForm";
        private const string EntryFormLocationTop = "Top";
        private const string EntryFormLocationLeft = "Left";
        private const string EntryFormVisible = "Visible";

        public static ProfileMicroscope Load()
        {
            var result = new ProfileMicroscope();
            // The settings file is the common profile in the application data folder, which
            // ProfileMicroscope reads and writes too.
            string _path = ApplicationSetting.CombineAppDataFolder(FileName);
            var ini = new Ini(_path);
            string strTop = ini.GetValue(SectionForm, EntryFormLocationTop, "");
            string strLeft = ini.GetValue(SectionForm, EntryFormLocationLeft, "");

            int top, left;
            // The location is restored only when both entries parse as integers. Otherwise it
            // falls back to Point.Empty, which Save treats as no stored location.
            if (Int32.TryParse(strTop, out top) && Int32.TryParse(strLeft, out left))
            {
                result.Location = new Point(left, top);
            }
            else
            {
                result.Location = Point.Empty;
            }

            // True is passed as the default, so a profile without a Visible entry loads as
            // visible.
            result.Visible = ini.GetValue(SectionForm, EntryFormVisible, true);
            return result;
        }

        public static void Save(ProfileMicroscope _profile)
        {
            string _path = ApplicationSetting.CombineAppDataFolder(FileName);
            var ini = new Ini(_path);

            // Point.Empty is (0,0), so a form placed exactly at (0,0) has its entries removed
            // rather than written, and it loads back as Point.Empty.
            if (_profile.Location != Point.Empty)
            {
                ini.SetValue(SectionForm, EntryFormLocationLeft, (object)_profile.Location.X);
                ini.SetValue(SectionForm, EntryFormLocationTop, (object)_profile.Location.Y);
            }
            else
            {
                ini.RemoveEntry(SectionForm, EntryFormLocationLeft);
                ini.RemoveEntry(SectionForm, EntryFormLocationTop);
            }

            ini.SetValue(SectionForm, EntryFormVisible, (object)_profile.Visible);
        }
    }
}
