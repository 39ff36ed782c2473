// Stand-in for the MCom core library's transport: the TCP link to the simulated controller
// (SimulatedController). One request line, one answer line.
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Welvalia.MCom.Simulation
{
    public class ControllerLink
    {
        private readonly object _lock = new object();
        private TcpClient _client;
        private StreamReader _reader;
        private StreamWriter _writer;

        public ControllerLink(string host, int port, int connectTimeoutMilliseconds)
        {
            Host = host;
            Port = port;
            _client = new TcpClient();
            var connect = _client.BeginConnect(host, port, null, null);
            if (!connect.AsyncWaitHandle.WaitOne(connectTimeoutMilliseconds) || !_client.Connected)
            {
                _client.Close();
                throw new MComException(new MComRuntimeError(ConnectionLayer.Util.ConnectionError.SocketErrorTimeout));
            }
            _client.EndConnect(connect);
            var stream = _client.GetStream();
            _reader = new StreamReader(stream, new UTF8Encoding(false));
            _writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
        }

        public string Host { get; }
        public int Port { get; }

        public bool IsOpen
        {
            get { return _client != null && _client.Connected; }
        }

        /// <summary>Sends one request and returns the fields of the answer after "OK".</summary>
        public string[] Request(params string[] fields)
        {
            string answer;
            lock (_lock)
            {
                if (_client == null)
                    throw new MComException(new MComRuntimeError(ConnectionLayer.Util.ConnectionError.SocketErrorNotConnected));
                try
                {
                    _writer.WriteLine(string.Join("\t", fields));
                    answer = _reader.ReadLine();
                }
                catch (IOException e)
                {
                    throw new MComException(new MComRuntimeError(ConnectionLayer.Util.ConnectionError.SocketErrorInternalError, e));
                }
            }
            if (answer == null)
                throw new MComException(new MComRuntimeError(ConnectionLayer.Util.ConnectionError.SocketErrorNotConnected));
            string[] parts = answer.Split('\t');
            if (parts[0] == "ERR")
            {
                uint code = uint.Parse(parts[1], CultureInfo.InvariantCulture);
                throw new MComException(new MComRuntimeError(new MComError("controller", "communication", code, parts[2], "", "")));
            }
            string[] result = new string[parts.Length - 1];
            Array.Copy(parts, 1, result, 0, result.Length);
            return result;
        }

        public static string ToB64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? ""));
        }

        public static string FromB64(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }

        public void Close()
        {
            lock (_lock)
            {
                if (_client != null)
                {
                    _client.Close();
                    _client = null;
                }
            }
        }
    }
}
