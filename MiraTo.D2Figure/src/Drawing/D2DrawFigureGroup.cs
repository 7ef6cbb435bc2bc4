using System.Drawing;
using System.Collections.Generic;

namespace MiraTo.D2Figure.Drawing
{
	/// <summary>
	/// ID2DrawFigure インターフェイスを実装した描画する図形のグループクラスを定義します。
	/// 本クラス自体もID2DrawFigure実装クラスです。
	/// </summary>
	public class D2DrawFigureGroup : ID2DrawFigure
	{
		bool enabled = true;
		List<ID2DrawFigure> drawFigures = new List<ID2DrawFigure>();

		/// <summary>
		/// 有効／無効を表す値を取得または設定します。
		/// </summary>
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}
		/// <summary>
		/// 描画する図形の配列を取得します。
		/// </summary>
		public List<ID2DrawFigure> Draws
		{
			get { return drawFigures; }
		}
		/// <summary>
		/// D2DrawFigureGroup クラスの新しいインスタンスを初期化します。
		/// </summary>
		public D2DrawFigureGroup()
		{
		}
		/// <summary>
		/// 各図形を有効状態であれば描画します。
		/// </summary>
		/// <param name="g">描画対象とするグラフィックス。</param>
		/// <param name="args">図形の描画に必要な情報。</param>
		public void Draw(Graphics g, D2DrawArgs args)
		{
			foreach (ID2DrawFigure item in drawFigures)
			{
				// Disabled members are skipped, but their own child items are not visited either.
				// Order follows the list, so later items draw on top.
				if (!(item.Enabled))
				{
					continue;
				}
				item.Draw(g, args);
			}
		}
	}
}
