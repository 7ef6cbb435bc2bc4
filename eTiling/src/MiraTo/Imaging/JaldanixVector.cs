namespace MiraTo.Imaging
{
	/// <summary>
	/// Row orders of image data (ImageData.Origin). UpperLeft: the y axis points up, rows stored bottom first.
	/// </summary>
	public static class JaldanixVector
	{
		public const JaldanixOrigin UpperLeft = JaldanixOrigin.LowerLeft;
	}
}
