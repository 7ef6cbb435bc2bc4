/* Replacement for the maker's 3DDataFileInOutU.dll (MiraTo/Imaging/Jaldanix3DDataFileInOut.cs):
 * reads and writes .tdr 3D data (texture + 16-bit height + optional mask).
 * The real .tdr layout is proprietary and unknown, so this writes a documented layout of its own
 * that reads back what it writes; .tdr files written by the Windows original cannot be read.
 *
 * Layout (little-endian, no padding):
 *   Hdr (below): magic "ETTDR1", size, mask flag, kind, qualities, calibrations, min/max, 3 units
 *   texture  W*H*3 bytes BGR, rows top to bottom
 *   height   W*H uint16, rows top to bottom               (always)
 *   mask     W*H bytes                                    (only if hasMask)
 * Data is stored losslessly; the quality and mask-edge arguments are kept in the header only.
 * Paths are UTF-16 (CharSet.Unicode), converted to UTF-8 with '\' read as '/'.
 * Image arguments: save takes a packed DIB (it gives the size, so it is required) and a raw height
 * array (rows top to bottom) as declared.
 * On reading, each target may be a packed DIB, a native ImageData (FormMain.2.cs, ThumbnailView.cs
 * pass those) or, for the height, a raw uint16 array (ThumbnailView.2.cs); the header tells them
 * apart. Functions return 1 on success, 0 on failure. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "jaldanix.h"

#pragma pack(push, 1)
typedef struct {
    char magic[8];
    int32_t w, h, hasMask, compKind, texQ, h8Q, l8Q, maskEdge;
    double xClb, yClb, zClb, min, max;
    uint16_t unit[3][32];
} Hdr;
#pragma pack(pop)
static const char MAGIC[8] = "ETTDR1";

/* A pixel buffer: kind is a JaldanixPixelFormat number. */
typedef struct { uint8_t *bits; int w, h, stride, kind, up; RGBQUAD *pal; } View;
static int bpp(int k) { return k == 1 || k == 2 ? 1 : k == 3 ? 2 : k == 6 ? 3 : k == 10 ? 8 : k >= 7 && k <= 9 ? 4 : 0; }

static int dibView(View *v, uint8_t *p)
{
    BITMAPINFOHEADER *b = (BITMAPINFOHEADER *)p;
    int n = b->biClrUsed ? b->biClrUsed : b->biBitCount <= 8 ? 1 << b->biBitCount : 0;
    if (b->biSize != 40 || b->biPlanes != 1 || b->biBitCount < 8 || b->biBitCount % 8 || b->biBitCount > 32) return 0;
    v->kind = b->biBitCount == 8 ? 2 : b->biBitCount == 16 ? 3 : b->biBitCount == 24 ? 6 : 7;
    v->w = b->biWidth; v->h = abs(b->biHeight); v->up = b->biHeight > 0;
    v->stride = dibstride(b);
    v->pal = (RGBQUAD *)(p + 40); v->bits = p + 40 + 4 * n;
    return 1;
}

static int imgView(View *v, ImageData *d)
{
    if (d->Width <= 0 || d->Height <= 0 || !d->Scan0 || !bpp(d->PixelFormat) || d->Stride < d->Width * bpp(d->PixelFormat))
        return 0;
    *v = (View){ d->Scan0, d->Width, d->Height, d->Stride, d->PixelFormat, d->Origin == OriginBottomLeft,
                 d->Palette ? d->Palette->Palette : NULL };
    return 1;
}

static uint8_t *px(const View *v, int x, int y) { return v->bits + (size_t)v->stride * (v->up ? v->h - 1 - y : y) + x * bpp(v->kind); }

static void get(const View *v, int x, int y, uint8_t *c)
{
    uint8_t *p = px(v, x, y);
    if (v->kind >= 6) memcpy(c, p, 3);
    else if (v->kind == 2 && v->pal) memcpy(c, &v->pal[*p], 3);
    else c[0] = c[1] = c[2] = v->kind == 3 ? *(uint16_t *)p >> 8 : *p;
}

/* Colour c (or grey g>>8 when c is NULL) into colour kinds; the 16-bit grey g into grey kinds. */
static void put(const View *v, int x, int y, const uint8_t *c, unsigned g)
{
    uint8_t *p = px(v, x, y);
    switch (v->kind) {
    case 6: case 7: if (c) memcpy(p, c, 3); else memset(p, g >> 8, 3); break;
    case 1: case 2: *p = g >> 8; break;
    case 3: *(uint16_t *)p = g; break;
    case 8: *(float *)p = g; break;
    case 9: *(uint32_t *)p = g; break;
    case 10: *(double *)p = g; break;
    }
}

static FILE *wopen(const uint16_t *w, const char *mode)
{
    char s[4096];
    size_t n = 0;
    for (; *w && n < sizeof s - 5; w++) {
        uint32_t c = *w == '\\' ? '/' : *w;
        if (c >= 0xD800 && c < 0xDC00 && w[1] >= 0xDC00 && w[1] < 0xE000) c = 0x10000 + ((c - 0xD800) << 10) + (*++w - 0xDC00);
        if (c < 0x80) s[n++] = c;
        else {
            int k = c < 0x800 ? 1 : c < 0x10000 ? 2 : 3;
            s[n++] = 0xFF << (7 - k) | c >> 6 * k;
            while (k--) s[n++] = 0x80 | (c >> 6 * k & 63);
        }
    }
    s[n] = 0;
    return fopen(s, mode);
}

static void wcopy(uint16_t *d, const uint16_t *s, int max)
{
    int i = 0;
    for (; s && s[i] && i < max - 1; i++) d[i] = s[i];
    d[i] = 0;
}

static FILE *openHdr(const uint16_t *path, Hdr *h)
{
    FILE *f = wopen(path, "rb");
    if (f && (fread(h, sizeof *h, 1, f) != 1 || memcmp(h->magic, MAGIC, 8))) { fclose(f); f = NULL; }
    return f;
}

int Get3DDataSizeNew(const uint16_t *path, int *w, int *h, int *hasMask, uint16_t *ver)
{
    Hdr d;
    FILE *f = openHdr(path, &d);
    *w = *h = *hasMask = 0;
    if (!f) return 0;
    fclose(f);
    *w = d.w; *h = d.h; *hasMask = d.hasMask;
    if (ver) for (int i = 0; i < 8; i++) ver[i] = (uint8_t)MAGIC[i];
    return 1;
}

int Read3DImageDataVer3(const uint16_t *path, void *tex, void *height, uint8_t *mask,
                        uint16_t *xUnit, uint16_t *yUnit, uint16_t *zUnit, double *xClb, double *yClb, double *zClb,
                        int *compType, double *min, double *max)
{
    Hdr d;
    FILE *f = openHdr(path, &d);
    View v;
    size_t n;
    uint8_t *t;
    uint16_t *hv;
    int ok;
    *xClb = *yClb = *zClb = *min = *max = 0; *compType = 0;
    if (!f) return 0;
    n = (size_t)d.w * d.h;
    t = malloc(n * 3); hv = malloc(n * 2);
    ok = fread(t, 3, n, f) == n && fread(hv, 2, n, f) == n;
    if (ok && tex && (dibView(&v, tex) || imgView(&v, tex)))
        for (int y = 0; y < d.h && y < v.h; y++)
            for (int x = 0; x < d.w && x < v.w; x++) {
                uint8_t *c = t + ((size_t)y * d.w + x) * 3;
                put(&v, x, y, c, (c[0] * 29 + c[1] * 150 + c[2] * 77) * 257 >> 8);
            }
    if (ok && height) {
        if (imgView(&v, height))
            for (int y = 0; y < d.h && y < v.h; y++)
                for (int x = 0; x < d.w && x < v.w; x++) put(&v, x, y, NULL, hv[(size_t)y * d.w + x]);
        else memcpy(height, hv, n * 2);
    }
    if (ok && d.hasMask) ok = mask ? fread(mask, 1, n, f) == n : 1;
    fclose(f); free(t); free(hv);
    if (!ok) return 0;
    if (xUnit) wcopy(xUnit, d.unit[0], 32);
    if (yUnit) wcopy(yUnit, d.unit[1], 32);
    if (zUnit) wcopy(zUnit, d.unit[2], 32);
    *xClb = d.xClb; *yClb = d.yClb; *zClb = d.zClb; *compType = d.compKind; *min = d.min; *max = d.max;
    return 1;
}

int Save3DDataVer3(const uint16_t *path, uint8_t *dib, const uint16_t *height, const uint8_t *mask,
                   const uint16_t *xUnit, const uint16_t *yUnit, const uint16_t *zUnit, double xClb, double yClb, double zClb,
                   int compKind, double min, double max, int texQ, int h8Q, int l8Q, int maskEdge)
{
    Hdr d = { { 0 }, 0, 0, mask != NULL, compKind, texQ, h8Q, l8Q, maskEdge, xClb, yClb, zClb, min, max, { { 0 } } };
    View v;
    FILE *f;
    size_t n;
    uint8_t *t;
    int ok;
    if (!dib || !height || !dibView(&v, dib)) return 0;
    memcpy(d.magic, MAGIC, 8);
    d.w = v.w; d.h = v.h; n = (size_t)v.w * v.h;
    wcopy(d.unit[0], xUnit, 32); wcopy(d.unit[1], yUnit, 32); wcopy(d.unit[2], zUnit, 32);
    if (!(f = wopen(path, "wb"))) return 0;
    t = malloc(n * 3);
    for (int y = 0; y < v.h; y++)
        for (int x = 0; x < v.w; x++) get(&v, x, y, t + ((size_t)y * v.w + x) * 3);
    ok = fwrite(&d, sizeof d, 1, f) == 1 && fwrite(t, 3, n, f) == n && fwrite(height, 2, n, f) == n
         && (!mask || fwrite(mask, 1, n, f) == n);
    free(t);
    return fclose(f) == 0 && ok;
}
