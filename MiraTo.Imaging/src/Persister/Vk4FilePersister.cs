/*
 * Loads VK4 files through the native loader into a JaldanixImageData. The dependent data is
 * exchanged through the Vk3DependentData struct, and saving is not supported. The file name is
 * marshalled as a Unicode HGlobal string and freed in a finally block, whether loading succeeds or
 * throws.
 */
using System;
using System.Runtime.InteropServices;
using MiraTo.Win32;

namespace MiraTo.Imaging.Persister {
   public class Vk4FilePersister :IJaldanixImagePersister {
      #region DLLImports
      [DllImport("VSImaging.dll", CallingConvention = CallingConvention.StdCall)]
      static extern unsafe bool JaldanixLoadVk4(IntPtr strFileName,
                                            IntPtr* pImageData, ref Vk3DependentData.JaldanixVk3DependentData JaldanixVk3DependentData);
      #endregion
         #region IJaldanixImagePersister 멤버

      public unsafe IJaldanixImage Load(string fileName, IFormatDependentData dependentData) {

         IntPtr pData = IntPtr.Zero;
         if (dependentData == null) {
            // With no dependent data a new Vk3DependentData is used, so the native call always
            // gets a struct to fill.
            dependentData = new Vk3DependentData();
         }
         // Dependent data of any other type makes this cast throw InvalidCastException.
         Vk3DependentData jpegData = (Vk3DependentData)dependentData;
         IntPtr intptrFileName = Marshal.StringToHGlobalUni(fileName);
         try {
            if (!JaldanixLoadVk4(intptrFileName, &pData, ref jpegData.vk3DependentData)) {
               throw new Exception();
            }
            // A successful call that returns no image pointer yields null instead of an image.
            return pData == IntPtr.Zero ? null : new JaldanixImageData(pData);
         } finally {
            Marshal.FreeHGlobal(intptrFileName);
         }
      }

      public void Save(string fileName, IJaldanixImage image, IFormatDependentData dependentData) {
         throw new NotSupportedException();
      }
      #endregion

   }
}
