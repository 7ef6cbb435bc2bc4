/*
 * Carries one integer, BaseProfileIndex, for a least-squares inclination profile filter. It is
 * stored in a packed, sequential struct for native interop, and the property reads and writes it
 * directly without any range check.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Profile
{
    public class InclinationByLeastSquaresMethodProfileFilterParameter : IProfileFilterParameter
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct JaldanixFilterProfileInclinationByLeastSquaresMethodParameter
        {
            public int BaseProfileIndex;
        }
        internal JaldanixFilterProfileInclinationByLeastSquaresMethodParameter parameter;

        public InclinationByLeastSquaresMethodProfileFilterParameter()
        {
        }

        public int BaseProfileIndex
        {
            get { return parameter.BaseProfileIndex; }
            set { parameter.BaseProfileIndex = value; }
        }
    }
}
