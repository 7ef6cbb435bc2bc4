using System.Drawing;

namespace MiraTo.D2Figure.Drawing
{
	/// <summary>
	/// 自動選択領域を描画するクラスを定義します。
	/// </summary>
	public class D2DrawAutoSelectRegion : ID2DrawFigure
	{
		D2AutoSelectRegion figure;	// 自動選択領域
		bool enabled = true;
		D2DrawPolygonLineD draw = new D2DrawPolygonLineD();
		
		/// <summary>
		/// 有効／無効を表す値を取得または設定します。
		/// </summary>
		public bool Enabled
		{
			get { return this.enabled; }
			set { this.enabled = value; }
		}
		/// <summary>
		/// 自動選択領域を取得または設定します。
		/// </summary>
		public D2AutoSelectRegion Figure
		{
			get { return this.figure; }
			set { this.figure = value; }
		}
		/// <summary>
		/// 枠の色を取得または設定します。
		/// </summary>
		public Color Color
		{
			get { return this.draw.PenColor; }
			set { this.draw.PenColor = value; }
		}
		/// <summary>
		/// 枠の線の太さを取得または設定します。
		/// </summary>
		public int Width
		{
			get { return this.draw.PenWidth; }
			set { this.draw.PenWidth = value; }
		}
		/// <summary>
		/// D2DrawAutoSelectRegion クラスの新しいインスタンスを初期化します。
		/// </summary>
		public D2DrawAutoSelectRegion()
		{
		}
		/// <summary>
		/// 自動選択領域の外周と穴の多角形を描画します。
		/// </summary>
		/// <param name="g">描画対象とするグラフィックス。</param>
		/// <param name="args">図形の描画に必要な情報。</param>
		public void Draw(Graphics g, D2DrawArgs args)
		{
			// A single D2DrawPolygonLineD is reused for the outer outline and every hole, so all
			// outlines share its color and width. Nothing is drawn while Figure is null.
			if (this.figure == null)
				return;
			this.draw.Figure = this.figure.OuterPolygon;
			this.draw.Draw(g, args);
			foreach (D2PolygonLineD item in this.figure.HolePolygons)
			{
				this.draw.Figure = item;
				this.draw.Draw(g, args);
			}
		}
	}
}
