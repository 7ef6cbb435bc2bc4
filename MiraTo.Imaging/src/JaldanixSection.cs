/*
 * Wraps a native section of one image channel sampled between two points. The native call fills a
 * packed struct with pointers to the sample values and their positions, and the properties read
 * from that struct. Before each fetch the previous native buffers are freed and the struct is
 * zeroed, and Dispose does the same, so one instance can be reused for many sections.
 */
using System;

using MiraTo.Imaging.Filter;
using MiraTo.Win32;
using MiraTo.D2Figure;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging {
   public class JaldanixSection:IDisposable {

      #region Struct
      [StructLayout(LayoutKind.Sequential, Pack = 1)]
      internal unsafe struct _JaldanixSection {
         /// <summary>
         /// Section and Position point into native buffers that stay valid only until the next
         /// GetSection or Dispose call.
         /// </summary>
         public int* Section;
         public VsPoint* Position;
         public Int32 Count;
         public Int32 Start;
         public Int32 End;
         public bool IsXAxis;
      }
      #endregion

      #region Variables
      internal _JaldanixSection section = new _JaldanixSection();
      #endregion




      #region Constructor, Destructor
      public JaldanixSection() {

         // The constructor zeroes the struct, so the first GetSection passes null pointers to
         // JaldanixFreeSection.
         Initialize();

      }
      #endregion

      #region DLLImports
      [DllImport("VSImaging.dll")]
      static extern void JaldanixFreeSection(ref _JaldanixSection pSection);

      [DllImport("VSImaging.dll")]
      static extern void JaldanixGetSection(IntPtr pImageData, int x1, int y1, int x2, int y2,
                                          JaldanixChannel channel, ref _JaldanixSection pSection);
      #endregion

      #region Property
      public int Count {
         get { 
            return section.Count;
         }
      }
      public int Start {
         get { 
            return section.Start;
         }
      }
      public int End { 
         get {
            return section.End;
         }
      }
      public bool IsXAxis {
         get { 
            return section.IsXAxis;
         }
      }

      /// <summary>
      /// No bounds check is made here. The caller must keep index within the section the last
      /// GetSection filled.
      /// </summary>
      public unsafe int GetSectionData( int index ){
         return section.Section[index];
      }
      public unsafe VsPoint GetXAxis(int index) {
         return section.Position[index];
      }
      #endregion

      #region Methods
      /// <summary>
      /// 이미지 섹션을 얻어온다.
      /// </summary>
      /// <param name="image">대상 이미지</param>
      /// <param name="segment">대상 이미지 구간</param>
      /// <param name="channel">대상 이미지 채널</param>
      public void GetSection(IJaldanixImage image,D2Segment segment,JaldanixChannel channel){
         // The segment is reduced to its start and end points and then to four integer
         // coordinates.
         GetSection(image, segment.Start, segment.End, channel);
      }

      public void GetSection(IJaldanixImage image, D2Point start, D2Point end, JaldanixChannel channel) {
         GetSection(image, start.X, start.Y, end.X, end.Y, channel);
      }

      /// <summary>
      /// All four coordinates must lie inside the image. For a width of 640, x1 and x2 may range
      /// from 0 to 639, and anything else throws ArgumentOutOfRangeException before the old section
      /// is freed.
      /// </summary>
      public void GetSection(IJaldanixImage image, int x1, int y1, int x2, int y2, JaldanixChannel channel){
         IntPtr pSrc = ImageDataUtil.GetJaldanixImageData(image);
         if (pSrc == IntPtr.Zero)
            throw new NotSupportedException();

         if (x1 < 0 || x1 >= image.Width || x2 < 0 || x2 >= image.Width
             || y1 < 0 || y1 >= image.Height || y2 < 0 || y2 >= image.Height)
            throw new ArgumentOutOfRangeException();
         // The old buffers are freed and the struct zeroed before the new fetch, so the previous
         // section is gone even if the native call fills nothing.
         JaldanixFreeSection( ref section);
         Initialize();
         JaldanixGetSection(pSrc, x1, y1,x2 , y2, channel, ref section);
      }

      /// <summary>
      /// The fixed block pins the struct field so ZeroMemory can clear Marshal.SizeOf bytes at its
      /// address.
      /// </summary>
      private unsafe void Initialize(){
         fixed(_JaldanixSection* ptr = &section ){
            Kernel32.ZeroMemory((IntPtr)ptr, (uint)Marshal.SizeOf(section));
         }
      }

      public void Dispose() {

         // Frees the native buffers and zeroes the struct, so later calls see null pointers.
         JaldanixFreeSection( ref section);
         Initialize();

      }
      #endregion




   }
}
