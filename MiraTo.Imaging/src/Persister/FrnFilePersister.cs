/*
	FRN形式ファイルパフォーマー
*/
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Persister
{
	/// <summary>
	/// FRN形式ファイルパフォーマークラスです。
	/// </summary>
	public class FrnFilePersister : IJaldanixImagePersister
	{
		//---///////////////////        DLL       ////////---

		[DllImport("VSImaging.dll")]
		static unsafe extern private bool JaldanixLoadFrn(
			IntPtr strFileName,							// 読み込み元ファイル名バッファ
			IntPtr* ppImageData,							// 読み込み先イメージデータ
			ref FrnDependentData.JaldanixFrnDependentData pDependentData		// FRN依存情報
			);

		/// <summary>
		/// Writes the image in the older file format using that format's dependent data.
		/// </summary>
		[DllImport("VSImaging.dll")]
		static private extern bool JaldanixSaveFrnOld(				// FRN形式保存
			IntPtr strFileName,				// 保存元ファイル名バッファ
			IntPtr pImageData,				// 保存先データ
			ref FrnOldFileDependentData.JaldanixFrnOldDependentData pDependentData	// FRN旧形式依存情報
			);
		//---//////////////////////////////////////////---
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public FrnFilePersister(){}

		/// <summary>
		/// イメージファイルを読み込みます。
		/// </summary>
		/// <param name="fileName">ファイル名</param>
		/// <param name="dependentData">依存情報</param>
		/// <returns></returns>
		public unsafe IJaldanixImage Load(string fileName, IFormatDependentData dependentData)
		{
			// A null argument gets a new FrnDependentData, so the native call always receives a
			// record.
			if(dependentData==null){
				dependentData=new FrnDependentData();
			}
			// Any dependent data of another type throws InvalidCastException here.
			FrnDependentData dep=(FrnDependentData)dependentData;
			// The file name is marshaled as UTF-16 into unmanaged memory, and the finally block
			// frees it.
			IntPtr pFileName=Marshal.StringToHGlobalUni( fileName );
			try
			{
				IntPtr pImageData=IntPtr.Zero;
				// The native loader writes the new image pointer into pImageData, and a false
				// return raises a plain Exception.
				if(!JaldanixLoadFrn(pFileName,&pImageData,ref dep.fdd)){
					throw new Exception();
				}
				// The returned object wraps the native pointer that the loader produced.
				return new JaldanixImageData(pImageData);
			}
			finally
			{
				Marshal.FreeHGlobal( pFileName );
			}
		}

		/// <summary>
		/// イメージデータをファイルに保存します。
		/// </summary>
		/// <param name="fileName">ファイル名</param>
		/// <param name="image">イメージ</param>
		/// <param name="dependentData">依存情報</param>
		/// <returns></returns>
		public void Save(string fileName,IJaldanixImage image, IFormatDependentData dependentData)
		{
			// A zero pointer means the image has no native data, so the method throws before any
			// allocation.
			IntPtr pImageData=ImageDataUtil.GetJaldanixImageData( image );
			if(pImageData==IntPtr.Zero)
			{
				throw new NotSupportedException();
			}
			
			IntPtr pFileName=Marshal.StringToHGlobalUni( fileName );
			try{
				if(dependentData is FrnDependentData)
				{
				}
				else if(dependentData is FrnOldFileDependentData)
				{
					// 旧バージョンのマトロックスファイルで保存
					if(!JaldanixSaveFrnOld(pFileName,pImageData,ref ((FrnOldFileDependentData)dependentData).data))
					{
						// A false return from the native save raises a plain Exception.
						throw new Exception();
					}
				}
				else {
					// Any other dependent-data type, including null, is rejected.
					throw new NotSupportedException();
				}
			}
			finally
			{
				// The unmanaged file name is freed on every path, including after an exception.
				Marshal.FreeHGlobal( pFileName );
			}
		}
	}
}
