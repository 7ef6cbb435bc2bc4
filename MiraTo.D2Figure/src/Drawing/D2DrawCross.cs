/*
 * An abstract base keeps the shared cross settings (enabled flag, colour, location, length and
 * width), and D2DrawCross draws an X at Location with two diagonal lines. The width is divided by
 * the view magnification and truncated to an int. D2DrawCross.Draw uses a fixed half-length of 4
 * and does not read Length or Enabled.
 */
using System.Drawing;

namespace MiraTo.D2Figure.Drawing
{
    /// <summary>
    /// クロス図形描画基本クラス
    /// </summary>
    public abstract class D2DrawCrossBase : ID2DrawFigure
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public D2DrawCrossBase()
        {
            // Field initializers run before this body, so these assignments decide the real
            // defaults: enabled, red, length 10 and width 1. The initializers' White and 1 never
            // survive construction.
            this.enabled = true;
            this.color = Color.Red; 
            this.length = 10;
            this.width = 1;
        }


        /// <summary>
        /// 描画処理
        /// </summary>
        /// <param name="g"></param>
        /// <param name="args"></param>
        public abstract void Draw(Graphics g, D2DrawArgs args);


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
        /// 座標への参照
        /// </summary>
        public D2Point Location
        {
            // Null is allowed here; D2DrawCross.Draw then draws nothing.
            get { return this.location; }
            set { this.location = value; }
        }
        /// <summary>
        /// 長さへの参照
        /// </summary>
        public int Length
        {
            get { return this.length; }
            set { this.length = value; }
        }
        /// <summary>
        /// 幅(画面のピクセル数)
        /// </summary>
        public int Width
        {
            get { return this.width; }
            set { this.width = value; }
        }


        // 座標
        private D2Point location = null;
        // 描画可能かどうか
        private bool enabled = true;
        // 色
        private Color color = Color.White;
        // 長さ(ピクセル)
        private int length = 1;
        // 幅(画面のピクセル数)
        private int width = 1;
    }
    /// <summary>
    /// クロスを描画します。
    /// </summary>
    public class D2DrawCross : D2DrawCrossBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public D2DrawCross()
        {
        }


        /// <summary>
        /// 描画処理
        /// </summary>
        /// <param name="g"></param>
        /// <param name="args"></param>
        public override void Draw(Graphics g, D2DrawArgs args)
        {
            // Nothing is drawn until a Location is assigned.
            if (this.Location == null)
                return;

            // Fixed arm size that Length does not affect.
            int halfLength = 4;
            float rate = 1.0f / args.Magnification;
            // Example: Width 1 at magnification 2 gives 0.5, which truncates to 0 before it is
            // given to the pen.
            int width = (int)(this.Width * rate);
            Point loc = this.Location.Point;

            using (Pen pen = new Pen(this.Color))
            {
                //ペンの太さを変える
                pen.Width = width;

                // The far ends get one extra pixel. For loc (10,10) the first diagonal runs from
                // (6,6) to (15,15) and the second from (6,14) to (15,5).
                g.DrawLine(pen, new Point(loc.X - halfLength, loc.Y - halfLength), new Point(loc.X + halfLength + 1, loc.Y + halfLength + 1));
                g.DrawLine(pen, new Point(loc.X - halfLength, loc.Y + halfLength), new Point(loc.X + halfLength + 1, loc.Y - halfLength - 1));
            }
        }
    }
}
