/*
 * Sequential interop struct of two doubles, Min then Max, 16 bytes in total.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Profile
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal struct JaldanixFilterProfileResult
    {
        public Double Min;
        public Double Max;
    }
}
