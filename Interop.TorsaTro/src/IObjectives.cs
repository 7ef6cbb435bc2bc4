/*
 * Presents the objectives collection as a dual COM interface that .NET can enumerate with foreach.
 * It declares nothing beyond the enumerator.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
   [ComImport]
   [TypeLibType((short)0x1040)]
   [Guid("21cbb8ee-2998-4e75-be4e-b3d13969a9a8")]
   public partial interface IObjectives : IEnumerable
   {
      /// <summary>
      /// Because the enumerator uses the standard new-enum DispId, late-bound clients can find it
      /// too.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(-4)]
      [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
      new IEnumerator GetEnumerator();
   }
}
