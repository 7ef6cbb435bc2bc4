using System.Drawing;

namespace MiraTo.Imaging
{
	/// <summary>
	/// How the scale bar is drawn: length (in ScaleUnit), colours, font, line width, end-line length
	/// (ScaleSubLine), direction and the position picked in the scale setting dialog.
	/// </summary>
	public class ScaleAppearance
	{
		public ScaleAppearance(int scaleLength)
		{
			ScaleLength = scaleLength;
		}

		public ScaleDirection Direction { get; set; }
		public double ScaleLength { get; set; }
		public string ScaleUnit { get; set; } = "um";
		public Color ScaleColor { get; set; } = Color.Orange;
		public Color ScaleFontColor { get; set; } = Color.GreenYellow;
		public Font ScaleFont { get; set; } = new Font("Arial", 12);
		public int ScaleWidth { get; set; } = 1;
		public int ScaleSubLine { get; set; } = 10;
		public int ScaleTypeIndex { get; set; }
		public int ScalePositionIndexX { get; set; }
		public int ScalePositionIndexY { get; set; }
		public Point ScaleOffset { get; set; }
		public Point ScaleTextOffset { get; set; }
	}
}
