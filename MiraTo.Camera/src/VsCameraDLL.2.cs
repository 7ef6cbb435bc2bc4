/*
 * Declares the ID enums used by VsCamera and the P/Invoke surface of the native camera module
 * named by Defines.Module. Every camera function takes the handle returned by VsCamAttachCamera,
 * aliased here as VsCameraHost, an IntPtr. File names cross as IntPtr buffers that the caller
 * allocates and frees. The structs mirror native layouts: a camera info block packed to 1 byte,
 * and a list header read through pointers. A parameter block carries a delegate field through
 * which native code calls back into managed code during brightness adjustment.
 */
using System;
using System.Runtime.InteropServices;
using MiraTo;
using MiraTo.Imaging;
using VsCameraHost = System.IntPtr;
namespace MiraTo.Camera
{
    #region Enum

    /// <summary>
    /// Returned by VsCamGetCameraType and stored as the first 4-byte field of _VsCameraInfo; VCam
    /// is 0 and Cam is 1.
    /// </summary>
    public enum VsCameraTypes
    {
        /// <summary>V-Cam</summary>
        VCam = 0,
        /// <summary>Cam</summary>
        Cam,
    }

    /// <summary>
    /// Passed as nID to the property calls. Values run from Exposure = 1 upward by one per member,
    /// ending at AutoRemoteOffAtQuit = 21, so inserting or reordering a member shifts every later
    /// ID the native side sees.
    /// </summary>
    public enum VsCameraPropertyIDs
    {
        /// <summary>露光時間</summary>
        Exposure = 1,
        /// <summary>リモート</summary>
        Remote,
        /// <summary>ゲイン</summary>
        Gain,
        /// <summary>自動露光</summary>
        AutoExposure,
        /// <summary>解像度ボタン有効</summary>
        EnabledResolutionButton,
        /// <summary>キャプチャメッセージID</summary>
        CaptureMessageID,
        /// <summary>明るさ(KH-1100, KH-1300)</summary>
        Brightness,
        /// <summary>自動明るさ(KH-1100, KH-1300)</summary>
        AutoBrightness,
        /// <summary>ホワイトバランスBゲイン</summary>
        WhiteBlanceBGain,
        /// <summary>ホワイトバランスRゲイン</summary>
        WhiteBlanceRGain,
        /// <summary>自動ホワイトバランス</summary>
        AutoWhiteBlance,
        /// <summary>自動ゲイン</summary>
        AutoGain,
        /// <summary>自動露光レベル</summary>
        AutoExposureLevel,
        /// <summary>現在の輝度補正値(KH-1300)</summary>
        CurrentMemoryKH1300,
        /// <summary>上下反転</summary>
        FlipTopBottom,
        /// <summary>左右反転</summary>
        FlipLeftRight,
        /// <summary>露光時間値</summary>
        ExposureValue,
        /// <summary>露光時間最大値</summary>
        MaxExposureValue,
        /// <summary>ロングエクスポージャー</summary>
        LongExposure,
        /// <summary>ワンショット取込み時間</summary>
        OneShotWaitExposureTime,
        /// <summary>終了時にカメラのリモートに戻す</summary>
        AutoRemoteOffAtQuit,
        // Names eTiling uses for members above.
        ExposureMsec = Exposure,
        /// <summary>
        /// These aliases add no new IDs: ExposureMsec is 1, ExposureValueRange is 18 and
        /// SleepExposureTime is 20, the same values as the members they name.
        /// </summary>
        ExposureValueRange = MaxExposureValue,
        SleepExposureTime = OneShotWaitExposureTime,
    }

    /// <summary>
    /// Result of VsCamCapture; NotRenewal = 2 is a third outcome, so a test against Success alone
    /// groups it with Failure.
    /// </summary>
    public enum VsCaptureResults
    {
        /// <summary>撮像失敗</summary>
        Failure = 0,
        /// <summary>撮像成功</summary>
        Success = 1,
        NotRenewal = 2,
    }

    /// <summary>
    /// Checked with VsCamFindCameraFunction; numbering starts at 1.
    /// </summary>
    public enum VsCameraFunctionIDs
    {
        /// <summary>ホワイトバランス</summary>
        AutoWhiteBalance = 1,
        /// <summary>自動露光時間調整</summary>
        AutoExposure,
    }

    /// <summary>
    /// Queried through VsCamGetFunctionProperty, which returns the answer as an int; the eleven IDs
    /// run from 1 to 11 in declaration order.
    /// </summary>
    public enum VsCameraFunctionPropertyIDs
    {
        IsModifyView = 1,
        IsGetAutoExposureValue,
        IsSameResolutions,
        AreaAutoWhiteBalance,
        OneShotWaitExposureTime,
        RemovalOfHalationProperty,
        PossibleToLive,
        PossibleToSettingCamera,
        PossibleToSettingFormat,
        IsSetAutoExposureValue,
        IsThreadSafeCamera,
    }

    #endregion

    /// <summary>
    /// MiraTo.Cam.dll ラッパー
    /// </summary>
    internal class VsCameraDLL
    {
        /// <summary>
        /// Byte size of _VsCameraInfo with Pack = 1: 4 + 520 + 255 + 255 + 255 + 4. VsCameraInfo
        /// copies exactly this many bytes.
        /// </summary>
        public const int VsCameraInfoSize = 1293;

        /// <summary>
        /// Fills the list header at pList; entries are then read one at a time with
        /// VsCamGetCameraInfoByIndex. Declared unsafe because the header is passed as a raw
        /// pointer.
        /// </summary>
        [DllImport(Defines.Module)]
        public static extern unsafe void VsCamGetCameraInfoList(IntPtr folderName, VsCameraInfoList* pList);

        /// <summary>
        /// Returns a pointer to the entry at index in a list filled by VsCamGetCameraInfoList;
        /// valid indexes depend on that list's Count.
        /// </summary>
        [DllImport(Defines.Module)]
        public static extern unsafe IntPtr VsCamGetCameraInfoByIndex(VsCameraInfoList* pList, int index);

        /// <summary>
        /// カメラの種類を取得する
        /// </summary>
        /// <param name="hCamera">カメラハンドル</param>
        /// <returns>カメラの種類</returns>
        [DllImport(Defines.Module)]
        public static extern VsCameraTypes VsCamGetCameraType(VsCameraHost hCamera);

        /// <summary>
        /// カメラ接続中判定
        /// </summary>
        /// <param name="hCamera">カメラハンドル</param>
        /// <returns>true 接続中</returns>
        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern bool VsCamIsConnecting(VsCameraHost hCamera);

        /// <summary>
        /// カメラを切り離す判定
        /// </summary>
        /// <param name="hCamera">カメラハンドル</param>
        /// <returns>true 切り離す</returns>
        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern bool VsCamIsDetachable(VsCameraHost hCamera);

        /// <summary>
        /// カメラ情報を取得
        /// </summary>
        /// <param name="hCamera">カメラハンドル</param>
        /// <returns>カメラ情報へのポインタ</returns>
        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern IntPtr VsCamGetCameraInfo(VsCameraHost hCamera);

        /// <summary>
        /// カメラの設定が使用可能
        /// </summary>
        /// <param name="hCamera">カメラハンドル</param>
        /// <returns>true 使用可能</returns>
        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern bool VsCamGetSettingEnabled(VsCameraHost hCamera);

        /// <summary>
        /// カメラのフォーマット設定が可能
        /// </summary>
        /// <param name="hCamera">カメラハンドル</param>
        /// <returns>true 設定可能</returns>
        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern bool VsCamGetFormatSettingEnabled(VsCameraHost hCamera);

        /// <summary>
        /// 指定された機能を行うプロパティの有効状態を取得する
        /// </summary>
        /// <param name="hCamera">カメラハンドル</param>
        /// <param name="value">カメラ機能ID</param>
        /// <returns>true</returns>
        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern bool VsCamFindCameraFunction(VsCameraHost hCamera, VsCameraFunctionIDs value);

        /// <summary>
        /// 指定された機能を行うプロパティの有効状態を取得する
        /// </summary>
        /// <param name="hCamera">カメラハンドル</param>
        /// <param name="value">機能プロパティID</param>
        /// <param name="nProp">値</param>
        /// <returns>true</returns>
        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern bool VsCamGetFunctionProperty(VsCameraHost hCamera, VsCameraFunctionPropertyIDs value, out int nProp);

        /// <summary>
        /// pBuffer is a caller-allocated file name; VsCamera passes ANSI text here, unlike the
        /// UTF-16 path it gives VsCamAttachCamera.
        /// </summary>
        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern bool VsCamSaveParam(VsCameraHost hCamera, IntPtr pBuffer);

        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern bool VsCamLoadParam(VsCameraHost hCamera, IntPtr pBuffer);

        /// <summary>
        /// Returns the new camera handle; VsCamera treats IntPtr.Zero as failure.
        /// </summary>
        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern VsCameraHost VsCamAttachCamera(IntPtr lpszInitiFileName);

        /// <summary>
        /// hWnd is zero when VsCamera.StartLive gets no control.
        /// </summary>
        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern void VsCamStartLive(VsCameraHost hCamera, IntPtr hWnd);

        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern void VsCamStopLive(VsCameraHost hCamera);

        /// <summary>
        /// pImageData points at the native image buffer of a JaldanixImageData, or at one supplied
        /// directly.
        /// </summary>
        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern VsCaptureResults VsCamCapture(VsCameraHost hCamera, IntPtr pImageData);

        /// <summary>
        /// Returns only a bool, unlike the three-valued result of VsCamCapture.
        /// </summary>
        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern bool VsCamCaptureOneShot(VsCameraHost hCamera, IntPtr pImageData);

        /// <summary>
        /// nPixelFormat comes back as a raw int, which the caller casts to JaldanixPixelFormat.
        /// </summary>
        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern bool VsCamGetFrameSize(VsCameraHost hCamera, out int nWidth, out int nHeight, out int nStride, out int nPixelFormat);

        /// <summary>
        /// Same out layout as VsCamGetFrameSize, reporting the one-shot frame instead.
        /// </summary>
        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern bool VsCamGetOneShotSize(VsCameraHost hCamera, out int nWidth, out int nHeight, out int nStride, out int nPixelFormat);

        /// <summary>
        /// hWnd is the message form's window, which receives the dialog and preview notifications.
        /// </summary>
        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern void VsCamShowSettingDialog2(VsCameraHost hCamera, IntPtr hWnd);

        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern bool VsCamShowFormatDialog(VsCameraHost hCamera);

        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern bool VsCamGetDisplayRange(VsCameraHost hCamera, ref int nMin, ref int nMax);

        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern bool VsCamAutoWhiteBalance(VsCameraHost hCamera, ref VsRect pArea, ref double nValueR, ref double nValueG, ref double nValueB);

        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern bool VsCamAutoExposure(VsCameraHost hCamera, ref double nValue);

        /// <summary>
        /// Both the return value and the ref argument are explicitly marshalled as 4-byte Win32
        /// BOOL; [In, Out] lets the native side read the incoming value and write the result back.
        /// </summary>
        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool VsCamIsModifyView(VsCameraHost hCamera, [In, Out, MarshalAs(UnmanagedType.Bool)] ref bool result);

        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern bool VsCamGetPropertyRange(VsCameraHost hCamera, VsCameraPropertyIDs nID, ref double nMin, ref double nMax);

        /// <summary>
        /// nValue is written only by the native side; VsCamera.GetProperty hands it straight back
        /// to its caller.
        /// </summary>
        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern bool VsCamGetProperty(VsCameraHost hCamera, VsCameraPropertyIDs nID, out double nValue);

        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern bool VsCamSetProperty(VsCameraHost hCamera, VsCameraPropertyIDs nID, double value);

        /// <summary>
        /// VsCamera.Detach calls this only for a non-zero handle.
        /// </summary>
        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern void VsCamDetachCamera(VsCameraHost hCamera);

        /// <summary>
        /// Called when the message form reports the setting dialog closing, before the managed
        /// CloseSettingDialog event is raised.
        /// </summary>
        [DllImport(Defines.Module, CharSet = CharSet.Unicode)]
        public static extern void VsCamClosedSettingDialog(VsCameraHost hCamera);

        /// <summary>
        /// The parameter struct is passed by reference, so its delegate field crosses as a function
        /// pointer; parallelProc crosses as a 4-byte BOOL.
        /// </summary>
        [DllImport(Defines.Module)]
        public static extern bool VsCamAdjustBrightnessByLightness(VsCameraHost hCamera,
            ref VsCameraAdjustBrightnessByLightnessParameter parameter,
            [MarshalAs(UnmanagedType.Bool)] bool parallelProc);

        /// <summary>
        /// Declared cdecl, so the native caller cleans up the arguments; e arrives by reference to
        /// a native struct, and calculatedArgs is the pointer stored in
        /// CalculatedBrightnessProcArgs.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VsCameraCalculatedBrightnessProc(
            ref VsCameraCalculatedBrightnessEventArgs e, IntPtr calculatedArgs);

        #region Nested type: VsCameraAdjustBrightnessByLightnessParameter

        /// <summary>
        /// Pack = 0 means default packing, and field order must match the native struct: with
        /// 8-byte pointers it is 24 bytes (double at 0, args at 8, callback at 16); with 4-byte
        /// pointers it is 16 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 0)]
        public struct VsCameraAdjustBrightnessByLightnessParameter
        {
            public double TargetBrightness;
            public IntPtr CalculatedBrightnessProcArgs;
            /// <summary>
            /// A null delegate crosses as a null function pointer, which is what
            /// AdjustBrightnessByLightness leaves when nobody subscribed.
            /// </summary>
            public VsCameraCalculatedBrightnessProc CalculatedBrightnessProc;
        }

        #endregion

        /// <summary>
        /// FileName is UTF-16; the three 255-byte text fields are ASCII.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct _VsCameraInfo
        {
            /// <summary>
            /// Marshalled as a 4-byte int at offset 0.
            /// </summary>
            public VsCameraTypes Type;
            /// <summary>
            /// 520 bytes hold 260 UTF-16 code units; with Pack = 1 the next three fields start at
            /// offsets 524, 779 and 1034.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 520)]
            public byte[] FileName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
            public byte[] DeviceName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
            public byte[] DllVersion;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
            public byte[] ApiVersionStr;
            /// <summary>
            /// Starts at the unaligned offset 1289; Pack = 1 keeps it there, so the total stays
            /// 1293.
            /// </summary>
            public int ApiVersionNum;
        }

        /// <summary>
        /// Pack = 1 puts List directly after Count at offset 4, giving 8 bytes with 4-byte pointers
        /// and 12 with 8-byte pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct VsCameraInfoList
        {
            public int Count;
            /// <summary>
            /// Entries are reached through VsCamGetCameraInfoByIndex rather than by reading this
            /// pointer in managed code.
            /// </summary>
            public IntPtr List;
        }

        /// <summary>
        /// カメラ機能の算出したカメラの明るさに関するEventArgs
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct VsCameraCalculatedBrightnessEventArgs
        {
            /// <summary>
            /// Copied field by field into CalculatedBrightnessEventArgs; the pointer value is
            /// passed on as is, without copying the image.
            /// </summary>
            public IntPtr ImageData;
            public double Brightness;
        }
    }
}
