/*
 * Declares the COM port with Connect and Disconnect. No COM base interface is declared, so these
 * two fill the first slots after the dispatch methods.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
   [ComImport]
   [TypeLibType((short)0x1040)]
   [Guid("514dcb75-df97-4dfa-8407-ce33d6d558f4")]
   public interface IPort
   {
      #region Port Methods

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(10)]
      void Connect();

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(11)]
      void Disconnect();

      #endregion
   }
}
