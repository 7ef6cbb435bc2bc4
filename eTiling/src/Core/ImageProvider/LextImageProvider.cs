/*
 * Supplies color, thumbnail, light-intensity and height images from a Lext file as DIB handles,
 * optionally cut to a clipping rectangle. No Lext object is kept. Each getter and property opens
 * the file anew and disposes it, except SourceLext, whose caller owns the returned object. Each
 * Get method converts the read image data to a DIB and frees the intermediate image data before
 * returning. The caller releases the DIB through the matching Free method. Thumbnails are never
 * clipped.
 */
using System;
using System.Drawing;
using MiraTo;
using MiraTo.Imaging;
using eTiling.Imaging;


namespace eTiling.Core.ImageProvider
{
    /// <summary>
    /// Thumbnail, light and height support are reported unconditionally; only color support depends
    /// on the file's type.
    /// </summary>
    class LextImageProvider : IColorImageProvider, IThumbnailImageProvider, ILightImageProvider, IHeightImageProvider
    {
        /// <summary>
        /// ファイル名を取得する
        /// </summary>
        private readonly string fileName;

        /// <summary>
        /// Lextファイルを元に画像を生成するクラスのインスタンスを初期化する
        /// </summary>
        /// <param name="_fileName">Lextファイル名</param>
        public LextImageProvider(string _fileName) : this(_fileName, Rectangle.Empty)
        {
        }

        /// <summary>
        /// クリッピング領域を取得する
        /// </summary>
        Rectangle clippingRect = Rectangle.Empty;

        /// <summary>
        /// Lextファイルを元に画像を生成するクラスのインスタンスを初期化する
        /// </summary>
        /// <param name="_fileName">Lextファイル名</param>
        /// <param name="_clippingRect">クリッピング領域</param>
        public LextImageProvider(string _fileName, Rectangle _clippingRect)
        {
            // An empty rectangle means the whole image; any other value makes the color, light and
            // height getters clip.
            this.fileName = _fileName;
            this.clippingRect = _clippingRect;
        }

        /// <summary>
        /// Lextファイル
        /// </summary>
        public Lext SourceLext
        {
            // Returns a fresh Lext on each access; the caller must dispose it, as
            // CanProvideColorImage does with using.
            get
            {
                return new Lext(fileName);
            }
        }

        /// <summary>
        /// height_calibration_data値
        /// </summary>
        public double ZCalibration
        {
            get
            {
                using (Lext lext = new Lext(fileName))
                {
                    return lext.ZCalibration;
                }
            }
        }

        /// <summary>
        /// 指定された領域内の高さ画像の高さの最小値
        /// </summary>
        public double RealLowPos
        {
            get
            {
                // Recomputed from the file on every access, using the same clipping rectangle as
                // the image getters, so the minimum matches the clipped region.
                return ImageFileLoader.GetHeightMapImageInfo(fileName, "", "", clippingRect).RealLowPos;
            }
        }


        /// <summary>
        /// 色画像を提供できるか
        /// </summary>
        public bool CanProvideColorImage
        {
            get
            {
                // Opens the file just to read its type; true only for the ColorLightHeight type.
                using (Lext lext = SourceLext)
                {
                    return lext.Type == LextType.ColorLightHeight;
                }
            }
        }

        /// <summary>
        /// サムネイル画像を提供できるか
        /// </summary>
        public bool CanProvideThumbnailImage
        {
            get
            {
                return true;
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
        /// 高さ画像が提供できるか
        /// </summary>
        public bool CanProvideHeightImage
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

            // Flow shared with GetHeightImage and GetLightImage: read image data, optionally clip,
            // convert to a DIB, and free every intermediate image-data block. The DIB is returned
            // to the caller.
            using (eTiling.Imaging.Lext lext = new eTiling.Imaging.Lext(this.fileName))
            {
                IntPtr imageData = lext.ReadColorImage();


                // The image data is freed in finally. The clipping branch frees the source at once
                // and leaves the clipped copy there instead.
                try
                {

                    // Without clipping, finally frees the original data after the DIB has been
                    // made from it.
                    if (this.clippingRect.IsEmpty)
                    {

                        return TilingUtility.ImageDataToDib(imageData);

                    }
                    else
                    {
                        // The source is freed right after clipping. The variable is then pointed
                        // at the clipped copy, so finally frees the copy and the source is not
                        // freed twice.
                        IntPtr clippedData = TilingUtility.ClipImageData(imageData, clippingRect);
                        JaldanixCommon.JaldanixFreeImageData(imageData);
                        imageData = clippedData;
                        return TilingUtility.ImageDataToDib(clippedData);

                    }
                }
                finally
                {
                    // Guards against freeing a zero pointer.
                    if (imageData != IntPtr.Zero)
                    {
                        JaldanixCommon.JaldanixFreeImageData(imageData);
                    }
                }
            }
        }

        /// <summary>
        /// 色画像を解放する
        /// </summary>
        /// <param name="_hDib">画像データ</param>
       public void FreeColorImage(IntPtr _hDib)
        {
            // Takes the DIB returned by GetColorImage; the intermediate image data was already
            // freed there.
            JaldanixCommon.JaldanixFreeDIB(_hDib);
        }

        /// <summary>
        /// サムネイル画像を取得する
        /// </summary>
        /// <returns>取得した画像</returns>
        public IntPtr GetThumbnailImage()
        {

            using (eTiling.Imaging.Lext lext = new eTiling.Imaging.Lext(this.fileName))
            {
                // The thumbnail is never clipped, whatever clippingRect holds.
                IntPtr imageData = lext.ReadThumbnailImage();

                try
                {

                    return TilingUtility.ImageDataToDib(imageData);

                }
                finally
                {
                    // Freed without a zero check, unlike the other getters.
                    JaldanixCommon.JaldanixFreeImageData(imageData);
                }
            }
        }

        /// <summary>
        /// サムネイル画像を解放する
        /// </summary>
        /// <param name="_hDib">画像データ</param>
        public void FreeThumbnailImage(IntPtr _hDib)
        {
            JaldanixCommon.JaldanixFreeDIB(_hDib);
        }

        /// <summary>
        /// 高さ画像を取得
        /// </summary>
        /// <returns>取得した画像</returns>
        public IntPtr GetHeightImage()
        {

            using (eTiling.Imaging.Lext lext = new eTiling.Imaging.Lext(this.fileName))
            {

                // Same read–clip–convert–free sequence as GetColorImage, applied to the height
                // image.
                IntPtr imageData = lext.ReadHeightImage();

                try
                {

                    if (this.clippingRect.IsEmpty)
                    {

                        return TilingUtility.ImageDataToDib(imageData);

                    }
                    else
                    {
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

        }

        /// <summary>
        /// 高さ画像の取得で確保したメモリを解放
        /// </summary>
        /// <param name="_hDib">画像データ</param>
        public void FreeHeightImage(IntPtr _hDib)
        {
            JaldanixCommon.JaldanixFreeDIB(_hDib);
        }

        /// <summary>
        /// 光強度画像を取得する
        /// </summary>
        /// <returns>取得した画像。JaldanixFreeDibメソッドで確保領域を解放する事</returns>
        public IntPtr GetLightImage()
        {
            using (eTiling.Imaging.Lext lext = new eTiling.Imaging.Lext(this.fileName))
            {
                // Same sequence again for the light-intensity image.
                IntPtr imageData = lext.ReadLightImage();

                try
                {

                    if (this.clippingRect.IsEmpty)
                    {

                        return TilingUtility.ImageDataToDib(imageData);

                    }
                    else
                    {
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
        }

        /// <summary>
        /// 光強度画像を取得する際に確保した領域を解放する
        /// </summary>
        /// <param name="_hDib"></param>
        public void FreeLightImage(IntPtr _hDib)
        {
            JaldanixCommon.JaldanixFreeDIB(_hDib);
        }


        #region ICloneable メンバ

        /// <summary>
        /// The copy keeps the file name and clipping rectangle; since no file handle is held, the
        /// copy shares nothing else with this instance.
        /// </summary>
        public object Clone()
        {
            return new LextImageProvider(fileName, clippingRect);
        }

        #endregion
    }
}
