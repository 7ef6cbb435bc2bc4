/*
 * Draws the outline of a D2CircleD by rounding its bounding rectangle to whole pixels and passing
 * it to Graphics.DrawEllipse. Draw does not check Enabled; D2DrawFigureManager and
 * D2DrawFigureGroup read it to skip this figure.
 */
using System.Drawing;

namespace MiraTo.D2Figure.Drawing
{
	/// <summary>
	/// 真円を描画するクラスです。
	/// </summary>
	public class D2DrawCircleD : ID2DrawFigure
	{
		D2CircleD circle;
		bool enabled = true;	// 描画する図形の要素が有効（表示状態）かどうか
		Color borderColor = Color.Red;	// 円の色
		int width = 1;	// 円の線の太さ

		/// <summary>
		/// 描画する図形の要素が有効（表示状態）かどうかを取得または設定します。
		/// </summary>
		public bool Enabled
		{
			get { return this.enabled; }
			set { this.enabled = value; }
		}
		/// <summary>
		/// 円の色を取得または設定します。
		/// </summary>
		public Color BorderColor
		{
			get { return this.borderColor; }
			set { this.borderColor = value; }
		}
		/// <summary>
		/// 円の線の太さを取得または設定します。
		/// </summary>
		public int Width
		{
			get { return this.width; }
			set { this.width = value; }
		}
		/// <summary>
		/// 円を取得または設定します。
		/// </summary>
		public D2CircleD Figure
		{
			get { return this.circle; }
			set { this.circle = value; }
		}
		/// <summary>
		/// D2DrawCircleD クラスの新しいインスタンスを初期化します。
		/// </summary>
		public D2DrawCircleD()
		{
		}
		/// <summary>
		/// 円を描画します。
		/// </summary>
		/// <param name="g">描画対象とするグラフィックス。</param>
		/// <param name="args">図形の描画に必要な情報。</param>
		public void Draw(Graphics g, D2DrawArgs args)
		{
			if (this.circle == null)
			{
				return;
			}

			// ペンの太さは拡大率の逆数で調整する。
			float dmag = 1.0f / args.Magnification;
			// The cast truncates, so Width 3 at Magnification 2 gives 3 × 0.5 = 1.5, stored as 1.
			int penWidth = (int)(this.width * dmag);


			// The using block disposes the pen once the ellipse is drawn.
			using (Pen pen = new Pen(this.borderColor))
			{
				pen.Width = penWidth;
				// Each value is rounded separately with NumUtil.HalfAdjust before the integer
				// cast, because Rectangle takes integers.
				Rectangle rect = new Rectangle(
					(int)NumUtil.HalfAdjust(this.circle.OuterRectangle.LeftTop.X),
					(int)NumUtil.HalfAdjust(this.circle.OuterRectangle.LeftTop.Y),
					(int)NumUtil.HalfAdjust(this.circle.OuterRectangle.Width),
					(int)NumUtil.HalfAdjust(this.circle.OuterRectangle.Height)
				);

				g.DrawEllipse(pen, rect);
			}
		}
	}
}
