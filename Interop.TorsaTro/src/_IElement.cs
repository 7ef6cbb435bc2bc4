using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
    // Summary:
    //     The interface IElement.
    [ComImport]
    [Guid("CB55C547-DE84-477E-B325-B01B9D925FE5")]
    [DefaultMember("Position")]
    [TypeLibType(4176)]
    public interface _IElement : _IElementBase
    {
        // Summary:
        //     Method _OnStatusChanged.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void _OnStatusChanged([MarshalAs(UnmanagedType.BStr)][In] string strStatus);
    }
}
