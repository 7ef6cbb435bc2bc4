using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
    // Summary:
    //     The interface IElementBase.
    [ComImport]
    [Guid("31A2EE70-74AC-453D-B4CB-59420D05F4B6")]
    [TypeLibType(4176)]
    public interface _IElementBase : _IDeviceLink
    {
        // Summary:
        //     Method _OnStatusChanged.
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        new void _OnStatusChanged([MarshalAs(UnmanagedType.BStr)][In] string strStatus);
    }
}
