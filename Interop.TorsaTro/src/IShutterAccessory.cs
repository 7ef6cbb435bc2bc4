/*
 * Declares a COM shutter accessory that adds Open and Close to the scope accessory calls. The
 * inherited status callback is redeclared first so the shutter calls follow it in slot order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
   [ComImport]
   [TypeLibType((short)0x1040)]
   [Guid("854da829-1ce9-44d0-8ec6-831cd1f4d13d")]
   public interface IShutterAccessory : IScopeAccessory
   {
      #region Accessory Methods

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(3)]
      new void _OnStatusChanged([In][MarshalAs(UnmanagedType.BStr)] string strStatus);

      #endregion
      #region Shutter Methods

      /// <summary>
      /// Open and Close use DispIds 20 and 21, which other accessory interfaces also use. DispIds
      /// only need to be unique within one interface.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(20)]
      void Open();

      [DispId(21)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void Close();

      #endregion
   }
}
