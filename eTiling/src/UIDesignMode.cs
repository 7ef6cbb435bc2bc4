/*
 * Reports whether code runs inside a form designer, checking the license usage mode first and then
 * the host process name, and caches the answer after the first read.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace eTiling
{
    static class UIDesignMode
    {
        /// <summary>
        /// -1 means not checked yet, 1 means design mode, and 0 means normal run.
        /// </summary>
        static int isDebugMode = -1;
        public static bool IsDesignMode
        {
            get
            {
                if (isDebugMode == -1)
                {
                    if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                    {
                        isDebugMode = 1;
                        return true;
                    }
                    // The Process object is disposed once its name has been read.
                    using (Process p = Process.GetCurrentProcess())
                    {
                        isDebugMode = p.ProcessName.Equals("DEVENV", StringComparison.OrdinalIgnoreCase) || p.ProcessName.Equals("XDesProc", StringComparison.OrdinalIgnoreCase) ? 1 : 0;
                    }
                }
                return isDebugMode == 1;
            }
        }
    }
}
