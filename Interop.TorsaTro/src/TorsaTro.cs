/*
 * Declares managed bindings for COM automation objects that control device accessories (lamps, an
 * aperture stop, a shutter, a filter-block cassette, a DIC prism) and a filter database, together
 * with the enums and structs they exchange. The classes and interfaces have no managed bodies. The
 * runtime routes each extern member to the COM object, and the DispId on that member is the number
 * late-bound callers use, so changing a DispId breaks dispatch. Creating one of the ComImport
 * classes with new asks COM for the object registered under its Guid. The collection interfaces
 * expose the standard enumerator id so foreach works over them, and the struct layouts must stay
 * byte-for-byte in step with the native side.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

namespace TorsaTro {

	[ComImport, Guid("4D8E961D-5593-4C7D-BB72-ABF66FADE539"), TypeLibType((short) 2), ClassInterface((short) 0)]
	public partial class DiaLampClass : DiaLamp, IDiaLamp {
		/// <summary>
		/// The runtime sends each call here to the COM object. _OnStatusChanged takes its status
		/// text as a BSTR at dispatch id 3, the same id it has on every class and interface here
		/// that declares it.
		/// </summary>
		[DispId(3)]
		public virtual extern void _OnStatusChanged([In, MarshalAs(UnmanagedType.BStr)] string strStatus);
		/// <summary>
		/// Increase and Decrease keep ids 22 and 23 on both lamp classes, the aperture stop and the
		/// DIC prism, so late-bound code can step any of them with the same two ids.
		/// </summary>
		[DispId(22)]
		public virtual extern void Increase();
		[DispId(23)]
		public virtual extern void Decrease();
		[DispId(20)]
		public virtual extern void On();
		[DispId(21)]
		public virtual extern void Off();
		/// <summary>
		/// Id 32 is unique only within a type: the cassette uses 32 for DisableInterlock and the Db
		/// collections use it for Add, so always read an id together with the type that declares
		/// it.
		/// </summary>
		[DispId(32)]
		public virtual extern void SetVoltageForCamera();
	}
	/// <summary>
	/// Sequential layout with Pack = 4 keeps the fields in declared order and aligns none past 4
	/// bytes. ElementPosition sits at offset 0 and the string pointer at offset 4, giving 8 bytes
	/// in a 32-bit process and 12 in a 64-bit one. Reordering or adding fields changes that layout.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	[Guid("9595F283-BF84-4E1A-8357-BE0EE3D1844C")]
	public struct ElementData {
		public int ElementPosition;
		/// <summary>
		/// Marshaled as a BSTR, the length-prefixed COM string, not as a plain character pointer.
		/// </summary>
		[MarshalAs(UnmanagedType.BStr)]
		public string ElementName;
	}
	[Guid("E9ABAA25-5229-4921-9A3C-04F3C46DE7C8")]
	public enum EnumAccessory {
		/// <summary>
		/// Values run from 1 to 12 with no zero member, so default(EnumAccessory) is not a named
		/// accessory.
		/// </summary>
		AccessoryNosepiece = 1,
		AccessoryEpiLamp = 2,
		AccessoryEpiLampVoltage = 3,
		AccessoryDiaLamp = 4,
		AccessoryDiaLampVoltage = 5,
		AccessoryFilterBlockCassette = 6,
		AccessoryEpiApertureStop = 7,
		AccessoryZDrive = 8,
		AccessoryDICPrism = 9,
		AccessoryDICPrismShift = 10,
		AccessoryNDFilter = 11,
		AccessoryEpiShutter = 12
	}
	[Guid("78AB405A-0C71-4024-8DC0-3757E2F843F4")]
	public enum EnumAf {
		/// <summary>
		/// Most enums here mark an unknown state with -1, but EnumFiberType, EnumLampType and
		/// EnumZDriveType use 0, so a check for unknown must compare with the named member, not a
		/// fixed number.
		/// </summary>
		AfUnknown = -1,
		AfWait = 1,
		AfRun = 2
	}
	[Guid("46958F10-8738-429D-BDE8-6224AC7B7E63")]
	public enum EnumAfObservationMode {
		AfObservationModeUnknown = -1,
		AfBF = 1,
		AfDF = 2,
		AfOPT1 = 3,
		AfOPT2 = 4
	}
	[Guid("318E8BA3-24D7-462F-9A5F-1607798EBA23")]
	public enum EnumAfRecipeMode {
		AfRecipeUnknown = -1,
		/// <summary>
		/// Recipe N is stored as N - 1: AfRecipe01 is 0 and AfRecipe10 is 9.
		/// </summary>
		AfRecipe01 = 0,
		AfRecipe02 = 1,
		AfRecipe03 = 2,
		AfRecipe04 = 3,
		AfRecipe05 = 4,
		AfRecipe06 = 5,
		AfRecipe07 = 6,
		AfRecipe08 = 7,
		AfRecipe09 = 8,
		AfRecipe10 = 9
	}
	[Guid("AAEECE69-E99B-487C-BC0B-D01EDB274CCA")]
	public enum EnumAfSearch {
		AfSearchUnknown = -1,
		AfSearchMode1 = 1,
		AfSearchMode2 = 2
	}
	[Guid("C8D8E456-4065-47E3-86CE-28E891AF602F")]
	public enum EnumAfStatus {
		AfStatusUnknown = -1,
		AfStatusJustFocus = 1,
		AfStatusUnderFocus = 2,
		AfStatusOverFocus = 3,
		AfStatusOutOfRange = 9
	}
	[Guid("1ADE81CE-346E-4B89-A722-0BA3B7073F0D")]
	public enum EnumController {
		ControllerUnknown = -1,
		LV_Controller = 1,
		E_Controller = 2,
		AF_Controller = 3,
		/// <summary>
		/// Alias with the same value 3 as AF_Controller. ToString on 3 may return either name, so
		/// compare values, not names.
		/// </summary>
		enumControllerAF6000 = AF_Controller
	}
	[Guid("812A5D59-50ED-4332-81E3-CF774AF0C451")]
	public enum EnumDICPosition {
		DICPositionUnknown = -1,
		DICPositionA = 1,
		DICPositionB = 2
	}
	[Guid("330E1DDC-D87C-4A94-84FD-07AA036CF7E7")]
	public enum EnumEpiDiaLampMode {
		EpiDiaLampModeUnknown = -1,
		/// <summary>
		/// EpiEnable (1) and DiaEnable (2) add up to EpiDiaEnable (3), and EpiDiaDisable is 0, so
		/// the values read like a two-bit set even though the enum has no Flags attribute.
		/// </summary>
		EpiDiaDisable = 0,
		EpiEnable = 1,
		DiaEnable = 2,
		EpiDiaEnable = 3
	}
	[Guid("A34A8816-7A8F-40A1-99DD-D02A1D081BFF")]
	public enum EnumFiberType {
		FiberTypeUnknown = 0,
		FiberTypeExfo = 3,
		FiberTypeBellerio = 4
	}
	[Guid("CB359DB3-6746-4FD0-B8A2-38D659DBEE46")]
	public enum EnumFilterType {
		FilterUnknown = -1,
		FilterNotMounted = 0,
		ExcitationFilter = 1,
		BarrierFilter = 2,
		DichroicMirror = 3,
		FilterBlock = 4
	}
	[Guid("67463BD9-E081-4AD5-9147-B69D7EA9AAC8")]
	public enum EnumInterlockMode {
		InterlockUnknown = -1,
		InterlockDisabled = 0,
		InterlockEnabled = 1
	}
	[Guid("0CF46113-5C70-4424-BBB1-563FDC252ACB")]
	public enum EnumLampPresets {
		LampPresetsUnknown = -1,
		/// <summary>
		/// The nine presets form a grid: value = 3 × Epi index + Dia index, with Epi ordered On,
		/// None, Off and Dia ordered None, Off, On. For example, EpiOffDiaOn is 3 × 2 + 2 = 8.
		/// </summary>
		LampPresetsEpiOnDiaNone = 0,
		LampPresetsEpiOnDiaOff = 1,
		LampPresetsEpiOnDiaOn = 2,
		LampPresetsEpiNoneDiaNone = 3,
		LampPresetsEpiNoneDiaOff = 4,
		LampPresetsEpiNoneDiaOn = 5,
		LampPresetsEpiOffDiaNone = 6,
		LampPresetsEpiOffDiaOff = 7,
		LampPresetsEpiOffDiaOn = 8
	}
	[Guid("3B745C2A-EA7A-446A-9BD9-1103B7AB56CD")]
	public enum EnumLampType {
		LampTypeUnknown = 0,
		LampTypeInternal = 1,
		LampTypeOutside = 2,
		LampTypeLED = 5,
		/// <summary>
		/// These aliases share values with LampTypeUnknown (0) and LampTypeInternal (1). No member
		/// has value 3 or 4.
		/// </summary>
		enumLampTypeNone = LampTypeUnknown,
		enumLampTypePreCenter = LampTypeInternal
	}
	[Guid("20DB7939-4BB3-49CD-BB8D-A5F56D2F336E")]
	public enum EnumLimitation {
		LimitationUnknown = -1,
		LimitationNone = 0,
		LimitationLower = 1,
		LimitationUpper = 2,
		LimitationError = 3
	}
	[Guid("E417196A-2EC2-4713-94A5-BAB945959FCE")]
	public enum EnumNosepieceControl {
		NosepieceControlUnknown = -1,
		NosepieceControlNone = 1,
		ZLimit = 2,
		Skip = 3,
		ZLimitAndSkip = 4
	}
	[Guid("028CCD93-EFA0-468E-B93C-C13E7A320FBE")]
	public enum EnumObservationMode {
		ObservationModeUnknown = -1,
		ObservationModeNone = 0,
		BrightField = 1,
		DarkField = 2,
		DIC = 3,
		Fluorescence1 = 4,
		Fluorescence2 = 5,
		/// <summary>
		/// No member has value 6, so ObservationMode1 is 7 and ObservationMode6 is 12. Code that
		/// converts between this enum and a counter must not assume a contiguous range.
		/// </summary>
		ObservationMode1 = 7,
		ObservationMode2 = 8,
		ObservationMode3 = 9,
		ObservationMode4 = 10,
		ObservationMode5 = 11,
		ObservationMode6 = 12
	}
	[Guid("10D9C7F8-7B7E-4A8A-9939-2141901AF176")]
	public enum EnumOptionalObservationMode {
		OptionalObservationModeUnknown = -1,
		OptionalObservationModeNone = 0,
		/// <summary>
		/// Modes come in EpiDia/Epi pairs, with the EpiDia form odd and the Epi form the next even
		/// number (DICEpiDia 5, DICEpi 6). OptionalObservationDia (11) has no pair.
		/// </summary>
		BrightFieldEpiDia = 1,
		BrightFieldEpi = 2,
		DarkFieldEpiDia = 3,
		DarkFieldEpi = 4,
		DICEpiDia = 5,
		DICEpi = 6,
		Fluorescence1EpiDia = 7,
		Fluorescence1Epi = 8,
		Fluorescence2EpiDia = 9,
		Fluorescence2Epi = 10,
		OptionalObservationDia = 11,
		/// <summary>
		/// These names alias DICEpi (6) and DICEpiDia (5) and add no new values.
		/// </summary>
		enumOptionalObsModeDIC = DICEpi,
		enumOptionalObsModeDIC2P = DICEpiDia
	}
	[Guid("DA71811A-45D4-4883-A254-37527E3C3DAE")]
	public enum EnumSearchMode {
		AfSearchModeUnknown = -1,
		AfSearchModeWait = 0,
		AfSearchModeUp = 1,
		AfSearchModeUpDown = 2
	}
	[Guid("0C6D4C27-2533-4A5B-8951-A151840CFC3C")]
	public enum EnumSpeed {
		SpeedUnknown = -1,
		/// <summary>
		/// The digit in each name equals its value, from Speed0 = 0 to Speed7 = 7.
		/// </summary>
		Speed0 = 0,
		Speed1 = 1,
		Speed2 = 2,
		Speed3 = 3,
		Speed4 = 4,
		Speed5 = 5,
		Speed6 = 6,
		Speed7 = 7
	}
	[Guid("4EF3009A-7E5F-4705-9839-EA12E7F19881")]
	public enum EnumStatus {
		StatusUnknown = -1,
		StatusFalse = 0,
		StatusTrue = 1,
		/// <summary>
		/// The ON/OFF names alias StatusTrue and StatusFalse and share their values.
		/// </summary>
		enumStatusOFF = StatusFalse,
		enumStatusON = StatusTrue
	}
	[Guid("8F729E94-7E9B-4A94-990F-F6BB7A4C1129")]
	public enum EnumTolerance {
		ToleranceUnknown = -1,
		/// <summary>
		/// Offset by one like the recipe enum: Tolerance1 is 0 and Tolerance10 is 9.
		/// </summary>
		Tolerance1 = 0,
		Tolerance2 = 1,
		Tolerance3 = 2,
		Tolerance4 = 3,
		Tolerance5 = 4,
		Tolerance6 = 5,
		Tolerance7 = 6,
		Tolerance8 = 7,
		Tolerance9 = 8,
		Tolerance10 = 9
	}
	[Guid("8B7001FE-486A-43EA-ACEB-03CE67E40DBF")]
	public enum EnumTransmission {
		TransmissionUnknown = -1,
		/// <summary>
		/// The values are not consecutive (0, 3, 6, 12, 25, 50, 100). Adding 1 to a value lands on
		/// undefined values, so step through the declared members instead.
		/// </summary>
		Transmission0 = 0,
		Transmission1 = 3,
		Transmission2 = 6,
		Transmission3 = 12,
		Transmission4 = 25,
		Transmission5 = 50,
		Transmission6 = 100
	}
	[Guid("3FCD39F1-30B9-4CC1-8DB3-1E9426369C0C")]
	public enum EnumZDriveType {
		ZDriveTypeUnknown = 0,
		ZDriveTypeIMA_FMA = 1,
		ZDriveTypeModuleAF = 2
	}
	/// <summary>
	/// Unlike the other enums, this one has no Guid. Every value is negative, as a failing HRESULT
	/// is, and the codes fall into blocks whose bases are 100 apart.
	/// </summary>
	public enum Enum_BellerioLvError {
		/// <summary>
		/// The device block starts here and counts up by one through NIKONLV_ERROR_NODEVICES at
		/// -536214336.
		/// </summary>
		NIKONLV_DEVICE_ERROR_BASE = -536214352,
		NIKONLV_ERROR_DRIVER = -536214351,
		NIKONLV_ERROR_TRANSFER = -536214350,
		NIKONLV_ERROR_BUSY = -536214349,
		NIKONLV_ERROR_OVERFLOW = -536214348,
		NIKONLV_ERROR_BADRESPONSE = -536214347,
		NIKONLV_ERROR_DEVICE = -536214346,
		NIKONLV_ERROR_PORTTIMEOUT = -536214345,
		NIKONLV_ERROR_NOTCONNECTED = -536214344,
		NIKONLV_ERROR_NODEVICE = -536214343,
		NIKONLV_ERROR_INVALIDCMD = -536214342,
		NIKONLV_ERROR_INVALIDARG = -536214341,
		NIKONLV_ERROR_NOACCESSORY = -536214340,
		NIKONLV_ERROR_SENDOVERFLOW = -536214339,
		NIKONLV_ERROR_UNSAFE = -536214338,
		NIKONLV_ERROR_TRANSMITFAIL = -536214337,
		NIKONLV_ERROR_NODEVICES = -536214336,
		/// <summary>
		/// The next block starts 100 higher than the device base (-536214352 + 100 = -536214252),
		/// and its members count up by one to -536214246.
		/// </summary>
		NIKONLV_DATABASE_ERROR_BASE = -536214252,
		NIKONLV_ERROR_NOTCUSTOM = -536214251,
		NIKONLV_ERROR_DATABASEFULL = -536214250,
		NIKONLV_ERROR_CONSTANT = -536214249,
		NIKONLV_ERROR_BADPOSITION = -536214248,
		NIKONLV_ERROR_BADCODE = -536214247,
		NIKONLV_ERROR_NOTMOUNTED = -536214246,
		/// <summary>
		/// Two more blocks start at -536214152 and -536214052, each another 100 higher.
		/// </summary>
		NIKONLV_ERROR_DIRECTSHOW = -536214152,
		NIKONLV_ERROR_INVALID_FORMAT = -536214151,
		NIKONLV_ERROR_GET_IMAGESIZE = -536214150,
		NIKONLV_ERROR_GET_IMAGE = -536214149,
		NIKONLV_ERROR_GRAPH_RUNNING = -536214148,
		NIKONLV_ERROR_INVALID_HANDLE = -536214052,
		NIKONLV_ERROR_CREATE_FILE = -536214051
	}
	[ComImport, Guid("3AE83DE1-2AF8-4215-BE75-71FD9D324E9B"), TypeLibType((short) 2), ClassInterface((short) 0)]
	public partial class EpiApertureStopClass : EpiApertureStop, IEpiApertureStop {
		/// <summary>
		/// Uses the same Increase and Decrease ids as the lamps. SetApertureDefaults at id 30 is
		/// the only member outside that shared set.
		/// </summary>
		[DispId(3)]
		public virtual extern void _OnStatusChanged([In, MarshalAs(UnmanagedType.BStr)] string strStatus);
		[DispId(22)]
		public virtual extern void Increase();
		[DispId(23)]
		public virtual extern void Decrease();
		[DispId(30)]
		public virtual extern void SetApertureDefaults();
	}
	[ComImport, Guid("F5481148-DE7C-4DBA-A432-C761C6339B00"), TypeLibType((short) 2), ClassInterface((short) 0)]
	public partial class EpiLampClass : EpiLamp, IEpiLamp {
		/// <summary>
		/// The member list and dispatch ids match DiaLampClass one for one, so code written against
		/// one lamp's ids works unchanged on the other.
		/// </summary>
		[DispId(3)]
		public virtual extern void _OnStatusChanged([In, MarshalAs(UnmanagedType.BStr)] string strStatus);
		[DispId(22)]
		public virtual extern void Increase();
		[DispId(23)]
		public virtual extern void Decrease();
		[DispId(20)]
		public virtual extern void On();
		[DispId(21)]
		public virtual extern void Off();
		[DispId(32)]
		public virtual extern void SetVoltageForCamera();
	}
	[ComImport, Guid("58343FAD-ACC0-449D-B82E-2E0875F46591"), TypeLibType((short) 2), ClassInterface((short) 0)]
	public partial class EpiShutterClass : EpiShutter, IEpiShutter {
		[DispId(3)]
		public virtual extern void _OnStatusChanged([In, MarshalAs(UnmanagedType.BStr)] string strStatus);
		/// <summary>
		/// Open and Close take ids 20 and 21, the ids the lamps use for On and Off.
		/// </summary>
		[DispId(20)]
		public virtual extern void Open();
		[DispId(21)]
		public virtual extern void Close();
		[DispId(30)]
		public virtual extern void OpenWithTimer([In] int lTimer);
	}
	[ComImport, ClassInterface((short) 0), Guid("6BAB6C19-4BB2-4063-82B5-F44C958EC878"), TypeLibType((short) 2)]
	public partial class FilterBlockCassetteClass : FilterBlockCassette, IFilterBlockCassette {
		[DispId(3)]
		public virtual extern void _OnStatusChanged([In, MarshalAs(UnmanagedType.BStr)] string strStatus);
		/// <summary>
		/// Forward and Reverse take ids 22 and 23, the ids other accessories use for Increase and
		/// Decrease.
		/// </summary>
		[DispId(22)]
		public virtual extern void Forward();
		[DispId(23)]
		public virtual extern void Reverse();
		[DispId(31)]
		public virtual extern void EnableInterlock();
		[DispId(32)]
		public virtual extern void DisableInterlock();
	}
	/// <summary>
	/// DefaultMember names Position as the member a late-bound caller reaches when it names none,
	/// such as an InvokeMember call with an empty name.
	/// </summary>
	[ComImport, Guid("6892031F-DC07-4667-A4DA-C30D6D54F5FA"), ClassInterface((short) 0), TypeLibType((short) 2), DefaultMember("Position")]
	public class FilterBlockClass : FilterBlock, IFilterBlock {
		[DispId(3)]
		public virtual extern void _OnStatusChanged([In, MarshalAs(UnmanagedType.BStr)] string strStatus);
	}
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	[Guid("BF4DF32B-45B6-46FB-AD15-68DC782485F5")]
	public struct FilterBlockData {
		/// <summary>
		/// With Pack = 4, Composition starts right after ElementData's 8 or 12 bytes, because no
		/// member is aligned past 4.
		/// </summary>
		public ElementData Element;
		public CompositionData Composition;
	}
	[ComImport, TypeLibType((short) 2), ClassInterface((short) 0), Guid("DEE8D261-66BA-4A91-B19F-F07E21A53E51")]
	public class FilterBlocksClass : FilterBlocks, IFilterBlocks, IEnumerable {
		/// <summary>
		/// Dispatch id -4 is the standard DISPID_NEWENUM. The custom marshaler wraps the returned
		/// IEnumVARIANT in an IEnumerator, which lets foreach walk the collection. Items arrive as
		/// object and must be cast.
		/// </summary>
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public virtual extern IEnumerator GetEnumerator();
	}
	/// <summary>
	/// TypeLibType 4160 is FDispatchable plus FDual, so the interface is reachable through both its
	/// vtable and IDispatch.
	/// </summary>
	[ComImport, Guid("40FCAC43-8012-4FDF-9083-D29B4372FC80"), TypeLibType((short) 4160)]
	public interface IDICPrism : IVolumeAccessory {
		/// <summary>
		/// Inherited members are redeclared with new because a COM import interface gets vtable
		/// slots only for members it lists, in declaration order. Removing or reordering them
		/// shifts every later slot.
		/// </summary>
		[DispId(3)]
		new void _OnStatusChanged([In, MarshalAs(UnmanagedType.BStr)] string strStatus);
		[DispId(22)]
		new void Increase();
		[DispId(23)]
		new void Decrease();
		[DispId(31)]
		void GoOutOfPosition();
		/// <summary>
		/// Returns the calibration as the same int type that SetDicCalibration takes.
		/// </summary>
		[DispId(225)]
		int ReadDicCalibration();
		[DispId(226)]
		void AdjustDicCalibration();
		[DispId(227)]
		void InitializeDicCalibration();
		[DispId(228)]
		void SetDicCalibration([In] int lValue);
	}
	[ComImport, TypeLibType((short) 4160), Guid("C64C5896-AF8D-4520-B67F-E2C284A17015")]
	public interface IDatabase : _IDeviceLink {
		[DispId(3)]
		new void _OnStatusChanged([In, MarshalAs(UnmanagedType.BStr)] string strStatus);
	}
	/// <summary>
	/// DefaultMember marks Code as the member used for late-bound access that names no member. The
	/// dichroic mirror and excitation filter interfaces have the same shape.
	/// </summary>
	[ComImport, TypeLibType((short) 4160), DefaultMember("Code"), Guid("1B069B84-282E-42EF-A0AA-0338C9C7B654")]
	public interface IDbBarrierFilter : _IDbElement {
		[DispId(3)]
		new void _OnStatusChanged([In, MarshalAs(UnmanagedType.BStr)] string strStatus);
	}
	[ComImport, Guid("7FC48C7D-6C9F-4EE4-8EA5-F6A5C695410E"), TypeLibType((short) 4160)]
	public interface IDbBarrierFilters : IEnumerable {
		/// <summary>
		/// new hides IEnumerable.GetEnumerator, so this declaration, with id -4 and the enumerator
		/// marshaler, is the one used for the COM call.
		/// </summary>
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
		/// <summary>
		/// The struct is passed by reference but marked [In], so it is marshaled only toward the
		/// object and any change the object makes is not copied back.
		/// </summary>
		[DispId(32)]
		int Add([In] ref ElementData pNewData);
		[DispId(33)]
		void Remove([In] int lIndex);
	}
	[ComImport, DefaultMember("Code"), TypeLibType((short) 4160), Guid("E6FCB965-784B-4F18-9296-91AE9849D93C")]
	public interface IDbDichroicMirror : _IDbElement {
		[DispId(3)]
		new void _OnStatusChanged([In, MarshalAs(UnmanagedType.BStr)] string strStatus);
	}
	/// <summary>
	/// Same three members and ids as IDbBarrierFilters: the enumerator at -4, Add at 32 and Remove
	/// at 33.
	/// </summary>
	[ComImport, Guid("17E1D932-1A32-4716-91C6-A4F4195AD69D"), TypeLibType((short) 4160)]
	public interface IDbDichroicMirrors : IEnumerable {
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
		[DispId(32)]
		int Add([In] ref ElementData pNewData);
		[DispId(33)]
		void Remove([In] int lIndex);
	}
	[ComImport, TypeLibType((short) 4160), Guid("1F84AA44-74C7-4C77-A98D-AAE194BFC2FE"), DefaultMember("Code")]
	public interface IDbExcitationFilter : _IDbElement {
		[DispId(3)]
		new void _OnStatusChanged([In, MarshalAs(UnmanagedType.BStr)] string strStatus);
	}
	/// <summary>
	/// Same three members and ids as the other Db collections, so one loop over id -4 serves all
	/// three.
	/// </summary>
	[ComImport, Guid("5224855F-17CF-4B8B-8D4A-096DEF8A1028"), TypeLibType((short) 4160)]
	public interface IDbExcitationFilters : IEnumerable {
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
		[DispId(32)]
		int Add([In] ref ElementData pNewData);
		[DispId(33)]
		void Remove([In] int lIndex);
	}
}
