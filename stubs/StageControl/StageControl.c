/* Stand-in for the stage maker library StageControl.dll (MiraTo/Stage/StageControl.cs, called by
 * Stage/StageController.cs for the XY and Z stage models other than BX61 and the simulator).
 * No hardware and no serial port: each handle from StageCtrl() is a simulated stage that keeps its
 * X, Y, Z position in pulses. Absolute, relative and origin moves are done at once; a jog moves at
 * the speed set for its axis (5000 pulses/s by default) until it is stopped, and the stage reports
 * running while it jogs. Names, maker types, communication settings and axis numbers are accepted
 * without effect; function properties give no answer (0), and no data is received.
 * Results as the program reads them: 1 = success, 0 = unknown handle. */
#include <stdint.h>
#include <string.h>
#include <time.h>

typedef struct { int16_t ComNo, BaudRate, Parity, BitLength, Stopbit, Flow, Delimit; int32_t Timeout; }
    __attribute__((packed)) StageCommunicationParameter;
static struct { int used; double pos[3]; int jog[3]; int speed[3]; double since; } st[8];

static double now(void) { struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t); return t.tv_sec + t.tv_nsec / 1e9; }

/* The stage of handle h with its jog brought up to now; NULL for an unknown handle. */
static double *stage(int h)
{
    if (h < 1 || h > 8 || !st[h - 1].used) return NULL;
    double t = now();
    for (int a = 0; a < 3; a++) st[h - 1].pos[a] += st[h - 1].jog[a] * st[h - 1].speed[a] * (t - st[h - 1].since);
    st[h - 1].since = t;
    return st[h - 1].pos;
}

int StageCtrl(void)
{
    for (int i = 0; i < 8; i++)
        if (!st[i].used) {
            memset(&st[i], 0, sizeof st[i]);
            st[i].used = 1;
            for (int a = 0; a < 3; a++) st[i].speed[a] = 5000;
            st[i].since = now();
            return i + 1;
        }
    return 0;
}

int SetUseStageName(int h, const char *name) { return stage(h) != NULL; }
int SetUseMakerType(int h, int16_t maker) { return stage(h) != NULL; }
int SetCommunicationParams(int h, int port, int speed, int parity, int bits, int stop, int flow, int delimit) { return stage(h) != NULL; }
int SetCommunicationParam(int h, StageCommunicationParameter *p) { return stage(h) != NULL; }
int OpenComPort(int h) { return stage(h) != NULL; }
int CloseComPort(int h) { return stage(h) != NULL; }
int RemoteStage(int h, int remote) { return stage(h) != NULL; }
int StgSetStageDirection(int h, int axis, int direction) { return stage(h) != NULL; }
int InitializeStage(int h) { return stage(h) != NULL; }
int SetAxisNum(int h, int16_t x, int16_t y, int16_t z) { return stage(h) != NULL; }
int SendStageData(int h, const char *data) { return stage(h) != NULL; }
int GetStageFunctionProperty(int h, int id, int *value) { return 0; }
int GetDeviceFunctionProperty(int16_t maker, const char *name, int id, int *value) { return 0; }

int ReceiveStageData(int h, char *data, int size, int *status)
{
    if (size > 0) data[0] = 0;
    *status = 0;
    return stage(h) != NULL;
}

int GetStagePosition(int h, int *x, int *y, int *z)
{
    double *p = stage(h);
    *x = p ? (int)p[0] : 0; *y = p ? (int)p[1] : 0; *z = p ? (int)p[2] : 0;
    return p != NULL;
}

int SetStagePosition(int h, int x, int y, int z)
{
    double *p = stage(h);
    if (p) { p[0] = x; p[1] = y; p[2] = z; }
    return p != NULL;
}

int MoveABS(int h, int x, int y, int z) { return SetStagePosition(h, x, y, z); }
int MoveOriginPosition(int h) { return SetStagePosition(h, 0, 0, 0); }

int MoveREL(int h, int x, int y, int z)
{
    double *p = stage(h);
    if (p) { p[0] += x; p[1] += y; p[2] += z; }
    return p != NULL;
}

int MoveJOG(int h, int16_t dx, int16_t dy, int16_t dz)
{
    if (!stage(h)) return 0;
    st[h - 1].jog[0] = dx; st[h - 1].jog[1] = dy; st[h - 1].jog[2] = dz;
    return 1;
}

int SetMoveSpeeds(int h, int16_t axis, int first, int speed, int updown)
{
    if (!stage(h) || axis < 0 || axis > 3) return 0;
    for (int a = 0; a < 3; a++)
        if (axis == a || axis == 3) st[h - 1].speed[a] = speed;
    return 1;
}

int IsStageRunning(int h)
{
    return stage(h) && (st[h - 1].jog[0] || st[h - 1].jog[1] || st[h - 1].jog[2]);
}

int IsStageRunningEx(int h, int *running)
{
    *running = IsStageRunning(h);
    return stage(h) != NULL;
}
