using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace UpdateOptionPrireren.CommonTools.Core
{
    /// <summary>
    /// A telnet terminal: connects to host:port, refuses every option the host offers and keeps the text the
    /// host sends on a virtual screen that the callers search, read and clean.
    /// </summary>
    public class Terminal
    {
        private const byte Iac = 255, Dont = 254, Do = 253, Wont = 252, Will = 251, Sb = 250, Se = 240;

        private readonly string _host;
        private readonly int _port;
        private readonly int _timeoutSeconds;
        private TcpClient _client;
        private NetworkStream _stream;

        public VirtualScreen VirtualScreen { get; private set; }

        public Terminal(string host, int port, int timeoutSeconds, int cols, int rows)
        {
            _host = host;
            _port = port;
            _timeoutSeconds = timeoutSeconds;
        }

        public bool Connect()
        {
            try
            {
                _client = new TcpClient();
                if (!_client.ConnectAsync(_host, _port).Wait(_timeoutSeconds * 1000))
                    throw new TimeoutException();
                _stream = _client.GetStream();
                VirtualScreen = new VirtualScreen();
                new Thread(ReadLoop) { IsBackground = true }.Start(VirtualScreen);
                return true;
            }
            catch (Exception)
            {
                Close();
                return false;
            }
        }

        public void Close()
        {
            VirtualScreen = null;
            if (_client != null)
                _client.Close();
            _client = null;
        }

        public bool IsOpenConnection()
        {
            return _client != null && _client.Connected && VirtualScreen != null;
        }

        public bool SendResponse(string response, bool endLine)
        {
            try
            {
                byte[] bytes = Encoding.ASCII.GetBytes(endLine ? response + "\r\n" : response);
                _stream.Write(bytes, 0, bytes.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string WaitForString(string searchFor)
        {
            return WaitForString(searchFor, false, _timeoutSeconds);
        }

        /// <summary>
        /// Returns searchFor once it is on the screen, null after the time-out.
        /// </summary>
        public string WaitForString(string searchFor, bool caseSensitive, int timeoutSeconds)
        {
            var comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            return WaitFor(s => s.IndexOf(searchFor, comparison) >= 0 ? searchFor : null, timeoutSeconds);
        }

        /// <summary>
        /// Returns the first text on the screen that matches the expression, null after the time-out.
        /// </summary>
        public string WaitForRegEx(string regEx, int timeoutSeconds)
        {
            return WaitFor(s => { Match m = Regex.Match(s, regEx); return m.Success ? m.Value : null; }, timeoutSeconds);
        }

        /// <summary>
        /// Waits until text not yet read by GetResponse has come, at most timeoutSeconds.
        /// </summary>
        public void WaitForResponse(int timeoutSeconds)
        {
            WaitFor(s => VirtualScreen != null && VirtualScreen.HasUnread ? s : null, timeoutSeconds);
        }

        /// <summary>
        /// The text that came since the last call (empty when nothing came or the connection is closed).
        /// </summary>
        public string GetResponse()
        {
            VirtualScreen screen = VirtualScreen;
            return screen == null ? string.Empty : screen.ReadUnread();
        }

        private string WaitFor(Func<string, string> found, int timeoutSeconds)
        {
            DateTime end = DateTime.Now.AddSeconds(timeoutSeconds);
            do
            {
                VirtualScreen screen = VirtualScreen;
                if (screen == null)
                    return null;
                string result = found(screen.Hardcopy());
                if (result != null)
                    return result;
                Thread.Sleep(50);
            }
            while (DateTime.Now < end);
            return null;
        }

        private void ReadLoop(object state)
        {
            var screen = (VirtualScreen)state;
            var buffer = new byte[4096];
            try
            {
                int n;
                while ((n = _stream.Read(buffer, 0, buffer.Length)) > 0)
                    screen.Write(Encoding.ASCII.GetString(Negotiate(buffer, n)));
            }
            catch (Exception)
            {
            }
            if (VirtualScreen == screen)
                Close();
        }

        // Strips telnet commands from the data and answers DO with WONT and WILL with DONT.
        private byte[] Negotiate(byte[] buffer, int count)
        {
            var text = new List<byte>();
            for (int i = 0; i < count; i++)
            {
                if (buffer[i] != Iac || i + 1 >= count)
                {
                    text.Add(buffer[i]);
                    continue;
                }
                byte command = buffer[++i];
                if ((command == Do || command == Will) && i + 1 < count)
                {
                    byte option = buffer[++i];
                    _stream.Write(new[] { Iac, command == Do ? Wont : Dont, option }, 0, 3);
                }
                else if (command == Sb)
                {
                    while (i + 1 < count && !(buffer[i] == Iac && buffer[i + 1] == Se))
                        i++;
                    i++;
                }
                else if (command == Iac)
                    text.Add(Iac);
                else if (command == Dont || command == Wont)
                    i++;
            }
            return text.ToArray();
        }
    }

    /// <summary>
    /// The text the host sent since the screen was last cleaned; GetResponse reads it piece by piece.
    /// </summary>
    public class VirtualScreen
    {
        private readonly StringBuilder _text = new StringBuilder();
        private int _read;

        internal bool HasUnread
        {
            get { lock (_text) return _read < _text.Length; }
        }

        public void CleanScreen()
        {
            lock (_text)
            {
                _text.Clear();
                _read = 0;
            }
        }

        public string Hardcopy()
        {
            lock (_text) return _text.ToString();
        }

        internal void Write(string text)
        {
            lock (_text) _text.Append(text);
        }

        internal string ReadUnread()
        {
            lock (_text)
            {
                string unread = _text.ToString(_read, _text.Length - _read);
                _read = _text.Length;
                return unread;
            }
        }
    }
}
