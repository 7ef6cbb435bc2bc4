/*
 * Draws a horizontal and a vertical line through the middle of the image area in args.ImageSize.
 * The pen comes from CreatePen and is disposed afterward.
 */
using System.Drawing;

namespace MiraTo.D2Figure.Drawing
{
	/// <summary>
	/// 十字線を描画するクラスです。
	/// </summary>
	public class D2DrawCrossLine : D2DrawPen
	{
		/// <summary>
		/// 画像の中心を通る十字線を描画します。
		/// </summary>
		/// <param name="g">描画先グラフィックス。</param>
		/// <param name="args">図形の描画に必要な情報。</param>
		public override void Draw(Graphics g, D2DrawArgs args)
		{
			using (Pen pen = this.CreatePen())
			{
				int w = (int)((args.ImageSize.Width) / 2);
				int h = (int)((args.ImageSize.Height) / 2);
				g.DrawLine(pen,0, h, args.ImageSize.Width, h);
				g.DrawLine(pen,w, 0, w, args.ImageSize.Height);
			}
		}
	}
}
