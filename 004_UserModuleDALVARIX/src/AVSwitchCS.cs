/*
 * Turns the module's requests into ASCII command lines and queues each one in a MessageHandler,
 * together with a tag and a 3000 ms timeout. The handler's MessageReadyEvent hands released items
 * to SendMessage, which writes to TCP once a client exists and otherwise to the serial TX
 * delegate. Incoming text, from TCP or from SetSerialRx, is buffered until CR LF. Each "NAME
 * OUTPUT VALUE" line goes to the matching feedback delegate, and a line that matches the current
 * tag marks that message processed. Lock order is _rxLock, then _queueLock.
 */
using System.Text;
using Crestron.SimplSharp;
using J_Debug;
using J_MessageHandler;
using J_Networking;

namespace Rebrand_CS
{
    public delegate void SerialOutputDelegate(SimplSharpString text);
    public delegate void StateOutputDelegate(ushort state);
    public delegate void OutputValueDelegate(ushort output, ushort value);

    /// <summary>
    /// The C# half of the DALVARIX module. Each command goes to the switch as an ASCII line ending
    /// CR LF, one at a time through a MessageHandler, over TCP or the module's serial joins; each
    /// answer line the switch sends back is fed to the module through the delegates.
    /// </summary>
    public class AVSwitchCS
    {
        #region Debug

        public const string DebugSystem = "AVSwitchCS";
        J_Debugger.J_DebugSystem _debug = J_Debugger.CreateSubSystem(DebugSystem);

        #endregion

        #region Members

        private const int CommandTimeout = 3000;
        private readonly MessageHandler _messageHandler = new MessageHandler();
        /// <summary>
        /// Queue and the tag check in HandleLine both take this lock, so reading the current tag
        /// and calling MessageProcessed can't interleave with AddMessage.
        /// </summary>
        private readonly object _queueLock = new object();
        /// <summary>
        /// Guards _rxBuffer, because SetSerialRx is reached both from the TCP DataRX handler and
        /// from the module's serial input.
        /// </summary>
        private readonly object _rxLock = new object();
        private J_TCPClient _tcpClient;
        /// <summary>
        /// Holds whatever follows the last CR LF until the rest of that line arrives.
        /// </summary>
        private string _rxBuffer = "";
        /// <summary>
        /// Read only when an answer names output 0, to know how many outputs to fan out to.
        /// </summary>
        private ushort _outputCount = 4;

        #endregion

        #region Delegates

        public SerialOutputDelegate TheSerialTXDelegate { get; set; }
        public SerialOutputDelegate ConnectionStatusDelegate { get; set; }
        public StateOutputDelegate ConnectionStateDelegate { get; set; }
        public OutputValueDelegate VideoOutputToInputDelegate { get; set; }
        public OutputValueDelegate AudioOutputToInputDelegate { get; set; }
        public OutputValueDelegate CECPowerHDMIDelegate { get; set; }
        public OutputValueDelegate CECPowerHDBTDelegate { get; set; }
        public OutputValueDelegate VolumeDelegate { get; set; }
        public OutputValueDelegate MuteSFDIFDelegate { get; set; }
        public OutputValueDelegate MuteAudioDelegate { get; set; }
        public OutputValueDelegate EQDelegate { get; set; }

        #endregion

        #region Constructor

        public AVSwitchCS()
        {
            // Without this subscription, queued messages are never written anywhere.
            _messageHandler.MessageReadyEvent += SendMessage;
        }

        #endregion

        #region Connection

        public void CreateTCPConnection(string ipAddress, ushort port)
        {
            // Once _tcpClient is set, SendMessage uses TCP and stops calling TheSerialTXDelegate.
            _tcpClient = new J_TCPClient();
            _tcpClient.SocketStatusChange += (socket, status) => ReportConnection(status);
            // TCP bytes are decoded as ASCII and go through the same line assembly as serial
            // input.
            _tcpClient.DataRX += (socket, data) => SetSerialRx(Encoding.ASCII.GetString(data));
            _tcpClient.ConnectTo(ipAddress, port);
        }

        /// <summary>A serial line has nothing to connect, so it is reported connected at once.</summary>
        public void CreateSerialConnection()
        {
            ReportConnection(J_Socket.J_SocketStatus.CONNECTED);
        }

        /// <summary>The "H2X" has 16 outputs, every other model 4.</summary>
        public void WhichModel(string model)
        {
            // The match is exact and case-sensitive, so "h2x" gives 4 outputs.
            _outputCount = (ushort)(model == "H2X" ? 16 : 4);
        }

        public void ConsoleCommand(string command)
        {
            J_Debugger.ConsoleCommand(command.Split(' '));
        }

        private void ReportConnection(J_Socket.J_SocketStatus status)
        {
            _debug.PrintLine("Connection: " + status);
            if (null != ConnectionStatusDelegate)
                ConnectionStatusDelegate(status.ToString());
            if (null != ConnectionStateDelegate)
                ConnectionStateDelegate((ushort)(status == J_Socket.J_SocketStatus.CONNECTED ? 1 : 0));
        }

        #endregion

        #region Commands

        public void SetVideoOutputToInput(ushort output, ushort input)
        {
            SetValue("VIDEO", output, input);
        }

        public void SetAudioOutputToInput(ushort output, ushort input)
        {
            SetValue("AUDIO", output, input);
        }

        public void SetVolume(ushort output, ushort volume)
        {
            SetValue("VOLUME", output, volume);
        }

        /// <summary>side: 1 HDMI, 2 HDBT, 0 both.</summary>
        public void SetCECPower(ushort output, ushort power, ushort side)
        {
            // Side 0 queues two commands, HDMI first and then HDBT; a value such as 3 queues none.
            if (side == 0 || side == 1)
                SetValue("CEC_HDMI", output, power);
            if (side == 0 || side == 2)
                SetValue("CEC_HDBT", output, power);
        }

        /// <summary>target: 1 S/PDIF, 2 audio, 0 both.</summary>
        public void SetMute(ushort output, ushort mute, ushort target)
        {
            // Target 0 queues S/PDIF and then audio; any value above 2 queues nothing.
            if (target == 0 || target == 1)
                SetValue("MUTE_SPDIF", output, mute);
            if (target == 0 || target == 2)
                SetValue("MUTE_AUDIO", output, mute);
        }

        public void EnableEQ(ushort output, ushort enable)
        {
            SetValue("EQ", output, enable);
        }

        public void SetAudioSWMode(ushort mode)
        {
            // The tag has no value, so any answer beginning "AUDIOSW_MODE " completes this
            // command.
            Queue("SET AUDIOSW_MODE " + mode, "AUDIOSW_MODE");
        }

        public void SetPreset(ushort preset)
        {
            // The tag is the whole command, so the switch must echo it, alone or followed by a
            // space and more text.
            Queue("SAVE PRESET " + preset, "SAVE PRESET " + preset);
        }

        public void RecallPreset(ushort preset)
        {
            Queue("RECALL PRESET " + preset, "RECALL PRESET " + preset);
        }

        /// <summary>The tag is the answer without its value, so a newer command for the same target replaces a queued one.</summary>
        private void SetValue(string target, ushort output, ushort value)
        {
            // For example, SetValue("VIDEO", 2, 5) sends "SET VIDEO 2 5" with the tag "VIDEO 2",
            // and the answer "VIDEO 2 5" completes it.
            Queue("SET " + target + " " + output + " " + value, target + " " + output);
        }

        private void Queue(string line, string tag)
        {
            lock (_queueLock)
            {
                _messageHandler.AddMessage(new MessageItem(line, tag, CommandTimeout));
            }
        }

        private void SendMessage(MessageItem message)
        {
            // CR LF is added only here; the queued text and the debug print don't include it.
            string line = message.Message + "\r\n";
            _debug.PrintLine("TX: " + message.Message);
            // If there is neither a TCP client nor a serial delegate, the line is not sent
            // anywhere.
            if (null != _tcpClient)
                _tcpClient.SendData(Encoding.ASCII.GetBytes(line));
            else if (null != TheSerialTXDelegate)
                TheSerialTXDelegate(line);
        }

        #endregion

        #region Answers

        /// <summary>Answers come in pieces; each whole line ending CR LF is handled.</summary>
        public void SetSerialRx(string data)
        {
            lock (_rxLock)
            {
                _rxBuffer += data;
                int end;
                // One chunk may hold several lines. "VIDEO 1 2\r\nAUD" handles "VIDEO 1 2" and
                // keeps "AUD"; a CR at the end of a chunk waits for its LF.
                while ((end = _rxBuffer.IndexOf("\r\n")) >= 0)
                {
                    string line = _rxBuffer.Substring(0, end);
                    // The + 2 skips the CR LF itself.
                    _rxBuffer = _rxBuffer.Substring(end + 2);
                    HandleLine(line);
                }
            }
        }

        private void HandleLine(string line)
        {
            _debug.PrintLine("RX: " + line);
            // Two spaces in a row produce an empty word, so the line no longer has three words and
            // gives no feedback.
            string[] words = line.Split(' ');
            ushort output, value;
            OutputValueDelegate feedback = words.Length == 3 ? FeedbackFor(words[0]) : null;
            // Both numbers must fit a ushort: "VOLUME 1 -5" gives no feedback, yet it can still
            // complete the current tag below.
            if (null != feedback && ushort.TryParse(words[1], out output) && ushort.TryParse(words[2], out value))
            {
                // Output 0 stands for all of them.
                if (output != 0)
                    feedback(output, value);
                else
                {
                    // With 4 outputs, "VIDEO 0 3" calls feedback(1,3) through feedback(4,3).
                    for (ushort each = 1; each <= _outputCount; each++)
                        feedback(each, value);
                }
            }

            // Runs for every line, so echoes that give no feedback, such as preset answers, still
            // complete their command.
            lock (_queueLock)
            {
                string tag = _messageHandler.GetCurrentTag();
                // Matching tag + " " keeps "VIDEO 1" from being completed by "VIDEO 12 3".
                if (null != tag && (line == tag || line.StartsWith(tag + " ")))
                    _messageHandler.MessageProcessed();
            }
        }

        private OutputValueDelegate FeedbackFor(string answer)
        {
            // An unknown name, or a delegate the module hasn't set, gives null, and the line then
            // only counts for tag matching.
            switch (answer)
            {
                case "VIDEO": return VideoOutputToInputDelegate;
                case "AUDIO": return AudioOutputToInputDelegate;
                case "VOLUME": return VolumeDelegate;
                case "CEC_HDMI": return CECPowerHDMIDelegate;
                case "CEC_HDBT": return CECPowerHDBTDelegate;
                case "MUTE_SPDIF": return MuteSFDIFDelegate;
                case "MUTE_AUDIO": return MuteAudioDelegate;
                case "EQ": return EQDelegate;
                default: return null;
            }
        }

        #endregion
    }
}
