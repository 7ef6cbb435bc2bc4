using System;

namespace MiraTo.Camera
{
    /// <summary>
    /// The program's camera: the camera file given to the constructor, opened by CamInit through
    /// VsCamera. Int results are 1 for success and 0 for failure; CamCapture returns the
    /// VsCaptureResults value.
    /// </summary>
    public class VcamHelperEx : IDisposable
    {
        private readonly string vcamFile;
        private readonly VsCamera camera = new VsCamera();

        public VcamHelperEx(string vcamFile)
        {
            this.vcamFile = vcamFile;
        }

        public VsCamera VsCamera
        {
            get { return this.camera; }
        }

        /// <summary>
        /// Whether the camera can run live.
        /// </summary>
        public bool LiveEnabled
        {
            get
            {
                int value;
                return camera.GetFunctionProperty(VsCameraFunctionPropertyIDs.PossibleToLive, out value) && value != 0;
            }
        }

        public int CamInit()
        {
            return camera.Attach(vcamFile) ? 1 : 0;
        }

        public void CamQuit()
        {
            camera.Dispose();
        }

        public void Dispose()
        {
            camera.Dispose();
        }

        public void StartLive()
        {
            camera.StartLive(null);
        }

        public void StopLive()
        {
            camera.StopLive();
        }

        public int CamGetFrameSize(out int width, out int height, out int stride, out JaldanixPixelFormat pixelFormat)
        {
            return camera.GetSize(out width, out height, out stride, out pixelFormat) ? 1 : 0;
        }

        public void GetFrameSize(out int width, out int height, out int stride, out JaldanixPixelFormat pixelFormat)
        {
            camera.GetSize(out width, out height, out stride, out pixelFormat);
        }

        public bool CamGetOneShotSize(out int width, out int height, out int stride, out JaldanixPixelFormat pixelFormat)
        {
            return camera.GetOneShotSize(out width, out height, out stride, out pixelFormat);
        }

        public int CamCapture(IntPtr pImageData)
        {
            return (int)camera.Capture(pImageData);
        }

        public int CamCaptureOneShot(IntPtr pImageData)
        {
            return camera.CaptureOneShot(pImageData) ? 1 : 0;
        }

        public bool CamGetProperty(VsCameraPropertyIDs id, out double value)
        {
            return camera.GetProperty(id, out value);
        }

        /// <summary>
        /// Shows the camera's format dialog for "Resolution", otherwise its setting dialog; the
        /// window is not used.
        /// </summary>
        public void CamShowControlProperty(IntPtr hWnd, string name)
        {
            if (name == "Resolution")
            {
                camera.ShowFormatDialog();
            }
            else
            {
                camera.ShowSettingDialog();
            }
        }
    }
}
