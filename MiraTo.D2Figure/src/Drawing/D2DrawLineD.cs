/*
 * Draws a D2LineD by cutting it to a segment at the image edges and drawing that segment. One
 * D2DrawSegmentD is reused for every call: Draw sets its Figure, calls its SetPen with this
 * object, then has it draw.
 */
using System.Drawing;

using MiraTo.D2Figure;

namespace MiraTo.D2Figure.Drawing
{
    /// <summary>
    /// 直線描画クラス
    /// </summary>
    public class D2DrawLineD : D2DrawPen
    {
        private D2LineD	            line = null;
        /// <summary>
        /// Shared helper drawer whose Figure is overwritten on each Draw.
        /// </summary>
        private D2DrawSegmentD		 draw = new D2DrawSegmentD();


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public D2DrawLineD()
		{
		}
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="line"></param>
        public D2DrawLineD(D2LineD line) : this()
        {
            this.line = line;
        }


		// 描画
		public override void  Draw(Graphics g, D2DrawArgs args)
		{
			if ( this.line == null )
				return;

            // The clipping rectangle is built from (-1,-1) and the image size taken from the draw
            // arguments.
            D2RectangleD rect = new D2RectangleD(-1, -1, args.ImageSize);
			this.draw.Figure = this.line.GetImageEdgeSegment(rect);
			// Called with this object on every Draw, right before the inner Draw.
			this.draw.SetPen(this);
			this.draw.Draw(g, args);
		}

		/// <summary>
		/// 線分への参照
		/// </summary>
		public D2LineD Figure
		{
			get { return this.line; }
			set { this.line = value; }
		}
    }
}
