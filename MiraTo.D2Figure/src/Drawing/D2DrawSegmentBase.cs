/*
 * Abstract base for drawers that stroke lines with one pen. Draw builds that pen from Color, Width
 * divided by the view magnification, DashStyle and, for Custom, DashPattern, then passes it to the
 * subclass's DrawLines and disposes it when DrawLines returns. An empty colour skips drawing.
 * Enabled is stored but not read by Draw.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace MiraTo.D2Figure.Drawing
{
    /// <summary>
	/// 線描画のための基本クラス
	/// </summary>
	public abstract class D2DrawSegmentBase : ID2DrawFigure
	{
        /// <summary>
        /// Left unset, this is DashStyle.Solid, the enum's zero value.
        /// </summary>
        private DashStyle					dashStyle;
        private float[]						dashPattern;
        
        private bool enabled = true;
        private Color color = Color.White;
        private float width = 1;


		public D2DrawSegmentBase()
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
        /// 描画色を設定または取得する
        /// </summary>
        public Color Color
        {
            get { return this.color; }
            set { this.color = value; }
        }
        /// <summary>
        /// 幅(画面のピクセル数)
        /// </summary>
        public float Width
        {
            get { return this.width; }
            set { this.width = value; }
        }
		/// <summary>
		/// ペンの点線スタイルへの参照
		/// </summary>
		public DashStyle DashStyle
		{
			get { return this.dashStyle; }
			set { this.dashStyle = value; }
		}
		/// <summary>
		/// dashStyleがDashStyle.Customの場合にペンの点線パターンへの参照
		/// </summary>
		public float[] DashPattern
		{
			get { return this.dashPattern; }
            set { this.dashPattern = value; }
		}


		/// <summary>
		/// Subclasses draw with the pen they are given. Draw owns that pen and disposes it when
		/// this call returns.
		/// </summary>
		abstract protected void DrawLines(Graphics g, Pen pen);

        /// <summary>
        /// 描画処理
        /// </summary>
        public void Draw(Graphics g, D2DrawArgs args)
        {
            // Color.Empty means nothing is drawn.
            if (this.Color == Color.Empty)
                return;

            float rate = 1.0f / args.Magnification;

            // The width stays a float here, so width 1 at magnification 4 becomes 0.25 instead of
            // being truncated to 0 as in the two-colour drawers.
            using (Pen pen = new Pen(this.Color, this.Width * rate))
            {
                //使用する点線スタイル,点線パターンで点線を引く
                pen.DashStyle = this.dashStyle;
                // DashPattern is applied only for Custom; for any other style the stored pattern
                // is ignored.
                if (this.dashStyle == System.Drawing.Drawing2D.DashStyle.Custom)
                    pen.DashPattern = this.dashPattern;

                DrawLines(g, pen);
            }
        }
	}
}
