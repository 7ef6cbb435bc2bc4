/* Replacement for the maker's PatternMatching.dll (XD/PatternMatching.cs, called by XD/ShiftDetector.cs).
 * Template matching by zero-mean normalized cross-correlation, coarse to fine over an image pyramid:
 * a full search on the smallest level, then a +-2 pixel refinement on each finer level.
 * PMSetPyramid gives the number of levels (1 = full resolution only; halving stops at 8-pixel templates).
 * Images are packed DIBs laid out as ShiftDetector builds them: BITMAPINFOHEADER, then the rows
 * (8/16-bit grey, 24/32-bit BGR, 48-bit), no colour table. Bounds are inclusive image coordinates
 * (row 0 = top). State is global, as ShiftDetector expects (one pyramid setting per process). */
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include "jaldanix.h"
#define MIN(a, b) ((a) < (b) ? (a) : (b))
#define MAX(a, b) ((a) > (b) ? (a) : (b))

typedef struct { int w, h; float *p; } Img;
static Img tpl, src;
static int srcX, srcY, levels = 1;

static int load(Img *o, const uint8_t *dib, int top, int bottom, int left, int right)
{
    const BITMAPINFOHEADER *bi = (const BITMAPINFOHEADER *)dib;
    int W = bi->biWidth, H = abs(bi->biHeight), bpp = bi->biBitCount, stride = dibstride(bi);
    if (bpp != 8 && bpp != 16 && bpp != 24 && bpp != 32 && bpp != 48) return 0;
    top = MAX(top, 0); left = MAX(left, 0); bottom = MIN(bottom, H - 1); right = MIN(right, W - 1);
    if (bottom < top || right < left) return 0;
    free(o->p);
    o->w = right - left + 1; o->h = bottom - top + 1;
    o->p = malloc(sizeof(float) * o->w * o->h);
    for (int y = 0; y < o->h; y++) {
        const uint8_t *r = dib + bi->biSize + (size_t)stride * (bi->biHeight > 0 ? H - 1 - (y + top) : y + top);
        for (int x = 0; x < o->w; x++) {
            const uint8_t *q = r + (size_t)(x + left) * (bpp / 8);
            const uint16_t *w = (const uint16_t *)q;
            o->p[y * o->w + x] = bpp == 8 ? q[0] : bpp == 16 ? w[0]
                : bpp == 48 ? 0.114f * w[0] + 0.587f * w[1] + 0.299f * w[2]
                : 0.114f * q[0] + 0.587f * q[1] + 0.299f * q[2];
        }
    }
    return 1;
}

static Img half(const Img *a)
{
    Img b = { a->w / 2, a->h / 2, NULL };
    b.p = malloc(sizeof(float) * (b.w * b.h + 1));
    for (int y = 0; y < b.h; y++)
        for (int x = 0; x < b.w; x++) {
            const float *q = a->p + 2 * y * a->w + 2 * x;
            b.p[y * b.w + x] = (q[0] + q[1] + q[a->w] + q[a->w + 1]) / 4;
        }
    return b;
}

/* NCC of template t (zero-mean values tz, sum of squares tv) at (x,y) in s. */
static double ncc(const Img *s, const Img *t, const float *tz, double tv, int x, int y)
{
    double a = 0, b = 0, c = 0, n = (double)t->w * t->h;
    for (int j = 0; j < t->h; j++) {
        const float *r = s->p + (y + j) * s->w + x, *u = tz + j * t->w;
        for (int i = 0; i < t->w; i++) { a += u[i] * r[i]; b += r[i]; c += (double)r[i] * r[i]; }
    }
    c -= b * b / n;
    return c > 0 && tv > 0 ? a / sqrt(c * tv) : 0;
}

/* Best position with x in [x0,x1], y in [y0,y1] (clamped to the valid range). */
static double search(const Img *s, const Img *t, int x0, int x1, int y0, int y1, int *bx, int *by)
{
    int n = t->w * t->h;
    double m = 0, tv = 0, best = -2;
    float *tz = malloc(sizeof(float) * n);
    for (int i = 0; i < n; i++) m += t->p[i];
    m /= n;
    for (int i = 0; i < n; i++) { tz[i] = t->p[i] - m; tv += (double)tz[i] * tz[i]; }
    x0 = MAX(x0, 0); y0 = MAX(y0, 0); x1 = MIN(x1, s->w - t->w); y1 = MIN(y1, s->h - t->h);
    for (int y = y0; y <= y1; y++)
        for (int x = x0; x <= x1; x++) {
            double v = ncc(s, t, tz, tv, x, y);
            if (v > best) { best = v; *bx = x; *by = y; }
        }
    free(tz);
    return best;
}

int PMSetPyramid(int pyramid) { levels = pyramid < 1 ? 1 : pyramid; return 1; }

int PMSetTemplate(const uint8_t *dib, int top, int bottom, int left, int right)
{
    return load(&tpl, dib, top, bottom, left, right);
}

int PMSetSrcImg(const uint8_t *dib, int top, int bottom, int left, int right)
{
    srcX = MAX(left, 0); srcY = MAX(top, 0);
    return load(&src, dib, top, bottom, left, right);
}

int PMMatchingExecute(double *score, int *x, int *y)
{
    Img s[16], t[16];
    int L = 0, bx = 0, by = 0;
    double v;
    *score = 0; *x = *y = 0;
    if (!tpl.p || !src.p || tpl.w > src.w || tpl.h > src.h) return 0;
    s[0] = src; t[0] = tpl;
    /* Halve while the template keeps at least 8 pixels a side. */
    while (L + 1 < levels && L < 15 && t[L].w >= 16 && t[L].h >= 16) {
        s[L + 1] = half(&s[L]); t[L + 1] = half(&t[L]); L++;
    }
    v = search(&s[L], &t[L], 0, s[L].w, 0, s[L].h, &bx, &by);
    for (int l = L - 1; l >= 0; l--) {
        bx *= 2; by *= 2;
        v = search(&s[l], &t[l], bx - 2, bx + 2, by - 2, by + 2, &bx, &by);
        free(s[l + 1].p); free(t[l + 1].p);
    }
    *score = v < 0 ? 0 : v > 1 ? 1 : v;
    *x = srcX + bx; *y = srcY + by;
    return 1;
}
