/*
 * Wraps one native camera handle and forwards each call to the VsCameraDLL imports together with
 * that handle. Whether Dispose releases the handle depends on how it arrived. The parameterless
 * constructor plus Attach leaves the instance owning the handle, so Dispose detaches it. A handle
 * passed to the constructor or the Handle setter stays with the caller. The setting dialog reports
 * through a lazily created MessageHandleForm, whose events are re-raised here with this camera as
 * sender. Brightness adjustment hands native code a callback only when CalculatedBrightness has
 * subscribers, and turns each callback into a managed event.
 */
using System;

using System.Windows.Forms;     // for Control
using MiraTo;
using MiraTo.Imaging;
using System.Runtime.InteropServices;

namespace MiraTo.Camera
{
    /// <summary>
    /// Disposing detaches only a handle obtained through Attach; a handle given to the constructor
    /// or the Handle setter stays attached.
    /// </summary>
    public class VsCamera : IDisposable
    {
        #region Events

        /// <summary>
        /// Each event below keeps its handlers in a private delegate field through explicit add and
        /// remove accessors, so the relay methods further down can test that field for null and
        /// invoke it directly.
        /// </summary>
        private EventHandler mCloseSettingDialog;
        public event EventHandler CloseSettingDialog
        {
            add { mCloseSettingDialog += value; }
            remove { mCloseSettingDialog -= value; }
        }

        private EventHandler mOnCameraPreviewStart;
        public event EventHandler OnCameraPreviewStart
        {
            add { mOnCameraPreviewStart += value; }
            remove { mOnCameraPreviewStart -= value; }
        }

        private EventHandler mOnCameraPreviewUpdate;
        public event EventHandler OnCameraPreviewUpdate
        {
            add { mOnCameraPreviewUpdate += value; }
            remove { mOnCameraPreviewUpdate -= value; }
        }

        private EventHandler mOnCameraPreviewTerminate;
        public event EventHandler OnCameraPreviewTerminate
        {
            add { mOnCameraPreviewTerminate += value; }
            remove { mOnCameraPreviewTerminate -= value; }
        }

        #region CalculatedBrightness

        /// <summary>
        /// Carries the values of one native brightness callback: the image pointer and brightness
        /// from the native struct, plus the caller's args pointer echoed back from
        /// AdjustBrightnessByLightness. Only pointer values are stored; no image memory is copied
        /// here.
        /// </summary>
        public class CalculatedBrightnessEventArgs : EventArgs
        {
            private IntPtr imageData;
            private double brightness;
            private IntPtr args;

            public CalculatedBrightnessEventArgs(IntPtr imageData, double brightness, IntPtr args)
            {
                this.imageData = imageData;
                this.brightness = brightness;
                this.args = args;
            }

            public IntPtr ImageData
            {
                get { return this.imageData; }
            }

            public double Brightness
            {
                get { return this.brightness; }
            }

            public IntPtr Args
            {
                get { return this.args; }
            }
        }

        /// <summary>
        /// AdjustBrightnessByLightness reads this field to decide whether to register a native
        /// callback at all.
        /// </summary>
        private EventHandler<CalculatedBrightnessEventArgs> calculatedBrightness;
        public event EventHandler<CalculatedBrightnessEventArgs> CalculatedBrightness
        {
            add { this.calculatedBrightness += value; }
            remove { this.calculatedBrightness -= value; }
        }

        #endregion // CalculatedBrightness

        #endregion

        /// <summary>
        /// Native camera handle; IntPtr.Zero means no camera, which IsConnecting and Detachable
        /// report as false without calling native code.
        /// </summary>
        private IntPtr hCamera = IntPtr.Zero;
        /// <summary>
        /// True when this instance owns hCamera and must detach it in Dispose; starts true for the
        /// parameterless constructor, and Attach leaves it unchanged.
        /// </summary>
        private bool autoDetach = true;
        /// <summary>
        /// Created on the first ShowSettingDialog call and reused afterwards; its window receives
        /// the native dialog's notifications.
        /// </summary>
        private MessageHandleForm messageHandleForm = null;

        public VsCamera()
        {
        }

        /// <summary>
        /// Wraps an existing handle without taking ownership, so Dispose leaves it attached.
        /// </summary>
        public VsCamera(IntPtr handle)
        {
            this.hCamera = handle;
            this.autoDetach = false;
        }

        /// <summary>
        /// Calls Detach only for an owned handle; because Detach zeroes hCamera, a second Dispose
        /// makes no native call.
        /// </summary>
        public void Dispose()
        {
            if (autoDetach)
            {
                Detach();
            }
        }

        public bool IsConnecting
        {
            get
            {
                if (hCamera == IntPtr.Zero)
                {
                    return false;
                }
                else
                {
                    return VsCameraDLL.VsCamIsConnecting(hCamera);
                }
            }
        }

        public bool Detachable
        {
            get
            {
                if (hCamera == IntPtr.Zero)
                {
                    return false;
                }
                else
                {
                    return VsCameraDLL.VsCamIsDetachable(hCamera);
                }
            }
        }

        /// <summary>VsCameraInfo</summary>
        public VsCameraInfo CameraInfo
        {
            get
            {
                // Unlike IsConnecting, there is no zero-handle check here; the returned pointer
                // goes straight to VsCameraInfo, which copies the native info block.
                IntPtr ptrInfo = VsCameraDLL.VsCamGetCameraInfo(hCamera);
                return new VsCameraInfo(ptrInfo);
            }
        }

        public bool SettingEnabled
        {
            get { return VsCameraDLL.VsCamGetSettingEnabled(hCamera); }
        }

        public bool FormatSettingEnabled
        {
            get { return VsCameraDLL.VsCamGetFormatSettingEnabled(hCamera); }
        }

        public IntPtr Handle
        {
            get { return this.hCamera; }
            // Detaches the current handle only if this class attached it, and then marks the new
            // one as not owned.
            set
            {
                if (autoDetach)
                {
                    Detach();
                }
                this.hCamera = value;
                this.autoDetach = false;
            }
        }

        public bool FindCameraFunction(VsCameraFunctionIDs id)
        {
            return VsCameraDLL.VsCamFindCameraFunction(hCamera, id);
        }

        /// <summary>
        /// Any current handle is detached first, whether or not this instance owns it, and then the
        /// path is marshalled as UTF-16 into unmanaged memory.
        /// </summary>
        public bool Attach(String fileName)
        {
            Detach();
            IntPtr ptrFileName = Marshal.StringToHGlobalUni(fileName);
            try
            {
                hCamera = VsCameraDLL.VsCamAttachCamera(ptrFileName);
            }
            finally
            {
                // Frees the string buffer even when the native call throws.
                Marshal.FreeHGlobal(ptrFileName);
            }
            // A zero handle from the native side means the attach failed; hCamera then stays zero,
            // so IsConnecting returns false.
            return hCamera != IntPtr.Zero;
        }

        /// <summary>
        /// A null control gives the native side a zero window handle; reading Control.Handle
        /// creates the control's window if it does not exist yet.
        /// </summary>
        public void StartLive(Control control)
        {
            IntPtr handle = IntPtr.Zero;
            if (control != null)
            {
                handle = control.Handle;
            }
            VsCameraDLL.VsCamStartLive(hCamera, handle);
        }

        public void StopLive()
        {
            VsCameraDLL.VsCamStopLive(hCamera);
        }

        /// <summary>
        /// Passes the native buffer pointer of imageData; the three-valued result means NotRenewal
        /// is neither Success nor Failure.
        /// </summary>
        public VsCaptureResults Capture(JaldanixImageData imageData)
        {
            return VsCameraDLL.VsCamCapture(hCamera, imageData.ImageDataPointer);
        }

        public VsCaptureResults Capture(IntPtr pImageData)
        {
            return VsCameraDLL.VsCamCapture(hCamera, pImageData);
        }

        /// <summary>
        /// Forwards to the four-out overload and drops the stride.
        /// </summary>
        public bool GetSize(out int width, out int height, out JaldanixPixelFormat pixelFormat)
        {
            int nStride = 0;
            return GetSize(out width, out height, out nStride, out pixelFormat);
        }

        public bool GetSize(out int width, out int height, out int stride,
            out JaldanixPixelFormat pixelFormat)
        {
            int format = 0;
            // The native side returns the pixel format as a raw int; the enum cast does not
            // validate it, so a value with no named JaldanixPixelFormat member passes through
            // unchanged.
            bool result = VsCameraDLL.VsCamGetFrameSize(hCamera, out width, out height, out stride, out format);
            pixelFormat = (JaldanixPixelFormat)format;
            return result;
        }

        /// <summary>
        /// Unlike Capture, one-shot capture reports only success or failure, as a bool.
        /// </summary>
        public bool CaptureOneShot(JaldanixImageData imageData)
        {
            return VsCameraDLL.VsCamCaptureOneShot(hCamera, imageData.ImageDataPointer);
        }

        public bool CaptureOneShot(IntPtr pImageData)
        {
            return VsCameraDLL.VsCamCaptureOneShot(hCamera, pImageData);
        }

        public bool GetOneShotSize(out int width, out int height, out JaldanixPixelFormat pixelFormat)
        {
            int nStride = 0;
            return GetOneShotSize(out width, out height, out nStride, out pixelFormat);
        }

        public bool GetOneShotSize(out int width, out int height, out int stride,
            out JaldanixPixelFormat pixelFormat)
        {
            int format = 0;
            // Same raw-int pixel format handling as GetSize, but for the one-shot frame.
            bool result = VsCameraDLL.VsCamGetOneShotSize(hCamera, out width, out height, out stride, out format);
            pixelFormat = (JaldanixPixelFormat)format;
            return result;
        }

        /// <summary>
        /// The null check ensures the four relay handlers are attached once, however often the
        /// dialog is shown.
        /// </summary>
        public void ShowSettingDialog()
        {
            if (messageHandleForm == null)
            {
                messageHandleForm = new MessageHandleForm();
                messageHandleForm.OnCloseSettingDialog += new EventHandler(this.messageHandleForm_OnCloseSettingDialog);
                messageHandleForm.PreviewStart += new EventHandler(this.messageHandleForm_PreviewStart);
                messageHandleForm.PreviewUpdate += new EventHandler(this.messageHandleForm_PreviewUpdate);
                messageHandleForm.PreviewTerminate += new EventHandler(this.messageHandleForm_PreviewTerminate);
            }
            // Reading messageHandleForm.Handle creates the form's window if needed; the native
            // dialog reports to that window, and the form raises the events relayed below.
            VsCameraDLL.VsCamShowSettingDialog2(hCamera, messageHandleForm.Handle);
        }

        public bool ShowFormatDialog()
        {
            return VsCameraDLL.VsCamShowFormatDialog(hCamera);
        }

        /// <summary>
        /// min and max are passed by reference, so the native call can both read and overwrite
        /// them.
        /// </summary>
        public bool GetDisplayRange(ref int min, ref int max)
        {
            return VsCameraDLL.VsCamGetDisplayRange(hCamera, ref min, ref max);
        }

        /// <summary>
        /// The area and the three gain values are passed by reference, so the native side can write
        /// results back into them.
        /// </summary>
        public bool AutoWhiteBalance(ref VsRect pArea, ref double valueR, ref double valueG, ref double valueB)
        {
            return VsCameraDLL.VsCamAutoWhiteBalance(hCamera, ref pArea, ref valueR, ref valueG, ref valueB);
        }

        public bool AutoExposure(ref double value)
        {
            return VsCameraDLL.VsCamAutoExposure(hCamera, ref value);
        }

        /// <summary>
        /// The answer comes back through value, which crosses as a 4-byte BOOL as declared on
        /// VsCamIsModifyView.
        /// </summary>
        public bool IsModifyView(ref bool value)
        {
            return VsCameraDLL.VsCamIsModifyView(hCamera, ref value);
        }

        public bool GetPropertyRange(VsCameraPropertyIDs nID, ref double min, ref double max)
        {
            return VsCameraDLL.VsCamGetPropertyRange(hCamera, nID, ref min, ref max);
        }

        public bool GetProperty(VsCameraPropertyIDs nID, out double value)
        {
            return VsCameraDLL.VsCamGetProperty(hCamera, nID, out value);
        }

        public bool SetProperty(VsCameraPropertyIDs nID, double value)
        {
            return VsCameraDLL.VsCamSetProperty(hCamera, nID, value);
        }

        /// <summary>
        /// Unlike Attach, the file name is marshalled as ANSI, not UTF-16; the buffer is freed in
        /// finally after the native result is taken.
        /// </summary>
        public bool LoadParam(String fileName)
        {
            IntPtr ptrFileName = Marshal.StringToHGlobalAnsi(fileName);
            try
            {
                return VsCameraDLL.VsCamLoadParam(hCamera, ptrFileName);
            }
            finally
            {
                Marshal.FreeHGlobal(ptrFileName);
            }
        }

        /// <summary>
        /// Same ANSI marshalling and cleanup as LoadParam.
        /// </summary>
        public bool SaveParam(String fileName)
        {
            IntPtr ptrFileName = Marshal.StringToHGlobalAnsi(fileName);
            try
            {
                return VsCameraDLL.VsCamSaveParam(hCamera, ptrFileName);
            }
            finally
            {
                Marshal.FreeHGlobal(ptrFileName);
            }
        }

        public bool GetFunctionProperty(VsCameraFunctionPropertyIDs nID, out int value)
        {
            return VsCameraDLL.VsCamGetFunctionProperty(hCamera, nID, out value);
        }

        /// <summary>
        /// Fills the native parameter struct. The target brightness is always set. The callback and
        /// its args pointer are set only when CalculatedBrightness has subscribers. Otherwise both
        /// stay zero or null, and pCalculatedBrightnessArgs is not passed on.
        /// </summary>
        public bool AdjustBrightnessByLightness(double targetBrightness, IntPtr pCalculatedBrightnessArgs, bool parallelProc)
        {
            VsCameraDLL.VsCameraAdjustBrightnessByLightnessParameter parameter = new VsCameraDLL.VsCameraAdjustBrightnessByLightnessParameter();
            parameter.TargetBrightness = targetBrightness;

            VsCameraDLL.VsCameraCalculatedBrightnessProc calculatedBrightnessProc = null;

            if (this.calculatedBrightness != null)
            {
                parameter.CalculatedBrightnessProcArgs = pCalculatedBrightnessArgs;
                if (calculatedBrightnessProc == null)
                {
                    // The delegate is marshalled as a function pointer; CalculatedBrightnessPro
                    // turns each native call into a CalculatedBrightness event.
                    calculatedBrightnessProc = new VsCameraDLL.VsCameraCalculatedBrightnessProc(CalculatedBrightnessPro);
                }
                parameter.CalculatedBrightnessProc = calculatedBrightnessProc;
            }

            // parallelProc crosses as a 4-byte BOOL.
            return VsCameraDLL.VsCamAdjustBrightnessByLightness(hCamera, ref parameter, parallelProc);
        }

        /// <summary>
        /// Zeroing hCamera after the native detach makes repeated calls make no further native
        /// call.
        /// </summary>
        private void Detach()
        {
            if (hCamera != IntPtr.Zero)
            {
                VsCameraDLL.VsCamDetachCamera(hCamera);
                hCamera = IntPtr.Zero;
            }
        }

        #region MessageHandleForm

        /// <summary>
        /// Tells the native side the dialog closed before raising CloseSettingDialog, so handlers
        /// run after that notification.
        /// </summary>
        private void messageHandleForm_OnCloseSettingDialog(object sender, EventArgs e)
        {
            VsCameraDLL.VsCamClosedSettingDialog(hCamera);
            if (mCloseSettingDialog != null)
            {
                mCloseSettingDialog(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The three preview relays re-raise with this camera as sender and EventArgs.Empty,
        /// dropping the form's own arguments.
        /// </summary>
        private void messageHandleForm_PreviewStart(object sender, EventArgs e)
        {
            if (mOnCameraPreviewStart != null)
            {
                mOnCameraPreviewStart(this, EventArgs.Empty);
            }
        }

        private void messageHandleForm_PreviewUpdate(object sender, EventArgs e)
        {
            if (mOnCameraPreviewUpdate != null)
            {
                mOnCameraPreviewUpdate(this, EventArgs.Empty);
            }
        }

        private void messageHandleForm_PreviewTerminate(object sender, EventArgs e)
        {
            if (mOnCameraPreviewTerminate != null)
            {
                mOnCameraPreviewTerminate(this, EventArgs.Empty);
            }
        }

        #endregion

        #region AdjustBrightnessByLightness

        /// <summary>
        /// Native callback target: copies the image pointer and brightness out of the by-ref native
        /// struct and pairs them with the args pointer supplied to AdjustBrightnessByLightness.
        /// </summary>
        private void CalculatedBrightnessPro(ref VsCameraDLL.VsCameraCalculatedBrightnessEventArgs _eventArgs, IntPtr _args)
        {
            CalculatedBrightnessEventArgs eventArgs = new CalculatedBrightnessEventArgs(
                _eventArgs.ImageData,
                _eventArgs.Brightness,
                _args);
            // Invoked without a null check; this method is only registered when handlers existed
            // at the time AdjustBrightnessByLightness ran.
            this.calculatedBrightness(this, eventArgs);
        }

        #endregion // AdjustBrightnessByLightness
    }
}
