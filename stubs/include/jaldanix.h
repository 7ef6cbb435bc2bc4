/* Types shared by the native replacements of the maker's imaging libraries (stubs/).
 * They mirror the C# side: MiraTo.JaldanixPixelFormat (MiraTo), the native ImageData
 * header read through Marshal.PtrToStructure, JaldanixColorPalette, JaldanixRect/Point,
 * BlockImageData (eTiling/src/MiraTo/Imaging). Change both sides together. */
#ifndef JALDANIX_H
#define JALDANIX_H
#include <stdint.h>

typedef enum {
    JPF_Bit1 = 0,
    JPF_Gray8 = 1,
    JPF_PixelFormat8bppIndexed = 2,
    JPF_Gray16 = 3,
    JPF_VisPixelFormatPalette16 = 4,
    JPF_VisPixelFormatPaletteGray16 = 5,
    JPF_Bgr24 = 6,
    JPF_BGRColor32 = 7,
    JPF_Float = 8,
    JPF_JaldanixPixelFormat32U = 9,
    JPF_Gray64 = 10,
    JPF_Bgr48 = 11,
    JPF_Bit8 = 12,
    JPF_Unknown = 13,
    JPF_Bgr565 = 14,
    JPF_BayerMosaicGB12 = 15,
    JPF_Gray24 = 16,
    JPF_Gray8Reversed = 17,
    JPF_Gray16Reversed = 18,
    JPF_Gray16Color = 19,
    JPF_Indexed2 = 20,
    JPF_Indexed4 = 21,
    JPF_Indexed24 = 22,
    JPF_Monochrome4 = 23,
    JPF_Monochrome10 = 24,
    JPF_Monochrome11 = 25,
    JPF_Decimal08 = 26,
    JPF_Decimal16 = 27,
    JPF_RDecimal08 = 28,
    JPF_RGray16 = 29,
    JPF_Color08 = 30,
    JPF_RColor08 = 31,
    JPF_ColorCulc = 32,
    JPF_ColorCulc08 = 33,
    JPF_RColorCulc08 = 34,
    JPF_Complex = 35,
    JPF_Float32Indexed16 = 36,
    JPF_Float64Indexed16 = 37,
    JPF_Rgb96Float32 = 38,
    JPF_Rgb192Float64 = 39,
    JPF_JaldanixCmykLight = 40,
    JPF_JaldanixVeryFloat16 = 41,
    JPF_JaldanixPixelFormat24bppLab = 42,
    JPF_ePixelFormat36bppBGR = 43,
} JaldanixPixelFormat;

typedef enum { OriginTopLeft = 0, OriginBottomLeft = 1 } JaldanixOrigin;

#pragma pack(push, 1)
typedef struct { uint8_t rgbBlue, rgbGreen, rgbRed, rgbReserved; } RGBQUAD;
typedef struct { uint32_t PaletteCount; RGBQUAD *Palette; } JaldanixColorPalette;
typedef struct { int32_t X, Y; uint32_t Width, Height; } JaldanixRect;
typedef struct { int32_t X, Y; } JaldanixPoint;
typedef struct { float X, Y; } JaldanixPointF;
typedef struct {
    uint32_t Width, Height;
    int32_t BlockWidth, BlockHeight, BlockCol, BlockRow;
    int32_t PixelFormat;
    void *pFileMapImage;
    JaldanixColorPalette *Palette;
} BlockImageData;
typedef struct {
    uint32_t biSize; int32_t biWidth, biHeight; uint16_t biPlanes, biBitCount;
    uint32_t biCompression, biSizeImage; int32_t biXPelsPerMeter, biYPelsPerMeter;
    uint32_t biClrUsed, biClrImportant;
} BITMAPINFOHEADER;
#pragma pack(pop)
/* Bytes a DIB row takes: the rows biSizeImage counts where it is set and holds the packed rows
 * (Vk3.ReadDib hands rows unpadded), else rows padded to 4 bytes as GDI lays them out. */
static inline int dibstride(const BITMAPINFOHEADER *h)
{
    int packed = (h->biWidth * h->biBitCount + 7) / 8, n = h->biHeight < 0 ? -h->biHeight : h->biHeight;
    return n && h->biSizeImage && (int)(h->biSizeImage / n) >= packed ? (int)(h->biSizeImage / n) : (packed + 3) & ~3;
}

/* The native image header (natural alignment, as C#'s default Sequential layout). */
typedef struct {
    int32_t Width, Height, Stride;
    uint8_t *Scan0;
    int32_t PixelFormat;
    int32_t BytesPerPixel;
    JaldanixColorPalette *Palette;
    int32_t Origin;
} ImageData;

#endif
