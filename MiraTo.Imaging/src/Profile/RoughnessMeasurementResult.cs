/*
 * Read-only view of a packed struct of twelve double roughness values. The struct field is
 * internal, so it can only be filled from within the assembly, and each public property returns
 * one field of it.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Profile
{
    public class RoughnessMeasurementResult
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct JaldanixRoughnessMeasurementResult
        {
            public double Rp;
            public double Rv;
            public double Rz;
            public double Rc;
            public double Rt;
            public double Ra;
            public double Rq;
            public double Rsk;
            public double Rku;
            public double RSm;
            public double Rdq;
            public double RPcPerCm;
        }

        internal JaldanixRoughnessMeasurementResult result = new JaldanixRoughnessMeasurementResult();

        /// <summary>
        /// Clears the whole struct in place, so every value reads 0 until the struct is filled.
        /// </summary>
        public RoughnessMeasurementResult()
        {
            unsafe
            {
                fixed (JaldanixRoughnessMeasurementResult* r = &result)
                {
                    MiraTo.Win32.Kernel32.ZeroMemory((void*)r, (uint)sizeof(JaldanixRoughnessMeasurementResult));
                }
            }
        }
        
        /// <summary>
        /// Getters only: code outside the assembly cannot change any value.
        /// </summary>
        public double Rp { get { return result.Rp; } }
        public double Rv { get { return result.Rv; } }
        public double Rz { get { return result.Rz; } }
        public double Rc { get { return result.Rc; } }
        public double Rt { get { return result.Rt; } }
        public double Ra { get { return result.Ra; } }
        public double Rq { get { return result.Rq; } }
        public double Rsk { get { return result.Rsk; } }
        public double Rku { get { return result.Rku; } }
        public double RSm { get { return result.RSm; } }
        public double Rdq { get { return result.Rdq; } }
        public double RPcPerCm { get { return result.RPcPerCm; } }
    }
}
