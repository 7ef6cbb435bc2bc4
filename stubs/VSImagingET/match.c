/* Replacement of the maker's VSImagingET.dll: matching (Sobel edge images, normalised cross-correlation
 * searches), grey conversion, thresholding and counting, the focus and mean-colour indicators, and
 * the filters of the tool forms.
 * Sobel: magnitude sqrt(gx^2+gy^2), saturated to the destination's range, 1 pixel border left 0.
 * NCC searches score zero-mean normalised cross-correlation of the overlapping pixels; large searches
 * run coarse to fine (2x2 averaged levels, +-2 pixel refinement per level). Correlation maps are
 * malloc'd doubles (free() / GlobalFree), unsearched or invalid positions hold 0. */
#include "vset.h"

typedef struct { int w, h; float *p; } F;
#define FD2(v) ((v) >= 0 ? (v) / 2 : -((1 - (v)) / 2))

/* Grey plane of rect r (image coordinates); values below thr become 0. */
static F gplane(const ImageData *m, Rect r, int comp, double thr)
{
    F f = { 0, 0, NULL };
    if (!m || !fok(m->PixelFormat) || !clip(&r, m->Width, m->Height)) return f;
    PX q = px(m);
    f.w = r.W; f.h = r.H; f.p = malloc(sizeof(float) * r.W * r.H);
    for (int y = 0; y < r.H; y++) {
        uint8_t *s = row(&q, r.Y + y);
        for (int x = 0; x < r.W; x++) { double v = gray(&q, s, r.X + x, comp); f.p[y * r.W + x] = v < thr ? 0 : v; }
    }
    return f;
}
static Rect full(const ImageData *m) { return (Rect){ 0, 0, m ? m->Width : 0, m ? m->Height : 0 }; }

API int JaldanixGetFilteringSobleInvalidSize(void) { return 1; }
void sobel(const ImageData *s, ImageData *d, Rect r, int comp)
{
    if (!d || !fok(d->PixelFormat) || !clip(&r, MIN(s->Width, d->Width), MIN(s->Height, d->Height))) return;
    F g = gplane(s, r, comp, -INFINITY);
    PX q = px(d);
    int st = ftype(s->PixelFormat), dt = ftype(d->PixelFormat);
    double k = (dt == T8 || dt == T16) && (st == T8 || st == T16) ? tmax(dt, 0) / tmax(st, 0) : 1;
    for (int y = 0; y < g.h; y++) {
        uint8_t *o = row(&q, r.Y + y);
        for (int x = 0; x < g.w; x++) {
            int X = r.X + x, Y = r.Y + y;
            double v = 0;
            if (X > 0 && Y > 0 && X < s->Width - 1 && Y < s->Height - 1 && x > 0 && y > 0 && x < g.w - 1 && y < g.h - 1) {
                float *p = g.p + y * g.w + x, *u = p - g.w, *l = p + g.w;
                double gx = u[1] + 2 * p[1] + l[1] - u[-1] - 2 * p[-1] - l[-1], gy = l[-1] + 2 * l[0] + l[1] - u[-1] - 2 * u[0] - u[1];
                v = sqrt(gx * gx + gy * gy) * k;
            }
            pv(&q, o, X, 0, v);
        }
    }
    free(g.p);
}
/* The caller's rect is widened by the border, so the whole source window is read. */
API int JaldanixFilteringSobelEx(ImageData *s, ImageData *d, Rect r, int comp)
{
    if (!s || !d || !fok(s->PixelFormat)) return 0;
    sobel(s, d, r, comp);
    return 1;
}
API int JaldanixFilteringSobel(ImageData *s, ImageData *d, Rect r) { return JaldanixFilteringSobelEx(s, d, r, -1); }

static int togray(ImageData *s, ImageData *d, int comp)
{
    if (!s || !d || !fok(s->PixelFormat) || !fok(d->PixelFormat)) return 0;
    PX a = px(s), b = px(d);
    int st = a.t, dt = b.t;
    double k = (dt == T8 || dt == T16) && (st == T8 || st == T16) ? tmax(dt, 0) / tmax(st, 0) : 1;
    for (int y = 0; y < MIN(a.h, b.h); y++)
        for (int x = 0; x < MIN(a.w, b.w); x++) pv(&b, row(&b, y), x, 0, gray(&a, row(&a, y), x, comp) * k);
    return 1;
}
API int JaldanixTransformRGBtoGray(ImageData *s, ImageData *d) { return togray(s, d, -1); }
API int JaldanixTransformRGBtoGrayEx(ImageData *s, ImageData *d, int comp) { return togray(s, d, comp); }

API int JaldanixThresholding(ImageData *s, ImageData *d, int tl, int th, Rect r)
{
    if (!s || !d || !fok(s->PixelFormat) || !fok(d->PixelFormat) || !clip(&r, MIN(s->Width, d->Width), MIN(s->Height, d->Height))) return 0;
    PX a = px(s), b = px(d);
    double hi = tmax(b.t, b.bits);
    for (int y = r.Y; y < r.Y + r.H; y++)
        for (int x = r.X; x < r.X + r.W; x++) { double v = gray(&a, row(&a, y), x, -1); pv(&b, row(&b, y), x, 0, v >= tl && v <= th ? hi : 0); }
    return 1;
}
/* Number of non-zero pixels in roi; 0 (failure) for an empty roi. */
API int JaldanixGetCharacteristics(ImageData *m, Rect r, uint32_t *n)
{
    *n = 0;
    if (!m || !fok(m->PixelFormat) || !clip(&r, m->Width, m->Height)) return 0;
    PX q = px(m);
    for (int y = r.Y; y < r.Y + r.H; y++)
        for (int x = r.X; x < r.X + r.W; x++) *n += gv(&q, row(&q, y), x, 0) != 0;
    return 1;
}
/* Focus (sharpness) of roi: mean squared grey gradient, (I(x+1,y)-I(x,y))^2 + (I(x,y+1)-I(x,y))^2. */
API int JaldanixGetFocusValue(ImageData *m, Rect r, double *f)
{
    *f = 0;
    F g = gplane(m, r, -1, -INFINITY);
    if (!g.p) return 0;
    for (int y = 0; y < g.h; y++)
        for (int x = 0; x < g.w; x++) {
            float *p = g.p + y * g.w + x, dx = x + 1 < g.w ? p[1] - p[0] : 0, dy = y + 1 < g.h ? p[g.w] - p[0] : 0;
            *f += (dx * dx + dy * dy) / ((double)g.w * g.h);
        }
    free(g.p);
    return 1;
}
/* Mean B, G, R of roi in the image's sample range (grey images give the grey value three times). */
static int avg3(ImageData *m, Rect r, double v[3])
{
    v[0] = v[1] = v[2] = 0;
    if (!m || !fok(m->PixelFormat) || !clip(&r, m->Width, m->Height)) return 0;
    PX q = px(m);
    for (int y = r.Y; y < r.Y + r.H; y++)
        for (int x = r.X; x < r.X + r.W; x++)
            for (int c = 0; c < 3; c++) v[c] += gv(&q, row(&q, y), x, q.ch < 3 ? 0 : c) / ((double)r.W * r.H);
    return 1;
}
API int JaldanixGetAverageValueRGB(ImageData *m, Rect r, int *R, int *G, int *B)
{
    double v[3];
    int ok = avg3(m, r, v);
    *R = lround(v[2]); *G = lround(v[1]); *B = lround(v[0]);
    return ok;
}
/* HLS of the mean colour: hue in degrees 0..359, lightness and saturation in the sample range. */
API int JaldanixGetAverageValueHLS(ImageData *m, Rect r, int *H, int *L, int *S)
{
    double v[3];
    int ok = avg3(m, r, v);
    double b = v[0], g = v[1], R = v[2], mx = MAX(R, MAX(g, b)), mn = MIN(R, MIN(g, b)), d = mx - mn, l = (mx + mn) / 2;
    double top = m && fok(m->PixelFormat) ? tmax(ftype(m->PixelFormat), FBITS[m->PixelFormat] / FCH[m->PixelFormat]) : 255;
    double h = d == 0 ? 0 : mx == R ? fmod((g - b) / d + 6, 6) : mx == g ? (b - R) / d + 2 : (R - g) / d + 4;
    *H = (int)lround(h * 60) % 360; *L = lround(l);
    *S = d == 0 ? 0 : lround(d / (l <= top / 2 ? mx + mn : 2 * top - mx - mn) * top);
    return ok;
}
API int JaldanixGetOverlapRect(Rect a, Rect b, Rect *o)
{
    int x0 = MAX(a.X, b.X), y0 = MAX(a.Y, b.Y), x1 = MIN(a.X + a.W, b.X + b.W), y1 = MIN(a.Y + a.H, b.Y + b.H);
    *o = x1 > x0 && y1 > y0 ? (Rect){ x0, y0, x1 - x0, y1 - y0 } : (Rect){ 0, 0, 0, 0 };
    return o->W > 0;
}

/* ---- NCC search ---- */
/* B placed at (ox,oy) over A: NCC of the overlap, or -2 when the overlap is below minov of the smaller image. */
static double ncc(const F *A, const F *B, int ox, int oy, double minov)
{
    int x0 = MAX(0, ox), y0 = MAX(0, oy), x1 = MIN(A->w, ox + B->w), y1 = MIN(A->h, oy + B->h);
    double n = (double)(x1 - x0) * (y1 - y0), sa = 0, sb = 0, saa = 0, sbb = 0, sab = 0;
    if (x1 <= x0 || y1 <= y0 || n < 4 || n < minov * MIN((double)A->w * A->h, (double)B->w * B->h) - 1e-9) return -2;
    for (int y = y0; y < y1; y++) {
        const float *a = A->p + (size_t)y * A->w, *b = B->p + (size_t)(y - oy) * B->w - ox;
        for (int x = x0; x < x1; x++) { double u = a[x], v = b[x]; sa += u; sb += v; saa += u * u; sbb += v * v; sab += u * v; }
    }
    double d = (n * saa - sa * sa) * (n * sbb - sb * sb);
    return d > 0 ? (n * sab - sa * sb) / sqrt(d) : 0;
}
#define K 64
typedef struct { double *map; int mx, my, mw, n; int bx[K], by[K]; double bs[K]; } S;  /* best K, best first */
static void keep(S *s, int x, int y, double v)
{
    int i = 0, j;
    for (j = 0; j < s->n; j++)                    /* a near candidate is replaced by the better one */
        if (abs(s->bx[j] - x) <= 2 && abs(s->by[j] - y) <= 2) { if (v <= s->bs[j]) return; break; }
    if (j == s->n && s->n < K) s->n++;
    else if (j == s->n) { if (v <= s->bs[K - 1]) return; j = K - 1; }
    for (i = j; i > 0 && s->bs[i - 1] < v; i--) { s->bx[i] = s->bx[i - 1]; s->by[i] = s->by[i - 1]; s->bs[i] = s->bs[i - 1]; }
    s->bx[i] = x; s->by[i] = y; s->bs[i] = v;
}
static void brute(const F *A, const F *B, int x0, int x1, int y0, int y1, int step, double minov, S *s)
{
    for (int y = y0; y <= y1; y += step)
        for (int x = x0; x <= x1; x += step) {
            double v = ncc(A, B, x, y, minov);
            if (v <= -2) continue;
            if (s->map) s->map[(size_t)(y - s->my) * s->mw + x - s->mx] = v;
            keep(s, x, y, v);
        }
}
static F half(const F *a)
{
    F b = { a->w / 2, a->h / 2, malloc(sizeof(float) * (a->w / 2) * (a->h / 2)) };
    for (int y = 0; y < b.h; y++)
        for (int x = 0; x < b.w; x++) {
            const float *p = a->p + (size_t)2 * y * a->w + 2 * x;
            b.p[y * b.w + x] = (p[0] + p[1] + p[a->w] + p[a->w + 1]) / 4;
        }
    return b;
}
/* Best placements of B over A within (cx+-rx, cy+-ry); map (2rx+1)x(2ry+1) if s->map. The K best
 * of a coarse level are each refined on the finer one. */
static int search(const F *A, const F *B, int cx, int cy, int rx, int ry, double minov, S *s)
{
    s->mx = cx - rx; s->my = cy - ry; s->mw = 2 * rx + 1; s->n = 0;
    if ((2.0 * rx + 1) * (2.0 * ry + 1) * MIN((double)A->w * A->h, (double)B->w * B->h) > 3e7 && MIN(MIN(A->w, A->h), MIN(B->w, B->h)) >= 32) {
        F a2 = half(A), b2 = half(B);
        S t = { NULL };
        search(&a2, &b2, FD2(cx), FD2(cy), rx / 2 + 1, ry / 2 + 1, minov, &t);
        free(a2.p); free(b2.p);
        for (int i = 0; i < t.n; i++)
            brute(A, B, MAX(cx - rx, 2 * t.bx[i] - 2), MIN(cx + rx, 2 * t.bx[i] + 2), MAX(cy - ry, 2 * t.by[i] - 2), MIN(cy + ry, 2 * t.by[i] + 2), 1, minov, s);
    } else brute(A, B, cx - rx, cx + rx, cy - ry, cy + ry, 1, minov, s);
    return s->n > 0;
}
/* Template rb of b searched in a around ra, +-sw in steps of skip; off = shift of the template from ra. */
API int JaldanixPatternMatchingNCMEx(ImageData *a, ImageData *b, Rect ra, Rect rb, int sw, int skip, Pt *off, double **map, double *corr, int comp)
{
    *off = (Pt){ 0, 0 }; *corr = 0;
    *map = calloc((size_t)(2 * MAX(sw, 0) + 1) * (2 * MAX(sw, 0) + 1), sizeof(double));
    if (!a || !b || sw < 0) return 0;
    Rect w = { ra.X - sw, ra.Y - sw, rb.W + 2 * sw, rb.H + 2 * sw };
    clip(&w, a->Width, a->Height);
    F A = gplane(a, w, comp, -INFINITY), B = gplane(b, rb, comp, -INFINITY);
    S s = { *map, ra.X - sw - w.X, ra.Y - sw - w.Y, 2 * sw + 1 };
    if (A.p && B.p && B.w == rb.W && B.h == rb.H) brute(&A, &B, s.mx, s.mx + 2 * sw, s.my, s.my + 2 * sw, MAX(skip, 1), 1.0, &s);
    if (s.n) { *off = (Pt){ s.bx[0] - s.mx - sw, s.by[0] - s.my - sw }; *corr = s.bs[0]; }
    free(A.p); free(B.p);
    return s.n > 0;
}
API int JaldanixPatternMatchingNCM(ImageData *a, ImageData *b, Rect ra, Rect rb, int sw, int skip, Pt *off, double **map, double *corr)
{
    return JaldanixPatternMatchingNCMEx(a, b, ra, rb, sw, skip, off, map, corr, -1);
}
/* Position of top over bottom, searched +-fw/fh around topOnBottom, overlap >= minov of the smaller
 * image; pixels below sobelThreshold count as 0. */
API int JaldanixAutoOverlapDetectNCM(ImageData *bot, ImageData *top, Pt init, int fw, int fh, double minov, int thr, Pt *off, double **map)
{
    *off = init;
    *map = NULL;
    if (!bot || !top || fw < 0 || fh < 0) return 0;
    F A = gplane(bot, full(bot), -1, thr), B = gplane(top, full(top), -1, thr);
    S s = { *map = calloc((size_t)(2 * fw + 1) * (2 * fh + 1), sizeof(double)) };
    int ok = A.p && B.p && search(&A, &B, init.X, init.Y, fw, fh, minov, &s);
    if (ok) *off = (Pt){ s.bx[0], s.by[0] };
    free(A.p); free(B.p);
    return ok;
}
/* Live shift: position of live over prev within movePixel (direction 1 x only, 2 y only, else both),
 * overlap >= 25%; score = mean absolute difference (grey levels, means removed) at that position, so
 * small is good. */
API int JaldanixRealTimeDetectOverlapImageData(ImageData *prev, ImageData *live, int mv, int dir, Pt *off, double *score)
{
    *off = (Pt){ 0, 0 }; *score = 1e9;
    if (!prev || !live || mv < 0) return 0;
    F A = gplane(prev, full(prev), -1, -INFINITY), B = gplane(live, full(live), -1, -INFINITY);
    S s = { NULL };
    int ok = A.p && B.p && search(&A, &B, 0, 0, dir == 2 ? 0 : mv, dir == 1 ? 0 : mv, 0.25, &s);
    if (ok) {
        int bx = s.bx[0], by = s.by[0], x0 = MAX(0, bx), y0 = MAX(0, by), x1 = MIN(A.w, bx + B.w), y1 = MIN(A.h, by + B.h);
        double n = (double)(x1 - x0) * (y1 - y0), ma = 0, mb = 0, e = 0;
        for (int pass = 0; pass < 2; pass++)
            for (int y = y0; y < y1; y++)
                for (int x = x0; x < x1; x++) {
                    double u = A.p[y * A.w + x], v = B.p[(y - by) * B.w + x - bx];
                    if (pass) e += fabs(u - ma - v + mb); else { ma += u / n; mb += v / n; }
                }
        *off = (Pt){ bx, by }; *score = e / n;
    }
    free(A.p); free(B.p);
    return ok;
}
/* Top-left of the tpl x tpl window inside roi with the largest sum of edge values. */
API int JaldanixSearchTemplateArea(ImageData *m, Rect roi, int tpl, Pt *p)
{
    *p = (Pt){ roi.X, roi.Y };
    if (!m || !clip(&roi, m->Width, m->Height)) return 0;
    *p = (Pt){ roi.X, roi.Y };
    if (roi.W < tpl || roi.H < tpl || tpl <= 0) return 1;
    F g = gplane(m, roi, -1, -INFINITY);
    int W = g.w + 1;
    double *I = calloc((size_t)W * (g.h + 1), sizeof(double)), best = -1;
    for (int y = 0; y < g.h; y++)
        for (int x = 0; x < g.w; x++) I[(y + 1) * W + x + 1] = g.p[y * g.w + x] + I[y * W + x + 1] + I[(y + 1) * W + x] - I[y * W + x];
    for (int y = 0; y + tpl <= g.h; y++)
        for (int x = 0; x + tpl <= g.w; x++) {
            double v = I[(y + tpl) * W + x + tpl] - I[y * W + x + tpl] - I[(y + tpl) * W + x] + I[y * W + x];
            if (v > best) { best = v; *p = (Pt){ roi.X + x, roi.Y + y }; }
        }
    free(I); free(g.p);
    return 1;
}
/* Snap to a bright line near pt: nearest pixel within radius whose edge strength >= sobel, then walk
 * along its gradient (towards brighter) to the opposite edge; found = the midpoint, angle = the line's
 * direction in degrees. */
API int JaldanixSearchEdgePointInclination(ImageData *m, JaldanixPoint *pt, int radius, int thr, JaldanixPointF *fp, double *ang, int sub)
{
    *fp = (JaldanixPointF){ pt->X, pt->Y }; *ang = 0;
    if (!m || radius <= 0) return 0;
    Rect r = { pt->X - radius - 1, pt->Y - radius - 1, 2 * radius + 3, 2 * radius + 3 };
    F g = gplane(m, r, -1, -INFINITY);
    if (!g.p) return 0;
    clip(&r, m->Width, m->Height);
#define GX(x, y) (g.p[((y) - 1) * g.w + (x) + 1] + 2 * g.p[(y) * g.w + (x) + 1] + g.p[((y) + 1) * g.w + (x) + 1] - g.p[((y) - 1) * g.w + (x) - 1] - 2 * g.p[(y) * g.w + (x) - 1] - g.p[((y) + 1) * g.w + (x) - 1])
#define GY(x, y) (g.p[((y) + 1) * g.w + (x) - 1] + 2 * g.p[((y) + 1) * g.w + (x)] + g.p[((y) + 1) * g.w + (x) + 1] - g.p[((y) - 1) * g.w + (x) - 1] - 2 * g.p[((y) - 1) * g.w + (x)] - g.p[((y) - 1) * g.w + (x) + 1])
    int bx = -1, by = -1, ok = 0;
    double bd = 1e18;
    for (int y = 1; y < g.h - 1; y++)
        for (int x = 1; x < g.w - 1; x++) {
            double gx = GX(x, y), gy = GY(x, y), d = (double)(r.X + x - pt->X) * (r.X + x - pt->X) + (double)(r.Y + y - pt->Y) * (r.Y + y - pt->Y);
            if (sqrt(gx * gx + gy * gy) >= thr && d <= (double)radius * radius && d < bd) { bd = d; bx = x; by = y; }
        }
    if (bx >= 0) {
        double gx = GX(bx, by), gy = GY(bx, by), l = sqrt(gx * gx + gy * gy), nx = gx / l, ny = gy / l, ex = bx, ey = by;
        for (int t = 1; t <= 2 * radius; t++) {
            int x = (int)floor(bx + nx * t + 0.5), y = (int)floor(by + ny * t + 0.5);
            if (x < 1 || y < 1 || x >= g.w - 1 || y >= g.h - 1) break;
            double hx = GX(x, y), hy = GY(x, y);
            ex = x; ey = y;
            if (sqrt(hx * hx + hy * hy) >= thr && hx * nx + hy * ny < 0) { ok = 1; break; }
        }
        double cx = r.X + (bx + ex) / 2, cy = r.Y + (by + ey) / 2;
        *fp = sub ? (JaldanixPointF){ cx, cy } : (JaldanixPointF){ floor(cx + 0.5), floor(cy + 0.5) };
        *ang = atan2(nx, -ny) * 180 / M_PI;
    }
    free(g.p);
    return ok;
}

/* ---- filters of the tool forms (per channel, on roi) ---- */
static float *plane(const ImageData *m, Rect r, int c)
{
    PX q = px(m);
    float *f = malloc(sizeof(float) * r.W * r.H);
    for (int y = 0; y < r.H; y++)
        for (int x = 0; x < r.W; x++) f[y * r.W + x] = gv(&q, row(&q, r.Y + y), r.X + x, c);
    return f;
}
static void unplane(ImageData *m, Rect r, int c, const float *f)
{
    PX q = px(m);
    for (int y = 0; y < r.H; y++)
        for (int x = 0; x < r.W; x++) pv(&q, row(&q, r.Y + y), r.X + x, c, f[y * r.W + x]);
}
/* Running min (mx 0) or max (mx 1) over +-rad along n samples spaced st apart (monotonic deque). */
static void minmax1(float *p, int n, int st, int rad, int mx, float *v, int *dq)
{
    int h = 0, t = 0;
    for (int i = 0; i < n; i++) v[i] = p[(size_t)i * st];
    for (int i = 0; i < n + rad; i++) {
        if (i < n) { while (t > h && (mx ? v[dq[t - 1]] <= v[i] : v[dq[t - 1]] >= v[i])) t--; dq[t++] = i; }
        int j = i - rad;
        if (j < 0) continue;
        while (dq[h] < j - rad) h++;
        p[(size_t)j * st] = v[dq[h]];
    }
}
static void morph(float *f, int w, int h, int rad, int mx, float *v, int *dq)
{
    for (int y = 0; y < h; y++) minmax1(f + (size_t)y * w, w, 1, rad, mx, v, dq);
    for (int x = 0; x < w; x++) minmax1(f + x, h, w, rad, mx, v, dq);
}
static void box1(float *p, int n, int st, int rad, float *v)
{
    double s = 0;
    for (int i = 0; i < n; i++) v[i] = p[(size_t)i * st];
    for (int i = -rad; i <= rad; i++) s += v[MIN(MAX(i, 0), n - 1)];
    for (int i = 0; i < n; i++) {
        p[(size_t)i * st] = s / (2 * rad + 1);
        s += v[MIN(i + rad + 1, n - 1)] - v[MAX(i - rad, 0)];
    }
}
static int prep(ImageData *s, ImageData *d, Rect *r)
{
    return s && d && fok(s->PixelFormat) && fok(d->PixelFormat) && clip(r, MIN(s->Width, d->Width), MIN(s->Height, d->Height));
}
/* Background by grey opening (type 0: bright objects on a dark ground, result src - bg) or closing
 * (type 1: dark objects on a bright ground, result src - bg + full scale) with an objectSize window. */
API int JaldanixBackRemove(ImageData *s, ImageData *d, int size, int type, Rect r)
{
    if (!prep(s, d, &r)) return 0;
    int n = MAX(r.W, r.H), rad = MAX(size, 1) / 2, *dq = malloc(sizeof(int) * n);
    float *v = malloc(sizeof(float) * n);
    double top = ftype(d->PixelFormat) == TF || ftype(d->PixelFormat) == TD ? 0 : tmax(ftype(d->PixelFormat), FBITS[d->PixelFormat]);
    for (int c = 0; c < FCH[s->PixelFormat] && c < FCH[d->PixelFormat]; c++) {
        float *f = plane(s, r, c), *b = malloc(sizeof(float) * r.W * r.H);
        memcpy(b, f, sizeof(float) * r.W * r.H);
        morph(b, r.W, r.H, rad, type != 0, v, dq);
        morph(b, r.W, r.H, rad, type == 0, v, dq);
        for (int i = 0; i < r.W * r.H; i++) f[i] = f[i] - b[i] + (type ? top : 0);
        unplane(d, r, c, f);
        free(f); free(b);
    }
    free(v); free(dq);
    return 1;
}
/* dst = src - background + mean(background over roi), per channel. */
API int JaldanixBackGroundSubtraction(ImageData *s, ImageData *bg, ImageData *d, Rect r)
{
    if (!bg || !fok(bg->PixelFormat) || !prep(s, d, &r) || !clip(&r, bg->Width, bg->Height)) return 0;
    for (int c = 0; c < FCH[s->PixelFormat] && c < FCH[d->PixelFormat]; c++) {
        float *f = plane(s, r, c), *b = plane(bg, r, MIN(c, FCH[bg->PixelFormat] - 1));
        double mean = 0;
        for (int i = 0; i < r.W * r.H; i++) mean += b[i] / ((double)r.W * r.H);
        for (int i = 0; i < r.W * r.H; i++) f[i] = f[i] - b[i] + mean;
        unplane(d, r, c, f);
        free(f); free(b);
    }
    return 1;
}
/* Cubic B-spline smoothing (four box passes of width cut/4 per axis): band 1 gives the low-pass,
 * other bands the high-pass src - lowpass + mid-scale. */
API int JaldanixSpline(ImageData *s, ImageData *d, int band, int cx, int cy, Rect r)
{
    if (!prep(s, d, &r)) return 0;
    int rx = MAX(cx / 8, 0), ry = MAX(cy / 8, 0);
    float *v = malloc(sizeof(float) * MAX(r.W, r.H));
    double mid = ftype(d->PixelFormat) == TF || ftype(d->PixelFormat) == TD ? 0 : (tmax(ftype(d->PixelFormat), FBITS[d->PixelFormat]) + 1) / 2;
    for (int c = 0; c < FCH[s->PixelFormat] && c < FCH[d->PixelFormat]; c++) {
        float *f = plane(s, r, c), *o = malloc(sizeof(float) * r.W * r.H);
        memcpy(o, f, sizeof(float) * r.W * r.H);
        for (int k = 0; k < 4; k++) {
            for (int y = 0; y < r.H; y++) box1(f + (size_t)y * r.W, r.W, 1, rx, v);
            for (int x = 0; x < r.W; x++) box1(f + x, r.H, r.W, ry, v);
        }
        if (band != 1) for (int i = 0; i < r.W * r.H; i++) f[i] = o[i] - f[i] + mid;
        unplane(d, r, c, f);
        free(f); free(o);
    }
    free(v);
    return 1;
}
