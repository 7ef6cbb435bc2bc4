using System.Collections.Generic;
using MiraTo.Imaging;

namespace eTiling
{
	/// <summary>
	/// The height data of each loaded tile.
	/// </summary>
	public class HeightMapImageInfoTable : Dictionary<ThumbDibImage, HeightMapImageInfo>
	{
	}
}
