using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
    // Summary:
    //     The interface IDbElement.
    [ComImport]
    [DefaultMember("Code")]
    [Guid("7A43F152-ECFA-4552-8F9F-743739747E2E")]
    [TypeLibType(4176)]
    public interface _IDbElement : _IElementBase
    {
        // Summary:
        //     Method _OnStatusChanged.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void _OnStatusChanged([MarshalAs(UnmanagedType.BStr)][In] string strStatus);
    }
}
