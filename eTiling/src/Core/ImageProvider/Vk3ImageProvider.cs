/*
 * Supplies color, colored-light, light-intensity and height images from a VK3 or VK4 file through
 * one Vk3 reader. The reader is opened in the constructor and held for the provider's lifetime.
 * Each capability flag is true when the matching offset in the file's offset table is nonzero.
 * DIBs come from the reader with the clipping rectangle applied. The caller releases them through
 * the reader's ReleaseDib via the matching Free method. The height image is shifted so its lowest
 * pixel becomes zero. RealLowPos is not computed here; it is set from outside through
 * LoadHeightMapImageInfo.
 */
using System;
using MiraTo;
using MiraTo.Imaging;
using System.Drawing;
using eTiling.Imaging;
using System.IO;

namespace eTiling.Core.ImageProvider
{
    class Vk3ImageProvider : IColorImageProvider, IColorLightImageProvider, IHeightImageProvider, ILightImageProvider
    {
        /// <summary>
        /// ファイル名を取得する
        /// </summary>
        private readonly string fileName;
        /// <summary>
        /// VK3を返すためのインスタンスを取得
        /// </summary>
        private readonly Vk3 vk3;

        /// <summary>
        /// カラー3D画像である場合はtrue
        /// </summary>
        private readonly bool colorTexture;

        /// <summary>
        /// 指定された領域内での最小値
        /// </summary>
        private double offset;

        /// <summary>
        /// Set from the file extension alone; the comparison ignores case.
        /// </summary>
        private bool isVK4;

        /// <summary>
        /// Vk3ファイルを元に画像を生成するクラスのインスタンスを初期化する
        /// </summary>
        /// <param name="_fileName">Vk3ファイル名</param>
        /// <param name="_colorTexture">カラー3D画像である場合はtrue</param>
        public Vk3ImageProvider(string _fileName, bool _colorTexture)
            : this(_fileName, _colorTexture, Rectangle.Empty)
        {
        }

        /// <summary>
        /// クリッピング領域を取得する
        /// </summary>
        private Rectangle clippingRect = Rectangle.Empty;

        /// <summary>
        /// Vk3ファイルを元に画像を生成するクラスのインスタンスを初期化する
        /// </summary>
        /// <param name="_fileName">Vk3ファイル名</param>
        /// <param name="_colorTexture">カラー3D画像である場合はtrue</param>
        /// <param name="_clippingRect">クリッピング領域</param>
        public Vk3ImageProvider(string _fileName, bool _colorTexture, Rectangle _clippingRect)
        {
            // Only the extension ".vk4" selects the VK4 mode; any other extension, or none, leaves
            // it false.
            if (Path.GetExtension(_fileName).ToLower() == ".vk4")
            {
                isVK4 = true;
            }

            this.fileName = _fileName;
            // The reader is created once here and shared by every getter, Free method and
            // calibration property.
            this.vk3 = new Vk3(_fileName,isVK4);
            this.colorTexture = _colorTexture;
            this.clippingRect = _clippingRect;
        }

        /// <summary>
        /// Vk3
        /// </summary>
        public Vk3 SourceVk3
        {
            get { return this.vk3; }
        }

        /// <summary>
        /// VK3ファイルに保存されているZ軸のキャリブレーション値
        /// </summary>
        public double ZCalibration
        {
            get { return this.vk3.ZCalibration; }
        }

        /// <summary>
        /// VK3ファイルに保存されているZ軸のキャリブレーション単位
        /// </summary>
        public string ZCalibrationUnit
        {
            get { return this.vk3.ZCalibrationUnit; }
        }        

        /// <summary>
        /// 指定された領域内での最小値
        /// </summary>
        public double RealLowPos
        {
            // Holds whatever LoadHeightMapImageInfo last stored; it is 0 until that is called.
            get
            {
                return offset;
            }
            private set
            {
                offset = value;
            }
        }

        public double XYCalibration
        {
            get { return this.vk3.XYCalibration; }
        }

        public string XYCalibrationUnit
        {
            get { return this.vk3.XYCalibrationUnit; }
        }



        /// <summary>
        /// カラー3D画像である場合はtrue
        /// </summary>
        public bool ColorTexture
        {
            get { return colorTexture; }
        }

        /// <summary>
        /// 色画像を提供できるか
        /// </summary>
        public bool CanProvideColorImage
        {
            // A zero offset in the table is taken to mean the file holds no such image.
            get { return vk3.OffsetTable.ColorPeakOffset != 0; }
        }

        /// <summary>
        /// 色付き光強度画像を提供できるか
        /// </summary>
        public bool CanProvideColorLightImage
        {
            get { return vk3.OffsetTable.ColorLightOffset != 0; }
        }

        /// <summary>
        /// 光強度画像を提供できるか
        /// </summary>
        public bool CanProvideLightImage
        {
            get { return vk3.OffsetTable.Light0Offset != 0; }
        }

        /// <summary>
        /// 高さ画像が提供できるか
        /// </summary>
        public bool CanProvideHeightImage
        {
            get { return vk3.OffsetTable.Height0Offset != 0; }
        }

        /// <summary>
        /// 色画像を取得する
        /// </summary>
        /// <returns>取得した画像。ImageDataExのデータをDIBデータに変換したもの。</returns>
        public IntPtr GetColorImage()
        {
            return vk3.ReadColorDib(this.clippingRect);
        }

        public bool IsVK4
        {
            get 
            {
                return this.isVK4;
            }
        }

        /// <summary>
        /// 色画像を解放する
        /// </summary>
        /// <param name="_hDib">画像データ</param>
        public void FreeColorImage(IntPtr _hDib)
        {
            vk3.ReleaseDib(_hDib);
        }


        /// <summary>
        /// 色付き光強度画像を取得する。
        /// </summary>
        /// <returns>取得した画像</returns>
        public IntPtr GetColorLightImage()
        {
            return vk3.ReadColorLightDib(this.clippingRect);
        }

        /// <summary>
        /// 色付き光強度画像を取得する際に確保した領域を解放する
        /// </summary>
        /// <param name="_hDib"></param>
        public void FreeColorLightImage(IntPtr _hDib)
        {
            vk3.ReleaseDib(_hDib);
        }

        /// <summary>
        /// 高さ画像を取得する
        /// </summary>
        /// <returns>取得した画像</returns>
        public unsafe IntPtr GetHeightImage()
        {
            // The DIB comes out already clipped; it is the object that is returned after its
            // pixels are shifted.
            IntPtr hDib = this.vk3.ReadHeightDib(this.clippingRect);
            IntPtr imageData = IntPtr.Zero;

            try
            {
                // Builds an image-data view from the DIB so the pixels can be walked by Scan0 and
                // Stride.
                imageData = JaldanixCommon.JaldanixDibToImageData(hDib);
                ImageData dataEx = Utility.MarshalPtrToImageData(imageData);
                byte* p = (byte*)dataEx.Scan0.ToPointer();

                unchecked
                {
                    // Each pixel is read as a 32-bit unsigned value. The first pass finds the
                    // smallest value, starting from uint.MaxValue so that any pixel replaces it.
                    uint min = uint.MaxValue;
                    for (int y = 0; y < dataEx.Height; y++)
                    {
                        uint* pl = (uint*)(p + y * dataEx.Stride);
                        for (int x = 0; x < dataEx.Width; x++)
                        {
                            uint v = *(pl + x);
                            // Rows are reached by Stride, so any padding at the end of a row is
                            // skipped.
                            min = Math.Min(v, min);
                        }
                    }

                    // 最小値が増加している場合、増加する前に戻す。ビットマップが最小値になるようにする。
                    if (min > 0)
                    {
                        // Subtracts the minimum from every pixel. Example: pixels 120, 150 and 300
                        // with minimum 120 become 0, 30 and 180. No pixel can go below zero. When
                        // the minimum is already 0, the pass is skipped.
                        for (int y = 0; y < dataEx.Height; y++)
                        {
                            uint* pl = (uint*)(p + y * dataEx.Stride);
                            for (int x = 0; x < dataEx.Width; x++)
                            {
                                *(pl + x) -= min;
                            }
                        }
                    }
                }

                return hDib;
            }
            finally
            {
                // Only the header is freed here; the returned hDib is released by the caller
                // through FreeHeightImage.
                JaldanixCommon.JaldanixFreeImageDataHeader(imageData);
            }
        }

        /// <summary>
        /// 高さ画像の取得で確保したメモリを解放
        /// </summary>
        /// <param name="_hDib">画像データ</param>
        public void FreeHeightImage(IntPtr _hDib)
        {
            vk3.ReleaseDib(_hDib);
        }

        /// <summary>
        /// 光強度画像を取得する
        /// </summary>
        /// <returns>取得した画像。FreeLightImageメソッドで確保領域を解放する事</returns>
        public IntPtr GetLightImage()
        {
            return vk3.ReadLightDib(this.clippingRect);
        }

        /// <summary>
        /// 光強度画像を取得する際に確保した領域を解放する
        /// </summary>
        /// <param name="_hDib"></param>
        public void FreeLightImage(IntPtr _hDib)
        {
            vk3.ReleaseDib(_hDib);
        }

        /// <summary>
        /// The only place RealLowPos is set; the value is copied from the given info, not derived
        /// from the file.
        /// </summary>
        public void LoadHeightMapImageInfo(HeightMapImageInfo heightMapImageInfo)
        {
            this.RealLowPos = heightMapImageInfo.RealLowPos;
        }


        #region ICloneable メンバ

        /// <summary>
        /// The copy opens its own reader on the same file through the constructor, which also
        /// recomputes the VK4 flag. The offset and clipping rectangle are then copied over.
        /// </summary>
        public object Clone()
        {
            Vk3ImageProvider vip
                = new Vk3ImageProvider(this.fileName, this.colorTexture);
            vip.offset = this.offset;
            vip.clippingRect = this.clippingRect;
            vip.offset = this.offset;
            return vip;
        }

        #endregion

    }


}
