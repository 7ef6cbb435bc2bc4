/*
 * Holds one pair of reference points and the part of a shared height image they cover, and does
 * the in-place leveling for that part. Initialize scales the points into the height image, finds
 * the run of nonzero mask columns around them on each point's row, reads the height at each point
 * and derives the slope angle from physical X and height. Rotate and OffsetHeight then rewrite
 * every masked pixel of those columns across all rows, and Rotate also stores the heights it
 * produces at the reference points. Heights are read as one float per pixel, and the mask as one
 * byte per pixel in Initialize.
 */
using System;
using System.Drawing;
using MiraTo.Imaging;

namespace eTiling.Core
{
	public class LevelCorrectionBlockData
	{
		#region メソッド

		public LevelCorrectionBlockData( System.Drawing.Point _orgPoint0, System.Drawing.Point _orgPoint1, double _xyCalib, double _resizeScale, ImageData _heightImageData, ImageData _maskImageData )
		{
			// Swapping keeps orgPoint0 as the left point; the leftward and rightward mask searches
			// and the sign of the slope depend on that order.
			if ( _orgPoint0.X <= _orgPoint1.X )
			{
				this.orgPoint0 = _orgPoint0;
				this.orgPoint1 = _orgPoint1;
			}
			else
			{
				this.orgPoint0 = _orgPoint1;
				this.orgPoint1 = _orgPoint0;
			}
			this.xyCalib = _xyCalib;
			this.resizeScale = _resizeScale;
			this.heightImageData = _heightImageData;
			this.maskImageData = _maskImageData;
		}

		/// <summary>
		/// Returns a copy, so callers cannot alter the stored heights; the backing array exists
		/// only after Initialize.
		/// </summary>
		public float[] HeightList
		{
			get
			{
				float[] heightList = new float[this.heightList.Length];
				Array.Copy( this.heightList, heightList, heightList.Length );
				return heightList;
			}
		}

		/// <summary>
		/// The backing array is filled only by Rotate and is null before that.
		/// </summary>
		public float[] RotatedHeightList
		{
			get
			{
				float[] heightList = new float[this.rotatedHeightList.Length];
				Array.Copy( this.rotatedHeightList, heightList, heightList.Length );
				return heightList;
			}
		}

		public double[] XList
		{
			get
			{
				double[] xList = new double[this.xList.Length];
				Array.Copy( this.xList, xList, xList.Length );
				return xList;
			}
		}

		public double Angle
		{
			get
			{
				return this.angle;
			}
		}

		/// <summary>
		/// 回転の間に含まれる画像の左端のX軸座標（回転前）
		/// </summary>
		public int BlockLeft
		{
			get
			{
				return targetLeft;
			}
		}

		/// <summary>
		/// 回転の間に含まれる画像の右端のX軸座標（回転前）
		/// </summary>
		public int BlockRight
		{
			get
			{
				return targetRight;
			}
		}

		/// <summary>
		/// 求めた位置FrontToRearのリスト
		/// </summary>
		public Point[] Points
		{
			get
			{
				return this.pointList;
			}
		}

		/// <summary>
		/// 画像の位置リストから、値を計算して保持
		/// </summary>
		public unsafe void Initialize()
		{
			//ソート済みの参照点リストからどの位置における点かを計算
			Point[] pointsList = new Point[] { this.orgPoint0, this.orgPoint1 };

			//具体的な座標位置を計算
			this.pointList = new Point[pointsList.Length];
			for ( int i = 0 ; i < pointsList.Length ; i++ )
			{
				// Points are scaled into the resized image and clamped to its last column or row;
				// for example X 500 with scale 0.5 gives 250, and on a 200-wide image it becomes
				// 199.
				int x = (int) ( pointsList[i].X * this.resizeScale );
				if ( x >= this.heightImageData.Width )
				{
					x = (int) this.heightImageData.Width - 1;
				}

				int y = (int) ( pointsList[i].Y * this.resizeScale );
				if ( y >= this.heightImageData.Height )
				{
					y = (int) this.heightImageData.Height - 1;
				}

				this.pointList[i] = new Point( x, y );
			}

			//画像の有効ブロック位置を計算
			byte* pMask = (byte*) this.maskImageData.Scan0.ToPointer();
			// リバース画像対応
			if ( maskImageData.Origin == JaldanixVector.UpperLeft )
			{
				pMask = pMask + (int) ( ( maskImageData.Height - pointList[0].Y - 1 ) * maskImageData.Stride );
			}
			else
			{
				pMask = pMask + pointList[0].Y * maskImageData.Stride;
			}

			// 左側参照点のX軸位置が0にブロックがかかっている場合、ない位置を見つける
			targetLeft = -1;
			for ( int i = pointList[0].X; i >= 0 ; i-- )
			{
				if ( pMask[i] == 0 )
				{
					break;
				}
				targetLeft = i;
			}

			// 対象ブロックの左端がマスク画像外の場合、左参照点前方から対象ブロックの左端を探す
			if ( targetLeft == -1 )
			{
				for ( int i = ( pointList[0].X + 1 ); i < this.maskImageData.Width ; i++ )
				{
					if ( pMask[i] != 0 )
					{
						targetLeft = i;
						break;
					}
				}
			}

			pMask = (byte*) this.maskImageData.Scan0.ToPointer();
			// リバース画像対応
			if ( maskImageData.Origin == JaldanixVector.UpperLeft )
			{
				pMask = pMask + (int) ( ( maskImageData.Height - pointList[1].Y - 1 ) * maskImageData.Stride );
			}
			else
			{
				pMask = pMask + pointList[1].Y * maskImageData.Stride;
			}


			// targetRight mirrors the left search on the right point's row: rightward through the
			// nonzero run, or, if the point is on a zero byte, leftward to the first nonzero
			// column.
			targetRight = -1;
			// 右側参照点のX軸位置が最大幅にブロックがかかっている場合、ない位置を見つける
			for ( int i = pointList[1].X ; i < this.maskImageData.Width ; i++ )
			{
				if ( pMask[i] == 0 )
				{
					break;
				}
				targetRight = i;
			}

			// 対象ブロックの右端がマスク画像外の場合、右参照点後方から対象ブロックの右端を探す
			if ( targetRight == -1 )
			{
				for ( int i = ( pointList[1].X - 1 ); i >= 0 ; i-- )
				{
					if ( pMask[i] != 0 )
					{
						targetRight = i;
						break;
					}
				}
			}


			//高さを保存
			this.heightList = new float[this.pointList.Length];
			byte* pHeight = (byte*) this.heightImageData.Scan0.ToPointer();
			for ( int i = 0 ; i < this.pointList.Length ; i++ )
			{
				byte* pLine;
				// リバース画像対応
				if ( heightImageData.Origin == JaldanixVector.UpperLeft )
				{
					pLine = pHeight + (int) ( ( heightImageData.Height - pointList[i].Y - 1 ) * heightImageData.Stride );
				}
				else
				{
					pLine = pHeight + pointList[i].Y * heightImageData.Stride;
				}
				// The pixel offset uses BytesPerPixel, and the four bytes there are read as a
				// float height.
				pLine = pLine + heightImageData.BytesPerPixel * pointList[i].X;
				this.heightList[i] = *(float*) pLine;
			}

			//物理座標を計算
			this.xList = new double[pointsList.Length];
			for ( int i = 0 ; i < pointsList.Length ; i++ )
			{
				// Physical X uses the unclamped original X times xyCalib and resizeScale; for X
				// 100, scale 0.5 and xyCalib 2 this is 100.
				double x = pointsList[i].X * this.xyCalib * resizeScale;
				this.xList[i] = x;
			}

			//直線の傾きを計算
			double dX = this.xList[1] - this.xList[0];
			double dY = this.heightList[1] - this.heightList[0];

			// Equal X values would divide by zero, so the angle is set to a vertical pi/2 instead.
			if ( dX == 0 )
			{
				this.angle = Math.PI / 2;
			}
			else
			{
				// Atan of height change over physical distance; for dY 1 and dX 100 the angle is
				// about 0.01 rad.
				this.angle = Math.Atan( dY / dX );
			}
		}

		/// <summary>
		/// 内部に保持する画像の位置リストを回転する
		/// </summary>
		public unsafe void Rotate( double _angle )
		{
			double sa = Math.Sin( _angle );
			double ca = Math.Cos( _angle );

			//位置リストから対象とする高さの範囲を計算
			int range = targetRight - targetLeft + 1;

			for ( int y = 0 ; y < this.heightImageData.Height ; y++ )
			{
				byte* pH = (byte*) heightImageData.Scan0.ToPointer();
				// リバース画像対応
				if ( heightImageData.Origin == JaldanixVector.UpperLeft )
				{
					pH = pH + (int) ( ( heightImageData.Height - y - 1 ) * heightImageData.Stride );
				}
				else
				{
					pH = pH + y * heightImageData.Stride;
				}

				byte* pM = (byte*) maskImageData.Scan0.ToPointer();
				// リバース画像対応
				if ( maskImageData.Origin == JaldanixVector.UpperLeft )
				{
					pM = pM + (int) ( ( maskImageData.Height - y - 1 ) * maskImageData.Stride );
				}
				else
				{
					pM = pM + y * maskImageData.Stride;
				}
				pM = pM + maskImageData.BytesPerPixel * targetLeft;
				pH = pH + heightImageData.BytesPerPixel * targetLeft;

				for ( int x = 0; x < range ; x++ )
				{
					if ( *pM != (byte) 0 )
					{
						float* p = (float*) pH;

						// px is measured from targetLeft, not from the image origin, so the
						// block's left edge is the pivot of the rotation.
						double px = x * this.xyCalib;
						double pz = (double) *p;

						// Only the height component of rotating (px, pz) by _angle is kept: y2 =
						// px sin a + pz cos a; with px 10, pz 0 and a -0.01, the height becomes
						// about -0.1.
						double y2 = px * sa + pz * ca;

						*p = (float) y2;
					}
					pM += maskImageData.BytesPerPixel;
					pH += heightImageData.BytesPerPixel;
				}
			}

			//回転後の高さを計算
			this.rotatedHeightList = new float[this.pointList.Length];
			// These heights are read back after the whole block has been rewritten, so they
			// already include the rotation; Correct uses them to compute the offsets.
			for ( int i = 0 ; i < this.pointList.Length ; i++ )
			{
				int y = this.pointList[i].Y;
				int x = this.pointList[i].X;

				byte* pH = (byte*) heightImageData.Scan0.ToPointer();
				// リバース画像対応
				if ( heightImageData.Origin == JaldanixVector.UpperLeft )
				{
					pH = pH + (int) ( ( heightImageData.Height - y - 1 ) * heightImageData.Stride );
				}
				else
				{
					pH = pH + y * heightImageData.Stride;
				}

				pH = pH + heightImageData.BytesPerPixel * x;
				float f = *(float*) pH;

				this.rotatedHeightList[i] = f;
			}
		}

		/// <summary>
		/// 内部に保持する画像の位置と画像そのものの高さを補正する
		/// </summary>
		public unsafe void OffsetHeight( float _offset )
		{
			//位置リストから対象とする高さの範囲を計算
			int range = targetRight - targetLeft + 1;

			// Every row of the image is visited; only pixels whose mask byte is nonzero in columns
			// targetLeft..targetRight get _offset added, and the rest keep their values.
			for ( int y = 0; y < this.heightImageData.Height ; y++ )
			{
				byte* pH = (byte*) heightImageData.Scan0.ToPointer();
				// リバース画像対応
				if ( heightImageData.Origin == JaldanixVector.UpperLeft )
				{
					pH = pH + (int) ( ( heightImageData.Height - y - 1 ) * heightImageData.Stride );
				}
				else
				{
					pH = pH + y * heightImageData.Stride;
				}

				byte* pM = (byte*) maskImageData.Scan0.ToPointer();
				// リバース画像対応
				if ( maskImageData.Origin == JaldanixVector.UpperLeft )
				{
					pM = pM + (int) ( ( maskImageData.Height - y - 1 ) * maskImageData.Stride );
				}
				else
				{
					pM = pM + y * maskImageData.Stride;
				}
				pM = pM + maskImageData.BytesPerPixel * targetLeft;
				pH = pH + heightImageData.BytesPerPixel * targetLeft;

				for ( int x = 0; x < range ; x++ )
				{
					if ( *pM != (byte) 0 )
					{
						float* p = (float*) pH;
						float z = (float) ( *p );

						z += _offset;

						*p = z;
					}
					pM += maskImageData.BytesPerPixel;
					pH += heightImageData.BytesPerPixel;
				}
			}
		}
		#endregion

		#region 変数

		private System.Drawing.Point orgPoint0;
		private System.Drawing.Point orgPoint1;
		private double resizeScale;
		private ImageData heightImageData;
		private ImageData maskImageData;

		private double xyCalib;				//XY平面の単位当たりの実際の長さ

		private System.Drawing.Point[] pointList;		//内部で計算する具体的な位置リスト
		private float[] heightList;			//内部で計算する具体的な高さリスト
		private double[] xList;				//内部で計算する具体的なＸ位置リスト
		private double angle;				//傾き

		/// <summary>
		/// Inclusive column range of the masked run found in Initialize; -1 if no nonzero mask byte
		/// was found.
		/// </summary>
		private int targetLeft;				//対象とするブロック
		private int targetRight;			//同上

		private float[] rotatedHeightList;	//回転後の高さリスト

		#endregion
	}
}
