/*
 * Post-processes a composed tile image and its mask by blanking overlap pixels and drawing borders
 * around each source image's rectangle. ComplementImage works on display formats and fills with
 * the format's zero value. ComplementHeightImage first scans masked heights for their min and max
 * and fills with a value just below that range. Overlap pixels are those whose mask byte is
 * neither 0 nor 255; overlap filling is on by default, while borders need a positive
 * ImageBorderLineWidth. Borders for both kinds of image go through one static routine that
 * computes four clamped bands and hands them to a format-specific FillRectangle delegate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling.Core
{
	class OverlapRegionInvalidator : ITilingComplementation
	{
		#region OverlapRegionの塗りつぶし
		public bool FillOverapRegionEnabled
		{
			get
			{
				return this.fillOverapRegionEnabled;
			}
			set
			{
				this.fillOverapRegionEnabled = value;
			}
		}
		#endregion

		#region ImageBoundaryの塗りつぶし
		/// <summary>
		/// Number of pixels drawn on each side of every image edge; the default of 0 turns borders
		/// off.
		/// </summary>
		public int ImageBorderLineWidth
		{
			get
			{
				return this.imageBorderLineWidth;
			}
			set
			{
				this.imageBorderLineWidth = value;
			}
		}
		#endregion

		#region 合成画像保管

		public void ComplementImage( IntPtr pImage, IntPtr pMaskImage, IEnumerable<Rectangle> imageBounds )
		{
			if ( this.FillOverapRegionEnabled )
			{
				this.FillImageOverlapRegion( pImage, pMaskImage );
			}

			if ( ImageBorderLineWidth > 0 )
			{
				FillImageBoundary( pImage, imageBounds, ImageBorderLineWidth );
			}
		}

		/// <summary>
		/// The fill value is derived only from pixels whose mask byte is nonzero, so it sits below
		/// every valid height; that same value is then used for overlap pixels and border bands.
		/// </summary>
		public unsafe void ComplementHeightImage( IntPtr pImageFloat, IntPtr pMaskImage, IEnumerable<Rectangle> imageBounds )
		{
			// Fill値の計算
			ImageData dstMaskImage = Utility.MarshalPtrToImageData( pMaskImage );
			ImageData dstImageFloat = Utility.MarshalPtrToImageData( pImageFloat );

			byte* pDstMaskScan0 = (byte*) dstMaskImage.Scan0.ToPointer();
			byte* pDstBufferScan0 = (byte*) dstImageFloat.Scan0.ToPointer();

			// オーバーラップ領域の最小値で補間
			float min = float.MaxValue, max = float.MinValue;

			for ( int y = 0 ; y < dstMaskImage.Height ; y++ )
			{
				byte* pDstMask = pDstMaskScan0 + y * dstMaskImage.Stride;
				float* pDstBuffer = (float*) ( pDstBufferScan0 + y * dstImageFloat.Stride );

				for ( int x = 0 ; x < dstMaskImage.Width ; x++ )
				{
					if ( pDstMask[x] != 0 )
					{
						float f = pDstBuffer[x];
						min = Math.Min( min, f );
						max = Math.Max( max, f );
					}
				}
			}
			const float RATIO = 0.1f;	// 空白部の割合
			// For min 10 and max 30, the fill is 10 - 20 * 0.1 = 8. With no nonzero mask byte, min
			// and max keep their start values, max - min overflows to negative infinity and the
			// fill becomes positive infinity.
			float fillValue = min - ( max - min ) * RATIO;

			if ( this.FillOverapRegionEnabled )
			{
				FillHeightImageOverlapRegion( pImageFloat, pMaskImage, fillValue );
			}

			if ( this.imageBorderLineWidth > 0 )
			{
				FillHeightImageBoundary( pImageFloat, imageBounds, this.ImageBorderLineWidth, fillValue );
			}
		}

		/// <summary>
		/// Reads the mask at one byte per pixel and walks both buffers from Scan0 row by row with
		/// the mask's width and height, without checking Origin, so both buffers are expected to
		/// share the mask's size and row order.
		/// </summary>
		private unsafe void FillImageOverlapRegion( IntPtr pImage, IntPtr pMaskImage )
		{
			ImageData dstMaskImage = Utility.MarshalPtrToImageData( pMaskImage );
			ImageData dstImage = Utility.MarshalPtrToImageData( pImage );

			byte* pDstMaskScan0 = (byte*) dstMaskImage.Scan0.ToPointer();
			byte* pDstImageScan0 = (byte*) dstImage.Scan0.ToPointer();

			// オーバーラップ領域の最小値で補間
			switch ( dstImage.PixelFormat )
			{
				case JaldanixPixelFormat.Gray16:
				case JaldanixPixelFormat.Gray16Reversed:
					{
						for ( int y = 0 ; y < dstMaskImage.Height ; y++ )
						{
							byte* pDstMask = pDstMaskScan0 + y * dstMaskImage.Stride;
							ushort* pDstImage = (ushort*) ( pDstImageScan0 + y * dstImage.Stride );

							for ( int x = 0 ; x < dstMaskImage.Width ; x++ )
							{
								// The continue statements skip to the next pixel, so only mask
								// bytes 1 to 254 reach the default branch and are set to zero.
								switch ( pDstMask[x] )
								{
									case 0:
										continue;

									case 255:
										continue;

									default:
										pDstImage[x] = ushort.MinValue;
										break;
								}
							}
						}
					}
					break;

				case JaldanixPixelFormat.Gray8:
				case JaldanixPixelFormat.Gray8Reversed:
					{
						for ( int y = 0 ; y < dstMaskImage.Height ; y++ )
						{
							byte* pDstMask = pDstMaskScan0 + y * dstMaskImage.Stride;
							byte* pDstImage = pDstImageScan0 + y * dstImage.Stride;

							for ( int x = 0 ; x < dstMaskImage.Width ; x++ )
							{
								switch ( pDstMask[x] )
								{
									case 0:
										continue;

									case 255:
										continue;

									default:
										pDstImage[x] = byte.MinValue;
										break;
								}
							}
						}
					}
					break;

				case JaldanixPixelFormat.Gray16Color:
				case JaldanixPixelFormat.Bgr24:
					{
						for ( int y = 0 ; y < dstMaskImage.Height ; y++ )
						{
							byte* pDstMask = pDstMaskScan0 + y * dstMaskImage.Stride;
							byte* pDstImage = pDstImageScan0 + y * dstImage.Stride;

							for ( int x = 0 ; x < dstMaskImage.Width ; x++ )
							{
								switch ( pDstMask[x] )
								{
									case 0:
										continue;

									case 255:
										continue;

									default:
										// Both Gray16Color and Bgr24 are cleared as three bytes
										// starting at x * BytesPerPixel.
										byte* pixel = pDstImage + x * dstImage.BytesPerPixel;
										*( pixel ) = byte.MinValue;
										*( pixel + 1 ) = byte.MinValue;
										*( pixel + 2 ) = byte.MinValue;
										break;
								}
							}
						}
					}
					break;

				// Float images are left unchanged here; height images go through
				// FillHeightImageOverlapRegion instead.
				case JaldanixPixelFormat.Float:
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// With Float or an unknown format (a palette image) there is no fill, and no border is
		/// drawn.
		/// </summary>
		private unsafe void FillImageBoundary( IntPtr pImage, IEnumerable<Rectangle> imageBounds, int lineWidth )
		{
			ImageData image = Utility.MarshalPtrToImageData( pImage );
			byte* pImageScan0 = (byte*) image.Scan0.ToPointer();

			// fill stays null only for formats that return early, so the static FillImageBoundary
			// below always receives a delegate.
			FillRectangle fill = null;

			switch ( image.PixelFormat )
			{
				case JaldanixPixelFormat.Gray16:
				case JaldanixPixelFormat.Gray16Reversed:
					{
						fill = delegate ( int y0, int y1, int x0, int x1 )
						{
							for ( int y = y0 ; y <= y1 ; y++ )
							{
								// Rows are addressed as Height - y - 1 from Scan0, so y counts
								// from the last row of the buffer; no Origin check is made in
								// these delegates.
								ushort* line = (ushort*) ( (nint) pImageScan0 + (nint) ( image.Stride * ( image.Height - y - 1 ) ) );
								for ( int x = x0 ; x <= x1 ; x++ )
								{
									line[x] = ushort.MinValue;
								}
							}
						};
					}
					break;

				case JaldanixPixelFormat.Gray8:
				case JaldanixPixelFormat.Gray8Reversed:
					{
						fill = delegate ( int y0, int y1, int x0, int x1 )
						{
							for ( int y = y0 ; y <= y1 ; y++ )
							{
								byte* line = (byte*) ( (nint) pImageScan0 + (nint) ( image.Stride * ( image.Height - y - 1 ) ) );
								for ( int x = x0 ; x <= x1 ; x++ )
								{
									line[x] = byte.MinValue;
								}
							}
						};
					}
					break;

				case JaldanixPixelFormat.Gray16Color:
				case JaldanixPixelFormat.Bgr24:
					{
						fill = delegate ( int y0, int y1, int x0, int x1 )
						{
							for ( int y = y0 ; y <= y1 ; y++ )
							{
								byte* line = (byte*) ( (nint) pImageScan0 + (nint) ( image.Stride * ( image.Height - y - 1 ) ) );
								for ( int x = x0 ; x <= x1 ; x++ )
								{
									// Color pixels are written as three bytes at x * 3, whatever
									// BytesPerPixel is.
									line[x * 3] = byte.MinValue;
									line[x * 3 + 1] = byte.MinValue;
									line[x * 3 + 2] = byte.MinValue;
								}
							}
						};
					}
					break;

				case JaldanixPixelFormat.Float:
					return;

				default:
					return;
			}

			int width = (int) image.Width;
			int height = (int) image.Height;

			// Each rectangle is bordered on its own, so bands of adjacent images can overlap and
			// are simply written twice.
			foreach ( Rectangle rect in imageBounds )
			{
				FillImageBoundary( width, height, rect, lineWidth, fill );
			}
		}

		private unsafe void FillHeightImageOverlapRegion( IntPtr pImageFloat, IntPtr pMaskImage, float fillValue )
		{
			ImageData dstMaskImage = Utility.MarshalPtrToImageData( pMaskImage );
			ImageData dstImageFloat = Utility.MarshalPtrToImageData( pImageFloat );

			byte* pDstMaskScan0 = (byte*) dstMaskImage.Scan0.ToPointer();
			byte* pDstBufferScan0 = (byte*) dstImageFloat.Scan0.ToPointer();

			// オーバーラップ領域の最小値で補間
			for ( int y = 0 ; y < dstMaskImage.Height ; y++ )
			{
				byte* pDstMask = pDstMaskScan0 + y * dstMaskImage.Stride;
				float* pDstBuffer = (float*) ( pDstBufferScan0 + y * dstImageFloat.Stride );

				for ( int x = 0 ; x < dstMaskImage.Width ; x++ )
				{
					switch ( pDstMask[x] )
					{
						case 0:
							continue;

						case 255:
							continue;

						default:
							// Unlike the display formats, overlap height pixels get the computed
							// fillValue instead of zero.
							pDstBuffer[x] = fillValue;
							break;
					}
				}
			}
		}

		private unsafe void FillHeightImageBoundary( IntPtr pImageFloat, IEnumerable<Rectangle> imageBounds, int lineWidth, float fillValue )
		{
			ImageData image = Utility.MarshalPtrToImageData( pImageFloat );
			byte* pImageScan0 = (byte*) image.Scan0.ToPointer();

			FillRectangle fill = delegate ( int y0, int y1, int x0, int x1 )
			{
				for ( int y = y0 ; y <= y1 ; y++ )
				{
					float* line = (float*) ( (nint) pImageScan0 + (nint) ( image.Stride * ( image.Height - y - 1 ) ) );
					for ( int x = x0 ; x <= x1 ; x++ )
					{
						line[x] = fillValue;
					}
				}
			};

			int width = (int) image.Width;
			int height = (int) image.Height;

			foreach ( Rectangle rect in imageBounds )
			{
				FillImageBoundary( width, height, rect, lineWidth, fill );
			}
		}

		/// <summary>
		/// Draws a band lineWidth pixels wide on both sides of each edge, with every coordinate
		/// clamped to the image. For a rect with Left 10, Top 20, width 50, height 30 and lineWidth
		/// 2, the top band is rows 18..21 and the bottom band rows 48..51, both over columns 8..61.
		/// The left band is columns 8..11 and the right band 58..61, both over rows 22..47, so
		/// corners are filled only by the horizontal bands. Ranges inverted by clamping make the
		/// delegate loops do nothing.
		/// </summary>
		private static void FillImageBoundary( int imageWidth, int imageHeight, Rectangle rect, int lineWidth, FillRectangle fillRectangle )
		{
			int minY = 0;
			int maxY = imageHeight - 1;
			int minX = 0;
			int maxX = imageWidth - 1;

			int clippedLeft = Math.Min( Math.Max( minX, rect.Left - lineWidth ), maxX );
			int clippedRight = Math.Min( Math.Max( minX, rect.Right - 1 + lineWidth ), maxX );

			// 上
			{
				int y0 = Math.Min( Math.Max( minY, rect.Top - lineWidth ), maxY );
				int y1 = Math.Min( Math.Max( minY, rect.Top + lineWidth - 1 ), maxY );

				fillRectangle( y0, y1, clippedLeft, clippedRight );
			}

			// 下
			{
				int y0 = Math.Min( Math.Max( minY, rect.Bottom - lineWidth ), maxY );
				int y1 = Math.Min( Math.Max( minY, rect.Bottom + lineWidth - 1 ), maxY );

				fillRectangle( y0, y1, clippedLeft, clippedRight );
			}

			int clippedTop = Math.Min( Math.Max( minY, rect.Top + lineWidth ), maxY );
			int clippedBottom = Math.Min( Math.Max( minY, rect.Bottom - lineWidth - 1 ), maxY );

			// 左
			{
				int x0 = Math.Min( Math.Max( minX, rect.Left - lineWidth ), maxX );
				int x1 = Math.Min( Math.Max( minX, rect.Left + lineWidth - 1 ), maxX );

				fillRectangle( clippedTop, clippedBottom, x0, x1 );
			}

			//右
			{
				int x0 = Math.Min( Math.Max( minX, rect.Right - lineWidth ), maxX );
				int x1 = Math.Min( Math.Max( minX, rect.Right + lineWidth - 1 ), maxX );

				fillRectangle( clippedTop, clippedBottom, x0, x1 );
			}
		}

		#endregion

		private int imageBorderLineWidth;
		/// <summary>
		/// Overlap filling runs unless a caller sets FillOverapRegionEnabled to false.
		/// </summary>
		private bool fillOverapRegionEnabled = true;

		/// <summary>
		/// Fills rows y0..y1 and columns x0..x1, both inclusive.
		/// </summary>
		private delegate void FillRectangle( int y0, int y1, int x0, int x1 );


	}
}
