using System;
using System.Drawing;

using MiraTo.D2Figure;
using MiraTo.Imaging;

namespace MiraTo.Imaging {
	/// <summary>
	/// ROȈNx
	/// </summary>
	public class RectangleRoi : RoiBase {
		private D2Rectangle rect = new D2Rectangle();

		/// <summary>
		/// RXgN^
		/// </summary>
		public RectangleRoi() {
			// Rectangle changes are forwarded as ROI change notifications through rect_Changed.
			rect.Changed += new EventHandler(rect_Changed);
		}

		/// <summary>
		/// RstN^
		/// </summary>
		/// <param name="value">RsQ</param>
		public RectangleRoi(RectangleRoi value)
			: base(value) {
			// Deep-copies the rectangle so the copy and the source do not share change events.
			rect = new D2Rectangle(value.rect);
			rect.Changed += new EventHandler(rect_Changed);
		}

		/// <summary>
		/// RXgN^
		/// </summary>
		/// <param name="rect">`</param>
		public RectangleRoi(D2Rectangle rect) {
			this.rect = new D2Rectangle(rect);
			this.rect.Changed += new EventHandler(rect_Changed);
		}

		/// <summary>
		/// `𓾂
		/// </summary>
		public D2Rectangle Rectangle {
			get { return rect; }
		}

		public override object Clone() {
			return new RectangleRoi(this);
		}

		/// <summary>
		/// C[W͈͂擾
		/// </summary>
		/// <param name="w">͈͂܂ސ摜̕</param>
		/// <param name="h">͈͂܂ސ摜̍</param>
		/// <returns>͈͂܂ސ`</returns>
		public override D2Rectangle GetOuterRectangle(int w, int h) {
			// Returns a clone, and w and h are ignored, so callers cannot change the ROI through
			// the result.
			return (D2Rectangle)rect.Clone();
		}

		/// <summary>
		/// ROĨ}XN쐬
		/// </summary>
		/// <param name="g">ROÎĂ</param>
		/// <param name="foreColor">Iȗ̈̕\FDEGraphics IuWFNg̐Fðw肷B</param>
		protected override void CreateMaskImage(Graphics g, Color foreColor) {
			using (Brush br1 = new SolidBrush(foreColor)) {
				g.FillRectangle(br1, rect.Rectangle);
			}
		}

		/// <summary>
		/// `ݒ
		/// </summary>
		/// <param name="rect">`</param>
		public void SetRectangle(D2Rectangle rect) {
			// The new rectangle gets the Changed handler, so later edits to it raise an ROI change
			// event.
			this.rect.Changed -= new EventHandler(rect_Changed);
			this.rect = new D2Rectangle(rect);
			this.rect.Changed += new EventHandler(rect_Changed);
			FireChagnedRoi();
		}

		private void rect_Changed(object sender, EventArgs e) {
			FireChagnedRoi();
		}
	}
}
