/*
 * Draws a string at an image-space location and converts that location to view pixels itself. For
 * that reason the graphics transform is set to identity for the draw and restored afterward. The
 * position is built from Location, the magnification and the old transform's offset. Alignment,
 * XOffset/YOffset and optional clamping to the image area then adjust it. Text lying wholly
 * outside the view is skipped. After a draw, RegionOfDrawing is rebuilt from the drawn point and
 * the measured size, scaled back by magnification; on an early return it keeps its previous value.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace MiraTo.D2Figure.Drawing
{
	/// <summary>
	/// テキストを描画するクラスです。
	/// </summary>
	public class D2DrawText : ID2DrawFigure
	{
		/// <summary>
		/// 水平方向の上寄せ方法
		/// </summary>
		public enum AlignmentHorz
		{
			HorzLeft = 1,
			HorzCenter = 2,
			HorzRight = 3,
		}
		/// <summary>
		/// 垂直方向の上寄せ方法
		/// </summary>
		public enum AlignmentVert
		{
			VertTop = 1,
			VertMiddle = 2,
			VertBottom = 3,
		}

		D2Point location;
		bool enabled = true;
		string text = string.Empty;
		AlignmentHorz alignHorz = AlignmentHorz.HorzLeft;
		AlignmentVert alignVert = AlignmentVert.VertTop;
		bool includeImage;
		TextDrawingProperty textDrawingProperty = new TextDrawingProperty();

		D2Rectangle regionOfDrawing = new D2Rectangle();
		int xOffset;
		int yOffset;
		bool fontSizedependOnMag;
		/// <summary>
		/// This value multiplies the old transform's horizontal scale, but only when
		/// FontSizedependOnMag is true; otherwise the font size is used unscaled.
		/// </summary>
		double fontSizeMag = 1;

		/// <summary>
		/// 有効／無効を表す値を取得または設定します。
		/// </summary>
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}
		/// <summary>
		/// テキストを取得または設定します。
		/// </summary>
		public string Text
		{
			get { return text; }
			set { text = value; }
		}
		/// <summary>
		/// テキストを描画する左上の座標を取得または設定します。
		/// </summary>
		public D2Point Location
		{
			get { return location; }
			set { location = value; }
		}
		/// <summary>
		/// 水平方向の寄せ方法を取得または設定します。
		/// </summary>
		public AlignmentHorz HorzAlign
		{
			get { return alignHorz; }
			set { alignHorz = value; }
		}
		/// <summary>
		/// 垂直方向の寄せ方法を取得または設定します。
		/// </summary>
		public AlignmentVert VertAlign
		{
			get { return alignVert; }
			set { alignVert = value; }
		}
		/// <summary>
		/// 対象画面外には描画しないかどうかを表す値を取得または設定します。
		/// </summary>
		public bool IncludeInImage
		{
			get { return includeImage; }
			set { includeImage = value; }
		}
		/// <summary>
		/// 描画プロパティを取得または設定します。
		/// </summary>
		public TextDrawingProperty Property
		{
			get { return textDrawingProperty; }
			set { textDrawingProperty = value; }
		}
		/// <summary>
		/// テキストの描画領域を返します。
		/// </summary>
		/// <remarks>
		/// 描画系のオフセット、倍率その他はすべて適用外の値を返します。
		/// </remarks>
		public D2Rectangle RegionOfDrawing
		{
			get { return regionOfDrawing; }
		}
		/// <summary>
		/// 水平方向の描画位置のオフセットを取得または設定します。
		/// </summary>
		public int XOffset
		{
			get { return xOffset; }
			set { xOffset = value; }
		}
		/// <summary>
		/// 垂直方向の描画位置のオフセットを取得または設定します。
		/// </summary>
		public int YOffset
		{
			get { return yOffset; }
			set { yOffset = value; }
		}
		/// <summary>
		/// 拡大縮小倍率によってフォントサイズを決めるかどうか。
		/// </summary>
		public bool FontSizedependOnMag
		{
			get { return fontSizedependOnMag; }
			set { fontSizedependOnMag = value; }
		}
		/// <summary>
		/// フォントサイズ調整倍率。
		/// </summary>
		public double FontSizeMag
		{
			get { return fontSizeMag; }
			set { fontSizeMag = value; }
		}
		/// <summary>
		/// D2DrawText クラスの新しいインスタンスを初期化します。
		/// </summary>
		public D2DrawText()
		{
		}
		/// <summary>
		/// D2DrawText クラスの新しいインスタンスを初期化します。
		/// 指定されたインスタンスをコピーして初期化します。
		/// </summary>
		/// <param name="source">D2DrawText クラスの新しいインスタンスの初期値となる D2DrawText のオブジェクト。</param>
		public D2DrawText(D2DrawText source)
		{
		}
		/// <summary>
		/// テキストを描画します。
		/// </summary>
		/// <param name="g">描画対象とするグラフィックス。</param>
		/// <param name="args">図形の描画に必要な情報。</param>
		public void Draw(Graphics g, D2DrawArgs args)
		{
			if (location == null)
			{
				return;
			}

			Matrix oldMatrix = null;
			Font font = null;
			try
			{
				Point ptDraw = location.Point;
				// The point is scaled by Magnification and the current transform's translation is
				// added, because the identity transform set below removes both. Rounding happens
				// once, after the sum.
				ptDraw.X = (int)NumUtil.HalfAdjust(args.Magnification * ptDraw.X + g.Transform.OffsetX);
				ptDraw.Y = (int)NumUtil.HalfAdjust(args.Magnification * ptDraw.Y + g.Transform.OffsetY);

				// 想定外のタイミングで全体の拡大率が更新されていた場合の文字の見た目を統制する。
				oldMatrix = g.Transform;
				// This must run after ptDraw and oldMatrix are read. The finally block puts
				// oldMatrix back even on the early returns.
				g.Transform = new Matrix(1.0f, 0, 0, 1.0f, 0, 0);
				
				// フォントサイズ計算
				double fmag = 1;
				if (fontSizedependOnMag)
				{
					fmag = oldMatrix.Elements[0] * fontSizeMag;
				}
				// The size is rounded up, then cast to int: FontSize 9 with fmag 1.5 gives 13.5,
				// drawn at 14.
				float fontSize = (int)Math.Ceiling(textDrawingProperty.FontSize * fmag);
				int f = 0;
				f = textDrawingProperty.Bold ? (f | (int)FontStyle.Bold) : f;
				f = textDrawingProperty.Italic ? (f | (int)FontStyle.Italic) : f;
				f = textDrawingProperty.UnderLine ? (f | (int)FontStyle.Underline) : f;

				// フォントを作成する
				font = new Font(textDrawingProperty.FontName, fontSize, (FontStyle)f);

				// The string is measured with the identity transform and the final font, so sizeE
				// is in view pixels. It feeds the alignment, the clamping, the visibility test and
				// RegionOfDrawing.
				SizeF sizeE = g.MeasureString(text, font);

				// 上寄せ方法に応じて描画位置を左寄せに変更する
				switch (alignHorz)
				{
					case AlignmentHorz.HorzCenter:
						// Shifts the point left by half the width, truncated: width 41.6 moves it
						// 20 pixels.
						ptDraw.X -= (int)(sizeE.Width / 2);
						break;
					case AlignmentHorz.HorzRight:
						ptDraw.X -= (int)sizeE.Width;
						break;
					// HorzLeft and any unlisted value leave X unchanged.
					default:
						break;
				}
				// 上寄せ方法に応じて描画位置を上寄せに変更する
				switch (alignVert)
				{
					case AlignmentVert.VertMiddle:
						ptDraw.Y -= (int)(sizeE.Height / 2);
						break;
					case AlignmentVert.VertBottom:
						ptDraw.Y -= (int)sizeE.Height;
						break;
					default:
						break;
				}
					
				// オフセットが指定されていたら、オフセット分ずらす
				ptDraw.X += (int)(xOffset * args.Magnification);
				// Offsets are in image-space units, so they scale with Magnification and truncate:
				// YOffset 3 at 1.5 adds 4.
				ptDraw.Y += (int)(yOffset * args.Magnification);
				// 対象画像外に表示しない指定がある場合、テキストが画像内に収まる
				// ような表示位置となるように補正する。
				Size imgSize;
				int right, underEdge;
				if (includeImage)
				{
					imgSize = args.ImageSize;
					// These are the right and bottom image edges in view pixels: OffsetX 10, width
					// 100 and Magnification 2 give right 210.
					right = (int)NumUtil.HalfAdjust(args.OffsetX + imgSize.Width * args.Magnification);
					underEdge = (int)NumUtil.HalfAdjust(args.OffsetY + imgSize.Height * args.Magnification);
					// Left and top overflow shift the text to args.OffsetX or args.OffsetY.
					// Right and bottom overflow are checked only when left or top did not
					// apply, so text wider than the image stays at the left or top image edge.
					if (ptDraw.X < args.OffsetX)
					{
						ptDraw.Offset((int)NumUtil.HalfAdjust(args.OffsetX) - ptDraw.X, 0);
					}
					else if (ptDraw.X + sizeE.Width > right)
					{
						// With right at 210, a point at 190 with text width 40 ends at 230, so it
						// moves back by 20 to 170.
						ptDraw.Offset(-(int)(ptDraw.X + sizeE.Width - right), 0);
					}
					if (ptDraw.Y < args.OffsetY)
					{
						ptDraw.Offset(0, (int)NumUtil.HalfAdjust(args.OffsetY) - ptDraw.Y);
					}
					else if (ptDraw.Y + sizeE.Height > underEdge)
					{
						ptDraw.Offset(0, -(int)(ptDraw.Y + sizeE.Height - underEdge));
					}
				}

				// 画面外の場合は何もしない
				RectangleF rectView = new RectangleF(Point.Empty, args.ViewSize);
				RectangleF rectText = new RectangleF(ptDraw, sizeE);
           
				// Text that does not overlap the view rectangle starting at (0,0) is not drawn,
				// and RegionOfDrawing is not updated.
				if (!rectView.IntersectsWith(rectText))
				{
					return;
				}

				SolidBrush brush = new SolidBrush(textDrawingProperty.Color);
				try
				{
					// テキストを描画する
					g.DrawString(text, font, brush, new PointF((float)ptDraw.X, (float)ptDraw.Y));
				}
				finally
				{
					// The brush is disposed in finally, so it is released even when DrawString
					// throws.
					brush.Dispose();
				}				
				// 描画した領域を求める
				regionOfDrawing = new D2Rectangle(
					(int)NumUtil.HalfAdjust((double)ptDraw.X / args.Magnification),
					(int)NumUtil.HalfAdjust((double)ptDraw.Y / args.Magnification),
					(int)NumUtil.HalfAdjust(sizeE.Width / args.Magnification),
					(int)NumUtil.HalfAdjust(sizeE.Height / args.Magnification)
				);
				// オフセットずらす
				int offsetX = (int)(-args.OffsetX / args.Magnification);
				// The view offset is divided by Magnification and truncated: OffsetY 10 at
				// Magnification 4 moves the region by -2.
				int offsetY = (int)(-args.OffsetY / args.Magnification);
				regionOfDrawing.Move(offsetX,offsetY);
			}
			finally
			{
				g.Transform = oldMatrix;
				if (font != null)
				{
					// The font is null when an exception occurs before it is created.
					font.Dispose();
				}
			}
		}
	}

}
