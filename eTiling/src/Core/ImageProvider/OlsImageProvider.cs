/*
 * Supplies light-intensity images from an OLS file as DIB handles and offers a color-image path as
 * well, with optional clipping. The provider always reports that it cannot provide color images.
 * When a light image is loaded, the file's image description is cached. GetImageDescription
 * returns the cached text, or loads only the 3D data info to get it the first time. The caller
 * frees returned DIBs with the matching Free method.
 */
using System;
using MiraTo;
using MiraTo.Imaging;
using eTiling.FileIO;
using System.Drawing;

namespace eTiling.Core.ImageProvider
{
    class OlsImageProvider : IColorImageProvider, ILightImageProvider
    {
        /// <summary>
        /// ファイル名を取得する
        /// </summary>
        private readonly string fileName;
        /// <summary>
        /// OLSから読み込んだ画像情報を取得する(3D形状画像ではロードしない)
        /// </summary>
        private string imageDescription;

        /// <summary>
        /// OLSファイルを元に画像を生成するクラスのインスタンスを初期化する
        /// </summary>
        /// <param name="_fileName">OLSファイル名</param>
        public OlsImageProvider(string _fileName)
            : this(_fileName, Rectangle.Empty)
        {
        }
               
        /// <summary>
        /// クリッピング領域を取得する
        /// </summary>
        Rectangle clippingRect = Rectangle.Empty;

        /// <summary>
        /// OLSファイルを元に画像を生成するクラスのインスタンスを初期化する
        /// </summary>
        /// <param name="_fileName">OLSファイル名</param>
        /// <param name="_clippingRect">クリッピング領域</param>
        public OlsImageProvider(string _fileName, Rectangle _clippingRect)
        {
            // An empty rectangle means no clipping.
            this.fileName = _fileName;
            this.clippingRect = _clippingRect;
        }


        /// <summary>
        /// 色画像を提供できるか
        /// </summary>
        public bool CanProvideColorImage
        {
            get
            {
                // アプリの方針として、OLSファイルの色はいかなる場合も光画像を使う方針とした。
                return false;
            }
        }


        /// <summary>
        /// 光強度画像を提供できるか
        /// </summary>
        public bool CanProvideLightImage
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 色画像を取得する
        /// </summary>
        /// <returns>取得した画像。ImageDataExのデータをDIBデータに変換したもの。</returns>
        public IntPtr GetColorImage()
        {

            // The clipping branch frees the source at once and leaves the clipped copy for the
            // finally block to free.
            IntPtr imageData = ImageFileLoader.LoadTextureImage(this.fileName);

            try
            {
                if (this.clippingRect.IsEmpty)
                {

                    return TilingUtility.ImageDataToDib(imageData);

                }
                else
                {
                    // The source is freed at once and the variable is pointed at the copy, so
                    // finally frees only the clipped copy.
                    IntPtr clippedData = TilingUtility.ClipImageData(imageData, clippingRect);

                    JaldanixCommon.JaldanixFreeImageData(imageData);
                    imageData = clippedData;
                    return TilingUtility.ImageDataToDib(clippedData);
                }
            }
            finally
            {
                if (imageData != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeImageData(imageData);
                }
            }
        }

        /// <summary>
        /// 色画像を解放する
        /// </summary>
        /// <param name="_hDib">色画像</param>
        public void FreeColorImage(IntPtr _hDib)
        {
            JaldanixCommon.JaldanixFreeDIB(_hDib);
        }

        /// <summary>
        /// 光強度画像を取得する
        /// </summary>
        /// <returns>取得した画像。JaldanixFreeDibメソッドで確保領域を解放する事</returns>
        public IntPtr GetLightImage()
        {
            // Loads the texture as 16-bit gray. The loaded image data belongs to the OlsFileData
            // and is released when it is disposed.
            OlsFileData ols = new OlsFileData();
            try
            {
                ols.LoadTextureImage(this.fileName, JaldanixPixelFormat.Gray16);
                // Caches the description, so a later GetImageDescription call does not reopen the
                // file.
                this.imageDescription = ols.ImageDescription;
                if (this.clippingRect.IsEmpty)
                {

                    return TilingUtility.ImageDataToDib(ols.TextureImage);

                }
                else
                {
                    // The clipped copy is separate memory. That lets the OlsFileData be disposed
                    // before the DIB is built from the copy. The copy is then freed in the inner
                    // finally.
                    IntPtr clippedData = TilingUtility.ClipImageData(ols.TextureImage, clippingRect);

                    try
                    {
                        ols.Dispose();
                        // Setting the variable to null stops the outer finally from disposing the
                        // object a second time.
                        ols = null;
                        return TilingUtility.ImageDataToDib(clippedData);
                    }
                    finally
                    {
                        JaldanixCommon.JaldanixFreeImageData(clippedData);
                    }
                }
            }
            finally
            {
                // Disposes the loader on the unclipped path, or when clipping threw an exception
                // before the early dispose.
                if (ols != null)
                {
                    ols.Dispose();
                }
            }
        }

        /// <summary>
        /// 光強度画像を取得する際に確保した領域を解放する
        /// </summary>
        /// <param name="_hDib"></param>
        public void FreeLightImage(IntPtr _hDib)
        {
            JaldanixCommon.JaldanixFreeDIB(_hDib);
        }

        /// <summary>
        /// OLSから読み込んだ画像情報を取得する(3D形状画像ではロードしない)
        /// </summary>
        /// <returns>OLSから読み取った画像情報</returns>
        public string GetImageDescription()
        {
            if (this.imageDescription == null)
            {
                using (OlsFileData ols = new OlsFileData())
                {
                    ols.Load3DDataInfo(this.fileName);
                    this.imageDescription = ols.ImageDescription;
                }
            }

            return this.imageDescription;
        }


        #region ICloneable メンバ

        /// <summary>
        /// The copy has the same file and clipping rectangle but starts with no cached description.
        /// </summary>
        public object Clone()
        {
            return new OlsImageProvider(fileName, clippingRect);
        }

        #endregion
    }
}
