/*
 * Captures the values a panel paint depends on (client size, drawing rectangle, display range, and
 * per-image placement, blending and frame settings) so that two captures can be compared field by
 * field. The panel-level EqualsDrawing checks its own fields first. It then delegates to each
 * image entry's EqualsDrawing, pair by pair in list order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling
{
	/// <summary>
	/// MultiImagePanelの描画状態を管理するクラス。
	/// </summary>
	internal class MultiImagePanelDrawingInfo
	{
		private Size clientSize; // ClientSize
		private Rectangle drawingRect; // 描画領域
		private VsRange displayRange; // 画像階調
		public Size ClientSize { get => clientSize; set => clientSize = value; }
		public Rectangle DrawingRect { get => drawingRect; set => drawingRect = value; }
		public VsRange DisplayRange { get => displayRange; set => displayRange = value; }

		private List<MultiImagePanelDrawingImageInfo> images = new List<MultiImagePanelDrawingImageInfo>();
		public List<MultiImagePanelDrawingImageInfo> Images { get => images; }

		// DoubleBuffering(this).onPaint()から想定される処理の内容のみ比較する。
		public bool EqualsDrawing(MultiImagePanelDrawingInfo obj) {
			if (this.ClientSize != obj.ClientSize) {
				return false;
			}

			if (this.DrawingRect != obj.DrawingRect) {
				return false;
			}

			// Only the Hi and Lo bounds of the range take part.
			if (this.DisplayRange.Hi != obj.DisplayRange.Hi ||
				this.DisplayRange.Lo != obj.DisplayRange.Lo) {
				return false;
			}

			if (this.Images.Count != obj.Images.Count) {
				return false;
			}
			for (int i = 0; i < this.Images.Count; i++) {
				if (this.Images[i].EqualsDrawing(obj.Images[i]) == false) {
					return false;
				}
			}
			return true;
		}
	}
	/// <summary>
	/// Per-image drawing parameters; when IsDrawing is false, no other field affects the
	/// comparison.
	/// </summary>
	internal class MultiImagePanelDrawingImageInfo
	{
		private ThumbDibImage dibImage; // 参照元
		private bool isDrawing; // 描画物か

		private Rectangle imageRect; // 画像ピクセル単位の画像描画領域
		private int offsetLeft;
		private int offsetTop;
		private int memDCWidth;
		private	int memDCHeight;
		private byte sourceConstantAlpha;
		private bool frameDrawing;
		private Color frameColor;
		private bool imageDrawing; // Frameが描画される場合だけでなく、画像がすべてのレイヤが非表示で耳なしの場合、画像自体を描画することがある
		public ThumbDibImage DibImage { get => dibImage; set => dibImage = value; }
		public bool IsDrawing { get => isDrawing; set => isDrawing = value; }
		public Rectangle ImageRect { get => imageRect; set => imageRect = value; }
		public int OffsetLeft { get => offsetLeft; set => offsetLeft = value; }
		public int OffsetTop { get => offsetTop; set => offsetTop = value; }
		public int MemDCWidth { get => memDCWidth; set => memDCWidth = value; }
		public int MemDCHeight { get => memDCHeight; set => memDCHeight = value; }
		public byte SourceConstantAlpha { get => sourceConstantAlpha; set => sourceConstantAlpha = value; }
		public bool FrameDrawing { get => frameDrawing; set => frameDrawing = value; }
		public Color FrameColor { get => frameColor; set => frameColor = value; }
		public bool ImageDrawing { get => imageDrawing; set => imageDrawing = value; }

		// DoubleBuffering(this).onPaint()から想定される処理の内容のみ比較する。
		public bool EqualsDrawing(MultiImagePanelDrawingImageInfo obj) {
			// obj must not be null; the image is compared first, using the != operator of
			// ThumbDibImage.
			if (this.DibImage != obj.DibImage) {
				return false;
			}

			if (this.IsDrawing != obj.IsDrawing) {
				return false;
			}
			// When neither entry is drawn, every remaining field is ignored and the two count as
			// equal.
			if (this.IsDrawing == false) { // 一緒に処理を判断していいか怪しい
				return true;
			}

			if (this.ImageRect != obj.ImageRect) {
				return false;
			}
			if (this.OffsetLeft != obj.OffsetLeft) {
				return false;
			}
			if (this.OffsetTop != obj.OffsetTop) {
				return false;
			}
			if (this.MemDCWidth != obj.MemDCWidth) {
				return false;
			}
			if (this.MemDCHeight != obj.MemDCHeight) {
				return false;
			}
			if (this.SourceConstantAlpha != obj.SourceConstantAlpha) {
				return false;
			}
			if (this.FrameDrawing != obj.FrameDrawing) {
				return false;
			}
			// The frame colour only matters when a frame is drawn, so different colours with no
			// frame still compare equal.
			if (this.FrameDrawing) {
				if (this.FrameColor != obj.FrameColor) {
					return false;
				}
			}
			if (this.ImageDrawing != obj.ImageDrawing) {
				return false;
			}
			if (this.ImageDrawing) {
				// Even with every field equal, an image that reports ImageChanged makes the
				// entries unequal, so a changed image never compares equal.
				if (this.DibImage.ImageChanged) { // PreProcess()されたら参照先が変わってしまうため正しい状態と分からないので比較を検討
					return false;
				}
			}
			return true;
		}
	}
}
