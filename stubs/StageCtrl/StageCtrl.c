/* Stand-in for the stage host StageCtrl.dll (Stage/StageCtrl.cs, called by Stage/BX61Stage.cs).
 * No hardware: each device set up is a simulated Z drive that keeps its position, so moves read
 * back. The driver DLL named in StgcSetDevice (BX61ZStage.dll) is not loaded, and process requests
 * (StgcRunProcess; the StageCtrl.EnumProcess values are unknown) are accepted without effect.
 * BOOL results: 1 = success, 0 = unknown device. */
#include <stdint.h>
#include <string.h>

typedef struct { uint16_t DllName[260]; int32_t Axis; void *CommProperty; int32_t DeviceID; } StgcConnectDeviceInfo;
static struct { int used; double z; } dev[8];

static double *pos(int id) { return id >= 1 && id <= 8 && dev[id - 1].used ? &dev[id - 1].z : NULL; }

int StgcInit(void *param) { return 1; }
int StgcTerm(void) { memset(dev, 0, sizeof dev); return 1; }
int StgcRunProcess(int id, int process, void *arg) { return pos(id) != NULL; }

int StgcSetDevice(StgcConnectDeviceInfo *info)
{
    for (int i = 0; i < 8; i++)
        if (!dev[i].used) { dev[i].used = 1; dev[i].z = 0; info->DeviceID = i + 1; return 1; }
    return 0;
}

int StgcReleaseDevice(int id)
{
    double *p = pos(id);
    if (p) dev[id - 1].used = 0;
    return p != NULL;
}

int StgcMoveAbsZ(int id, double z) { double *p = pos(id); if (p) *p = z; return p != NULL; }
int StgcMoveRelZ(int id, double z) { double *p = pos(id); if (p) *p += z; return p != NULL; }
int StgcMoveOrgZ(int id) { return StgcMoveAbsZ(id, 0); }
int StgcGetLocationZ(int id, double *z) { double *p = pos(id); *z = p ? *p : 0; return p != NULL; }
