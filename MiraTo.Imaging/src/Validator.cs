/*
 * Range checks for enum arguments before they reach native code.
 */
using MiraTo.Imaging;

namespace MiraTo.Imaging {
	/// <summary>
	/// ̓`FbÑjeBNX
	/// </summary>
	internal static class Validator {
		/// <summary>
		/// lWO`Ԃ̓eʒl̓`FbN
		/// </summary>
		/// <param name="value">lWO`Ԃ̓eʒl</param>
		/// <returns>`FbNʁBvPꍇA^Bs̏ꍇAU</returns>
		public static bool ValidateLattice(JaldanixLattice value) {
			// Accepts anything from Square through Hexagonal by numeric order, so every value
			// between the two passes, named or not.
			if (value < JaldanixLattice.Square) {
				return false;
			}
			if (value > JaldanixLattice.Hexagonal) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// ڑ̓eʒl̓`FbN
		/// </summary>
		/// <param name="value">ڑ̓eʒl</param>
		/// <returns>`FbNʁBvPꍇA^Bs̏ꍇAU</returns>
		public static bool ValidateConnection(JaldanixConnection value) {
			// Uses the same rule, from Four through Eight.
			if (value < JaldanixConnection.Four) {
				return false;
			}
			if (value > JaldanixConnection.Eight) {
				return false;
			}
			return true;
		}
	}
}
