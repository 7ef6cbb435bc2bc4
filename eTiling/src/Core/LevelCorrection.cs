/*
 * Levels a height image built from tiles by using four reference points. The two leftmost points
 * define a slope in the left block and the two rightmost define one in the right block. Initialize
 * must run first: it builds one LevelCorrectionBlockData per pair, each reading heights and mask
 * data from the same native buffers, and then checks the points against the blocks' column ranges.
 * Correct then rotates both blocks by the negated mean of their slopes and shifts each block's
 * heights so that the two inner reference heights meet. Both steps write straight into the height
 * buffer passed to Initialize.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using TraceLog = Logging.TraceLog;
using MiraTo.Imaging;

namespace eTiling.Core
{
	/// <summary>
	/// レベル補正の機能マネージャ
	/// </summary>
	internal class LevelCorrection
	{
		#region メソッド

		public void Initialize( IntPtr _pHeightImageFloat, IntPtr _pMaskHeightImage, double _xyCalib, double _resizeScale, System.Drawing.Point[] _orgPoints )
		{
			// Exactly four points are required because block0 and block1 each take two; any other
			// count throws before any buffer is read.
			if ( _orgPoints.Length != 4 )
			{
				throw new ArgumentException( "_orgPoint" );
			}

			//参照点を左から順に並べる
			List<Point> points = new List<Point>();
			points.AddRange( _orgPoints );
			// Sorting by X only decides which pair goes to which block; points with equal X have
			// no defined order here, and equal X values are rejected later by the checker.
			points.Sort( new PointComparer() );

			//高さバッファから位相情報を得る
			ImageData heightImageData = Utility.MarshalPtrToImageData( _pHeightImageFloat );

			//マスク画像から無効ポイントの情報を得る
			ImageData heightImageMask = Utility.MarshalPtrToImageData( _pMaskHeightImage );

			//補正対象位置への読込み
			block0 = new LevelCorrectionBlockData( points[0], points[1], _xyCalib, _resizeScale, heightImageData, heightImageMask );
			block0.Initialize();
			block1 = new LevelCorrectionBlockData( points[2], points[3], _xyCalib, _resizeScale, heightImageData, heightImageMask );
			block1.Initialize();
			TraceLog.WriteLine( " Points (org) " );
			foreach ( Point p in _orgPoints )
			{
				TraceLog.WriteLine( "  " + p.ToString() );
			}
			TraceLog.WriteLine( " Points (resize) " );
			foreach ( Point p in block0.Points )
			{
				TraceLog.WriteLine( "  " + p.ToString() );
			}
			foreach ( Point p in block1.Points )
			{
				TraceLog.WriteLine( "  " + p.ToString() );
			}
			TraceLog.WriteLine( " Values (x,y) " );
			TraceLog.WriteLine( "  {0}, {1}", block0.XList[0], block0.HeightList[0] );
			TraceLog.WriteLine( "  {0}, {1}", block0.XList[1], block0.HeightList[1] );
			TraceLog.WriteLine( "  {0}, {1}", block1.XList[0], block1.HeightList[0] );
			TraceLog.WriteLine( "  {0}, {1}", block1.XList[1], block1.HeightList[1] );
			TraceLog.WriteLine( " Angle" );
			TraceLog.WriteLine( "  " + block0.Angle.ToString() );
			TraceLog.WriteLine( "  " + block1.Angle.ToString() );
			TraceLog.WriteLine( " Block(left) {0}-{1}", block0.BlockLeft, block0.BlockRight );
			TraceLog.WriteLine( " Block(right) {0}-{1}", block1.BlockLeft, block1.BlockRight );

			//Check処理
			List<Rectangle> imageBounds = new List<Rectangle>();
			// Each check rectangle spans the block's mask columns BlockLeft..BlockRight inclusive,
			// hence the +1, over the full image height; for example BlockLeft 3 and BlockRight 10
			// give a width of 8.
			imageBounds.Add( new Rectangle( block0.BlockLeft, 0, block0.BlockRight - block0.BlockLeft + 1, (int) heightImageData.Height ) );
			imageBounds.Add( new Rectangle( block1.BlockLeft, 0, block1.BlockRight - block1.BlockLeft + 1, (int) heightImageData.Height ) );

			List<Point> resizeOrgPoints = new List<Point>();
			resizeOrgPoints.AddRange( block0.Points );
			resizeOrgPoints.AddRange( block1.Points );

			// Check gets the scaled points, not the originals, so the comparison happens in the
			// same pixel space as the block bounds; it throws LevelCorrectionException when the
			// points do not straddle a gap between the blocks.
			LevelCorrectionPointsChecker.Check( imageBounds, resizeOrgPoints.ToArray() );
		}

		public void Correct()
		{
			// Both blocks are set only by Initialize, so calling Correct first throws.
			if ( block0 == null || block1 == null )
			{
				throw new InvalidOperationException();
			}

			double angle0 = block0.Angle;
			double angle1 = block1.Angle;

			//求めた角度を平均した角度で一緒に回転
			double rotationAngle = -( angle0 + angle1 ) / 2;
			TraceLog.WriteLine( " Rotation angle {0}", rotationAngle );
			block0.Rotate( rotationAngle );
			block1.Rotate( rotationAngle );

			// 端高さの平均値で補正
			float x0 = block0.RotatedHeightList[1];
			float x1 = block1.RotatedHeightList[0];

			// mean is the midpoint of the left block's right-hand height and the right block's
			// left-hand height; for x0 = 2 and x1 = 6, mean is 4, offset0 is +2 and offset1 is -2,
			// so both inner reference heights end at 4.
			float mean = ( x1 - x0 ) / 2 + x0;

			float offset0 = mean - x0;
			float offset1 = mean - x1;

			TraceLog.WriteLine( " Height(dest)" );
			TraceLog.WriteLine( "  " + x0.ToString() );
			TraceLog.WriteLine( "  " + x1.ToString() );

			TraceLog.WriteLine( " Height offset" );
			TraceLog.WriteLine( "  " + offset0.ToString() );
			TraceLog.WriteLine( "  " + offset1.ToString() );

			//XY平面に移動
			block0.OffsetHeight( offset0 );
			block1.OffsetHeight( offset1 );
		}
		#endregion

		#region サブクラス

		/// <summary>
		/// Orders points by X only; Y is ignored.
		/// </summary>
		class PointComparer : IComparer<Point>
		{
			public int Compare( Point x, Point y )
			{
				return ( x.X ).CompareTo( y.X );
			}
		}
		#endregion

		#region 変数

		/// <summary>
		/// Left block, built from the two smallest-X points; null until Initialize runs.
		/// </summary>
		private LevelCorrectionBlockData block0;
		private LevelCorrectionBlockData block1;

		#endregion
	}

	#region レベル補正例外

	/// <summary>
	/// LevelCorrectionに関する例外
	/// </summary>
	internal class LevelCorrectionException : Exception
	{
		public LevelCorrectionException( string message )
			: base( message )
		{
		}
	}
	#endregion
}
