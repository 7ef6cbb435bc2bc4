/*
 * Declares the native entry points of VsCamera.dll and the packed structures and callback
 * delegates they exchange. Callers pass raw values: strings go in as unmanaged buffers and cameras
 * as IntPtr handles. A camera's info is a fixed-size packed block whose size and field offsets are
 * given by the constants below.
 */
namespace MiraTo.Camera {
    using System;
    using System.Runtime.InteropServices;

    internal class VsCameraDLL {
        /// <summary>
        /// Matches _VsCameraInfo under Pack = 1 if Type takes four bytes: 4 + 520 + 255 + 255 + 255
        /// + 4 = 1293, and the offsets 4, 524 (4 + 520) and 779 (524 + 255) fall on FileName,
        /// DeviceName and DllVersion.
        /// </summary>
        public const int VsCameraInfoSize = 1293;
        public const int VsCameraInfoOffsetFilePath = 4;
        public const int VsCameraInfoOffsetDeviceName = 524;
        public const int VsCameraInfoOffsetDllVersion = 779;

        private const string DllName = "VsCamera.dll";
        /// <summary>
        /// These lengths are also the SizeConst of the byte arrays in _VsCameraInfo, so changing
        /// one resizes the struct and has to be matched in VsCameraInfoSize and the offsets.
        /// </summary>
        private const int VS_DEVICE_NAME_LENGTH = 255;
        private const int VS_DLL_VERSION_LENGTH = 255;
        private const int VS_API_VERSION_LENGTH = 255;

        /// <summary>
        /// Fills the caller's list struct in place; folderName is an unmanaged string pointer that
        /// the caller allocates and frees.
        /// </summary>
        [DllImport(DllName)]
        public static extern unsafe void VsCamGetCameraInfoList(IntPtr folderName, VsCameraInfoList* pList);

        /// <summary>
        /// Takes the same list struct that VsCamGetCameraInfoList filled.
        /// </summary>
        [DllImport(DllName)]
        public static extern unsafe void VsCamFreeCameraInfoList(VsCameraInfoList* pList);

        /// <summary>
        /// Returns a pointer into the list's native storage; VsCameraInfo copies that block into
        /// memory of its own.
        /// </summary>
        [DllImport(DllName)]
        public static extern unsafe IntPtr VsCamGetCameraInfoByIndex(VsCameraInfoList* pList, int index);

        [DllImport(DllName)]
        public static extern bool VsCamIsConnecting(IntPtr hCamera);

        [DllImport(DllName)]
        public static extern bool VsCamIsDetachable(IntPtr hCamera);

        [DllImport(DllName)]
        public static extern IntPtr VsCamGetCameraInfo(IntPtr hCamera);

        [DllImport(DllName)]
        public static extern bool VsCamGetDeviceName(IntPtr hCamera, ref string strDeviceName);

        /// <summary>
        /// Returns the camera handle that the other per-camera calls take; fileName is an unmanaged
        /// string pointer.
        /// </summary>
        [DllImport(DllName)]
        public static extern IntPtr VsCamAttachCamera(IntPtr fileName);

        [DllImport(DllName)]
        public static extern bool VsCamDetachCamera(IntPtr hCamera);

        [DllImport(DllName)]
        public static extern void VsCamStartLive(IntPtr hCamera, IntPtr hActWnd);

        [DllImport(DllName)]
        public static extern void VsCamStopLive(IntPtr hCamera);

        [DllImport(DllName)]
        public static extern VsCaptureResults VsCamCapture(IntPtr hCamera, IntPtr pImageData); // 引数に保存先を指定する関数

        /// <summary>
        /// Stride and pixel format come back as plain ints next to the size, and the caller
        /// converts the format.
        /// </summary>
        [DllImport(DllName)]
        public static extern bool VsCamGetFrameSize(IntPtr hCamera, out int width, out int height, out int stride, out int pixelFormat);

        [DllImport(DllName)]
        public static extern bool VsCamCaptureOneShot(IntPtr hCamera, IntPtr pImageData);

        [DllImport(DllName)]
        public static extern bool VsCamGetOneShotSize(IntPtr hCamera, out int width, out int height, out int stride, out int pixelFormat);

        [DllImport(DllName)]
        public static extern bool VsCamGetSettingEnabled(IntPtr hCamera);

        [DllImport(DllName)]
        public static extern void VsCamShowSettingDialog2(IntPtr hCamera, IntPtr pWndParent);

        [DllImport(DllName)]
        public static extern void VsCamClosedSettingDialog(IntPtr hCamera);

        [DllImport(DllName)]
        public static extern bool VsCamGetFormatSettingEnabled(IntPtr hCamera);

        [DllImport(DllName)]
        public static extern bool VsCamShowFormatDialog(IntPtr hCamera);

        /// <summary>
        /// Ref parameters, unlike the out parameters of the size queries, must be initialised by
        /// the caller before the call.
        /// </summary>
        [DllImport(DllName)]
        public static extern bool VsCamGetDisplayRange(IntPtr hCamera, ref int min, ref int max);

        [DllImport(DllName)]
        public static extern bool VsCamAutoWhiteBalance(IntPtr hCamera, ref VsRect pArea, ref double valueR, ref double valueG, ref double valueB);

        [DllImport(DllName)]
        public static extern bool VsCamAutoExposure(IntPtr hCamera, ref double value);

        /// <summary>
        /// A bool passed by ref is marshalled as a four-byte Win32 BOOL by default, like the bool
        /// return values.
        /// </summary>
        [DllImport(DllName)]
        public static extern bool VsCamIsModifyView(IntPtr hCamera, ref bool value);

        [DllImport(DllName)]
        public static extern bool VsCamGetPropertyRange(IntPtr hCamera, VsCameraPropertyIDs nID, ref double min, ref double max);

        [DllImport(DllName)]
        public static extern bool VsCamGetProperty(IntPtr hCamera, VsCameraPropertyIDs nID, out double value);

        [DllImport(DllName)]
        public static extern bool VsCamSetProperty(IntPtr hCamera, VsCameraPropertyIDs nID, double value);

        [DllImport(DllName)]
        public static extern bool VsCamLoadParam(IntPtr hCamera, IntPtr fileName);

        [DllImport(DllName)]
        public static extern bool VsCamSaveParam(IntPtr hCamera, IntPtr fileName);

        [DllImport(DllName)]
        public static extern bool VsCamFindCameraFunction(IntPtr hCamera, VsCameraFunctionIDs id);

        [DllImport(DllName)]
        public static extern bool VsCamGetFunctionProperty(IntPtr hCamera, VsCameraFunctionPropertyIDs nID, out int value);

        /// <summary>
        /// The parameter struct carries a callback pointer, so its delegate must stay referenced on
        /// the managed side while the DLL may call it; the garbage collector does not track the
        /// native pointer.
        /// </summary>
        [DllImport(DllName)]
        public static extern bool VsCamAdjustBrightnessByLightness(IntPtr hCamera, ref VsCameraAdjustBrightnessByLightnessParameter parameter, bool parallelProc);

        /// <summary>
        /// Read with Marshal.PtrToStructure; Pack = 1 keeps the byte arrays back to back with no
        /// padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct _VsCameraInfo {
            public VsCameraTypes Type;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 520)]
            public byte[] FileName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = VS_DEVICE_NAME_LENGTH)]
            public byte[] DeviceName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = VS_DLL_VERSION_LENGTH)]
            public byte[] DllVersion;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = VS_API_VERSION_LENGTH)]
            public byte[] ApiVersionStr;
            public int ApiVersionNum;
        }

        /// <summary>
        /// The Count entries sit behind the native List pointer and are read through
        /// VsCamGetCameraInfoByIndex.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct VsCameraInfoList {
            public int Count;
            public IntPtr List;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct VsCameraAdjustBrightnessByLightnessParameter {
            public double TargetBrightness;
            /// <summary>
            /// Marshalled as a function pointer inside the struct.
            /// </summary>
            public VsCameraCalculatedBrightnessProc CalculatedBrightnessProc;
            public IntPtr CalculatedBrightnessProcArgs;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct VsCameraCalculatedBrightnessEventArgs {
            public IntPtr ImageData;
            public double Brightness;
        }

        public delegate double VsCameraCalculateBrightness(IntPtr pImageData, IntPtr pArgs);

        /// <summary>
        /// Cdecl is set only for this callback; the other delegates use the platform default
        /// convention.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VsCameraCalculatedBrightnessProc(ref VsCameraCalculatedBrightnessEventArgs pEventArgs, IntPtr pArgs);

        public delegate void VsCameraOnCapture(IntPtr args);

        public delegate void VsCameraOnCameraPreviewStart(IntPtr args);

        public delegate void VsCameraOnCameraPreviewTerminate(IntPtr args);

        public delegate void VsCameraOnCameraPreviewUpdate(IntPtr args);
    }
}
