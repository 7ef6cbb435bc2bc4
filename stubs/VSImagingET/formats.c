/* Replacement of the maker's VSImagingET.dll: height-data file formats.
 * VK3/VK4 (read): Keyence layout as Imaging/Vk3.cs writes it: 12-byte header, 17-entry uint offset
 * table (VK4: 4 more bytes), condition block (units at +152/+156, X pitch +168, Z pitch +176; unit
 * codes 0 mm, 2 nm, else um, values in 1e-9/1e-3/1e-6 of the unit), images at the table offsets as
 * {int w, h, bitDepth, compression, size} (+ uint min, max, 256x BGR palette for light/height), then
 * top-down rows of w*bitDepth/8 bytes.
 * LEXT: multi-page TIFF (libtiff) with the XML description on page 0; colour pages RGB.
 * TDV, FRN (and VK1, which has no writer here): own layouts, little endian, rows top-down packed
 * ((w*bits+7)/8 bytes), images of any JaldanixPixelFormat; files from the original program do not read:
 *  TDV/VK1: "JTDV", int32 w, h, texture format (-1 none), height format, double xyCalib, zCalib,
 *           offset, uint16 xyUnit[32], zUnit[32], texture rows, height rows; height = offset + v*zCalib.
 *  FRN: "JFRN", int32 w, h, format, double calib, uint16 unit[32], the 84-byte JaldanixFrnCalibration,
 *       rows. SaveFrnRawData writes "JFRR": its raw image (the height data FrnFileImport reads) is Float levels.
 *       The VSImaging replacement (stubs/VSImaging/frn.c) reads and writes FRN in this same layout. */
#include <stdio.h>
#include <sys/stat.h>
#include <tiffio.h>
#include <zlib.h>
#include "vset.h"

static FILE *wopen(const wchr *path, const char *mode) { char *p = u8path(path); FILE *f = fopen(p, mode); free(p); return f; }
static int wrows(FILE *f, const ImageData *m)
{
    PX q = px(m);
    size_t rb = ((size_t)q.w * q.bits + 7) / 8;
    for (int y = 0; y < q.h; y++) if (!fwrite(row(&q, y), rb, 1, f)) return 0;
    return 1;
}
/* Reads a w x h plane of format pf into a top-down temporary image (min/max of its grey values). */
static ImageData *rrows(FILE *f, int w, int h, int pf, double *mn, double *mx)
{
    ImageData *t = ialloc(w, h, pf, OriginTopLeft, 2);
    if (!t) return NULL;
    PX q = px(t);
    if (fread(t->Scan0, (size_t)t->Stride * h, 1, f) != 1) { free(t); return NULL; }
    double lo = INFINITY, hi = -INFINITY;
    for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++) { double v = gray(&q, row(&q, y), x, -1); lo = MIN(lo, v); hi = MAX(hi, v); }
    if (mn) *mn = lo;
    if (mx) *mx = hi;
    return t;
}
static void put(ImageData *t, ImageData *d, int sx, int sy)
{
    if (t && d && fok(d->PixelFormat)) { icopy(t, sx, sy, d, 0, 0, d->Width, d->Height); }
    free(t);
}
static void wunit(uint16_t u[32], const wchr *s) { memset(u, 0, 64); for (int i = 0; i < 31 && s && s[i]; i++) u[i] = s[i]; }
static void sbunit(wchr *d, const uint16_t u[32]) { if (d) { memcpy(d, u, 62); d[31] = 0; } }

/* ---- TDV ---- */
#pragma pack(push, 4)
typedef struct { char mg[4]; int32_t w, h, tf, hf; double xy, z, off; uint16_t uxy[32], uz[32]; } Tdv;
#pragma pack(pop)
API int JaldanixSaveTDV(ImageData *tex, ImageData *hm, const wchr *uxy, const wchr *uz, double cal, double gcal, double off, const wchr *path)
{
    if (!hm || !fok(hm->PixelFormat) || (tex && !fok(tex->PixelFormat))) return 0;
    FILE *f = wopen(path, "wb");
    if (!f) return 0;
    Tdv t = { "JTDV", hm->Width, hm->Height, tex ? tex->PixelFormat : -1, hm->PixelFormat, cal, gcal, off };
    wunit(t.uxy, uxy); wunit(t.uz, uz);
    ImageData *tx = NULL;
    if (tex && (tex->Width != hm->Width || tex->Height != hm->Height)) {   /* texture stored at the height map's size */
        tx = ialloc(hm->Width, hm->Height, tex->PixelFormat, OriginTopLeft, 0);
        if (tx) icopy(tex, 0, 0, tx, 0, 0, hm->Width, hm->Height);
    }
    int ok = fwrite(&t, sizeof t, 1, f) && (!tex || wrows(f, tx ? tx : tex)) && wrows(f, hm);
    free(tx);
    return !fclose(f) && ok;
}
static FILE *tdvhdr(const wchr *path, Tdv *t)
{
    FILE *f = wopen(path, "rb");
    if (f && (fread(t, sizeof *t, 1, f) != 1 || memcmp(t->mg, "JTDV", 4) || t->w <= 0 || t->h <= 0 || !fok(t->hf) || (t->tf != -1 && !fok(t->tf)))) { fclose(f); f = NULL; }
    return f;
}
/* Reads texture and height into the caller's images from (sx,sy). */
static int tdvload(const wchr *path, ImageData *tex, ImageData *hm, int sx, int sy, Tdv *t, double mm[4])
{
    FILE *f = tdvhdr(path, t);
    if (!f) return 0;
    ImageData *a = t->tf >= 0 ? rrows(f, t->w, t->h, t->tf, mm, mm + 1) : NULL, *b = rrows(f, t->w, t->h, t->hf, mm + 2, mm + 3);
    fclose(f);
    int ok = b && (t->tf < 0 || a);
    if (t->tf < 0) mm[0] = mm[1] = 0;
    put(a, tex, sx, sy); put(b, hm, sx, sy);
    return ok;
}
API int JaldanixGet3DDataInfoTDV(const wchr *path, int *w, int *h, int *tf, int *hf, double *zmin, double *zmax, double *low,
                                 double *xc, double *yc, double *zc, wchr *ux, wchr *uy, wchr *uz)
{
    Tdv t;
    double mm[4];
    *w = *h = 0; *tf = *hf = -1; *zmin = *zmax = *low = *xc = *yc = *zc = 0;
    if (!tdvload(path, NULL, NULL, 0, 0, &t, mm)) return 0;
    *w = t.w; *h = t.h; *tf = t.tf < 0 ? JPF_Bgr24 : t.tf; *hf = t.hf;
    *zmin = t.off + mm[2] * t.z; *zmax = t.off + mm[3] * t.z; *low = t.off; *xc = *yc = t.xy; *zc = t.z;
    sbunit(ux, t.uxy); sbunit(uy, t.uxy); sbunit(uz, t.uz);
    return 1;
}
API int JaldanixLoad3DDataTDV(const wchr *path, ImageData *tex, ImageData *hm, int *tmin, int *tmax, int *hmin, int *hmax)
{
    Tdv t;
    double mm[4] = { 0 };
    int ok = tdvload(path, tex, hm, 0, 0, &t, mm);
    *tmin = mm[0]; *tmax = mm[1]; *hmin = mm[2]; *hmax = mm[3];
    return ok;
}
/* VK1 is read from the same own container (brightness = texture); clip selects the window. */
API int JaldanixLoad3DDataVK1(const wchr *path, ImageData *tex, ImageData *hm, int *tmin, int *tmax, int *hmin, int *hmax,
                              double *low, double *cxy, double *cz, JaldanixRect clip)
{
    Tdv t;
    double mm[4] = { 0 };
    int ok = tdvload(path, tex, hm, clip.Width ? clip.X : 0, clip.Height ? clip.Y : 0, &t, mm);
    *tmin = mm[0]; *tmax = mm[1]; *hmin = mm[2]; *hmax = mm[3];
    *low = ok ? t.off : 0; *cxy = ok ? t.xy : 0; *cz = ok ? t.z : 0;
    return ok;
}

/* ---- VK3 / VK4 ---- */
static const char *vkunit(uint32_t u, double *div) { *div = u == 0 ? 1e9 : u == 2 ? 1e3 : 1e6; return u == 0 ? "mm" : u == 2 ? "nm" : "um"; }
/* Opens the file at the image of the type (0 colour, 1 colour peak, 2 height, 3 brightness). */
static FILE *vkopen(const wchr *path, int type, int32_t ih[5], uint32_t cond[86])
{
    static const int slot[4] = { 2, 1, 6, 3 };
    uint32_t o[17];
    int n = wlen(path), vk4 = n > 4 && (path[n - 1] | 32) == '4' && (path[n - 2] | 32) == 'k';
    FILE *f = type >= 0 && type < 4 ? wopen(path, "rb") : NULL;
    if (!f) return NULL;
    if (fseek(f, 12, SEEK_SET) || fread(o, sizeof o, 1, f) != 1 || fseek(f, 12 + 68 + vk4 * 4, SEEK_SET) || fread(cond, 344, 1, f) != 1 ||
        !o[slot[type]] || fseek(f, o[slot[type]], SEEK_SET) || fread(ih, 20, 1, f) != 1 || ih[0] <= 0 || ih[1] <= 0 ||
        (type >= 2 && fseek(f, 776, SEEK_CUR))) { fclose(f); return NULL; }
    return f;
}
static int vkfmt(int bits) { return bits == 8 ? JPF_Gray8 : bits == 16 ? JPF_Gray16 : bits == 24 ? JPF_Bgr24 : bits == 32 ? JPF_JaldanixPixelFormat32U : bits == 48 ? JPF_Bgr48 : -1; }
API int JaldanixGet3DDataInfoVK3(const wchr *path, int type, int *w, int *h, int *pf)
{
    int32_t ih[5];
    uint32_t c[86];
    FILE *f = vkopen(path, type, ih, c);
    *w = *h = 0; *pf = JPF_Unknown;
    if (!f || vkfmt(ih[2]) < 0) { if (f) fclose(f); return 0; }
    fclose(f);
    *w = ih[0]; *h = ih[1]; *pf = vkfmt(ih[2]);
    return 1;
}
/* rawMin/rawMax of the plane, realLowPos = rawMin * calibZ, depth = the plane's bit depth; a height plane
 * comes as levels above rawMin. */
API int JaldanixLoad3DDataVK3(const wchr *path, int type, ImageData *m, double *rmin, double *rmax, double *low, double *cxy, double *cz,
                              int *depth, wchr *uxy, wchr *uz, JaldanixRect clip)
{
    int32_t ih[5];
    uint32_t c[86];
    double dxy, dz;
    FILE *f = vkopen(path, type, ih, c);
    *rmin = *rmax = *low = *cxy = *cz = 0; *depth = 0;
    if (!f) return 0;
    ImageData *t = vkfmt(ih[2]) >= 0 ? rrows(f, ih[0], ih[1], vkfmt(ih[2]), rmin, rmax) : NULL;
    fclose(f);
    if (!t) return 0;
    PX q = px(t);
    for (int y = 0; type == 2 && y < q.h; y++)   /* heights above rawMin, the level realLowPos gives */
        for (int x = 0; x < q.w; x++) pv(&q, row(&q, y), x, 0, gv(&q, row(&q, y), x, 0) - *rmin);
    wput8(uxy, vkunit(c[38], &dxy), 255); wput8(uz, vkunit(c[39], &dz), 255);
    *cxy = c[42] / dxy; *cz = c[44] / dz; *low = *rmin * *cz; *depth = ih[2];
    put(t, m, clip.Width ? clip.X : 0, clip.Height ? clip.Y : 0);
    return 1;
}

/* ---- FRN ---- */
#pragma pack(push, 4)
typedef struct { int32_t Type; double Coef[5]; int32_t Unit, IsEnableMinus; uint8_t YAxisName[32]; } FrnCal;
typedef struct { char mg[4]; int32_t w, h, pf; double cal; uint16_t unit[32]; FrnCal g; } Frn;
#pragma pack(pop)
static uint8_t frnsave(const wchr *path, ImageData *m, double cal, const wchr *unit, FrnCal g, char kind)
{
    if (!m || !fok(m->PixelFormat)) return 0;
    FILE *f = wopen(path, "wb");
    if (!f) return 0;
    Frn h = { { 'J', 'F', 'R', kind }, m->Width, m->Height, m->PixelFormat, cal };
    wunit(h.unit, unit);
    h.g = g;
    int ok = fwrite(&h, sizeof h, 1, f) && wrows(f, m);
    return !fclose(f) && ok;
}
API uint8_t JaldanixSaveFrn(const wchr *path, ImageData *m, double cal, const wchr *unit, FrnCal g) { return frnsave(path, m, cal, unit, g, 'N'); }
API uint8_t JaldanixSaveFrnRawData(const wchr *path, ImageData *m, double cal, const wchr *unit, FrnCal g) { return frnsave(path, m, cal, unit, g, 'R'); }
static FILE *frnhdr(const wchr *path, Frn *h)
{
    FILE *f = wopen(path, "rb");
    if (f && (fread(h, sizeof *h, 1, f) != 1 || memcmp(h->mg, "JFR", 3) || h->w <= 0 || h->h <= 0 || !fok(h->pf))) { fclose(f); f = NULL; }
    return f;
}
API uint8_t JaldanixGetFrnData(const wchr *path, int *w, int *h, int *pf, double *cal, wchr *unit, FrnCal *g)
{
    Frn r;
    FILE *f = frnhdr(path, &r);
    if (!f) return 0;
    fclose(f);
    *w = r.w; *h = r.h; *pf = r.pf; *cal = r.cal; *g = r.g;
    sbunit(unit, r.unit);
    return 1;
}
API uint8_t JaldanixGetFrnRawImageFormat(const wchr *path, int *pf)
{
    Frn r;
    FILE *f = frnhdr(path, &r);
    if (!f) return 0;
    fclose(f);
    *pf = r.mg[3] == 'R' ? JPF_Float : r.pf;
    return 1;
}
static uint8_t frnload(const wchr *path, ImageData *m, int memorder)
{
    Frn r;
    FILE *f = frnhdr(path, &r);
    if (!f) return 0;
    ImageData *t = rrows(f, r.w, r.h, r.pf, NULL, NULL);
    fclose(f);
    if (!t || !m) { free(t); return 0; }
    if (memorder) t->Origin = m->Origin;
    put(t, m, 0, 0);
    return 1;
}
/* LoadFrn fills the rows in file order (callers flip afterwards); LoadFrnRawImage keeps the picture upright. */
API uint8_t JaldanixLoadFrn(const wchr *path, ImageData *m) { return frnload(path, m, 1); }
API uint8_t JaldanixLoadFrnRawImage(const wchr *path, ImageData *m) { return frnload(path, m, 0); }

/* ---- LEXT (TIFF) ---- */
static TIFF *topen(const wchr *path, const char *mode) { char *p = u8path(path); TIFFSetErrorHandler(NULL); TIFFSetWarningHandler(NULL); TIFF *t = TIFFOpen(p, mode); free(p); return t; }
API uint8_t JaldanixGetLextProperties(const wchr *path, int *n, int *w, int *h, wchr *desc)
{
    TIFF *t = topen(path, "r");
    char *d = NULL;
    *n = *w = *h = 0;
    if (!t) return 0;
    *n = TIFFNumberOfDirectories(t);
    TIFFGetField(t, TIFFTAG_IMAGEWIDTH, w); TIFFGetField(t, TIFFTAG_IMAGELENGTH, h);
    wput8(desc, TIFFGetField(t, TIFFTAG_IMAGEDESCRIPTION, &d) && d ? d : "", 10000);
    TIFFClose(t);
    return 1;
}
API ImageData *JaldanixLoadLextImage(const wchr *path, int index)
{
    TIFF *t = topen(path, "r");
    uint32_t w = 0, h = 0;
    uint16_t bps = 8, spp = 1, fmt = SAMPLEFORMAT_UINT;
    ImageData *m = NULL;
    if (t && TIFFSetDirectory(t, index)) {
        TIFFGetField(t, TIFFTAG_IMAGEWIDTH, &w); TIFFGetField(t, TIFFTAG_IMAGELENGTH, &h);
        TIFFGetFieldDefaulted(t, TIFFTAG_BITSPERSAMPLE, &bps); TIFFGetFieldDefaulted(t, TIFFTAG_SAMPLESPERPIXEL, &spp);
        TIFFGetFieldDefaulted(t, TIFFTAG_SAMPLEFORMAT, &fmt);
        int pf = bps == 1 ? JPF_Bit1 : bps == 8 ? (spp >= 3 ? JPF_Bgr24 : JPF_Gray8) : bps == 16 ? (spp >= 3 ? JPF_Bgr48 : JPF_Gray16)
               : bps == 32 ? (fmt == SAMPLEFORMAT_IEEEFP ? JPF_Float : JPF_JaldanixPixelFormat32U) : -1;
        if (pf >= 0 && (spp == 1 || spp == 3) && (m = ialloc(w, h, pf, OriginBottomLeft, 0))) {
            PX q = px(m);
            for (uint32_t y = 0; y < h; y++) {
                uint8_t *r = row(&q, y);
                if (TIFFReadScanline(t, r, y, 0) < 0) { free(m); m = NULL; break; }
                if (spp == 3) for (uint32_t x = 0; x < w; x++) { double b = gv(&q, r, x, 0); pv(&q, r, x, 0, gv(&q, r, x, 2)); pv(&q, r, x, 2, b); }
            }
        }
    }
    if (t) TIFFClose(t);
    return m;
}
/* Writes the images as the pages of a new TIFF, description on page 0 (the original is not needed). */
API uint8_t JaldanixSaveLext2(ImageData **im, int n, const wchr *orig, const wchr *desc, const wchr *path)
{
    TIFF *t = topen(path, "w");
    char *d = u8str(desc, 0);
    int ok = t != NULL;
    for (int i = 0; ok && i < n; i++) {
        ImageData *m = im[i];
        if (!m || !fok(m->PixelFormat)) continue;
        PX q = px(m);
        int spp = q.ch >= 3 ? 3 : 1, bps = q.bits / q.ch;
        uint8_t *buf = malloc(((size_t)q.w * spp * bps + 7) / 8 + 8);
        TIFFSetField(t, TIFFTAG_IMAGEWIDTH, q.w); TIFFSetField(t, TIFFTAG_IMAGELENGTH, q.h);
        TIFFSetField(t, TIFFTAG_BITSPERSAMPLE, bps); TIFFSetField(t, TIFFTAG_SAMPLESPERPIXEL, spp);
        TIFFSetField(t, TIFFTAG_SAMPLEFORMAT, q.t == TF || q.t == TD ? SAMPLEFORMAT_IEEEFP : SAMPLEFORMAT_UINT);
        TIFFSetField(t, TIFFTAG_PHOTOMETRIC, spp == 3 ? PHOTOMETRIC_RGB : PHOTOMETRIC_MINISBLACK);
        TIFFSetField(t, TIFFTAG_PLANARCONFIG, PLANARCONFIG_CONTIG);
        TIFFSetField(t, TIFFTAG_ROWSPERSTRIP, 1);
        if (!i) TIFFSetField(t, TIFFTAG_IMAGEDESCRIPTION, d);
        if (n > 1) TIFFSetField(t, TIFFTAG_SUBFILETYPE, FILETYPE_PAGE), TIFFSetField(t, TIFFTAG_PAGENUMBER, i, n);
        for (int y = 0; ok && y < q.h; y++) {
            uint8_t *r = row(&q, y);
            if (spp == 3) {
                PX o = q; o.ch = 3;
                for (int x = 0; x < q.w; x++) for (int c = 0; c < 3; c++) pv(&o, buf, x, c, gv(&q, r, x, 2 - c));
            } else memcpy(buf, r, ((size_t)q.w * q.bits + 7) / 8);
            ok = TIFFWriteScanline(t, buf, y, 0) >= 0;
        }
        free(buf);
        ok = ok && TIFFWriteDirectory(t);
    }
    if (t) TIFFClose(t);
    free(d);
    return ok;
}
API uint8_t JaldanixSaveLext(ImageData **im, int n, const wchr *orig, const wchr *desc, const wchr *path) { return JaldanixSaveLext2(im, n, orig, desc, path); }

/* ---- zip extraction (stored and deflated entries, via the central directory) ---- */
static uint32_t le(const uint8_t *p, int n) { uint32_t v = 0; while (n--) v = v << 8 | p[n]; return v; }
API int JaldanixUnzip(const wchr *zip, const wchr *dir)
{
    FILE *f = wopen(zip, "rb");
    if (!f) return 0;
    fseek(f, 0, SEEK_END);
    long sz = ftell(f), k;
    uint8_t *z = malloc(sz > 0 ? sz : 1);
    int ok = sz > 22 && !fseek(f, 0, SEEK_SET) && fread(z, sz, 1, f) == 1;
    fclose(f);
    for (k = sz - 22; ok && k >= 0 && le(z + k, 4) != 0x06054b50; k--) ;
    char *d = u8path(dir);
    mkdir(d, 0777);
    ok = ok && k >= 0;
    for (uint32_t i = 0, n = ok ? le(z + k + 10, 2) : 0, c = ok ? le(z + k + 16, 4) : 0; ok && i < n; i++) {
        uint8_t *e = z + c;
        if (c + 46 > (uint32_t)sz || le(e, 4) != 0x02014b50) { ok = 0; break; }
        uint32_t meth = le(e + 10, 2), cs = le(e + 20, 4), us = le(e + 24, 4), nl = le(e + 28, 2), lo = le(e + 42, 4);
        char *p = malloc(strlen(d) + nl + 2);
        sprintf(p, "%s/%.*s", d, (int)nl, (char *)e + 46);
        for (char *s = p + strlen(d) + 1; *s; s++) if (*s == '/' || *s == '\\') { *s = 0; mkdir(p, 0777); *s = '/'; }
        uint8_t *data = z + lo + 30 + le(z + lo + 26, 2) + le(z + lo + 28, 2), *out = malloc(us + 1);
        if (p[strlen(p) - 1] != '/' && lo + 30 <= (uint32_t)sz && data + cs <= z + sz) {
            z_stream s = { .next_in = data, .avail_in = cs, .next_out = out, .avail_out = us };
            ok = meth == 0 ? (memcpy(out, data, MIN(cs, us)), cs == us)
               : meth == 8 && inflateInit2(&s, -15) == Z_OK && inflate(&s, Z_FINISH) == Z_STREAM_END && s.total_out == us;
            if (meth == 8) inflateEnd(&s);
            FILE *o = ok ? fopen(p, "wb") : NULL;
            ok = o && (us == 0 || fwrite(out, us, 1, o) == 1);
            if (o) fclose(o);
        }
        free(p); free(out);
        c += 46 + nl + le(e + 30, 2) + le(e + 32, 2);
    }
    free(z); free(d);
    return ok;
}
