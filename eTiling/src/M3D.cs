/*
 * Sends file paths to an external 3D measurement application using WM_COPYDATA. Each transfer
 * first looks for a running instance that has a main window. If none exists it starts the
 * configured executable, with arguments from the bridge when there are any, and polls until a
 * visible window marked with a property named after the process appears. It then sends the packet
 * synchronously to the process's main window and disposes the packet afterwards. If no instance
 * can be found or started, nothing is sent.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

using Win32API;

namespace eTiling {
    /// <summary>
    /// interaction between eTiling and the 3D measurement application.
    /// </summary>
    internal class M3D {
        /// <summary>
        /// process name of the 3D measurement application.
        /// </summary>
        private const string ProcessName = "3DMeasurement";
        /// <summary>
        /// WM_COPYDATA message.
        /// </summary>
        private const uint WM_COPYDATA = 0x004A;
        /// <summary>
        /// path of the 3D measurement application's executable.
        /// </summary>
        private readonly string m3dPath;
        /// <summary>
        /// May be null; it is used only to supply startup arguments.
        /// </summary>
        private readonly WinROOFBridge winBridge;

        /// <summary>
        /// constructor.
        /// </summary>
        /// <param name="_m3dPath"></param>
        /// <param name="_winBridge"></param>
        public M3D(string _m3dPath, WinROOFBridge _winBridge) {
            m3dPath = _m3dPath;
            winBridge = _winBridge;
        }

        /// <summary>
        /// transfer 3d data to the 3D measurement application.
        /// </summary>
        /// <param name="strSendFilePath"></param>
        public void Transfer3DDataFile(string strSendFilePath) {
            // A null process means nothing is running and nothing could be started, so the call
            // returns silently.
            Process process_ = StartupProcess();
            if (process_ == null) return;
            // SendMessage returns only after the target window has handled the message, so
            // disposing the packet when the using block ends happens after delivery.
            using (FileOpenPacket packet_ = new FileOpenPacket(strSendFilePath)) {
                Transfer(packet_, process_);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="strTdvFilePath"></param>
        public void TransferTdvData(string strTdvFilePath) {
            Process process_ = StartupProcess();
            if (process_ == null) return;
            using (TdvTransferPacket packet_ = new TdvTransferPacket(strTdvFilePath)) {
                Transfer(packet_, process_);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private Process StartupProcess() {
            Process process_ = null;
            // Processes without a main window are skipped; if several instances qualify, the last
            // one enumerated is used.
            foreach (Process p in Process.GetProcesses()) {
                if (p.ProcessName != M3D.ProcessName || p.MainWindowHandle == System.IntPtr.Zero)
                    continue;
                process_ = p;
            }
            if (process_ == null) {
                if (File.Exists(m3dPath)) {
                    // No bridge, or empty arguments, starts the executable without arguments.
                    string args = winBridge == null ? null : winBridge.CommandArgsTo3DMeasurement;
                    if (string.IsNullOrEmpty(args)) {
                        process_ = Process.Start(m3dPath);
                    } else {
                        process_ = Process.Start(m3dPath, args);
                    }
                    // Waits until the new process's message loop is idle before polling for its
                    // window.
                    process_.WaitForInputIdle();
                    Stopwatch stopwatch_ = new Stopwatch();
                    stopwatch_.Start();
                    // Polls every 500 ms for up to 20000 ms, about 40 tries; it returns null if
                    // the process exits, and once the time is up the process is returned anyway.
                    do {
                        if (new D3MWindowGetter().FindWindow(process_.Id) != System.IntPtr.Zero) {
                            break;
                        }
                        Thread.Sleep(500);
                        if (process_.HasExited) {
                            return null;
                        }
                    } while (stopwatch_.ElapsedMilliseconds < 20000);
                }
                else {
                    return null;
                }
            }
            return process_;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="packet"></param>
        /// <param name="m3dProcess"></param>
        private void Transfer(DataTransferPacket packet, Process m3dProcess) {
            // wParam is zero and packet.Pointer is passed as lParam, which for WM_COPYDATA must
            // point to a COPYDATASTRUCT; the main window handle is used, not the one found by
            // D3MWindowGetter.
            USER32.SendMessage(m3dProcess.MainWindowHandle, WM_COPYDATA, System.IntPtr.Zero, packet.Pointer);
        }


        /// <summary>
        /// 
        /// </summary>
        private class D3MWindowGetter {
            /// <summary>
            /// 
            /// </summary>
            private System.IntPtr hD3Wnd = System.IntPtr.Zero;

            /// <summary>
            /// Search for window from its process id.
            /// </summary>
            /// <param name="m3DProcessId"></param>
            /// <returns></returns>
            public nint FindWindow(int m3DProcessId) {
                // The process id travels to EnumWindowsCallback through lParam.
                IntPtr lParam = new IntPtr(m3DProcessId);
                // Reset so that a failed search returns IntPtr.Zero rather than an earlier result.
                hD3Wnd = System.IntPtr.Zero;
                // EnumWindows runs the callback for every top-level window before returning, so
                // hD3Wnd is final by the next line.
                USER32.EnumWindows(new USER32.EnumWindowsProc(EnumWindowsCallback), lParam);
                return hD3Wnd;
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="_hwnd">window handle</param>
            /// <param name="_lParam">process id.</param>
            /// <returns></returns>
            public bool EnumWindowsCallback(System.IntPtr _hwnd, System.IntPtr _lParam) {
                // A window qualifies only if it carries a property named after ProcessName,
                // belongs to the given process and is visible; returning false stops the
                // enumeration at the first match.
                if (USER32.GetProp(_hwnd, M3D.ProcessName) != System.IntPtr.Zero) {
                    int id;
                    USER32.GetWindowThreadProcessId(_hwnd, out id);
                    if (id == _lParam.ToInt32() && USER32.IsWindowVisible(_hwnd)) {
                        hD3Wnd = _hwnd;
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
