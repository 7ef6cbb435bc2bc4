/* Internal helpers of the replacement of the maker's VSImagingET.dll (libVSImagingET.so).
 * Images are ImageData (jaldanix.h). All functions work in image coordinates (row 0 = top);
 * row() maps them to memory, where OriginBottomLeft (the default, like a DIB) stores row 0 last. */
#ifndef VSET_H
#define VSET_H
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include "jaldanix.h"

#define API __attribute__((visibility("default")))
#define MIN(a, b) ((a) < (b) ? (a) : (b))
#define MAX(a, b) ((a) > (b) ? (a) : (b))
#define NFMT 44
enum { T8, T16, TF, TD, T32, TB };           /* sample types: u8, u16, float, double, u32, sub-byte */
typedef struct { int32_t X, Y, W, H; } Rect;  /* System.Drawing.Rectangle */
typedef struct { int32_t X, Y; } Pt;          /* System.Drawing.Point */
typedef struct { uint8_t *p; int w, h, s, t, ch, bits, org; } PX;
typedef uint16_t wchr;

extern const uint8_t FBITS[NFMT], FCH[NFMT];
static inline int ftype(int f) { int b = FBITS[f] / FCH[f]; return f == JPF_JaldanixPixelFormat32U ? T32 : b < 8 ? TB : b == 8 ? T8 : b == 16 ? T16 : b == 32 ? TF : TD; }
static inline int fok(int f) { return f >= 0 && f < NFMT; }
static inline double tmax(int t, int bits) { return t == T8 ? 255 : t == T16 ? 65535 : t == T32 ? 4294967295.0 : t == TB ? (1 << bits) - 1 : 1; }
static inline PX px(const ImageData *m)
{
    PX q = { m->Scan0, m->Width, m->Height, m->Stride, ftype(m->PixelFormat), FCH[m->PixelFormat], FBITS[m->PixelFormat], m->Origin };
    return q;
}
static inline uint8_t *row(const PX *q, int y) { return q->p + (size_t)q->s * (q->org == OriginBottomLeft ? q->h - 1 - y : y); }
static inline double gv(const PX *q, const uint8_t *r, int x, int c)
{
    size_t i = (size_t)x * q->ch + c;
    switch (q->t) {
    case T8: return r[i];
    case T16: return ((const uint16_t *)r)[i];
    case TF: return ((const float *)r)[i];
    case TD: return ((const double *)r)[i];
    case T32: return ((const uint32_t *)r)[i];
    default: { int b = q->bits, o = x * b; return (r[o >> 3] >> (8 - b - (o & 7))) & ((1 << b) - 1); }
    }
}
static inline void pv(const PX *q, uint8_t *r, int x, int c, double v)
{
    size_t i = (size_t)x * q->ch + c;
    if (q->t != TF && q->t != TD) { double m = tmax(q->t, q->bits); v = v < 0 ? 0 : v > m ? m : v + 0.5; }
    switch (q->t) {
    case T8: r[i] = (uint8_t)v; break;
    case T16: ((uint16_t *)r)[i] = (uint16_t)v; break;
    case TF: ((float *)r)[i] = (float)v; break;
    case TD: ((double *)r)[i] = v; break;
    case T32: ((uint32_t *)r)[i] = (uint32_t)v; break;
    default: { int b = q->bits, o = x * b, sh = 8 - b - (o & 7), mk = ((1 << b) - 1) << sh;
        r[o >> 3] = (r[o >> 3] & ~mk) | (((int)v << sh) & mk); }
    }
}
/* Grey value: comp -1 luminance, 0 average, 1 R, 2 G, 3 B (JaldanixGrayScaleComponent + luminance). */
static inline double gray(const PX *q, const uint8_t *r, int x, int comp)
{
    if (q->ch < 3) return gv(q, r, x, 0);
    double b = gv(q, r, x, 0), g = gv(q, r, x, 1), R = gv(q, r, x, 2);
    return comp < 0 ? 0.114 * b + 0.587 * g + 0.299 * R : comp == 0 ? (b + g + R) / 3 : comp == 1 ? R : comp == 2 ? g : b;
}
static inline int clip(Rect *r, int w, int h)
{
    int x0 = MAX(r->X, 0), y0 = MAX(r->Y, 0), x1 = MIN(r->X + r->W, w), y1 = MIN(r->Y + r->H, h);
    r->X = x0; r->Y = y0; r->W = x1 - x0; r->H = y1 - y0;
    return r->W > 0 && r->H > 0;
}

/* image.c */
ImageData *ialloc(int w, int h, int f, int org, int mm);
ImageData *iview(ImageData *v, int w, int h, int f, void *bits, int stride, int org, JaldanixColorPalette *pal);
void icopy(const ImageData *s, int sx, int sy, ImageData *d, int dx, int dy, int w, int h);
char *u8str(const wchr *w, int path);
#define u8path(w) u8str(w, 1)
int wlen(const wchr *w);
void wput8(wchr *d, const char *s, int cap);
API int JaldanixFillColor(ImageData *m, int r, int g, int b, Rect roi);
API ImageData *JaldanixAllocImageData(int w, int h, int f);
API ImageData *JaldanixDibToImageData(BITMAPINFOHEADER *h);
API void *JaldanixFreeImageData(void *p);
API int JaldanixSaveImageDataToVim(ImageData *m, const wchr *path);
API ImageData *JaldanixLoadImageDataFromVim(const wchr *path);
/* blend.c */
void blockview(const BlockImageData *b, int r, int c, ImageData *v);
/* match.c */
void sobel(const ImageData *s, ImageData *d, Rect r, int comp);
#endif
