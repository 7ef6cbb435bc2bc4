/*
 * Runs a native least-squares inclination filter from one profile into another. It first checks
 * that both profiles have equal lengths and that the parameter is the matching type. It then
 * passes the raw data pointers, the destination length and the parameter struct to native code. On
 * success, the minimum and maximum reported in a stack-allocated result are copied into the
 * destination profile.
 */
using System;

using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Profile
{
	public class InclinationByLeastSquaresMethodProfileFilter : IProfileFilter
	{
		
		[DllImport("VSImaging.dll", EntryPoint="JaldanixFilterProfileInclinationByLeastSquaresMethod")]
		private static extern unsafe bool JaldanixFilterProfileInclinationByLeastSquaresMethod(IntPtr src, IntPtr dest, int length, ref InclinationByLeastSquaresMethodProfileFilterParameter.JaldanixFilterProfileInclinationByLeastSquaresMethodParameter parameter, JaldanixFilterProfileResult* pResult);
	
	
	
	
		public InclinationByLeastSquaresMethodProfileFilter()
		{
		}


		public unsafe void Do(Profile src, Profile	dest, IProfileFilterParameter parameter)
		{
			// Native code processes dest.Length samples from both buffers, so the source must be
			// exactly as long.
			if (src.Length != dest.Length) {
				throw new JaldanixException(JaldanixException.Errors.InvalidParameter);
			}
			if (parameter == null) {
				throw new JaldanixException(JaldanixException.Errors.InvalidArgument);
			}
			// A null parameter is reported as InvalidArgument; a parameter of the wrong type is
			// reported as InvalidParameter.
			if ((parameter is InclinationByLeastSquaresMethodProfileFilterParameter) == false) {
				throw new JaldanixException(JaldanixException.Errors.InvalidParameter);
			}
			InclinationByLeastSquaresMethodProfileFilterParameter p = (InclinationByLeastSquaresMethodProfileFilterParameter)parameter;
			JaldanixFilterProfileResult r;
			r = new JaldanixFilterProfileResult();
			// r is a local on the stack, so its address can be taken without pinning.
			JaldanixFilterProfileResult* res = &r;
			bool ret = JaldanixFilterProfileInclinationByLeastSquaresMethod(src.profile.Data, dest.profile.Data, dest.Length, ref p.parameter, res);
			if (ret == false) {
				throw new JaldanixException(JaldanixException.Errors.ProfileFilterExecutionError);
			}
			// Only Min and Max are written back; the destination's MinIndex and MaxIndex keep
			// their earlier values.
			dest.profile.Min = res->Min;
			dest.profile.Max = res->Max;
		}
 	}
}
