/*
 * Draws an ellipse outline in two colours. A solid pass uses BorderColor1, and when the colours
 * differ a dashed pass in BorderColor2 goes over the same outline, so the gaps show the first
 * colour. The line width is divided by the view magnification and truncated to an int. Draw itself
 * does not read Enabled.
 */
using System;
using System.Drawing;

namespace MiraTo.D2Figure.Drawing
{
	/// <summary>
	/// ２色楕円(円はD2EllipseD内包)の描画クラス
	/// </summary>
	public class D2Draw2ColorEllipse : ID2DrawFigure
	{
        private D2Ellipse ellipse = null;
        private bool enabled = true;
        private Color borderColor1 = Color.Black;
        private Color borderColor2 = Color.Yellow;
        private int width = 1;


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public D2Draw2ColorEllipse()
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
		/// ボーダ線の色2への参照
		/// </summary>
		public Color BorderColor2
		{
			get { return this.borderColor2; }
			set { this.borderColor2 = value; }
		}
		/// <summary>
		/// 線の幅への参照
		/// </summary>
		public int Width
		{
			get { return this.width; }
			set { this.width = value; }
		}
		/// <summary>
		/// 矩形への参照
		/// </summary>
		public D2Ellipse Figure
		{
			get { return this.ellipse; }
			set { this.ellipse = value; }
		}


		/// <summary>
		/// 描画処理
		/// </summary>
		public void Draw(Graphics g, D2DrawArgs args)
		{
			if ( this.ellipse == null )
				return;

			// If the Graphics is scaled by the same magnification, dividing by it makes the width
			// count in screen pixels. Example: width 3 at magnification 2 gives 1.5, which the int
			// cast truncates to 1.
			float rate = 1.0f / args.Magnification;
			int width = (int)(this.width * rate);
			
			using (Pen pen1 = new Pen(this.borderColor1))
			{
                pen1.Width = width;
				g.DrawEllipse(pen1, this.ellipse.Rectangle);
			}

			// System.Drawing Color.Equals also compares named-colour identity, so Color.Yellow and
			// FromArgb with the same ARGB count as different, and the dashed pass is then drawn.
			if (!this.borderColor1.Equals(this.borderColor2))
			{
				using (Pen pen2 = new Pen(this.borderColor2))
				{
                    pen2.Width = width;
					pen2.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
					// Custom dash lengths are multiples of the pen width, so dashes and gaps are
					// each 5 widths long.
					pen2.DashPattern = new float[]{5, 5};
					g.DrawEllipse(pen2, this.ellipse.Rectangle);
				}
			}
		}
	}
}
