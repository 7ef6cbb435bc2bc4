// Interfaces the coclasses of Interop.MIPPARAMLib.cs name but that no file declares. Where the
// sources give an IID (a coclass interface carries its default interface's) it is used; the IIDs of
// IMipParameter, IMipParamCtrl and IMipParamEventSink appear nowhere, so those are plain interfaces
// holding only the members their callers use.
namespace MIPPARAMLib {
    using System.Reflection;
    using System.Runtime.InteropServices;

    /// <summary>
    /// RawValue is the default member (DISPID_VALUE), read and written as a VARIANT.
    /// </summary>
    [DefaultMemberAttribute("RawValue")]
    public interface IMipParameter {
        [DispIdAttribute(0)]
        object RawValue { get; set; }
    }

    public interface IMipParamCtrl { }

    /// <summary>
    /// MipParamEventSinkClass implements these three explicitly beside the same IMipParameterEvents calls.
    /// </summary>
    public interface IMipParamEventSink {
        void OnValueChanged();
        void OnInfoChanged();
        void Disconnect();
    }

    /// <summary>
    /// Managed faces of the source interfaces. Nothing subscribes, so no event is declared.
    /// </summary>
    [ComVisibleAttribute(false)]
    public interface IMipParameterEvents_Event { }

    [ComVisibleAttribute(false)]
    public interface _IMipPropListCtrlEvents_Event { }

    public interface MipParameter : IMipParameter, IMipParameterEvents_Event { }

    public interface MipParamMember : IMipParameter, IMipParameterEvents_Event { }

    public interface MipParamCtrl : IMipParamCtrl, IMipParameterEvents_Event { }

    [ComImportAttribute(), GuidAttribute("FCD0177C-2038-49EA-A580-2B63FFAD6701"), CoClassAttribute(typeof(MipParamEventSinkClass))]
    public interface MipParamEventSink : IMipParameterEvents { }

    [ComImportAttribute(), GuidAttribute("40C30447-F1A8-41D1-8039-B3FE3C37E27C"), CoClassAttribute(typeof(MipParameterCollectionClass))]
    public interface MipParameterCollection : IMipParameterCollection { }

    [ComImportAttribute(), GuidAttribute("F249F6E1-B27E-4F20-858F-FE362E0A4F2A"), CoClassAttribute(typeof(VariantCollectionClass))]
    public interface VariantCollection : IVariantCollection { }

    [ComImportAttribute(), GuidAttribute("83D5985A-E646-41BC-9CE1-AEE8BEDD35B2"), CoClassAttribute(typeof(MipPropListCtrlClass))]
    public interface MipPropListCtrl : IMipPropListCtrl, _IMipPropListCtrlEvents_Event { }

    public partial class MipParamMemberClass {
        [DispIdAttribute(0)]
        public virtual extern object RawValue { get; set; }
    }

    public partial class MipParameterClass {
        [DispIdAttribute(0)]
        public virtual extern object RawValue { get; set; }
    }
}
