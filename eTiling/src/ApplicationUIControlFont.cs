/*
 * Shares two fixed 9-point fonts across the application and sets grid-fitted antialiased text
 * rendering on a Graphics.
 */
using System.Drawing;
using System.Windows.Forms;

namespace eTiling
{
	public static class ApplicationUIControlFont
	{
		private static readonly Font ControlFont = new Font("MS UI Gothic", 9, FontStyle.Regular);
		private static readonly Font MenuFont = new Font("Yu Gothic UI", 9, FontStyle.Regular);

		public static Font DefaultFont => ControlFont;
		public static Font DefautMenuFont => MenuFont;

		public static void SetTextRenderingHint(Graphics g)
		{
			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
		}

		public static void SetApplicationFont(Control control)
		{
			// Every caller receives the same static Font object, so it must not be disposed
			// through a control.
			control.Font = ControlFont;
		}
	}
}
