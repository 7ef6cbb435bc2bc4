// stdole.dll (OLE Automation types) is neither referenced nor on Mono. Only the font interface that
// IMipPropListCtrl.let_Font takes is declared, with the standard OLE IID of IFontDisp.
namespace stdole {
    using System.Runtime.InteropServices;

    [ComImportAttribute(), GuidAttribute("BEF6E003-A874-101A-8BBA-00AA00300CAB"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFontDisp { }
}
