/*
 * Exposes a COM collection of devices as a dual interface that .NET code can walk with foreach.
 * The runtime, not C# bodies, carries every call to the COM object.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
   [ComImport]
   [TypeLibType((short)0x1040)]
   [Guid("3d33843a-7bfe-4f92-bd68-5dcb9dc2d754")]
   public interface IBellerioLvDevices : IEnumerable
   {
      /// <summary>
      /// DispId -4 is the standard new-enum id. The custom marshaler turns the returned
      /// IEnumVARIANT into an IEnumerator, so foreach works without handling VARIANTs by hand.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
      [DispId(-4)]
      new IEnumerator GetEnumerator();

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(32)]
      void Refresh();
   }
}
