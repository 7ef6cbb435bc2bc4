/*
 * Shared contracts and native-facing types for the imaging library. They include interfaces for
 * progress reporting, regions of interest and images, and enums for box modes, targets, lattices,
 * file types, line styles and units. Packed structs and callback delegates for calibration, VK3
 * raw data and progress reporting are also here.
 */
using System;
using System.Runtime.InteropServices;
using D2Rectangle = MiraTo.D2Figure.D2Rectangle;
using D2Point = MiraTo.D2Figure.D2Point;
using System.Drawing.Imaging;

namespace MiraTo.Imaging{
   public interface IProgressListener {
      void UpdateProgress(int persent);
      bool IsProgressCancel();
   }

   /// <summary>
   /// GetOuterRectangle and GetMask take the image width and height. In FilterUtil.ReflectInRoi the
   /// mask is read row by row, and a mask value of 0 marks a pixel outside the region.
   /// </summary>
   public interface IRoi : ICloneable, IDisposable {
      bool IsReverse { get; set; }

      event EventHandler ChangedRoi;

      D2Rectangle GetOuterRectangle(int w, int h);

      MaskImage GetMask(int w, int h);
   }

   /// <summary>
   /// 이미지를 표현하는 인터페이스 입니다.
   /// @note  D3이미지 객체들과 VSImaing.dll lib의 연결을 위해 필요합니다.
   /// </summary>
   public interface IJaldanixImage : IDisposable, ICloneable {
      int Width { get; }
      int Height { get; }
      /// <summary>
      /// ByteCount Per Pixel (1 or 2 or 3 or 4)
      /// </summary>
      int BytesPerPixel { get; }
      JaldanixPixelFormat PixelFormat { get; }
      JaldanixOrigin Origin { get; }
      bool IsFormatGrayscale { get; }
      bool IsFormatBgr { get; }
      bool IsFormatIndexed { get; }
      int MaxValue { get; }
      int Depth { get; }
      int Stride { get; }

      bool IsSameSize(IJaldanixImage image);

      bool IsSamePixelFormat(IJaldanixImage image);

      void Copy(IJaldanixImage image);

      bool Fill(IRoi roi, int color);

      JaldanixColor GetPixel(int x, int y);

   }

   public enum JaldanixBoxModes {
      JaldanixBoxModeCut,
      JaldanixBoxModeBorderLine,
      JaldanixBoxModeAreaRate
   }

   /// <summary>
   /// A flags enum, so sides combine bitwise. All is 15 and None is 0.
   /// </summary>
   [Flags]
   public enum JaldanixBoxModeBorderMasks {
      Top = 1,
      Bottom = 2,
      Left = 4,
      Right = 8,
      None = 0,
      All = Top | Bottom | Left | Right
   }

   public enum JaldanixTargetObjects {
      Bright,
      Dark,
      Count
   }

   /// <summary>
   /// Hexagonal is an alias with the same value as Hexagon.
   /// </summary>
   public enum JaldanixLattice {
      Square,
      Hexagon,
      Hexagonal = Hexagon
   }

   
   public enum JaldanixImageFileType {
      /// <summary>
      /// Undefined is -1, so default(JaldanixImageFileType) is Frn and not Undefined.
      /// </summary>
      Undefined = -1,

      Frn,
      Bitmap,
      Jpeg,
      Png,
      Tiff,
      /// <summary>
      /// TIFF shares the value of Tiff, so the two compare equal and a switch can only have a case
      /// for one of them.
      /// </summary>
      TIFF = Tiff,

      Ergo,
      Tdv,
      Tdr,
      Ols,
      Vk3,
      Vk4,
      Lext4000
   }

   public enum JaldanixFilterBitsOperationType {
      High,
      Low
   }

   public enum JaldanixLineEdgeStyles {
      Normal,
      Arrow,
      Terminate
   }

   /// <summary>
   /// The packed layout must match the native struct. Data is a raw pointer whose buffer is not
   /// owned by this struct.
   /// </summary>
   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct JaldanixVk3OriginalData {
      public int Width;
      public int Height;
      public int BytesPerPixel;
      public IntPtr Data;
   }

   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct JaldanixSimpleCalibration {
      public double Coefficient;
      public JaldanixCalibrationUnit Unit;
   }

   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct JaldanixCalibration {
      public JaldanixEquationTypes Type;
      public VsmCoefficient Coefficient;
      public JaldanixCalibrationUnit Unit;
      public bool IsEnableMinus;
   }

   /// <summary>
   /// Count is 9, the number of real units. The aliases declared after it reuse earlier values and
   /// do not add units.
   /// </summary>
   public enum JaldanixCalibrationUnit {
      Pixel,
      Nm,
      Um,
      Mm,
      Cm,
      M,
      Km,
      Mil,
      Inch,
      Count,
      /// <summary>Names used by the application for the same units. Dummy means no physical calibration (pixel).</summary>
      Dummy = Pixel,
      um = Um, m = M, JaldanixCalUnitMicrometer = Um,
      VisCalibUnitPixel = Pixel, VisCalibUnitNm = Nm, VisCalibUnitUm = Um, VisCalibUnitMm = Mm, VisCalibUnitCm = Cm,
      VisCalibUnitM = M, VisCalibUnitKm = Km, VisCalibUnitMil = Mil, VisCalibUnitInch = Inch,
   }
   /// <summary>
   /// Holds three raw pointers for the native side. Args matches the IntPtr args parameter that
   /// both delegates below receive.
   /// </summary>
   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   public struct JaldanixProgress {
	   public IntPtr Proc;
	   public IntPtr IsCancel;
	   public IntPtr Args;
   }
   /// <summary>
   /// persent is passed as a plain int.
   /// </summary>
   public delegate void JaldanixProgressProc(int persent, IntPtr args);
   public delegate bool JaldanixProgressIsCancel(IntPtr args);
}
