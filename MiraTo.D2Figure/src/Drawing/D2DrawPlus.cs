/*
 * D2DrawPlusBase adds an arm Length to the D2DrawPen settings, and D2DrawPlus draws a plus sign at
 * Location in device pixels. The location is mapped through GetDrawingX and GetDrawingY using the
 * current transform. The transform is then swapped for an identity matrix so the lines are not
 * scaled again, and the original transform is put back afterwards.
 */
using System.Drawing;

namespace MiraTo.D2Figure.Drawing
{
    /// <summary>
    /// プラス図形描画基本クラス
    /// </summary>
    public class D2DrawPlusBase : D2DrawPen
    {
        /// <summary>
        /// 長さへの参照
        /// </summary>
        public int Length
        {
            get { return length; }
            set { length = value; }
        }
        // 長さ(ピクセル)
        protected int length = 10;
    }
	/// <summary>
	/// プラスを描画します。
	/// </summary>
	public class D2DrawPlus : D2DrawPlusBase
	{
		// 座標
		private D2Point	location = null;


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public D2DrawPlus()
		{
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="location">座標</param>
		public D2DrawPlus(D2Point location)
		{
			this.location = location;
		}


		// 描画
		public override void  Draw(Graphics g, D2DrawArgs args)
		{
			// Nothing is drawn until a location is set.
			if ( this.location == null )
				return;

            // In System.Drawing the Transform getter returns a copy, which is kept here so it can
            // be put back at the end.
            System.Drawing.Drawing2D.Matrix matrix = g.Transform;

            double offx = 0.0;
            double offy = 0.0;
            GetOffset(matrix, out offx, out offy);

			int x = GetDrawingX(this.location.X, matrix, offx);
			int y = GetDrawingY(this.location.Y, matrix, offy);

            // The arms extend Length pixels each way, plus one extra at the far ends. Example: x =
            // 50 and length 10 give a horizontal line from 40 to 61.
            int left = x - this.length;
            int top = y - this.length;
            int right = x + this.length + 1;
            int bottom = y + this.length + 1;

            // With the identity transform, the mapped coordinates above and the arm length are
            // treated as raw device pixels.
            using (System.Drawing.Drawing2D.Matrix newMatrix = new System.Drawing.Drawing2D.Matrix(1, 0, 0, 1, 0, 0))
            {
                g.Transform = newMatrix;

                using (Pen pen = this.CreatePen())
                {
                    g.DrawLine(pen, left, y, right, y);
                    g.DrawLine(pen, x, top, x, bottom);
                }
            }

            // Restores the caller's transform so later drawing on this Graphics is scaled as
            // before.
            g.Transform = matrix;
		}

		/// <summary>
		/// 座標への参照
		/// </summary>
		public D2Point Location
		{
			get { return this.location; }
			set { this.location = value; }
		}
	}
}
