namespace MiraTo.Imaging
{
	/// <summary>
	/// Values of ImagePanel.AutoZoom: 1 (Auto, Fit) fits the whole image into the panel, any other
	/// value leaves the zoom to the user.
	/// </summary>
	public static class AutoZoomType
	{
		public const int Off = 0;
		public const int Auto = 1;
		public const int Fit = 1;
		public const int Zoom = 2;
	}
}
