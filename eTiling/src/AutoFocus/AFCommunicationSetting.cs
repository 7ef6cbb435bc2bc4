using System;

namespace eTiling.AutoFocus
{
    /// <summary>
    /// 通信設定 Auto Focus
    /// </summary>
    class AFCommunicationSetting
    {
        /// <summary>
        /// 通信ポート番号
        /// </summary>
        public int ComPortNum { get; set; }

        /// <summary>
        /// COM名
        /// </summary>
        public String ComPortName
        {
            get
            {
                // ComPortNum 3 gives "COM3"; no range check is applied.
                return "COM" + ComPortNum.ToString();
            }
        }

        /// <summary>
        /// ボーレート
        /// </summary>
        public Int32? BaudRate { get; set; }

        /// <summary>
        /// 通信タイムアウト[ms]
        /// </summary>
        public int CommunicationTimeout { get; set; } = 1000;

        /// <summary>
        /// Move Abs.のタイムアウト[ms]
        /// </summary>
        public int MoveZTimeout { get; set; } = 5000;

        /// <summary>
        /// S:Cのタイムアウト[ms]
        /// </summary>
        public int AutoFocusTimeout { get; set; } = 5000;

        /// <summary>
        /// S:Cの後に待つ時間[ms]
        /// </summary>
        public int WaitAfterAutoFocus { get; set; }
    }
}
