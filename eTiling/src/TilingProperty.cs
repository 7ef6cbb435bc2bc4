using MiraTo.Imaging;

namespace eTiling
{
	/// <summary>
	/// Matching and tiling settings chosen in the common property dialog. The defaults are the
	/// dialog's first choices.
	/// </summary>
	public class TilingProperty
	{
		/// <summary>Half width, in pixels, of the detail matching search.</summary>
		public int SearchSize { get; set; } = 16;
		public int TemplateSize { get; set; } = 32;
		/// <summary>0: match edge images, 1: match grey images.</summary>
		public int ImageType { get; set; }
		public int ThumbnailResolution { get; set; } = 100;
		public int EdgeThreshold { get; set; } = 3;
		public GrayScaleComponent GrayScaleComponent { get; set; }
		public bool HorizontalVerticalOnly { get; set; }
		public bool ShadingOption { get; set; }
		public bool PreviewTransparent { get; set; }
		/// <summary>Overlap search range set in the dialog (0.1 = 10%).</summary>
		public double OverlapSearchPercentage { get; set; } = 0.1;
		/// <summary>1 selects the managed template area search.</summary>
		public int MatchingQuality { get; set; }
		public bool MatchAfterGrid { get; set; }
		public bool MatchAfterOpenProject { get; set; }
		public bool MatchAfterScan { get; set; }
		public bool TilingAfterScan { get; set; }

		public TilingProperty Clone()
		{
			return (TilingProperty)MemberwiseClone();
		}

		/// <summary>
		/// The native grey conversion for a component; None (no single component) uses the average.
		/// </summary>
		public static JaldanixGrayScaleComponent ConvertGrayScaleComponent(GrayScaleComponent component)
		{
			switch (component)
			{
				case GrayScaleComponent.R: return JaldanixGrayScaleComponent.R;
				case GrayScaleComponent.G: return JaldanixGrayScaleComponent.G;
				case GrayScaleComponent.B: return JaldanixGrayScaleComponent.B;
				default: return JaldanixGrayScaleComponent.Avg;
			}
		}
	}
}
