/*
 * Shows a live camera frame as a draggable, semi-transparent overlay in a view painted with GDI.
 * LiveDibImage owns an ETImageData buffer. Draw skips frames whose screen rectangle misses the
 * clip. DrawDib stretches the display image into a temporary memory bitmap cut to the client area,
 * then alpha-blends it with the current Opacity into the caller's back-buffer DC. BeginDrag, Drag
 * and EndDrag move Offset with the mouse and raise Dragged when a drag ends.
 * LiveWideVisionDibImage adds a blue frame and, when MatchingError is set, a red cross over the
 * image.
 */
using System;
using Win32API;

namespace eTiling
{
    /// <summary>
    /// Width, height and pixel format are fixed at construction, and nothing in this class resizes
    /// the buffer, so a different frame size needs a new instance.
    /// </summary>
    internal class LiveDibImage :
        MiraTo.Imaging.ICustomThumbDibImage
    {

        private Imaging.ETImageData imageData;
        private bool visible;
        private System.Drawing.Point offset;
        /// <summary>
        /// These are copies of the constructor arguments, so size queries work without the buffer,
        /// even after Dispose.
        /// </summary>
        private int width;
        private int height;
        private MiraTo.JaldanixPixelFormat pixelFormat;
        /// <summary>
        /// Used as the constant source alpha in DrawDib: 255 draws the frame opaque, 128 blends it
        /// about half with what lies beneath, and 0 leaves the destination unchanged.
        /// </summary>
        private byte opacity = 255; // 0 Å` 255

        // ÉhÉâÉbÉOä÷âWÇÃã@î\
        private bool isDragging;
        /// <summary>
        /// The distance from the image's top-left corner to the mouse when the drag began; keeping
        /// it holds the grab point under the cursor.
        /// </summary>
        private System.Drawing.Point dragOffset;
        public event EventHandler Dragged;

        public LiveDibImage(int width, int height, MiraTo.JaldanixPixelFormat pixelFormat)
        {
            imageData = new Imaging.ETImageData(width, height, pixelFormat);
            this.width = width;
            this.height = height;
            this.pixelFormat = pixelFormat;
        }

        /// <summary>
        /// Dispose sets the buffer to null, so the members that reach into imageData, including
        /// SrcImageData, DisplayRange, UpdateImageData and drawing, must not be used afterwards.
        /// </summary>
        public virtual void Dispose()
        {
            if (imageData != null)
            {
                imageData.Dispose();
                imageData = null;
            }
        }

        /// <summary>
        /// Opacity
        /// </summary>
        public byte Opacity
        {
            get { return this.opacity; }
            set { this.opacity = value; }
        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// Ñ{óÕâÊëúÇÃâÙî’ÇÕÇ¸Ç…ï\é¶ä¬ã´è„Ç≈è]éZÇµÇΩèÛë‘ÇÃâÊëúÇï‘Ç∑ÅB
        /// </summary>
        /// <remarks>
        /// Ç±ÇÃâÊëúÇÃÉTÉCÉYÇÕÅAregion.Width * scale.Width Ç‡ÇµÇ≠ÇÕ
        /// region.Height * scale.HeightÇ∆Ç»ÇÈÇ±Ç∆ÇìKêÿÇ°Çì›Ç≥Ç»ÇØÇÍÇŒÇ»ÇÁÇ»Ç¢ÅB
        /// </remarks>
        /// ------------------------------------------------------------------
        public IntPtr SrcImageData
        {
            // Exposes the source pointer of the owned buffer; that buffer is freed when this
            // object is disposed.
            get { return imageData.SrcImage; }
        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// Ç±ÇÃâÊëúÇÃï\é¶ëÆê´ÇÇéÊìæÇ‹ÇΩÇÕê›íËÇµÇ‹Ç∑ÅB
        /// </summary>
        /// ------------------------------------------------------------------
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// Ç±ÇÃâÊëúÇÃï\é¶ç¿ïWÇéÊìæÇ‹ÇΩÇÕê›íËÇµÇ‹Ç∑ÅB
        /// </summary>
        /// ------------------------------------------------------------------
        public System.Drawing.Point Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        /// -------------------------------------------------------------------
        /// <summary>
        /// Ç±ÇÃâÊëúÇÃâ°Ç≤, ècÇ≤ÇÃí∑Ç≥ÇÉsÉNÉZÉãíPà ÇÃÉTÉCÉYÇ≈éÊìæÇµÇ‹Ç∑ÅB
        /// </summary>
        /// -------------------------------------------------------------------
        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }

        /// -------------------------------------------------------------------
        /// <summary>
        /// Ç±ÇÃâÊëúÇÃÉTÉCÉYÇéÊìæÇµÇ‹Ç∑ÅB
        /// </summary>
        /// -------------------------------------------------------------------
        public System.Drawing.Size Size
        {
            get { return new System.Drawing.Size(width, height); }
        }

        /// -------------------------------------------------------------------
        /// <summary>
        /// Ç±ÇÃâÊëúÇÃï\é¶ó÷ÇÕàÕÇÃélÉpÅ[ÉtÉFÉNÉgÇÉsÉNÉZÉãíPà Ç≈éÊìæÇµÇ‹Ç∑ÅB
        /// </summary>
        /// <remarks>
        /// <b>Location</b>: Ç±ÇÃâÊëúÇÃÉXÉNÉäÅ[Éìè„Ç≈ÇÃç∂è„à íu
        /// <b>Size</b>: region.Width * scale.Width,
        /// region.Height * scale.Height
        /// </remarks>
        /// -------------------------------------------------------------------
        public System.Drawing.Rectangle Bounds
        {
            // The screen rectangle of the image at its unscaled size. Draw uses the rectangle the
            // caller passes instead, which may be scaled.
            get { return new System.Drawing.Rectangle(offset, this.Size); }
        }

        /// -------------------------------------------------------------------
        /// <summary>
        /// PixelFormatÉvÉçÉpÉeÉBÇéÊìæÇµÇ‹Ç∑ÅB
        /// </summary>
        /// -------------------------------------------------------------------
        public MiraTo.JaldanixPixelFormat PixelFormat
        {
            get { return pixelFormat; }
        }

        /// -------------------------------------------------------------------
        /// <summary>
        /// Ç±ÇÃâÊëúÇ™âüÇ≥ÇÍÇƒÉhÉâÉbÉOÇ≥ÇÍÇƒÇ¢ÇÈÇ©ÇÃèÛë‘ÇÇ›ÇƒÇ≠ÇæÇ≥Ç¢ÅB
        /// </summary>
        /// -------------------------------------------------------------------
        public bool IsDragging
        {
            get { return this.isDragging; }
        }

        /// ------------------------------------------------------------------
        /// <summary>
        /// âÊëúÇÃÉfÉBÉXÉvÉåÉCîÕàÕÇéÊìæÇµÇ‹Ç∑ÅB
        /// </summary>
        /// ------------------------------------------------------------------
        public MiraTo.VsRange DisplayRange
        {
            get { return imageData.DisplayRange; }
            set
            {
                // Forwarded to the buffer; this object keeps no copy of the range.
                imageData.DisplayRange = value;
            }
        }

        /// <summary>
        /// ìÆìIâÊëúÉfÅ[É^Ç™Ç±ÇÃâÊëúÇÃÉCÉÅÅ[ÉWì‡ïîÉfÅ[É^Ç
        /// éÊìæÇµÇ‹Ç∑ÅB
        /// </summary>
        /// <value>ÉCÉÅÅ[ÉWì‡ïîÉfÅ[É^ÇÉZÉbÉgÇµÇ‹Ç∑ÅB</value>
        public Imaging.ETImageData ImageData
        {
            get { return imageData; }
        }

        public void UpdateImageData()
        {
            imageData.UpdateImage();
        }


        // ------------------------------------------------------------------
        /// <summary>
        /// âÊëúÇï\é¶Ç∑ÇÈÇΩÇﬂÇÃê›íËÇçsÇ»Ç¢ÅAêÊíläÑÇËìñÇƒÇçsÇ»Ç¢ÇÃÇ≈Ç†ÇÍÇŒÅA
        /// ÉIÅ[ÉoÅ[ÉçÅ[ÉhÇµÇƒDrawPrimitiveÇÃíÜÇÃÇ›Ç≈
        /// Ç±ÇÃÉÅÉ\ÉbÉhÇóòópÇµÇ‹Ç∑ÅB
        /// </summary>
        /// <param name="hDC">hDCÇÃÉnÉìÉhÉãÅB</param>
        /// <param name="clientSize">clientSize</param>
        /// <param name="clipRectangle">clipRectangle</param>
        // ------------------------------------------------------------------        
        public virtual void Draw(
            IntPtr hDC,
            IntPtr memDC2,
            System.Drawing.Size clientSize,
            System.Drawing.Rectangle clipRectangle,
            System.Drawing.Rectangle imageRectOnScreenPos)
        {
            // image.Rect ÇÕâÊëúÇÃStageç¿ïWïtÇ´ãÈå`
            // clientRect ÇÕDrawîÕàÕ ClientäÓèÄç¿ïW
            // imageData.Scale ÇÕâÊëúÇÃägëÂî{ó¶
            System.Drawing.Rectangle drawR = imageRectOnScreenPos;
            System.Drawing.Rectangle clientR = clipRectangle;

            // Intersect changes clientR in place and leaves it empty when the rectangles do not
            // overlap. For example, clip (0,0,800,600) and an image at (900,0,200,150) give width
            // 0, so nothing is drawn. DrawDib still receives the full clip and image rectangles,
            // not this intersection.
            clientR.Intersect(drawR);
            if (clientR.Width == 0 || clientR.Height == 0)
                return;

            DrawDib(hDC, memDC2, clientSize, clipRectangle, drawR);
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// ÉhÉâÉbÉOÇäÆóπÇµÇ‹Ç∑ÅB
        /// </summary>
        /// <param name="mousePos">ÉìÉEÉXÇÃÉ}ÉEÉXç¿ïW</param>
        // ------------------------------------------------------------------
        public void BeginDrag(System.Drawing.Point mousePos)
        {
            // ÉhÉâÉbÉOè„Ç≈ÉIÉtÉZÉbÉòÉ|ÉCÉìÉgë¨ÇﬂÇ÷ån
            this.dragOffset = new System.Drawing.Point(mousePos.X - this.Offset.X, mousePos.Y - this.Offset.Y);
            // Example: Offset (100,50) and mouse (120,80) give dragOffset (20,30); a later Drag to
            // (150,90) then moves Offset to (130,60).
            this.isDragging = true;
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// ÉhÉâÉbÉOÇäÆóπÇµÇ‹Ç∑ÅB
        /// </summary>
        // ------------------------------------------------------------------
        public void EndDrag()
        {
            // Dragged is raised only here, once per finished drag, and after isDragging is
            // cleared, so handlers see the drag as over.
            this.isDragging = false;
            // Draggedü]
            if (this.Dragged != null)
            {
                this.Dragged(this, EventArgs.Empty);
            }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// ÉhÉâÉbÉOí|ÇÃà⁄ìÆÇí«è]Ç∑ÇÈãÛäps
        /// </summary>
        /// <param name="mousePos">ÉìÉEÉXÇÃÉ}ÉEÉXç¿ïW</param>
        // ------------------------------------------------------------------
        public void Drag(System.Drawing.Point mousePos)
        {
            // Uses the dragOffset stored by the last BeginDrag and does not check isDragging, so
            // BeginDrag must be called first.
            System.Drawing.Point p = new System.Drawing.Point(mousePos.X - dragOffset.X, mousePos.Y - dragOffset.Y);
            this.Offset = p;
        }

        /// <summary>
        /// Renders the whole image scaled to imageRect but keeps only the part inside the client
        /// area. A memory bitmap sized to that part receives the stretched frame, shifted by the
        /// clipped amounts, and AlphaBlend then copies it into memDC2. Every GDI object created
        /// here is released in the finally block, including on early returns.
        /// </summary>
        protected void DrawDib(
            IntPtr hDC,
            IntPtr memDC2,
            System.Drawing.Size clientSize,
            System.Drawing.Rectangle clipRectangle,
            System.Drawing.Rectangle imageRect)
        {
            LiveDibImage image = this;
            int w = image.Width;
            int h = image.Height;
            IntPtr memDC = IntPtr.Zero;
            IntPtr hBitmap = IntPtr.Zero;
            IntPtr hOld = IntPtr.Zero;

            try
            {
                memDC = Win32API.GDI32.CreateCompatibleDC(hDC);
                if (memDC == IntPtr.Zero)
                    return;

                // éËëOÇÃâÊëúò çêÅAâÊñ çLç™Ç≈Ç¢Ç»Ç¢íºï˚ZDerektäpÇ…çLç™Ç›ÇÉTÉCÉYÇíZÇ≠Ç∑ÇÈÅB
                int left = 0, right = 0, top = 0, bottom = 0;
                // Clip amounts per side. For example, imageRect (-30,10,200,150) in a client 100
                // pixels wide gives left 30 and right 70, so width becomes 100; top and bottom
                // stay 0 and height stays 150.
                if (imageRect.Left < 0)
                    left = -imageRect.Left;
                if (imageRect.Right > clientSize.Width)
                    right = imageRect.Right - clientSize.Width;
                if (imageRect.Top < 0)
                    top = -imageRect.Top;
                if (imageRect.Bottom > clientSize.Height)
                    bottom = imageRect.Bottom - clientSize.Height;

                int width = imageRect.Width - left - right;
                int height = imageRect.Height - top - bottom;

                // The bitmap is made compatible with hDC rather than with the memory DC, so it
                // takes the screen's color format instead of a one-bit monochrome one.
                hBitmap = GDI32.CreateCompatibleBitmap(hDC, width, height);

                if (hBitmap == IntPtr.Zero)
                    return;

                hOld = GDI32.SelectObject(memDC, hBitmap);
                if (hOld == IntPtr.Zero)
                    return;

                GDI32.SetStretchBltMode(memDC, GDI32.StretchBltMode.STRETCH_DELETESCANS);

                GDI32.BLENDFUNCTION blend;
                {
                    blend = new GDI32.BLENDFUNCTION();
                    blend.BlendOp = (byte)GDI32.BlendOp.AC_SRC_OVER;
                    blend.BlendFlags = 0;
                    // AlphaFormat 0 makes AlphaBlend ignore any per-pixel alpha, so Opacity alone
                    // sets the transparency of the whole frame.
                    blend.SourceConstantAlpha = this.Opacity;
                    blend.AlphaFormat = 0;
                }

                MiraTo.Imaging.ImageData iD = MiraTo.Imaging.Utility.MarshalPtrToImageData(imageData.DisplayImage);
                // The display image's pixel memory stays locked from the StretchDIBits call until
                // after the blend.
                IntPtr pbits = Kernel32.GlobalLock(iD.Scan0, false);
                // Stretches the full w by h source to the size of imageRect and places it at
                // (-left,-top). The clipped-off left and top parts therefore fall outside the
                // bitmap, and the bitmap's origin holds the first visible pixel.
                GDI32.StretchDIBits(
                    memDC,
                    -left,
                    -top,
                    imageRect.Width, imageRect.Height,
                    0, 0, w, h,
                    pbits,
                    imageData.DisplayDibHeader,
                    0,
                    (uint)ROP3.SRCCOPY);

                // On each axis the destination is 0 if that axis was clipped at its start, and
                // imageRect's own coordinate otherwise. With the example above, the blend lands at
                // (0,10) and is 100 by 150.
                GDI32.AlphaBlend(memDC2.ToInt32(),
                    left > 0 ? 0 : imageRect.X,
                    top > 0 ? 0 : imageRect.Y,
                    width,
                    height,
                    memDC.ToInt32(), 0, 0, width, height, blend);

                Kernel32.GlobalUnlock(iD.Scan0);
            }
            finally
            {
                // The bitmap is released after the DC that held it, and the old object is selected
                // back into memDC before that DC is deleted.
                if (hOld != IntPtr.Zero)
                    GDI32.SelectObject(memDC, hOld);

                if (memDC != IntPtr.Zero)
                    GDI32.DeleteDC(memDC);

                if (hBitmap != IntPtr.Zero)
                    GDI32.DeleteObject(hBitmap);
            }
        }

    }

    /// <summary>
    /// Adds overlays drawn after the image: a 2-pixel blue frame every time, and a red cross when
    /// MatchingError is true.
    /// </summary>
    internal class LiveWideVisionDibImage : LiveDibImage
    {
        private bool matchingError;

        public LiveWideVisionDibImage(int width, int height, MiraTo.JaldanixPixelFormat pixelFormat) :
            base(width, height, pixelFormat)
        { }

        /// <summary>
        /// Adds nothing to the base Dispose; the pens for the overlays are created and deleted
        /// inside each draw call.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        public bool MatchingError
        {
            get { return matchingError; }
            set { matchingError = value; }
        }

        public override void Draw(IntPtr hDC,
            IntPtr memDC2,
            System.Drawing.Size clientSize,
            System.Drawing.Rectangle clipRectangle,
            System.Drawing.Rectangle imageRectOnScreenPos)
        {
            // image.Rect ÇÕâÊëúÇÃStageç¿ïWïtÇ´ãÈå`
            // clientRect ÇÕDrawîÕàÕ ClientäÓèÄç¿ïW
            // imageData.Scale ÇÕâÊëúÇÃägëÂî{ó¶
            System.Drawing.Rectangle drawR = imageRectOnScreenPos;
            System.Drawing.Rectangle clientR = clipRectangle;
            
            clientR.Intersect(drawR);
            if (clientR.Width == 0 || clientR.Height == 0)
                return;

            // The frame and the cross are drawn after the image so they lie on top of it. They go
            // straight into memDC2, without the client-area cut that DrawDib applies.
            DrawDib(hDC, memDC2, clientSize, clipRectangle, drawR);
            DrawFrame(hDC, memDC2, clientSize, clipRectangle, drawR);

            if (matchingError)
            {
                DrawMatchingError(hDC, memDC2, clientSize, clipRectangle, drawR);
            }
        }

        /// <summary>
        /// Selects a 2-pixel blue pen and a stock brush into memDC2 and draws the rectangle. It
        /// then restores the previous pen and brush before deleting the pen, because a GDI object
        /// must not be deleted while it is selected.
        /// </summary>
        private void DrawFrame(IntPtr hDC, IntPtr memDC2,
            System.Drawing.Size clientSize,
            System.Drawing.Rectangle clipRectangle,
            System.Drawing.Rectangle imageRect)
        {
            IntPtr hPen = IntPtr.Zero;
            IntPtr hBrushOld = IntPtr.Zero;
            IntPtr hPenOld = IntPtr.Zero;

            try
            {
                System.Drawing.Color color = System.Drawing.Color.Blue;
                hPen = GDI32.CreatePen(GDI32.PenStyles.PS_SOLID, 2, GDI32.RGB(color.R, color.G, color.B));
                if (hPen == IntPtr.Zero)
                    return;

                GDI32.SetROP2(memDC2, (int)GDI32.PenMode.R2_COPYPEN);

                hPenOld = GDI32.SelectObject(memDC2, hPen);
                if (hPenOld == IntPtr.Zero)
                    return;

                hBrushOld = GDI32.SelectObject(memDC2, GDI32.GetStockObject(5));
                if (hBrushOld == IntPtr.Zero)
                    return;

                // The 1-pixel inset keeps the 2-pixel pen inside imageRect; for imageRect
                // (0,0,200,150) the rectangle runs from (1,1) to (199,149).
                int z = 1;
                GDI32.Rectangle(memDC2, imageRect.Left + z, imageRect.Top + z, imageRect.Right - z, imageRect.Bottom - z);
            }
            finally
            {
                if (hBrushOld != IntPtr.Zero)
                    GDI32.SelectObject(memDC2, hBrushOld);

                if (hPenOld != IntPtr.Zero)
                    GDI32.SelectObject(memDC2, hPenOld);

                if (hPen != IntPtr.Zero)
                    GDI32.DeleteObject(hPen);
            }
        }

        private void DrawMatchingError(IntPtr hDC, IntPtr memDC2,
            System.Drawing.Size clientSize,
            System.Drawing.Rectangle clipRectangle,
            System.Drawing.Rectangle imageRect)
        {
            IntPtr hPen = IntPtr.Zero;
            IntPtr hBrushOld = IntPtr.Zero;
            IntPtr hPenOld = IntPtr.Zero;

            try
            {
                System.Drawing.Color color = System.Drawing.Color.Red;
                hPen = GDI32.CreatePen(GDI32.PenStyles.PS_SOLID, 2, GDI32.RGB(color.R, color.G, color.B));
                if (hPen == IntPtr.Zero)
                    return;

                GDI32.SetROP2(memDC2, (int)GDI32.PenMode.R2_COPYPEN);

                hPenOld = GDI32.SelectObject(memDC2, hPen);
                if (hPenOld == IntPtr.Zero)
                    return;

                hBrushOld = GDI32.SelectObject(memDC2, GDI32.GetStockObject(5));
                if (hBrushOld == IntPtr.Zero)
                    return;

                // Two diagonals from corner to corner form the cross; each MoveToEx sets a start
                // point and LineTo draws to the opposite corner.
                GDI32.MoveToEx(memDC2, imageRect.Left, imageRect.Top, IntPtr.Zero);
                GDI32.LineTo(memDC2, imageRect.Right, imageRect.Bottom);

                GDI32.MoveToEx(memDC2, imageRect.Left, imageRect.Bottom, IntPtr.Zero);
                GDI32.LineTo(memDC2, imageRect.Right, imageRect.Top);
            }
            finally
            {
                if (hBrushOld != IntPtr.Zero)
                    GDI32.SelectObject(memDC2, hBrushOld);

                if (hPenOld != IntPtr.Zero)
                    GDI32.SelectObject(memDC2, hPenOld);

                if (hPen != IntPtr.Zero)
                    GDI32.DeleteObject(hPen);
            }
        }
    }
}
