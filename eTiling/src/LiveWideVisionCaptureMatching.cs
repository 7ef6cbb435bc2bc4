/*
 * Keeps two matching images, a base from the previous capture and a floating one for the current
 * frame, and estimates the shift between them. Callers set the tiling settings, feed frames with
 * SetFloatingImage and call DoMatching to get the offset. Capture then makes the current frame the
 * next base, while ChangeBaseImage replaces the base pixels directly. The base pixels live in a
 * separate buffer, pBaseImageData, which this class allocates and frees.
 */
using System;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling
{
    internal class LiveWideVisionCaptureMatching
    {
        private TilingProperty tilingProperty;
        // è˙ïÒ
        private IntPtr pBaseImageData;

        private MatchingImageData baseImage;
        private MatchingImageData floatingImage;

        public LiveWideVisionCaptureMatching()
        {
            baseImage = new MatchingImageData();
            floatingImage = new MatchingImageData();
        }

        public void Dispose()
        {
            if (pBaseImageData != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeImageData(pBaseImageData);
                pBaseImageData = IntPtr.Zero;
            }

            if (baseImage != null)
            {
                baseImage.Dispose();
                baseImage = null;
            }

            if (floatingImage != null)
            {
                floatingImage.Dispose();
                floatingImage = null;
            }
        }

        public void SetTilingProperty(TilingProperty tilingProperty)
        {
            // Works on the copy from Clone, so later edits to the caller's settings apply only
            // through another call. The grayscale component and thumbnail resolution are pushed
            // into both images right away.
            this.tilingProperty = tilingProperty.Clone();
            baseImage.SetTilingProperty(this.tilingProperty.GrayScaleComponent, this.tilingProperty.ThumbnailResolution);
            floatingImage.SetTilingProperty(this.tilingProperty.GrayScaleComponent, this.tilingProperty.ThumbnailResolution);
        }

        public void Capture()
        {
            // The current floating image gives the size and format. The base buffer is freed and
            // reallocated only when it differs from them; otherwise it is reused.
            System.Drawing.Size imageSize = floatingImage.ImageSize;
            JaldanixPixelFormat pixelFormat = floatingImage.PixelFormat;

            if (pBaseImageData != IntPtr.Zero)
            {
                ImageData iD = Utility.MarshalPtrToImageData(pBaseImageData);
                if (iD.Width != imageSize.Width ||
                    iD.Height != imageSize.Height ||
                    iD.PixelFormat != pixelFormat)
                {
                    JaldanixCommon.JaldanixFreeImageData(pBaseImageData);
                    pBaseImageData = IntPtr.Zero;
                }
            }

            // éΩâÊëúÉÅÉÇÉäÅ™èââÒé¿çsÇ≈åÀÇÍÇŒämï€ÅAàÀç~ÅAÇ∑Ç◊Ç≈ì¸ÇÍë÷Ç¶
            if (pBaseImageData == IntPtr.Zero)
            {
                pBaseImageData = JaldanixCommon.JaldanixAllocImageData(imageSize.Width, imageSize.Height, pixelFormat);
            }

            // The frame is copied into the base buffer, that buffer is handed to the floating
            // image, and the two objects then swap roles. The just-captured frame becomes
            // baseImage, and the former base object waits for the next SetFloatingImage.
            JaldanixCommon.JaldanixCopyImageData(floatingImage.SrcImage, pBaseImageData);
            floatingImage.ReplaceImageData(pBaseImageData);

            MatchingImageData o = floatingImage;
            floatingImage = baseImage;
            baseImage = o;
        }

        public bool DoMatching(System.Drawing.Point initialOffset, out System.Drawing.Point matchingOffset)
        {
            // If the template search fails, the method returns false with matchingOffset still at
            // (0,0).
            matchingOffset = new System.Drawing.Point();
            bool ret = false;

            // The fixed configuration value decides the branch; the tiling settings do not.
            LiveWideVisionMatchingMethod method = LiveWideVisionConfig.MatchingMethod;
            switch (method)
            {
                case LiveWideVisionMatchingMethod.DetailMatchingQuick:
                    {
                        // â¡ìÆó ÇÃÉ|ÉCÉìÉgÇŒÇÁÇ¬Ç´ÇÃãzé˚
                        System.Drawing.Rectangle baseR = new System.Drawing.Rectangle(System.Drawing.Point.Empty, baseImage.ImageSize);
                        System.Drawing.Rectangle floatR = new System.Drawing.Rectangle(initialOffset, floatingImage.ImageSize);
                        // iR is the overlap in base-image coordinates, and iR2 is the same area in
                        // floating-image coordinates. For example, 640 by 480 images with
                        // initialOffset (100,50) give iR (100,50,540,430) and iR2 (0,0,540,430);
                        // with no overlap both are zero-sized.
                        System.Drawing.Rectangle iR = System.Drawing.Rectangle.Intersect(baseR, floatR);
                        System.Drawing.Rectangle iR2 = System.Drawing.Rectangle.Intersect(floatR, baseR);
                        iR2.Offset(-initialOffset.X, -initialOffset.Y);

                        // àÍî ìIÇ»ÉpÉ^É}ÉbÉ`ÉìÉOÇÃåãâ 
                        System.Drawing.Rectangle matchedTmplRect;
                        System.Drawing.Rectangle matchedSearchRect;

                        // Finds a template area and a search area inside those overlaps using the
                        // configured template size and quality; the detail match then refines the
                        // offset from them.
                        ret = MatchingInvoker.SearchTemplateArea(baseImage,
                                            floatingImage,
                                            iR,
                                            iR2,
                                            tilingProperty.TemplateSize,
                                            tilingProperty.MatchingQuality,
                                            out matchedTmplRect,
                                            out matchedSearchRect);
                        if (ret == false)
                            break;

                        double satisfyValue;
                        ret = MatchingInvoker.DoDetailMatching(baseImage, floatingImage,
                            matchedTmplRect, matchedSearchRect,
                            tilingProperty.GrayScaleComponent,
                            out matchingOffset, out satisfyValue);
                        break;
                    }

                default:
                case LiveWideVisionMatchingMethod.DetailMatchingMiddle:
                    {
                        // è⁄çÇÉ}ÉbÉ`ÉìÉOÇÃPTÇÕà⁄ìÆó ÇÃópî|ÇÃãzé˚ÇÕÇ†ÇÈÇÆÇÁÇ¢Ç≥ÇÈÇÍÇ±ÇÃíÜä‘ÇæÇ™ÅAÇ±ÇÍì¸ÇÍÇÈÇ∆è≠Çµèdâﬂãé
                        double matchingRange = 0.2;
                        double satisfyValue;
                        ret = MatchingInvoker.DoAutoMatching(baseImage, floatingImage,
                                            initialOffset,
                                            matchingRange,
                                            tilingProperty.ImageType,
                                            tilingProperty.EdgeThreshold,
                                            tilingProperty.HorizontalVerticalOnly,
                                            tilingProperty.TemplateSize,
                                            tilingProperty.MatchingQuality,
                                            tilingProperty.GrayScaleComponent,
                                            out matchingOffset,
                                            out satisfyValue);
                        break;
                    }
            }

            return ret;
        }

        public void ChangeBaseImage(IntPtr newBaseImageData)
        {
            // Copies into the existing base buffer, so Capture must have run at least once to
            // allocate it.
            JaldanixCommon.JaldanixCopyImageData(newBaseImageData, pBaseImageData);
            baseImage.UpdateImageData(pBaseImageData);
        }

        public void SetFloatingImage(IntPtr newFloatingImageData)
        {
            floatingImage.UpdateImageData(newFloatingImageData);
        }
    }
}
