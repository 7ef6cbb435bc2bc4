using System;
using System.IO;
using MiraTo;
using MiraTo.Imaging;
using MiraTo.Profile;

namespace eTiling.FocusComposite
{
    /// <summary>
    /// Focus composition: from images of one field taken at several heights it builds the image
    /// that is sharp everywhere. Each pixel is taken from the image with the strongest local
    /// contrast there (the sum of the absolute Laplacian of the grey value over a square window,
    /// FocusWindowSize); the height of that image is kept per pixel as the height map. The result is updated as each image is added, so
    /// the continuous ("Kurutto") mode and the multi-shot mode work the same way. All data stays in
    /// memory; no temporary files are made.
    /// </summary>
    public class VsfFocusComposition : IDisposable
    {
        public enum MicroscopeTypes
        {
            Standard,
            Substance
        }

        public static MicroscopeTypes MicroscopeType { get; set; }

        /// <summary>
        /// Side in pixels (odd, 3 to 15) of the square over which the focus value of each pixel is
        /// summed; kept in ProfileMFocus.ini and read when a composition takes its first image.
        /// </summary>
        public static int FocusWindowSize
        {
            get { return Math.Min(Math.Max(GetProfile().GetValue(Section, "FocusWindowSize", 3), 3), 15) | 1; }
            set { GetProfile().SetValue(Section, "FocusWindowSize", value); }
        }

        /// <summary>Shows the setting dialog of the composition, modal or not.</summary>
        public static void StartParameterSetting(bool modal)
        {
            FormFocusCompositionSetting form = new FormFocusCompositionSetting();
            if (modal)
            {
                using (form)
                {
                    form.ShowDialog();
                }
            }
            else
            {
                form.Show();
            }
        }

        private static Ini GetProfile()
        {
            return new Ini(ApplicationSetting.CombineAppDataFolder("ProfileMFocus.ini"));
        }

        private const string Section = "FocusComposition";

        private IntPtr result = IntPtr.Zero;
        private int windowSize;
        private float[] bestFocus;
        private double[] heights;

        public bool IsInitialized { get; private set; }

        public bool IsCreatedTempFile
        {
            get { return false; }
        }

        public string TempFolder
        {
            get { return Path.GetTempPath(); }
        }

        public long GetTempFileSize(JaldanixPixelFormat pixelFormat, int width, int height)
        {
            return 0;
        }

        public void StartFocusComposition(MicroscopeTypes type, bool kurutto)
        {
            this.Clear();
            MicroscopeType = type;
            this.IsInitialized = true;
        }

        public void StartKuruttoFocusComposition(MicroscopeTypes type)
        {
            this.StartFocusComposition(type, true);
        }

        public bool AddImage(IntPtr pImageData)
        {
            return this.AddImage(pImageData, 0.0);
        }

        public bool AddImage(string filePath, double height)
        {
            using (JaldanixImageData image = (JaldanixImageData)new MiraTo.Imaging.Persister.JaldanixImagePersister().LoadbyExt(filePath))
            {
                return this.AddImage(image.ImageDataPointer, height);
            }
        }

        /// <summary>
        /// Takes into the result the pixels where this image is sharper than those before. An image
        /// of another size or format than the first one is refused.
        /// </summary>
        public unsafe bool AddImage(IntPtr pImageData, double height)
        {
            ImageData s = pImageData.MarshalPtrToImageData();
            if (this.result == IntPtr.Zero)
            {
                this.windowSize = FocusWindowSize;
                this.result = JaldanixCommon.JaldanixAllocImageDataEx(s.Width, s.Height, s.PixelFormat, (Origin)s.Origin,
                    MemMode.PointerMultiple4Mode);
                JaldanixCommon.JaldanixCopyImageData(pImageData, this.result);
                this.bestFocus = new float[s.Width * s.Height];
                this.heights = new double[s.Width * s.Height];
                for (int i = 0; i < this.bestFocus.Length; i++)
                {
                    this.bestFocus[i] = -1;
                }
            }
            ImageData d = this.result.MarshalPtrToImageData();
            if (s.Width != d.Width || s.Height != d.Height || s.PixelFormat != d.PixelFormat)
            {
                return false;
            }
            float[] focus = FocusValues(s, this.windowSize);
            for (int y = 0; y < s.Height; y++)
            {
                byte* src = (byte*)s.Scan0 + y * s.Stride;
                byte* dst = (byte*)d.Scan0 + y * d.Stride;
                for (int x = 0; x < s.Width; x++)
                {
                    int i = y * s.Width + x;
                    if (focus[i] > this.bestFocus[i])
                    {
                        this.bestFocus[i] = focus[i];
                        this.heights[i] = height;
                        Buffer.MemoryCopy(src + x * s.BytesPerPixel, dst + x * d.BytesPerPixel, d.BytesPerPixel, s.BytesPerPixel);
                    }
                }
            }
            return true;
        }

        /// <summary>The result is made as the images are added; false when there is none.</summary>
        public bool MakeResultImage()
        {
            return this.result != IntPtr.Zero;
        }

        public bool GetResultImageInfo(out int width, out int height, out JaldanixPixelFormat pixelFormat)
        {
            ImageData d = (this.result == IntPtr.Zero) ? new ImageData() : this.result.MarshalPtrToImageData();
            width = d.Width;
            height = d.Height;
            pixelFormat = d.PixelFormat;
            return this.result != IntPtr.Zero;
        }

        /// <summary>Copies the result into an image of the size and format GetResultImageInfo gives.</summary>
        public void GetResultImage(IntPtr pImageData)
        {
            JaldanixCommon.JaldanixCopyImageData(this.result, pImageData);
        }

        /// <summary>
        /// Saves the result and its height map (16 bits over the range of the heights) as TDV.
        /// </summary>
        public unsafe bool SaveTDV(string filePath, double calibration, string calibrationUnit, string heightUnit)
        {
            if (this.result == IntPtr.Zero)
            {
                return false;
            }
            ImageData d = this.result.MarshalPtrToImageData();
            double min = double.MaxValue, max = double.MinValue;
            foreach (double h in this.heights)
            {
                min = Math.Min(min, h);
                max = Math.Max(max, h);
            }
            double step = (max > min) ? (max - min) / 65535 : 1;
            IntPtr heightMap = JaldanixCommon.JaldanixAllocImageDataEx(d.Width, d.Height, JaldanixPixelFormat.Gray16, (Origin)d.Origin,
                MemMode.PointerMultiple4Mode);
            try
            {
                ImageData m = heightMap.MarshalPtrToImageData();
                for (int y = 0; y < d.Height; y++)
                {
                    ushort* p = (ushort*)((byte*)m.Scan0 + y * m.Stride);
                    for (int x = 0; x < d.Width; x++)
                    {
                        p[x] = (ushort)Math.Round((this.heights[y * d.Width + x] - min) / step);
                    }
                }
                return JaldanixCommon.JaldanixSaveTDV(this.result, heightMap, calibrationUnit, heightUnit,
                    calibration, step, min, filePath) != 0;
            }
            finally
            {
                JaldanixCommon.JaldanixFreeImageData(heightMap);
            }
        }

        public void Dispose()
        {
            this.Clear();
        }

        private void Clear()
        {
            if (this.result != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeImageData(this.result);
                this.result = IntPtr.Zero;
            }
            this.bestFocus = null;
            this.heights = null;
        }

        /// <summary>
        /// The sum of the absolute Laplacian of the grey value over the size x size square around
        /// each pixel (memory row order); 0 where the square leaves the image.
        /// </summary>
        private static unsafe float[] FocusValues(ImageData s, int size)
        {
            int w = s.Width, h = s.Height;
            float[] grey = new float[w * h];
            for (int y = 0; y < h; y++)
            {
                byte* p = (byte*)s.Scan0 + y * s.Stride;
                for (int x = 0; x < w; x++, p += s.BytesPerPixel)
                {
                    grey[y * w + x] = (s.BytesPerPixel == 2) ? *(ushort*)p
                        : (s.BytesPerPixel >= 3) ? (p[0] + p[1] + p[2]) / 3f : *p;
                }
            }
            float[] laplacian = new float[w * h];
            for (int y = 1; y < h - 1; y++)
            {
                for (int x = 1; x < w - 1; x++)
                {
                    int i = y * w + x;
                    laplacian[i] = Math.Abs(4 * grey[i] - grey[i - 1] - grey[i + 1] - grey[i - w] - grey[i + w]);
                }
            }
            // Summed along the rows, then down the columns.
            int r = size / 2;
            float[] rows = new float[w * h];
            float[] focus = new float[w * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = r; x < w - r; x++)
                {
                    for (int d = -r; d <= r; d++)
                    {
                        rows[y * w + x] += laplacian[y * w + x + d];
                    }
                }
            }
            for (int y = r; y < h - r; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    for (int d = -r; d <= r; d++)
                    {
                        focus[y * w + x] += rows[(y + d) * w + x];
                    }
                }
            }
            return focus;
        }
    }
}
