/*
 * Extends the volume accessory with On and Off. The inherited calls are redeclared with new, in
 * the base's order and with the same DispIds, so they fill this interface's first slots. On and
 * Off come after them.
 */
using TorsaTro;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
   [ComImport]
   [TypeLibType((short)0x1040)]
   [Guid("c159095b-7fde-496b-b47f-9749da5f4ecb")]
   public interface IVolumeAccessory2 : IVolumeAccessory
   {
      #region Accessory methods

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(3)]
      new void _OnStatusChanged([In][MarshalAs(UnmanagedType.BStr)] string strStatus);

      #endregion
      #region Volume Accessory Methods

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(22)]
      new void Increase();

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(23)]
      new void Decrease();

      #endregion
      #region Volume Accessory 2 Methods

      /// <summary>
      /// On and Off use DispIds 20 and 21, lower than Increase and Decrease at 22 and 23. Slots
      /// follow declaration order rather than DispId, so On and Off still come last in the layout.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(20)]
      void On();

      [DispId(21)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void Off();

      #endregion

   }
}
