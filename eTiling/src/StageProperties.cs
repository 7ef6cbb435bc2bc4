/*
 * Reads the stage settings from ProfileStage.ini in the constructor and writes them back with
 * SaveParameter. Both use the one "Stage" section and the same key names. Communication keys are
 * prefixed with the axis name, "XY" or "Z". Speeds are kept apart from the ini, one XML file per
 * axis, through XmlSerializer. Every key must be read in the constructor and written in
 * SaveParameter under the same name, or a saved value is lost on the next load.
 */
using System.IO;
using System.Xml.Serialization;
using MiraTo.Profile;
using MiraTo.Stage;
using eTiling.Stage;

namespace eTiling
{
    /// <summary>
    /// None drives the real devices; CrawlerRelease is the demonstration mode, whose scans are
    /// discarded.
    /// </summary>
    public enum DemoModes
    {
        None,
        CrawlerRelease,
    }

    /// <summary>
    /// Stage settings kept in ProfileStage.ini (speeds in StageSpeed_XY.xml / StageSpeed_Z.xml):
    /// the XY and Z stage models and their serial settings, the waits and the Z scan range.
    /// A model that is not a real stage gives the simulator DummyStageController.
    /// </summary>
    public class StageProperties
    {
        /// <summary>
        /// Every ini key of this class sits under this section, so renaming it leaves values
        /// already saved unread and the defaults in the constructor take over.
        /// </summary>
        const string Section = "Stage";

        /// <summary>
        /// Each GetValue call carries the value used when the key is absent; for example, a profile
        /// without a PitchZ entry gives PitchZ = 5 and one without WaitForStageRunning gives 100.
        /// These literals are the only defaults a new profile gets.
        /// </summary>
        public StageProperties()
        {
            Ini ini = GetProfile();
            // One Ini instance serves all reads here; GetProfile opens a fresh one each time it is
            // called.
            XYStageModel = ini.GetValue(Section, "XYStageModel", ModelOfStage.None);
            ZStageModel = ini.GetValue(Section, "ZStageModel", ModelOfStage.None);
            XYCommunication = LoadCommunication(ini, "XY");
            ZCommunication = LoadCommunication(ini, "Z");
            YAxisDisabled = ini.GetValue(Section, "YAxisDisabled", false);
            DemoMode = ini.GetValue(Section, "DemoMode", DemoModes.None);
            ScanningPreview = ini.GetValue(Section, "ScanningPreview", true);
            WaitForCapture = ini.GetValue(Section, "WaitForCapture", 0);
            WaitForStageRunning = ini.GetValue(Section, "WaitForStageRunning", 100);
            WaitForWatchStage = ini.GetValue(Section, "WaitForWatchStage", 100);
            PositionUp = ini.GetValue(Section, "PositionUp", 0);
            PositionLow = ini.GetValue(Section, "PositionLow", 0);
            PitchZ = ini.GetValue(Section, "PitchZ", 5);
            CircleOffset = ini.GetValue(Section, "CircleOffset", 0m);
            ReturnOrgByPushingForce = ini.GetValue(Section, "ReturnOrgByPushingForce", false);
            // The range setting object already exists at this point, because its property
            // initializer runs before the constructor body, so only its members are filled in.
            PositionListCaptureRangeSetting.Mode = ini.GetValue(Section, "RangeMode", PositionListCaptureRangeSettingMode.Size);
            PositionListCaptureRangeSetting.SizeX = ini.GetValue(Section, "RangeSizeX", 500m);
            PositionListCaptureRangeSetting.SizeY = ini.GetValue(Section, "RangeSizeY", 500m);
            PositionListCaptureRangeSetting.CountX = ini.GetValue(Section, "RangeCountX", 5);
            PositionListCaptureRangeSetting.CountY = ini.GetValue(Section, "RangeCountY", 5);
            // LoadSpeed cannot throw, so a missing or broken speed file never stops construction;
            // it only gives default speeds.
            XYSpeed = LoadSpeed("XY");
            ZSpeed = LoadSpeed("Z");
        }

        public ModelOfStage XYStageModel { get; set; }
        public ModelOfStage ZStageModel { get; set; }
        public StageCommunicationParameter XYCommunication { get; set; }
        public StageCommunicationParameter ZCommunication { get; set; }
        public StageSpeed XYSpeed { get; set; }
        public StageSpeed ZSpeed { get; set; }
        public bool YAxisDisabled { get; set; }
        public DemoModes DemoMode { get; set; }
        public bool ScanningPreview { get; set; }
        /// <summary>Waits in ms: before a scan, for a stage to settle, between position polls.</summary>
        public int WaitForCapture { get; set; }
        public int WaitForStageRunning { get; set; }
        public int WaitForWatchStage { get; set; }
        /// <summary>The Z scan range and step in pulses.</summary>
        public int PositionUp { get; set; }
        public int PositionLow { get; set; }
        public int PitchZ { get; set; }
        public decimal CircleOffset { get; set; }
        public bool ReturnOrgByPushingForce { get; set; }
        /// <summary>
        /// The property is get-only, so callers change the members of this one object rather than
        /// replacing it; SaveParameter writes those members back.
        /// </summary>
        public PositionListCaptureRangeSetting PositionListCaptureRangeSetting { get; } = new PositionListCaptureRangeSetting();

        /// <summary>
        /// Writes every value under the key the constructor reads it from. Unlike LoadSpeed,
        /// SaveSpeed catches nothing, so a speed file that cannot be written throws out of this
        /// method after the ini values have been set.
        /// </summary>
        public void SaveParameter()
        {
            Ini ini = GetProfile();
            ini.SetValue(Section, "XYStageModel", XYStageModel);
            ini.SetValue(Section, "ZStageModel", ZStageModel);
            SaveCommunication(ini, "XY", XYCommunication);
            SaveCommunication(ini, "Z", ZCommunication);
            ini.SetValue(Section, "YAxisDisabled", YAxisDisabled);
            ini.SetValue(Section, "DemoMode", DemoMode);
            ini.SetValue(Section, "ScanningPreview", ScanningPreview);
            ini.SetValue(Section, "WaitForCapture", WaitForCapture);
            ini.SetValue(Section, "WaitForStageRunning", WaitForStageRunning);
            ini.SetValue(Section, "WaitForWatchStage", WaitForWatchStage);
            ini.SetValue(Section, "PositionUp", PositionUp);
            ini.SetValue(Section, "PositionLow", PositionLow);
            ini.SetValue(Section, "PitchZ", PitchZ);
            ini.SetValue(Section, "CircleOffset", CircleOffset);
            ini.SetValue(Section, "ReturnOrgByPushingForce", ReturnOrgByPushingForce);
            ini.SetValue(Section, "RangeMode", PositionListCaptureRangeSetting.Mode);
            ini.SetValue(Section, "RangeSizeX", PositionListCaptureRangeSetting.SizeX);
            ini.SetValue(Section, "RangeSizeY", PositionListCaptureRangeSetting.SizeY);
            ini.SetValue(Section, "RangeCountX", PositionListCaptureRangeSetting.CountX);
            ini.SetValue(Section, "RangeCountY", PositionListCaptureRangeSetting.CountY);
            SaveSpeed("XY", XYSpeed);
            SaveSpeed("Z", ZSpeed);
        }

        /// <summary>
        /// The profile path is built from the application data folder each time, so loading and
        /// saving always address the same file.
        /// </summary>
        static Ini GetProfile()
        {
            return new Ini(ApplicationSetting.CombineAppDataFolder("ProfileStage.ini"));
        }

        // Serial settings of one stage; the defaults are COM1, 9600 baud, 8N1, CR LF, 5 s.
        static StageCommunicationParameter LoadCommunication(Ini ini, string axes)
        {
            // Keys are the axis prefix joined to a name, for example "XYBaudRate" or "ZTimeout".
            // The (short) casts make the defaults short, matching the short fields these values go
            // into; Timeout stays an int.
            return new StageCommunicationParameter
            {
                ComNo = ini.GetValue(Section, axes + "ComPort", (short)1),
                BaudRate = ini.GetValue(Section, axes + "BaudRate", (short)9600),
                Parity = ini.GetValue(Section, axes + "Parity", (short)0),
                BitLength = ini.GetValue(Section, axes + "BitLength", (short)8),
                Stopbit = ini.GetValue(Section, axes + "StopBit", (short)0),
                Flow = ini.GetValue(Section, axes + "Flow", (short)0),
                Delimit = ini.GetValue(Section, axes + "Delimit", (short)0),
                Timeout = ini.GetValue(Section, axes + "Timeout", 5000),
            };
        }

        /// <summary>
        /// The key strings must stay identical to those in LoadCommunication. Note that the key is
        /// "StopBit" while the field is Stopbit.
        /// </summary>
        static void SaveCommunication(Ini ini, string axes, StageCommunicationParameter p)
        {
            ini.SetValue(Section, axes + "ComPort", p.ComNo);
            ini.SetValue(Section, axes + "BaudRate", p.BaudRate);
            ini.SetValue(Section, axes + "Parity", p.Parity);
            ini.SetValue(Section, axes + "BitLength", p.BitLength);
            ini.SetValue(Section, axes + "StopBit", p.Stopbit);
            ini.SetValue(Section, axes + "Flow", p.Flow);
            ini.SetValue(Section, axes + "Delimit", p.Delimit);
            ini.SetValue(Section, axes + "Timeout", p.Timeout);
        }

        /// <summary>
        /// For the axis "Z" this gives StageSpeed_Z.xml in the application data folder.
        /// </summary>
        static string SpeedFile(string axes)
        {
            return ApplicationSetting.CombineAppDataFolder("StageSpeed_" + axes + ".xml");
        }

        /// <summary>
        /// The catch takes any exception, whether from a missing file or from XML that does not
        /// deserialize into StageSpeed. The using block closes the reader before either result is
        /// returned.
        /// </summary>
        static StageSpeed LoadSpeed(string axes)
        {
            try
            {
                using (var reader = new StreamReader(SpeedFile(axes)))
                    return (StageSpeed)new XmlSerializer(typeof(StageSpeed)).Deserialize(reader);
            }
            catch
            {
                // A missing or unreadable file gives the default speeds.
                return new StageSpeed();
            }
        }

        /// <summary>
        /// StreamWriter creates the file or overwrites an existing one, and the using block flushes
        /// and closes it once the serializer has written.
        /// </summary>
        static void SaveSpeed(string axes, StageSpeed speed)
        {
            using (var writer = new StreamWriter(SpeedFile(axes)))
                new XmlSerializer(typeof(StageSpeed)).Serialize(writer, speed);
        }
    }
}
