/*
 * Byte-packed interop record of two pointers, with Circle at offset 0 and Polygon directly after
 * it.
 */
using System.Runtime.InteropServices;
using MiraTo.D2Figure;

namespace MiraTo.Imaging.SeparateCircularFigure
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal unsafe struct JaldanixSeparatedCircularFigure
    {
        public VsCircle* Circle;
        public VsPolygon* Polygon;
    }
}
