/*
 * Wraps one native record of settings, time fields and image data, so that managed code can read
 * and change it and pull images out of it. Every property reads or writes one field of the
 * vk3DependentData struct held in this object, so changes land in that stored copy. The Extract
 * and Get*Range methods pin the HeightData or BrightnessData field and pass its address to
 * VSImaging.dll, which builds an image or fills in a range. ExtractColorPeakImage instead hands
 * over the image pointer already stored in the record. Dispose passes the whole record to the
 * native release call.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging
{
    /// <summary>
    /// Holds all its data in one value-type field rather than in separate property storage, because
    /// the native calls take that struct, or fields inside it, by reference or by address.
    /// </summary>
    public class Vk3DependentData : IFormatDependentData, IDisposable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Vk3DependentData()
        {
            //
            // 構造体の初期化はdefaultで行われる
            // 
        }

        #region public method
        /// <summary>
        /// Takes the whole record by reference, so the native side sees every pointer and data
        /// field in it and can write back into it.
        /// </summary>
        [DllImport("VSImaging.dll")]
        private static extern void JaldanixReleaseVk3DependentData(
                                ref JaldanixVk3DependentData depodentData);

        /// <summary>
        /// Takes raw pointers, so callers must pin the source field; the original calibration goes
        /// in by reference and the new one comes back as an out value.
        /// </summary>
        [DllImport("VSImaging.dll")]
        private static unsafe extern System.IntPtr JaldanixConvertToHeightImageDataFromVk3Data(
                                                    JaldanixVk3OriginalData* pOriginData,
                                                    VsURange* pRange,
                                                    JaldanixPixelFormat pixelForma,
                                                    ref JaldanixCalibration pOrgGClb,
                                                    out JaldanixCalibration pNewGClb);

        /// <summary>
        /// Returns null when no color peak image pointer is stored, and also after an earlier call
        /// has already taken it.
        /// </summary>
        public JaldanixImageData ExtractColorPeakImage()
        {
            if (this.vk3DependentData.ColorPeakImageData == System.IntPtr.Zero)
                return null;

            JaldanixImageData rt = new JaldanixImageData(this.vk3DependentData.ColorPeakImageData);
            // Clearing the field after wrapping means the returned object alone holds the pointer:
            // a second call returns null instead of a second wrapper around the same native image.
            vk3DependentData.ColorPeakImageData = System.IntPtr.Zero;
            return rt;
        }
        /// <summary>
        /// Builds a height image from the stored height data within range, in the given pixel
        /// format. gClb is only written: it receives the calibration the native call derives from
        /// the stored GCalibration, and the value the caller passes in is never read.
        /// </summary>
        public unsafe JaldanixImageData ExtractHeightImageData(VsURange range,
                                                 JaldanixPixelFormat pixelFormat,
                                                 ref JaldanixCalibration gClb)
        {
            // HeightData lives inside a class instance on the managed heap, so it must be pinned
            // while native code holds its address; range is a by-value parameter on the stack and
            // needs no pinning.
            fixed (JaldanixVk3OriginalData* p = &this.vk3DependentData.HeightData)
            {
                // The stored GCalibration is pinned and dereferenced to act as the input
                // calibration, so the native call reads this object's own value and not the
                // caller's.
                fixed (JaldanixCalibration* pGClb = &vk3DependentData.GCalibration)
                {
                    System.IntPtr n =
                        JaldanixConvertToHeightImageDataFromVk3Data(p, &range, pixelFormat, ref *pGClb, out gClb);
                    JaldanixImageData rt = new JaldanixImageData(n);
                    return rt;
                }
            }
        }

        /// <summary>
        /// Uses the same pointer contract as the height conversion, but has no calibration input or
        /// output.
        /// </summary>
        [DllImport("VSImaging.dll")]
        private static unsafe extern System.IntPtr JaldanixConvertToBrightnessImageDataFromVk3Data(
                                                    JaldanixVk3OriginalData* pOriginData,
                                                    VsURange* pRange,
                                                    JaldanixPixelFormat pixelForma);
        /// <summary>
        /// Builds a brightness image from the stored brightness data; unlike
        /// ExtractHeightImageData, it reads and returns no calibration.
        /// </summary>
        public unsafe JaldanixImageData ExtractBrightnessImageData(VsURange range,
                                                    JaldanixPixelFormat pixelFormat)
        {
            // BrightnessData is pinned for the same reason as HeightData; the pointer is valid
            // only inside this block, which ends after the native call returns.
            fixed (JaldanixVk3OriginalData* p = &this.vk3DependentData.BrightnessData)
            {
                System.IntPtr n =
                    JaldanixConvertToBrightnessImageDataFromVk3Data(p, &range, pixelFormat);
                JaldanixImageData rt = new JaldanixImageData(n);
                return rt;
            }
        }

        /// <summary>
        /// Both arguments are untyped pointers: the first to a stored original-data field, the
        /// second to a VsURange that the native call fills in.
        /// </summary>
        [DllImport("VSImaging.dll")]
        private static extern void JaldanixGetVk3DataRange(
                                                    System.IntPtr pOrginData,
                                                    System.IntPtr pRange);
        /// <summary>
        /// Returns the range the native side reads from the stored height data; the result is a
        /// copy, so changing it does not touch the stored data.
        /// </summary>
        public unsafe VsURange GetHeightRange()
        {
            // range is a local struct on the stack, so taking its address needs no fixed block;
            // the native call writes into it through that address before it is returned.
            VsURange range = new VsURange();
            fixed (JaldanixVk3OriginalData* p = &this.vk3DependentData.HeightData)
            {
                System.IntPtr ptr = new System.IntPtr(&range);
                JaldanixGetVk3DataRange(
                    new System.IntPtr(p),
                    ptr);
            }
            return range;

        }
        /// <summary>
        /// Works like GetHeightRange, but reads the stored brightness data.
        /// </summary>
        public unsafe VsURange GetBrightnessRange()
        {
            VsURange range = new VsURange();
            fixed (JaldanixVk3OriginalData* p = &this.vk3DependentData.BrightnessData)
            {
                System.IntPtr ptr = new System.IntPtr(&range);
                JaldanixGetVk3DataRange(
                    new System.IntPtr(p),
                    ptr);
            }
            return range;
        }
        /// <summary>
        /// Passes the whole record to the native release call, including the color peak pointer if
        /// ExtractColorPeakImage has not taken it.
        /// </summary>
        public void Dispose()
        {
            JaldanixReleaseVk3DependentData(ref vk3DependentData);
        }
        #endregion //public method

        #region properties
        /// <summary>
        /// Each property below maps one to one onto the struct field with the same or a nearly
        /// matching name; setters write into the stored record, and nothing is checked or
        /// converted.
        /// </summary>
        public int Year
        {
            get { return vk3DependentData.Year; }
            set { vk3DependentData.Year = value; }
        }
        public int Month
        {
            get { return vk3DependentData.Month; }
            set { vk3DependentData.Month = value; }
        }
        public int Day
        {
            get { return vk3DependentData.Day; }
            set { vk3DependentData.Day = value; }
        }
        public int Hour
        {
            get { return vk3DependentData.Hour; }
            set { vk3DependentData.Hour = value; }
        }
        public int Minute
        {
            get { return vk3DependentData.Minute; }
            set { vk3DependentData.Minute = value; }
        }
        public int Second
        {
            get { return vk3DependentData.Second; }
            set { vk3DependentData.Second = value; }
        }
        public int DiffUTCByMinutes
        {
            get { return vk3DependentData.DiffUTCByMinutes; }
            set { vk3DependentData.DiffUTCByMinutes = value; }
        }
        public JaldanixVk3UserInterfaceModes UserInterfaceMode
        {
            get { return vk3DependentData.UserInterfaceMode; }
            set { vk3DependentData.UserInterfaceMode = value; }
        }
        public JaldanixVk3RunModes RunMode
        {
            get { return vk3DependentData.RunMode; }
            set { vk3DependentData.RunMode = value; }
        }
        public JaldanixVk3PeakModes PeakMode
        {
            get { return vk3DependentData.PeakMode; }
            set { vk3DependentData.PeakMode = value; }
        }
        public JaldanixVk3Qualities Quality
        {
            get { return vk3DependentData.Quality; }
            set { vk3DependentData.Quality = value; }
        }
        public int Distance
        {
            get { return vk3DependentData.Distance; }
            set { vk3DependentData.Distance = value; }
        }
        public int Pitch
        {
            get { return vk3DependentData.Pitch; }
            set { vk3DependentData.Pitch = value; }
        }
        public double OpticalZoom
        {
            get { return vk3DependentData.OpticalZoom; }
            set { vk3DependentData.OpticalZoom = value; }
        }
        public uint Numline
        {
            get { return vk3DependentData.NumLine; }
            set { vk3DependentData.NumLine = value; }
        }
        public uint Line0Pos
        {
            get { return vk3DependentData.Line0Pos; }
            set { vk3DependentData.Line0Pos = value; }
        }
        public uint Line1Pos
        {
            get { return vk3DependentData.Line1Pos; }
            set { vk3DependentData.Line1Pos = value; }
        }
        public uint Line2Pos
        {
            get { return vk3DependentData.Line2Pos; }
            set { vk3DependentData.Line2Pos = value; }
        }
        public double LensMag
        {
            get { return vk3DependentData.LensMag; }
            set { vk3DependentData.LensMag = value; }
        }
        public VskVk3PmtGainModes PmtGainMode
        {
            get { return vk3DependentData.PmtGainMode; }
            set { vk3DependentData.PmtGainMode = value; }
        }
        public int PmtGain
        {
            get { return vk3DependentData.PmtGain; }
            set { vk3DependentData.PmtGain = value; }
        }
        public int PmtOffset
        {
            get { return vk3DependentData.pmtOffset; }
            set { vk3DependentData.pmtOffset = value; }
        }
        public uint NDFilter
        {
            get { return vk3DependentData.NDFilter; }
            set { vk3DependentData.NDFilter = value; }
        }
        public uint PersistCount
        {
            get { return vk3DependentData.PersistCount; }
            set { vk3DependentData.PersistCount = value; }
        }
        public VskVk3ShutterSpeedModes ShutterSpeedMode
        {
            get { return vk3DependentData.ShutterSpeedMode; }
            set { vk3DependentData.ShutterSpeedMode = value; }
        }
        public VskVk3WhiteBalanceModes WhiteBalanceMode
        {
            get { return vk3DependentData.WhiteBalanceMode; }
            set { vk3DependentData.WhiteBalanceMode = value; }
        }
        public uint WhiteBalanceRed
        {
            get { return vk3DependentData.WhiteBalanceRed; }
            set { vk3DependentData.WhiteBalanceRed = value; }
        }
        public uint WhiteBalanceBlue
        {
            get { return vk3DependentData.WhiteBalanceBlue; }
            set { vk3DependentData.WhiteBalanceBlue = value; }
        }
        public int PmtGain2
        {
            get { return vk3DependentData.PmtGain2; }
            set { vk3DependentData.PmtGain2 = value; }
        }
        public VskVk3CameraGains CameraGain
        {
            get { return vk3DependentData.CameraGain; }
            set { vk3DependentData.CameraGain = value; }
        }
        public VskVk3PlanceCompensations PlaneCompensation
        {
            get { return vk3DependentData.PlaneCompensation; }
            set { vk3DependentData.PlaneCompensation = value; }
        }
        public JaldanixSimpleCalibration Calibration
        {
            get { return vk3DependentData.Calibration; }
            set { vk3DependentData.Calibration = value; }
        }
        public uint CalibrationDecimalPlace
        {
            get { return vk3DependentData.CalibrationDecimalPlace; }
            set { vk3DependentData.CalibrationDecimalPlace = value; }
        }
        /// <summary>
        /// Returns a copy of the stored calibration, because JaldanixCalibration is a struct;
        /// changing a field of the returned value does not change this object, so assign the whole
        /// value back. ExtractHeightImageData uses this stored value as its input.
        /// </summary>
        public JaldanixCalibration GCariblation
        {
            get { return vk3DependentData.GCalibration; }
            set { vk3DependentData.GCalibration = value; }
        }
        public uint GCalibrationDecimalPlace
        {
            get { return vk3DependentData.GCalibrationDecimalPlace; }
            set { vk3DependentData.GCalibrationDecimalPlace = value; }
        }
        /// <summary>
        /// Title and LensName hold raw native pointers; the getter and setter copy only the
        /// address, never the text or memory it points to.
        /// </summary>
        public System.IntPtr Title
        {
            get { return vk3DependentData.Title; }
            set { vk3DependentData.Title = value; }
        }
        public System.IntPtr LensName
        {
            get { return vk3DependentData.LensName; }
            set { vk3DependentData.LensName = value; }
        }
        /// <summary>
        /// HeightData and BrightnessData come back as copies, since they are structs whose
        /// addresses the extraction methods take; setting either one replaces what those methods
        /// read next.
        /// </summary>
        public JaldanixVk3OriginalData HeightData
        {
            get { return vk3DependentData.HeightData; }
            set { vk3DependentData.HeightData = value; }
        }
        public JaldanixVk3OriginalData BrightnessData
        {
            get { return vk3DependentData.BrightnessData; }
            set { vk3DependentData.BrightnessData = value; }
        }
        public JaldanixVk3LightFilterTypes LightFilterType
        {
            get { return vk3DependentData.LightFilterType; }
            set { vk3DependentData.LightFilterType = value; }
        }
        public bool GammaReverse
        {
            get { return vk3DependentData.GammaReverse; }
            set { vk3DependentData.GammaReverse = value; }
        }
        public double Gamma
        {
            get { return vk3DependentData.Gamma; }
            set { vk3DependentData.Gamma = value; }
        }
        public int Offset
        {
            get { return vk3DependentData.Offset; }
            set { vk3DependentData.Offset = value; }
        }
        public double CCD_BW_Offset
        {
            get { return vk3DependentData.CCD_BW_Offset; }
            set { vk3DependentData.CCD_BW_Offset = value; }
        }
        public double NumericalAparture
        {
            get { return vk3DependentData.NumericalAparture; }
            set { vk3DependentData.NumericalAparture = value; }
        }
        public JaldanixVk3HeadTypes HeadType
        {
            get { return vk3DependentData.HeadType; }
            set { vk3DependentData.HeadType = value; }
        }
        public VskVk3LightLUTModes LightLUTMode
        {
            get { return vk3DependentData.LightLUTMode; }
            set { vk3DependentData.LightLUTMode = value; }
        }
        public JaldanixVk3FineModes FineMode
        {
            get { return vk3DependentData.FineMode; }
            set { vk3DependentData.FineMode = value; }
        }
        public int ColorSaturation
        {
            get { return vk3DependentData.ColorSturation; }
            set { vk3DependentData.ColorSturation = value; }
        }
        public int ColorBrightness
        {
            get { return vk3DependentData.ColorBrightness; }
            set { vk3DependentData.ColorBrightness = value; }
        }
        public int ColorContrast
        {
            get { return vk3DependentData.ColorContrast; }
            set { vk3DependentData.ColorContrast = value; }
        }

        #endregion //public properties

        #region public type
        public enum JaldanixVk3ImageTypes
        {
            ColorLight = 0,
            Peek = 1,
            Height = 2,
            Brightness = 3
        }
        /// <summary>
        /// The enums below name the integer values held in the record's enum fields. The explicit
        /// numbers, gaps included, must stay as they are, because each field reaches native code as
        /// its underlying int.
        /// </summary>
        public enum JaldanixVk3UserInterfaceModes
        {
            Expart = 0,
            Beginner = 1
        }
        public enum JaldanixVk3RunModes
        {
            AreaSurfaceFigure = 0,
            LineSurfaceFigure = 1,
            LineFilmThickness = 2,
            AreaFilmThickness = 3,
            AreaSurface = 4,
            LineSurface = 5
        }
        public enum JaldanixVk3PeakModes
        {
            Simple = 0,
            Accuracy = 1,
            Speed = 2
        }
        public enum JaldanixVk3Qualities
        {
            HiSpeed = 0,
            UltraHiDensity = 1,
            SuperUltraHighDensity = 2
        }
        public enum VskVk3PmtGainModes
        {
            Manual = 0,
            Auto = 1,
            WideDynamicRangeManual = 2,
            WideDynamicRangeAuto = 3
        }
        /// <summary>
        /// There is no 1: a stored value of 1 reads back as an unnamed enum value, not as Auto or
        /// Manual.
        /// </summary>
        public enum VskVk3ShutterSpeedModes
        {
            Auto = 0,
            Manual = 2
        }
        /// <summary>
        /// Numbering starts at 1, so the default 0 in a new instance matches no member.
        /// </summary>
        public enum VskVk3WhiteBalanceModes
        {
            Push = 1,
            Manual = 2
        }
        public enum VskVk3CameraGains
        {
            Gain0db = 0,
            Gain6db = 1,
            Gain12db = 2
        }
        /// <summary>
        /// This also starts at 1, so a new instance's PlaneCompensation of 0 has no name.
        /// </summary>
        public enum VskVk3PlanceCompensations
        {
            Light = 1,
            ImageSurface = 2
        }
        public enum JaldanixVk3LightFilterTypes
        {
            None = 0,
            ReliefH1 = 1,
            ReliefH2 = 2,
            ReliefH3 = 3,
            ReliefV1 = 4,
            ReliefV2 = 5,
            ReliefV3 = 6,
            EdgeEnhancementH1 = 7,
            EdgeEnhancementH2 = 8,
            EdgeEnhancementH3 = 9,
            EdgeEnhancementV1 = 10,
            EdgeEnhancementV2 = 11,
            EdgeEnhancementV3 = 12
        }
        /// <summary>
        /// This starts at 1 as well; HeadType stays 0 until it is set or filled in.
        /// </summary>
        public enum JaldanixVk3HeadTypes
        {
            VK8500 = 1,
            VK9500 = 2,
            VK9700 = 3,			
            VK8700 = 4
        }
        public enum VskVk3LightLUTModes
        {
            Gamma = 0,
            FreeSetting1 = 1,
            FreeSetting2 = 2
        }
        public enum JaldanixVk3FineModes
        {
            Off = 0,
            On = 1
        }
        /// <summary>
        /// Pack = 1 with sequential layout places the fields back to back in declaration order with
        /// no padding, so order, types and sizes must match the native record exactly; inserting,
        /// removing or reordering a field shifts every later offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct JaldanixVk3DependentData
        {
            public int Year;
            public int Month;
            public int Day;
            public int Hour;
            public int Minute;
            public int Second;
            public int DiffUTCByMinutes;
            public JaldanixVk3UserInterfaceModes UserInterfaceMode;
            public JaldanixVk3RunModes RunMode;
            public JaldanixVk3PeakModes PeakMode;
            public JaldanixVk3Qualities Quality;

            public int Distance;
            public int Pitch;
            public double OpticalZoom;

            public uint NumLine;
            public uint Line0Pos;
            public uint Line1Pos;
            public uint Line2Pos;

            public double LensMag;

            public VskVk3PmtGainModes PmtGainMode;
            public int PmtGain;
            public int pmtOffset;
            public uint NDFilter;
            public uint PersistCount;
            public VskVk3ShutterSpeedModes ShutterSpeedMode;
            public VskVk3WhiteBalanceModes WhiteBalanceMode;
            public uint WhiteBalanceRed;
            public uint WhiteBalanceBlue;
            public VskVk3CameraGains CameraGain;
            public VskVk3PlanceCompensations PlaneCompensation;

            public JaldanixSimpleCalibration Calibration;
            public uint CalibrationDecimalPlace;
            public JaldanixCalibration GCalibration;
            public uint GCalibrationDecimalPlace;

            public JaldanixVk3LightFilterTypes LightFilterType;
            public bool GammaReverse;
            public double Gamma;
            public int Offset;
            public double CCD_BW_Offset;
            public double NumericalAparture;
            public JaldanixVk3HeadTypes HeadType;
            public int PmtGain2;
            public VskVk3LightLUTModes LightLUTMode;
            public JaldanixVk3FineModes FineMode;
            public int ColorSturation;
            public int ColorBrightness;
            public int ColorContrast;

            /// <summary>
            /// Title, LensName and ColorPeakImageData are native pointers stored as IntPtr, so the
            /// record keeps only addresses; ColorPeakImageData is IntPtr.Zero when no image is
            /// held.
            /// </summary>
            public System.IntPtr Title;
            public System.IntPtr LensName;
            public System.IntPtr ColorPeakImageData;
            public JaldanixVk3OriginalData HeightData;
            public JaldanixVk3OriginalData BrightnessData;
        }
        #endregion //public type

        #region member value
        /// <summary>
        /// This is the single stored record that every property, extraction method and Dispose
        /// works on. It is internal, so other code in the assembly can read or change it directly,
        /// and because it is a struct field its inner fields can be pinned with fixed.
        /// </summary>
        internal JaldanixVk3DependentData vk3DependentData = new JaldanixVk3DependentData();
        #endregion //member value
    }
}
