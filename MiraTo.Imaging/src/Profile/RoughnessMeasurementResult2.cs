/*
 * Holds six roughness values in a packed struct of doubles laid out for native code. The
 * properties only read them back, and the struct is internal, so it can be filled only by code in
 * this assembly. The constructor zeroes the struct, so every value reads as 0 until it is filled.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Profile{
   public class RoughnessMeasurementResult2{


      #region Struct
      /// <summary>
      /// Six doubles with Pack 1 make a 48-byte struct with no padding.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, Pack = 1)]
      internal struct JaldanixRoughnessMeasurementResult2 {
         public double RLo;
         public double Rlr;
         public double RDeltaA;
         public double RLambdaA;
         public double RDeltaQ;
         public double RLambdaQ;
      }
      #endregion
      #region Variables
      internal JaldanixRoughnessMeasurementResult2 result = new JaldanixRoughnessMeasurementResult2();
      #endregion
      #region Constructor, Destructor
      public unsafe  RoughnessMeasurementResult2() {

         // fixed pins the field so ZeroMemory can clear the struct at its address.
         fixed (JaldanixRoughnessMeasurementResult2* ptr = &result) {
            // sizeof here is 48 bytes, which covers all six doubles.
            Win32.Kernel32.ZeroMemory(ptr, (uint)sizeof(JaldanixRoughnessMeasurementResult2));

         }
      }
      #endregion
      #region Property
      public double RLo { get { return result.RLo; } }
      public double Rlr { get { return result.Rlr; } }
      public double RDeltaA { get { return result.RDeltaA; } }
      public double RLambdaA { get { return result.RLambdaA; } }
      public double RDeltaQ { get { return result.RDeltaQ; } }
      public double RLambdaQ { get { return result.RLambdaQ; } }
      #endregion






   }
}
