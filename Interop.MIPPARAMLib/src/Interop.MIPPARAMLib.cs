/*
 * Declares managed definitions of the MIPPARAMLib COM type library's parameter, collection,
 * event-sink and property-list types so .NET code can create and call those COM objects. Every
 * interface and class here is marked ComImport with a fixed GUID, and every method is an extern
 * InternalCall stub whose body lives in the COM server; the runtime forwards each call through the
 * interface vtable, or through IDispatch by DispId for dispatch-only interfaces. Strings cross as
 * BSTRs, object arguments as VARIANTs, and enumerators pass through a custom marshaler that turns
 * IEnumVARIANT into IEnumerator. Change notifications travel through the dispatch-only
 * IMipParameterEvents interface, which has one matching parameterless delegate per event.
 */
namespace MIPPARAMLib {
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Dual interface, so clients may bind through its vtable or through IDispatch. For a ComImport
    /// vtable interface, the order of the declared members is the slot order, so reordering or
    /// inserting members makes calls land on the wrong COM method.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [GuidAttribute("40C30447-F1A8-41D1-8039-B3FE3C37E27C")]
    [TypeLibTypeAttribute(4160)]
    [ComImportAttribute()]
    public interface IMipParameterCollection : System.Collections.IEnumerable {
        
        /// <summary>
        /// DispId -4 is the standard COM id for fetching an IEnumVARIANT. The custom marshaler
        /// wraps that enumerator as an IEnumerator so foreach works. The new modifier hides
        /// IEnumerable.GetEnumerator so that this declaration takes a slot in this interface's own
        /// vtable.
        /// </summary>
        [DispIdAttribute(-4)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, " +
            "CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50" +
            "a3a")]
        new System.Collections.IEnumerator GetEnumerator();
        
        /// <summary>
        /// The parameter goes across as a COM interface pointer, so the collection receives an
        /// interface on the caller's object rather than a marshaled value.
        /// </summary>
        [DispIdAttribute(3)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Add([In()] [MarshalAs(UnmanagedType.Interface)] IMipParameter varItem);
        
        /// <summary>
        /// The flag is a 4-byte int, the COM boolean shape, rather than a .NET bool. How each value
        /// orders the items is decided by the server.
        /// </summary>
        [DispIdAttribute(4)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Sort([In()] int bAscending);
    }

    /// <summary>
    /// Dispatch-only interface: events arrive through IDispatch::Invoke keyed by DispIds 1 to 3, so
    /// those ids, not the declaration order, identify each event, and any sink must keep them.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [GuidAttribute("FCD0177C-2038-49EA-A580-2B63FFAD6701")]
    [TypeLibTypeAttribute(4096)]
    [ComImportAttribute()]
    public interface IMipParameterEvents {
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(1)]
        void OnValueChanged();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(2)]
        void OnInfoChanged();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(3)]
        void Disconnect();
    }

    /// <summary>
    /// One delegate per IMipParameterEvents method, each parameterless like its event.
    /// ComVisible(false) keeps these delegate types out of what COM sees.
    /// </summary>
    [ComVisible(false)]
    public delegate void IMipParameterEvents_DisconnectEventHandler();

    [ComVisible(false)]
    public delegate void IMipParameterEvents_OnInfoChangedEventHandler();

    [ComVisible(false)]
    public delegate void IMipParameterEvents_OnValueChangedEventHandler();

    /// <summary>
    /// Dual interface that declares only the font setter.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [GuidAttribute("83D5985A-E646-41BC-9CE1-AEE8BEDD35B2")]
    [TypeLibTypeAttribute(4160)]
    [ComImportAttribute()]
    public interface IMipPropListCtrl {
        
        /// <summary>
        /// DispId -512 is the standard COM id for the stock Font property. The font crosses as the
        /// OLE IFontDisp interface from stdole, and ComAliasName records the type library's name
        /// for that type.
        /// </summary>
        [DispIdAttribute(-512)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void let_Font([In()] [MarshalAs(UnmanagedType.Interface)] [ComAliasNameAttribute("stdole.IFontDisp")] stdole.IFontDisp ppFont);
    }

    /// <summary>
    /// Same enumerator arrangement as IMipParameterCollection, but the items are VARIANTs instead
    /// of parameter interfaces.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [GuidAttribute("F249F6E1-B27E-4F20-858F-FE362E0A4F2A")]
    [TypeLibTypeAttribute(4160)]
    [ComImportAttribute()]
    public interface IVariantCollection : System.Collections.IEnumerable {
        
        [DispIdAttribute(-4)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, " +
            "CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50" +
            "a3a")]
        new System.Collections.IEnumerator GetEnumerator();
        
        /// <summary>
        /// UnmanagedType.Struct on an object marshals it as a VARIANT, so the runtime type of the
        /// argument decides the VARIANT type that is stored.
        /// </summary>
        [DispIdAttribute(3)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Add([In()] [MarshalAs(UnmanagedType.Struct)] object varItem);
    }

    /// <summary>
    /// Coclass: constructing it asks COM to create the object registered under this GUID.
    /// ClassInterfaceType.None adds no generated class interface. DefaultMember makes RawValue the
    /// default member for late-bound callers. ComSourceInterfaces names IMipParameterEvents as the
    /// event source, with the list ending in a double null.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [DefaultMemberAttribute("RawValue")]
    [GuidAttribute("C94FAE8F-8C0F-462F-B228-E6BA3E554DB0")]
    [TypeLibTypeAttribute(2)]
    [ComImportAttribute()]
    [ComSourceInterfacesAttribute("MIPPARAMLib.IMipParameterEvents\0\0")]
    public class MipParamCtrlClass : IMipParamCtrl, MipParamCtrl, IMipParameterEvents_Event {
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(1)]
        public virtual extern void ClearParam();

        /// <summary>
        /// Display text goes in as a BSTR and the raw value comes back as a VARIANT, so the
        /// returned object's type follows whatever VARIANT type the server produces. DispId 8 is
        /// the reverse conversion.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(7)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object ConvertDisplayStringToRawValue([In()] [MarshalAs(UnmanagedType.BStr)] string bstrDisplay);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(8)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string ConvertRawValueToDisplayString([In()] [MarshalAs(UnmanagedType.Struct)] object varValue);

        /// <summary>
        /// Pairs a raw VARIANT value with the text that shows it, and so adds one entry to the
        /// parameter's enumerated choices.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(18)]
        public virtual extern void EnumAdd([In()] [MarshalAs(UnmanagedType.Struct)] object varRawValue, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrDisplayString);

        /// <summary>
        /// Window handle, message and wParam all cross as 32-bit ints. pLink is in/out by
        /// reference: the caller's sink goes in, and whatever reference the server stores back
        /// replaces the caller's variable.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(21)]
        public virtual extern void AdviseAsync([In()] int hWnd, [In()] int uMsg, [In()] int wParam, [In()] [Out()] [MarshalAs(UnmanagedType.Interface)] ref IMipParamEventSink pLink);

        /// <summary>
        /// Maps a raw VARIANT value to an int position. ConvertIndexToRawValue (DispId 25) goes the
        /// other way.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(24)]
        public virtual extern int ConvertRawValueToIndex([In()] [MarshalAs(UnmanagedType.Struct)] object varValue);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(25)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object ConvertIndexToRawValue([In()] int iIndex);
    }

    /// <summary>
    /// COM-created sink object that implements both IMipParameterEvents and IMipParamEventSink.
    /// Unlike the parameter classes, it declares no event source and no default member.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [TypeLibTypeAttribute(2)]
    [GuidAttribute("A648AA76-BA8E-4CDA-999C-26A77346D0D8")]
    [ComImportAttribute()]
    public class MipParamEventSinkClass : IMipParameterEvents, MipParamEventSink, IMipParamEventSink {
        
        /// <summary>
        /// The public event methods keep DispIds 1 to 3, so dispatch calls made for
        /// IMipParameterEvents reach them.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(1)]
        public virtual extern void OnValueChanged();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(2)]
        public virtual extern void OnInfoChanged();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(3)]
        public virtual extern void Disconnect();

        /// <summary>
        /// Explicit implementations let the same three method names also satisfy
        /// IMipParamEventSink. A call through an IMipParamEventSink reference uses that interface's
        /// vtable, not these public members.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        extern void MIPPARAMLib.IMipParamEventSink.OnValueChanged();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        extern void MIPPARAMLib.IMipParamEventSink.OnInfoChanged();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        extern void MIPPARAMLib.IMipParamEventSink.Disconnect();

        /// <summary>
        /// The source object is marshaled as a raw IUnknown. The hWnd, uMsg and wParam trio matches
        /// the one taken by AdviseAsync.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Advise([In()] [MarshalAs(UnmanagedType.IUnknown)] object piuSource, [In()] int hWnd, [In()] int uMsg, [In()] int wParam);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void UnAdvise();

        /// <summary>
        /// Takes no arguments and returns nothing. Any flag state it resets lives inside the COM
        /// object.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void ResetValueChangedFlag();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void ResetInfoChangedFlag();

        /// <summary>
        /// Hands back its result through a by-ref object marshaled as IUnknown, instead of as a
        /// return value.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Source([MarshalAs(UnmanagedType.IUnknown)] ref object pVal);
    }

    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [DefaultMemberAttribute("RawValue")]
    [GuidAttribute("2239D112-807D-4E27-9376-25E65A63C3AF")]
    [TypeLibTypeAttribute(2)]
    [ComImportAttribute()]
    [ComSourceInterfacesAttribute("MIPPARAMLib.IMipParameterEvents\0\0")]
    public partial class MipParamMemberClass : IMipParameter, MipParamMember, IMipParameterEvents_Event {
        
        /// <summary>
        /// These members mirror MipParamCtrlClass with the same DispIds, so late-bound code can
        /// call either class the same way.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(1)]
        public virtual extern void ClearParam();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(7)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object ConvertDisplayStringToRawValue([In()] [MarshalAs(UnmanagedType.BStr)] string bstrDisplay);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(8)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string ConvertRawValueToDisplayString([In()] [MarshalAs(UnmanagedType.Struct)] object varValue);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(18)]
        public virtual extern void EnumAdd([In()] [MarshalAs(UnmanagedType.Struct)] object varRawValue, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrDisplayString);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(21)]
        public virtual extern void AdviseAsync([In()] int hWnd, [In()] int uMsg, [In()] int wParam, [In()] [Out()] [MarshalAs(UnmanagedType.Interface)] ref IMipParamEventSink pLink);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(24)]
        public virtual extern int ConvertRawValueToIndex([In()] [MarshalAs(UnmanagedType.Struct)] object varValue);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(25)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object ConvertIndexToRawValue([In()] int iIndex);
    }

    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [DefaultMemberAttribute("RawValue")]
    [GuidAttribute("DA0B0532-9251-4B55-8A31-99C0D74715C6")]
    [TypeLibTypeAttribute(2)]
    [ComImportAttribute()]
    [ComSourceInterfacesAttribute("MIPPARAMLib.IMipParameterEvents\0\0")]
    public partial class MipParameterClass : IMipParameter, MipParameter, IMipParameterEvents_Event {
        
        /// <summary>
        /// Same member set and DispIds as MipParamMemberClass and MipParamCtrlClass.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(1)]
        public virtual extern void ClearParam();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(7)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object ConvertDisplayStringToRawValue([In()] [MarshalAs(UnmanagedType.BStr)] string bstrDisplay);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(8)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string ConvertRawValueToDisplayString([In()] [MarshalAs(UnmanagedType.Struct)] object varValue);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(18)]
        public virtual extern void EnumAdd([In()] [MarshalAs(UnmanagedType.Struct)] object varRawValue, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrDisplayString);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(21)]
        public virtual extern void AdviseAsync([In()] int hWnd, [In()] int uMsg, [In()] int wParam, [In()] [Out()] [MarshalAs(UnmanagedType.Interface)] ref IMipParamEventSink pLink);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(24)]
        public virtual extern int ConvertRawValueToIndex([In()] [MarshalAs(UnmanagedType.Struct)] object varValue);

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(25)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object ConvertIndexToRawValue([In()] int iIndex);
    }

    /// <summary>
    /// Collection coclass. Its one GetEnumerator serves both IMipParameterCollection and
    /// IEnumerable, so foreach over an instance goes through the enumerator marshaler.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [GuidAttribute("A32147F2-F064-4F9B-84E4-4F844C74E1D2")]
    [TypeLibTypeAttribute(2)]
    [ComImportAttribute()]
    public class MipParameterCollectionClass : IMipParameterCollection, MipParameterCollection, System.Collections.IEnumerable {
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshale" +
            "r, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11" +
            "d50a3a")]
        public virtual extern System.Collections.IEnumerator GetEnumerator();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(3)]
        public virtual extern void Add([In()] [MarshalAs(UnmanagedType.Interface)] IMipParameter varItem);

        /// <summary>
        /// As in the interface, the int flag's meaning is left to the server.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(4)]
        public virtual extern void Sort([In()] int bAscending);
    }

    /// <summary>
    /// Property-list coclass whose event source is _IMipPropListCtrlEvents. Its only declared
    /// member is the font setter.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [GuidAttribute("DCFA1EA4-CAA7-4250-91E3-88D303EF30CA")]
    [TypeLibTypeAttribute(2)]
    [ComImportAttribute()]
    [ComSourceInterfacesAttribute("MIPPARAMLib._IMipPropListCtrlEvents\0\0")]
    public class MipPropListCtrlClass : IMipPropListCtrl, MipPropListCtrl, _IMipPropListCtrlEvents_Event {
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(-512)]
        public virtual extern void let_Font([In()] [MarshalAs(UnmanagedType.Interface)] [ComAliasNameAttribute("stdole.IFontDisp")] stdole.IFontDisp ppFont);
    }

    /// <summary>
    /// Coclass for a collection of VARIANTs, enumerable through the same custom marshaler.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [GuidAttribute("C791E5B5-9896-4B63-9226-813F5496D2C3")]
    [TypeLibTypeAttribute(2)]
    [ComImportAttribute()]
    public class VariantCollectionClass : IVariantCollection, VariantCollection, System.Collections.IEnumerable {
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshale" +
            "r, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11" +
            "d50a3a")]
        public virtual extern System.Collections.IEnumerator GetEnumerator();

        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [DispIdAttribute(3)]
        public virtual extern void Add([In()] [MarshalAs(UnmanagedType.Struct)] object varItem);
    }

    /// <summary>
    /// Carries a type library GUID. The numeric values are what cross to COM, so changing them
    /// changes which position the server receives.
    /// </summary>
    [GuidAttribute("4EC66991-C46E-46C1-81B5-C0049B2B3360")]
    public enum RelativePosition {
        
        Top = 0,
        
        Left = 1,
        
        Middle = 2,
        
        Bottom = 3,

        Right = 4,
    }

    /// <summary>
    /// Three explicit values, starting at 0. As with RelativePosition, the numbers rather than the
    /// names are what get passed.
    /// </summary>
    public enum Orientation {
        
        Vertical = 0,
        
        Horizontal = 1,

        FromSize = 2,
    }
}
