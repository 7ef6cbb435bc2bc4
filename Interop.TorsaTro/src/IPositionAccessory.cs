/*
 * Base COM interface for accessories moved to a position. It adds absolute and relative moves to
 * the scope accessory calls. The status callback is redeclared first so its slot stays ahead of
 * the moves.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
   [ComImport]
   [TypeLibType((short)0x1040)]
   [Guid("44cb7864-5c26-4f35-8cf8-bba8cc885a14")]
   public interface IPositionAccessory : IScopeAccessory
   {
      #region Accessory methods

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(3)]
      new void _OnStatusChanged([In][MarshalAs(UnmanagedType.BStr)] string strStatus);

      #endregion
      #region PositionAccessory methods

      /// <summary>
      /// Pos is a 32-bit int. The method is not marked PreserveSig, so a failing HRESULT from the
      /// device side surfaces as an exception.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(20)]
      void MoveAbsolute([In]int Pos);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(21)]
      void MoveRelative([In]int Pos);

      #endregion
   }
}
