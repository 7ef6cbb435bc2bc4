/* Replacement of the maker's VSImagingET.dll: tile blending (the stitching), blend distance images,
 * resizing and float height conversions.
 * Distance image: a float image of the tile's size holding the new tile's weight w in [0,1],
 * w = dn / (dn + do), dn = distance to the tile's own border, do = distance to the edge of the area
 * already covered by earlier tiles (the overlap rectangles), so each tile fades out towards its own
 * border and in towards the old tiles' border; outside the overlaps w = 1.
 * Blending: where the mask shows earlier content the canvas gets w*tile + (1-w)*canvas, elsewhere (or
 * with doBlending false) the tile value. The mask records coverage: 8-bit masks 255 for a pixel written
 * once and the weight scaled to 1..254 where tiles overlapped; 16/32-bit and float masks count tiles.
 * tableHi > 0 quantises the weights into tableHi steps; bCorrectIntensity scales the tile (colour and
 * intensity) or shifts it (heights) so that its mean over the overlap matches the canvas. */
#include <float.h>
#include "vset.h"

/* ---- distance (weight) images ---- */
static ImageData *weights(int w, int h, const uint8_t *cov)
{
    ImageData *m = ialloc(w, h, JPF_Float, OriginBottomLeft, 0);
    float *d = malloc(sizeof(float) * w * h);
    if (!m || !d) { free(d); free(m); return NULL; }
    const float R2 = 1.41421356f, INF = 1e9f;
    for (int i = 0; i < w * h; i++) d[i] = cov[i] ? INF : 0;
    for (int y = 0; y < h; y++)          /* two-pass chamfer distance to the nearest uncovered pixel */
        for (int x = 0; x < w; x++) {
            float *p = d + y * w + x;
            if (x) *p = MIN(*p, p[-1] + 1);
            if (y) { *p = MIN(*p, p[-w] + 1); if (x) *p = MIN(*p, p[-w - 1] + R2); if (x < w - 1) *p = MIN(*p, p[-w + 1] + R2); }
        }
    for (int y = h - 1; y >= 0; y--)
        for (int x = w - 1; x >= 0; x--) {
            float *p = d + y * w + x;
            if (x < w - 1) *p = MIN(*p, p[1] + 1);
            if (y < h - 1) { *p = MIN(*p, p[w] + 1); if (x < w - 1) *p = MIN(*p, p[w + 1] + R2); if (x) *p = MIN(*p, p[w - 1] + R2); }
        }
    PX q = px(m);
    for (int y = 0; y < h; y++) {
        float *r = (float *)row(&q, y);
        for (int x = 0; x < w; x++) {
            float dn = MIN(MIN(x, w - 1 - x), MIN(y, h - 1 - y)) + 0.5f, o = d[y * w + x] - 0.5f;
            r[x] = cov[y * w + x] ? dn / (dn + o) : 1;
        }
    }
    free(d);
    return m;
}
API ImageData *JaldanixCreateBlendDistanceImage(int w, int h, const JaldanixRect *rs, int n, int direction)
{
    if (w <= 0 || h <= 0) return NULL;
    uint8_t *c = calloc(w, h);
    for (int i = 0; i < n; i++) {
        Rect r = { rs[i].X, rs[i].Y, rs[i].Width, rs[i].Height };
        if (clip(&r, w, h))
            for (int y = r.Y; y < r.Y + r.H; y++) memset(c + (size_t)y * w + r.X, 1, r.W);
    }
    ImageData *m = weights(w, h, c);
    free(c);
    return m;
}
/* Weights for a tile at (ox,oy) from the coverage the mask shows. */
static ImageData *mweights(const ImageData *M, int ox, int oy, int w, int h)
{
    PX q = px(M);
    uint8_t *c = calloc(w, h);
    for (int y = MAX(0, -oy); y < MIN(h, q.h - oy); y++) {
        uint8_t *r = row(&q, oy + y);
        for (int x = MAX(0, -ox); x < MIN(w, q.w - ox); x++) c[(size_t)y * w + x] = gv(&q, r, ox + x, 0) != 0;
    }
    ImageData *m = weights(w, h, c);
    free(c);
    return m;
}

/* ---- blending ---- */
enum { M_CH, M_GRAY, M_RAW32 };      /* tile read per channel, as a grey height, as raw 32-bit height */
typedef struct { double a, b; int mode, corr, thi, blend, lthr; const ImageData *D, *L; } BP;

static inline double tval(const PX *T, const uint8_t *r, int x, int c, int cch, int mode)
{
    if (mode == M_RAW32) return T->t == TF ? ((const float *)r)[x] : ((const uint32_t *)r)[x];
    if (mode == M_GRAY || cch == 1) return gray(T, r, x, -1);
    return gv(T, r, x, c < T->ch ? c : 0);
}
/* One pass of tile T over canvas C / mask M at (ox,oy); with acc it only sums canvas and tile values
 * over the covered pixels (acc[0], acc[1], count acc[2]). lx,ly place C inside the light image. */
static void bloop(ImageData *C, ImageData *M, const ImageData *T, int ox, int oy, int lx, int ly, const BP *p, double *acc)
{
    PX c = px(C), m = px(M), t = px(T), d = p->D ? px(p->D) : c, l = p->L ? px(p->L) : c;
    int x0 = MAX(0, -ox), y0 = MAX(0, -oy), x1 = MIN(t.w, MIN(c.w, m.w) - ox), y1 = MIN(t.h, MIN(c.h, m.h) - oy);
    for (int y = y0; y < y1; y++) {
        uint8_t *cr = row(&c, oy + y), *mr = row(&m, oy + y), *tr = row(&t, y), *dr = p->D ? row(&d, MIN(y, d.h - 1)) : NULL;
        uint8_t *lr = p->L && ly + oy + y < l.h ? row(&l, ly + oy + y) : NULL;
        if (p->L && !lr) continue;
        for (int x = x0; x < x1; x++) {
            int cx = ox + x;
            if (lr && (lx + cx >= l.w || gray(&l, lr, lx + cx, -1) < p->lthr)) continue;
            double mv = gv(&m, mr, cx, 0), w = 1;
            int cov = mv != 0;
            if (acc) {
                if (cov) for (int k = 0; k < c.ch; k++) { acc[0] += gv(&c, cr, cx, k); acc[1] += tval(&t, tr, x, k, c.ch, p->mode) * p->a + p->b; acc[2]++; }
                continue;
            }
            if (cov && p->blend) {
                w = dr ? gv(&d, dr, MIN(x, d.w - 1), 0) : 0.5;
                if (p->thi > 0) w = floor(w * p->thi + 0.5) / p->thi;
            }
            for (int k = 0; k < c.ch; k++) {
                double v = tval(&t, tr, x, k, c.ch, p->mode) * p->a + p->b;
                pv(&c, cr, cx, k, w < 1 ? w * v + (1 - w) * gv(&c, cr, cx, k) : v);
            }
            pv(&m, mr, cx, 0, m.t == T8 ? (cov ? MAX(1, MIN(254, w * 255)) : 255) : m.t == TB ? 1 : mv + 1);
        }
    }
}
static void correct(BP *p, const double *s, int isfloat)
{
    if (s[2] <= 0) return;
    if (isfloat) p->b += (s[0] - s[1]) / s[2];
    else if (s[1] > 0) { p->a *= s[0] / s[1]; p->b *= s[0] / s[1]; }
}
static int ok3(ImageData *C, ImageData *M, ImageData *T)
{
    return C && M && T && fok(C->PixelFormat) && fok(M->PixelFormat) && fok(T->PixelFormat);
}
static int isflt(const ImageData *m) { int t = ftype(m->PixelFormat); return t == TF || t == TD; }
static int blendgo(ImageData *C, ImageData *M, ImageData *T, Pt o, ImageData *D, BP p)
{
    if (!ok3(C, M, T)) return 0;
    ImageData *tmp = !D && p.blend ? mweights(M, o.X, o.Y, T->Width, T->Height) : NULL;
    p.D = D ? D : tmp;
    if (p.corr) { double s[3] = { 0 }; bloop(C, M, T, o.X, o.Y, 0, 0, &p, s); correct(&p, s, isflt(C)); }
    bloop(C, M, T, o.X, o.Y, 0, 0, &p, NULL);
    free(tmp);
    return 1;
}
/* 8<->16-bit depth factor for channel blends. */
static double depth(const ImageData *C, const ImageData *T)
{
    int a = ftype(C->PixelFormat), b = ftype(T->PixelFormat);
    return (a == T8 || a == T16) && (b == T8 || b == T16) ? tmax(a, 0) / tmax(b, 0) : 1;
}
#define CHK if (!ok3(C, M, T)) return 0
API int JaldanixBlendDistanceImageS(ImageData *C, ImageData *M, ImageData *T, Pt o, ImageData *D, int corr, int thi, int blend)
{
    CHK; return blendgo(C, M, T, o, D, (BP){ depth(C, T), 0, M_CH, corr, thi, blend });
}
API int JaldanixBlendDistanceImage(ImageData *C, ImageData *M, ImageData *T, Pt o, int dir, int corr, int thi, int blend)
{
    return JaldanixBlendDistanceImageS(C, M, T, o, NULL, corr, thi, blend);
}
API int JaldanixBlendDistanceImage16bitS(ImageData *C, ImageData *M, ImageData *T, Pt o, ImageData *D, int corr, int thi,
                                         double cal, double mn, double tcal, double tmn, int blend)
{
    CHK; if (tcal == 0) tcal = 1;
    double k = depth(C, T);
    return blendgo(C, M, T, o, D, (BP){ cal / tcal * k, (mn - tmn) / tcal * k, M_CH, corr, thi, blend });
}
API int JaldanixBlendDistanceImageFloatS(ImageData *C, ImageData *M, ImageData *T, Pt o, ImageData *D, int corr, int thi, double cal, double mn, int blend)
{
    return blendgo(C, M, T, o, D, (BP){ cal, mn, M_GRAY, corr, thi, blend });
}
API int JaldanixBlendDistanceImage32bitFloatS(ImageData *C, ImageData *M, ImageData *T, Pt o, ImageData *D, int corr, int thi, double cal, double mn, int blend)
{
    return blendgo(C, M, T, o, D, (BP){ cal, mn, M_RAW32, corr, thi, blend });
}
/* As 32bitFloatS, but canvas pixels whose light image (canvas coordinates) is below lthr are left alone. */
API int JaldanixBlendDistanceImage32bitFloatWithMaskS(ImageData *C, ImageData *M, ImageData *T, ImageData *L, int lthr, Pt o, ImageData *D,
                                                      int corr, int thi, double cal, double mn, int blend)
{
    if (!L || !fok(L->PixelFormat)) return 0;
    return blendgo(C, M, T, o, D, (BP){ cal, mn, M_RAW32, corr, thi, blend, lthr, NULL, L });
}
/* Canvas and mask are block images; the tile is blended into every block it touches. */
API int JaldanixBlendDistanceImageExS(BlockImageData *C, BlockImageData *M, ImageData *T, Pt o, ImageData *D, int corr, int thi, int blend)
{
    if (!C || !M || !T || !fok(T->PixelFormat)) return 0;
    ImageData vc, vm;
    blockview(C, 0, 0, &vc);
    BP p = { depth(&vc, T), 0, M_CH, corr, thi, blend, 0, D };
    double s[3] = { 0 };
    for (int pass = !corr; pass < 2; pass++) {
        for (int r = MAX(0, o.Y / C->BlockHeight); r < C->BlockRow && r * C->BlockHeight < o.Y + T->Height; r++)
            for (int c = MAX(0, o.X / C->BlockWidth); c < C->BlockCol && c * C->BlockWidth < o.X + T->Width; c++) {
                blockview(C, r, c, &vc); blockview(M, r, c, &vm);
                bloop(&vc, &vm, T, o.X - c * C->BlockWidth, o.Y - r * C->BlockHeight, 0, 0, &p, pass ? NULL : s);
            }
        if (!pass) correct(&p, s, isflt(&vc));
    }
    return 1;
}
/* XD quick map: DIB canvas and tile, an 8-bit top-down mask of the canvas size. */
API int JaldanixSimpleBlendDistanceImage(uint8_t *cbits, BITMAPINFOHEADER *ci, uint8_t *tbits, BITMAPINFOHEADER *ti, uint8_t *mask, int x, int y)
{
    if (!cbits || !ci || !tbits || !ti || !mask) return 0;
    ImageData *c = JaldanixDibToImageData(ci), *t = JaldanixDibToImageData(ti), m;
    c->Scan0 = cbits; t->Scan0 = tbits;
    iview(&m, c->Width, c->Height, JPF_Gray8, mask, c->Width, OriginTopLeft, NULL);
    int r = blendgo(c, &m, t, (Pt){ x, y }, NULL, (BP){ depth(c, t), 0, M_CH, 0, 0, 1 });
    free(c); free(t);
    return r;
}

/* ---- resizing: separable Hermite (support 1) or Lanczos-3 filter, widened when shrinking ---- */
static double kern(double x, int lz)
{
    x = fabs(x);
    if (!lz) return x < 1 ? (2 * x - 3) * x * x + 1 : 0;
    if (x < 1e-9) return 1;
    return x < 3 ? 3 * sin(M_PI * x) * sin(M_PI * x / 3) / (M_PI * M_PI * x * x) : 0;
}
typedef struct { int i0, n; float *w; } Tap;
static Tap *taps(int sn, int dn, int lz)
{
    double sc = (double)dn / sn, f = MIN(sc, 1.0), sup = (lz ? 3 : 1) / f;
    Tap *t = malloc(sizeof(Tap) * dn);
    for (int i = 0; i < dn; i++) {
        double c = (i + 0.5) / sc - 0.5, sum = 0;
        int a = MAX(0, (int)ceil(c - sup)), b = MIN(sn - 1, (int)floor(c + sup));
        if (b < a) a = b = MIN(sn - 1, MAX(0, (int)floor(c + 0.5)));
        t[i].i0 = a; t[i].n = b - a + 1; t[i].w = malloc(sizeof(float) * t[i].n);
        for (int j = a; j <= b; j++) sum += t[i].w[j - a] = kern((j - c) * f, lz);
        for (int j = 0; j < t[i].n; j++) t[i].w[j] = sum > 0 ? t[i].w[j] / sum : 1.0 / t[i].n;
    }
    return t;
}
static int rsz(const uint8_t *s, int w, int h, size_t ss, uint8_t *d, int dw, int dh, size_t ds, int ch, int u16, int lz)
{
    if (!s || !d || w <= 0 || h <= 0 || dw <= 0 || dh <= 0 || ch <= 0) return 0;
    Tap *tx = taps(w, dw, lz), *ty = taps(h, dh, lz);
    float *acc = malloc(sizeof(float) * w * ch);
    double mx = u16 ? 65535 : 255;
    for (int y = 0; y < dh; y++) {
        memset(acc, 0, sizeof(float) * w * ch);
        for (int j = 0; j < ty[y].n; j++) {
            const uint8_t *r = s + ss * (ty[y].i0 + j);
            float k = ty[y].w[j];
            for (int i = 0; i < w * ch; i++) acc[i] += k * (u16 ? ((const uint16_t *)r)[i] : r[i]);
        }
        uint8_t *o = d + ds * y;
        for (int x = 0; x < dw; x++)
            for (int c = 0; c < ch; c++) {
                double v = 0;
                for (int j = 0; j < tx[x].n; j++) v += tx[x].w[j] * acc[(tx[x].i0 + j) * ch + c];
                v = v < 0 ? 0 : v > mx ? mx : v + 0.5;
                if (u16) ((uint16_t *)o)[x * ch + c] = (uint16_t)v; else o[x * ch + c] = (uint8_t)v;
            }
    }
    for (int i = 0; i < dw; i++) free(tx[i].w);
    for (int i = 0; i < dh; i++) free(ty[i].w);
    free(tx); free(ty); free(acc);
    return 1;
}
/* Raw rows; 2 and 6 bytes per pixel are one or three 16-bit samples, other sizes 8-bit samples.
 * Filter 8 is Lanczos, anything else Hermite. */
API int JaldanixResizeDib(uint8_t *s, uint32_t w, uint32_t h, uint32_t ss, uint8_t *d, uint32_t dw, uint32_t dh, uint32_t ds, uint32_t bpp, int filt)
{
    int u16 = bpp == 2 || bpp == 6;
    return rsz(s, w, h, ss, d, dw, dh, ds, u16 ? bpp / 2 : bpp, u16, filt == 8);
}
/* Strides in 16-bit elements. */
API int JaldanixResizeImage16(uint8_t *s, uint32_t w, uint32_t h, uint32_t ss, uint8_t *d, uint32_t dw, uint32_t dh, uint32_t ds, uint32_t ch)
{
    return rsz(s, w, h, (size_t)ss * 2, d, dw, dh, (size_t)ds * 2, ch, 1, 0);
}

/* ---- float heights to integer levels ---- */
static int empty(double v) { return !isfinite(v) || v == FLT_MIN; }  /* FLT_MIN marks a pixel no tile wrote */
/* height = min + level * calib over the valid pixels; empty pixels get level 0. rangeMode 0 uses
 * levels 0..65535; rangeMode != 0 keeps 0 for empty pixels and uses 1..65535 (min is then reported one
 * step lower). The destination may be 16-bit or float (the level is then stored as a float). */
static int f16(ImageData *s, ImageData *d, int mode, double *mn, double *mx, double *cal)
{
    *mn = *mx = 0; *cal = 1;
    if (!s || !d || !fok(s->PixelFormat) || !fok(d->PixelFormat)) return 0;
    PX a = px(s), b = px(d);
    double lo = INFINITY, hi = -INFINITY;
    for (int y = 0; y < a.h; y++)
        for (int x = 0; x < a.w; x++) { double v = gray(&a, row(&a, y), x, -1); if (!empty(v)) { lo = MIN(lo, v); hi = MAX(hi, v); } }
    if (lo > hi) lo = hi = 0;
    double k = hi > lo ? (hi - lo) / (mode ? 65534 : 65535) : 1, off = mode ? 1 : 0;
    for (int y = 0; y < MIN(a.h, b.h); y++) {
        uint8_t *r = row(&a, y), *o = row(&b, y);
        for (int x = 0; x < MIN(a.w, b.w); x++) {
            double v = gray(&a, r, x, -1);
            pv(&b, o, x, 0, empty(v) ? 0 : floor(off + (v - lo) / k + 0.5));
        }
    }
    *mn = lo - off * k; *mx = hi; *cal = k;
    return 1;
}
API int JaldanixConvertImageDataFloatTo16bit(ImageData *s, ImageData *d, int mode, double *mn, double *mx, double *cal) { return f16(s, d, mode, mn, mx, cal); }
API int JaldanixConvertImageDataFloatTo16bit2(ImageData *s, ImageData *d, int mode, double *mn, double *mx, double *cal) { return f16(s, d, mode, mn, mx, cal); }
/* level = height / calib as unsigned 32-bit integers (also when the destination is declared float). */
API int JaldanixConvertImageDataFloatTo32bit(ImageData *s, ImageData *d, double cal)
{
    if (!s || !d || !fok(s->PixelFormat) || !fok(d->PixelFormat) || cal == 0) return 0;
    PX a = px(s), b = px(d);
    int raw = b.bits == 32 && b.ch == 1;
    for (int y = 0; y < MIN(a.h, b.h); y++) {
        uint8_t *r = row(&a, y), *o = row(&b, y);
        for (int x = 0; x < MIN(a.w, b.w); x++) {
            double v = gray(&a, r, x, -1);
            v = empty(v) || v < 0 ? 0 : MIN(floor(v / cal + 0.5), 4294967295.0);
            if (raw) ((uint32_t *)o)[x] = (uint32_t)v; else pv(&b, o, x, 0, v);
        }
    }
    return 1;
}
