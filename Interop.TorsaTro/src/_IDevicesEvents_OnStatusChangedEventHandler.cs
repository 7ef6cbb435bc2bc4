using System.Runtime.InteropServices;

namespace TorsaTro
{
    //
    // Summary:
    //     Delegate _IDevicesEvents_OnStatusChangedEventHandler.
    [ComVisible(false)]
    public delegate void _IDevicesEvents_OnStatusChangedEventHandler([In] int DeviceIndex, [MarshalAs(UnmanagedType.BStr)][In] string strStatus);
}
