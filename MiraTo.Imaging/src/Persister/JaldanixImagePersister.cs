using System;
using System.Runtime.InteropServices;
using MiraTo.D2Figure;
using MiraTo.Win32;

namespace MiraTo.Imaging.Persister {
	 /// <summary>
   /// 이미지 파일들을 저장/로드 한다.
	 /// </summary>
   public class JaldanixImagePersister {
		/// <summary>
		/// The first group of extensions includes the dot; the group starting with ErgoExtension
		/// does not.
		/// </summary>
		private const string FrnExtension = ".frn";
		private const string BitmapExtension = ".bmp";
		private const string JpgExtension = ".jpg";
		private const string JpegExtension = ".jpeg";
		private const string PngExtension = ".png";
		private const string TifExtension = ".tif";
		private const string TiffExtension = ".tiff";
		private const string ErgoExtension = "erg";
		private const string TdvExtension = "tdv";
		private const string TdrExtension = "tdr";
		private const string OlsExtension = "ols";
		private const string Vv3Extension = "vv3";
		private const string Vk3Extension = "vk3";
		private const string Vk4Extension = "vk4";
		private const string Lext4000Extension = "lext";

		#region DLLImport
		[DllImport("VSImaging.dll")]
		static extern unsafe bool JaldanixLoadExifDependentData(
			IntPtr fileName ,
			ExifDependentData.JaldanixExifDependentData* pDependentData);
		[DllImport("VSImaging.dll")]
		static extern JaldanixImageFileType JaldanixGetFileTypeFromFileName(IntPtr strFileName);

		#endregion
		#region Constructor, Destructor
		public JaldanixImagePersister() {
		}
		#endregion

		#region Multi Loader/Saver
		/// <summary>
		/// 확장자를 보고 이미지 파일을 불러 드린다.
		/// </summary>
		/// <param name="fileName">파일명</param>
		/// <returns>불러온 이미지</returns>
		public IJaldanixImage LoadbyExt(string fileName) {
			return LoadbyExt(fileName, null);
		}

		/// <summary>
		/// 확장자를 보고 이미지 파일을 불러 드린다.
		/// </summary>
		/// <param name="fileName">파일명</param>
		/// <param name="dependentData">불러들이는 이미지 파일이 의존하는 정보</param>
		/// <returns>불러온 이미지</returns>
		public IJaldanixImage LoadbyExt(string fileName, IFormatDependentData dependentData) {
			// The file type is found by the native library from the name alone, and the file is
			// not opened here.
			JaldanixImageFileType type = GetFileTypeFromFileName(fileName);
			IJaldanixImagePersister persister = CreatePersister(type);
			// Types with no persister, including Undefined, are rejected here.
			if (persister == null)
				throw new ArgumentException();
			return persister.Load(fileName, dependentData);
		}

		/// <summary>
		/// 확장자를 보고 이미지 파일에 저장한다.
		/// </summary>
		/// <param name="fileName">파일명</param>
		/// <param name="fileType">파일 타입</param>
		/// <param name="image">저장할 이미지</param>
		/// <param name="dependentData">저장할 이미지 파일의 의존 정보</param>
		public void Save(string fileName, JaldanixImageFileType fileType, IJaldanixImage image, IFormatDependentData dependentData) {
			// The file type comes from the caller, so the name's extension may disagree with the
			// format written.
			IJaldanixImagePersister persister = CreatePersister(fileType);
			if (persister == null)
				throw new ArgumentException();
			persister.Save(fileName, image, dependentData);
		}

		/// <summary>
		/// 확장자를 보고 이미지 파일에 저장한다.
		/// </summary>
		/// <param name="fileName">파일명</param>
		/// <param name="image">저장할 이미지</param>
		public void SaveByExt(string fileName, IJaldanixImage image) {
			SaveByExt(fileName,image,null);
		}
		/// <summary>
		/// 확장자를 보고 이미지 파일 확장자에 저장한다
		/// </summary>
		/// <param name="fileName">파일명</param>
		/// <param name="image">저장할 이미지</param>
		/// <param name="dependentData">저장할 이미지 파일의 의존 정보</param>

		public void SaveByExt(string fileName, IJaldanixImage image, IFormatDependentData dependentData) {
			JaldanixImageFileType type = GetFileTypeFromFileName(fileName);
			// Undefined is rejected early, though Save would also throw for any type that has no
			// persister.
			if (type == JaldanixImageFileType.Undefined)
				throw new ArgumentException();
			Save(fileName, type, image, dependentData);
		}
		#endregion

		#region Helper
		/// <summary>
		/// Returns null when the native library reports that no Exif data could be read.
		/// </summary>
		public ExifDependentData LoadExif(string fileName) {

         unsafe {
            // The name goes to native code as a UTF-16 buffer, which is always freed in the
            // finally block.
            IntPtr intptrFileName = Marshal.StringToHGlobalUni(fileName);
            try {
               ExifDependentData data = new ExifDependentData();
               if (!JaldanixLoadExifDependentData(intptrFileName, data.pData)) {
                  // The partly built object is disposed so its native buffer is released before
                  // null is returned.
                  data.Dispose();
                  data = null;
               }
               return data;
            } finally {
               Marshal.FreeHGlobal(intptrFileName);
            }
         }


		}
		public static JaldanixImageFileType GetFileTypeFromFileName(string fileName){
         IntPtr intptrFileName = Marshal.StringToHGlobalUni(fileName);
         try {
            return JaldanixGetFileTypeFromFileName(intptrFileName);
         } finally {
            Marshal.FreeHGlobal(intptrFileName);
         }
		}
		/// <summary>
		/// JaldanixImagePersistor에서 지정한 이미지 확장자를 돌려준다.
		/// </summary>
		/// <param name="type">확장자를 알고 싶은 해당 파일 포맷</param>
		/// <returns>파일 포맷에 해당하는 파일 확장자</returns>
		public static string GetExtension(JaldanixImageFileType type) {
			// Only formats that can be saved through a dot-prefixed extension are mapped; every
			// other type gives an empty string.
			switch (type) {
				case JaldanixImageFileType.Bitmap:
					return BitmapExtension;
				case JaldanixImageFileType.Jpeg:
					return JpgExtension;
				case JaldanixImageFileType.Png:
					return PngExtension;
				case JaldanixImageFileType.Tiff:
					return TifExtension;
				case JaldanixImageFileType.Frn:
					return FrnExtension;
				default:
					// Callers should treat an empty result as meaning no extension is known for
					// this type.
					return string.Empty;
			}
		}
		/// <summary>
		/// Only these eight types can be loaded or saved; the others return null.
		/// </summary>
		private IJaldanixImagePersister CreatePersister(JaldanixImageFileType type){
			switch (type) {
				case JaldanixImageFileType.Bitmap:
					return new BitmapFilePersister();

				case JaldanixImageFileType.Jpeg:
					return new JpegFilePersister();
				case JaldanixImageFileType.Png:
					return new PngFilePersister();
				case JaldanixImageFileType.Tiff:
					return new TiffFilePersister();
				case JaldanixImageFileType.Frn: 
					return new FrnFilePersister();
				case JaldanixImageFileType.Tdv:
					return new TdvFilePersister();
				case JaldanixImageFileType.Vk3: 
					return new Vk3FilePersister();
            case JaldanixImageFileType.Vk4:
               return new Vk4FilePersister();
				default:
					return null;
			}
		}
		#endregion
	}
}
