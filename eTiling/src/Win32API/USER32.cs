// user32 of the maker's wrapper library, done in managed code with Windows Forms (there is no
// user32 here). Windows are the controls of this process; painting and messages go through
// Mono's own window driver (internal XplatUI), reached by reflection.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Win32API
{
    public abstract class USER32
    {
        public const int WM_PAINT = 0x000F;
        public const int WM_VSCROLL = 0x0115;
        public const int WM_REFLECT = 0x2000;
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_LBUTTONUP = 0x0202;
        public const int WM_NCLBUTTONDOWN = 0x00A1;
        public const int WM_NCLBUTTONUP = 0x00A2;
        public const int GWL_STYLE = -16;
        public const int TBS_FIXEDLENGTH = 0x0040;
        public const int TB_ENDTRACK = 8;
        private const uint TBM_GETTHUMBRECT = 0x0419;
        private const uint TBM_GETCHANNELRECT = 0x041A;
        private const uint TBM_SETTHUMBLENGTH = 0x041B;
        private const uint TBM_GETTHUMBLENGTH = 0x041C;
        public const int SM_CYCAPTION = 4;
        public const int SM_CXHSCROLL = 21;
        public const int SM_CXSIZEFRAME = 32;
        public const int SM_CYSIZEFRAME = 33;
        public const int SM_CXPADDEDBORDER = 92;

        public enum PeekMsgOption { PM_REMOVE = 1 }

        public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT { public int x, y; }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT { public int left, top, right, bottom; }

        [StructLayout(LayoutKind.Sequential)]
        public struct PAINTSTRUCT
        {
            public IntPtr hdc;
            public bool fErase;
            public RECT rcPaint;
            public bool fRestore, fIncUpdate;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] rgbReserved;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MSG
        {
            public IntPtr hwnd;
            public uint message;
            public IntPtr wParam, lParam;
            public uint time;
            public POINT pt;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        /// <summary>
        /// Whether a non-zero WParam of WM_PAINT is a DC to paint into. Mono's window driver
        /// leaves in WParam of WM_PAINT what an earlier message put there, so it never is here.
        /// </summary>
        public static readonly bool PaintWParamIsDC = false;

        private static readonly Type xplatUI = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
        private static readonly Dictionary<IntPtr, object> paints = new Dictionary<IntPtr, object>();
        private static readonly Dictionary<Tuple<IntPtr, int>, int> windowLongs = new Dictionary<Tuple<IntPtr, int>, int>();
        private static readonly Dictionary<IntPtr, int> thumbLengths = new Dictionary<IntPtr, int>();

        protected USER32()
        {
        }

        /// <summary>
        /// Starts painting as the window's own WM_PAINT handling does, which also validates the
        /// area. The DC draws on a bitmap of the client size (libgdiplus makes a Graphics from
        /// the DC of a bitmap only), which EndPaint puts on the window.
        /// </summary>
        public static IntPtr BeginPaint(IntPtr hWnd, ref PAINTSTRUCT ps)
        {
            object[] args = { Message.Create(hWnd, WM_PAINT, IntPtr.Zero, IntPtr.Zero), hWnd, true };
            PaintEventArgs e = (PaintEventArgs)xplatUI.GetMethod("PaintEventStart",
                BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);
            Size size = Control.FromHandle(hWnd).ClientSize;
            Bitmap buffer = new Bitmap(Math.Max(size.Width, 1), Math.Max(size.Height, 1));
            Graphics g = Graphics.FromImage(buffer);
            ps.hdc = g.GetHdc();
            ps.rcPaint = new RECT { left = e.ClipRectangle.Left, top = e.ClipRectangle.Top, right = e.ClipRectangle.Right,
                bottom = e.ClipRectangle.Bottom };
            lock (paints)
            {
                paints[ps.hdc] = new object[] { args[0], e, g, buffer };
            }
            return ps.hdc;
        }

        public static bool EndPaint(IntPtr hWnd, ref PAINTSTRUCT ps)
        {
            object[] paint;
            lock (paints)
            {
                paint = (object[])paints[ps.hdc];
                paints.Remove(ps.hdc);
            }
            PaintEventArgs e = (PaintEventArgs)paint[1];
            Graphics g = (Graphics)paint[2];
            Bitmap buffer = (Bitmap)paint[3];
            g.ReleaseHdc(ps.hdc);
            g.Dispose();
            GDI32.Forget(ps.hdc);
            e.Graphics.DrawImageUnscaled(buffer, 0, 0);
            buffer.Dispose();
            xplatUI.GetMethod("PaintEventEnd", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null,
                new object[] { paint[0], hWnd, true, e });
            return true;
        }

        /// <summary>The DC of a window, or of the screen for IntPtr.Zero.</summary>
        public static IntPtr GetDC(IntPtr hWnd)
        {
            Graphics g = hWnd == IntPtr.Zero ? Graphics.FromHwnd(IntPtr.Zero) : Control.FromHandle(hWnd).CreateGraphics();
            IntPtr hdc = g.GetHdc();
            lock (paints)
            {
                paints[hdc] = g;
            }
            return hdc;
        }

        public static int ReleaseDC(IntPtr hWnd, IntPtr hDC)
        {
            Graphics g;
            lock (paints)
            {
                g = (Graphics)paints[hDC];
                paints.Remove(hDC);
            }
            g.ReleaseHdc(hDC);
            g.Dispose();
            GDI32.Forget(hDC);
            return 1;
        }

        /// <summary>Sizes of the window frame as Windows Forms reports them; 0 for other indexes.</summary>
        public static int GetSystemMetrics(int index)
        {
            switch (index)
            {
                case SM_CYCAPTION: return SystemInformation.CaptionHeight;
                case SM_CXHSCROLL: return SystemInformation.HorizontalScrollBarArrowWidth;
                case SM_CXSIZEFRAME: return SystemInformation.FrameBorderSize.Width;
                case SM_CYSIZEFRAME: return SystemInformation.FrameBorderSize.Height;
                default: return 0;
            }
        }

        public static int GetSystemMetricsForDpi(int index, uint dpi)
        {
            return (int)Math.Round(GetSystemMetrics(index) * dpi / 96.0);
        }

        /// <summary>
        /// The trackbar messages TBM_GETTHUMBRECT, TBM_GETCHANNELRECT, TBM_SETTHUMBLENGTH and
        /// TBM_GETTHUMBLENGTH, which Mono's TrackBar does not know, are answered here; the others
        /// go to the window.
        /// </summary>
        public static IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            TrackBar bar = Control.FromHandle(hWnd) as TrackBar;
            if (bar != null && msg >= TBM_GETTHUMBRECT && msg <= TBM_GETTHUMBLENGTH)
            {
                return TrackBarMessage(bar, msg, wParam, lParam);
            }
            Type msgType = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
            MethodInfo send = xplatUI.GetMethod("SendMessage", BindingFlags.Static | BindingFlags.NonPublic, null,
                new[] { typeof(IntPtr), msgType, typeof(IntPtr), typeof(IntPtr) }, null);
            return (IntPtr)send.Invoke(null, new object[] { hWnd, Enum.ToObject(msgType, (int)msg), wParam, lParam });
        }

        /// <summary>
        /// Geometry as comctl32 lays out a trackbar: the thumb 19 pixels long unless set, 2 pixels
        /// in from the top (left), half its length wide, moving over the channel, which is 4
        /// pixels thick, a quarter thumb length plus 3 in from the edges. A vertical bar has its
        /// minimum at the bottom and reports its channel transposed, as comctl32 does.
        /// </summary>
        private static IntPtr TrackBarMessage(TrackBar bar, uint msg, IntPtr wParam, IntPtr lParam)
        {
            int length;
            lock (thumbLengths)
            {
                if (msg == TBM_SETTHUMBLENGTH)
                {
                    thumbLengths[bar.Handle] = wParam.ToInt32();
                    bar.Invalidate();
                    return IntPtr.Zero;
                }
                if (!thumbLengths.TryGetValue(bar.Handle, out length))
                {
                    length = 19;
                }
            }
            if (msg == TBM_GETTHUMBLENGTH)
            {
                return new IntPtr(length);
            }
            bool vertical = bar.Orientation == Orientation.Vertical;
            int size = vertical ? bar.ClientSize.Height : bar.ClientSize.Width;
            int edge = length / 4 + 3, width = length / 2 | 1, range = Math.Max(bar.Maximum - bar.Minimum, 1);
            int offset = (size - 2 * edge - width) * (vertical ? bar.Maximum - bar.Value : bar.Value - bar.Minimum) / range;
            RECT r = msg == TBM_GETCHANNELRECT ? new RECT { left = edge, top = edge, right = size - edge, bottom = edge + 4 }
                : !vertical ? new RECT { left = edge + offset, top = 2, right = edge + offset + width, bottom = 2 + length }
                : new RECT { left = 2, top = edge + offset, right = 2 + length, bottom = edge + offset + width };
            Marshal.StructureToPtr(r, lParam, false);
            return IntPtr.Zero;
        }

        /// <summary>Styles are those the control was created with, changed by SetWindowLong.</summary>
        public static int GetWindowLong(IntPtr hWnd, int index)
        {
            int value;
            lock (windowLongs)
            {
                if (windowLongs.TryGetValue(Tuple.Create(hWnd, index), out value))
                {
                    return value;
                }
            }
            CreateParams cp = (CreateParams)typeof(Control).GetProperty("CreateParams",
                BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Control.FromHandle(hWnd), null);
            return index == GWL_STYLE ? cp.Style : index == -20 ? cp.ExStyle : 0;
        }

        public static int SetWindowLong(IntPtr hWnd, int index, int value)
        {
            int old = GetWindowLong(hWnd, index);
            lock (windowLongs)
            {
                windowLongs[Tuple.Create(hWnd, index)] = value;
            }
            return old;
        }

        /// <summary>A monitor is numbered from 1 in Screen.AllScreens; flag 0 gives 0 off-screen,
        /// otherwise the primary monitor.</summary>
        public static IntPtr MonitorFromPoint(POINT pt, int flags)
        {
            int i = Array.FindIndex(Screen.AllScreens, s => s.Bounds.Contains(pt.x, pt.y));
            return new IntPtr(i >= 0 ? i + 1 : flags == 0 ? 0 : Array.IndexOf(Screen.AllScreens, Screen.PrimaryScreen) + 1);
        }

        public static bool GetClientRect(IntPtr hWnd, ref RECT rect)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
            {
                return false;
            }
            rect = new RECT { right = control.ClientSize.Width, bottom = control.ClientSize.Height };
            return true;
        }

        /// <summary>Only GW_CHILD (5): the first child control.</summary>
        public static IntPtr GetWindow(IntPtr hWnd, uint cmd)
        {
            Control control = Control.FromHandle(hWnd);
            return cmd == 5 && control != null && control.Controls.Count > 0 ? control.Controls[0].Handle : IntPtr.Zero;
        }

        /// <summary>Moves, sizes, shows or hides the control (SWP_NOSIZE, NOMOVE, SHOWWINDOW, HIDEWINDOW).</summary>
        public static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
            {
                return false;
            }
            BoundsSpecified specified = ((flags & 2) == 0 ? BoundsSpecified.Location : 0) | ((flags & 1) == 0 ? BoundsSpecified.Size : 0);
            control.SetBounds(x, y, cx, cy, specified);
            if ((flags & 0x40) != 0)
            {
                control.Show();
            }
            if ((flags & 0x80) != 0)
            {
                control.Hide();
            }
            return true;
        }

        /// <summary>
        /// Mono's message queue does not filter by message, so with PM_REMOVE the pending
        /// messages are all processed here and none is returned.
        /// </summary>
        public static bool PeekMessage(ref MSG msg, int hWnd, uint filterMin, uint filterMax, PeekMsgOption option)
        {
            if (option == PeekMsgOption.PM_REMOVE)
            {
                Application.DoEvents();
            }
            return false;
        }

        public static IntPtr DispatchMessage(ref MSG msg)
        {
            return SendMessage(msg.hwnd, msg.message, msg.wParam, msg.lParam);
        }

        /// <summary>The top-level windows are the open forms.</summary>
        public static bool EnumWindows(EnumWindowsProc callback, IntPtr lParam)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (!callback(form.Handle, lParam))
                {
                    break;
                }
            }
            return true;
        }

        public static int GetWindowThreadProcessId(IntPtr hWnd, out int processId)
        {
            processId = Process.GetCurrentProcess().Id;
            return System.Threading.Thread.CurrentThread.ManagedThreadId;
        }

        public static bool IsWindowVisible(IntPtr hWnd)
        {
            Control control = Control.FromHandle(hWnd);
            return control != null && control.Visible;
        }

        /// <summary>No window properties are set in this process.</summary>
        public static IntPtr GetProp(IntPtr hWnd, string name)
        {
            return IntPtr.Zero;
        }
    }

    /// <summary>Window messages under their own class name.</summary>
    public abstract class User32
    {
        protected User32()
        {
        }

        public static class WindowMessage
        {
            public const int WM_HSCROLL = 0x0114;
            public const int WM_VSCROLL = 0x0115;
        }
    }
}
