/*
 * Parameter block for a median profile filter: a section value and an edge flag in a packed struct
 * that native code reads.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Profile
{
    public class MedianProfileFilterParameter : IProfileFilterParameter
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct JaldanixFilterProfileMedianParameter
        {
            public uint Section;
            public bool IsEdge;
        }

        internal JaldanixFilterProfileMedianParameter parameter;

        /// <summary>
        /// Section keeps its default of 0.
        /// </summary>
        public MedianProfileFilterParameter()
        {
            parameter.IsEdge = false;
        }
        /// <summary>
        /// Sets both values through the properties, which write straight into the struct.
        /// </summary>
        public MedianProfileFilterParameter(uint seciton, Boolean edge)
        {
            Section = seciton;
            IsEdge = edge;
        }

        public uint Section
        {
            get
            {
                return parameter.Section;
            }
            set
            {
                parameter.Section = value;
            }
        }

        public bool IsEdge
        {
            get
            {
                return parameter.IsEdge;
            }
            set
            {
                parameter.IsEdge = value;
            }
        }
    }
}
