/*
 * Writes a texture image and a height map to a TDR 3D data file, optionally clipped to a
 * rectangle. The constructor converts the float height map into an owned 16-bit, top-left buffer
 * and keeps the Z scale and minimum from that conversion. The texture pointer is only referenced
 * and never freed here. Do saves through SaveTdr, which packs the height rows, wraps the texture
 * in a 24-bit DIB and hands both to the 3D file writer. Do frees the height buffer when it
 * finishes, so a second call throws.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using MiraTo;
using MiraTo.Imaging;
using Origin = MiraTo.Imaging.Origin;

namespace eTiling.Core.FileExport
{
    /// <summary>
    /// Tdr
    /// </summary>
    internal class TdrFileExport : IFileExport
    {
        private readonly double xyCalib;
        private readonly double zCalib;
        private readonly string xyCalibUnit;
        private readonly string zCalibUnit;
        private readonly double heightMin;
        /// <summary>
        /// Not readonly because Do and Dispose reset it to zero after freeing it, which keeps it
        /// from being freed twice.
        /// </summary>
        private IntPtr heightImage = IntPtr.Zero;
        private readonly IntPtr textureImage = IntPtr.Zero;

        public TdrFileExport(IntPtr _heightImageFloat, IntPtr _textureImage, double _xyCalib, string _xyCalibUnit, string _zCalibUnit)
        {
            var imageData = Utility.MarshalPtrToImageData(_heightImageFloat);
            // Allocated at the float map's size as 16-bit mono with top-left origin; its row
            // stride may exceed width times two bytes, and SaveTdr checks for that.
            this.heightImage = JaldanixCommon.JaldanixAllocImageDataEx((int)imageData.Width, (int)imageData.Height, JaldanixPixelFormat.JaldanixPixFmt16bitMono, Origin.OriginTopLeft, MemMode.PointerMultiple4Mode);
            // Only heightMin and zCalib are kept from the conversion, and zCalib becomes the Z
            // calibration in the saved file.
            JaldanixProcessing.JaldanixConvertImageDataFloatTo16bit(_heightImageFloat, this.heightImage, 0, out this.heightMin, out _, out this.zCalib);

            this.textureImage = _textureImage;
            this.xyCalib = _xyCalib;
            this.xyCalibUnit = _xyCalibUnit;
            this.zCalibUnit = _zCalibUnit;
        }

        public void Dispose()
        {
            if (this.heightImage != IntPtr.Zero)
            {
                JaldanixCommon.JaldanixFreeImageData(this.heightImage);
                this.heightImage = IntPtr.Zero;
            }
        }

        public void Do(string _fileName, Rectangle _clippingRect)
        {
            // The height buffer exists only until the first Do finishes, so any later call ends
            // here.
            if (this.heightImage == IntPtr.Zero)
            {
                throw new InvalidOperationException();
            }

            try
            {
                // On this path SaveTdr may repack the owned height buffer in place, which is
                // harmless because the finally frees it right after.
                if (_clippingRect.IsEmpty)
                {
                    SaveTdr(_fileName, this.textureImage, this.heightImage);
                    return;
                }

                var imageTex = Utility.MarshalPtrToImageData(this.textureImage);
                var imageData = Utility.MarshalPtrToImageData(this.heightImage);

                // Clip buffers take the rectangle's size. The texture clip keeps the source pixel
                // format so CreateTextureHdibFromImageData can still convert it, and the height
                // clip is 16-bit mono like its source.
                var tex = JaldanixCommon.JaldanixAllocImageData(_clippingRect.Width, _clippingRect.Height, imageTex.PixelFormat);
                var hei = JaldanixCommon.JaldanixAllocImageData(_clippingRect.Width, _clippingRect.Height, JaldanixPixelFormat.JaldanixPixFmt16bitMono);
                try
                {
                    JaldanixRect rect;
                    rect.X = _clippingRect.X;
                    rect.Y = _clippingRect.Y;
                    rect.Width = (uint)_clippingRect.Width;
                    rect.Height = (uint)_clippingRect.Height;

                    // A top-left height buffer is flipped before copying and flipped back
                    // afterwards, so the rectangle is applied to the height data in bottom-left
                    // orientation while the buffer ends as it started.
                    if ((Origin)imageData.Origin == Origin.OriginTopLeft) TilingUtility.RotateFlip(this.heightImage); /// BottomLeft変更
                    JaldanixCommon.JaldanixCopyImageDataRect(this.textureImage, tex, rect);
                    JaldanixCommon.JaldanixCopyImageDataRect(this.heightImage, hei, rect);
                    if ((Origin)imageData.Origin == Origin.OriginTopLeft) TilingUtility.RotateFlip(this.heightImage); /// 戻す


                    SaveTdr(_fileName, tex, hei);
                }
                finally
                {
                    if (tex != IntPtr.Zero)
                    {
                        JaldanixCommon.JaldanixFreeImageData(tex);
                    }
                    if (hei != IntPtr.Zero)
                    {
                        JaldanixCommon.JaldanixFreeImageData(hei);
                    }
                }
            }
            finally
            {
                // Runs on every exit, including failures, so the height buffer is released once
                // here and Dispose then finds it already zero.
                JaldanixCommon.JaldanixFreeImageData(this.heightImage);
                this.heightImage = IntPtr.Zero;
            }
        }

        private void SaveTdr(string _fileName, IntPtr _pTexture, IntPtr _pHeight)
        {
            var hTex = CreateTextureHdibFromImageData(_pTexture);

            // TDRファイルにおいて、画像のBytesPerPixelが異なってしまう場合がある・・・
            var imageData = Utility.MarshalPtrToImageData(_pHeight);
            var destBytePerPixel = imageData.Width * imageData.BytesPerPixel;
            // When rows are padded, each row is moved down in place so the buffer becomes tightly
            // packed. For width 1001 at 2 bytes per pixel and stride 2004, row 1 moves from offset
            // 2004 to 2002 and row 2 from 4008 to 4004. The copy goes through a temporary array
            // and never moves data to a higher offset, so rows not yet read stay intact.
            if (destBytePerPixel != imageData.Stride)
            {
                var bytes = new Byte[destBytePerPixel];
                for (Int32 y = 0; y < imageData.Height; y++)
                {
                    var srcOffset = y * imageData.Stride;
                    Marshal.Copy(new IntPtr(((IntPtr)imageData.Scan0).ToInt64() + srcOffset), bytes, 0, bytes.Length);
                    var dstPtrOffset = y * destBytePerPixel;
                    var dstHeiPtr = new IntPtr(((IntPtr)imageData.Scan0).ToInt64() + dstPtrOffset);
                    Marshal.Copy(bytes, 0, dstHeiPtr, bytes.Length);
                }
            }
            try
            {
                // X and Y share xyCalibUnit and xyCalib while Z uses zCalibUnit and zCalib; the
                // height data is passed only by its start address, with no stride, after the
                // packing above. The DIB is freed in the finally once the writer returns.
                Jaldanix3DDataFileInOut.Save3DData(_fileName, hTex, imageData.Scan0, this.xyCalibUnit, this.xyCalibUnit, this.zCalibUnit, this.xyCalib, this.xyCalib, this.zCalib, 0, 70, 100, 100);
            }
            finally
            {
                FreeHdib(hTex);
            }
        }

        private static IntPtr CreateTextureHdibFromImageData(IntPtr _pImageData)
        {
            var imageData = Utility.MarshalPtrToImageData(_pImageData);

            ushort bitCount = 24;
            // Rows of a 24-bit DIB are padded to whole 32-bit units: for width 10, (240 + 31) &
            // ~31 = 256 bits, and shifting right by 3 gives 32 bytes, of which 30 hold pixels.
            var texStride = (int)((((bitCount * imageData.Width) + 31) & ~31) >> 3);
            var headerSize = Marshal.SizeOf(typeof(BITMAPINFOHEADER));
            var texSize = texStride * (int)imageData.Height;
            // The block holds the header followed directly by the pixels, with no colour table;
            // the caller owns it and releases it with FreeHdib.
            var hHdib = Marshal.AllocHGlobal(headerSize + texSize);
            unsafe
            {
                var pHdib = (Byte*)hHdib.ToPointer();
                var pBmInfoHeader = ((BITMAPINFOHEADER*)pHdib);
                pBmInfoHeader->biSize = (UInt32)headerSize;
                pBmInfoHeader->biWidth = (Int32)imageData.Width;
                // A positive height marks a bottom-up DIB in the BMP format, so the first row in
                // memory is the bottom row of the picture.
                pBmInfoHeader->biHeight = (Int32)imageData.Height;
                pBmInfoHeader->biPlanes = 1;
                pBmInfoHeader->biBitCount = bitCount;
                pBmInfoHeader->biCompression = Win32API.Kernel32.BI_RGB;
                pBmInfoHeader->biSizeImage = (UInt32)texSize;
                pBmInfoHeader->biXPelsPerMeter = 0;
                pBmInfoHeader->biYPelsPerMeter = 0;
                pBmInfoHeader->biClrUsed = 0;
                pBmInfoHeader->biClrImportant = 0;

                // When the source stride already equals the 24-bit DIB stride, the whole pixel
                // block is copied as is, without conversion.
                if (texStride == imageData.Stride)
                {
                    // ポインタでコピー
                    IntPtr pTex = new IntPtr(pHdib + headerSize);
                    Win32API.Kernel32.CopyMemory(pTex, imageData.Scan0, texSize);
                }
                else
                {
                    var pText = (Byte*)(pHdib + headerSize);
                    var pSrcText = (Byte*)((IntPtr)imageData.Scan0).ToPointer();
                    switch (imageData.PixelFormat)
                    {
                        case JaldanixPixelFormat.JaldanixPixFmt8bitMono:
                            for (int y = 0; y < imageData.Height; y++)
                            {
                                var pDstText = pText + texStride * y;
                                var pSrc = pSrcText + imageData.Stride * y;
                                for (int x = 0; x < imageData.Width; x++)
                                {
                                    // 8-bit mono: each grey value is written to all three colour
                                    // bytes.
                                    var mono = (Byte)(*(Byte*)pSrc);
                                    *pDstText = mono;
                                    *(pDstText + 1) = mono;
                                    *(pDstText + 2) = mono;
                                    pDstText += 3;
                                    pSrc += 1;
                                }
                            }
                            break;
                        case JaldanixPixelFormat.JaldanixPixFmt16bitMono:
                            for (int y = 0; y < imageData.Height; y++)
                            {
                                var pDstText = pText + texStride * y;
                                var pSrc = (UInt16*)(pSrcText + imageData.Stride * y);
                                for (int x = 0; x < imageData.Width; x++)
                                {
                                    // 16-bit mono is scaled to 0..255 and truncated: 32768 / 65535
                                    // * 255 is about 127.5 and is stored as 127, while 65535 gives
                                    // 255.
                                    var mono = (Byte)((*(UInt16*)pSrc) / (Double)UInt16.MaxValue * Byte.MaxValue);
                                    *pDstText = mono;
                                    *(pDstText + 1) = mono;
                                    *(pDstText + 2) = mono;
                                    pDstText += 3;
                                    pSrc += 1;
                                }
                            }
                            break;
                        default:
                            // Any other pixel format whose stride does not match throws.
                            throw new Exception();
                    }
                }
            }
            return hHdib;
        }

        private static void FreeHdib(IntPtr _hDib)
        {
            Marshal.FreeHGlobal(_hDib);
        }
    }
}
