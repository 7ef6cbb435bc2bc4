using System.Drawing;
using System.Collections;
using System.Collections.Generic;

namespace MiraTo.D2Figure.Drawing
{
	/// <summary>
	/// ID2DrawFigure インターフェイスを実装した描画する図形を管理するクラスを定義します。
	/// </summary>
	public class D2DrawFigureManager : IEnumerable
	{
		/// <summary>
		/// Figures are drawn in list order, so later ones appear above earlier ones. Null entries
		/// are allowed by Insert and Remove, but Draw throws on a null item.
		/// </summary>
		List<ID2DrawFigure> figures = new List<ID2DrawFigure>();
		/// <summary>
		/// 指定したインデックス位置の要素を取得または設定します。
		/// </summary>
		public ID2DrawFigure this[int index]
		{
			get { return figures[index]; }
			set { figures[index] = value; }
		}
		/// <summary>
		/// 要素の数を取得します。 
		/// </summary>
		public int Count
		{
			get { return figures.Count; }
		}
		/// <summary>
		/// 要素を反復処理する列挙子を返します。
		/// </summary>
		/// <returns>要素の列挙子。</returns>
		public IEnumerator GetEnumerator()
		{
			// The enumerator is the list's own enumerator, so Add, Insert, Remove or Clear during
			// a foreach makes the loop throw.
			return figures.GetEnumerator();
		}
		/// <summary>
		/// D2DrawFigureManager クラスの新しいインスタンスを初期化します。
		/// </summary>
		public D2DrawFigureManager()
		{
		}
		/// <summary>
		/// 指定した ID2DrawFigure の実装オブジェクトを、List インスタンスの末尾に追加します。
		/// </summary>
		/// <param name="_figure">末尾に追加する型 T ID2DrawFigure 実装オブジェクト。</param>
		public void Add(ID2DrawFigure _figure)
		{
			figures.Add(_figure);
		}
		/// <summary>
		/// 指定した ID2DrawFigure の実装オブジェクトを、
		/// List インスタンスの指定したインデックス位置に挿入します。
		/// </summary>
		/// <param name="_index">
		/// _figureを挿入する、０から始まるインデックス。 
		/// </param>
		/// <param name="_figure">
		/// 挿入する型 T のオブジェクト。このオブジェクトに null 参照を指定できます。 
		/// </param>
		public void Insert(int _index, ID2DrawFigure _figure)
		{
			figures.Insert(_index, _figure);
		}
		/// <summary>
		/// 指定したオブジェクトを List 内の最初に出現する場所から削除します。 
		/// </summary>
		/// <param name="_figure">
		/// List から削除する型 T のオブジェクト。このオブジェクトに null 参照を指定できます。 
		/// </param>
		public void Remove(ID2DrawFigure _figure)
		{
			figures.Remove(_figure);
		}
		/// <summary>
		/// すべてのインスタンスを List から削除します。
		/// </summary>
		public void Clear()
		{
			figures.Clear();
		}
		/// <summary>
		/// 描画する図形の配列要素で有効になっているものすべてを描画します。
		/// </summary>
		/// <param name="g">描画対象とするグラフィックス。</param>
		/// <param name="args">図形の描画に必要な情報。</param>
		public void Draw(Graphics g, D2DrawArgs args)
		{
			// Figures that are disabled are skipped without calling their Draw.
			foreach (ID2DrawFigure item in figures)
			{
				if (!(item.Enabled))
				{
					continue;
				}
				item.Draw(g, args);
			}
		}
	}
}
