/*
 * Draws a rectangle outline in two colours. The four edges are first drawn solid in BorderColor1,
 * and when BorderColor2 differs they are drawn again dashed in that colour, so the gaps show the
 * first colour. The line width is divided by the view magnification and truncated to an int. Draw
 * does not read Enabled.
 */
using System;
using System.Drawing;

namespace MiraTo.D2Figure.Drawing
{
	/// <summary>
	/// ２色矩形の描画クラス
	/// </summary>
	public class D2Draw2ColorRectangle : ID2DrawFigure
	{
        private D2Rectangle rectangle = null;
        private bool enabled = true;
        private Color borderColor1 = Color.Black;
        private Color borderColor2 = Color.Yellow;
        private int width = 1;


		public D2Draw2ColorRectangle()
		{
		}


        /// <summary>
        /// 描画可能かどうかを設定または取得する
        /// </summary>
        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

		/// <summary>
		/// ボーダ線の色1への参照
		/// </summary>
		public Color BorderColor1
		{
			get { return this.borderColor1; }
			set { this.borderColor1 = value; }
		}
		/// <summary>
		/// ボーダ線の色2(BorderColor1と異なる場合、点線)への参照
		/// </summary>
		public Color BorderColor2
		{
			get { return this.borderColor2; }
			set { this.borderColor2 = value; }
		}
		/// <summary>
		/// 線の幅(画面のピクセル数)への参照
		/// </summary>
		public int Width
		{
			get { return this.width; }
			set { this.width = value; }
		}
		/// <summary>
		/// 矩形への参照
		/// </summary>
		public D2Rectangle Figure
		{
			get { return this.rectangle; }
			set { this.rectangle = value; }
		}


		/// <summary>
		/// 描画処理
		/// </summary>
		public void Draw(Graphics g, D2DrawArgs args)
		{
			if ( this.rectangle == null )
				return;

			float rate = 1.0f / args.Magnification;
			// Example: width 1 at magnification 2 gives 0.5, which truncates to 0 before it
			// reaches the pen.
			int width = (int)(this.width * rate);
			
			using (Pen pen1 = new Pen(this.borderColor1))
			{
                pen1.Width = width;
				// The edges are drawn one by one, from left-top to left-bottom to right-bottom to
				// right-top and back to left-top, using the corner points of the D2Rectangle.
				g.DrawLine(pen1, this.rectangle.LeftTop.Point, this.rectangle.LeftBottom.Point);
				g.DrawLine(pen1, this.rectangle.LeftBottom.Point, this.rectangle.RightBottom.Point);
				g.DrawLine(pen1, this.rectangle.RightBottom.Point, this.rectangle.RightTop.Point);
				g.DrawLine(pen1, this.rectangle.RightTop.Point, this.rectangle.LeftTop.Point);
			}

			// Color.Equals also compares named-colour identity, so a named colour and an equal
			// FromArgb value still trigger the dashed pass.
			if (!this.borderColor1.Equals(this.borderColor2))
			{
				using (Pen pen2 = new Pen(this.borderColor2))
				{
                    pen2.Width = width;
					pen2.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
					// Custom dashes of 5 and gaps of 5, each measured in pen widths, drawn over
					// the same four edges as the solid pass.
					pen2.DashPattern = new float[]{5, 5};
					g.DrawLine(pen2, this.rectangle.LeftTop.Point, this.rectangle.LeftBottom.Point);
					g.DrawLine(pen2, this.rectangle.LeftBottom.Point, this.rectangle.RightBottom.Point);
					g.DrawLine(pen2, this.rectangle.RightBottom.Point, this.rectangle.RightTop.Point);
					g.DrawLine(pen2, this.rectangle.RightTop.Point, this.rectangle.LeftTop.Point);
				}
			}
		}
	}
}
