using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;

namespace MiraTo.Stage
{
    /// <summary>
    /// Pack = 1 with fixed-width fields so the layout matches the native serial library exactly; do
    /// not reorder or resize fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct StageCommunicationParameter
    {
        /// <summary>COM 포트 번호(io.dll과 연동)</summary>
        public Int16 ComNo;
        /// <summary>보레이트</summary>
        public Int16 BaudRate;
        /// <summary>패리티 비트(0-None, 1-Odd, 2-Even,)</summary>
        public Int16 Parity;
        /// <summary>데이터 비트</summary>
        public Int16 BitLength;
        /// <summary>스톱 비트(0-1, 1-1.5, 2-2)</summary>
        public Int16 Stopbit;
        /// <summary>통신 흐름(0-No flow, 1-Hardware, 2-XonXoff)</summary>
        public Int16 Flow;
        /// <summary>구분 문자(SS-200 계열은 13)</summary>
        public Int16 Delimit;
        /// <summary>타임아웃</summary>
        public Int32 Timeout;
    }
}
