/*
 * Applies the native inclination calculation to a profile, writing the result into a destination
 * profile of equal length. The native call also reports the minimum and maximum, which are copied
 * into the destination profile so they stay with the new data.
 */
using System;
using System.Runtime.InteropServices;
using MiraTo.Imaging.Profile;

namespace MiraTo.Imaging.Profile {
   public class InclinationProfileFilter:IProfileFilter{
      #region DLLImports
      [DllImport("VSImaging.dll")]
      static unsafe extern bool JaldanixFilterProfileInclination(
                                  IntPtr src, IntPtr dest, int length,
                                  ref InclinationProfileFilterParameter.JaldanixFilterProfileInclinationParameter parameter,
                                  JaldanixFilterProfileResult* pResult
                     );
      #endregion

      #region Method
      public unsafe void Do(Profile src, Profile dest, IProfileFilterParameter parameter) {
         // The length check comes before the null check, so a length mismatch is reported as an
         // invalid parameter even when parameter is null.
         if (src.Length != dest.Length)
            throw new JaldanixException(JaldanixException.Errors.JALDANIX_E_INVALIDPARAM);
         if (parameter == null)
            throw new JaldanixException(JaldanixException.Errors.JALDANIX_E_INVALIDPOINTER);

         if (!(parameter is InclinationProfileFilterParameter))
            throw new JaldanixException(JaldanixException.Errors.JALDANIX_E_INVALIDPARAM);

         InclinationProfileFilterParameter ir = (InclinationProfileFilterParameter)parameter;
         JaldanixFilterProfileResult result = new JaldanixFilterProfileResult();
         // The result is a local struct, so taking its address needs no pinning.
         JaldanixFilterProfileResult* pResult = &result;
         bool ret = JaldanixFilterProfileInclination(src.profile.Data, dest.profile.Data, dest.Length, ref ir.parameter, pResult);
         // When the native call fails, dest.profile.Min and Max are left unchanged and
         // JaldanixException is thrown.
         if (!ret) throw new JaldanixException(JaldanixException.Errors.JALDANIX_E_FAILCALCULATE);
         dest.profile.Min = pResult->Min;
         dest.profile.Max = pResult->Max;

      }




      #endregion



   }
}
