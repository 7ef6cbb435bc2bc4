/*
 * Byte-packed interop result made of an Int32 Count, followed directly at offset 4 by a pointer to
 * figure records.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.SeparateCircularFigure
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal unsafe struct JaldanixSeparateCircularFigureResult
    {
        public Int32 Count;
        public JaldanixSeparatedCircularFigure *Figures;
    }
}
