using System;

namespace MiraTo.Imaging.Filter {
	/// <summary>
	/// clσNX̒ۃNX
	/// </summary>
	public abstract class MorphFilterBase : VsFilterBase {
		/// <summary>
		/// s
		/// @sClUN
		/// </summary>
		private int numberOfTimes = 0;

		#region Abstract Method

		/// <summary>
		/// numberOfTimes is passed by ref so the native filter can write back a count.
		/// </summary>
		abstract protected unsafe void DoFilterMorph(IntPtr pSrc, IntPtr pDest,
			VsRect* pRect, MorphFilterParameter parameter, ref int numberOfTimes, bool parallelProc);

		#endregion

		/// <summary>
		/// RXgN^
		/// </summary>
		public MorphFilterBase() { }

		/// <summary>
		/// VORWXgcN
		/// </summary>
		/// <param name="pSrc">Pf[^</param>
		/// <param name="pDest"> X𐶐PfʒtPfj</param>
		/// <param name="pRect">Ó͈ioӁj</param>
		/// <param name="parameter">FBp[^</param>
		/// <param name="parallelProc">񓯊t空</param>
		protected override unsafe void DoFilter(IntPtr pSrc, IntPtr pDest,
			VsRect* pRect, IVsFilterParameters parameter, bool parallelProc) {

			//p[^𐧌lt^
			if (parameter == null) {
				// The parameter must be a MorphFilterParameter, whose struct is pinned and passed
				// to native code.
				throw new ArgumentNullException();
			}
			if (!(parameter is MorphFilterParameter)) {
				throw new ArgumentException();
			}
			MorphFilterParameter param = (MorphFilterParameter)parameter;

			// The shared field is passed by ref, so its value carries over between calls on the
			// same instance.
			DoFilterMorph(pSrc, pDest, pRect, param, ref numberOfTimes, parallelProc);
	
		}
	}
}
