/*
 * Declares managed views of dual COM interfaces so managed code can call a native component
 * through runtime callable wrappers; no method here has a managed body. The interfaces fall into
 * two groups. Element interfaces derive from bases such as _IDbElement, _IDeviceLink or the
 * accessory interfaces. Collection interfaces expose an enumerator and sometimes Add and Remove.
 * Items come out of collections through the enumerator marshaler, while FilterBlockData and
 * ObjectiveData structs go in by reference through Add or the property setter. Each call binds by
 * declaration order when early-bound and by DispId when late-bound, so both must match the native
 * type library.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Collections;
namespace TorsaTro {
	
	/// <summary>
	/// The GUID is the interface id used in QueryInterface when a wrapper is cast to this type, so
	/// a wrong value makes that cast fail at run time.
	/// </summary>
	[Guid("029CD889-4F5D-4B7C-A12C-3C5463AC3DC1")]
	[DefaultMember("Code")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface IDbFilterBlock : _IDbElement {
	
		/// <summary>
		/// Each non-collection interface here declares _OnStatusChanged at DispId 3 with one BSTR
		/// argument, so late-bound callers reach it the same way on all of them.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void _OnStatusChanged([In] [MarshalAs(UnmanagedType.BStr)] string strStatus);
	}
	
	/// <summary>
	/// IEnumerable is the managed base so foreach works over the wrapper, while Add and Remove
	/// change the native set.
	/// </summary>
	[Guid("74AE41DD-4F6A-40B2-AC6E-30361A6CA3F5")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
	[ComImport]
	public interface IDbFilterBlocks : IEnumerable {
	
		/// <summary>
		/// DispId -4 is the standard new-enum id; the custom marshaler wraps the native enumerator
		/// as an IEnumerator, and new hides IEnumerable.GetEnumerator so this marshaled version is
		/// the one called.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
	
		/// <summary>
		/// The int result and the index Remove accepts are both defined by the native side, so
		/// callers should not assume a zero or one base without checking it.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(32)]
		int Add([In] ref FilterBlockData pNewData);
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(33)]
		void Remove([In] int lIndex);
	}
	
	/// <summary>
	/// DefaultMember names Code as the member a late-bound caller gets when it invokes the object
	/// without naming a member.
	/// </summary>
	[Guid("29C5F645-840A-487F-AB19-E306973D4DD9")]
	[DefaultMember("Code")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface IDbObjective : _IDbElement {
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void _OnStatusChanged([In] [MarshalAs(UnmanagedType.BStr)] string strStatus);
	
		/// <summary>
		/// Getter and setter share DispId 37 because IDispatch separates them by property-get and
		/// property-put flags, not by id; SpecialName marks both as accessors.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(37)]
		ObjectiveData get_ObjectiveData();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(37)]
		void set_ObjectiveData([In] ref ObjectiveData pVal);
	
		/// <summary>
		/// Passes the objective values as seven scalars instead of one ObjectiveData struct, and
		/// early-bound calls pass them by position, so argument order must match the native
		/// signature.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(40)]
		void SetObjectiveData([In] int lObjectiveModel, [In] int lObjectiveType, [In] double dMagnification, [In] double dWorkingDistance, [In] double dNumericalAperture, [In] int lCondenserType, [In] int lDICPrismPosition);
	}
	
	/// <summary>
	/// Unlike IDbObjective, this derives from _IDeviceLink rather than _IDbElement and adds only
	/// the status callback.
	/// </summary>
	[Guid("2077315B-1C2B-422E-8355-376F7DB532BF")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface IDbObjectiveDic : _IDeviceLink {
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void _OnStatusChanged([In] [MarshalAs(UnmanagedType.BStr)] string strStatus);
	}
	
	/// <summary>
	/// Enumeration-only collection: unlike IDbObjectives it declares no Add or Remove, so items are
	/// read only through foreach.
	/// </summary>
	[Guid("E063359B-97AD-472A-A089-4F32DABB9F29")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface IDbObjectiveDics : IEnumerable {
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
	}
	
	[Guid("4667A60B-E710-4E47-A139-6686B8D194A6")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface IDbObjectiveModel : _IDeviceLink {
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void _OnStatusChanged([In] [MarshalAs(UnmanagedType.BStr)] string strStatus);
	}
	
	[Guid("7F23BB36-32A4-45C0-9E6E-C344DFC1B002")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface IDbObjectiveModels : IEnumerable {
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
	}
	
	[Guid("B5AB7334-ABBC-4094-BD44-C29F7D3631D5")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface IDbObjectiveType : _IDeviceLink {
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void _OnStatusChanged([In] [MarshalAs(UnmanagedType.BStr)] string strStatus);
	}
	
	[Guid("375F6905-A9EB-445B-B5C0-DF78C0A4F8C4")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface IDbObjectiveTypes : IEnumerable {
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
	}
	
	/// <summary>
	/// Same shape as IDbFilterBlocks but Add takes ObjectiveData; both collections put Add at
	/// DispId 32 and Remove at DispId 33.
	/// </summary>
	[Guid("2204072B-6007-4D6B-AB10-30B8EB6CD97E")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface IDbObjectives : IEnumerable {
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(32)]
		int Add([In] ref ObjectiveData pNewData);
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(33)]
		void Remove([In] int lIndex);
	}
	
	/// <summary>
	/// IDeviceClient is the base that the last interface below extends with its device commands.
	/// </summary>
	[Guid("1B52A395-B324-4054-B143-2F20C52EA5C4")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface IDeviceClient : _IDeviceLink {
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void _OnStatusChanged([In] [MarshalAs(UnmanagedType.BStr)] string strStatus);
	}
	
	[Guid("482F57C3-6D2F-43F2-BAB9-3B4AA2FF4ED6")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public partial interface IDiaLamp : IVolumeAccessory2 {
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void _OnStatusChanged([In] [MarshalAs(UnmanagedType.BStr)] string strStatus);
	
		/// <summary>
		/// Increase and Decrease sit at DispIds 22 and 23 here and in the aperture stop, the other
		/// lamp and INDFilter, so late-bound code can drive any of them by the same ids.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(22)]
		void Increase();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(23)]
		void Decrease();
	
		/// <summary>
		/// On and Off use DispIds 20 and 21, which IEpiShutter gives to Open and Close; an id only
		/// has meaning within its own interface.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(20)]
		void On();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(21)]
		void Off();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(32)]
		void SetVoltageForCamera();
	}
	
	[Guid("A5E747EF-C28B-4A9E-B3E9-BAC50A39227E")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public partial interface IEpiApertureStop : IVolumeAccessory {
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void _OnStatusChanged([In] [MarshalAs(UnmanagedType.BStr)] string strStatus);
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(22)]
		void Increase();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(23)]
		void Decrease();
	
		/// <summary>
		/// SetApertureDefaults takes no arguments, so the values it restores come entirely from the
		/// native implementation.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(30)]
		void SetApertureDefaults();
	}
	
	[Guid("05952D05-F83A-49CB-8BB8-DE0E625284BD")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public partial interface IEpiLamp : IVolumeAccessory2 {
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void _OnStatusChanged([In] [MarshalAs(UnmanagedType.BStr)] string strStatus);
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(22)]
		void Increase();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(23)]
		void Decrease();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(20)]
		void On();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(21)]
		void Off();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(32)]
		void SetVoltageForCamera();
	}
	
	[Guid("0C3DB625-1025-4E8B-B563-8D085C27C704")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public partial interface IEpiShutter : IShutterAccessory {
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void _OnStatusChanged([In] [MarshalAs(UnmanagedType.BStr)] string strStatus);
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(20)]
		void Open();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(21)]
		void Close();
	
		/// <summary>
		/// The timer is a plain 32-bit integer whose unit is set by the native shutter, not by this
		/// declaration.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(30)]
		void OpenWithTimer([In] int lTimer);
	}
	
	/// <summary>
	/// Unlike IDbFilterBlock, this derives from _IElement and makes Position the default member for
	/// late-bound access.
	/// </summary>
	[Guid("64BF7A79-8CF0-44E8-89A9-D0F8A3799FBA")]
	[DefaultMember("Position")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface IFilterBlock : _IElement {
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void _OnStatusChanged([In] [MarshalAs(UnmanagedType.BStr)] string strStatus);
	}
	
	[Guid("D2695568-651D-4AA8-9D88-B74FC2E878B5")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public partial interface IFilterBlockCassette : ITurretAccessory {
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void _OnStatusChanged([In] [MarshalAs(UnmanagedType.BStr)] string strStatus);
	
		/// <summary>
		/// Forward and Reverse reuse ids 22 and 23, the same numbers the volume interfaces give to
		/// Increase and Decrease.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(22)]
		void Forward();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(23)]
		void Reverse();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(31)]
		void EnableInterlock();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(32)]
		void DisableInterlock();
	}
	
	/// <summary>
	/// Unlike IDbFilterBlocks, this declares no Add or Remove, so it only enumerates.
	/// </summary>
	[Guid("BBF77FB4-8F04-425E-87AD-985B4B9481DF")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface IFilterBlocks : IEnumerable {
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
	}
	
	[Guid("42DCE3AB-488B-490A-83C2-00153CD925B2")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public partial interface INDFilter : IVolumeAccessory {
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void _OnStatusChanged([In] [MarshalAs(UnmanagedType.BStr)] string strStatus);
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(22)]
		void Increase();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(23)]
		void Decrease();
	}
	
	[Guid("712EC5D6-4EFA-4D5E-B5B3-01D8D2437DF7")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public partial interface INikonLv : IDeviceClient {
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void _OnStatusChanged([In] [MarshalAs(UnmanagedType.BStr)] string strStatus);
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(50)]
		void EnableBuzzer();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(51)]
		void DisableBuzzer();
	
		/// <summary>
		/// Strings cross as BSTRs: the marshaler turns the returned BSTR into a managed string and
		/// frees the native copy.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(52)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string ReadVersion();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(54)]
		void EnableSwitch();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(55)]
		void DisableSwitch();
	
		/// <summary>
		/// Returns EnumStatus rather than bool, so callers must compare against its members instead
		/// of testing truth.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(56)]
		EnumStatus IsBuzzerEnabled();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(57)]
		EnumStatus IsSwitchEnabled();
	
		/// <summary>
		/// SendData sends a command and returns nothing, while GetData returns the device reply as
		/// its return value.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(62)]
		void SendData([In] [MarshalAs(UnmanagedType.BStr)] string strCommand);
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(63)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetData([In] [MarshalAs(UnmanagedType.BStr)] string strCommand);
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(65)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string ReadChecksum();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(66)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string ReadProgramName();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(68)]
		void ClearSystemName();
	
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(69)]
		void ClearPassword();
	
		/// <summary>
		/// Gives the same kind of reply as GetData, but through the out BSTR pVal while the method
		/// itself returns void, which suits callers that can only take results through by-reference
		/// arguments.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(70)]
		void GetData2([In] [MarshalAs(UnmanagedType.BStr)] string strCommand, [MarshalAs(UnmanagedType.BStr)] out string pVal);
	}
}
