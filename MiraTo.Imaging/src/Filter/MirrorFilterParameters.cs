/*
 * Parameter block for a mirror filter: the mirror direction in a one-field packed struct for
 * native code, starting as horizontal.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
    public class MirrorFilterParameters : IVsFilterParameters
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct JaldanixFilterMirrorParameter
        {
            public JaldanixFilterMirrorType FilterMirrorType;
        };

        internal JaldanixFilterMirrorParameter parameter = new JaldanixFilterMirrorParameter();

        public MirrorFilterParameters()
        {
            parameter.FilterMirrorType = JaldanixFilterMirrorType.Horizontal;
        }

        public JaldanixFilterMirrorType MirrorType
        {
            get
            {
                return parameter.FilterMirrorType;
            }
            set
            {
                parameter.FilterMirrorType = value;
            }
        }

        public bool Validate(IJaldanixImage image)
        {
            // Any value other than exactly Horizontal or Vertical is rejected, including values
            // cast from out-of-range integers; the image argument is ignored.
            if ((parameter.FilterMirrorType != JaldanixFilterMirrorType.Horizontal) && (parameter.FilterMirrorType != JaldanixFilterMirrorType.Vertical))
            {
                return false;
            }
            return true;
        }
    }
}
