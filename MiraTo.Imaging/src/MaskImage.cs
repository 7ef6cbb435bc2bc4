using System.Drawing;
using MiraTo.Win32;

namespace MiraTo.Imaging
{
	/// <summary>
	/// ROI のマスク画像 (8 ビットグレー、0 以外が ROI の内側) です。
	/// </summary>
	public class MaskImage : JaldanixImageData
	{
		/// <summary>
		/// 全画素を color の青成分で埋めたマスク画像を作ります。
		/// </summary>
		public unsafe MaskImage(int w, int h, Color color)
			: base(w, h, JaldanixPixelFormat.Gray8)
		{
			byte* p = (byte*)Scan0;
			for (int i = 0; i < Stride * h; i++)
			{
				p[i] = color.B;
			}
		}
	}
}
