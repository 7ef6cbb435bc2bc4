/*
 * Holds one observation position: an XY stage point, a Z range from Low to Up with a step Pitch,
 * and a group number. ZPositions expands the range into the Z values to visit. IsInline reports
 * whether a set of positions lies on one vertical or horizontal line. Clone copies all six fields.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace eTiling.Stage
{
	/// <summary> 観察位置情報 </summary>
	[ Serializable ]
	public class StagePositionList : ICloneable
	{
		/// <summary>BaseとなるGroupNo</summary>
		public const int BaseGroupNo = 0;
		
		/// <summary> 横ステージ位置 </summary>
		public int X;

		/// <summary> 縦ステージ位置 </summary>
		public int Y;

		/// <summary> ZステージUP位置 </summary>
		public int Up;

		/// <summary> ZステージLow位置 </summary>
		public int Low;

		/// <summary> Zステージピッチ </summary>
		public int Pitch;
		
		/// <summary>代表画像によるグループ番号</summary>
		[OptionalField( VersionAdded = 2 )]
		public int GroupNo;
		
		public StagePositionList()
		{
		}
		
		public StagePositionList( int x, int y, int z )
		{
			this.X = x;
			this.Y = y;
			// A single Z gives a zero-height range, so ZPositions returns just that value.
			this.Up = z;
			this.Low = z;
			this.Pitch = 0;
			this.GroupNo = BaseGroupNo;
		}
		
		/// <summary>XY位置をPointで取得する</summary>
		public Point XYPosition
		{
			get { return new Point( this.X, this.Y ); }
			set { this.X = value.X; this.Y = value.Y; }
		}
		
		/// <summary> Z位置の中間値</summary>
		public int Ref
		{
			// Integer division truncates, e.g. Up 5 and Low 2 give 3.
			get { return ( this.Up + this.Low ) / 2; }
		}
		
		/// <summary>Z位置のリスト</summary>
		public int[] ZPositions
		{
			get {
				var array = new List<int>();
				// Up and Low may be in either order. Example: Up 10, Low 0, Pitch 3 gives
				// [0,3,6,9,10]; the endpoint is always included even off-pitch.
				var start = Math.Min( this.Up, this.Low );
				var stop = Math.Max( this.Up, this.Low );
				array.Add( start );
				if ( stop > start )
				{
					// A zero or negative Pitch gives just the two endpoints.
					if ( this.Pitch > 0 )
					{
						var z = start + this.Pitch;
						while ( z < stop )
						{
							array.Add( z );
							z += this.Pitch;
						}
					}
					array.Add( stop );
				}
				return array.ToArray();
			}
		}
		
		/// <summary>Shallow copy</summary>
		public object Clone()
		{
			return new StagePositionList() {
				X = this.X,
				Y = this.Y,
				Up = this.Up,
				Low = this.Low,
				Pitch = this.Pitch,
				GroupNo = this.GroupNo
			};
		}
		
		/// <summary>
		/// Flags values: Horizontal is 1, Vertical 2; both are set when every position has the same
		/// point.
		/// </summary>
		[Flags]
		public enum Inline
		{
			None = 0,
			Horizontal,
			Vertical
		}
		/// <summary>一直線上に配置されているかどうか</summary>
		/// <param name="_positions">PositionList配列</param>
		/// <returns>None:一直線上にない Horizontal:XY平面の水平方向に一直線上 Vertical:XY平面の垂直方向に一直線上</returns>
		public static Inline IsInline( StagePositionList[] _positions )
		{
			if ( _positions.Length == 0 )
				return Inline.None;
			
			var hAns = true;
			var vAns = true;
			var x = _positions[ 0 ].X;
			var y = _positions[ 0 ].Y;
			
			foreach ( var p in _positions )
			{
				// All X equal means a vertical line (Vertical flag); all Y equal means a
				// horizontal line. The loop stops once neither can hold.
				hAns &= p.X == x;
				vAns &= p.Y == y;
				if ( !hAns && !vAns )
					break;
			}
			
			var ret = Inline.None;
			if ( hAns )
				ret |= Inline.Vertical;
			if ( vAns )
				ret |= Inline.Horizontal;
			
			return ret;
		}

		/// <summary>
		/// インスタンスの文字列表現を生成する
		/// </summary>
		public override string ToString()
		{
			return string.Format( "StagePositionList {{ X = {0}, Y = {1}, Up = {2}, Low = {3}, Pitch = {4}, GroupNo = {5} }}", this.X, this.Y, this.Up, this.Low, this.Pitch, this.GroupNo );
		}
	}
}
