/*
 * Turns an ApplicationExecuterData into a packed, Unicode struct of unmanaged pointers for native
 * calls. The constructor copies each non-null string into HGlobal memory as UTF-16 and copies the
 * window handle as it is. Dispose frees those blocks. The struct holds the only reference to that
 * memory, so the object must be disposed when it is no longer needed.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Iac
{
    internal class InternalApplicationExecuterData : IDisposable
    {

        /// <summary>
        /// Sequential layout with Pack = 1 fixes the field order and spacing that the native side
        /// reads. All five fields are pointer-sized, so reordering them changes which string the
        /// native code sees.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        internal struct JaldanixExecuterApplicationData
        {
            public IntPtr ApplicationPath;
            public IntPtr CommandArgs;
            public IntPtr ClassName;
            public IntPtr PropName;
            public IntPtr RemoveHWND;
        }

        #region フィールド

        //内部構造体
        internal JaldanixExecuterApplicationData data = new JaldanixExecuterApplicationData();

        #endregion

        #region コンストラクタ

        //コンストラクタ
        public unsafe InternalApplicationExecuterData(
            ApplicationExecuterData appExecData)
        {

            //フィールド値取得
            string AppPath = appExecData.ApplicationPath;
            string CmdArgs = appExecData.CommandArgs;
            string ClassName = appExecData.ClassName;
            string PropName = appExecData.PropName;

            // data is a field of a heap object, so it must be pinned with fixed before its address
            // can be passed to ZeroMemory. Clearing it leaves the pointer for every null string at
            // IntPtr.Zero, which Dispose checks.
            fixed (JaldanixExecuterApplicationData* p2 = &data)
            {
                MiraTo.Win32.Kernel32.ZeroMemory(p2, (uint)sizeof(JaldanixExecuterApplicationData));
            }

            if (AppPath != null)
            {
                this.data.ApplicationPath = Marshal.StringToHGlobalUni(AppPath);
            }
            if (CmdArgs != null)
            {
                this.data.CommandArgs = Marshal.StringToHGlobalUni(CmdArgs);
            }
            if (ClassName != null)
            {
                this.data.ClassName = Marshal.StringToHGlobalUni(ClassName);
            }
            if (PropName != null)
            {
                this.data.PropName = Marshal.StringToHGlobalUni(PropName);
            }
            this.data.RemoveHWND = appExecData.RemoveHWnd;
        }
        #endregion
        public void Dispose()
        {
            // Only non-zero pointers are freed, matching the strings that were actually allocated.
            // FreeHGlobal is the release call that pairs with StringToHGlobalUni.
            if (this.data.ApplicationPath != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(this.data.ApplicationPath);
            }
            if (this.data.CommandArgs != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(this.data.CommandArgs);
            }
            if (this.data.ClassName != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(this.data.ClassName);
            }
            if (this.data.PropName != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(this.data.PropName);
            }
        }
    }
}
