namespace MiraTo.Imaging
{
	/// <summary>
	/// Row orders of image data (ImageData.Origin).
	/// </summary>
	public static class JaldanixVector
	{
		public const JaldanixOrigin UpperLeft = JaldanixOrigin.UpperLeft;
	}
}
