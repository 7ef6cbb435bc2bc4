using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
    // Summary:
    //     The interface IDeviceLink.
    [ComImport]
    [Guid("763DE5EF-0773-4CD9-9C55-4DE5C1A25279")]
    [TypeLibType(4160)]
    public interface _IDeviceLink
    {
        // Summary:
        //     Method _OnStatusChanged.
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void _OnStatusChanged([MarshalAs(UnmanagedType.BStr)][In] string strStatus);
    }
}
