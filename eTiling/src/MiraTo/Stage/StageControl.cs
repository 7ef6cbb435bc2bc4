/*
 * Declares the native entry points of StageControl.dll through P/Invoke, so each call goes
 * straight into the library with no managed wrapping. StageCtrl() takes no arguments and yields
 * the handle that the other calls take as hStage. GetDeviceFunctionProperty is the one exception:
 * it works from a maker type and a stage name instead of a handle.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace MiraTo.Stage
{
    /// <summary>
    /// The stage maker library behind StageController: every call takes the handle returned by
    /// StageCtrl() and returns the library's int result.
    /// </summary>
    public static class StageControl
    {
        /// <summary>
        /// Every import names this one file, which is found by the normal DLL search on first use.
        /// If the file is missing, the first call throws DllNotFoundException.
        /// </summary>
        const string DllName = "StageControl.dll";

        [DllImport(DllName)] public static extern int StageCtrl();
        /// <summary>
        /// No CharSet is given, so string arguments are marshaled as ANSI text.
        /// </summary>
        [DllImport(DllName)] public static extern int SetUseStageName(int hStage, string stageName);
        /// <summary>
        /// The short parameters here and in the movement and axis calls must stay short to match
        /// the native argument widths.
        /// </summary>
        [DllImport(DllName)] public static extern int SetUseMakerType(int hStage, short makerType);
        [DllImport(DllName)] public static extern int SetCommunicationParams(int hStage, int comPort, int speed, int parity, int bitLength, int stopBit, int flow, int delimit);
        /// <summary>
        /// The struct goes by reference, so its managed field layout must match the native one
        /// exactly.
        /// </summary>
        [DllImport(DllName)] public static extern int SetCommunicationParam(int hStage, ref StageCommunicationParameter param);
        [DllImport(DllName)] public static extern int OpenComPort(int hStage);
        [DllImport(DllName)] public static extern int CloseComPort(int hStage);
        /// <summary>
        /// The library writes the position into x, y and z through the refs.
        /// </summary>
        [DllImport(DllName)] public static extern int GetStagePosition(int hStage, ref int x, ref int y, ref int z);
        [DllImport(DllName)] public static extern int MoveABS(int hStage, int x, int y, int z);
        [DllImport(DllName)] public static extern int MoveREL(int hStage, int x, int y, int z);
        [DllImport(DllName)] public static extern int MoveJOG(int hStage, short directionX, short directionY, short directionZ);
        [DllImport(DllName)] public static extern int MoveOriginPosition(int hStage);
        [DllImport(DllName)] public static extern int SetMoveSpeeds(int hStage, short axis, int firstSpeed, int speed, int upDown);
        [DllImport(DllName)] public static extern int RemoteStage(int hStage, int remote);
        [DllImport(DllName)] public static extern int IsStageRunning(int hStage);
        [DllImport(DllName)] public static extern int IsStageRunningEx(int hStage, ref int running);
        [DllImport(DllName)] public static extern int StgSetStageDirection(int hStage, int axis, int direction);
        [DllImport(DllName)] public static extern int InitializeStage(int hStage);
        [DllImport(DllName)] public static extern int GetStageFunctionProperty(int hStage, int id, ref int value);
        [DllImport(DllName)] public static extern int SetAxisNum(int hStage, short axisX, short axisY, short axisZ);
        [DllImport(DllName)] public static extern int GetDeviceFunctionProperty(short makerType, string stageName, int id, ref int value);
        [DllImport(DllName)] public static extern int SendStageData(int hStage, string data);
        /// <summary>
        /// The caller allocates data; size is passed alongside it, so size should not exceed data's
        /// capacity. The library reports its read state through status.
        /// </summary>
        [DllImport(DllName)] public static extern int ReceiveStageData(int hStage, StringBuilder data, int size, ref int status);
        [DllImport(DllName)] public static extern int SetStagePosition(int hStage, int x, int y, int z);
    }
}
