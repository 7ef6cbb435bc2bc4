/*
 * Declares a COM turret accessory that steps Forward and Reverse. INosepiece extends it.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
   [ComImport]
   [TypeLibType((short)0x1040)]
   [Guid("11096d75-7f3d-47da-ab61-ce84840e6d0c")]
   public interface ITurretAccessory : IScopeAccessory
   {
      #region Accessory methods

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(3)]
      new void _OnStatusChanged([In][MarshalAs(UnmanagedType.BStr)] string strStatus);

      #endregion
      #region Turret methods

      /// <summary>
      /// INosepiece keeps DispIds 22 and 23 unchanged when it redeclares these calls, so late-bound
      /// callers reach the same members through either interface.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(22)]
      void Forward();

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(23)]
      void Reverse();

      #endregion
   }
}
