using System;

namespace eTiling.Microscope {
	/// <summary>
	/// Exception class used by Microscope class
	/// </summary>
	internal class MicroscopeException : Exception {
		/// <summary>
		/// Carries only a message; no inner exception is kept.
		/// </summary>
		public MicroscopeException( string message ) : base( message ) {
		}
	}
}
