/* Replacement of the maker's VSImaging.dll (006 MiraTo.Imaging and its VSImaginDLL class): image
 * memory, pixel-format queries, grey conversion, density statistics, display copies, calibration
 * and unit names. codecs.c holds BMP/JPEG/PNG/TIFF, frn.c the FRN files.
 * Memory as in the VSImagingET replacement, so either library frees the other's images: one malloc
 * block holding the header, the palette (formats of 8 bits or less: 1 << bits grey entries, else
 * none) and the zeroed pixels (rows 4-byte aligned); new images are bottom-left origin. Readers
 * honour the Origin of any image.
 * Channels (JaldanixChannel): colour images take 0..2 as blue, green, red and -1 as luminance
 * (0.299 R + 0.587 G + 0.114 B); one-channel images take their sample, but -1 on a palette image
 * takes the luminance of its palette colour. */
#include <math.h>
#include <uchar.h>
#include "vsimaging.h"

static const uint8_t bits[44] = { [JPF_Bit1] = 1, [JPF_Gray8] = 8, [JPF_PixelFormat8bppIndexed] = 8,
    [JPF_Gray16] = 16, [JPF_VisPixelFormatPalette16] = 16, [JPF_VisPixelFormatPaletteGray16] = 16,
    [JPF_Bgr24] = 24, [JPF_BGRColor32] = 32, [JPF_Float] = 32, [JPF_JaldanixPixelFormat32U] = 32,
    [JPF_Gray64] = 64, [JPF_Bgr48] = 48, [JPF_Bit8] = 8, [JPF_Float32Indexed16] = 32,
    [JPF_Float64Indexed16] = 64, [JPF_Rgb96Float32] = 96, [JPF_Rgb192Float64] = 192 };

int pfbits(int pf) { return pf >= 0 && pf < 44 ? bits[pf] : 0; }
int pfnc(int pf) { return pf == JPF_BGRColor32 ? 4 : pf == JPF_Bgr24 || pf == JPF_Bgr48 || pf == JPF_Rgb96Float32 || pf == JPF_Rgb192Float64 ? 3 : 1; }
int pffl(int pf) { return pf == JPF_Float || pf == JPF_Gray64 || (pf >= JPF_Float32Indexed16 && pf <= JPF_Rgb192Float64); }
int rowbytes(const ImageData *m) { return (int)(((int64_t)m->Width * pfbits(m->PixelFormat) + 7) / 8); }

uint8_t *row(const ImageData *m, int y)
{
    return m->Scan0 + (size_t)(m->Origin == OriginBottomLeft ? m->Height - 1 - y : y) * m->Stride;
}

static double el(const uint8_t *r, int i, int pf)
{
    int b = pfbits(pf) / pfnc(pf);
    if (pffl(pf)) return b == 32 ? ((const float *)r)[i] : ((const double *)r)[i];
    return b == 1 ? r[i >> 3] >> (7 - (i & 7)) & 1 : b == 8 ? r[i] : b == 16 ? ((const uint16_t *)r)[i] : ((const uint32_t *)r)[i];
}

/* c = 0,1,2: blue, green, red (of a colour pixel, or of the palette entry scaled to the sample
 * size); c < 0: the sample itself of a one-channel image. */
double getpx(const ImageData *m, int x, int y, int c)
{
    int pf = m->PixelFormat, nc = pfnc(pf);
    double v = el(row(m, y), nc > 1 ? x * nc + (c > 0 ? c : 0) : x, pf);
    const JaldanixColorPalette *p = m->Palette;
    if (nc > 1 || c < 0 || !p || !p->PaletteCount || pffl(pf)) return v;
    return ((const uint8_t *)&p->Palette[v < p->PaletteCount ? (int)v : (int)p->PaletteCount - 1])[c] * (pfbits(pf) > 8 ? 257.0 : 1.0);
}

static int indexed(int pf)
{
    return pf == JPF_Bit1 || pf == JPF_PixelFormat8bppIndexed || pf == JPF_VisPixelFormatPalette16 || pf == JPF_VisPixelFormatPaletteGray16 || pf == JPF_Float32Indexed16 || pf == JPF_Float64Indexed16;
}

/* Luminance of colour pixels and of palette entries of indexed integer images; else the sample. */
static double lum(const ImageData *m, int x, int y)
{
    if (pfnc(m->PixelFormat) == 1 && !(indexed(m->PixelFormat) && m->Palette && m->Palette->PaletteCount && !pffl(m->PixelFormat))) return getpx(m, x, y, -1);
    return .114 * getpx(m, x, y, 0) + .587 * getpx(m, x, y, 1) + .299 * getpx(m, x, y, 2);
}

/* Sets channel c (as getpx; ignored for one-channel images) of pixel (x, y), rounded and clamped. */
static void setpx(ImageData *m, int x, int y, int c, double v)
{
    int pf = m->PixelFormat, nc = pfnc(pf), b = pfbits(pf) / nc, i = nc > 1 ? x * nc + (c > 0 ? c : 0) : x;
    uint8_t *r = row(m, y);
    double mx = b == 1 ? 1 : b == 8 ? 255 : b == 16 ? 65535 : 4294967295.0;
    if (pffl(pf)) { if (b == 32) ((float *)r)[i] = (float)v; else ((double *)r)[i] = v; return; }
    v = v < 0 ? 0 : v > mx ? mx : v + .5;
    if (b == 1) r[i >> 3] = (uint8_t)(v >= 1 ? r[i >> 3] | 0x80 >> (i & 7) : r[i >> 3] & ~(0x80 >> (i & 7)));
    else if (b == 8) r[i] = (uint8_t)v;
    else if (b == 16) ((uint16_t *)r)[i] = (uint16_t)v;
    else ((uint32_t *)r)[i] = (uint32_t)v;
}

/* n samples of channel ch from (x, y) along the row, as int (one-channel images: the sample). */
API BOOL JaldanixGetLinePixel(const ImageData *m, int x, int y, int ch, int32_t *buf, uint32_t n)
{
    for (uint32_t i = 0; i < n; i++) buf[i] = (int32_t)getpx(m, x + (int)i, y, pfnc(m->PixelFormat) > 1 ? ch : -1);
    return 1;
}
API BOOL JaldanixSetLinePixel(ImageData *m, int x, int y, int ch, const int32_t *buf, uint32_t n)
{
    for (uint32_t i = 0; i < n; i++) setpx(m, x + (int)i, y, ch, buf[i]);
    return 1;
}

char *u8path(const uint16_t *w)
{
    size_t n = 0;
    while (w[n]) n++;
    char *s = malloc(n * 3 + 1), *p = s;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000) c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
        if (c == '\\') c = '/';
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = (char)(0xC0 | c >> 6); *p++ = (char)(0x80 | (c & 63)); }
        else if (c < 0x10000) { *p++ = (char)(0xE0 | c >> 12); *p++ = (char)(0x80 | (c >> 6 & 63)); *p++ = (char)(0x80 | (c & 63)); }
        else { *p++ = (char)(0xF0 | c >> 18); *p++ = (char)(0x80 | (c >> 12 & 63)); *p++ = (char)(0x80 | (c >> 6 & 63)); *p++ = (char)(0x80 | (c & 63)); }
    }
    *p = 0;
    return s;
}

typedef struct { ImageData d; JaldanixColorPalette cp; RGBQUAD q[256]; } Blob;
#define HDR ((sizeof(Blob) + 15) & ~(size_t)15)

API ImageData *JaldanixAllocImageData(int w, int h, int pf)
{
    int b = pfbits(pf), s = (int)(((int64_t)w * b + 31) / 32 * 4);
    Blob *m;
    if (w <= 0 || h <= 0 || !b || !(m = calloc(1, HDR + (size_t)s * h))) return NULL;
    m->d = (ImageData){ w, h, s, (uint8_t *)m + HDR, pf, (b + 7) / 8, NULL, OriginBottomLeft };
    if (b <= 8) {
        m->d.Palette = &m->cp;
        m->cp = (JaldanixColorPalette){ 1u << b, m->q };
        for (int i = 0; i < 1 << b; i++) { uint8_t v = (uint8_t)(i * 255 / ((1 << b) - 1)); m->q[i] = (RGBQUAD){ v, v, v, 0 }; }
    }
    return &m->d;
}

API void *JaldanixFreeImageData(ImageData *m) { free(m); return NULL; }

API BOOL JaldanixIsFormatIndexed(int pf) { return indexed(pf); }
API BOOL JaldanixIsFormatBgr(int pf) { return pfnc(pf) > 1; }
API BOOL JaldanixIsFormatGrayscale(int pf) { return pfbits(pf) && pfnc(pf) == 1 && !indexed(pf); }
/* Number of levels of one sample (2, 256, 65536; wider and float samples count as 65536), 0 = unknown. */
API uint32_t JaldanixGetDepth(int pf) { int b = pfbits(pf) / pfnc(pf); return !b ? 0 : b == 1 ? 2 : b == 8 ? 256 : 65536; }
API uint32_t JaldanixGetMaxVal(int pf) { uint32_t d = JaldanixGetDepth(pf); return d ? d - 1 : 0; }
API BOOL JaldanixIsSameSize(const ImageData *a, const ImageData *b) { return a->Width == b->Width && a->Height == b->Height; }
API BOOL JaldanixIsSamePixelFormat(const ImageData *a, const ImageData *b) { return a->PixelFormat == b->PixelFormat; }

/* Grey format of the same sample size: 8-bit and smaller -> Gray8, 16 -> Gray16, float 32/64 -> Float/Gray64. */
API int JaldanixGetGrayTransformPixelFormat(int pf)
{
    int b = pfbits(pf) / pfnc(pf);
    if (!b) return JPF_Unknown;
    if (pffl(pf)) return b == 32 ? JPF_Float : JPF_Gray64;
    return b <= 8 ? JPF_Gray8 : b == 16 ? JPF_Gray16 : pf;
}

API BOOL JaldanixTransformToGray(const ImageData *s, ImageData *d, BOOL par)
{
    if (s->Width != d->Width || s->Height != d->Height || pfnc(d->PixelFormat) != 1) return 0;
    for (int y = 0; y < s->Height; y++)
        for (int x = 0; x < s->Width; x++) setpx(d, x, y, 0, lum(s, x, y));
    return 1;
}

#pragma pack(push, 1)
typedef struct { int32_t N; double Min, Max, Total, Average, Variance, SD; } Density;
#pragma pack(pop)
typedef struct { int32_t X, Y, Width, Height; } VsRect;

/* Statistics of one channel over roi (whole image if NULL) where mask (same size) is non-zero;
 * gclb (Depth entries) maps each level to a calibrated value. Population variance; no pixel gives
 * N = 0 and a NaN average. */
API BOOL JaldanixGetDensityFeatures(const ImageData *m, const VsRect *roi, const ImageData *mask, int ch, const double *gclb, Density *r)
{
    int x0 = 0, y0 = 0, x1 = m->Width, y1 = m->Height, n = 0, top = (int)JaldanixGetDepth(m->PixelFormat) - 1;
    double s = 0, s2 = 0, mn = INFINITY, mx = -INFINITY;
    if (roi) {
        x0 = roi->X > 0 ? roi->X : 0; y0 = roi->Y > 0 ? roi->Y : 0;
        if (roi->X + roi->Width < x1) x1 = roi->X + roi->Width;
        if (roi->Y + roi->Height < y1) y1 = roi->Y + roi->Height;
    }
    for (int y = y0; y < y1; y++)
        for (int x = x0; x < x1; x++) {
            if (mask && !getpx(mask, x, y, -1)) continue;
            double v = pfnc(m->PixelFormat) > 1 ? (ch >= 0 && ch < 3 ? getpx(m, x, y, ch) : lum(m, x, y)) : ch < 0 ? lum(m, x, y) : getpx(m, x, y, -1);
            if (gclb) v = gclb[v < 0 ? 0 : v > top ? top : (int)v];
            n++; s += v; s2 += v * v;
            if (v < mn) mn = v;
            if (v > mx) mx = v;
        }
    double a = s / n, var = n ? s2 / n - a * a : 0;
    if (var < 0) var = 0;
    *r = (Density){ n, n ? mn : 0, n ? mx : 0, s, a, var, sqrt(var) };
    return n > 0;
}

static uint8_t u8c(double v) { return (uint8_t)(v <= 0 ? 0 : v >= 255 ? 255 : v + .5); }

/* True when the display (DIB) form of s is BGR24: colour, and 16-bit palette images. */
int dibrgb(const ImageData *s) { return pfnc(s->PixelFormat) > 1 || s->PixelFormat == JPF_VisPixelFormatPalette16; }

/* Display rows for a DIB into dst (stride bytes per row, memory row order of s): 8-bit samples
 * are copied; a 16-bit palette image becomes BGR24 through its palette (grey if it has none);
 * other wider or float samples are mapped from range (VsRange Lo..Hi, default 0..max) to 0..255,
 * colour as BGR24, grey as 8 bits. par (parallel processing) changes nothing. */
API BOOL JaldanixCopyDIBDataFromImageData(uint8_t *dst, uint32_t stride, const ImageData *s, const int32_t *range, BOOL par)
{
    int pf = s->PixelFormat, nc = pfnc(pf);
    double lo = range ? range[0] : 0, hi = range ? range[1] : JaldanixGetMaxVal(pf), k = hi > lo ? 255 / (hi - lo) : 0;
    if (dst == s->Scan0) return 1;
    for (int y = 0; y < s->Height; y++) {
        uint8_t *d = dst + (size_t)((row(s, y) - s->Scan0) / s->Stride) * stride;
        if (pfbits(pf) / nc <= 8 && !pffl(pf)) { memcpy(d, row(s, y), rowbytes(s)); continue; }
        for (int x = 0; x < s->Width; x++)
            if (nc == 1 && dibrgb(s)) for (int c = 0; c < 3; c++) *d++ = u8c(getpx(s, x, y, c) / 257);
            else if (nc > 1) for (int c = 0; c < 3; c++) *d++ = u8c((getpx(s, x, y, c) - lo) * k);
            else *d++ = u8c((getpx(s, x, y, -1) - lo) * k);
    }
    return 1;
}

/* Calibration y(x): types 0..3 are polynomials A + Bx + .. of degree 1..4, 4: A*x^B, 5: A*e^(Bx),
 * 6: A + B*ln(x) (the coefficient order of VsMath.dll). */
API double JaldanixGetCalibrationValue(const JCalib *c, double x)
{
    double k[5], y = 0;
    memcpy(k, c->K, sizeof k);
    if (c->Type == 4) return k[0] * pow(x, k[1]);
    if (c->Type == 5) return k[0] * exp(k[1] * x);
    if (c->Type == 6) return k[0] + k[1] * log(x);
    for (int i = (c->Type >= 0 && c->Type < 4 ? c->Type : 0) + 1; i >= 0; i--) y = y * x + k[i];
    return y;
}

/* Units Pixel, nm, um, mm, cm, m, km, mil, inch, in um; inch = 1/39.37 m as in the program's own
 * tables (Imaging/Lext.cs). Pixel converts to nothing. */
API double JaldanixConvertUnit(double v, int from, int to)
{
    static const double m[9] = { 0, 1e-3, 1, 1e3, 1e4, 1e6, 1e9, 1e6 / 39370, 1e6 / 39.37 };
    return from < 1 || from > 8 || to < 1 || to > 8 ? v : v * m[from] / m[to];
}

static char16_t units[9][32] = { u"pixel", u"nm", u"um", u"mm", u"cm", u"m", u"km", u"mil", u"inch" };
API const char16_t *JaldanixGetCalibrationUnitString(int u) { return units[u >= 0 && u < 9 ? u : 0]; }
API void JaldanixRegistCalibrationUnitString(int u, const char16_t *s)
{
    int i = 0;
    if (u < 0 || u > 8) return;
    for (; i < 31 && s[i]; i++) units[u][i] = s[i];
    units[u][i] = 0;
}

/* JaldanixImageFileType from the extension: Frn 0, Bitmap 1, Jpeg 2, Png 3, Tiff 4, Ergo 5, Tdv 6,
 * Tdr 7, Ols 8, Vk3 9, Vk4 10, Lext4000 11; -1 otherwise. */
API int JaldanixGetFileTypeFromFileName(const uint16_t *n)
{
    static const char *ext[] = { "frn", "bmp", "jpg", "png", "tif", "erg", "tdv", "tdr", "ols", "vk3", "vk4", "lext", "jpeg", "tiff" };
    const uint16_t *d = NULL;
    for (const uint16_t *p = n; *p; p++) d = *p == '.' ? p + 1 : *p == '/' || *p == '\\' ? NULL : d;
    for (int i = 0; d && i < 14; i++) {
        int j = 0;
        while (ext[i][j] && (d[j] | 32) == ext[i][j]) j++;
        if (!ext[i][j] && !d[j]) return i < 12 ? i : i == 12 ? 2 : 4;
    }
    return -1;
}

/* Stand-ins for the hand-off to the WinROOF host program (006 Iac), which does not exist here:
 * the transfer fails, and WinRoof.cs treats that as "not sent". */
API BOOL JaldanixTransferImg2ApplicationData(void *exec, void *data) { return 0; }
API BOOL JaldanixTransferFileApplicationData(void *exec, void *data) { return 0; }
