/* VsCamera.dll stand-in: a plain stand-in for the maker's camera device host
 * (MiraTo.Camera/src/VsCameraDLL.2.cs). It knows one camera, "Emulator": a folder lists it when
 * the folder holds Emulator.vcam, and any camera file that exists opens it. The camera reports a
 * fixed 640x480 Bgr24 frame (live and one-shot), fills the caller's ImageData with a test pattern
 * that moves with every frame and keeps the property values set on it, of which the exposure
 * (33 ms) is set from the start. It has no dialogs, parameter files or auto exposure / white
 * balance. */
#include <math.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include "jaldanix.h"

enum { W = 640, H = 480, STRIDE = W * 3, PF = JPF_Bgr24, NPROP = 32 };

#pragma pack(push, 1)
typedef struct {
    int32_t Type;
    uint16_t FileName[260];
    char DeviceName[255], DllVersion[255], ApiVersionStr[255];
    int32_t ApiVersionNum;
} VsCameraInfo;
typedef struct { int32_t Count; VsCameraInfo *List; } VsCameraInfoList;
#pragma pack(pop)

typedef struct { ImageData *Image; double Brightness; } BrightnessEventArgs;
typedef struct {
    double TargetBrightness;
    void *ProcArgs;
    void (*Proc)(BrightnessEventArgs *e, void *args);
} AdjustParam;

typedef struct { VsCameraInfo info; unsigned frame; double prop[NPROP]; } Camera;

static VsCameraInfo listed; /* the caller copies each entry at once */

/* UTF-16 path to UTF-8, with Windows separators turned into '/'. */
static void path8(const uint16_t *w, char *s, size_t n)
{
    size_t i = 0;
    for (; *w && i + 4 < n; w++) {
        unsigned c = *w == '\\' ? '/' : *w;
        if (c < 0x80) s[i++] = c;
        else if (c < 0x800) { s[i++] = 0xC0 | c >> 6; s[i++] = 0x80 | (c & 63); }
        else { s[i++] = 0xE0 | c >> 12; s[i++] = 0x80 | (c >> 6 & 63); s[i++] = 0x80 | (c & 63); }
    }
    s[i] = 0;
}

static int camera_file(const uint16_t *file, VsCameraInfo *info)
{
    char p[1024];
    path8(file, p, sizeof p);
    if (access(p, R_OK)) return 0;
    memset(info, 0, sizeof *info);
    for (int i = 0; i < 259 && file[i]; i++) info->FileName[i] = file[i];
    strcpy(info->DeviceName, "Emulator");
    return 1;
}

static int fill(Camera *c, ImageData *d)
{
    if (!d || !d->Scan0 || d->Width != W || d->Height != H || d->PixelFormat != PF) return 0;
    unsigned n = c->frame++;
    for (int y = 0; y < H; y++) {
        uint8_t *p = d->Scan0 + (size_t)(d->Origin == OriginBottomLeft ? H - 1 - y : y) * d->Stride;
        for (int x = 0; x < W; x++, p += 3) {
            p[0] = x + 4 * n;
            p[1] = y + 2 * n;
            p[2] = ((x + n) / 32 + y / 32) % 2 ? 224 : 32;
        }
    }
    return 1;
}

void VsCamGetCameraInfoList(const uint16_t *folder, VsCameraInfoList *list)
{
    static const char name[] = "/Emulator.vcam";
    uint16_t file[260];
    int n = 0;
    for (; folder[n] && n < 259 - (int)strlen(name); n++) file[n] = folder[n];
    for (int i = 0; name[i]; i++) file[n++] = name[i];
    file[n] = 0;
    list->Count = camera_file(file, &listed);
    list->List = &listed;
}

VsCameraInfo *VsCamGetCameraInfoByIndex(VsCameraInfoList *list, int i)
{
    return i >= 0 && i < list->Count ? &list->List[i] : NULL;
}

Camera *VsCamAttachCamera(const uint16_t *file)
{
    Camera *c = calloc(1, sizeof *c);
    if (!c || !camera_file(file, &c->info)) { free(c); return NULL; }
    for (int i = 0; i < NPROP; i++) c->prop[i] = NAN;
    c->prop[1] = 33; /* Exposure [ms] */
    return c;
}

void VsCamDetachCamera(Camera *c) { free(c); }
int VsCamIsConnecting(Camera *c) { return c != NULL; }
int VsCamIsDetachable(Camera *c) { return 1; }
VsCameraInfo *VsCamGetCameraInfo(Camera *c) { return &c->info; }
int VsCamGetSettingEnabled(Camera *c) { return 0; }
int VsCamGetFormatSettingEnabled(Camera *c) { return 0; }
int VsCamFindCameraFunction(Camera *c, int id) { return 0; }

/* True: IsSameResolutions (3), PossibleToLive (7). */
int VsCamGetFunctionProperty(Camera *c, int id, int *v)
{
    *v = id == 3 || id == 7;
    return 1;
}

void VsCamStartLive(Camera *c, void *hWnd) {}
void VsCamStopLive(Camera *c) {}

int VsCamGetFrameSize(Camera *c, int *w, int *h, int *stride, int *pf)
{
    *w = W; *h = H; *stride = STRIDE; *pf = PF;
    return 1;
}

int VsCamGetOneShotSize(Camera *c, int *w, int *h, int *stride, int *pf)
{
    return VsCamGetFrameSize(c, w, h, stride, pf);
}

int VsCamCapture(Camera *c, ImageData *d) { return fill(c, d); }
int VsCamCaptureOneShot(Camera *c, ImageData *d) { return fill(c, d); }

void VsCamShowSettingDialog2(Camera *c, void *hWnd) {}
void VsCamClosedSettingDialog(Camera *c) {}
int VsCamShowFormatDialog(Camera *c) { return 0; }

int VsCamGetDisplayRange(Camera *c, int *min, int *max)
{
    *min = 0; *max = 255;
    return 1;
}

int VsCamAutoWhiteBalance(Camera *c, void *area, double *r, double *g, double *b) { return 0; }
int VsCamAutoExposure(Camera *c, double *v) { return 0; }

int VsCamIsModifyView(Camera *c, int *v)
{
    *v = 0;
    return 1;
}

int VsCamGetPropertyRange(Camera *c, int id, double *min, double *max) { return 0; }

int VsCamGetProperty(Camera *c, int id, double *v)
{
    int ok = id > 0 && id < NPROP && !isnan(c->prop[id]);
    *v = ok ? c->prop[id] : 0;
    return ok;
}

int VsCamSetProperty(Camera *c, int id, double v)
{
    if (id <= 0 || id >= NPROP) return 0;
    c->prop[id] = v;
    return 1;
}

int VsCamLoadParam(Camera *c, const char *file) { return 0; }
int VsCamSaveParam(Camera *c, const char *file) { return 0; }

/* Takes one frame and hands its mean lightness (0..255) to Proc; the exposure stays as it is. */
int VsCamAdjustBrightnessByLightness(Camera *c, AdjustParam *a, int parallel)
{
    ImageData d = { W, H, STRIDE, malloc(STRIDE * H), PF, 3, NULL, OriginTopLeft };
    BrightnessEventArgs e = { &d, 0 };
    int ok = fill(c, &d);
    for (int i = 0; ok && i < STRIDE * H; i++) e.Brightness += d.Scan0[i];
    e.Brightness /= STRIDE * H;
    if (ok && a->Proc) a->Proc(&e, a->ProcArgs);
    free(d.Scan0);
    return ok;
}
