using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
    // Summary:
    //     The interface _IDeviceEvents.
    [ComImport]
    [Guid("4C158046-E52B-4799-9E5C-4E67D7C26A97")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(4096)]
    public interface _IDeviceEvents
    {
        // Summary:
        //     Event OnStatusChanged.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void OnStatusChanged([MarshalAs(UnmanagedType.BStr)][In] string strStatus);
    }
}
