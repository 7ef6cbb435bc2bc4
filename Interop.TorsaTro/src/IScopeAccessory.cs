/*
 * Common COM base for the scope accessories. It extends the device link with a status callback,
 * redeclared at DispId 3 so it takes a slot in this interface's own layout.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
   [ComImport]
   [TypeLibType((short)0x1040)]
   [Guid("e81bc383-036a-457f-aaf1-da6836a688bb")]
   public interface IScopeAccessory : _IDeviceLink
   {
      #region Accessory Methods

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(3)]
      new void _OnStatusChanged([In][MarshalAs(UnmanagedType.BStr)] string strStatus);

      #endregion
   }
}
