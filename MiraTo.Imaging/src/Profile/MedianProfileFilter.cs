/*
	メディアンフィルタ処理クラス
*/
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Profile
{
	/// <summary>
	/// メディアンフィルタ処理のクラスです。
	/// </summary>
	public class MedianProfileFilter : IProfileFilter
	{
		//---/////////////    DLL    ///////////---
		[DllImport("VSImaging.dll")]
		static unsafe extern private void JaldanixFilterProfileMedian(
			IntPtr src,						// フィルタ前Y値
			IntPtr dest,					// フィルタ後Y値
			int length,						// 処理長さ
			ref MedianProfileFilterParameter.JaldanixFilterProfileMedianParameter parameter,		// フィルタパラメータ
			JaldanixFilterProfileResult* pResult	// 結果
			);
		//---////////////////////////////////---
	
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public MedianProfileFilter()
		{
		}

		/// <summary>
		/// フィルタ処理を実行します
		/// </summary>
		/// <param name="src">移動前プロファイル</param>
		/// <param name="dest">移動後プロファイル</param>
		/// <param name="parameter">パラメータ</param>
		public unsafe void Do(Profile src, Profile dest, IProfileFilterParameter parameter)
		{
			// Source and destination must have equal lengths, since the native call uses one
			// length for both buffers.
			if(src.Length!=dest.Length)
			{
				throw new JaldanixException(JaldanixException.Errors.VSIERR_INVALID_DIMENSIONS);
			}
			// A null parameter is rejected before the type test.
			if(parameter==null)
			{
				throw new JaldanixException(JaldanixException.Errors.VSIERR_INVALID_PARAMTER);
			}
			// Only MedianProfileFilterParameter is accepted.
			if(!(parameter is MedianProfileFilterParameter))
			{
				throw new JaldanixException(JaldanixException.Errors.VSIERR_INVALID_DIMENSIONS);
			}
			
			MedianProfileFilterParameter param=(MedianProfileFilterParameter)parameter;
			// The window may not be longer than the profile; for example, a length of 100 accepts
			// a Section of 100 and rejects 101.
			if(param.Section>(uint)src.Length)
			{
				throw new JaldanixException(JaldanixException.Errors.VSIERR_INVALID_DIMENSIONS);
			}
			// The result lives on the stack, so taking its address needs no pinning.
			JaldanixFilterProfileResult result=new JaldanixFilterProfileResult();
			JaldanixFilterProfileResult* pResult=&result;
			// Passing dest.Length is the same as passing src.Length because of the earlier check.
			JaldanixFilterProfileMedian(src.profile.Data,dest.profile.Data,dest.Length,ref param.parameter,pResult);
			// The native call returns Min and Max in the result, and they are copied into the
			// destination profile.
			dest.profile.Min=(*pResult).Min;
			dest.profile.Max=(*pResult).Max;
		}
	}
}
