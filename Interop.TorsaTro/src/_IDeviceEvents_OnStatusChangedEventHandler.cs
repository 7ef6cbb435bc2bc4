using System.Runtime.InteropServices;

namespace TorsaTro
{
    //
    // Summary:
    //     Delegate _IDeviceEvents_OnStatusChangedEventHandler.
    [ComVisible(false)]
    public delegate void _IDeviceEvents_OnStatusChangedEventHandler([MarshalAs(UnmanagedType.BStr)][In] string strStatus);
}
