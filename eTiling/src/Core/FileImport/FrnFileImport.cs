/*
 * Reads an FRN file at a fixed path in stages. LoadInfo fetches size, stored and raw pixel
 * formats, XY calibration and Z calibration. LoadTexture loads pixels into a native image,
 * LoadTextureBitmap renders them into a managed Bitmap, and LoadHeightData loads the raw values
 * into a native height image plus a HeightMapImageInfo. Every loader runs LoadInfo first if it has
 * not completed. Only one of the two texture loaders can succeed per instance, and the height data
 * can be loaded once. The destroy flags passed to the loaders decide whether Dispose frees the
 * results, so a caller that keeps them can take ownership.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using Win32API;
using MiraTo;
using MiraTo.Imaging;
using eTiling.Imaging;
using Logging;

namespace eTiling.Core.FileImport
{
    /// <summary>
    /// FRNファイルからプレビュー画像を取込
    /// </summary>
    internal class FrnFileImport : IDisposable
    {
        private readonly string file;
        /// <summary>
        /// Set only at the end of a successful LoadInfo, which lets the loaders skip a second
        /// header read.
        /// </summary>
        private bool loadInfo;

        private int width;
        private int height;
        /// <summary>
        /// Pixel format reported by JaldanixGetFrnData; used for non-16-bit texture loads through
        /// JaldanixLoadFrn.
        /// </summary>
        private JaldanixPixelFormat frnFormat;
        /// <summary>
        /// Raw pixel format; it selects the 16-bit branches and sizes the height buffer.
        /// </summary>
        private JaldanixPixelFormat imageFormat;
        private double xyCalib;
        private string xyCalibUnit;
        private JaldanixCommon.JaldanixFrnCalibration gcalibration;

        private IntPtr pTextureImage = IntPtr.Zero;
        /// <summary>
        /// Covers both the native texture and the Bitmap. When false, Dispose releases neither of
        /// them.
        /// </summary>
        private bool textureImageDestroy = true;
        private Bitmap textureBitmap;
        private IntPtr pHeightImage = IntPtr.Zero;
        /// <summary>
        /// When false, Dispose leaves pHeightImage to whoever took it from HeightImage.
        /// </summary>
        private bool heightImageDestroy = true;
        private HeightMapImageInfo heightData = null;

        // インスタンス

        /// <summary>
        /// インスタンスを生成する
        /// </summary>
        /// <param name="file">読み込みファイルパス</param>
        public FrnFileImport(string file)
        {
            this.file = file;
        }

        /// <summary>
        /// オブジェクトの破棄
        /// </summary>
        public void Dispose()
        {
            // Both texture results are released only when the last texture loader asked for it.
            // Fields are reset so that Dispose can run twice.
            if (this.textureImageDestroy)
            {
                if (this.textureBitmap != null)
                {
                    this.textureBitmap.Dispose();
                    this.textureBitmap = null;
                }
                if (this.pTextureImage != IntPtr.Zero)
                {
                    JaldanixCommon.JaldanixFreeImageData(this.pTextureImage);
                    this.pTextureImage = IntPtr.Zero;
                }
            }

            // The managed height info is always dropped, whatever the flag says.
            this.heightData = null;
            if (this.heightImageDestroy && (this.pHeightImage != IntPtr.Zero))
            {
                JaldanixCommon.JaldanixFreeImageData(this.pHeightImage);
                this.pHeightImage = IntPtr.Zero;
            }
        }

        /// <summary>
        /// FRNファイルから読込んだ画像を取得する
        /// </summary>
        public IntPtr TextureImage
        {
            // Zero until LoadTexture succeeds; LoadTextureBitmap never sets it.
            get { return this.pTextureImage; }
        }

        /// <summary>
        /// 取得した画像のサイズを取得する
        /// </summary>
        public Size TextureImageSize
        {
            // Reports (0, 0) until LoadInfo has run.
            get { return new Size(this.width, this.height); }
        }

        /// <summary>
        /// 読み込んだ画像をビットマップで取得する
        /// </summary>
        public Bitmap TextureBitmap
        {
            // Null until LoadTextureBitmap succeeds.
            get { return this.textureBitmap; }
        }
        
        /// <summary>
        /// 取得した画像のピクセルフォーマットを取得する
        /// </summary>
        public JaldanixPixelFormat ImageFormat
        {
            // This is the raw format, not the stored FRN format.
            get { return this.imageFormat; }
        }

        /// <summary>
        /// FRNファイルから読込んだ高さデータ(画像)を取得する
        /// </summary>
        public IntPtr HeightImage
        {
            get { return this.pHeightImage; }
        }
        
        /// <summary>
        /// FRNファイルから読込んだ高さデータ情報を取得する
        /// </summary>
        public HeightMapImageInfo HeightData
        {
            get { return this.heightData; }
        }

        /// <summary>
        /// FRNファイルから読込んだ高さデータのキャリブレーション情報を取得する
        /// </summary>
        public JaldanixCommon.JaldanixFrnCalibration GCalibration
        {
            // A default struct until LoadInfo fills it.
            get { return this.gcalibration; }
        }

        /// <summary>
        /// FRNファイルから読込んだXYキャリブレーション値を取得する
        /// </summary>
        public double XYCalibration
        {
            get { return this.xyCalib; }
        }

        /// <summary>
        /// FRNファイルから読込んだXYキャリブレーション単位を取得する
        /// </summary>
        public string XYCalibrationUnit
        {
            get { return this.xyCalibUnit; }
        }

        /// <summary>
        /// KS用Gキャリブレーション情報として取得する
        /// </summary>
        public JaldanixCalibrationET GCalibrationET
        {
            // Builds a new copy on each read. The axis name is widened into a 64-byte array, with
            // zero padding after the copied bytes; this reads gcalibration as LoadInfo filled it.
            get
            {
                JaldanixCalibrationET c = new JaldanixCalibrationET();
                c.Type = this.gcalibration.Type;
                c.Coefficient = this.gcalibration.Coefficient;
                c.Unit = this.gcalibration.Unit;
                c.IsEnableMinus = this.gcalibration.IsEnableMinus;
                c.YAxisName = new byte[64];
                Array.Copy(this.gcalibration.YAxisName, c.YAxisName, Math.Min(this.gcalibration.YAxisName.Length, c.YAxisName.Length));
                return c;
            }
        }

        // メソッド

        /// <summary>
        /// FRNファイル情報を読込む
        /// </summary>
        public void LoadInfo()
        {
            this.gcalibration = new JaldanixCommon.JaldanixFrnCalibration();
            // Buffer for the native call to write the unit text into; the result is trimmed.
            StringBuilder xyCalibUnit = new StringBuilder(100);
            JaldanixCommon.JaldanixGetFrnData(this.file, out this.width, out this.height, out this.frnFormat, out this.xyCalib, xyCalibUnit, out this.gcalibration);
            this.xyCalibUnit = xyCalibUnit.ToString().Trim();
            // The raw format is queried separately from the header values above, because it can
            // differ from frnFormat.
            JaldanixCommon.JaldanixGetFrnRawImageFormat(this.file, out this.imageFormat);
            // Set last, so if either native call throws, the next loader runs LoadInfo again.
            this.loadInfo = true;
        }

        /// <summary>
        /// FRNファイルからの画像を読み込む
        /// </summary>
        /// <param name="textureImageDestroy">オブジェクト破棄時に画像を破棄するかどうか</param>
        public void LoadTexture(bool textureImageDestroy)
        {
            // Throws if either texture form already exists, so LoadTexture and LoadTextureBitmap
            // exclude each other.
            if ((this.textureBitmap != null) || (this.pTextureImage != IntPtr.Zero))
            {
                throw new InvalidOperationException();
            }

            if (!this.loadInfo)
            {
                this.LoadInfo();
            }
            // Stored before loading, so Dispose follows this call's choice even if the load below
            // throws.
            this.textureImageDestroy = textureImageDestroy;

            // 16-bit gray data is loaded raw without a flip. Other formats are loaded through
            // JaldanixLoadFrn and then flipped vertically.
            if ((this.imageFormat == JaldanixPixelFormat.VisPixelFormatGray16)
                || (this.imageFormat == JaldanixPixelFormat.VisPixelFormatPaletteGray16))
            {
                this.pTextureImage = JaldanixCommon.JaldanixAllocImageData(this.width, this.height, this.imageFormat);
                JaldanixCommon.JaldanixLoadFrnRawImage(this.file, this.pTextureImage);
            }
            else
            {
                // The buffer uses frnFormat here, because JaldanixLoadFrn fills it in the stored
                // format.
                this.pTextureImage = JaldanixCommon.JaldanixAllocImageData(this.width, this.height, this.frnFormat);

                JaldanixCommon.JaldanixLoadFrn(this.file, this.pTextureImage);                
                JaldanixCommon.JaldanixFlipVertical(this.pTextureImage);
            }
        }

        /// <summary>
        /// FRNファイルからの画像を表示用ビットマップを作成
        /// </summary>
        /// <param name="textureImageDestroy">オブジェクト破棄時に画像を破棄するかどうか</param>
        /// <param name="displayRange">表示レンジ</param>
        public void LoadTextureBitmap(bool textureImageDestroy, VsRange displayRange)
        {
            // The same guard as LoadTexture, so after either texture loader has succeeded, this
            // one throws.
            if ((this.textureBitmap != null) || (this.pTextureImage != IntPtr.Zero))
            {
                throw new InvalidOperationException();
            }

            if (!this.loadInfo)
            {
                this.LoadInfo();
            }
            this.textureImageDestroy = textureImageDestroy;


            if ((this.imageFormat == JaldanixPixelFormat.VisPixelFormatGray16)
                || (this.imageFormat == JaldanixPixelFormat.VisPixelFormatPaletteGray16))
            {
                // Temporary native buffer; only the rendered Bitmap is kept, and the finally block
                // frees this buffer.
                IntPtr rawImg = JaldanixCommon.JaldanixAllocImageData(this.width, this.height, this.imageFormat);
                try
                {
                    JaldanixCommon.JaldanixLoadFrnRawImage(this.file, rawImg);

                    using (ETImageData img = new ETImageData(rawImg, false))
                    {
                        // The display range must be applied before UpdateImage so that the bitmap
                        // reflects it.
                        img.DisplayRange = displayRange;
                        img.UpdateImage();
                        this.textureBitmap = img.GetDisplayBitmap();
                    }
                }
                finally
                {
                    if (rawImg != IntPtr.Zero)
                    {
                        JaldanixCommon.JaldanixFreeImageData(rawImg);
                        rawImg = IntPtr.Zero;
                    }
                }
            }
            else
            {
                // Same stored-format load and vertical flip as the non-16-bit branch of
                // LoadTexture.
                IntPtr rawImg = JaldanixCommon.JaldanixAllocImageData(this.width, this.height, this.frnFormat);
                try
                {
                    JaldanixCommon.JaldanixLoadFrn(this.file, rawImg);
                    JaldanixCommon.JaldanixFlipVertical(rawImg);
                    // The pixels are copied (8-bit through the image's palette, or a gray ramp
                    // without one) into a 24bpp bitmap that owns its own memory, so textureBitmap
                    // stays valid after rawImg is freed.
                    using (Bitmap bmp = TilingUtility.ImageDataToBitmap(rawImg))
                    {
                        this.textureBitmap = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format24bppRgb);
                        using (Graphics g = Graphics.FromImage(this.textureBitmap))
                        {
                            g.DrawImage(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
                        }
                    }
                }
                finally
                {
                    if (rawImg != IntPtr.Zero)
                    {
                        JaldanixCommon.JaldanixFreeImageData(rawImg);
                        rawImg = IntPtr.Zero;
                    }
                }
            }
        }

        /// <summary>
        /// FRNファイルから高さデータを読み込む
        /// </summary>
        /// <param name="heightImageDestroy">オブジェクト破棄時に画像を破棄するかどうか</param>
        public void LoadHeightData(bool heightImageDestroy)
        {
            // Unlike the texture loaders, this reads the header before checking the guard.
            if (!this.loadInfo)
            {
                this.LoadInfo();
            }

            // Height data can be loaded once per instance.
            if (this.pHeightImage != IntPtr.Zero)
            {
                throw new InvalidOperationException();
            }

            this.heightImageDestroy = heightImageDestroy;
            // The buffer uses the raw image format, not frnFormat, because JaldanixLoadFrnRawImage
            // fills it.
            this.pHeightImage = JaldanixCommon.JaldanixAllocImageData(this.width, this.height, this.imageFormat);
            JaldanixCommon.JaldanixLoadFrnRawImage(this.file, this.pHeightImage);

            // Any unit not listed leaves zUnit as an empty string.
            string zUnit = "";
            switch (this.gcalibration.Unit)
            {
                case JaldanixCalibrationUnit.VisCalibUnitPixel: zUnit = "pixel"; break;
                case JaldanixCalibrationUnit.VisCalibUnitNm: zUnit = "nm"; break;
                case JaldanixCalibrationUnit.VisCalibUnitUm: zUnit = "um"; break;
                case JaldanixCalibrationUnit.VisCalibUnitMm: zUnit = "mm"; break;
                case JaldanixCalibrationUnit.VisCalibUnitCm: zUnit = "cm"; break;
                case JaldanixCalibrationUnit.VisCalibUnitM: zUnit = "m"; break;
                case JaldanixCalibrationUnit.VisCalibUnitKm: zUnit = "km"; break;
                case JaldanixCalibrationUnit.VisCalibUnitMil: zUnit = "mil"; break;
                case JaldanixCalibrationUnit.VisCalibUnitInch: zUnit = "inch"; break;
            }
            // The Z calibration coefficients A and B and the single XY value and unit from the
            // file fill the info; the XY value and unit each fill two parameter slots.
            this.heightData = new HeightMapImageInfo(
                "", "",
                this.width, 
                this.height,
                0, 65535,
                0, 255,
                this.gcalibration.Coefficient.A,
                this.xyCalib,
                this.xyCalib,
                this.gcalibration.Coefficient.B,
                this.xyCalibUnit,
                this.xyCalibUnit,
                zUnit);
        }
    }
}
