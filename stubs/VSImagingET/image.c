/* Replacement of the maker's VSImagingET.dll: image memory, DIBs and palettes, copies and format
 * conversions, VIM temporary files, block (disk-backed) images.
 * An ImageData from JaldanixAlloc* is one malloc block: header, palette (256 entries, set for formats
 * of 8 bits or less, else Palette = 0), then the pixels, zeroed. Default origin is bottom-left.
 * A DIB is a packed BITMAPINFOHEADER + colour table + bottom-up rows (4-byte aligned, or
 * packed where biSizeImage counts them so: see dibstride).
 * VIM (own layout, little endian): "VIM1", int32 width, height, pixel format, origin, palette count,
 * RGBQUAD[palette count], then the rows in memory order, (width*bits+7)/8 bytes each.
 * A block image keeps its blocks (BlockWidth x BlockHeight each, row-major, top-down rows, 4-byte
 * stride) in one file <folder>/<prefix>_<pid>_<n>.blk mapped into memory; the file is unlinked at
 * once, so the system drops it when the image is freed or the process ends. */
#include <stdio.h>
#include <unistd.h>
#include <fcntl.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include "vset.h"

const uint8_t FBITS[NFMT] = { 1, 8, 8, 16, 16, 16, 24, 32, 32, 32, 64, 48, 8, 8, 16, 16, 24, 8, 16, 24, 2, 4, 24, 8, 16, 16,
                              8, 16, 8, 16, 24, 24, 48, 24, 24, 64, 32, 64, 96, 192, 32, 16, 24, 48 };
const uint8_t FCH[NFMT] = { 1, 1, 1, 1, 1, 1, 3, 4, 1, 1, 1, 3, 1, 1, 1, 1, 3, 1, 1, 3, 1, 1, 3, 1, 1, 1,
                            1, 1, 1, 1, 3, 3, 3, 3, 3, 2, 1, 1, 3, 3, 4, 1, 3, 3 };
typedef struct { ImageData d; JaldanixColorPalette cp; RGBQUAD q[256]; } Blob;
#define HDR ((sizeof(Blob) + 15) & ~(size_t)15)

/* ---- strings: UTF-16 from C#, UTF-8 paths with '/' ---- */
int wlen(const wchr *w) { int n = 0; while (w && w[n]) n++; return n; }
char *u8str(const wchr *w, int path)
{
    int n = wlen(w), k = 0;
    char *s = malloc(n * 3 + 1);
    for (int i = 0; i < n; i++) {
        unsigned c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
        if (path && c == '\\') c = '/';
        if (c < 0x80) s[k++] = c;
        else if (c < 0x800) { s[k++] = 0xC0 | c >> 6; s[k++] = 0x80 | (c & 63); }
        else if (c < 0x10000) { s[k++] = 0xE0 | c >> 12; s[k++] = 0x80 | (c >> 6 & 63); s[k++] = 0x80 | (c & 63); }
        else { s[k++] = 0xF0 | c >> 18; s[k++] = 0x80 | (c >> 12 & 63); s[k++] = 0x80 | (c >> 6 & 63); s[k++] = 0x80 | (c & 63); }
    }
    s[k] = 0;
    return s;
}
/* UTF-8 into a C# StringBuilder buffer of cap UTF-16 units (terminated). */
void wput8(wchr *d, const char *s, int cap)
{
    const uint8_t *p = (const uint8_t *)s;
    int k = 0;
    while (d && *p && k < cap - 2) {
        unsigned c = *p++;
        int n = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (n) c &= 0x3F >> n;
        while (n-- && (*p & 0xC0) == 0x80) c = c << 6 | (*p++ & 63);
        if (c >= 0x10000) { c -= 0x10000; d[k++] = 0xD800 + (c >> 10); c = 0xDC00 + (c & 0x3FF); }
        d[k++] = c;
    }
    if (d) d[k] = 0;
}

/* ---- image memory ---- */
static void grayramp(JaldanixColorPalette *cp, int bits)
{
    int n = 1 << bits;
    cp->PaletteCount = n;
    for (int i = 0; i < n; i++) { uint8_t v = i * 255 / (n - 1); cp->Palette[i] = (RGBQUAD){ v, v, v, 0 }; }
}
static int rstride(int w, int f, int mm) { int b = (w * FBITS[f] + 7) / 8; return mm & 2 ? b : (b + 3) & ~3; }

ImageData *ialloc(int w, int h, int f, int org, int mm)
{
    if (w <= 0 || h <= 0 || !fok(f)) return NULL;
    int s = rstride(w, f, mm);
    Blob *b = calloc(1, HDR + (size_t)s * h);
    if (!b) return NULL;
    b->d = (ImageData){ w, h, s, (uint8_t *)b + HDR, f, (FBITS[f] + 7) / 8, NULL, org };
    if (FBITS[f] <= 8) { b->cp.Palette = b->q; b->d.Palette = &b->cp; grayramp(&b->cp, FBITS[f]); }
    return &b->d;
}
ImageData *iview(ImageData *v, int w, int h, int f, void *bits, int stride, int org, JaldanixColorPalette *pal)
{
    *v = (ImageData){ w, h, stride, bits, f, (FBITS[f] + 7) / 8, pal, org };
    return v;
}
API ImageData *JaldanixAllocImageData(int w, int h, int f) { return ialloc(w, h, f, OriginBottomLeft, 0); }
API ImageData *JaldanixAllocImageDataEx(int w, int h, int f, int org, int mm) { return ialloc(w, h, f, org, mm); }
API void *JaldanixFreeImageData(void *p) { free(p); return NULL; }
API void *JaldanixFreeImageDataHeader(void *p) { free(p); return NULL; }
API void *JaldanixFreeDibHeader(void *p) { free(p); return NULL; }
API int JaldanixFreeDibData(void *p) { free(p); return 1; }
API int JaldanixFreeDIB(void *p) { free(p); return 1; }
API uint8_t *JaldanixGetDibData(ImageData *m) { return m ? m->Scan0 : NULL; }

/* ---- DIBs ---- */
static int dibcolors(const BITMAPINFOHEADER *h) { return h->biClrUsed ? (int)h->biClrUsed : h->biBitCount <= 8 ? 1 << h->biBitCount : 0; }
API uint8_t *JaldanixFindDIBBits(BITMAPINFOHEADER *h)
{
    return h ? (uint8_t *)h + h->biSize + dibcolors(h) * 4 + (h->biCompression == 3 && h->biSize == 40 ? 12 : 0) : NULL;
}
static int dibfmt(int f) { return fok(f) ? f : JPF_Bgr24; }  /* numbers outside the enum (SimpleTiling's 100) give 24-bit colour */
static BITMAPINFOHEADER *dibhdr(int w, int h, int f, const JaldanixColorPalette *cp, size_t extra)
{
    int bits = FBITS[f], n = bits <= 8 ? 1 << bits : 0;
    BITMAPINFOHEADER *d = calloc(1, sizeof *d + n * 4 + extra);
    if (!d) return NULL;
    *d = (BITMAPINFOHEADER){ 40, w, h, 1, bits, 0, (uint32_t)(rstride(w, f, 0) * abs(h)), 3780, 3780, n, 0 };
    JaldanixColorPalette g = { 0, (RGBQUAD *)(d + 1) };
    if (n) { if (cp && cp->PaletteCount) memcpy(g.Palette, cp->Palette, MIN((int)cp->PaletteCount, n) * 4); else grayramp(&g, bits); }
    return d;
}
API BITMAPINFOHEADER *JaldanixAllocDIB(int w, int h, int f)
{
    if (w <= 0 || h <= 0) return NULL;
    f = dibfmt(f);
    return dibhdr(w, h, f, NULL, (size_t)rstride(w, f, 0) * h);
}
API BITMAPINFOHEADER *JaldanixAllocDibHeaderFromImageData(ImageData *m)
{
    return m ? dibhdr(m->Width, m->Origin == OriginBottomLeft ? m->Height : -m->Height, dibfmt(m->PixelFormat), m->Palette, 0) : NULL;
}
API BITMAPINFOHEADER *JaldanixAllocDibHeaderFromImageDataEx(ImageData *m) { return JaldanixAllocDibHeaderFromImageData(m); }
API int JaldanixGetDIBProperty(BITMAPINFOHEADER *h, int *w, int *hh, int *bits, int *rowBytes)
{
    if (!h) return 0;
    *w = h->biWidth; *hh = abs(h->biHeight); *bits = h->biBitCount; *rowBytes = dibstride(h);
    return 1;
}
/* Header-only view over the DIB's bits (and colour table); freed with JaldanixFreeImageDataHeader. */
API ImageData *JaldanixDibToImageData(BITMAPINFOHEADER *h)
{
    if (!h) return NULL;
    int bits = h->biBitCount, n = dibcolors(h), f = JPF_Bgr24;
    RGBQUAD *q = (RGBQUAD *)((uint8_t *)h + h->biSize);
    switch (bits) {
    case 1: f = JPF_Bit1; break;
    case 2: f = JPF_Indexed2; break;
    case 4: f = JPF_Indexed4; break;
    case 8: f = JPF_Gray8;
        for (int i = 0; i < n; i++) if (q[i].rgbRed != q[i].rgbGreen || q[i].rgbGreen != q[i].rgbBlue) f = JPF_PixelFormat8bppIndexed;
        break;
    case 16: f = JPF_Gray16; break;
    case 32: f = JPF_BGRColor32; break;
    case 48: f = JPF_Bgr48; break;
    case 64: f = JPF_Gray64; break;
    }
    Blob *b = calloc(1, sizeof(Blob));
    if (!b) return NULL;
    b->cp = (JaldanixColorPalette){ n, q };
    return iview(&b->d, h->biWidth, abs(h->biHeight), f, JaldanixFindDIBBits(h), dibstride(h),
                 h->biHeight > 0 ? OriginBottomLeft : OriginTopLeft, n ? &b->cp : NULL);
}
/* 16-bit grey mapped over [lo,hi] into 8-bit DIB rows (same row order as the image). */
API uint8_t *JaldanixAllocDibDataFromImageData(ImageData *m, int lo, int hi)
{
    if (!m || !fok(m->PixelFormat)) return NULL;
    PX q = px(m);
    int s = (m->Width + 3) & ~3;
    uint8_t *d = calloc((size_t)s, m->Height);
    double k = hi > lo ? 255.0 / (hi - lo) : 0;
    for (int y = 0; y < m->Height; y++)
        for (int x = 0; x < m->Width; x++) {
            double v = (gray(&q, q.p + (size_t)q.s * y, x, -1) - lo) * k;
            d[(size_t)s * y + x] = v < 0 ? 0 : v > 255 ? 255 : (uint8_t)(v + 0.5);
        }
    return d;
}

/* ---- copies and conversions ---- */
static void palcopy(const ImageData *s, ImageData *d)
{
    if (s->Palette && d->Palette && d->Palette != s->Palette && s->Palette->PaletteCount && d->Palette->Palette) {
        d->Palette->PaletteCount = MIN(s->Palette->PaletteCount, 256);
        memcpy(d->Palette->Palette, s->Palette->Palette, d->Palette->PaletteCount * 4);
    }
}
/* Copies a w x h block from (sx,sy) of s to (dx,dy) of d, clipped to both, converting the format:
 * 8<->16-bit integers are rescaled, floats keep their values, grey<->colour by luminance/replication,
 * indexed sources expand through their palette into colour. */
void icopy(const ImageData *s, int sx, int sy, ImageData *d, int dx, int dy, int w, int h)
{
    if (sx < 0) { dx -= sx; w += sx; sx = 0; }
    if (sy < 0) { dy -= sy; h += sy; sy = 0; }
    if (dx < 0) { sx -= dx; w += dx; dx = 0; }
    if (dy < 0) { sy -= dy; h += dy; dy = 0; }
    w = MIN(w, MIN(s->Width - sx, d->Width - dx));
    h = MIN(h, MIN(s->Height - sy, d->Height - dy));
    if (w <= 0 || h <= 0 || !fok(s->PixelFormat) || !fok(d->PixelFormat)) return;
    PX S = px(s), D = px(d);
    int same = s->PixelFormat == d->PixelFormat && (S.bits % 8 == 0 || (sx * S.bits % 8 == 0 && dx * S.bits % 8 == 0 && w * S.bits % 8 == 0));
    int pal = s->Palette && s->Palette->PaletteCount && S.ch == 1 && (S.t == T8 || S.t == TB) && D.ch >= 3;
    int ints = (S.t == T8 || S.t == T16 || S.t == TB) && (D.t == T8 || D.t == T16 || D.t == TB);
    double k = ints ? tmax(D.t, D.bits) / tmax(S.t, S.bits) : 1, kp = D.t == TF || D.t == TD ? 1 : tmax(D.t, D.bits) / 255;
    for (int y = 0; y < h; y++) {
        const uint8_t *a = row(&S, sy + y);
        uint8_t *b = row(&D, dy + y);
        if (same) { memcpy(b + (size_t)dx * S.bits / 8, a + (size_t)sx * S.bits / 8, (size_t)w * S.bits / 8); continue; }
        for (int x = 0; x < w; x++)
            if (pal) {
                int i = (int)gv(&S, a, sx + x, 0);
                RGBQUAD c = i < (int)s->Palette->PaletteCount ? s->Palette->Palette[i] : (RGBQUAD){ 0, 0, 0, 0 };
                double v[4] = { c.rgbBlue, c.rgbGreen, c.rgbRed, 255 };
                for (int j = 0; j < D.ch; j++) pv(&D, b, dx + x, j, v[MIN(j, 3)] * kp);
            } else if (D.ch == 1) pv(&D, b, dx + x, 0, gray(&S, a, sx + x, -1) * k);
            else for (int j = 0; j < D.ch; j++)
                pv(&D, b, dx + x, j, (j < S.ch ? gv(&S, a, sx + x, j) : S.ch == 1 ? gv(&S, a, sx + x, 0) : tmax(S.t, S.bits)) * k);
    }
}
API int JaldanixCopyImageData(ImageData *s, ImageData *d)
{
    if (!s || !d) return 0;
    icopy(s, 0, 0, d, 0, 0, s->Width, s->Height);
    palcopy(s, d);
    return 1;
}
API int JaldanixCopyImageDataRect(ImageData *s, ImageData *d, JaldanixRect r)
{
    if (!s || !d) return 0;
    icopy(s, r.X, r.Y, d, 0, 0, r.Width, r.Height);
    palcopy(s, d);
    return 1;
}
API int JaldanixCopyImageDataPalette(ImageData *s, ImageData *d)
{
    if (!s || !d || !s->Palette || !d->Palette) return 0;
    palcopy(s, d);
    return 1;
}
API int JaldanixFlipVertical(ImageData *m)
{
    if (!m) return 0;
    uint8_t *t = malloc(m->Stride);
    for (int y = 0; y < m->Height / 2; y++) {
        uint8_t *a = m->Scan0 + (size_t)m->Stride * y, *b = m->Scan0 + (size_t)m->Stride * (m->Height - 1 - y);
        memcpy(t, a, m->Stride); memcpy(a, b, m->Stride); memcpy(b, t, m->Stride);
    }
    free(t);
    return 1;
}
/* Colour fill of roi: colour formats take B,G,R; palette formats the nearest palette entry;
 * grey formats the luminance (scaled to 16 bits for 16-bit formats). */
API int JaldanixFillColor(ImageData *m, int r, int g, int b, Rect roi)
{
    if (!m || !fok(m->PixelFormat) || !clip(&roi, m->Width, m->Height)) return 0;
    PX q = px(m);
    double k = q.t == TF || q.t == TD ? 1 : tmax(q.t, q.bits) / 255, v[4] = { b * k, g * k, r * k, 255 * k };
    if (q.ch < 3) {
        v[0] = (0.114 * b + 0.587 * g + 0.299 * r) * k;
        if (m->Palette && m->Palette->PaletteCount && (q.t == T8 || q.t == TB)) {
            int best = 1 << 30;
            for (int i = 0; i < (int)m->Palette->PaletteCount; i++) {
                RGBQUAD c = m->Palette->Palette[i];
                int e = (c.rgbRed - r) * (c.rgbRed - r) + (c.rgbGreen - g) * (c.rgbGreen - g) + (c.rgbBlue - b) * (c.rgbBlue - b);
                if (e < best) { best = e; v[0] = i; }
            }
        }
    }
    for (int y = roi.Y; y < roi.Y + roi.H; y++) {
        uint8_t *p = row(&q, y);
        if (y > roi.Y && q.bits % 8 == 0) { memcpy(p + (size_t)roi.X * q.bits / 8, row(&q, roi.Y) + (size_t)roi.X * q.bits / 8, (size_t)roi.W * q.bits / 8); continue; }
        for (int x = roi.X; x < roi.X + roi.W; x++)
            for (int c = 0; c < q.ch; c++) pv(&q, p, x, c, v[MIN(c, 3)]);
    }
    return 1;
}
API int JaldanixInitFloatImage(ImageData *m, float v)
{
    if (!m || !fok(m->PixelFormat) || (ftype(m->PixelFormat) != TF && ftype(m->PixelFormat) != TD)) return 0;
    PX q = px(m);
    for (int y = 0; y < q.h; y++)
        for (int x = 0; x < q.w; x++)
            for (int c = 0; c < q.ch; c++) pv(&q, q.p + (size_t)q.s * y, x, c, v);
    return 1;
}

/* ---- VIM files ---- */
API int JaldanixSaveImageDataToVim(ImageData *m, const wchr *path)
{
    if (!m || !fok(m->PixelFormat)) return 0;
    char *p = u8path(path);
    FILE *f = fopen(p, "wb");
    free(p);
    if (!f) return 0;
    int32_t h[5] = { m->Width, m->Height, m->PixelFormat, m->Origin, m->Palette ? (int32_t)MIN(m->Palette->PaletteCount, 256) : 0 };
    size_t rb = ((size_t)m->Width * FBITS[m->PixelFormat] + 7) / 8, ok = fwrite("VIM1", 4, 1, f) && fwrite(h, sizeof h, 1, f);
    if (h[4]) ok &= fwrite(m->Palette->Palette, 4 * h[4], 1, f);
    for (int y = 0; y < m->Height && ok; y++) ok = fwrite(m->Scan0 + (size_t)m->Stride * y, rb, 1, f);
    return fclose(f) == 0 && ok;
}
API ImageData *JaldanixLoadImageDataFromVim(const wchr *path)
{
    char *p = u8path(path), mg[4];
    FILE *f = fopen(p, "rb");
    free(p);
    if (!f) return NULL;
    int32_t h[5];
    ImageData *m = NULL;
    if (fread(mg, 4, 1, f) && !memcmp(mg, "VIM1", 4) && fread(h, sizeof h, 1, f) && h[4] >= 0 && h[4] <= 256 &&
        (m = ialloc(h[0], h[1], h[2], h[3], 0))) {
        RGBQUAD q[256];
        size_t rb = ((size_t)h[0] * FBITS[h[2]] + 7) / 8, ok = !h[4] || fread(q, 4 * h[4], 1, f);
        if (h[4] && m->Palette) { memcpy(m->Palette->Palette, q, 4 * h[4]); m->Palette->PaletteCount = h[4]; }
        for (int y = 0; y < h[1] && ok; y++) ok = fread(m->Scan0 + (size_t)m->Stride * y, rb, 1, f);
        if (!ok) { free(m); m = NULL; }
    }
    fclose(f);
    return m;
}

/* ---- block images ---- */
typedef struct { BlockImageData b; JaldanixColorPalette cp; RGBQUAD q[256]; size_t size, bsize; int stride; } Blk;
static void mkdirs(char *p)
{
    for (char *s = p + 1; *s; s++) if (*s == '/') { *s = 0; mkdir(p, 0777); *s = '/'; }
    mkdir(p, 0777);
}
API BlockImageData *JaldanixAllocBlockImageData(uint32_t w, uint32_t h, int bw, int bh, int f, const wchr *folder, const wchr *prefix)
{
    static int serial;
    if (!w || !h || !fok(f)) return NULL;
    if (bw <= 0 || (uint32_t)bw > w) bw = w;
    if (bh <= 0 || (uint32_t)bh > h) bh = h;
    Blk *k = calloc(1, sizeof(Blk));
    char *d = u8path(folder), *x = u8path(prefix), *p = malloc(strlen(d) + strlen(x) + 40);
    mkdirs(d);
    sprintf(p, "%s/%s_%d_%d.blk", d, x, (int)getpid(), __sync_fetch_and_add(&serial, 1));
    k->b = (BlockImageData){ w, h, bw, bh, (w + bw - 1) / bw, (h + bh - 1) / bh, f, NULL, NULL };
    k->stride = rstride(bw, f, 0);
    k->bsize = (size_t)k->stride * bh;
    k->size = k->bsize * k->b.BlockCol * k->b.BlockRow;
    int fd = open(p, O_RDWR | O_CREAT | O_TRUNC, 0600);
    if (fd >= 0 && ftruncate(fd, k->size) == 0) {
        void *m = mmap(NULL, k->size, PROT_READ | PROT_WRITE, MAP_SHARED, fd, 0);
        if (m != MAP_FAILED) k->b.pFileMapImage = m;
    }
    if (fd >= 0) { close(fd); unlink(p); }
    free(d); free(x); free(p);
    if (!k->b.pFileMapImage) { free(k); return NULL; }
    if (FBITS[f] <= 8) { k->cp.Palette = k->q; k->b.Palette = &k->cp; grayramp(&k->cp, FBITS[f]); }
    return &k->b;
}
API int JaldanixFreeBlockImageData(BlockImageData *b)
{
    if (!b) return 0;
    munmap(b->pFileMapImage, ((Blk *)b)->size);
    free(b);
    return 1;
}
void blockview(const BlockImageData *b, int r, int c, ImageData *v)
{
    const Blk *k = (const Blk *)b;
    iview(v, MIN(b->BlockWidth, (int)b->Width - c * b->BlockWidth), MIN(b->BlockHeight, (int)b->Height - r * b->BlockHeight), b->PixelFormat,
          (uint8_t *)b->pFileMapImage + k->bsize * ((size_t)r * b->BlockCol + c), k->stride, OriginTopLeft, b->Palette);
}
API int JaldanixFillColorAllBlockImage(BlockImageData *b, int r, int g, int bl)
{
    if (!b) return 0;
    ImageData v;
    for (int i = 0; i < b->BlockRow; i++)
        for (int j = 0; j < b->BlockCol; j++) { blockview(b, i, j, &v); JaldanixFillColor(&v, r, g, bl, (Rect){ 0, 0, v.Width, v.Height }); }
    return 1;
}
API ImageData *JaldanixGetImageDataFromBlockImage(BlockImageData *b, int r, int c)
{
    if (!b || r < 0 || c < 0 || r >= b->BlockRow || c >= b->BlockCol) return NULL;
    ImageData v, *m;
    blockview(b, r, c, &v);
    if ((m = ialloc(v.Width, v.Height, v.PixelFormat, OriginBottomLeft, 0))) { icopy(&v, 0, 0, m, 0, 0, v.Width, v.Height); palcopy(&v, m); }
    return m;
}
API ImageData *JaldanixBlockImageDataToImageData(BlockImageData *b)
{
    ImageData v, *m = b ? ialloc(b->Width, b->Height, b->PixelFormat, OriginBottomLeft, 0) : NULL;
    for (int i = 0; m && i < b->BlockRow; i++)
        for (int j = 0; j < b->BlockCol; j++) { blockview(b, i, j, &v); icopy(&v, 0, 0, m, j * b->BlockWidth, i * b->BlockHeight, v.Width, v.Height); }
    if (m) { blockview(b, 0, 0, &v); palcopy(&v, m); }
    return m;
}
