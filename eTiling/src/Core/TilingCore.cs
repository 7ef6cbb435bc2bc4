/*
 * Builds tiled composite images from a set of positioned source images. It can make a 2D composite
 * either in one in-memory buffer (Combined) or in strip-split block buffers with a smaller
 * in-memory preview (Divided), and it can make a float height composite from per-image height
 * files. Each image's offset is made relative to the analysed top-left, scaled, and turned into a
 * destination rectangle. The full rectangle list goes to a BlendDistanceImageCreator; once
 * started, one distance image is taken per image in list order and blended into the output
 * together with a mask. Progress is reported per image, TilingImage handlers may claim the
 * in-progress image, cancellation returns a zero pointer, and the memory-check methods
 * trial-allocate the same buffers and free them again.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using MiraTo;
using MiraTo.Imaging;
using MiraTo.Profile;
using static MiraTo.Imaging.ResizeFilter;
using static MiraTo.Imaging.JaldanixCommon;
using static MiraTo.Imaging.JaldanixProcessing;

#endregion

namespace eTiling.Core
{
    /// <summary>
    /// Holds pMaskHeightImage across calls after TileHeightImage, and Dispose frees it. Every other
    /// native buffer this class allocates is freed before the method returns, handed back to the
    /// caller, or left to a TilingImage handler that set ImageHandled.
    /// </summary>
    internal class TilingCore : IDisposable
    {
        /// <summary>
        /// アンダーフローを防止するためのデータ最小値
        /// </summary>
        public const float FloatMinimum = 1.1754944e-38f;

        #region Member

        /// <summary>
        /// 処理する画像配列
        /// </summary>
        private readonly ThumbDibImage[] images;

        /// <summary>
        /// 処理する画像の座標
        /// </summary>
        private readonly Point topleft;

        /// <summary>
        /// 処理する画像の最大サイズ
        /// </summary>
        private readonly Size originMaxSize;

        /// <summary>
        /// エクスポートサイズ
        /// </summary>
        private readonly Size exportSize;

        /// <summary>
        /// エクスポート形式
        /// </summary>
        private readonly JaldanixPixelFormat exportFormat;

        /// <summary>
        /// エクスポートカラーパレット
        /// </summary>
        private ETColorPalette exportColorPalette;

        /// <summary>
        /// リサイズ係数
        /// </summary>
        private readonly double resizeScale;

        /// <summary>
        /// 背景色
        /// </summary>
        private readonly Color backColor;

        /// <summary>
        /// 分散比型
        /// </summary>
        private readonly DivideType divideType;

        /// <summary>
        /// 分割ストリップ高さ
        /// </summary>
        private readonly int divideStripHeight;

        /// <summary>
        /// 分割ストリップ幅
        /// </summary>
        private readonly int divideStripWidth;

        /// <summary>
        /// ブレンド実施の有無
        /// </summary>
        private readonly bool doBlending;

        /// <summary>
        /// 高さタイル画像用のマスク
        /// </summary>
        private IntPtr pMaskHeightImage = IntPtr.Zero;

        #endregion

        #region Public Method

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_images"></param>
        /// <param name="_exportSize"></param>
        /// <param name="_resizeScale"></param>
        /// <param name="_divideType"></param>
        /// <param name="_divideStripWidth"></param>
        /// <param name="_divideStripHeight"></param>
        /// <param name="_doBlending"></param>
        /// <param name="_backColor"></param>
        public TilingCore(ThumbDibImage[] _images, Size _exportSize, double _resizeScale, DivideType _divideType,
                          int _divideStripWidth, int _divideStripHeight, bool _doBlending, Color _backColor)
        {
            // The analysis runs over the same array that is stored in images, so topleft,
            // exportFormat, exportColorPalette and originMaxSize all describe exactly the images
            // that are later tiled. originMaxSize is read only by the memory checks, to size trial
            // buffers for the largest source image.
            this.images = _images;
            ThumbDibAnalyze convertedAnalyze = new ThumbDibAnalyze(this.images);
            // Every placement subtracts this point from an image offset, so an image whose offset
            // equals topleft lands at (0, 0) of the output.
            this.topleft = convertedAnalyze.TopLeft;
            this.exportFormat = convertedAnalyze.PixelFormat;
            this.exportColorPalette = convertedAnalyze.ColorPalette;
            this.originMaxSize = convertedAnalyze.ImageMaxSize;

            // exportSize sets the size of every full-size output and mask buffer, in memory or in
            // blocks. It is taken as given here and is not derived from the images.
            this.exportSize = _exportSize;
            this.resizeScale = _resizeScale;
            this.divideType = _divideType;
            // A strip height outside 1 to exportSize.Height falls back to the full export height.
            // Example: with an export of 5000x4000, a requested height of 0 or 6000 becomes 4000,
            // while 1024 is kept as is.
            if (_divideStripHeight > 0 && _divideStripHeight <= this.exportSize.Height)
            {
                this.divideStripHeight = _divideStripHeight;
            }
            else
            {
                this.divideStripHeight = this.exportSize.Height;
            }
            // Same rule for the strip width. Example: with a 5000-wide export, a width of -1
            // becomes 5000. These two values are read only when allocating block buffers.
            if (_divideStripWidth > 0 && _divideStripWidth <= this.exportSize.Width)
            {
                this.divideStripWidth = _divideStripWidth;
            }
            else
            {
                this.divideStripWidth = this.exportSize.Width;
            }
            // doBlending is passed unchanged as the last argument of every blend call in this
            // class.
            this.doBlending = _doBlending;
            this.backColor = _backColor;
        }

        /// <summary>
        /// Only the height mask is owned here. Images returned by the tiling methods belong to the
        /// caller and are not touched. Zeroing the field makes a second Dispose do nothing.
        /// </summary>
        public void Dispose()
        {
            if (pMaskHeightImage != IntPtr.Zero)
            {
                JaldanixFreeImageData(pMaskHeightImage);
                pMaskHeightImage = IntPtr.Zero;
            }
        }

        #endregion

        #region Event

        /// <summary>
        /// タイリング画像の通知
        /// </summary>
        public event EventHandler<TilingEventArgs> TilingImage;

        #endregion

        #region Field

        /// <summary>
        /// 高さタイル画像用のマスク
        /// Dispose関数でDispose
        /// </summary>
        public IntPtr MaskHeightImage
        {
            // Returns the raw pointer without handing over ownership. It stays valid until the
            // next TileHeightImage call replaces it or Dispose frees it, so a caller must not free
            // it.
            get { return this.pMaskHeightImage; }
        }

        #endregion

        #region Process

        /// <summary>
        /// メモリが十分かどうか
        /// </summary>
        /// <param name="is3D"></param>
        /// <returns></returns>
        public bool IsTileMemoryEnough(bool is3D)
        {
            // Picks the check that matches the tiling TileD2Image would run for the same
            // divideType. is3D matters only for Combined, where it adds the height-tiling check;
            // Divided ignores it, and any other divide type reports false.
            switch (this.divideType)
            {
                case DivideType.Combined:
                    return this.IsTileD2CombinedMemoryEnough(is3D);
                case DivideType.Divided:
                    return this.IsTileD2DividedMemoryEnough();
                default:
                    return false;
            }
        }

        /// <summary>
        /// 2DタイリングBitmap作成
        /// </summary>
        /// <param name="bgw"></param>
        /// <param name="_tableHi"></param>
        /// <returns>重なりを考慮しないタイリングされたBitmap</returns>
        public IntPtr TileD2Image(IBackgroundWorker bgw, int _tableHi, ITilingComplementation tilingComplementation,
            int blendDistanceImageCreatorMaxProcess)
        {
            // The elapsed time is logged in whole seconds by integer division, so 2999 ms is
            // written as 2. The finally block logs it whether the tiling returns an image, returns
            // zero after cancel, or throws.
            int time = Environment.TickCount;
            try
            {
                // Both 2D paths pass this value as the direction argument of every
                // BlendDistanceImageCreator they build; from here it is always 0.
                int distanceMapDirection = 0;

                switch (this.divideType)
                {
                    case DivideType.Combined:
                        return this.TileD2CombinedImage(bgw, distanceMapDirection, _tableHi, tilingComplementation,
                            blendDistanceImageCreatorMaxProcess);
                    case DivideType.Divided:
                        return this.TileD2DividedImage(bgw, distanceMapDirection, _tableHi, blendDistanceImageCreatorMaxProcess);
                    // Only Combined and Divided are handled. Any other value throws before any
                    // buffer is allocated.
                    default:
                        throw new ArgumentException();
                }
            }
            finally
            {
                Logging.TraceLog.WriteLine("TileD2Image() {0} sec", (Environment.TickCount - time) / 1000);
            }
        }

        /// <summary>
        /// 高さタイリングBitmap作成
        /// </summary>
        /// <param name="bgw"></param>
        /// <param name="heightMaps"></param>
        /// <param name="correctDifference"></param>
        /// <returns></returns>
        public IntPtr TileHeightImage(IBackgroundWorker bgw, HeightMapImageInfoTable heightMaps, bool correctDifference,
            ITilingComplementation tilingComplementation, int blendDistanceImageCreatorMaxProcess)
        {
            // Composites the per-image height maps into a float image of exportSize, with the mask
            // kept in pMaskHeightImage after the call. The returned float image belongs to the
            // caller. On cancel the method frees it and returns zero; on an exception it frees it
            // and rethrows.
            TimeMeasurer.WriteComment("Height BlendDistanceImageCreatorMaxProcess = " + blendDistanceImageCreatorMaxProcess.ToString());
            TimeMeasurer.Start("TileHeightImage");

            // The output is allocated before the mask so that, if the mask allocation fails, the
            // output can be freed before throwing.
            IntPtr pOutHeightImageData = JaldanixAllocImageData(this.exportSize.Width, this.exportSize.Height, JaldanixPixelFormat.Float);
            if (pOutHeightImageData == IntPtr.Zero)
            {
                throw new OutOfMemoryException(string.Format("連結結果画像確保NG {0}*{1}", this.exportSize.Width, this.exportSize.Height));
            }
            //アンダーフロー対策初期化
            JaldanixInitFloatImage(pOutHeightImageData, FloatMinimum);
            // Any mask left from an earlier call is freed first, so at most one mask is held at a
            // time. A pointer obtained earlier through MaskHeightImage becomes invalid here.
            if (this.pMaskHeightImage != IntPtr.Zero)
            {
                JaldanixFreeImageData(this.pMaskHeightImage);
                this.pMaskHeightImage = IntPtr.Zero;
            }
            // The mask has the same size as the output and is passed with it to every blend and to
            // the complementation step.
            this.pMaskHeightImage = JaldanixAllocImageData(this.exportSize.Width, this.exportSize.Height, JaldanixPixelFormat.PixelFormat8bppIndexed);
            if (this.pMaskHeightImage == IntPtr.Zero)
            {
                JaldanixFreeImageData(pOutHeightImageData);
                throw new OutOfMemoryException(string.Format("マスク画像確保NG {0}*{1}", this.exportSize.Width, this.exportSize.Height));
            }

            MyFlexibleResizeImageData myResizeImage = null;
            try
            {
                // Height sources are resized only when resizeScale is below 1. The resize buffer
                // is 16bpp gray, to match the 16-bit resize done in ResizeHeightImageSource.
                if (this.resizeScale < 1)
                {
                    myResizeImage = new MyFlexibleResizeImageData(JaldanixPixelFormat.PixelFormat16bppGray, resizeScale);
                }

                // Holds one rectangle per image, in the same order as images. This list feeds the
                // distance image creator and then the complementation step, so its order must
                // match the blend loop.
                List<Rectangle> progressManagedImages = new List<Rectangle>();
                // 生成イメージボード幅、高さは予めわからないため
                // 使用するイメージサイズに合わせて生成
                for (int i = 0; i < images.Length; i++)
                {
                    //表示座標
                    Point offset = this.images[i].Offset;
                    // The offset is made relative to topleft, then scaled and truncated toward
                    // zero. Example: offset (1500, 800), topleft (500, 200) and scale 0.25 give
                    // (1000, 600) and then (250, 150).
                    Point dispLoc = new Point(offset.X - this.topleft.X, offset.Y - this.topleft.Y);
                    Point scaledLoc = new Point((int)(dispLoc.X * this.resizeScale), (int)(dispLoc.Y * this.resizeScale));
                    // The heightMaps entry is looked up by the image object itself. At this point
                    // its width and height are the sizes before resizing, so the rectangle size is
                    // predicted instead of read after the resize.
                    HeightMapImageInfo hmii = heightMaps[this.images[i]];
                    //リサイズイメージサイズ計算
                    Size resizeSize;
                    if (myResizeImage != null)
                    {
                        // Predicts the size that ResizeHeightImageSource will later produce, since
                        // both use GetImageSize with the same scale. Example: 1000x750 at 0.3
                        // gives 300x225.
                        resizeSize = myResizeImage.GetImageSize(hmii.ImageWidth, hmii.ImageHeight);
                    }
                    else
                    {
                        resizeSize = new Size(hmii.ImageWidth, hmii.ImageHeight);
                    }
                    //リサイズイメージサイズで矩形生成
                    progressManagedImages.Add(new Rectangle(scaledLoc, resizeSize));
                }

                // The direction is passed as a literal 0 here. The creator receives every
                // rectangle up front; after Start, the loop takes one distance image per image, so
                // the j-th call pairs with the j-th rectangle.
                using(BlendDistanceImageCreator idic = new BlendDistanceImageCreator(progressManagedImages.ToArray(),
                    0, blendDistanceImageCreatorMaxProcess))
                {
                    idic.Start();
                    for (int j = 0; j < images.Length; j++)
                    {
                        Point locMachine = progressManagedImages[j].Location;
                        HeightMapImageInfo hmii = heightMaps[this.images[j]];
                        // When resizing, the height file is resized and saved first, and
                        // ResizeHeightImageSource rewrites hmii's file name, calibration and size.
                        // The load just below depends on that updated file name to read the
                        // resized data.
                        if (myResizeImage != null)
                        {
                            ResizeHeightImageSource(hmii, myResizeImage);
                        }

                        // Reads the height file from the temporary folder by the entry's file
                        // name. The finally below frees the loaded buffer however the blend ends.
                        IntPtr pHeightImage = JaldanixLoadImageDataFromVim(TemporaryFolder.Path + "\\" + hmii.FileName);
                        IntPtr pDistanceImage = IntPtr.Zero;

                        try
                        {
                            pDistanceImage = idic.GetNextBlendDistanceImage();
                            // Blends at the scaled location using the entry's CalibZ and
                            // RealLowPos. correctDifference is passed as 1 or 0, and the output
                            // and mask are shared by every image.
                            JaldanixBlendDistanceImageFloatS(pOutHeightImageData, this.pMaskHeightImage, pHeightImage,
                                locMachine, pDistanceImage, correctDifference ? 1 : 0, 255,
                                hmii.CalibZ, hmii.RealLowPos, this.doBlending);
                        }
                        finally
                        {
                            JaldanixFreeImageData(pHeightImage);
                            // pDistanceImage stays zero if the call above did not complete, and
                            // this check avoids freeing a zero pointer.
                            if (pDistanceImage != IntPtr.Zero)
                            {
                                JaldanixFreeImageData(pDistanceImage);
                            }
                        }


                        //プログレスバー制御
                        int pos = (j + 1) * 100 / this.images.Length;
                        // Progress is (j + 1) * 100 / count in integer arithmetic, so with 3
                        // images it reports 33, 66 and 100.
                        bgw.ReportProgress(pos);

                        // 中止
                        if (bgw.Canceled)
                        {
                            // Cancel is checked after each image is blended. The creator is
                            // stopped, the float output is freed and zero is returned. The mask
                            // stays in pMaskHeightImage, the using block still disposes the
                            // creator, and the finally disposes the resizer.
                            idic.Terminate();
                            JaldanixFreeImageData(pOutHeightImageData);
                            return IntPtr.Zero;
                        }
                    }
                }
                //補間処理の呼び出し
                if (tilingComplementation != null)
                {
                    // Complementation runs once, after every image is blended and the creator is
                    // disposed. It receives the output, the mask and the same rectangle list used
                    // for blending.
                    tilingComplementation.ComplementHeightImage(pOutHeightImageData, pMaskHeightImage, progressManagedImages);
                }
            }
            catch
            {
                // Any exception frees the float output before rethrowing. The mask remains in the
                // field until the next call or Dispose.
                JaldanixFreeImageData(pOutHeightImageData);
                throw;
            }
            finally
            {
                // The resizer's buffer is released on every exit path, including cancel and
                // exception.
                if (myResizeImage != null)
                {
                    myResizeImage.Dispose();
                }
            }
            // This point is reached only when the loop finished without cancel; the returned float
            // image is then the caller's to free.
            TimeMeasurer.Stop("TileHeightImage");
            return pOutHeightImageData;
        }

        /// <summary>
        /// 連結画像作成
        /// </summary>
        /// <param name="bgw"></param>
        /// <param name="distanceMapDirection"></param>
        /// <param name="tableHi"></param>
        /// <param name="tilingComplementation"></param>
        /// <param name="blendDistanceImageCreatorMaxProcess"></param>
        /// <returns></returns>
        private IntPtr TileD2CombinedImage(IBackgroundWorker bgw, int distanceMapDirection,
            int tableHi, ITilingComplementation tilingComplementation, int blendDistanceImageCreatorMaxProcess)
        {
            // Builds the whole composite in one in-memory buffer of exportSize and exportFormat,
            // with an 8bpp mask. The mask is freed on every exit. The image is returned, or else
            // freed on cancel or exception unless a TilingImage handler set ImageHandled.
            TimeMeasurer.WriteComment("BlendDistanceImageCreatorMaxProcess = " + blendDistanceImageCreatorMaxProcess.ToString());
            Logging.TraceLog.WriteLine("Begin 連結画像タイリング TileD2CombinedImage");
            IntPtr pExportMask = IntPtr.Zero;
            IntPtr pOutImageData = IntPtr.Zero;
            // A single event args object is reused for every notification in this call. A handler
            // that sets ImageHandled at any point therefore keeps the image from being freed on a
            // later cancel or error.
            TilingEventArgs tilingEvent = new TilingEventArgs();
            try
            {
                // The mask is allocated first. If the output allocation then fails, only the mask
                // is left, and the finally frees it.
                pExportMask = JaldanixAllocImageData(this.exportSize.Width, this.exportSize.Height, JaldanixPixelFormat.PixelFormat8bppIndexed);
                if (pExportMask == IntPtr.Zero)
                {
                    Logging.TraceLog.WriteLine("\tマスク画像確保NG {0}*{1}", this.exportSize.Width, this.exportSize.Height);
                    throw new OutOfMemoryException(string.Format("マスク画像確保NG {0}*{1}", this.exportSize.Width, this.exportSize.Height));
                }
                pOutImageData = JaldanixAllocImageData(this.exportSize.Width, this.exportSize.Height, this.exportFormat);
                if (exportColorPalette != null)
                {
                    this.exportColorPalette.CopyToImageData(pOutImageData);
                }
                if (pOutImageData == IntPtr.Zero)
                {
                    Logging.TraceLog.WriteLine("\t出力画像確保NG {0}*{1} {2}", this.exportSize.Width, this.exportSize.Height, this.exportFormat.ToString());
                    throw new OutOfMemoryException(string.Format("出力画像確保NG {0}*{1} {2}", this.exportSize.Width, this.exportSize.Height, this.exportFormat.ToString()));
                }
                // The whole output is filled with backColor, so pixels that no image reaches keep
                // that colour.
                JaldanixFillColor(pOutImageData, this.backColor.R, this.backColor.G, this.backColor.B, new Rectangle(0, 0, this.exportSize.Width, this.exportSize.Height));

                List<Rectangle> progressManagedImages = new List<Rectangle>();

                // There are two branches. Below scale 1, each source is resized with Hermite
                // filtering into a reused buffer before blending. Otherwise each source is blended
                // at its own size, and its position is not scaled.
                if (this.resizeScale < 1)
                {
                    // リサイズあり
                    using (MyFlexibleResizeImageData myResizeImage = new MyFlexibleResizeImageData(this.exportFormat, this.exportColorPalette, this.resizeScale))
                    {
                        // The first pass only computes rectangles, so the creator receives all of
                        // them before any pixel work starts.
                        for (int i = 0; i < this.images.Length; i++)
                        {
                            ThumbDibImage thumb = this.images[i];
                            // GetImageSize truncates and clamps each side to at least 1.
                            // AllocMemory later allocates exactly this size for the same source
                            // dimensions, so the rectangle and the resized pixels agree.
                            Size resizeSize = myResizeImage.GetImageSize(thumb.Width, thumb.Height);

                            //表示座標
                            Point dispLoc = new Point(thumb.Offset.X - this.topleft.X, thumb.Offset.Y - this.topleft.Y);
                            // Uses the same relative-then-scale placement as the height tiling, so
                            // equal offsets land at equal positions in both composites.
                            Point scaledLoc = new Point((int)(dispLoc.X * this.resizeScale), (int)(dispLoc.Y * this.resizeScale));
                            progressManagedImages.Add(new Rectangle(scaledLoc.X, scaledLoc.Y, resizeSize.Width, resizeSize.Height));
                        }//for

                        // The creator receives the direction parameter and the full rectangle
                        // array. It is disposed by the using block on every exit, including the
                        // cancel return.
                        using (BlendDistanceImageCreator idic = new BlendDistanceImageCreator(progressManagedImages.ToArray(),
                            distanceMapDirection, blendDistanceImageCreatorMaxProcess))
                        {


                            // Start is called before the first GetNextBlendDistanceImage, and each
                            // loop pass then takes exactly one distance image.
                            idic.Start();

                            for (int j = 0; j < this.images.Length; j++)
                            {
                                Rectangle dispBounds = progressManagedImages[j];
                                ThumbDibImage thumb = this.images[j];
                                // Keeps the buffer when the source size, or the size it resizes
                                // to, matches the previous image, and otherwise reallocates. A
                                // zero pointer afterwards means the allocation failed.
                                myResizeImage.AllocMemory(thumb.Width, thumb.Height);
                                if (myResizeImage.ImageDataPtr == IntPtr.Zero)
                                {
                                    Logging.TraceLog.WriteLine("\tリサイズ画像確保NG {0}*{1}", myResizeImage.ResizeImageWidth, myResizeImage.ResizeImageHeight);
                                    throw new OutOfMemoryException(string.Format("リサイズ画像確保NG {0}*{1}", myResizeImage.ResizeImageWidth, myResizeImage.ResizeImageHeight));
                                }

                                // The destination descriptor supplies the resize call with the
                                // buffer's Scan0, width, height, stride and bytes per pixel.
                                ImageData dstResize = Utility.MarshalPtrToImageData(myResizeImage.ImageDataPtr);
                                //リサイズイメージ取得
                                IntPtr pImageSource = thumb.GetImageData();
                                IntPtr pDistanceImage = IntPtr.Zero;
                                try
                                {
                                    //取得
                                    pDistanceImage = idic.GetNextBlendDistanceImage();

                                    ImageData srcResize = Utility.MarshalPtrToImageData(pImageSource);
                                    // The source pixels start at Scan0 of the source descriptor,
                                    // while the source width, height and stride passed to the
                                    // resize come from thumb.
                                    IntPtr pResizeSrcImage = srcResize.Scan0;
                                    //リサイズ
                                    JaldanixResizeDib(pResizeSrcImage, thumb.Width, thumb.Height, (uint)thumb.Stride,
                                        dstResize.Scan0, dstResize.Width, dstResize.Height, (uint)dstResize.Stride, (uint)dstResize.BytesPerPixel, ResizeFilterMethod.Hermite);

                                    //ブレンド実行
                                    Point destLoc = dispBounds.Location;
                                    // Sources in 16bpp gray or 48bpp RGB use the 16-bit blend with
                                    // its extra arguments; every other format uses the plain
                                    // blend. The check is on the source format, and the resized
                                    // buffer was created in exportFormat.
                                    if (srcResize.PixelFormat == JaldanixPixelFormat.PixelFormat16bppGray || srcResize.PixelFormat == JaldanixPixelFormat.PixelFormat48bppRgb)
                                    {
                                        JaldanixBlendDistanceImage16bitS(pOutImageData, pExportMask, myResizeImage.ImageDataPtr, destLoc, pDistanceImage, 0, tableHi, 1, 0, 1, 0, this.doBlending);
                                    }
                                    else
                                    {
                                        JaldanixBlendDistanceImageS(pOutImageData, pExportMask, myResizeImage.ImageDataPtr, destLoc, pDistanceImage, 0, tableHi, this.doBlending);
                                    }

                                    //プログレスバー制御
                                    int pos = (j + 1) * 100 / this.images.Length;
                                    // Progress uses the same integer formula as the height tiling;
                                    // with 4 images it reports 25, 50, 75 and 100.
                                    bgw.ReportProgress(pos);

                                    //タイリングイベント
                                    if (TilingImage != null)
                                    {
                                        // The event carries the live output pointer itself and the
                                        // rectangle just blended into it.
                                        tilingEvent.Image = pOutImageData;
                                        tilingEvent.TilingImageBounds = dispBounds;
                                        TilingImage(this, tilingEvent);
                                    }

                                    // 中止
                                    if (bgw.Canceled)
                                    {
                                        // Cancel is checked after each image has been blended and
                                        // reported. The output is freed only if no handler claimed
                                        // it. The mask is freed by the outer finally, and the
                                        // source and distance image by the finally below.
                                        idic.Terminate();
                                        if (!tilingEvent.ImageHandled)
                                        {
                                            JaldanixFreeImageData(pOutImageData);
                                        }
                                        return IntPtr.Zero;
                                    }
                                }
                                finally
                                {
                                    // Runs on every exit from the iteration, including the cancel
                                    // return.
                                    thumb.ReleaseImageData(pImageSource);

                                    if (pDistanceImage != IntPtr.Zero)
                                    {
                                        JaldanixFreeImageData(pDistanceImage);
                                        pDistanceImage = IntPtr.Zero;
                                    }
                                }
                            }//for
                        }
                    }
                }
                else
                {
                    // Without resizing, each rectangle uses the source's own size at its unscaled
                    // relative offset.
                    for (int i = 0; i < this.images.Length; i++)
                    {
                        ThumbDibImage thumb = this.images[i];

                        //表示座標
                        Point dispLoc = new Point(thumb.Offset.X - this.topleft.X, thumb.Offset.Y - this.topleft.Y);
                        Rectangle dispBounds = new Rectangle(dispLoc, thumb.Size);
                        progressManagedImages.Add(dispBounds);
                    }//for

                    using (BlendDistanceImageCreator idic = new BlendDistanceImageCreator(progressManagedImages.ToArray(),
                        distanceMapDirection, blendDistanceImageCreatorMaxProcess))
                    {
                        // Start is called once, before the loop that takes one distance image per
                        // image in rectangle order.
                        idic.Start();

                        for (int j = 0; j < this.images.Length; j++)
                        {
                            Rectangle dispBounds = progressManagedImages[j];
                            ThumbDibImage thumb = this.images[j];

                            Point destLoc = dispBounds.Location;
                            //メタデータ直接参照
                            IntPtr pImageSource = thumb.GetImageData();
                            IntPtr pDistanceImage = IntPtr.Zero;
                            try
                            {
                                //取得
                                pDistanceImage = idic.GetNextBlendDistanceImage();
                                // The format check reads thumb.PixelFormat, because no resized
                                // copy exists in this branch.
                                if (thumb.PixelFormat == JaldanixPixelFormat.PixelFormat16bppGray || thumb.PixelFormat == JaldanixPixelFormat.PixelFormat48bppRgb)
                                {
                                    JaldanixBlendDistanceImage16bitS(pOutImageData, pExportMask, pImageSource, destLoc, pDistanceImage, 0, tableHi, 1, 0, 1, 0, this.doBlending);
                                }
                                else
                                {
                                    JaldanixBlendDistanceImageS(pOutImageData, pExportMask, pImageSource, destLoc, pDistanceImage, 0, tableHi, this.doBlending);
                                }

                                //プログレスバー制御
                                int pos = (j + 1) * 100 / this.images.Length;
                                // Reports the same integer progress after each image.
                                bgw.ReportProgress(pos);

                                //タイリングイベント
                                if (TilingImage != null)
                                {
                                    tilingEvent.Image = pOutImageData;
                                    tilingEvent.TilingImageBounds = dispBounds;
                                    TilingImage(this, tilingEvent);
                                }

                                // 中止
                                if (bgw.Canceled)
                                {
                                    // Same cancel handling as the resize branch: stop the creator,
                                    // free the output unless a handler claimed it, and return
                                    // zero.
                                    idic.Terminate();
                                    if (!tilingEvent.ImageHandled)
                                    {
                                        JaldanixFreeImageData(pOutImageData);
                                    }
                                    return IntPtr.Zero;
                                }
                            }
                            finally
                            {
                                // Releases the source image data on every exit from the iteration.
                                thumb.ReleaseImageData(pImageSource);

                                if (pDistanceImage != IntPtr.Zero)
                                {
                                    JaldanixFreeImageData(pDistanceImage);
                                    pDistanceImage = IntPtr.Zero;
                                }
                            }
                        }//for
                    }
                }
                //補間処理の呼び出し
                if (tilingComplementation != null)
                {
                    // Complementation receives the output, the mask (still alive until the
                    // finally) and the rectangle list. The event then fires once more with the
                    // same args, so TilingImageBounds still holds the last image's rectangle.
                    tilingComplementation.ComplementImage(pOutImageData, pExportMask, progressManagedImages);

                    if (TilingImage != null)
                    {
                        tilingEvent.Image = pOutImageData;
                        TilingImage(this, tilingEvent);
                    }
                }

                return pOutImageData;
            }
            catch
            {
                // An exception frees the output only if it was allocated and not claimed. The mask
                // is left to the finally.
                if (pOutImageData != IntPtr.Zero && !tilingEvent.ImageHandled)
                {
                    JaldanixFreeImageData(pOutImageData);
                }
                throw;
            }
            finally
            {
                // The mask is never returned; it is freed here on success, cancel and exception.
                if (pExportMask != IntPtr.Zero)
                {
                    JaldanixFreeImageData(pExportMask);
                }
                Logging.TraceLog.WriteLine("End 連結画像タイリング TileD2CombinedImage");
            }
        }//func

        /// <summary>
        /// 分散連結画像作成
        /// </summary>
        /// <param name="bgw"></param>
        /// <param name="distanceMapDirection"></param>
        /// <param name="tableHi"></param>
        /// <param name="blendDistanceImageCreatorMaxProcess"></param>
        /// <returns></returns>
        private IntPtr TileD2DividedImage(IBackgroundWorker bgw, int distanceMapDirection,
            int tableHi, int blendDistanceImageCreatorMaxProcess)
        {
            // Builds a full-size export in strip-split block buffers and, alongside it, an
            // in-memory preview whose long side is at most DividedThumbnailLength. Only the block
            // export pointer is returned. The preview reaches callers through TilingImage and is
            // freed at the end unless a handler set ImageHandled.
            Ini profileExport = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileExport.ini"));

            // プレビュー画像の大きさ
            //   DividedThumbnailLength で指定された値の判定基準は長辺
            int thumbnailLength = profileExport.GetValue("Export", "DividedThumbnailLength", 3000);
            // When either side exceeds thumbnailLength (default 3000), the smaller of the two
            // rates scales both sides. Example: an export of 6000x4000 gives rates 0.5 and 0.75,
            // so the preview is 3000x2000 and thumbnailResizeScale is resizeScale * 0.5. When both
            // sides fit, the preview has the export size.
            Size thumbnailSize;
            double thumbnailResizeScale;
            if (this.exportSize.Width > thumbnailLength || this.exportSize.Height > thumbnailLength)
            {
                double resizeRate1 = (double)thumbnailLength / this.exportSize.Width;
                double resizeRate2 = (double)thumbnailLength / this.exportSize.Height;
                // When the two rates are equal, the height branch runs and gives the same result.
                if (resizeRate1 < resizeRate2)
                {
                    //幅で縮小
                    thumbnailSize = new Size((int)(this.exportSize.Width * resizeRate1), (int)(this.exportSize.Height * resizeRate1));
                    thumbnailResizeScale = this.resizeScale * resizeRate1;
                }
                else
                {
                    //高さで縮小
                    thumbnailSize = new Size((int)(this.exportSize.Width * resizeRate2), (int)(this.exportSize.Height * resizeRate2));
                    thumbnailResizeScale = this.resizeScale * resizeRate2;
                }
            }
            else
            {
                thumbnailSize = this.exportSize;
                thumbnailResizeScale = this.resizeScale;
            }

            // The preview mask and preview image are in-memory buffers of the preview size. The
            // outer finally always frees the mask, and frees the image unless a handler claimed
            // it.
            IntPtr pTilingMask = IntPtr.Zero;
            IntPtr pTilingImageData = IntPtr.Zero;
            TilingEventArgs tilingEvent = new TilingEventArgs();
            try
            {
                // The preview mask is allocated before the preview image so that, if the image
                // allocation fails, the finally frees the mask.
                pTilingMask = JaldanixAllocImageData(thumbnailSize.Width, thumbnailSize.Height, JaldanixPixelFormat.PixelFormat8bppIndexed);
                if (pTilingMask == IntPtr.Zero)
                {
                    throw new OutOfMemoryException(string.Format("プレビュー画像用マスク確保NG {0}*{1}", thumbnailSize.Width, thumbnailSize.Height));
                }
                pTilingImageData = JaldanixAllocImageData(thumbnailSize.Width, thumbnailSize.Height, this.exportFormat);
                if (pTilingImageData == IntPtr.Zero)
                {
                    throw new OutOfMemoryException(string.Format("プレビュー画像マスク確保NG {0}*{1}", thumbnailSize.Width, thumbnailSize.Height));
                }
                if (exportColorPalette != null)
                {
                    this.exportColorPalette.CopyToImageData(pTilingImageData);
                }
                // The preview background is filled with backColor across the whole preview size.
                JaldanixFillColor(pTilingImageData, this.backColor.R, this.backColor.G, this.backColor.B, new Rectangle(0, 0, thumbnailSize.Width, thumbnailSize.Height));

                // Below scale 1, each source is resized twice from the same pixels: once at
                // resizeScale for the export and once at thumbnailResizeScale for the preview.
                // Otherwise the source is blended at its own size into the export, and only the
                // preview copy is resized.
                if (this.resizeScale < 1)
                {
                    // リサイズあり
                    using (MyFlexibleResizeImageData myResizeImage = new MyFlexibleResizeImageData(this.exportFormat,
                        this.resizeScale)) //エクスポート
                    {
                        using (MyFlexibleResizeImageData myThumbnailResizeImage = new MyFlexibleResizeImageData(this.exportFormat,
                            thumbnailResizeScale)) //プレビュー
                        {
                            // The strip sizes were clamped in the constructor to the range 1 to
                            // export size, and they are used only for the block allocations.
                            int divideWidth = this.divideStripWidth;
                            int divideHeight = this.divideStripHeight;
                            string gridDataFolder = ApplicationSetting.CombineAppDataFolder("GridData");
                            IntPtr pExportMask = IntPtr.Zero;
                            IntPtr pOutImageData = IntPtr.Zero;
                            try
                            {
                                // The export image and its mask are stored as disk-backed blocks
                                // in the GridData folder, split into strips of the configured
                                // width and height. They are freed with JaldanixFreeBlockImageData, not
                                // JaldanixFreeImageData.
                                pExportMask = JaldanixAllocBlockImageData((uint)this.exportSize.Width, (uint)this.exportSize.Height, divideWidth, divideHeight,
                                    JaldanixPixelFormat.PixelFormat8bppIndexed, gridDataFolder, "Mask");
                                if (pExportMask == IntPtr.Zero)
                                {
                                    throw new OutOfMemoryException(string.Format("マスク確保NG {0}*{1}", divideWidth, divideHeight));
                                }
                                // The block image is created in the same folder and with the same
                                // strip size as the block mask, but with the tag "Back" and in
                                // exportFormat.
                                pOutImageData = JaldanixAllocBlockImageData((uint)this.exportSize.Width, (uint)this.exportSize.Height, divideWidth, divideHeight, this.exportFormat, gridDataFolder, "Back");
                                if (pOutImageData == IntPtr.Zero)
                                {
                                    throw new OutOfMemoryException(string.Format("画像確保NG {0}*{1}", divideWidth, divideHeight));
                                }
                                if (exportColorPalette != null)
                                {
                                    exportColorPalette.CopyToBlockImageData(pOutImageData);
                                }
                                // Every block is filled with backColor before any image is
                                // blended.
                                JaldanixFillColorAllBlockImage(pOutImageData, this.backColor.R, this.backColor.G, this.backColor.B);
                                // These are two parallel rectangle lists, one at export scale and
                                // one at preview scale, both in image order, and each feeds its
                                // own creator.
                                List<Rectangle> progressManagedExportImages = new List<Rectangle>();
                                List<Rectangle> progressManagedThumbnailImages = new List<Rectangle>();

                                for (int i = 0; i < this.images.Length; i++)
                                {
                                    ThumbDibImage thumb = this.images[i];
                                    //表示座標
                                    Point dispLoc = new Point(thumb.Offset.X - this.topleft.X, thumb.Offset.Y - this.topleft.Y);

                                    //リサイズ座標＆サイズ
                                    Size resizeImageSize = myResizeImage.GetImageSize(thumb.Width, thumb.Height);
                                    Point resizeImageLoc = new Point((int)(dispLoc.X * this.resizeScale), (int)(dispLoc.Y * this.resizeScale));
                                    progressManagedExportImages.Add(new Rectangle(resizeImageLoc.X, resizeImageLoc.Y,
                                        resizeImageSize.Width, resizeImageSize.Height));

                                    Size thumbnailResizeImageSize = myThumbnailResizeImage.GetImageSize(thumb.Width, thumb.Height);
                                    // Preview positions apply thumbnailResizeScale directly to the
                                    // relative offset. Example: a relative offset of (1000, 600)
                                    // with resizeScale 0.5 and rate 0.5 gives scale 0.25 and
                                    // position (250, 150).
                                    Point thumbnailResizeImageLoc = new Point((int)(dispLoc.X * thumbnailResizeScale), (int)(dispLoc.Y * thumbnailResizeScale));
                                    progressManagedThumbnailImages.Add(new Rectangle(thumbnailResizeImageLoc.X, thumbnailResizeImageLoc.Y,
                                        thumbnailResizeImageSize.Width, thumbnailResizeImageSize.Height));
                                }

                                // There are two creators, one for each list. The loop takes
                                // exactly one distance image from each per image, which keeps both
                                // in step with the image index.
                                using (BlendDistanceImageCreator idicExport = new BlendDistanceImageCreator(progressManagedExportImages.ToArray(),
                                    distanceMapDirection, blendDistanceImageCreatorMaxProcess))
                                using (BlendDistanceImageCreator idicThumbnail = new BlendDistanceImageCreator(progressManagedThumbnailImages.ToArray(),
                                    distanceMapDirection, blendDistanceImageCreatorMaxProcess))
                                {
                                    // Both creators are started before the loop, and both are
                                    // stopped on cancel.
                                    idicExport.Start();
                                    idicThumbnail.Start();

                                    for (int j = 0; j < this.images.Length; j++)
                                    {
                                        ThumbDibImage thumb = this.images[j];

                                        #region リサイズイメージ取得

                                        //エクスポート画像
                                        myResizeImage.AllocMemory(thumb.Width, thumb.Height);
                                        // Both resize buffers are prepared for this source before
                                        // its pixels are fetched, so an allocation failure throws
                                        // without any source data held.
                                        if (myResizeImage.ImageDataPtr == IntPtr.Zero)
                                        {
                                            throw new OutOfMemoryException(string.Format("リサイズイメージ確保NG {0}*{1}", myResizeImage.ResizeImageWidth, myResizeImage.ResizeImageHeight));
                                        }
                                        ImageData dstResize = Utility.MarshalPtrToImageData(myResizeImage.ImageDataPtr);

                                        //プレビュー画像
                                        myThumbnailResizeImage.AllocMemory(thumb.Width, thumb.Height);
                                        if (myThumbnailResizeImage.ImageDataPtr == IntPtr.Zero)
                                        {
                                            throw new OutOfMemoryException(string.Format("プレビュー画像用リサイズ画像確保NG {0}*{1}", myThumbnailResizeImage.ResizeImageWidth, myThumbnailResizeImage.ResizeImageHeight));
                                        }
                                        ImageData dstThumbnailResize = Utility.MarshalPtrToImageData(myThumbnailResizeImage.ImageDataPtr);

                                        //リサイズイメージ取得
                                        IntPtr pImageSource = thumb.GetImageData();//メタデータ直接参照
                                        try
                                        {
                                            ImageData srcResize = Utility.MarshalPtrToImageData(pImageSource);
                                            // This Scan0 is the input for both resize calls made
                                            // for this image.
                                            IntPtr pResizeSrcImage = srcResize.Scan0;

                                            //リサイズ
                                            JaldanixResizeDib(pResizeSrcImage, thumb.Width, thumb.Height, (uint)thumb.Stride,
                                                dstResize.Scan0, dstResize.Width, dstResize.Height, (uint)dstResize.Stride, (uint)dstResize.BytesPerPixel, ResizeFilterMethod.Hermite);

                                            #endregion

                                            #region エクスポート画像生成

                                            // The export blend uses the Ex variant for every pixel
                                            // format and writes into the block image and the block
                                            // mask.
                                            Rectangle destRect = progressManagedExportImages[j];
                                            Point destLoc = destRect.Location;
                                            IntPtr pDistanceImage = IntPtr.Zero;
                                            try
                                            {
                                                //エクスポート画像生成
                                                pDistanceImage = idicExport.GetNextBlendDistanceImage();

                                                //ブレンド実行
                                                JaldanixBlendDistanceImageExS(pOutImageData, pExportMask, myResizeImage.ImageDataPtr, destLoc, pDistanceImage, 0, tableHi, this.doBlending);
                                            }
                                            finally
                                            {
                                                // The export distance image is freed once its blend
                                                // is done, before the preview step fetches its own.
                                                if (pDistanceImage != IntPtr.Zero)
                                                {
                                                    JaldanixFreeImageData(pDistanceImage);
                                                }
                                            }

                                            #endregion

                                            #region サムネイル画像生成
                                            // The preview copy is resized from the original source
                                            // pixels, not from the export-scale copy.
                                            IntPtr pThumbnailDistanceImage = IntPtr.Zero;
                                            try
                                            {
                                                //リサイズ
                                                JaldanixResizeDib(pResizeSrcImage, thumb.Width, thumb.Height, (uint)thumb.Stride,
                                                    dstThumbnailResize.Scan0, dstThumbnailResize.Width, dstThumbnailResize.Height,
                                                    (uint)dstThumbnailResize.Stride, (uint)dstThumbnailResize.BytesPerPixel, ResizeFilterMethod.Hermite);

                                                //サムネイル画像生成
                                                destRect = progressManagedThumbnailImages[j];
                                                destLoc = destRect.Location;

                                                // 距離画像取得
                                                pThumbnailDistanceImage = idicThumbnail.GetNextBlendDistanceImage();

                                                //ブレンド実行
                                                if (srcResize.PixelFormat == JaldanixPixelFormat.PixelFormat16bppGray || srcResize.PixelFormat == JaldanixPixelFormat.PixelFormat48bppRgb)
                                                {
                                                    // 16-bit gray and 48bpp RGB sources use the 16-bit
                                                    // blend into the in-memory preview and preview mask;
                                                    // other formats use the plain blend below.
                                                    JaldanixBlendDistanceImage16bitS(pTilingImageData, pTilingMask, myThumbnailResizeImage.ImageDataPtr, destLoc, pThumbnailDistanceImage, 0, tableHi, 1, 0, 1, 0, this.doBlending);
                                                }
                                                else
                                                {
                                                    JaldanixBlendDistanceImageS(pTilingImageData, pTilingMask, myThumbnailResizeImage.ImageDataPtr, destLoc, pThumbnailDistanceImage, 0, tableHi, this.doBlending);
                                                }
                                            }
                                            finally
                                            {
                                                if (pThumbnailDistanceImage != IntPtr.Zero)
                                                {
                                                    JaldanixFreeImageData(pThumbnailDistanceImage);
                                                }
                                            }

                                            #endregion

                                            //プログレスバー制御
                                            int pos = (j + 1) * 100 / this.images.Length;
                                            // Progress is reported once per image, after both the
                                            // export blend and the preview blend.
                                            bgw.ReportProgress(pos);

                                            //タイリングイベント
                                            if (TilingImage != null)
                                            {
                                                // The event reports the preview image with its
                                                // preview-scale rectangle, never the block export.
                                                tilingEvent.Image = pTilingImageData;
                                                tilingEvent.TilingImageBounds = progressManagedThumbnailImages[j];
                                                TilingImage(this, tilingEvent);
                                            }

                                            //中止確認、中止
                                            if (bgw.Canceled)
                                            {
                                                // On cancel, the block export is freed and so is the
                                                // preview unless claimed. Zeroing pTilingImageData
                                                // keeps the outer finally from freeing it a second
                                                // time. The block mask is freed by the inner
                                                // finally.
                                                idicExport.Terminate();
                                                idicThumbnail.Terminate();
                                                JaldanixFreeBlockImageData(pOutImageData);
                                                if (!tilingEvent.ImageHandled)
                                                {
                                                    JaldanixFreeImageData(pTilingImageData);
                                                    pTilingImageData = IntPtr.Zero;
                                                }
                                                return IntPtr.Zero;
                                            }
                                        }
                                        finally
                                        {
                                            // Releases the source on every exit from the
                                            // iteration, cancel included.
                                            thumb.ReleaseImageData(pImageSource);
                                        }
                                    }
                                }

                                // On success, the block export is handed to the caller. The
                                // preview is then freed by the outer finally unless a handler
                                // claimed it.
                                return pOutImageData;
                            }
                            catch
                            {
                                // An exception frees the block export and rethrows, and the outer
                                // catch then deals with the preview.
                                if (pOutImageData != IntPtr.Zero)
                                {
                                    JaldanixFreeBlockImageData(pOutImageData);
                                }
                                throw;
                            }
                            finally
                            {
                                // The block mask is freed on every exit from this branch.
                                JaldanixFreeBlockImageData(pExportMask);
                            }
                        }
                    }
                }
                else
                {
                    // In this branch, pOutIdealImageData holds the full-size block mask tagged
                    // "Mask" and pThumbnailImageData holds the full-size block image tagged
                    // "Back". The preview is still drawn into pTilingImageData.
                    int divideStripWidth1 = this.divideStripWidth;
                    int divideStripHeight1 = this.divideStripHeight;
                    string gridDataFolder1 = ApplicationSetting.CombineAppDataFolder("GridData");

                    IntPtr pOutIdealImageData = IntPtr.Zero;
                    IntPtr pThumbnailImageData = IntPtr.Zero;
                    using (MyFlexibleResizeImageData myThumbnailResizeImage = new MyFlexibleResizeImageData(this.exportFormat,
                        thumbnailResizeScale))
                    {
                        try
                        {

                            pOutIdealImageData = JaldanixAllocBlockImageData((uint)this.exportSize.Width, (uint)this.exportSize.Height,
                                divideStripWidth1, divideStripHeight1, JaldanixPixelFormat.PixelFormat8bppIndexed, gridDataFolder1, "Mask");
                            if (pOutIdealImageData == IntPtr.Zero)
                            {
                                throw new OutOfMemoryException(string.Format("マスク確保NG {0}*{1}", divideStripWidth1, divideStripHeight1));
                            }
                            pThumbnailImageData = JaldanixAllocBlockImageData((uint)this.exportSize.Width, (uint)this.exportSize.Height,
                                divideStripWidth1, divideStripHeight1, this.exportFormat, gridDataFolder1, "Back");
                            if (pThumbnailImageData == IntPtr.Zero)
                            {
                                throw new OutOfMemoryException(string.Format("画像確保NG {0}*{1}", divideStripWidth1, divideStripHeight1));
                            }
                            if (exportColorPalette != null)
                            {
                                this.exportColorPalette.CopyToBlockImageData(pThumbnailImageData);
                            }
                            JaldanixFillColorAllBlockImage(pThumbnailImageData, this.backColor.R, this.backColor.G, this.backColor.B);

                            // progressManagedImages holds the unscaled export rectangles;
                            // progressManagedIdealImages holds the preview-scale rectangles sized
                            // by GetImageSize.
                            List<Rectangle> progressManagedImages = new List<Rectangle>();
                            List<Rectangle> progressManagedIdealImages = new List<Rectangle>();

                            for (int i = 0; i < this.images.Length; i++)
                            {
                                ThumbDibImage thumb = this.images[i];
                                Point dispLoc = new Point(thumb.Offset.X - this.topleft.X, thumb.Offset.Y - this.topleft.Y);
                                progressManagedImages.Add(new Rectangle(dispLoc, thumb.Size));

                                Size thumbnailResizeImageSize = myThumbnailResizeImage.GetImageSize(thumb.Width, thumb.Height);
                                Point thumbnailResizeImageLoc = new Point((int)(dispLoc.X * thumbnailResizeScale), (int)(dispLoc.Y * thumbnailResizeScale));
                                progressManagedIdealImages.Add(new Rectangle(thumbnailResizeImageLoc, thumbnailResizeImageSize));
                            }

                            // idicThumbnail serves the export rectangles and idicIdeal serves the
                            // preview rectangles. One distance image is taken from each per image.
                            using (BlendDistanceImageCreator idicThumbnail = new BlendDistanceImageCreator(progressManagedImages.ToArray(),
                                distanceMapDirection, blendDistanceImageCreatorMaxProcess))
                            using (BlendDistanceImageCreator idicIdeal = new BlendDistanceImageCreator(progressManagedIdealImages.ToArray(),
                                distanceMapDirection, blendDistanceImageCreatorMaxProcess))
                            {
                                idicThumbnail.Start();
                                idicIdeal.Start();

                                for (int i = 0; i < this.images.Length; i++)
                                {
                                    ThumbDibImage thumb = this.images[i];

                                    //リサイズイメージ取得
                                    myThumbnailResizeImage.AllocMemory(thumb.Width, thumb.Height);
                                    // A zero buffer after AllocMemory means the preview resize
                                    // buffer could not be allocated, and the method throws before
                                    // fetching the source.
                                    if (myThumbnailResizeImage.ImageDataPtr == IntPtr.Zero)
                                    {
                                        throw new OutOfMemoryException(string.Format("レビュー画像用リサイズ画像確保NG {0}*{1}",
                                            myThumbnailResizeImage.ResizeImageWidth, myThumbnailResizeImage.ResizeImageHeight));
                                    }
                                    ImageData dstThumbnailResize = Utility.MarshalPtrToImageData(myThumbnailResizeImage.ImageDataPtr);

                                    IntPtr imageSource = thumb.GetImageData();//メタデータ直接参照
                                    try
                                    {
                                        // The source is blended at its own size and at its
                                        // unscaled relative offset into the block export, using
                                        // the Ex blend.
                                        Rectangle destRect = progressManagedImages[i];
                                        Point destLoc = destRect.Location;
                                        IntPtr pDistanceImage = IntPtr.Zero;
                                        try
                                        {
                                            //プレビュー画像
                                            pDistanceImage = idicThumbnail.GetNextBlendDistanceImage();

                                            //ブレンド実行
                                            JaldanixBlendDistanceImageExS(pThumbnailImageData, pOutIdealImageData, imageSource,
                                                destLoc, pDistanceImage, 0, tableHi, this.doBlending);
                                        }
                                        finally
                                        {
                                            if (pDistanceImage != IntPtr.Zero)
                                            {
                                                JaldanixFreeImageData(pDistanceImage);
                                            }
                                        }
                                        //理想サムネイル画像
                                        //リサイズ
                                        IntPtr pThumbnailDistanceImage = IntPtr.Zero;
                                        try
                                        {
                                            // The preview resize reads the same source pixels as
                                            // the export step; only the target rectangle and the
                                            // distance image differ.
                                            ImageData dstResize = Utility.MarshalPtrToImageData(imageSource);
                                            JaldanixResizeDib(dstResize.Scan0, thumb.Width, thumb.Height, (uint)thumb.Stride,
                                                dstThumbnailResize.Scan0, dstThumbnailResize.Width, dstThumbnailResize.Height,
                                                (uint)dstThumbnailResize.Stride, (uint)dstThumbnailResize.BytesPerPixel, ResizeFilterMethod.Hermite);

                                            //ブレンド実行
                                            destRect = progressManagedIdealImages[i];
                                            destLoc = destRect.Location;

                                            //プレビュー画像
                                            pThumbnailDistanceImage = idicIdeal.GetNextBlendDistanceImage();

                                            //ブレンド実行
                                            if (dstResize.PixelFormat == JaldanixPixelFormat.PixelFormat16bppGray || dstResize.PixelFormat == JaldanixPixelFormat.PixelFormat48bppRgb)
                                            {
                                                // pTilingImageData and pTilingMask are the in-memory
                                                // preview buffers allocated at the top of the
                                                // method. The 16-bit or plain blend is chosen from
                                                // the source format.
                                                JaldanixBlendDistanceImage16bitS(pTilingImageData, pTilingMask, myThumbnailResizeImage.ImageDataPtr, destLoc, pThumbnailDistanceImage, 0, tableHi, 1, 0, 1, 0, this.doBlending);
                                            }
                                            else
                                            {
                                                JaldanixBlendDistanceImageS(pTilingImageData, pTilingMask, myThumbnailResizeImage.ImageDataPtr, destLoc, pThumbnailDistanceImage, 0, tableHi, this.doBlending);
                                            }
                                        }
                                        finally
                                        {
                                            if (pThumbnailDistanceImage != IntPtr.Zero)
                                            {
                                                JaldanixFreeImageData(pThumbnailDistanceImage);
                                            }
                                        }

                                        //プログレスバー制御
                                        int pos = (i + 1) * 100 / this.images.Length;
                                        // The same integer progress formula is used, indexed by i
                                        // in this branch.
                                        bgw.ReportProgress(pos);

                                        //タイリングイベント
                                        if (TilingImage != null)
                                        {
                                            // As in the resize branch, handlers see the preview
                                            // and its preview-scale rectangle.
                                            tilingEvent.Image = pTilingImageData;
                                            tilingEvent.TilingImageBounds = progressManagedIdealImages[i];
                                            TilingImage(this, tilingEvent);
                                        }

                                        //中止確認、中止
                                        if (bgw.Canceled)
                                        {
                                            // Cancel stops both creators, frees the block export,
                                            // frees the preview unless claimed, and returns zero.
                                            // The block mask is freed by the finally below.
                                            idicThumbnail.Terminate();
                                            idicIdeal.Terminate();
                                            JaldanixFreeBlockImageData(pThumbnailImageData);
                                            if (!tilingEvent.ImageHandled)
                                            {
                                                JaldanixFreeImageData(pTilingImageData);
                                                pTilingImageData = IntPtr.Zero;
                                            }
                                            return IntPtr.Zero;
                                        }
                                    }
                                    finally
                                    {
                                        thumb.ReleaseImageData(imageSource);
                                    }
                                }
                            }

                            // The block image is handed to the caller on success.
                            return pThumbnailImageData;
                        }
                        catch
                        {
                            if (pThumbnailImageData != IntPtr.Zero)
                            {
                                JaldanixFreeBlockImageData(pThumbnailImageData);
                            }
                            throw;
                        }
                        finally
                        {
                            // The block mask is freed on every exit from this branch.
                            JaldanixFreeBlockImageData(pOutIdealImageData);
                        }
                    }
                }
            }
            catch
            {
                // A failure anywhere frees the preview unless claimed. Zeroing the pointer keeps
                // the finally from freeing it again.
                if (pTilingImageData != IntPtr.Zero && !tilingEvent.ImageHandled)
                {
                    JaldanixFreeImageData(pTilingImageData);
                    pTilingImageData = IntPtr.Zero;
                }
                throw;
            }
            finally
            {
                // The preview mask is freed on every path. The preview image is freed unless an
                // event handler has claimed it.
                JaldanixFreeImageData(pTilingMask);
                if (pTilingImageData != IntPtr.Zero && !tilingEvent.ImageHandled)
                {
                    JaldanixFreeImageData(pTilingImageData);
                }
            }
        }

        #endregion

        #region Helper

        /// <summary>
        /// 高さ元画像のリサイズ画像保存
        /// </summary>
        /// <param name="hmii"></param>
        /// <param name="myResizeHeightImage"></param>
        private static void ResizeHeightImageSource(HeightMapImageInfo hmii, MyFlexibleResizeImageData myResizeHeightImage)
        {
            // Resizes one height file to the resizer's scale and saves it beside the original. It
            // then rewrites hmii to describe the new file: its name, CalibX and CalibY divided by
            // the scale, and the resized width and height.
            myResizeHeightImage.AllocMemory(hmii.ImageWidth, hmii.ImageHeight);
            if (myResizeHeightImage.ImageDataPtr == IntPtr.Zero)
            {
                throw new OutOfMemoryException(string.Format("リサイズ画像確保 {0}*{1}", myResizeHeightImage.ResizeImageWidth, myResizeHeightImage.ResizeImageHeight));
            }
            //リサイズイメージ
            ImageData dstResize = Utility.MarshalPtrToImageData(myResizeHeightImage.ImageDataPtr);

            // The original file is read from the temporary folder by the entry's current file
            // name.
            string pFile = TemporaryFolder.Path + "\\" + hmii.FileName;
            IntPtr orgImage = JaldanixLoadImageDataFromVim(pFile);
            ImageData srcResize = Utility.MarshalPtrToImageData(orgImage);
            // A 16-bit resize from the loaded original into the resizer's buffer. Both strides are
            // halved before being passed.
            JaldanixResizeImage16(srcResize.Scan0, srcResize.Width, srcResize.Height, (uint)srcResize.Stride / 2,
                dstResize.Scan0, dstResize.Width, dstResize.Height, (uint)dstResize.Stride / 2, 1);

            // The new name is the original base name with an apostrophe before .vim, so h01.vim
            // becomes h01'.vim in the same temporary folder.
            string pNewFile = TemporaryFolder.Path + "\\" + Path.GetFileNameWithoutExtension(pFile) + "'.vim";
            JaldanixSaveImageDataToVim(myResizeHeightImage.ImageDataPtr, pNewFile);
            // The loaded original is freed only after the save. The resized buffer stays in the
            // resizer so the next image can reuse it.
            JaldanixFreeImageData(orgImage);
            
            //ヒープインフォーメーションの修正(リサイズ情報にあわせる)
            hmii.FileName = Path.GetFileName(pNewFile);
            // Calibration is divided by the scale, so CalibX 2.0 at scale 0.5 becomes 4.0.
            hmii.CalibX = hmii.CalibX / myResizeHeightImage.ResizeScale;
            hmii.CalibY = hmii.CalibY / myResizeHeightImage.ResizeScale;
            // The width and height come from the destination descriptor, so they match the saved
            // file.
            hmii.ImageWidth = (int)dstResize.Width;
            hmii.ImageHeight = (int)dstResize.Height;
        }

        /// <summary>
        /// 連結画像を作るとき
        /// メモリが足りない場合はfalse
        /// </summary>
        /// <param name="withHeightTiling"></param>
        /// <returns></returns>
        private bool IsTileD2CombinedMemoryEnough(bool withHeightTiling)
        {
            // Trial-allocates, in order: the export mask, the export image, a buffer of the
            // largest source size, a resized buffer of the largest source when resizeScale is
            // below 1, and a margin block. The first failure returns false. The finally frees
            // everything, so the check leaves nothing allocated.
            Logging.TraceLog.WriteLine("Begin メモリ確保チェック IsTileD2CombinedMemoryEnough");
            IntPtr pExportMaskImage = IntPtr.Zero;
            IntPtr pOutImageData = IntPtr.Zero;
            IntPtr pOrgPixcelData = IntPtr.Zero;
            IntPtr pMyResizeImagePixelData = IntPtr.Zero;
            try
            {
                pExportMaskImage = JaldanixAllocImageData(this.exportSize.Width, this.exportSize.Height, JaldanixPixelFormat.PixelFormat8bppIndexed);
                if (pExportMaskImage == IntPtr.Zero)
                {
                    Logging.TraceLog.WriteLine("\tマスク画像確保NG {0}*{1}", this.exportSize.Width, this.exportSize.Height);
                    return false;// 確保できず
                }

                pOutImageData = JaldanixAllocImageData(this.exportSize.Width, this.exportSize.Height, this.exportFormat);
                if (pOutImageData == IntPtr.Zero)
                {
                    Logging.TraceLog.WriteLine("\t出力画像確保NG {0}*{1} {2}", this.exportSize.Width, this.exportSize.Height, this.exportFormat.ToString());
                    return false;// 確保できず
                }

                // Sized by originMaxSize in exportFormat, with top-left origin and the Multiple4
                // memory mode as passed.
                pOrgPixcelData = JaldanixAllocImageDataEx(this.originMaxSize.Width, this.originMaxSize.Height, this.exportFormat,
                    Origin.OriginTopLeft, MemMode.PointerMultiple4Mode);
                if (pOrgPixcelData == IntPtr.Zero)
                {
                    Logging.TraceLog.WriteLine("\tタイリング画像確保NG {0}*{1}", this.originMaxSize.Width, this.originMaxSize.Height);
                    return false;// 確保できず
                }

                if (this.resizeScale < 1)
                {
                    // Mirrors GetImageSize for the largest source. Example: 4000x3000 at 0.25
                    // gives 1000x750, and any side that truncates to 0 becomes 1.
                    int outResizeImageWidth = Math.Max((int)(this.originMaxSize.Width * this.resizeScale), 1);
                    int outResizeImageHeight = Math.Max((int)(this.originMaxSize.Height * this.resizeScale), 1);
                    pMyResizeImagePixelData = JaldanixAllocImageDataEx(outResizeImageWidth, outResizeImageHeight,
                        this.exportFormat, Origin.OriginTopLeft, MemMode.PointerMultiple4Mode);
                    if (pMyResizeImagePixelData == IntPtr.Zero)
                    {
                        Logging.TraceLog.WriteLine("\tリサイズ画像確保NG {0}*{1}", outResizeImageWidth, outResizeImageHeight);
                        return false;// 確保できず
                    }
                }

                //最大画像を拡大処理し保持するのに十分なメモリがあるか
                IntPtr pMargin = IntPtr.Zero;
                try
                {
                    try
                    {
                        // The margin is width * height * 8 bytes of the largest source, so
                        // 4000x3000 needs 96,000,000 bytes. An exception from AllocHGlobal is
                        // turned into a false result.
                        pMargin = Marshal.AllocHGlobal(this.originMaxSize.Width * this.originMaxSize.Height * 8);
                    }
                    catch
                    {
                        Logging.TraceLog.WriteLine("\tマージン確保NG {0}", this.originMaxSize.Width * this.originMaxSize.Height * 8);
                        return false;// 確保できず
                    }

                    if (withHeightTiling)
                    {
                        // The height check runs while every buffer above, margin included, is
                        // still held, because the finally blocks run only after it returns. It
                        // therefore tests the 2D and height buffers together.
                        return IsTileHeightMemoryEnough();
                    }

                    return true;
                }
                finally
                {
                    if (pMargin != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(pMargin);
                    }
                }
            }
            finally
            {
                if (pExportMaskImage != IntPtr.Zero)
                {
                    JaldanixFreeImageData(pExportMaskImage);
                }
                if (pOutImageData != IntPtr.Zero)
                {
                    JaldanixFreeImageData(pOutImageData);
                }
                if (pOrgPixcelData != IntPtr.Zero)
                {
                    JaldanixFreeImageData(pOrgPixcelData);
                }
                if (pMyResizeImagePixelData != IntPtr.Zero)
                {
                    JaldanixFreeImageData(pMyResizeImagePixelData);
                }
                Logging.TraceLog.WriteLine("End メモリ確保チェック IsTileD2CombinedMemoryEnough");
            }
        }

        /// <summary>
        /// 分散画像を作るとき
        /// メモリが足りない場合はfalse
        /// </summary>
        /// <returns></returns>
        private bool IsTileD2DividedMemoryEnough()
        {
            // Repeats the allocations of TileD2DividedImage: preview mask and image, a
            // preview-scale resize buffer, the block mask and block image, the largest source, the
            // export-scale resize buffer when resizeScale is below 1, and a bottom-left buffer of
            // the largest source. The first failure returns false, and the finally frees
            // everything.
            Logging.TraceLog.WriteLine("Begin メモリ確保チェック IsTileD2DividedMemoryEnough");
            Ini profileExport = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileExport.ini"));
            // プレビュー画像の大きさ
            //   DividedThumbnailLength で指定された値の判定基準は長辺
            int thumbnailLength = profileExport.GetValue("Export", "DividedThumbnailLength", 3000);
            Size thumbnailSize;
            double thumbnailResizeScale;
            // The preview sizing here repeats the one in TileD2DividedImage so that the trial
            // buffers match. The two must be changed together.
            if (this.exportSize.Width > thumbnailLength || this.exportSize.Height > thumbnailLength)
            {
                double resizeRate1 = (double)thumbnailLength / this.exportSize.Width;
                double resizeRate2 = (double)thumbnailLength / this.exportSize.Height;
                if (resizeRate1 < resizeRate2)
                {
                    //幅で縮小
                    thumbnailSize = new Size((int)(this.exportSize.Width * resizeRate1), (int)(this.exportSize.Height * resizeRate1));
                    thumbnailResizeScale = this.resizeScale * resizeRate1;
                }
                else
                {
                    //高さで縮小
                    thumbnailSize = new Size((int)(this.exportSize.Width * resizeRate2), (int)(this.exportSize.Height * resizeRate2));
                    thumbnailResizeScale = this.resizeScale * resizeRate2;
                }
            }
            else
            {
                thumbnailSize = this.exportSize;
                thumbnailResizeScale = this.resizeScale;
            }

            IntPtr pTilingMask = IntPtr.Zero;
            IntPtr pTilingImageData = IntPtr.Zero;
            IntPtr pMyThumbnailResizeImagePixelData = IntPtr.Zero;
            IntPtr pExportMask = IntPtr.Zero;
            IntPtr pOutImageData = IntPtr.Zero;
            IntPtr pOrgPixcelData = IntPtr.Zero;
            IntPtr pMyResizeImagePixelData = IntPtr.Zero;
            try
            {
                pTilingMask = JaldanixAllocImageData(thumbnailSize.Width, thumbnailSize.Height, JaldanixPixelFormat.PixelFormat8bppIndexed);
                if (pTilingMask == IntPtr.Zero)
                {
                    Logging.TraceLog.WriteLine("プレビュー画像用マスク確保NG {0}*{1}", thumbnailSize.Width, thumbnailSize.Height);
                    return false;// 確保できず
                }
                pTilingImageData = JaldanixAllocImageData(thumbnailSize.Width, thumbnailSize.Height, this.exportFormat);
                if (pTilingImageData == IntPtr.Zero)
                {
                    Logging.TraceLog.WriteLine("プレビュー画像マスク確保NG {0}*{1}", thumbnailSize.Width, thumbnailSize.Height);
                    return false;// 確保できず
                }

                // The preview-scale resize buffer is tried whatever the value of resizeScale.
                int outResizeImageWidth = Math.Max((int)(this.originMaxSize.Width * thumbnailResizeScale), 1);
                int outResizeImageHeight = Math.Max((int)(this.originMaxSize.Height * thumbnailResizeScale), 1);
                pMyThumbnailResizeImagePixelData = JaldanixAllocImageDataEx(outResizeImageWidth, outResizeImageHeight, this.exportFormat,
                    Origin.OriginTopLeft, MemMode.PointerMultiple4Mode);
                if (pMyThumbnailResizeImagePixelData == IntPtr.Zero)
                {
                    Logging.TraceLog.WriteLine("プレビュー画像用リサイズ画像確保NG {0}*{1}", outResizeImageWidth, outResizeImageHeight);
                    return false;// 確保できず
                }

                int divideWidth = this.divideStripWidth;
                int divideHeight = this.divideStripHeight;
                string gridDataFolder = ApplicationSetting.CombineAppDataFolder("GridData");
                // The block allocations use the same GridData folder, tags and strip sizes as the
                // tiling itself.
                pExportMask = JaldanixAllocBlockImageData((uint)this.exportSize.Width, (uint)this.exportSize.Height, divideWidth, divideHeight,
                    JaldanixPixelFormat.PixelFormat8bppIndexed, gridDataFolder, "Mask");
                if (pExportMask == IntPtr.Zero)
                {
                    Logging.TraceLog.WriteLine("マスク確保NG {0}*{1}", divideWidth, divideHeight);
                    return false;// 確保できず
                }
                pOutImageData = JaldanixAllocBlockImageData((uint)this.exportSize.Width, (uint)this.exportSize.Height, divideWidth, divideHeight,
                    this.exportFormat, gridDataFolder, "Back");
                if (pOutImageData == IntPtr.Zero)
                {
                    Logging.TraceLog.WriteLine("画像確保NG {0}*{1}", divideWidth, divideHeight);
                    return false;// 確保できず
                }

                pOrgPixcelData = JaldanixAllocImageDataEx(this.originMaxSize.Width, this.originMaxSize.Height, this.exportFormat,
                    Origin.OriginTopLeft, MemMode.PointerMultiple4Mode);
                if (pOrgPixcelData == IntPtr.Zero)
                {
                    Logging.TraceLog.WriteLine("タイリング画像確保NG {0}*{1}", this.originMaxSize.Width, this.originMaxSize.Height);
                    return false;// 確保できず
                }

                if (this.resizeScale < 1)
                {
                    outResizeImageWidth = Math.Max((int)(this.originMaxSize.Width * this.resizeScale), 1);
                    outResizeImageHeight = Math.Max((int)(this.originMaxSize.Height * this.resizeScale), 1);
                    pMyResizeImagePixelData = JaldanixAllocImageDataEx(outResizeImageWidth, outResizeImageHeight,
                        this.exportFormat, Origin.OriginTopLeft, MemMode.PointerMultiple4Mode);
                    if (pMyResizeImagePixelData == IntPtr.Zero)
                    {
                        Logging.TraceLog.WriteLine("\tリサイズ画像確保NG {0}*{1}", outResizeImageWidth, outResizeImageHeight);
                        return false;// 確保できず
                    }
                }

                //表示最大画像を確保できるか確認
                IntPtr pDspPixcelData = JaldanixAllocImageDataEx(this.originMaxSize.Width, this.originMaxSize.Height,
                    this.exportFormat, Origin.OriginBottomLeft, MemMode.PointerMultiple4Mode);
                // This last buffer is freed right away and is not tracked by the finally.
                if (pDspPixcelData == IntPtr.Zero)
                {
                    return false; //確保できず
                }
                else
                {
                    JaldanixFreeImageData(pDspPixcelData);//確保できたので開放
                }

                return true;
            }
            finally
            {
                if (pTilingMask != IntPtr.Zero)
                {
                    JaldanixFreeImageData(pTilingMask);
                }
                if (pTilingImageData != IntPtr.Zero)
                {
                    JaldanixFreeImageData(pTilingImageData);
                }
                if (pMyThumbnailResizeImagePixelData != IntPtr.Zero)
                {
                    JaldanixFreeImageData(pMyThumbnailResizeImagePixelData);
                }
                if (pExportMask != IntPtr.Zero)
                {
                    JaldanixFreeBlockImageData(pExportMask);
                }
                if (pOutImageData != IntPtr.Zero)
                {
                    JaldanixFreeBlockImageData(pOutImageData);
                }
                if (pOrgPixcelData != IntPtr.Zero)
                {
                    JaldanixFreeImageData(pOrgPixcelData);
                }
                if (pMyResizeImagePixelData != IntPtr.Zero)
                {
                    JaldanixFreeImageData(pMyResizeImagePixelData);
                }

                Logging.TraceLog.WriteLine("End メモリ確保チェック IsTileD2DividedMemoryEnough");
            }
        }

        /// <summary>
        /// 高さタイル画像を作るときのメモリチェック
        /// メモリが足りない場合はfalse
        /// </summary>
        /// <returns></returns>
        private bool IsTileHeightMemoryEnough()
        {
            // Trial-allocates the float export image, the export mask, a 16bpp gray buffer of the
            // largest source, a 16bpp gray buffer at resizeScale, and then a margin of width *
            // height * 8 bytes. It returns false at the first failure and frees everything in the
            // finally.
            Logging.TraceLog.WriteLine("Begin メモリ確保チェック IsTileHeightMemoryEnough");
            IntPtr pHeightTilingImage = IntPtr.Zero;
            IntPtr pHeightTilingMask = IntPtr.Zero;
            IntPtr pHeightTilingOrgImage = IntPtr.Zero;
            IntPtr pHeightTilingResizeImage = IntPtr.Zero;
            try
            {
                pHeightTilingImage = JaldanixAllocImageData(this.exportSize.Width, this.exportSize.Height, JaldanixPixelFormat.Float);
                if (pHeightTilingImage == IntPtr.Zero)
                {
                    Logging.TraceLog.WriteLine("連結結果画像確保NG {0}*{1}", this.exportSize.Width, this.exportSize.Height);
                    return false;// 確保できず
                }
                pHeightTilingMask = JaldanixAllocImageData(this.exportSize.Width, this.exportSize.Height, JaldanixPixelFormat.PixelFormat8bppIndexed);
                if (pHeightTilingMask == IntPtr.Zero)
                {
                    Logging.TraceLog.WriteLine("マスク画像確保NG {0}*{1}", this.exportSize.Width, this.exportSize.Height);
                    return false;// 確保できず
                }

                pHeightTilingOrgImage = JaldanixAllocImageDataEx(this.originMaxSize.Width, this.originMaxSize.Height,
                    JaldanixPixelFormat.PixelFormat16bppGray, Origin.OriginBottomLeft, MemMode.PointerMultiple4Mode);
                if (pHeightTilingOrgImage == IntPtr.Zero)
                {
                    Logging.TraceLog.WriteLine("タイリング画像確保NG {0}*{1}", this.originMaxSize.Width, this.originMaxSize.Height);
                    return false;// 確保できず
                }

                // 16bit版
                //プレビュー用リサイズ高さ画像を確保できるか確認
                int outResizeImageWidth = Math.Max((int)(this.originMaxSize.Width * this.resizeScale), 1);
                // The resized buffer is tried even when resizeScale is 1 or more. In that case it
                // is at least as large as the largest source.
                int outResizeImageHeight = Math.Max((int)(this.originMaxSize.Height * this.resizeScale), 1);
                pHeightTilingResizeImage = JaldanixAllocImageDataEx(outResizeImageWidth, outResizeImageHeight,
                    JaldanixPixelFormat.PixelFormat16bppGray, Origin.OriginBottomLeft, MemMode.PointerMultiple4Mode);
                if (pHeightTilingResizeImage == IntPtr.Zero)
                {
                    Logging.TraceLog.WriteLine("リサイズ画像確保NG {0}*{1}", outResizeImageWidth, outResizeImageHeight);
                    return false;// 確保できず
                }

                //最大画像を拡大処理し保持するのに十分なメモリがあるか
                IntPtr pMargin = IntPtr.Zero;
                try
                {
                    // Only the margin allocation sits inside this catch. A failure there returns
                    // false, and on success the finally frees the margin right after.
                    pMargin = Marshal.AllocHGlobal(this.originMaxSize.Width * this.originMaxSize.Height * 8);
                    return true; //確保成功
                }
                catch
                {
                    Logging.TraceLog.WriteLine("マージン確保NG {0}", this.originMaxSize.Width * this.originMaxSize.Height * 8);
                    return false;// 確保できず
                }
                finally
                {
                    if (pMargin != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(pMargin);
                    }
                }
            }
            finally
            {
                if (pHeightTilingImage != IntPtr.Zero)
                {
                    JaldanixFreeImageData(pHeightTilingImage);
                }
                if (pHeightTilingMask != IntPtr.Zero)
                {
                    JaldanixFreeImageData(pHeightTilingMask);
                }
                if (pHeightTilingOrgImage != IntPtr.Zero)
                {
                    JaldanixFreeImageData(pHeightTilingOrgImage);
                }
                if (pHeightTilingResizeImage != IntPtr.Zero)
                {
                    JaldanixFreeImageData(pHeightTilingResizeImage);
                }

                Logging.TraceLog.WriteLine("End メモリ確保チェック IsTileHeightMemoryEnough");
            }
        }

        /// <summary>
        /// 可変リサイズ高さ画像データクラスクラス
        /// </summary>
        private class MyFlexibleResizeImageData : IDisposable
        {
            /// <summary>
            /// リサイズ係数
            /// </summary>
            private readonly double resizeScale;

            /// <summary>
            /// ピクセルフォーマット
            /// </summary>
            private readonly JaldanixPixelFormat format;

            /// <summary>
            /// カラーパレット格納先
            /// </summary>
            private ETColorPalette colorPalette;

            /// <summary>
            /// リサイズ画像データポインタ
            /// 確保にはAllocImageDataで行う
            /// 開放処理でDisposeを呼ぶ必要がある
            /// </summary>
            private IntPtr pImageData = IntPtr.Zero;

            /// <summary>
            /// リサイズイメージ画像幅
            /// </summary>
            private int resizeImageWidth = Int32.MinValue;

            /// <summary>
            /// リサイズイメージ画像高さ
            /// </summary>
            private int resizeImageHeight = Int32.MinValue;

            /// <summary>
            /// 元画像に幅
            /// </summary>
            private int srcImageWidth = Int32.MinValue;

            /// <summary>
            /// 元画像に高さ
            /// </summary>
            private int srcImageHeight = Int32.MinValue;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="format">画像形式</param>
            /// <param name="colorPalette"></param>
            /// <param name="resizeScale">画像リサイズ係数</param>
            public MyFlexibleResizeImageData(JaldanixPixelFormat format, ETColorPalette colorPalette, double resizeScale)
            {
                // colorPalette may be null. When it is set, it is copied into each newly allocated
                // buffer.
                this.format = format;
                this.resizeScale = resizeScale;
                this.colorPalette = colorPalette;
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="format">画像形式</param>
            /// <param name="resizeScale">画像リサイズ係数</param>
            public MyFlexibleResizeImageData(JaldanixPixelFormat format, double resizeScale): this(format, null, resizeScale)
            {
            }

            /// <summary>
            /// Frees the current buffer, after which ImageDataPtr is zero.
            /// </summary>
            public void Dispose()
            {
                FreeMemory();
            }

            #region property

            /// <summary>
            /// リサイズピクセルポインタ
            /// </summary>
            public IntPtr ImageDataPtr
            {
                // The pointer stays valid until AllocMemory has to reallocate for a different
                // resize size, or until Dispose. Callers must not free it.
                get { return pImageData; }
            }

            /// <summary>
            /// 元画像に幅
            /// </summary>
            public int SrcImageWidth
            {
                // Holds the width passed to the latest AllocMemory, or Int32.MinValue before the
                // first call.
                get { return this.srcImageWidth; }
            }

            /// <summary>
            /// 元画像に高さ
            /// </summary>
            public int SrcImageHeight
            {
                get { return this.srcImageHeight; }
            }

            /// <summary>
            /// リサイズ画像幅
            /// </summary>
            public int ResizeImageWidth
            {
                // Set even when the allocation failed, so the error messages show the size that
                // was attempted.
                get { return resizeImageWidth; }
            }

            /// <summary>
            /// リサイズ画像高さ
            /// </summary>
            public int ResizeImageHeight
            {
                get { return resizeImageHeight; }
            }

            /// <summary>
            /// リサイズスケール
            /// </summary>
            public double ResizeScale
            {
                get { return resizeScale; }
            }

            #endregion

            #region method

            /// <summary>
            /// Multiplies each side by resizeScale, truncates it and clamps it to at least 1.
            /// Example: 1000x750 at 0.3 gives 300x225, and 2x2 at 0.3 gives 0x0 before the clamp
            /// and 1x1 after it.
            /// </summary>
            public Size GetImageSize(int srcImageWidth, int srcImageHeight)
            {
                int width = Math.Max((int)(srcImageWidth * this.resizeScale), 1);
                int height = Math.Max((int)(srcImageHeight * this.resizeScale), 1);
                return new Size(width, height);
            }

            /// <summary>
            /// リサイズ画像メモリ新規確保
            /// </summary>
            /// <param name="srcImageWidth"></param>
            /// <param name="srcImageHeight"></param>
            public void AllocMemory(int srcImageWidth, int srcImageHeight)
            {
                //同じ元画像の場合は、確保済みリサイズ画像を使う
                if (pImageData != IntPtr.Zero && this.srcImageWidth == srcImageWidth && this.srcImageHeight == srcImageHeight)
                {
                    // Same source size as the last request, with a live buffer: it is reused as
                    // is.
                    return;
                }
                // The source size is recorded before allocating, so it reflects the latest request
                // even if the allocation then fails.
                this.srcImageWidth = srcImageWidth;
                this.srcImageHeight = srcImageHeight;

                Size resizeSize = this.GetImageSize(this.srcImageWidth, this.srcImageHeight);
                int resizeWidth = resizeSize.Width;
                int resizeHeight = resizeSize.Height;
                try
                {
                    if (pImageData != IntPtr.Zero)//前使用メモリがある場合
                    {
                        // A different source can still give the same resize size. For example,
                        // widths 1001 and 1002 at 0.1 both give 100, and then the buffer is kept.
                        if (this.resizeImageWidth != resizeWidth || this.resizeImageHeight != resizeHeight)
                        {
                            this.FreeMemory();   //前使用メモリ解放
                        }
                        else
                        {
                            return; // 前使用メモリをそのまま使用
                        }
                    }

                    //重複画像のためのリサイズ画像確保
                    pImageData = JaldanixAllocImageDataEx(resizeWidth, resizeHeight,
                        format, Origin.OriginBottomLeft, MemMode.PointerMultiple4Mode);
                    // Each new buffer gets the palette again, since the previous buffer and its
                    // palette were freed.
                    if (this.colorPalette != null)
                    {
                        this.colorPalette.CopyToImageData(pImageData);
                    }
                }
                finally
                {
                    // Stored in the finally, so the recorded resize size matches the last request
                    // on success, reuse and failure alike. After a failure the buffer is zero, so
                    // the next call tries to allocate again.
                    this.resizeImageWidth = resizeWidth;
                    this.resizeImageHeight = resizeHeight;
                }
            }

            /// <summary>
            /// メモリ開放
            /// </summary>
            private void FreeMemory()
            {
                // The pointer is zeroed after freeing, so a repeated call or Dispose does not free
                // it twice.
                if (pImageData != IntPtr.Zero)
                {
                    JaldanixFreeImageData(pImageData);
                    pImageData = IntPtr.Zero;
                }
            }

            #endregion
        }

        #endregion
    }
}
