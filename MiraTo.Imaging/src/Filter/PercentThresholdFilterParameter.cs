/*
 * Stores a threshold range as a percentage of an image's density span and turns it into an
 * absolute ThresholdFilterParameters. Validate requires Lo to be at most Hi and both to lie within
 * 0 to 100. The conversion first reads the image's minimum and maximum densities.
 */
using MiraTo.Imaging.Persister;

namespace MiraTo.Imaging.Filter{
	/// <summary>
	/// JaldanixThresholdFilterのパラメータを表すクラスです。
	/// </summary>
	public class PercentThresholdFilterParameter : IVsFilterParameters{
		/// <summary>
		/// しきい値の下限値
		/// </summary>
		public const int MinThreshold = 0;
		/// <summary>
		/// しきい値の上限値
		/// </summary>
		public const int MaxThreshold = 100;
		/// <summary>
		/// しきい値の上下限
		/// </summary>
		public VsRange Threshold {
			get { return threshold; }
			set { threshold = value; }
		}

		/// <summary>
		/// パラメータのメンバに対して、正当な値かを検証します。
		/// </summary>
		/// <returns>パラメータが正当な値の場合はtrue</returns>
		public bool Validate(IJaldanixImage image) {

			if(threshold.Hi < threshold.Lo) return false;
			if(threshold.Lo < MinThreshold || threshold.Hi > MaxThreshold) return false;
			return true;
		}

		/// <summary>
		/// 二値化パラメータを返す
		/// </summary>
		/// <param name="image">処理対象となる画像データ</param>
		/// <returns>二値化パラメータ</returns>
		internal ThresholdFilterParameters ToThresholdFilterParameters(IJaldanixImage image){
			JaldanixDensityFeatures features = new JaldanixDensityFeatures();
			// Features are gathered over the whole image, with no ROI and channel Unknown.
			features.GetDensityFeatures(image, null, JaldanixChannel.Unknown, null);
			int min = (int)features.Statistics.Min;
			int max = (int)features.Statistics.Max;
			int diff = max - min;
			// Example: a min of 20 and a max of 220 give a diff of 200. Lo 25 gives 200*25/100.0 =
			// 50, plus 20 is 70, and Hi 100 gives 220.
			int lo = (int)NumUtil.HalfAdjust((diff * threshold.Lo / 100.0)) + min;
			int hi = (int)NumUtil.HalfAdjust((diff * threshold.Hi / 100.0)) + min;

			ThresholdFilterParameters t = new ThresholdFilterParameters();
			t.Threshold = new VsRange(lo, hi);
			return t;
			
		}

		private VsRange threshold = new VsRange(0, 100);
	}
}
