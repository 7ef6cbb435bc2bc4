/*
 * Enumerations and one packed struct that describe native filter options. They cover matrix kernel
 * identifiers, kernel sizes, threshold methods, mirror directions, lookup table kinds, resample
 * types and the edge combination mode. Several enums give explicit values, so their default of 0
 * may have no name.
 */
using System;
using System.Runtime.InteropServices;
using MiraTo.Imaging;
using MiraTo.Imaging.Filter;
using MiraTo.Imaging.Profile;
using MiraTo.Win32;
using MiraTo.D2Figure;
using System.Drawing.Imaging;

namespace MiraTo.Imaging.Filter {
   #region Enum JaldanixFilterMatrixTypes.cs
   /// <summary>
   /// Each kernel family starts at its own hundred and the members after it count up by one. For
   /// example SMO3_2 is 101 and SMO9_2 is 109.
   /// </summary>
   public enum JaldanixFilterMatrixTypes {
      Undefined = -1,
      SMO3_1 = 100, SMO3_2, SMO3_3, SMO3_4, SMO5_1, SMO5_2, SMO7_1, SMO7_2, SMO9_1, SMO9_2,
      GAU3_1 = 200, GAU3_2, GAU3_3, GAU5_1, GAU7_1, GAU9_1,

      /// <summary>
      /// Sixteen members per size: GRA3_1 to GRA3_16 are 300 to 315.
      /// </summary>
      GRA3_1 = 300, GRA3_2, GRA3_3, GRA3_4, GRA3_5, GRA3_6, GRA3_7, GRA3_8, GRA3_9, GRA3_10, GRA3_11, GRA3_12, GRA3_13, GRA3_14, GRA3_15, GRA3_16,
      /// <summary>
      /// GRA5_1 continues from the block above at 316.
      /// </summary>
      GRA5_1, GRA5_2, GRA5_3, GRA5_4, GRA5_5, GRA5_6, GRA5_7, GRA5_8, GRA5_9, GRA5_10, GRA5_11, GRA5_12, GRA5_13, GRA5_14, GRA5_15, GRA5_16,
      /// <summary>
      /// GRA7_1 is 332.
      /// </summary>
      GRA7_1, GRA7_2, GRA7_3, GRA7_4, GRA7_5, GRA7_6, GRA7_7, GRA7_8, GRA7_9, GRA7_10, GRA7_11, GRA7_12, GRA7_13, GRA7_14, GRA7_15, GRA7_16,
      /// <summary>
      /// GRA9_1 is 348 and GRA9_16 is 363, still below the LAP block at 400.
      /// </summary>
      GRA9_1, GRA9_2, GRA9_3, GRA9_4, GRA9_5, GRA9_6, GRA9_7, GRA9_8, GRA9_9, GRA9_10, GRA9_11, GRA9_12, GRA9_13, GRA9_14, GRA9_15, GRA9_16,

      LAP3_1 = 400, LAP3_2, LAP3_3, LAP3_4, LAP5_1, LAP5_2, LAP7_1, LAP7_2, LAP9_1, LAP9_2,
   }
   #endregion

   #region Enum JaldanixFilterSize
   /// <summary>
   /// The sizes are numbered 1 to 4 and Invalid is -1, so 0 has no name.
   /// </summary>
   public enum JaldanixFilterSize {
      Invalid = -1,
      Size3_3 = 1,
      Size5_5 = 2,
      Size7_7 = 3,
      Size9_9 = 4,
   }
   #endregion

   #region Enum JaldanixFilterThresholdCalcType
   public enum JaldanixFilterThresholdCalcType {
      Distinction,
      Mode,
      Valley,
      Slope,
      PTile
   }
   #endregion

   #region Enum JaldanixFilterMirrorType
   /// <summary>
   /// Horizontal is 1 and Vertical is 2, so a default value of 0 matches neither.
   /// </summary>
   public enum JaldanixFilterMirrorType {
      Horizontal = 1,
      Vertical = 2
   }
   #endregion

   #region Enum JaldanixFilterLookUpTableType
   /// <summary>
   /// Count comes last with the value 9, the number of kinds before it.
   /// </summary>
   public enum JaldanixFilterLookUpTableType {
      Parallel,
      NotParallel,
      Quantization,
      Extract,
      Gamma,
      Log,
      Contour,
      ContourLinear,
      HistgramAutoCorrection,
      Count
   }
   #endregion

   #region Enum JaldanixResampleType.cs
   /// <summary>
   /// Only these two explicit values exist, so default(JaldanixResampleType) is not a named member.
   /// </summary>
   public enum JaldanixResampleType {
      Lanczos = 8,
      Hermite = 11
   }
   #endregion

   #region Edge Filter Parameter
   /// <summary>
   /// Sequential layout with Pack 1 keeps the single enum field at offset 0 for the native call.
   /// </summary>
   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   internal struct JaldanixFilterEdgeParameter {
      public JaldanixFilterEdgeProc FilterEdgeProc;
   }

   /// <summary>
   /// Max is 0, Add is 1 and Vector is 2. SobelFilter always sends Add.
   /// </summary>
   internal enum JaldanixFilterEdgeProc {
      Max,
      Add,
      Vector
   }
   #endregion


}
