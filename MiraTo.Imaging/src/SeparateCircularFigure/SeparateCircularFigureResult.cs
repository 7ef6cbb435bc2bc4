/*
	所有領域分離接続リスト
*/
using System;
using System.Runtime.InteropServices;
using MiraTo.D2Figure;
using MiraTo.Win32;

namespace MiraTo.Imaging.SeparateCircularFigure
{
	/// <summary>
	/// 所有領域分離の結果を表すクラスです。
	/// </summary>
	/// <remarks>
	/// 結果リストの要素には、図形(D2Circle または D2PolygonLine のいずれか)
	/// およびその図形に対する所有領域値(図形が真円ならば -1、真円ではなくても、境界線上に接していない要素は -1)が含まれます。
	/// </remarks>
	public class SeparateCircularFigureResult : IDisposable
	{
		/// <summary>
		/// The native side fills this struct with the figure list and releases it again.
		/// </summary>
		internal JaldanixSeparateCircularFigureResult result;

		//---------------////////////////////      DLL    ////////////////////---------------	
	    [DllImport("VSImaging.dll")]
		static private extern void JaldanixRelaseSeparateCircularFigureResult(ref JaldanixSeparateCircularFigureResult pResult);
		//---------------/////////////////////////////////////////////////---------------	
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public unsafe SeparateCircularFigureResult()
		{
			// Zeroing makes Count read 0 and leaves both figure pointers null until the native
			// side fills the result.
			fixed (JaldanixSeparateCircularFigureResult* pResult=&result)
			{
				// Zeroes the struct through the pinned pointer for its full size.
				Kernel32.ZeroMemory( pResult,(uint)sizeof(JaldanixSeparateCircularFigureResult));
			}
		}

	///--------------------------------------------------------------------------------------------
		/// <summary>
		/// リストの解放を行います
		/// </summary>
		public void Dispose()
		{
			// Releases the native list and leaves the struct zeroed.
			RemoveAll();
		}
	///--------------------------------------------------------------------------------------------

	///--------------------------------------------------------------------------------------------
		/// <summary>
		/// リストの項目数を取得します。
		/// </summary>
		public int Count
		{
			// Read straight from the native result struct.
			get { return result.Count; }
		}
	///--------------------------------------------------------------------------------------------

	///--------------------------------------------------------------------------------------------
		/// <summary>
		/// インデックスの項目を取得します。
		/// </summary>
		public unsafe ID2Figure GetFigure(int index)
		{
			// Index is not range-checked here, so callers must keep it between 0 and Count-1.
			JaldanixSeparatedCircularFigure fig=result.Figures[index];
			// The circle pointer is tested first, so an element that has both pointers set returns
			// a circle.
			if(fig.Circle!=null)
			{
				// Builds a managed circle from the native circle struct.
				D2CircleD circle=new D2CircleD(*fig.Circle);
				return circle;
			}
			else if(fig.Polygon!=null)
			{
				// Builds a managed polygon line from the native polygon struct.
				D2PolygonLine polygon=new D2PolygonLine(*fig.Polygon);
				return polygon;
			}
			else
			{
				// An element with neither pointer set yields null.
				return null;
			}
		}
	///--------------------------------------------------------------------------------------------

	///--------------------------------------------------------------------------------------------
		/// <summary>
		/// リストの全項目をクリアします
		/// </summary>
		public unsafe void RemoveAll()
		{
			// Native release comes first, so the list pointers are still present when the native
			// side frees them.
			JaldanixRelaseSeparateCircularFigureResult( ref result );
			fixed (JaldanixSeparateCircularFigureResult* pResult=&result)
			{
				// Zeroing afterwards resets Count to 0 and clears the pointers, so later calls see
				// an empty list.
				Kernel32.ZeroMemory(pResult,(uint)sizeof(JaldanixSeparateCircularFigureResult));
			}
		}
	///--------------------------------------------------------------------------------------------

	}

}
