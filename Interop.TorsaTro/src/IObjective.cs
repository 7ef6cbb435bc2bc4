/*
 * Describes one objective on the COM side. It has a status callback, an ObjectiveData property and
 * a setter that takes seven separate arguments.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TorsaTro
{
   [ComImport]
   [DefaultMember("Position")]
   [Guid("5ab19f95-28de-425f-835b-46f3db18e34c")]
   [TypeLibType((short)0x1040)]
   public partial interface IObjective : _IElement
   {
      #region Accessory Methods

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(3)]
      new void _OnStatusChanged([In][MarshalAs(UnmanagedType.BStr)] string strStatus);

      #endregion
      #region Objective Methods

      /// <summary>
      /// get_ObjectiveData and set_ObjectiveData share DispId 37 and carry SpecialName. That makes
      /// them the get and put halves of one COM property rather than two unrelated methods.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName]
      [DispId(37)]
      ObjectiveData get_ObjectiveData();

      /// <summary>
      /// [In] ref passes the struct as a pointer to the caller's value for the put half of the
      /// property.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName]
      [DispId(37)]
      void set_ObjectiveData([In] ref ObjectiveData pVal);

      /// <summary>
      /// Every argument is in-only. The ints cross as 32-bit COM longs and the doubles as 64-bit
      /// floats, so nothing is narrowed on the way.
      /// </summary>
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(40)]
      void SetObjectiveData([In]int lObjectiveModel, [In]int lObjectiveType, [In]double dMagnification, [In]double dWorkingDistance, [In]double dNumericalAperture, [In]int lCondenserType, [In]int lDICPrismPosition);

      #endregion

   }
}
