/*
	座標スケール変換クラス
*/
using System;
using System.Drawing;
using MiraTo.D2Figure;

namespace MiraTo.Imaging
{
	/// <summary>
	/// 座標系スケール変換クラスです。
	/// </summary>
	public class CoordinateScaleConverter
	{
		/// <summary>
		/// Value-type corners copied in at construction; later changes to the caller's points do
		/// not affect this converter.
		/// </summary>
		VsPointD m_srcMin;
		VsPointD m_srcMax;
		VsPointD m_destMin;
		VsPointD m_destMax;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="srcXMin">変換元X最小値</param>
		/// <param name="srcXMax">変換元X最大値</param>
		/// <param name="srcYMin">変換元Y最小値</param>
		/// <param name="srcYMax">変換元Y最大値</param>
		/// <param name="destXMin">変換先X最小値</param>
		/// <param name="destXMax">変換先X最大値</param>
		/// <param name="destYMin">変換先Y最小値</param>
		/// <param name="destYMax">変換先Y最大値</param>
		public CoordinateScaleConverter(double srcXMin,double srcXMax,double srcYMin,double srcYMax,
			double destXMin,double destXMax,double destYMin,double destYMax)
		{
			m_srcMin.X=srcXMin;
			m_srcMin.Y=srcYMin;

			m_srcMax.X=srcXMax;
			m_srcMax.Y=srcYMax;

			m_destMin.X=destXMin;
			m_destMin.Y=destYMin;

			m_destMax.X=destXMax;
			m_destMax.Y=destYMax;
		}
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="srcMin">変換元最小点</param>
		/// <param name="srcMax">変換元最大点</param>
		/// <param name="destMin">変換先最小点</param>
		/// <param name="destMax">変換先最大点</param>
		public CoordinateScaleConverter(VsPointD srcMin,VsPointD srcMax,VsPointD destMin,VsPointD destMax)
		{
			m_srcMin=srcMin;
			m_srcMax=srcMax;
			m_destMin=destMin;
			m_destMax=destMax;
		}
		/// <summary>
		/// 座標変換を行います。
		/// </summary>
		/// <param name="src">変換元点座標</param>
		/// <returns></returns>
		public Point Convert(Point src)
		{
			VsPointD d=ConvertD(src.X,src.Y);
			// Rounds with NumUtil.HalfAdjust before truncating to int, so the cast only drops the
			// fractional part of an already-rounded value.
			Point dest=new Point((int)NumUtil.HalfAdjust( d.X ),(int)NumUtil.HalfAdjust( d.Y ));
			return dest;
		}
		/// <summary>
		/// 座標変換を行います。
		/// </summary>
		/// <param name="src">変換元点座標</param>
		/// <returns></returns>
		public D2Point Convert(D2Point src)
		{
			VsPointD d=ConvertD(src.X,src.Y);
			D2Point dest=new D2Point((int)NumUtil.HalfAdjust( d.X ),(int)NumUtil.HalfAdjust( d.Y ));
			return dest;
		}
		/// <summary>
		/// 座標変換を行います。
		/// </summary>
		/// <param name="src">変換元点座標</param>
		/// <returns></returns>
		public Point Convert(VsPointD src)
		{
			VsPointD d=ConvertD(src.X,src.Y);
			Point dest=new Point( (int)NumUtil.HalfAdjust( d.X ),(int)NumUtil.HalfAdjust( d.Y ));
			return dest;
		}
		/// <summary>
		/// 座標変換を行います。
		/// </summary>
		/// <param name="src">変換元点座標</param>
		/// <returns></returns>
		public VsPointD ConvertD(Point src)
		{
			return ConvertD(src.X,src.Y);
		}
		/// <summary>
		/// 座標変換を行います。
		/// </summary>
		/// <param name="src">変換元点座標</param>
		/// <returns></returns>
		public VsPointD ConvertD(VsPointD src)
		{
			return ConvertD(src.X,src.Y);
		}
		private VsPointD ConvertD(double x,double y)
		{
			// Scale factor per axis is dest span over src span. A zero source span divides by zero
			// and yields Infinity or NaN, not an exception.
			double m=(m_destMax.X-m_destMin.X)/(m_srcMax.X-m_srcMin.X);
			double n=(m_destMax.Y-m_destMin.Y)/(m_srcMax.Y-m_srcMin.Y);
			
			VsPointD d;
			// Linear map anchored at the min corners. Example: src 0..100 to dest 0..500 gives
			// m=5, so x=20 maps to 100. Reversed dest bounds flip the axis.
			d.X=(x-m_srcMin.X)*m+m_destMin.X;
			d.Y=(y-m_srcMin.Y)*n+m_destMin.Y;

			return d;
		}
	}
}
