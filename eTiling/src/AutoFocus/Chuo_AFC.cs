/*
 * Drives a Z-axis autofocus controller over a serial port using a line-based text protocol in
 * which every command and reply ends in CR LF. Connect copies the timeouts from an
 * AFCommunicationSetting, opens the port and keeps it only if a position query succeeds.
 * DoAutoFocus, MoveAbs and GetLocation then reopen the port if it has closed and talk to the
 * controller through SendCommand. SendCommand clears pending input, writes one line and blocks for
 * one reply line, so calls on the same instance must not overlap. Errors inside the command
 * methods are logged and reported as false.
 */
using System;
using System.Globalization;
using System.IO.Ports;
using System.Threading;
using eTiling.Logging;

namespace eTiling.AutoFocus
{
    /// <summary>
    /// Chuouコントローラ制御
    /// </summary>
    class Chuo_AFC : IAutoFocusUnit, IDisposable
    {
        /// <summary>
        /// Only one model value exists; the constructor takes it but its body is empty.
        /// </summary>
        public enum Model
        {
            AFC_6
        }

        /// <summary>
        /// 区切り文字
        /// </summary>
        const String Delimiter = "\r\n";
        /// <summary>
        /// 完了応答
        /// </summary>
        const String ResponseCompleted = "K";
        /// <summary>
        /// 強制停止コマンド
        /// </summary>
        const String CommandTerminate = "Q";

        /// <summary>
        /// オートフォーカスコマンド
        /// </summary>
        const String CommandAutoFocus = "SC0";
        /// <summary>
        /// オートフォーカス応答
        /// </summary>
        const String ResponseAutoFocusCompleted = "J";

        /// <summary>
        /// 現在位置取得コマンド
        /// </summary>
        const String CommandGetZPos = "DP";

        /// <summary>
        /// Z軸移動コマンド（絶対座標）
        /// </summary>
        const String CommandMoveAbs = "G:{0}";
        /// <summary>
        /// Z軸移動応答
        /// </summary>
        const String ResponseMoveAbs = "G";

        /// <summary>
        /// シリアルポート
        /// </summary>
        SerialPort serialPort;

        public Chuo_AFC(Model model)
        {
            // Do Nothing
        }

        /// <summary>
        /// Disposing closes and releases the port through Disconnect, which leaves the field null
        /// so Connect could open it again.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
        }

        /// <summary>
        /// 接続中かどうか
        /// </summary>
        public bool IsConnecting
        {
            get
            {
                // True whenever a port object is held, even if it has since closed; the command
                // methods reopen a closed port themselves.
                return (serialPort != null);
            }
        }

        /// <summary>
        /// AF後に待つ期間のプロパティ [ms]
        /// </summary>
        private int WaitAfterAutoFocut
        {
            get;
            set;
        }

        /// <summary>
        /// AFの前後でZ位置を戻すかどうかのプロパティ
        /// </summary>
        public bool IsAFRecoveryZPos
        {
            // Always true for this controller.
            get { return true; }
        }

        /// <summary>
        /// 通信タイムアウトプロパティ [ms]
        /// </summary>
        private int CommunicationTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// Z軸移動タイムアウトプロパティ [ms]
        /// </summary>
        private int MoveZTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// オートフォーカスタイムアウトプロパティ [ms]
        /// </summary>
        private int AutoFocusTimeout
        {
            get;
            set;
        }


        /// <summary>
        /// 通信設定して AFC について、AFC の機能を利用する前に
        /// 基本情報を設定するための接続処理。
        /// </summary>
        /// <param name="setting">AFCとの通信に必要な情報</param>
        public void Connect(AFCommunicationSetting setting)
        {
            // 接続済みなら処理しない
            if (serialPort != null)
            {
                // An existing connection is kept as is, and the new setting's timeouts are not
                // applied.
                return;
            }

            // Timeouts are copied before opening so the connection test below already uses
            // CommunicationTimeout, which is 1000 ms with default settings.
            CommunicationTimeout = setting.CommunicationTimeout;
            MoveZTimeout = setting.MoveZTimeout;
            AutoFocusTimeout = setting.AutoFocusTimeout;
            WaitAfterAutoFocut = setting.WaitAfterAutoFocus;

            // 接続
            try
            {
                // A null BaudRate falls back to 19200, with 8 data bits, no parity and two stop
                // bits; ComPortName turns port number 3 into COM3.
                serialPort = new SerialPort(setting.ComPortName, setting.BaudRate ?? 19200, Parity.None, 8, StopBits.Two);
                // ReadLine and WriteLine both use this CR LF terminator, so a reply counts as
                // complete only once the controller sends it.
                serialPort.NewLine = Delimiter;
                serialPort.Open();
            }
            catch (Exception error)
            {
                TraceLog.WriteExceptionInfo(error);
                // A failed open leaves no port, so the test below fails at once and IsConnecting
                // stays false.
                serialPort = null;
            }

            // 接続テスト
            if (!GetLocation(out decimal pos))
            {
                // A controller that does not return a parseable position is treated as absent and
                // the port is released.
                Disconnect();
            }
        }

        /// <summary>
        /// 切断
        /// </summary>
        public void Disconnect()
        {
            // Does nothing when already disconnected; otherwise it closes an open port, disposes
            // it and clears the field so Connect can open it again.
            if (serialPort != null)
            {
                if (serialPort.IsOpen)
                {
                    serialPort.Close();
                }

                serialPort.Dispose();
                serialPort = null;
            }
        }

        /// <summary>
        /// AutoFocusカーソルを使用して、ジャストフォーカスを見つける。
        /// </summary>
        /// <returns>処理の成否</returns>
        public bool DoAutoFocus()
        {
            if (serialPort == null)
            {
                return false;
            }

            // 閉じていたら開く
            if (!serialPort.IsOpen)
            {
                // Reopening covers a port that closed after Connect; an error here ends the call
                // with false.
                try
                {
                    serialPort.Open();
                }
                catch (Exception error)
                {
                    TraceLog.WriteExceptionInfo(error);
                    return false;
                }
            }

            // Q is sent first and must be answered with exactly K; otherwise autofocus is not
            // started, and the finally block still sends Q again.
            try
            {
                // 強制停止
                if (SendCommand(CommandTerminate) != ResponseCompleted)
                {
                    return false;
                }

                // The reply waits up to AutoFocusTimeout (5000 ms by default); a timeout throws
                // and the catch below turns it into false.
                String response = SendCommand(CommandAutoFocus, AutoFocusTimeout);
                // The extra wait runs whether or not autofocus succeeded, and only for positive
                // values.
                if (WaitAfterAutoFocut > 0)
                {
                    Thread.Sleep(WaitAfterAutoFocut);
                }
                // Success is any reply beginning with J, so J followed by more text also counts.
                return response.StartsWith(ResponseAutoFocusCompleted);
            }
            catch (Exception error)
            {
                TraceLog.WriteExceptionInfo(error);
                return false;
            }
            finally
            {
                // 強制停止
                try
                {
                    // Q is sent on every exit path, including success; an error here is only
                    // logged so it cannot replace the result already chosen.
                    SendCommand(CommandTerminate);
                }
                catch (Exception error)
                {
                    TraceLog.WriteExceptionInfo(error);
                }
            }
        }

        /// <summary>
        /// Z座標の指定移動
        /// </summary>
        /// <param name="pos">移動先Z座標 [mm]</param>
        /// <returns>処理の成否</returns>
        public bool MoveAbs(decimal pos)
        {
            if (serialPort == null)
            {
                return false;
            }

            // 閉じていたら開く
            if (!serialPort.IsOpen)
            {
                try
                {
                    serialPort.Open();
                }
                catch (Exception error)
                {
                    TraceLog.WriteExceptionInfo(error);
                    return false;
                }
            }

            try
            {
                // 移動
                String command = String.Format(CultureInfo.InvariantCulture, CommandMoveAbs, pos);
                // The command is formatted with the invariant culture, so pos 1.25 is sent as
                // G:1.25 whatever the regional settings; the controller must first acknowledge it
                // with G.
                if (SendCommand(command) != ResponseMoveAbs)
                {
                    return false;
                }

                // 完了応答待機
                // 完了応答は移動後に来るため、SendCommandでは受け取れません。
                // this.serialPort.ReadTimeoutをMoveZTimeoutに変更して応答を待ちます。
                serialPort.ReadTimeout = MoveZTimeout;
                // Blocks until the K line arrives after motion ends; a TimeoutException lands in
                // the catch and yields false. The longer timeout stays set until the next
                // SendCommand replaces it.
                String response = serialPort.ReadLine();
                TraceLog.WriteLine("AF [Receive] " + response);
                // Any reply other than exactly K is treated as a failed move.
                if (response != ResponseCompleted)
                {
                    return false;
                }

                return true;
            }
            catch (Exception error)
            {
                TraceLog.WriteExceptionInfo(error);
                return false;
            }
        }

        /// <summary>
        /// Z座標の現在位置取得
        /// </summary>
        /// <param name="pos">現在位置Z座標 [mm]</param>
        /// <returns>処理の成否</returns>
        public bool GetLocation(out decimal pos)
        {
            // pos is zero on every failure path, including an unparseable reply.
            pos = 0;

            if (serialPort == null)
            {
                return false;
            }

            // 閉じていたら開く
            if (!serialPort.IsOpen)
            {
                try
                {
                    serialPort.Open();
                }
                catch (Exception error)
                {
                    TraceLog.WriteExceptionInfo(error);
                    return false;
                }
            }

            try
            {
                // NumberStyles.Number accepts surrounding whitespace, a leading sign and a decimal
                // point, so a reply of -0.125 yields -0.125; a TryParse failure marks the call
                // failed.
                return Decimal.TryParse(SendCommand(CommandGetZPos), NumberStyles.Number, CultureInfo.InvariantCulture, out pos);
            }
            catch (Exception error)
            {
                TraceLog.WriteExceptionInfo(error);
                return false;
            }
        }

        /// <summary>
        /// コマンド送信
        /// </summary>
        /// <param name="command">送信データ</param>
        /// <returns>受信データ</returns>
        private String SendCommand(String command)
        {
            // 標準のタイムアウトを指定します。
            return SendCommand(command, CommunicationTimeout);
        }

        /// <summary>
        /// コマンド送信
        /// </summary>
        /// <param name="command">送信データ</param>
        /// <param name="timeout">応答タイムアウト</param>
        /// <returns>受信データ</returns>
        private String SendCommand(String command, int timeout)
        {
            // Discarding stale input first keeps a late line, such as a completion reply to an
            // earlier command, from being read as this command's reply.
            serialPort.DiscardInBuffer();
            TraceLog.WriteLine("AF [Send] " + command);
            // WriteLine appends the CR LF NewLine set in Connect.
            serialPort.WriteLine(command);

            // Only the first reply line is returned; ReadLine throws TimeoutException after
            // timeout ms, which the public callers catch.
            serialPort.ReadTimeout = timeout;
            String response = serialPort.ReadLine();
            TraceLog.WriteLine("AF [Receive] " + response);

            return response;
        }
    }
}
