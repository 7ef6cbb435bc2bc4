/*
 * Saves images to Tdv files through native code. Save gets the image's native pointer and supplies
 * default TdvDependentData when none is given. It marshals the file name to unmanaged memory,
 * calls JaldanixSaveTdv, and frees the name afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Persister {
	/// <summary>
	/// Tif>Vision画像ファイルを読み書きするクラスです。
	/// </summary>
	public class TdvFilePersister : IJaldanixImagePersister {
		#region DLLImport
		[DllImport("VSImaging.dll")]
		private static extern bool JaldanixSaveTdv(
			IntPtr strFileName,
			IntPtr pImageData,
			ref TdvDependentData.JaldanixTdvDependentData JaldanixTdvDependentData);
		
		[DllImport("VSImaging.dll")]
		private static extern bool JaldanixLoadTdv(
			IntPtr strFileName,
			IntPtr ppImageData,
			TdvDependentData.JaldanixTdvDependentData pDependentData);

		#endregion

		/// <summary>
		/// TdvFilePersisterクラスの新しいインスタンスを初期化します。
		/// </summary>
		public TdvFilePersister() {
		}

		#region IJaldanixImagePersister メンバ
		/// <summary>
		/// 指定されたファイルから画像データを読み込みます。
		/// </summary>
		/// <param name="fileName">画像データを読み込むファイルのフルパス</param>
		/// <param name="dependentData">画像フォーマットに依存するデータ。Nullが指定された場合は、未設定のFormatDependentDataと同様に切り替えます。</param>
		/// <returns>処理済みの画像データを格納したインスタンス</returns>
		public IJaldanixImage Load(string fileName, IFormatDependentData dependentData) {
			return null;
		}

		/// <summary>
		/// 指定されたファイルに画像データを保存します。
		/// </summary>
		/// <param name="fileName">画像データを保存する場所のフルパス</param>
		/// <param name="image">画像データ</param>
		/// <param name="dependentData">画像フォーマットに依存するデータ。Nullが指定された場合は、未設定のFormatDependentDataと同様に切り替えます。</param>
		public void Save(string fileName, IJaldanixImage image, IFormatDependentData dependentData) {
			IntPtr pData = ImageDataUtil.GetJaldanixImageData(image);
			// Images with no native data pointer cannot be saved and raise NotSupportedException.
			if(pData == IntPtr.Zero) throw new NotSupportedException();
			
			if(dependentData == null) {
				dependentData = new TdvDependentData();
			}
			// Any other IFormatDependentData type throws InvalidCastException here.
			TdvDependentData tifDependentData = (TdvDependentData)dependentData;

			// The name is copied as a UTF-16 string into unmanaged memory. The finally block frees
			// that memory even when saving fails.
			IntPtr pFileName = Marshal.StringToHGlobalUni(fileName);
			try {
				// The struct is copied into a local so it can be passed by ref to native code.
				TdvDependentData.JaldanixTdvDependentData tdvDependentData = tifDependentData.DependentData;
				// A false return becomes a plain Exception with no message.
				if(!JaldanixSaveTdv(pFileName, pData, ref tdvDependentData)) {
					throw new Exception();
				}
			} finally {
				Marshal.FreeHGlobal(pFileName);
			}
		}

		#endregion
	}
}
