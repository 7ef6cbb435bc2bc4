/*
 * Draws a colour overlay on a set of height-map tiles, marking the pixels whose height lies
 * between a lower and an upper bound. CreateMaskImage takes the union of the tiles' image
 * rectangles and resizes each tile's 16-bit height map to screen scale, caching the resized copy
 * as a VIM file in a work folder. It then tests each pixel against the bounds converted to raw
 * units and writes a 24-bit mask. DrawFigure builds the mask on demand and blits it onto the view
 * with black as the transparent colour. Replacing the height info, or disposing, frees the mask
 * and deletes the cache folder; SetHeight rebuilds only while the panel is visible.
 */
using Win32API;
using System;
using System.Linq;
using System.Windows.Forms;
using MiraTo;
using MiraTo.Camera;
using MiraTo.Imaging;
using System.Drawing;
using System.IO;
using MiraTo.D2Figure;

namespace eTiling
{
    /// <summary>
    /// マスクを表示する画像パネル
    /// </summary>
    class HeightAdjustSettingImagePanel : MultiImagePanel
    {
        /// <summary>
        /// マスクさん
        /// </summary>
        private IntPtr pDestMaskImage = IntPtr.Zero;

        /// <summary>
        /// マスクを作る元になる高さマップの情報
        /// </summary>
        private HeightMapImageInfoTable heightMapImageInfos = null;

        /// <summary>
        /// マスクを作る元になる高さマップのサイズ
        /// </summary>
        private Rectangle srcMaskImageBounds = new Rectangle();

        /// <summary>
        /// マスクい含める高さ下限
        /// </summary>
        private double heightLo = 0;

        /// <summary>
        /// マスクい含める高さ上限
        /// </summary>
        private double heightHi = 0;

        /// <summary>
        /// 解放
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The mask buffer and cache folder are released after the base panel's own cleanup,
            // for either value of disposing.
            base.Dispose(disposing);

            if (pDestMaskImage != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeImageData(pDestMaskImage);
                pDestMaskImage = IntPtr.Zero;
            }

            //作業ファルダを削除
            string workPath = this.WorkFolder;
            if (Directory.Exists(workPath))
            {
                // The recursive delete removes every cached resized tile, so none outlive the
                // panel.
                Directory.Delete(workPath, true);
            }
        }

        /// <summary>
        /// マスクを作る元になる高さマップの情報
        /// </summary>
        public HeightMapImageInfoTable HeightMapImageInfos
        {
            set
            {
                this.heightMapImageInfos = value;

                //マスクを作り直す
                if (pDestMaskImage != IntPtr.Zero)
                {
                    // Freeing the mask makes the next DrawFigure rebuild it from the new tile
                    // info.
                    JaldanixCommon.JaldanixFreeImageData(pDestMaskImage);
                    pDestMaskImage = IntPtr.Zero;
                }

                //作業ファルダを削除
                string workPath = this.WorkFolder;
                if (Directory.Exists(workPath))
                {
                    // The cached resized tiles belong to the old info, so they are removed to
                    // force fresh resizing from the originals.
                    Directory.Delete(workPath, true);
                }
            }
        }

        /// <summary>
        /// マスクい含める高さ下限
        /// </summary>
        public double HeightLo
        {
            get { return heightLo; }
            // Setting one bound keeps the other at its current value.
            set { SetHeight(value, this.HeightHi); }
        }

        /// <summary>
        /// マスクい含める高さ上限
        /// </summary>
        public double HeightHi
        {
            get { return heightHi; }
            set { SetHeight(this.HeightLo, value); }
        }


        /// <summary>
        /// 作業ファルダ
        /// </summary>
        private string WorkFolder
        {
            // A subfolder of the same temporary folder from which the original height maps are
            // loaded by file name.
            get { return Path.Combine(TemporaryFolder.Path, "HeightAdjustSetting"); }
        }

        /// <summary>
        /// 高さを設定
        /// </summary>
        /// <param name="lo"></param>
        /// <param name="hi"></param>
        public void SetHeight(double lo, double hi)
        {
            // Unchanged bounds skip the costly mask rebuild and repaint.
            if (heightHi == hi && heightLo == lo)
            {
                return;
            }

            heightLo = lo;
            heightHi = hi;

            //作成が非表示状態で作った場合は透明化されるので、見えている時だけ表示する
            if (this.Visible)
            {
                CreateMaskImage();
                // Invalidate followed by Update repaints at once instead of waiting for the next
                // paint message.
                this.Invalidate();
                this.Update();
            }
        }

        /// <summary>
        /// 図形を描く前に画像を表示
        /// </summary>
        /// <param name="memDC0"></param>
        protected override void DrawFigure(IntPtr memDC0)
        {
            base.DrawFigure(memDC0);

            // Without height info there is nothing to mask, so only the base drawing is shown.
            if (this.heightMapImageInfos == null)
            {
                return;
            }

            //マスクさんを作成
            if (pDestMaskImage == IntPtr.Zero)
            {
                CreateMaskImage();
            }

            ImageData destImageData = Utility.MarshalPtrToImageData(pDestMaskImage);
            // Width in pixels, used with srcHeight as the source size for TransparentBlt below.
            int stride = destImageData.Width;
            int srcHeight = destImageData.Height;

            IntPtr hBitmapInfo = IntPtr.Zero;
            IntPtr hDC = IntPtr.Zero;
            IntPtr hOldBitmap = IntPtr.Zero;
            IntPtr hMemBitmap = IntPtr.Zero;
            try
            {
                // A memory DC compatible with the screen holds a DIB section into which the mask
                // pixels are copied.
                hDC = GDI32.CreateCompatibleDC(IntPtr.Zero);
                if (hDC == IntPtr.Zero)
                {
                    // Early returns still pass through the finally block, which releases whatever
                    // was created so far.
                    return;
                }
                hBitmapInfo = JaldanixCommon.JaldanixAllocDibHeaderFromImageData(pDestMaskImage);
                if (hBitmapInfo == IntPtr.Zero)
                {
                    return;
                }

                DibProperty dibProperty = new DibProperty(hBitmapInfo);
                int width = dibProperty.Width;
                int height = dibProperty.Height;

                IntPtr hBits = IntPtr.Zero;
                hMemBitmap = GDI32.CreateDIBSection(hDC, hBitmapInfo,
                    GDI32.DIB_RGB_COLORS, ref hBits, IntPtr.Zero, 0);

                hOldBitmap = GDI32.SelectObject(hDC, hMemBitmap);
                if (hOldBitmap == IntPtr.Zero)
                {
                    return;
                }

                // Copies the mask pixels unscaled into the DIB section selected into the memory
                // DC.
                GDI32.StretchDIBits(
                    hDC,
                    0, 0,
                    width, height,
                    0, 0,
                    width, height,
                    JaldanixCommon.JaldanixGetDibData(pDestMaskImage),
                    hBitmapInfo,
                    GDI32.DIB_RGB_COLORS,
                    0x00CC0020);

                // The mask covers the union of all tiles, mapped to screen coordinates with the
                // current view transform.
                Rectangle bounds = ImagePosToScreenPos(this.srcMaskImageBounds);

                // Black is the transparent colour, so only pixels the mask marked as in range
                // appear over the image. The source size is the mask's own, so the copy is
                // stretched if the view scale differs from the one used when the mask was built.
                GDI32.TransparentBlt(
                    memDC0,
                    bounds.X, bounds.Y,
                    bounds.Width, bounds.Height,
                    hDC,
                    0, 0, stride, srcHeight, GDI32.RGB(0, 0, 0));
            }
            finally
            {

                // The original bitmap is selected back before the DC and the DIB section are
                // deleted, because a bitmap still selected into a DC cannot be deleted.
                if (hOldBitmap != IntPtr.Zero)
                {
                    GDI32.SelectObject(hDC, hOldBitmap);
                }

                if (hDC != IntPtr.Zero)
                {
                    GDI32.DeleteDC(hDC);
                }

                if (hBitmapInfo != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeDibHeader(hBitmapInfo);
                }

                if (hMemBitmap != IntPtr.Zero)
                {
                    GDI32.DeleteObject(hMemBitmap);
                }
            }
        }

        /// <summary>
        /// マスクを作成
        /// </summary>
        private void CreateMaskImage()
        {
            // Starting at the extreme values lets the first tile set each edge; e.g. tiles at
            // offsets (0,0) and (100,0), each 120 by 80, give sx 0, sy 0, ex 220, ey 80, so a 220
            // by 80 rectangle.
            int sx = Int32.MaxValue;
            int sy = Int32.MaxValue;
            int ex = Int32.MinValue;
            int ey = Int32.MinValue;

            foreach (ThumbDibImage dibImage in this._dibImages)
            {
                sx = Math.Min(dibImage.Offset.X, sx);
                sy = Math.Min(dibImage.Offset.Y, sy);

                ex = Math.Max(dibImage.Offset.X + dibImage.Width, ex);
                ey = Math.Max(dibImage.Offset.Y + dibImage.Height, ey);
            }

            int width = ex - sx;
            int height = ey - sy;

            //マスクの元になる高さマップの矩形
            this.srcMaskImageBounds = new Rectangle(sx, sy, width, height);


            //マスクの矩形
            Rectangle bounds = this.ImagePosToScreenPos(this.srcMaskImageBounds);


            //マスクが作成済なら作り直します
            if (pDestMaskImage != IntPtr.Zero)
            {
                // An existing buffer is reused only when its size still matches the screen
                // rectangle; otherwise it is freed and reallocated below.
                ImageData data = Utility.MarshalPtrToImageData(pDestMaskImage);

                if (data.Width != bounds.Width || data.Height != bounds.Height)
                {
                    JaldanixCommon.JaldanixFreeImageData(pDestMaskImage);
                    pDestMaskImage = IntPtr.Zero;
                }
            }

            //マスクが作成されていなければ作る
            if (pDestMaskImage == IntPtr.Zero)
            {
                // 24 bits per pixel with a bottom-left origin; while tiles are processed only the
                // first byte of each pixel serves as a marker.
                pDestMaskImage = JaldanixCommon.JaldanixAllocImageDataEx(
                    bounds.Width,
                    bounds.Height,
                    JaldanixPixelFormat.DIRECT24,
                    Origin.OriginBottomLeft,
                    MemMode.PointerMultiple4Mode);
            }

            ImageData destImageData = Utility.MarshalPtrToImageData(pDestMaskImage);

            IntPtr p = IntPtr.Zero;

            unsafe
            {
                byte* pDestBuff = (byte*)(destImageData.Scan0).ToPointer();

                try
                {
                    // The temporary height buffer takes the screen size of the first tile and is
                    // reused for every tile; cached files are checked against this same size.
                    Size imageSize0 = this._dibImages[0].Size;
                    //マスクマップの矩形
                    Rectangle bounds1 = this.ImagePosToScreenPos(new Rectangle(0, 0, imageSize0.Width, imageSize0.Height));

                    // 16-bit height format, matching the 16-bit resize and the ushort reads below.
                    p = JaldanixCommon.JaldanixAllocImageDataEx(
                       bounds1.Width,
                       bounds1.Height,
                       JaldanixPixelFormat.HEIGHT16,
                       Origin.OriginBottomLeft,
                       MemMode.PointerMultiple4Mode);

                    ImageData tmp = Utility.MarshalPtrToImageData(p);

                    string workPath = WorkFolder;

                    foreach (ThumbDibImage dibImage in this._dibImages)
                    {
                        HeightMapImageInfo heightMapImageInfo = heightMapImageInfos[dibImage];

                        // Converts the real-height bounds into raw 16-bit units; e.g. heightLo 10,
                        // RealLowPos 2 and CalibZ 0.5 give loInZ (10 - 2) / 0.5 = 16.
                        double loInZ = (heightLo - heightMapImageInfo.RealLowPos) / heightMapImageInfo.CalibZ;
                        double hiInZ = (heightHi - heightMapImageInfo.RealLowPos) / heightMapImageInfo.CalibZ;

                        string dibWorkPath = System.IO.Path.Combine(workPath, heightMapImageInfo.FileName);

                        IntPtr p1 = IntPtr.Zero;

                        try
                        {
                            // A cached resized copy from an earlier build is used when its size
                            // matches the temporary buffer; on a mismatch, such as after a zoom
                            // change, it is dropped and the original is resized again.
                            if (System.IO.File.Exists(dibWorkPath))
                            {
                                p1 = JaldanixCommon.JaldanixLoadImageDataFromVim(dibWorkPath);

                                ImageData data = Utility.MarshalPtrToImageData(p1);

                                if (data.Width != tmp.Width || data.Height != tmp.Height)
                                {
                                    JaldanixCommon.JaldanixFreeImageData(p1);
                                    p1 = IntPtr.Zero;
                                }
                                else
                                {
                                    // Copies the cached pixels into p, whose buffer tmp describes.
                                    JaldanixCommon.JaldanixCopyImageData(p1, p);
                                }
                            }

                            if (p1 == IntPtr.Zero)
                            {
                                // Loads the original full-size height map from the temporary
                                // folder.
                                p1 = JaldanixCommon.JaldanixLoadImageDataFromVim(TemporaryFolder.Path + "\\" + heightMapImageInfo.FileName);

                                // The resize below writes into p's buffer through tmp.Scan0;
                                // strides are halved because it takes them in 16-bit pixels rather
                                // than bytes.
                                ImageData srcImageData = Utility.MarshalPtrToImageData(p1);

                                //画像のリサイズ
                                ResizeFilter.JaldanixResizeImage16(
                                    srcImageData.Scan0,
                                    srcImageData.Width,
                                    srcImageData.Height,
                                    (uint)srcImageData.Stride / 2,
                                    tmp.Scan0,
                                    tmp.Width,
                                    tmp.Height,
                                    (uint)tmp.Stride / 2,
                                    1);

                                // The work folder may have been deleted by Dispose or by a new
                                // info table, so it is recreated before p is saved for later
                                // builds to reuse.
                                if (Directory.Exists(workPath) == false)
                                {
                                    Directory.CreateDirectory(workPath);
                                }

                                //vimファイル保存
                                JaldanixCommon.JaldanixSaveImageDataToVim(p, dibWorkPath);
                            }

                            unsafe
                            {
                                byte* pTmpBuff = (byte*)(tmp.Scan0).ToPointer();

                                for (int y3 = 0; y3 < bounds1.Height; y3++)
                                {
                                    // The buffer has a bottom-left origin, so row y3, counted from
                                    // the top, is stored at row Height - y3 - 1 in memory.
                                    ushort* tmpBuff = (ushort*)(pTmpBuff + ((bounds1.Height - y3 - 1) * tmp.Stride));

                                    //原点補正
                                    Point imagePos = ImagePosToScreenPos(dibImage.Offset);
                                    // Shifts the row into mask coordinates; a tile at screen Y 40
                                    // in a mask whose top is 10 writes its row 0 into mask row 30.
                                    int tmpY = y3 + imagePos.Y - bounds.Top;

                                    //dest
                                    byte* dst = (byte*)(pDestBuff + ((destImageData.Height - tmpY - 1) * destImageData.Stride));
                                    for (int x = 0; x < bounds1.Width; x++)
                                    {
                                        // Three bytes per pixel; only the first byte of each pixel
                                        // is read and written here.
                                        int tmpX = (x + imagePos.X - bounds.Left) * 3;

                                        // 0 means untouched and 255 means in range so far. 128
                                        // marks a pixel that an earlier tile found out of range,
                                        // and later tiles leave it alone, so where tiles overlap a
                                        // pixel stays in range only if no tile rejected it.
                                        byte dstvalue = dst[tmpX];

                                        //非マスク領域のみ処理
                                        if (dstvalue == 0 || dstvalue == 255)
                                        {
                                            ushort tmp2 = tmpBuff[x];
                                            // The range is inclusive in raw units; e.g. with loInZ
                                            // 16 and hiInZ 40, values 16 through 40 become 255 and
                                            // all others 128.
                                            if (tmp2 >= loInZ && tmp2 <= hiInZ)
                                            {
                                                dst[tmpX] = 255;
                                            }
                                            else
                                            {
                                                dst[tmpX] = 128;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        finally
                        {
                            // Each tile's loaded image is freed even if processing throws.
                            if (p1 != IntPtr.Zero)
                            {
                                JaldanixCommon.JaldanixFreeImageData(p1);
                                p1 = IntPtr.Zero;
                            }
                        }
                    }

                    // This final pass turns markers into colours: 255 becomes a pixel with only
                    // its middle byte set, and everything else becomes black, which DrawFigure
                    // treats as transparent. Every first byte ends as 0, so a reused buffer starts
                    // the next build as untouched.
                    for (int y = 0; y < destImageData.Height; y++)
                    {
                        // The row start is recomputed for each row, so any stride padding is
                        // skipped.
                        byte* dst = (byte*)(pDestBuff + ((destImageData.Height - y - 1) * destImageData.Stride));

                        for (int x = 0; x < destImageData.Width; x++)
                        {
                            if (*dst == 255)
                            {
                                *dst = 0;
                                *(dst + 1) = 255;
                                *(dst + 2) = 0;
                            }
                            else
                            {
                                *dst = 0;
                                *(dst + 1) = 0;
                                *(dst + 2) = 0;
                            }
                            dst += 3;
                        }
                    }
                }
                finally
                {
                    // The temporary height buffer lives for one build only.
                    if (p != IntPtr.Zero)
                    {
                        JaldanixCommon.JaldanixFreeImageData(p);
                    }
                }


            }
        }



    }
}
