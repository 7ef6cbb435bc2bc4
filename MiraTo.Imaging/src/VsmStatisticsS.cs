/*
 * Computes the min, max, total, average, variance and standard deviation of a double array through
 * VSMath.dll, and keeps the last result for read-only properties.
 */
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging
{
    public class VsmStatisticsS
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct _VsmStatistics
        {
            public double Min;
            public double Max;
            public double Total;
            public double Average;
            public double Variance;
            public double StandardDeviation;
        }



        [DllImport("VSMath.dll", EntryPoint = "VsmCalcStatisticsSD")]
        private static extern void VsmCalcStatisticsSD(
            double[] pData,
            Int32 iCount,
            ref _VsmStatistics pStatistics
            );

        private _VsmStatistics stat = new _VsmStatistics();

        /// <summary>
        /// Clears the struct so every statistic reads 0 before the first Calc.
        /// </summary>
        public VsmStatisticsS()
        {
            unsafe
            {
                fixed (_VsmStatistics* r = &stat)
                {
                    MiraTo.Win32.Kernel32.ZeroMemory((void*)r, (uint)sizeof(_VsmStatistics));
                }
            }
        }
        
        public double Min { get { return stat.Min; } }
        public double Max { get { return stat.Max; } }
        public double Total { get { return stat.Total; } }
        public double Average { get { return stat.Average; } }
        public double Variance { get { return stat.Variance; } }
        public double StandardDeviation { get { return stat.StandardDeviation; } }
        /// <summary>
        /// Write-only and internal, so code in the assembly can replace the stored result.
        /// </summary>
        internal _VsmStatistics Statistics { set { stat = value; } }

        public void Calc(double[] datas)
        {
            // The array is passed together with its length. A null array throws
            // NullReferenceException on Length before any native call, and each call overwrites
            // the previous result.
            VsmCalcStatisticsSD(datas, datas.Length, ref stat);
        }
    }
}
