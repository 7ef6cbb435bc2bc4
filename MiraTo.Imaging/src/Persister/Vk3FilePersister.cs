/*
 * Loads a Vk3 image file through VSImaging.dll. It returns the native image wrapped as
 * JaldanixImageData and fills the format-specific data object that is passed in.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Persister
{
    public class Vk3FilePersister : IJaldanixImagePersister
    {
        [DllImport("VSImaging.dll", EntryPoint = "JaldanixLoadVk3")]
        private static extern unsafe Boolean JaldanixLoadVk3(IntPtr strFileName, IntPtr* pImageData, ref Vk3DependentData.JaldanixVk3DependentData JaldanixVk3DependentData);

        public Vk3FilePersister()
        {
        }

        public IJaldanixImage Load(string fileName, IFormatDependentData dependentData)
        {
            unsafe
            {
                IntPtr pImageData = IntPtr.Zero;

                // Without caller data, a default Vk3DependentData is used; any other
                // IFormatDependentData type makes the cast below throw InvalidCastException.
                if (dependentData == null)
                {
                    dependentData = new Vk3DependentData();
                }
                Vk3DependentData dependentData_ = (Vk3DependentData)dependentData;

                // The file name reaches native code as a temporary unmanaged UTF-16 copy, freed in
                // the finally block whether loading succeeds or throws.
                IntPtr p = Marshal.StringToHGlobalUni(fileName);
                try
                {
                    // The dependent data struct is passed by reference so native code can fill it
                    // in; a false return throws a plain Exception.
                    if (!JaldanixLoadVk3(p, &pImageData, ref dependentData_.vk3DependentData))
                    {
                        throw new System.Exception();
                    }
                    // A successful load that yields a zero image pointer returns null rather than
                    // a wrapper.
                    return pImageData == IntPtr.Zero ? null : new JaldanixImageData(pImageData);
                }
                finally
                {
                    Marshal.FreeHGlobal(p);
                }
            }
        }

        public void Save(string fileName, IJaldanixImage image, IFormatDependentData dependentData)
        {
        }
    }
}
