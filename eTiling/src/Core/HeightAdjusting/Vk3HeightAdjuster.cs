/*
 * VK3 variant of the adjuster: a pixel counts when its light value exceeds lightThreshold, and the
 * corrected heights are written back into each image's VK3 provider after adjustment.
 */
using eTiling.Core.ImageProvider;
using System.Collections.Generic;
using System.Drawing;
using MiraTo.Imaging;

namespace eTiling.Core.HeightAdjusting {

	class Vk3HeightAdjuster : HeightAdjustingCore {
		/// <summary>
		/// Sorting takes 30% of the progress range.
		/// </summary>
		private const int SortingProgressWeight = 30;
		private const double SortingThreshold = 0.7;
		private const double RoundThreshold = 0.9;
		private const int DefaultCountThreshold = 1;


		public Vk3HeightAdjuster(
			HeightMapImageInfoTable _hmii,
			MiraTo.Imaging.ThumbDibImage[] _images,
			Dictionary<string, IImageProvider> _additionalProviders,
			int _lightThreshold) :
			base(
				_hmii,
				(ThumbDibImage[])_images.Clone(),
				Vk3HeightAdjuster.SortingProgressWeight,
				Vk3HeightAdjuster.SortingThreshold,
				Vk3HeightAdjuster.RoundThreshold,
				Vk3HeightAdjuster.DefaultCountThreshold) {
			this.additionalProviders = _additionalProviders;
			this.lightThreshold = _lightThreshold;
		}



		public override void Do(IBackgroundWorker bgw) {
			// After base.Do, each image's provider is found by its source file path and receives
			// that image's height info.
			base.Do(bgw);
			for (int i = 0; i < this.ImageCount; i++) {
				var image = this.GetImage(i);
				var hmii = this.GetHeightInfo(image);
				var vk3 = this.additionalProviders[image.SourceFilePath] as Vk3ImageProvider;
				vk3.LoadHeightMapImageInfo(hmii);
			}
			Logging.TraceLog.WriteLine("高さ結果をVK3プロバイダに反映");
		}

		protected override IImageChecker CreateImageChecker(ThumbDibImage image, Rectangle bounds) {
			// Each checker borrows its light image from the image's provider and returns it on
			// Dispose.
			return new LightImageChecker(this.additionalProviders[image.SourceFilePath] as Vk3ImageProvider, this.lightThreshold);
		}

		private readonly Dictionary<string, IImageProvider> additionalProviders;

		private readonly int lightThreshold;
	}
}
