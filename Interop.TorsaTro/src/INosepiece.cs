/*
 * Declares the COM nosepiece interface, which adds interlock switching to the turret calls. The
 * inherited members are listed again with new so that they take slots here in declaration order.
 * COM interop lays out an imported interface's slots only from the members that interface declares
 * itself.
 */
using TorsaTro;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
   [ComImport]
   [TypeLibType((short)0x1040)]
   [Guid("aacce357-70d3-4a64-b693-61ade12faf55")]
   public partial interface INosepiece : ITurretAccessory
   {
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(3)]
      new void _OnStatusChanged([In][MarshalAs(UnmanagedType.BStr)] string strStatus);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(22)]
      new void Forward();

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(23)]
      new void Reverse();

      /// <summary>
      /// Late-bound callers match on DispIds 31 and 32. Early-bound callers use slot position, and
      /// these two come after the redeclared turret calls, so reordering them would shift those
      /// slots.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(31)]
      void EnableInterlock();

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(32)]
      void DisableInterlock();
   }
}
