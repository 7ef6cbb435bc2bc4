/*
 * Draws one D2SegmentD in device pixels. Both endpoints are mapped through GetDrawingX and
 * GetDrawingY using the current transform. The transform is then replaced by an identity matrix,
 * the line is drawn with a pen from CreatePen, and the original transform is restored.
 */
using System.Drawing;

namespace MiraTo.D2Figure.Drawing
{
	/// <summary>
	/// 線分描画クラス
	/// </summary>
	public class D2DrawSegmentD : D2DrawPen
	{
        private D2SegmentD segment = null;


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public D2DrawSegmentD()
		{
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="s"></param>
		public D2DrawSegmentD(D2SegmentD s)
		{
			Figure = s;
		}


		public override void Draw(Graphics g, D2DrawArgs args)
		{
            // Nothing is drawn until a segment is set.
            if (this.segment == null)
                return;

            // A copy of the current transform, used for mapping the endpoints and for restoring
            // afterwards.
            System.Drawing.Drawing2D.Matrix matrix = g.Transform;

            double offx = 0.0;
            double offy = 0.0;
            GetOffset(matrix, out offx, out offy);

            int startX = GetDrawingX(this.segment.Start.X, matrix, offx);
            int startY = GetDrawingY(this.segment.Start.Y, matrix, offy);
            int endX = GetDrawingX(this.segment.End.X, matrix, offx);
            int endY = GetDrawingY(this.segment.End.Y, matrix, offy);

            // Identity, so the already mapped integer endpoints are not scaled a second time.
            using (System.Drawing.Drawing2D.Matrix newMatrix = new System.Drawing.Drawing2D.Matrix(1, 0, 0, 1, 0, 0))
            {
                g.Transform = newMatrix;

                using (Pen pen = this.CreatePen())
                {
                    g.DrawLine(pen, startX, startY, endX, endY);
                }
            }

            // Puts back the caller's transform for later drawing on the same Graphics.
            g.Transform = matrix;
		}

		/// <summary>
		/// 線分への参照
		/// </summary>
		public D2SegmentD Figure
		{
			get { return this.segment; }
			set { this.segment = value; }
		}
	}
}
