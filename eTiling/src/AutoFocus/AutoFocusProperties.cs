using MiraTo.Profile;

namespace eTiling.AutoFocus
{
    /// <summary>
    /// The auto-focus unit and its serial settings, kept in ProfileStage.ini [AutoFocus].
    /// </summary>
    public class AutoFocusProperties
    {
        const string Section = "AutoFocus";

        public AutoFocusProperties()
        {
            var ini = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileStage.ini"));
            Model = ini.GetValue(Section, "Model", ModelOfAutoFocus.None);
            Communication = new AFCommunicationSetting
            {
                ComPortNum = ini.GetValue(Section, "ComPort", 1),
                BaudRate = ini.GetValue(Section, "BaudRate", 0) is int baud && baud > 0 ? baud : (int?)null,
                CommunicationTimeout = ini.GetValue(Section, "CommunicationTimeout", 1000),
                MoveZTimeout = ini.GetValue(Section, "MoveZTimeout", 5000),
                AutoFocusTimeout = ini.GetValue(Section, "AutoFocusTimeout", 5000),
                WaitAfterAutoFocus = ini.GetValue(Section, "WaitAfterAutoFocus", 0),
            };
        }

        public ModelOfAutoFocus Model { get; set; }

        internal AFCommunicationSetting Communication { get; }

        /// <summary>Keeps the unit and its COM port; the other values stay as the file has them.</summary>
        public void SaveParameter()
        {
            var ini = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileStage.ini"));
            ini.SetValue(Section, "Model", this.Model);
            ini.SetValue(Section, "ComPort", this.Communication.ComPortNum);
        }
    }
}
