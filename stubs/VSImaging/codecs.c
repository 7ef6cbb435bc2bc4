/* Replacement of the maker's VSImaging.dll: BMP, JPEG (libjpeg), PNG (libpng) and TIFF (libtiff)
 * load/save for the 006 persisters, and the resolution data (ExifDependentData) of the files.
 * File names are UTF-16. Loaded images are new JaldanixAllocImageData images:
 *   BMP 1 bit -> Bit1, 4/8 bit -> Indexed8 (Gray8 when the palette is the grey ramp), 16 -> Gray16,
 *       24 -> Bgr24, 32 -> BGRColor32 (uncompressed only); resolution from biXPelsPerMeter (unit 3, n/100).
 *   JPEG grey -> Gray8, colour -> Bgr24; resolution from EXIF IFD0, else from JFIF density.
 *   PNG grey 1..8 -> Gray8, 16 -> Gray16, palette -> Indexed8, RGB -> Bgr24/Bgr48, RGBA8 -> BGRColor32
 *       (grey alpha and 16-bit alpha dropped); resolution from pHYs (unit 3, n/100).
 *   TIFF strips of grey 1/8/16/32/64 bits, 8-bit palette, RGB 8/16, RGBA 8 -> the matching
 *       format; anything else through TIFFReadRGBAImage -> BGRColor32.
 * Save takes Bit1, Gray8, Indexed8, Bgr24, BGRColor32 (all four), Gray16 (BMP as 16-bit levels, PNG, TIFF),
 * Bgr48 (PNG, TIFF), Float, Gray64, 32U (TIFF). JPEG writes resolution as JFIF density, TIFF as tags. */
#include "vsimaging.h"
#include <setjmp.h>
#include <jpeglib.h>
#include <png.h>
#include <tiffio.h>

API void JaldanixReleaseExifDependentData(ExifDep *e)
{
    free(e->XResolution); free(e->YResolution); free(e->ResolutionUnit);
    memset(e, 0, sizeof *e);
}
API BOOL JaldanixGetExifDependentDataXResolution(const ExifDep *e, VsUFraction *v) { return e->XResolution && (*v = *e->XResolution, 1); }
API BOOL JaldanixGetExifDependentDataYResolution(const ExifDep *e, VsUFraction *v) { return e->YResolution && (*v = *e->YResolution, 1); }
API BOOL JaldanixGetExifDependentDataResolutionUnit(const ExifDep *e, uint16_t *v) { return e->ResolutionUnit && (*v = *e->ResolutionUnit, 1); }
API void JaldanixSetExifDependentDataXResolution(ExifDep *e, const VsUFraction *v)
{
    if (!e->XResolution) e->XResolution = malloc(sizeof *v);
    *e->XResolution = *v;
}
API void JaldanixSetExifDependentDataYResolution(ExifDep *e, const VsUFraction *v)
{
    if (!e->YResolution) e->YResolution = malloc(sizeof *v);
    *e->YResolution = *v;
}
API void JaldanixSetExifDependentDataResolutionUnit(ExifDep *e, uint16_t v)
{
    if (!e->ResolutionUnit) e->ResolutionUnit = malloc(sizeof v);
    *e->ResolutionUnit = v;
}

/* Resolution unit: 1 none, 2 inch, 3 cm (EXIF/TIFF). */
static void putres(ExifDep *e, VsUFraction x, VsUFraction y, uint16_t u)
{
    JaldanixReleaseExifDependentData(e);
    JaldanixSetExifDependentDataXResolution(e, &x);
    JaldanixSetExifDependentDataYResolution(e, &y);
    JaldanixSetExifDependentDataResolutionUnit(e, u);
}
static VsUFraction frac(double v) { return v == (uint32_t)v ? (VsUFraction){ (uint32_t)v, 1 } : (VsUFraction){ (uint32_t)(v * 1000 + .5), 1000 }; }
static int getres(const ExifDep *e, double *x, double *y)
{
    if (!e || !e->XResolution || !e->YResolution || !e->XResolution->Denominator || !e->YResolution->Denominator) return 0;
    *x = (double)e->XResolution->Numerator / e->XResolution->Denominator;
    *y = (double)e->YResolution->Numerator / e->YResolution->Denominator;
    return e->ResolutionUnit ? *e->ResolutionUnit : 2;
}

/* Swaps blue and red of each colour pixel of row r in place. */
static void swaprb(const ImageData *m, uint8_t *r)
{
    int nc = pfnc(m->PixelFormat), es = pfbits(m->PixelFormat) / nc / 8;
    for (int x = 0; nc > 1 && x < m->Width; x++)
        for (int i = 0; i < es; i++) { uint8_t *p = r + x * nc * es + i, t = p[0]; p[0] = p[2 * es]; p[2 * es] = t; }
}

/* Row y of m copied into buf (fs bytes, the file row; stride may be shorter), RGB order when rgb. */
static uint8_t *filerow(const ImageData *m, int y, uint8_t *buf, int fs, int rgb)
{
    memcpy(buf, row(m, y), fs < m->Stride ? fs : m->Stride);
    if (rgb) swaprb(m, buf);
    return buf;
}

/* Palette entry k of m, or of an n-entry grey ramp when m has none. */
static RGBQUAD palent(const ImageData *m, int k, int n)
{
    uint8_t v = (uint8_t)(k * 255 / (n - 1));
    return m->Palette && k < (int)m->Palette->PaletteCount ? m->Palette->Palette[k] : (RGBQUAD){ v, v, v, 0 };
}

static int load_bmp(const char *path, ImageData **out, ExifDep *e)
{
    FILE *f = fopen(path, "rb");
    uint8_t fh[14];
    BITMAPINFOHEADER bi;
    RGBQUAD pal[256];
    ImageData *m = NULL;
    int ok = 0;
    if (!f) return 0;
    if (fread(fh, 14, 1, f) != 1 || fh[0] != 'B' || fh[1] != 'M' || fread(&bi, 40, 1, f) != 1) goto end;
    if (e && bi.biXPelsPerMeter > 0) putres(e, (VsUFraction){ (uint32_t)bi.biXPelsPerMeter, 100 }, (VsUFraction){ (uint32_t)bi.biYPelsPerMeter, 100 }, 3);
    if (!(ok = !out)) {
        int b = bi.biBitCount, w = bi.biWidth, h = abs(bi.biHeight), np = b > 8 ? 0 : bi.biClrUsed && bi.biClrUsed < 256u ? (int)bi.biClrUsed : 1 << b, gray = b == 8 && np == 256;
        int fs = ((w * b + 31) / 32) * 4, off = fh[10] | fh[11] << 8 | fh[12] << 16 | fh[13] << 24;
        if (bi.biCompression && !(bi.biCompression == 3 && b == 32)) goto end;
        fseek(f, 14 + bi.biSize, SEEK_SET);
        if (np && fread(pal, 4, np, f) != (size_t)np) goto end;
        for (int i = 0; gray && i < 256; i++) gray = pal[i].rgbBlue == i && pal[i].rgbGreen == i && pal[i].rgbRed == i;
        if (!(m = JaldanixAllocImageData(w, h, b == 1 ? JPF_Bit1 : gray ? JPF_Gray8 : b <= 8 ? JPF_PixelFormat8bppIndexed : b == 16 ? JPF_Gray16 : b == 24 ? JPF_Bgr24 : b == 32 ? JPF_BGRColor32 : -1))) goto end;
        if (m->Palette) memcpy(m->Palette->Palette, pal, 4 * (np < (int)m->Palette->PaletteCount ? np : (int)m->Palette->PaletteCount));
        uint8_t *buf = malloc(fs);
        fseek(f, off, SEEK_SET);
        for (int i = 0; i < h && (ok = fread(buf, fs, 1, f) == 1); i++) {
            uint8_t *d = row(m, bi.biHeight > 0 ? h - 1 - i : i);
            if (b == 4) for (int x = 0; x < w; x++) d[x] = buf[x >> 1] >> (x & 1 ? 0 : 4) & 15;
            else memcpy(d, buf, fs < m->Stride ? fs : m->Stride);
        }
        free(buf);
    }
end:
    fclose(f);
    if (out && ok) *out = m; else JaldanixFreeImageData(m);
    return ok;
}

static int save_bmp(const char *path, const ImageData *m, int q, const ExifDep *e)
{
    int pf = m->PixelFormat, b = pfbits(pf), w = m->Width, h = m->Height, np = b == 1 ? 2 : b == 8 ? 256 : 0;
    int fs = ((w * b + 31) / 32) * 4, off = 54 + 4 * np, ok = 1;
    if (pf != JPF_Bit1 && pf != JPF_Gray8 && pf != JPF_PixelFormat8bppIndexed && pf != JPF_Gray16 && pf != JPF_Bgr24 && pf != JPF_BGRColor32) return 0;
    FILE *f = fopen(path, "wb");
    if (!f) return 0;
    uint32_t size = (uint32_t)(off + (int64_t)fs * h);
    uint8_t fh[14] = { 'B', 'M', size, size >> 8, size >> 16, size >> 24, 0, 0, 0, 0, off, off >> 8 };
    BITMAPINFOHEADER bi = { 40, w, h, 1, (uint16_t)b, 0, (uint32_t)fs * h, 0, 0, (uint32_t)np, 0 };
    fwrite(fh, 14, 1, f);
    fwrite(&bi, 40, 1, f);
    for (int i = 0; i < np; i++) { RGBQUAD c = palent(m, i, np); fwrite(&c, 4, 1, f); }
    uint8_t *buf = calloc(1, fs);
    for (int y = h - 1; y >= 0 && ok; y--) ok = fwrite(filerow(m, y, buf, fs, 0), fs, 1, f) == 1;
    free(buf);
    return !fclose(f) && ok;
}

struct jerr { struct jpeg_error_mgr m; jmp_buf jb; };
static void jfail(j_common_ptr c) { longjmp(((struct jerr *)c->err)->jb, 1); }

/* ResolutionUnit / XResolution / YResolution of IFD0 in an EXIF APP1 block. */
static int exif_res(const uint8_t *d, unsigned n, ExifDep *e)
{
    if (n < 14 || memcmp(d, "Exif\0\0", 6)) return 0;
    d += 6; n -= 6;
    int le = d[0] == 'I';
#define U16(p) (le ? (p)[0] | (p)[1] << 8 : (p)[0] << 8 | (p)[1])
#define U32(p) (le ? U16(p) | (uint32_t)U16((p) + 2) << 16 : (uint32_t)U16(p) << 16 | U16((p) + 2))
    uint32_t o = U32(d + 4);
    VsUFraction r[2] = { { 0, 0 }, { 0, 0 } };
    uint16_t unit = 2;
    for (unsigned i = 0; o + 2 <= n && i < (unsigned)U16(d + o) && o + 14 + 12 * i <= n; i++) {
        const uint8_t *t = d + o + 2 + 12 * i;
        unsigned tag = U16(t);
        uint32_t v = U32(t + 8);
        if (tag == 0x128) unit = U16(t + 8);
        else if ((tag == 0x11A || tag == 0x11B) && v + 8 <= n) r[tag - 0x11A] = (VsUFraction){ U32(d + v), U32(d + v + 4) };
    }
    if (r[0].Denominator && r[1].Denominator) putres(e, r[0], r[1], unit);
    return r[0].Denominator && r[1].Denominator;
}

static int load_jpeg(const char *path, ImageData **out, ExifDep *e)
{
    FILE *f = fopen(path, "rb");
    struct jpeg_decompress_struct c;
    struct jerr je;
    ImageData *volatile m = NULL;
    if (!f) return 0;
    c.err = jpeg_std_error(&je.m);
    je.m.error_exit = jfail;
    if (setjmp(je.jb)) { jpeg_destroy_decompress(&c); fclose(f); JaldanixFreeImageData(m); return 0; }
    jpeg_create_decompress(&c);
    jpeg_stdio_src(&c, f);
    jpeg_save_markers(&c, JPEG_APP0 + 1, 0xFFFF);
    jpeg_read_header(&c, TRUE);
    if (e) {
        int got = 0;
        for (jpeg_saved_marker_ptr k = c.marker_list; k && !got; k = k->next) got = exif_res(k->data, k->data_length, e);
        if (!got && c.saw_JFIF_marker && c.density_unit) putres(e, frac(c.X_density), frac(c.Y_density), c.density_unit + 1);
    }
    if (out) {
        int g = c.num_components == 1;
        c.out_color_space = g ? JCS_GRAYSCALE : JCS_EXT_BGR;
        jpeg_start_decompress(&c);
        if (!(m = JaldanixAllocImageData(c.output_width, c.output_height, g ? JPF_Gray8 : JPF_Bgr24))) longjmp(je.jb, 1);
        while (c.output_scanline < c.output_height) {
            JSAMPROW r = row(m, c.output_scanline);
            jpeg_read_scanlines(&c, &r, 1);
        }
        jpeg_finish_decompress(&c);
        *out = m;
    }
    jpeg_destroy_decompress(&c);
    fclose(f);
    return 1;
}

/* Bit1 and Indexed8 are written as colour through their palette. */
static int save_jpeg(const char *path, const ImageData *m, int q, const ExifDep *e)
{
    int pf = m->PixelFormat, pal = pf == JPF_Bit1 || pf == JPF_PixelFormat8bppIndexed;
    J_COLOR_SPACE cs = pal ? JCS_EXT_BGR : pf == JPF_Gray8 ? JCS_GRAYSCALE : pf == JPF_Bgr24 ? JCS_EXT_BGR : pf == JPF_BGRColor32 ? JCS_EXT_BGRX : JCS_UNKNOWN;
    struct jpeg_compress_struct c;
    struct jerr je;
    uint8_t *volatile buf = NULL;
    double x, y;
    int u = getres(e, &x, &y);
    FILE *f;
    if (cs == JCS_UNKNOWN || !(f = fopen(path, "wb"))) return 0;
    c.err = jpeg_std_error(&je.m);
    je.m.error_exit = jfail;
    if (setjmp(je.jb)) { jpeg_destroy_compress(&c); fclose(f); free(buf); return 0; }
    jpeg_create_compress(&c);
    jpeg_stdio_dest(&c, f);
    c.image_width = m->Width;
    c.image_height = m->Height;
    c.input_components = cs == JCS_GRAYSCALE ? 1 : cs == JCS_EXT_BGRX ? 4 : 3;
    c.in_color_space = cs;
    jpeg_set_defaults(&c);
    jpeg_set_quality(&c, q, TRUE);
    if (u == 2 || u == 3) { c.density_unit = (UINT8)(u - 1); c.X_density = (UINT16)(x + .5); c.Y_density = (UINT16)(y + .5); }
    jpeg_start_compress(&c, TRUE);
    buf = malloc((size_t)m->Width * 3);
    for (int r = 0; r < m->Height; r++) {
        JSAMPROW p = row(m, r);
        for (int i = 0; pal && i < m->Width * 3; i++) buf[i] = (uint8_t)getpx(m, i / 3, r, i % 3);
        if (pal) p = buf;
        jpeg_write_scanlines(&c, &p, 1);
    }
    jpeg_finish_compress(&c);
    jpeg_destroy_compress(&c);
    free(buf);
    return !fclose(f);
}

static int load_png(const char *path, ImageData **out, ExifDep *e)
{
    FILE *f = fopen(path, "rb");
    if (!f) return 0;
    png_structp p = png_create_read_struct(PNG_LIBPNG_VER_STRING, NULL, NULL, NULL);
    png_infop i = png_create_info_struct(p);
    ImageData *volatile m = NULL;
    png_bytep *volatile rp = NULL;
    volatile int ok = 0;
    if (!setjmp(png_jmpbuf(p))) {
        png_uint_32 rx, ry;
        int u;
        png_init_io(p, f);
        png_read_info(p, i);
        if (e && png_get_pHYs(p, i, &rx, &ry, &u) && u == PNG_RESOLUTION_METER) putres(e, (VsUFraction){ rx, 100 }, (VsUFraction){ ry, 100 }, 3);
        if (out) {
            int ct = png_get_color_type(p, i), bd = png_get_bit_depth(p, i), h = png_get_image_height(p, i), n;
            png_colorp pl;
            if (bd < 8) { png_set_packing(p); if (ct == PNG_COLOR_TYPE_GRAY) png_set_expand_gray_1_2_4_to_8(p); }
            if (bd == 16) png_set_swap(p);
            if (ct & PNG_COLOR_MASK_COLOR) png_set_bgr(p);
            if (ct == PNG_COLOR_TYPE_GRAY_ALPHA || (ct == PNG_COLOR_TYPE_RGB_ALPHA && bd == 16)) png_set_strip_alpha(p);
            png_set_interlace_handling(p);
            png_read_update_info(p, i);
            m = JaldanixAllocImageData(png_get_image_width(p, i), h, ct == PNG_COLOR_TYPE_PALETTE ? JPF_PixelFormat8bppIndexed
                : ct & PNG_COLOR_MASK_COLOR ? (bd == 16 ? JPF_Bgr48 : ct & PNG_COLOR_MASK_ALPHA ? JPF_BGRColor32 : JPF_Bgr24) : bd == 16 ? JPF_Gray16 : JPF_Gray8);
            if (!m) png_error(p, "out of memory");
            if (ct == PNG_COLOR_TYPE_PALETTE && png_get_PLTE(p, i, &pl, &n))
                for (int k = 0; k < n && k < 256; k++) m->Palette->Palette[k] = (RGBQUAD){ pl[k].blue, pl[k].green, pl[k].red, 0 };
            rp = malloc(h * sizeof *rp);
            for (int y = 0; y < h; y++) rp[y] = row(m, y);
            png_read_image(p, rp);
            png_read_end(p, NULL);
            *out = m;
        }
        ok = 1;
    } else JaldanixFreeImageData(m);
    free(rp);
    png_destroy_read_struct(&p, &i, NULL);
    fclose(f);
    return ok;
}

static int save_png(const char *path, const ImageData *m, int q, const ExifDep *e)
{
    int pf = m->PixelFormat, ct, bd = pfbits(pf) / pfnc(pf);
    FILE *f;
    if (pf == JPF_Bit1 || pf == JPF_PixelFormat8bppIndexed) ct = PNG_COLOR_TYPE_PALETTE;
    else if (pf == JPF_Gray8 || pf == JPF_Gray16) ct = PNG_COLOR_TYPE_GRAY;
    else if (pf == JPF_Bgr24 || pf == JPF_Bgr48) ct = PNG_COLOR_TYPE_RGB;
    else if (pf == JPF_BGRColor32) ct = PNG_COLOR_TYPE_RGB_ALPHA;
    else return 0;
    if (!(f = fopen(path, "wb"))) return 0;
    png_structp p = png_create_write_struct(PNG_LIBPNG_VER_STRING, NULL, NULL, NULL);
    png_infop i = png_create_info_struct(p);
    volatile int ok = 0;
    if (!setjmp(png_jmpbuf(p))) {
        png_color pl[256];
        png_init_io(p, f);
        png_set_IHDR(p, i, m->Width, m->Height, bd, ct, PNG_INTERLACE_NONE, PNG_COMPRESSION_TYPE_DEFAULT, PNG_FILTER_TYPE_DEFAULT);
        if (ct == PNG_COLOR_TYPE_PALETTE) {
            for (int k = 0; k < 1 << bd; k++) { RGBQUAD c = palent(m, k, 1 << bd); pl[k] = (png_color){ c.rgbRed, c.rgbGreen, c.rgbBlue }; }
            png_set_PLTE(p, i, pl, 1 << bd);
        }
        png_write_info(p, i);
        if (ct & PNG_COLOR_MASK_COLOR) png_set_bgr(p);
        if (bd == 16) png_set_swap(p);
        for (int y = 0; y < m->Height; y++) png_write_row(p, row(m, y));
        png_write_end(p, NULL);
        ok = 1;
    }
    png_destroy_write_struct(&p, &i);
    return !fclose(f) && ok;
}

static int load_tiff(const char *path, ImageData **out, ExifDep *e)
{
    TIFF *t = TIFFOpen(path, "r");
    uint32_t w = 0, h = 0;
    uint16_t spp, bps, fmt, pc, pm = 0, unit, *cm[3];
    float xr, yr;
    ImageData *m = NULL;
    int ok = 1, pf = -1;
    if (!t) return 0;
    TIFFGetField(t, TIFFTAG_IMAGEWIDTH, &w);
    TIFFGetField(t, TIFFTAG_IMAGELENGTH, &h);
    TIFFGetField(t, TIFFTAG_PHOTOMETRIC, &pm);
    TIFFGetFieldDefaulted(t, TIFFTAG_SAMPLESPERPIXEL, &spp);
    TIFFGetFieldDefaulted(t, TIFFTAG_BITSPERSAMPLE, &bps);
    TIFFGetFieldDefaulted(t, TIFFTAG_SAMPLEFORMAT, &fmt);
    TIFFGetFieldDefaulted(t, TIFFTAG_PLANARCONFIG, &pc);
    if (e && TIFFGetField(t, TIFFTAG_XRESOLUTION, &xr) && TIFFGetField(t, TIFFTAG_YRESOLUTION, &yr)) {
        TIFFGetFieldDefaulted(t, TIFFTAG_RESOLUTIONUNIT, &unit);
        putres(e, frac(xr), frac(yr), unit);
    }
    if (out) {
        if (pc == PLANARCONFIG_CONTIG && !TIFFIsTiled(t)) {
            if (spp == 1 && (pm == PHOTOMETRIC_MINISBLACK || (pm == PHOTOMETRIC_MINISWHITE && bps == 1)))
                pf = bps == 1 ? JPF_Bit1 : bps == 8 ? JPF_Gray8 : bps == 16 ? JPF_Gray16 : bps == 32 ? (fmt == SAMPLEFORMAT_IEEEFP ? JPF_Float : JPF_JaldanixPixelFormat32U) : bps == 64 && fmt == SAMPLEFORMAT_IEEEFP ? JPF_Gray64 : -1;
            else if (spp == 1 && pm == PHOTOMETRIC_PALETTE && bps == 8) pf = JPF_PixelFormat8bppIndexed;
            else if (pm == PHOTOMETRIC_RGB && fmt == SAMPLEFORMAT_UINT)
                pf = spp == 3 && bps == 8 ? JPF_Bgr24 : spp == 3 && bps == 16 ? JPF_Bgr48 : spp == 4 && bps == 8 ? JPF_BGRColor32 : -1;
        }
        if (!(m = JaldanixAllocImageData(w, h, pf < 0 ? JPF_BGRColor32 : pf))) ok = 0;
        else if (pf < 0) {
            ok = TIFFReadRGBAImageOriented(t, w, h, (uint32_t *)m->Scan0, m->Origin == OriginBottomLeft ? ORIENTATION_BOTLEFT : ORIENTATION_TOPLEFT, 0);
            for (uint32_t k = 0; k < w * h; k++) { uint8_t *q = m->Scan0 + 4 * k, c = q[0]; q[0] = q[2]; q[2] = c; }
        } else {
            for (uint32_t y = 0; y < h && ok; y++) ok = TIFFReadScanline(t, row(m, y), y, 0) >= 0;
            for (uint32_t y = 0; y < h; y++) swaprb(m, row(m, y));
            if (pm == PHOTOMETRIC_MINISWHITE) { m->Palette->Palette[0] = (RGBQUAD){ 255, 255, 255, 0 }; m->Palette->Palette[1] = (RGBQUAD){ 0, 0, 0, 0 }; }
            if (pm == PHOTOMETRIC_PALETTE && TIFFGetField(t, TIFFTAG_COLORMAP, &cm[0], &cm[1], &cm[2]))
                for (int k = 0; k < 256; k++) m->Palette->Palette[k] = (RGBQUAD){ cm[2][k] >> 8, cm[1][k] >> 8, cm[0][k] >> 8, 0 };
        }
    }
    TIFFClose(t);
    if (out && ok) *out = m; else JaldanixFreeImageData(m);
    return ok;
}

static int save_tiff(const char *path, const ImageData *m, int q, const ExifDep *e)
{
    int pf = m->PixelFormat, nc = pfnc(pf), b = pfbits(pf) / nc, ok = 1, u;
    double x, y;
    if (!b || (nc == 1 && pf != JPF_Bit1 && pf != JPF_Gray8 && pf != JPF_PixelFormat8bppIndexed && pf != JPF_Gray16 && pf != JPF_Float && pf != JPF_Gray64 && pf != JPF_JaldanixPixelFormat32U) || (nc > 1 && pffl(pf))) return 0;
    TIFF *t = TIFFOpen(path, (int64_t)m->Stride * m->Height > 0xF0000000LL ? "w8" : "w");
    if (!t) return 0;
    TIFFSetField(t, TIFFTAG_IMAGEWIDTH, m->Width);
    TIFFSetField(t, TIFFTAG_IMAGELENGTH, m->Height);
    TIFFSetField(t, TIFFTAG_SAMPLESPERPIXEL, nc);
    TIFFSetField(t, TIFFTAG_BITSPERSAMPLE, b);
    TIFFSetField(t, TIFFTAG_SAMPLEFORMAT, pffl(pf) ? SAMPLEFORMAT_IEEEFP : SAMPLEFORMAT_UINT);
    TIFFSetField(t, TIFFTAG_PHOTOMETRIC, nc > 1 ? PHOTOMETRIC_RGB : pf == JPF_PixelFormat8bppIndexed ? PHOTOMETRIC_PALETTE : PHOTOMETRIC_MINISBLACK);
    TIFFSetField(t, TIFFTAG_PLANARCONFIG, PLANARCONFIG_CONTIG);
    TIFFSetField(t, TIFFTAG_ROWSPERSTRIP, TIFFDefaultStripSize(t, 0));
    if (nc == 4) { uint16_t es = EXTRASAMPLE_UNASSALPHA; TIFFSetField(t, TIFFTAG_EXTRASAMPLES, 1, &es); }
    if (pf == JPF_PixelFormat8bppIndexed) {
        uint16_t cm[3][256];
        for (int k = 0; k < 256; k++)
            for (int c = 0; c < 3; c++) { RGBQUAD q = palent(m, k, 256); cm[c][k] = ((uint8_t *)&q)[2 - c] * 257; }
        TIFFSetField(t, TIFFTAG_COLORMAP, cm[0], cm[1], cm[2]);
    }
    if ((u = getres(e, &x, &y))) {
        TIFFSetField(t, TIFFTAG_XRESOLUTION, (float)x);
        TIFFSetField(t, TIFFTAG_YRESOLUTION, (float)y);
        TIFFSetField(t, TIFFTAG_RESOLUTIONUNIT, u);
    }
    uint8_t *buf = malloc(m->Stride);
    for (int r = 0; r < m->Height && ok; r++) ok = TIFFWriteScanline(t, filerow(m, r, buf, m->Stride, nc > 1), r, 0) >= 0;
    free(buf);
    TIFFClose(t);
    return ok;
}

typedef int (*loadfn)(const char *, ImageData **, ExifDep *);
typedef int (*savefn)(const char *, const ImageData *, int, const ExifDep *);
static BOOL ld(loadfn fn, const uint16_t *n, ImageData **pp, ExifDep *e)
{
    char *p = u8path(n);
    int r = fn(p, pp, e);
    free(p);
    return r;
}
static BOOL sv(savefn fn, const uint16_t *n, const ImageData *m, int q, const ExifDep *e)
{
    char *p = u8path(n);
    int r = fn(p, m, q, e);
    free(p);
    return r;
}

#pragma pack(push, 1)
typedef struct { int32_t Quality; ExifDep Exif; } JpegSaveDep;
typedef struct { void *ApplicationName, *ApplicationVersion; ExifDep Exif; } TiffDep;
#pragma pack(pop)

API BOOL JaldanixLoadBitmap(const uint16_t *n, ImageData **pp) { return ld(load_bmp, n, pp, NULL); }
API BOOL JaldanixSaveBitmap(const uint16_t *n, const ImageData *m) { return sv(save_bmp, n, m, 0, NULL); }
API BOOL JaldanixLoadPng(const uint16_t *n, ImageData **pp) { return ld(load_png, n, pp, NULL); }
API BOOL JaldanixSavePng(const uint16_t *n, const ImageData *m) { return sv(save_png, n, m, 0, NULL); }
/* JaldanixJpegDependentData is just { Exif }. */
API BOOL JaldanixLoadJpeg(const uint16_t *n, ImageData **pp, ExifDep *d) { return ld(load_jpeg, n, pp, d); }
API BOOL JaldanixSaveJpeg(const uint16_t *n, const ImageData *m, const JpegSaveDep *d) { return sv(save_jpeg, n, m, d ? d->Quality : 75, d ? &d->Exif : NULL); }
/* ApplicationName/Version are neither read nor written. */
API BOOL JaldanixLoadTiff(const uint16_t *n, ImageData **pp, TiffDep *d) { return ld(load_tiff, n, pp, d ? &d->Exif : NULL); }
API BOOL JaldanixSaveTiff(const uint16_t *n, const ImageData *m, const TiffDep *d) { return sv(save_tiff, n, m, 0, d ? &d->Exif : NULL); }

API int JaldanixGetFileTypeFromFileName(const uint16_t *n);
/* The resolution of a BMP, JPEG, PNG or TIFF file without decoding its pixels; FALSE if it has none. */
API BOOL JaldanixLoadExifDependentData(const uint16_t *n, ExifDep *e)
{
    static const loadfn fn[] = { NULL, load_bmp, load_jpeg, load_png, load_tiff };
    int t = JaldanixGetFileTypeFromFileName(n);
    return t >= 1 && t <= 4 && ld(fn[t], n, NULL, e) && e->XResolution;
}
