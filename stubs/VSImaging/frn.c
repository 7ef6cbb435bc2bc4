/* Replacement of the maker's VSImaging.dll: FRN files (006 FrnFilePersister: JaldanixLoadFrn,
 * JaldanixSaveFrnOld). The maker's FRN layout is not in the code, so this is a layout of its own
 * that reads back what it writes (little-endian, no padding):
 *   0    char[4]     "FRN1"
 *   4    int32[2]    width, height
 *   12   int32       pixel format of the display image
 *   16   int32       pixel format of the raw image, -1 = none
 *   20   double      x/y calibration (unit per pixel)
 *   28   char16[32]  calibration unit (UTF-16, NUL padded)
 *   92   int32[2]    display range low, high
 *   100  52 bytes    grey calibration (006 JaldanixCalibration, Pack=1)
 *   152  byte[32]    y-axis name
 *   184  uint32 n, then n RGBQUAD: palette of the display image
 *   then the display image, then the raw image if any: rows bottom-up (DIB order), 4-byte aligned.
 * An image with samples wider than 8 bits or float is kept whole as the raw image; its display
 * image (Gray8, or Bgr24 for colour and 16-bit palette) is mapped through the display range.
 * Load returns the raw image if there is one, else the display image.
 * JaldanixFrnDependentData (Pack=1) = bytes 20..183 of the header (164 bytes);
 * JaldanixFrnOldDependentData (Pack=1) = its first 80 bytes (calibration, unit, display range). */
#include <stddef.h>
#include "vsimaging.h"

#pragma pack(push, 1)
typedef struct { double Calib; uint16_t Unit[32]; int32_t Lo, Hi; JCalib G; uint8_t YAxisName[32]; } FrnDep;
typedef struct { char Magic[4]; int32_t W, H, Pf, RawPf; FrnDep D; uint32_t Np; } FrnHead;
#pragma pack(pop)

static int rows(FILE *f, ImageData *m, int wr)
{
    int n = rowbytes(m), fs = (n + 3) & ~3, ok = 1;
    uint8_t *buf = calloc(1, fs);
    for (int y = m->Height - 1; y >= 0 && ok; y--)
        if (wr) { memcpy(buf, row(m, y), n); ok = fwrite(buf, fs, 1, f) == 1; }
        else if ((ok = fread(buf, fs, 1, f) == 1)) memcpy(row(m, y), buf, n);
    free(buf);
    return ok;
}

static int frn_save(const char *path, ImageData *m, const FrnDep *d)
{
    int pf = m->PixelFormat, nc = pfnc(pf), raw = pfbits(pf) / nc > 8 || pffl(pf), ok;
    ImageData *v = raw ? JaldanixAllocImageData(m->Width, m->Height, dibrgb(m) ? JPF_Bgr24 : JPF_Gray8) : m;
    FILE *f = v ? fopen(path, "wb") : NULL;
    if (!f) { if (raw) JaldanixFreeImageData(v); return 0; }
    FrnHead h = { "FRN1", m->Width, m->Height, v->PixelFormat, raw ? pf : -1, *d, v->Palette ? v->Palette->PaletteCount : 0 };
    if (raw) { v->Origin = m->Origin; JaldanixCopyDIBDataFromImageData(v->Scan0, v->Stride, m, d->Hi > d->Lo ? &d->Lo : NULL, 0); }
    ok = fwrite(&h, sizeof h, 1, f) == 1 && (!h.Np || fwrite(v->Palette->Palette, 4, h.Np, f) == h.Np) && rows(f, v, 1) && (!raw || rows(f, m, 1));
    if (raw) JaldanixFreeImageData(v);
    return !fclose(f) && ok;
}

static int frn_load(const char *path, ImageData **out, FrnDep *d)
{
    FrnHead h;
    FILE *f = fopen(path, "rb");
    ImageData *m = NULL;
    int ok = 0;
    if (!f) return 0;
    if (fread(&h, sizeof h, 1, f) == 1 && !memcmp(h.Magic, "FRN1", 4) && (m = JaldanixAllocImageData(h.W, h.H, h.RawPf >= 0 ? h.RawPf : h.Pf))) {
        if (h.RawPf < 0 && m->Palette && h.Np <= m->Palette->PaletteCount) ok = fread(m->Palette->Palette, 4, h.Np, f) == h.Np;
        else ok = !fseek(f, 4L * h.Np, SEEK_CUR);
        if (h.RawPf >= 0) ok = ok && !fseek(f, ((int64_t)h.W * pfbits(h.Pf) + 31) / 32 * 4 * h.H, SEEK_CUR);
        ok = ok && rows(f, m, 0);
    }
    fclose(f);
    if (ok) { *out = m; if (d) *d = h.D; } else JaldanixFreeImageData(m);
    return ok;
}

API BOOL JaldanixLoadFrn(const uint16_t *n, ImageData **pp, FrnDep *d)
{
    char *p = u8path(n);
    int r = frn_load(p, pp, d);
    free(p);
    return r;
}

/* The old dependent data has no grey calibration: the file gets y = x, unit Pixel. */
API BOOL JaldanixSaveFrnOld(const uint16_t *n, ImageData *m, const void *old)
{
    FrnDep d = { 0 };
    char *p = u8path(n);
    memcpy(&d, old, offsetof(FrnDep, G));
    d.G.K[1] = 1;
    int r = frn_save(p, m, &d);
    free(p);
    return r;
}
