/*
 * Shares one 3D mouse among listeners through static state tied to a single window. Initialize is
 * called with the window; the driver is created once the window's handle exists and disposed when
 * that handle is destroyed. Each window message is offered to the driver, and a recognised event
 * goes to the listeners, newest first, until one of them handles it. Instances only add and remove
 * their own listener.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace eTiling.OperationDevice.D3connexion
{
    /// <summary>3Dマウスデバイスからイベントを取得し、登録リスナーへ通知します。</summary>
    internal class D3connexion3DMouseWatcher : IDisposable
    {
        /// <summary>3Dマウスデバイスです。ドライバを初期化できなかった場合はnullです。</summary>
        private static D3connexion3DMouse mouse = null;

        private static ID3connexion3DMouseWindow window;

        /// <summary>
        /// A single event buffer is reused for every message, and listeners receive it by
        /// reference.
        /// </summary>
        private static D3xMouseEvent mouseEvent = new D3xMouseEvent();

        private static List<ID3connexion3DMouseListener> listeners = new List<ID3connexion3DMouseListener>();

        private ID3connexion3DMouseListener listener;

        public static void Initialize(ID3connexion3DMouseWindow window)
        {
            // Throws only when a mouse already exists; after a failed creation mouse is still
            // null, so this check passes again.
            if (mouse != null) throw new InvalidOperationException();
            D3connexion3DMouseWatcher.window = window;
            if (D3connexion3DMouseWatcher.window.Handle != IntPtr.Zero)
            {
                Initialize();
                return;
            }

            // ハンドルが生成されるのを待って初期化する
            D3connexion3DMouseWatcher.window.HandleCreated += (object s, EventArgs e) => Initialize();
        }

        public D3connexion3DMouseWatcher(ID3connexion3DMouseListener listener)
        {
            this.listener = listener;
            // Inserting at the front makes the newest watcher's listener the first to be offered
            // each event.
            listeners.Insert(0, this.listener); // 生成された順番の逆順で通知される。
        }

        public void Dispose()
        {
            listeners.Remove(listener);
        }

        public static bool Initialized { get { return (mouse != null); } }

        public bool IsConnecting
        {
            get { return (mouse != null && mouse.IsConnecting); }
        }

        /// <summary>
        /// Requires a created mouse; while mouse is null this throws NullReferenceException, and so
        /// does InitializeAxisState.
        /// </summary>
        public D3xMouseDeviceInformation DeviceInformation { get { return mouse.DeviceInformation; } }

        internal static D3connexion3DMouse MouseInstance { get { return mouse; } }


        private static void Initialize()
        {
            try
            {
                mouse = D3connexion3DMouseFactory.Create(window.Handle);
            }
            catch
            {
                // Creation failures are swallowed: mouse stays null, Initialized is false, and no
                // window handlers are attached.
                return;
            }

            // ウィンドウハンドルが破棄されたらドライバを終了する
            window.HandleDestroyed += (object sender, EventArgs e) =>
            {
                if (mouse != null)
                {
                    mouse.Dispose();
                    mouse = null;
                }
            };

            window.WindowMessage += new WndProcEventHandler(window_WindowMessage);
        }

        private static void window_WindowMessage(ref Message m)
        {
            if (mouse == null) return;

            if (mouse.GetEvent(m.Msg, m.WParam, m.LParam, ref mouseEvent))
            {
                foreach (ID3connexion3DMouseListener l in listeners)
                {
                    // The first listener that returns true sets the message result to 1, and later
                    // listeners do not see the event.
                    if (l.Proc(ref mouseEvent))
                    {
                        m.Result = (IntPtr)1;
                        break;
                    }
                }
            }
        }

        public void InitializeAxisState(D3xMouseAxesState axesState)
        {
            mouse.AxesState = axesState;
        }
    }
}
