/*
 * Tests the level-correction code with NUnit. TestBlockData allocates three native images through
 * JaldanixCommon and fills them with unsafe pointer loops. It marks two block positions in the
 * float image with test heights, builds LevelCorrectionBlockData over that image and the 8-bit
 * reference image, and checks XList, HeightList and Angle after Initialize. TestCheckPoints sends
 * sets of rectangles and four points to LevelCorrectionPointsChecker.Check through the CheckPoints
 * helper. The native buffers are released in a finally block, so a failed assertion does not leak
 * them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using NUnit.Framework;
using MiraTo;
using MiraTo.Imaging;
using eTiling.Core;

namespace eTiling.Test
{
	/// <summary>
	/// レベル補正テスト
	/// </summary>
	[TestFixture]
	public class LevelCorrectionTest
	{
		[Test]
		public unsafe void TestBlockData()
		{
			// All three buffers share these dimensions, and every fill loop walks the full 1024 x
			// 768 area.
			int width = 1024;
			int height = 768;
			// Both scale factors go to every constructor call; later steps change mapZoom and then
			// zoom, and the expected values follow them.
			double zoom = 1.0;
			double mapZoom = 1.0;

			// The handles start at IntPtr.Zero so the finally block frees only buffers that were
			// actually allocated, even if a later allocation throws.
			IntPtr imageData = IntPtr.Zero;
			IntPtr refImageData = IntPtr.Zero;
			IntPtr outImageData = IntPtr.Zero;
			// In the first case only the pixel at (100,500) gets 200 and only (300,600) gets 50;
			// every other pixel is 100.
			Point imageBlock1LeftTop = new Point( 100, 500 );
			Point imageBlock2LeftTop = new Point( 300, 600 );
			try
			{
				// The three buffers use different pixel formats (float gray, 8-bit gray, 24-bit
				// BGR), so each loop below steps through memory differently.
				imageData = JaldanixCommon.JaldanixAllocImageDataEx( width, height, JaldanixPixelFormat.GrayFloat32, Origin.OriginBottomLeft, MemMode.PointerMultiple4Mode );
				refImageData = JaldanixCommon.JaldanixAllocImageDataEx( width, height, JaldanixPixelFormat.Gray8, Origin.OriginBottomLeft, MemMode.PointerMultiple4Mode );
				outImageData = JaldanixCommon.JaldanixAllocImageDataEx( width, height, JaldanixPixelFormat.ColorBGR24, Origin.OriginBottomLeft, MemMode.PointerMultiple4Mode );
				ImageData refImage = Utility.MarshalPtrToImageData( refImageData );
				for ( int h = 0 ; h < height ; ++h )
				{
					// Row h is addressed at memory row height-h-1, so h=0 lands on the last stored
					// row and h=767 on the first.
					sbyte* p = ( sbyte* )( ( IntPtr )refImage.Scan0 ).ToPointer() + ( ( height - h - 1 ) * refImage.Stride );
					// Gray8 uses one byte per pixel; unchecked casting 255 to sbyte gives -1,
					// whose bit pattern writes 0xFF into every reference pixel.
					for ( int w = 0 ; w < width ; ++w )
					{
						*( p + w ) = unchecked( ( sbyte )255 );
					}
				}
				ImageData image = Utility.MarshalPtrToImageData( imageData );
				for ( int h = 0 ; h < height ; ++h )
				{
					byte* p = ( byte* )( ( IntPtr )image.Scan0 ).ToPointer() + ( ( height - h - 1 ) * image.Stride );
					for ( int w = 0 ; w < width ; ++w )
					{
						// Each GrayFloat32 pixel is reached by its byte offset and then read as a
						// float.
						float* px = ( float* )( p + w * image.BytesPerPixel );
						// Exactly one pixel per block receives a marker height, because both X and
						// Y must match.
						if ( imageBlock1LeftTop.X == w && imageBlock1LeftTop.Y == h )
						{
							*px = 200;
						}
						else if ( imageBlock2LeftTop.X == w && imageBlock2LeftTop.Y == h )
						{
							*px = 50;
						}
						else
						{
							*px = 100;
						}
					}
				}
				ImageData outImage = Utility.MarshalPtrToImageData( outImageData );
				for ( int h = 0 ; h < height ; ++h )
				{
					byte* p = ( byte* )( ( IntPtr )outImage.Scan0 ).ToPointer() + ( ( height - h - 1 ) * outImage.Stride );
					for ( int w = 0 ; w < width ; ++w )
					{
						// Each of the three channel bytes of every BGR24 pixel is set to 0xFF.
						byte* px = p + w * outImage.BytesPerPixel;
						*(sbyte*)px = unchecked( ( sbyte )255 );
						*(sbyte*)(px + 1) = unchecked( ( sbyte )255 );
						*(sbyte*)(px + 2) = unchecked( ( sbyte )255 );
					}
				}
				// Initialize is called before XList, HeightList or Angle are read in every case
				// below.
				LevelCorrectionBlockData target = new LevelCorrectionBlockData( imageBlock1LeftTop, imageBlock2LeftTop, zoom, mapZoom, image, refImage );
				target.Initialize();

				// テストデータそのまま
				Assert.AreEqual( imageBlock1LeftTop.X, target.XList[ 0 ], "XList[ 0 ]" );
				// With zoom and mapZoom both 1.0, the expected X values are the block X values and
				// the heights are the marker values. Index 0 belongs to block 1, index 1 to block
				// 2.
				Assert.AreEqual( imageBlock2LeftTop.X, target.XList[ 1 ], "XList[ 1 ]" );
				Assert.AreEqual( 50.0f, target.HeightList[ 1 ], "HeightList[ 1 ]" );
				Assert.AreEqual( 200.0f, target.HeightList[ 0 ], "HeightList[ 0 ]" );


				// zoom 不一致
				mapZoom = 0.25;
				// The loop rewrites every pixel, so the old markers return to 100. The new markers
				// sit at the scaled positions: (int)(100*0.25)=25, (int)(500*0.25)=125 for block 1
				// and (75,150) for block 2.
				for ( int h = 0 ; h < height ; ++h )
				{
					byte* p = ( byte* )( ( IntPtr )image.Scan0 ).ToPointer() + ( ( height - h - 1 ) * image.Stride );
					for ( int w = 0 ; w < width ; ++w )
					{
						float* px = ( float* )( p + w * image.BytesPerPixel );
						if ( ( int )( imageBlock1LeftTop.X * mapZoom ) == w && ( int )( imageBlock1LeftTop.Y * mapZoom ) == h )
						{
							*px = 200;
						}
						else if ( ( int )( imageBlock2LeftTop.X * mapZoom ) == w && ( int )( imageBlock2LeftTop.Y * mapZoom ) == h )
						{
							*px = 50;
						}
						else
						{
							*px = 100;
						}
					}
				}
				LevelCorrectionBlockData target2 = new LevelCorrectionBlockData( imageBlock1LeftTop, imageBlock2LeftTop, zoom, mapZoom, image, refImage );
				target2.Initialize();

				// The expected X is (int)(100*1.0*0.25)=25 for block 1 and (int)(300*1.0*0.25)=75
				// for block 2.
				Assert.AreEqual( ( int )( imageBlock1LeftTop.X * zoom * mapZoom ), target2.XList[ 0 ], "test2 - XList[ 0 ]" );
				Assert.AreEqual( ( int )( imageBlock2LeftTop.X * zoom * mapZoom ), target2.XList[ 1 ], "test2 - XList[ 1 ]" );
				Assert.AreEqual( 50.0f, target2.HeightList[ 1 ], "test2 - HeightList[ 1 ]" );
				Assert.AreEqual( 200.0f, target2.HeightList[ 0 ], "test2 - HeightList[ 0 ]" );

				// Only zoom changes here and the image stays the same. The expected X values
				// become (int)(100*2.0*0.25)=50 and 150, while the expected heights are still the
				// markers at the mapZoom positions.
				zoom = 2.0;
				LevelCorrectionBlockData target3 = new LevelCorrectionBlockData( imageBlock1LeftTop, imageBlock2LeftTop, zoom, mapZoom, image, refImage );
				target3.Initialize();

				Assert.AreEqual( ( int )( imageBlock1LeftTop.X * zoom * mapZoom ), target3.XList[ 0 ], "test3 - XList[ 0 ]" );
				Assert.AreEqual( ( int )( imageBlock2LeftTop.X * zoom * mapZoom ), target3.XList[ 1 ], "test3 - XList[ 1 ]" );
				Assert.AreEqual( 50.0f, target3.HeightList[ 1 ], "test3 - HeightList[ 1 ]" );
				Assert.AreEqual( 200.0f, target3.HeightList[ 0 ], "test3 - HeightList[ 0 ]" );

				// Block 2 now reads 300, so its height is 100 above block 1.
				for ( int h = 0 ; h < height ; ++h )
				{
					byte* p = ( byte* )( ( IntPtr )image.Scan0 ).ToPointer() + ( ( height - h - 1 ) * image.Stride );
					for ( int w = 0 ; w < width ; ++w )
					{
						float* px = ( float* )( p + w * image.BytesPerPixel );
						if ( ( int )( imageBlock1LeftTop.X * mapZoom ) == w && ( int )( imageBlock1LeftTop.Y * mapZoom ) == h )
						{
							*px = 200;
						}
						else if ( ( int )( imageBlock2LeftTop.X * mapZoom ) == w && ( int )( imageBlock2LeftTop.Y * mapZoom ) == h )
						{
							*px = 300;
						}
						else
						{
							*px = 100;
						}
					}
				}
				LevelCorrectionBlockData target4 = new LevelCorrectionBlockData( imageBlock1LeftTop, imageBlock2LeftTop, zoom, mapZoom, image, refImage );
				target4.Initialize();
				string paramFormat = "x0={0}, x1={1}, y0={2}, y1={3}";
				// The values are printed before the angle assertion, so a failure output shows the
				// inputs.
				object[] paramList = new object[] { target4.XList[ 0 ], target4.XList[ 1 ], target4.HeightList[ 0 ], target4.HeightList[ 1 ] };
				Console.WriteLine( paramFormat, paramList );
				double angle4 = target4.Angle;
				// The expected pi/4 matches a rise of 300-200=100 over the X spread 150-50=100,
				// giving tan=1. The comparison uses exact double equality.
				Assert.AreEqual( Math.PI / 4.0, angle4, "angle1" );

				// Block 2 is set to 200+100/sqrt(3), about 257.735. A rise of about 57.735 over
				// 100 gives tan=1/sqrt(3), which is pi/6.
				for ( int h = 0 ; h < height ; ++h )
				{
					byte* p = ( byte* )( ( IntPtr )image.Scan0 ).ToPointer() + ( ( height - h - 1 ) * image.Stride );
					for ( int w = 0 ; w < width ; ++w )
					{
						float* px = ( float* )( p + w * image.BytesPerPixel );
						if ( ( int )( imageBlock1LeftTop.X * mapZoom ) == w && ( int )( imageBlock1LeftTop.Y * mapZoom ) == h )
						{
							*px = 200;
						}
						else if ( ( int )( imageBlock2LeftTop.X * mapZoom ) == w && ( int )( imageBlock2LeftTop.Y * mapZoom ) == h )
						{
							*px = ( float )( 200 + 100.0 / Math.Sqrt( 3 ) );
						}
						else
						{
							*px = 100;
						}
					}
				}
				LevelCorrectionBlockData target5 = new LevelCorrectionBlockData( imageBlock1LeftTop, imageBlock2LeftTop, zoom, mapZoom, image, refImage );
				target5.Initialize();
				Console.WriteLine( paramFormat, target5.XList[ 0 ], target5.XList[ 1 ], target5.HeightList[ 0 ], target5.HeightList[ 1 ] );
				double angle5 = target5.Angle;
				// Both sides are rounded to 5 decimals because the height is stored as a float, so
				// the angle cannot match pi/6 exactly.
				Assert.AreEqual( Math.Round( Math.PI / 6.0, 5, MidpointRounding.AwayFromZero ), Math.Round( angle5, 5, MidpointRounding.AwayFromZero ), "angle2" );

				// The heights are swapped so block 1 is higher. The same slope then falls from
				// left to right, and the expected angle is -pi/6.
				for ( int h = 0 ; h < height ; ++h )
				{
					byte* p = ( byte* )( ( IntPtr )image.Scan0 ).ToPointer() + ( ( height - h - 1 ) * image.Stride );
					for ( int w = 0 ; w < width ; ++w )
					{
						float* px = ( float* )( p + w * image.BytesPerPixel );
						if ( ( int )( imageBlock1LeftTop.X * mapZoom ) == w && ( int )( imageBlock1LeftTop.Y * mapZoom ) == h )
						{
							*px = ( float )( 200 + 100.0 / Math.Sqrt( 3 ) );
						}
						else if ( ( int )( imageBlock2LeftTop.X * mapZoom ) == w && ( int )( imageBlock2LeftTop.Y * mapZoom ) == h )
						{
							*px = 200;
						}
						else
						{
							*px = 100;
						}
					}
				}
				LevelCorrectionBlockData target6 = new LevelCorrectionBlockData( imageBlock1LeftTop, imageBlock2LeftTop, zoom, mapZoom, image, refImage );
				target6.Initialize();
				Console.WriteLine( paramFormat, target6.XList[ 0 ], target6.XList[ 1 ], target6.HeightList[ 0 ], target6.HeightList[ 1 ] );
				double angle6 = target6.Angle;
				Assert.AreEqual( Math.Round( -Math.PI / 6.0, 5, MidpointRounding.AwayFromZero ), Math.Round( angle6, 5, MidpointRounding.AwayFromZero ), "angle2" );
			}
			finally
			{
				// Each buffer is freed only if its allocation succeeded.
				if ( imageData != IntPtr.Zero )
				{
					JaldanixCommon.JaldanixFreeImageData( imageData );
				}
				if ( refImageData != IntPtr.Zero )
				{
					JaldanixCommon.JaldanixFreeImageData( refImageData );
				}
				if ( outImageData != IntPtr.Zero )
				{
					JaldanixCommon.JaldanixFreeImageData( outImageData );
				}
			}
		}
		[Test]
		public void TestCheckPoints()
		{
			// Rectangle right and bottom edges are exclusive: the first rectangle covers x
			// 100..149 and y 200..299, the second covers x 170..219.
			List<Rectangle> imageBounds = new List<Rectangle>();
			imageBounds.Add( new Rectangle( 100, 200, 50, 100 ) );
			imageBounds.Add( new Rectangle( 170, 200, 50, 100 ) );
			// The first set puts the points on the outermost pixels still inside the rectangles,
			// such as (149,299); the cases below expect a move one pixel outward, such as x=150 or
			// y=300, to be rejected.
			Point[] points = new Point[] { new Point( 100, 200 ), new Point( 149, 299 ), new Point( 170, 299 ), new Point( 219, 200 ) };

			Assert.IsTrue( this.CheckPoints( imageBounds, points ), "Contains1" );
			points = new Point[] { new Point( 101, 298 ), new Point( 149, 201 ), new Point( 171, 201 ), new Point( 218, 298 ) };
			Assert.IsTrue( this.CheckPoints( imageBounds, points ), "Contains2" );

			points = new Point[] { new Point( 99, 200 ), new Point( 149, 299 ), new Point( 170, 299 ), new Point( 219, 200 ) };
			Assert.IsFalse( this.CheckPoints( imageBounds, points ), "not Contains1" );
			points = new Point[] { new Point( 100, 199 ), new Point( 149, 299 ), new Point( 170, 299 ), new Point( 219, 200 ) };
			Assert.IsFalse( this.CheckPoints( imageBounds, points ), "not Contains2" );
			points = new Point[] { new Point( 100, 199 ), new Point( 150, 299 ), new Point( 170, 299 ), new Point( 219, 200 ) };
			Assert.IsFalse( this.CheckPoints( imageBounds, points ), "not Contains3" );
			points = new Point[] { new Point( 100, 199 ), new Point( 149, 300 ), new Point( 170, 299 ), new Point( 219, 200 ) };
			Assert.IsFalse( this.CheckPoints( imageBounds, points ), "not Contains4" );
			points = new Point[] { new Point( 100, 199 ), new Point( 149, 299 ), new Point( 169, 299 ), new Point( 219, 200 ) };
			Assert.IsFalse( this.CheckPoints( imageBounds, points ), "not Contains5" );
			points = new Point[] { new Point( 100, 199 ), new Point( 149, 299 ), new Point( 170, 299 ), new Point( 220, 200 ) };
			Assert.IsFalse( this.CheckPoints( imageBounds, points ), "not Contains6" );
			// The second and third points both lie in the first rectangle, and the expected result
			// is a rejection; the next case puts both in the second rectangle.
			points = new Point[] { new Point( 101, 298 ), new Point( 130, 201 ), new Point( 149, 201 ), new Point( 218, 298 ) };
			Assert.IsFalse( this.CheckPoints( imageBounds, points ), "test block1" );
			points = new Point[] { new Point( 101, 298 ), new Point( 170, 201 ), new Point( 180, 201 ), new Point( 218, 298 ) };
			Assert.IsFalse( this.CheckPoints( imageBounds, points ), "test block2" );

			// The rectangles 100..149 and 150..199 touch with no gap, and the points are expected
			// to be rejected.
			imageBounds.Clear();
			imageBounds.Add( new Rectangle( 100, 200, 50, 100 ) );
			imageBounds.Add( new Rectangle( 150, 200, 50, 100 ) );
			points = new Point[] { new Point( 100, 298 ), new Point( 120, 201 ), new Point( 151, 201 ), new Point( 160, 298 ) };
			Assert.IsFalse( this.CheckPoints( imageBounds, points ), "no blanck" );

			imageBounds.Clear();
			imageBounds.Add( new Rectangle( 100, 200, 50, 100 ) );
			// With the second rectangle starting at 151, column 150 is left uncovered, and the
			// same points are expected to pass.
			imageBounds.Add( new Rectangle( 151, 200, 50, 100 ) );
			points = new Point[] { new Point( 100, 298 ), new Point( 120, 201 ), new Point( 151, 201 ), new Point( 160, 298 ) };
			Assert.IsTrue( this.CheckPoints( imageBounds, points ), "has blanck" );

			imageBounds.Clear();
			// The middle rectangle 120..169 overlaps the first and touches the third at 170, so
			// there is no uncovered column and the expected result is a rejection.
			imageBounds.Add( new Rectangle( 100, 200, 50, 100 ) );
			imageBounds.Add( new Rectangle( 120, 200, 50, 100 ) );
			imageBounds.Add( new Rectangle( 170, 200, 50, 100 ) );
			points = new Point[] { new Point( 100, 298 ), new Point( 120, 201 ), new Point( 171, 201 ), new Point( 180, 298 ) };
			Assert.IsFalse( this.CheckPoints( imageBounds, points ), "no blanck2" );

			imageBounds.Clear();
			imageBounds.Add( new Rectangle( 100, 200, 50, 100 ) );
			imageBounds.Add( new Rectangle( 120, 200, 50, 100 ) );
			// Moving the third rectangle to 171 leaves column 170 uncovered, and the points are
			// expected to pass.
			imageBounds.Add( new Rectangle( 171, 200, 50, 100 ) );
			points = new Point[] { new Point( 100, 298 ), new Point( 120, 201 ), new Point( 171, 201 ), new Point( 180, 298 ) };
			Assert.IsTrue( this.CheckPoints( imageBounds, points ), "has blanck2" );

			// プロセスフロー上chain block の点の値がbundle imagesの値と同じになることはない
			points = new Point[] { new Point( 100, 298 ), new Point( 100, 201 ), new Point( 171, 201 ), new Point( 180, 298 ) };
			// The second point's x equals the first rectangle's left edge, 100, and the expected
			// result is a rejection.
			Assert.IsFalse( this.CheckPoints( imageBounds, points ), "same x1" );
			// The third and fourth points share x=180, and the expected result is a rejection.
			points = new Point[] { new Point( 100, 298 ), new Point( 120, 201 ), new Point( 180, 201 ), new Point( 180, 298 ) };
			Assert.IsFalse( this.CheckPoints( imageBounds, points ), "same x2" );
		}
		/// <summary>
		/// Returns true when Check completes and false when it throws LevelCorrectionException; any
		/// other exception propagates and fails the test.
		/// </summary>
		private bool CheckPoints( List<Rectangle> imageBounds, Point[] points )
		{
			try
			{
				LevelCorrectionPointsChecker.Check( imageBounds, points );
				return true;
			}
			catch ( LevelCorrectionException )
			{
				return false;
			}
		}
	}
}
