/*
 * Computes the inclination over a range for a profile through the native routine. The calculated
 * values go into dest, and dest's Min and Max are updated from the result struct that the native
 * code fills.
 */
using System;
using System.Runtime.InteropServices;
using MiraTo.Imaging.Profile;

namespace MiraTo.Imaging.Profile {
   public class InclinationRangeProfileFilter:IProfileFilter {
      #region DLLImports
      [DllImport("VSImaging.dll")]
      static unsafe extern bool JaldanixFilterProfileInclinationRange( 
                                  IntPtr src, IntPtr dest, int length
                           , ref InclinationRangeProfileFilterParameter.JaldanixFilterProfileInclinationRangeParameter parameter, 
                             JaldanixFilterProfileResult* pResult
                     );
      #endregion

      #region Method
      public unsafe  void Do(Profile src, Profile dest, IProfileFilterParameter parameter) {
         // Source and destination must have the same length. dest.Length is the count passed to
         // the native code, so the two sides agree on the number of samples.
         if (src.Length != dest.Length)
            throw new JaldanixException(JaldanixException.Errors.JALDANIX_E_INVALIDPARAM );
         if (parameter == null)
            throw new JaldanixException(JaldanixException.Errors.JALDANIX_E_INVALIDPOINTER);

         // Any other IProfileFilterParameter type is rejected with INVALIDPARAM, and a null one
         // with INVALIDPOINTER.
         if (!(parameter is InclinationRangeProfileFilterParameter))
            throw new JaldanixException(JaldanixException.Errors.JALDANIX_E_INVALIDPARAM);

         InclinationRangeProfileFilterParameter ir = (InclinationRangeProfileFilterParameter)parameter;
         JaldanixFilterProfileResult result = new JaldanixFilterProfileResult();
         // This points to a stack local, so the address stays fixed for the whole native call.
         JaldanixFilterProfileResult* pResult = &result;
         bool ret = JaldanixFilterProfileInclinationRange(src.profile.Data, dest.profile.Data, dest.Length, ref ir.parameter, pResult);
         // On failure FAILCALCULATE is thrown and dest keeps its previous Min and Max.
         if (!ret) throw new JaldanixException(JaldanixException.Errors.JALDANIX_E_FAILCALCULATE);
         dest.profile.Min = pResult->Min;
         dest.profile.Max = pResult->Max;

      }



      #endregion

   }
}
