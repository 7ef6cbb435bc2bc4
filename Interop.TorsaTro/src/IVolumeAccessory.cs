/*
 * Declares a COM accessory changed by Increase and Decrease, neither of which takes a step-size
 * argument. IVolumeAccessory2 extends it.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
   [ComImport]
   [TypeLibType((short)0x1040)]
   [Guid("1465605c-a9ec-414a-8205-f98c782243de")]
   public interface IVolumeAccessory : IScopeAccessory
   {
      #region Accessory Methods

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(3)]
      new void _OnStatusChanged([In][MarshalAs(UnmanagedType.BStr)] string strStatus);

      #endregion
      #region Volume Accessory Methods

      /// <summary>
      /// Both calls take no value and return nothing. A device-side failure arrives only as an
      /// exception from the HRESULT.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(22)]
      void Increase();

      [DispId(23)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void Decrease();

      #endregion
   }
}
