using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging {
    /// <summary>
    /// DIB D[b^B[WAvP[VNX
    /// </summary>
    public class JaldanixDib : IJaldanixImage, IDisposable, ICloneable {
        // DIB L
        private IntPtr hDib = IntPtr.Zero;

        // sNZ
        private int width;

        // sNZ
        private int height;

        // sNZʒi[oCgj
        private int bytesPerPixel;

        // sNZl
        private int maxVal;

        // sNZ
        private int depth;

        // pX
        private JaldanixPixelFormat format = JaldanixPixelFormat.Gray8;

        // [NX
        private bool dispose = true;

        // stride
        private int stride;

        // JaldanixImageData A[LeNg(t@)DLL
        [DllImport("VSImaging.dll")]
        private static extern IntPtr JaldanixAllocDIB(int nWidth, int nHeight, JaldanixPixelFormat nPixelFormat);
        [DllImport("VSImaging.dll")]
        private static extern IntPtr JaldanixFreeDIB(IntPtr hDIB);
        [DllImport("VSImaging.dll")]
        private static extern bool JaldanixGetDIBProperty(IntPtr hSrcDIB, ref int lWidth, ref int lHeight,
            ref int lBitCount, ref int lDIBWidthBytes);
        [DllImport("VSImaging.dll")]
        internal static extern IntPtr JaldanixDibToImageData(IntPtr pDIB);
        [DllImport("VSImaging.dll")]
        internal static extern IntPtr JaldanixAllocDIBFromImageData(IntPtr pImageData);

        /// <summary>
        /// RXgN^
        /// </summary>
        /// <param name="width">snZ</param>
        /// <param name="height">sNZ</param>
        /// <param name="format">sNZ𗬃t@}bg</param>
        public JaldanixDib(int width, int height, JaldanixPixelFormat format) {
            // The native call returns a zero handle on failure, so no half-built object is left
            // holding an invalid DIB.
            hDib = JaldanixAllocDIB(width, height, format);
            if (hDib == IntPtr.Zero) {
                throw new Exception();
            }
            this.width = width;
            this.height = height;
            this.format = format;

            // Width and height are reread from the allocated DIB, so the fields reflect what the
            // native side actually created rather than the arguments.
            ReflectFromImageData();

        }

        /// <summary>
        /// RXgN^
        /// </summary>
        /// <param name="hDib">DIB hñl</param>
        /// <param name="format">sNZ𗬃t@}bg</param>
        /// <param name="dispose">DIB ēl̉悤{qw</param>
        public JaldanixDib(IntPtr hDib, JaldanixPixelFormat format, bool dispose) {
            // A zero handle is rejected up front because ReflectFromImageData would otherwise
            // query properties of nothing.
            if (hDib == IntPtr.Zero) {
                throw new Exception();
            }
            this.format = format;
            this.hDib = hDib;
            ReflectFromImageData();
            // Set last, so if ReflectFromImageData throws, the flag keeps its default of true.
            this.dispose = dispose;
        }

        /// <summary>
        /// RXgN^
        /// </summary>
        /// <param name="hDib">DIB hñl</param>
        /// <param name="format">sNZ𗬃t@}bg</param>
        public JaldanixDib(IntPtr hDib, JaldanixPixelFormat format)
            : this(hDib, format, true) {
        }


        /// <summary>
        /// RXgN^
        /// </summary>
        /// <param name="image">sNZf[^Ap</param>
        public JaldanixDib(JaldanixImageData image) {
            if (image == null) {
                throw new Exception();
            }
            // The new DIB is allocated from the image data, so this instance owns it and Dispose
            // frees it.
            IntPtr ptr = JaldanixAllocDIBFromImageData(image.ImageDataPointer);
            if (ptr == IntPtr.Zero) {
                throw new Exception();
            }
            format = image.PixelFormat;
            hDib = ptr;
            ReflectFromImageData();
            dispose = true;
        }



        /// <summary>
        /// DIB leB[h
        /// </summary>
        public void Dispose() {
            // Handles passed in with dispose false belong to the caller and are never freed here.
            if (dispose) {
                if (hDib != IntPtr.Zero) {
                    hDib = JaldanixFreeDIB(hDib);
                    // Zeroed after freeing so a second Dispose call does nothing.
                    hDib = IntPtr.Zero;
                }
            }
        }

        public object Clone() {
            throw new Exception("The method or operation is not implemented.");
        }

        #region 

        /// <summary>
        /// snZ̎擾
        /// </summary>
        public int Width {
            get { return width; }
        }

        /// <summary>
        /// sNZ̎擾
        /// </summary>
        public int Height {
            get { return height; }
        }

        /// <summary>
        /// sNZ̕oCgZ̎擾
        /// </summary>
        public int BytesPerPixel {
            get { return bytesPerPixel; }
        }

        /// <summary>
        /// 摜f[^t@}bg
        /// </summary>
        public JaldanixPixelFormat PixelFormat {
            get { return format; }
        }

        /// <summary>
        /// ̂̌̎擾
        /// </summary>
        public JaldanixOrigin Origin {
            get {
                // DIB rows are stored bottom-up, so the origin is always reported as lower left.
                return JaldanixOrigin.LowerLeft;
            }
        }

        #endregion

        #region t@}bg𔻒

        /// <summary>
        /// 󂯓ꂽ摜f[^̃s̃tH[}bg`Dݒ̔
        /// </summary>
        public bool IsFormatGrayscale {
            get {
                return VSImaginDLL.JaldanixIsFormatGrayscale(format);
            }
        }

        /// <summary>
        /// 󂯓ꂽ摜f[^̃s̃tH[}bg`Dݒ̔
        /// </summary>
        public bool IsFormatBgr {
            get {
                return VSImaginDLL.JaldanixIsFormatBgr(format);
            }
        }

        /// <summary>
        /// 󂯓ꂽ摜f[^̃s̃tH[}bg`Dݒ̔
        /// </summary>
        public bool IsFormatIndexed {
            get {
                return VSImaginDLL.JaldanixIsFormatIndexed(format);
            }
        }

        #endregion

        #region l

        /// <summary>
        /// ŝƂ͂̍lĎ悤uő̒lv̎擾
        /// </summary>
        public int MaxValue {
            get { return maxVal; }
        }

        #endregion

        #region sNZ

        /// <summary>
        /// s̐[
        /// </summary>
        public int Depth {
            get { return depth; }
        }

        #endregion

        /// <summary>
        /// Checks whether the given image has the same width and height.
        /// </summary>
        /// <param name="image">Image to compare with</param>
        public bool IsSameSize(IJaldanixImage image) {
            return (width == image.Width) && (height == image.Height);
        }

        /// <summary>
        /// Checks whether the given image has the same pixel format.
        /// </summary>
        /// <param name="image">Image to compare with</param>
        public bool IsSamePixelFormat(IJaldanixImage image) {
            return PixelFormat == image.PixelFormat;
        }

        /// <summary>
        /// Copies this image into the given image.
        /// </summary>
        /// <param name="image">Destination image</param>
        public void Copy(IJaldanixImage image) {
            // Each call wraps this DIB in a temporary JaldanixImageData that is disposed right after,
            // so no wrapper outlives the call.
            using (JaldanixImageData imageData = new JaldanixImageData(this)) {
                imageData.Copy(image);
            }
        }

        /// <summary>
        /// Fills the region of interest with the given color.
        /// </summary>
        /// <param name="roi">Region to fill</param>
        /// <param name="color">Fill color</param>
        public bool Fill(IRoi roi, int color) {
            using (JaldanixImageData imageData = new JaldanixImageData(this)) {
                return imageData.Fill(roi, color);
            }
        }

        /// <summary>
        /// Gets the color of the pixel at the given position.
        /// </summary>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        public JaldanixColor GetPixel(int x, int y) {
            using (JaldanixImageData imageData = new JaldanixImageData(this)) {
                return imageData.GetPixel(x, y);
            }
        }

        /// <summary>
        /// DIB art@
        /// </summary>
        public IntPtr Handle {
            get { return hDib; }
        }

        /// <summary>
        /// DIB̏
        /// </summary>
        private void ReflectFromImageData() {
            int width = 0;
            int height = 0;
            int bitCount = 0;
            int dibWidthBytes = 0;
            bool result = JaldanixDib.JaldanixGetDIBProperty(hDib, ref width, ref height, ref bitCount, ref dibWidthBytes);
            if (!result) {
                throw new Exception();
            }
            this.width = width;
            this.height = height;
            // Integer division drops any remainder; a bit count of 24 gives 3, while anything
            // under 8 gives 0.
            this.bytesPerPixel = bitCount / 8;        // CWFϊs
            // Stride is the row length in bytes as reported by the native side, which may exceed
            // width times bytesPerPixel because of row padding.
            this.stride = dibWidthBytes;

            uint v = VSImaginDLL.JaldanixGetMaxVal(this.format);
            // Zero means the format is not known to the native library, so construction fails
            // instead of storing a zero maximum.
            if (v == 0) {
                throw new Exception();
            }
            this.maxVal = (int)v;

            uint d = VSImaginDLL.JaldanixGetDepth(this.format);
            // Same rule as the maximum value: a zero depth marks an unsupported format.
            if (d == 0) {
                throw new Exception();
            }
            this.depth = (int)d;
        }

        public int Stride {
            get { return stride; }
        }
    }
}
