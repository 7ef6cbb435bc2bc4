using System.Drawing;

namespace MiraTo.D2Figure.Drawing
{
	/// <summary>
	/// 線分を描画するクラスです。
	/// </summary>
	public class D2DrawSegment : ID2DrawFigure
	{
		D2Segment segment;
		bool enabled = true;            // オブジェクトが有効かどうかを表します
		Color color = Color.Black;
		int width = 1;
		
		/// <summary>
		/// 描画する図形の要素が有効（表示状態）かどうかを取得または設定します。
		/// </summary>
		public bool Enabled
		{
			get { return (this.enabled); }
			set { this.enabled = value; }
		}
		/// <summary>
		/// 線分の色を取得または設定します。
		/// </summary>
		public Color Color
		{
			get { return this.color; }
			set { color = value; }
		}
		/// <summary>
		/// 線分の線の太さを取得または設定します。
		/// </summary>
		public int Width
		{
			get { return this.width; }
			set { this.width = value; }
		}
		/// <summary>
		/// 線分を取得または設定します。
		/// </summary>
		public D2Segment Figure
		{
			get { return this.segment; }
			set { this.segment = value; }
		}
		/// <summary>
		/// D2DrawSegment クラスの新しいインスタンスを初期化します。
		/// </summary>
		public D2DrawSegment()
		{
		}
		/// <summary>
		/// 線分を描画します。
		/// </summary>
		/// <param name="g">描画対象とするグラフィックス。</param>
		/// <param name="args">図形の描画に必要な情報。</param>
		public void Draw(Graphics g, D2DrawArgs args)
		{
			if (this.segment == null)
			{
				return;
			}

			// ペンの太さは拡大率の逆数で調整する。
			float dmag = 1.0f / args.Magnification;
			// The pen width is divided by the magnification and then truncated. A width of 1 at
			// magnification 2 gives 0, which GDI+ draws as the thinnest line.
			int penWidth = (int)(this.width * dmag);

			using (Pen pen = new Pen(this.color))
			{
				pen.Width = penWidth;
				// Image coordinates are passed unchanged, so the caller's transform on g has to
				// map them to the screen.
				g.DrawLine(pen, this.segment.Start.Point, this.segment.End.Point);
			}
		}
	}
}
