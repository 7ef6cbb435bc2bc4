/*
 * Parameter block for a matrix filter: a filter count and a matrix type in a packed struct that
 * native code reads. A static helper asks VSImaging.dll for the filter size that belongs to a
 * matrix type.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
    public class FilterMatrixParameter : IVsFilterParameters
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct JaldanixFilterMatrixParameter
        {
            public int FilterCount;
            public JaldanixFilterMatrixTypes MatrixType;

        };

        [DllImport("VSImaging.dll", EntryPoint = "JaldanixGetFilterSize")]
        private static extern JaldanixFilterSize JaldanixGetFilterSize(JaldanixFilterMatrixTypes type);

        internal JaldanixFilterMatrixParameter parameter = new JaldanixFilterMatrixParameter();

        /// <summary>
        /// Defaults to a count of 1 and the SMO3_1 matrix type.
        /// </summary>
        public FilterMatrixParameter()
        {
            parameter.FilterCount = 1;
            parameter.MatrixType = JaldanixFilterMatrixTypes.SMO3_1;
        }

        /// <summary>
        /// Requires a positive count and a matrix type whose numeric value is above zero; the image
        /// argument is not consulted.
        /// </summary>
        public bool Validate(IJaldanixImage image)
        {
            return ((parameter.FilterCount > 0) && (parameter.MatrixType > 0));
        }

        public int Count
        {
            get
            {
                return parameter.FilterCount;
            }
            set
            {
                parameter.FilterCount = value;
            }
        }

        public JaldanixFilterMatrixTypes MatrixType
        {
            get
            {
                return parameter.MatrixType;
            }
            set
            {
                parameter.MatrixType = value;
            }
        }

        public static JaldanixFilterSize GetFilterSize(JaldanixFilterMatrixTypes type)
        {
            return JaldanixGetFilterSize(type);
        }
    }
}
