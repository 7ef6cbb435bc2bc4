/*
 * Draws a calibrated scale bar onto a device context: a main line, a short perpendicular tick at
 * each end, and a label made of the length and its unit. The public Draw overloads pick
 * DrawHorizontal or DrawVertical from ScaleAppearance.Direction, and both follow the same steps.
 * They pick an anchor from the position indices and add the user offset, then build the line and
 * tick endpoints in image pixels. Finally every point is scaled by dMag and shifted by the draw
 * origin plus the scroll position. Pen width and font size are scaled by dMag and clamped to at
 * least 1.
 */
using System;
using System.Drawing;

namespace MiraTo.Imaging
{
	public class ScaleAppearancePainter
	{
		/// <summary>
		/// The private constructor keeps the class from being instantiated; every entry point is
		/// static.
		/// </summary>
		private ScaleAppearancePainter()
		{
		}

		/// <summary>
		/// Draws in plain image pixel coordinates: origin at 0,0, magnification 1 and no scroll.
		/// </summary>
		public static void Draw(IntPtr memDC, ScaleAppearance scaleAppear, int iWidth, int iHeight, double displayImageCalibration)
		{
			Draw(memDC, scaleAppear, iWidth, iHeight, 0, 0, 1.0, 0, 0, displayImageCalibration);
		}

		/// <summary>
		/// iDrawLeft/iDrawTop is where the image starts on the DC, dMag is the display
		/// magnification, and the scroll position is added after scaling. displayImageCalibration
		/// is the length of one image pixel in ScaleLength's unit.
		/// </summary>
		public static void Draw(IntPtr memDC, ScaleAppearance scaleAppear, int iWidth, int iHeight, int iDrawLeft, int iDrawTop, double dMag, int iScrollPosX, int iScrollPosY, double displayImageCalibration)
		{
			switch (scaleAppear.Direction)
			{
				case ScaleDirection.Horizontal:
					DrawHorizontal(memDC, scaleAppear, iWidth, iHeight, iDrawLeft, iDrawTop, dMag, iScrollPosX, iScrollPosY, displayImageCalibration);
					break;
				case ScaleDirection.Vertical:
					DrawVertical(memDC, scaleAppear, iWidth, iHeight, iDrawLeft, iDrawTop, dMag, iScrollPosX, iScrollPosY, displayImageCalibration);
					break;
				// Any other direction draws nothing.
				default:
					break;
			}
		}

		private static void DrawHorizontal(IntPtr memDC, ScaleAppearance scaleAppear, int iWidth, int iHeight, int iDrawLeft, int iDrawTop, double dMag, int iScrollPosX, int iScrollPosY, double displayImageCalibration)
		{
			// A zero length means no scale is shown, so nothing is drawn.
			if (scaleAppear.ScaleLength == 0)
			{
				return;
			}

			double w = (double)(iWidth) / 3;
			double h = (double)(iHeight) / 3;

			int iScaleXPos = (int)(w * scaleAppear.ScalePositionIndexX);
			int iScaleYPos = (int)(h * scaleAppear.ScalePositionIndexY);

			// Converts the physical length to image pixels, truncating: ScaleLength 100 at
			// calibration 0.5 per pixel gives a 200-pixel bar.
			int iScaleBarLength = (int)(scaleAppear.ScaleLength / displayImageCalibration);

			// Column 0 is a left margin of width/20, 1 centres the bar, and any other value
			// right-aligns it with the same margin. With iWidth 600 and a 200-pixel bar these give
			// 30, 200 and 370.
			switch(scaleAppear.ScalePositionIndexX)
			{
				case 0:
					iScaleXPos = iWidth / 20;
					break;
				case 1:
					iScaleXPos = ((iWidth) - iScaleBarLength) / 2;
					break;
				default:
					iScaleXPos = (iWidth) - iScaleBarLength - (iWidth / 20);
					break;
			}
			// Row 0 adds ScaleSubLine so the upper ticks stay below the top margin, 1 is the
			// vertical middle, and any other value leaves ScaleSubLine plus height/10 at the
			// bottom. With iHeight 400 and ScaleSubLine 5 these give 25, 200 and 355.
			switch(scaleAppear.ScalePositionIndexY)
			{
				case 0:
					iScaleYPos = (iHeight) / 20 + scaleAppear.ScaleSubLine;
					break;
				case 1:
					iScaleYPos = (int)(((double)iHeight) / 2.0);
					break;
				default:
					iScaleYPos = (iHeight) - scaleAppear.ScaleSubLine - ((iHeight) / 10);
					break;
			}

			// The Graphics wraps the caller's memDC and is disposed at the end of this block.
			using (Graphics g = Graphics.FromHdc(memDC))
			{
				// Endpoints are still in unmagnified image pixels here; magnification and scroll
				// are applied only when drawing.
				int iX0 = iScaleXPos + scaleAppear.ScaleOffset.X;
				int iY0 = iScaleYPos + scaleAppear.ScaleOffset.Y;
				int iX1 = (int)(iX0 + iScaleBarLength);
				int iY1 = iY0;
				//! To be strict, the second coordinate block should be (iX1+1, iY1) rather than
				//! (iX1, iY1) in the following two arrays.

				// Main line
				Point[] ptMainLinePoint = new Point[2];
				ptMainLinePoint[0].X = iX0;
				ptMainLinePoint[0].Y = iY0;
				ptMainLinePoint[1].X = iX1;
				ptMainLinePoint[1].Y = iY1;

				// Rim
				double d = scaleAppear.ScaleSubLine;
				double sx0 = (double)iX0 + 0.0;
				double sy0 = (double)iY0 + 0.0;
				double sx1 = (double)iX0 + 0.0;
				double sy1 = (double)iY0 + 0.0;
				double tx0 = (double)iX1 + 0.0;
				double ty0 = (double)iY1 + 0.0;
				double tx1 = (double)iX1 + 0.0;
				double ty1 = (double)iY1 + 0.0;
				// Each tick is perpendicular to the main line and reaches d = ScaleSubLine on both
				// sides of its endpoint. The sloped branch builds a unit perpendicular from the
				// slope s, with t normalising its length to d.
				if (iY1 != iY0)
				{
					double s = (-1) * (double)(iY1 - iY0) / (double)(iX1 - iX0);
					double t = Math.Sqrt(1 + 1 / (s * s));
					sx0 = (double)iX0 + d / t;
					sy0 = (double)iY0 + (d / t) * (1 / s);
					sx1 = (double)iX0 - d / t;
					sy1 = (double)iY0 - (d / t) * (1 / s);
					tx0 = (double)iX1 + d / t;
					ty0 = (double)iY1 + (d / t) * (1 / s);
					tx1 = (double)iX1 - d / t;
					ty1 = (double)iY1 - (d / t) * (1 / s);
				}
				else
				{
					// For a flat main line each tick is vertical: with d 5 and iY0 25 it runs from
					// y 30 to y 20 at both ends of the bar.
					sx0 = (double)iX0 + 0.0;
					sy0 = (double)iY0 + d;
					sx1 = (double)iX0 + 0.0;
					sy1 = (double)iY0 - d;
					tx0 = (double)iX1 + 0.0;
					ty0 = (double)iY1 + d;
					tx1 = (double)iX1 + 0.0;
					ty1 = (double)iY1 - d;
				}
				
				// Tick coordinates are truncated to whole image pixels before magnification.
				Point[] ptRimLine0 = new Point[2];
				ptRimLine0[0].X = (int)sx0;
				ptRimLine0[0].Y = (int)sy0;
				ptRimLine0[1].X = (int)sx1;
				ptRimLine0[1].Y = (int)sy1;

				Point[] ptRimLine1 = new Point[2];
				ptRimLine1[0].X = (int)tx0;
				ptRimLine1[0].Y = (int)ty0;
				ptRimLine1[1].X = (int)tx1;
				ptRimLine1[1].Y = (int)ty1;

				// Making a pen, and drawing
				float fPenWidth = (float)(scaleAppear.ScaleWidth * dMag);
				// The clamp keeps the bar at least one device pixel wide when zoomed far out.
				if (fPenWidth < 1.0f)
					fPenWidth = 1.0f;
				using (Pen p = new Pen(scaleAppear.ScaleColor, fPenWidth))
				{
					// Round caps let the ticks join the ends of the main line without visible
					// notches.
					p.StartCap = System.Drawing.Drawing2D.LineCap.Round;
					p.EndCap = System.Drawing.Drawing2D.LineCap.Round;
					// Scroll is added after scaling: image x 200 at dMag 2, iDrawLeft 10 and
					// scroll 0 lands at 410.
					int iLeft = iDrawLeft + iScrollPosX;
					int iTop = iDrawTop + iScrollPosY;
					g.DrawLine(p, (float)(ptMainLinePoint[0].X * dMag + iLeft), (float)(ptMainLinePoint[0].Y * dMag + iTop), (float)(ptMainLinePoint[1].X * dMag + iLeft), (float)(ptMainLinePoint[1].Y * dMag + iTop));
					g.DrawLine(p, (float)(ptRimLine0[0].X * dMag + iLeft), (float)(ptRimLine0[0].Y * dMag + iTop), (float)(ptRimLine0[1].X * dMag + iLeft), (float)(ptRimLine0[1].Y * dMag + iTop));
					g.DrawLine(p, (float)(ptRimLine1[0].X * dMag + iLeft), (float)(ptRimLine1[0].Y * dMag + iTop), (float)(ptRimLine1[1].X * dMag + iLeft), (float)(ptRimLine1[1].Y * dMag + iTop));
				}

				// The string that indicates calibration
				string strScale = scaleAppear.ScaleLength.ToString() + scaleAppear.ScaleUnit;
				float fFontSize = (float)(scaleAppear.ScaleFont.Size * dMag);

				// The Font constructor rejects non-positive sizes, so very small magnifications
				// are held at 1.
				if (fFontSize < 1.0f)
					fFontSize = 1.0f;
				using (Font f = new Font(scaleAppear.ScaleFont.Name, fFontSize))
				{
					int iX = iScaleXPos + scaleAppear.ScaleOffset.X;
					int iY = iScaleYPos + scaleAppear.ScaleOffset.Y;
					// The label starts a third of the way along the bar and 5 image pixels below
					// it. With iX 200 and a 200-pixel bar it starts at x 266 plus
					// ScaleTextOffset.X, before scaling.
					int x = iDrawLeft + (int)(((double)(iX + (int)(((double)iScaleBarLength) / 3.0)) + scaleAppear.ScaleTextOffset.X) * (double)(dMag)) + iScrollPosX;
					int y = iDrawTop + (int)(((double)(iY + 5 + scaleAppear.ScaleTextOffset.Y)) * (double)(dMag)) + iScrollPosY;
					using (Brush b = new SolidBrush(scaleAppear.ScaleFontColor))
					{
						g.DrawString(strScale, f, b, new Point(x, y));
					}
				}
			}
		}


		/// <summary>
		/// Mirrors DrawHorizontal with the axes swapped: the bar runs downward from the anchor and
		/// the ticks are horizontal.
		/// </summary>
		private static void DrawVertical(IntPtr memDC, ScaleAppearance scaleAppear, int iWidth, int iHeight, int iDrawLeft, int iDrawTop, double dMag, int iScrollPosX, int iScrollPosY, double displayImageCalibration)
		{
			if (scaleAppear.ScaleLength == 0)
			{
				return;
			}

			double w = (double)(iWidth) / 3;
			double h = (double)(iHeight) / 3;

			int iScaleXPos = (int)(w * scaleAppear.ScalePositionIndexX);
			int iScaleYPos = (int)(h * scaleAppear.ScalePositionIndexY);

			int iScaleBarLength = (int)(scaleAppear.ScaleLength / displayImageCalibration);

			// Since the bar is vertical, the centre column uses width/2 without subtracting the
			// bar length. The right column leaves ScaleSubLine so the tick ends stay inside the
			// width/20 margin.
			switch(scaleAppear.ScalePositionIndexX)
			{
				case 0:
					iScaleXPos = iWidth / 20;
					break;
				case 1:
					iScaleXPos = (iWidth) / 2;
					break;
				default:
					iScaleXPos = (iWidth) - scaleAppear.ScaleSubLine - (iWidth / 20);
					break;
			}
			// The middle row centres the bar by its length, and the last row leaves the bar length
			// plus height/10 at the bottom.
			switch(scaleAppear.ScalePositionIndexY)
			{
				case 0:
					iScaleYPos = (iHeight) / 20 + scaleAppear.ScaleSubLine;
					break;
				case 1:
					iScaleYPos = ((iHeight) - iScaleBarLength) / 2;
					break;
				default:
					iScaleYPos = (iHeight) - iScaleBarLength - (iHeight / 10);
					break;
			}


			using (Graphics g = Graphics.FromHdc(memDC))
			{
				int iX0 = iScaleXPos + scaleAppear.ScaleOffset.X;
				int iY0 = iScaleYPos + scaleAppear.ScaleOffset.Y;
				int iX1 = iX0;
				int iY1 = (int)(iY0 + iScaleBarLength);
				//! To be strict, the second coordinate block should be (iX1, iY1+1) rather than
				//! (iX1, iY1) in the following two arrays.

				// Main line
				Point[] ptMainLinePoint = new Point[2];
				ptMainLinePoint[0].X = iX0;
				ptMainLinePoint[0].Y = iY0;
				ptMainLinePoint[1].X = iX1;
				ptMainLinePoint[1].Y = iY1;

				// Rim
				double d = scaleAppear.ScaleSubLine;
				double sx0 = (double)iX0 + 0.0;
				double sy0 = (double)iY0 + 0.0;
				double sx1 = (double)iX0 + 0.0;
				double sy1 = (double)iY0 + 0.0;
				double tx0 = (double)iX1 + 0.0;
				double ty0 = (double)iY1 + 0.0;
				double tx1 = (double)iX1 + 0.0;
				double ty1 = (double)iY1 + 0.0;
				// For a vertical bar iX1 equals iX0, so the else branch gives horizontal ticks of
				// ±d at both ends.
				if (iX1 != iX0)
				{
					double s = (-1) * (double)(iY1 - iY0) / (double)(iX1 - iX0);
					double t = Math.Sqrt(1 + 1 / (s * s));
					sx0 = (double)iX0 + (d / t) * (1 / s);
					sy0 = (double)iY0 + d / t;
					sx1 = (double)iX0 - (d / t) * (1 / s);
					sy1 = (double)iY0 - d / t;
					tx0 = (double)iX1 + (d / t) * (1 / s);
					ty0 = (double)iY1 + d / t;
					tx1 = (double)iX1 - (d / t) * (1 / s);
					ty1 = (double)iY1 - d / t;
				}
				else
				{
					sx0 = (double)iX0 + d;
					sy0 = (double)iY0 + 0.0;
					sx1 = (double)iX0 - d;
					sy1 = (double)iY0 + 0.0;
					tx0 = (double)iX1 + d;
					ty0 = (double)iY1 + 0.0;
					tx1 = (double)iX1 - d;
					ty1 = (double)iY1 + 0.0;
				}

				Point[] ptRimLine0 = new Point[2];
				ptRimLine0[0].X = (int)sx0;
				ptRimLine0[0].Y = (int)sy0;
				ptRimLine0[1].X = (int)sx1;
				ptRimLine0[1].Y = (int)sy1;

				Point[] ptRimLine1 = new Point[2];
				ptRimLine1[0].X = (int)tx0;
				ptRimLine1[0].Y = (int)ty0;
				ptRimLine1[1].X = (int)tx1;
				ptRimLine1[1].Y = (int)ty1;

				// Making a pen, and Drawing
				float fPenWidth = (float)(scaleAppear.ScaleWidth * dMag);
				if (fPenWidth < 1.0f)
					fPenWidth = 1.0f;
				using (Pen p = new Pen(scaleAppear.ScaleColor, fPenWidth))
				{
					p.StartCap = System.Drawing.Drawing2D.LineCap.Round;
					p.EndCap = System.Drawing.Drawing2D.LineCap.Round;
					int iLeft = iDrawLeft + iScrollPosX;
					int iTop = iDrawTop + iScrollPosY;
					g.DrawLine(p, (float)(ptMainLinePoint[0].X * dMag + iLeft), (float)(ptMainLinePoint[0].Y * dMag + iTop), (float)(ptMainLinePoint[1].X * dMag + iLeft), (float)(ptMainLinePoint[1].Y * dMag + iTop));
					g.DrawLine(p, (float)(ptRimLine0[0].X * dMag + iLeft), (float)(ptRimLine0[0].Y * dMag + iTop), (float)(ptRimLine0[1].X * dMag + iLeft), (float)(ptRimLine0[1].Y * dMag + iTop));
					g.DrawLine(p, (float)(ptRimLine1[0].X * dMag + iLeft), (float)(ptRimLine1[0].Y * dMag + iTop), (float)(ptRimLine1[1].X * dMag + iLeft), (float)(ptRimLine1[1].Y * dMag + iTop));
				}

				// The string that indicates calibration
				string strScale = scaleAppear.ScaleLength.ToString() + scaleAppear.ScaleUnit;
				float fFontSize = (float)(scaleAppear.ScaleFont.Size * dMag);
				if (fFontSize < 1.0f)
					fFontSize = 1.0f;
				using (Font f = new Font(scaleAppear.ScaleFont.Name, fFontSize))
				{
					int iX = iScaleXPos + scaleAppear.ScaleOffset.X;
					int iY = iScaleYPos + scaleAppear.ScaleOffset.Y;
					// The label sits 5 image pixels right of the bar and starts a third of the way
					// down it.
					int x = iDrawLeft + (int)(((double)(iX + 5 + scaleAppear.ScaleTextOffset.X)) * (double)dMag) + iScrollPosX;
					int y = iDrawTop + (int)(((double)(iY + (int)(((double)iScaleBarLength) / 3.0) + scaleAppear.ScaleTextOffset.Y)) * (double)dMag) + iScrollPosY;
					using (Brush b = new SolidBrush(scaleAppear.ScaleFontColor))
					{
						System.Drawing.StringFormat strFormat = new System.Drawing.StringFormat();
						// DirectionVertical rotates the text so that it reads along the vertical
						// bar.
						strFormat.FormatFlags = System.Drawing.StringFormatFlags.DirectionVertical;
						g.DrawString(strScale, f, b, new Point(x, y), strFormat);
					}
				}
			}
		}
	}
}
