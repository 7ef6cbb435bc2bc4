/*
 * Keeps the microscope window's position and visibility, plus the selected microscope type and
 * connection flag, in an INI file in the application data folder. Reload overwrites each settable
 * property from the file, using the defaults passed to GetValue when entries are missing. Save
 * writes them all back. Each call opens the file afresh, so nothing is cached between calls.
 */
using System;
using System.Drawing;

namespace eTiling.Microscope
{
    ///<summary>
    /// Microscope関連のプロファイル。
    /// </summary>
    internal class ProfileMicroscope
    {
        private const string FileName = "ProfileCommon.ini";

        #region Form Location 関連

        private const string SectionForm = "MicroscopeForm";
        private const string EntryFormLocationTop = "Top";
        private const string EntryFormLocationLeft = "Left";
        private const string EntryFormVisible = "Visible";

        ///<summary>
        ///位置を取得、設定
        ///</summary>
        public Point Location { get; set; } = Point.Empty;

        public bool Visible { get; set; } = true;

        #endregion

        #region Microscope関連

        private const string SectionMicroscope = "Microscope";
        private const string EntryMicroscopeType = "Type";
        private const string EntryMicroscopeConnected = "Connected";

        /// <summary>
        /// 顕微鏡の種類を取得、設定します。
        /// </summary>
        public MicroscopeType MicroscopeType { get; set; } = MicroscopeType.None;

        /// <summary>
        /// 接続状態を取得、設定します。
        /// </summary>
        public bool Connected { get; set; } = true;

        #endregion

        public ProfileMicroscope()
        {
        }

        public bool Dummy { get { return true; } }

        /// <summary>
        /// プロファイルを読み込みます。
        /// </summary>
        public void Reload()
        {
            MiraTo.Profile.Ini ini = new MiraTo.Profile.Ini(ApplicationSetting.CombineAppDataFolder(FileName));

            #region Form Location 関連

            string locationTop = ini.GetValue(SectionForm, EntryFormLocationTop, "");
            string locationLeft = ini.GetValue(SectionForm, EntryFormLocationLeft, "");

            int top, left;
            // Location is restored only when both Top and Left parse as integers. If either fails,
            // it falls back to Point.Empty: Top "120" with an empty Left gives (0,0).
            if (int.TryParse(locationTop, out top) && int.TryParse(locationLeft, out left))
            {
                Location = new Point(left, top);
            }
            else
            {
                Location = Point.Empty;
            }

            Visible = ini.GetValue(SectionForm, EntryFormVisible, true);

            #endregion

            #region Microscope関連

            // A missing type entry yields -1 cast to MicroscopeType.
            MicroscopeType = (MicroscopeType)ini.GetValue(SectionMicroscope, EntryMicroscopeType, -1);
            Connected = ini.GetValue(SectionMicroscope, EntryMicroscopeConnected, true);

            #endregion
        }

        /// <summary>
        /// プロファイルを書き出します。
        /// </summary>
        public void Save()
        {
            MiraTo.Profile.Ini ini = new MiraTo.Profile.Ini(ApplicationSetting.CombineAppDataFolder(FileName));

            #region Form Location 関連

            // X is stored under Left and Y under Top, matching how Reload builds the Point from
            // Left and Top.
            ini.SetValue(SectionForm, EntryFormLocationLeft, Location.X);
            ini.SetValue(SectionForm, EntryFormLocationTop, Location.Y);
            ini.SetValue(SectionForm, EntryFormVisible, Visible);

            #endregion

            #region Microscope関連

            ini.SetValue(SectionMicroscope, EntryMicroscopeType, (int)MicroscopeType);
            ini.SetValue(SectionMicroscope, EntryMicroscopeConnected, Connected);

            #endregion
        }

    }
}
