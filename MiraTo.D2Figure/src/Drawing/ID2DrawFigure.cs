using System.Drawing;

namespace MiraTo.D2Figure.Drawing
{
    /// <summary>
	/// 図形描画のための基本クラス
	/// </summary>
	public interface ID2DrawFigure
	{
        /// <summary>
        /// 描画可能かどうか
        /// </summary>
        bool Enabled
        {
            // Only a getter is required; implementers decide whether Enabled can be set.
            get;
        }

        /// <summary>
        /// 描画処理
        /// </summary>
        void Draw(Graphics g, D2DrawArgs args);
    }
}
