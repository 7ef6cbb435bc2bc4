/* Replacement of the maker's VSImaging.dll: FRN files (006 FrnFilePersister: JaldanixLoadFrn,
 * JaldanixSaveFrnOld). The maker's FRN layout is not in the code; this is the one layout that the
 * VSImagingET replacement also writes and reads (stubs/VSImagingET/formats.c), so an FRN that either
 * writes opens in both (little-endian, no padding):
 *   0    char[4]     "JFRN" ("JFRR" from VSImagingET's JaldanixSaveFrnRawData: height levels)
 *   4    int32[3]    width, height, pixel format
 *   16   double      x/y calibration (unit per pixel)
 *   24   char16[32]  calibration unit (UTF-16, NUL padded)
 *   88   52 bytes    grey calibration (006 JaldanixCalibration, Pack=1)
 *   140  byte[32]    y-axis name
 *   172  the image in its own pixel format: rows top-down, (width * bits + 7) / 8 bytes each.
 * No palette and no display range are kept (Load gives the display range 0, 0).
 * JaldanixFrnDependentData (Pack=1) = calibration, unit, display range, grey calibration, y-axis name;
 * JaldanixFrnOldDependentData (Pack=1) = its first 80 bytes (calibration, unit, display range). */
#include <stddef.h>
#include "vsimaging.h"

#pragma pack(push, 1)
typedef struct { double Calib; uint16_t Unit[32]; int32_t Lo, Hi; JCalib G; uint8_t YAxisName[32]; } FrnDep;
typedef struct { char Magic[4]; int32_t W, H, Pf; double Calib; uint16_t Unit[32]; JCalib G; uint8_t YAxisName[32]; } FrnHead;
#pragma pack(pop)

static int rows(FILE *f, ImageData *m, int wr)
{
    int n = rowbytes(m), ok = 1;
    for (int y = 0; y < m->Height && ok; y++)
        ok = wr ? fwrite(row(m, y), n, 1, f) == 1 : fread(row(m, y), n, 1, f) == 1;
    return ok;
}

static int frn_save(const char *path, ImageData *m, const FrnDep *d)
{
    FILE *f = fopen(path, "wb");
    if (!f) return 0;
    FrnHead h = { "JFRN", m->Width, m->Height, m->PixelFormat, d->Calib };
    memcpy(h.Unit, d->Unit, sizeof h.Unit);
    h.G = d->G;
    memcpy(h.YAxisName, d->YAxisName, sizeof h.YAxisName);
    int ok = fwrite(&h, sizeof h, 1, f) == 1 && rows(f, m, 1);
    return !fclose(f) && ok;
}

static int frn_load(const char *path, ImageData **out, FrnDep *d)
{
    FrnHead h;
    FILE *f = fopen(path, "rb");
    ImageData *m = NULL;
    int ok = 0;
    if (!f) return 0;
    if (fread(&h, sizeof h, 1, f) == 1 && !memcmp(h.Magic, "JFR", 3) && (m = JaldanixAllocImageData(h.W, h.H, h.Pf))) ok = rows(f, m, 0);
    fclose(f);
    if (!ok) { JaldanixFreeImageData(m); return 0; }
    *out = m;
    if (d) {
        *d = (FrnDep){ h.Calib, { 0 }, 0, 0, h.G };
        memcpy(d->Unit, h.Unit, sizeof d->Unit);
        memcpy(d->YAxisName, h.YAxisName, sizeof d->YAxisName);
    }
    return 1;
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
