/*
 * Declares COM-imported classes, with no managed method bodies, plus one record type that the
 * objective class reads and writes. Creating any of these classes with new asks the COM runtime
 * for the coclass under its Guid, which FCanCreate marks as creatable. Each extern InternalCall
 * method is forwarded to that COM object, and a failing HRESULT comes back as an exception.
 * Managed strings are converted to BSTRs for the call, enums travel as their integer values, and
 * out parameters are copied back only after the native call returns. No managed state is kept, so
 * any state lives in the COM objects.
 */
namespace TorsaTro {
    using System;
    
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("DB3D3ADF-C358-4A0C-9CDD-5E947310C788")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public partial class NosepieceClass : INosepiece, Nosepiece {
        
        /// <summary>
        /// The managed string is copied into a newly allocated BSTR for the call and released
        /// afterwards, and a null string is passed as a null BSTR. DispId 3 belongs to this class's
        /// own dispatch interface, so the same number on the other classes here does not clash.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern void _OnStatusChanged([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strStatus);
        
        /// <summary>
        /// Takes no input and returns nothing. A failing HRESULT from the COM object is raised as
        /// an exception rather than returned, so callers see a failure only through try/catch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        public virtual extern void Forward();
        
        /// <summary>
        /// DispId 23 pairs with 22 on Forward. Late-bound callers invoke members by these numbers,
        /// so renumbering either one would send IDispatch calls to a different member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        public virtual extern void Reverse();
        
        /// <summary>
        /// The wrapper holds no flag for this setting. Enabling or disabling only changes whatever
        /// the COM object keeps, and this class offers no member that reads it back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        public virtual extern void EnableInterlock();
        
        /// <summary>
        /// Counterpart of EnableInterlock at DispId 32. Calling it twice in a row is passed to the
        /// COM object unchanged, because nothing here checks the current state first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(32)]
        public virtual extern void DisableInterlock();
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("FF503DBE-D320-4074-9816-F97F9F1C6215")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public partial class NikonLvClass : INikonLv, NikonLv {
        
        /// <summary>
        /// Status text passed as an input-only BSTR. The string is not copied back, so changes made
        /// on the native side are not visible to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern void _OnStatusChanged([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strStatus);
        
        /// <summary>
        /// Sets a state that IsBuzzerEnabled at DispId 56 reads back as an EnumStatus. The wrapper
        /// does not cache it, so each read is a fresh call into the COM object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(50)]
        public virtual extern void EnableBuzzer();
        
        /// <summary>
        /// Counterpart of EnableBuzzer. A following IsBuzzerEnabled call is the only way shown here
        /// to confirm the change.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(51)]
        public virtual extern void DisableBuzzer();
        
        /// <summary>
        /// The returned BSTR is converted to a managed string and the native copy is freed by the
        /// marshaler. A null BSTR comes back as null, so callers should check before using the
        /// text.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(52)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string ReadVersion();
        
        /// <summary>
        /// Sets the state that IsSwitchEnabled at DispId 57 reports.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(54)]
        public virtual extern void EnableSwitch();
        
        /// <summary>
        /// Counterpart of EnableSwitch, with no argument and no result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(55)]
        public virtual extern void DisableSwitch();
        
        /// <summary>
        /// EnumStatus is marshaled as its integer value. A number the enum does not name still
        /// arrives unchanged as that enum type, so switch statements over the result need a default
        /// branch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(56)]
        public virtual extern EnumStatus IsBuzzerEnabled();
        
        /// <summary>
        /// Reads the switch state as EnumStatus from the COM object on every call. No value is
        /// stored on the managed side between calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(57)]
        public virtual extern EnumStatus IsSwitchEnabled();
        
        /// <summary>
        /// Sends the command string one way, with no result. GetData and GetData2 take the same
        /// kind of command string when a reply is needed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(62)]
        public virtual extern void SendData([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strCommand);
        
        /// <summary>
        /// The command goes in as a BSTR and the reply comes back as the [retval] BSTR, converted
        /// to a managed string. For the same command, GetData2 delivers the reply through an out
        /// parameter instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(63)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetData([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strCommand);
        
        /// <summary>
        /// Returns a BSTR converted to a managed string. The text is passed through as it is, with
        /// no parsing or checking on the managed side.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(65)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string ReadChecksum();
        
        /// <summary>
        /// Same marshaling as ReadVersion: one BSTR result that becomes a managed string or null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(66)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string ReadProgramName();
        
        /// <summary>
        /// Takes no arguments. Whatever it clears is held by the COM object, and nothing on the
        /// managed side changes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(68)]
        public virtual extern void ClearSystemName();
        
        /// <summary>
        /// Takes no arguments and returns nothing. Success is shown only by the absence of an
        /// exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(69)]
        public virtual extern void ClearPassword();
        
        /// <summary>
        /// Unlike GetData, the reply arrives in the out parameter pVal. The marshaler turns the
        /// callee's BSTR into a managed string and frees it after a successful return. If the call
        /// throws, the caller has no usable value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(70)]
        public virtual extern void GetData2([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strCommand, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pVal);
    }
    
    /// <summary>
    /// Coclass for preset storage, created by its Guid. Its members fall into Read, Set, Adjust and
    /// Initialize groups for memorized, user and default presets. The Ex forms add an observation
    /// mode and an objective position to the accessory key.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("792D4C23-39C9-46C9-A664-D9D5A552EA9D")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public class PresetsClass : IPresets, Presets {
        
        /// <summary>
        /// Same BSTR in-marshaling as the other classes' _OnStatusChanged. DispId 3 here is scoped
        /// to this class's own interface.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern void _OnStatusChanged([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strStatus);
        
        /// <summary>
        /// The observation mode is passed by value as its integer. Values outside the named enum
        /// members reach the COM object unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(30)]
        public virtual extern void ApplyPresets([System.Runtime.InteropServices.InAttribute()] EnumObservationMode ObservationMode);
        
        /// <summary>
        /// Keyed by accessory, observation mode and objective position. The double is the method's
        /// [retval], so it comes back as the return value rather than through an out parameter.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        public virtual extern double ReadMemorizedPresets([System.Runtime.InteropServices.InAttribute()] EnumAccessory Accessory, [System.Runtime.InteropServices.InAttribute()] EnumObservationMode ObservationMode, [System.Runtime.InteropServices.InAttribute()] int ObjectivePosition);
        
        /// <summary>
        /// Takes only the accessory. AdjustMemorizedPresetsEx at DispId 42 takes the same accessory
        /// plus a mode and an objective position.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(32)]
        public virtual extern void AdjustMemorizedPresets([System.Runtime.InteropServices.InAttribute()] EnumAccessory Accessory);
        
        /// <summary>
        /// Accessory-only form. InitializeMemorizedPresetsEx at DispId 43 adds the mode and
        /// position arguments.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(33)]
        public virtual extern void InitializeMemorizedPresets([System.Runtime.InteropServices.InAttribute()] EnumAccessory Accessory);
        
        /// <summary>
        /// Writes one double for an accessory with no mode or position argument.
        /// SetMemorizedPresetsEx is the form that takes both explicitly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(34)]
        public virtual extern void SetMemorizedPresets([System.Runtime.InteropServices.InAttribute()] EnumAccessory Accessory, [System.Runtime.InteropServices.InAttribute()] double dValue);
        
        /// <summary>
        /// Returns two results through out parameters, which are filled only after the native call
        /// succeeds. SetPresetModes at DispId 36 takes the same three values as inputs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(35)]
        public virtual extern void ReadPresetModes([System.Runtime.InteropServices.InAttribute()] EnumObservationMode ObservationMode, out EnumOptionalObservationMode pOptionalObservationMode, out EnumStatus pInterlock);
        
        /// <summary>
        /// Input mirror of ReadPresetModes. Passing the values just read writes back the same three
        /// values for that observation mode.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(36)]
        public virtual extern void SetPresetModes([System.Runtime.InteropServices.InAttribute()] EnumObservationMode ObservationMode, [System.Runtime.InteropServices.InAttribute()] EnumOptionalObservationMode OptionalObservationMode, [System.Runtime.InteropServices.InAttribute()] EnumStatus Interlock);
        
        /// <summary>
        /// Reads one EnumInterlockMode per accessory as the return value. SetInterlockMode at
        /// DispId 38 writes the same setting.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(37)]
        public virtual extern EnumInterlockMode ReadInterlockMode([System.Runtime.InteropServices.InAttribute()] EnumAccessory Accessory);
        
        /// <summary>
        /// Writes the mode for one accessory. The parameter is passed as its integer value, with no
        /// range check on the managed side.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(38)]
        public virtual extern void SetInterlockMode([System.Runtime.InteropServices.InAttribute()] EnumAccessory Accessory, [System.Runtime.InteropServices.InAttribute()] EnumInterlockMode lMode);
        
        /// <summary>
        /// The lamp preset for a mode comes back through an out parameter rather than a return
        /// value, unlike ReadInterlockMode.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(39)]
        public virtual extern void ReadLampPresets([System.Runtime.InteropServices.InAttribute()] EnumObservationMode ObservationMode, out EnumLampPresets pLampPreset);
        
        /// <summary>
        /// Input counterpart of ReadLampPresets, taking the same mode key and a value of the same
        /// enum type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(40)]
        public virtual extern void SetLampPresets([System.Runtime.InteropServices.InAttribute()] EnumObservationMode ObservationMode, [System.Runtime.InteropServices.InAttribute()] EnumLampPresets LampPreset);
        
        /// <summary>
        /// Keyed by accessory and objective position only, with no observation mode. Unlike the
        /// memorized and user forms, it has no Set, Adjust or Initialize counterparts here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(41)]
        public virtual extern double ReadDefaultPresets([System.Runtime.InteropServices.InAttribute()] EnumAccessory Accessory, [System.Runtime.InteropServices.InAttribute()] int ObjectivePosition);
        
        /// <summary>
        /// Extends AdjustMemorizedPresets with a mode and a position. The int position is passed
        /// unchecked, so a 0 or negative value reaches the COM object as is.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(42)]
        public virtual extern void AdjustMemorizedPresetsEx([System.Runtime.InteropServices.InAttribute()] EnumAccessory Accessory, [System.Runtime.InteropServices.InAttribute()] EnumObservationMode ObservationMode, [System.Runtime.InteropServices.InAttribute()] int ObjectivePosition);
        
        /// <summary>
        /// Mode- and position-keyed form of InitializeMemorizedPresets, with the same argument
        /// order as ReadMemorizedPresets.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(43)]
        public virtual extern void InitializeMemorizedPresetsEx([System.Runtime.InteropServices.InAttribute()] EnumAccessory Accessory, [System.Runtime.InteropServices.InAttribute()] EnumObservationMode ObservationMode, [System.Runtime.InteropServices.InAttribute()] int ObjectivePosition);
        
        /// <summary>
        /// The argument order is accessory, mode, position, then value. Swapping the int position
        /// and the double value would not compile, but swapping two enums of the same type would.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(44)]
        public virtual extern void SetMemorizedPresetsEx([System.Runtime.InteropServices.InAttribute()] EnumAccessory Accessory, [System.Runtime.InteropServices.InAttribute()] EnumObservationMode ObservationMode, [System.Runtime.InteropServices.InAttribute()] int ObjectivePosition, [System.Runtime.InteropServices.InAttribute()] double dValue);
        
        /// <summary>
        /// Same key and return shape as ReadMemorizedPresets, but for the user preset set at
        /// DispIds 45 to 51.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(45)]
        public virtual extern double ReadUserPresets([System.Runtime.InteropServices.InAttribute()] EnumAccessory Accessory, [System.Runtime.InteropServices.InAttribute()] EnumObservationMode ObservationMode, [System.Runtime.InteropServices.InAttribute()] int ObjectivePosition);
        
        /// <summary>
        /// Accessory-only Adjust for user presets, matching AdjustMemorizedPresets.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(46)]
        public virtual extern void AdjustUserPresets([System.Runtime.InteropServices.InAttribute()] EnumAccessory Accessory);
        
        /// <summary>
        /// Accessory-only Initialize for user presets. The Ex form at DispId 50 adds the mode and
        /// position.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(47)]
        public virtual extern void InitializeUserPresets([System.Runtime.InteropServices.InAttribute()] EnumAccessory Accessory);
        
        /// <summary>
        /// Writes a user preset value for an accessory without a mode or position.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(48)]
        public virtual extern void SetUserPresets([System.Runtime.InteropServices.InAttribute()] EnumAccessory Accessory, [System.Runtime.InteropServices.InAttribute()] double dValue);
        
        /// <summary>
        /// User-preset counterpart of AdjustMemorizedPresetsEx, with the same three key arguments.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(49)]
        public virtual extern void AdjustUserPresetsEx([System.Runtime.InteropServices.InAttribute()] EnumAccessory Accessory, [System.Runtime.InteropServices.InAttribute()] EnumObservationMode ObservationMode, [System.Runtime.InteropServices.InAttribute()] int ObjectivePosition);
        
        /// <summary>
        /// User-preset counterpart of InitializeMemorizedPresetsEx.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(50)]
        public virtual extern void InitializeUserPresetsEx([System.Runtime.InteropServices.InAttribute()] EnumAccessory Accessory, [System.Runtime.InteropServices.InAttribute()] EnumObservationMode ObservationMode, [System.Runtime.InteropServices.InAttribute()] int ObjectivePosition);
        
        /// <summary>
        /// User-preset counterpart of SetMemorizedPresetsEx, taking the double last.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(51)]
        public virtual extern void SetUserPresetsEx([System.Runtime.InteropServices.InAttribute()] EnumAccessory Accessory, [System.Runtime.InteropServices.InAttribute()] EnumObservationMode ObservationMode, [System.Runtime.InteropServices.InAttribute()] int ObjectivePosition, [System.Runtime.InteropServices.InAttribute()] double dValue);
        
        /// <summary>
        /// Takes no input and returns nothing. Its effect shows only through later calls on the COM
        /// object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(52)]
        public virtual extern void UpdateObservationInfo();
        
        /// <summary>
        /// Adds an objective position to SetPresetModes. ReadPresetModesEx at DispId 209 returns
        /// the same four values.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(208)]
        public virtual extern void SetPresetModesEx([System.Runtime.InteropServices.InAttribute()] EnumObservationMode ObservationMode, [System.Runtime.InteropServices.InAttribute()] EnumOptionalObservationMode OptionalObservationMode, [System.Runtime.InteropServices.InAttribute()] EnumStatus Interlock, [System.Runtime.InteropServices.InAttribute()] int ObjectivePosition);
        
        /// <summary>
        /// All three results are out parameters, copied back after a successful call. An exception
        /// leaves the caller without values.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(209)]
        public virtual extern void ReadPresetModesEx([System.Runtime.InteropServices.InAttribute()] EnumObservationMode ObservationMode, out EnumOptionalObservationMode pOptionalObservationMode, out EnumStatus pInterlock, out int pObjectivePosition);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("0359B876-5B67-4974-AB2A-E8720139E42D")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public partial class NDFilterClass : INDFilter, NDFilter {
        
        /// <summary>
        /// BSTR status input, marshaled the same way as in the other classes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern void _OnStatusChanged([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strStatus);
        
        /// <summary>
        /// Takes no amount. The step size is decided entirely by the COM object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        public virtual extern void Increase();
        
        /// <summary>
        /// Counterpart of Increase, also with no amount or result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        public virtual extern void Decrease();
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("C394D185-D859-42BE-95D9-42FE36DB051D")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public partial class ObjectivesClass : IObjectives, Objectives, System.Collections.IEnumerable {
        
        /// <summary>
        /// DispId -4 is DISPID_NEWENUM. The custom marshaler wraps the returned IEnumVARIANT in an
        /// IEnumerator, so foreach works over this collection, and each item arrives as object and
        /// needs a cast.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, " +
            "CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50" +
            "a3a")]
        public virtual extern System.Collections.IEnumerator GetEnumerator();
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("89608928-C071-429E-9238-18D7218912F0")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Reflection.DefaultMemberAttribute("Position")]
    public partial class ObjectiveClass : IObjective, Objective {
        
        /// <summary>
        /// Same BSTR input marshaling as the other status methods.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern void _OnStatusChanged([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strStatus);
        
        /// <summary>
        /// SpecialName and the DispId shared with set_ObjectiveData make this pair one dispatch
        /// property. The returned record's BSTR field is copied into a managed string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(37)]
        public virtual extern ObjectiveData get_ObjectiveData();
        
        /// <summary>
        /// The record is passed by reference but marked [In], so changes the callee makes to it are
        /// not copied back into the caller's struct.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(37)]
        public virtual extern void set_ObjectiveData([System.Runtime.InteropServices.InAttribute()] ref ObjectiveData pVal);
        
        /// <summary>
        /// The seven parameters follow ObjectiveData's field order, leaving out Description. The
        /// description text can only be written through set_ObjectiveData.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(40)]
        public virtual extern void SetObjectiveData([System.Runtime.InteropServices.InAttribute()] int lObjectiveModel, [System.Runtime.InteropServices.InAttribute()] int lObjectiveType, [System.Runtime.InteropServices.InAttribute()] double dMagnification, [System.Runtime.InteropServices.InAttribute()] double dWorkingDistance, [System.Runtime.InteropServices.InAttribute()] double dNumericalAperture, [System.Runtime.InteropServices.InAttribute()] int lCondenserType, [System.Runtime.InteropServices.InAttribute()] int lDICPrismPosition);
    }
    
    /// <summary>
    /// ComSourceInterfaces names _IDevicesEvents as the outgoing event interface, in a
    /// null-separated list ending with a double null. Implementing _IDevicesEvents_Event lets .NET
    /// handlers subscribe, with the runtime connecting them through COM connection points.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("04CC91ED-5553-46C5-89C3-FCDFCAD3CED3")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfacesAttribute("TorsaTro._IDevicesEvents\0\0")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public class NikonLvDevicesClass : IBellerioLvDevices, NikonLvDevices, _IDevicesEvents_Event, System.Collections.IEnumerable {
        
        /// <summary>
        /// Same DISPID_NEWENUM marshaling as ObjectivesClass, so foreach over the devices yields
        /// untyped objects that need a cast.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, " +
            "CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50" +
            "a3a")]
        public virtual extern System.Collections.IEnumerator GetEnumerator();
        
        /// <summary>
        /// Takes no input and returns nothing. A failure surfaces as an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(32)]
        public virtual extern void Refresh();
    }
    
    /// <summary>
    /// Sequential layout with Pack=8 must match the native record byte for byte. Traced on 64-bit,
    /// Description takes 0-7, the ints take 8 and 12, the doubles take 16, 24 and 32, and the ints
    /// take 40 and 44, giving 48 bytes.
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=8)]
    [System.Runtime.InteropServices.GuidAttribute("C111C5E4-A822-4E1D-B530-F67132324232")]
    public struct ObjectiveData {
        
        /// <summary>
        /// Stored natively as a BSTR pointer, 8 bytes on 64-bit and 4 on 32-bit. The marshaler
        /// allocates a BSTR when copying to native code.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string Description;
        
        /// <summary>
        /// Offset 8 on 64-bit and 4 on 32-bit, directly after the pointer.
        /// </summary>
        public int ObjectiveModel;
        
        /// <summary>
        /// Offset 12 on 64-bit and 8 on 32-bit. On 32-bit, four padding bytes follow so that the
        /// next double aligns to 8.
        /// </summary>
        public int ObjectiveType;
        
        /// <summary>
        /// Offset 16 on both 32-bit and 64-bit, because of the 8-byte alignment for doubles under
        /// Pack=8.
        /// </summary>
        public double Magnification;
        
        /// <summary>
        /// Offset 24, directly after Magnification.
        /// </summary>
        public double WorkingDistance;
        
        /// <summary>
        /// Offset 32, the last of the three doubles.
        /// </summary>
        public double NumericalAperture;
        
        /// <summary>
        /// Offset 40 on both platforms, with no padding needed before it.
        /// </summary>
        public int CondenserType;
        
        /// <summary>
        /// Offset 44, which ends the record at 48 bytes. Adding or reordering fields changes this
        /// size, and the native record would then read them at the wrong offsets.
        /// </summary>
        public int DICPrismPosition;
    }
}
