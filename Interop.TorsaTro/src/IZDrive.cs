/*
 * Declares the COM Z drive. It keeps the position accessory's moves and adds abort, software lower
 * and upper limit setup, refocus, escape and autofocus search. The inherited status and move calls
 * are redeclared first with their original DispIds so the Z-specific calls follow them in slot
 * order. Every call returns void, and a failing HRESULT becomes an exception, so results are not
 * reported through return values.
 */
using TorsaTro;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
   [ComImport]
   [TypeLibType((short)0x1040)]
   [Guid("962d3580-f901-4ac4-9cf3-49a1ce779e45")]
   public partial interface IZDrive : IPositionAccessory
   {
      #region Accessory methods

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(3)]
      new void _OnStatusChanged([In][MarshalAs(UnmanagedType.BStr)] string strStatus);

      #endregion
      #region Position Accessory Methods

      /// <summary>
      /// Pos is a 32-bit int. MoveAbsolute and MoveRelative keep DispIds 20 and 21 from
      /// IPositionAccessory, so late-bound calls reach the same members.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(20)]
      new void MoveAbsolute([In]int Pos);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(21)]
      new void MoveRelative([In]int Pos);

      #endregion
      #region Z Drive Methods

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(38)]
      void AbortZ();

      /// <summary>
      /// The lower limit has Init and CurrentTo forms at DispIds 39 and 40, and the upper limit has
      /// them at 41 and 42. None of them takes a position argument.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(39)]
      void InitSoftwareLowerLimit();

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(40)]
      void CurrentToSoftwareLowerLimit();

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(41)]
      void InitSoftwareUpperLimit();

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(42)]
      void CurrentToSoftwareUpperLimit();

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(43)]
      void Refocus();

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(44)]
      void ZEscape();

      /// <summary>
      /// SearchAF and StopAF use DispIds 235 and 236, apart from the 38-44 block. SearchAF's mode
      /// arrives as an EnumAfSearch value.
      /// </summary>
      [DispId(235)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void SearchAF([In]EnumAfSearch lValue);

      [DispId(236)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void StopAF();

      #endregion
   }
}
