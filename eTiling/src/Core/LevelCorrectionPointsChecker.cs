/*
 * Validates four reference points against the column bounds of tiled images before leveling, and
 * throws LevelCorrectionException with a resource message on the first rule broken. The list
 * overload checks, in order, that no two points share an X, that each point lies inside some
 * rectangle, that the rectangles leave a gap in X, and that two points lie left of the first gap
 * and two right of it. The ThumbDibImage overload only turns each image's Offset and Size into a
 * rectangle and delegates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using TraceLog = Logging.TraceLog;
using MiraTo.Imaging;
using eTiling.Resources;

namespace eTiling.Core
{
	internal static class LevelCorrectionPointsChecker
	{
		public static void Check( ThumbDibImage[] _images, Point[] _points )
		{
			List<Rectangle> imageBounds = new List<Rectangle>();
			foreach ( ThumbDibImage image in _images )
			{
				Rectangle rect = new Rectangle( image.Offset, image.Size );
				imageBounds.Add( rect );
			}
			Check( imageBounds, _points );
		}

		public static void Check( List<Rectangle> _imageBounds, Point[] _points )
		{
			// Ｘ軸が重複していないか
			List<int> listX = new List<int>();
			foreach ( Point pt in _points )
			{
				if ( listX.IndexOf( pt.X ) >= 0 )
				{
					TraceLog.WriteLine( "[LevelCorrection(check)] Point - X location is same.(x={0})", pt.X.ToString() );
					throw new LevelCorrectionException( MessageResource.LevelCorrectionInvalidReferencePoints );
				}
				else
				{
					listX.Add( pt.X );
				}
			}

			// 参照点が画像内にあるか
			foreach ( Point pt in _points )
			{
				bool contained = false;
				foreach ( Rectangle rect in _imageBounds )
				{
					// Rectangle.Contains excludes Right and Bottom, so a point whose X equals
					// Right falls outside that rectangle.
					if ( rect.Contains( pt ) )
					{
						contained = true;
						break;
					}
				}
				if ( !contained )
				{
					TraceLog.WriteLine( "[LevelCorrection(check)] Point - Out of bounds.(point={0})", pt.ToString() );
					throw new LevelCorrectionException( MessageResource.LevelCorrectionInvalidReferencePoints );
				}
			}

			// 隙間は本当に隙間か
			_imageBounds.Sort( new ImageBoundsComparer() );
			listX.Sort();
			// rLeft tracks the exclusive right edge of the run of touching rectangles; for [0,100)
			// and [150,250), the loop stops at the second rectangle with rRight 149, so the gap is
			// columns 100..149.
			int rLeft = _imageBounds[0].Right;
			int rRight = rLeft - 1;
			for ( int i = 1 ; i < _imageBounds.Count ; i++ )
			{
				Rectangle rect = _imageBounds[i];
				if ( rect.Left <= rLeft )
				{
					// 隙間なし
					rLeft = rect.Right;
				}
				else
				{
					// 隙間あり
					rRight = rect.Left - 1;
					break;
				}
			}

			// rRight starts at rLeft - 1, so it stays below rLeft when no gap is found; after
			// this, the sorted listX gives the two left points at indices 0 and 1 and the two
			// right points at 2 and 3.
			if ( rRight < rLeft )
			{
				TraceLog.WriteLine( "[LevelCorrection(check)] Images have not a blank." );
				throw new LevelCorrectionException( MessageResource.LevelCorrectionInvalidTilingImage );
			}

			// 参照点は真ん中か
			if ( listX[0] >= rLeft
				|| listX[1] >= rLeft
				|| listX[2] <= rRight
				|| listX[3] <= rRight )
			{
				TraceLog.WriteLine( "[LevelCorrection(check)] Point - Location invalid. " );
				throw new LevelCorrectionException( MessageResource.LevelCorrectionInvalidReferencePoints );
			}
		}

		class ImageBoundsComparer : IComparer<Rectangle>
		{
			public int Compare( Rectangle x, Rectangle y )
			{
				return ( x.Left ).CompareTo( y.Left );
			}
		}
	}

}
