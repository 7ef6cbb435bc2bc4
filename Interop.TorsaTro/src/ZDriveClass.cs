using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
    // Summary:
    //     The CoClass ZDrive.
    [ComImport]
    [Guid("F79F5221-2326-4AE4-812A-83B7CE69CDB3")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public partial class ZDriveClass : IZDrive, ZDrive
    {
        // Summary:
        //     Method _OnStatusChanged.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern void _OnStatusChanged([MarshalAs(UnmanagedType.BStr)][In] string strStatus);
        //
        // Summary:
        //     Method MoveAbsolute.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        public virtual extern void MoveAbsolute([In] int Pos);
        //
        // Summary:
        //     Method MoveRelative.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        public virtual extern void MoveRelative([In] int Pos);
        //
        // Summary:
        //     Method AbortZ.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(38)]
        public virtual extern void AbortZ();
        //
        // Summary:
        //     Method InitSoftwareLowerLimit.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(39)]
        public virtual extern void InitSoftwareLowerLimit();
        //
        // Summary:
        //     Method CurrentToSoftwareLowerLimit.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(40)]
        public virtual extern void CurrentToSoftwareLowerLimit();
        //
        // Summary:
        //     Method InitSoftwareUpperLimit.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(41)]
        public virtual extern void InitSoftwareUpperLimit();
        //
        // Summary:
        //     Method CurrentToSoftwareUpperLimit.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(42)]
        public virtual extern void CurrentToSoftwareUpperLimit();
        //
        // Summary:
        //     Method Refocus.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(43)]
        public virtual extern void Refocus();
        //
        // Summary:
        //     Method ZEscape.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(44)]
        public virtual extern void ZEscape();
        //
        // Summary:
        //     Method SearchAF.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(235)]
        public virtual extern void SearchAF([In] EnumAfSearch lValue);
        //
        // Summary:
        //     Method StopAF.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(236)]
        public virtual extern void StopAF();
    }
}
