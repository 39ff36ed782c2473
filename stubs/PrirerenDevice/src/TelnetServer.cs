// Stand-in for the PrireRen device's telnet service (024): login prompt, password prompt, then a root shell that
// answers each command line from the device state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PrirerenDevice
{
    public class TelnetServer
    {
        private const string Prompt = "root@prireren:/root # ";
        private readonly Device _device;
        private readonly TcpListener _listener;
        private readonly List<TcpClient> _sessions = new List<TcpClient>();

        public TelnetServer(Device device, int port)
        {
            _device = device;
            _listener = new TcpListener(Program.Address, port);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    lock (_sessions) _sessions.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        public void DropSessions()
        {
            lock (_sessions)
            {
                _sessions.ForEach(s => s.Close());
                _sessions.Clear();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                    writer.Write("\r\nprireren login: ");
                    string user = reader.ReadLine();
                    writer.Write("Password: ");
                    reader.ReadLine();
                    Console.WriteLine("telnet: " + user + " logged in");
                    writer.Write("\r\n" + Prompt);
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Trim().Length > 0)
                        {
                            Console.WriteLine("telnet$ " + line);
                            writer.Write(_device.Execute(line, out _).Replace("\n", "\r\n"));
                        }
                        writer.Write(Prompt);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
