/*
 * Height-image variant of the adjuster: a pixel counts when its raw height lies in the range that
 * HeightImageChecker derives per image from heightLo and heightHi.
 */
using eTiling.Core.ImageProvider;
using System.Collections.Generic;
using System.Drawing;
using MiraTo.Imaging;

namespace eTiling.Core.HeightAdjusting {

	class HeightImageAdjuster : HeightAdjustingCore {
		/// <summary>
		/// Sorting takes half of the progress range.
		/// </summary>
		private const int SortingProgressWeight = 50;
		private const double SortingThreshold = 0.7;
		private const double RoundThreshold = 0.9;
		private const int DefaultCountThreshold = 1;

		/// <summary>
		/// The image array is cloned, so the base class holds its own array of the same image
		/// objects.
		/// </summary>
		public HeightImageAdjuster(
			HeightMapImageInfoTable _hmii,
			MiraTo.Imaging.ThumbDibImage[] _images,
			Dictionary<string, IImageProvider> _additionalProviders,
			double heightLo, double heightHi):
			base(
				_hmii, 
				(ThumbDibImage[])_images.Clone(),
				HeightImageAdjuster.SortingProgressWeight,
				HeightImageAdjuster.SortingThreshold,
				HeightImageAdjuster.RoundThreshold,
				HeightImageAdjuster.DefaultCountThreshold) {
			this.additionalProviders = _additionalProviders;
			this.heightLo = heightLo;
			this.heightHi = heightHi;
		}

		protected override IImageChecker CreateImageChecker(ThumbDibImage image, Rectangle bounds) {
			return new HeightImageChecker(this.additionalProviders[image.SourceFilePath] as IHeightImageProvider, this.heightLo, this.heightHi);
		}

		private readonly Dictionary<string, IImageProvider> additionalProviders;

		private double heightLo;
		private double heightHi;
	}
}
