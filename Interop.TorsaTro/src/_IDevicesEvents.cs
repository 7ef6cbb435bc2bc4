using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
    // Summary:
    //     The interface _IDevicesEvents.
    [ComImport]
    [Guid("93064318-E550-4A42-B875-DCF54B283A8A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(4096)]
    public interface _IDevicesEvents
    {
        // Summary:
        //     Event OnStatusChanged.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void OnStatusChanged([In] int DeviceIndex, [MarshalAs(UnmanagedType.BStr)][In] string strStatus);
    }
}
