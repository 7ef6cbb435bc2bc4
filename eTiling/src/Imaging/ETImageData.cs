/*
 * Keeps a native source image alongside a display image derived from it, plus a DIB header that
 * describes the display image. Initaialize chooses the display pixel format from the source
 * format. When the two formats match, the display pointer simply aliases the source; otherwise a
 * separate buffer is allocated. UpdateImage then refills that buffer, either by expanding palette
 * indices itself or by calling a native copy that uses DisplayRange. Because the display pointer
 * may alias the source, the dispose and replace paths compare the two pointers before freeing
 * anything.
 */
using System;
using System.Drawing;

using MiraTo;
using MiraTo.Imaging;


using Win32API;


namespace eTiling.Imaging
{
    // å…ƒç”»åƒã®ã¾ã¾ã§ã®è¡¨ç¤ºã¯ã€åœæ­¢ã‚„ã‚¿ã‚¤ãƒªãƒ³ã‚°ç”»é¢ã§å¤šé‡è¡¨ç¤ºã•ã‚ŒãŸæ™‚ã«æ˜åº¦èª¿æ•´å‡¦ç†ãŒæ­£ã—ã‚
    // åŠ¹ã‹ãªããªã‚‹ãŸã‚ã€è¡¨ç¤ºæ™‚ã¯è¡¨ç¤ºç”¨ã®ãƒ‡ãƒ¼ã‚¿ã‚’åˆ¥é€”ä½œæˆæ›´æ–°ã—ã¦ä½¿ç”¨ã™ã‚‹ã€‚
    // ã“ã®ã‚¯ãƒ©ã‚¹ã§ã¯ç”»åƒãƒ‡ãƒ¼ã‚¿ï¼ˆSrcï¼‰ã¨è¡¨ç¤ºç”¨ãƒ‡ãƒ¼ã‚¿ï¼ˆDisplayï¼‰ã‚’æŒã¤ã€‚
    // Photoshop ç­‰ã¯ã€16bit ç”»åƒãªã©ã®æ˜åº¦èª¿æ•´é–¢æ•°ã®å¼•æ•°ãŒ 8bitåŸºæº–ã«å¤‰æ›´ã•ã‚Œã¦ã„ã‚‹ç‚º
    // è¡¨ç¤ºãƒ‡ãƒ¼ã‚¿ã®ãƒ”ã‚¯ã‚»ãƒ«ãƒ•ã‚©ãƒ¼ãƒãƒƒãƒˆã¯ 8bit å›ºå®šã¨ã—ã¦ã„ã‚‹ã€‚
    internal class ETImageData : IDisposable
    {
        #region å®šæ•°/çµåˆå¤‰æ•°
        private JaldanixPixelFormat          srcPixelFormat;
        private ETColorPalette          srcColorPalette;
        private JaldanixPixelFormat          dispPixelFormat;
        private ETColorPalette          dispColorPalette;
        private int                     imageWidth;
        private int                     imageHeight;
        /// <summary>
        /// Native source image data; when pSrcDIB is set, this is only a header over that DIB's
        /// pixels.
        /// </summary>
        private IntPtr                  pSrcImage;
        /// <summary>
        /// Either equal to pSrcImage, when the formats match, or a separately allocated buffer in
        /// dispPixelFormat.
        /// </summary>
        private IntPtr                  pDispImage;
        /// <summary>
        /// Non-zero only for instances made by CreateFromDIB; it switches DisposeSrcImage to
        /// freeing the header and the DIB instead of the image data.
        /// </summary>
        private IntPtr                  pSrcDIB;
        private IntPtr                  pDispDibHeader;
        /// <summary>
        /// Passed by ref to the native copy in UpdateBitmap; Initaialize sets it to 0..65535 for
        /// the 16-bit word formats.
        /// </summary>
        private VsRange                 displayRange;
        /// <summary>
        /// Decides whether DisposeSrcImage frees a non-DIB source or only forgets it.
        /// </summary>
        private bool                    destroySrcImage;
        #endregion

        #region ã‚¤ãƒ³ã‚¹ã‚¿ãƒ³ã‚¹ãƒ©ã‚¤ãƒ•ã‚µã‚¤ã‚¯ãƒ«ãƒ¡ã‚½ãƒƒãƒ‰
        public ETImageData(int width, int height, JaldanixPixelFormat pixelFormat)
            : this(width, height, pixelFormat, null)
        {
        }
        /// <summary>
        /// The palette is written into the freshly allocated image data before Initaialize reads
        /// that image's palette into srcColorPalette.
        /// </summary>
        public ETImageData(int width, int height, JaldanixPixelFormat pixelFormat, ETColorPalette palette)
        {
            IntPtr  pSrcImageData   = JaldanixCommon.JaldanixAllocImageData(width, height, pixelFormat);
            if (palette != null)
            {
                palette.CopyToImageData(pSrcImageData);
            }
            Initaialize(pSrcImageData);
            // Assigned after Initaialize, because this constructor allocated the buffer and so
            // always owns it.
            destroySrcImage     = true;
        }

        /// <summary>
        /// By default the instance takes ownership of the passed image data.
        /// </summary>
        public ETImageData(IntPtr pSrcImageData) : this(pSrcImageData, true)
        {

        }
        public ETImageData(IntPtr pSrcImageData, bool destroySrcImage)
        {
            Initaialize(pSrcImageData);
            this.destroySrcImage    = destroySrcImage;
        }
        /// <summary>
        /// Releases the display buffer only when it is separate from the source, then the DIB
        /// header, then the source according to its ownership rules.
        /// </summary>
        public void Dispose()
        {
            if (pDispImage != IntPtr.Zero && pDispImage != pSrcImage)
            {
                JaldanixCommon.JaldanixFreeImageData(pDispImage);
                pDispImage  = IntPtr.Zero;
            }
            if (pDispDibHeader != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeImageDataHeader(pDispDibHeader);
                pDispDibHeader  = IntPtr.Zero;
            }
            DisposeSrcImage();
        }
        #endregion

        #region å¤–éƒ¨ã‹ã‚‰å‚ç…§å¯èƒ½ãªãƒ—ãƒ­ãƒ‘ãƒ†ã‚£
        public IntPtr SrcImage
        {
            get {return pSrcImage;}
            set
            {
                // The old source is released before the new one is taken; assigning zero only
                // clears the source and leaves a separate display buffer as it was.
                if (pDispImage == pSrcImage)
                {
                    // Clearing an aliasing display pointer first stops Initaialize from comparing
                    // against, and reusing, a buffer that DisposeSrcImage is about to free.
                    pDispImage  = IntPtr.Zero;
                }
                DisposeSrcImage();
                if (value != IntPtr.Zero)
                {
                    // A separate display buffer survives here; Initaialize keeps it if its size
                    // and display format suit the new source.
                    Initaialize(value);
                }
            }
        }
        public JaldanixPixelFormat SrcImagePixelFormat
        {
            get {return srcPixelFormat;}
        }
        public ETColorPalette SrcImageColorPalette
        {
            get {return srcColorPalette;}
        }
        public IntPtr DisplayImage
        {
            get {return pDispImage;}
        }
        public JaldanixPixelFormat DisplayImagePixelFormat
        {
            get {return dispPixelFormat;}
        }
        public ETColorPalette DisplayImageColorPalette
        {
            get {return dispColorPalette;}
        }
        public VsRange DisplayRange
        {
            get {return displayRange;}
            set {displayRange   = value;}
        }
        public IntPtr DisplayDibHeader
        {
            get {return pDispDibHeader;}
        }
        public int ImageWidth
        {
            get {return imageWidth;}
        }
        public int ImageHeight
        {
            get {return imageHeight;}
        }
        public Size ImageSize
        {
            get {return new Size(ImageWidth, ImageHeight);}
        }
        #endregion

        #region å¤–éƒ¨å…¬é–‹ãƒ¡ã‚½ãƒƒãƒ‰
        public static ETImageData CreateFromDIB(IntPtr pDIB)
        {
            // The object initializer runs after the constructor, so Initaialize saw pSrcDIB as
            // zero; from then on, disposal frees the header and the DIB.
            return new ETImageData(TilingUtility.JaldanixDibToImageData(pDIB))
            {
                pSrcDIB = pDIB
            };
        }
        // ç”»åƒãƒ‡ãƒ¼ã‚¿ã‚’æ›´æ–°ã™ã‚‹ã€‚
        public void UpdateImage()
        {
            // When the display aliases the source, there is nothing to convert.
            if (pSrcImage != pDispImage)
            {
                UpdateBitmap();
            }
        }
        public Bitmap GetDisplayBitmap()
        {
            // Builds the bitmap from whatever the display buffer holds now, so call UpdateImage
            // first after changing source pixels.
            using (JaldanixImageData imgData = new JaldanixImageData(DisplayImage, false))
            {
                return imgData.GetBitmap();
            }
        }
        // ç”»åƒãƒ‡ãƒ¼ã‚¿ã‚’å†…å®¹å·®ã—æ›¿ãˆã‚‹ã€‚
        // srcImage ã®ç”»åƒãƒ‡ãƒ¼ã‚¿ã‚’å‚ç…§å…ƒã¨ã—ã¦ã€è‡ªèº«ã®ç”»åƒãƒ‡ãƒ¼ã‚¿ã‚’æ›¸ãæ›ãˆã‚‹
        // å¼•æ•°ã§æä¾›ã•ã‚Œã‚‹ç”»åƒã¨ã€è‡ªèº«ã®ç”»åƒãŒåŒä¸€ã‚µã‚¤ã‚ºã§åŒä¸€ãƒ”ã‚¯ã‚»ãƒ«ãƒ•ã‚©ãƒ¼ãƒãƒƒãƒˆã®å ´åˆã®ã¿æœ‰åŠ¹
        public void Copy(ETImageData src)
        {
            // Any mismatch in source format, display format, width or height throws an
            // InvalidOperationException with no message.
            if (SrcImagePixelFormat != src.SrcImagePixelFormat ||
                DisplayImagePixelFormat != src.DisplayImagePixelFormat ||
                ImageWidth != src.ImageWidth || ImageHeight != src.ImageHeight)
            {
                throw new InvalidOperationException();
            }
            DisplayRange    = src.DisplayRange;
            JaldanixCommon.JaldanixCopyImageData(src.SrcImage, SrcImage);
            // When the display aliases the source, the first copy has already filled it.
            if (SrcImage != DisplayImage)
            {
                JaldanixCommon.JaldanixCopyImageData(src.DisplayImage, DisplayImage);
            }
        }
        /// <summary>
        /// Hands the source pointer to the caller and forgets it, so Dispose will not free it; a
        /// separate display buffer and the header stay with this instance.
        /// </summary>
        public IntPtr ExtructSrcImage()
        {
            IntPtr  ret = pSrcImage;
            pSrcImage   = IntPtr.Zero;
            if (ret == pDispImage)
            {
                pDispImage  = IntPtr.Zero;
            }
            return ret;
        }
        #endregion

        #region å†…éƒ¨å‡¦ç†ãƒ¡ã‚½ãƒƒãƒ‰
        private void DisposeSrcImage()
        {
            // DIB-backed sources free the header and the DIB regardless of destroySrcImage.
            if (pSrcDIB != IntPtr.Zero)
            {
                if (pSrcImage != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeImageDataHeader(pSrcImage);
                    pSrcImage   = IntPtr.Zero;
                }
                JaldanixCommon.JaldanixFreeDIB(pSrcDIB);
                pSrcDIB         = IntPtr.Zero;
            }
            else if (pSrcImage != IntPtr.Zero && destroySrcImage)
            {
                JaldanixCommon.JaldanixFreeImageData(pSrcImage);
            }
            // Zeroed on every path, including when a non-owned source is just forgotten.
            pSrcImage = IntPtr.Zero;
        }
        private void Initaialize(IntPtr pSrcImageData)
        {
            // A zero pointer leaves every field as it was.
            if (pSrcImageData == IntPtr.Zero)   {return;}

            ImageData   imageData   = Utility.MarshalPtrToImageData(pSrcImageData);
            // Every switch branch assigns dispPixelFormat, including the default, so this initial
            // value never survives.
            dispPixelFormat     = (JaldanixPixelFormat)(~0);
            switch (imageData.PixelFormat)
            {
                // Example: an 8-bit PALETTE source gets an RGB24 display, three bytes per pixel;
                // 16-bit gray or binary sources get GRAY8.
                case JaldanixPixelFormat.PALETTE:        dispPixelFormat = JaldanixPixelFormat.RGB24;     break;
                case JaldanixPixelFormat.WORD_GRAY16:
                case JaldanixPixelFormat.WORD_BINARY16:  dispPixelFormat = JaldanixPixelFormat.GRAY8;     break;
                case JaldanixPixelFormat.WORD_PALETTE:   dispPixelFormat = JaldanixPixelFormat.RGB24;     break;
                default: dispPixelFormat    = imageData.PixelFormat;                    break;
            }
            dispColorPalette    = null;

            // è¡¨ç¤ºç”¨ãƒ‡ãƒ¼ã‚¿ï¼ˆDisplayãƒ—ãƒ­ãƒ‘ãƒ†ã‚£ï¼‰ãŒæœ‰åŠ¹ãªã‚‰ã€å¼•æ•°ã§æŒ‡å®šã•ã‚Œã‚‹å…ƒãƒ‡ãƒ¼ã‚¿ã¨
            // è¡¨ç¤ºãƒ‡ãƒ¼ã‚¿ã®å†…å®¹ãŒä¸€è‡´ã™ã‚‹ã‹ç¢ºèªã™ã‚‹ã€‚ä¸€è‡´ã—ãŸã‚‰å…ƒãƒ‡ãƒ¼ã‚¿ã‚’å‚ç…§å…ƒã®ã¾ã¾
            // ã§æµç”¨ã—ã€å†…å®¹ä¸ä¸€è‡´ã®å ´åˆã¯è¡¨ç¤ºãƒ‡ãƒ¼ã‚¿ã®ç ´æ£„ã‚’è¡Œã†ã€‚
            if (pDispImage != IntPtr.Zero)
            {
                ImageData   imageData2  = Utility.MarshalPtrToImageData(pDispImage);
                // The display buffer is reused when width, height and the computed display format
                // match. The early return keeps the earlier srcPixelFormat, srcColorPalette,
                // header and size fields.
                if (imageData2.Width == imageData.Width &&
                    imageData2.Height == imageData.Height &&
                    imageData2.PixelFormat == dispPixelFormat)
                {
                    pSrcImage   = pSrcImageData;
                    return;
                }
                else
                {
                    // Frees the old display buffer only if it was separate, since an aliased one
                    // belongs to the source.
                    if (pDispImage != pSrcImage)
                    {
                        JaldanixCommon.JaldanixFreeImageData(pDispImage);
                    }
                    pDispImage  = IntPtr.Zero;
                }
            }
            // Display ãƒ—ãƒ­ãƒ‘ãƒ†ã‚£ãŒæœ‰åŠ¹ã§ã¯ãªã„ã®ã§ã€ãƒ‘ãƒ¬ãƒƒãƒˆã‚„ãƒšã‚¯ãƒˆãƒ«ãƒ‡ãƒ¼ã‚¿ãªã©ã‚’
            // æ¬¡ã®å·¥ç¨‹ã§æ›´æ–°ã™ã‚‹ã€‚
            if (pDispDibHeader != IntPtr.Zero)
            {
                // The header is rebuilt below for the new display buffer.
                JaldanixCommon.JaldanixFreeImageDataHeader(pDispDibHeader);
                pDispDibHeader  = IntPtr.Zero;
            }

            // ç”»åƒãƒ‡ãƒ¼ã‚¿ã‚’æ–°ä»• æ§˜å¤‰æ›´ã—ã€åˆæœŸåŒ–çµ‚äº†
            pSrcImage           = pSrcImageData;
            srcPixelFormat      = imageData.PixelFormat;
            srcColorPalette     = (imageData.Palette != IntPtr.Zero ? ETColorPalette.CreateFromVisColorPalette(imageData.Palette) : null);
            // Example: a WORD_GRAY16 source differs from its GRAY8 display and gets its own
            // buffer, while an RGB24 source maps to RGB24 and is shared.
            if (srcPixelFormat != dispPixelFormat)
            {
                pDispImage  = JaldanixCommon.JaldanixAllocImageData((int)imageData.Width, (int)imageData.Height, dispPixelFormat);
            }
            else
            {
                pDispImage  = pSrcImageData;
            }
            // The header describes the display buffer, not the source.
            pDispDibHeader  = JaldanixCommon.JaldanixAllocDibHeaderFromImageDataEx(pDispImage);

            // ãƒ”ã‚¯ã‚»ãƒ«ãƒ•ã‚©ãƒ¼ãƒãƒƒãƒˆãŒ WORD ç³»ã«æ‰€å±žã—ã¦ã„ã‚‹ãªã‚‰æ˜Žåº¦èª¿æ•´ã‚’ON
            switch (srcPixelFormat)
            {
                case JaldanixPixelFormat.WORD_GRAY16:
                case JaldanixPixelFormat.WORD_BINARY16:
                case JaldanixPixelFormat.WORD_PALETTE:
                    // Formats not listed keep whatever displayRange already held.
                    displayRange    = new VsRange(0, 65535);
                    break;
            }
            imageWidth          = (int)imageData.Width;
            imageHeight         = (int)imageData.Height;
        }
        // pSrcImage ã®ç”»åƒãƒ‡ãƒ¼ã‚¿ã‚’ä»®æƒ³çš„ãªè¡¨ç¤ºç”¨ãƒ‡ãƒ¼ã‚¿ï¼ˆå‚ç…§ã®ã¿ï¼‰ã§
        // è¡¨ç¤ºã§ãã‚‹ã‚ˆã†ã«ã€ãƒ‘ãƒ¬ãƒƒãƒˆæƒ…å ±ã‚’ pSrcImage ã‹ã‚‰ pDispImage ã¸è»¢é€æ›´æ–°ã™ã‚‹
        private unsafe void UpdateBitmap()
        {
            // Palette sources are expanded here pixel by pixel; all other source and display pairs
            // go to the native copy.
            ImageData   srcImageData    = Utility.MarshalPtrToImageData(pSrcImage);
            ImageData   dispImageData   = Utility.MarshalPtrToImageData(pDispImage);
            if (srcImageData.PixelFormat == JaldanixPixelFormat.PALETTE &&
                dispImageData.PixelFormat == JaldanixPixelFormat.RGB24)
            {
                ETColorPalette  palette = ETColorPalette.CreateFromVisColorPalette(srcImageData.Palette);
                IntPtr          pSrc    = IntPtr.Zero;
                IntPtr          pDst    = IntPtr.Zero;

                try
                {
                    // Scan0 is locked with GlobalLock to obtain a pointer, and the finally block
                    // unlocks it.
                    pSrc            = Kernel32.GlobalLock(srcImageData.Scan0, false);
                    pDst            = Kernel32.GlobalLock(dispImageData.Scan0, false);

                    byte*   src = (byte*)pSrc.ToPointer();
                    byte*   dst = (byte*)pDst.ToPointer();
                    for (int j = 0; j < imageHeight; j++)
                    {
                        // Rows are addressed by each image's own stride, so row padding in either
                        // buffer is skipped.
                        byte*   s = src + j * srcImageData.Stride;
                        byte*   d = dst + j * dispImageData.Stride;
                        for (int i = 0; i < imageWidth; i++)
                        {
                            byte    srcValue    = s[i];
                            // Each source byte indexes the palette, and the entry is written as
                            // Blue, Green, Red. For a width of 100, that makes 300 bytes per
                            // display row, leaving the rest of the stride untouched.
                            Win32API.GDI32.RGBQUAD   color   = palette.GetColor(srcValue);
                            *d++        = color.Blue;
                            *d++        = color.Green;
                            *d++        = color.Red;
                        }
                    }
                }
                finally
                {
                    // Only the pointers that were actually locked are unlocked, even if the second
                    // lock or the loop fails.
                    if (pSrc != IntPtr.Zero)    { Kernel32.GlobalUnlock(pSrc); }
                    if (pDst != IntPtr.Zero)    { Kernel32.GlobalUnlock(pDst); }
                }
            }
            else
            {
                // Fills the display buffer from the source using displayRange, which is passed by
                // ref.
                VSImaginDLL.JaldanixCopyDIBDataFromImageData(dispImageData.Scan0, (uint)dispImageData.Stride, pSrcImage, ref displayRange, true);
            }
        }
        #endregion
    }
}
