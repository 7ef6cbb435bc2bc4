/*
 * Shared declarations for the tiling code: enums for result, file-type, language and option codes,
 * and interfaces for background work, image providers, export, height adjustment and microscope
 * and autofocus hardware. It also holds structs whose field order sets their byte layout when
 * marshaled. Nothing here has a method body, so behaviour comes from the implementing types. The
 * pieces connect through their signatures: IHeightAdjuster.Do receives an IBackgroundWorker, each
 * image-provider interface extends IImageProvider and ICloneable, and FMIC_GeneralCallback passes
 * an EMicGeneralCallbackEventType together with a MIC_Data record by reference.
 */
using eTiling.Microscope;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace eTiling
{
	/// <summary>
	/// None is 0, so a field or array slot that was never assigned reads as None. That is how "no
	/// outcome yet" differs from Succeed, Failuer and Canceled.
	/// </summary>
	public enum BackgroundWorkerResults
	{
		None,
		Succeed,
		Failuer,
		Canceled
	}
	public enum CaptureSubDirectories
	{
		None,
		TimeFolder,
		PrifixFolder
	}
	/// <summary>
	/// Members are numbered in order from Undefine = 0, so Tdv is 4 and VK346 is 20. Inserting a
	/// member anywhere but the end renumbers every member after it, along with any integer that was
	/// stored or cast from these values.
	/// </summary>
	public enum FileTypes
	{
		Undefine,
		Jpeg,
		Tiff,
		Bitmap,
		Tdv,
		Tdr,
		Ols,
		Lext,
		Vk1,
		Vk3,
		Vk4,
		Vk6,
		Vk7,
		Frn,
		Zrp,
		Zon,
		VK48,
		VK64,
		VK672,
		VK128,
		VK346
	}
	public enum GrayScaleComponent
	{
		None,
		Avg,
		R,
		G,
		B,
		/// <summary>
		/// Luminance is an alias with the value 0, the same as None. A value of 0 compares equal to
		/// both names, and Enum.ToString may print either name, so code should not branch on the
		/// printed name.
		/// </summary>
		Luminance = None
	}
	/// <summary>
	/// Unknown is pinned to -1 so that Japanese starts at 0 and the other languages follow as 1 to
	/// 4. A default-initialised field therefore reads as Japanese, not Unknown.
	/// </summary>
	public enum LanguageTypes
	{
		Unknown = -1,
		Japanese,
		English,
		Korea,
		ZhHant,
		ZhHans
	}
	public struct ParamBackRemove
	{
		public int ObjectSize;
		public int ColorType;
	}
	/// <summary>
	/// The explicit values follow the TIFF/EXIF tag type codes used by GDI+ property items: 1 byte,
	/// 2 ASCII, 3 short, 4 long, 5 rational, 7 undefined, 9 signed long, 10 signed rational. Codes
	/// 6 and 8 have no member here, so casting them gives an unnamed enum value.
	/// </summary>
	public enum enPropertyItemType
	{
		TypeUnknown,
		TypeByte = 1,
		TypeASCII,
		TypeShort,
		TypeLong,
		TypeRational,
		TypeUndefined = 7,
		TypeSLong = 9,
		TypeSRational
	}
	/// <summary>
	/// The values are the TIFF ResolutionUnit codes, 2 for inch and 3 for centimetre. Code 1 has no
	/// member here.
	/// </summary>
	public enum enResolutionUnit
	{
		UnknownUnit,
		Inch = 2,
		Centimeter
	}
	public enum ControlAlign
	{
		Left,
		Right,
		HorizontalCenter,
		Top,
		Bottom,
		VerticalCenter
	}
	/// <summary>
	/// Work code gets progress, cancellation and UI marshalling only through this interface. The
	/// Invoke overloads take either an Action&lt;object&gt; with its argument or a parameterless
	/// MethodInvoker, and each comes in a BeginInvoke and an Invoke form.
	/// </summary>
	internal interface IBackgroundWorker
	{
		bool Canceled { get; }

		void ReportProgress(int percentProgress);

		void BeginInvoke(Action<object> workProc, object args);

		void BeginInvoke(System.Windows.Forms.MethodInvoker workProc);

		void Invoke(Action<object> workProc, object args);

		void Invoke(System.Windows.Forms.MethodInvoker workProc);
	}
	/// <summary>
	/// The numbering differs from FileTypes even where the names match. For example,
	/// (D3FileType)FileTypes.Tdv casts the value 4 and yields Vk4, not Tdv, so converting between
	/// the two enums must go by name rather than by cast.
	/// </summary>
	internal enum D3FileType
	{
		None,
		Tdv,
		Tdr,
		Vk3,
		Vk4,
		Lext,
		Ols,
		Frn,
		Zrp,
		Zon
	}
	/// <summary>
	/// Both = 3 equals D2 | D3 (1 | 2), so HasFlag(D2) and HasFlag(D3) are each true for Both. A
	/// value of 0 has no name.
	/// </summary>
	[Flags]
	internal enum FileOutputSelection
	{
		D2 = 1,
		D3,
		Both = 3
	}
	internal enum LiveWideVisionMatchingMethod
	{
		LineMatching,
		DetailMatchingQuick,
		DetailMatchingMiddle,
		DetailMatchingHi,
		Standard,
		Old,
		DetectOverlap,
		SearchTemplateArea
	}
}

namespace eTiling.ApplicationConfig
{
	internal interface ITilingConfig
	{
		string ApplicationTitle { get; }

		System.Drawing.Icon ApplicationIcon { get; }

		string ProfileMainIniFilePath { get; }

		string FocusCompositionIniFilePath { get; }

		string D2SaveFileDialogFilter { get; }

		string D2SaveInitialDirectory { get; }

		string D2SaveInitialFileName { get; }

		bool CameraModeOverlapEnabled { get; }

		string CameraModeLiveImageDefaultDir { get; }

		bool CameraModeCanCustomizeCaptureProperty { get; }

		FormCommonProperty.PropertyGroup[] PropertyFormDisabledGroups { get; }

		bool MicroscopeEnabled { get; }
	}
	internal interface ITilingFactory
	{
		FormExport CreateFormExport(System.Collections.ArrayList images, System.Collections.Generic.Dictionary<string, eTiling.Core.ImageProvider.IImageProvider> additionalProviders, MiraTo.Imaging.ScaleAppearance scaleAppear, string calibrationName, double sourceImageCalibration, string calibrationUnit);

		FormMain CreateFormMain();

		MiraTo.Imaging.MFocus.FormFocusComposite CreateFormFocusComposite(MiraTo.Camera.VcamHelperEx vcamHelper);
	}
}

namespace eTiling.AutoFocus
{
	/// <summary>
	/// The values are explicit and not contiguous (-1, 0, 1, 2, 10), so they cannot be treated as
	/// array indexes or a dense range. An unassigned value reads as None, not Dummy.
	/// </summary>
	public enum ModelOfAutoFocus
	{
		None = 0,
		VP_1 = 1,
		VP_5 = 2,
		AFC_6 = 10,
		Dummy = -1
	}
	/// <summary>
	/// Commands report success through their bool results rather than by throwing, and GetLocation
	/// returns its position only through the out parameter. IDisposable is inherited, so callers
	/// own disposal alongside Connect and Disconnect.
	/// </summary>
	internal interface IAutoFocusUnit : IDisposable
	{
		bool IsConnecting { get; }

		bool IsAFRecoveryZPos { get; }

		void Connect(AFCommunicationSetting setting);

		void Disconnect();

		bool DoAutoFocus();

		bool MoveAbs(decimal pos);

		bool GetLocation(out decimal pos);
	}
}

namespace eTiling.CaptureFileNames
{
	public interface ISampleFileNameCreator
	{
		string CreateSampleFileName(CaptureFileNameProperties prop);
	}
}

namespace eTiling.Core
{
	internal enum DivideType
	{
		Combined,
		Divided
	}
	internal interface ITilingComplementation
	{
		void ComplementImage(IntPtr pImage, IntPtr pMaskImage, System.Collections.Generic.IEnumerable<System.Drawing.Rectangle> imageBounds);

		void ComplementHeightImage(IntPtr pImageFloat, IntPtr pMaskImage, System.Collections.Generic.IEnumerable<System.Drawing.Rectangle> imageBounds);
	}
}

namespace eTiling.Core.FileExport
{
	internal interface IFileExport : IDisposable
	{
		void Do(string _fileName, System.Drawing.Rectangle _clippingRect);
	}
	internal enum ImageExportFormat
	{
		Vim,
		Bmp,
		Jpeg,
		Tiff,
		Frn
	}
}

namespace eTiling.Core.HeightAdjusting
{
	internal interface IHeightAdjuster
	{
		int ImageCount { get; }

		void Do(IBackgroundWorker bgw);
	}
	internal interface IImageChecker : IDisposable
	{
		bool CheckPoint(int _x, int _y);

		bool CheckImage(double _threshold);
	}
}

namespace eTiling.Core.ImageProvider
{
	/// <summary>
	/// The handle returned by GetColorImage is the value FreeColorImage takes back.
	/// CanProvideColorImage is checked before either call. The light, colour-light, height and
	/// thumbnail interfaces below repeat this get/free/can pattern for their own image kinds.
	/// </summary>
	internal interface IColorImageProvider : IImageProvider, ICloneable
	{
		bool CanProvideColorImage { get; }

		IntPtr GetColorImage();

		void FreeColorImage(IntPtr _hDib);
	}
	internal interface IColorLightImageProvider : IImageProvider, ICloneable
	{
		bool CanProvideColorLightImage { get; }

		IntPtr GetColorLightImage();

		void FreeColorLightImage(IntPtr _hDib);
	}
	/// <summary>
	/// ZCalibration and RealLowPos accompany the height image so that a consumer can turn its raw
	/// values into positions. Their units are not fixed by this interface.
	/// </summary>
	internal interface IHeightImageProvider : IImageProvider, ICloneable
	{
		double ZCalibration { get; }

		double RealLowPos { get; }

		bool CanProvideHeightImage { get; }

		IntPtr GetHeightImage();

		void FreeHeightImage(IntPtr _hDib);
	}
	internal interface ILightImageProvider : IImageProvider, ICloneable
	{
		bool CanProvideLightImage { get; }

		IntPtr GetLightImage();

		void FreeLightImage(IntPtr _hDib);
	}
	internal interface IThumbnailImageProvider : IImageProvider, ICloneable
	{
		bool CanProvideThumbnailImage { get; }

		IntPtr GetThumbnailImage();

		void FreeThumbnailImage(IntPtr _hDib);
	}
}

namespace eTiling.D2DrawFigure
{
	internal interface ID2DrawFigure
	{
		bool Enable { get; set; }

		void Draw(System.Drawing.Graphics g, double magnification, System.Drawing.Rectangle imageViewBounds);
	}
}

namespace eTiling.FileIO
{
	internal enum HeightDataEmptyValueMethod
	{
		Interpolated,
		LowestValue,
		ManualValue,
		/// <summary>
		/// LinearInterpolation is an alias for Interpolated and has the value 0. A default value,
		/// or either name, selects the same method.
		/// </summary>
		LinearInterpolation = Interpolated
	}
}

namespace eTiling.Imaging
{
	/// <summary>
	/// Pack = 1 removes all padding, so the marshaled size is 8 + 20×4 + 3×4 = 100 bytes with the
	/// double at offset 0. Under default packing the end would be padded to 104, which would shift
	/// anything read or written right after this block.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct Vk4ConditionBlock
	{
		public double ZLengthPerDigitF;

		public int Reserved1;

		public int ScanSize;

		public int NDFilter2;

		public int LUTApplied;

		public int UnitMode;

		public int Reserved2;

		public int WdrApplied;

		public int LensWorkingDistance;

		public int LinearHeightZero;

		public int CameraEdgeStrength;

		public int CameraLinearFilter;

		public int RpdPitchType;

		public int ZAxisModeOption;

		public int ZAxisModeApplied;

		public int HalogenNDFilter;

		public int PostProcessingFilter;

		public int PostProcessingFilterApplied;

		public int PseudoShapeFilter;

		public int PseudoShapeFilterApplied;

		public int PseudoShapeFilterRequired;

		public uint ActiveNumericalAperture;

		public uint BlackLevel;

		public uint Reserved3;
	}
	internal struct Vk4OffsetTable
	{
		public uint Reserved1;
	}
	internal enum VkImageType
	{
		ColorImage,
		ColorPeakImage,
		HeightImage,
		BrightnessImage
	}
	internal enum LextType
	{
		ColorLightHeight,
		LightHeight,
		/// <summary>
		/// Color is an alias for ColorLightHeight (0), so there are only two distinct values.
		/// </summary>
		Color = ColorLightHeight
	}
	/// <summary>
	/// There is no StructLayout attribute, so the C# default of sequential layout applies. int,
	/// short, short, int, int packs without gaps into 16 bytes, and reordering the fields changes
	/// that size.
	/// </summary>
	internal struct Vk3CombineBlock
	{
		public int Size;

		public short FileType;

		public short StageType;

		public int XPosition;

		public int YPosition;
	}
	/// <summary>
	/// Field order is the byte order under the default sequential layout, so fields must not be
	/// reordered, inserted or removed without changing the data this block is read from or written
	/// to.
	/// </summary>
	internal struct Vk3ConditionBlock
	{
		public int Size;

		public int Year;

		public int Month;

		public int Day;

		public int Hour;

		public int Minute;

		public int Second;

		public int DiffUTCByMinutes;

		public uint ImageAttributes;

		public uint UserInterfaceMode;

		public uint ColorCompositionMode;

		public uint NumLayer;

		public uint RunMode;

		public uint PeakMode;

		public uint Reserved1;

		public uint Quality;

		public int Distance;

		public int Pitch;

		public uint OpticalZoom;

		public uint NumLine;

		public uint Line0Pos;

		public uint Line1Pos;

		public uint Line2Pos;

		public uint Empty1;

		public uint LensMag;

		public uint PmtGainMode;

		public int PmtGain;

		public int PmtOffset;

		public uint NDFilter;

		public uint Empty2;

		public uint PersistCount;

		public uint ShutterSpeedMode;

		public uint ShutterSpeed;

		public uint WhiteBalanceMode;

		public uint WhiteBalanceRed;

		public uint WhiteBalanceBlue;

		public uint CameraGain;

		public uint PlaneCompensation;

		public uint XYLengthUnit;

		public uint ZLengthUnit;

		public uint XYDecimalPlace;

		public uint ZDecimalPlace;

		public uint XLengthPerPixel;

		public uint YLengthPerPixel;

		public uint ZLengthPerDigit;

		public int GSAmplitude;

		public int GSOffset;

		public int ResonantAmplitude;

		public int ResonantOffset;

		public int ResonantPhase;

		public uint LightFilterType;

		public int Empty3;

		/// <summary>
		/// A bool struct field marshals by default as a 4-byte Win32 BOOL. This keeps Gamma and the
		/// fields after it on the same 4-byte steps as the surrounding ints.
		/// </summary>
		public bool GammaReverse;

		public int Gamma;

		public int Offset;

		public int CCD_BW_Offset;

		public uint NumericalAparture;

		public uint HeadType;

		public int PmtGain2;

		public uint Empty4;

		public uint LensID;

		public uint LightLUTMode;

		public uint LightLUTIn0;

		public uint LightLUTOut0;

		public uint LightLUTIn1;

		public uint LightLUTOut1;

		public uint LightLUTIn2;

		public uint LightLUTOut2;

		public uint LightLUTIn3;

		public uint LightLUTOut3;

		public uint LightLUTIn4;

		public uint LightLUTOut4;

		public uint UpperPosition;

		public uint LowerPosition;

		public uint LightEffectiveBitDepth;

		public uint HeightEffectiveBitDepth;

		public int ResonantPhase2;

		public int FineMode;

		public int ColorSaturation;

		public int ColorBrightness;

		public int ColorContrast;

		public int ColorFilterSize;

		public int ViewerVersion1;

		public int ViewerVersion2;

		public int ViewerVersion3;

		public int ViewerVersion4;
	}
	internal struct Vk3ConditionBlock2
	{
		public int AnalyzerSavedOption;

		public int OfdMode;

		public int OfdAuto;

		public int LightOfdBrightness;

		public int LightOfdTexture;

		public int LightOfdContrast;

		public int LightOfdColor;

		public int LightOfdBrightness2;

		public int LightOfdTexture2;

		public int LightOfdContrast2;

		public int LightOfdColor2;

		public int LightOfdBrightness3;

		public int LightOfdTexture3;

		public int LightOfdContrast3;

		public int LightOfdColor3;

		public int ColorLightOfdBrightness;

		public int ColorLightOfdTexture;

		public int ColorLightOfdContrast;

		public int ColorLightOfdColor;

		public int ColorOfdBrightness;

		public int ColorOfdTexture;

		public int ColorOfdContrast;

		public int ColorOfdColor;

		public int LdicCompose;

		public int LdicMixture;

		public int LdicRange;

		public int LdicFilterType;

		public int Reserved2;

		public int Reserved3;

		public int FilmThickness;

		public int LayerAdjustFilter;

		public int Reserved4;

		public int Reserved5;

		public int Reserved6;

		public int Reserved7;

		public int FilmThicknessAuto;

		public int EnableFilmThicknessPreview;

		public int DistanceFixed;

		public int RedundantPeakElimination;

		public int OpticalAlignmentForFilm;

		public int NewFilmThicknessReady;

		public int Reserved8;
	}
	/// <summary>
	/// Three uints make a 12-byte header.
	/// </summary>
	internal struct Vk3Header
	{
		public uint Signature;

		public uint Version;

		public uint FileType;
	}
	/// <summary>
	/// The five int fields match the first 20 bytes of Vk3PaletteImageHeader, which adds palette
	/// data after them.
	/// </summary>
	internal struct Vk3ImageHeader
	{
		public int Width;

		public int Height;

		public int BitDepth;

		public int Compression;

		public int SizeByte;
	}
	/// <summary>
	/// 17 uint offsets make 68 bytes. Each field holds a position value, and a block is located by
	/// that value, not by its place in this table.
	/// </summary>
	internal struct Vk3OffsetTable
	{
		public uint SettingOffset;

		public uint ColorPeakOffset;

		public uint ColorLightOffset;

		public uint Light0Offset;

		public uint Light1Offset;

		public uint Light2Offset;

		public uint Height0Offset;

		public uint Height1Offset;

		public uint Height2Offset;

		public uint ColorPeakThumbnailOffset;

		public uint ColorThumbnailOffset;

		public uint LightThumbnailOffset;

		public uint HeightThumbnailOffset;

		public uint PatchWorkOffset;

		public uint LineMeasureOffset;

		public uint LineThicknessOffset;

		public uint StringDataOffset;
	}
	/// <summary>
	/// The bytes are stored blue, green, red with no padding, so each entry is 3 bytes.
	/// </summary>
	internal struct Vk3Palette
	{
		public byte B;

		public byte G;

		public byte R;
	}
	internal struct Vk3PaletteImageHeader
	{
		public int Width;

		public int Height;

		public int BitDepth;

		public int Compression;

		public int SizeByte;

		public uint PaletteRangeMin;

		public uint PaletteRangeMax;

		/// <summary>
		/// ByValArray inlines exactly 256 entries of 3 bytes, or 768 bytes, after the 28 bytes of
		/// header fields, giving 796 bytes in all. When marshaling to unmanaged memory, the array
		/// must hold 256 elements.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public Vk3Palette[] Palette;
	}
}

namespace eTiling.Microscope
{
	internal enum EMicGeneralCallbackEventType
	{
		eEventType_DataSet_PositionChanged,
		eEventType_RemCtrl_PositionChanged,
		eEventType_TriggerCapture,
		eEventType_XYStageLogicalLimitsReached,
		eEventType_ZDriveLogicalLimitsReached,
		eEventType_PFSStatusChanged,
		eEventType_HelpButtonClicked
	}
	/// <summary>
	/// MIC_Data is passed by ref, so a handler can read the changed data and write back to it. If
	/// this delegate is handed to unmanaged code, the managed instance must stay referenced for as
	/// long as the callback can fire.
	/// </summary>
	internal delegate void FMIC_GeneralCallback(EMicGeneralCallbackEventType eEventType, ref MIC_Data sDataChanged);
	/// <summary>
	/// Each voltage is exposed both as an int with int bounds and as a decimal "Real" form with
	/// decimal bounds. The unit string, decimal places, slider tick frequency and value-per-unit
	/// describe how to show it. IEpiLamp and IEpiApertureStop repeat this shape.
	/// </summary>
	internal interface IDiaLamp
	{
		bool DiaEnabled { get; }

		bool IsDiaLampOn { get; }

		int DiaVoltage { get; set; }

		decimal DiaVoltageReal { get; set; }

		int DiaVoltageLower { get; }

		decimal DiaVoltageLowerReal { get; }

		int DiaVoltageUpper { get; }

		decimal DiaVoltageUpperReal { get; }

		string DiaVoltageUnit { get; }

		int DiaVoltageDecimalPlaces { get; }

		int DiaVoltageSliderTickFrequency { get; }

		int DiaValuePerUnit { get; }

		event EventHandler DiaVoltageChanged;

		event EventHandler DiaLampStateChanged;

		void TurnOnDiaLamp();

		void TurnOffDiaLamp();

		void PresetDiaVoltage();

		void IncreaseDiaVoltage();

		void DecreaseDiaVoltage();
	}
	internal interface IEpiApertureStop
	{
		bool EpiASEnabled { get; }

		bool EpiASPresetEnabled { get; }

		int EpiAS { get; set; }

		decimal EpiASReal { get; set; }

		int EpiASLower { get; }

		decimal EpiASLowerReal { get; }

		int EpiASUpper { get; }

		decimal EpiASUpperReal { get; }

		string EpiASUnit { get; }

		int EpiASDecimalPlaces { get; }

		int EpiASSliderTickFrequency { get; }

		int EpiASValuePerUnit { get; }

		event EventHandler EpiASChanged;

		event EventHandler EpiASEnableChanged;

		void PresetEpiAS();

		void IncreaseEpiAS();

		void DecreaseEpiAS();
	}
	internal interface IEpiLamp
	{
		bool EpiEnabled { get; }

		bool IsEpiLampOn { get; }

		int EpiVoltage { get; set; }

		decimal EpiVoltageReal { get; set; }

		int EpiVoltageLower { get; }

		decimal EpiVoltageLowerReal { get; }

		int EpiVoltageUpper { get; }

		decimal EpiVoltageUpperReal { get; }

		string EpiVoltageUnit { get; }

		int EpiVoltageDecimalPlaces { get; }

		int EpiVoltageSliderTickFrequency { get; }

		int EpiValuePerUnit { get; }

		event EventHandler EpiVoltageChanged;

		event EventHandler EpiLampStateChanged;

		void TurnOnEpiLamp();

		void TurnOffEpiLamp();

		void PresetEpiVoltage();

		void IncreaseEpiVoltage();

		void DecreaseEpiVoltage();
	}
	internal interface IEpiShutter
	{
		bool EpiShutterEnabled { get; }

		bool IsEpiShutterOpend { get; }

		event EventHandler EpiShutterStateChanged;

		void OpenEpiShutter();

		void CloseEpiShutter();
	}
	internal interface IFilterBlockCassette
	{
		bool FBCassetteEnabled { get; }

		int FBCassettePosition { get; set; }

		FilterBlock[] FilterBlocks { get; }

		event EventHandler FBCassettePositionChanged;

		void ForwardFBCassette();

		void ReverseFBCassette();
	}
	/// <summary>
	/// Connect and Disconnect drive IsConnecting, and because IDisposable is inherited, the owner
	/// must also dispose the instance.
	/// </summary>
	internal interface IMicroscope : IDisposable
	{
		bool IsConnecting { get; }

		void Connect();

		void Disconnect();
	}
	internal interface IMicroscopeCalibrationManager
	{
		eTiling.Calibration.CalibrationItem[] Calibrations { get; }

		void SelectCalibration(string _name);
	}
	internal interface IMicroscopeListener
	{
		void Deconnected();

		void DepthOfFocusChanged(double _depthOfFocus);
	}
	internal interface INDFilter
	{
		bool NDFilterEnabled { get; }
	
		Transmissivity[] Transmissivities { get; }

		int Transmissivity { get; set; }

		event EventHandler NDFilterEnableChanged;

		event EventHandler NDFilterTransmissivityChanged;
	}
	internal interface INosepiece
	{
		bool NosepieceEnabled { get; }
	
		bool NosepieceControllable { get; }

		int NosepiecePosition { get; set; }
	
		Lens Lens { get; }
	
		Lens[] Lenses { get; }

		event EventHandler NosepiecePositionChanged;

		void ForwardNosepiece();

		void ReverseNosepiece();
	}
	internal interface IObservationModeSet
	{
		ObservationMode[] ObservationModeList { get; }

		int ObservationMode { get; set; }

		event EventHandler ObservationModeChanged;
	}
	internal interface IZDevice
	{
		bool ZDeviceEnabled { get; }

		bool IsZDeviceEscape { get; }
	}
	/// <summary>
	/// No field is a string, so CharSet has no effect on the layout. One ulong plus 39 ints is 164
	/// bytes, padded to 168 for the ulong's 8-byte alignment under default packing.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct MIC_Data
	{
		public ulong uiDataUsageMask;

		public int iZPOSITION;

		public int iZPOSITIONTolerance;

		public int iZPOSITIONSpeed;

		public int iXPOSITION;

		public int iYPOSITION;

		public int iXPOSITIONTolerance;

		public int iXPOSITIONSpeed;

		public int iYPOSITIONTolerance;

		public int iYPOSITIONSpeed;

		public int iZPIEZOPOSITION;

		public int iNOSEPIECE;

		public int iTURRET1POS;

		public int iTURRET1SHUTTER;

		public int iTURRET2POS;

		public int iTURRET2SHUTTER;

		public int iCONDENSER;

		public int iFILTERWHEEL_EXC;

		public int iFILTERWHEEL_BARRIER;

		public int iLIGHTPATH;

		public int iANALYZER;

		public int iSHUTTER_EPI;

		public int iSHUTTER_DIA;

		public int iSHUTTER_AUX;

		public int iDIALAMP_VOLTAGE;

		public int iDIALAMP_SWITCH;

		public int iDIALAMP_CTRLMODE;

		public int iINTENSILIGHT_POS;

		public int iINTENSILIGHT_SHUTTER;

		public int iPFS_SWITCH;

		public int iPFS_OFFSET;

		public int iPFS_STATUS;

		public int iTIRF_MIRROR;

		public int iTIRF_ANGLE;

		public int iOPTZOOM;

		public int iDIAFIELDSTOP;

		public int iAPERTURESTOP;

		public int iNDFILTER;

		public int iZEscape;

		public int iXYEscape;
	}
}
