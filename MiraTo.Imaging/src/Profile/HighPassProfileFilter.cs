/*
 * Runs a native high-pass filter over a profile: Do checks the lengths and the parameter type,
 * then passes the native structures of source, destination and spline parameter by reference to
 * JaldanixFilterProfileHighPass.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Profile
{
    public class HighPassProfileFilter : IProfileFilter
    {
        [DllImport("VSImaging.dll")]
        private static extern void JaldanixFilterProfileHighPass(ref Profile.JaldanixProfile src,
                                                ref Profile.JaldanixProfile dest,
                                                ref SplineProfileFilterParameter.JaldanixFilterProfileSplineParameter pParameter); 
                                                        
        #region public method
        public void Do(Profile src, Profile dest, IProfileFilterParameter parameter)
        {
            // This runs before the null test, so a null parameter with unequal lengths is reported
            // as IllegalParameter, not NullParameter.
            if (src.Length != dest.Length)
                throw new JaldanixException(JaldanixException.Errors.IllegalParameter);
            if (parameter == null)
                throw new JaldanixException(JaldanixException.Errors.NullParameter);
            if (!(parameter is SplineProfileFilterParameter))
                throw new JaldanixException(JaldanixException.Errors.IllegalParameter);

            SplineProfileFilterParameter param = (SplineProfileFilterParameter)parameter;

            JaldanixFilterProfileHighPass(
                ref src.profile,
                ref dest.profile,
                ref param.parameter);

        }
        #endregion //public method
    }
}
