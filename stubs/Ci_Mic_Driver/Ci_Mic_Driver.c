/* Stand-in for the Nikon Ci microscope SDK Ci_Mic_Driver.dll (Microscope/CiMicAPI.cs, called by
 * Microscope/CiMic.cs and CiMicSimulator). No hardware: the device list is empty, so MIC_Open fails;
 * MIC_SimulatorOpen(103) opens a simulated Ci without motorised accessories (mask 0), whose
 * positions MIC_DataGet reports as 0. The accessory bits and the metadata/command layouts are not known here
 * (missing C# types), so MIC_MetadataGet fills nothing (usage mask 0) and MIC_DedicatedCommand
 * (only SHOW_SIMULATION_WINDOW; there is no window) is accepted without effect.
 * Results are NikonMicResult: 0 = LX_OK, negative = error. */
#include <stdint.h>
#include <string.h>

enum { LX_OK = 0, LX_ERR_INVALIDARG = -4, LX_ERR_HANDLE = -7, LX_ERR_FAIL = -9 };
typedef struct { uint64_t uiDataUsageMask; int32_t pos[39]; } MIC_Data;

static int open_;
static int32_t none[1];

static int err(int r, int max, uint16_t *buf, const char *msg)
{
    int i = 0;
    for (; msg[i] && i < max - 1; i++) buf[i] = msg[i];
    buf[i] = 0;
    return r;
}

int MIC_GetDeviceList(uint32_t *count, int32_t **types) { *count = 0; *types = none; return LX_OK; }

int MIC_Open(int index, uint64_t *mask, int max, uint16_t *msg)
{
    return err(LX_ERR_FAIL, max, msg, "No Ci microscope is connected.");
}

int MIC_SimulatorOpen(int type, uint64_t *mask, int max, uint16_t *msg)
{
    if (type != 103) return err(LX_ERR_INVALIDARG, max, msg, "Unsupported device type.");
    open_ = 1; *mask = 0;
    return err(LX_OK, max, msg, "");
}

int MIC_Close(void) { open_ = 0; return LX_OK; }
/* Nothing in the simulated Ci moves by itself, so the callback is never due. */
int MIC_GeneralCallbackSet(void *fn) { return open_ ? LX_OK : LX_ERR_HANDLE; }
int MIC_DedicatedCommand(void *command, void *out) { return open_ ? LX_OK : LX_ERR_HANDLE; }

int MIC_MetadataGet(uint64_t *meta)
{
    if (!open_) return LX_ERR_HANDLE;
    *meta = 0;
    return LX_OK;
}

int MIC_DataGet(MIC_Data *d)
{
    if (!open_) return LX_ERR_HANDLE;
    memset(d->pos, 0, sizeof d->pos);
    return LX_OK;
}
