/*
 * Controls an autofocus unit over a serial port with a line-based text protocol: each command and
 * each reply is one line ending in CR LF. Connect opens the port, and whether the port object
 * exists is the only connection state. Each operation checks that state, sends one command through
 * SendCommand, reads one reply line through ReceiveMessage with a 5-second timeout, and turns any
 * exception into false. The Model given to the constructor chooses how move targets are formatted
 * and how position replies are parsed. Calls made before a successful Connect return false without
 * touching the port.
 */
using System;
using System.Globalization;
using System.IO.Ports;

namespace eTiling.AutoFocus
{
    internal class Flovel_VP : IAutoFocusUnit
    {
        /// <summary>
        /// Every command ends with this, and ReceiveMessage reads up to it, so each reply arrives
        /// as one line with the terminator already removed.
        /// </summary>
        private const string Delimiter = "\r\n";

        private const string CommandAutoFocus = "#AF";
        private const string CommandMoveAbs = "#MVA";
        /// <summary>
        /// Replies are compared whole against this text, so any extra characters make DoAutoFocus
        /// and MoveAbs return false.
        /// </summary>
        private const string ReceiveOK = "#EXS-00";
        private const string CommandGetZPos = "#RP";
        private const string ReceiveGetZPos = "#PD ";
        private const string ReceiveGetZPos_VP5 = "#RP ";
        /// <summary>
        /// In milliseconds; a reply slower than this makes ReadLine throw, and the callers turn
        /// that into false.
        /// </summary>
        private const int ReceiveTimeout = 5000;

        private SerialPort serialPort;
        private readonly Model model;

        public Flovel_VP(Model model)
        {
            this.model = model;
        }

        public void Dispose()
        {
            Disconnect();
        }

        public bool IsConnecting => serialPort != null;
        public bool IsAFRecoveryZPos => false;

        public void Connect(AFCommunicationSetting setting)
        {
            // A port that is already open is kept, and the new setting is ignored.
            if (serialPort != null)
            {
                return;
            }
            try
            {
                // A null BaudRate falls back to 9600; framing is fixed at 8 data bits, no parity
                // and one stop bit.
                serialPort = new SerialPort(setting.ComPortName, setting.BaudRate ?? 9600, Parity.None, 8, StopBits.One);
                serialPort.Open();
            }
            catch
            {
                // Open failures are swallowed, so callers see them only as IsConnecting staying
                // false.
                serialPort = null;
            }
        }

        public void Disconnect()
        {
            if (serialPort == null)
            {
                return;
            }
            // The field is cleared afterwards, so a second Disconnect, including one through
            // Dispose, does nothing.
            serialPort.Close();
            serialPort = null;
        }

        public bool DoAutoFocus()
        {
            if (IsConnecting == false)
            {
                return false;
            }
            try
            {
                SendCommand(CommandAutoFocus);
                return ReceiveMessage() == ReceiveOK;
            }
            catch
            {
                return false;
            }
        }

        public bool MoveAbs(decimal pos)
        {
            if (IsConnecting == false)
            {
                return false;
            }
            try
            {
                string sign = "+";
                if (pos < 0)
                {
                    sign = "-";
                }

                string command;
                // VP_1 sends the integer part after a cast and VP_5 sends the full decimal, e.g.
                // 12.7 becomes "+12" or "+12.7" and -3.5 becomes "-3" or "-3.5".
                switch (model)
                {
                    case Model.VP_1:
                        command = $"{CommandMoveAbs} {sign}{(Int32)Math.Abs(pos)}";
                        break;
                    case Model.VP_5:
                    default:
                        command = $"{CommandMoveAbs} {sign}{Math.Abs(pos).ToString(CultureInfo.InvariantCulture)}";
                        break;
                }

                SendCommand(command);
                return ReceiveMessage() == ReceiveOK;
            }
            catch
            {
                return false;
            }
        }

        public bool GetLocation(out decimal pos)
        {
            pos = default;

            if (IsConnecting == false)
            {
                return false;
            }
            try
            {
                SendCommand(CommandGetZPos);
                string messageString = ReceiveMessage();
                switch (model)
                {
                    case Model.VP_1:
                        // For a reply of "#PD 1234" the prefix is removed and 1234 is parsed; when
                        // parsing fails, intPos is 0, so pos becomes 0 and false is returned.
                        bool parsed = Int32.TryParse(messageString.Replace(ReceiveGetZPos, ""), out var intPos);
                        pos = intPos;
                        return parsed;
                    case Model.VP_5:
                    default:
                        // Invariant culture keeps the period as the decimal point whatever the
                        // machine locale is.
                        return decimal.TryParse(messageString.Replace(ReceiveGetZPos_VP5, ""), NumberStyles.Number, CultureInfo.InvariantCulture, out pos);
                }
            }
            catch
            {
                return false;
            }
        }

        #region Private Method

        private void SendCommand(String _command)
        {
            // Write sends the command with the delimiter as its only terminator.
            serialPort.Write(_command + Delimiter);
        }

        private String ReceiveMessage()
        {
            // These are set before every read, so they apply even if nothing else set up the port.
            serialPort.NewLine = Delimiter;
            serialPort.ReadTimeout = ReceiveTimeout;
            return serialPort.ReadLine();
        }

        #endregion

        public enum Model
        {
            VP_1,
            VP_5
        }
    }
}
