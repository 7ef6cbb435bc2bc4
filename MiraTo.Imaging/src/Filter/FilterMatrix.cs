/*
 * Holds a filter matrix fetched from VSImaging.dll for a given matrix type and exposes its size,
 * gain, bias, total and single elements. GetFilterMatrix must run first: until then the struct has
 * its defaults, with zero scalars and a null element array.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
    public class FilterMatrix
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct JaldanixFilterMatrix
        {
            public JaldanixFilterMatrixTypes MatrixType;
            public JaldanixFilterSize FilterSize;
            /// <summary>
            /// A fixed run of 81 ints, which is enough for a 9 by 9 matrix.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 81)]
            public int[] Matrix;
            public int Gain;
            public int Bias;
            public int Total;
        };

        [DllImport("VSImaging.dll", EntryPoint = "JaldanixGetFilterMatrix")]
        private static extern void JaldanixGetFilterMatrix(JaldanixFilterMatrixTypes type, out JaldanixFilterMatrix pMatrix);

        public JaldanixFilterSize FilterSize
        {
            get
            {
                return matrix.FilterSize;
            }
        }

        public int Gain
        {
            get
            {
                return matrix.Gain;
            }
        }
        public int Bias
        {
            get
            {
                return matrix.Bias;
            }
        }

        public int Total
        {
            get
            {
                return matrix.Total;
            }
        }


        private JaldanixFilterMatrix matrix = new JaldanixFilterMatrix();

        public void GetFilterMatrix(JaldanixFilterMatrixTypes type)
        {
            JaldanixGetFilterMatrix(type, out matrix);
        }

        /// <summary>
        /// Reads row-major, with i as the column, j as the row and a row width of 2 *
        /// (int)FilterSize + 1. For example, a width of 3 puts (i = 2, j = 1) at index 5. An index
        /// past 80 throws IndexOutOfRangeException.
        /// </summary>
        public int GetMatrix(int i, int j)
        {
            return matrix.Matrix[(((int)(matrix.FilterSize)) * 2 + 1) * j + i];
        }
    }
}
