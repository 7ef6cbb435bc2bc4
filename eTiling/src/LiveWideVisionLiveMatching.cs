/*
 * Aligns a live camera stream against the last captured frame in real time.
 * LiveWideVisionLiveMatching keeps two MatchingImageData objects: UpdateLiveImage points the
 * floating one at the current live frame, Capture copies it into an owned buffer and swaps it into
 * the base role, and DoMatching estimates the floating-to-base offset with one of three strategies
 * chosen by LiveWideVisionConfig. MatchingImageData lazily derives and caches grayscale, reduced
 * grayscale and Sobel buffers from a source pointer it does not own. MatchingInvoker chains a
 * coarse overlap search on reduced images, template placement and full-resolution refinement.
 */
using System;
using System.Drawing;
using System.Linq;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling
{
    /// <summary>
    /// [LWV]リアルタイムタイルマッチング用クラス。
    /// </summary>
    internal class LiveWideVisionLiveMatching : IDisposable
    {
        /// <summary> タイリングプロパティのテンプレートサイズの既定値。 </summary>
        private const int TilingPropertyTemplateSize = 32;

        /// <summary> タイリングプロパティの「垂直・水平方向にクリアな画像か」の既定値。 </summary>
        private const bool TilingPropertyHorizontalVerticalOnly = true;

        /// <summary> タイリングプロパティの「マッチング精度」の既定値。 </summary>
        private const int TilingPropertyMatchingQuality = 0;

        /// <summary> タイリングプロパティの「マッチング解像度」の既定値。 </summary>
        private const int TilingPropertyThumbnailResolution = 100;

        /// <summary> タイリングプロパティ。 </summary>
        private TilingProperty tilingProperty;

        /// <summary> キャプチャ画像サイズ。 </summary>
        private Size captureImageSize;

        /// <summary> ベース画像。 </summary>
        private IntPtr pBaseImageData;
        /// <summary>
        /// After Capture this object's SrcImage points at pBaseImageData, the buffer this class
        /// allocates itself; that buffer is released only in Dispose or when Capture needs a
        /// different size or format.
        /// </summary>
        private MatchingImageData baseImage;

        /// <summary> 浮遊画像。 </summary>
        private MatchingImageData floatingImage;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public LiveWideVisionLiveMatching()
        {
            // Both images start empty. SetTilingProperty may be called before any frame arrives,
            // because UpdateImageData recomputes the reduced size from the stored resolution on
            // the first frame.
            this.baseImage = new MatchingImageData();
            this.floatingImage = new MatchingImageData();
        }

        /// <summary>
        /// リソースを破棄します。
        /// </summary>
        public void Dispose()
        {
            // The owned copy buffer is freed here. The MatchingImageData objects release only
            // their derived buffers and never their source pointer.
            if (this.pBaseImageData != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeImageData(this.pBaseImageData);
                this.pBaseImageData = IntPtr.Zero;
            }

            // Null checks are needed because ExtractBaseImage and ExtractFloatingImage hand the
            // objects to the caller and leave these fields null; extracted objects are the
            // caller's to dispose.
            if (null != this.baseImage)
            {
                this.baseImage.Dispose();
                this.baseImage = null;
            }

            if (null != this.floatingImage)
            {
                this.floatingImage.Dispose();
                this.floatingImage = null;
            }
        }

        /// <summary>
        /// キャプチャ画像サイズを設定します。
        /// </summary>
        /// <param name="imageSize"> カラー画像データのサイズ </param>
        public void SetCaptureImageSize(Size imageSize)
        {
            // Stored only for DoMatching, which rescales offsets from base-image pixels to this
            // size and derives the allowed shift from it.
            this.captureImageSize = imageSize;
        }

        /// <summary>
        /// タイリングプロパティを設定
        /// </summary>
        /// <param name="tilingProperty"> タイリングプロパティ </param>
        public void SetTilingProperty(TilingProperty tilingProperty)
        {
            // A clone is kept so later edits to the caller's TilingProperty do not change
            // matching. The fixed resolution of 100 caps the longer side of the reduced search
            // images at 100 pixels.
            this.tilingProperty = tilingProperty.Clone();
            this.baseImage.SetTilingProperty(this.tilingProperty.GrayScaleComponent, TilingPropertyThumbnailResolution);
            this.floatingImage.SetTilingProperty(this.tilingProperty.GrayScaleComponent, TilingPropertyThumbnailResolution);
        }

        /// <summary>
        /// 浮遊画像を更新します。
        /// </summary>
        /// <param name="pLiveImage"> ライブ画像データ </param>
        public void UpdateLiveImage(IntPtr pLiveImage)
        {
            // Only re-points the floating image at the caller's live buffer and marks its caches
            // stale; the buffer is read later by Capture and DoMatching.
            this.floatingImage.UpdateImageData(pLiveImage);
        }

        /// <summary>
        /// キャプチャを行います。
        /// </summary>
        public void Capture()
        {
            // Size and format come from the current live frame, so UpdateLiveImage must have been
            // called before Capture.
            var imageSize = this.floatingImage.ImageSize;
            var pixelFormat = this.floatingImage.PixelFormat;

            // ベース画像バッファ初期化
            if (this.pBaseImageData != IntPtr.Zero)
            {
                var image = Utility.MarshalPtrToImageData(this.pBaseImageData);
                // An existing buffer is reused only when width, height and pixel format all match
                // the live frame; otherwise it is freed and reallocated below.
                if ((image.Width != imageSize.Width) || (image.Height != imageSize.Height) || (image.PixelFormat != pixelFormat))
                {
                    JaldanixCommon.JaldanixFreeImageData(this.pBaseImageData);
                    this.pBaseImageData = IntPtr.Zero;
                }
            }

            if (this.pBaseImageData == IntPtr.Zero)
            {
                this.pBaseImageData = JaldanixCommon.JaldanixAllocImageData(imageSize.Width, imageSize.Height, pixelFormat);
            }

            // ベース画像と浮遊画像をスイッチング
            JaldanixCommon.JaldanixCopyImageData(this.floatingImage.SrcImage, this.pBaseImageData);
            // The copy holds the same pixels as the live frame, so the floating image's cached
            // grayscale and Sobel data stay valid. ReplaceImageData swaps only the pointer, after
            // checking size and format.
            this.floatingImage.ReplaceImageData(this.pBaseImageData);

            // After the swap the captured copy is the base image, and the former base object
            // becomes the floating one, ready for the next UpdateLiveImage. The swap itself copies
            // no buffers.
            var temp = this.floatingImage;
            this.floatingImage = this.baseImage;
            this.baseImage = temp;
        }

        /// <summary>
        /// マッチングを行います。
        /// [JaldanixRealTimeDetectOverlapImageData]
        /// [DetectOverlap][SearchTemplateArea][DoDetailMatching]
        /// </summary>
        /// <param name="matchingOffset"> マッチング済みオフセット </param>
        /// <param name="bMatchingError"> マッチングエラーフラグ </param>
        /// <returns> マッチングが成功したか </returns>
        public bool DoMatching(out Point matchingOffset, out bool bMatchingError)
        {
            // Defaults report a failed, erroneous match until a strategy succeeds.
            bMatchingError = true;
            matchingOffset = Point.Empty;
            var ret = false;

            var score = 0.0;
            // The strategy is read from global config on every call. SearchTemplateArea shares the
            // DetectOverlap branch here, and any other value runs the full three-stage
            // DoAutoMatching.
            switch (LiveWideVisionConfig.MatchingMethod)
            {
            case LiveWideVisionMatchingMethod.Old:
                {
                    score = 0.0;
                    // The search radius is a third of the shorter side, e.g. 640x480 gives 160
                    // pixels. This native call works on the source images directly.
                    var searchSize = Math.Min(this.floatingImage.ImageSize.Width, this.floatingImage.ImageSize.Height) / 3;
                    ret = JaldanixProcessing.JaldanixRealTimeDetectOverlapImageData(
                        this.baseImage.SrcImage, this.floatingImage.SrcImage, searchSize, 3, out matchingOffset, out score) != 0;
                    // For this method a score of 6 or more marks the result as erroneous, whereas
                    // the other branches flag low scores.
                    bMatchingError = 6 <= score;
                }
                break;
            case LiveWideVisionMatchingMethod.DetectOverlap:
            case LiveWideVisionMatchingMethod.SearchTemplateArea:
                {
                    Rectangle baseImageOverlap;
                    Rectangle floatingImageOverlap;

                    // Coarse overlap only: the offset comes from the reduced images scaled back to
                    // full resolution, with no initial offset and the whole reduced size as search
                    // range.
                    ret = MatchingInvoker.DetectOverlap(
                        this.baseImage,
                        this.floatingImage,
                        Point.Empty,
                        1.0,
                        this.tilingProperty.ImageType,
                        this.tilingProperty.EdgeThreshold,
                        true,
                        out matchingOffset,
                        out baseImageOverlap,
                        out floatingImageOverlap,
                        out score);
                    // A NaN score or a peak correlation below 0.5 is flagged as unreliable, but
                    // the offset is still returned.
                    bMatchingError = double.IsNaN(score) || 0.5 > score;
                }
                break;
            default:
                {
                    // Uses the fixed template size 32 and quality 0 rather than values from
                    // tilingProperty; image type, edge threshold and grayscale component still
                    // come from it.
                    ret = MatchingInvoker.DoAutoMatching(
                    this.baseImage,
                    this.floatingImage,
                    Point.Empty,
                    1.0,
                    this.tilingProperty.ImageType,
                    this.tilingProperty.EdgeThreshold,
                    true,
                    TilingPropertyTemplateSize,
                    TilingPropertyMatchingQuality,
                    this.tilingProperty.GrayScaleComponent,
                    out matchingOffset,
                    out score);
                    bMatchingError = double.IsNaN(score) || 0.5 > score;
                }
                break;
            }

            // Only a failed strategy returns false; a weak or out-of-range match returns true with
            // bMatchingError set.
            if (!ret)
            {
                return false;
            }

            // Offsets are in base-image pixels. When the capture size differs they are converted,
            // e.g. base width 640 and capture width 1280 give convX 0.5, so an X offset of 100
            // becomes 200, truncated toward zero.
            if (this.captureImageSize != this.baseImage.ImageSize)
            {
                var convX = (double)this.baseImage.ImageSize.Width / this.captureImageSize.Width;
                var convY = (double)this.baseImage.ImageSize.Height / this.captureImageSize.Height;
                matchingOffset.X = (int)(matchingOffset.X / convX);
                matchingOffset.Y = (int)(matchingOffset.Y / convY);
            }

            // ずれたマッチングエラー
            if (!bMatchingError)
            {
                // A match is also rejected when either axis moves further than the capture size
                // times CaptureOverlapSizeUp, e.g. 1280 wide with a factor of 0.5 allows up to 640
                // pixels.
                var dx = Math.Abs(matchingOffset.X);
                var dy = Math.Abs(matchingOffset.Y);
                var MaxWidth = (int)(captureImageSize.Width  * LiveWideVisionConfig.CaptureOverlapSizeUp);
                // If the scaled limit does not exceed the template size, the full capture width is
                // allowed instead, so a very small factor cannot reject every shift.
                if (MaxWidth <= this.tilingProperty.TemplateSize)
                {
                    MaxWidth = (int)this.captureImageSize.Width;
                }
                var MaxHeight = (int)(captureImageSize.Height * LiveWideVisionConfig.CaptureOverlapSizeUp);
                if (MaxHeight <= this.tilingProperty.TemplateSize)
                {
                    MaxHeight = (int)this.captureImageSize.Height;
                }
                if ((MaxWidth < dx) || (MaxHeight < dy))
                {
                    bMatchingError = true;
                }
            }
            // Reached whenever the strategy itself succeeded, regardless of bMatchingError.
            return true;
        }

        /// <summary>
        /// ベース画像を変更します。
        /// </summary>
        /// <param name="newBaseImageData"> ベース画像として使用する参照画像データ </param>
        public void ChangeBaseImage(IntPtr newBaseImageData)
        {
            // Copies into the buffer allocated by the last Capture, so Capture must have run
            // first. UpdateImageData then marks the base caches stale so they are rebuilt from the
            // new content.
            JaldanixCommon.JaldanixCopyImageData(newBaseImageData, this.pBaseImageData);
            this.baseImage.UpdateImageData(this.pBaseImageData);
        }

        /// <summary>
        /// ベース画像を抽出します。
        /// </summary>
        /// <returns> 内部で使用していたベース画像 </returns>
        public MatchingImageData ExtractBaseImage()
        {
            // Hands the base object to the caller and clears the field, so Dispose no longer
            // touches it. SetBaseImage must supply a replacement before DoMatching or Capture.
            var tempImage = this.baseImage;
            this.baseImage = null;
            return tempImage;
        }

        /// <summary>
        /// ベース画像を設定します。
        /// </summary>
        /// <param name="image"> ベース画像 </param>
        public void SetBaseImage(MatchingImageData image)
        {
            // Takes the given object as is, without disposing the current one or checking size,
            // format or reduction scale; the matching calls check those later.
            this.baseImage = image;
        }

        /// <summary>
        /// 浮遊画像を抽出します。
        /// </summary>
        /// <returns> 内部で使用していた浮遊画像 </returns>
        public MatchingImageData ExtractFloatingImage()
        {
            // Same hand-over as ExtractBaseImage for the floating object; UpdateLiveImage and
            // Capture need a replacement set through SetFloatingImage.
            var tempImage = this.floatingImage;
            this.floatingImage = null;
            return tempImage;
        }

        /// <summary>
        /// 浮遊画像を設定します。
        /// </summary>
        /// <param name="image"> 浮遊画像 </param>
        public void SetFloatingImage(MatchingImageData image)
        {
            // Any previously held floating object is not disposed here.
            this.floatingImage = image;
        }
    }

    /// <summary>
    /// マッチング用の画像データを表します。
    /// </summary>
    /// <remarks>
    /// [e-Tiling.LiveWideVision]
    /// マッチング用の縮小グレースケール画像、エッジ検出済画像を中心に扱う
    /// </remarks>
    internal class MatchingImageData : IDisposable
    {
        /// <summary> ソース画像のサイズ </summary>
        private Size imageSize = Size.Empty;

        /// <summary> ソース画像のピクセルフォーマット </summary>
        private JaldanixPixelFormat pixelFormat;

        /// <summary> ソース画像ポインタ </summary>
        private IntPtr srcImage = IntPtr.Zero;

        /// <summary> グレースケールタイプ </summary>
        private GrayScaleComponent grayscaleComponent;

        /// <summary> 検索画像の短辺解像度 </summary>
        private int thumbnailResolution;

        /// <summary> 縮小画像のサイズ </summary>
        private Size reductionSize = Size.Empty;

        /// <summary> 縮小画像の倍率 </summary>
        private double reductionScale = 1.0;

        /// <summary> グレースケール画像データ </summary>
        private IntPtr grayscale = IntPtr.Zero;

        /// <summary> 縮小グレースケール画像データ </summary>
        private IntPtr reductionGrayscale = IntPtr.Zero;

        /// <summary> エッジ検出済縮小画像データ </summary>
        private IntPtr reductionSobel = IntPtr.Zero;

        /// <summary> グレースケールが作成されているかどうか </summary>
        private bool grayscaleCreated;

        /// <summary> エッジ検出済縮小グレースケール画像が作成されているどうか </summary>
        private bool reductionGrayscaleCreated;

        /// <summary> 中間データであるエッジ検出済縮小グレースケール画像が作成されているかどうか </summary>
        private bool reductionSobelCreated;

        /// <summary>
        /// 既定のインスタンスを初期化します。
        /// </summary>
        public MatchingImageData() { }

        /// <summary>
        /// リソースを破棄します。
        /// </summary>
        public void Dispose()
        {
            // Only the three derived buffers are owned and freed. Pointers are zeroed so a second
            // Dispose finds nothing to free.
            if (this.grayscale != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeImageData(this.grayscale);
                this.grayscale = IntPtr.Zero;
            }

            if (this.reductionGrayscale != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeImageData(this.reductionGrayscale);
                this.reductionGrayscale = IntPtr.Zero;
            }

            if (this.reductionSobel != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeImageData(this.reductionSobel);
                this.reductionSobel = IntPtr.Zero;
            }

            // ソース画像を解放する権利は無い
            this.srcImage = IntPtr.Zero;
        }

        /// <summary> 画像サイズを取得します。 </summary>
        public Size ImageSize { get { return this.imageSize; } }

        /// <summary> 画像ピクセルフォーマットを取得します。 </summary>
        public JaldanixPixelFormat PixelFormat { get { return this.pixelFormat; } }

        /// <summary> 縮小画像サイズを取得します。 </summary>
        public Size ReductionSize { get { return this.reductionSize; } }

        /// <summary> 縮小画像の倍率を取得します。 </summary>
        public double ReductionScale { get { return this.reductionScale; } }

        /// <summary> ソース画像データポインタを取得します。 </summary>
        public IntPtr SrcImage { get { return this.srcImage; } }

        /// <summary> グレースケール画像データポインタを取得します。 </summary>
        public IntPtr Grayscale
        {
            // Allocation and filling are separate steps, so a new frame of the same size reuses
            // the buffer and is only converted again.
            get 
            {
                // The buffer stays allocated until UpdateImageData frees it on a size or format
                // change, or Dispose runs.
                if (this.grayscale == IntPtr.Zero)
                {
                    // The output format follows the source: Gray16 and Bgr565 get Gray16, Bgr24
                    // stays Bgr24, and every other format, Bgr888 included, gets Gray8.
                    var outputFormat = JaldanixPixelFormat.Gray8;
                    switch (this.pixelFormat)
                    {
                    case JaldanixPixelFormat.Gray16:
                    case JaldanixPixelFormat.Bgr565:
                        outputFormat = JaldanixPixelFormat.Gray16;
                        break;
                    case JaldanixPixelFormat.Bgr24:
                        outputFormat = JaldanixPixelFormat.Bgr24;
                        break;
                    default:
                        break;
                    }
                    this.grayscale = JaldanixCommon.JaldanixAllocImageData(this.ImageSize.Width, this.ImageSize.Height, outputFormat);
                }

                if (!this.grayscaleCreated)
                {
                    // Only Bgr888 sources are converted; any other format is copied unchanged into
                    // the buffer.
                    if (this.PixelFormat == JaldanixPixelFormat.Bgr888)
                    {
                        // Luminance uses the plain conversion call; any other component is mapped
                        // to the native selector and extracted with the Ex variant.
                        if (this.GrayScaleComponent == GrayScaleComponent.Luminance)
                        {
                            JaldanixProcessing.JaldanixTransformRGBtoGray(this.SrcImage, this.grayscale);
                        }
                        else
                        {
                            var component = TilingProperty.ConvertGrayScaleComponent(this.GrayScaleComponent);
                            JaldanixProcessing.JaldanixTransformRGBtoGrayEx(this.SrcImage, this.grayscale, component);
                        }
                    }
                    else
                    {
                        JaldanixCommon.JaldanixCopyImageData(this.SrcImage, this.grayscale);
                    }

                    this.grayscaleCreated = true;
                }

                return this.grayscale;
            }
        }

        /// <summary> 縮小グレースケール画像データポインタを取得します。 </summary>
        public IntPtr ReductionGrayscale
        {
            // Reduced copy of Grayscale at ReductionSize, rebuilt on first use after invalidation.
            // Reading Grayscale here may in turn build the full-resolution image.
            get
            {
                if (this.reductionGrayscale == IntPtr.Zero)
                {
                    var outputFormat = JaldanixPixelFormat.Gray8;
                    switch (this.pixelFormat)
                    {
                    case JaldanixPixelFormat.Gray16:
                    case JaldanixPixelFormat.Bgr565:
                        outputFormat = JaldanixPixelFormat.Gray16;
                        break;
                    case JaldanixPixelFormat.Bgr24:
                        outputFormat = JaldanixPixelFormat.Bgr24;
                        break;
                    default:
                        break;
                    }
                    this.reductionGrayscale = JaldanixCommon.JaldanixAllocImageData(this.ReductionSize.Width, this.ReductionSize.Height, outputFormat);
                }

                if (!this.reductionGrayscaleCreated)
                {
                    // Hermite resampling is used only when the reduced size differs from the
                    // source size; otherwise the grayscale is copied as is.
                    if (this.ImageSize != this.ReductionSize)
                    {
                        // 縮小
                        var src = Utility.MarshalPtrToImageData(this.Grayscale);
                        var dst = Utility.MarshalPtrToImageData(this.reductionGrayscale);

                        // Dimensions, strides and bytes per pixel come from the marshalled image
                        // headers, and the destination's bytes per pixel is used for both sides.
                        ResizeFilter.JaldanixResizeDib(
                            src.Scan0, src.Width, src.Height, (uint)src.Stride,
                            dst.Scan0, dst.Width, dst.Height, (uint)dst.Stride,
                            (uint)dst.BytesPerPixel, ResizeFilter.ResizeFilterMethod.Hermite);
                    }
                    else
                    {
                        JaldanixCommon.JaldanixCopyImageData(this.Grayscale, this.reductionGrayscale);
                    }
                    
                    this.reductionGrayscaleCreated = true;
                }

                return this.reductionGrayscale;
            }
        }

        /// <summary> エッジ検出済画像データポインタを取得します。 </summary>
        public IntPtr ReductionSobel
        {
            // Edge image of the reduced grayscale over its whole area. DetectOverlap compares
            // these when the image type is 0.
            get
            {
                if (this.reductionSobel == IntPtr.Zero)
                {                    
                    // Gray16 and Bgr565 sources get a Gray16 edge buffer; every other format gets
                    // Gray8.
                    var outputFormat = JaldanixPixelFormat.Gray8;
                    switch (this.pixelFormat)
                    {
                    case JaldanixPixelFormat.Gray16:
                    case JaldanixPixelFormat.Bgr565:
                        outputFormat = JaldanixPixelFormat.Gray16;
                        break;
                    default:
                        break;
                    }
                    this.reductionSobel = JaldanixCommon.JaldanixAllocImageData(this.ReductionSize.Width, this.ReductionSize.Height, outputFormat);
                }

                if (!this.reductionSobelCreated)
                {
                    JaldanixProcessing.JaldanixFilteringSobel(this.ReductionGrayscale, this.reductionSobel, new Rectangle(0, 0, this.ReductionSize.Width, this.ReductionSize.Height));
                    this.reductionSobelCreated = true;
                }

                return this.reductionSobel;
            }
        }

        /// <summary> グレースケールタイプを取得します。 </summary>
        private GrayScaleComponent GrayScaleComponent { get { return this.grayscaleComponent; } }

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        /// <param name="image"> 画像データ </param>
        /// <param name="grayscaleComponent"> グレースケールタイプ </param>
        /// <param name="thumbnailResolution"> 検索画像の短辺解像度 </param>
        public void Initilaize(IntPtr image, GrayScaleComponent grayscaleComponent, int thumbnailResolution)
        {
            // UpdateImageData runs first so ImageSize is known when the reduced size is computed.
            // The explicit SetTilingProperty then overrides whatever the first-image path computed
            // from stored values.
            this.UpdateImageData(image);
            this.SetTilingProperty(grayscaleComponent, thumbnailResolution);
        }


        /// <summary>
        /// 初期化を行います。
        /// </summary>
        /// <param name="image"> 画像データ </param>
        /// <param name="grayscaleComponent"> グレースケールタイプ </param>
        /// <param name="reductionScale"> 縮小画像の倍率 </param>
        public void Initilaize(IntPtr image, GrayScaleComponent grayscaleComponent, double reductionScale)
        {
            // Same order as the other overload, but the reduction is given as a scale factor
            // instead of a target resolution.
            this.UpdateImageData(image);
            this.SetTilingProperty(grayscaleComponent, reductionScale);
        }

        /// <summary>
        /// 画像データを入れ替えます。
        /// 画像サイズと、ピクセルフォーマットが同じ画像データのみ入れ替え可能です。
        /// </summary>
        /// <param name="pNewImage"> 入れ替える画像データ </param>
        public void ReplaceImageData(IntPtr pNewImage)
        {
            // Cached derived data and its created flags are left as they are, which holds only
            // when the new buffer has the same content, as in Capture.
            var newImageData = Utility.MarshalPtrToImageData(pNewImage);
            if ((this.ImageSize.Width != newImageData.Width) ||
                (this.ImageSize.Height != newImageData.Height) ||
                (this.PixelFormat != newImageData.PixelFormat))
            {
                // A differing width, height or pixel format is rejected before the pointer
                // changes.
                throw new ArgumentException();
            }

            this.srcImage = pNewImage;
        }

        /// <summary>
        /// 更新を行います。
        /// </summary>
        /// <param name="pNewImage"> 画像データ </param>
        public void UpdateImageData(IntPtr pNewImage)
        {
            // The new source is not copied; only its header is read for size and format.
            var newImageData = Utility.MarshalPtrToImageData(pNewImage);
            // Computed before imageSize is overwritten below, so it compares old against new
            // dimensions.
            var sizeChanged = (this.ImageSize.Width != newImageData.Width) || (this.ImageSize.Height != newImageData.Height);

            // Derived buffers are freed only when a previous source existed and size or format
            // changed; otherwise they are reused and refilled on demand.
            if (this.srcImage != IntPtr.Zero)
            {
                // 画像の形式が一緒かチェック
                if ((this.ImageSize.Width != newImageData.Width) ||
                    (this.ImageSize.Height != newImageData.Height) ||
                    (this.PixelFormat != newImageData.PixelFormat))
                {
                    // 各データを破棄
                    if (this.grayscale != IntPtr.Zero)
                    {
                        JaldanixCommon.JaldanixFreeImageData(this.grayscale);
                        this.grayscale = IntPtr.Zero;
                    }

                    if (this.reductionGrayscale != IntPtr.Zero)
                    {
                        JaldanixCommon.JaldanixFreeImageData(this.reductionGrayscale);
                        this.reductionGrayscale = IntPtr.Zero;
                    }

                    if (this.reductionSobel != IntPtr.Zero)
                    {
                        JaldanixCommon.JaldanixFreeImageData(this.reductionSobel);
                        this.reductionSobel = IntPtr.Zero;
                    }
                }
            }
            
            this.pixelFormat = newImageData.PixelFormat;
            this.imageSize = new Size((int)newImageData.Width, (int)newImageData.Height);
            // All caches are marked stale on every update, since the pixel content is taken as new
            // even when the buffers are kept.
            this.grayscaleCreated = false;
            this.reductionGrayscaleCreated = false;
            this.reductionSobelCreated = false;

            // 初期化していない場合、またはサイズが変わった場合の初期化
            if (this.srcImage == IntPtr.Zero || sizeChanged)
            {
                // On the first image or a size change the reduced size is recomputed from the
                // stored component and resolution. This must follow the size update above because
                // it reads ImageSize.
                this.SetTilingProperty(this.GrayScaleComponent, thumbnailResolution);
            }
            
            // Assigned last so the zero test above identifies the first call.
            this.srcImage = pNewImage;
        }

        /// <summary>
        /// タイリングプロパティを設定します。
        /// </summary>
        /// <param name="newGrayscaleComponent"> グレースケールタイプ </param>
        /// <param name="newThumbnailResolution"> 検索画像の短辺解像度 </param>
        public void SetTilingProperty(GrayScaleComponent newGrayscaleComponent, int newThumbnailResolution)
        {
            // グレースケールタイプが違う場合はグレースケールを再作成
            if (this.PixelFormat == JaldanixPixelFormat.Bgr888)
            {
                // A component change matters only for Bgr888 sources, because other formats are
                // copied rather than converted. All three caches are marked stale since each
                // depends on the grayscale.
                if (this.GrayScaleComponent != newGrayscaleComponent)
                {
                    this.grayscaleCreated = false;
                    this.reductionGrayscaleCreated = false;
                    this.reductionSobelCreated = false;
                }
            }

            // 縮小サイズ算出
            Size newReductionSize = this.ImageSize;
            double newReductionScale = 1;
            // The longer side, or the width when both are equal, is capped at the resolution.
            // Example: 1280x960 with 100 gives scale 100/1280 = 0.078125 and height (int)(960 x
            // 0.078125) = 75, so 100x75; a 90x60 image keeps scale 1 and its own size.
            if (this.ImageSize.Width >= this.ImageSize.Height)
            {
                if (newThumbnailResolution < this.ImageSize.Width)
                {
                    newReductionSize.Width = newThumbnailResolution;
                    newReductionScale = (double)newReductionSize.Width / this.ImageSize.Width;
                    newReductionSize.Height = (int)(this.ImageSize.Height * newReductionScale);
                }
            }
            else
            {
                if (newThumbnailResolution < this.ImageSize.Height)
                {
                    newReductionSize.Height = newThumbnailResolution;
                    newReductionScale = (double)newReductionSize.Height / this.ImageSize.Height;
                    newReductionSize.Width = (int)(this.ImageSize.Width * newReductionScale);
                }
            }

            // 縮小データ作成済みで、縮小サイズが変更になった場合、縮小データを破棄
            if (this.ReductionSize != newReductionSize)
            {
                // A new reduced size frees only the reduced buffers; the full-resolution grayscale
                // keeps its size and its buffer.
                if (this.reductionGrayscale != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeImageData(this.reductionGrayscale);
                    this.reductionGrayscale = IntPtr.Zero;
                    this.reductionGrayscaleCreated = false;
                }

                if (this.reductionSobel != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeImageData(this.reductionSobel);
                    this.reductionSobel = IntPtr.Zero;
                    this.reductionSobelCreated = false;
                }
            }

            // Stored after the comparisons above, which read the old component and reduced size.
            this.grayscaleComponent = newGrayscaleComponent;
            this.thumbnailResolution = newThumbnailResolution;
            this.reductionSize = newReductionSize;
            this.reductionScale = newReductionScale;
        }

        /// <summary>
        /// タイリングプロパティを設定します。
        /// </summary>
        /// <param name="newGrayscaleComponent"> グレースケールタイプ </param>
        /// <param name="newReductionScale"> 検索画像の倍率 </param>
        private void SetTilingProperty(GrayScaleComponent newGrayscaleComponent, double newReductionScale)
        {
            // グレースケールタイプが違う場合はグレースケールを再作成
            if (this.PixelFormat == JaldanixPixelFormat.Bgr888)
            {
                if (this.GrayScaleComponent != newGrayscaleComponent)
                {
                    this.grayscaleCreated = false;
                    this.reductionGrayscaleCreated = false;
                    this.reductionSobelCreated = false;
                }
            }

            // 縮小サイズ算出
            Size newReductionSize = this.ImageSize;
            // The scale is applied to both sides with truncation, e.g. 640x480 at 0.25 gives
            // 160x120.
            newReductionSize.Width = (int)(newReductionSize.Width * newReductionScale);
            newReductionSize.Height = (int)(newReductionSize.Height * newReductionScale);

            // 縮小データ作成済みで、縮小サイズが変更になった場合、縮小データを破棄
            if (this.ReductionSize != newReductionSize)
            {
                if (this.reductionGrayscale != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeImageData(this.reductionGrayscale);
                    this.reductionGrayscale = IntPtr.Zero;
                    this.reductionGrayscaleCreated = false;
                }

                if (this.reductionSobel != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeImageData(this.reductionSobel);
                    this.reductionSobel = IntPtr.Zero;
                    this.reductionSobelCreated = false;
                }
            }

            this.grayscaleComponent = newGrayscaleComponent;
            // The reduced width is stored as the resolution. A later UpdateImageData that changes
            // size then recomputes through the integer overload with that width as the cap.
            this.thumbnailResolution = newReductionSize.Width;
            this.reductionSize = newReductionSize;
            this.reductionScale = newReductionScale;
        }
    }

    /// <summary>
    /// マッチングモジュールを表します。
    /// </summary>
    internal static class MatchingInvoker
    {
        /// <summary>
        ///  オーバーラップ検索を行い、両画像の重複領域を取得します。
        ///  <para> </para>
        ///  非破壊インターフェイス<para> </para>
        ///  引数の baseImage, floatingImage は破壊されません。
        /// </summary>
        /// <param name="baseImage"> ベース画像 </param>
        /// <param name="floatingImage"> 浮遊画像 </param>
        /// <param name="initialFloatingImageOffset"> 初期オフセット</param>
        /// <param name="searchRangePercentage"> 探索範囲の割合 </param>
        /// <param name="tilingPropImageType"> 画像の種類 </param>
        /// <param name="tilingPropEdgeThreshold"> エッジ検出のしきい値 </param>
        /// <param name="tilingPropHorizontalVerticalOnly"> 垂直・水平方向のみか </param>
        /// <param name="floatingImageOffset"> 算出された位置オフセット </param>
        /// <param name="baseImageOverlap"> ベース画像側の重複領域 </param>
        /// <param name="floatingImageOverlap"> 浮遊画像側の重複領域 </param>
        /// <param name="score"> オーバーラップのスコア </param>
        /// <returns> 成功したかどうか </returns>
        public static bool DetectOverlap(
            MatchingImageData baseImage,
            MatchingImageData floatingImage,
            Point initialFloatingImageOffset,
            double searchRangePercentage,
            int tilingPropImageType,
            int tilingPropEdgeThreshold,
            bool tilingPropHorizontalVerticalOnly,
            out Point floatingImageOffset,
            out Rectangle baseImageOverlap,
            out Rectangle floatingImageOverlap,
            out double score)
        {
            // Both images must share pixel format and reduction scale, because one pitch is used
            // to map results for both.
            if (baseImage.PixelFormat != floatingImage.PixelFormat ||
                baseImage.ReductionScale != floatingImage.ReductionScale)
            {
                throw new ArgumentException();
            }

            score = 0.0;
            floatingImageOffset = new Point(0, 0);
            baseImageOverlap = Rectangle.Empty;
            floatingImageOverlap = Rectangle.Empty;

            Logging.TraceLog.WriteLine("DetectOverlap( initialFloatingImageOffset = {0}, searchRangePercentage = {1} )",
                initialFloatingImageOffset, searchRangePercentage);

            // A missing source returns false with zero score and empty rectangles rather than
            // throwing.
            if (baseImage.SrcImage == IntPtr.Zero || floatingImage.SrcImage == IntPtr.Zero)
            {
                return false; // 画像未設定
            }

            // 1ピクセルの距離
            double pitch = baseImage.ReductionScale;

            // Receives a native array of correlation values when the call provides one; it is
            // freed with GlobalFree below. The initial offset is converted into reduced pixels by
            // multiplying with pitch.
            IntPtr detectedOffset = IntPtr.Zero;

            // オフセットは、縮小サイズに合わせる対象
            Point initialOffset = new Point(
                (int)(initialFloatingImageOffset.X * pitch),
                (int)(initialFloatingImageOffset.Y * pitch));
            Point outputOffset = new Point(0, 0);

            // 探索範囲は100%まで
            if (1.0 < searchRangePercentage)
            {
                // Values above 1.0 are clamped so the range never exceeds the smaller reduced
                // image.
                searchRangePercentage = 1.0;
            }

            // 両画像サイズの小さい方を基準に割合を取る
            var baseSize = baseImage.ReductionSize;
            var floatingSize = floatingImage.ReductionSize;
            // The search range is a fraction of the smaller reduced size, e.g. reduced sizes of
            // 100x75 and 1.0 allow shifts of up to 100 by 75 reduced pixels in each direction.
            var searchWidth = (int)(Math.Min(floatingSize.Width, baseSize.Width) * searchRangePercentage);
            var searchHeight = (int)(Math.Min(floatingSize.Height, baseSize.Height) * searchRangePercentage);

            // ソース画像と縮小率から浮遊画像のオフセットを算出
            if (0 == tilingPropImageType)
            {
                // エッジ検出した画像で実行
                var threashold = tilingPropEdgeThreshold;
                // Image type 0 matches Sobel edge images, any other value the reduced grayscale.
                // In both branches the edge threshold is passed as threshold, and the rate is 0.7
                // when only horizontal and vertical shifts are expected, else 0.1.
                var matchingRate = 0.1;
                if (tilingPropHorizontalVerticalOnly)
                {
                    matchingRate = 0.7;
                }

                // A zero return from the native search is treated as failure and leaves the
                // outputs at their defaults.
                if (0 == JaldanixProcessing.JaldanixAutoOverlapDetectNCM(
                    baseImage.ReductionSobel, floatingImage.ReductionSobel, initialOffset,
                    searchWidth, searchHeight, matchingRate, threashold,
                    out outputOffset, out detectedOffset))
                {
                    return false;
                }
            }
            else
            {
                // グレイスケール画像で判定
                var threashold = tilingPropEdgeThreshold;
                var matchingRate = 0.1;
                if (tilingPropHorizontalVerticalOnly)
                {
                    matchingRate = 0.7;
                }

                if (0 == JaldanixProcessing.JaldanixAutoOverlapDetectNCM(
                    baseImage.ReductionGrayscale, floatingImage.ReductionGrayscale, initialOffset,
                    searchWidth, searchHeight, matchingRate, threashold,
                    out outputOffset, out detectedOffset))
                {
                    return false;
                }
            }

            // The score is the highest value in the correlation map and never below 0; if no map
            // is returned the score stays 0.
            if (detectedOffset != IntPtr.Zero)
            {
                // The map covers every candidate shift, so its length is (2 x searchWidth + 1) x
                // (2 x searchHeight + 1), e.g. 201 x 151 = 30351 for a 100 by 75 range.
                var detected = new double[(searchWidth * 2 + 1) * (searchHeight * 2 + 1)];

                // IntPtrからデータを取得する
                System.Runtime.InteropServices.Marshal.Copy(
                    detectedOffset, detected, 0, detected.Length);
                
                score = 0.0;
                for (var i = 0; i < detected.Length; ++i)
                {
                    score = Math.Max(score, detected[i]);
                }

                // 返却された IntPtr は外部で解放可能
                Win32API.Kernel32.GlobalFree(detectedOffset);
            }


            // ベース基準で整理

            Rectangle baseOverlap = new Rectangle(Point.Empty, baseSize);
            // In base coordinates the base image sits at the origin and the floating image at the
            // found offset; their intersection is the overlap, and Intersect yields an empty
            // rectangle when they do not meet.
            Rectangle floatingOverlap = new Rectangle(outputOffset, floatingSize);
            // Dividing by pitch returns to full resolution with truncation, e.g. with pitch
            // 0.078125 a reduced left edge of 20 becomes 256.
            Rectangle overlap = Rectangle.Intersect(baseOverlap, floatingOverlap);

            // 縮小サイズから実サイズに
            baseImageOverlap = new Rectangle(
                (int)(overlap.Left / pitch), (int)(overlap.Top / pitch),
                (int)(overlap.Width / pitch), (int)(overlap.Height / pitch));

            // Shifting by the negative offset expresses the same overlap in floating-image
            // coordinates, e.g. offset (20, 5) moves the overlap's top-left from (20, 5) to (0,
            // 0).
            overlap.Offset(-outputOffset.X, -outputOffset.Y);
            floatingImageOverlap = new Rectangle(
                (int)(overlap.Left / pitch), (int)(overlap.Top / pitch),
                (int)(overlap.Width / pitch), (int)(overlap.Height / pitch));

            // The offset is returned in full-resolution pixels, truncated toward zero.
            floatingImageOffset = new Point(
                (int)(outputOffset.X / pitch), (int)(outputOffset.Y / pitch));

            return true;
        }

        /// <summary>
        /// 重複領域から物理特徴点を算出し、物理特徴点を基点としたFloating側のテンプレートエリア、Base側の探索対象領域を取得します。
        /// <para> </para>
        /// 非破壊インターフェイス<para> </para>
        /// テンプレートエリア算出用の画像データを作成するのに大きな画像の一時領域を確保し、解放しています。
        /// </summary>
        /// <param name="baseImage"> ベース画像 </param>
        /// <param name="floatingImage"> 浮遊画像 </param>
        /// <param name="baseImageOverlap"> ベース画像側の重複領域 </param>
        /// <param name="floatingImageOverlap"> 浮遊画像側の重複領域 </param>
        /// <param name="tilingPropTemplateSize"> テンプレートサイズ </param>
        /// <param name="tilingPropMatchingQuality"> マッチング精度 </param>
        /// <param name="baseImageRect"> ベース画像側のテンプレートエリア </param>
        /// <param name="floatingImageRect"> 浮遊画像側のテンプレートエリア </param>
        /// <returns> 成功したかどうか </returns>
        public static bool SearchTemplateArea(
            MatchingImageData baseImage,
            MatchingImageData floatingImage,
            Rectangle baseImageOverlap,
            Rectangle floatingImageOverlap,
            int tilingPropTemplateSize,
            int tilingPropMatchingQuality,
            out Rectangle baseImageRect,
            out Rectangle floatingImageRect)
        {


            Logging.TraceLog.WriteLine("SearchTemplateArea( baseImageOverlap = {0}, floatingImageOverlap = {1} )", baseImageOverlap, floatingImageOverlap);

            IntPtr pFloatingImageSobel = IntPtr.Zero;

            // The full-resolution Sobel buffer exists only for this call and is released in
            // finally even if Decide throws.
            try
            {
                // 作成するエッジ画像のビット深度を取得
                JaldanixPixelFormat outputPixelFormat = JaldanixPixelFormat.Gray8;
                // Edge buffer depth follows the floating format: 16-bit for Gray16 and Bgr565,
                // 8-bit otherwise.
                switch (floatingImage.PixelFormat)
                {
                case JaldanixPixelFormat.Gray16:
                case JaldanixPixelFormat.Bgr565:
                    outputPixelFormat = JaldanixPixelFormat.Gray16;
                    break;
                default:
                    break;
                }

                // Built from the floating image's full-resolution Grayscale, so the overlaps
                // passed in must be in full-resolution coordinates, as DetectOverlap returns them.
                pFloatingImageSobel = JaldanixCommon.JaldanixAllocImageData(floatingImage.ImageSize.Width, floatingImage.ImageSize.Height, outputPixelFormat);
                JaldanixProcessing.JaldanixFilteringSobel(floatingImage.Grayscale, pFloatingImageSobel, new Rectangle(0, 0, floatingImage.ImageSize.Width, floatingImage.ImageSize.Height));
                Point template;
                // Decide returns 1 on success; the point is the template's top-left in floating
                // coordinates.
                int ret = ImageMatchingTemplateAreaDecider.Decide(pFloatingImageSobel, floatingImageOverlap, tilingPropTemplateSize, tilingPropMatchingQuality, out template);
                floatingImageRect = new Rectangle(template.X, template.Y, tilingPropTemplateSize, tilingPropTemplateSize);
                // The base rectangle is the same point moved by the difference between the two
                // overlaps, e.g. overlaps at (256, 64) and (0, 0) with template point (10, 20)
                // give a base rectangle at (266, 84).
                baseImageRect = new Rectangle(template.X + baseImageOverlap.X - floatingImageOverlap.X, template.Y + baseImageOverlap.Y - floatingImageOverlap.Y, tilingPropTemplateSize, tilingPropTemplateSize);
                // Both rectangles are set even when Decide fails, but only a result of 1 counts as
                // success.
                bool success = (1 == ret);
                return success;
            }
            finally
            {
                if (pFloatingImageSobel != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeImageData(pFloatingImageSobel);
                }
            }
        }

        /// <summary>
        /// 詳細マッチングを行います。
        /// <para> </para>
        /// 非破壊インターフェイス<para> </para>
        /// 引数の baseImage, floatingImage は破壊されません。
        /// </summary>
        /// <param name="baseImage"> ベース画像 </param>
        /// <param name="floatingImage"> 浮遊画像 </param>
        /// <param name="baseImageRect"> ベース画像側のテンプレートエリア </param>
        /// <param name="floatingImageRect"> 浮遊画像側のテンプレートエリア </param>
        /// <param name="tilingPropGrayScaleComponent"> グレースケールタイプ </param>
        /// <param name="matchingPoint"> 補正後の浮遊画像のマッチング座標</param>
        /// <param name="score"> スコア値</param>
        /// <returns> 成功したかどうか </returns>
        public static bool DoDetailMatching(
            MatchingImageData baseImage,
            MatchingImageData floatingImage,
            Rectangle baseImageRect,
            Rectangle floatingImageRect,
            GrayScaleComponent tilingPropGrayScaleComponent,
            out Point matchingPoint,
            out double score)
        {
            // Both images must share pixel format and reduction scale, since the refinement radius
            // is derived from one pitch.
            if (baseImage.PixelFormat != floatingImage.PixelFormat ||
                baseImage.ReductionScale != floatingImage.ReductionScale)
            {
                throw new ArgumentException();
            }

            Logging.TraceLog.WriteLine("DoMatching( baseImageRect = {0}, floatingImageRect = {1} )", baseImageRect, floatingImageRect);

            var retOffset = new Point(0, 0);
            IntPtr detectedOffset = IntPtr.Zero;

            var pitch = baseImage.ReductionScale;

            // The refinement radius is one reduced pixel expressed in full-resolution pixels, e.g.
            // pitch 0.078125 gives (int)12.8 = 12, and pitch 1 gives 1.
            int num = (int)(1.0/ pitch);

            int ret;

            try
            {
                
                double detectedScore = -1.0;

                // Luminance uses the plain NCM call on the source images; other components go
                // through the Ex variant with the mapped selector.
                if (GrayScaleComponent.Luminance == tilingPropGrayScaleComponent)
                {
                    // 輝度
                    ret = JaldanixProcessing.JaldanixPatternMatchingNCM(
                        baseImage.SrcImage, floatingImage.SrcImage,
                        baseImageRect, floatingImageRect, num, 1,
                        out retOffset, out detectedOffset, out detectedScore);
                }
                else
                {
                    // 各成分
                    var tilingComp = TilingProperty.ConvertGrayScaleComponent(tilingPropGrayScaleComponent);
                    ret = JaldanixProcessing.JaldanixPatternMatchingNCMEx(
                        baseImage.SrcImage, floatingImage.SrcImage,
                        baseImageRect, floatingImageRect, num, 1,
                        out retOffset, out detectedOffset, out detectedScore, tilingComp);
                }

                // The returned map holds (2 x num + 1) squared values, e.g. 25 x 25 = 625 for num
                // 12; its maximum, not below 0, becomes the score.
                int len = num * 2 + 1;
                double[] detected = new double[len * len];


                // IntPtrからデータを取得する
                System.Runtime.InteropServices.Marshal.Copy(
                    detectedOffset, detected, 0, detected.Length);

                score = 0.0;
                for (var i = 0; i < detected.Length; ++i)
                {
                    score = Math.Max(score, detected[i]);
                }
            }
            finally
            {
                // The native map is freed whether or not copying it succeeded.
                if (detectedOffset != IntPtr.Zero)
                {
                    // 返却された IntPtr は外部で解放可能
                    Win32API.Kernel32.GlobalFree(detectedOffset);
                }
            }

            // Base rectangle minus floating rectangle is the offset implied by the template
            // placement; adding the refinement gives the floating image's position relative to the
            // base, e.g. (266 - 10 + 1, 84 - 20 - 2) = (257, 62).
            matchingPoint = new Point(
                    baseImageRect.X - floatingImageRect.X + retOffset.X,
                    baseImageRect.Y - floatingImageRect.Y + retOffset.Y);

            // Success only when the native call returned 1; matchingPoint and score are filled
            // either way.
            return 1 == ret;
        }

        /// <summary>
        /// 自動マッチングを行います。
        /// </summary>
        /// <param name="baseImage"> ベース画像</param>
        /// <param name="floatingImage"> 浮遊画像</param>
        /// <param name="initialOffset"> 初期オフセット</param>
        /// <param name="searchRangePercentage"> 探索範囲の割合</param>
        /// <param name="tilingPropImageType"> 画像の種類</param>
        /// <param name="tilingPropEdgeThreshold"> エッジ検出のしきい値</param>
        /// <param name="tilingPropHorizontalVerticalOnly"> 垂直・水平方向のみか</param>
        /// <param name="tilingPropTemplateSize"> テンプレートサイズ </param>
        /// <param name="tilingPropMatchingQuality"> マッチング精度 </param>
        /// <param name="tilingPropGrayScaleComponent"> グレースケールタイプ </param>
        /// <param name="matchingPoint"> 補正後の浮遊画像のマッチング座標 </param>
        /// <param name="score"> スコア値</param>
        /// <returns> 成功したかどうか</returns>
        public static bool DoAutoMatching(
            MatchingImageData baseImage,
            MatchingImageData floatingImage,
            Point initialOffset,
            double searchRangePercentage,
            int tilingPropImageType,
            int tilingPropEdgeThreshold,
            bool tilingPropHorizontalVerticalOnly,
            int tilingPropTemplateSize,
            int tilingPropMatchingQuality,
            GrayScaleComponent tilingPropGrayScaleComponent,
            out Point matchingPoint,
            out double score)
        {
            // Stricter than the stages it calls: full size, pixel format and reduced size must all
            // match.
            if (baseImage.ImageSize != floatingImage.ImageSize ||
                baseImage.PixelFormat != floatingImage.PixelFormat ||
                baseImage.ReductionSize != floatingImage.ReductionSize)
            {
                throw new ArgumentException();
            }

            Logging.TraceLog.WriteLine("DoAutoMatching( initialOffset = {0}, searchRangePercentage = {1} )",
                initialOffset, searchRangePercentage);

            // These stay at their defaults if an earlier stage fails.
            matchingPoint = Point.Empty;
            score = 0.0;

            Point floatingImageOffset;
            Rectangle baseImageOverlap;
            Rectangle floatingImageOverlap;
            double overlapScore;

            // Stage one gives the coarse overlap at full resolution; its score is discarded and
            // only the detail score is returned.
            if (!DetectOverlap(baseImage, floatingImage, initialOffset, searchRangePercentage, 
                tilingPropImageType, tilingPropEdgeThreshold, 
                tilingPropHorizontalVerticalOnly,
                out floatingImageOffset, out baseImageOverlap, out floatingImageOverlap, out overlapScore))
            {
                return false;
            }

            Rectangle baseImageRect;
            Rectangle floatingImageRect;
            // Stage two places the template inside the overlap using a full-resolution edge image.
            if (!SearchTemplateArea(baseImage, floatingImage,
                baseImageOverlap, floatingImageOverlap, tilingPropTemplateSize, tilingPropMatchingQuality,
                out baseImageRect, out floatingImageRect))
            {
                return false;
            }

            // Stage three refines the placement on the source images and yields the final point
            // and score.
            return DoDetailMatching(baseImage, floatingImage,
                baseImageRect, floatingImageRect,
                tilingPropGrayScaleComponent, out matchingPoint, out score);            
        }
    }

    /// <summary>
    /// マッチング用テンプレートエリアを算出するクラス
    /// </summary>
    internal static class ImageMatchingTemplateAreaDecider
    {    
        /// <summary>
        /// マッチング用テンプレートエリアを算出
        /// </summary>
        /// <param name="pSobel"> エッジ検出済画像データ </param>
        /// <param name="overlapRect"> 重複領域 </param>
        /// <param name="templateSize"> テンプレートエリアのサイズ </param>
        /// <param name="quality"> テンプレートエリアの探索処理 </param>
        /// <param name="characteristicsPoint"> 算出した物理特徴点 </param>
        /// <returns> 正常時は 1 </returns>
        public static int Decide(IntPtr pSobel, Rectangle overlapRect, int templateSize, int quality, out Point characteristicsPoint)
        {
            // 重複領域がテンプレートサイズ以下ならば物理特徴点を重複領域の左上とする。
            if (overlapRect.Width <= templateSize || overlapRect.Height <= templateSize)
            {
                // An overlap no wider or no taller than the template leaves no room to search, so
                // its top-left is used and success is reported, e.g. a 30x200 overlap with
                // template size 32.
                characteristicsPoint = overlapRect.Location;
                return 1;
            }

            // Quality 1 uses the search in ImageMatchingTemplateArea; any other value uses the
            // native library search, whose return value is passed through.
            if (1 == quality)
            {
                // 自作マッチング  テンプレートエリア算出             
                return ImageMatchingTemplateArea.SearchTemplateArea(
                    pSobel, overlapRect, templateSize, out characteristicsPoint);
            }

            return JaldanixProcessing.JaldanixSearchTemplateArea(
                pSobel, overlapRect, templateSize, out characteristicsPoint);
        }
    }
}
