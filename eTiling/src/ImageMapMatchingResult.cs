using System.Drawing;

namespace eTiling
{
	/// <summary>
	/// The result of matching a pare image against a base image: Offset is the shift to apply to
	/// the pare image, Correlation the score (NaN when matching failed) and CorrelationMap the
	/// scores of the searched shifts, [y, x] with (SearchWidth, SearchWidth) the unshifted place.
	/// </summary>
	internal class ImageMapMatchingResult
	{
		public ImageMapMatchingResult(int baseImage, int pareImage)
		{
			BaseImage = baseImage;
			PareImage = pareImage;
		}

		public int BaseImage { get; set; }
		public int PareImage { get; set; }
		public double Correlation { get; set; } = double.NaN;
		public Point Offset { get; set; }
		public double[,] CorrelationMap { get; set; }
	}
}
